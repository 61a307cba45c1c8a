/*
 * Wraps an asynchronous AS4 server engine as a designer-friendly Component. The constructor
 * creates the engine, gives it the same starting values that the properties declare as defaults,
 * and runs a license check. Properties forward straight to engine getters and setters: they wrap
 * engine objects in public wrapper types and rethrow engine Jqo exceptions as the component's own
 * exception type. Each async method checks the runtime key, takes its own one-slot semaphore, and
 * hands its cancellation token to the engine only for the duration of the call. The Fire methods
 * raise the events, either on the calling thread or marshalled through InvokeThrough.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.async;
using alviVia;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// DefaultEvent makes OnTokenAuthentication the event a designer opens by default.
	/// LicenseProviderAttribute names As4serverExtraValues as the provider that
	/// LicenseManager.Validate consults in the constructor.
	/// </summary>
	[DefaultEvent("OnTokenAuthentication")]
	[LicenseProviderAttribute(typeof(As4serverExtraValues))]
	public class As4server : System.ComponentModel.Component, alviVia.JdK {
		/// <summary>
		/// The engine behind every property and method. It is created once in the constructor with
		/// this component and syncObj, and it is disposed in MyDispose. Nothing here reassigns it
		/// after construction.
		/// </summary>
		private alviVia.AsyncAs4ServerEngine obj;
		/// <summary>
		/// Lock object created before the engine and passed to it. InvokeEvent also locks on it, so
		/// marshalled event waits and the engine share one monitor.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch
		/// and stays null in the other branches. MyDispose disposes it and clears it.
		/// </summary>
		private License lob;
		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext. Unlocking requires the same object
		/// that locked, which is why it is a single static instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;

		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Runtime key. It is set by the constructor argument or the RuntimeLicense setter, and the
		/// RuntimeLicense getter fills it in lazily. Null means no key has been supplied or derived
		/// yet.
		/// </summary>
		string rtk;

		#region Cancellation
	/// <summary>
	/// Walks the InnerException chain from the outermost exception inward and rethrows the first
	/// TaskCanceledException it finds. A cancelled engine call therefore surfaces to callers as a
	/// cancellation rather than as the component exception. If no link in the chain is a
	/// TaskCanceledException, it returns and the caller wraps the original exception.
	/// </summary>
	private void CheckCancelException(Exception e)
	{
		for (Exception ee = e; ee != null; ee = ee.InnerException)
			if (ee is TaskCanceledException)
				throw ee;
	}
		#endregion

		/// <summary>
		/// Chains to the parameterless constructor first, so the engine exists before uiContext is
		/// handed to it. A null uiContext skips that call entirely.
		/// </summary>
		public As4server(object uiContext) : this() {
			if (uiContext != null) {
				obj.i(uiContext);
			}
		}

		/// <summary>
		/// Every overload ends in the (container, rtk) constructor. Null for either argument means
		/// no container and no runtime key.
		/// </summary>
		public As4server() : this((IContainer)null, null) {
		}

		public As4server(string rtk) : this((IContainer)null, rtk) {
		}

		public As4server(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Builds the engine, applies the starting values, then picks one license path. A supplied
		/// rtk is checked at once; otherwise LicenseManager validates the type, so a failed check
		/// throws from this constructor.
		/// </summary>
		public As4server(System.ComponentModel.IContainer container, string rtk) {
			// Added first so that disposing the container later disposes this component too.
			if (container != null) container.Add(this);

			try {
				// syncObj must exist before the engine is constructed, because the engine receives
				// it as an argument.
				syncObj = new object();
				obj = new alviVia.AsyncAs4ServerEngine(this, syncObj);
				
				((JY)(obj)).E(@"IPWorksEDI");
				((JY)(obj)).C(@"8797");
				
				// These are the same engine setters the property setters call (for example,
				// AgreementRef uses vz and EncryptionAlgorithm uses vI). The values match each
				// property's DefaultValue attribute, such as "AES128GCM", sha-256, ebpfStandard
				// and rrmSync. If any of these calls throws Jqo, the catch below swallows it and
				// the later calls in the block are skipped, while construction still continues.
				obj.vz(@"");
				obj.vO(@"");
				obj.va(@"");
				obj.vI(@"AES128GCM");
				obj.On(@"");
				obj.OO(@"");
				obj.vn(@"");
				obj.vE(((int) (As4serverProfiles.ebpfStandard)));
				obj.vf(((int) (As4serverReceiptReplyModes.rrmSync)));
				obj.vt(@"");
				obj.S(@"");
				obj.vD(@"http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
				obj.vP(@"http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
				obj.vM(@"");
				obj.ll(@"sha-256");
			}
			catch (alviVia.Jqo ) {
			}

		// When JY.F() returns true, rtk_pass is set here, so RTKCheck never calls M.k for this
		// instance and no LicenseManager validation runs.
		if (JY.F())
		  rtk_pass = true;
		else if (null != rtk)
		{
		  this.rtk = rtk;
		  // Checking an explicit key here makes a rejected key fail at construction rather than at
		  // the first method call.
		  RTKCheck();
		}
		else if (null != GetHttpContext() &&
				 LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
		{
		  lock (typeof(LicenseManager))
		  {
			LicenseContext oldCtx = LicenseManager.CurrentContext;
			try
			{
			  LicenseManager.CurrentContext = new alviVia.e();
			  LicenseManager.LockContext(licenseManagerLock);
			  LicenseManager.Validate(typeof(As4server), this);
			}
			catch (Exception e) { /* do nothing - exception is expected. */ }
			finally
			{
			  LicenseManager.UnlockContext(licenseManagerLock);
			  LicenseManager.CurrentContext = oldCtx;
			}
		  }
		}
		else
		{
		  // LicenseManager.Validate throws LicenseException when no valid license is granted,
		  // which aborts construction. On success the License is kept so that MyDispose can
		  // release it.
		  lob = LicenseManager.Validate(typeof(As4server), this);

		}
		}

		#region About

		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.async.IPWorksEDI.AboutAs4serverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks EDI 2022 - www.edicomponents.example")]
		public string About {
			// The getter returns a fixed string whose build number matches the value passed to the
			// engine and the BuildInfo answer in Config. The setter discards its value, so
			// designer writes have no effect.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}
		#endregion

		/// <summary>
		/// Set once, by the first Dispose call. The async methods read it to decide whether to
		/// touch their semaphores.
		/// </summary>
		private bool disposed = false;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("AS4Server")]
		public string RuntimeLicense {
			get
			{
				// A non-empty key already held is returned without further work. An empty string
				// counts as absent and triggers derivation below.
				if (rtk != null && rtk.Length > 0) return(rtk);
				try
				{
					int _s = 0;
					// The derived result is cached in rtk, so later reads return it from the check
					// above. Any exception is swallowed, leaving rtk as it was.
					rtk = alviVia.M.G(85, typeof(As4server), ref _s);
				}
				catch(Exception) {}
				// Never returns null. When nothing could be derived, it returns "".
				return (rtk==null? "" : rtk);
			}
			set
			{
				// Null and "" leave the current key unchanged; any other value replaces it.
				if (value != null && value.Length > 0) rtk = value;
				// Clears the key. For example, setting "-" first stores "-" on the line above,
				// then resets rtk to null here, so the next get tries derivation again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Becomes true after a successful M.k check or when JY.F() holds in the constructor. Once
		/// true, RTKCheck returns immediately.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Called at the start of every async method except the locally answered Config keys.
		/// rtk_pass is set only after M.k returns, so if M.k throws, the next call checks again.
		/// </summary>
		private void RTKCheck() {
			if (rtk_pass) return;
			alviVia.M.k(85, typeof(As4server), rtk);
			rtk_pass = true;
		}


		/// <summary>
		/// Runs on every Dispose call. Nulling lob keeps a second call from disposing the License
		/// twice; obj is not nulled, so obj.Dispose is called again on each repeat.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		/// <summary>
		/// Each async method's guard is disposed only on the first call. After that, the methods
		/// see disposed and skip both WaitAsync and Release, so later calls go straight to the
		/// engine calls without touching disposed semaphores. A call that acquired its guard before
		/// disposal also skips its Release, which is why Release checks !disposed as well.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try	{
				  MyDispose();
				  if (!(disposed)) {
					  disposed = true;
					  ConfigGuard.Dispose();
					  DoEventsGuard.Dispose();
					  InterruptGuard.Dispose();
					  ParseRequestGuard.Dispose();
					  ReadRequestGuard.Dispose();
					  ResetGuard.Dispose();
					  SendAckResponseGuard.Dispose();
					  SendResponseGuard.Dispose();
					  SetRequestStreamGuard.Dispose();
					  VerifyReceiptGuard.Dispose();
				  }
			}
			finally {
				// In finally, so Component cleanup, including removal from a container, still
				// happens if MyDispose or a semaphore Dispose throws.
				base.Dispose(disposing);
			}
		}

		#region As4serverOnErrorEventHandling

		[Description("Information about errors during data delivery.")]
		public event EventHandler<As4serverErrorEventArgs> OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				As4serverErrorEventArgs e = new As4serverErrorEventArgs();
				// Receives obj.j(), the same value that the Request property uses to convert
				// between bytes and string.
				e.@Charset = obj.j();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Marshals only when a target context is set and differs from the current
					// thread's context. If InvokeThrough is null or is the current context, the
					// handler runs synchronously on this thread.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					// Exceptions from the handler, including one rethrown by InvokeEvent, are
					// wrapped with code -1 and the handler's message instead of escaping into the
					// engine's calling path.
					alviVia.Jqo jex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.N(jex);
				}
			}
		}
		#endregion

		#region As4serverOnLogEventHandling

		[Description("Fired with log information while processing a message.")]
		public event EventHandler<As4serverLogEventArgs> OnLog;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, string logMessage) {
			if (OnLog != null) {
				As4serverLogEventArgs e = new As4serverLogEventArgs();
				e.@Charset = obj.j();
				e._LogType = logType;
				e._LogMessage = logMessage;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					} else {
						OnLog(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo jex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					// A handler failure is first raised as OnError on the current thread, then
					// passed to obj.N. The original exception is kept as the inner exception of
					// jex.
					ReportEventError(jex);
					obj.N(jex);
				}
			}
		}
		#endregion

		#region As4serverOnRecipientInfoEventHandling

		[Description("Fired for each recipient certificate of the encrypted message.")]
		public event EventHandler<As4serverRecipientInfoEventArgs> OnRecipientInfo;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) {
			if (OnRecipientInfo != null) {
				As4serverRecipientInfoEventArgs e = new As4serverRecipientInfoEventArgs();
				e.@Charset = obj.j();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._EncryptionAlgorithm = encryptionAlgorithm;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnRecipientInfo, e);
					} else {
						OnRecipientInfo(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo jex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
					ReportEventError(jex);
					obj.N(jex);
				}
			}
		}
		#endregion

		#region As4serverOnSignerCertInfoEventHandling

		[Description("This event is fired during verification of the signed message.")]
		public event EventHandler<As4serverSignerCertInfoEventArgs> OnSignerCertInfo;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
			if (OnSignerCertInfo != null) {
				As4serverSignerCertInfoEventArgs e = new As4serverSignerCertInfoEventArgs();
				e.@Charset = obj.j();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSignerCertInfo, e);
					} else {
						OnSignerCertInfo(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo jex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
					ReportEventError(jex);
					obj.N(jex);
				}
			}
		}
		#endregion

		#region As4serverOnTokenAuthenticationEventHandling

		[Description("Fired when the client makes use of UsernameToken authentication.")]
		public event EventHandler<As4serverTokenAuthenticationEventArgs> OnTokenAuthentication;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTokenAuthentication(string user, string[] password, string passwordType, bool[] accept) {
			if (OnTokenAuthentication != null) {
				As4serverTokenAuthenticationEventArgs e = new As4serverTokenAuthenticationEventArgs();
				e.@Charset = obj.j();
				e._User = user;
				e._Password = password[0];
				e._PasswordType = passwordType;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTokenAuthentication, e);
					} else {
						OnTokenAuthentication(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo jex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the TokenAuthentication event handler: " + ex.Message);
					ReportEventError(jex);
					obj.N(jex);
				}
				// The write-back runs even when the handler threw, so changes made before the
				// throw are kept. For example, if accept[0] was false and the handler set
				// e._Accept to true, accept[0] is true on return.
				password[0] = e._Password;
				accept[0] = e._Accept;
			}
		}
		#endregion

		/// <summary>
		/// Raises OnError directly on the current thread, without InvokeThrough, carrying the
		/// wrapped exception's code and description. Charset is not set on these args, unlike in
		/// FireError.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce) {
			if (OnError != null) {
				As4serverErrorEventArgs e = new As4serverErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}

		#region InvokeTarget
		
		/// <summary>
		/// Null by default, in which case events are raised on whatever thread fires them. Any
		/// SynchronizationContext can be assigned, not only a Control's.
		/// </summary>
		private SynchronizationContext invoker = null;
		
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler to the target SynchronizationContext and blocks the calling thread
		/// until it has run. A handler exception still sets finished in the finally block, so the
		/// wait ends. The exception itself is raised on the target context and rethrown on this
		/// thread. The lock on syncObj lets only one marshalled event wait at a time. If the target
		/// context is itself waiting on syncObj, this can deadlock.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(new System.Threading.SendOrPostCallback(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						finished = true;
					}
				}), null);
				while (!finished) {
					// Each pass calls Jq.I with syncObj and 10, then re-checks finished. The loop
					// ends only after the posted callback's finally block has run.
					alviVia.Jq.I(syncObj, 10);
				}
				// A handler exception travels back to this thread and is rethrown here, after the
				// wait and while syncObj is still held. The calling Fire method then reports it.
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Read through the JY view of the engine and written through obj.T; nothing is stored
			// on this side.
			get { return ((JY)(obj)).k(); }
			set { obj.T(value); }
		}

		#region Properties
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The agreement reference.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AgreementRef {
			// Like every property in this region, both accessors forward to the engine, with no
			// value checked or cached here, and convert only Jqo exceptions to the component
			// exception.
			get {
				try
				{
					return obj.wy();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vz(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"Defines information about the originating party.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EBPartyInfo AS4From {
			get {
				try
				{
					// A new EBPartyInfo wrapper is created on each read, so two reads return
					// different objects. A null from the engine is returned as null.
					alviVia.Jee ret = obj.Gp();
					return ret==null? null : new EBPartyInfo(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					// The setter passes the wrapped engine object from Unwrap, so the wrapper's
					// state is what reaches the engine. Null passes through as null.
					obj.vq(value==null? null : value.Unwrap());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAS4From() {
			return AS4From != null;
		}

		[Category("AS4Server")]
		[Description(@"Defines information about the responding party.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EBPartyInfo AS4To {
			get {
				try
				{
					alviVia.Jee ret = obj.GR();
					return ret==null? null : new EBPartyInfo(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vJ(value==null? null : value.Unwrap());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAS4To() {
			return AS4To != null;
		}

		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"A directory to hold information used for asynchronous receipt verification.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AsyncReceiptInfoDir {
			get {
				try
				{
					return obj.Gk();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vO(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The certificate with private key used for decryption.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate Certificate {
			get {
				try
				{
					alviVia.No ret = obj.Gl();
					return ret==null? null : new Certificate(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vc(value==null? null : value.Unwrap());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The Conversation Id of the message.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ConversationId {
			get {
				try
				{
					return obj.GV();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.va(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The EDI data.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EBDataList EDIData {
			get {
				try
				{
					// Read-only. Each read builds a new EBDataList over the engine's collection
					// with false as the second argument; there is no setter, so the list is
					// changed only through the wrapper.
					return new EBDataList(obj.GA(), false);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue("AES128GCM")]
		[Category("AS4Server")]
		[Description(@"The algorithm used to encrypt the EDI data.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string EncryptionAlgorithm {
			get {
				try
				{
					return obj.GO();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vI(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"A collection of errors.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EBErrorList Errors {
			get {
				try
				{
					return new EBErrorList(obj.Gx(), false);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The directory to which incoming files are saved.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string IncomingDirectory {
			get {
				try
				{
					return obj.Bp();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.On(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The receipt included with the request.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public EBReceipt IncomingReceipt {
			get {
				try
				{
					// Read-only on this side, with no setter and ReadOnly(true). The value comes
					// only from the engine.
					alviVia.JeM ret = obj.wG();
					return ret==null? null : new EBReceipt(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeIncomingReceipt() {
			// Always false, so the designer never writes IncomingReceipt into generated code.
			return false;
		}
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The path to a directory for logging.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LogDirectory {
			get {
				try
				{
					return obj.Bh();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.OO(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The log file written.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string LogFile {
			get {
				try
				{
					return obj.Bs();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The unique Id of the message.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string MessageId {
			get {
				try
				{
					return obj.Gc();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vX(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"A collection of message properties.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EBPropertyList MessageProperties {
			get {
				try
				{
					return new EBPropertyList(obj.wM(), false);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The MPC (Message Partition Channel) from which files are requested.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string MPC {
			get {
				try
				{
					return obj.Gy();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vn(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The original SOAP message used to verify the receipt.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OriginalSOAPMessage {
			get {
				try
				{
					return obj.Gf();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vr(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The original SOAP message Id used to verify the receipt.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OriginalSOAPMessageId {
			get {
				try
				{
					return obj.Gh();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vU(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(As4serverProfiles.ebpfStandard)]
		[Category("AS4Server")]
		[Description(@"The AS4 profile.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public As4serverProfiles Profile {
			get {
				try
				{
					// Stored in the engine as an int and cast back to the enum. An int set in the
					// engine that matches no member still comes back as that raw value.
					return (As4serverProfiles) obj.Gu();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vE((int) value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The receipt of a message.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EBReceipt Receipt {
			get {
				try
				{
					alviVia.JeM ret = obj.ww();
					return ret==null? null : new EBReceipt(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vH(value==null? null : value.Unwrap());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReceipt() {
			return Receipt != null;
		}

		[DefaultValue(As4serverReceiptReplyModes.rrmSync)]
		[Category("AS4Server")]
		[Description(@"The expected receipt reply mode.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public As4serverReceiptReplyModes ReceiptReplyMode {
			get {
				try
				{
					return (As4serverReceiptReplyModes) obj.Gs();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vf((int) value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The public certificate used to encrypt files when sending.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList RecipientCerts {
			get {
				try
				{
					return new CertificateList(obj.Gn(), false);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"Specifies the RefToMessageId in the message.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RefToMessageId {
			get {
				try
				{
					return obj.Gz();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vt(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The HTTP request to be processed.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] RequestB {
			get {
				try
				{
					return obj.wQ();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					// The array is cloned before it is handed to the engine, so later changes to
					// the caller's array do not alter the stored request. A null value is passed
					// as null.
					obj.ln(value==null? null : (byte[])value.Clone());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The HTTP request to be processed.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Request {
			get {
				try
				{
					// Shares storage with RequestB, read through wQ and written through ln,
					// converting with obj.j(). For example, setting Request to a string makes
					// RequestB return the bytes that conversion produced.
					return alviVia.Joz.Y(obj.wQ(), obj.j());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.ln(alviVia.Joz.j(value, obj.j()));
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
			/// <summary>
			/// Passes the array together with offset and length to JqY.S and stores the result
			/// through ln, the same setter RequestB uses.
			/// </summary>
			public void SetRequest(byte[] value, int offset, int length) {
			try
			{
				obj.ln(alviVia.JqY.S(value, offset, length));
			}
			catch (alviVia.Jqo ex)
			{
				throw new IPWorksEDIAs4serverException(ex);
			}
		}	
		[Category("AS4Server")]
		[Description(@"The HTTP headers in the AS4 request.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HeaderList RequestHeaders {
			get {
				try
				{
					// A new HeaderList wrapper over the engine's collection on every read. It is
					// read-only; RequestHeadersString is set through a separate engine setter, S.
					return new HeaderList(obj.o(), false);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The HTTP headers in the AS4 request.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RequestHeadersString {
			get {
				try
				{
					return obj.M();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.S(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"http://docs.oasis-open.org/ebxml-msg/as4/200902/service")]
		[Category("AS4Server")]
		[Description(@"The service which acts on the message.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Service {
			get {
				try
				{
					return obj.wB();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vD(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"http://docs.oasis-open.org/ebxml-msg/as4/200902/action")]
		[Category("AS4Server")]
		[Description(@"The action within a service that acts on the message.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServiceAction {
			get {
				try
				{
					return obj.wk();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vP(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"")]
		[Category("AS4Server")]
		[Description(@"The type of service.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServiceType {
			get {
				try
				{
					return obj.wD();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vM(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[DefaultValue(@"sha-256")]
		[Category("AS4Server")]
		[Description(@"Signature algorithm to be used in the message.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SignatureAlgorithm {
			get {
				try
				{
					return obj.we();
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.ll(value);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}
		
		[Category("AS4Server")]
		[Description(@"The public certificate used to verify signatures.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SignerCert {
			get {
				try
				{
					alviVia.No ret = obj.wJ();
					return ret==null? null : new Certificate(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.lO(value==null? null : value.Unwrap());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() {
			return SignerCert != null;
		}

		[Category("AS4Server")]
		[Description(@"The certificate with private key used to sign messages and files.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SigningCert {
			get {
				try
				{
					alviVia.No ret = obj.GT();
					return ret==null? null : new Certificate(ret);
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
			set {
				try
				{
					obj.vy(value==null? null : value.Unwrap());
				}
				catch (alviVia.Jqo ex)
				{
					throw new IPWorksEDIAs4serverException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCert() {
			return SigningCert != null;
		}
		#endregion

		#region Methods
/// <summary>
/// One SemaphoreSlim with a single slot per async method. Two calls to the same method on one
/// instance run one after the other. Calls to different methods, for example Config and
/// ParseRequest, are not ordered against each other and can overlap on the shared engine.
/// </summary>
private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim ParseRequestGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim ReadRequestGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim SendAckResponseGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim SendResponseGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim SetRequestStreamGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim VerifyReceiptGuard = new SemaphoreSlim(1, 1);

	public Task<string> Config(string configurationString)
	{
	return Config(configurationString, CancellationToken.None);
	}

	/// <summary>
	/// A few exact, case-sensitive keys are answered here without RTKCheck, the guard or the
	/// engine. For example, "BuildInfo" returns "22.0.8797", while " BuildInfo" with a leading
	/// space falls through to the engine.
	/// </summary>
	public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
	{
		if (configurationString == @"NodeID") {
			return alviVia.wB.a();
		}


		if (configurationString == @"BuildInfo") {
			return @"22.0.8797";
		}

		if (configurationString == @"MajorVersion") {
			return @"22";
		}

		if (configurationString == @"LicenseInfo") {
			// Reports through M.W using the current rtk, which may still be null if RuntimeLicense
			// has never been read or set.
			return alviVia.M.W(85, typeof(As4server), rtk, @"");
		}

		// The prefix match ignores case and leading whitespace, and the '=' is searched for in the
		// untrimmed string. For example, "usefipscompliantapi=true" matches, but
		// "UseFIPSCompliantAPI" with no '=' does not. After calling M.N, processing continues to
		// the engine like any other key.
		if (configurationString != null && configurationString.TrimStart().StartsWith(@"UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)&& configurationString.IndexOf('=') > 0)

		{
			alviVia.M.N(rtk);
		}

		// Only keys not answered above reach the runtime key check.
		RTKCheck();
		bool acquired = false;
		try
		{
			// Once the component is disposed, the call continues without the guard.
			if (!disposed)
				acquired = await ConfigGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			((JY)(this.obj)).n(cancellationToken);
			// The engine call runs with this call's token set just above. The token is reset to
			// CancellationToken.None in finally, so a later call made without a token does not
			// inherit this one.
			string ret = await this.obj.U(configurationString);
			return ret;
		}
		catch (alviVia.Jqo ex)
		{
			// Cancellation buried in the engine exception is rethrown as TaskCanceledException. An
			// OperationCanceledException from WaitAsync is not a Jqo, so it bypasses this catch,
			// and acquired stays false.
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			((JY)(this.obj)).n(CancellationToken.None);

			// The Release must mirror the WaitAsync condition above. If WaitAsync was cancelled
			// before it acquired the semaphore, this Release is skipped, so the count never rises
			// above one.
			if (acquired && !disposed)
				ConfigGuard.Release();
		}
	}

		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		/// <summary>
		/// Same shape as every method below: check the key, take this method's guard unless
		/// disposed, give the engine the token, await its call, then clear the token and release in
		/// finally. Only Jqo exceptions are converted.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await DoEventsGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			// Set only after the guard is held, so a call still waiting for the guard does not
			// replace the token of the call running under the same guard.
			this.obj.n(cancellationToken);
			await this.obj.m();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				DoEventsGuard.Release();
		}
		}

		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}

		/// <summary>
		/// Holds InterruptGuard, which no other method uses, so an in-progress ParseRequest or
		/// SendResponse on this instance does not block it. Only a second Interrupt call waits.
		/// </summary>
		public async Task Interrupt(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await InterruptGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.bv();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				InterruptGuard.Release();
		}
		}

		public Task ParseRequest() {
			return ParseRequest(CancellationToken.None);
		}

		/// <summary>
		/// Serialized against other ParseRequest calls only. Nothing in this method checks that a
		/// request was stored beforehand; that is left to the engine.
		/// </summary>
		public async Task ParseRequest(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await ParseRequestGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.q();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				ParseRequestGuard.Release();
		}
		}

		public Task ReadRequest() {
			return ReadRequest(CancellationToken.None);
		}

		/// <summary>
		/// Runs under ReadRequestGuard. Its engine errors and cancellation are handled in the same
		/// way as for ParseRequest.
		/// </summary>
		public async Task ReadRequest(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await ReadRequestGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.t();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				ReadRequestGuard.Release();
		}
		}

		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Runs under ResetGuard alone, so it can overlap a method in progress under another guard
		/// on the same engine.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await ResetGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.U();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				ResetGuard.Release();
		}
		}

		public Task SendAckResponse() {
			return SendAckResponse(CancellationToken.None);
		}

		/// <summary>
		/// Serialized only against other SendAckResponse calls. Cancellation is reported as
		/// TaskCanceledException, and any other engine error as the component exception.
		/// </summary>
		public async Task SendAckResponse(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await SendAckResponseGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.w();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				SendAckResponseGuard.Release();
		}
		}

		public Task SendResponse() {
			return SendResponse(CancellationToken.None);
		}

		/// <summary>
		/// Serialized only against other SendResponse calls, not against SendAckResponse, which has
		/// its own guard.
		/// </summary>
		public async Task SendResponse(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await SendResponseGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.B();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				SendResponseGuard.Release();
		}
		}

		public Task SetRequestStream(Stream inputStream) {
			return SetRequestStream(inputStream, CancellationToken.None);
		}

		/// <summary>
		/// The stream must be an alviVia.JaJ. Any other Stream fails the cast with
		/// InvalidCastException, which this method does not catch or wrap; finally still clears the
		/// token and releases the guard.
		/// </summary>
		public async Task SetRequestStream(Stream inputStream, CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await SetRequestStreamGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.R((alviVia.JaJ)inputStream);
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			if (acquired && !disposed)
				SetRequestStreamGuard.Release();
		}
		}

		public Task VerifyReceipt() {
			return VerifyReceipt(CancellationToken.None);
		}

		/// <summary>
		/// Serialized only against other VerifyReceipt calls. The engine call runs with this call's
		/// token and is awaited before the guard is released.
		/// </summary>
		public async Task VerifyReceipt(CancellationToken cancellationToken)
		{
		RTKCheck();
		bool acquired = false;
		try
		{
			if (!disposed)
				acquired = await VerifyReceiptGuard.WaitAsync(Timeout.Infinite, cancellationToken);
			this.obj.n(cancellationToken);
			await this.obj.H();
			return;
		}
		catch (alviVia.Jqo ex)
		{
			CheckCancelException(ex);
			throw new IPWorksEDIAs4serverException(ex);
		}
		finally {
			this.obj.n(CancellationToken.None);

			// Mirrors the acquire condition above: a guard that was never taken, or that belongs
			// to a disposed component, is not released.
			if (acquired && !disposed)
				VerifyReceiptGuard.Release();
		}
		}

		#endregion
	}
}
