/*
 * Exposes an X12 translation engine as a designer-friendly Component whose properties and async
 * methods forward to one inner alviVia.Jwh object, built in the constructor with this component
 * and a shared lock object. Property accessors call straight into that object and rewrap any
 * MsgException in the component's own exception type. Each async method first runs the one-time
 * key check, then serializes itself on its own SemaphoreSlim, hands the caller's cancellation
 * token to the inner object, awaits the work, and finally hands it CancellationToken.None. Public
 * Fire methods build event arguments and raise the matching On events, either directly or
 * marshalled through the InvokeThrough SynchronizationContext. Handler exceptions are turned into
 * MsgException reports. The constructor also settles licensing, and Dispose tears down the
 * license, the inner object and the semaphores.
 */
namespace nsoftware.async.IPWorksEDI {
	using System;
	using System.Security.Permissions;
	using System.ComponentModel;
	using System.Threading;
	using EdiCore;
	using MsgException = alviVia.Jqo;

	/// <summary>
	///   The X12translator class translates X12 EDI documents.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(X12translatorExtraValues))]
	public class X12translator : System.ComponentModel.Component, alviVia.JdY, alviVia.Jdv {
		/// <summary>
		/// Inner object that every property and method delegates to. It receives this component and
		/// syncObj when built, and both the constructor's setup calls and MyDispose act on it.
		/// </summary>
		private alviVia.Jwh obj;
		/// <summary>
		/// Lock object shared with obj from construction. InvokeEvent holds it while waiting for a
		/// posted handler to finish.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// The convenience constructors all chain to the two-argument one. A null key there means
		/// the license step skips the key branch and falls through to one of the LicenseManager
		/// branches.
		/// </summary>
		public X12translator() : this((IContainer) null, (string) null) { }
		public X12translator(string rtk) : this((IContainer) null, rtk) { }
		public X12translator(IContainer container) : this(container, (string) null) { }

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase, which
		/// returns null. Any exception also yields null. The constructor takes its context-swapping
		/// validation branch only when this result is non-null.
		/// </summary>
		private static object GetHttpContext() {
			try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
		}
		private static object GetHttpContextBase() { return null; }
		/// <summary>
		/// Walks e and its InnerException chain and rethrows the first TaskCanceledException found,
		/// so a cancelled call surfaces as cancellation rather than being wrapped. Example: a
		/// MsgException whose inner exception is a TaskCanceledException rethrows that inner
		/// object. A chain with no such exception returns normally, and the caller then wraps e.
		/// </summary>
		void CheckCancelException(Exception e){ for (; e != null; e = e.InnerException) { if (e is System.Threading.Tasks.TaskCanceledException) { throw e; } } }

		/// <summary>
		/// Set once by Dispose before the semaphores are disposed. The async methods check it so
		/// they do not wait on or release a disposed SemaphoreSlim.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Runtime key. It starts empty and can be replaced by the constructor argument or by
		/// RuntimeLicense. It is read by RTKCheck, by the RuntimeLicense getter and by the
		/// LicenseInfo query in Config.
		/// </summary>
		private string rtk = "";
		/// <summary>
		/// True once the key check has passed or the constructor skipped it. RTKCheck runs its
		/// check only while this is false.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Owner token for LicenseManager.LockContext and UnlockContext. The same object must be
		/// passed to both calls, or the unlock is refused.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch. MyDispose
		/// disposes it and clears the field.
		/// </summary>
		private System.ComponentModel.License lob = null;

		/// <summary>
		/// One guard per async method, each with count 1 and maximum 1. Two concurrent calls of the
		/// same method run one after the other. Calls of different methods are not serialized
		/// against each other, and property accessors take no guard at all.
		/// </summary>
		private SemaphoreSlim AddRenamingRuleGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ExportXMLSchemaGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim GenerateAckGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim LoadRenamingRulesGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SaveRenamingRulesGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetOutputStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim TranslateGuard = new SemaphoreSlim(1, 1);

