using alviVia;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

using System.Security.Permissions;
using System.ComponentModel.Design;

using System.Threading;
using System.Threading.Tasks;



namespace nsoftware.IPWorksEDI {
	/// <summary>The MLLPServer component is used to receive HL7 data over a TCP/IP link.</summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(MllpserverExtraValues))]
	public class Mllpserver : System.ComponentModel.Component
	, Bii, eoi
	{
		#region HttpContext
		/// <summary>
		/// Any exception while resolving the context is treated as having no context.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}
		#endregion

		#region Private
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private SyncMllpServerEngine obj;
		private object syncObj;
		private string rtk;
		private System.ComponentModel.License lob;
		private SynchronizationContext invoker;
		#endregion

		#region Constructors and Destructors
		public Mllpserver() : this(null, null) {}
		public Mllpserver(string rtk) : this(null, rtk) {}

		public Mllpserver(System.ComponentModel.IContainer container)
			: this(container, null)
		{
		}

		private bool rtk_pass = false;
		/// <summary>
		/// The other constructors funnel here. container and rtk may each be null.
		/// </summary>
		public Mllpserver(System.ComponentModel.IContainer container, string rtk)
		{
			if (container != null)
				container.Add(this);

			// The initial settings use the same calls as the DefaultTimeout, KeepAlive, LocalPort
			// and SSLAuthenticateClients setters, with values matching their DefaultValue
			// attributes: 0, false, 0, false. An ewr thrown during this setup is swallowed, so
			// construction still proceeds to the license check.
			try
			{
				syncObj = new object();
				obj = new SyncMllpServerEngine(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
			

				obj.a(0);

				obj.Ov(false);

				obj.OZ(0);

				obj.Tp(false);

			}
			catch (ewr ex)
			{
			}

			// An explicit runtime key skips LicenseManager entirely and is checked through
			// RTKCheck.
			if (rtk != null)
			{
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// Swaps the process-wide LicenseManager context for the duration of the
				// validation. The finally block always unlocks and restores the previous context,
				// so other components see the original context afterwards.
				lock (typeof(LicenseManager))
				{
					LicenseContext currentContext = LicenseManager.CurrentContext;
					try
					{
						LicenseManager.CurrentContext = new Jat();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Mllpserver), this);
					}
					catch (Exception)
					{
						// license fail
					}
					finally
					{
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentContext;
					}
				}
			}
			else
			{
				// LicenseManager.Validate throws LicenseException on failure, so construction
				// fails in this branch when no license is found.
				lob = LicenseManager.Validate(typeof(Mllpserver), this);
			}
		}

