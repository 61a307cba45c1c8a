using System;
using System.IO;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;

using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	///   The TRADACOMSReader component is used to parse a TRADACOMS document.
	/// </summary>
	/// <remarks>
	///    <para>The TRADACOMSReader component is used to parse a TRADACOMS document.</para>
	///    <para>TRADACOMSReader is a non-validating parser that checks for the necessary control characters, but not for
	///    consistency in the data and structure of the document. TRADACOMSReader fires events as
	/// the document is parsed.</para>
	///    <para>
	///    For more advanced parsing, TRADACOMSReader has the capability to handle three types of schemas
	///    that can apply constraints such as elements that must occur within loops used in a transaction.
	///    A schema is seldom ever necessary for a proper parsing of TRADACOMS, but in basic cases such as where the
	///    delimiters used in the document are swapped, the schema can make this parsing possible when
	///    otherwise it would not. In all other cases TRADACOMSReader can be used effectively as a passthrough and no
	///    schema would be needed.
	///    </para>
	/// </remarks>
	/// 
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(TradacomsreaderExtraValues))]
	public class Tradacomsreader : System.ComponentModel.Component, alviVia.BiY, alviVia.BiP {
		#region private stuff
		private alviVia.Bxg obj;
		private object syncObj;
		private string rtk = null;
		private System.ComponentModel.License lob = null;
		private static readonly Object licenseManagerLock = new Object();

		/// <summary>
		/// Any exception while looking up the context yields null. The constructor then takes the
		/// plain LicenseManager path instead of the HTTP one.
		/// </summary>
		private static object GetHttpContext(){
			try{ return httpCtx??GetHttpContextBase(); }
			catch { return null; }
		}

		private static object GetHttpContextBase(){
			return null;
		}
		private static object httpCtx = null;
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Creates an instance of TRADACOMSReader.
		/// </summary>
		public Tradacomsreader() : this(null, null)
		{
		}

		/// <summary>
		/// Creates an instance of TRADACOMSReader with the given license key.
		/// </summary>
		public Tradacomsreader(string rtk) : this(null, rtk)
		{
		}

		/// <summary>
		/// Creates an instance of TRADACOMSReader with the given container.
		/// </summary>
		public Tradacomsreader(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		private bool rtk_pass = false;

		/// <summary>
		/// Creates an instance of TRADACOMSReader with the given container and license key.
		/// </summary>
		public Tradacomsreader(System.ComponentModel.IContainer container, string rtk)
		{
			// The component is registered with the container first. The container then disposes it
			// even if the setup below fails.
			if (container != null) container.Add(this);
			try
			{
				// syncObj is created before obj because obj receives it in its constructor. The
				// same object is later locked by InvokeEvent.
				this.syncObj = new Object();
				obj = new alviVia.Bxg(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				// These calls put the component in its default state. w is the BuildDOM setter and
				// gets 0. H is the InputData setter and gets "". S is the SchemaFormat setter and
				// gets 0. M is the XPath setter and gets "".
				obj.w(0);
				obj.H("");
				obj.S(0);
				obj.M("");
			}
			catch(alviVia.ewr){
			}

			// There are three licence paths. An explicit key is checked right away through
			// RTKCheck. A non-null HTTP context at runtime validates under a temporary licence
			// context. Any other case goes through LicenseManager.Validate, and the licence it
			// returns is kept in lob for disposal.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime){
				// LicenseManager.CurrentContext is process-wide, so it is swapped under a lock. It
				// is also locked with licenseManagerLock while the temporary context is active.
				lock (typeof(System.ComponentModel.LicenseManager)){
				System.ComponentModel.LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsreader), this);
				} catch (System.Exception ){ 
				} finally {
					// Unlocking and restoring the saved context happen in finally. Other
					// components then see the original licence context even when Validate throws.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
				}
			}} else {
				// Validate throws LicenseException when no valid licence is found, so construction
				// fails on this path. It does not fail on the HTTP path.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsreader), this);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Displays the About Box and is not available at runtime.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutTradacomsreaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// The setter does nothing. The value exists only for designer display.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("TRADACOMSReader")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense {
			get 
			{ 
				// A key that was already set or derived is returned as is. The derivation below
				// runs only while rtk is null or empty.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int nRes = 0;
					// If derivation throws, the exception is swallowed and rtk stays unset. The
					// getter then returns "" and never returns null.
					rtk = alviVia.Jai.o(66, typeof(Tradacomsreader), ref nRes); 
				} catch (System.Exception) {
				}
				return (rtk == null ? "" : rtk); 
			}
			set 
			{ 
				// Null or empty values are ignored, so they cannot clear an existing key. "-" is
				// the only value that clears it.
				if (value != null && value.Length > 0){
					this.rtk = value; 
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// The check runs once per instance. After the first successful call, rtk_pass
		/// short-circuits later calls. If the check throws, the flag stays false and the next
		/// method call tries again.
		/// </summary>
		private void RTKCheck () {
			if (!rtk_pass){
				// Changing RuntimeLicense after the first successful check has no effect on this
				// instance, because the check is not repeated.
				alviVia.Jai.u(66, typeof(Tradacomsreader), this.rtk);
				rtk_pass = true;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// lob is nulled after disposal, so a second Dispose does not dispose the licence twice.
		/// obj is not nulled here.
		/// </summary>
		private void MyDispose(){
			if (lob != null){
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// Clean up the component.
		/// </summary>
		protected override void Dispose(bool disposing){
			// base.Dispose runs in finally, so component cleanup (container removal, the Disposed
			// event) still happens if releasing obj or the licence throws.
			try { MyDispose(); }
			finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Events
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
		public delegate void OnEndFunctionalGroupHandler(Object sender, TradacomsreaderEndFunctionalGroupEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndFunctionalGroup != null) {
				// The args object is built only when at least one handler is attached. With no
				// subscribers, firing an event does nothing.
				TradacomsreaderEndFunctionalGroupEventArgs e = new TradacomsreaderEndFunctionalGroupEventArgs();
				// Charset is read from obj for each event, so the args reflect the setting in
				// effect when the event fires.
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndFunctionalGroup, e);
				} else {
				OnEndFunctionalGroup(this,e);
				}
				} catch(System.Exception ex) {
				// A handler exception is wrapped with error code -1 and the handler's message. It
				// is reported through OnError and then passed to obj.TT, so the exception never
				// escapes into the parser loop unwrapped.
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange;
		public delegate void OnEndInterchangeHandler(Object sender, TradacomsreaderEndInterchangeEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
				TradacomsreaderEndInterchangeEventArgs e = new TradacomsreaderEndInterchangeEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndInterchange, e);
				} else {
				OnEndInterchange(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop;
		public delegate void OnEndLoopHandler(Object sender, TradacomsreaderEndLoopEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
				TradacomsreaderEndLoopEventArgs e = new TradacomsreaderEndLoopEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndLoop, e);
				} else {
				OnEndLoop(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction;
		public delegate void OnEndTransactionHandler(Object sender, TradacomsreaderEndTransactionEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
				TradacomsreaderEndTransactionEventArgs e = new TradacomsreaderEndTransactionEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndTransaction, e);
				} else {
				OnEndTransaction(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(Object sender, TradacomsreaderErrorEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TradacomsreaderErrorEventArgs e = new TradacomsreaderErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnError, e);
				} else {
				OnError(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				// The handler failure is still passed to obj.TT with code -1, the same as every
				// other firer.
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;
		public delegate void OnResolveSchemaHandler(Object sender, TradacomsreaderResolveSchemaEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
				TradacomsreaderResolveSchemaEventArgs e = new TradacomsreaderResolveSchemaEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnResolveSchema, e);
				} else {
				OnResolveSchema(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment;
		public delegate void OnSegmentHandler(Object sender, TradacomsreaderSegmentEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
				TradacomsreaderSegmentEventArgs e = new TradacomsreaderSegmentEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSegment, e);
				} else {
				OnSegment(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
		public delegate void OnStartFunctionalGroupHandler(Object sender, TradacomsreaderStartFunctionalGroupEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
				TradacomsreaderStartFunctionalGroupEventArgs e = new TradacomsreaderStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartFunctionalGroup, e);
				} else {
				OnStartFunctionalGroup(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange;
		public delegate void OnStartInterchangeHandler(Object sender, TradacomsreaderStartInterchangeEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
				TradacomsreaderStartInterchangeEventArgs e = new TradacomsreaderStartInterchangeEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartInterchange, e);
				} else {
				OnStartInterchange(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop;
		public delegate void OnStartLoopHandler(Object sender, TradacomsreaderStartLoopEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
				TradacomsreaderStartLoopEventArgs e = new TradacomsreaderStartLoopEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Name = name;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartLoop, e);
				} else {
				OnStartLoop(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction;
		public delegate void OnStartTransactionHandler(Object sender, TradacomsreaderStartTransactionEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
				TradacomsreaderStartTransactionEventArgs e = new TradacomsreaderStartTransactionEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartTransaction, e);
				} else {
				OnStartTransaction(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		[Description("Fires whenever a validation warning is encountered.")]
		public event OnWarningHandler OnWarning;
		public delegate void OnWarningHandler(Object sender, TradacomsreaderWarningEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			if (OnWarning != null) {
				TradacomsreaderWarningEventArgs e = new TradacomsreaderWarningEventArgs();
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
				if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
					InvokeEvent(OnWarning, e);
				} else {
				OnWarning(this,e);
				}
				} catch(System.Exception ex) {
				alviVia.ewr rex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
				ReportEventError(rex);
				obj.TT(rex);
				};
			}
		}

		#endregion

		#region Event Firers

		/// <summary>
		/// This raises OnError directly on the calling thread, not through InvokeThrough. It fires
		/// only when an OnError handler is attached. The code and description come from the wrapped
		/// exception. Charset is not set on these args.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce){
			if (OnError != null) 
			{
				TradacomsreaderErrorEventArgs errorEvent = new TradacomsreaderErrorEventArgs();
				errorEvent._ErrorCode = ce.E();
				errorEvent._Description = ce.P();
				OnError(this, errorEvent);
			}
		}

		#endregion

		#region NonvisualComponent

		private SynchronizationContext invoker = null;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary> 
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}


		/// <summary>
		/// This posts the handler to the InvokeThrough context and then blocks until it has
		/// finished. From the parser's side every event stays synchronous. Changes a handler makes
		/// to the event args are therefore in place before parsing resumes.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			// syncObj is held for the whole post-and-wait. Two event dispatches from the same
			// component therefore cannot overlap.
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate(object obj){
					try {
						onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						// The flag is set in finally, so the wait below ends even when the handler
						// throws.
						finished = true;
					}				  
				} , null);
				
				// The wait polls the flag with a 10 ms interval on syncObj. It never returns
				// before the posted delegate has run to completion.
				while (!finished) {
					ewz.F(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		#region Misc

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component. 
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The getter reads the lock object from obj, and the setter replaces it there.
			// InvokeEvent still locks the syncObj created in the constructor.
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}

		#endregion


		/// <summary>
		/// When True, an internal object model of the EDI document is created.
		/// 
		/// </summary>
		[Browsable(true)]
		[Category("TRADACOMSReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("When True, an internal object model of the EDI document is created.")]
		[DefaultValue(TradacomsreaderBuildDOMs.bdEntireDocument)]
		public TradacomsreaderBuildDOMs BuildDOM{
			// Property accessors skip RTKCheck. Only methods and Config trigger the licence check.
			get {
				try {
					// The raw integer from obj is cast to the enum unchecked. A value outside the
					// enum comes back as a bare number.
					return (TradacomsreaderBuildDOMs) this.obj.o();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
			set {
				try {
					// The enum is passed as its integer value. bdEntireDocument is the declared
					// default, but the constructor passes 0 to the same setter.
					this.obj.w((int) value);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The version of the EDI specification.
		/// 
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("The version of the EDI specification.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string EDIStandardVersion{
			get {
				try {
					return this.obj.L();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// Extra data that has not been parsed by the component.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("Extra data that has not been parsed by the component.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string ExtraData{
			get {
				try {
					return this.obj.t();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The data to parse.
		/// 
		/// </summary>
		[Browsable(true)]
		[Category("TRADACOMSReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The data to parse.")]
		[DefaultValue("")]
		public string InputData{
			get {
				try {
					return this.obj.M();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
			set {
				try {
					this.obj.H(value);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The file to parse.
		/// 
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("The file to parse.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InputFile{
			get {
				try {
					return this.obj.V();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
			set {
				try {
					this.obj.o(value);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// Current offset of the document being parsed.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("Current offset of the document being parsed.")]
		[DefaultValue(0L)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public long Offset{
			get {
				try {
					return this.obj.a();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The format of the schema file.
		/// 
		/// </summary>
		[Browsable(true)]
		[Category("TRADACOMSReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The format of the schema file.")]
		[DefaultValue(TradacomsreaderSchemaFormats.schemaAutomatic)]
		public TradacomsreaderSchemaFormats SchemaFormat{
			get {
				try {
					return (TradacomsreaderSchemaFormats) this.obj.H();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
			set {
				try {
					this.obj.S((int) value);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// Number of child elements of the current segment.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("Number of child elements of the current segment.")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public int XChildren{
			get {
				try {
					return this.obj.uJ();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// Collection of elements in the current EDI segment.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("Collection of elements in the current EDI segment.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public EDIElementList XElements{
			get {
				try {
					// A new list wrapper is built on every read. Callers that index repeatedly
					// should keep the returned list and not re-read the property.
					return new EDIElementList(this.obj.uY(), true);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// Provides a way to point to a specific segment in the document.
		/// 
		/// </summary>
		[Browsable(true)]
		[Category("TRADACOMSReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Provides a way to point to a specific segment in the document.")]
		[DefaultValue("")]
		public string XPath{
			get {
				try {
					return this.obj.uQ();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
			set {
				try {
					// Setting XPath moves the current position. XSegment, XTag, XElements and the
					// other X properties describe whatever segment the path selects.
					this.obj.M(value);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The name of the current segment.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("The name of the current segment.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XSegment{
			get {
				try {
					return this.obj.uW();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The number of the current segment.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("The number of the current segment.")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public int XSegmentNumber{
			get {
				try {
					return this.obj.uu();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// Indicates the current segment type.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("Indicates the current segment type.")]
		[DefaultValue(TradacomsreaderXSegmentTypes.stNone)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public TradacomsreaderXSegmentTypes XSegmentType{
			get {
				try {
					return (TradacomsreaderXSegmentTypes) this.obj.uf();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The tag of the current segment.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("The tag of the current segment.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XTag{
			get {
				try {
					return this.obj.uG();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}

		/// <summary>
		/// The transaction code of the current segment.
		/// </summary>
		[Browsable(false)]
		[Category("TRADACOMSReader")]
		[Description("The transaction code of the current segment.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string XTransactionCode{
			get {
				try {
					return this.obj.n();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDITradacomsreaderException(e);
				}
			}
		}
		/// <summary>
		///  Compiles a schema in binary format.
		/// </summary>
		/// <remarks>
		///  Compiles the specified schema into a binary schema file. <CODE>xsdSchema</CODE> must be a schema of type XSD.
		///  Once compiled to the specified <CODE>binSchema</CODE> file <CODE>xsdSchema</CODE> may be removed as 
		///  <CODE>binSchema</CODE> will be used later when validating documents with schemas.
		///  
		///  Schemas are compiled automatically when specified using <B>LoadSchema</B>, though the binSchemaFile will be 
		///  removed once no longer needed. Compile a schema manually when you wish to store the compiled schema under a
		///  specific file name or you wish to make changes to the schem prior to validating a document.
		/// </remarks>
		public void CompileSchema(string xsdSchema, string binSchema) {
			// Each public method runs RTKCheck first. A missing or invalid runtime key then fails
			// here, before any work starts.
			RTKCheck();
			try {
				this.obj.n(xsdSchema, binSchema);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}

		/// <summary>
		/// The configuration data for the component.
		/// </summary>
		/// <param name="configurationString">Component-specific configuration data. For internal use only.</param>
		/// <remarks>
		/// Component-specific configuration data. For internal use only.        
		/// </remarks>
		public string Config(string configurationString) {

      		// These four keys are answered before RTKCheck. They work even when the runtime
      		// licence check would fail.
      		if (configurationString == "NodeID") return alviVia.BhC.F();
	  		else if (configurationString == "BuildInfo") return "22.0.8797";
	  		else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return alviVia.Jai.E(66, typeof(Tradacomsreader), this.rtk, "");

		  // A UseFIPSCompliantAPI setting that carries a value after '=' triggers an extra licence
		  // call before the setting is forwarded. Leading whitespace and letter case in the key
		  // are ignored.
		  if(configurationString!=null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) alviVia.Jai.E(this.rtk);

		  // Every other configuration string requires the licence check before it reaches obj.
		  RTKCheck();
		  try{
		    // Errors from the underlying parser surface as IPWorksEDITradacomsreaderException,
		    // which matches the properties and methods.
		    return this.obj.TO(configurationString);
		  } catch(alviVia.ewr e) {
		    throw new IPWorksEDITradacomsreaderException(e);
		  }
		}
		/// <summary>
		/// Displays basic information about the component and its settings.
		/// </summary>
		/// <remarks>
		/// Displays basic information about the component and its settings.
		/// </remarks>
		public string DisplaySchemaInfo() {
			RTKCheck();
			try {
				return this.obj.JM();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Displays basic information about the component and its settings.
		/// </summary>
		/// <remarks>
		///  Displays basic information about the component and its settings.
		/// </remarks>
		public string DisplayXMLInfo() {
			RTKCheck();
			try {
				return this.obj.uI();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Flushes the queued segments.
		/// </summary>
		/// <remarks>
		///  The component queues up several segments, then processes the queue. Normally this is transparent except that events may not be fired immediatly. If needed (for example, within an OnEndTransaction event) the Flush method may be invoked to flush the queue of all segments at that time.
		/// </remarks>
		public void Flush() {
			RTKCheck();
			try {
				this.obj.uD();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Creates a TA1 or 997 acknowledgement for the current transaction set.
		/// </summary>
		/// <remarks>
		///  Generates a TA1 or 997 acknowledgement for the current transaction set. TA1 acknowledgements are used for interchanges that do not contain any functional groups. 997 acknowledgements are used for all other interchanges.
		/// </remarks>
		public string GenerateAck() {
			RTKCheck();
			try {
				return this.obj.ur();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Checks if a node exists.
		/// </summary>
		/// <remarks>
		///  If <CODE>XPath</CODE> refers to a valid node then <B>HasXPath</B> returns True. If <CODE>XPath</CODE> does not refer to a valid node then False is returned. <B>HasXPath</B> does not throw an exception in the case of an invalid reference.<P>
		///  <B>Note:</B> The returned information only pertains to the current segment. Navigation between nodes is handled by setting <CODE>XPath</CODE> and using the properties that are available.
		/// </remarks>
		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				// The HasXPath summary says it does not throw for an invalid reference. Any
				// exception raised by obj is still wrapped and rethrown.
				return this.obj.q(XPath);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Sets the schema that is to be used for parsing.
		/// </summary>
		/// <remarks>
		///  Specifies a schema document that will be used when parsing or validating a document. 
		/// </remarks>
		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				this.obj.xe(fileName);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Sets the schema stream that is to be used for parsing.
		/// </summary>
		/// <remarks>
		///  Specifies a schema document that will be used when parsing or valdating a document. Any preceding schemas
		///  specified in the same manner will be cleared and only the latest will be used.
		/// </remarks>
		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
			try {
				// A schema loaded from a stream replaces any schema loaded earlier the same way.
				this.obj.xl(schemaStream);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Parses data line by line, firing events as new tokens are encountered.
		/// </summary>
		/// <remarks>
		///  <B>Parse</B> reads the next line (terminated by a LF character) of InputData and fires events for any tokens found in the line. It will then return, and may be called again to parse the next line.
		///  
		///  Due to the tokens being queued prior to being processed any whitespace used between the segments, for aesthetics, will not be processed and therefore not included in its full value on the event handlers.
		///  Whitespace will be fully processed prior to an <B>OnEndInterchange</B>, <B>OnEndFunctionalGroup</B>, or <B>OnEndTransaction</B> event if it appears preceding the corresponding ending tag or segment.
		///  If the EDI document appears on one line the whole document may need to be added as the <CODE>InputData</CODE> equivalent in some systems.
		/// </remarks>
		public void Parse() {
			RTKCheck();
			try {
				// Each call parses the next LF-terminated line only. Callers loop until the input
				// is exhausted. Segments are queued, so end events may fire after later lines are
				// read unless Flush is called.
				this.obj.uK();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Resets the component.
		/// </summary>
		/// <remarks>
		///  Resets the state of the component.
		/// </remarks>
		public void Reset() {
			RTKCheck();
			try {
				// This clears the parsing state held in obj. Licence state in this class is left
				// as it was.
				this.obj.uo();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Specifies the stream containing the data to parse.
		/// </summary>
		/// <remarks>
		///  Specifies the stream that will be parsed when <B>Parse</B> is called.
		/// </remarks>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				// The stream is handed to obj and read when Parse is called. It must stay open
				// until parsing ends.
				this.obj.B(inputStream);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
		/// <summary>
		///  Checks if a node exists.
		/// </summary>
		/// <remarks>
		///  If <CODE>XPath</CODE> refers to a valid node then <B>TryXPath</B> returns True. If <CODE>XPath</CODE> does not refer to a valid node then False is returned. <B>TryXPath</B> does not throw an exception in the case of an invalid reference.
		/// </remarks>
		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				return this.obj.k(xpath);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDITradacomsreaderException(e);
			}
		}
	}
}