		public X12translator(IContainer container, string rtk) {
		// Registration happens before any setup, so the container holds the component even if a
		// later constructor step throws.
		if (container != null) container.Add(this);

			try {
				// syncObj must exist before obj is built, because obj receives it.
				syncObj = new object();
				obj = new alviVia.Jwh(this, syncObj);

				// Initial engine settings. The aW, Y and aT calls are the same setters used by
				// Overwrite, SchemaFormat and UseSchemaName. A new instance therefore starts with
				// Overwrite false, SchemaFormat 0 and UseSchemaName false. A MsgException from any
				// of these steps is swallowed, and construction continues to the license step.
				obj.E("IPWorksEDI");
				obj.C("8797");
				obj.aW(false);
				obj.Y(0);
				obj.aT(false);
			}
			catch (MsgException) {
			}

      // License handling takes the first branch that applies. If JY.F() returns true, the check is
      // marked as passed. Otherwise a non-null key is stored and checked at once. Otherwise, with
      // a non-null GetHttpContext result and runtime usage, validation runs under a swapped
      // license context and failures are ignored. Otherwise LicenseManager.Validate runs normally
      // and its result is kept in lob.
      if (alviVia.JY.F()) {
        rtk_pass = true;
			} else if (rtk != null) {
        this.rtk = rtk;
        // RTKCheck runs immediately here rather than on the first method call. If it returns
        // normally, rtk_pass is set and later calls skip the check.
        this.RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking the LicenseManager type keeps other code that locks the same type from changing
        // the current context while it is swapped.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext old = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The swapped context is active only for the Validate call. Any exception from these
            // steps, including a failed validation, is swallowed by the empty catch.
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(X12translator), this);
          } catch (Exception) {
          } finally {
            // The unlock must come before the old context is restored, because LicenseManager
            // refuses to change CurrentContext while it is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = old;
          }
        }
      } else {
			  // LicenseManager.Validate throws LicenseException when no valid license is granted,
			  // so this branch can fail construction. The returned License is kept for MyDispose.
			  lob = System.ComponentModel.LicenseManager.Validate(typeof(X12translator), this);
			}
		}
		
		/// <summary>
		///   Information about the component.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.edi-vendor.example")]
		[EditorAttribute("nsoftware.async.IPWorksEDI.AboutX12translatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			// Returns a constant string, and the setter discards any value written.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("X12Translator")]
		public string RuntimeLicense {
			// Returns the stored key when it is non-empty. Otherwise it stores the result of
			// M.G(62, ...) in rtk and returns that. Exceptions are ignored, and a null key is
			// reported as an empty string.
			get {
			  if (rtk != null && rtk.Length > 0) return rtk;
			  try {
			    int ecount = 0;
			    rtk = alviVia.M.G(62, typeof(X12translator), ref ecount);
			  } catch (Exception) {}
			  return rtk ?? "";
			}
			// Null or empty values are ignored. The value "-" is first stored and then replaced
			// with null, so the next get computes the key again. Trace: "-" gives rtk = "-", then
			// rtk = null, then the getter calls M.G.
			set {
        if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
	
    /// <summary>
    /// Calls M.k with the stored key until one call returns normally, after which rtk_pass skips
    /// it. Every async method calls this before taking its guard, so anything it throws reaches the
    /// caller without being wrapped.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.M.k(62, typeof(X12translator), rtk);
        rtk_pass = true;
      }
    }

		// This method is called internally to clean up resources.
		private void MyDispose() {
			if(lob != null) {
				((IDisposable)lob).Dispose();
				lob = null;
			}

      if (obj != null) obj.Dispose();
		}
		/// <summary>
		/// MyDispose always runs first. On the first call only, the disposed flag is set before the
		/// semaphores are disposed, so async methods that see the flag stop touching them.
		/// base.Dispose runs in the finally even if cleanup throws; it removes the component from
		/// its container and raises Disposed.
		/// </summary>
		protected override void Dispose(bool disposing) {
		  try {
			 MyDispose();

			 if (!disposed) {
				disposed = true;
        AddRenamingRuleGuard.Dispose();
        ConfigGuard.Dispose();
        DisplaySchemaInfoGuard.Dispose();
        ExportXMLSchemaGuard.Dispose();
        GenerateAckGuard.Dispose();
        LoadRenamingRulesGuard.Dispose();
        LoadSchemaGuard.Dispose();
        LoadSchemaStreamGuard.Dispose();
        ResetGuard.Dispose();
        SaveRenamingRulesGuard.Dispose();
        SetInputStreamGuard.Dispose();
        SetOutputStreamGuard.Dispose();
        TranslateGuard.Dispose();
			 }
		  }
		  finally {
			base.Dispose(disposing);
		  }
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the end of a
		///   functional group.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorEndFunctionalGroupEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<X12translatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

		/// <summary>
		/// Shared Fire pattern: it returns at once, building nothing, when no handler is attached,
		/// and the charset comes from obj through the JY cast. When InvokeThrough is set and
		/// differs from the current SynchronizationContext, the handler is posted there and waited
		/// for via InvokeEvent. Otherwise it runs on the calling thread. A handler exception
		/// becomes a MsgException with code -1, is reported to OnError, and is then passed to
		/// obj.N.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndFunctionalGroup != null) {
			X12translatorEndFunctionalGroupEventArgs e = new X12translatorEndFunctionalGroupEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndFunctionalGroup, e);
					} else {
				OnEndFunctionalGroup(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the end of an
		///   interchange.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorEndInterchangeEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<X12translatorEndInterchangeEventArgs> OnEndInterchange;

		/// <summary>
		/// Same dispatch as FireEndFunctionalGroup, but no count is passed. A throwing handler is
		/// reported through OnError before obj.N receives the wrapped exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
			X12translatorEndInterchangeEventArgs e = new X12translatorEndInterchangeEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndInterchange, e);
					} else {
				OnEndInterchange(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires when the end of a loop is detected in a transaction set.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorEndLoopEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event EventHandler<X12translatorEndLoopEventArgs> OnEndLoop;

		/// <summary>
		/// Carries only the charset, because no loop details are passed in. Dispatch and error
		/// reporting match the other Fire methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
			X12translatorEndLoopEventArgs e = new X12translatorEndLoopEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndLoop, e);
					} else {
				OnEndLoop(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the end of a
		///   transaction.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorEndTransactionEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event EventHandler<X12translatorEndTransactionEventArgs> OnEndTransaction;

		/// <summary>
		/// Mirrors FireEndFunctionalGroup field for field: tag, control number, count and full
		/// segment text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
			X12translatorEndTransactionEventArgs e = new X12translatorEndTransactionEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransaction, e);
					} else {
				OnEndTransaction(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorErrorEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<X12translatorErrorEventArgs> OnError;

		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not passed to
		/// ReportEventError, which would raise OnError again for its own failure. The wrapped
		/// exception goes straight to obj.N instead.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
			X12translatorErrorEventArgs e = new X12translatorErrorEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else {
				OnError(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a new transaction set is encountered and no schema is found
		///   for it.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorResolveSchemaEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event EventHandler<X12translatorResolveSchemaEventArgs> OnResolveSchema;

		/// <summary>
		/// Passes the transaction code and standard version. Dispatch and handler error reporting
		/// follow the shared Fire pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
			X12translatorResolveSchemaEventArgs e = new X12translatorResolveSchemaEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnResolveSchema, e);
					} else {
				OnResolveSchema(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a data segment in a transaction set is read.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorSegmentEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event EventHandler<X12translatorSegmentEventArgs> OnSegment;

		/// <summary>
		/// Passes tag, name, loop name and full segment text. With InvokeThrough set, each call
		/// blocks its caller until the posted handler finishes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
			X12translatorSegmentEventArgs e = new X12translatorSegmentEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSegment, e);
					} else {
				OnSegment(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the start of a
		///   functional group.		
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorStartFunctionalGroupEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event EventHandler<X12translatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

		/// <summary>
		/// Carries the same three values as FireStartInterchange and both end-of-group and
		/// end-of-interchange events: tag, control number and full segment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
			X12translatorStartFunctionalGroupEventArgs e = new X12translatorStartFunctionalGroupEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartFunctionalGroup, e);
					} else {
				OnStartFunctionalGroup(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the start of an
		///   interchange.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorStartInterchangeEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event EventHandler<X12translatorStartInterchangeEventArgs> OnStartInterchange;

		/// <summary>
		/// Same shape as FireStartFunctionalGroup: tag, control number and full segment, dispatched
		/// through the shared Fire pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
			X12translatorStartInterchangeEventArgs e = new X12translatorStartInterchangeEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartInterchange, e);
					} else {
				OnStartInterchange(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires when the starting of a loop is detected in a transaction set.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorStartLoopEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event EventHandler<X12translatorStartLoopEventArgs> OnStartLoop;

		/// <summary>
		/// Passes only the loop name. The matching FireEndLoop carries no name at all.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
			X12translatorStartLoopEventArgs e = new X12translatorStartLoopEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Name = name;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartLoop, e);
					} else {
				OnStartLoop(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the start of a
		///   transaction.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorStartTransactionEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event EventHandler<X12translatorStartTransactionEventArgs> OnStartTransaction;

		/// <summary>
		/// Adds the transaction set code to the usual tag, control number and full segment.
		/// Dispatch follows the shared Fire pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
			X12translatorStartTransactionEventArgs e = new X12translatorStartTransactionEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransaction, e);
					} else {
				OnStartTransaction(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		///   Fires whenever a validation warning is encountered.
		/// 
		/// </summary>
		/// <remarks>
		///   The event handler receives an argument of type X12translatorWarningEventArgs containing data relevant to the event.
		/// </remarks>
		[Description("Fires whenever a validation warning is encountered.")]
		public event EventHandler<X12translatorWarningEventArgs> OnWarning;

		/// <summary>
		/// Copies all eight warning values into the arguments unchanged. Dispatch and handler error
		/// reporting follow the shared Fire pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			if (OnWarning != null) {
			X12translatorWarningEventArgs e = new X12translatorWarningEventArgs();

				e.Charset = ((alviVia.JY)obj).j();

				e._WarnCode = warnCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._TechnicalErrorCode = technicalErrorCode;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnWarning, e);
					} else {
				OnWarning(this, e);
					}
				}
				catch (Exception ex) {
					MsgException mex = new MsgException(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
					ReportEventError(mex);
					obj.N(mex);
				}
			}
		}

		/// <summary>
		/// Raises OnError synchronously on the current thread, without InvokeThrough and without
		/// setting Charset. ErrorCode comes from ce.n() and Description from ce.S(). An exception
		/// thrown by an OnError handler here is not caught, so it leaves the calling Fire method's
		/// catch block before obj.N runs.
		/// </summary>
		private void ReportEventError(MsgException ce) {
			if (OnError != null) {
			X12translatorErrorEventArgs e = new X12translatorErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}

		/// <summary>
		/// Context used by the Fire methods. When it is null, handlers run on whatever thread
		/// raises the event.
		/// </summary>
		private SynchronizationContext invoker;
		[Browsable(true), DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler to the chosen context and blocks the calling thread until it has run.
		/// The check repeats every 10 ms while syncObj is released during each wait. Because
		/// finished is set in a finally, a handler that throws still ends the wait. That exception
		/// is rethrown after the wait, into the caller's catch.
		/// </summary>
		void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// Inside the lambda, obj is Post's unused state argument, not the field.
				// DynamicInvoke wraps what the handler throws in TargetInvocationException, so
				// storing InnerException keeps the handler's original exception. Other exception
				// types are not caught in the callback.
				invoker.Post(delegate(object obj) {
				try {
					onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
				}
				catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
				finally {
					finished = true;
				}
				}, null);
				while (!finished) alviVia.Jq.I(syncObj, 10);
				// The calling Fire method catches this and wraps it as a MsgException with code
				// -1.
				if (handlerError != null) throw handlerError;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      get {
        // The cast to JY reaches a different k than the uncast obj.k() that OutputFormat reads.
        return ((alviVia.JY)obj).k();
      }
      set {
        obj.T(value);
      }
    }

		/// <summary>
		///   The data to translate.
		/// </summary>
		/// <remarks>
		///   It may be set manually, or by using SetInputStream().
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The data to translate.")]
		[DefaultValue("")]
		[Category("X12Translator")]
		public string InputData {
			// Every property accessor below follows this shape: one call into obj, with a
			// MsgException rewrapped and any other exception left as is. Accessors take no
			// semaphore, so they can run while an async method is in progress.
			get {
				try {
					return obj.B();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.M(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The file to translate.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to translate.")]
		[DefaultValue("")]
		[Category("X12Translator")]
		public string InputFile {
			get {
				try {
					return obj.V();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The format of the input data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The format of the input data.")]
		[DefaultValue(X12translatorInputFormats.xifX12)]
		[Category("X12Translator")]
		public X12translatorInputFormats InputFormat {
			get {
				try {
					// The int from obj is cast to the enum without a range check, so a value with
					// no named member comes back as that raw number.
					return (X12translatorInputFormats) obj.a();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					// The enum is passed as its int value, and this class does not reject an
					// undefined value.
					obj.B((int)value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The translated data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The translated data.")]
		[DefaultValue("")]
		[Category("X12Translator")]
		public string OutputData {
			get {
				try {
					return obj.F();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.S(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The file to which the translated data will be written.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to which the translated data will be written.")]
		[DefaultValue("")]
		[Category("X12Translator")]
		public string OutputFile {
			get {
				try {
					return obj.H();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.k(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The format of the output data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The format of the output data.")]
		[DefaultValue(X12translatorOutputFormats.xofXML)]
		[Category("X12Translator")]
		public X12translatorOutputFormats OutputFormat {
			get {
				try {
					// This is the uncast k; SyncRoot reads a different k through the JY cast.
					return (X12translatorOutputFormats) obj.k();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.aM((int)value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   Whether to overwrite the file.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether to overwrite the file.")]
		[DefaultValue(false)]
		[Category("X12Translator")]
		public bool Overwrite {
			// The constructor already passed false through the same aW setter.
			get {
				try {
					return obj.z();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.aW(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The rule defining how EDI elements are renamed when translating to XML or JSON.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
		[DefaultValue("")]
		[Category("X12Translator")]
		public string RenamingRule {
			get {
				try {
					return obj.u();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.aN(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("X12Translator")]
		[Description("The number of renaming rules.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		public int RenamingRuleCount {
			get {
				try {
					// This class defines no setter, so the count is only read from obj.
					return obj.w();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The index of the current renaming rule.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The index of the current renaming rule.")]
		[DefaultValue(-1)]
		[Category("X12Translator")]
		public int RenamingRuleIndex {
			// This uncast j differs from the JY-cast j used for event charsets and from the
			// Jed-cast j that SchemaFormat reads.
			get {
				try {
					return obj.j();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.aa(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   The format of the schema file.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The format of the schema file.")]
		[DefaultValue(X12translatorSchemaFormats.schemaAutomatic)]
		[Category("X12Translator")]
		public X12translatorSchemaFormats SchemaFormat {
			get {
				try {
					// The cast to Jed selects which j is read. The setter's Y is the same call the
					// constructor made with 0.
					return (X12translatorSchemaFormats) ((alviVia.Jed)obj).j();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.Y((int)value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   What to append after each segment delimiter.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("What to append after each segment delimiter.")]
		[DefaultValue(X12translatorSuffixes.suffixCRLF)]
		[Category("X12Translator")]
		public X12translatorSuffixes Suffix {
			get {
				try {
					// ii and ax form the getter and setter pair here, converted between int and
					// the enum with no range check.
					return (X12translatorSuffixes) obj.ii();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.ax((int)value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}
		
		/// <summary>
		///   Whether the output XML uses element names based on name defined in the schema.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether the output XML uses element names based on name defined in the schema.")]
		[DefaultValue(false)]
		[Category("X12Translator")]
		public bool UseSchemaName {
			get {
				try {
					// aT is the same setter the constructor used to start this value at false.
					return obj.it();
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
			set {
				try {
					obj.aT(value);
				}
				catch (MsgException ex) {
					throw new IPWorksEDIX12translatorException(ex);
				}
			}
		}

		/// <summary>
		/// Each overload without a token forwards CancellationToken.None to the full version.
		/// </summary>
		public System.Threading.Tasks.Task AddRenamingRule(string rule) {
			return AddRenamingRule(rule, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Pattern shared by every async method below. It runs RTKCheck, then waits on this
		/// method's own guard (skipped after Dispose), hands the token to obj through n, and awaits
		/// the call. The finally always hands n CancellationToken.None, and releases the guard only
		/// if it was taken and the component is still undisposed.
		/// </summary>
		public async System.Threading.Tasks.Task AddRenamingRule(string rule, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool addRenamingRuleHeld = false;
			try {
				try {
					// If the token is cancelled before the guard is acquired, WaitAsync throws
					// OperationCanceledException. The held flag stays false, so nothing is
					// released. Because that exception is not a MsgException, it reaches the
					// caller unwrapped.
					if (!disposed) { await AddRenamingRuleGuard.WaitAsync(cancellationToken); addRenamingRuleHeld = true; }
					// The token is set only after the guard is held, so a second AddRenamingRule
					// call waiting on the guard does not touch the token while the first is
					// running.
					obj.n(cancellationToken);
					await obj.ak(rule);
				} catch (MsgException ex) {
					// A MsgException carrying a TaskCanceledException anywhere in its chain is
					// rethrown as that cancellation. Any other MsgException is wrapped in the
					// component's exception type.
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				// The token is reset to CancellationToken.None on success, failure and
				// cancellation alike.
				obj.n(CancellationToken.None);
				// After Dispose the semaphore is already disposed, so the release is skipped even
				// if this call held the guard.
				if (!disposed && addRenamingRuleHeld) AddRenamingRuleGuard.Release();
			}
		}
		public System.Threading.Tasks.Task<string> Config(string configurationString) {
			return Config(configurationString, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			 // Four fixed keys are answered before the key check and without taking the guard.
			 // They are compared with exact, case-sensitive equality: NodeID from wB.a(), two
			 // fixed version strings, and LicenseInfo from M.W with the stored key. Any other
			 // string, including null, continues below.
			 if (configurationString == "NodeID") return alviVia.wB.a(); if (configurationString == "BuildInfo") return "22.0.8797"; if (configurationString == "MajorVersion") return "22"; if (configurationString == "LicenseInfo") return alviVia.M.W(62, typeof(X12translator), rtk, "");
			 // TrimStart with an empty array trims leading white space. A string that then starts
			 // with UseFIPSCompliantAPI, in any case, and has '=' after its first character calls
			 // M.N with the stored key before being forwarded. Example: "
			 // usefipscompliantapi=true" matches, while "UseFIPSCompliantAPI" with no '=' is
			 // forwarded without that call.
			 if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { alviVia.M.N(this.rtk); }
			// Only strings that are not one of the four fixed keys reach the key check and the
			// guard.
			RTKCheck();
			bool configHeld = false;
			try {
				try {
					// Config calls are serialized among themselves, and the string from obj.U is
					// returned as is.
					if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
					((alviVia.JY)obj).n(cancellationToken);
					return await obj.U(configurationString);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				((alviVia.JY)obj).n(CancellationToken.None);
				if (!disposed && configHeld) ConfigGuard.Release();
			}
		}
		public System.Threading.Tasks.Task<string> DisplaySchemaInfo() {
			return DisplaySchemaInfo(System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Returns the string produced by obj.L under the DisplaySchemaInfo guard. Nothing is
		/// cached here, so each call asks obj again.
		/// </summary>
		public async System.Threading.Tasks.Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool displaySchemaInfoHeld = false;
			try {
				try {
					if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken); displaySchemaInfoHeld = true; }
					obj.n(cancellationToken);
					return await obj.L();
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && displaySchemaInfoHeld) DisplaySchemaInfoGuard.Release();
			}
		}
		public System.Threading.Tasks.Task ExportXMLSchema(string schemaFile) {
			return ExportXMLSchema(schemaFile, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// The file name is passed to obj.ap unchanged; this class does no path checks.
		/// </summary>
		public async System.Threading.Tasks.Task ExportXMLSchema(string schemaFile, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool exportXMLSchemaHeld = false;
			try {
				try {
					if (!disposed) { await ExportXMLSchemaGuard.WaitAsync(cancellationToken); exportXMLSchemaHeld = true; }
					obj.n(cancellationToken);
					await obj.ap(schemaFile);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && exportXMLSchemaHeld) ExportXMLSchemaGuard.Release();
			}
		}
		public System.Threading.Tasks.Task<string> GenerateAck() {
			return GenerateAck(System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Returns the string from obj.iF. It has its own guard, so it is not serialized against a
		/// running Translate.
		/// </summary>
		public async System.Threading.Tasks.Task<string> GenerateAck(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool generateAckHeld = false;
			try {
				try {
					if (!disposed) { await GenerateAckGuard.WaitAsync(cancellationToken); generateAckHeld = true; }
					obj.n(cancellationToken);
					return await obj.iF();
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && generateAckHeld) GenerateAckGuard.Release();
			}
		}
		public System.Threading.Tasks.Task LoadRenamingRules(string ruleFile) {
			return LoadRenamingRules(ruleFile, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// LoadRenamingRules and SaveRenamingRules use separate guards, so a load and a save on the
		/// same instance are not ordered against each other by this class.
		/// </summary>
		public async System.Threading.Tasks.Task LoadRenamingRules(string ruleFile, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool loadRenamingRulesHeld = false;
			try {
				try {
					if (!disposed) { await LoadRenamingRulesGuard.WaitAsync(cancellationToken); loadRenamingRulesHeld = true; }
					obj.n(cancellationToken);
					await obj.ar(ruleFile);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && loadRenamingRulesHeld) LoadRenamingRulesGuard.Release();
			}
		}
		public System.Threading.Tasks.Task LoadSchema(string fileName) {
			return LoadSchema(fileName, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// LoadSchema and LoadSchemaStream have separate guards, so loading from a file and from a
		/// stream at the same time is not prevented here.
		/// </summary>
		public async System.Threading.Tasks.Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool loadSchemaHeld = false;
			try {
				try {
					if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken); loadSchemaHeld = true; }
					obj.n(cancellationToken);
					await obj.If(fileName);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && loadSchemaHeld) LoadSchemaGuard.Release();
			}
		}
		public System.Threading.Tasks.Task LoadSchemaStream(System.IO.Stream schemaStream) {
			return LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None);
		}
		public async System.Threading.Tasks.Task LoadSchemaStream(System.IO.Stream schemaStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool loadSchemaStreamHeld = false;
			try {
				try {
					if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken); loadSchemaStreamHeld = true; }
					obj.n(cancellationToken);
					// The stream is cast to JaJ inside the try, after the guard is held. If that
					// cast fails, the finally still clears the token and releases the guard.
					await obj.IJ((alviVia.JaJ)schemaStream);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && loadSchemaStreamHeld) LoadSchemaStreamGuard.Release();
			}
		}
		public System.Threading.Tasks.Task Reset() {
			return Reset(System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Reset takes only its own guard, so it is not held off while another method such as
		/// Translate is awaiting obj.
		/// </summary>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool resetHeld = false;
			try {
				try {
					if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
					obj.n(cancellationToken);
					await obj.ym();
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && resetHeld) ResetGuard.Release();
			}
		}
		public System.Threading.Tasks.Task SaveRenamingRules(string ruleFile) {
			return SaveRenamingRules(ruleFile, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Passes the file name to obj.aJ. Overwrite is a separate property and is not read in this
		/// method.
		/// </summary>
		public async System.Threading.Tasks.Task SaveRenamingRules(string ruleFile, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool saveRenamingRulesHeld = false;
			try {
				try {
					if (!disposed) { await SaveRenamingRulesGuard.WaitAsync(cancellationToken); saveRenamingRulesHeld = true; }
					obj.n(cancellationToken);
					await obj.aJ(ruleFile);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && saveRenamingRulesHeld) SaveRenamingRulesGuard.Release();
			}
		}
		public System.Threading.Tasks.Task SetInputStream(System.IO.Stream inputStream) {
			return SetInputStream(inputStream, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// The caller's Stream is cast to JaJ before being passed to obj, the same way
		/// LoadSchemaStream does it.
		/// </summary>
		public async System.Threading.Tasks.Task SetInputStream(System.IO.Stream inputStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool setInputStreamHeld = false;
			try {
				try {
					if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken); setInputStreamHeld = true; }
					obj.n(cancellationToken);
					await obj.ag((alviVia.JaJ)inputStream);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
			}
		}
		public System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream) {
			return SetOutputStream(outputStream, System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Same shape as SetInputStream but with its own guard, so setting input and output streams
		/// at once is not serialized here.
		/// </summary>
		public async System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool setOutputStreamHeld = false;
			try {
				try {
					if (!disposed) { await SetOutputStreamGuard.WaitAsync(cancellationToken); setOutputStreamHeld = true; }
					obj.n(cancellationToken);
					await obj.ad((alviVia.JaJ)outputStream);
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && setOutputStreamHeld) SetOutputStreamGuard.Release();
			}
		}
		public System.Threading.Tasks.Task Translate() {
			return Translate(System.Threading.CancellationToken.None);
		}
		/// <summary>
		/// Only one Translate per instance runs at a time. A second call waits on TranslateGuard,
		/// or fails with OperationCanceledException if its token is cancelled before the guard
		/// frees up.
		/// </summary>
		public async System.Threading.Tasks.Task Translate(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool translateHeld = false;
			try {
				try {
					if (!disposed) { await TranslateGuard.WaitAsync(cancellationToken); translateHeld = true; }
					obj.n(cancellationToken);
					await obj.ic();
				} catch (MsgException ex) {
					CheckCancelException(ex);
					throw new IPWorksEDIX12translatorException(ex);
				}
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && translateHeld) TranslateGuard.Release();
			}
		}

	}

}
