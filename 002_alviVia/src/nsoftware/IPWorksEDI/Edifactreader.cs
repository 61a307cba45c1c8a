/*
 * Wraps an internal parsing engine as a .NET component. The constructor builds the engine around a
 * private lock object, gives it its starting settings and validates the license. After that, the
 * properties and methods forward to the engine, and the public Fire methods turn calls into the
 * twelve On events. Every Fire method returns at once when no handler is attached. Otherwise it
 * builds an args object that carries the engine's charset, runs the handler either directly or
 * through InvokeThrough, and passes any handler exception to engine.TT; all but FireError also
 * report it through OnError. The engine-backed properties and the methods below them rethrow
 * EdiCoreException as IPWorksEDIEdifactreaderException. Only the methods run RTKCheck first.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using nsoftware.IPWorksEDI;
using System.IO;
using System.Threading;
using nsoftware.IPWorksEDIi;
using EdiCoreException = alviVia.ewr;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	///   The EDIFACT Reader component parses UN/EDIFACT messages and returns their segments and metadata (e.g. envelope number).
	/// </summary>
	[DefaultEventAttribute("OnWarning")]
	[LicenseProviderAttribute(typeof(nsoftware.IPWorksEDI.EdifactreaderExtraValues))]
	public class Edifactreader : System.ComponentModel.Component, alviVia.BiY, alviVia.BiP {
		/// <summary>
		/// Each handler type takes the component as sender and an args object that the matching
		/// Fire method fills in before it raises the event.
		/// </summary>
		public delegate void OnEndFunctionalGroupHandler(object sender, EdifactreaderEndFunctionalGroupEventArgs e);
		public delegate void OnEndInterchangeHandler(object sender, EdifactreaderEndInterchangeEventArgs e);
		public delegate void OnEndLoopHandler(object sender, EdifactreaderEndLoopEventArgs e);
		public delegate void OnEndTransactionHandler(object sender, EdifactreaderEndTransactionEventArgs e);
		public delegate void OnErrorHandler(object sender, EdifactreaderErrorEventArgs e);
		public delegate void OnResolveSchemaHandler(object sender, EdifactreaderResolveSchemaEventArgs e);
		public delegate void OnSegmentHandler(object sender, EdifactreaderSegmentEventArgs e);
		public delegate void OnStartFunctionalGroupHandler(object sender, EdifactreaderStartFunctionalGroupEventArgs e);
		public delegate void OnStartInterchangeHandler(object sender, EdifactreaderStartInterchangeEventArgs e);
		public delegate void OnStartLoopHandler(object sender, EdifactreaderStartLoopEventArgs e);
		public delegate void OnStartTransactionHandler(object sender, EdifactreaderStartTransactionEventArgs e);
		public delegate void OnWarningHandler(object sender, EdifactreaderWarningEventArgs e);



		// ************************************************************************
		// Component data members
		// ************************************************************************
		private static object GetHttpContext() {
			// Falls back to GetHttpContextBase when the static httpCtx is unset. Any exception
			// turns into null, so the constructor treats a failed lookup the same as having no
			// context.
			try {
				return httpCtx ?? Edifactreader.GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Created in the constructor with this component and syncObj. Every property, method and
		/// the charset read in the Fire methods go through it.
		/// </summary>
		private alviVia.BdC engine;
		/// <summary>
		/// Handed to the engine at construction, and also locked by InvokeEvent while it waits for
		/// a handler on another thread.
		/// </summary>
		private readonly object syncObj;
		/// <summary>
		/// Runtime license key. It stays null until a key is passed to the constructor, assigned
		/// through RuntimeLicense or fetched by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// LicenseManager.LockContext and UnlockContext must receive the same object. Making this
		/// static lets every instance share one key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Becomes true only after RTKCheck's call to Jai.u returns, so later checks on this
		/// instance skip that call.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// License returned by LicenseManager.Validate. It is kept so that MyDispose can dispose
		/// it.
		/// </summary>
		private License lob = null;
		/// <summary>
		/// Backing field for InvokeThrough. When it is null, handlers run on whatever thread calls
		/// the Fire method.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// The three shorter constructors all forward to the container-and-key constructor, passing
		/// null for whichever arguments they lack.
		/// </summary>
		public Edifactreader() : this(null, null){}

		public Edifactreader(string rtk) : this(null, rtk){}

		public Edifactreader(System.ComponentModel.IContainer container) : this(container, null) {}

		public Edifactreader(System.ComponentModel.IContainer container, string rtk) {
			// Adding the component to a non-null container first means the container disposes it
			// along with itself.
			if (container != null) container.Add(this);
			// An EdiCoreException during setup is swallowed so construction can go on to
			// licensing. If the BdC constructor itself throws, engine stays null, which MyDispose
			// allows for.
			try {
				syncObj = new Object();
				engine = new alviVia.BdC(this, syncObj);

				// u and E receive fixed strings. E gets the same build number that About reports.
				engine.u("IPWorksEDI");
				engine.E("8797");
				// w, H, S and M are the engine setters that BuildDOM, InputData, SchemaFormat and
				// XPath use. These four calls therefore set BuildDOM and SchemaFormat to enum
				// value 0, and InputData and XPath to empty strings.
				engine.w(0);
				engine.H("");
				engine.S(0);
				engine.M("");
			}
			catch(EdiCoreException) {
			}
			// A key given to the constructor is checked at once through RTKCheck. Without a key,
			// the LicenseManager path below runs instead, and RTKCheck first runs on the first
			// method call.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else {
			// This branch runs only when GetHttpContext returns an object and LicenseManager
			// reports runtime usage. It swaps in alviVia.Jat as the license context, locks it so
			// nothing else can replace it during Validate, and ignores any validation failure.
			if ((GetHttpContext() != null) && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on typeof(LicenseManager) serializes this swap-and-restore with any
				// other code that locks the same type.
				lock (typeof(LicenseManager)) {
					LicenseContext prevLicCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new alviVia.Jat();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Edifactreader), this);
					}
					catch (Exception) {}
					finally {
						// The unlock must come before the restore. While the context is locked,
						// setting CurrentContext throws, so swapping these two lines would leave
						// the temporary context in place.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prevLicCtx;
					}
				}
			}
			else {
				// Validate throws LicenseException when no valid license is found, which makes the
				// constructor fail here. The License it returns is held for disposal.
				lob = LicenseManager.Validate(typeof(Edifactreader), this);

			}
			}

		}


		// ************************************************************************
		// Component properties
		// ************************************************************************

		[System.ComponentModel.DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[EditorAttribute("nsoftware.IPWorksEDI.AboutEdifactreaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Fixed text. The setter ignores its value, so assigning About changes nothing.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set {}
		}
		
		/// <summary>
		///   The component license key.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string RuntimeLicense { 
			get
			{
				// A cached non-empty key is returned as is. An empty string falls through to the
				// lookup, just as null does.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int cflags = 0;
					// The result of Jai.o replaces rtk, and any exception leaves rtk unchanged.
					// cflags is not read after the call.
					rtk = alviVia.Jai.o(63, typeof(Edifactreader), ref cflags);
				}
				catch (Exception) {}
				// A null key comes back as "", so the getter never returns null.
				return rtk ?? "";
			}
			set
			{
				// Null or empty values leave the key unchanged. "-" is non-empty, so it is stored
				// first and then cleared to null by the next line, and the next read looks the key
				// up through Jai.o again. For example, setting "ABC" and then reading returns
				// "ABC", but setting "-" and then reading returns whatever Jai.o yields.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}

		}

		// ************************************************************************
		// Component methods
		// ************************************************************************

		private void RTKCheck() {
			// Calls Jai.u with the current key at most once per instance. The flag is set only
			// after that call returns, so if it throws, the flag stays false and the next method
			// call repeats the check. Callers run this outside their try blocks, so its exceptions
			// reach them unwrapped.
			if (!rtk_pass) {
				alviVia.Jai.u(63, typeof(Edifactreader), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose()
		{
			// lob is set to null after disposal, so a repeated Dispose does not dispose the
			// license twice. The engine is disposed only if the constructor managed to create it.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (engine != null) engine.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				this.MyDispose();
			}
			finally
			{
				// Kept in finally so that Component's own disposal still runs when releasing the
				// license or the engine throws.
				base.Dispose(disposing);
			}
		}

		// ************************************************************************
		// Events
		// ************************************************************************

		/// <summary> Fires whenever a control segment is read that marks the end of an interchange. </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			// With no handler attached, no args object is built and the charset is not read.
			if (OnEndFunctionalGroup != null) {
				EdifactreaderEndFunctionalGroupEventArgs e = new EdifactreaderEndFunctionalGroupEventArgs();
				// The cast to alviVia.ewY selects that interface's H, not the engine's own H
				// members that SchemaFormat and InputData call.
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					// The handler goes through InvokeEvent only when InvokeThrough is set and the
					// current thread is not already running in that context. With a
					// single-threaded context, posting to the current thread and then blocking it
					// would leave the posted handler unable to run.
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnEndFunctionalGroup, e);
					} else OnEndFunctionalGroup(this, e);
				}
				catch (Exception ex) {
					// The handler's exception is wrapped with code -1 and the handler's message
					// prefixed by the event name. It is then raised through OnError and passed to
					// engine.TT.
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a control segment is read that marks the end of an interchange. </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			// Same dispatch as FireEndFunctionalGroup, but without a count.
			if (OnEndInterchange != null) {
				EdifactreaderEndInterchangeEventArgs e = new EdifactreaderEndInterchangeEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnEndInterchange, e);
					} else OnEndInterchange(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires when the end of a loop is detected in a transaction set. </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			// The args object carries only the charset, because loop ends have no tag or segment
			// text.
			if (OnEndLoop != null) {
				EdifactreaderEndLoopEventArgs e = new EdifactreaderEndLoopEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnEndLoop, e);
					} else OnEndLoop(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a control segment is read that marks the end of a transaction. </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			// Same pattern as FireEndFunctionalGroup, with the same four values for the
			// transaction level.
			if (OnEndTransaction != null) {
				EdifactreaderEndTransactionEventArgs e = new EdifactreaderEndTransactionEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnEndTransaction, e);
					} else OnEndTransaction(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Information about errors during data delivery. </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				EdifactreaderErrorEventArgs e = new EdifactreaderErrorEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				}
				catch (Exception ex) {
					// Unlike the other Fire methods, this catch does not call ReportEventError.
					// That call would raise OnError again on the handler that just failed.
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a new transaction set is encountered and no schema is found for it. </summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			// Carries the transaction code and standard version. A handler exception takes the
			// shared path through ReportEventError and engine.TT.
			if (OnResolveSchema != null) {
				EdifactreaderResolveSchemaEventArgs e = new EdifactreaderResolveSchemaEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnResolveSchema, e);
					} else OnResolveSchema(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a data segment in a transaction set is read. </summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			// Carries tag, name, loop name and the whole segment text. It fills the same charset
			// field as every other event.
			if (OnSegment != null) {
				EdifactreaderSegmentEventArgs e = new EdifactreaderSegmentEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnSegment, e);
					} else OnSegment(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a control segment is read that marks the start of a functional group. </summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			// Same dispatch as FireStartInterchange, with the functional group's tag, control
			// number and segment.
			if (OnStartFunctionalGroup != null) {
				EdifactreaderStartFunctionalGroupEventArgs e = new EdifactreaderStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnStartFunctionalGroup, e);
					} else OnStartFunctionalGroup(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a control segment is read that marks the start of an interchange. </summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
				EdifactreaderStartInterchangeEventArgs e = new EdifactreaderStartInterchangeEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnStartInterchange, e);
					} else OnStartInterchange(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires when the starting of a loop is detected in a transaction set. </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
				EdifactreaderStartLoopEventArgs e = new EdifactreaderStartLoopEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Name = name;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnStartLoop, e);
					} else OnStartLoop(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a control segment is read that marks the start of a transaction. </summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			// Unlike the other start events, this one also carries the transaction code.
			if (OnStartTransaction != null) {
				EdifactreaderStartTransactionEventArgs e = new EdifactreaderStartTransactionEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnStartTransaction, e);
					} else OnStartTransaction(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		/// <summary> Fires whenever a validation warning is encountered. </summary>
		[Description("Fires whenever a validation warning is encountered.")]
		public event OnWarningHandler OnWarning;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			// Copies all eight warning values as given. Segment number and element position are
			// passed through without checks.
			if (OnWarning != null) {
				EdifactreaderWarningEventArgs e = new EdifactreaderWarningEventArgs();
				e.Charset = ((alviVia.ewY)engine).H();
				e._WarnCode = warnCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._TechnicalErrorCode = technicalErrorCode;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				try {
					if (invoker !=null && invoker != SynchronizationContext.Current){
						InvokeEvent(OnWarning, e);
					} else OnWarning(this, e);
				}
				catch (Exception ex) {
					EdiCoreException ex1 = new EdiCoreException(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
					ReportEventError(ex1);
					engine.TT(ex1);
				}
			}
		}

		private void ReportEventError(EdiCoreException ce1) {
			// Raises OnError directly on the current thread and bypasses InvokeThrough. ErrorCode
			// and Description are filled from ce1.E and ce1.P. Because the Fire methods call this
			// inside their catch blocks, an exception from this OnError handler leaves the Fire
			// method before its engine.TT call runs.
			if (OnError != null) {
				EdifactreaderErrorEventArgs e1 = new EdifactreaderErrorEventArgs();
				e1._ErrorCode = ce1.E();
				e1._Description = ce1.P();
				OnError(this, e1);
			}
		}


		/// <summary>
		/// Setting null makes every Fire method call handlers on the firing thread. A non-null
		/// context is compared by reference with SynchronizationContext.Current.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		[System.ComponentModel.Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }



		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks the firing thread until it
		/// finishes, which keeps events in step with parsing. The wait holds syncObj and polls
		/// every 10 ms. An exception the handler throws on the invoker's thread is rethrown here
		/// after the wait, so it reaches the catch block in the Fire method that called this.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, Object onEventArgs){
			// finished and handlerError are captured locals. The posted delegate writes them on
			// the invoker's thread, and the loop below reads them.
			lock(this.syncObj){
				bool finished = false;
				Exception handlerError = null;
				this.invoker.Post(delegate(object args) {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException,
						// so InnerException is the handler's own exception. Other exception types
						// from DynamicInvoke are not caught here and surface on the invoker's
						// thread.
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					}finally {
						// Set in finally so the wait below ends even when the handler throws.
						finished = true;
					}
				}, null);
				while(!finished){
					alviVia.ewz.F(this.syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[System.ComponentModel.Browsable(false)]
		public Object SyncRoot{ get{ return ((alviVia.ewY)engine).M();} set{ engine.Tl(value);} }
		/// <summary>
		///   When True, an internal object model of the EDI document is created.
		/// </summary>
		[System.ComponentModel.DefaultValue(EdifactreaderBuildDOMs.bdEntireDocument)]
		[System.ComponentModel.Description("When True, an internal object model of the EDI document is created.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(true)]
		public EdifactreaderBuildDOMs BuildDOM {
			get {
				try {
					// The engine's int is cast to the enum without a range check, so a value
					// outside EdifactreaderBuildDOMs still comes back as that number.
					return (EdifactreaderBuildDOMs) engine.o();
				}
				catch(EdiCoreException caught) {
					// Only EdiCoreException is translated, and any other exception from the engine
					// reaches the caller unchanged. Property accessors do not call RTKCheck.
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
			set {
				try {
					// The enum's int value is passed unchanged, so any integer cast to
					// EdifactreaderBuildDOMs reaches the engine.
					engine.w(( int ) value);
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   The version of the EDI specification.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The version of the EDI specification.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string EDIStandardVersion {
			get {
				try {
					return engine.L();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   Extra data that has not been parsed by the component.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Extra data that has not been parsed by the component.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string ExtraData {
			get {
				try {
					return engine.t();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   The data to parse.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The data to parse.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(true)]
		public string InputData {
			get {
				try {
					return engine.M();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
			set {
				try {
					// Same engine setter the constructor calls with "".
					engine.H(value);
				
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   The file to parse.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The file to parse.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string InputFile {
			get {
				try {
					return engine.V();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
			set {
				try {
					engine.o(value);
				
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   Current offset of the document being parsed.
		/// </summary>
		[System.ComponentModel.DefaultValue(0L)]
		[System.ComponentModel.Description("Current offset of the document being parsed.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public long Offset {
			get {
				try {
					return engine.a();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   The format of the schema file.
		/// </summary>
		[System.ComponentModel.DefaultValue(EdifactreaderSchemaFormats.schemaAutomatic)]
		[System.ComponentModel.Description("The format of the schema file.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(true)]
		public EdifactreaderSchemaFormats SchemaFormat {
			get {
				try {
					// Cast without a range check, as in BuildDOM.
					return (EdifactreaderSchemaFormats) engine.H();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
			set {
				try {
					engine.S(( int ) value);
				
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   Number of child elements of the current segment.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Description("Number of child elements of the current segment.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public int XChildren {
			get {
				try {
					return engine.uJ();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   Collection of elements in the current EDI segment.
		/// </summary>
		[System.ComponentModel.Description("Collection of elements in the current EDI segment.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public EDIElementList XElements {
			get {
				try {
					// Each read wraps engine.uY() in a new EDIElementList, so two reads return two
					// distinct list objects.
					return new EDIElementList(engine.uY(), true);
				
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   Provides a way to point to a specific segment in the document.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Provides a way to point to a specific segment in the document.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(true)]
		public string XPath {
			get {
				try {
					return engine.uQ();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
			set {
				try {
					engine.M(value);
				
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}
		}
		
		/// <summary>
		///   The name of the current segment.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The name of the current segment.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string XSegment {
			get {
				try {
					return engine.uW();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   The number of the current segment.
		/// </summary>
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Description("The number of the current segment.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public int XSegmentNumber {
			get {
				try {
					return engine.uu();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   Indicates the current segment type.
		/// </summary>
		[System.ComponentModel.DefaultValue(EdifactreaderXSegmentTypes.stNone)]
		[System.ComponentModel.Description("Indicates the current segment type.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public EdifactreaderXSegmentTypes XSegmentType {
			get {
				try {
					return (EdifactreaderXSegmentTypes) engine.uf();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   The tag of the current segment.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The tag of the current segment.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string XTag {
			get {
				try {
					return engine.uG();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		/// <summary>
		///   The transaction code of the current segment.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The transaction code of the current segment.")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("EDIFACTReader")]
		[System.ComponentModel.Browsable(false)]
		public string XTransactionCode {
			get {
				try {
					return engine.n();
				}
				catch(EdiCoreException caught) {
					throw new IPWorksEDIEdifactreaderException(caught);
				}
			}

		}
		
		// ************************************************************************
		// Component methods
		// ************************************************************************
		
		public void CompileSchema(string xsdSchema, string binSchema) {
			// As in every method below, RTKCheck runs before the try, and an EdiCoreException from
			// the engine is rethrown as IPWorksEDIEdifactreaderException built from the caught
			// exception.
			RTKCheck();
			try {
				engine.n(xsdSchema, binSchema);
			
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public string Config(string configurationString) {
			// These four keys are matched exactly and case-sensitively, and are answered without
			// RTKCheck or the engine. For example, "BuildInfo" returns "22.0.8797", but
			// "buildinfo" goes on to the engine.
			if (configurationString == "NodeID") return alviVia.BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return alviVia.Jai.E(63, typeof(Edifactreader), rtk, "");
			// A setting whose text, after leading spaces, starts with UseFIPSCompliantAPI in any
			// letter case and has '=' after its first character calls Jai.E with the current key
			// first. For example, "  usefipscompliantapi=true" qualifies, while the bare name
			// without '=' skips this call. Either way the string still goes to the engine.
			if ((configurationString != null) && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				alviVia.Jai.E(rtk);
			}
			// A null string fails every check above and reaches engine.TO as null, after RTKCheck.
			RTKCheck();
			try {
				return engine.TO(configurationString);
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public string DisplaySchemaInfo() {
			RTKCheck();
			try {
				return engine.JM();
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public string DisplayXMLInfo() {
			RTKCheck();
			try {
				return engine.uI();
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public void Flush() {
			RTKCheck();
			try {
				engine.uD();
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public string GenerateAck() {
			RTKCheck();
			try {
				return engine.ur();
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public bool HasXPath(string XPath) {
			RTKCheck();
			try {
				return engine.q(XPath);
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				engine.xe(fileName);
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}

		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
			try {
				engine.xl(schemaStream);
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		/// <summary>
		/// Runs the license check on every call, but Jai.u runs only on the first call that
		/// succeeds.
		/// </summary>
		public void Parse() {
			RTKCheck();
			try {
				engine.uK();
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		public void Reset() {
			RTKCheck();
			try {
				engine.uo();

			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}

		/// <summary>
		/// Like the other methods, a stream passed here goes to the engine only after RTKCheck
		/// returns.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				engine.B(inputStream);
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
		/// <summary>
		/// Returns engine.k's answer for the given path. HasXPath asks engine.q, so the two methods
		/// report through different engine members.
		/// </summary>
		public bool TryXPath(string xpath) {
			RTKCheck();
			try {
				return engine.k(xpath);
			}
			catch(EdiCoreException caught) {
				throw new IPWorksEDIEdifactreaderException(caught);
			}
		}
		
	}
}
