using nsoftware.IPWorksEDI;
using alviVia;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.Design;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// A designer opens OnTransfer by default. LicenseManager.Validate in the constructor's last
	/// two licensing branches looks up the provider named here.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(As1receiverExtraValues))]
	public class As1receiver : Component, alviVia.Jdw, alviVia.ae {

		/// <summary>
		/// The engine behind every property and method. If its constructor throws a Jqo, the outer
		/// constructor swallows it and this stays null.
		/// </summary>
		private alviVia.AsyncAs1ReceiverEngine obj = null;
		/// <summary>
		/// The same object is handed to the engine. InvokeEvent also locks it while a handler runs
		/// on another context.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// The runtime key. It is set by the constructor, the RuntimeLicense setter, or lazily by
		/// the RuntimeLicense getter. RTKCheck and the "LicenseInfo" Config query read it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Only the final constructor branch stores a License here. MyDispose disposes it and
		/// clears it.
		/// </summary>
		private License lob;
		/// <summary>
		/// The SynchronizationContext the event handlers are marshalled to. It stays null unless
		/// InvokeThrough is set, and then handlers run on whatever thread fires the event.
		/// </summary>
		private SynchronizationContext invoker = null;
		static private object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase's result. Any exception
		/// thrown while doing so is turned into null.
		/// </summary>
		static private object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
		static private object GetHttpContextBase() { return null; }
		/// <summary>
		/// Becomes true the first time Dispose runs. The async methods test it before touching
		/// their semaphores, because a SemaphoreSlim throws ObjectDisposedException once disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Once true, RTKCheck skips the check for the rest of the instance's life.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so
		/// cancellation reaches the caller as-is rather than wrapped. For example, a Jqo whose
		/// inner exception is a TaskCanceledException ends with that inner exception thrown. When
		/// the chain has none, the method returns and the caller wraps the Jqo.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is TaskCanceledException) throw e;
				e = e.InnerException;
			}
		}
		/// <summary>
		/// Passes no container and no runtime key, so licensing falls through to the LicenseManager
		/// branches.
		/// </summary>
		public As1receiver() : this(null, null) { }

		/// <summary>
		/// Supplying a key makes the constructor run RTKCheck at once, unless JY.F() already allows
		/// use.
		/// </summary>
		public As1receiver(string rtk) : this(null, rtk) { }

		/// <summary>
		/// The container form is used by designers, so that disposing the container disposes this
		/// component too.
		/// </summary>
		public As1receiver(IContainer container) : this(container, null) { }

		/// <summary>
		/// There is one guard per async method, each with an initial and maximum count of 1. Two
		/// overlapping Config calls therefore run one after the other, while Config and Connect are
		/// not held back by each other's guard.
		/// </summary>
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim CreateMDNReceiptGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DeleteMessageGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ParseRequestGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ProcessQueueGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ProcessRequestGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim QueueGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ReadRequestGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SelectMailMessageGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendResponseGuard = new SemaphoreSlim(1, 1);


		/// <summary>
		/// Work proceeds in a fixed order: join the container, build the engine, seed its defaults,
		/// then choose one licensing path.
		/// </summary>
		public As1receiver(IContainer container, string rtk) {			
			// Adding to the container lets the container's Dispose call this component's Dispose.
			if (container != null) container.Add(this);
			try {
				syncObj = new object();
				// The engine receives this component and the shared lock object, so it must be
				// created before anything that reads obj, including every Fire method's Charset
				// lookup.
				obj = new alviVia.AsyncAs1ReceiverEngine(this, syncObj);
				obj.E("IPWorksEDI");
				((alviVia.JY)obj).C("8797");
				// The seeds match the property setters: Y is From, F is LogDirectory, UI is
				// MailServer, j is Password, xT is the request bytes, xv is RequestHeadersString,
				// w is SendTo, k is SSLProvider, Ub is SSLStartMode and L is User.
				obj.Y("");
				obj.F("");
				obj.UI("");
				obj.j("");
				obj.xT(new byte[0]);
				obj.xv("");
				obj.w("");
				obj.k(0);
				// SSLStartMode's setter receives 3 here, and SSLProvider's receives 0 on the line
				// above.
				obj.Ub(3);
				obj.L("");
			} catch (Jqo) {
			}
			// Only the first matching branch runs. A true JY.F() marks the check as passed with no
			// key at all. An explicit key is checked immediately. The context-swapping branch
			// ignores validation errors, and the last branch keeps the License that Validate
			// returns.
			if (JY.F()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so swapping it is serialized on
				// the LicenseManager type. The finally block restores the previous context even
				// when Validate throws.
				lock (typeof(LicenseManager)) {
					LicenseContext context = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new alviVia.e();
						// LockContext stops other code from replacing the temporary context while
						// Validate runs. UnlockContext must later receive the same
						// licenseManagerLock object.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(As1receiver), this);
					} catch(Exception) {
					} finally {		
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = context;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no license can be granted.
				// That exception is not caught here, so construction fails in that case.
				lob = LicenseManager.Validate(typeof(As1receiver), this);
			}
		}

		[Editor("nsoftware.async.IPWorksEDI.AboutAs1receiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About {
			// A fixed string is returned, and the setter ignores any value, so designers can show
			// and round-trip the property without effect.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("AS1Receiver")]
		public string RuntimeLicense {
			// A non-empty cached key is returned at once. Otherwise M.G is asked for one and the
			// result is cached. Any exception is swallowed, and null becomes "", so this getter
			// never returns null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int rtkl = 0;
					rtk = alviVia.M.G(96, typeof(As1receiver),ref rtkl);
				} catch (Exception) {
				}
				return rtk != null ? rtk : "";
			}
			// A null or empty value is ignored and leaves the old key. The value "-" is first
			// stored and then cleared to null, so the next getter call asks M.G again.
			set { if (value != null && value.Length > 0) this.rtk = value; if (value == "-") rtk = null; }
		}

		/// <summary>
		/// The check repeats on each public method call until one call of M.k returns normally. If
		/// M.k throws, rtk_pass stays false and the exception leaves through the calling method.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.M.k(96,typeof(As1receiver), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Runs on every Dispose call. lob is nulled so it is disposed once, but obj is not nulled,
		/// so obj.Dispose is called again on each repeated Dispose.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The disposed flag makes the semaphores get disposed only once. base.Dispose sits in a
		/// finally block so it runs even if disposing the engine or the License throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try { 
				MyDispose(); 
				if (!disposed) { 
					disposed = true; 
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					CreateMDNReceiptGuard.Dispose();
					DeleteMessageGuard.Dispose();
					DisconnectGuard.Dispose();
					ParseRequestGuard.Dispose();
					ProcessQueueGuard.Dispose();
					ProcessRequestGuard.Dispose();
					QueueGuard.Dispose();
					ReadRequestGuard.Dispose();
					ResetGuard.Dispose();
					SelectMailMessageGuard.Dispose();
					SendResponseGuard.Dispose();
				} 
			} finally { base.Dispose(disposing); }
		}



		[Description("This event is fired to indicate changes in the connection state.")]
		public event EventHandler<As1receiverConnectionStatusEventArgs> OnConnectionStatus;

		/// <summary>
		/// This is the common dispatch for all the Fire methods. Nothing is built when there are no
		/// subscribers. With no InvokeThrough context, or when already on that context, handlers
		/// run inline; otherwise InvokeEvent marshals them and blocks until they finish.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				As1receiverConnectionStatusEventArgs e = new As1receiverConnectionStatusEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null) {
						// Calling InvokeEvent from the very context it posts to would leave the
						// posted handler queued behind the waiting caller. The handler is
						// therefore called directly in that case.
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnConnectionStatus, e);
						} else {
							OnConnectionStatus(this, e);
						}
					} else {
						OnConnectionStatus(this, e);
					}
				} catch (Exception exc) {
					// The -1 code and the message prefix identify a handler failure.
					// ReportEventError turns it into an OnError call, and obj.N passes it to the
					// engine.
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Fired when the message text completes transferring.")]
		public event EventHandler<As1receiverEndTransferEventArgs> OnEndTransfer;

		/// <summary>
		/// Carries nothing but the engine's charset. The handler only learns that the transfer has
		/// ended.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer() {
			if (OnEndTransfer != null) {
				As1receiverEndTransferEventArgs e = new As1receiverEndTransferEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnEndTransfer, e);
						} else {
							OnEndTransfer(this, e);
						}
					} else {
						OnEndTransfer(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the EndTransfer event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Information about errors during data delivery.")]
		public event EventHandler<As1receiverErrorEventArgs> OnError;

		/// <summary>
		/// A failure inside an OnError handler is not routed through ReportEventError, which would
		/// call the same OnError handlers again. It goes only to obj.N.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				As1receiverErrorEventArgs e = new As1receiverErrorEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnError, e);
						} else {
							OnError(this, e);
						}
					} else {
						OnError(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
					obj.N(___ce);
				}
			}
		}

		[Description("This event is fired for every message header being retrieved.")]
		public event EventHandler<As1receiverHeaderEventArgs> OnHeader;

		/// <summary>
		/// Raised once for each field and value pair the engine reports. Each call builds its own
		/// argument object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				As1receiverHeaderEventArgs e = new As1receiverHeaderEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnHeader, e);
						} else {
							OnHeader(this, e);
						}
					} else {
						OnHeader(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the Header event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Fired with log information while processing a message.")]
		public event EventHandler<As1receiverLogEventArgs> OnLog;

		/// <summary>
		/// The log body is passed on as raw bytes in _LogMessageB, with Charset set beside it for
		/// the event arguments to use.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage) {
			if (OnLog != null) {
				As1receiverLogEventArgs e = new As1receiverLogEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._LogType = logType;
				e._LogMessageB = logMessage;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnLog, e);
						} else {
							OnLog(this, e);
						}
					} else {
						OnLog(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event EventHandler<As1receiverPITrailEventArgs> OnPITrail;

		/// <summary>
		/// direction and message are copied unchanged from the engine's call.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				As1receiverPITrailEventArgs e = new As1receiverPITrailEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Direction = direction;
				e._Message = message;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnPITrail, e);
						} else {
							OnPITrail(this, e);
						}
					} else {
						OnPITrail(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the PITrail event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("This event is fired during verification of the signed message.")]
		public event EventHandler<As1receiverSignerCertInfoEventArgs> OnSignerCertInfo;

		/// <summary>
		/// The certificate is handed over as the encoded bytes in _CertEncodedB, together with the
		/// issuer, serial number and subject key identifier strings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
			if (OnSignerCertInfo != null) {
				As1receiverSignerCertInfoEventArgs e = new As1receiverSignerCertInfoEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnSignerCertInfo, e);
						} else {
							OnSignerCertInfo(this, e);
						}
					} else {
						OnSignerCertInfo(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event EventHandler<As1receiverSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		/// <summary>
		/// accept is an in/out cell. Its first element seeds e.Accept and receives the handler's
		/// decision, so it must have at least one element even when no one subscribes, since
		/// accept[0] is read before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				As1receiverSSLServerAuthenticationEventArgs e = new As1receiverSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnSSLServerAuthentication, e);
						} else {
							OnSSLServerAuthentication(this, e);
						}
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
				// The copy-back runs after the catch, so a decision a handler set before throwing
				// is still returned. For example, the engine passes {false}, the handler sets
				// Accept to true, and accept[0] reads true afterwards.
				accept[0] = e._Accept;
			}
		}

		[Description("Shows the progress of the secure connection.")]
		public event EventHandler<As1receiverSSLStatusEventArgs> OnSSLStatus;

		/// <summary>
		/// Each progress message from the engine is relayed once, through the same dispatch as the
		/// other events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				As1receiverSSLStatusEventArgs e = new As1receiverSSLStatusEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Message = message;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnSSLStatus, e);
						} else {
							OnSSLStatus(this, e);
						}
					} else {
						OnSSLStatus(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the SSLStatus event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Fired when the message text starts transferring (on either a send or receive).")]
		public event EventHandler<As1receiverStartTransferEventArgs> OnStartTransfer;

		/// <summary>
		/// Like FireEndTransfer, this carries only Charset and marks the start of the message text
		/// transfer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer() {
			if (OnStartTransfer != null) {
				As1receiverStartTransferEventArgs e = new As1receiverStartTransferEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnStartTransfer, e);
						} else {
							OnStartTransfer(this, e);
						}
					} else {
						OnStartTransfer(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the StartTransfer event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		[Description("Fired while the message text gets transferred to or from MailServer .")]
		public event EventHandler<As1receiverTransferEventArgs> OnTransfer;

		/// <summary>
		/// bytesTransferred is whatever the engine passes. This method does not add it up.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(long bytesTransferred) {
			if (OnTransfer != null) {
				As1receiverTransferEventArgs e = new As1receiverTransferEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._BytesTransferred = bytesTransferred;
				try {
					if (invoker != null) {
						if (!object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
							InvokeEvent(OnTransfer, e);
						} else {
							OnTransfer(this, e);
						}
					} else {
						OnTransfer(this, e);
					}
				} catch (Exception exc) {
					Jqo ___ce = new Jqo(exc, -1, "An unhandled error occurred in the Transfer event handler: " + exc.Message);
					ReportEventError(___ce);
					obj.N(___ce);
				}
			}
		}

		/// <summary>
		/// Calls OnError directly on the current thread, bypassing InvokeThrough, and sets no
		/// Charset. If an OnError handler throws here, the exception leaves the calling Fire
		/// method's catch block before obj.N runs.
		/// </summary>
		private void ReportEventError(Jqo ce) {
			if (OnError != null) {
				As1receiverErrorEventArgs e = new As1receiverErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
		// Setting this to null brings back inline dispatch on the firing thread. A context that
		// never runs posted work would keep InvokeEvent waiting.
		get { return invoker; }
		set { invoker = value; }
		}

		/* This method supports the InvokeOnMainThread functionality 
		by invoking event methods synchronously.*/
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// Post only queues the delegate, so the polling loop is what makes the call
			// synchronous. The handler's exception is carried back and rethrown on the firing
			// thread, where the Fire method's catch wraps it.
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post((obj) => {
					try {
						// DynamicInvoke wraps handler exceptions in TargetInvocationException.
						// Unwrapping InnerException keeps the handler's own exception for the Fire
						// method's message.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						// The flag is set in a finally block so the waiting loop ends even when
						// the handler throws. The exception itself is rethrown after this loop.
						finished = true;
					}
				}, null);
				// The loop repeats Jq.I(syncObj, 10) until the posted delegate's finally block
				// sets finished.
				while (!finished) {
					Jq.I(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
		// The value is read from and stored in the engine. This component keeps no copy.
		get { return ((alviVia.JY)obj).k(); }
		set { obj.T(value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Collection of files attached to the current message.")]
		[Category("AS1Receiver")]
		public EDIAttachmentList Attachments { 
			get {
				try {
					// Each read builds a new EDIAttachmentList over the engine's current data, so
					// keep one reference rather than reading the property again inside a loop.
					return new EDIAttachmentList(obj.oo(), true);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The decryption and receipt signing certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS1Receiver")]
		public Certificate Certificate {
			get {
				try {
					// A null engine value maps to a null Certificate. The setter passes null
					// through and otherwise hands the engine the unwrapped object.
					alviVia.No ret = obj.j();
					return (ret == null) ? null : new Certificate(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.B(value == null ? null : value.Unwrap());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		/// <summary>
		/// The designer writes this property into generated code only when a certificate is set.
		/// Reading it goes through the getter and can throw the wrapped exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() { return (Certificate == null ? false : true); }

		[Browsable(true)]
		[DefaultValue(As1receiverCompressionFormats.cfNone)]
		[Description("The compression format used on the incoming message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public As1receiverCompressionFormats CompressionFormat {
			get {
				try {
					// The engine's integer is cast straight to the enum. An integer with no named
					// member stays an unnamed enum value.
					return (As1receiverCompressionFormats)(obj.g());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[Browsable(false)]
		[DefaultValue(false)]
		[Description("This shows whether the component is connected.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS1Receiver")]
		public bool Connected {
			get {
				try {
					return obj.GJ();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The EDI data sent in Request .")]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public EDIData EDIData {
			get {
				try {
					alviVia.Jex ret = ((alviVia.AsyncAs2ReceiverEngine)obj).n();
					return (ret == null) ? null : new EDIData(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEDIData() { return false; }

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		[Category("AS1Receiver")]
		public Firewall Firewall {
			get {
				try {
					// Firewall settings follow the Certificate pattern: null maps to null both
					// ways, and otherwise the wrapper is built or unwrapped.
					alviVia.hP ret = obj.Gh();
					return (ret == null) ? null : new Firewall(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.UU(value == null ? null : value.Unwrap());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return (Firewall == null ? false : true); }

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The sender of the original message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public string From {
			get {
				try {
					return obj.D();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.Y(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS1Receiver")]
		public string LocalHost {
			get {
				try {
					return obj.Ir();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.Iv(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The path to a directory for logging.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public string LogDirectory {
			get {
				try {
					return obj.YU();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.F(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[Browsable(true)]
		[DefaultValue("")]
		[Description("The log file written.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string LogFile {
			get {
				try {
					return obj.Yo();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The value of the Cc header of the mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageCc {
			get {
				try {
					return obj.i();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue(0)]
		[Description("The number of messages waiting in the mailbox.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public int MailMessageCount {
			get {
				try {
					return obj.n();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The message date for the currently selected message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageDate {
			get {
				try {
					return obj.R();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The sender of the mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageFrom {
			get {
				try {
					return obj.V();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The message headers for the currently selected message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageHeaders {
			get {
				try {
					return obj.u();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(false)]
		[DefaultValue(0)]
		[Description("The message number on the incoming mail server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS1Receiver")]
		public int MailMessageNumber {
			get {
				try {
					// This number picks the message that DeleteMessage and SelectMailMessage act
					// on, so set it before calling them.
					return obj.z();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.M(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The value of the ReplyTo header of the mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageReplyTo {
			get {
				try {
					return obj.GM();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The subject of the mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageSubject {
			get {
				try {
					return obj.Gw();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The text of the mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageText {
			get {
				try {
					return obj.GB();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The recipient of the mail message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MailMessageTo {
			get {
				try {
					return obj.GD();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The address of your mail server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public string MailServer {
			get {
				try {
					return obj.Gn();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.UI(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[Description("The MDN-based receipt generated by the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS1Receiver")]
		public MDNReceipt MDNReceipt {
			get {
				try {
					// The MDNReceipt wrapper is rebuilt on each read. The setter unwraps the value
					// and hands it to the engine.
					alviVia.JBu ret = obj.Yp();
					return (ret == null) ? null : new MDNReceipt(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.xi(value == null ? null : value.Unwrap());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMDNReceipt() { return (MDNReceipt == null ? false : true); }

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The recipient for the Message Disposition Notification (MDN).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MDNTo {
			get {
				try {
					return obj.YL();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The message ID of the incoming message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public string MessageId {
			get {
				try {
					return obj.Yk();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The password for your incoming mail server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public string Password {
			get {
				try {
					return obj.Gi();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.j(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(false)]
		[Description("The AS1 request to be processed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS1Receiver")]
		public byte[] RequestB {
			get {
				try {
					return obj.Yd();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					// The setter stores a clone, so later edits to the caller's array do not reach
					// the engine. The getter returns whatever array the engine's Yd gives.
					obj.xT(value == null ? null : ((byte[])value.Clone()));
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}


		[Browsable(true)]
		[DefaultValue("")]
		[Description("The AS1 request to be processed.")]
		[Category("AS1Receiver")]
		public string Request {
			get {
				try {
					// Request and RequestB share one byte buffer. Setting Request encodes the text
					// with the engine's current charset through Joz.j, and reading Request decodes
					// the buffer with Joz.Y, so changing the charset between a write and a read
					// changes the text returned.
					return Joz.Y(obj.Yd(), ((alviVia.JY)obj).j());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.xT(Joz.j(value, ((alviVia.JY)obj).j()));
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		public void SetRequest(byte[] value, int offset, int length) {
			try {
				// value, offset and length are handed to JqY.S, and its result replaces the stored
				// request bytes read by Request and RequestB.
				obj.xT(JqY.S(value, offset, length));
			} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
		}


		[Browsable(true)]
		[Description("The headers in the AS1 request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS1Receiver")]
		public HeaderList RequestHeaders { 
			get {
				try {
					// Like Attachments, each read wraps the engine's current header data in a new
					// HeaderList.
					return new HeaderList(obj.Yg(), false);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The headers in the AS1 request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public string RequestHeadersString {
			get {
				try {
					return obj.Yn();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.xv(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue(0)]
		[Description("The result of invoking ParseRequest .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public int ScanResult {
			get {
				try {
					// This holds the outcome of the last ParseRequest, so read it only after that
					// task completes.
					return obj.oh();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[Description("The recipient of the original message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public string SendTo {
			get {
				try {
					return obj.k();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.w(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(false)]
		[Description("Your trading partner's certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS1Receiver")]
		public Certificate SignerCert {
			get {
				try {
					alviVia.No ret = obj.YA();
					return (ret == null) ? null : new Certificate(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.xy(value == null ? null : value.Unwrap());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() { return (SignerCert == null ? false : true); }

		[Browsable(true)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS1Receiver")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					alviVia.No ret = obj.If();
					return (ret == null) ? null : new Certificate(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.IU(value == null ? null : value.Unwrap());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return (SSLAcceptServerCert == null ? false : true); }

		[Browsable(true)]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS1Receiver")]
		public Certificate SSLCert {
			get {
				try {
					alviVia.No ret = obj.E();
					return (ret == null) ? null : new Certificate(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.E(value == null ? null : value.Unwrap());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return (SSLCert == null ? false : true); }

		[Browsable(true)]
		[DefaultValue(As1receiverSSLProviders.sslpAutomatic)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public As1receiverSSLProviders SSLProvider {
			get {
				try {
					return (As1receiverSSLProviders)(obj.w());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					// The enum is passed to the engine as its integer value, the same form the
					// constructor's k(0) call uses.
					obj.k((int)value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[DefaultValue(As1receiverSSLStartModes.sslNone)]
		[Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		public As1receiverSSLStartModes SSLStartMode {
			get {
				try {
					return (As1receiverSSLStartModes)(obj.Gp());
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.Ub((int)value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[Browsable(true)]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Category("AS1Receiver")]
		public Certificate SSLServerCert {
			get {
				try {
					alviVia.No ret = obj.Gs();
					return (ret == null) ? null : new Certificate(ret);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS1Receiver")]
		[Description("The username for your incoming mail server.")]
		public string User {
			get {
				try {
					return obj.Gy();
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
			set {
				try {
					obj.L(value);
				} catch (Jqo e) { throw new IPWorksEDIAs1receiverException(e); }
			}
		}

		/// <summary>
		/// Gets or sets a component-specific configuration setting. To get the value of
		/// a setting, pass its name alone in <c>configurationString</c>. To set it, pass
		/// the name followed by an equals (=) sign and the value.
		/// </summary>
		public Task<string> Config(string configurationString) { return Config(configurationString, CancellationToken.None); }
		/// <summary>
		/// Four names are answered locally, with no engine call and no guard: "NodeID",
		/// "BuildInfo", "MajorVersion" and "LicenseInfo". These matches are exact and
		/// case-sensitive. Every other string goes through RTKCheck and then the guarded engine
		/// call U.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			if (configurationString == "NodeID") return alviVia.wB.a();
			if (configurationString == "BuildInfo") return "22.0.8797";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return alviVia.M.W(96,typeof(As1receiver),this.rtk,"");
			// Only the set form triggers M.N. The name, after leading whitespace and ignoring
			// case, must start the string and an '=' must follow it. For example, "
			// usefipscompliantapi=true" triggers the call, but a plain "UseFIPSCompliantAPI" read
			// has no '=' and does not.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { alviVia.M.N(rtk); }
			this.RTKCheck();
			try {
				// WaitAsync sits outside the inner try. If the token cancels it, it throws
				// OperationCanceledException before the guard is taken, so the finally's Release
				// does not run. That exception is not a Jqo, so it reaches the caller unwrapped.
				if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
				try { 
					((alviVia.JY)obj).n(cancellationToken);
					string retVal = await obj.U(configurationString);
					return retVal;
				} finally {
					((alviVia.JY)obj).n(CancellationToken.None);
					if (!disposed) ConfigGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>Connect</c> Connects to the mail server, authenticating with <c>User</c> and <c>Password</c>.
		/// </summary>
		public Task Connect() { return Connect(CancellationToken.None); }
		/// <summary>
		/// The engine's GO runs under ConnectGuard with the caller's token, following the same
		/// guard, token and exception steps as Config.
		/// </summary>
		public async Task Connect(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await ConnectGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.GO();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) ConnectGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>CreateMDNReceipt</c> Creates an MDN receipt from the given headers, MDN and message.
		/// </summary>
		public Task CreateMDNReceipt(string headers, string MDN, string message) { return CreateMDNReceipt(headers, MDN, message, CancellationToken.None); }
		/// <summary>
		/// headers, MDN and message are passed unchanged to the engine's three-argument F. A null
		/// or empty value is handled by the engine, not here.
		/// </summary>
		public async Task CreateMDNReceipt(string headers, string MDN, string message, CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await CreateMDNReceiptGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.F(headers, MDN, message);
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) CreateMDNReceiptGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}
		/// <summary>
		/// <c>DeleteMessage</c> Deletes a message.
		/// 
		/// <c>MailMessageNumber</c> specifies which message to delete.
		/// </summary>
		public Task DeleteMessage() { return DeleteMessage(CancellationToken.None); }
		/// <summary>
		/// The engine deletes the message chosen by MailMessageNumber. The guard serializes only
		/// overlapping DeleteMessage calls, not a DeleteMessage running beside SelectMailMessage.
		/// </summary>
		public async Task DeleteMessage(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await DeleteMessageGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.GQ();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) DeleteMessageGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>Disconnect</c> Disconnects from the mail server.
		/// </summary>
		public Task Disconnect() { return Disconnect(CancellationToken.None); }
		/// <summary>
		/// The engine's Ge runs under DisconnectGuard, which is separate from ConnectGuard, so a
		/// Connect and a Disconnect can be awaited at the same time.
		/// </summary>
		public async Task Disconnect(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.Ge();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) DisconnectGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>ParseRequest</c> Parses the incoming request given in <c>Request</c> and <c>RequestHeaders</c>.
		/// 
		/// The result is available in <c>ScanResult</c>.
		/// </summary>
		public Task ParseRequest() { return ParseRequest(CancellationToken.None); }
		/// <summary>
		/// The engine's oI parses the current Request and RequestHeaders, and its outcome is read
		/// through ScanResult once the task completes.
		/// </summary>
		public async Task ParseRequest(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await ParseRequestGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.oI();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) ParseRequestGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>ProcessQueue</c> This method processes queued messages.
		/// </summary>
		public Task ProcessQueue(string directory) { return ProcessQueue(directory, CancellationToken.None); }
		/// <summary>
		/// directory is passed unchanged to the engine's C. Overlapping ProcessQueue calls wait on
		/// ProcessQueueGuard.
		/// </summary>
		public async Task ProcessQueue(string directory, CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await ProcessQueueGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.C(directory);
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) ProcessQueueGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>ProcessRequest</c> This method is used to process the incoming AS1 request.
		/// </summary>
		public Task ProcessRequest() { return ProcessRequest(CancellationToken.None); }
		/// <summary>
		/// The engine's yA works on the request state held by the engine, so Request and
		/// RequestHeaders, or a ReadRequest, should be in place first.
		/// </summary>
		public async Task ProcessRequest(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await ProcessRequestGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.yA();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) ProcessRequestGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// This mirrors ProcessQueue but calls the engine's S with the directory, under its own
		/// QueueGuard.
		/// </summary>
		public Task Queue(string directory) { return Queue(directory, CancellationToken.None); }
		public async Task Queue(string directory, CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await QueueGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.S(directory);
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) QueueGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>ReadRequest</c> This method is used to read an AS1 request.
		/// </summary>
		public Task ReadRequest() { return ReadRequest(CancellationToken.None); }
		/// <summary>
		/// The engine's Iv runs with the caller's token. The request data it gathers lives in the
		/// engine and is read through Request and RequestHeaders.
		/// </summary>
		public async Task ReadRequest(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await ReadRequestGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.Iv();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) ReadRequestGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>Reset</c> Resets the component.
		/// </summary>
		public Task Reset() { return Reset(CancellationToken.None); }
		/// <summary>
		/// Reset is guarded only against other Reset calls, so it can overlap a running operation
		/// of another kind.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.Ix();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) ResetGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>SelectMailMessage</c> Selects a message from the mailbox.
		/// 
		/// <c>MailMessageNumber</c> specifies which message to select.
		/// </summary>
		public Task SelectMailMessage() { return SelectMailMessage(CancellationToken.None); }
		/// <summary>
		/// The engine's M selects the message numbered by MailMessageNumber. The MailMessage
		/// properties read whatever the engine holds after this task completes.
		/// </summary>
		public async Task SelectMailMessage(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await SelectMailMessageGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.M();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) SelectMailMessageGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}

		/// <summary>
		/// <c>SendResponse</c> This method is used to send the response for an AS1 request.
		/// </summary>
		public Task SendResponse() { return SendResponse(CancellationToken.None); }
		/// <summary>
		/// The engine's IU runs with the caller's token under SendResponseGuard, following the same
		/// cancellation and wrapping steps as the other methods.
		/// </summary>
		public async Task SendResponse(CancellationToken cancellationToken) {
			this.RTKCheck();
			try {
				if (!disposed) await SendResponseGuard.WaitAsync(cancellationToken);
				try { 
					obj.n(cancellationToken);
					await obj.IU();
				} finally {
					obj.n(CancellationToken.None);
					if (!disposed) SendResponseGuard.Release();
				}
			} catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIAs1receiverException(e);
			}
		}
		/// <summary>
		/// This is static so every instance hands the same key to LockContext and UnlockContext.
		/// UnlockContext must be given the object that locked the context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
	}
}
