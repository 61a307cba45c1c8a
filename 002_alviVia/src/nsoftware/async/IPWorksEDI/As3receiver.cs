/*
 * Wraps an AsyncAs3ReceiverEngine, held in obj, as a designer-friendly Component. Properties
 * forward to engine getters and setters, and each public async method forwards to one engine call.
 * Engine Jqo errors are rethrown as IPWorksEDIAs3receiverException, unless a TaskCanceledException
 * sits in the chain, which is thrown instead. The engine calls back into the Fire methods, which
 * build event arguments and either call handlers inline or marshal them through InvokeThrough.
 * Every async method runs the license check, holds its own one-slot semaphore during the engine
 * call, and passes the caller's token to obj.n only for that span.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using nsoftware.async.IPWorksEDI;
using alviVia;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The component exposes the receiver as events and properties, with OnTransfer as the
    /// designer's default event. The LicenseProvider attribute names the provider that
    /// LicenseManager.Validate consults for this type in the constructor's last license branch.
    /// </summary>
    [DefaultEvent("OnTransfer")]
    [LicenseProvider(typeof(As3receiverExtraValues))]
    public class As3receiver : System.ComponentModel.Component, JdL, ae {
        /// <summary>
        /// The engine that every property, method and Fire callback goes through. It is created in
        /// the constructor with this component and syncObj, and it is disposed in MyDispose.
        /// </summary>
        private AsyncAs3ReceiverEngine obj;
        /// <summary>
        /// Lock object handed to the engine at construction. InvokeEvent holds it for as long as it
        /// waits for a marshalled handler to finish.
        /// </summary>
        private Object syncObj;
        /// <summary>
        /// Runtime license key, taken from the constructor argument, the RuntimeLicense setter or a
        /// value derived by the RuntimeLicense getter. Null means none has been set or derived yet.
        /// </summary>
        private String rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate in the constructor's last branch. It stays
        /// null in every other branch, and MyDispose disposes and clears it.
        /// </summary>
        private System.ComponentModel.License lob;
        /// <summary>
        /// This field is not assigned anywhere in this class, so GetHttpContext falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static Object httpCtx = null;
        /// <summary>
        /// Key for LicenseManager.LockContext and UnlockContext. Unlock must be given the same
        /// object that locked, so one static readonly instance serves every As3receiver.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();

        /// <summary>
        /// Set once by Dispose. From then on, the async methods neither wait on nor release their
        /// guards, because those semaphores have been disposed.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Becomes true after RTKCheck's call to M.k returns, or whenever JY.F() returns true. Once
        /// it is true, RTKCheck does nothing.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Each guard is a SemaphoreSlim with one slot, so at most one call of the matching method
        /// runs at a time on this instance. Different methods have different guards and can
        /// overlap; for example, Abort can run while a Logon call is still awaiting its engine
        /// call.
        /// </summary>
        private SemaphoreSlim AbortGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ChangeRemotePathGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim CreateMDNReceiptGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim DeleteFileGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim GetFileSizeGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim GetFileTimeGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ListDirectoryGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ListDirectoryLongGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim LogoffGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim LogonGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ParseRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ProcessRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ReadRequestGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
        private SemaphoreSlim SendResponseGuard = new SemaphoreSlim(1, 1);

        #region Runtime Server Compatability

        /// <summary>
        /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
        /// exception from either yields null, so the constructor then moves past its web-context
        /// branch instead of failing.
        /// </summary>
        private static Object GetHttpContext() {
            try{
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            } catch(Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Returns null, so while httpCtx is unset GetHttpContext also returns null.
        /// </summary>
        private static Object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Walks e and then each InnerException in turn, and throws the first TaskCanceledException
        /// it finds. A cancelled engine call therefore reaches the caller as cancellation, not as
        /// IPWorksEDIAs3receiverException. Example: a Jqo whose InnerException is a
        /// TaskCanceledException makes this throw that inner object. A Jqo with no such inner
        /// exception returns normally, and the caller wraps it. A null e returns at once.
        /// </summary>
        private void CheckCancelException(Exception e) {
            while (e != null) {
                if (e is TaskCanceledException) 
                    throw e;
                else
                    e = e.InnerException;
            }
        }

		#endregion 
//Constructor
		public As3receiver()
			: this(null, null) {

		}

        /// <summary>
        /// Chains to the full constructor with no container while keeping rtk, so the key-checking
        /// license branch can run.
        /// </summary>
        public As3receiver(String rtk)
            : this(null, rtk)
        {

        }

 
		/// <summary>
		/// Chains with a null key, so the license is settled through JY.F() or LicenseManager
		/// instead of RTKCheck.
		/// </summary>
		public As3receiver(System.ComponentModel.IContainer container)
			: this(container, null) {
		}

		/// <summary>
		/// Registers with the container first, so disposing the container later disposes this
		/// component. It then creates and configures the engine, and finally runs exactly one of
		/// four license branches.
		/// </summary>
		public As3receiver(System.ComponentModel.IContainer container, String rtk) {
			if (container != null) 
				container.Add(this);
			// Engine creation and all initial settings share one try block. A Jqo from any call
			// skips the settings after it, and construction then continues to the license step.
			try {
				// syncObj must exist before the engine is created, because the engine receives it,
				// and before any event can reach InvokeEvent, which locks it.
				syncObj = new Object();
				obj = new AsyncAs3ReceiverEngine(this, syncObj);
				((JY)obj).E("IPWorksEDI");
				obj.C("8797");
				// Several of these calls use the same engine methods as the property setters, with
				// values matching their DefaultValue attributes: S("1.0") for AS3VersionOutgoing,
				// F("") for LogDirectory, n("") for MDNTo, hc(true) for Passive, and empty strings
				// through ca, cF and cj for Password, RemoteHost and User.
				obj.S("1.0");
				((AsyncAs2ReceiverEngine)obj).F("");
				obj.n("");
				obj.hc(true);
				obj.ca("");
				obj.cF("");
				// M("") returns a Task, and Wait blocks the constructor until it finishes, since a
				// constructor cannot await.
				obj.M("").Wait();
				// The request starts as an empty byte array rather than null. It is set through
				// the same xT call that the RequestB and Request setters use.
				obj.xT(new byte[0]);
				obj.xv("");
				// k and hb take the integer form used by the SSLProvider and SSLStartMode setters,
				// which cast their enums to int. cz(60) matches Timeout's DefaultValue of 60.
				obj.k(0);
				obj.hb(3);
				obj.cz(60);
				obj.cj("");
				
			}
			catch (Jqo e) {
               
			}
            // Only the first matching branch runs. If JY.F() is true, the license counts as passed
            // with no check. Otherwise a constructor key is stored and checked by RTKCheck.
            // Otherwise, a web context at runtime validates under a temporary license context. In
            // every remaining case LicenseManager.Validate runs and its License is kept in lob.
            if (JY.F())
            {
                rtk_pass = true;
            }
            else if (rtk != null)
            {
                // The key is stored before RTKCheck because RTKCheck reads it from the field, not
                // from a parameter.
                this.rtk = rtk;
                RTKCheck();
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                // LicenseManager.CurrentContext is process-wide. Taking this lock serializes the
                // temporary swap with any other code that locks the same type object.
                lock (typeof(LicenseManager))
                {
                    // Saved so that the finally block puts the caller's context back, whether
                    // Validate succeeds or throws.
                    LicenseContext savedContext = LicenseManager.CurrentContext;
                    try
                    {
                        LicenseManager.CurrentContext = new e();
                        // While locked, CurrentContext cannot be replaced by other code. Validate
                        // therefore runs under the context created just above.
                        LicenseManager.LockContext(licenseManagerLock);
                        // The License returned in this branch is not stored, so lob stays null and
                        // MyDispose has nothing to release for it.
                        LicenseManager.Validate(typeof(As3receiver), this);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The unlock must come before the context is restored. A locked
                        // LicenseManager refuses changes to CurrentContext, so the restore would
                        // fail in the other order.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedContext;
                    }
                }
            }
            else
            {
                // Validate throws LicenseException when no valid license is found, and that
                // exception leaves the constructor. On success, the License is kept in lob until
                // MyDispose.
                lob = LicenseManager.Validate(typeof(As3receiver), this);
            }
        }

		#region Properties
		[Editor("nsoftware.async.IPWorksEDI.AboutAs3receiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[Browsable(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		public String About {
			// Returns the same text every time. The empty setter accepts and ignores any value, so
			// a designer that writes this property back causes no change.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set{}
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>

		[Category("AS3Receiver")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns the stored key when it is non-empty. Otherwise it asks M.G for one, caches
			// the result in rtk, and returns "" rather than null. An exception from M.G is
			// swallowed and leaves rtk as it was, so the getter never throws.
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;
                try{
                    int ctrl = 0;
                    rtk = M.G(94, typeof(As3receiver), ref ctrl);
                }catch(Exception e) {

                }
				return rtk != null ? rtk : "";}
			// Null and empty values leave rtk unchanged. The single character "-" is first stored
			// and then replaced with null, which clears the key. Example: setting "" keeps a
			// previous key, while setting "-" makes the next get call M.G again.
			set { 
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Passes rtk to M.k at most once per successful pass. rtk_pass is set only after M.k
		/// returns, so if M.k throws, the flag stays false and the next public method call repeats
		/// the check.
		/// </summary>
		private void RTKCheck() {
            if (!rtk_pass)
            {
                M.k(94, typeof(As3receiver), rtk);
                rtk_pass=true;
            }
        }
		#endregion
 		/// <summary>
 		/// Disposes the License from the constructor and clears lob, so a second call skips it. It
 		/// then disposes the engine; obj itself is not cleared.
 		/// </summary>
 		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

        /// <summary>
        /// MyDispose runs on every call, while the disposed flag makes the semaphores get disposed
        /// only once. base.Dispose sits in finally so it runs even if MyDispose throws; it also
        /// removes the component from its container.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try{
                MyDispose();
                if (!disposed)
                {
                    // Set before the guards are disposed. Async methods that check disposed
                    // afterwards then skip WaitAsync and Release instead of touching a disposed
                    // semaphore.
                    disposed = true;
                    AbortGuard.Dispose();
                    ChangeRemotePathGuard.Dispose();
                    ConfigGuard.Dispose();
                    CreateMDNReceiptGuard.Dispose();
                    DeleteFileGuard.Dispose();
                    GetFileSizeGuard.Dispose();
                    GetFileTimeGuard.Dispose();
                    ListDirectoryGuard.Dispose();
                    ListDirectoryLongGuard.Dispose();
                    LogoffGuard.Dispose();
                    LogonGuard.Dispose();
                    ParseRequestGuard.Dispose();
                    ProcessRequestGuard.Dispose();
                    ReadRequestGuard.Dispose();
                    ResetGuard.Dispose();
                    SendResponseGuard.Dispose();
                }
            }
			finally{
				base.Dispose(disposing);
			}
		}



		#region Events

		/// <summary> This event is fired to indicate changes in the connection state. </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event EventHandler<As3receiverConnectionStatusEventArgs> OnConnectionStatus;
		/// <summary>
		/// The engine calls this to raise OnConnectionStatus. When no handler is attached, no
		/// arguments are built. Charset is copied from ((JY)obj).j() on each call. The handler runs
		/// through InvokeEvent only when InvokeThrough is set and is not the calling thread's
		/// SynchronizationContext; otherwise it runs inline. A handler exception is wrapped in a
		/// Jqo with code -1, reported through OnError, and then passed to obj.N.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(String connectionEvent, int statusCode, String description) {
			if (OnConnectionStatus != null) {
				As3receiverConnectionStatusEventArgs e = new As3receiverConnectionStatusEventArgs();
				e.Charset = ((JY)obj).j();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					}
					else {
						OnConnectionStatus(this, e);
					}
				}
				catch(Exception ex) {
					// The message names the failing event, so an Error handler can tell which
					// handler threw. ReportEventError sees the Jqo before obj.N receives the same
					// object.
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> This event is fired when a directory entry is received. </summary>
		[Description("This event is fired when a directory entry is received.")]
		public event EventHandler<As3receiverDirListEventArgs> OnDirList;
		/// <summary>
		/// Dispatches like FireConnectionStatus. The raw directory entry and its name, directory
		/// flag, size and time are copied unchanged into the arguments; the size is a long, so
		/// values above int.MaxValue (2147483647) are kept.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime){
			if (OnDirList != null) {
				As3receiverDirListEventArgs e = new As3receiverDirListEventArgs();
				e.Charset = ((JY)obj).j();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDirList, e);
					}
					else {
						OnDirList(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> This event is fired when a file finishes downloading or uploading. </summary>
		[Description("This event is fired when a file finishes downloading or uploading.")]
		public event EventHandler<As3receiverEndTransferEventArgs> OnEndTransfer;
		/// <summary>
		/// Raises OnEndTransfer with the engine's direction integer copied unchanged. Dispatch and
		/// error handling follow FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction){
			if (OnEndTransfer != null) {
				As3receiverEndTransferEventArgs e = new As3receiverEndTransferEventArgs();
				e.Charset = ((JY)obj).j();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					}
					else {
						OnEndTransfer(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> Information about errors during data delivery. </summary>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<As3receiverErrorEventArgs> OnError;
		/// <summary>
		/// Unlike the other Fire methods, a failing Error handler is not passed to
		/// ReportEventError, which would call the same OnError handler again with the failure. Its
		/// Jqo goes only to obj.N.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			if (OnError != null) {
				As3receiverErrorEventArgs e = new As3receiverErrorEventArgs();
				e.Charset = ((JY)obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					}
					else {
						OnError(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.N(ce);
				}
			}
		}

		/// <summary> Fired with log information while processing a message. </summary>
		[Description("Fired with log information while processing a message.")]
		public event EventHandler<As3receiverLogEventArgs> OnLog;
		/// <summary>
		/// The log message is stored as the byte array reference received from the engine, in
		/// _LogMessageB, with Charset set alongside it. No conversion to text happens in this
		/// method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage) {
			if (OnLog != null) {
				As3receiverLogEventArgs e = new As3receiverLogEventArgs();
				e.Charset = ((JY)obj).j();
				e._LogType = logType;
				e._LogMessageB = logMessage;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					}
					else {
						OnLog(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> This event traces the commands sent to the server, and the respective replies. </summary>
		[Description("This event traces the commands sent to the server, and the respective replies.")]
		public event EventHandler<As3receiverPITrailEventArgs> OnPITrail;
		/// <summary>
		/// Direction and message are copied unchanged. Dispatch and error reporting follow
		/// FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message){
			if (OnPITrail != null) {
				As3receiverPITrailEventArgs e = new As3receiverPITrailEventArgs();
				e.Charset = ((JY)obj).j();
				e._Direction = direction;
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnPITrail, e);
					}
					else {
						OnPITrail(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> This event is fired during verification of the signed message. </summary>
		[Description("This event is fired during verification of the signed message.")]
		public event EventHandler<As3receiverSignerCertInfoEventArgs> OnSignerCertInfo;
		/// <summary>
		/// Copies the issuer, serial number and subject key identifier, and hands over the encoded
		/// certificate as the byte array reference received. A handler exception is reported the
		/// same way as in the other Fire methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded){
			if (OnSignerCertInfo != null) {
				As3receiverSignerCertInfoEventArgs e = new As3receiverSignerCertInfoEventArgs();
				e.Charset = ((JY)obj).j();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSignerCertInfo, e);
					}
					else {
						OnSignerCertInfo(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> Fired after the server presents its certificate to the client. </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event EventHandler<As3receiverSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
		/// <summary>
		/// accept is a one-element array used as an in/out flag. accept[0] seeds _Accept, and the
		/// value after the handler runs is written back so that the handler's choice reaches the
		/// engine. accept must be non-null and hold at least one element, or reading accept[0]
		/// throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				As3receiverSSLServerAuthenticationEventArgs e = new As3receiverSSLServerAuthenticationEventArgs();
				e.Charset = ((JY)obj).j();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else {
						OnSSLServerAuthentication(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
				// This write-back sits outside the try, so it also runs after a handler exception
				// has been reported. Any change the handler made to Accept before throwing still
				// reaches the engine.
				accept[0] = e._Accept;
			}
		}

		/// <summary> Shows the progress of the secure connection. </summary>
		[Description("Shows the progress of the secure connection.")]
		public event EventHandler<As3receiverSSLStatusEventArgs> OnSSLStatus;
		/// <summary>
		/// Passes the status message through unchanged. Dispatch and error handling follow
		/// FireConnectionStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message){
			if (OnSSLStatus != null) {
				As3receiverSSLStatusEventArgs e = new As3receiverSSLStatusEventArgs();
				e.Charset = ((JY)obj).j();
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					}
					else {
						OnSSLStatus(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> This event fires when a file starts downloading or uploading. </summary>
		[Description("This event fires when a file starts downloading or uploading.")]
		public event EventHandler<As3receiverStartTransferEventArgs> OnStartTransfer;
		/// <summary>
		/// Raises OnStartTransfer with the direction integer unchanged. It pairs with
		/// FireEndTransfer, which takes the same kind of direction value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction){
			if (OnStartTransfer != null) {
				As3receiverStartTransferEventArgs e = new As3receiverStartTransferEventArgs();
				e.Charset = ((JY)obj).j();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					}
					else {
						OnStartTransfer(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> This event is fired during the file download or upload. </summary>
		[Description("This event is fired during the file download or upload.")]
		public event EventHandler<As3receiverTransferEventArgs> OnTransfer;
		/// <summary>
		/// bytesTransferred is a long, so counts past int.MaxValue (2147483647) are not truncated.
		/// The percentage and the text chunk are copied unchanged, the chunk as the same array
		/// reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				As3receiverTransferEventArgs e = new As3receiverTransferEventArgs();
				e.Charset = ((JY)obj).j();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					}
					else {
						OnTransfer(this, e);
					}
				}
				catch(Exception ex) {
					Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		/// <summary> Reports an error raised inside an event handler through the Error event. </summary>
		/// <param name="ce">The contextual error information.</param>
		private void ReportEventError(Jqo ce) {
			// Calls OnError inline on the current thread, without InvokeThrough marshalling and
			// without setting Charset. The code and description come from ce.n() and ce.S(). When
			// the failing handler ran under InvokeEvent, this call happens after the error has
			// been rethrown on the waiting thread.
			if (OnError != null) {
				As3receiverErrorEventArgs e = new As3receiverErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}

		#endregion

		#region SynchronizeInvoke Implementation

		/// <summary>
		/// When set, the Fire methods post handlers to this context unless they are already running
		/// on it. With the default null, every handler runs on whichever thread the engine used to
		/// call the Fire method.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }
		private System.Threading.SynchronizationContext invoker = null;

		/// <summary>
		/// Posts the handler to invoker and blocks the calling thread until it has run, turning the
		/// asynchronous Post into a synchronous call. syncObj stays locked the whole time, and Jq.I
		/// is called with syncObj and 10 on each pass until the callback sets finished. The Fire
		/// methods call this only when invoker differs from SynchronizationContext.Current.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				
				invoker.Post(new SendOrPostCallback(delegate (object obj) {
					try {
						// DynamicInvoke wraps a handler exception in TargetInvocationException.
						// The inner exception is kept so it can be rethrown on the waiting thread
						// instead of staying on the invoker's thread.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally {
						// Set in finally so the wait loop ends even when the handler throws.
						// Exceptions other than TargetInvocationException are not caught here.
						finished = true;
					}
				
				}), null);

				while (!finished) {
					Jq.I(syncObj, 10);
				}
				// The rethrow hands the handler's failure to the catch block of the calling Fire
				// method, which wraps it in a Jqo with code -1.
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		#region Properties Implementation
		#region keep
		/// <summary> Gets or sets an object that can be used to synchronize access to this component. </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Object SyncRoot {
			// Reads through the JY view of the engine and writes through the engine's own T
			// method. Neither call is wrapped in the Jqo translation the other properties use.
			get { return ((JY)obj).k(); }
			set { obj.T(value); }
		}
		#endregion
		#region AS3From
		/// <summary> The identity of the sending system. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The identity of the sending system.")]
		[DefaultValue("")]
		public string AS3From {
			get {
			try {
				// A read-only value with no setter. As in every property here, an engine Jqo is
				// rethrown as IPWorksEDIAs3receiverException, with the Jqo passed to its
				// constructor.
				return this.obj.B();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region AS3To
		/// <summary> The identity of the receiving system. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The identity of the receiving system.")]
		[DefaultValue("")]
		public string AS3To {
			get {
			try {
				return this.obj.V();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region AS3VersionIncoming
		/// <summary> The version of AS3 being used. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The version of AS3 being used.")]
		[DefaultValue("1.0")]
		public string AS3VersionIncoming {
			get {
			try {
				// The incoming version is read through t(). It is separate from
				// AS3VersionOutgoing, so reading one says nothing about the other.
				return this.obj.t();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region AS3VersionOutgoing
		/// <summary> The version of AS3 being used. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The version of AS3 being used.")]
		[DefaultValue("1.0")]
		public string AS3VersionOutgoing {
			get {
			try {
				// Read through i() and written through S(), the same call the constructor makes
				// with "1.0". That value matches this property's DefaultValue.
				return this.obj.i();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.S(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region Attachments
		/// <summary> Collection of files attached to the current message. </summary>
		[Browsable(false)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]

		[Category("AS3Receiver")]
		[Description("Collection of files attached to the current message.")]
		public EDIAttachmentList Attachments
		{
			get {
		try{
    		// Builds a new EDIAttachmentList around obj.oo() on each read, so two reads return
    		// different wrapper objects. The second argument is true here and false for
    		// RequestHeaders.
    		return new EDIAttachmentList(obj.oo(), true);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}
		#endregion
		#region Certificate
		/// <summary> The decryption and receipt signing certificate. </summary>
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

		[Category("AS3Receiver")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The decryption and receipt signing certificate.")]
		public Certificate Certificate
		{
			get {
		try{
    		// Reads through the AsyncAs2ReceiverEngine view of obj and writes through B on the
    		// engine itself. A null engine value becomes a null Certificate, and assigning null
    		// passes null on instead of calling Unwrap.
    		No val = ((AsyncAs2ReceiverEngine)obj).j();
    		return (val != null ? new Certificate(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.B(value != null ? value.Unwrap() : null);

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		/// <summary>
		/// Follows the designer's ShouldSerialize naming pattern, so Certificate is written to
		/// generated code only when it is non-null. Because this calls the getter, an engine error
		/// here surfaces as IPWorksEDIAs3receiverException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return (this.Certificate != null) ? true : false;
		}

		#endregion
		#region CompressionFormat
		/// <summary> The compression format used on the incoming message. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The compression format used on the incoming message.")]
		[DefaultValue(As3receiverCompressionFormats.cfNone)]
		public As3receiverCompressionFormats CompressionFormat {
			get {
			try {
				// The engine's integer is cast straight to the enum. An integer with no named
				// member still yields that numeric enum value rather than an error.
				return (As3receiverCompressionFormats) this.obj.g();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region Connected
		/// <summary> This shows whether the component is connected. </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("This shows whether the component is connected.")]
		[DefaultValue(false)]
		public bool Connected {
			get {
			try {
				// Read-only and hidden from the designer. It is a direct read of obj.k() with Jqo
				// translation.
				return this.obj.k();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region EDIData
		/// <summary> The EDI data sent in Request . </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("The EDI data sent in Request .")]
		[ReadOnly(true)]
		public EDIData EDIData
		{
			get {
		try{
    		// Wraps the engine's Jex value in a new EDIData on each read, and null stays null.
    		// There is no setter, so changes to EDIData must go through the returned object.
    		Jex val = obj.n();
    		return (val != null ? new EDIData(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		/// <summary>
		/// Returns false in every case, so the designer never writes EDIData, which the attributes
		/// also mark as read-only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEDIData() {
			return false;
		}

		#endregion
		#region Firewall
		/// <summary> A set of properties related to firewall access. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get {
		try{
    		// Wraps the engine's hP value on each read. The setter unwraps the given Firewall, and
    		// null passes null on unchanged.
    		hP val = obj.ii();
    		return (val != null ? new Firewall(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.hv(value != null ? value.Unwrap() : null);

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		/// <summary>
		/// Persists Firewall only when the getter returns an object. Since the getter wraps
		/// whatever the engine holds, this depends on obj.ii() returning null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return (this.Firewall != null) ? true : false;
		}

		#endregion
		#region FTPLastReply
		/// <summary> The last reply from the FTP server. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The last reply from the FTP server.")]
		[DefaultValue("")]
		public string FTPLastReply {
			get {
			try {
				// Read-only text taken from obj.F(). This zero-argument F is a different overload
				// from the F calls used by CreateMDNReceipt and GetFileTime.
				return this.obj.F();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region LocalHost
		/// <summary> The name of the local host or user-assigned IP interface through which connections are initiated or accepted. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost {
			get {
			try {
				// Read through Ir() and written through Iv(). Errors from either engine call are
				// translated the same way as in the other properties.
				return this.obj.Ir();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.Iv(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region LogDirectory
		/// <summary> The path to a directory for logging. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The path to a directory for logging.")]
		[DefaultValue("")]
		public string LogDirectory {
			get {
			try {
				return this.obj.YU();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			// Writes through the AsyncAs2ReceiverEngine view of obj, which is the same F call the
			// constructor uses to start this value as an empty string.
			set {
			try {
				((AsyncAs2ReceiverEngine)this.obj).F(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region LogFile
		/// <summary> The log file written. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The log file written.")]
		[DefaultValue("")]
		public string LogFile {
			get {
			try {
				// Read-only name returned by Yo(). The component offers no setter for it.
				return this.obj.Yo();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region MDNReceipt
		/// <summary> The MDN-based receipt generated by the component. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("The MDN-based receipt generated by the component.")]
		public MDNReceipt MDNReceipt
		{
			get {
		try{
    		// Wraps the engine's JBu value in a new MDNReceipt on each read. The setter accepts
    		// null, which is passed on without calling Unwrap.
    		JBu val = obj.Yp();
    		return (val != null ? new MDNReceipt(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.xi(value != null ? value.Unwrap() : null);

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMDNReceipt() {
			return (this.MDNReceipt != null) ? true : false;
		}

		#endregion
		#region MDNTo
		/// <summary> The URL for the Message Disposition Notification (MDN). </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The URL for the Message Disposition Notification (MDN).")]
		[DefaultValue("")]
		public string MDNTo {
			get {
			try {
				// Read through YL() and written through n with a string, the same call the
				// constructor makes with "". That string overload of n differs from the
				// n(CancellationToken) the async methods call.
				return this.obj.YL();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.n(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region MessageId
		/// <summary> The message ID of the incoming message. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The message ID of the incoming message.")]
		[DefaultValue("")]
		public string MessageId {
			get {
			try {
				return this.obj.Yk();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region Passive
		/// <summary> This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.")]
		[DefaultValue(true)]
		public bool Passive {
			get {
			try {
				// Read through iB() and written through hc. The constructor calls hc(true), which
				// matches DefaultValue(true).
				return this.obj.iB();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.hc(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region Password
		/// <summary> This is the password used to log in. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This is the password used to log in.")]
		[DefaultValue("")]
		public string Password {
			get {
			try {
				// Read through j() and written through ca. The constructor starts it as an empty
				// string.
				return this.obj.j();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.ca(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region RemoteHost
		/// <summary> This is the domain name or IP address of the FTP server. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This is the domain name or IP address of the FTP server.")]
		[DefaultValue("")]
		public string RemoteHost {
			get {
			try {
				// Read through u() and written through cF. The constructor starts it as an empty
				// string.
				return this.obj.u();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.cF(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region RemotePort
		/// <summary> This is the port for the FTP service (default is 21). </summary>
		[Browsable(false)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("This is the port for the FTP service (default is 21).")]
		[DefaultValue(21)]
		public int RemotePort {
			get {
			try {
				// Read through z() and written through cM. Browsable(false) and Hidden keep it out
				// of the property grid and generated code, so any port value has to be set in
				// code.
				return this.obj.z();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.cM(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region RequestB
		/// <summary> The AS3 request to process. </summary>
		[Browsable(false)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("The AS3 request to process.")]
		public byte[] RequestB {
			get {
			try {
				// Returns what obj.Yd() gives, without copying in this getter.
				return obj.Yd();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			// Stores a clone of the array, so later changes the caller makes to its own array do
			// not alter the stored request. A null value is passed on as null.
			set {
			try {
				this.obj.xT(value == null ? null : ((byte[]) value.Clone()));
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region Request
		/// <summary> The AS3 request to process. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The AS3 request to process.")]
		[DefaultValue("")]
		public string Request {
			get {
		try{
    		// Request is a string view of the same data as RequestB. The getter passes obj.Yd()
    		// and ((JY)obj).j() to Joz.Y, and the setter passes the value and the same
    		// ((JY)obj).j() result to Joz.j before storing through xT.
    		return Joz.Y(obj.Yd(), ((JY)obj).j());
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.xT(Joz.j(value, ((JY)obj).j()));

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		/// <summary>
		/// Passes value, offset and length to JqY.S and stores its result through xT, the same call
		/// the RequestB setter uses. This replaces whatever request was stored before.
		/// </summary>
		public void SetRequest(byte[] value, int offset, int length) {
		try{
			obj.xT(JqY.S(value, offset, length));

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
		}
		#endregion
		#region RequestHeaders
		/// <summary> The headers in the AS3 request. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("The headers in the AS3 request.")]
		public HeaderList RequestHeaders
		{
			get {
		try{
    		// Builds a new HeaderList around obj.Yg() on each read, with false as the second
    		// argument. There is no setter, so the collection returned is the only way to change
    		// the headers through this property.
    		return new HeaderList(obj.Yg(), false);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}
		#endregion
		#region RequestHeadersString
		/// <summary> The headers in the AS3 request. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The headers in the AS3 request.")]
		[DefaultValue("")]
		public string RequestHeadersString {
			get {
			try {
				// The same headers as one string, read through Yn() and written through xv. The
				// constructor calls xv with an empty string.
				return this.obj.Yn();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.xv(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region ScanResult
		/// <summary> The result of invoking ParseRequest . </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

		[Category("AS3Receiver")]
		[Description("The result of invoking ParseRequest .")]
		[DefaultValue(0)]
		public int ScanResult {
			get {
			try {
				// Read-only integer from oh(). Its meaning is defined by the engine, and this
				// class does not interpret the value.
				return this.obj.oh();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region SignerCert
		/// <summary> Your trading partner's certificate. </summary>
		[Browsable(false)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("Your trading partner's certificate.")]
		public Certificate SignerCert
		{
			get {
		try{
    		// Read through YA() and written through xy. A null certificate is allowed in both
    		// directions.
    		No val = obj.YA();
    		return (val != null ? new Certificate(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.xy(value != null ? value.Unwrap() : null);

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		/// <summary>
		/// Persists SignerCert in generated code only when it is non-null, even though
		/// Browsable(false) keeps it out of the property grid.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() {
			return (this.SignerCert != null) ? true : false;
		}

		#endregion
		#region SSLAcceptServerCert
		/// <summary> Instructs the component to unconditionally accept the server certificate that matches the supplied certificate. </summary>
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert
		{
			get {
		try{
    		// Read through ic() and written through hh, with null passed on unchanged.
    		No val = obj.ic();
    		return (val != null ? new Certificate(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.hh(value != null ? value.Unwrap() : null);

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return (this.SSLAcceptServerCert != null) ? true : false;
		}

		#endregion
		#region SSLCert
		/// <summary> The certificate to be used during SSL negotiation. </summary>
		[Browsable(true)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert
		{
			get {
		try{
    		// Read through E() and written through hn. As with the other certificates, a new
    		// Certificate wrapper is created on each read.
    		No val = obj.E();
    		return (val != null ? new Certificate(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
			set {
		try{
    		obj.hn(value != null ? value.Unwrap() : null);

		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (this.SSLCert != null) ? true : false;
		}

		#endregion
		#region SSLProvider
		/// <summary> This specifies the SSL/TLS implementation to use. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(As3receiverSSLProviders.sslpAutomatic)]
		public As3receiverSSLProviders SSLProvider {
			get {
			try {
				// Read through the AsyncAs2ReceiverEngine view of the inner object, while the setter writes through
				// the AsyncAs3ReceiverEngine method k. Both sides use the same integer as the enum.
				return (As3receiverSSLProviders) ((AsyncAs2ReceiverEngine)this.obj).w();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.k((int) value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region SSLServerCert
		/// <summary> The server certificate for the last established connection. </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS3Receiver")]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert
		{
			get {
		try{
    		// Read-only and wrapped fresh from iV() on each read. It is null when the engine holds
    		// no certificate.
    		No val = obj.iV();
    		return (val != null ? new Certificate(val) : null);
		}
		catch(Jqo e) {
			throw new IPWorksEDIAs3receiverException(e);
		}
			}
		}

		/// <summary>
		/// Returns false in every case, so the designer never writes SSLServerCert, which has no
		/// setter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		#endregion
		#region SSLStartMode
		/// <summary> Determines how the component starts the SSL negotiation. By default, SSL will not be used. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
		[DefaultValue(As3receiverSSLStartModes.sslNone)]
		public As3receiverSSLStartModes SSLStartMode {
			get {
			try {
				// Cast to int for the setter and back to the enum for the getter, matching the
				// integer the constructor passes to hb.
				return (As3receiverSSLStartModes) this.obj.iF();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.hb((int) value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region Timeout
		/// <summary> A timeout for the component. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			get {
			try {
				// Read through it() and written through cz. The constructor calls cz(60), which
				// matches DefaultValue(60).
				return this.obj.it();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.cz(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#region User
		/// <summary> This property contains the user identifier to use to log in. </summary>
		[Browsable(true)]

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This property contains the user identifier to use to log in.")]
		[DefaultValue("")]
		public string User {
			get {
			try {
				// Read through w() and written through cj. This zero-argument w is reached on obj
				// directly, unlike the w() that SSLProvider reads through the
				// AsyncAs2ReceiverEngine view.
				return this.obj.w();
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
			set {
			try {
				this.obj.cj(value);
			}
			catch(Jqo e) {
				throw new IPWorksEDIAs3receiverException(e);
			}
			}
		}
		#endregion
		#endregion

		#region Methods

		/// <summary>
		/// Resets the component to the idle state.  The component is not usable after calling this method.
		/// </summary>
		/// <remarks>
		/// Abort is used to drop a connection when the user is unable or unwilling to wait until a method call has completed.
		/// </remarks>
        public Task Abort() {return Abort(CancellationToken.None);}

        /// <summary>
        /// Every async method follows this shape: license check, acquire the method's own guard,
        /// pass the token to obj.n, and await the engine call. In finally, each passes
        /// CancellationToken.None to obj.n and releases the guard if it was taken. If the token is
        /// cancelled while waiting, WaitAsync throws OperationCanceledException, which is not a
        /// Jqo. It leaves unwrapped, and the guard is not released because it was never held.
        /// </summary>
        public async Task Abort(CancellationToken cancellationToken) {
		try{
            // When JY.F() is true, RTKCheck is skipped entirely and the license is marked as
            // passed, the same rule the constructor applies.
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            // Tracks whether this call actually took the guard. A failure before or during
            // WaitAsync must not lead to a Release in finally.
            bool abortHeld = false;
            try
            {
        		// After disposal the guard is skipped, and the engine call still runs without
        		// serialization rather than touching a disposed semaphore.
        		if (!disposed)
        		{
					// ConfigureAwait(false) lets the code after the wait resume on any thread, so
					// the caller's SynchronizationContext is not needed here.
					await AbortGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					abortHeld = true;
        		}
                
				// The token is handed to obj.n only after the guard is held. A second Abort
				// waiting for the guard therefore cannot replace the token of the call that is
				// running.
				this.obj.n(cancellationToken);
        		await this.obj.D().ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	// Put back to CancellationToken.None on every exit path, including failures, so a
            	// later call does not run with this call's token.
            	this.obj.n(CancellationToken.None);
             	// Releases only when this call took the guard and the semaphore is still live.
             	// Releasing a guard that was never taken would throw SemaphoreFullException, since
             	// each guard's maximum count is 1.
             	if (!disposed && abortHeld) 
                 	this.AbortGuard.Release();
			}
		}
		catch (Exception ex){
			// A bare throw passes every exception on with its original stack trace, so this outer
			// catch changes nothing about what the caller receives.
			throw;
		}
		}
		

		/// <summary>
		/// This method changes the remote path of the directory containing the file.
		/// </summary>
		/// <remarks>
		/// Use this method to specify a new remote path of a file on the FTP server.
		/// </remarks>
		/// <param name="remotePath">The new remote path.</param>
        public Task ChangeRemotePath(string remotePath) {return ChangeRemotePath(remotePath, CancellationToken.None);}

        /// <summary>
        /// Forwards remotePath unchanged to obj.z while ChangeRemotePathGuard is held, so two path
        /// changes on one instance run one after the other.
        /// </summary>
        public async Task ChangeRemotePath(string remotePath, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool changeRemotePathHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ChangeRemotePathGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					changeRemotePathHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.z(remotePath).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && changeRemotePathHeld) 
                 	this.ChangeRemotePathGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Sets or retrieves a configuration setting from or to the component.
		/// </summary>
		/// <remarks>
		/// Config returns a string corresponding to the current value of the setting that was requested.
		/// </remarks>
		/// <param name="configurationString">The configuration setting to set or retrieve.</param>
        public Task<string> Config(string configurationString) {return Config(configurationString, CancellationToken.None);}

        /// <summary>
        /// Answers four keys locally, before any license check or guard. "NodeID" comes from
        /// alviVia.wB.a(), "BuildInfo" is "22.0.8797", "MajorVersion" is "22", and "LicenseInfo"
        /// comes from M.W. The comparisons are exact and case-sensitive, so "buildinfo" or "
        /// BuildInfo" go to the engine. Every other string goes to obj.U under ConfigGuard, and its
        /// result is returned.
        /// </summary>
        public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
		try{
            
			string retVal = null;
            if (configurationString == "NodeID") 
                return alviVia.wB.a();            
            if (configurationString == "BuildInfo")
                return "22.0.8797";
            if (configurationString == "MajorVersion")
                return "22";
            if (configurationString == "LicenseInfo")
                return M.W(94, typeof(As3receiver), this.rtk, "");
           // Matches settings such as "UseFIPSCompliantAPI=true". Leading spaces are trimmed, the
           // prefix is compared case-insensitively in the current culture, and an '=' must appear
           // after the first character. The key is passed to M.N, and the same string still
           // reaches the engine below.
           if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
                M.N(this.rtk);

			// Config does not consult JY.F() and always calls RTKCheck, which returns without
			// doing anything once rtk_pass is true.
			RTKCheck();

            bool configHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					configHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		retVal = await this.obj.U(configurationString).ConfigureAwait(false);

			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && configHeld) 
                 	this.ConfigGuard.Release();
			}

			// A failure throws before this point, so retVal is null here only when obj.U itself
			// produced null.
			return retVal;
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Creates an MDN receipt indicating success or failure of the delivery.
		/// </summary>
		/// <remarks>
		/// This method uses the EDIData properties and other current property settings to create an MDN receipt, which is
		/// saved in MDNReceipt.
		/// </remarks>
		/// <param name="headers">The headers part of the receipt.</param>
		/// <param name="MDN">The MDN part of the receipt.</param>
		/// <param name="message">The message part of the receipt.</param>
        public Task CreateMDNReceipt(string headers, string MDN, string message) {return CreateMDNReceipt(headers, MDN, message, CancellationToken.None);}

        /// <summary>
        /// Passes headers, MDN and message to obj.F in that order. This three-argument F is a
        /// different overload from the one-argument F that GetFileTime calls.
        /// </summary>
        public async Task CreateMDNReceipt(string headers, string MDN, string message, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool createMDNReceiptHeld = false;
            try
            {
        		if (!disposed)
        		{
					await CreateMDNReceiptGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					createMDNReceiptHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.F(headers, MDN, message).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && createMDNReceiptHeld) 
                 	this.CreateMDNReceiptGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// This method deletes the specified file from the FTP server.
		/// </summary>
		/// <remarks>
		/// Use this method to delete a file from the current directory on the FTP server.
		/// </remarks>
		/// <param name="fileName">The name (optionally including the path) of the file to be deleted.</param>
        public Task DeleteFile(string fileName) {return DeleteFile(fileName, CancellationToken.None);}

        /// <summary>
        /// Passes fileName to obj.cn unchanged, including a null or empty name, while
        /// DeleteFileGuard is held.
        /// </summary>
        public async Task DeleteFile(string fileName, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool deleteFileHeld = false;
            try
            {
        		if (!disposed)
        		{
					await DeleteFileGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					deleteFileHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.cn(fileName).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && deleteFileHeld) 
                 	this.DeleteFileGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Returns the size of the requested file.
		/// </summary>
		/// <remarks>
		/// This method retrieves the size of the requested file.
		/// </remarks>
		/// <param name="fileName">The name of the file to get the size of.</param>
        public Task GetFileSize(string fileName) {return GetFileSize(fileName, CancellationToken.None);}

        /// <summary>
        /// Awaits obj.a(fileName) for completion only; this method's Task carries no result value.
        /// </summary>
        public async Task GetFileSize(string fileName, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool getFileSizeHeld = false;
            try
            {
        		if (!disposed)
        		{
					await GetFileSizeGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					getFileSizeHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.a(fileName).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && getFileSizeHeld) 
                 	this.GetFileSizeGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// This method gets the time of the last modification of the file on server.
		/// </summary>
		/// <remarks>
		/// This method retrieves the time of the last modification of the file on server.
		/// </remarks>
		/// <param name="fileName">The name of the file to get the time of.</param>
        public Task GetFileTime(string fileName) {return GetFileTime(fileName, CancellationToken.None);}

        /// <summary>
        /// Awaits the one-argument obj.F(fileName) under GetFileTimeGuard. Its Task carries no
        /// result value.
        /// </summary>
        public async Task GetFileTime(string fileName, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool getFileTimeHeld = false;
            try
            {
        		if (!disposed)
        		{
					await GetFileTimeGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					getFileTimeHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.F(fileName).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && getFileTimeHeld) 
                 	this.GetFileTimeGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// This method lists the files ending in the specified extension from the current directory on the server.
		/// </summary>
		/// <remarks>
		/// This method lists the files ending in the specified extension (uses short listing).
		/// </remarks>
		/// <param name="filesToList">The extension of the files to be listed.</param>
        public Task ListDirectory(string filesToList) {return ListDirectory(filesToList, CancellationToken.None);}

        /// <summary>
        /// Passes filesToList to obj.ci. ListDirectoryLong uses cE and a separate guard, so a short
        /// and a long listing can be in progress at the same time on one instance.
        /// </summary>
        public async Task ListDirectory(string filesToList, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool listDirectoryHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ListDirectoryGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					listDirectoryHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.ci(filesToList).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && listDirectoryHeld) 
                 	this.ListDirectoryGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// This method lists the files ending in the specified extension from the current directory on the server.
		/// </summary>
		/// <remarks>
		/// This method lists the files ending in the specified extension (uses long listing).
		/// </remarks>
		/// <param name="filesToList">The extension of the files to be listed.</param>
        public Task ListDirectoryLong(string filesToList) {return ListDirectoryLong(filesToList, CancellationToken.None);}

        /// <summary>
        /// The long-listing counterpart of ListDirectory. It passes filesToList unchanged to obj.cE
        /// while ListDirectoryLongGuard is held.
        /// </summary>
        public async Task ListDirectoryLong(string filesToList, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool listDirectoryLongHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ListDirectoryLongGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					listDirectoryLongHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.cE(filesToList).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && listDirectoryLongHeld) 
                 	this.ListDirectoryLongGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Disconnects from an FTP server.
		/// </summary>
		/// <remarks>
		/// This method disconnects from an FTP server you are already connected to.
		/// </remarks>
        public Task Logoff() {return Logoff(CancellationToken.None);}

        /// <summary>
        /// Awaits obj.S() under LogoffGuard. Logon has its own guard, so this class does not stop a
        /// Logoff from starting while a Logon is still running.
        /// </summary>
        public async Task Logoff(CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool logoffHeld = false;
            try
            {
        		if (!disposed)
        		{
					await LogoffGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					logoffHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.S().ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && logoffHeld) 
                 	this.LogoffGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Connects to an FTP server.
		/// </summary>
		/// <remarks>
		/// This method connects to the remote FTP server specified in RemoteHost and logs in to a server using the information defined in User and Password.
		/// Once the component has logged in to the FTP server, you may issue any method.
		/// </remarks>
        public Task Logon() {return Logon(CancellationToken.None);}

        /// <summary>
        /// Awaits obj.M() with no argument under LogonGuard. This is a different overload from the
        /// M("") the constructor waits on synchronously.
        /// </summary>
        public async Task Logon(CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool logonHeld = false;
            try
            {
        		if (!disposed)
        		{
					await LogonGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					logonHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.M().ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && logonHeld) 
                 	this.LogonGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Parses the request.
		/// </summary>
		/// <remarks>
		/// This method parses the request given as input.
		/// </remarks>
        public Task ParseRequest() {return ParseRequest(CancellationToken.None);}

        /// <summary>
        /// Awaits obj.oI() under ParseRequestGuard. ParseRequest and ProcessRequest have separate
        /// guards, so this class does not order them; the caller must await one before starting the
        /// other.
        /// </summary>
        public async Task ParseRequest(CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool parseRequestHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ParseRequestGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					parseRequestHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.oI().ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && parseRequestHeld) 
                 	this.ParseRequestGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Decrypts the request and extracts attachments.
		/// </summary>
		/// <remarks>
		/// After loading and parsing the request, this method scans it and takes any necessary steps to decrypt or verify
		/// data before sending on the data.
		/// </remarks>
        public Task ProcessRequest() {return ProcessRequest(CancellationToken.None);}

        /// <summary>
        /// Awaits obj.yA() under ProcessRequestGuard. Engine failures come back as
        /// IPWorksEDIAs3receiverException, or as a TaskCanceledException when one is found inside
        /// the Jqo.
        /// </summary>
        public async Task ProcessRequest(CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool processRequestHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ProcessRequestGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					processRequestHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.yA().ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && processRequestHeld) 
                 	this.ProcessRequestGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Reads in the request to the component.
		/// </summary>
		/// <remarks>
		/// This method may be used to set the RequestB property to the contents of the file passed in via this method.
		/// </remarks>
		/// <param name="filename">Name of the input file.</param>
        public Task ReadRequest(string filename) {return ReadRequest(filename, CancellationToken.None);}

        /// <summary>
        /// Passes filename to obj.i under ReadRequestGuard. A request set earlier through Request,
        /// RequestB or SetRequest is handled by the engine, not by this wrapper.
        /// </summary>
        public async Task ReadRequest(string filename, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool readRequestHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ReadRequestGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					readRequestHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.i(filename).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && readRequestHeld) 
                 	this.ReadRequestGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Resets the component's state.
		/// </summary>
		/// <remarks>
		/// Reset will reinitialize all component properties to their default values.
		/// </remarks>
        public Task Reset() {return Reset(CancellationToken.None);}

        /// <summary>
        /// Awaits obj.Ix() under ResetGuard. The InvokeThrough context and the license state are
        /// fields of this wrapper and are not passed to the engine by this call.
        /// </summary>
        public async Task Reset(CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool resetHeld = false;
            try
            {
        		if (!disposed)
        		{
					await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					resetHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.Ix().ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && resetHeld) 
                 	this.ResetGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		

		/// <summary>
		/// Creates a response in MDNReceipt from the supplied parameters.
		/// </summary>
		/// <remarks>
		/// This method creates a response based on either the given file or the current EDIData properties.
		/// </remarks>
		/// <param name="filename">Name of the file retrieved from storage</param>
        public Task SendResponse(string filename) {return SendResponse(filename, CancellationToken.None);}

        /// <summary>
        /// Passes filename to obj.E under SendResponseGuard. The token handling and error
        /// translation are the same as in every other async method in this class.
        /// </summary>
        public async Task SendResponse(string filename, CancellationToken cancellationToken) {
		try{
            if (JY.F())
            {
                rtk_pass = true;
            }
            else
                RTKCheck();

            bool sendResponseHeld = false;
            try
            {
        		if (!disposed)
        		{
					await SendResponseGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					sendResponseHeld = true;
        		}
                
				this.obj.n(cancellationToken);
        		await this.obj.E(filename).ConfigureAwait(false);
			}
			catch(Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDIAs3receiverException(e);
			}
			finally{
            	this.obj.n(CancellationToken.None);
             	if (!disposed && sendResponseHeld) 
                 	this.SendResponseGuard.Release();
			}
		}
		catch (Exception ex){
			throw;
		}
		}
		
		#endregion
	}

}
