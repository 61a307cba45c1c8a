using System;
using System.IO;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// A general purpose HTTP client.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(GisbsenderExtraValues))]
	public class Gisbsender : System.ComponentModel.Component, alviVia.Biw, alviVia.eNw {
		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext; it must be the same object
		/// in both calls, which is why it is a single static instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// Any exception while looking up the context is swallowed and reported as null, so the
		/// constructor falls through to the ordinary design-time or runtime license validation
		/// instead of failing.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		}

		/// <summary>
		/// Returns null as written, so GetHttpContext yields null unless httpCtx has been assigned.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Every public member delegates to this inner object, and the wrapper's own state is
		/// limited to the license fields and the event invoker.
		/// </summary>
		alviVia.SyncGisbSenderEngine obj;
		/// <summary>
		/// Shared with the inner object at construction and locked by InvokeEvent, so a marshalled
		/// event blocks other work that takes the same lock until the handler finishes.
		/// </summary>
		private object syncObj;
		private string rtk;
		/// <summary>
		/// Set only after a license check returns without throwing, so a failed check is retried on
		/// the next licensed call rather than remembered.
		/// </summary>
		private bool rtk_pass = false;



		// Constructors

		/// <summary>Creates a new Gisbsender class, which implements GISB using (GISB/NAESB).</summary>
		public Gisbsender() : this(null, null) {
		}
		/// <summary>Creates a new Gisbsender class, which implements GISB using (GISB/NAESB).</summary>
		public Gisbsender(string rtk) : this(null, rtk) {
		}

		/// <summary>Creates a new Gisbsender class, which implements GISB using (GISB/NAESB).</summary>
		public Gisbsender(System.ComponentModel.IContainer container) : this(container, null) {
		}

		/// <summary>Creates a new Gisbsender class, which implements GISB using (GISB/NAESB).</summary>
		public Gisbsender(System.ComponentModel.IContainer container, string rtk) {
			// The component is added to the container before the inner object exists, so the
			// container can dispose it even if the setup below fails.
			if (container != null) container.Add(this);
			// These assignments establish the defaults that the DefaultValue attributes advertise:
			// empty DataFrom and DataTo, no encryption or signing, GISB version 1.6, a
			// signed-receipt request, the "gisb-acknowledgement-receipt" receipt type, automatic
			// SSL provider, 60 second timeout and the stock user agent. Changing one here means
			// changing the matching attribute, or the designer will serialize or omit the wrong
			// values.
			try {
				syncObj = new object();
				obj = new  alviVia.SyncGisbSenderEngine(this, syncObj);

				((alviVia.ewY)obj).u("IPWorksEDI");
				((alviVia.ewY)obj).E("8797");
				obj.E("");
				obj.S("");
				obj.M (false);
				obj.a("1.6");
				obj.cn("");
				obj.cM(new byte[0]);
				obj.ci("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5");
				obj.cE("");
				obj.cS("gisb-acknowledgement-receipt");
				obj.cF(new byte[0]);
				obj.z (false);
				obj.nY(0);
				obj.cj("");
				obj.Tr(60);
				obj.Rj("");
				obj.GB("IPWorks EDI GISBSender Component - www.nsoftware.com");
			}
			catch (alviVia.ewr) {
			}

			// An explicit runtime key takes precedence over both LicenseManager paths and is
			// checked at once, so a bad key fails in the constructor.
			if (rtk!=null) {
				this.rtk = rtk;
				RTKCheck ();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Runtime license is being used. This is probably a server scenario.
				// Running in lock since LicenseContext is being changed here.
				lock( typeof( LicenseManager ) ) {
					// The process-wide LicenseContext is replaced for the duration of the
					// validation and restored in the finally block, under a lock on the
					// LicenseManager type so concurrent constructors cannot observe or overwrite
					// each other's context.
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
					// LockContext must follow the context swap; if the swap throws, UnlockContext
					// in the finally block still runs with the same key object.
					LicenseManager.CurrentContext = new alviVia.Jat();
						LicenseManager.LockContext( licenseManagerLock );
						LicenseManager.Validate( typeof( Gisbsender ), this );
					}
					catch( Exception ) {
						// suppress and finish
					}
					finally {
						LicenseManager.UnlockContext( licenseManagerLock );
						// The previous context is restored even when validation throws, so the
						// exception suppression above does not leave the process in the
						// substituted context. No License object is kept on this path, so lob
						// stays null here.
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else lob = LicenseManager.Validate(typeof(Gisbsender), this);
		}

		/// <summary>
		/// Holds the License returned by LicenseManager.Validate so it can be disposed with the
		/// component. It is null when a runtime key was supplied or the server-context path was
		/// taken.
		/// </summary>
		private System.ComponentModel.License lob;

		#region URL
		/// <summary>
		/// The URL to post to.
		/// </summary>
		[Category("GISBSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The URL to post to.")]
		[DefaultValue("")]
		public string URL
		{
			get {
				try { return ((alviVia.etf)obj).cj(); }
				catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
			}

			set {
				try { obj.Rj(value); }
				catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
			}
		}
		#endregion

		[Category("GISBSender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty key, whether supplied or derived earlier, is returned as is, so
				// derivation happens at most once per successful attempt.
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					// The count is required by the call's ref parameter and is not read
					// afterwards.
					int tLocRuntimeCount = 0;
					// The derived key is stored in rtk, so later RTKCheck calls use it. Any
					// failure leaves rtk unchanged and the getter returns an empty string rather
					// than null.
					rtk = Jai.o(97, typeof(Gisbsender), ref tLocRuntimeCount);
				}
				catch (Exception) {}
				return rtk ?? "";
			}

			set
			{
				// Null and empty values are ignored so that designer serialization of the empty
				// default cannot wipe a key that is already set.
				if (value != null && value.Length > 0)
				{
					rtk = value;
				}
				// "-" is the only way to clear the key. Because it also passes the length test
				// above, it is first stored and then replaced with null.
				if (value == "-") rtk = null;
			}
		}


		/// <summary>
		/// Guards every operation that needs a license. It validates once per instance and throws
		/// from the licensing call if the key is rejected, before the inner object is touched.
		/// </summary>
		private void RTKCheck() {
			if ((!rtk_pass))
			{
				Jai.u(97, typeof(Gisbsender), rtk); 
					rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is nulled after disposal so a repeated Dispose does not dispose it twice. obj is not
		/// nulled, so its Dispose must tolerate being called again.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			// The finally block ensures base.Dispose runs, and the container entry is removed,
			// even if releasing the license or the inner object throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Handlers are called only when at least one is attached; otherwise the event args are
			// never built.
			if (OnError != null) {
				GisbsenderErrorEventArgs e = new GisbsenderErrorEventArgs();
				// Charset is copied onto every event args object so that the handler's string
				// views of byte fields decode with the same charset the component uses.
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Handlers are marshalled only when an InvokeThrough context is set and the
					// current thread is not already running under it. Posting from inside that
					// context would wait on itself.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					// Unlike the other events, a failure in the Error handler is not reported
					// through ReportEventError, which would call the same failing handler again.
					// It is only passed to the inner object.
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired when a document finishes transferring.</summary>
		[Description("This event is fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				GisbsenderEndTransferEventArgs e = new GisbsenderEndTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
					} else OnEndTransfer(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					// The handler's exception is first reported through the Error event and then
					// handed to the inner object. It is not rethrown to the code that raised the
					// event.
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired every time a header line comes in.</summary>
		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				GisbsenderHeaderEventArgs e = new GisbsenderHeaderEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Field = field;
				e._Value = value;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
					} else OnHeader(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>Fired with log information while processing a message.</summary>
		[Description("Fired with log information while processing a message.")]
		public event OnLogHandler OnLog;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage) {
			if (OnLog != null) {
				GisbsenderLogEventArgs e = new GisbsenderLogEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._LogType = logType;
				e._LogMessageB = logMessage;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnLog, e);
					} else OnLog(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired for every cookie set by the server.</summary>
		[Description("This event is fired for every cookie set by the server.")]
		public event OnSetCookieHandler OnSetCookie;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
			if (OnSetCookie != null) {
				GisbsenderSetCookieEventArgs e = new GisbsenderSetCookieEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSetCookie, e);
					} else OnSetCookie(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				GisbsenderSSLServerAuthenticationEventArgs e = new GisbsenderSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The one-element array acts as an in/out flag. The handler sees the current
				// decision and may change e.Accept.
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					} else OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
				// The handler's decision is copied back after the catch block, so it is kept even
				// if the handler threw after setting Accept.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				GisbsenderSSLStatusEventArgs e = new GisbsenderSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					} else OnSSLStatus(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired when a document starts transferring (after the headers).</summary>
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				GisbsenderStartTransferEventArgs e = new GisbsenderStartTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
					} else OnStartTransfer(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired while a document transfers (delivers document).</summary>
		[Description("This event is fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				GisbsenderTransferEventArgs e = new GisbsenderTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
					} else OnTransfer(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired immediately after a connection completes (or fails).</summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) {
				GisbsenderConnectedEventArgs e = new GisbsenderConnectedEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					} else OnConnected(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		/// <summary>This event is fired when a connection is closed.</summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		/// <summary />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) {
				GisbsenderDisconnectedEventArgs e = new GisbsenderDisconnectedEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					} else OnDisconnected(this, e);
				} catch (Exception ex) {
					alviVia.ewr ipwSeEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ipwSeEx);
					obj.TT(ipwSeEx);
				}
			}
		}

		#region event invokation methods

		/// <summary>
		/// Calls OnError directly on the current thread, bypassing InvokeThrough, and leaves
		/// Charset unset on the args. An exception thrown here propagates out of the catch block of
		/// the calling Fire method.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if (OnError != null) {
				GisbsenderErrorEventArgs err = new GisbsenderErrorEventArgs();
				err._ErrorCode = ce.E();
				err._Description = ce.P();
				OnError(this, err);
			}
		}

		/// <summary>
		/// Null, the default, means events run on the thread that raises them.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		private System.Threading.SynchronizationContext invoker = null;

		/// <summary>
		/// Posts the handler to the InvokeThrough context and blocks the raising thread until it
		/// has run, so event args changed by the handler, such as the Accept flag, are visible when
		/// this returns.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			// The lock is held for the whole wait, so other work that needs syncObj cannot
			// interleave with a marshalled event.
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;

				// An exception from the handler surfaces on the context's thread, wrapped by
				// DynamicInvoke in a TargetInvocationException. Its inner exception is rethrown
				// after the wait, so it reaches the catch block in the calling Fire method.
				invoker.Post((object obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						// Set in finally so the wait below ends even when the handler throws.
						finished = true;
					}
				}, null);

				// Polls every 10 ms with syncObj passed to the wait. If the posted delegate never
				// runs, for example because the target context is not pumping messages, this loop
				// does not end.
				while (!finished) {
					alviVia.ewz.F(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion

#region SyncRoot

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		/// <remarks>Gets or sets an object that can be used to synchronize access to this component.</remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// The getter and setter go through different members of the inner object, and what
			// this object may be is decided there.
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}
		#endregion
	/// <summary />
	public void DoEvents() {
		// The license is checked before any inner work on every public operation that has side
		// effects.
		RTKCheck();
		try { obj.vc(); }
		catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
	}

	/// <summary />
	public void Post() {
		RTKCheck();
		try { obj.hj(); }
		catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
	}

	/// <summary>This property includes a collection of cookies.</summary>
	/// <remarks>
	///	This property contains a collection of HTTP cookies.<br/>
	///	Each HTTPCookie includes the following attributes which are used to create the cookie string:<br/>
	///	<pre><b>    Name</b>         The name of the cookie.</pre>
	///	<pre><b>    Value</b>        The value of the cookie.</pre>
	///	<pre><b>    Expires</b>      The datestring.</pre>
	///	<pre><b>    Domain</b>       The domain of the cookie (if specified).</pre>
	///	<pre><b>    Path</b>         The path of the cookie (if specified).</pre>
	///	<pre><b>    Secure</b>       A boolean. If True, the Secure property was 'ON'.</pre><br/>
	///	Cookies can be created and added to this collection manually or automatically. <br/>
	///	In the case where a URL redirect is issued by a server, the cookies received in the original request are automatically transferred onto the newly redirected request.<br/>
	///	In the event of any other request to the same server, the cookies belonging to the previous conversation are sent automatically provided that the Domain and Path settings of the cookie match that of request.<br/>
	///	To send cookies using domains and paths other than that of the current server automatically, the cookies must be added to the Cookies collection manually.  Once the cookies are added, any successive request (to the servers specified in the Domain/Path fields) the cookie(s) will be sent.  In order to cancel cookies from being sent to different paths they must be removed manually.  It is also possible to remove all cookies using the Cookies.Clear() method.<br/>
	/// </remarks>
	[Description("This property includes a collection of cookies.")]
	[Category("GISBSender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	public HTTPCookieList Cookies
	{
		get
		{
			// A new wrapper is built on every access over the inner collection, so the list object
			// should not be cached by callers.
			try { return new HTTPCookieList(obj.hQ(), false); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Collection of extra data elements for the outgoing request.
	/// </summary>
	/// <remarks>
	/// This property is a collection of GISB extra data elements. This element can be used to add extra custom data to a GISB document.<br/>
	/// This element is added to the outgoing GISB document.
	/// </remarks>
	[Description("Collection of extra data elements for the outgoing request.")]
	[Category("GISBSender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	public GISBElementList DataElements
	{
		get
		{
			try { return new GISBElementList(obj.hc(), false); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The identity of the sending system.
	/// </summary>
	/// <remarks>
	/// The identity of the sending system sender company.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The identity of the sending system.")]
	[DefaultValue("")]
	public string DataFrom
	{
		get {
			try { return obj.i(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.E(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The identity of the receiving system.
	/// </summary>
	/// <remarks>
	/// The identity of the receiving system.<br/>
	/// Example:  DataTo="IPWORKS"<br/>
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The identity of the receiving system.")]
	[DefaultValue("")]
	public string DataTo
	{
		get {
			try { return obj.E(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.S(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Whether or not to encrypt the data.
	/// </summary>
	/// <remarks>
	/// Whether or not to encrypt the payload data via PGP. <br/>
	/// If set to True the data will be encrypted prior to transmission.<br/>
	/// If set to True it is required that the recipent's PGP public key data be set via the PublicKeyringData input string property.<br/>
	/// The Component will automatically select the proper key to use based on the DataTo property if the keyring contains multiple public keys.<br/>
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Whether or not to encrypt the data.")]
	[DefaultValue(false)]
	public bool EncryptData
	{
		get {
			try { return obj.F(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.M(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// A set of properties related to firewall access.
	/// </summary>
	/// <remarks>
	/// This property includes a set of properties related to firewall access.
	/// </remarks>
	[Description("A set of properties related to firewall access.")]
	[Category("GISBSender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	public Firewall Firewall
	{
		get
		{
			// A null inner value maps to null rather than to an empty wrapper, and
			// ShouldSerializeFirewall relies on that.
			try { alviVia.etK retVal__ = obj.OM(); return retVal__ == null ? null : new Firewall(retVal__); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			// Unwrap passes the inner object, not a copy, so later changes to the Firewall object
			// passed in may affect this component.
			try { obj.UV(value == null ? null : (alviVia.etK)value.Unwrap()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {
		// This runs the getter, so an inner failure surfaces as an exception during designer
		// serialization.
		return (Firewall != null);
	}

	/// <summary>
	/// The EDI Payload of the message.
	/// </summary>
	/// <remarks>
	/// This property contains the following fields.
	/// <p><b>  Source </b>-  If set to 0 the data is set via an external file (FROMFILE). If set to 1 the data is set via an internal buffer (FROMBUFFER).</p>
	/// <p><b>  FirstLine </b>- New Line character(s).</p>
	/// <p><b>  Filename </b>- The path of the file that will be sent. This setting is used only when the Source field is set to FROMFILE.</p>
	/// <p><b>  Buffer </b>- Contains the string data that will be sent. This setting is used only when the Source field is set to FROMBUFFER.</p>
	/// <p><b>  Status </b>-  This read-only field contains the status of the document. 'OK' is the default value, it indicates that the document was sucessfully sent. Any other value indicates an error occured while sending the document.</p>
	/// </remarks>
	[Category("GISBSender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The EDI Payload of the message.")]
	[Browsable(false)]
	public GISBData GISBData
	{
		get
		{
			try { alviVia.BgN retVal__ = obj.a(); return retVal__ == null ? null : new GISBData(retVal__); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			// Null is passed through to the inner object unchanged. It is not replaced with an
			// empty payload.
			try { obj.F(value == null ? null : (alviVia.BgN)value.Unwrap()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeGISBData() {
		return (GISBData != null);
	}

	/// <summary>
	/// The version of GISB/NAESB being used.
	/// </summary>
	/// <remarks>
	/// The version of GISB/NAESB being used (1.3 or 1.6).  The default value is 1.6.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The version of GISB/NAESB being used.")]
	[DefaultValue("1.6")]
	public string GISBVersion
	{
		get {
			try { return obj.j(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.a(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
	/// </summary>
	/// <remarks>
	/// The LocalHost property cannot be set after a connection has been established or once the class is listening.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	[DefaultValue("")]
	public string LocalHost
	{
		get {
			try { return obj.UI(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.Oh(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The path to a directory for logging.
	/// </summary>
	/// <remarks>
	/// When sending a GISB document a log file will be written to the directory designated by this property.<br/>
	/// LogDirectory must specify a valid directory. If the directory is invalid, no log will be generated.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The path to a directory for logging.")]
	[DefaultValue("")]
	public string LogDirectory
	{
		get {
			try { return obj.cn(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.cn(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The log file written.
	/// </summary>
	/// <remarks>
	/// The log file written.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The log file written.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	public string LogFile
	{
		get {
			try { return obj.z(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// This property includes a set of properties related to proxy access.
	/// </summary>
	/// <remarks>
	/// This property controls the proxy server settings. If used, the component will try to access the network using the given proxy settings.<br/>
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("This property includes a set of properties related to proxy access.")]
	public Proxy Proxy
	{
		get
		{
			try { alviVia.eLi retVal__ = ((alviVia.etf)obj).cz(); return retVal__ == null ? null : new Proxy(retVal__); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.RT(value == null ? null : (alviVia.eLi)value.Unwrap()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return (Proxy != null);
	}

	/// <summary>
	/// Public keyring data.
	/// </summary>
	/// <remarks>
	/// Public keyring data used for encrypting or verifying the document.<br/>
	/// PublicKeyringData is used to set the public key data used for encrypting and verifying the document. This data cannot be set after a document has been processed (i.e. Post has already been called).<br/>
	/// PublicKeyringData can be set either as a string or as a byte array.<br/>
	/// The Component will automatically select the proper key to use based on the DataTo property if the keyring contains multiple public keys. Public key data is sent automatically by most implementations of the PGP protocol, the data in this property will be ignored when decrypting a recieved document.  PublicKeyringData is case sensitive.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Public keyring data.")]
	public byte[] PublicKeyringDataB
	{
		get {
			try { return obj.hb(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			// The array is cloned so that later changes by the caller do not alter the keyring
			// this component holds. Null is passed through as null.
			try { obj.cM(value == null ? null : (byte[])value.Clone()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Public keyring data.
	/// </summary>
	/// <remarks>
	/// Public keyring data used for encrypting or verifying the document.<br/>
	/// PublicKeyringData is used to set the public key data used for encrypting and verifying the document. This data cannot be set after a document has been processed (i.e. Post has already been called).<br/>
	/// PublicKeyringData can be set either as a string or as a byte array.<br/>
	/// The Component will automatically select the proper key to use based on the DataTo property if the keyring contains multiple public keys. Public key data is sent automatically by most implementations of the PGP protocol, the data in this property will be ignored when decrypting a recieved document.  PublicKeyringData is case sensitive.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[Description("Public keyring data.")]
	[DefaultValue("")]
	public string PublicKeyringData
	{
		get {
			// The string form is the byte value decoded with the component's current charset.
			// Binary keyring data may not round-trip through this property and should use
			// PublicKeyringDataB.
			try { return BSx.V(obj.hb(), ((alviVia.ewY)obj).H()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.cM(BSx.L(value,((alviVia.ewY)obj).H())); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Stores only value[offset, offset+length). For example, offset 4 and length 10 on a 20-byte
	/// array keep bytes 4 to 13.
	/// </summary>
	public void SetPublicKeyringData(byte[] value, int offset, int length) {
		try { obj.cM(alviVia.ewa.B(value, offset, length)); }
		catch(alviVia.ewr ie) { throw new IPWorksEDIGisbsenderException(ie);}
	}

	/// <summary />
	public void SetPGPParam(string name, string value) {
		// Parameter names and values are interpreted by the inner object. PGP_SIGNING_PASSPHRASE
		// is one of the names it uses when signing.
		RTKCheck();
		try { obj.n(name, value); }
		catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
	}

	/// <summary>
	/// Used to indicate the security options requested for the receipt.
	/// </summary>
	/// <remarks>
	/// Used to set the security parameters requested on the receipt. If blank, the receipt will not be signed. If set to (for example)<br/>
	///	<i>signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5</i><br/>
	/// the receipt will be signed using one of the standard signing protocols supported by the receiving system.
	/// </remarks>
	[Description("[1.6] Used to indicate the security options requested for the receipt.")]
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5")]
	public string ReceiptSecurity
	{
		get {
			try { return obj.ci(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.ci(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Indicates the protocol used to sign the receipt.
	/// </summary>
	/// <remarks>
	/// This read only property indicates the protocol used to sign the receipt.
	/// </remarks>
	[Description("[1.6] Indicates the protocol used to sign the receipt.")]
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[ReadOnly(true)]
	public string ReceiptSigningProtocol
	{
		get {
			try { return obj.ca(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Used to request a receipt.
	/// </summary>
	/// <remarks>
	/// Used to request a receipt.
	/// </remarks>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("GISBSender")]
	[Browsable(true)]
	[Description("[1.6] Used to request a receipt.")]
	[DefaultValue("")]
	public string ReceiptTo
	{
		get {
			try { return obj.cE(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.cE(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The type of receipt requested.
	/// </summary>
	/// <remarks>
	/// This property can be set to a comma separated list of items requested on the receipt.
	/// </remarks>
	[Description("[1.6] The type of receipt requested.")]
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("gisb-acknowledgement-receipt")]
	public string ReceiptType
	{
		get {
			try { return obj.cS(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.cS(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The HTTP headers provided for the Response .
	/// </summary>
	/// <remarks>
	/// The HTTP headers provided for the Response.
	/// </remarks>
	[Description("The HTTP headers provided for the Response .")]
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[ReadOnly(true)]
	public string ReplyHeaders
	{
		get {
			try { return obj.cM(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The status of the request.
	/// </summary>
	/// <remarks>
	/// Indicates the status of the request. The default value is "ok".
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The status of the request.")]
	[DefaultValue("ok")]
	[ReadOnly(true)]
	public string RequestStatus
	{
		get {
			try { return obj.cz(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The response returned from the server.
	/// </summary>
	/// <remarks>
	/// The response returned from the server.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The response returned from the server.")]
	[ReadOnly(true)]
	public byte[] ResponseContentB
	{
		get {
			try { return obj.cF(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The response returned from the server.
	/// </summary>
	/// <remarks>
	/// The response returned from the server.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The response returned from the server.")]
	[DefaultValue("")]
	public string ResponseContent
	{
		get {
			try { return BSx.V(obj.cF(), ((alviVia.ewY)obj).H()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Secret keyring data.
	/// </summary>
	/// <remarks>
	/// Secret keyring data. <br/>
	/// SecretKeyringData is used to set the secret key data used for encrypting and verifying the document. This data cannot be set after a document has been processed (i.e. Post has already been called).<br/>
	/// SecretKeyringData can be set either as a string or as a byte array.<br/>
	/// The Component will automatically select the proper key to use based on the DataFrom property if the keyring contains multiple public and secret keys. Private key data must be set for signing outgoing messages, or decrypting incoming messages. The data in this property will be ignored by HTTP clients.  SecretKeyringData is case sensitive.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Secret keyring data.")]
	public byte[] SecretKeyringDataB
	{
		get {
			try { return obj.hn(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			// The array is cloned so that later changes by the caller do not alter the stored key.
			// Null is passed through.
			try { obj.cF(value == null ? null : (byte[])value.Clone()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Secret keyring data.
	/// </summary>
	/// <remarks>
	/// Secret keyring data. <br/>
	/// SecretKeyringData is used to set the secret key data used for encrypting and verifying the document. This data cannot be set after a document has been processed (i.e. Post has already been called).<br/>
	/// SecretKeyringData can be set either as a string or as a byte array.<br/>
	/// The Component will automatically select the proper key to use based on the DataFrom property if the keyring contains multiple public and secret keys. Private key data must be set for signing outgoing messages, or decrypting incoming messages. The data in this property will be ignored by HTTP clients.  SecretKeyringData is case sensitive.
	/// </remarks>
	[DefaultValue("")]
	[Browsable(true)]
	[Category("GISBSender")]
	[Description("Secret keyring data.")]
	public string SecretKeyringData
	{
		get {
			// Decoded with the component's current charset, so binary secret keyring data should
			// go through SecretKeyringDataB.
			try { return BSx.V(obj.hn(), ((alviVia.ewY)obj).H()); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.cF(BSx.L(value,((alviVia.ewY)obj).H())); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Same slicing as SetPublicKeyringData: only length bytes starting at offset are stored.
	/// </summary>
	public void SetSecretKeyringData(byte[] value, int offset, int length) {
		try { obj.cF(alviVia.ewa.B(value, offset, length)); }
		catch(alviVia.ewr ie) { throw new IPWorksEDIGisbsenderException(ie);}
	}

	/// <summary>
	/// Whether or not to sign the data.
	/// </summary>
	/// <remarks>
	/// Whether or not to sign the payload data via PGP. <br/>
	/// If set to True the data will be signed prior to transmission.<br/>
	/// If set to True it is required that the sender's PGP private key data be set via the SecretKeyringData input string property. Additionally, if PGP_SIGNING_PASSPHRASE is set via SetPGPParam, it will be passed to the the private key to sign the data. <br/>
	/// The Component will automatically select the proper key to use based on the DataFrom property if the keyring contains multiple private keys.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Whether or not to sign the data.")]
	[DefaultValue(false)]
	public bool SignData
	{
		get {
			try { return obj.M(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.z(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Requires a license, like Post, and returns the component to the state the inner object
	/// defines as its reset state.
	/// </summary>
	public void Reset() {
		RTKCheck();
		try { obj.vm(); }
		catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
	}

	/// <summary>
	/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
	/// </summary>
	/// <remarks>
	/// This property should be set in situations where the certificate returned by the server is known to be valid even if the component can not verify its validity (bad chain, bad CA, etc.)<br/>
	/// SSLAcceptServerCert allows a specific certificate to be accepted by the client. To accept multiple certificates, the OnSSLServerAuthentication event should be used.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	public Certificate SSLAcceptServerCert
	{
		get {
			try { alviVia.etP retVal__ = obj.UW(); return retVal__ == null ? null : new Certificate(retVal__); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
		set {
			// Null clears the accepted certificate. Otherwise the wrapped inner certificate is
			// passed, not a copy.
			try { obj.OJ( value == null ? null : (alviVia.etP)value.Unwrap() ); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {
		return (SSLAcceptServerCert != null);
	}

	/// <summary>
	/// The certificate to be used during SSL negotiation.
	/// </summary>
	/// <remarks>
	/// The contents of the certificate are used during SSL negotiation in case the server requests a client certificate.<br/>
	/// The following method can be used to load a stored certificate:<br/>
	///		<i> Component.SSLCert = Certificate.LoadStore(storeType, storeName, storePassword, subject)</i><br/>
	/// In addition, the certificate can also be loaded from a file or from a buffer using one of the following:<br/>	
	///		<i>Component.SSLCert = Certificate.LoadFile(path, password)</i><br/>
	///		<i>Component.SSLCert = Certificate.LoadBytes(buffer, password)</i>
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("The certificate to be used during SSL negotiation.")]
	public Certificate SSLCert
	{
		get {
			try { alviVia.etP retVal__ = obj.UQ(); return retVal__ == null ? null : new Certificate(retVal__); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
		set {
			try { obj.Op( value == null ? null : (alviVia.etP)value.Unwrap() ); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		return (SSLCert != null);
	}

	/// <summary>
	/// This specifies the SSL/TLS implementation to use.
	/// </summary>
	/// <remarks>
	/// When set to sslpAutomatic (default), the implementation is automatically selected based on the circumstances.
	/// </remarks>
	[Category("GISBSender")]
	[DefaultValue(GisbsenderSSLProviders.sslpAutomatic)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This specifies the SSL/TLS implementation to use.")]
	public GisbsenderSSLProviders SSLProvider
	{
		get {
			try { return (GisbsenderSSLProviders) obj.Er(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.nY((int) value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The server certificate for the last established connection.
	/// </summary>
	/// <remarks>
	/// If event SSLServerAuthentication fires with the accept parameter set to True, this property can be checked to verify the server's effective identity.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The server certificate for the last established connection.")]
	[ReadOnly(true)]
	public Certificate SSLServerCert
	{
		get {
			try { alviVia.etP retVal__ = obj.UK(); return retVal__ == null ? null : new Certificate(retVal__); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {
		// Read-only and refreshed by each connection, so it is never written to designer code.
		return false;
	}

	/// <summary>
	/// The subject of the message.
	/// </summary>
	/// <remarks>
	/// The subject of the message.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The subject of the message.")]
	[DefaultValue("")]
	public string Subject
	{
		get {
			try { return obj.hv(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.cj(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// A timeout for the component.
	/// </summary>
	/// <remarks>
	/// A timeout for the component. If the Timeout value is exceeded after an operation has started the component will return control to the caller, and will fire the Error event with the error description indicating that the Timeout period has elapsed.
	/// </remarks>
	[Description("A timeout for the component.")]
	[Browsable(true)]
	[Category("GISBSender")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(60)]
	public int Timeout
	{
		get {
			// The timeout value is read through a different interface from the one used to set it,
			// and it is stored in seconds, matching the default of 60 set in the constructor.
			try { return obj.B(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.Tr(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// The transaction ID of the message.
	/// </summary>
	/// <remarks>
	/// The transaction ID of the message.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The transaction ID of the message.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	public string TransactionId
	{
		get {
			try { return obj.cj(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary>
	/// Information about the user agent.
	/// </summary>
	/// <remarks>
	/// Information about the user agent (i.e. Name, and OS type).  This data is provided as a HTTP Header.
	/// </remarks>
	[Category("GISBSender")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Information about the user agent.")]
	[DefaultValue("IPWorks EDI GISBSender Component - www.nsoftware.com")]
	public string UserAgent
	{
		get {
			try { return ((alviVia.etf)obj).hd(); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}

		set {
			try { obj.GB(value); }
			catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
		}
	}

	/// <summary />
	public void SetUploadStream(System.IO.Stream uploadStream) {
		RTKCheck();
		// The stream becomes the stream the GISB data is read from.
		try { obj.a().R((alviVia.BSi) uploadStream); }
		catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
	}
	/// <summary>
	///	Information about the component.
	/// </summary>
	/// <remarks>
	///	Information about the component including its version and build date.
	/// </remarks>
	[Description("Information about the component. Click to visit the product web page.")]
	[Editor("nsoftware.IPWorksEDI.AboutGisbsenderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[ParenthesizePropertyName(true)]
	[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
	public string About
	{
		get { return "IPWorks EDI 2022 [Build 8797]"; }
		// The setter ignores the value so that the designer can assign the property without error
		// while the text stays fixed.
		set {  }
	}

	/// <summary />
	public string Config(string configurationString) {
		// These four names match exactly and case-sensitively, and they answer without a license
		// check. Every other setting requires RTKCheck.
		if (configurationString == "NodeID") return alviVia.BhC.F();
		else if (configurationString == "BuildInfo") return "22.0.8797";
		else if (configurationString == "MajorVersion") return "22";
		else if (configurationString == "LicenseInfo") return alviVia.Jai.E(97, typeof(Gisbsender), rtk, "");
		// A UseFIPSCompliantAPI assignment, matched case-insensitively after leading whitespace
		// and only with "=" after the first character, triggers an extra licensing call before the
		// value reaches the inner object. A plain read of the name does not trigger it.
		if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) Jai.E(rtk);
		RTKCheck();
		// Null and every unrecognized string are passed to the inner object, which decides whether
		// the text is a read or an assignment.
		try { return obj.TO(configurationString); }
		catch(alviVia.ewr e) { throw new IPWorksEDIGisbsenderException(e);}
	}

	/// <summary />
	public delegate void OnConnectedHandler(object sender, GisbsenderConnectedEventArgs e);
	/// <summary />
	public delegate void OnDisconnectedHandler(object sender, GisbsenderDisconnectedEventArgs e);
	/// <summary />
	public delegate void OnEndTransferHandler(object sender, GisbsenderEndTransferEventArgs e);
	/// <summary />
	public delegate void OnErrorHandler(object sender, GisbsenderErrorEventArgs e);
	/// <summary />
	public delegate void OnHeaderHandler(object sender, GisbsenderHeaderEventArgs e);
	/// <summary />
	public delegate void OnLogHandler(object sender, GisbsenderLogEventArgs e);
	/// <summary />
	public delegate void OnSSLServerAuthenticationHandler(object sender, GisbsenderSSLServerAuthenticationEventArgs e);
	/// <summary />
	public delegate void OnSSLStatusHandler(object sender, GisbsenderSSLStatusEventArgs e);
	/// <summary />
	public delegate void OnSetCookieHandler(object sender, GisbsenderSetCookieEventArgs e);
	/// <summary />
	public delegate void OnStartTransferHandler(object sender, GisbsenderStartTransferEventArgs e);
	/// <summary />
	public delegate void OnTransferHandler(object sender, GisbsenderTransferEventArgs e);

  }
}
