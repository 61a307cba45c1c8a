/*
 * Wraps a SyncAs2ReceiverEngine held in obj: each property getter and setter and each method
 * forwards to that engine and rethrows its ewr exceptions as IPWorksEDIAs2receiverException. The
 * main constructor creates the engine with a lock object the two share, sets several settings to
 * empty values, and then validates a license, either through a runtime key (rtk) or through
 * LicenseManager. The hidden Fire methods build event arguments and raise the component's events.
 * A handler runs on the calling thread unless InvokeThrough names another SynchronizationContext,
 * in which case InvokeEvent posts it there and blocks until it ends. Every method in the Methods
 * region calls RTKCheck before forwarding, except that Config answers four fixed keys first.
 */
namespace nsoftware.IPWorksEDI{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Threading;

	using nsoftware.IPWorksEDI;
	using alviVia;


	/// <summary>
	/// LicenseProviderAttribute makes the LicenseManager.Validate calls in the constructor use
	/// As2receiverExtraValues as the provider. DefaultEvent marks OnSSLStatus as the event a
	/// designer selects first.
	/// </summary>
	[System.ComponentModel.LicenseProviderAttribute(typeof(As2receiverExtraValues))]
	[System.ComponentModel.DefaultEvent("OnSSLStatus")]
	public class As2receiver : System.ComponentModel.Component
, BLN, eNw
{
	/// <summary>
	/// The engine behind every property, method and event argument charset. It is created once in
	/// the main constructor and disposed in MyDispose.
	/// </summary>
	SyncAs2ReceiverEngine obj = null;
	/// <summary>
	/// Lock object passed into the engine at construction. InvokeEvent holds it while an event is
	/// marshalled and passes it to ewz.F while waiting.
	/// </summary>
	object syncObj = null;
/// <summary>
/// Becomes true after the first RTKCheck that does not throw, so Jai.u runs at most once per
/// instance. Later changes to RuntimeLicense are not checked again.
/// </summary>
private bool rtk_pass = false;
/// <summary>
/// Runtime key. It is set by the string constructors or the RuntimeLicense setter, or filled lazily
/// by the RuntimeLicense getter; null means not known yet.
/// </summary>
string rtk = null;
		/// <summary>
		/// Returns the static httpCtx when it is set, otherwise the result of GetHttpContextBase.
		/// Any exception yields null. The constructor only takes the temporary Jat license-context
		/// branch when this is non-null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Fallback used when httpCtx is null. Returning null here makes GetHttpContext report no
		/// context.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// this() runs first and creates the engine, so obj exists before a non-null uiContext is
		/// handed to obj.hT. A null uiContext leaves the engine as the other constructors set it
		/// up.
		/// </summary>
		public As2receiver(object uiContext) : this() {
			if (uiContext != null) {
				obj.hT(uiContext);
			}
		}

		/// <summary>
		/// All of the shorter constructors lead into the (container, rtk) constructor, so engine
		/// creation and license validation happen exactly once per instance.
		/// </summary>
		public As2receiver() : this(null, null) { }

		public As2receiver(String rtk) : this(null, rtk) { }

		public As2receiver(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// Order matters: the component joins the container first, then the engine is built and set
		/// up, and only then is the license checked.
		/// </summary>
		public As2receiver(System.ComponentModel.IContainer container, String rtk) {
			if (container != null)
				container.Add(this);
			// An ewr thrown while creating or setting up the engine is swallowed, and construction
			// goes on to licensing. Other exception types propagate.
			try {
				syncObj = new object();
				// syncObj is shared with SyncAs2ReceiverEngine. InvokeEvent waits on this same object.
				obj = new SyncAs2ReceiverEngine(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
        // cE, z, hE, ha and hG are the same calls that the IncomingDirectory, LogDirectory,
        // RequestHeadersString, RestartDirectory and UsePSS setters make. These lines therefore
        // start those properties at empty strings and false, which matches their DefaultValue
        // attributes.
        obj.cE("");
				obj.z("");
				obj.hE("");
				obj.ha("");
        obj.hG(false);
			} catch(ewr) { };
		
			// Design-time license is overriden by runtime if provided.
			if (rtk != null) {
				// An explicit key wins. It is stored and checked at once, so the first later
				// method call skips Jai.u. componentLicense stays null on this path.
				this.rtk = rtk;
				// If Jai.u throws here, the exception leaves the constructor and rtk_pass stays
				// false.
				RTKCheck();
			} else if (null != GetHttpContext() && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so locking on the LicenseManager type keeps
				// instances constructed on other threads from interleaving their swap-and-restore
				// of it.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// The Jat context has to be installed before LockContext. Once the context
						// is locked, the CurrentContext setter throws until UnlockContext is
						// called with the same key.
						System.ComponentModel.LicenseManager.CurrentContext = new Jat();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The License returned here is discarded, and any exception, including a
						// failed validation, is swallowed by the empty catch, so construction
						// still succeeds.
						System.ComponentModel.LicenseManager.Validate(typeof(As2receiver), this);
					} catch (Exception) {
					} finally {
						// Unlocking comes before restoring, because assigning CurrentContext while
						// it is locked throws InvalidOperationException. With the order reversed,
						// the old context would never come back.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = currentContext;
					}
				}
			} else {
				// The usual path. Validate throws LicenseException when no valid license is found,
				// which aborts construction. The License it returns is kept so that MyDispose can
				// release it.
				componentLicense = System.ComponentModel.LicenseManager.Validate(typeof(As2receiver), this);
			}
		}
		
		/// <summary>
		/// Set only by the LicenseManager branch without an HTTP context; it stays null on the
		/// other two paths.
		/// </summary>
		License componentLicense = null;

		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor("nsoftware.IPWorksEDI.AboutAs2receiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About
		{
			// Fixed text for the designer's About entry.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			// The setter ignores every value, so a designer writing the property back changes
			// nothing.
			set { }
		}

		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is. Otherwise Jai.o is asked and its result is
			// cached in rtk, so later RTKCheck calls use the same value.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
					// Failures from Jai.o are swallowed, and the error code in err is not
					// examined; either way a null rtk comes back as an empty string.
					try {
						int err = 0;
						rtk = Jai.o(92, typeof(As2receiver), ref err);
					} catch(System.Exception) {
					}
					return rtk ?? "";
				}
			}
			// A null or empty value leaves rtk unchanged. Any other value replaces it. For "-",
			// the first branch sets rtk to "-" and the second then clears it to null, so the next
			// get derives the key again through Jai.o.
			set { 
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
				} if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Passes the current rtk to Jai.u on the first call only. If Jai.u throws, rtk_pass stays
		/// false, so the next call tries again. Callers invoke this outside their try blocks, so
		/// its exceptions reach the caller without being wrapped in IPWorksEDIAs2receiverException.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				Jai.u(92, typeof(As2receiver), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license and then the engine. componentLicense is set to null, so a second
		/// call does not dispose the license again.
		/// </summary>
		private void MyDispose() {
			if (componentLicense != null) {
         componentLicense.Dispose();
				componentLicense = null;
			}
      if (obj != null)
        obj.Dispose();
		}
		
