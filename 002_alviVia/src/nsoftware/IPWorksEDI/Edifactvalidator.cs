namespace nsoftware.IPWorksEDI {
    using System;
    using System.Threading;
    using System.ComponentModel;
    using System.ComponentModel.Design ;
    using System.IO;
    using alviVia;

    #region Edifactvalidator Class
    [LicenseProvider(typeof(EdifactvalidatorExtraValues))]
    [DefaultEvent("OnValidationError")]
    public class Edifactvalidator : Component, BLr, Bie {

		#region Public Static Properties
		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.IPWorksEDI.AboutEdifactvalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			// Fixed text. The empty setter lets designer-serialized values load without error.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("EDIFACTValidator")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			// Caches the key after the first successful lookup. A lookup failure is ignored, and
			// the getter then returns an empty string, never null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int ret_code = 0;
					rtk = alviVia.Jai.o(51, typeof(Edifactvalidator), ref ret_code);
				} catch(Exception) { }
				return rtk == null ? "" : rtk; 
			}
			// Null or empty values are ignored, so the key cannot be blanked this way. Only the
			// value "-" clears the cached key.
			set { 
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if(value == "-") rtk = null; 
			}
		}
		#endregion

		#region Public Shared Methods

		#endregion
		
		static private object httpCtx = null;
		private static object GetHttpContext()
		{
			try 
			{
				// GetHttpContextBase always returns null and httpCtx is never assigned here, so
				// this method always yields null. The HTTP branch in the constructor is therefore
				// never taken.
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch 
			{
				return null;
			}
		}
		private static object GetHttpContextBase(){
		    return null;
		}

		private Bdf obj;
		private Object syncObj;

		#region Constants and Structures
		#endregion
		
		#region Initialization and Termination

		/// <summary>Creates an instance of the control with default properties.</summary>
		public Edifactvalidator() : this(null, null) { 
		}

		/// <summary>Creates an instance of the control with a specified runtime key.</summary>
		public Edifactvalidator(string rtk) : this(null, rtk) { 
		}

		/// <summary>Creates an instance of the control in the specified container.</summary>
		public Edifactvalidator(System.ComponentModel.IContainer container) : this(container, null) { 
		}
		
		private bool rtk_pass = false;
		/// <summary>Creates an instance of the control with a specified runtime key in the container.</summary>
		public Edifactvalidator(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) 
				container.Add(this);
			
			// The obj setup sits in try/catch, so an ewr thrown during setup is swallowed. Any
			// member used afterwards then depends on obj having been created.
			try {
			syncObj = new Object();
			obj  = new Bdf(this, syncObj);
			obj.u("IPWorksEDI");
			obj.E("8797");
			obj.H("");
			obj.S(0);
			} catch (ewr) {
				}
			
			// An explicit key skips LicenseManager validation entirely, and lob stays null.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			// If a GetHttpContext is available and we currently are at runtime
			// Try to do this trick to set the current license context
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type keeps concurrent constructors from swapping
				// CurrentContext over each other.
				lock (typeof(LicenseManager)) {
				  LicenseContext prev = LicenseManager.CurrentContext;
				  try
				  {
				    LicenseManager.CurrentContext = new Jat();
				    LicenseManager.LockContext(licenseManagerLock);
				    LicenseManager.Validate(typeof(Edifactvalidator), this);
				  }
				  catch (System.Exception) { }
				  finally
				  {
				    LicenseManager.UnlockContext(licenseManagerLock);
				    LicenseManager.CurrentContext = prev;
				  }
			}
			} else {
				// Keeps the License so that MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Edifactvalidator), this);
			}
		}
		private static readonly object licenseManagerLock = new object();
		#endregion

		#region MyDispose Implementation
		private License lob = null;
		/// <summary>
		/// Releases the License first, then obj. lob is nulled so a second Dispose does not release
		/// the License twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		#endregion

		#region IDisposable Implementation

		/// <summary>
		/// base.Dispose runs in finally, so container removal still happens if releasing obj
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Delegates

		public delegate void OnEndFunctionalGroupHandler(object sender, EdifactvalidatorEndFunctionalGroupEventArgs e);
		public delegate void OnEndInterchangeHandler(object sender, EdifactvalidatorEndInterchangeEventArgs e);
		public delegate void OnEndLoopHandler(object sender, EdifactvalidatorEndLoopEventArgs e);
		public delegate void OnEndTransactionHandler(object sender, EdifactvalidatorEndTransactionEventArgs e);
		public delegate void OnErrorHandler(object sender, EdifactvalidatorErrorEventArgs e);
		public delegate void OnResolveSchemaHandler(object sender, EdifactvalidatorResolveSchemaEventArgs e);
		public delegate void OnSegmentHandler(object sender, EdifactvalidatorSegmentEventArgs e);
		public delegate void OnStartFunctionalGroupHandler(object sender, EdifactvalidatorStartFunctionalGroupEventArgs e);
		public delegate void OnStartInterchangeHandler(object sender, EdifactvalidatorStartInterchangeEventArgs e);
		public delegate void OnStartLoopHandler(object sender, EdifactvalidatorStartLoopEventArgs e);
		public delegate void OnStartTransactionHandler(object sender, EdifactvalidatorStartTransactionEventArgs e);
		public delegate void OnValidationErrorHandler(object sender, EdifactvalidatorValidationErrorEventArgs e);
		#endregion

		#region Events

		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndFunctionalGroup != null) {
				EdifactvalidatorEndFunctionalGroupEventArgs e = new EdifactvalidatorEndFunctionalGroupEventArgs();
				// Charset is read from obj at the time the event fires, not taken from the
				// caller's arguments.
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					// Marshals only when a context is set and differs from the current one.
					// Otherwise the handler runs inline, which avoids blocking a thread that waits
					// on its own context. The same test appears in every Fire method.
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnEndFunctionalGroup, e);
					}
					else OnEndFunctionalGroup(this, e);
				} catch (Exception ex) {
					// Each Fire method turns a handler exception into an ewr with code -1. It
					// reports that ewr to OnError and then passes it to obj.TT, so handler
					// failures are not swallowed silently.
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
				EdifactvalidatorEndInterchangeEventArgs e = new EdifactvalidatorEndInterchangeEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnEndInterchange, e);
					}
					else OnEndInterchange(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
				EdifactvalidatorEndLoopEventArgs e = new EdifactvalidatorEndLoopEventArgs();
				e.Charset = ((ewY)obj).H();
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnEndLoop, e);
					}
					else OnEndLoop(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
				EdifactvalidatorEndTransactionEventArgs e = new EdifactvalidatorEndTransactionEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransaction, e);
					}
					else OnEndTransaction(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				EdifactvalidatorErrorEventArgs e = new EdifactvalidatorErrorEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					}
					else OnError(this, e);
				} catch (Exception ex) {
					// No ReportEventError here: reporting a failure of the Error handler through
					// OnError would call that same handler again.
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
				EdifactvalidatorResolveSchemaEventArgs e = new EdifactvalidatorResolveSchemaEventArgs();
				e.Charset = ((ewY)obj).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnResolveSchema, e);
					}
					else OnResolveSchema(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a data segment in a transaction set is read.</summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
				EdifactvalidatorSegmentEventArgs e = new EdifactvalidatorSegmentEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnSegment, e);
					}
					else OnSegment(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
				EdifactvalidatorStartFunctionalGroupEventArgs e = new EdifactvalidatorStartFunctionalGroupEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnStartFunctionalGroup, e);
					}
					else OnStartFunctionalGroup(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
				EdifactvalidatorStartInterchangeEventArgs e = new EdifactvalidatorStartInterchangeEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnStartInterchange, e);
					}
					else OnStartInterchange(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
				EdifactvalidatorStartLoopEventArgs e = new EdifactvalidatorStartLoopEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Name = name;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnStartLoop, e);
					}
					else OnStartLoop(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
				EdifactvalidatorStartTransactionEventArgs e = new EdifactvalidatorStartTransactionEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransaction, e);
					}
					else OnStartTransaction(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}

		/// <summary>Fires whenever a validation error is encountered.</summary>
		[Description("Fires whenever a validation error is encountered.")]
		public event OnValidationErrorHandler OnValidationError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
			if (OnValidationError != null) {
				EdifactvalidatorValidationErrorEventArgs e = new EdifactvalidatorValidationErrorEventArgs();
				e.Charset = ((ewY)obj).H();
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
					if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
						InvokeEvent(OnValidationError, e);
					}
					else OnValidationError(this, e);
				} catch (Exception ex) {
					ewr exc = new ewr(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
					ReportEventError(exc);
					obj.TT(exc);
				}
			}
		}
		

		/// <summary>
		/// Raises OnError directly, not through InvokeEvent, with the code and text of the wrapped
		/// handler exception. It is called from every Fire method except FireError, so a throwing
		/// Error handler cannot trigger itself again.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if(OnError != null) {
				EdifactvalidatorErrorEventArgs e = new EdifactvalidatorErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}
		#endregion
		
		#region Runtime License
		private string rtk;
		/// <summary>
		/// Performs the runtime-key call at most once per instance. rtk_pass is never reset, so
		/// changing RuntimeLicense after the first method call has no further effect here.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.Jai.u(51, typeof(Edifactvalidator), rtk);
				rtk_pass = true;
     			} 
		}
		#endregion

		#region InvokeEvent method

		private SynchronizationContext invoker;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler call to the InvokeThrough context and blocks the calling thread until
		/// that call finishes, so handlers run in the same order as the segments are read. The lock
		/// on syncObj is held for the whole wait, so a second event from another thread queues
		/// behind this one. If the target context never runs the posted callback, this loop never
		/// ends.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post((a) =>{
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					}
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally {
						// Set in finally so the wait below also ends when the handler throws. The
						// exception itself is rethrown here after the wait.
						finished = true;
					}
				}, null);
				// Polls every 10 units of the ewz.F call until the posted callback has run.
				while(!finished) { ewz.F(syncObj, 10); }
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		#region SyncRoot property
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			get {
				return ((ewY)obj).M();
			}
			set {
				obj.Tl(value);
			}
		}
		#endregion
		
		#region Properties

		
		
		/// <summary>
		/// The version of the EDI specification.
		/// </summary>
		[DefaultValue("")]
		[Category("EDIFACTValidator")]
		[Description("The version of the EDI specification.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public string EDIStandardVersion {
			get {
				try {
					return ((BdL)obj).L();
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
			
		}

		/// <summary>
		/// The data to parse.
		/// </summary>
		[Description("The data to parse.")]
		[Category("EDIFACTValidator")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string InputData {
			get {
				try {
					return obj.M();
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
			set {
				try {
					obj.H(value);
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
		}
		
		/// <summary>
		/// The file to parse.
		/// </summary>
		[Category("EDIFACTValidator")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("The file to parse.")]
		public string InputFile {
			get {
				try {
					return ((Bgw)obj).V();
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
			set {
				try {
					obj.o(value);
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
		}
		
		/// <summary>
		/// The format of the schema file.
		/// </summary>
		[Category("EDIFACTValidator")]
		[DefaultValue(EdifactvalidatorSchemaFormats.schemaAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The format of the schema file.")]
		public EdifactvalidatorSchemaFormats SchemaFormat {
			get {
				try {
					// The int from obj is cast straight to the enum. A value without a named
					// member passes through unchecked.
					return (EdifactvalidatorSchemaFormats) obj.H();
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
			set {
				try {
					obj.S((int) value);
				}
				catch(ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
		}
		
		/// <summary>
		/// Collection of validation errors for the current document.
		/// </summary>
		[Description("Collection of validation errors for the current document.")]
		[Category("EDIFACTValidator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		
		public ValidationErrorDetailList ValidationErrors {
			get {
				try {
					// Builds a new list wrapper on every read. Callers that loop over it do better
					// to keep one instance.
					return new ValidationErrorDetailList(obj.L(), true);
				}
				catch (ewr ex) {
					throw new IPWorksEDIEdifactvalidatorException(ex);
				}
			}
				
		}
		#endregion
		
		#region Methods

		
		
		/// <summary>
		/// Pre-compiles the schema from a schema file.
		/// </summary>
		public void CompileSchema(string xsdSchema, string binSchema) {
			RTKCheck();
			try {
				obj.n(xsdSchema, binSchema);
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// These four keys are answered before RTKCheck and without touching obj.
			if (configurationString == "NodeID") return BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return Jai.E(51, typeof(Edifactvalidator), rtk, "");
			// A "UseFIPSCompliantAPI=..." setting first passes the runtime key to Jai.E, before
			// the setting itself reaches obj. The test ignores leading spaces and case, and needs
			// an '=' after at least one character.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				Jai.E(rtk);
			}
			RTKCheck();
			try {
				return obj.TO(configurationString);
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Returns details about the schema.
		/// </summary>
		public string DisplaySchemaInfo() {
			RTKCheck();
			try {
				return obj.JM();
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Returns the byte form of the XML elements.
		/// </summary>
		public string DisplayXMLInfo() {
			RTKCheck();
			try {
				return obj.uI();
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Logs messages and events from the component stack to a file.
		/// </summary>
		public void Flush() {
			RTKCheck();
			try {
				obj.uD();
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Loads schema from a file.
		/// </summary>
		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				obj.xe(fileName);
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Loads a schema from a stream.
		/// </summary>
		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
			try {
				// Casts the Stream to BSi, so a stream that is not a BSi throws
				// InvalidCastException. That exception is not wrapped in
				// IPWorksEDIEdifactvalidatorException.
				obj.xl((BSi)schemaStream);
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Resets the state of the component.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.uo();
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Sets the incoming data stream.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				// The same cast as in LoadSchemaStream applies to the input stream.
				obj.B((BSi)inputStream);
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}

		/// <summary>
		/// Validates the current transaction set.
		/// </summary>
		public void Validate() {
			RTKCheck();
			try {
				obj.V();
			}
			catch (ewr ex) {
				throw new IPWorksEDIEdifactvalidatorException(ex);
			}
		}
        #endregion

	}
	#endregion

	#region EventArg Classes
	/// <summary>
	/// Fires whenever a control segment is read that marks the end of an interchange.
	/// </summary>
	public class EdifactvalidatorEndFunctionalGroupEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the functional group header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _ControlNumber;
		
		/// <summary>
		/// The interchange control number.
		/// </summary>
		public string ControlNumber {
			get { return _ControlNumber; }
			set { _ControlNumber = value; }
		}
		
		internal int _Count;
		
		/// <summary>
		/// The number transaction sets in the functional group.
		/// </summary>
		public int Count {
			get { return _Count; }
			set { _Count = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a control segment is read that marks the end of an interchange.
	/// </summary>
	public class EdifactvalidatorEndInterchangeEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The interchange control trailer segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _ControlNumber;
		
		/// <summary>
		/// The interchange control number.
		/// </summary>
		public string ControlNumber {
			get { return _ControlNumber; }
			set { _ControlNumber = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires when the end of a loop is detected in a transaction set.
	/// </summary>
	public class EdifactvalidatorEndLoopEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a control segment is read that marks the end of a transaction.
	/// </summary>
	public class EdifactvalidatorEndTransactionEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _ControlNumber;
		
		/// <summary>
		/// The transaction set control number.
		/// </summary>
		public string ControlNumber {
			get { return _ControlNumber; }
			set { _ControlNumber = value; }
		}
		
		internal int _Count;
		
		/// <summary>
		/// The number of data segments in the transaction set.
		/// </summary>
		public int Count {
			get { return _Count; }
			set { _Count = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Information about errors during data delivery.
	/// </summary>
	public class EdifactvalidatorErrorEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal int _ErrorCode;
		
		///<summary>
		/// The IPWorks EDI error code (see Error Codes).
		///</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
			set { _ErrorCode = value; }
		}
		
		internal string _Description;
		
		///<summary>
		/// A description of the error.
		///</summary>
		public string Description {
			get { return _Description; }
			set { _Description = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a new transaction set is encountered and no schema is found for it.
	/// </summary>
	public class EdifactvalidatorResolveSchemaEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _TransactionCode;
		
		/// <summary>
		/// The transaction code.
		/// </summary>
		public string TransactionCode {
			get { return _TransactionCode; }
			set { _TransactionCode = value; }
		}
		
		internal string _StandardVersion;
		
		/// <summary>
		/// The EDIFACT standard version.
		/// </summary>
		public string StandardVersion {
			get { return _StandardVersion; }
			set { _StandardVersion = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a data segment in a transaction set is read.
	/// </summary>
	public class EdifactvalidatorSegmentEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _Name;
		
		/// <summary>
		/// The segment name.
		/// </summary>
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		
		internal string _LoopName;
		
		/// <summary>
		/// The name of the loop, if the segment belongs to a loop.
		/// </summary>
		public string LoopName {
			get { return _LoopName; }
			set { _LoopName = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a control segment is read that marks the start of a functional group.
	/// </summary>
	public class EdifactvalidatorStartFunctionalGroupEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _ControlNumber;
		
		/// <summary>
		/// The functional group control number.
		/// </summary>
		public string ControlNumber {
			get { return _ControlNumber; }
			set { _ControlNumber = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a control segment is read that marks the start of an interchange.
	/// </summary>
	public class EdifactvalidatorStartInterchangeEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _ControlNumber;
		
		/// <summary>
		/// The transaction control number.
		/// </summary>
		public string ControlNumber {
			get { return _ControlNumber; }
			set { _ControlNumber = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires when the starting of a loop is detected in a transaction set.
	/// </summary>
	public class EdifactvalidatorStartLoopEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Name;
		
		/// <summary>
		/// The loop name.
		/// </summary>
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a control segment is read that marks the start of a transaction.
	/// </summary>
	public class EdifactvalidatorStartTransactionEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal string _Tag;
		
		/// <summary>
		/// The segment tag.
		/// </summary>
		public string Tag {
			get { return _Tag; }
			set { _Tag = value; }
		}
		
		internal string _ControlNumber;
		
		/// <summary>
		/// The transaction set control number.
		/// </summary>
		public string ControlNumber {
			get { return _ControlNumber; }
			set { _ControlNumber = value; }
		}
		
		internal string _Code;
		
		/// <summary>
		/// The transaction code.
		/// </summary>
		public string Code {
			get { return _Code; }
			set { _Code = value; }
		}
		
		internal string _FullSegment;
		
		/// <summary>
		/// The full data segment.
		/// </summary>
		public string FullSegment {
			get { return _FullSegment; }
			set { _FullSegment = value; }
		}
		#endregion
		


	}

	/// <summary>
	/// Fires whenever a validation error is encountered.
	/// </summary>
	public class EdifactvalidatorValidationErrorEventArgs {
		
		#region Properties
		
		string _Charset;
		
		/// <summary>
		/// The chared defined within the interchange header segment.
		/// </summary>
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		
		internal int _ErrorCode;
		
		/// <summary>
		/// The main error code.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
			set { _ErrorCode = value; }
		}
		
		internal string _Message;
		
		/// <summary>
		/// The main error message.
		/// </summary>
		public string Message {
			get { return _Message; }
			set { _Message = value; }
		}
		
		internal int _SegmentNumber;
		
		/// <summary>
		/// The number of the segment in which the error occurred.
		/// </summary>
		public int SegmentNumber {
			get { return _SegmentNumber; }
			set { _SegmentNumber = value; }
		}
		
		internal string _SegmentTag;
		
		/// <summary>
		/// The tag of the segment in which the error occurred.
		/// </summary>
		public string SegmentTag {
			get { return _SegmentTag; }
			set { _SegmentTag = value; }
		}
		
		internal string _TechnicalErrorCode;
		
		/// <summary>
		/// The technical error code of the error.
		/// </summary>
		public string TechnicalErrorCode {
			get { return _TechnicalErrorCode; }
			set { _TechnicalErrorCode = value; }
		}
		
		internal string _SegmentErrorCode;
		
		/// <summary>
		/// The segment error code of the error.
		/// </summary>
		public string SegmentErrorCode {
			get { return _SegmentErrorCode; }
			set { _SegmentErrorCode = value; }
		}
		
		internal string _ElementErrorCode;
		
		/// <summary>
		/// The element error code of the error.
		/// </summary>
		public string ElementErrorCode {
			get { return _ElementErrorCode; }
			set { _ElementErrorCode = value; }
		}
		
		internal int _ElementPosition;
		
		/// <summary>
		/// The position of the element in which the error occurred.
		/// </summary>
		public int ElementPosition {
			get { return _ElementPosition; }
			set { _ElementPosition = value; }
		}
		
		internal int _Line;
		
		/// <summary>
		/// The line at which the error occurred.
		/// </summary>
		public int Line {
			get { return _Line; }
			set { _Line = value; }
		}
		
		internal int _Column;
		
		/// <summary>
		/// The column at which the error occurred.
		/// </summary>
		public int Column {
			get { return _Column; }
			set { _Column = value; }
		}
		#endregion
		


	}
	#endregion EventArg Classes

	#region Exception Class
	
	///<summary>
	/// The exception that is thrown when an IPWorks EDI Edifactvalidator error occurs.
	///</summary>
	public class IPWorksEDIEdifactvalidatorException : System.Exception {
		
		#region Constructors
		public IPWorksEDIEdifactvalidatorException() : base() {}
		
		/// <summary>
		/// Keeps the ewr code so callers can switch on Code. The other constructors leave Code at
		/// 0.
		/// </summary>
		public IPWorksEDIEdifactvalidatorException(ewr exc) : base(exc.Message) {
			code = exc.E();
		}

		public IPWorksEDIEdifactvalidatorException(string message) : base(message) {}

		public IPWorksEDIEdifactvalidatorException(string message, System.Exception inner) : base(message, inner) {}
		#endregion
		
		
		#region Properties
		
		private int code = 0;
		
		///<summary>
		/// The IPWorks EDI Edifactvalidator error code.
		///</summary>
		public int Code {
			get { return code; }
			set { code = value; }
		}
		#endregion
		
	}

	#endregion Exception Class

}
