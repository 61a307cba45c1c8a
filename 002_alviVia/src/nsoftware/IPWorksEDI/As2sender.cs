/*
 * Wraps an AS2 sending engine as a designer-friendly component whose public properties, methods
 * and events all forward to one engine instance held in obj. Any ewr thrown by the engine is
 * rethrown as the As2sender-specific exception type. The constructor creates the engine and seeds
 * its settings with the same calls the property setters use. It then validates a license, either
 * from a supplied runtime key or through LicenseManager. The public Fire methods build
 * event-argument objects and either run handlers inline or hand them to the InvokeThrough context
 * and wait. The action methods and Config run RTKCheck before their engine call.
 */
using System;
using System.ComponentModel;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// DefaultEvent makes OnTransfer the event a designer opens by default. LicenseProvider names
	/// the provider that LicenseManager.Validate consults from the constructor.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(As2senderExtraValues))]
	public class As2sender : System.ComponentModel.Component, alviVia.BLK, alviVia.eNw
	{
		/// <summary>
		/// Created once in the constructor with a reference to this component and to syncObj, and
		/// never reassigned. MyDispose disposes it but leaves the field set.
		/// </summary>
		private alviVia.SyncAs2SenderEngine obj;
		/// <summary>
		/// One monitor shared by the engine, which receives it at construction, and by InvokeEvent,
		/// which holds it while waiting for a handler run elsewhere.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext, so only code holding this object
		/// can unlock the temporary context set in the constructor.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static and checked first by GetHttpContext before it falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Runtime license key. It comes from the constructor argument or the RuntimeLicense
		/// setter, or is filled lazily by the RuntimeLicense getter. RTKCheck and Config pass it to
		/// the Jai calls.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch; kept only
		/// so MyDispose can dispose it.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. Any
		/// exception during the lookup yields null, which sends the constructor away from its
		/// context-swapping branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		private static object GetHttpContextBase() { return null; }

		/// <summary>
		/// Runs the full default construction first, so the engine exists before uiContext reaches
		/// it. A null uiContext is simply not passed on.
		/// </summary>
		public As2sender(object uiContext) : this() {
			if (uiContext != null) { obj.Oj(uiContext); }
		}

		/// <summary>
		/// The three shorter overloads all funnel into the (container, rtk) constructor with null
		/// for what they lack. A null rtk selects LicenseManager validation instead of the key
		/// check.
		/// </summary>
		public As2sender() : this((System.ComponentModel.IContainer)null, (string)null) {}
		public As2sender(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
		public As2sender(System.ComponentModel.IContainer container) : this(container, (string)null) {}

		/// <summary>
		/// Set once RTKCheck's Jai call has returned, so each instance performs that call
		/// successfully at most once.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Builds and seeds the engine before any license work. If Validate throws in the last
		/// branch, the exception leaves the constructor after the engine already exists.
		/// </summary>
		public As2sender(System.ComponentModel.IContainer container, string rtk) {
			// Adding to a container lets the container's own Dispose dispose this component too.
			if (container != null) container.Add(this);
			// An ewr from any seeding call below is swallowed by the matching catch. Construction
			// then continues with the settings after the failing call left unseeded.
			try {
				// Created before the engine because the engine receives it as a constructor
				// argument.
				syncObj = new object();
				obj = new alviVia.SyncAs2SenderEngine(this, syncObj);
				((alviVia.ewY)obj).u("IPWorksEDI");
					((alviVia.ewY)obj).E("8797");
				
				// Each seeding call is the same engine call the matching property setter uses. S
				// and C back AS2From and AS2To, L("3DES") backs EncryptionAlgorithm and Tr(60)
				// backs Timeout. These values agree with the DefaultValue attributes the designer
				// compares against.
				obj.S("");
				obj.C("");
				obj.UC("");
				obj.w(0);
				obj.L("3DES");
				obj.OS("");
				obj.j("");
				obj.UY("");
				// Same string as MDNOptions' DefaultValue, so a fresh instance requests receipts
				// with these options unless the property is changed.
				obj.Uw("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
				obj.UM("");
				obj.Uj("");
				obj.OC("");
				obj.bC("sha-256");
				obj.nY(0);
				obj.bF("");
				obj.Tr(60);
				obj.Rj("");
				obj.bj(false);
				obj.bL(false);
				obj.GB("IPWorks EDI AS2Sender Component - www.nsoftware.com");
			} catch (alviVia.ewr) {
			}

			// With a key supplied, it is stored and checked at once, and no LicenseManager
			// validation happens, so lob stays null.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locks on the LicenseManager type while swapping the process-wide CurrentContext,
				// so two constructors taking this branch cannot interleave their swaps.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// Saved so the finally block can put the caller's context back whatever
					// Validate does.
					System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// A Jat instance serves as the license context for this single Validate
						// call only.
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
						// While locked, CurrentContext cannot be reassigned by other code until
						// UnlockContext is called with the same key.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The returned license is not kept and any exception is swallowed, so in
						// this branch a failed validation does not stop construction.
						System.ComponentModel.LicenseManager.Validate(typeof(As2sender), this);
					} catch (System.Exception) {
					} finally {
						// Unlocking must come before restoring: assigning CurrentContext while it
						// is locked throws, so reversing these two lines would break the restore.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
			} else {
				// Validate throws when no valid license is found; a successful result is held in
				// lob until MyDispose.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(As2sender), this);
			}
		}

		/// <summary>
		/// Always returns fixed text; the setter discards every value, so designer-written
		/// assignments to About have no effect.
		/// </summary>
		[EditorAttribute("nsoftware.IPWorksEDI.AboutAs2senderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
		{
		    // Returns a non-empty cached key at once. Otherwise it asks Jai.o, caches the result
		    // in rtk and returns "" instead of null. The length filled into rtkLen by ref is not
		    // used here.
		    get { 
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int rtkLen = 0;
					// Any exception is swallowed and rtk keeps its previous value; if that was
					// null, the getter returns "".
					rtk = alviVia.Jai.o(91, typeof(As2sender), ref rtkLen);
				} catch (Exception) {
				}

				return rtk ?? "";
			}
		    // Null and "" leave the key unchanged. "ABC" stores "ABC". "-" is stored by the first
		    // test and then cleared to null by the second, so the next get asks Jai.o again.
		    set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// rtk_pass is set only after Jai.u returns, so if that call throws, the next public call
		/// repeats it. Changing RuntimeLicense after a successful check does not rerun it.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass) {
				alviVia.Jai.u(91, typeof(As2sender), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license before the engine. lob is nulled so a second Dispose does not
		/// dispose it twice, while obj stays assigned and is disposed again on a repeat call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally ensures the base Component cleanup, including removal from its container,
		/// runs even if releasing the license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		public delegate void OnConnectedHandler(object sender, As2senderConnectedEventArgs e);
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;

		/// <summary>
		/// Builds arguments only when a handler is attached, taking Charset from the engine. A
		/// handler runs inline unless InvokeThrough names a different context, in which case
		/// InvokeEvent runs it there and blocks. A handler exception becomes an ewr with code -1,
		/// is reported through OnError and is then passed to obj.TT.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				As2senderConnectedEventArgs e  = new As2senderConnectedEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// & does not short-circuit, so both sides are evaluated, and the test is true
					// only when invoker is set and is not the current context. Otherwise the
					// handler runs inline, which also avoids posting to, and then waiting on, the
					// very context this thread is running in.
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnConnected, e);
					} else {
						OnConnected(this, e);
					}
				} catch (Exception ex) {
					// A handler throwing with message "boom" yields an ewr whose text reads "An
					// unhandled error occurred in the Connected event handler: boom".
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnDisconnectedHandler(object sender, As2senderDisconnectedEventArgs e);
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				As2senderDisconnectedEventArgs e  = new As2senderDisconnectedEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnDisconnected, e);
					} else {
						OnDisconnected(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnEndTransferHandler(object sender, As2senderEndTransferEventArgs e);
		[Description("This event is fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				As2senderEndTransferEventArgs e  = new As2senderEndTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnEndTransfer, e);
					} else {
						OnEndTransfer(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnErrorHandler(object sender, As2senderErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				As2senderErrorEventArgs e  = new As2senderErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnHeaderHandler(object sender, As2senderHeaderEventArgs e);
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				As2senderHeaderEventArgs e  = new As2senderHeaderEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Field = field;
				e._Value = value;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnHeader, e);
					} else {
						OnHeader(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnLogHandler(object sender, As2senderLogEventArgs e);
		[Description("Fired with log information while processing a message.")]
		public event OnLogHandler OnLog;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage) {
			if (OnLog != null) {
				As2senderLogEventArgs e  = new As2senderLogEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._LogType = logType;
				e._LogMessageB = logMessage;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnLog, e);
					} else {
						OnLog(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnSetCookieHandler(object sender, As2senderSetCookieEventArgs e);
		[Description("This event is fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				As2senderSetCookieEventArgs e  = new As2senderSetCookieEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSetCookie, e);
					} else {
						OnSetCookie(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnSignerCertInfoHandler(object sender, As2senderSignerCertInfoEventArgs e);
		[Description("This event is fired during verification of the signed message.")]
		public event OnSignerCertInfoHandler OnSignerCertInfo;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
			if (OnSignerCertInfo != null) {
				As2senderSignerCertInfoEventArgs e  = new As2senderSignerCertInfoEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSignerCertInfo, e);
					} else {
						OnSignerCertInfo(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, As2senderSSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				As2senderSSLServerAuthenticationEventArgs e  = new As2senderSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else {
						OnSSLServerAuthentication(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
				// Written back outside the try block, so the caller gets the handler's decision
				// even when the handler threw after changing it.
				accept[0] = e._Accept;
			}
		}

		public delegate void OnSSLStatusHandler(object sender, As2senderSSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				As2senderSSLStatusEventArgs e  = new As2senderSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Message = message;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnSSLStatus, e);
					} else {
						OnSSLStatus(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnStartTransferHandler(object sender, As2senderStartTransferEventArgs e);
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				As2senderStartTransferEventArgs e  = new As2senderStartTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnStartTransfer, e);
					} else {
						OnStartTransfer(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		public delegate void OnTransferHandler(object sender, As2senderTransferEventArgs e);
		[Description("This event is fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				As2senderTransferEventArgs e  = new As2senderTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnTransfer, e);
					} else {
						OnTransfer(this, e);
					}
				} catch (Exception ex) {
					alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		/// <summary>
		/// Calls OnError directly on the current thread, bypassing InvokeThrough, and leaves
		/// Charset unset. If that handler throws, the exception escapes the Fire method's catch
		/// block and obj.TT is not reached.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if (OnError != null) {
				As2senderErrorEventArgs e = new As2senderErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}

		/// <summary>
		/// Null means every handler runs on whichever thread calls the Fire method.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler to invoker, then loops under syncObj until the posted callback sets
		/// finished, calling ewz.F with syncObj and 10 between checks. If the context never runs
		/// the posted callback, the loop does not end.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// This lambda's parameter named obj hides the engine field inside the callback; it
				// receives the null passed as Post's state argument.
				invoker.Post((obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						// DynamicInvoke wraps a handler exception in TargetInvocationException, so
						// the inner exception is kept to rethrow on the waiting thread.
						handlerError = ex.InnerException;
					} finally {
						// Set in finally, so the wait ends whether the handler returned or threw.
						finished = true;
					}
				}, null);
				while (!finished) {
					alviVia.ewz.F(syncObj, 10);
				}
				// Rethrown on the calling thread, where the Fire method's catch turns it into an
				// ewr carrying the handler's own message.
				if (handlerError != null) throw handlerError;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The getter reads through the ewY view of the engine and the setter passes the value
			// to obj.Tl; the component keeps no copy.
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("The AS2 Identifier of the sending system.")]
		public string AS2From
		{
			// Each property below keeps its value only in the engine. An ewr raised on get or set
			// is rethrown wrapped in the As2sender-specific exception, so callers catch a single
			// type.
			get {
				try {
					return obj.M();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.S(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("The AS2 Identifier of the receiving system.")]
		public string AS2To
		{
			get {
				try {
					return obj.a();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.C(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("1.2")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS2Sender")]
		[Description("The version of AS2 being used.")]
		public string AS2Version
		{
			get {
				try {
					// Read-only. obj.S() with no arguments is a different overload from the
					// S(string) call the AS2From setter and the constructor use.
					return obj.S();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("Path to a directory to store data used in verifying AsyncMDNs.")]
		public string AsyncMDNInfoDir
		{
			get {
				try {
					return obj.aa();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.UC(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("AS2Sender")]
		[Description("Collection of files attached to the current message.")]
		public EDIAttachmentList Attachments
		{
			get {
				try {
					// Builds a new EDIAttachmentList around the engine's collection on every read,
					// so two reads return different wrapper objects over the same engine data.
					return new EDIAttachmentList(obj.ay(), false);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS2Sender")]
		[Description("A collection of Certificate Exchange Messaging (CEM) details.")]
		public CEMDetailList CEMDetails
		{
			get {
				try {
					// Same per-read wrapping as Attachments, here around the engine's CEM detail
					// collection.
					return new CEMDetailList(obj.aO(), false);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue(As2senderCompressionFormats.cfNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("The compression format (if any) to use.")]
		public As2senderCompressionFormats CompressionFormat
		{
			get {
				try {
					// The engine stores an int and the getter casts it without checking, so an int
					// with no named member comes back as an unnamed enum value.
					return (As2senderCompressionFormats) obj.k();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					// The enum is passed as its underlying int, the same form the constructor
					// seeds with w(0).
					obj.w((int) value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("AS2Sender")]
		[Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies
		{
			get {
				try {
					// A fresh HTTPCookieList wrapper per read, like Attachments.
					return new HTTPCookieList(obj.hQ(), false);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("AS2Sender")]
		[Description("The EDI or other data to be sent.")]
		public EDIData EDIData
		{
			get {
				try {
					// A null from the engine stays null; otherwise each read builds a new EDIData
					// wrapper.
					alviVia.BdK ret = obj.g(); return ret == null ? null : new EDIData(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					// Null is passed through as null; otherwise the wrapper's inner object from
					// Unwrap is handed to the engine.
					obj.M(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		/// <summary>
		/// The designer writes EDIData only when a value is present; the test itself builds a
		/// wrapper through the getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEDIData() { return this.EDIData != null; }

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("3DES")]
		[Category("AS2Sender")]
		[Description("The algorithm used to encrypt the EDI data.")]
		public string EncryptionAlgorithm
		{
			get {
				try {
					return obj.q();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.L(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("AS2Sender")]
		[Description("The Etag of the file being sent.")]
		public string Etag
		{
			get {
				try {
					return obj.aI();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.OS(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS2Sender")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get {
				try {
					// Same null mapping and per-read wrapping as EDIData, applied to the firewall
					// settings object.
					alviVia.etK ret = obj.OM(); return ret == null ? null : new Firewall(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.UV(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("The email address of the HTTP agent (optional).")]
		public string From
		{
			get {
				try {
					return obj.vh();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.OU(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost
		{
			get {
				try {
					return obj.UI();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.Oh(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("The path to a directory for logging.")]
		public string LogDirectory
		{
			get {
				try {
					return obj.B();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.j(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("The log file written.")]
		public string LogFile
		{
			get {
				try {
					// Read-only; the value comes from the engine on each read.
					return obj.E();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("A URL indicating how the receipt is to be delivered.")]
		public string MDNDeliveryOption
		{
			get {
				try {
					return obj.aN();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.UY(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[DefaultValue("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256")]
		[Description("Used to indicate the options requested for the MDN receipt.")]
		public string MDNOptions
		{
			get {
				try {
					return obj.aW();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.Uw(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS2Sender")]
		[Description("The MDN receipt returned from the server.")]
		public MDNReceipt MDNReceipt
		{
			get {
				try {
					// Settable as well as readable, using the same null mapping and Unwrap path as
					// EDIData.
					alviVia.Bgo ret = obj.ap(); return ret == null ? null : new MDNReceipt(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bS(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMDNReceipt() { return this.MDNReceipt != null; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("Used to indicate that a message disposition notification is requested.")]
		public string MDNTo
		{
			get {
				try {
					return obj.aT();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.UM(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS2Sender")]
		[Description("The Id of the message.")]
		public string MessageId
		{
			get {
				try {
					return obj.fr();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.UL(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[DefaultValue("")]
		[Description("The Message Integrity Check(s) (one-way hash) of the outgoing message.")]
		public string OriginalContentMIC
		{
			get {
				try {
					return obj.ax();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.Uj(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy
		{
			get {
				try {
					alviVia.eLi ret = obj.cz(); return ret == null ? null : new Proxy(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.RT(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return this.Proxy != null; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The public key certificate for the MDN receipt signature.")]
		public Certificate ReceiptSignerCert
		{
			get {
				try {
					alviVia.etP ret = obj.aS(); return ret == null ? null : new Certificate(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.UF(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReceiptSignerCert() { return ReceiptSignerCert != null; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("AS2Sender")]
		[Description("The public key certificates of the recipients for this message.")]
		public CertificateList RecipientCerts
		{
			get {
				try {
					// Wraps the engine's certificate collection anew on each read; the property
					// has no setter.
					return new CertificateList(obj.ak(), false);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("The directory to log cached files when using AS2 restart functionality.")]
		public string RestartDirectory
		{
			get {
				try {
					return obj.al();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.OC(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Contains the certificate to use when signing messages.")]
		public Certificate RolloverSigningCert
		{
			get {
				try {
					alviVia.etP ret = obj.ag(); return ret == null ? null : new Certificate(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bw(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRolloverSigningCert() { return RolloverSigningCert != null; }

		[DefaultValue("sha-256")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("Signature algorithm to be used in outgoing messages.")]
		public string SignatureAlgorithm
		{
			get {
				try {
					return obj.ar();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bC(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Contains the certificate to use when signing messages.")]
		public Certificate SigningCert
		{
			get {
				try {
					alviVia.etP ret = obj.aJ(); return ret == null ? null : new Certificate(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bY(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCert() { return SigningCert != null; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert
		{
			get {
				try {
					alviVia.etP ret = obj.UW(); return ret == null ? null : new Certificate(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.OJ(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert
		{
			get {
				try {
					alviVia.etP ret = obj.UQ(); return ret == null ? null : new Certificate(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.Op(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		[DefaultValue(As2senderSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		public As2senderSSLProviders SSLProvider
		{
			get {
				try {
					return (As2senderSSLProviders) obj.Er();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.nY((int) value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS2Sender")]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert
		{
			get {
				try {
					// Read-only and rebuilt from the engine on each read, so it reflects whatever
					// certificate the engine currently holds.
					alviVia.etP ret = obj.UK(); return ret == null ? null : new Certificate(ret);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		/// <summary>
		/// Always false, so the designer never writes this read-only value into generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("The subject of the message.")]
		public string Subject
		{
			get {
				try {
					return obj.af();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bF(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("A timeout for the component.")]
		public int Timeout
		{
			get {
				try {
					// Reads through the egJ view of the engine, while the setter calls obj.Tr
					// directly, the call that seeds 60 at construction.
					return ((alviVia.egJ)obj).B();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.Tr(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("The URL to which the request is made.")]
		public string URL
		{
			get {
				try {
					return obj.cj();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.Rj(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("This property specifies whether or not to use Optimal Asymmetric Encryption Padding (OAEP).")]
		public bool UseOAEP
		{
			get {
				try {
					return obj.aq();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bj(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("This property specifies whether or not RSA-PSS will be used during signing and verification.")]
		public bool UsePSS
		{
			get {
				try {
					return obj.aU();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.bL(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}

		[DefaultValue("IPWorks EDI AS2Sender Component - www.nsoftware.com")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS2Sender")]
		[Description("Information about the user agent.")]
		public string UserAgent
		{
			get {
				try {
					return obj.hd();
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
			set {
				try {
					obj.GB(value);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
	
		/// <summary>
		/// Four exact keys are answered without RTKCheck or the engine. Every other string is
		/// forwarded to obj.TO after the key check.
		/// </summary>
		public string Config(string configurationString) {
			// Comparison is exact and case-sensitive, so "buildinfo" falls through to the engine
			// path.
			if (configurationString == "NodeID") return alviVia.BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";

			else if (configurationString == "LicenseInfo") return alviVia.Jai.E(91, typeof(As2sender), rtk, "");
			else {
				// For "  usefipscompliantapi=true", trimming and case-insensitive matching pass
				// the prefix test, and '=' sits at index 21 of the untrimmed string, so Jai.E(rtk)
				// runs first. A bare "UseFIPSCompliantAPI" without '=' skips it. A null string
				// skips the test and still reaches obj.TO(null).
				if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
					alviVia.Jai.E(rtk);
				}
				// Runs before the engine call, so the first Config on a fresh instance also
				// performs the runtime-key check.
				RTKCheck();
				try {
					return obj.TO(configurationString);
				} catch (alviVia.ewr e) { throw new IPWorksEDIAs2senderException(e); }
			}
		}
		/// <summary>
		/// Every action method below runs RTKCheck before its single engine call, so the first
		/// action on a new instance performs the key check. An ewr from the engine comes back
		/// wrapped as the As2sender-specific exception.
		/// </summary>
		public void DoEvents()
		{
			RTKCheck();
			try {
				obj.vc(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		public void Interrupt()
		{
			RTKCheck();
			try {
				obj.OZ(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		/// <summary>
		/// No arguments are passed; the engine uses whatever the properties above currently hold.
		/// </summary>
		public void Post()
		{
			RTKCheck();
			try {
				obj.Wk(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		public void ReadAsyncReceipt()
		{
			RTKCheck();
			try {
				obj.Wa(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		public void Reset()
		{
			RTKCheck();
			try {
				obj.vm(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		public void Restart()
		{
			RTKCheck();
			try {
				obj.Wg(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		/// <summary>
		/// requestId is passed unchanged to obj.SS; SendCEMResponse passes it the same way to
		/// obj.SC.
		/// </summary>
		public void SendCEMRequest(string requestId)
		{
			RTKCheck();
			try {
				obj.SS(requestId); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		public void SendCEMResponse(string requestId)
		{
			RTKCheck();
			try {
				obj.SC(requestId); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		/// <summary>
		/// Both strings go unchanged to obj.D; no validation happens in this wrapper.
		/// </summary>
		public void SetRequestHeader(string headerName, string headerValue)
		{
			RTKCheck();
			try {
				obj.D(headerName, headerValue); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		/// <summary>
		/// profile is passed as given to obj.OF after the key check.
		/// </summary>
		public void SetTPInfo(string profile)
		{
			RTKCheck();
			try {
				obj.OF(profile); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}
		public void VerifyReceipt()
		{
			RTKCheck();
			try {
				obj.NB(); } catch (alviVia.ewr e) {	throw new IPWorksEDIAs2senderException(e); }
		}

	}
}
