using System;
using System.Threading;
using System.ComponentModel;
using System.Runtime;
using System.Security;

namespace nsoftware.async.IPWorksEDI {
/// <summary>
///   The Tradacomsvalidator component validates a TRADACOMS data file against a TRADACOMS schema.
/// </summary>
/// <remarks>
///   <para>The <b>Tradacomsvalidator</b> component validates an input file (or string) against a schema. The same component can be used to validate against multiple schemas, repeatedly calling <link Validate, Validate> method. If you want to validate multiple instances of the same file, or the same buffer, validate against one schema.</para>
///  
///   <para>Firstly, to validate (or load) a schema, call the <link Tradacomsvalidator.LoadSchema, LoadSchema> method. After that you set the input file, by setting <link Tradacomsvalidator.InputFile, InputFile> property or setting the input data directly, by setting <link Tradacomsvalidator.InputData, InputData> property. </para> 
///  
///   <para>Note that a valid input file name needs to be provided before calling the <link Tradacomsvalidator.Validate, Validate> method. The input file specified will be loaded and validated against the schema.</para>
///  
///   <para>If you wish to validate several files using the same schema, you then only need to call <link Tradacomsvalidator.Reset, Reset> instead of <link Tradacomsvalidator.LoadSchema, LoadSchema>. It is not necessary to reload the schema at every validation.</para> 
///  
///   <para>You may call <link Tradacomsvalidator.CompileSchema, CompileSchema> to compile an XSD schema into a binary schema file, which can then be loaded with <link Tradacomsvalidator.LoadSchema, LoadSchema> when <link Tradacomsvalidator.SchemaFormat, SchemaFormat> is set to schemaBinary.</para>
///  
///   <para>Binary schemas are compiled versions of the schema with optimizations.</para>
/// 
///   <para><b>Validating Files</b></para> 
/// <para>When you validate a file, first load the schema with <link Tradacomsvalidator.LoadSchema, LoadSchema><blockquote>Tradacomsvalidator.LoadSchema(MySchemaFile)</blockquote>if you choose to begin with an uncompiled schema file, </para><para>or compile it with
/// <link Tradacomsvalidator.CompileSchema, CompileSchema> and then load the compiled schema binary file<blockquote>Tradacomsvalidator.CompileSchema(XSDFileIn, BinaryFileOut)<para>Tradacomsvalidator.SchemaFormat = TradacomsvalidatorSchemaFormats.schemaBinary</para><para>Tradacomsvalidator.LoadSchema(BinaryFileOut)</para></blockquote> </para>
///  
///   <para>Now set the input using either <link Tradacomsvalidator.InputFile, InputFile> or <link Tradacomsvalidator.InputData, InputData><blockquote>Tradacomsvalidator.InputFile = MyInputFile </blockquote> and validate it against the schema you specified:<blockquote>Tradacomsvalidator.Validate()</blockquote> or for streaming:
/// <blockquote>Tradacomsvalidator.SetInputStream(ms)</blockquote><blockquote>Tradacomsvalidator.Validate()</blockquote> </para>
///  </remarks>
	[DefaultEvent("OnValidationError")]
	[LicenseProvider(typeof(TradacomsvalidatorExtraValues))]
	public class Tradacomsvalidator : System.ComponentModel.Component, alviVia.Jgu, alviVia.Jdr {
		private static readonly Object licenseManagerLock = new Object();
		/// <summary>
		/// Never assigned in the shown code, so GetHttpContext falls back to GetHttpContextBase,
		/// which returns null; the hosted-context branch in the constructor then does not run.
		/// </summary>
		private static volatile Object httpCtx = null;

		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static Object GetHttpContextBase() {
			return null;
		}

		private alviVia.Jww obj;

		// Declare the object synchronizer
		private object syncObj;

		private string rtk;

		#region Constructors / Destructors
		public Tradacomsvalidator() : this(null, null) { }

		public Tradacomsvalidator(string rtk) : this(null, rtk) { }

		public Tradacomsvalidator(System.ComponentModel.IContainer container) : this(container, null) { }

