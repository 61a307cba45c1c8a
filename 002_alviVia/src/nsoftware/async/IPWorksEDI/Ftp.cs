/*
 * Wraps an asynchronous FTP session object, held in diagram, as a component that can be placed on
 * a designer. Most properties forward their get and set to one session accessor and rethrow the
 * session's alviVia.Jqo errors as IPWorksEDIFtpException. Each operation comes as a pair: a
 * token-free overload that passes CancellationToken.None, and an async overload that runs the
 * license check, takes a semaphore owned by that operation alone, hands the token to the session,
 * awaits one session call, then hands back CancellationToken.None and releases the semaphore. The
 * Fire methods build event arguments and run the attached handlers, either directly or through
 * InvokeThrough, and send handler failures to OnError and to the session. The constructor sets
 * starting values and license state, and Dispose releases the license, the session and the
 * semaphores.
 */
using System;
using alviVia;

namespace nsoftware.async.IPWorksEDI {
	using nsoftware.IPWorksEDI;
	using System.IO;
	using System.Threading;
	using System.ComponentModel;
	using System.Threading.Tasks;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

#pragma warning disable 1591
	/// <summary>
	/// DefaultEvent makes OnTransfer the event a designer opens by default; LicenseProvider names
	/// the provider that LicenseManager.Validate consults when the constructor validates
	/// typeof(Ftp).
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(nsoftware.async.IPWorksEDI.FtpExtraValues))]
	public class Ftp : Component, alviVia.oK, alviVia.ae {
		/// <summary>
		/// Session object that all FTP properties and operations delegate to; it receives this
		/// component and syncObj when it is built in the constructor.
		/// </summary>
		private alviVia.AsyncFtpSession diagram;
		/// <summary>
		/// Monitor object shared by this component and the session: it is created before the
		/// session, passed into it, and locked by InvokeEvent while a handler runs on another
		/// context.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime license key; null until it is passed to the constructor, set through
		/// RuntimeLicense, or filled in on demand by the RuntimeLicense getter.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Set once by Dispose. Afterwards the async methods skip RTKCheck, WaitAsync and Release,
		/// because the semaphores have been disposed and any call on them would throw
		/// ObjectDisposedException.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// True once the license check has passed or was found unnecessary; RTKCheck does its work
		/// only while this is false.
		/// </summary>
		private bool rtkPass;
		/// <summary>
		/// One SemaphoreSlim(1, 1) per public operation, with initial and maximum count 1, so each
		/// one works as an async mutex for its own method only. For example, two overlapping Upload
		/// calls run one after the other, but Upload and Abort never wait on each other here.
		/// </summary>
		private SemaphoreSlim AbortGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim AppendGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ChangeRemotePathGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ChangeTransferModeGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim CheckFileExistsGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DeleteFileGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DownloadGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ListDirectoryGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ListDirectoryLongGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim LogoffGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim LogonGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim MakeDirectoryGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim QueryFileSizeGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim QueryFileTimeGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim QueryRemotePathGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim RemoveDirectoryGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim RenameFileGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendCommandGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetDownloadStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetUploadStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim StoreUniqueGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim UploadGuard = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Key object for LicenseManager.LockContext and UnlockContext, which must receive the same
		/// object. Because it is static, every instance uses the same key.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		private static Object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set and otherwise asks GetHttpContextBase. Any exception
		/// gives null, so a failing lookup only means the constructor skips its hosted-runtime
		/// license branch.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// Returns null as written, so GetHttpContext yields null unless httpCtx holds a value.
		/// </summary>
		private static Object GetHttpContextBase() {
			return null;
		}
	
		/// <summary>
		/// No container and no runtime key, so licensing falls through to the later constructor
		/// branches.
		/// </summary>
		public Ftp() : this(null, null) {
		}
	
		/// <summary>
		/// A key given here is checked at once by the main constructor unless JY.F() returns true
		/// first.
		/// </summary>
		public Ftp(string rtk) : this(null, rtk) {
		}
	
		/// <summary>
		/// Designer path: the component joins the container, and licensing runs as in the
		/// parameterless case.
		/// </summary>
		public Ftp(IContainer container) : this(container, null) {
		}
	
		/// <summary>
		/// Order matters here: container registration, then the monitor object, then the session
		/// with its starting values, and last the license decision.
		/// </summary>
		public Ftp(IContainer container, string rtk) {
			// Registering with the container lets the container dispose this component together
			// with its other components.
			if (container != null) container.Add(this);
			try {
				// The monitor must exist before the session is built, because the session receives
				// it as a constructor argument.
				syncObj = new Object();
				diagram = new alviVia.AsyncFtpSession(this, syncObj);
				diagram.E("IPWorksEDI");
				diagram.C("8797");
				// The following calls use the same session setters as the properties. They set
				// Account, LocalFile, Password, RemoteFile, RemoteHost and User to empty strings,
				// Overwrite to false, Passive to true, SSLProvider to 0, SSLStartMode to 3 and
				// Timeout to 60. hU and ha return tasks, and .Wait() blocks the constructor until
				// they finish. Any alviVia.Jqo thrown by these calls is caught and dropped, so
				// construction continues with whatever values were already set.
				diagram.hT("");
				diagram.QO("");
				diagram.hn(false);
				diagram.hj(true);
				diagram.hG("");
				diagram.hd("");
				diagram.by("");
				diagram.hU("").Wait();
				diagram.Da(0);
				diagram.bc(3);
				diagram.cv(60);
				diagram.ha(0).Wait();
				diagram.hW("");
				
			}
			catch (alviVia.Jqo) {};
	
			// Only the first matching branch runs. When JY.F() returns true, rtkPass is set and
			// RTKCheck will never check this instance.
			if (JY.F()) {
				rtkPass = true;
			}else if (rtk != null) {
				// The key is stored and checked right away rather than at the first operation; if
				// RTKCheck throws, the exception leaves the constructor.
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null &&
				LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Hosted runtime branch. Locking typeof(LicenseManager) stops instances from
				// swapping CurrentContext at the same time. The context is replaced with an
				// alviVia.e instance and locked with the static key while Validate runs, and any
				// exception from Validate is swallowed. The finally block must unlock before it
				// restores the old context, because the CurrentContext setter throws
				// InvalidOperationException while the context is locked. The License returned in
				// this branch is not kept in lob.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = (LicenseContext)new alviVia.e();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Ftp), this);
					}catch (Exception) {
					}finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// Default branch: LicenseManager.Validate throws LicenseException when no valid
				// license is granted, and the returned License is kept in lob so Dispose can
				// release it.
				lob = LicenseManager.Validate (typeof(Ftp), this);
			}
		}
		
		/// <summary>
		/// The license is disposed once and then cleared to null. The session's Dispose is called
		/// on every Dispose call, not only the first.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (diagram != null) diagram.Dispose();
		}

		/// <summary>
		/// disposed is set before the semaphores are disposed. An operation still in flight
		/// therefore finds the flag set in its finally block and skips Release on a disposed
		/// semaphore. base.Dispose sits in finally, so component cleanup such as container removal
		/// and the Disposed event still runs if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				
				if (!disposed)
				{
					disposed = true;
					AbortGuard.Dispose();
					AppendGuard.Dispose();
					ChangeRemotePathGuard.Dispose();
					ChangeTransferModeGuard.Dispose();
					CheckFileExistsGuard.Dispose();
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					DeleteFileGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					DownloadGuard.Dispose();
					InterruptGuard.Dispose();
					ListDirectoryGuard.Dispose();
					ListDirectoryLongGuard.Dispose();
					LogoffGuard.Dispose();
					LogonGuard.Dispose();
					MakeDirectoryGuard.Dispose();
					QueryFileSizeGuard.Dispose();
					QueryFileTimeGuard.Dispose();
					QueryRemotePathGuard.Dispose();
					RemoveDirectoryGuard.Dispose();
					RenameFileGuard.Dispose();
					ResetGuard.Dispose();
					SendCommandGuard.Dispose();
					SetDownloadStreamGuard.Dispose();
					SetUploadStreamGuard.Dispose();
					StoreUniqueGuard.Dispose();
					UploadGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
		
		#region Events
	
		[Description("This event is fired to indicate changes in the connection state.")]
		public event EventHandler<FtpConnectionStatusEventArgs> OnConnectionStatus;
		/// <summary>
		/// Pattern shared by every Fire method: nothing happens unless a handler is attached. The
		/// arguments take their Charset from the session and the given values unchanged. The
		/// handler runs directly or through InvokeEvent. A handler exception is wrapped, reported,
		/// and passed back to the session instead of leaving the method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				FtpConnectionStatusEventArgs e = new FtpConnectionStatusEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					// The handler is posted only when a context is set and the current thread is
					// not already running in it; when it already is, the handler is called
					// directly.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					} else {
						OnConnectionStatus(this, e);
					}
				} catch (Exception ex) {
					// The handler's exception becomes a Jqo with code -1 and a message that names
					// the event. OnError receives it first, and then it is handed to the session
					// through N.
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		[Description("This event is fired when a directory entry is received.")]
		public event EventHandler<FtpDirListEventArgs> OnDirList;
		/// <summary>
		/// Each value is copied into the args as given. fileTime stays an unparsed string and
		/// fileSize is a long, so sizes above 2 GB fit.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
			if (OnDirList != null) {
				FtpDirListEventArgs e = new FtpDirListEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDirList, e);
					} else {
						OnDirList(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		[Description("This event is fired when a file finishes downloading or uploading.")]
		public event EventHandler<FtpEndTransferEventArgs> OnEndTransfer;
		/// <summary>
		/// direction is passed to handlers as a plain int, as in FireStartTransfer and
		/// FireTransfer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				FtpEndTransferEventArgs e = new FtpEndTransferEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._Direction = direction;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					} else {
						OnEndTransfer(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		[Description("Information about errors during data delivery.")]
		public event EventHandler<FtpErrorEventArgs> OnError;
		/// <summary>
		/// Unlike the other Fire methods, the catch block does not call ReportEventError, since
		/// that would call OnError again, the same handler that just failed. The wrapped error only
		/// goes to the session.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				FtpErrorEventArgs e = new FtpErrorEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					diagram.N(icex);
				}
			}
		}
	
		[Description("This event traces the commands sent to the server, and the respective replies.")]
		public event EventHandler<FtpPITrailEventArgs> OnPITrail;
		/// <summary>
		/// Receives one traced line per call with its direction as an int; the message text is
		/// passed through unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				FtpPITrailEventArgs e = new FtpPITrailEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._Direction = direction;
				e._Message = message;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnPITrail, e);
					} else {
						OnPITrail(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		[Description("Fired after the server presents its certificate to the client.")]
		public event EventHandler<FtpSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
		/// <summary>
		/// accept is an in/out array of which only index 0 is used, and it is touched only when a
		/// handler is attached, in which case it must hold at least one element. Its value is
		/// copied into the args before the handler runs. It is written back after the try block, so
		/// it is updated even when the handler throws. For example, accept[0] false and a handler
		/// that sets the accept flag to true leaves accept[0] true for the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				FtpSSLServerAuthenticationEventArgs e = new FtpSSLServerAuthenticationEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}

				accept[0] = e._Accept;
			}
		}
	
		[Description("Shows the progress of the secure connection.")]
		public event EventHandler<FtpSSLStatusEventArgs> OnSSLStatus;
		/// <summary>
		/// Carries only a message string; otherwise it follows the shared pattern.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				FtpSSLStatusEventArgs e = new FtpSSLStatusEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._Message = message;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else {
						OnSSLStatus(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		[Description("This event fires when a file starts downloading or uploading.")]
		public event EventHandler<FtpStartTransferEventArgs> OnStartTransfer;
		/// <summary>
		/// Carries only the direction int, like FireEndTransfer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				FtpStartTransferEventArgs e = new FtpStartTransferEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._Direction = direction;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					} else {
						OnStartTransfer(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		[Description("This event is fired during the file download or upload.")]
		public event EventHandler<FtpTransferEventArgs> OnTransfer;
		/// <summary>
		/// text is stored by reference, so handlers receive the caller's own byte array.
		/// bytesTransferred is a long, and percentDone is passed through as an int.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				FtpTransferEventArgs e = new FtpTransferEventArgs();

				e.Charset = ((alviVia.JY)diagram).j();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					} else {
						OnTransfer(this, e);
					}
				} catch (Exception ex) {
					alviVia.Jqo icex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(icex);
					diagram.N(icex);
				}
			}
		}
	
		#endregion
		
		/// <summary>
		/// Runs OnError directly on the current thread, not through InvokeThrough, and leaves
		/// Charset unset. ErrorCode and Description come from ce.n() and ce.S().
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce) {
			if (OnError != null) {
				FtpErrorEventArgs e = new FtpErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}

		#region Properties
		/// <summary>
		/// When null, handlers run on whichever thread calls the Fire method; when set, every Fire
		/// method posts to this context unless it is already the current one.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		/// <summary>
		/// Backing field read by every Fire method on each event.
		/// </summary>
		private SynchronizationContext invoker;

		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {

			// Because this functionality prevents the event handler from being called until execution has finished on the main thread,
			// and because the component's event functionality is tightly intertwined with the running of the timeout handling, it is 
			// considered too dangerous to allow the invoked event loop to iterate while we wait for the event to return.
			// Therefore, this polling-wait is used instead of a simple wait to allow the program to continue running on the main thread
			// while it is waiting for the invoked event to trigger.
			lock(syncObj) {
				// finished and handlerError are locals captured by the posted lambda. They are the
				// only channel between the posted handler and this waiting thread.
				bool finished = false;
				Exception handlerError = null;
				// DynamicInvoke wraps a handler's exception in TargetInvocationException, so the
				// lambda keeps the inner exception. Any exception of another type thrown in the
				// lambda is not caught there and is not reported back here.
				invoker.Post((obj) => {
							 try {
							 onEventDelegate.DynamicInvoke(this, onEventArgs);
							 } catch (System.Reflection.TargetInvocationException ex) {
							 handlerError = ex.InnerException;
							 } finally {
							 finished = true;
							 }
							 }, null);
				// The loop calls alviVia.Jq.I(syncObj, 10) on each pass until the posted lambda's
				// finally block sets finished.
				while (!finished) {
					alviVia.Jq.I(syncObj, 10);
				}
				// Throwing here hands the handler's exception to the calling Fire method, whose
				// catch block wraps and reports it.
				if (handlerError != null) throw handlerError;
			}
		}
		
		/// <summary>
		/// Goes straight to the session through the JY cast and setter T, with no Jqo translation,
		/// unlike the FTP properties.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			get { return ((alviVia.JY)diagram).k(); }
			set { diagram.T(value); }
		}
		
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("The property includes the user account needed to log in.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Account {
			// Pattern used by the FTP properties: one session accessor per direction, with
			// alviVia.Jqo rethrown as an IPWorksEDIFtpException built from it. Exceptions of any
			// other type pass through unchanged.
			get {
				try {
					return diagram.EH();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hT(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		/// <summary>
		/// Read-only; it reports the session's value from Ay on every read.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("FTP")]
		[Description("This shows whether the component is connected.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected {
			get {
				try {
					return diagram.Ay();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Each read builds a new DirEntryList around diagram.Oy(), so two reads give two wrapper
		/// objects; keep one reference while iterating.
		/// </summary>
		[Browsable(false)]
		[Category("FTP")]
		[Description("This is a collection of entries resulting in the last directory listing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DirEntryList DirList {
			get {
				try {
					return new DirEntryList(diagram.Oy(), true);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// null maps both ways: a null hP from the session gives a null Firewall, and setting null
		/// passes null to DK. Otherwise each read wraps the session value in a new Firewall, and
		/// writes pass value.Unwrap().
		/// </summary>
		[Browsable(true)]
		[Category("FTP")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		
		public Firewall Firewall {
			get {
				try {
					alviVia.hP _val = (diagram.tE());
					return  _val == null ? null : new Firewall(_val);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.DK(value == null ? null : value.Unwrap());
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}

		/// <summary>
		/// The designer writes Firewall into generated code only when the getter returns non-null.
		/// This reads the property, so a session Jqo surfaces here as IPWorksEDIFtpException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}
		
		/// <summary>
		/// Read-only status taken from the session's OO on each access.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("FTP")]
		[Description("The current status of the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Idle {
			get {
				try {
					return diagram.OO();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Read through the session's alviVia.Sz view; there is no setter.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("The last reply from the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string LastReply {
			get {
				try {
					return ((alviVia.Sz)diagram).S();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Read through the Sz view but written through QO, the setter the constructor uses to
		/// start it at an empty string.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("This is the path to a local file for download or upload. If the file exists, it is overwritten.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return ((alviVia.Sz)diagram).g();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.QO(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		/// <summary>
		/// Hidden from designer serialization, so a value set in the designer is not written into
		/// generated code.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return diagram.AQ();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.bK(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Starts false, through the constructor's hn call.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("FTP")]
		[Description("This indicates whether or not the component should overwrite files during transfer.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Overwrite {
			get {
				try {
					return diagram.ED();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hn(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Starts true, through the constructor's hj call.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(true)]
		[Category("FTP")]
		[Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Passive {
			get {
				try {
					return diagram.Ef();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hj(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Serialization visibility is Visible, so a password entered in the designer is written
		/// into generated code as a plain string.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("This is the password used to log in.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
				try {
					return diagram.EV();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hG(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Starts at an empty string through hd.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("This is the name of the remote file for uploading, downloading, and performing other operations.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteFile {
			get {
				try {
					return diagram.Ek();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hd(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		/// <summary>
		/// Starts at an empty string through by.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("This is the domain name or IP address of the FTP server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteHost {
			get {
				try {
					return diagram.AI();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.by(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		/// <summary>
		/// The constructor never sets this, so its starting value comes from the session;
		/// DefaultValue(21) only tells the designer what not to serialize.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(21)]
		[Category("FTP")]
		[Description("This is the port for the FTP service (default is 21).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int RemotePort {
			get {
				try {
					return diagram.tV();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.Dz(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Same null mapping as Firewall, using the session's No certificate type and
		/// Certificate.Unwrap() on writes.
		/// </summary>
		[Browsable(true)]
		[Category("FTP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					alviVia.No _val = (diagram.bZ());
					return  _val == null ? null : new Certificate(_val);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.bb(value == null ? null : value.Unwrap());
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}

		/// <summary>
		/// Serialized only when a certificate is set; the getter builds a new Certificate wrapper
		/// on every call.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return this.SSLAcceptServerCert != null;
		}
		
		/// <summary>
		/// Same wrapping as SSLAcceptServerCert, through session accessors As and bA.
		/// </summary>
		[Browsable(true)]
		[Category("FTP")]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					alviVia.No _val = (diagram.As());
					return  _val == null ? null : new Certificate(_val);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.bA(value == null ? null : value.Unwrap());
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return this.SSLCert != null;
		}
		
		/// <summary>
		/// Not set by the constructor; the value comes from the session until it is assigned.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("FTP")]
		[Description("Whether TLS/SSL is enabled.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SSLEnabled {
			get {
				try {
					return diagram.Fs();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.DD(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Cast between the enum and an int in both directions. An int outside the enum's named
		/// values is not checked here and reaches the session unchanged. The constructor starts it
		/// at 0.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(FtpSSLProviders.sslpAutomatic)]
		[Category("FTP")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FtpSSLProviders SSLProvider {
			get {
				try {
					return (FtpSSLProviders) diagram.Fz();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.Da((int) value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Read-only. A new wrapper is built from the session's Ab value on each read, or null when
		/// that value is null.
		/// </summary>
		[Browsable(true)]
		[Category("FTP")]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					alviVia.No _val = (diagram.Ab());
					return  _val == null ? null : new Certificate(_val);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}

		/// <summary>
		/// Always false, so the designer never writes this read-only certificate into generated
		/// code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}
		
		/// <summary>
		/// The constructor writes 3 through bc, the same setter used here.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(FtpSSLStartModes.sslNone)]
		[Category("FTP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FtpSSLStartModes SSLStartMode {
			get {
				try {
					return (FtpSSLStartModes) diagram.bp();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.bc((int) value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		/// <summary>
		/// Kept as a string rather than a number and passed to the session as given; no parsing or
		/// range check happens here.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("0")]
		[Category("FTP")]
		[Description("This is the byte index in RemoteFile and LocalFile from which to start a transmission.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StartByte {
			get {
				try {
					return diagram.Er();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hr(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Read through the alviVia.Md view of the session and written through cv; the constructor
		/// starts it at 60.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(60)]
		[Category("FTP")]
		[Description("A timeout for the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			get {
				try {
					return ((alviVia.Md)diagram).k();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.cv(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		/// <summary>
		/// Read-only here. The mode is changed with ChangeTransferMode, which takes an int rather
		/// than this enum.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(FtpTransferModes.tmDefault)]
		[Category("FTP")]
		[Description("This property includes the transfer mode (ASCII or binary). If the value is 0 (default), the initial server mode will be used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FtpTransferModes TransferMode {
			get {
				try {
					return (FtpTransferModes) diagram.EL();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		
		/// <summary>
		/// Starts at an empty string through hW.
		/// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("This property contains the user identifier to use to log in.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			get {
				try {
					return diagram.EM();
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
			set {
				try {
					diagram.hW(value);
				} catch(alviVia.Jqo e) { throw new IPWorksEDIFtpException(e); }
			}
		}
		#endregion	

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so
		/// cancellation reaches the caller unwrapped. For example, a Jqo whose inner exception is a
		/// TaskCanceledException throws that exception; a Jqo with no such link returns normally,
		/// and the caller wraps it.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}
		/// <summary>
		/// Token-free overloads like this one forward CancellationToken.None, so those calls cannot
		/// be cancelled through a token.
		/// </summary>
		public Task Abort() {
			return Abort(CancellationToken.None);
		}
		/// <summary>
		/// Its own AbortGuard means Abort never queues behind a running Download, Upload or any
		/// other operation; it waits only for an earlier Abort.
		/// </summary>
		public async Task Abort(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;
			bool abortHeld = false;

			// After disposal, the license check is skipped along with the semaphore.
			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			try {
				// If the token is cancelled while this call waits, WaitAsync throws an
				// OperationCanceledException-type exception. That exception is not a Jqo, so it
				// passes through uncaught, and abortHeld stays false so nothing is released.
				if (disposed == false) { await AbortGuard.WaitAsync(cancellationToken).ConfigureAwait(false); abortHeld = true; }

				// The token is handed to the session only after this method's guard is held, and
				// the session call g() is then awaited.
				diagram.n(cancellationToken);
				await diagram.g().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				// Cancellation inside the Jqo chain surfaces as TaskCanceledException; any other
				// Jqo is rethrown as IPWorksEDIFtpException.
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				// Runs on success, failure and cancellation alike, so the token from this call is
				// replaced with CancellationToken.None before the guard is released.
				diagram.n(CancellationToken.None);
				// Release runs only if this call took the guard. Releasing an untaken
				// SemaphoreSlim(1, 1) would throw SemaphoreFullException, and after disposal
				// Release would throw ObjectDisposedException.
				if (!disposed && abortHeld) AbortGuard.Release();
			}
		}
		public Task Append() {
			return Append(CancellationToken.None);
		}
		/// <summary>
		/// Same shape as Abort, with AppendGuard, awaiting the session's B().
		/// </summary>
		public async Task Append(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool appendHeld = false;
			try {
				if (disposed == false) { await AppendGuard.WaitAsync(cancellationToken).ConfigureAwait(false); appendHeld = true; }

				diagram.n(cancellationToken);
				await diagram.B().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && appendHeld) AppendGuard.Release();
			}
		}
		public Task ChangeRemotePath(string remotePath) {
			return ChangeRemotePath(remotePath, CancellationToken.None);
		}
		/// <summary>
		/// remotePath goes to the session's z() exactly as given; there is no null or empty check
		/// here.
		/// </summary>
		public async Task ChangeRemotePath(string remotePath, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool changeRemotePathHeld = false;
			try {
				if (disposed == false) { await ChangeRemotePathGuard.WaitAsync(cancellationToken).ConfigureAwait(false); changeRemotePathHeld = true; }

				diagram.n(cancellationToken);
				await diagram.z(remotePath).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && changeRemotePathHeld) ChangeRemotePathGuard.Release();
			}
		}
		public Task ChangeTransferMode(int transferMode) {
			return ChangeTransferMode(transferMode, CancellationToken.None);
		}
		/// <summary>
		/// Takes a plain int rather than FtpTransferModes, so any int reaches the session's cn().
		/// The new mode can be read back through TransferMode.
		/// </summary>
		public async Task ChangeTransferMode(int transferMode, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool changeTransferModeHeld = false;
			try {
				if (disposed == false) { await ChangeTransferModeGuard.WaitAsync(cancellationToken).ConfigureAwait(false); changeTransferModeHeld = true; }

				diagram.n(cancellationToken);
				await diagram.cn(transferMode).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && changeTransferModeHeld) ChangeTransferModeGuard.Release();
			}
		}
		public Task<bool> CheckFileExists() {
			return CheckFileExists(CancellationToken.None);
		}
		/// <summary>
		/// r is assigned only inside try. Every catch path rethrows, so reaching return r means i()
		/// completed and r holds its result.
		/// </summary>
		public async Task<bool> CheckFileExists(CancellationToken cancellationToken) {
			bool r; IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool checkFileExistsHeld = false;
			try {
				if (disposed == false) { await CheckFileExistsGuard.WaitAsync(cancellationToken).ConfigureAwait(false); checkFileExistsHeld = true; }

				diagram.n(cancellationToken);
				r = await diagram.i().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && checkFileExistsHeld) CheckFileExistsGuard.Release();
			}

			return r;
		}
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}
		/// <summary>
		/// Some keys are answered locally, one is handled before the session call, and everything
		/// else goes through the usual guarded session call to U(string).
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			string r; IPWorksEDIFtpException icex = null;
			// These are exact, case-sensitive matches. They return before the license check and
			// before ConfigGuard, so they work after disposal and while another Config call holds
			// the guard. "buildinfo" in lower case, for example, does not match and goes to the
			// session.
			if (configurationString == "NodeID")
				return alviVia.wB.a();
			if (configurationString == "BuildInfo")
				return "22.0.8797";
			if (configurationString == "MajorVersion")
				return "22";
			// The license text comes from alviVia.M.W using the stored runtime key.
			if (configurationString == "LicenseInfo")
				return alviVia.M.W(17, typeof(Ftp), this.rtk, "");

			// TrimStart with an empty array strips leading white space, and the prefix test
			// ignores case under the current culture. For example, "  usefipscompliantapi=true"
			// matches: '=' is found at an index above 0, so alviVia.M.N runs with the key and the
			// string still goes on to the session. "UseFIPSCompliantAPI" alone has no '=', IndexOf
			// returns -1, and only the session call happens. A null string skips every local check
			// and is passed on to U.
			if (configurationString != null && configurationString.TrimStart(Array.Empty<char>()).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				alviVia.M.N(this.rtk);
			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool configHeld = false;
			try {
				if (disposed == false) { await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(false); configHeld = true; }

				((alviVia.JY)diagram).n(cancellationToken);
				// The session returns the configuration result as a string; it becomes this task's
				// result only if no exception was thrown.
				r = await diagram.U(configurationString).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				((alviVia.JY)diagram).n(CancellationToken.None);
				if (!disposed && configHeld) ConfigGuard.Release();
			}

			return r;
		}
		public Task Connect() {
			return Connect(CancellationToken.None);
		}
		/// <summary>
		/// Guarded only by ConnectGuard and awaiting AA(); other operations are not held off by
		/// this guard while a connection attempt is running.
		/// </summary>
		public async Task Connect(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool connectHeld = false;
			try {
				if (disposed == false) { await ConnectGuard.WaitAsync(cancellationToken).ConfigureAwait(false); connectHeld = true; }

				diagram.n(cancellationToken);
				await diagram.AA().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && connectHeld) ConnectGuard.Release();
			}
		}
		public Task DeleteFile(string fileName) {
			return DeleteFile(fileName, CancellationToken.None);
		}
		/// <summary>
		/// fileName goes to the session's ci() without any check here.
		/// </summary>
		public async Task DeleteFile(string fileName, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool deleteFileHeld = false;
			try {
				if (disposed == false) { await DeleteFileGuard.WaitAsync(cancellationToken).ConfigureAwait(false); deleteFileHeld = true; }

				diagram.n(cancellationToken);
				await diagram.ci(fileName).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && deleteFileHeld) DeleteFileGuard.Release();
			}
		}
		public Task Disconnect() {
			return Disconnect(CancellationToken.None);
		}
		/// <summary>
		/// Awaits AW() under DisconnectGuard; a transfer running under its own guard does not block
		/// this call.
		/// </summary>
		public async Task Disconnect(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool disconnectHeld = false;
			try {
				if (disposed == false) { await DisconnectGuard.WaitAsync(cancellationToken).ConfigureAwait(false); disconnectHeld = true; }

				diagram.n(cancellationToken);
				await diagram.AW().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && disconnectHeld) DisconnectGuard.Release();
			}
		}
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}
		/// <summary>
		/// Awaits the session's m() under DoEventsGuard, with the same token handling as the other
		/// operations.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool doEventsHeld = false;
			try {
				if (disposed == false) { await DoEventsGuard.WaitAsync(cancellationToken).ConfigureAwait(false); doEventsHeld = true; }

				diagram.n(cancellationToken);
				await diagram.m().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && doEventsHeld) DoEventsGuard.Release();
			}
		}
		public Task Download() {
			return Download(CancellationToken.None);
		}
		/// <summary>
		/// Awaits X() under DownloadGuard. A destination stream set with SetDownloadStream is
		/// passed to the session separately, under another guard.
		/// </summary>
		public async Task Download(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool downloadHeld = false;
			try {
				if (disposed == false) { await DownloadGuard.WaitAsync(cancellationToken).ConfigureAwait(false); downloadHeld = true; }

				diagram.n(cancellationToken);
				await diagram.X().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && downloadHeld) DownloadGuard.Release();
			}
		}
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}
		/// <summary>
		/// Like Abort, it has its own guard, so it can run while another operation holds a
		/// different guard.
		/// </summary>
		public async Task Interrupt(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool interruptHeld = false;
			try {
				if (disposed == false) { await InterruptGuard.WaitAsync(cancellationToken).ConfigureAwait(false); interruptHeld = true; }

				diagram.n(cancellationToken);
				await diagram.bv().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && interruptHeld) InterruptGuard.Release();
			}
		}
		public Task ListDirectory() {
			return ListDirectory(CancellationToken.None);
		}
		/// <summary>
		/// Awaits L(); entries reach callers through FireDirList and the DirList property.
		/// </summary>
		public async Task ListDirectory(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool listDirectoryHeld = false;
			try {
				if (disposed == false) { await ListDirectoryGuard.WaitAsync(cancellationToken).ConfigureAwait(false); listDirectoryHeld = true; }

				diagram.n(cancellationToken);
				await diagram.L().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && listDirectoryHeld) ListDirectoryGuard.Release();
			}
		}
		public Task ListDirectoryLong() {
			return ListDirectoryLong(CancellationToken.None);
		}
		/// <summary>
		/// Awaits the session's parameterless n(), which is a different overload from the
		/// n(CancellationToken) calls around it.
		/// </summary>
		public async Task ListDirectoryLong(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool listDirectoryLongHeld = false;
			try {
				if (disposed == false) { await ListDirectoryLongGuard.WaitAsync(cancellationToken).ConfigureAwait(false); listDirectoryLongHeld = true; }

				diagram.n(cancellationToken);
				await diagram.n().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && listDirectoryLongHeld) ListDirectoryLongGuard.Release();
			}
		}
		public Task Logoff() {
			return Logoff(CancellationToken.None);
		}
		/// <summary>
		/// Awaits q() under LogoffGuard.
		/// </summary>
		public async Task Logoff(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool logoffHeld = false;
			try {
				if (disposed == false) { await LogoffGuard.WaitAsync(cancellationToken).ConfigureAwait(false); logoffHeld = true; }

				diagram.n(cancellationToken);
				await diagram.q().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && logoffHeld) LogoffGuard.Release();
			}
		}
		public Task Logon() {
			return Logon(CancellationToken.None);
		}
		/// <summary>
		/// Awaits EW() under LogonGuard. User, Password and Account are not passed here; they are
		/// set beforehand through the properties.
		/// </summary>
		public async Task Logon(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool logonHeld = false;
			try {
				if (disposed == false) { await LogonGuard.WaitAsync(cancellationToken).ConfigureAwait(false); logonHeld = true; }

				diagram.n(cancellationToken);
				await diagram.EW().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && logonHeld) LogonGuard.Release();
			}
		}
		public Task MakeDirectory(string newDir) {
			return MakeDirectory(newDir, CancellationToken.None);
		}
		/// <summary>
		/// newDir goes to cE() as given.
		/// </summary>
		public async Task MakeDirectory(string newDir, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool makeDirectoryHeld = false;
			try {
				if (disposed == false) { await MakeDirectoryGuard.WaitAsync(cancellationToken).ConfigureAwait(false); makeDirectoryHeld = true; }

				diagram.n(cancellationToken);
				await diagram.cE(newDir).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && makeDirectoryHeld) MakeDirectoryGuard.Release();
			}
		}
		public Task<long> QueryFileSize() {
			return QueryFileSize(CancellationToken.None);
		}
		/// <summary>
		/// The size comes back as a long from H(), so values above int range are kept intact.
		/// </summary>
		public async Task<long> QueryFileSize(CancellationToken cancellationToken) {
			long r; IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool queryFileSizeHeld = false;
			try {
				if (disposed == false) { await QueryFileSizeGuard.WaitAsync(cancellationToken).ConfigureAwait(false); queryFileSizeHeld = true; }

				diagram.n(cancellationToken);
				r = await diagram.H().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && queryFileSizeHeld) QueryFileSizeGuard.Release();
			}

			return r;
		}
		public Task<string> QueryFileTime() {
			return QueryFileTime(CancellationToken.None);
		}
		/// <summary>
		/// The time is returned as the session's string from k(); nothing here parses it into a
		/// DateTime.
		/// </summary>
		public async Task<string> QueryFileTime(CancellationToken cancellationToken) {
			string r; IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool queryFileTimeHeld = false;
			try {
				if (disposed == false) { await QueryFileTimeGuard.WaitAsync(cancellationToken).ConfigureAwait(false); queryFileTimeHeld = true; }

				diagram.n(cancellationToken);
				r = await diagram.k().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && queryFileTimeHeld) QueryFileTimeGuard.Release();
			}

			return r;
		}
		public Task<string> QueryRemotePath() {
			return QueryRemotePath(CancellationToken.None);
		}
		/// <summary>
		/// Returns the session's V() string unchanged.
		/// </summary>
		public async Task<string> QueryRemotePath(CancellationToken cancellationToken) {
			string r; IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool queryRemotePathHeld = false;
			try {
				if (disposed == false) { await QueryRemotePathGuard.WaitAsync(cancellationToken).ConfigureAwait(false); queryRemotePathHeld = true; }

				diagram.n(cancellationToken);
				r = await diagram.V().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && queryRemotePathHeld) QueryRemotePathGuard.Release();
			}

			return r;
		}
		public Task RemoveDirectory(string dirName) {
			return RemoveDirectory(dirName, CancellationToken.None);
		}
		/// <summary>
		/// dirName goes to cS() as given.
		/// </summary>
		public async Task RemoveDirectory(string dirName, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool removeDirectoryHeld = false;
			try {
				if (disposed == false) { await RemoveDirectoryGuard.WaitAsync(cancellationToken).ConfigureAwait(false); removeDirectoryHeld = true; }

				diagram.n(cancellationToken);
				await diagram.cS(dirName).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && removeDirectoryHeld) RemoveDirectoryGuard.Release();
			}
		}
		public Task RenameFile(string newName) {
			return RenameFile(newName, CancellationToken.None);
		}
		/// <summary>
		/// Only the new name is a parameter; no source name is passed to cj() here.
		/// </summary>
		public async Task RenameFile(string newName, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool renameFileHeld = false;
			try {
				if (disposed == false) { await RenameFileGuard.WaitAsync(cancellationToken).ConfigureAwait(false); renameFileHeld = true; }

				diagram.n(cancellationToken);
				await diagram.cj(newName).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && renameFileHeld) RenameFileGuard.Release();
			}
		}
		public Task Reset() {
			return Reset(CancellationToken.None);
		}
		/// <summary>
		/// Awaits the parameterless U(), a different overload from the U(string) that Config uses.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool resetHeld = false;
			try {
				if (disposed == false) { await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false); resetHeld = true; }

				diagram.n(cancellationToken);
				await diagram.U().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && resetHeld) ResetGuard.Release();
			}
		}
		public Task SendCommand(string command) {
			return SendCommand(command, CancellationToken.None);
		}
		/// <summary>
		/// command goes to cz() unchanged, with no formatting or validation in this wrapper.
		/// </summary>
		public async Task SendCommand(string command, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool sendCommandHeld = false;
			try {
				if (disposed == false) { await SendCommandGuard.WaitAsync(cancellationToken).ConfigureAwait(false); sendCommandHeld = true; }

				diagram.n(cancellationToken);
				await diagram.cz(command).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && sendCommandHeld) SendCommandGuard.Release();
			}
		}
		public Task SetDownloadStream(Stream downloadStream) {
			return SetDownloadStream(downloadStream, CancellationToken.None);
		}
		/// <summary>
		/// The Stream is cast to alviVia.JaJ before the session call. A stream that cannot be
		/// converted raises an exception outside the Jqo handler, so it reaches the caller
		/// unwrapped.
		/// </summary>
		public async Task SetDownloadStream(Stream downloadStream, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool setDownloadStreamHeld = false;
			try {
				if (disposed == false) { await SetDownloadStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); setDownloadStreamHeld = true; }

				diagram.n(cancellationToken);
				await diagram.cM((alviVia.JaJ)downloadStream).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && setDownloadStreamHeld) SetDownloadStreamGuard.Release();
			}
		}
		public Task SetUploadStream(Stream uploadStream) {
			return SetUploadStream(uploadStream, CancellationToken.None);
		}
		/// <summary>
		/// Same cast and handling as SetDownloadStream, passing the stream to ca().
		/// </summary>
		public async Task SetUploadStream(Stream uploadStream, CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool setUploadStreamHeld = false;
			try {
				if (disposed == false) { await SetUploadStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); setUploadStreamHeld = true; }

				diagram.n(cancellationToken);
				await diagram.ca((alviVia.JaJ)uploadStream).ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && setUploadStreamHeld) SetUploadStreamGuard.Release();
			}
		}
		public Task StoreUnique() {
			return StoreUnique(CancellationToken.None);
		}
		/// <summary>
		/// Awaits EE() under StoreUniqueGuard.
		/// </summary>
		public async Task StoreUnique(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool storeUniqueHeld = false;
			try {
				if (disposed == false) { await StoreUniqueGuard.WaitAsync(cancellationToken).ConfigureAwait(false); storeUniqueHeld = true; }

				diagram.n(cancellationToken);
				await diagram.EE().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && storeUniqueHeld) StoreUniqueGuard.Release();
			}
		}
		public Task Upload() {
			return Upload(CancellationToken.None);
		}
		/// <summary>
		/// Awaits EO() under UploadGuard; this is the last operation that follows the shared
		/// guard-and-token pattern.
		/// </summary>
		public async Task Upload(CancellationToken cancellationToken) {
			IPWorksEDIFtpException icex = null;

			if (!disposed) {
				RTKCheck();
			}

			// NOTE: We can't throw an exception here, because it might skip the lock.
			bool uploadHeld = false;
			try {
				if (disposed == false) { await UploadGuard.WaitAsync(cancellationToken).ConfigureAwait(false); uploadHeld = true; }

				diagram.n(cancellationToken);
				await diagram.EO().ConfigureAwait(false);
			} catch (alviVia.Jqo e) {
				CheckCancelException(e);

				icex = new IPWorksEDIFtpException(e);

				throw icex;
			} finally {
				diagram.n(CancellationToken.None);
				if (!disposed && uploadHeld) UploadGuard.Release();
			}
		}
	
		/// <summary>
		/// rtkPass is set only after alviVia.M.k returns normally. If that call throws, the flag
		/// stays false and the next operation runs the check again.
		/// </summary>
		private void RTKCheck() {
			if (!rtkPass) {
				alviVia.M.k(17, typeof(nsoftware.async.IPWorksEDI.Ftp), rtk);
				rtkPass = true;
			}
		}

		/// <summary>
		/// The getter returns a non-empty stored key as it is. Otherwise it tries alviVia.M.G once,
		/// ignores any exception, and returns "" rather than null. The setter ignores null and "":
		/// for example, after setting "" the old key remains. Setting "-" first stores "-", since
		/// its length is 1, and then clears the key to null.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Category("FTP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int _l = 0;
					rtk = alviVia.M.G(17, typeof(Ftp), ref _l);
				} catch(Exception) {
				}
				return rtk ?? "";
			}
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// The getter returns fixed text and the setter discards its value, so the property only
		/// serves as a designer entry point for its editor.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[Editor("nsoftware.async.IPWorksEDI.AboutFtpTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}
		
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's default branch;
		/// MyDispose disposes it and clears it.
		/// </summary>
		private License lob;
		
	}
}