		/// <summary>
		/// Releases the license before the inner object. Disposing twice is harmless for lob
		/// because it is nulled. obj is not nulled, so its Dispose may run again.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs even when releasing the license or inner object throws.
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Public Instance Methods
		#region Config
		/// <summary>Sets or retrieves a configuration setting.</summary>
		public string Config(string configurationString) {
			 if (configurationString == "NodeID") return BhC.F();
			 else if (configurationString == "BuildInfo") return "22.0.8797";
			 else if (configurationString == "MajorVersion") return "22";
			 else if (configurationString == "LicenseInfo") return Jai.E(82, typeof(Mllpserver), rtk, "");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			Jai.E(rtk);
			}
			RTKCheck();
			try {
				return obj.TO(configurationString);
			}
			catch (ewr ex) {
				throw new IPWorksEDIMllpserverException(ex);
			}
		}

		#endregion
		#region Disconnect
		/// <summary>
		/// Disconnects an MLLP client.
		/// </summary>
		/// <param name="connectionId">The ID of the connection.</param>
		public void Disconnect(string connectionId)
		{
			 RTKCheck();
			try
			{
				obj.Y(connectionId);
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region DoEvents
		///<summary>
		///Processes events from the internal message queue.
		///</summary>
		public void DoEvents()
		{
			 RTKCheck();
			try
			{
				obj.vc();
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region Interrupt
		///<summary>
		///Interrupts the current operation on a connection.
		///</summary>
		///
		///<param name="connectionId">The connection to interrupt.</param>
		public void Interrupt(string connectionId)
		{
			 RTKCheck();
			try
			{
				((exB)obj).R(connectionId);
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region Reset
		///<summary>
		///Resets the state of the control.
		///</summary>
		public void Reset()
		{
			 RTKCheck();
			try
			{
				obj.vm();
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region Send
		/// <summary>
		/// Sends data to an MLLP client.
		/// </summary>
		/// <param name="connectionId">The connection to send data out on.</param>
		public void Send(string connectionId)
		{
			 RTKCheck();
			try
			{
				obj.g(connectionId);
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region Shutdown
		///<summary>
		///Shuts down the component.
		///</summary>
		public void Shutdown()
		{
			RTKCheck();
			try
			{
				((exB)obj).V();
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region StartListening
		/// <summary>
		/// Starts listening for connection requests from HL7 sending clients.
		/// </summary>
		public void StartListening()
		{
			RTKCheck();
			try
			{
				obj.X();
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion
		#region StopListening
		/// <summary>
		/// Stops listening for new connection requests.
		/// </summary>
		///
		/// <remarks>
		/// StopListening instructs this component to stop listening for new connection requests.
		/// </remarks>
		public void StopListening()
		{
			RTKCheck();
			try
			{
				obj.R();
			}
			catch(ewr ex)
			{
				throw new IPWorksEDIMllpserverException(ex);
			}
		}
		#endregion

		#endregion
		#region ACK Events

		/// <summary>
		///Fires immediately after receiving an acknowledgement from a client.
		/// </summary>
		[Description("Fires immediately after receiving an acknowledgement from a client.")]
		public event OnAckInHandler OnAckIn;
		public delegate void OnAckInHandler(object sender, MllpserverAckInEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAckIn(string connectionId, bool accepted)
		{
			if (OnAckIn != null)
			{
				MllpserverAckInEventArgs e = new MllpserverAckInEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._Accepted = accepted;

			try
			{
				// Handlers are marshalled only when a context is set and it is not the current
				// one. Otherwise they run inline, which also avoids a self-post that would wait on
				// itself.
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnAckIn, e);
				} else OnAckIn(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the AckIn event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///Fires immediately before sending an acknowledgement to a client.
		/// </summary>
		[Description("Fires immediately before sending an acknowledgement to a client.")]
		public event OnAckOutHandler OnAckOut;
		public delegate void OnAckOutHandler(object sender, MllpserverAckOutEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAckOut(string connectionId, bool[] accept)
		{
			if (OnAckOut != null)
			{
				MllpserverAckOutEventArgs e = new MllpserverAckOutEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				// Only index 0 is read, so accept must have at least one element or this throws
				// before any handler runs.
				e._Accept = accept[0];

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnAckOut, e);
				} else OnAckOut(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the AckOut event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
				// The write-back happens even when the handler threw, so any value it set before
				// failing still takes effect.
				accept[0] = e._Accept;
			}
		}

		#endregion
		#region Options Events

		/// <summary>
		///This event is fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		public delegate void OnConnectedHandler(object sender, MllpserverConnectedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(string connectionId, int statusCode, string description)
		{
			if (OnConnected != null)
			{
				MllpserverConnectedEventArgs e = new MllpserverConnectedEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnConnected, e);
				} else OnConnected(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///This event is fired when a request for connection comes from a remote host.
		/// </summary>
		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event OnConnectionRequestHandler OnConnectionRequest;
		public delegate void OnConnectionRequestHandler(object sender, MllpserverConnectionRequestEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionRequest(string address, int port, bool[] accept)
		{
			if (OnConnectionRequest != null)
			{
				MllpserverConnectionRequestEventArgs e = new MllpserverConnectionRequestEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Address = address;
				e._Port = port;
				e._Accept = accept[0];

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnConnectionRequest, e);
				} else OnConnectionRequest(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		public delegate void OnDisconnectedHandler(object sender, MllpserverDisconnectedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(string connectionId, int statusCode, string description)
		{
			if (OnDisconnected != null)
			{
				MllpserverDisconnectedEventArgs e = new MllpserverDisconnectedEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._StatusCode = statusCode;
				e._Description = description;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnDisconnected, e);
				} else OnDisconnected(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///Fires after incoming HL7 data finishes transferring.
		/// </summary>
		[Description("Fires after incoming HL7 data finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, MllpserverEndTransferEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(string connectionId)
		{
			if (OnEndTransfer != null)
			{
				MllpserverEndTransferEventArgs e = new MllpserverEndTransferEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnEndTransfer, e);
				} else OnEndTransfer(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///This event fires information about errors during data delivery.
		/// </summary>
		[Description("This event fires information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, MllpserverErrorEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(string connectionId, int errorCode, string description)
		{
			if (OnError != null)
			{
				MllpserverErrorEventArgs e = new MllpserverErrorEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnError, e);
				} else OnError(this, e);
			} catch (Exception ex) {
				// Unlike the other Fire methods, this one does not call ReportEventError. A
				// failing OnError handler would otherwise re-enter OnError.
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///Provides logging information.
		/// </summary>
		[Description("Provides logging information.")]
		public event OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, MllpserverLogEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string connectionId, int logLevel, string message, string logType)
		{
			if (OnLog != null)
			{
				MllpserverLogEventArgs e = new MllpserverLogEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnLog, e);
				} else OnLog(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);

					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///This event is fired when the client presents its credentials to the server.
		/// </summary>
		[Description("This event is fired when the client presents its credentials to the server.")]
		public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication;
		public delegate void OnSSLClientAuthenticationHandler(object sender, MllpserverSSLClientAuthenticationEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLClientAuthentication != null)
			{
				MllpserverSSLClientAuthenticationEventArgs e = new MllpserverSSLClientAuthenticationEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnSSLClientAuthentication, e);
				} else OnSSLClientAuthentication(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///This event fires when a Secure Sockets Layer (SSL) connection is requested.
		/// </summary>
		[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
		public event OnSSLConnectionRequestHandler OnSSLConnectionRequest;
		public delegate void OnSSLConnectionRequestHandler(object sender, MllpserverSSLConnectionRequestEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
		{
			if (OnSSLConnectionRequest != null)
			{
				MllpserverSSLConnectionRequestEventArgs e = new MllpserverSSLConnectionRequestEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._SupportedCipherSuites = supportedCipherSuites;
				e._SupportedSignatureAlgs = supportedSignatureAlgs;
				e._CertStoreType = certStoreType[0];
				e._CertStore = certStore[0];
				e._CertPassword = certPassword[0];
				e._CertSubject = certSubject[0];

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnSSLConnectionRequest, e);
				} else OnSSLConnectionRequest(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
				// These copies run after the handler has returned or failed, so partial changes
				// made before an exception are kept.
				certStoreType[0] = e._CertStoreType;
				certStore[0] = e._CertStore;
				certPassword[0] = e._CertPassword;
				certSubject[0] = e._CertSubject;
			}
		}

		/// <summary>
		///This event is fired to show the progress of the secure connection.
		/// </summary>
		[Description("This event is fired to show the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, MllpserverSSLStatusEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string connectionId, string message)
		{
			if (OnSSLStatus != null)
			{
				MllpserverSSLStatusEventArgs e = new MllpserverSSLStatusEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._Message = message;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnSSLStatus, e);
				} else OnSSLStatus(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///Fires before incoming HL7 data begins transferring.
		/// </summary>
		[Description("Fires before incoming HL7 data begins transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, MllpserverStartTransferEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(string connectionId)
		{
			if (OnStartTransfer != null)
			{
				MllpserverStartTransferEventArgs e = new MllpserverStartTransferEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnStartTransfer, e);
				} else OnStartTransfer(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}

		/// <summary>
		///Fires during incoming data transfer.
		/// </summary>
		[Description("Fires during incoming data transfer.")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, MllpserverTransferEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(string connectionId, long bytesTransferred, byte[] data)
		{
			if (OnTransfer != null)
			{
				MllpserverTransferEventArgs e = new MllpserverTransferEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ConnectionId = connectionId;
				e._BytesTransferred = bytesTransferred;
				e._dataB = data;

			try
			{
				if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
					InvokeEvent(OnTransfer, e);
				} else OnTransfer(this, e);
			} catch (Exception ex) {
				ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);


					ReportEventError(exc);
					obj.TT(exc);
			}
			}
		}
		#endregion

		#region ReportEventError
		/// <summary>
		/// Raises OnError for a handler failure in another event. ConnectionId and Charset are left
		/// unset here, unlike in FireError. OnError is called directly, not through InvokeThrough,
		/// so it runs on the current thread.
		/// </summary>
		private void ReportEventError(ewr ce) {
			if (OnError != null) {
				MllpserverErrorEventArgs e = new MllpserverErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}
		#endregion

		#region SyncContext
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			// Setting null makes every event run inline on the thread that raises it.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks the calling thread until it
		/// finishes, so out-values such as Accept are final when the Fire method reads them back.
		/// Holding syncObj for the whole wait means only one marshalled event runs at a time per
		/// component.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try {
						// DynamicInvoke wraps a handler exception in TargetInvocationException; the
						// inner exception is rethrown after the wait, so the Fire method's catch
						// receives the handler's own exception.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						finished = true;
					}
				}, null);

				// Polls in 10-unit waits on syncObj until the posted delegate sets finished. The
				// finally block sets the flag even when the handler throws, so a failing handler
				// does not leave this loop spinning.
				while(!finished) {
					ewz.F(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// The getter and setter go through different calls on obj, so the value read back is
			// whatever obj.M returns.
			get { return obj.M(); }
			set { obj.Tl(value); }
		}
		#endregion

		#region RTK
		#region Data & Methods
		[Browsable (false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("MLLPServer")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// When no key is held, a key is derived and cached in rtk. A failure yields the empty
			// string and leaves rtk null, so the next read tries again.
			get {
				if (rtk != null && rtk.Length > 0) return rtk; else {
					try {
						int initLvl = 0;
						rtk = Jai.o(82, typeof(Mllpserver), ref initLvl);
					} catch (Exception) {
						// ignore licensing errors
					}
					return (rtk == null) ? "" : rtk;
				}
			}
			// Null or empty values leave the current key unchanged. "-" is the only way to clear
			// it to null.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null; // Allows design-time-only licensing
			}
		}

		/// <summary>
		/// Checks the runtime key only on the first call per instance. Later calls return at once,
		/// so changing RuntimeLicense after the first check has no effect on this flag.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				// If Jai.u throws, rtk_pass stays false and the next call repeats the check.
				Jai.u(82, typeof(Mllpserver), rtk);
				rtk_pass = true;
			}
		}
		#endregion
		#endregion

		#region Properties
		#region About
		[Category("About")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutMllpserverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
			}
		#endregion

		#region Connections
		/// <summary>
		/// A map of connected clients.
		/// </summary>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A map of connected clients.")]
		[Category("MLLPServer")]
		public MLLPConnectionMap Connections{
			// Each read wraps a fresh map around obj.gp(), so callers should not rely on getting
			// the same map instance twice.
			get {
				try { return new MLLPConnectionMap(obj.gp()); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region DefaultTimeout
		/// <summary>
		/// This property includes an initial timeout value to be used by incoming connections.
		/// </summary>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Description("This property includes an initial timeout value to be used by incoming connections.")]
		[Category("MLLPServer")]
		public int DefaultTimeout{
			get {
				try { return obj.Y(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.a(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region KeepAlive
		/// <summary>
		/// When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		///
		/// <remarks>
		/// TCP KEEPALIVEs are enabled when this property is set to True. When TCP KEEPALIVEs are enabled, the connection is checked to verify that it is still up after a period of inactivity.
		/// </remarks>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		[Category("MLLPServer")]
		public bool KeepAlive{
			get {
				try { return obj.vf(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.Ov(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region Listening
		/// <summary>
		/// If set to True, the component accepts incoming connections on LocalPort.
		/// </summary>
		[Browsable (false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Description("If set to True, the component accepts incoming connections on LocalPort.")]
		[Category("MLLPServer")]
		public bool Listening{
			get {
				try { return ((exf)obj).S(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				RTKCheck();
				try { obj.OQ(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region LocalHost
		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		///
		/// <remarks>
		/// Use LocalHost to specify which interface on the local host to use during connections. If left blank, the default interface is used.
		/// </remarks>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("MLLPServer")]
		public string LocalHost{
			get {
				try { return obj.UI(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.Oh(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region LocalPort
		/// <summary>
		/// This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.
		/// </summary>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
		[Category("MLLPServer")]
		public int LocalPort{
			get {
				try { return obj.Uy(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.OZ(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region SSLAuthenticateClients
		/// <summary>
		/// If set to True, the server asks the client(s) for a certificate.
		/// </summary>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Description("If set to True, the server asks the client(s) for a certificate.")]
		[Category("MLLPServer")]
		public bool SSLAuthenticateClients{
			get {
				try { return obj.vI(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.Tp(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region SSLCert
		/// <summary>
		/// The certificate to be used during SSL negotiation.
		/// </summary>
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("MLLPServer")]
		public Certificate SSLCert{
			get {
				try {
					// A null certificate from obj maps to null rather than to an empty
					// Certificate.
					etP retVal = obj.UQ();
					return (retVal == null) ? null : new Certificate(retVal);
				}
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				// Setting null passes null through so the certificate can be cleared.
				try { obj.Op(value == null ? null : value.Unwrap()); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}

		/// <summary>
		/// The designer serializes SSLCert only when one is set. This getter can throw
		/// IPWorksEDIMllpserverException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}
		#endregion

		#region SSLEnabled
		/// <summary>
		/// Whether TLS/SSL is enabled.
		/// </summary>
		///
		/// <remarks>
		/// This property determines if the component should establish a secure connection to the remote host. In order for a secure connection to be accepted successfully, SSL must be enabled on both ends, and proper credentials must be made available on each end of the connection. The credentials for the component are determined by the SSLCert* properties.
		/// </remarks>
		[Browsable (false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Description("Whether TLS/SSL is enabled.")]
		[Category("MLLPServer")]
		public bool SSLEnabled{
			get {
				try { return obj.Ei(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.nC(value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#region Version
		/// <summary>
		/// The MLLP version to use.
		/// </summary>
		[Browsable (false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(MllpserverVersions.mvVersion2)]
		[Description("The MLLP version to use.")]
		[Category("MLLPServer")]
		public MllpserverVersions Version{
			get {
				// The cast does not validate the value, so an int with no MllpserverVersions
				// member comes back as an unnamed enum value.
				try { return (MllpserverVersions) obj.k(); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
			set {
				try { obj.k((int) value); }
				catch (ewr e) { throw new IPWorksEDIMllpserverException(e); }
			}
		}
		#endregion

		#endregion
	}


	
	#region EventArg Classes
	#region MllpserverAckInEventArgs

	/// <summary>
	/// Event data is set through the internal fields by the Fire methods. Only Charset is writable
	/// by handlers here.
	/// </summary>
	public class MllpserverAckInEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal bool _Accepted;
		/// <summary>Whether the received acknowledgement indicates acceptance.</summary>
		public bool Accepted {
			get { return _Accepted; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverAckInEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("Accepted=");
			args.Append(_Accepted);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverAckOutEventArgs

	/// <summary>
	/// Accept is writable, and FireAckOut copies it back to the caller after the handlers run.
	/// </summary>
	public class MllpserverAckOutEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal bool _Accept;
		/// <summary>Whether the outgoing acknowledgement accepts the message.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value;  }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverAckOutEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("Accept=");
			args.Append(_Accept);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverConnectedEventArgs

	public class MllpserverConnectedEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal int _StatusCode;
		/// <summary>A result code for the event.</summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description;
		/// <summary>An explanation for the event (e.g. error explanation).</summary>
		public string Description {
			get { return _Description; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverConnectedEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("StatusCode=");
			args.Append(_StatusCode);
			args.Append(", ");
			args.Append("Description=");
			args.Append(_Description);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverConnectionRequestEventArgs

	/// <summary>
	/// Accept is writable, and FireConnectionRequest copies it back to the caller after the
	/// handlers run.
	/// </summary>
	public class MllpserverConnectionRequestEventArgs : System.EventArgs {
		internal string _Address;
		/// <summary>The remote IP for the incoming connection.</summary>
		public string Address {
			get { return _Address; }
		}
		internal int _Port;
		/// <summary>The remote port for the incoming connection.</summary>
		public int Port {
			get { return _Port; }
		}
		internal bool _Accept;
		/// <summary>An indication of whether or not the incoming connection will be accepted.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value;  }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverConnectionRequestEventArgs");
			args.Append("Address=");
			args.Append(_Address);
			args.Append(", ");
			args.Append("Port=");
			args.Append(_Port);
			args.Append(", ");
			args.Append("Accept=");
			args.Append(_Accept);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverDisconnectedEventArgs

	public class MllpserverDisconnectedEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal int _StatusCode;
		/// <summary>The type of error generated.</summary>
		public int StatusCode {
			get { return _StatusCode; }
		}
		internal string _Description;
		/// <summary>A description of the reason the connection was closed.</summary>
		public string Description {
			get { return _Description; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverDisconnectedEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("StatusCode=");
			args.Append(_StatusCode);
			args.Append(", ");
			args.Append("Description=");
			args.Append(_Description);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverEndTransferEventArgs

	public class MllpserverEndTransferEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverEndTransferEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverErrorEventArgs

	public class MllpserverErrorEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal int _ErrorCode;
		/// <summary>The type of error generated.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal string _Description;
		/// <summary>A description of the error.</summary>
		public string Description {
			get { return _Description; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		public MllpserverErrorEventArgs() {}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverErrorEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("ErrorCode=");
			args.Append(_ErrorCode);
			args.Append(", ");
			args.Append("Description=");
			args.Append(_Description);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverLogEventArgs

	public class MllpserverLogEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal int _LogLevel;
		/// <summary>The level of detail of the message.</summary>
		public int LogLevel {
			get { return _LogLevel; }
		}
		internal string _Message;
		/// <summary>A message describing the event.</summary>
		public string Message {
			get { return _Message; }
		}
		internal string _LogType;
		/// <summary>The type of log entry.</summary>
		public string LogType {
			get { return _LogType; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverLogEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("LogLevel=");
			args.Append(_LogLevel);
			args.Append(", ");
			args.Append("Message=");
			args.Append(_Message);
			args.Append(", ");
			args.Append("LogType=");
			args.Append(_LogType);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverSSLClientAuthenticationEventArgs

	/// <summary>
	/// Accept is writable and is copied back by FireSSLClientAuthentication after the handlers run.
	/// </summary>
	public class MllpserverSSLClientAuthenticationEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal byte[] _CertEncodedB;
		/// <summary>The entire encoded client certificate.</summary>
		public byte[] CertEncoded {
			get { return _CertEncodedB; }
		}
		internal string _CertSubject;
		/// <summary>The subject of the client certificate.</summary>
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertIssuer;
		/// <summary>The issuer of the client certificate.</summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _Status;
		/// <summary>The status of the client certificate.</summary>
		public string Status {
			get { return _Status; }
		}
		internal bool _Accept;
		/// <summary>An indication from the server if the client was accepted.</summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value;  }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverSSLClientAuthenticationEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("CertEncoded=");
			// Convert.ToBase64String throws ArgumentNullException when CertEncoded is null.
			args.Append(Convert.ToBase64String(_CertEncodedB));
			args.Append(", ");
			args.Append("CertSubject=");
			args.Append(_CertSubject);
			args.Append(", ");
			args.Append("CertIssuer=");
			args.Append(_CertIssuer);
			args.Append(", ");
			args.Append("Status=");
			args.Append(_Status);
			args.Append(", ");
			args.Append("Accept=");
			args.Append(_Accept);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverSSLConnectionRequestEventArgs

	/// <summary>
	/// The four certificate properties are writable and are copied back by FireSSLConnectionRequest
	/// after the handlers run.
	/// </summary>
	public class MllpserverSSLConnectionRequestEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal string _SupportedCipherSuites;
		/// <summary>The cipher suites that are supported by the remote host.</summary>
		public string SupportedCipherSuites {
			get { return _SupportedCipherSuites; }
		}
		internal string _SupportedSignatureAlgs;
		/// <summary>The list of signature algorithms that are supported by the remote host.</summary>
		public string SupportedSignatureAlgs {
			get { return _SupportedSignatureAlgs; }
		}
		internal int _CertStoreType;
		/// <summary>The type of certificate store for the certificate.</summary>
		public int CertStoreType {
			get { return _CertStoreType; }
			set { _CertStoreType = value;  }
		}
		internal string _CertStore;
		/// <summary>The certificate store for the certificate.</summary>
		public string CertStore {
			get { return _CertStore; }
			set { _CertStore = value;  }
		}
		internal string _CertPassword;
		/// <summary>The password for the certificate store.</summary>
		public string CertPassword {
			get { return _CertPassword; }
			set { _CertPassword = value;  }
		}
		internal string _CertSubject;
		/// <summary>The subject of the certificate.</summary>
		public string CertSubject {
			get { return _CertSubject; }
			set { _CertSubject = value;  }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverSSLConnectionRequestEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("SupportedCipherSuites=");
			args.Append(_SupportedCipherSuites);
			args.Append(", ");
			args.Append("SupportedSignatureAlgs=");
			args.Append(_SupportedSignatureAlgs);
			args.Append(", ");
			args.Append("CertStoreType=");
			args.Append(_CertStoreType);
			args.Append(", ");
			args.Append("CertStore=");
			args.Append(_CertStore);
			args.Append(", ");
			args.Append("CertPassword=");
			args.Append(_CertPassword);
			args.Append(", ");
			args.Append("CertSubject=");
			args.Append(_CertSubject);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverSSLStatusEventArgs

	public class MllpserverSSLStatusEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal string _Message;
		/// <summary>A message describing the progress of the secure connection.</summary>
		public string Message {
			get { return _Message; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverSSLStatusEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("Message=");
			args.Append(_Message);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverStartTransferEventArgs

	public class MllpserverStartTransferEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverStartTransferEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion
	#region MllpserverTransferEventArgs

	public class MllpserverTransferEventArgs : System.EventArgs {
		internal string _ConnectionId;
		/// <summary>A string identifying the client.</summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		/// <summary>
		/// This is a running total for the connection, not the length of data in this event.
		/// </summary>
		internal long _BytesTransferred;
		/// <summary>The total number of bytes transferred (so far) via the current connection.</summary>
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		internal byte[] _dataB;
		/// <summary>The data received.</summary>
		public byte[] data {
			get { return _dataB; }
		}
		private string charset;

		/// <summary>The character set for strings returned by the component.</summary>
		public string Charset {
			get { return charset; }
			set { charset = value;  }
		}

		///<summary>
		///Returns string representation of event args.
		///</summary>
		public override string ToString() {
			StringBuilder args = new StringBuilder();
			args.Append("[MllpserverTransferEventArgs");
			args.Append("ConnectionId=");
			args.Append(_ConnectionId);
			args.Append(", ");
			args.Append("BytesTransferred=");
			args.Append(_BytesTransferred);
			args.Append(", ");
			args.Append("data=");
			// Convert.ToBase64String throws ArgumentNullException when data is null.
			args.Append(Convert.ToBase64String(_dataB));
			args.Append("]");
			return args.ToString();
		}
	}
	#endregion

	#endregion
}