		// Constructor of Tradacomsvalidator
		public Tradacomsvalidator(System.ComponentModel.IContainer container, string rtk){
			if(container != null)
				container.Add(this);
			// Errors of type Jqo while configuring obj are swallowed, so construction still
			// reaches the license check.
			try {
                syncObj = new object();
				obj = new alviVia.Jww(this, syncObj);
				((alviVia.JY)obj).E("IPWorksEDI");
				obj.C("8797");
				obj.j("");
				obj.Y(0);
                
			}
			catch (alviVia.Jqo)
			{
			}
			// License resolution order: an already satisfied check wins, then an explicit runtime
			// key, then a runtime check inside a hosted web context, and otherwise the standard
			// LicenseManager validation, whose License is kept in lob and released in MyDispose.
			if (alviVia.JY.F())
            {
                rtk_pass = true;
            }
            else if (!string.ReferenceEquals(rtk, null))
            {
                this.rtk = rtk;
                RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// Locking on the LicenseManager type serializes the context swap below with other
				// code using the same lock, so two components cannot interleave replacing and
				// restoring CurrentContext.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					// Save and restore CurrentContext, to prevent a leak when executed inside ASP.NET
					System.ComponentModel.LicenseContext previousContext = System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
						// LockContext keeps CurrentContext from being changed by others while this
						// component validates; UnlockContext in finally must use the same lock
						// object.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsvalidator), this);
					}
					catch (Exception)
					{
					}
					finally
					{
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						// Restored in finally, after unlocking, so a failed validation still
						// leaves the process-wide context as it was.
						System.ComponentModel.LicenseManager.CurrentContext = previousContext;
					}
				}
			}
			else
			{
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsvalidator), this);
			}
        }

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Editor("nsoftware.async.IPWorksEDI.AboutTradacomsvalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The value is fixed; the empty setter exists only so the designer can treat the
			// property as read-write.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set {}
		}


		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("TRADACOMSValidator")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// With no key set, one is derived and cached in rtk; any failure while deriving is
			// swallowed and the getter returns an empty string instead of null.
			get { if (null != rtk && rtk.Length > 0) return rtk; else {try {int s = 0; rtk = alviVia.M.G(33, typeof(Tradacomsvalidator), ref s);} catch (Exception) { } return rtk ?? "";} }
			// Null or empty values are ignored and leave the current key in place; only the
			// literal "-" clears it.
			set { if (null != value && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
		}

        private bool rtk_pass = false;

        /// <summary>
        /// Performs the runtime key check at most once per instance; rtk_pass stays true
        /// afterwards, and is also set directly by the constructor when the first check succeeds.
        /// </summary>
        private void RTKCheck()
        {
            if (!rtk_pass)
            {
                alviVia.M.k(33, typeof(Tradacomsvalidator), rtk);
                rtk_pass = true;
            }
        }

		#endregion

		#region Dispose

		/// <summary>
		/// Releases the license and disposes obj. lob is nulled so a repeated call does not dispose
		/// it twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		/// <summary>
		/// MyDispose runs on every call, but the guards are disposed only once; the disposed flag
		/// also makes later async calls bypass the guards. base.Dispose runs even if disposing a
		/// guard throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
					CompileSchemaGuard.Dispose();
					ConfigGuard.Dispose();
					DisplaySchemaInfoGuard.Dispose();
					DisplayXMLInfoGuard.Dispose();
					FlushGuard.Dispose();
					LoadSchemaGuard.Dispose();
					LoadSchemaStreamGuard.Dispose();
					ResetGuard.Dispose();
					SetInputStreamGuard.Dispose();
					ValidateGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
		
		private bool disposed = false;
		#endregion

		#region Events
		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event System.EventHandler<TradacomsvalidatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndFunctionalGroup != null) {
				TradacomsvalidatorEndFunctionalGroupEventArgs e = new TradacomsvalidatorEndFunctionalGroupEventArgs();
				// The charset is read from obj when the arguments are built, so handlers see the
				// value current at the time the event fires.
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					// When no InvokeThrough context is set, or the caller already runs on it, the
					// handler is called directly on this thread; otherwise it is marshalled and
					// this call blocks until it completes.
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndFunctionalGroup, e); 
					} else {
						OnEndFunctionalGroup(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event System.EventHandler<TradacomsvalidatorEndInterchangeEventArgs> OnEndInterchange;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
				TradacomsvalidatorEndInterchangeEventArgs e = new TradacomsvalidatorEndInterchangeEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndInterchange, e); 
					} else {
						OnEndInterchange(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event System.EventHandler<TradacomsvalidatorEndLoopEventArgs> OnEndLoop;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
				TradacomsvalidatorEndLoopEventArgs e = new TradacomsvalidatorEndLoopEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndLoop, e); 
					} else {
						OnEndLoop(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event System.EventHandler<TradacomsvalidatorEndTransactionEventArgs> OnEndTransaction;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
				TradacomsvalidatorEndTransactionEventArgs e = new TradacomsvalidatorEndTransactionEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndTransaction, e); 
					} else {
						OnEndTransaction(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<TradacomsvalidatorErrorEventArgs> OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TradacomsvalidatorErrorEventArgs e = new TradacomsvalidatorErrorEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e); 
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event System.EventHandler<TradacomsvalidatorResolveSchemaEventArgs> OnResolveSchema;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
				TradacomsvalidatorResolveSchemaEventArgs e = new TradacomsvalidatorResolveSchemaEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnResolveSchema, e); 
					} else {
						OnResolveSchema(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a data segment in a transaction set is read.</summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event System.EventHandler<TradacomsvalidatorSegmentEventArgs> OnSegment;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
				TradacomsvalidatorSegmentEventArgs e = new TradacomsvalidatorSegmentEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSegment, e); 
					} else {
						OnSegment(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event System.EventHandler<TradacomsvalidatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
				TradacomsvalidatorStartFunctionalGroupEventArgs e = new TradacomsvalidatorStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartFunctionalGroup, e); 
					} else {
						OnStartFunctionalGroup(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event System.EventHandler<TradacomsvalidatorStartInterchangeEventArgs> OnStartInterchange;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
				TradacomsvalidatorStartInterchangeEventArgs e = new TradacomsvalidatorStartInterchangeEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartInterchange, e); 
					} else {
						OnStartInterchange(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event System.EventHandler<TradacomsvalidatorStartLoopEventArgs> OnStartLoop;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
				TradacomsvalidatorStartLoopEventArgs e = new TradacomsvalidatorStartLoopEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Name = name;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartLoop, e); 
					} else {
						OnStartLoop(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event System.EventHandler<TradacomsvalidatorStartTransactionEventArgs> OnStartTransaction;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
				TradacomsvalidatorStartTransactionEventArgs e = new TradacomsvalidatorStartTransactionEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartTransaction, e); 
					} else {
						OnStartTransaction(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary>Fires whenever a validation error is encountered.</summary>
		[Description("Fires whenever a validation error is encountered.")]
		public event System.EventHandler<TradacomsvalidatorValidationErrorEventArgs> OnValidationError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
			if (OnValidationError != null) {
				TradacomsvalidatorValidationErrorEventArgs e = new TradacomsvalidatorValidationErrorEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ErrorCode = errorCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._TechnicalErrorCode = technicalErrorCode;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				e._Line = line;
				e._Column = column;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnValidationError, e); 
					} else {
						OnValidationError(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}
		/// <summary>
		/// Calls OnError directly on the current thread, without marshalling through InvokeThrough
		/// and without catching exceptions thrown by its handlers. Charset is left unset on these
		/// arguments.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce)
		{
			if (OnError != null)
			{
				TradacomsvalidatorErrorEventArgs ex = new TradacomsvalidatorErrorEventArgs();
				ex._ErrorCode = ce.n();
				ex._Description = ce.S();
				OnError(this, ex);
			}
		}
#region InvokeThrough
        /// <summary>
        ///   If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public System.Threading.SynchronizationContext InvokeThrough
        {
            get
            {
                return invoker;
            }
            set
            {
                invoker = value;
            }
        }

        /// <summary>
        /// Runs a handler on the InvokeThrough context and blocks the calling thread until it has
        /// finished, so event arguments the handler changes are visible to the caller when this
        /// returns. Callers use this only when the current context is not the invoker; posting to
        /// the context the caller is already on would leave this loop waiting on work that cannot
        /// run.
        /// </summary>
        private void InvokeEvent(System.Delegate onEventDelegate, Object onEventArgs)
        {
            // Holding syncObj serializes marshalled events, so only one posted handler is
            // outstanding at a time.
            lock(syncObj)
            {
                bool finished = false;
                Exception handlerError = null;
                invoker.Post(delegate
                {
                    try
                    {
                        onEventDelegate.DynamicInvoke(this, onEventArgs);
                    }
                    catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                    finally
                    {
                        // Set in finally so the wait below ends even when the handler throws; the
                        // exception is then rethrown here after the wait.
                        finished = true;
                    }
                },
                null);

                // Polls every 10 ms on syncObj rather than waiting on a signal.
                while (!finished)
                {
                    alviVia.Jq.I(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
           
        }

#endregion
		#endregion

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Object SyncRoot {
			get {
				return ((alviVia.JY)obj).k();
			}
			set {
				obj.T(value);
			}
		}

		#region Properties

		/// <summary>
		///   The version of the EDI specification.
		/// </summary>
		/// <remarks>
		///   This property contains the standard version for the current document.
		/// </remarks>
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The version of the EDI specification.")]
		[Category("TRADACOMSValidator")]
		public string EDIStandardVersion {
			get {
				try {
					return obj.E();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
			}
			
		}

		/// <summary>
		///   The data to parse.
		/// </summary>
		/// <remarks>
		///   When <b>Validate</b> is called, the component will parse the TRADACOMS data provided
		///   in this property or use the file specified by the
		///   <link Tradacomsvalidator.InputFile, InputFile> property.
		/// 
		///   If this property is not empty, it will be used as the source of the TRADACOMS, and
		///   <link Tradacomsvalidator.InputFile, InputFile> will be ignored.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The data to parse.")]
		[DefaultValue("")]
		[Category("TRADACOMSValidator")]
		public string InputData {
			get {
				try {
					return obj.P();
				}
				catch (alviVia.Jqo ex)
				{
					IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
					throw e;
				}
			}
			
			set {
				try {
					obj.j(value);
				}
				catch (alviVia.Jqo ex) {
					IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
					throw e;
				}
			}
			
		}

		/// <summary>
		///   The file to parse.
		/// </summary>
		/// <remarks>
		///   When <b>Validate</b> is called, the component will parse the TRADACOMS data contained
		///   in the file named by this property. If <link Tradacomsvalidator.InputData, InputData> 
		///   is not empty, it will be used as the source of the EDI file and the value of this property will be ignored.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to parse.")]
		[DefaultValue("")]
		[Category("TRADACOMSValidator")]
		public string InputFile {
			get {
				try {
					return obj.t();
				}
				catch (alviVia.Jqo ex)
				{
					IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
					throw e;
				}
			}
			
			set {
				try {
					obj.D(value);
				}
				catch (alviVia.Jqo ex) {
					IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
					throw e;
				}
			}
			
		}

		/// <summary>
		///   The format of the schema file.
		/// </summary>
		/// <remarks>
		///   This property is used to pick the appropriate code path when validating the file. Options are schemaXsd, schemaBinary, and schemaAutomatic.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(TradacomsvalidatorSchemaFormats.schemaAutomatic)]
		[Category("TRADACOMSValidator")]
		[Description("The format of the schema file.")]
		[Browsable(true)]
		public TradacomsvalidatorSchemaFormats SchemaFormat {
			get {
				try {
					// The enum is cast from the stored integer, so the enum member values must
					// stay aligned with the codes obj uses; the setter stores the integer in the
					// same way.
					return (TradacomsvalidatorSchemaFormats)((alviVia.Jed)obj).j();
				}
				catch (alviVia.Jqo ex)
				{
					IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
					throw e;
				}
			}
			
			set {
				try {
					obj.Y((int) value);
				}
				catch (alviVia.Jqo ex) {
					IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
					throw e;
				}
			}
			
		}

		/// <summary>
		///   Collection of validation errors for the current document.
		/// </summary>
		/// <remarks>
		///   This collection contains the validation errors present in the current doucment.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TRADACOMSValidator")]
		[Description("Collection of validation errors for the current document.")]
		public ValidationErrorDetailList ValidationErrors {
			get {
				try {
					// A new list wrapper is built on every read, so callers should keep the result
					// instead of reading the property repeatedly inside a loop.
					return new ValidationErrorDetailList(obj.n(), true);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				
			}
		}

		#endregion Properties

		#region Methods
		/// <summary>
		///   Compiles the schema and optionally sets a binary schema file.
		/// </summary>
		/// <remarks>
		///   The <b>CompileSchema</b> method is used when the developer wants to compile a large schema for repeated use.
		///   The schema file set needs to be a valid XSD file. <b>CompileSchema</b> compiles the XSD schema and saves
		///   the binary schema to the file named by binSchema. The compiled schema can then be loaded with
		///   <link Tradacomsvalidator.LoadSchema, LoadSchema> when <link Tradacomsvalidator.SchemaFormat, SchemaFormat>
		///   is set to schemaBinary.
		/// </remarks>
		public System.Threading.Tasks.Task CompileSchema(string xsdSchema, string binSchema) {
			return CompileSchema(xsdSchema, binSchema, System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task CompileSchema(string xsdSchema, string binSchema, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool compileSchemaHeld = false;
			try {
				if (!disposed) { await CompileSchemaGuard.WaitAsync(cancellationToken); compileSchemaHeld = true; }
				obj.n(cancellationToken);
				await obj.P(xsdSchema, binSchema);
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && compileSchemaHeld) CompileSchemaGuard.Release();
			}
		}
		
		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public System.Threading.Tasks.Task<string> Config(string configurationString) {
			return Config(configurationString, System.Threading.CancellationToken.None);
		}
		
		/// <summary>
		/// The informational keys below are answered before the license check and without taking
		/// the guard, so they work even when no runtime key has been validated.
		/// </summary>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			if (configurationString == "NodeID") {
				return alviVia.wB.a();
			}

			if (configurationString == "BuildInfo") {
				return "22.0.8797";
			}

			if (configurationString == "MajorVersion") {
				return "22";
			}

			if (configurationString == "LicenseInfo") {
				return alviVia.M.W(33, typeof(Tradacomsvalidator), rtk, "");
			}

			// A setting that assigns UseFIPSCompliantAPI (leading whitespace ignored, name
			// case-insensitive, '=' after the first character) is passed to the license layer
			// before the general check and the configuration call.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				alviVia.M.N(rtk);

			RTKCheck();

			bool configHeld = false;
			try {
				if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
				((alviVia.JY) obj).n(cancellationToken);
				string ret = String.Empty;
				ret = await ((alviVia.JY) obj).U(configurationString);
				return ret;
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				IPWorksEDITradacomsvalidatorException e = new IPWorksEDITradacomsvalidatorException(ex);
				throw e;
			}
			finally {
				((alviVia.JY) obj).n(System.Threading.CancellationToken.None);
				if (!disposed && configHeld) ConfigGuard.Release();
			}
		}
		
		/// <summary>
		///   Provides a human-readable tree representation of the DFE tree.
		/// </summary>
		/// <remarks>
		///   This information is the human-readable representation of the schema after 
		///   loading.
		/// </remarks>
		public System.Threading.Tasks.Task<string> DisplaySchemaInfo() {
			return DisplaySchemaInfo(System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool displaySchemaInfoHeld = false;
			try {
				if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken); displaySchemaInfoHeld = true; }
				obj.n(cancellationToken);
				System.Threading.Tasks.Task<string> task = obj.L();
				return (await task);
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && displaySchemaInfoHeld) DisplaySchemaInfoGuard.Release();
			}
		}
		
		/// <summary>
		///   Returns the schema validated messages in human readable XML version as a string.
		/// </summary>
		/// <remarks>
		///   This information is the human-readable XML representation of the schema validated
		///   document contained within the IPWorksEDI object.
		/// </remarks>
		public System.Threading.Tasks.Task<string> DisplayXMLInfo() {
			return DisplayXMLInfo(System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task<string> DisplayXMLInfo(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool displayXMLInfoHeld = false;
			try {
				if (!disposed) { await DisplayXMLInfoGuard.WaitAsync(cancellationToken); displayXMLInfoHeld = true; }
				obj.n(cancellationToken);
				System.Threading.Tasks.Task<string> task = obj.BP();
				return (await task);
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && displayXMLInfoHeld) DisplayXMLInfoGuard.Release();
			}
		}
		
		public System.Threading.Tasks.Task Flush() {
			return Flush(System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task Flush(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool flushHeld = false;
			try {
				if (!disposed) { await FlushGuard.WaitAsync(cancellationToken); flushHeld = true; }
				obj.n(cancellationToken);
				await obj.Bc();
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && flushHeld) FlushGuard.Release();
			}
		}
		
		/// <summary>
		///   Loads schema from the specified file
		/// </summary>
		/// <remarks>
		///   The <b>LoadSchema</b> method is used to load the schema from a file.
		/// </remarks>
		public System.Threading.Tasks.Task LoadSchema(string fileName) {
			return LoadSchema(fileName, System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool loadSchemaHeld = false;
			try {
				if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken); loadSchemaHeld = true; }
				obj.n(cancellationToken);
				await obj.If(fileName);
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && loadSchemaHeld) LoadSchemaGuard.Release();
			}
		}
		
		/// <summary>
		///   Loads the schema input stream as a schema format object.
		/// </summary>
		/// <remarks>
		///   The <b>LoadSchemaStream</b> method is used when the developer wants to read the schema from an InputStream.
		/// </remarks>
		public System.Threading.Tasks.Task LoadSchemaStream(global::System.IO.Stream schemaStream) {
			return LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task LoadSchemaStream(global::System.IO.Stream schemaStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool loadSchemaStreamHeld = false;
			try {
				if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken); loadSchemaStreamHeld = true; }
				obj.n(cancellationToken);
				// The cast requires the caller's stream to be of that type; any other Stream
				// raises InvalidCastException here, which the catch below does not convert.
				await obj.IJ((alviVia.JaJ)schemaStream);
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && loadSchemaStreamHeld) LoadSchemaStreamGuard.Release();
			}
		}
		
		/// <summary>
		///   The Reset method resets the internal structures of the control but does not unload a schema.
		/// </summary>
		/// <remarks>
		///   Once the Validate is called, the Tradacomsvalidator component instantiates different structures within itself to bring back the right schema information.
		///   The <b>Reset</b> method resets these structures but keep tuned with schema settings.
		///   One must call <b>Reset</b> always before validating a new file.
		///   It is not mandatory to call <b>Reset</b> the first time the validator is called. 
		/// </remarks>
		public System.Threading.Tasks.Task Reset() {
			return Reset(System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool resetHeld = false;
			try {
				if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
				obj.n(cancellationToken);
				await obj.Bd();
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && resetHeld) ResetGuard.Release();
			}
		}
		
		/// <summary>
		///   Sets the input stream to the one specified.
		/// </summary>
		/// <remarks>
		///   The <b>SetInputStream</b> method is used when the developer wants to set an input stream for validation.
		/// </remarks>
		public System.Threading.Tasks.Task SetInputStream(global::System.IO.Stream inputStream) {
			return SetInputStream(inputStream, System.Threading.CancellationToken.None);
		}
		
		public async System.Threading.Tasks.Task SetInputStream(global::System.IO.Stream inputStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool setInputStreamHeld = false;
			try {
				if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken); setInputStreamHeld = true; }
				obj.n(cancellationToken);
				await obj.M((alviVia.JaJ)inputStream);
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
			}
		}
		
		/// <summary>
		///   Validates data against the schema.
		/// </summary>
		/// <remarks>
		///   The <b>Validate</b> method is used to validate a block of data against the schema.
		/// </remarks>
		public System.Threading.Tasks.Task Validate() {
			return Validate(System.Threading.CancellationToken.None);
		}
		
		/// <summary>
		/// Takes the Validate guard, so a second Validate on the same instance waits for the first;
		/// Reset, SetInputStream and the other methods use their own guards and are not blocked by
		/// it.
		/// </summary>
		public async System.Threading.Tasks.Task Validate(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool validateHeld = false;
			try {
				if (!disposed) { await ValidateGuard.WaitAsync(cancellationToken); validateHeld = true; }
				obj.n(cancellationToken);
				await obj.S();
			}
			catch (alviVia.Jqo ex)
			{
				CheckCancelException(ex);
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && validateHeld) ValidateGuard.Release();
			}
		}
		/// <summary>
		/// Walks the whole InnerException chain and rethrows the first TaskCanceledException found,
		/// so a cancelled call surfaces as cancellation instead of being wrapped in
		/// IPWorksEDITradacomsvalidatorException. Returns normally when no link in the chain is a
		/// cancellation.
		/// </summary>
		private void CheckCancelException(Exception e) {
				while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException) throw e;
				e = e.InnerException;
			}
		}
		
		// Guards to prevent async methods from being called multiple times
		private System.Threading.SemaphoreSlim CompileSchemaGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim DisplaySchemaInfoGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim DisplayXMLInfoGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim FlushGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim LoadSchemaGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim LoadSchemaStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim SetInputStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
		private System.Threading.SemaphoreSlim ValidateGuard = new System.Threading.SemaphoreSlim(1, 1);
		
		#endregion Methods

        /// <summary>
        /// Null means events are raised directly on whichever thread is doing the work.
        /// </summary>
        private System.Threading.SynchronizationContext invoker = null;
        private global::System.ComponentModel.License lob = null;
	}

}
