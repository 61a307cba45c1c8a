/*
 * Wraps an inner engine object (obj) in a designer-ready .NET component. Every public property and
 * method forwards to obj and rethrows its alviVia.ewr errors as IPWorksEDIVdareaderException. The
 * engine calls the public Fire methods; each one builds an event-args object and raises the
 * matching event, either inline or, when InvokeThrough holds another SynchronizationContext, by
 * posting to that context and waiting. A handler's exception is wrapped as an ewr with code -1,
 * passed to OnError (except inside FireError) and then handed to obj.TT. Licensing is settled in
 * the constructor, and RTKCheck runs at the start of every method in the Methods region.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.IO;

using alviVia;

using nsoftware.IPWorksEDI;
namespace nsoftware.IPWorksEDI {
	/// <summary>
	///   The Vdareader component parses EDI documents based on the VDA (Verband der Automobilindustrie) standard document and returns the parsed data in a simple format ready for consumption.
	/// </summary>
	/// <remarks>
	///   <para>The Vdareader component simplifies parsing of any EDI document based on the VDA (Verband der Automobilindustrie) standard.  The user must first create a binary schema using the IPWorks EDI Editor. This schema provides information about each segment in the EDI document, which includes details about the segment's element data and qualifiers.  The component then parses the received document using the schema and its internal parsing engine.  For each segment data or extra data an event will be fired.  Finally, the event handler can be used to further parse the segment and use its values in a custom format suitable for an application.</para>
	/// </remarks>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(VdareaderExtraValues))]
	public class Vdareader : System.ComponentModel.Component, alviVia.Biv, alviVia.BiP {
		/// <summary>
		/// Static so that every instance passes the same object to LicenseManager.LockContext and
		/// UnlockContext; a different token in the two calls would not pair up.
		/// </summary>
		static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Private and never assigned, so it stays null and GetHttpContext always falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static Object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase's result. Any exception
		/// becomes null, so the constructor's branch test cannot throw from here.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				// Explicit check to avoid running IIS in integrated mode getting unnecessary warnings.
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		private static Object GetHttpContextBase() {
			return null;
		}

		#region Constructor and Destructor
		/// <summary>
		/// Chains to the full constructor with no container and no key, so licensing goes through
		/// LicenseManager.Validate.
		/// </summary>
		public Vdareader() : this(null, null) {}

		/// <summary>
		/// A non-null key makes the full constructor store it and run RTKCheck at once, with no
		/// LicenseManager validation.
		/// </summary>
		public Vdareader(string rtk) : this(null, rtk) {}

		/// <summary>
		/// Adds the component to the container, which then disposes it along with its other
		/// components. Licensing goes through LicenseManager because no key is given.
		/// </summary>
		public Vdareader(IContainer container) : this(container, null) {}

		/// <summary>
		/// Becomes true only after Jai.u returns without throwing, so RTKCheck does its work at
		/// most once per instance that passes it.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Order matters here: syncObj and the engine are created before any licence step. The
		/// explicit-key path, the temporary-context path and the plain Validate path exclude one
		/// another.
		/// </summary>
		public Vdareader(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			try {
				// Must exist before BxN is built because the engine receives it, and InvokeEvent
				// later locks on the same object.
				syncObj = new Object();
				// The w, H, S and M calls are the same ones the BuildDOM, InputData, SchemaFormat
				// and XPath setters make, here with 0 and empty strings. An ewr thrown here is
				// swallowed, so construction continues into licensing; if BxN's constructor itself
				// threw, obj stays null.
				obj = new alviVia.BxN(this, syncObj);obj.u("IPWorksEDI");obj.E("8797");  obj.w(0); obj.H(""); obj.S(0); obj.M("");
			} catch (alviVia.ewr) {
			}

			// An empty string is still non-null, so it takes this branch too and is checked by
			// RTKCheck.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on typeof(LicenseManager) serialises this block across all instances in
				// the process, not just this one.
				lock (typeof(LicenseManager)) {
					// Setting the CurrentContext to a specific instance creates a race condition between the GetRuntimeLicense and
					// LicenseException methods, between which another thread could execute the same block of code.  To prevent this,
					// the LockContext method is used to serialize the calls to SetRuntimeLicense and GetRuntimeLicense..
					LicenseContext savedContext = LicenseManager.CurrentContext;
					try {
						// Jat is the current context only for the Validate call below. Exceptions
						// are swallowed and the returned license is discarded, so lob stays null
						// on this path.
						LicenseManager.CurrentContext = new alviVia.Jat();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Vdareader), this);
					} catch (System.Exception)	{
					} finally {
						// Unlocking and restoring happen in finally, so a failed validation cannot
						// leave the process-wide context replaced or locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = savedContext;
					}
				}
			} else lob = LicenseManager.Validate(typeof(Vdareader), this);
		}
		#endregion

		/// <summary>
		/// The engine that holds all reader state. Every property reads and writes through it, and
		/// it is disposed in MyDispose.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
		private alviVia.BxN obj;
		/// <summary>
		/// Passed to BxN at construction and used as the lock in InvokeEvent.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// The runtime key, set by the rtk constructor or RuntimeLicense and read by RTKCheck and
		/// by Config("LicenseInfo").
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by the constructor's last branch; MyDispose releases it.
		/// </summary>
		private System.ComponentModel.License lob;
		#region About
		/// <summary>
		/// Fixed value: the getter returns a constant and the setter discards whatever is assigned,
		/// so designer serialisation of this property changes nothing.
		/// </summary>
		[DefaultValue("IPWorks EDI 2022 - www.edi-components.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.IPWorksEDI.AboutVdareaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, " +
			"Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, " +
			"Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}
		#endregion

		#region RuntimeLicense
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("VDAReader")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise Jai.o is asked for one and the
			// result is cached in rtk. Failures are swallowed, so the getter returns "" instead of
			// throwing.
			get { if (rtk != null && rtk.Length > 0) return rtk; try {
					int len = 0;
					rtk = alviVia.Jai.o(69, typeof(Vdareader), ref len);
				} catch (System.Exception) {}; return (rtk == null) ? "" : rtk; }
			// Null and "" are ignored and any other value replaces the key. "-" is first stored
			// and then cleared to null. Example: set "ABC", then "-", and rtk is null, so the next
			// get derives a key again.
			set { if (value != null && value.Length > 0) { rtk = value; } if (value == "-") rtk = null; }
		}

		/// <summary>
		/// Runs outside each method's try, so its exceptions are not wrapped in
		/// IPWorksEDIVdareaderException. If Jai.u throws, rtk_pass stays false and the next call
		/// tries again; after one success the check is skipped.
		/// </summary>
		private void RTKCheck() { if (!rtk_pass) {
				alviVia.Jai.u(69, typeof(Vdareader), rtk);
				rtk_pass = true;
			}
		}
		#endregion
		#region Dispose
		/// <summary>
		/// Releases the license first and nulls it, so a second Dispose skips it; then disposes the
		/// engine if one was created.
		/// </summary>
		private void MyDispose()
		{
			if(lob != null)
			{		lob.Dispose();		lob = null;		}
			if (obj != null)
				obj.Dispose();

		}
		#endregion
		/// <summary>
		/// MyDispose sits in try so that the base Component cleanup still runs if engine disposal
		/// throws; that exception still propagates to the caller afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try{

				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

	#region Events
		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event Vdareader.OnEndFunctionalGroupHandler OnEndFunctionalGroup;
		public delegate void OnEndFunctionalGroupHandler(object sender, VdareaderEndFunctionalGroupEventArgs e);
		/// <summary>
		/// The pattern shared by all Fire methods: nothing is built when no handler is attached. If
		/// InvokeThrough is set to a context other than the calling thread's current one, the
		/// handler runs there via InvokeEvent while this thread waits; otherwise it runs inline. A
		/// handler exception is caught and wrapped as an ewr with code -1 plus its message,
		/// reported through ReportEventError and then passed to obj.TT.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndFunctionalGroup != null) {
	VdareaderEndFunctionalGroupEventArgs e = new VdareaderEndFunctionalGroupEventArgs();
  // Charset is read from the engine when the event fires, not when the handler was attached.
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._ControlNumber = controlNumber;
  e._Count = count;
  e._FullSegment = fullSegment;
				try {
					// Comparing with SynchronizationContext.Current means a thread already running
					// in the target context calls the handler directly instead of posting to
					// itself.
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnEndFunctionalGroup, e);
					} else OnEndFunctionalGroup(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					// OnError sees the failure first, on this thread; obj.TT then receives the
					// same error object.
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event Vdareader.OnEndInterchangeHandler OnEndInterchange;
		public delegate void OnEndInterchangeHandler(object sender, VdareaderEndInterchangeEventArgs e);
		/// <summary>
		/// Same flow as FireEndFunctionalGroup, but without a count.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
	VdareaderEndInterchangeEventArgs e = new VdareaderEndInterchangeEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._ControlNumber = controlNumber;
  e._FullSegment = fullSegment;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnEndInterchange, e);
					} else OnEndInterchange(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires when the end of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event Vdareader.OnEndLoopHandler OnEndLoop;
		public delegate void OnEndLoopHandler(object sender, VdareaderEndLoopEventArgs e);
		/// <summary>
		/// The args carry only Charset and no loop name, so a handler that needs the name must keep
		/// it from StartLoop.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
	VdareaderEndLoopEventArgs e = new VdareaderEndLoopEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnEndLoop, e);
					} else OnEndLoop(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a control segment is read that marks the end of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event Vdareader.OnEndTransactionHandler OnEndTransaction;
		public delegate void OnEndTransactionHandler(object sender, VdareaderEndTransactionEventArgs e);
		/// <summary>
		/// Same flow; count and controlNumber are copied unchanged from the engine's call.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
	VdareaderEndTransactionEventArgs e = new VdareaderEndTransactionEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._ControlNumber = controlNumber;
  e._Count = count;
  e._FullSegment = fullSegment;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnEndTransaction, e);
					} else OnEndTransaction(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event Vdareader.OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, VdareaderErrorEventArgs e);
		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not sent back through
		/// ReportEventError, which would invoke OnError again. The wrapped error goes only to
		/// obj.TT.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
	VdareaderErrorEventArgs e = new VdareaderErrorEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._ErrorCode = errorCode;
  e._Description = description;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a new transaction set is encountered and no schema is found for it.
		/// </summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event Vdareader.OnResolveSchemaHandler OnResolveSchema;
		public delegate void OnResolveSchemaHandler(object sender, VdareaderResolveSchemaEventArgs e);
		/// <summary>
		/// Same flow; the args carry the transaction code and standard version exactly as the
		/// engine passed them.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
	VdareaderResolveSchemaEventArgs e = new VdareaderResolveSchemaEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._TransactionCode = transactionCode;
  e._StandardVersion = standardVersion;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnResolveSchema, e);
					} else OnResolveSchema(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a data segment in a transaction set is read.
		/// </summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event Vdareader.OnSegmentHandler OnSegment;
		public delegate void OnSegmentHandler(object sender, VdareaderSegmentEventArgs e);
		/// <summary>
		/// Raised once per data segment, so with InvokeThrough set, every segment costs one
		/// post-and-wait round trip to the target context.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
	VdareaderSegmentEventArgs e = new VdareaderSegmentEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._Name = name;
  e._LoopName = loopName;
  e._FullSegment = fullSegment;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnSegment, e);
					} else OnSegment(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a functional group.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event Vdareader.OnStartFunctionalGroupHandler OnStartFunctionalGroup;
		public delegate void OnStartFunctionalGroupHandler(object sender, VdareaderStartFunctionalGroupEventArgs e);
		/// <summary>
		/// Same flow as FireStartInterchange, raising OnStartFunctionalGroup instead.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
	VdareaderStartFunctionalGroupEventArgs e = new VdareaderStartFunctionalGroupEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._ControlNumber = controlNumber;
  e._FullSegment = fullSegment;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnStartFunctionalGroup, e);
					} else OnStartFunctionalGroup(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a control segment is read that marks the start of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event Vdareader.OnStartInterchangeHandler OnStartInterchange;
		public delegate void OnStartInterchangeHandler(object sender, VdareaderStartInterchangeEventArgs e);
		/// <summary>
		/// Same flow; tag, controlNumber and fullSegment are copied into the args unchanged.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
	VdareaderStartInterchangeEventArgs e = new VdareaderStartInterchangeEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._ControlNumber = controlNumber;
  e._FullSegment = fullSegment;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnStartInterchange, e);
					} else OnStartInterchange(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires when the starting of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event Vdareader.OnStartLoopHandler OnStartLoop;
		public delegate void OnStartLoopHandler(object sender, VdareaderStartLoopEventArgs e);
		/// <summary>
		/// Only the loop name is passed, and the matching FireEndLoop carries none.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
	VdareaderStartLoopEventArgs e = new VdareaderStartLoopEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Name = name;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnStartLoop, e);
					} else OnStartLoop(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event Vdareader.OnStartTransactionHandler OnStartTransaction;
		public delegate void OnStartTransactionHandler(object sender, VdareaderStartTransactionEventArgs e);
		/// <summary>
		/// Same flow, adding the transaction code to the tag, control number and full segment.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
	VdareaderStartTransactionEventArgs e = new VdareaderStartTransactionEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._Tag = tag;
  e._ControlNumber = controlNumber;
  e._Code = code;
  e._FullSegment = fullSegment;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnStartTransaction, e);
					} else OnStartTransaction(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		/// <summary>
		/// Fires whenever a validation warning is encountered.
		/// </summary>
		[Description("Fires whenever a validation warning is encountered.")]
		public event Vdareader.OnWarningHandler OnWarning;
		public delegate void OnWarningHandler(object sender, VdareaderWarningEventArgs e);
		/// <summary>
		/// All eight values are copied into the args unchanged; nothing here checks their ranges.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			if (OnWarning != null) {
	VdareaderWarningEventArgs e = new VdareaderWarningEventArgs();
  e.Charset = ((alviVia.ewY)obj).H();
  e._WarnCode = warnCode;
  e._Message = message;
  e._SegmentNumber = segmentNumber;
  e._SegmentTag = segmentTag;
  e._TechnicalErrorCode = technicalErrorCode;
  e._SegmentErrorCode = segmentErrorCode;
  e._ElementErrorCode = elementErrorCode;
  e._ElementPosition = elementPosition;
				try {
					if ((this.invoker != null) && !Object.ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
						this.InvokeEvent(OnWarning, e);
					} else OnWarning(this, e);
				} catch (System.Exception ex) {
			alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
					ReportEventError(err);
				obj.TT(err);
				}
			}
		}
	#endregion

		/// <summary>
		/// Raises OnError directly on the current thread even when InvokeThrough is set, and leaves
		/// Charset unset. An exception from that handler is not caught here, so it leaves the
		/// calling Fire method's catch block before obj.TT is reached.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if (OnError != null) {
				VdareaderErrorEventArgs e = new VdareaderErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}
		/// <summary>
		/// Null means handlers run on whichever thread calls the Fire method.
		/// </summary>
		private SynchronizationContext invoker = null;

		#region InvokeThrough
		/// <summary>
		/// Any SynchronizationContext is accepted, not only a control's. Setting null restores
		/// inline invocation.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]

		public SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set { this.invoker=value; }
		}

		/// <summary>
		/// Turns the asynchronous Post into a synchronous call: it posts the handler and blocks
		/// until the handler is done. The lock on syncObj serialises fires coming from several
		/// threads. DynamicInvoke wraps handler exceptions in TargetInvocationException; the inner
		/// exception is kept and rethrown on the firing thread, where the Fire method's catch
		/// reports it.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
          // Set in finally, so the wait ends even when the handler throws something other than
          // TargetInvocationException on the target thread.
          bool finished = false;
          Exception handlerError = null;
          this.invoker.Post(delegate(object obj)
          {
              try {
                  onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
              } catch (System.Reflection.TargetInvocationException ex) {
                  handlerError = ex.InnerException;
              } finally {
                  finished = true;
              }
          }, null);
        while (!finished) ewz.F(syncObj, 10);
        // Rethrown inside the caller's try, so it follows the same error path as an inline handler
        // failure.
        if (handlerError != null) throw handlerError;
    }
		}
		#endregion
		#region SyncRoot
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]

		public object SyncRoot {
			// Both accessors go through the engine, not through the private syncObj that
			// InvokeEvent locks.
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}
		#endregion

		#region BuildDOM
		/// <summary>
		///  When True, an internal object model of the EDI document is created.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(VdareaderBuildDOMs.bdEntireDocument)]
		[Browsable(true)]
		[Description("When True, an internal object model of the EDI document is created.")]
		[Category("VDAReader")]
		public VdareaderBuildDOMs BuildDOM {
			get {
        // Like every property here, an ewr from the engine is rethrown as
        // IPWorksEDIVdareaderException, so callers need to catch only that type. The int is cast
        // to the enum without a range check.
        try {
          return (VdareaderBuildDOMs) obj.o();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
			set {
        try {
          // Sends the enum as its underlying int; the constructor's obj.w(0) is the same call.
          obj.w((int)value);
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
        }
			}
		}
		#endregion

		#region EDIStandardVersion
		/// <summary>
		///  The version of the EDI specification.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("The version of the EDI specification.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string EDIStandardVersion {
			get {
        try {
          // Read-only: no setter exists, and the value comes from the engine on each read.
          return obj.L();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region ExtraData
		/// <summary>
		///  Extra data that has not been parsed by the component.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Extra data that has not been parsed by the component.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string ExtraData {
			get {
        try {
          // Read on each access from the engine; nothing is cached in this class.
          return obj.t();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region InputData
		/// <summary>
		///  The data to parse.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The data to parse.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string InputData {
			get {
        try {
          return obj.M();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
			set {
        try {
          // The same engine call the constructor makes with an empty string.
          obj.H(value);
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
        }
			}
		}
		#endregion

		#region InputFile
		/// <summary>
		///  The file to parse.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("The file to parse.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string InputFile {
			get {
        try {
          return obj.V();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
			set {
        try {
          // Stored by the engine; this class does not check the path.
          obj.o(value);
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
        }
			}
		}
		#endregion

		#region Offset
		/// <summary>
		///  Current offset of the document being parsed.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Current offset of the document being parsed.")]
		[Category("VDAReader")]
		[DefaultValue(0L)]
		public long Offset {
			get {
        try {
          // A long, so positions beyond int.MaxValue fit.
          return obj.a();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region SchemaFormat
		/// <summary>
		///  The format of the schema file.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("The format of the schema file.")]
		[Category("VDAReader")]
		[DefaultValue(VdareaderSchemaFormats.schemaAutomatic)]
		public VdareaderSchemaFormats SchemaFormat {
			get {
        try {
          return (VdareaderSchemaFormats) obj.H();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
			set {
        try {
          // Sends the enum as its int; the constructor's obj.S(0) is the same call.
          obj.S((int)value);
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
        }
			}
		}
		#endregion

		#region XChildren
		/// <summary>
		///  Number of child elements of the current segment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("Number of child elements of the current segment.")]
		[Category("VDAReader")]
		[DefaultValue(0)]
		public int XChildren {
			get {
        try {
          return obj.uJ();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region XElements
		/// <summary>
		///  Collection of elements in the current EDI segment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Collection of elements in the current EDI segment.")]
		[Category("VDAReader")]
		public EDIElementList XElements {
			get {
        try {
          // Each read builds a new EDIElementList around obj.uY(), so two reads return two
          // distinct wrapper objects.
          return new EDIElementList(obj.uY(),true);
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region XPath
		/// <summary>
		///  Provides a way to point to a specific segment in the document.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Provides a way to point to a specific segment in the document.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string XPath {
			get {
        try {
          return obj.uQ();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
			set {
        try {
          // The same engine call the constructor makes with "".
          obj.M(value);
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
        }
			}
		}
		#endregion

		#region XSegment
		/// <summary>
		///  The name of the current segment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("The name of the current segment.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string XSegment {
			get {
        try {
          return obj.uW();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region XSegmentNumber
		/// <summary>
		///  The number of the current segment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("The number of the current segment.")]
		[Category("VDAReader")]
		[DefaultValue(0)]
		public int XSegmentNumber {
			get {
        try {
          return obj.uu();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region XSegmentType
		/// <summary>
		///  Indicates the current segment type.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("Indicates the current segment type.")]
		[Category("VDAReader")]
		[DefaultValue(VdareaderXSegmentTypes.stNone)]
		public VdareaderXSegmentTypes XSegmentType {
			get {
        try {
          // The engine's int is cast without checks, so unknown values come back as undeclared
          // enum members.
          return (VdareaderXSegmentTypes) obj.uf();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region XTag
		/// <summary>
		///  The tag of the current segment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("The tag of the current segment.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string XTag {
			get {
        try {
          return obj.uG();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion

		#region XTransactionCode
		/// <summary>
		///  The transaction code of the current segment.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("The transaction code of the current segment.")]
		[Category("VDAReader")]
		[DefaultValue("")]
		public string XTransactionCode {
			get {
        try {
          return obj.n();
        }
        catch (alviVia.ewr ex) {
          throw new IPWorksEDIVdareaderException(ex);
			  }
			}
		}
		#endregion


    #region Methods
		/// <summary>
		/// RTKCheck sits outside the try, so a key failure surfaces unwrapped, while engine errors
		/// are wrapped.
		/// </summary>
		public void CompileSchema(string xsdSchema, string binSchema) {
			RTKCheck();
      try {
        obj.n(xsdSchema, binSchema);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// Four keys are answered locally before RTKCheck, so they work even if the key check would
		/// fail; those comparisons are exact and case-sensitive. A string starting with
		/// UseFIPSCompliantAPI, in any case and after leading spaces, that has '=' after its first
		/// character also calls Jai.E(rtk) and is then passed on. Example: "
		/// usefipscompliantapi=true" matches, but "UseFIPSCompliantAPI" alone does not. Null
		/// reaches obj.TO.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Config")]
		public string Config(string configurationString) {
      if (configurationString == "NodeID") return alviVia.BhC.F();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return alviVia.Jai.E(69, typeof(Vdareader), rtk, "");
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) alviVia.Jai.E(rtk);
			RTKCheck();
      try {
        return obj.TO(configurationString);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// Returns whatever text the engine produces; no formatting is done here.
		/// </summary>
		public string DisplaySchemaInfo() {
			RTKCheck();
      try {
        return obj.JM();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		public string DisplayXMLInfo() {
			RTKCheck();
      try {
        return obj.uI();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// Like every method below, it runs RTKCheck before touching the engine.
		/// </summary>
		public void Flush() {
			RTKCheck();
      try {
        obj.uD();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// The returned string comes from the engine unchanged.
		/// </summary>
		public string GenerateAck() {
			RTKCheck();
      try {
        return obj.ur();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// The parameter named XPath shadows the property inside this method, so the argument, not
		/// the current XPath property, goes to obj.q.
		/// </summary>
		public bool HasXPath(string XPath) {
			RTKCheck();
      try {
        return obj.q(XPath);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		public void LoadSchema(string fileName) {
			RTKCheck();
      try {
        obj.xe(fileName);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// The stream is wrapped in a BSi before the engine sees it; this method does not close it.
		/// </summary>
		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
      try {
        obj.xl(new BSi(schemaStream));
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// Engine errors come back as IPWorksEDIVdareaderException; handler failures during the
		/// call go through OnError and obj.TT.
		/// </summary>
		public void Parse() {
			RTKCheck();
      try {
        obj.uK();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		public void Reset() {
			RTKCheck();
      try {
        obj.uo();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// Wraps the stream in a BSi, like LoadSchemaStream; the caller still owns the stream.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
      try {
        obj.B(new BSi(inputStream));
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}

		/// <summary>
		/// The result comes from obj.k; an ewr is wrapped like everywhere else instead of turning
		/// into false.
		/// </summary>
		public bool TryXPath(string xpath) {
			RTKCheck();
      try {
        return obj.k(xpath);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIVdareaderException(ex);
		  }
		}
  #endregion

  }

}