		/// <summary>
		/// MyDispose runs whether disposing is true or false. The finally block makes sure
		/// base.Dispose still removes the component from its site's container and raises Disposed
		/// even if the engine's Dispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try { MyDispose(); }
			finally { base.Dispose(disposing); }
		}
		#region Events
		/// <summary>
		/// Each handler receives this component as sender and an event-specific argument object.
		/// </summary>
		public delegate void OnCEMRequestHandler(System.Object sender, As2receiverCEMRequestEventArgs e);
		public delegate void OnCEMResponseHandler(System.Object sender, As2receiverCEMResponseEventArgs e);
		public delegate void OnEDIDataInfoHandler(System.Object sender, As2receiverEDIDataInfoEventArgs e);
		public delegate void OnErrorHandler(System.Object sender, As2receiverErrorEventArgs e);
		public delegate void OnLogHandler(System.Object sender, As2receiverLogEventArgs e);
		public delegate void OnRecipientInfoHandler(System.Object sender, As2receiverRecipientInfoEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(System.Object sender, As2receiverSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(System.Object sender, As2receiverSSLStatusEventArgs e);
		public delegate void OnSignerCertInfoHandler(System.Object sender, As2receiverSignerCertInfoEventArgs e);

		/// <summary>
		/// add and remove lock on this, so subscribers added or removed at the same time are not
		/// lost. The Fire methods read the field without that lock.
		/// </summary>
		[System.ComponentModel.Description("Fired when a Certificate Exchange Messaging (CEM) request is received.")]
		public event OnCEMRequestHandler OnCEMRequest
		{ add { lock(this) { onCEMRequest = (OnCEMRequestHandler)System.Delegate.Combine(onCEMRequest, value); } } remove { lock(this) { onCEMRequest = (OnCEMRequestHandler)System.Delegate.Remove(onCEMRequest, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireCEMRequest(string requestId, string as2From) {
			if (onCEMRequest != null) {
				As2receiverCEMRequestEventArgs e = new As2receiverCEMRequestEventArgs();
				e.Charset = obj.H() ;
				e._RequestId = requestId;
				e._As2From = as2From;
				try {
					// The event is marshalled only when an invoker is set and the current thread
					// is not already running under it. When Current equals invoker, the handler
					// runs inline, which avoids waiting on a post that the same thread would have
					// to run.
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onCEMRequest, e);
					} else onCEMRequest(this, e) ;
				} catch (System.Exception ex) {
					// A handler exception is not rethrown. It is wrapped with code -1, reported
					// through OnError, and then passed to the engine via obj.TT.
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the CEMRequest event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
			}
		}
		[System.ComponentModel.Description("Fired when a Certificate Exchange Messaging (CEM) response is received.")]
		public event OnCEMResponseHandler OnCEMResponse
		{ add { lock(this) { onCEMResponse = (OnCEMResponseHandler)System.Delegate.Combine(onCEMResponse, value); } } remove { lock(this) { onCEMResponse = (OnCEMResponseHandler)System.Delegate.Remove(onCEMResponse, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireCEMResponse(string requestId, string as2From) {
			if (onCEMResponse != null) {
				As2receiverCEMResponseEventArgs e = new As2receiverCEMResponseEventArgs();
				e.Charset = obj.H() ;
				e._RequestId = requestId;
				e._As2From = as2From;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onCEMResponse, e);
					} else onCEMResponse(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the CEMResponse event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
			}
		}
		[System.ComponentModel.Description("Fired when processing an incoming message.")]
		public event OnEDIDataInfoHandler OnEDIDataInfo
		{ add { lock(this) { onEDIDataInfo = (OnEDIDataInfoHandler)System.Delegate.Combine(onEDIDataInfo, value); } } remove { lock(this) { onEDIDataInfo = (OnEDIDataInfoHandler)System.Delegate.Remove(onEDIDataInfo, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireEDIDataInfo(string name, string dataType, bool[] duplicate) {
			if (onEDIDataInfo != null) {
				As2receiverEDIDataInfoEventArgs e = new As2receiverEDIDataInfoEventArgs();
				e.Charset = obj.H() ;
				e._Name = name;
				e._DataType = dataType;
				e._Duplicate = duplicate[0];
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onEDIDataInfo, e);
					} else onEDIDataInfo(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the EDIDataInfo event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
				// The write-back also happens after a handler has thrown, so a value set before
				// the throw is kept.
				duplicate[0] = e._Duplicate;
			}
		}
		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{ add { lock(this) { onError = (OnErrorHandler)System.Delegate.Combine(onError, value); } } remove { lock(this) { onError = (OnErrorHandler)System.Delegate.Remove(onError, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (onError != null) {
				As2receiverErrorEventArgs e = new As2receiverErrorEventArgs();
				e.Charset = obj.H() ;
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onError, e);
					} else onError(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(xex) ;
				}
			}
		}
		[System.ComponentModel.Description("Fired with log information while processing a message.")]
		public event OnLogHandler OnLog
		{ add { lock(this) { onLog = (OnLogHandler)System.Delegate.Combine(onLog, value); } } remove { lock(this) { onLog = (OnLogHandler)System.Delegate.Remove(onLog, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage) {
			if (onLog != null) {
				As2receiverLogEventArgs e = new As2receiverLogEventArgs();
				e.Charset = obj.H() ;
				e._LogType = logType;
				e._LogMessageB = logMessage;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onLog, e);
					} else onLog(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
			}
		}
		[System.ComponentModel.Description("Fired for each recipient certificate of the encrypted message.")]
		public event OnRecipientInfoHandler OnRecipientInfo
		{ add { lock(this) { onRecipientInfo = (OnRecipientInfoHandler)System.Delegate.Combine(onRecipientInfo, value); } } remove { lock(this) { onRecipientInfo = (OnRecipientInfoHandler)System.Delegate.Remove(onRecipientInfo, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) {
			if (onRecipientInfo != null) {
				As2receiverRecipientInfoEventArgs e = new As2receiverRecipientInfoEventArgs();
				e.Charset = obj.H() ;
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._EncryptionAlgorithm = encryptionAlgorithm;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onRecipientInfo, e);
					} else onRecipientInfo(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
			}
		}
		[System.ComponentModel.Description("This event is fired during verification of the signed message.")]
		public event OnSignerCertInfoHandler OnSignerCertInfo
		{ add { lock(this) { onSignerCertInfo = (OnSignerCertInfoHandler)System.Delegate.Combine(onSignerCertInfo, value); } } remove { lock(this) { onSignerCertInfo = (OnSignerCertInfoHandler)System.Delegate.Remove(onSignerCertInfo, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
			if (onSignerCertInfo != null) {
				As2receiverSignerCertInfoEventArgs e = new As2receiverSignerCertInfoEventArgs();
				e.Charset = obj.H() ;
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onSignerCertInfo, e);
					} else onSignerCertInfo(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
			}
		}
		[System.ComponentModel.Description("For asynchronous HTTPS MDNs, fired after the server presents its certificate.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication
		{ add { lock(this) { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)System.Delegate.Combine(onSSLServerAuthentication, value); } } remove { lock(this) { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler)System.Delegate.Remove(onSSLServerAuthentication, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (onSSLServerAuthentication != null) {
				As2receiverSSLServerAuthenticationEventArgs e = new As2receiverSSLServerAuthenticationEventArgs();
				e.Charset = obj.H() ;
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onSSLServerAuthentication, e);
					} else onSSLServerAuthentication(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
				// The write-back also runs after a handler exception, so the caller always reads
				// the handlers' last choice.
				accept[0] = e._Accept;
			}
		}
		[System.ComponentModel.Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus
		{ add { lock(this) { onSSLStatus = (OnSSLStatusHandler)System.Delegate.Combine(onSSLStatus, value); } } remove { lock(this) { onSSLStatus = (OnSSLStatusHandler)System.Delegate.Remove(onSSLStatus, value); } } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (onSSLStatus != null) {
				As2receiverSSLStatusEventArgs e = new As2receiverSSLStatusEventArgs();
				e.Charset = obj.H() ;
				e._Message = message;
				try {
					if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onSSLStatus, e);
					} else onSSLStatus(this, e) ;
				} catch (System.Exception ex) {
					ewr xex = new ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(xex) ;
					obj.TT(xex) ;
				}
			}
		}
		#endregion
		
		#region Event Handler member variables
		/// <summary>
		/// Each field is null until a handler is added and becomes null again once the last one is
		/// removed. The Fire methods use that null to skip work.
		/// </summary>
		OnCEMRequestHandler onCEMRequest;
		OnCEMResponseHandler onCEMResponse;
		OnEDIDataInfoHandler onEDIDataInfo;
		OnErrorHandler onError;
		OnLogHandler onLog;
		OnRecipientInfoHandler onRecipientInfo;
		OnSignerCertInfoHandler onSignerCertInfo;
		OnSSLServerAuthenticationHandler onSSLServerAuthentication;
		OnSSLStatusHandler onSSLStatus;
		#endregion 

		/// <summary>
		/// Calls the OnError handlers directly on the current thread, not through InvokeEvent, and
		/// sets no Charset. If one of them throws, the exception escapes the Fire method's catch
		/// block, and obj.TT is not called.
		/// </summary>
		private void ReportEventError(ewr ce){
			if (onError != null) {
				As2receiverErrorEventArgs e = new As2receiverErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				onError(this, e);
			}
		}

		
		/// <summary>
		/// Target context for marshalled events. When it is null, every event runs on the thread
		/// that raises it.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// Accepts any SynchronizationContext; setting it to null turns marshalling off.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Holds syncObj for the whole dispatch, posts the handler to invoker, and loops on ewz.F
		/// until the posted callback sets finished. The invoker's thread must be free to run posted
		/// work while this thread waits, or the loop does not end.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post((obj)=> {
					// DynamicInvoke wraps handler exceptions in TargetInvocationException. The
					// inner exception is kept so it can be rethrown on the raising thread, where
					// the Fire method's catch reports it.
					try { onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs}); }
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally { finished = true; }
				}, null);
				while (!finished) ewz.F(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			get { return ((ewY)obj).M() ;}
			set { obj.Tl(value);}
		}

		#region Properties

		#region AS2From

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The AS2 Identifier of the sending system.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
		public string AS2From
		{
			// Read-only. The getter forwards to the engine and turns ewr into
			// IPWorksEDIAs2receiverException, while other exception types pass through unchanged.
			// Every getter and setter below follows this pattern.
			get {
				try {
					return obj.a();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region AS2To

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The AS2 Identifier of the receiving system.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
		public string AS2To
		{
			get {
				try {
					// Read-only, like AS2From; it reads the engine value through obj.S.
					return obj.S();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region Attachments

		///<summary>
		///Collection of files attached to the current message.
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("Collection of files attached to the current message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Browsable(false)]
		public EDIAttachmentList Attachments
		{
			get {
				try {
					// Each get builds a new EDIAttachmentList over obj.WM(), so two reads give
					// different wrapper objects.
					return new EDIAttachmentList(obj.WM(), true);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region CEMDetails

		///<summary>
		///A collection of Certificate Exchange Messaging (CEM) details.
		///</summary>
	[System.ComponentModel.Category("AS2Receiver")]
	[System.ComponentModel.Description("A collection of Certificate Exchange Messaging (CEM) details.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Browsable(false)]
		public CEMDetailList CEMDetails
		{
			get {
				try {
					// Like Attachments, each get returns a new CEMDetailList wrapper.
					return new CEMDetailList(obj.Wa(), false);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region Certificate

		///<summary>
		///The decryption and receipt signing certificate.
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The decryption and receipt signing certificate.")]
		[System.ComponentModel.Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate Certificate
		{
			get {
				try {
					// A null engine value comes back as null, and any other value is wrapped in a
					// new Certificate on every read.
					etP entity = obj.B();
					return entity == null ? null : new Certificate(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the engine's certificate. Otherwise the underlying object from
					// Unwrap() is stored.
					obj.j(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		/// <summary>
		/// Lets the designer write the certificate only when one is set. Because it calls the
		/// getter, an engine error surfaces during serialization.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() { return this.Certificate != null; }

		#endregion

		#region CompressionFormat

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.DefaultValue(As2receiverCompressionFormats.cfNone)]
		[System.ComponentModel.Description("The compression format used on the incoming message.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
		public As2receiverCompressionFormats CompressionFormat
		{
			get {
				try {
					// The engine's integer is cast to the enum without a range check, so a value
					// outside the enum's members comes back as an unnamed enum value.
					return (As2receiverCompressionFormats) obj.aW();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region EDIData

		///<summary>
		///The EDI data sent in Request .
		///</summary>
	[System.ComponentModel.Category("AS2Receiver")]
	[System.ComponentModel.Description("The EDI data sent in Request .")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Browsable(true)]
    [System.ComponentModel.ReadOnly(true)]
		public EDIData EDIData
		{
			get {
				try {
					BdK entity = obj.aT();
					return entity == null ? null : new EDIData(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeEDIData() { return false; }

		#endregion

		#region Firewall

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("A set of properties related to firewall access.")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall
		{
			get {
				try {
					// Returns null or a new Firewall wrapper, following the same pattern as
					// Certificate.
					etK entity = obj.WS();
					return entity == null ? null : new Firewall(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the engine's firewall settings. Otherwise the unwrapped object
					// is stored.
					obj.hp(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }

		#endregion

		#region IncomingDirectory

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The directory to be used to store incoming messages.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string IncomingDirectory
		{
			get {
				try {
					return obj.ag();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The same engine call the constructor makes with an empty string.
					obj.cE(value);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region LocalHost

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost
		{
			get {
				try {
					// The getter and setter use the engine members fm and xW.
					return obj.fm();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					obj.xW(value);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region LogDirectory

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The path to a directory for logging.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LogDirectory
		{
			get {
				try {
					return obj.ar();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The same engine call the constructor makes with an empty string.
					obj.z(value);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region LogFile

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The log file written.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.ReadOnly(true)]
		public string LogFile
		{
			get {
				try {
					// Read-only; the value comes from the engine.
					return obj.ak();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region MDNReceipt

		///<summary>
		///The MDN-based receipt generated by the component.
		///</summary>
	[System.ComponentModel.Category("AS2Receiver")]
	[System.ComponentModel.Description("The MDN-based receipt generated by the component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Browsable(true)]
		public MDNReceipt MDNReceipt
		{
			get {
				try {
					// Returns null or a new MDNReceipt wrapper around the engine's object.
					Bgo entity = obj.af();
					return entity == null ? null : new MDNReceipt(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the receipt. Otherwise the unwrapped object goes to the engine.
					obj.ca(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeMDNReceipt() { return this.MDNReceipt != null; }

		#endregion

		#region MDNTo

		///<summary>
		///The recipient for the Message Disposition Notification (MDN).
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The recipient for the Message Disposition Notification (MDN).")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.ReadOnly(true)]
		public string MDNTo
		{
			get {
				try {
					// Read-only, like the other request details here.
					return obj.aI();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region MessageId

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The message ID of the incoming message.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.ReadOnly(true)]
		public string MessageId
		{
			get {
				try {
					// Read-only; each read asks the engine again.
					return obj.ac();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region ReceiptDeliveryOption

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("A URL indicating how the receipt is to be delivered.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.ReadOnly(true)]
		public string ReceiptDeliveryOption
		{
			get {
				try {
					// Read-only; the value comes from obj.aE.
					return obj.aE();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region Request

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The HTTP request to be processed.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public string Request
		{
			get {
				try {
					// Text view of the same engine buffer that RequestB returns through obj.Na().
					// It goes through BSx.V together with the charset from obj.H().
					return BSx.V(obj.Na(), obj.H());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The setter passes the string and obj.H() through BSx.L into hb, the same
					// engine setter that RequestB uses.
					obj.hb(BSx.L(value, obj.H()));
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		public void SetRequest(byte[] value, int offset, int length) {
			try {
				// Forwards the buffer, offset and length through ewa.B into the same hb setter
				// that Request and RequestB use.
				obj.hb(ewa.B(value, offset, length));
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}

		#endregion

		#region RequestB

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The HTTP request to be processed.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		public byte[] RequestB
		{
			get {
				try {
					// Byte view of the request, read straight from obj.Na().
					return obj.Na();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The array is cloned, so later changes to the caller's array do not reach the
					// engine. Null is passed through as null.
					obj.hb(value == null ? null : (byte[]) value.Clone());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region RequestHeaders

		///<summary>
		///The HTTP headers in the AS2 request.
		///</summary>
	[System.ComponentModel.Category("AS2Receiver")]
	[System.ComponentModel.Description("The HTTP headers in the AS2 request.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Browsable(true)]
		public HeaderList RequestHeaders
		{
			get {
				try {
					// Each read builds a new HeaderList wrapper over obj.NS().
					return new HeaderList(obj.NS(), false);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region RequestHeadersString

		///<summary>
		///The HTTP headers in the AS2 request.
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The HTTP headers in the AS2 request.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Browsable(true)]
		public string RequestHeadersString
		{
			get {
				try {
					return obj.Nk();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The same engine call the constructor makes with an empty string.
					obj.hE(value);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region RestartDirectory

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The directory to log cached files when using AS2 restart functionality.")]
		public string RestartDirectory
		{
			get {
				try {
					return obj.TS();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The same engine call the constructor makes with an empty string.
					obj.ha(value);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion

		#region RolloverCertificate

		///<summary>
		///The rollover decryption and receipt signing certificate.
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The rollover decryption and receipt signing certificate.")]
		[System.ComponentModel.Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate RolloverCertificate
		{
			get {
				try {
					// Returns null or a new Certificate wrapper, like Certificate.
					etP entity = obj.aM();
					return entity == null ? null : new Certificate(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the rollover certificate. Otherwise the unwrapped object is
					// stored through obj.a.
					obj.a(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeRolloverCertificate() { return RolloverCertificate != null; }

		#endregion

		#region ScanResult
		///<summary>
		///The result of invoking ParseRequest .
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(0)]
		[System.ComponentModel.Description("The result of invoking ParseRequest .")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.ReadOnly(true)]
		public int ScanResult
		{
			get {
				try {
					// Read-only; the number comes from the engine's NE member.
					return obj.NE();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		#endregion

		#region SignerCert

		///<summary>
		///Your trading partner's certificate.
		///</summary>
	[System.ComponentModel.Category("AS2Receiver")]
	[System.ComponentModel.Description("Your trading partner's certificate.")]
	[System.ComponentModel.Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[System.ComponentModel.Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate SignerCert
		{
			get {
				try {
					// Returns null or a new Certificate wrapper. This property is hidden from the
					// property grid.
					etP entity = obj.ah();
					return entity == null ? null : new Certificate(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the signer certificate. Otherwise the unwrapped object goes to
					// obj.hc.
					obj.hc(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() { return SignerCert != null; }

		#endregion

		#region SSLAcceptServerCert

		///<summary>
		///For sending HTTPS asynchronous MDNs, a server certificate to unconditionally accept.
		///</summary>
	[System.ComponentModel.Category("AS2Receiver")]
	[System.ComponentModel.Description("For sending HTTPS asynchronous MDNs, a server certificate to unconditionally accept.")]
	[System.ComponentModel.Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[System.ComponentModel.Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLAcceptServerCert
		{
			get {
				try {
					// Returns null or a new wrapper around the engine's certificate.
					etP entity = obj.fO();
					return entity == null ? null : new Certificate(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the accepted server certificate. Otherwise the unwrapped object
					// goes to obj.xQ.
					obj.xQ(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		#endregion

		#region SSLCert

		///<summary>
		///The certificate used for client authentication.
		///</summary>
		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.Description("The certificate used for client authentication.")]
		[System.ComponentModel.Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[System.ComponentModel.Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLCert
		{
			get {
				try {
					// Returns null or a new Certificate wrapper around obj.aa().
					etP entity = obj.aa();
					return entity == null ? null : new Certificate(entity);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// Null clears the client certificate. Otherwise the unwrapped object goes to
					// obj.F.
					obj.F(value == null ? null : value.Unwrap());
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		#endregion

		#region UsePSS

		[System.ComponentModel.Category("AS2Receiver")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("This property specifies whether or not RSA-PSS will be used during signing and verification.")]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Browsable(true)]
		public bool UsePSS
		{
			get {
				try {
					return obj.Wg();
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
			set {
				try {
					// The same engine call the constructor makes with false.
					obj.hG(value);
				}catch(ewr e) {
					throw new IPWorksEDIAs2receiverException(e);
				}
			}
		}

		#endregion
		#endregion	

		#region Methods
		public void AckRequest()
		{
			// RTKCheck runs before the try, so a key failure reaches the caller as thrown, and
			// only engine ewr errors are wrapped. Every method below follows this order.
			RTKCheck();
			try {
				obj.Tk();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public string Config(string configurationString)
		{
			// The four fixed keys are matched exactly and case-sensitively, and they are answered
			// before RTKCheck, so they work without a checked key. "nodeid", for example, goes on
			// to the engine.
			if (configurationString == "NodeID") return BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return alviVia.Jai.E(92, typeof(As2receiver), rtk, "");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				alviVia.Jai.E(rtk);
			}
			RTKCheck();
			try {
				// Every string not answered above, including null, reaches the engine's TO after
				// the key check.
				return obj.TO(configurationString);
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void CreateMDNReceipt(string headers, string MDN, string message)
		{
			RTKCheck();
			try {
				// The three strings are forwarded unchanged to obj.C.
				obj.C(headers, MDN, message);
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void ParseRequest()
		{
			RTKCheck();
			try {
				// Forwards to obj.xa.
				obj.xa();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void ProcessRequest()
		{
			RTKCheck();
			try {
				// Forwards to obj.fJ.
				obj.fJ();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void ProcessRestartRequest()
		{
			RTKCheck();
			try {
				// Forwards to obj.TB.
				obj.TB();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void ReadRequest()
		{
			RTKCheck();
			try {
				// Forwards to obj.fy.
				obj.fy();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void Reset()
		{
			RTKCheck();
			try {
				// Forwards to obj.fT.
				obj.fT();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void SendAsyncMDN(string remoteURL, byte[] MDNReceipt, string MDNReceiptHeaders)
		{
			RTKCheck();
			try {
				// The URL, receipt bytes and headers are forwarded unchanged; the array is not
				// cloned here, unlike in the RequestB setter.
				obj.g(remoteURL, MDNReceipt, MDNReceiptHeaders);
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void SendResponse()
		{
			RTKCheck();
			try {
				// Forwards to obj.fe.
				obj.fe();
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void SetAttachmentOutputStream(int index, Stream stream)
		{
			RTKCheck();
			try {
				// The Stream is cast to BSi. A stream of another type throws InvalidCastException,
				// which the ewr catch does not wrap. Null passes through as null.
				obj.D(index, (BSi) stream);
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void SetRequestStream(Stream inputStream)
		{
			RTKCheck();
			try {
				// The same cast rule as in SetAttachmentOutputStream applies to inputStream.
				obj.hd((BSi) inputStream);
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		public void SetTPInfo(string profile)
		{
			RTKCheck();
			try {
				// The profile string is forwarded unchanged to obj.hK.
				obj.hK(profile);
			}catch(ewr e) {
				throw new IPWorksEDIAs2receiverException(e);
			}
		}
		#endregion

	/// <summary>
	/// Static and shared by all instances. GetHttpContext returns it when it is not null.
	/// </summary>
	static object httpCtx;
	/// <summary>
	/// One key shared by all instances, so the LockContext and UnlockContext calls in the
	/// constructor always pair up on the same object.
	/// </summary>
	static readonly object licenseManagerLock = new object();

	}

}
