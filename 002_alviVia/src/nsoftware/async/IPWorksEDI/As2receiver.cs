/*
 * Wraps an engine object, held in obj, as a designer-friendly Component whose properties, events
 * and awaitable methods forward to that engine. The constructor builds the engine around a shared
 * lock object, resets several settings to their defaults and then follows one of four license
 * paths; RTKCheck repeats the key check before each async method runs. Property accessors turn
 * engine exceptions of type alviVia.Jqo into IPWorksEDIAs2receiverException. The public Fire
 * methods package event arguments and raise the matching events, either directly or marshaled
 * through the SynchronizationContext in InvokeThrough. Apart from the keys Config answers locally,
 * each async method runs the license check, waits on its own one-slot semaphore, hands the
 * caller's token to the engine, awaits the engine call, then clears the token and releases the
 * semaphore.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI {

	/// <summary>
	///   The AS2Receiver component is designed to receive inbound AS2 messages.
	/// </summary>
	/// <remarks>
	///   The AS2Receiver component is designed to receive inbound AS2 messages.
	///   <para></para>
	///   AS2 is an Internet/Electronic message delivery standard that supports the exchange of sensitive data at a low cost. Its security features protect 
	///   the confidentiality, message integrity, authentication, and non-repudiation of a message. The <i>non-repudiation</i> of a transmission is easily 
	///   verifiable since the MIME-encoded HTTP request, containing the message as well as the digital signature of the sender, can be stored in its entirety. 
	///   A Message Disposition Notification (MDN) can be generated indicating successful receipt of the message.
	///   <para></para>
	///   The <i>Certificate, SignerCert, and RolloverCertificate</i> properties represent the local and partner's certificates.
	///   <para></para>
	///   The inbound HTTP request is provided with <i>Request</i>, <i>SetRequest</i> or <i>SetRequestStream</i>. Once the message is received, <i>ParseRequest</i> is used to 
	///   extract information from the HTTP headers of the message. 
	///   <i>ProcessRequest</i> is used to verify the signature, decrypt the data, decompress the data, and save the resulting data to disk according 
	///   to the <i>IncomingDirectory</i> property. The MDN can be sent either synchronously, using the same HTTP connection (via the <i>SendResponse</i> method), or asynchronously, 
	///   using a new HTTP connection (via the <i>SendAsyncMDN</i> method). If the application provides the HTTP response with its own response handler, call <i>CreateMDNReceipt</i> 
	///   to send the MDN alongside the application's response.
	///  <para>
	///    If the restart functionality is desired, specify a <i>RestartDirectory</i> to cache HTTP requests 
	///    in case of transmission interruptions preventing MDNs from being successfully returned to the sender. If a message is interrupted before the 
	///    MDN is returned, <i>ProcessRestartRequest</i> can be used to restart the processing from the last known point.
	///  </para>
	/// </remarks>
    [LicenseProvider(typeof(As2receiverExtraValues))]
    [DefaultEvent("OnSSLStatus")]
    public class As2receiver : Component, alviVia.Jdt, alviVia.ae {
        /// <summary>
        /// Engine that nearly every member forwards to. It receives this component and syncObj when
        /// it is constructed, so the component and the engine hold the same lock object.
        /// </summary>
        private alviVia.AsyncAs2ReceiverEngine obj;
        /// <summary>
        /// Lock object shared with the engine. InvokeEvent locks it for a whole marshaled event and
        /// passes it to alviVia.Jq.I while waiting, so only one marshaled event is in flight per
        /// instance at a time.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key: set from the constructor argument, the RuntimeLicense setter or the
        /// RuntimeLicense getter's lookup. Null means no key has been set; it is passed to
        /// alviVia.M.k, M.W and M.N.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Holds the result of LicenseManager.Validate, but only from the constructor's last
        /// branch; it stays null on the other paths. MyDispose disposes it and sets it to null.
        /// </summary>
        private License license;
        /// <summary>
        /// Backing field for InvokeThrough. When it is null, or is the context already current on
        /// the calling thread, the Fire methods call handlers directly on that thread.
        /// </summary>
        private SynchronizationContext invoker;

        /// <summary>
        /// Static key handed to both LicenseManager.LockContext and UnlockContext; the unlock only
        /// succeeds with the same object that locked, so one shared instance is used by every
        /// As2receiver.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        /// <summary>
        /// Set once, on the first Dispose. The async methods read it to skip waiting on, and
        /// releasing, semaphores that have already been disposed.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Once true, RTKCheck does nothing. It becomes true either in the constructor, when
        /// alviVia.JY.F() returns true, or after the first call to alviVia.M.k returns without
        /// throwing.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// One semaphore per async method, each created with a count of 1. Two calls to the same
        /// method on one instance run one after the other, while calls to different methods take
        /// different semaphores and can overlap.
        /// </summary>
        private SemaphoreSlim AckRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim CreateMDNReceiptGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ParseRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ProcessRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ProcessRestartRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ReadRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim SendAsyncMDNGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim SendResponseGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim SetAttachmentOutputStreamGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim SetRequestStreamGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim SetTPInfoGuard = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Returns httpCtx when it is not null, otherwise the result of GetHttpContextBase. Any
        /// exception thrown while doing so is swallowed and turned into null, and the constructor
        /// treats null as "no HTTP context".
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            } catch {
                return null;
            }
        }

        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Walks the exception and its InnerException chain and rethrows the first
        /// TaskCanceledException it meets. For example, a Jqo whose inner exception is a
        /// TaskCanceledException surfaces to the caller as that TaskCanceledException, not as
        /// IPWorksEDIAs2receiverException. `throw e` rethrows the found object, so its stack trace
        /// restarts here. If nothing in the chain matches, the method returns and the caller wraps
        /// the original error.
        /// </summary>
        private void CheckCancelException(Exception e) {
            for (; e != null; e = e.InnerException) {
                if (e is TaskCanceledException) {
                    throw e;
                }
            }
        }

        /// <summary>
        /// Runs the full parameterless construction first, so the engine exists before obj.xn is
        /// called. A null uiContext skips the call and leaves the component as the plain
        /// constructor built it.
        /// </summary>
        public As2receiver(object uiContext) : this() {
            if (uiContext != null) {
                obj.xn(uiContext);
            }
        }

        /// <summary>
        /// Same as passing no container and no key: the license path is chosen from JY.F(), then
        /// the HTTP context, then plain validation.
        /// </summary>
        public As2receiver() : this(null, null) {
        }

        /// <summary>
        /// Supplying a key forces the key branch of the main constructor, unless JY.F() returns
        /// true first; the key is checked immediately, not on the first method call.
        /// </summary>
        public As2receiver(string rtk) : this(null, rtk) {
        }

        /// <summary>
        /// The container receives the component before any engine or license work, so it is already
        /// added even if license validation later throws.
        /// </summary>
        public As2receiver(IContainer container) : this(container, null) {
        }

        /// <summary>
        /// Main constructor. syncObj has to exist before the engine, since the engine is given it.
        /// Any alviVia.Jqo raised while the engine is being created or set up is swallowed, so
        /// construction continues into the license checks.
        /// </summary>
        public As2receiver(IContainer container, string rtk) {
            if (container != null) container.Add(this);
            try {
                syncObj = new object();
                obj = new alviVia.AsyncAs2ReceiverEngine(this, syncObj);
                obj.E("IPWorksEDI");
                obj.C("8797");
                // xG, F, xv, xF and xB are the same engine setters used by IncomingDirectory,
                // LogDirectory, RequestHeadersString, RestartDirectory and UsePSS. These lines
                // therefore start those properties at the empty-string and false values named in
                // their DefaultValue attributes.
                obj.xG("");
                obj.F("");
                obj.xv("");
                obj.xF("");
                obj.xB(false);
            } catch (alviVia.Jqo) {
            }
            // The license branches are tried in order and only the first match runs. When JY.F()
            // returns true, rtk_pass is set, so RTKCheck does nothing for this instance and
            // LicenseManager is not consulted.
            if (alviVia.JY.F()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                lock (typeof(LicenseManager)) {
                    LicenseContext savedContext = LicenseManager.CurrentContext;
                    try {
                        try {
                            LicenseManager.CurrentContext = new alviVia.e();
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(As2receiver), this);
                        } catch (Exception) {
                        }
                    } finally {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedContext;
                    }
                }
            } else {
                // Plain design-time or runtime validation. LicenseManager.Validate throws
                // LicenseException when no valid license is granted, and that exception leaves the
                // constructor. A granted license is kept so Dispose can release it.
                license = LicenseManager.Validate(typeof(As2receiver), this);
            }
        }

        /// <summary>
        /// Read-only in effect: the getter returns fixed text that includes the build number, and
        /// the setter discards whatever it is given.
        /// </summary>
        [DefaultValue("IPWorks EDI 2022 - www.vendor.example")]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor("nsoftware.async.IPWorksEDI.AboutAs2receiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [ParenthesizePropertyName(true)]
        public string About {
            get {
                return "IPWorks EDI 2022 [Build 8797]";
            }
            set {
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [Category("AS2Receiver")]
        [Browsable(false)]
        public string RuntimeLicense {
            // Returns the cached key when it is non-empty. Otherwise it looks one up with
            // alviVia.M.G and caches the result, ignoring the status output and swallowing any
            // exception. It returns an empty string rather than null when nothing is found. The 92
            // is the same argument passed to every alviVia.M call in this class.
            get {
                if (rtk != null && rtk.Length > 0) return rtk;
                try {
                    int status = 0;
                    rtk = alviVia.M.G(92, typeof(As2receiver), ref status);
                } catch (Exception) {
                }
                return rtk ?? "";
            }
            // Null and empty values are ignored and keep the current key. "-" is non-empty, so it
            // is first stored and then replaced with null on the next line. After that the getter
            // looks the key up again, for example setting "-" and then reading calls alviVia.M.G
            // once more.
            set {
                if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
            }
        }

        /// <summary>
        /// Checks the key against alviVia.M.k at most once per instance. rtk_pass is set only after
        /// k returns, so if k throws, the next async call tries the check again. Every async method
        /// calls this before taking its semaphore, so a failing check never holds a guard.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                alviVia.M.k(92, typeof(As2receiver), rtk);
                rtk_pass = true;
            }
        }

        /// <summary>
        /// Releases the license object and clears the field, so a second call skips it. The engine
        /// is disposed whenever obj is not null, on every call.
        /// </summary>
        private void MyDispose() {
            if (license != null) {
                license.Dispose();
                license = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// The semaphores are disposed only on the first call, guarded by the disposed flag.
        /// base.Dispose sits in finally, so the component is still removed from its container and
        /// the Disposed event still fires even if MyDispose throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
                if (!disposed) {
                    disposed = true;
                    AckRequestGuard.Dispose();
                    ConfigGuard.Dispose();
                    CreateMDNReceiptGuard.Dispose();
                    ParseRequestGuard.Dispose();
                    ProcessRequestGuard.Dispose();
                    ProcessRestartRequestGuard.Dispose();
                    ReadRequestGuard.Dispose();
                    ResetGuard.Dispose();
                    SendAsyncMDNGuard.Dispose();
                    SendResponseGuard.Dispose();
                    SetAttachmentOutputStreamGuard.Dispose();
                    SetRequestStreamGuard.Dispose();
                    SetTPInfoGuard.Dispose();
                }
            } finally {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Raised through FireCEMRequest with the request id and sending identifier.
        /// </summary>
        [Description("Fired when a Certificate Exchange Messaging (CEM) request is received.")]
        public event EventHandler<As2receiverCEMRequestEventArgs> OnCEMRequest;

		/// <summary>
		/// Pattern shared by the Fire methods: no arguments are built when nothing is subscribed.
		/// Charset is copied from the engine, and the handler runs on the InvokeThrough context
		/// when one is set and differs from the current context, or directly otherwise. A handler
		/// exception is wrapped as a Jqo with code -1 and a message that names the event. It is
		/// raised again through OnError and then passed to obj.N, so the failure reaches both the
		/// application and the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCEMRequest(string requestId, string as2From) {
            if (OnCEMRequest != null) {
                As2receiverCEMRequestEventArgs args = new As2receiverCEMRequestEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._RequestId = requestId;
                args._As2From = as2From;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnCEMRequest, args);
                    } else {
                        OnCEMRequest(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the CEMRequest event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
            }
        }

        [Description("Fired when a Certificate Exchange Messaging (CEM) response is received.")]
        public event EventHandler<As2receiverCEMResponseEventArgs> OnCEMResponse;

		/// <summary>
		/// Same dispatch and error handling as FireCEMRequest, for the CEM response case.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireCEMResponse(string requestId, string as2From) {
            if (OnCEMResponse != null) {
                As2receiverCEMResponseEventArgs args = new As2receiverCEMResponseEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._RequestId = requestId;
                args._As2From = as2From;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnCEMResponse, args);
                    } else {
                        OnCEMResponse(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the CEMResponse event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
            }
        }

        [Description("Fired when processing an incoming message.")]
        public event EventHandler<As2receiverEDIDataInfoEventArgs> OnEDIDataInfo;

		/// <summary>
		/// duplicate is a one-element array used as an in/out slot. The engine's value seeds
		/// args.Duplicate, and whatever the handler leaves there is written back so the engine can
		/// read it after this returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEDIDataInfo(string name, string dataType, bool[] duplicate) {
            if (OnEDIDataInfo != null) {
                As2receiverEDIDataInfoEventArgs args = new As2receiverEDIDataInfoEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._Name = name;
                args._DataType = dataType;
                args._Duplicate = duplicate[0];
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnEDIDataInfo, args);
                    } else {
                        OnEDIDataInfo(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EDIDataInfo event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
                // Runs after the catch as well, so a handler that sets Duplicate and then throws
                // still passes its value back. If no handler is subscribed, this line is skipped
                // and duplicate[0] keeps the engine's value.
                duplicate[0] = args._Duplicate;
            }
        }

        [Description("Information about errors during data delivery.")]
        public event EventHandler<As2receiverErrorEventArgs> OnError;

		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not routed through
		/// ReportEventError. That would raise OnError again for its own failure, so the error only
		/// goes to obj.N.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                As2receiverErrorEventArgs args = new As2receiverErrorEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._ErrorCode = errorCode;
                args._Description = description;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnError, args);
                    } else {
                        OnError(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.N(error);
                }
            }
        }

        [Description("Fired with log information while processing a message.")]
        public event EventHandler<As2receiverLogEventArgs> OnLog;

		/// <summary>
		/// The log text arrives as bytes and is stored as-is in _LogMessageB; Charset travels with
		/// the arguments alongside it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLog(string logType, byte[] logMessage) {
            if (OnLog != null) {
                As2receiverLogEventArgs args = new As2receiverLogEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._LogType = logType;
                args._LogMessageB = logMessage;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnLog, args);
                    } else {
                        OnLog(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
            }
        }

        [Description("Fired for each recipient certificate of the encrypted message.")]
        public event EventHandler<As2receiverRecipientInfoEventArgs> OnRecipientInfo;

		/// <summary>
		/// Raised once per call with one recipient's issuer, serial number, subject key identifier
		/// and encryption algorithm; dispatch and error handling match FireCEMRequest.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) {
            if (OnRecipientInfo != null) {
                As2receiverRecipientInfoEventArgs args = new As2receiverRecipientInfoEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._Issuer = issuer;
                args._SerialNumber = serialNumber;
                args._SubjectKeyIdentifier = subjectKeyIdentifier;
                args._EncryptionAlgorithm = encryptionAlgorithm;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnRecipientInfo, args);
                    } else {
                        OnRecipientInfo(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
            }
        }

        [Description("This event is fired during verification of the signed message.")]
        public event EventHandler<As2receiverSignerCertInfoEventArgs> OnSignerCertInfo;

		/// <summary>
		/// certEncoded is stored by reference in _CertEncodedB, so the handler sees the same array
		/// the engine passed in.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
            if (OnSignerCertInfo != null) {
                As2receiverSignerCertInfoEventArgs args = new As2receiverSignerCertInfoEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._Issuer = issuer;
                args._SerialNumber = serialNumber;
                args._SubjectKeyIdentifier = subjectKeyIdentifier;
                args._CertEncodedB = certEncoded;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnSignerCertInfo, args);
                    } else {
                        OnSignerCertInfo(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
            }
        }

        [Description("For asynchronous HTTPS MDNs, fired after the server presents its certificate.")]
        public event EventHandler<As2receiverSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		/// <summary>
		/// accept[0] carries the engine's initial decision into args.Accept. Lets the handler
		/// override whether the server certificate is accepted; the possibly changed value is
		/// copied back after the handler returns or throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null) {
                As2receiverSSLServerAuthenticationEventArgs args = new As2receiverSSLServerAuthenticationEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._CertEncodedB = certEncoded;
                args._CertSubject = certSubject;
                args._CertIssuer = certIssuer;
                args._Status = status;
                args._Accept = accept[0];
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnSSLServerAuthentication, args);
                    } else {
                        OnSSLServerAuthentication(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
                // Executes even when the handler threw, so the handler's last Accept value still
                // goes back. With no subscribers the engine's original value is left untouched.
                accept[0] = args._Accept;
            }
        }

        [Description("Shows the progress of the secure connection.")]
        public event EventHandler<As2receiverSSLStatusEventArgs> OnSSLStatus;

		/// <summary>
		/// Carries a single status message; dispatch and error handling match FireCEMRequest.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus != null) {
                As2receiverSSLStatusEventArgs args = new As2receiverSSLStatusEventArgs();
                args.Charset = ((alviVia.JY)obj).j();
                args._Message = message;
                try {
                    if (invoker != null && invoker != SynchronizationContext.Current) {
                        InvokeEvent(OnSSLStatus, args);
                    } else {
                        OnSSLStatus(this, args);
                    }
                } catch (Exception ex) {
                    alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
                    ReportEventError(error);
                    obj.N(error);
                }
            }
        }

        /// <summary>
        /// Raises OnError synchronously on the calling thread, bypassing InvokeThrough and leaving
        /// Charset unset. ErrorCode and Description come from the Jqo through error.n() and
        /// error.S(). Any exception thrown by the OnError handler here is not caught and leaves the
        /// calling Fire method's catch block.
        /// </summary>
        private void ReportEventError(alviVia.Jqo error) {
            if (OnError != null) {
                As2receiverErrorEventArgs args = new As2receiverErrorEventArgs();
                args._ErrorCode = error.n();
                args._Description = error.S();
                OnError(this, args);
            }
        }

        /// <summary>
        /// Null raises events on whatever thread calls the Fire methods. A non-null context makes
        /// each Fire method block until the handler has run on that context, through InvokeEvent.
        /// </summary>
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [Browsable(true)]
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
        /// Makes a marshaled event behave like a direct call. Post only queues the callback, so the
        /// loop keeps calling alviVia.Jq.I with syncObj and 10 until the callback sets finished. A
        /// TargetInvocationException from DynamicInvoke is unwrapped to the handler's own
        /// exception. That exception is rethrown here, so the calling Fire method's catch block
        /// reports it as it would for a direct call.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            lock (syncObj) {
                bool finished = false;
                Exception handlerError = null;
                invoker.Post(new SendOrPostCallback((object state) => {
                    try {
                        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                    } catch (Exception ex) {
                        handlerError = (ex is System.Reflection.TargetInvocationException && ex.InnerException != null) ? ex.InnerException : ex;
                    } finally {
                        finished = true;
                    }
                }), null);
                // finished is set in the callback's finally block, so the wait ends whether the
                // handler returned or threw.
                while (!finished) {
                    alviVia.Jq.I(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
        }

        /// <summary>
        /// Reads the value through the engine's k and writes it through T, so the component keeps
        /// no synchronization object of its own.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get {
                return ((alviVia.JY)obj).k();
            }
            set {
                obj.T(value);
            }
        }

        /// <summary>
        /// Read-only. Each accessor in this class catches only alviVia.Jqo and rewraps it as
        /// IPWorksEDIAs2receiverException; any other exception type passes through unchanged.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("The AS2 Identifier of the sending system.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("AS2Receiver")]
        public string AS2From {
            get {
                try {
                    return obj.o();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Read-only counterpart of AS2From, taken from the engine's V.
        /// </summary>
        [DefaultValue("")]
        [Description("The AS2 Identifier of the receiving system.")]
        [Category("AS2Receiver")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public string AS2To {
            get {
                try {
                    return obj.V();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// A new EDIAttachmentList is built around obj.oo() on every read, so two reads return
        /// different wrapper objects.
        /// </summary>
        [Browsable(false)]
        [Description("Collection of files attached to the current message.")]
        [Category("AS2Receiver")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public EDIAttachmentList Attachments {
            get {
                try {
                    return new EDIAttachmentList(obj.oo(), true);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Like Attachments, a fresh CEMDetailList is built on each read, here with false as its
        /// second argument.
        /// </summary>
        [Description("A collection of Certificate Exchange Messaging (CEM) details.")]
        [Category("AS2Receiver")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public CEMDetailList CEMDetails {
            get {
                try {
                    return new CEMDetailList(obj.oU(), false);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// A null engine certificate reads as null, and assigning null passes null to the engine; a
        /// non-null value is handed over through Unwrap().
        /// </summary>
        [Description("The decryption and receipt signing certificate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Category("AS2Receiver")]
        public Certificate Certificate {
            get {
                try {
                    alviVia.No cert = obj.j();
                    return cert != null ? new Certificate(cert) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.B(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		/// <summary>
		/// Component-model convention: the designer calls ShouldSerializeX to decide whether to
		/// write a property into generated code, so Certificate is written only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeCertificate() {
            return this.Certificate != null;
        }

        /// <summary>
        /// Read-only; the engine's value is cast directly to As2receiverCompressionFormats, and the
        /// attribute names cfNone as the default.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(As2receiverCompressionFormats.cfNone)]
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("AS2Receiver")]
        [Description("The compression format used on the incoming message.")]
        public As2receiverCompressionFormats CompressionFormat {
            get {
                try {
                    return (As2receiverCompressionFormats)obj.g();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Read-only; returns null when the engine has no data, otherwise a new EDIData wrapper on
        /// each read.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The EDI data sent in Request .")]
        [Category("AS2Receiver")]
        public EDIData EDIData {
            get {
                try {
                    alviVia.Jex data = obj.n();
                    return data != null ? new EDIData(data) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		/// <summary>
		/// Returns false in every case, so EDIData is never written into designer-generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeEDIData() {
            return false;
        }

        /// <summary>
        /// Reads wrap the engine's firewall object in a new Firewall each time; setting null passes
        /// null to the engine.
        /// </summary>
        [Description("A set of properties related to firewall access.")]
        [Category("AS2Receiver")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Firewall Firewall {
            get {
                try {
                    alviVia.hP firewall = obj.oc();
                    return firewall != null ? new Firewall(firewall) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xL(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() {
            return this.Firewall != null;
        }

        /// <summary>
        /// Starts as an empty string, because the constructor passes "" to the same setter xG.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("The directory to be used to store incoming messages.")]
        [DefaultValue("")]
        [Category("AS2Receiver")]
        public string IncomingDirectory {
            get {
                try {
                    return obj.Yx();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xG(value);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Forwards to the engine with no local checks; the value is neither validated nor stored
        /// here.
        /// </summary>
        [Category("AS2Receiver")]
        [DefaultValue("")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {
                try {
                    return obj.Ir();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.Iv(value);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string, because the constructor passes "" to the same setter F.
        /// </summary>
        [Description("The path to a directory for logging.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("AS2Receiver")]
        public string LogDirectory {
            get {
                try {
                    return obj.YU();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.F(value);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Read-only; the name reported by the engine, separate from the LogDirectory setting.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("AS2Receiver")]
        [Description("The log file written.")]
        [DefaultValue("")]
        public string LogFile {
            get {
                try {
                    return obj.Yo();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Unlike the other read-only results, MDNReceipt can be assigned; a non-null value reaches
        /// the engine through Unwrap().
        /// </summary>
        [Browsable(true)]
        [Description("The MDN-based receipt generated by the component.")]
        [Category("AS2Receiver")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MDNReceipt MDNReceipt {
            get {
                try {
                    alviVia.JBu receipt = obj.Yp();
                    return receipt != null ? new MDNReceipt(receipt) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xi(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMDNReceipt() {
            return this.MDNReceipt != null;
        }

        [DefaultValue("")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [Category("AS2Receiver")]
        [Description("The recipient for the Message Disposition Notification (MDN).")]
        public string MDNTo {
            get {
                try {
                    return obj.YL();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Read-only; taken from the engine's Yk with no local caching, so each read asks the
        /// engine again.
        /// </summary>
        [DefaultValue("")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The message ID of the incoming message.")]
        [Browsable(true)]
        [Category("AS2Receiver")]
        public string MessageId {
            get {
                try {
                    return obj.Yk();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        [DefaultValue("")]
        [Category("AS2Receiver")]
        [Description("A URL indicating how the receipt is to be delivered.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public string ReceiptDeliveryOption {
            get {
                try {
                    return obj.YE();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Byte view of the request. The setter stores a clone, so changing the caller's array
        /// afterwards does not change the stored request; null is passed to the engine as null.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("AS2Receiver")]
        [Description("The HTTP request to be processed.")]
        public byte[] RequestB {
            get {
                try {
                    return obj.Yd();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xT(value != null ? (byte[])value.Clone() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// String view of the same stored request as RequestB. Both setters store through obj.xT
        /// and both getters read obj.Yd(), so setting one replaces the other. Text is converted
        /// through alviVia.Joz with the charset from the engine, the same value the Fire methods
        /// put in args.Charset.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("The HTTP request to be processed.")]
        [Category("AS2Receiver")]
        [DefaultValue("")]
        public string Request {
            get {
                try {
                    return alviVia.Joz.Y(obj.Yd(), ((alviVia.JY)obj).j());
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xT(alviVia.Joz.j(value, ((alviVia.JY)obj).j()));
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Third way to fill the same stored request: the offset and length part of value goes
        /// through alviVia.JqY.S and is stored by xT, replacing whatever Request or RequestB held.
        /// </summary>
        public void SetRequest(byte[] value, int offset, int length) {
            try {
                obj.xT(alviVia.JqY.S(value, offset, length));
            } catch (alviVia.Jqo e) {
                throw new IPWorksEDIAs2receiverException(e);
            }
        }

        /// <summary>
        /// A new HeaderList around the engine's header collection on every read; there is no
        /// setter, so headers are replaced through RequestHeadersString.
        /// </summary>
        [Description("The HTTP headers in the AS2 request.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("AS2Receiver")]
        public HeaderList RequestHeaders {
            get {
                try {
                    return new HeaderList(obj.Yg(), false);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string because the constructor passes "" to xv; unlike RequestHeaders
        /// this one can be written.
        /// </summary>
        [DefaultValue("")]
        [Category("AS2Receiver")]
        [Description("The HTTP headers in the AS2 request.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string RequestHeadersString {
            get {
                try {
                    return obj.Yn();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xv(value);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Starts as an empty string, because the constructor passes "" to the same setter xF.
        /// </summary>
        [Description("The directory to log cached files when using AS2 restart functionality.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [DefaultValue("")]
        [Category("AS2Receiver")]
        public string RestartDirectory {
            get {
                try {
                    return obj.oL();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xF(value);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Same null handling as Certificate, read through the engine's k and written through n.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Browsable(true)]
        [Description("The rollover decryption and receipt signing certificate.")]
        [Category("AS2Receiver")]
        public Certificate RolloverCertificate {
            get {
                try {
                    alviVia.No cert = obj.k();
                    return cert != null ? new Certificate(cert) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.n(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeRolloverCertificate() {
            return RolloverCertificate != null;
        }

        /// <summary>
        /// Read-only integer from the engine; its attribute gives 0 as the default.
        /// </summary>
        [Browsable(true)]
        [Category("AS2Receiver")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("The result of invoking ParseRequest .")]
        [DefaultValue(0)]
        [ReadOnly(true)]
        public int ScanResult {
            get {
                try {
                    return obj.oh();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// Not shown in the property grid because Browsable is false; null handling matches
        /// Certificate.
        /// </summary>
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("AS2Receiver")]
        [Description("Your trading partner's certificate.")]
        public Certificate SignerCert {
            get {
                try {
                    alviVia.No cert = obj.YA();
                    return cert != null ? new Certificate(cert) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xy(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSignerCert() {
            return SignerCert != null;
        }

        /// <summary>
        /// Null clears the accepted certificate on the engine; any other value is passed through
        /// Unwrap().
        /// </summary>
        [Browsable(true)]
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Category("AS2Receiver")]
        [Description("For sending HTTPS asynchronous MDNs, a server certificate to unconditionally accept.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Certificate SSLAcceptServerCert {
            get {
                try {
                    alviVia.No cert = obj.If();
                    return cert != null ? new Certificate(cert) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.IU(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
            return SSLAcceptServerCert != null;
        }

        /// <summary>
        /// Read and written through the engine's E overloads, with the same null handling as
        /// Certificate.
        /// </summary>
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Description("The certificate used for client authentication.")]
        [Category("AS2Receiver")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        public Certificate SSLCert {
            get {
                try {
                    alviVia.No cert = obj.E();
                    return cert != null ? new Certificate(cert) : null;
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.E(value != null ? value.Unwrap() : null);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return SSLCert != null;
        }

        /// <summary>
        /// Starts as false, because the constructor passes false to the same setter xB.
        /// </summary>
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("AS2Receiver")]
        [Browsable(true)]
        [Description("This property specifies whether or not RSA-PSS will be used during signing and verification.")]
        public bool UsePSS {
            get {
                try {
                    return obj.oV();
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
            set {
                try {
                    obj.xB(value);
                } catch (alviVia.Jqo e) {
                    throw new IPWorksEDIAs2receiverException(e);
                }
            }
        }

        /// <summary>
        /// This method process only an AckRequest.  The message will not be processed.
        /// </summary>
        public Task AckRequest() { return AckRequest(CancellationToken.None); }

        /// <summary>
        /// RTKCheck runs before the semaphore, so a failed key check never holds it. After disposal
        /// the wait is skipped and entered stays false, so finally does not release a disposed
        /// semaphore. If the token is cancelled during WaitAsync, the OperationCanceledException is
        /// not a Jqo, so it propagates unwrapped with entered still false.
        /// </summary>
        async public Task AckRequest(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await AckRequestGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                // The caller's token goes to the engine just before the awaited call; finally
                // passes CancellationToken.None, so this call's token is not left with the engine
                // after it returns.
                obj.n(cancellationToken);
                await obj.oj();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) AckRequestGuard.Release();
            }
        }

        /// <summary>
        ///  Sets the configuration string value.
        /// </summary>
        /// <param name="configurationString">Configuration string.</param>
        /// <remarks>
        ///  Sets value for a given configuration string, and
        ///  returns current value of the configuration string.
		/// </remarks>
        public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }

        /// <summary>
        /// Four keys are answered locally, before the license check and the semaphore: NodeID,
        /// BuildInfo, MajorVersion and LicenseInfo. These matches are exact and case-sensitive, so
        /// "buildinfo" goes to the engine.
        /// </summary>
        async public Task<string> Config(string configurationString, CancellationToken cancellationToken) {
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
                return alviVia.M.W(92, typeof(As2receiver), rtk, "");
            }
            // A setting of UseFIPSCompliantAPI calls alviVia.M.N(rtk) and then still reaches the
            // engine. Leading whitespace and case are ignored, and an '=' must appear after
            // position 0. For example, " usefipscompliantapi=true" matches, while
            // "UseFIPSCompliantAPI" with no '=' does not.
            if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                alviVia.M.N(rtk);
            }
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await ConfigGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                ((alviVia.JY)obj).n(cancellationToken);
                // The engine returns the setting's current value, which becomes this task's
                // result; the token handed over just before is cleared in finally.
                return await obj.U(configurationString);
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                ((alviVia.JY)obj).n(CancellationToken.None);
                if (entered && !disposed) ConfigGuard.Release();
            }
        }

        /// <summary>
        /// This method creates an MDN-based receipt.
        /// </summary>
        public Task CreateMDNReceipt(string headers, string MDN, string message) { return CreateMDNReceipt(headers, MDN, message, CancellationToken.None); }

        /// <summary>
        /// headers, MDN and message are passed to the engine in that order, with no local checks or
        /// copies.
        /// </summary>
        async public Task CreateMDNReceipt(string headers, string MDN, string message, CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await CreateMDNReceiptGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.F(headers, MDN, message);
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) CreateMDNReceiptGuard.Release();
            }
        }

        /// <summary>
        ///  Parses the HTTP request and identifies the type of AS2 request.
        /// </summary>
        /// <remarks>
        ///  Parses the HTTP request and identifies the type of AS2 request.
		/// </remarks>
        public Task ParseRequest() { return ParseRequest(CancellationToken.None); }

        /// <summary>
        /// Each method has its own semaphore, so a ParseRequest can run alongside a ProcessRequest
        /// on the same instance. Code that needs the documented order of parsing before processing
        /// must await one call before starting the next.
        /// </summary>
        async public Task ParseRequest(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await ParseRequestGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.oI();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) ParseRequestGuard.Release();
            }
        }

        /// <summary>
        ///  Processes the HTTP AS2 request.
        /// </summary>
        /// <remarks>
        ///  Process the incoming HTTP AS2 request and perform decryption, signature verification (if required) and data
        /// decompression if the request is an EDI transmission. Also, handle any CEM or restart requests.
        ///  If an EDI message has been received, the decrypted and verified data is placed into files on disk.
		/// </remarks>
        public Task ProcessRequest() { return ProcessRequest(CancellationToken.None); }

        /// <summary>
        /// Engine failures come back wrapped as IPWorksEDIAs2receiverException, but cancellation
        /// found anywhere in the inner-exception chain comes back as TaskCanceledException.
        /// </summary>
        async public Task ProcessRequest(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await ProcessRequestGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.yA();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) ProcessRequestGuard.Release();
            }
        }

        /// <summary>
        /// This method does restart processing.
        /// </summary>
        public Task ProcessRestartRequest() { return ProcessRestartRequest(CancellationToken.None); }

        /// <summary>
        /// Same shape as ProcessRequest, with a separate semaphore, so it does not wait for an
        /// in-flight ProcessRequest.
        /// </summary>
        async public Task ProcessRestartRequest(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await ProcessRestartRequestGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.oQ();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) ProcessRestartRequestGuard.Release();
            }
        }

        /// <summary>
        /// This method reads the incoming HTTP request.
        /// </summary>
        public Task ReadRequest() { return ReadRequest(CancellationToken.None); }

        /// <summary>
        /// Its semaphore only serializes ReadRequest calls with each other; it does not wait for
        /// ParseRequest or ProcessRequest.
        /// </summary>
        async public Task ReadRequest(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await ReadRequestGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.Iv();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) ReadRequestGuard.Release();
            }
        }

        /// <summary>
        ///  Resets the component.
        /// </summary>
        public Task Reset() { return Reset(CancellationToken.None); }

        /// <summary>
        /// ResetGuard only blocks other Reset calls, so a Reset can start while another method's
        /// engine call is still awaited.
        /// </summary>
        async public Task Reset(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await ResetGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.Ix();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) ResetGuard.Release();
            }
        }

        /// <summary>
        ///  Sends an Asynchronous MDN via HTTP POST.
        /// </summary>
        /// <param name="remoteURL">
        ///  Is the HTTP URL to send the MDN.
        /// </param>
        /// <param name="MDNReceipt">
        ///  Is the body of the MDN to be sent.
        /// </param>
        /// <param name="MDNReceiptHeaders">
        ///  HTTP headers.
        /// </param>
        /// <remarks>
        ///  Use the SendAsyncMDN method to send an asynchronous MDN. Specify where the MDN should be sent as the first argument.
        /// See also RFC5402 on compression, and RFC3798 section 3.1.7 for information on when an error MDN should be sent instead of an asynchronous MDN.
		/// </remarks>
        public Task SendAsyncMDN(string remoteURL, byte[] MDNReceipt, string MDNReceiptHeaders) { return SendAsyncMDN(remoteURL, MDNReceipt, MDNReceiptHeaders, CancellationToken.None); }

        /// <summary>
        /// remoteURL, the receipt bytes and the headers are passed straight to the engine; unlike
        /// the RequestB setter, the byte array is not cloned here.
        /// </summary>
        async public Task SendAsyncMDN(string remoteURL, byte[] MDNReceipt, string MDNReceiptHeaders, CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await SendAsyncMDNGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.o(remoteURL, MDNReceipt, MDNReceiptHeaders);
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) SendAsyncMDNGuard.Release();
            }
        }

        /// <summary>
        /// This method sends a response to the message as specified in the Request property.
        /// </summary>
        public Task SendResponse() { return SendResponse(CancellationToken.None); }

        /// <summary>
        /// Same guard, token handling and exception mapping as the other async methods.
        /// </summary>
        async public Task SendResponse(CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await SendResponseGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.IU();
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) SendResponseGuard.Release();
            }
        }

        /// <summary>
        ///  This stream receives attachments found in an incoming message.
        /// </summary>
        /// <param name="index">Index of the attachment.</param>
        /// <param name="stream">
        ///  Stream that receives the attachment.
        /// </param>
        public Task SetAttachmentOutputStream(int index, System.IO.Stream stream) { return SetAttachmentOutputStream(index, stream, CancellationToken.None); }

        /// <summary>
        /// The explicit cast to alviVia.JaJ happens inside try, after the semaphore is taken. If it
        /// throws, that exception is not a Jqo, so it propagates unwrapped while finally still
        /// clears the token and releases the semaphore.
        /// </summary>
        async public Task SetAttachmentOutputStream(int index, System.IO.Stream stream, CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await SetAttachmentOutputStreamGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.k(index, (alviVia.JaJ)stream);
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) SetAttachmentOutputStreamGuard.Release();
            }
        }

        /// <summary>
        ///  HTTP POST stream to process.
        /// </summary>
        /// <param name="inputStream">
        ///  An open stream to read the HTTP POST data from.
        /// </param>
        /// <remarks>
        ///  This method can be used when you want to use server-side stream
        ///  handling to write the HTTP POST request sent by the AS2 sender to a stream (like socket,
        ///  a file, memory stream, etc.) to be read later by the AS2Receiver control.
		/// </remarks>
        public Task SetRequestStream(System.IO.Stream inputStream) { return SetRequestStream(inputStream, CancellationToken.None); }

        /// <summary>
        /// Same cast behavior as SetAttachmentOutputStream. The stream object itself is what the
        /// engine receives, so the caller keeps ownership and decides when to close it.
        /// </summary>
        async public Task SetRequestStream(System.IO.Stream inputStream, CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await SetRequestStreamGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.xd((alviVia.JaJ)inputStream);
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) SetRequestStreamGuard.Release();
            }
        }

        /// <summary>
        ///  Applies the trading partner profile.
        /// </summary>
        /// <param name="profile">Trading partner profile.</param>
        public Task SetTPInfo(string profile) { return SetTPInfo(profile, CancellationToken.None); }

        /// <summary>
        /// The profile string is passed to the engine as-is; this method adds only the guard, token
        /// handling and exception mapping.
        /// </summary>
        async public Task SetTPInfo(string profile, CancellationToken cancellationToken) {
            RTKCheck();
            bool entered = false;
            try {
                if (!disposed) {
                    await SetTPInfoGuard.WaitAsync(cancellationToken);
                    entered = true;
                }
                obj.n(cancellationToken);
                await obj.xZ(profile);
            } catch (alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIAs2receiverException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (entered && !disposed) SetTPInfoGuard.Release();
            }
        }
    }
}
