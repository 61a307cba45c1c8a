/*
 * Wraps one engine object in a designer-friendly Component for exchanging HL7 data with a server
 * over MLLP. Nearly every property and method forwards to that engine and rethrows its alviVia.ewr
 * exceptions as IPWorksEDIMllpclientException. The constructor creates the engine, seeds its
 * defaults and validates a license, and most operations first run RTKCheck, whose work happens
 * only once per instance. The public Fire methods build event argument objects and run the
 * subscribed handlers, either directly or marshalled through the InvokeThrough
 * SynchronizationContext. Handler exceptions go to the Error event and are handed to the engine's
 * TT call. The syncObj lock is shared by the engine and the marshalling wait, and Dispose releases
 * the license before the engine.
 */
using IPWorksEDIInternal;
using System;
using System.ComponentModel;
using System.Threading;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	///   The Mllpclient component provides the ability to communicate with a HL7 server over MLLP (Minimum Lower Layer Protocol).
	///
	///  <para> <b>Release Version: 22.0.8797</b></para>
	///  <para>The component connects to a TCP port where the server is listening, optionally over TLS/SSL, sends the HL7 data supplied as a string, byte array, file or stream, and receives the acknowledgement returned by the server. The Connect() and Disconnect() methods allow explicit control over the connection state.</para>
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(MllpclientExtraValues))]
	public class Mllpclient : System.ComponentModel.Component, alviVia.BiL {

		/// <summary>
		/// Engine behind every property and method; each accessor catches its alviVia.ewr and
		/// rethrows it wrapped, so callers only see IPWorksEDIMllpclientException.
		/// </summary>
		private alviVia.SyncMllpClientEngine obj;

		/// <summary>
		/// Lock object created once per instance and handed both to the engine and to InvokeEvent,
		/// which holds it while waiting for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key; null means none has been supplied or derived yet. RuntimeLicense,
		/// RTKCheck and Config("LicenseInfo") all read it.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Set only by the last branch of the constructor; MyDispose disposes it and sets it back
		/// to null.
		/// </summary>
		private System.ComponentModel.License license;

		/// <summary>
		/// Shared key for LicenseManager.LockContext and UnlockContext; the same object must be
		/// passed to both calls or the unlock does not match the lock.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Returned by GetHttpContext whenever it is non-null; nothing in this class assigns it
		/// after this initializer.
		/// </summary>
		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx if set, otherwise GetHttpContextBase, and turns any exception from
		/// either into null so the constructor's license branch cannot fail here.
		/// </summary>
		private static object GetHttpContext() {
		  try {
		    return httpCtx ?? GetHttpContextBase();
		  } catch {
		    return null;
		}
		}

		/// <summary>
		/// Always returns null, so GetHttpContext yields null unless httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// One field per event, each holding the combined multicast delegate of its subscribers. A
		/// null field means no subscriber, and the matching Fire method then skips building its
		/// arguments.
		/// </summary>
		private OnAckInHandler ackInHandler;
		private OnAckOutHandler ackOutHandler;
		private OnConnectedHandler connectedHandler;
		private OnConnectionStatusHandler connectionStatusHandler;
		private OnDisconnectedHandler disconnectedHandler;
		private OnEndTransferHandler endTransferHandler;
		private OnErrorHandler errorHandler;
		private OnLogHandler logHandler;
		private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;
		private OnSSLStatusHandler sslStatusHandler;
		private OnStartTransferHandler startTransferHandler;
		private OnTransferHandler transferHandler;
		/// <summary>
		/// Target context for marshalled events, read and written through InvokeThrough; null makes
		/// every handler run on the thread that called the Fire method.
		/// </summary>
		private SynchronizationContext invoker;

		#region Delegate Definitions


		/// <summary>
		///   Fires immediately after receiving an acknowledgement from the server.
		/// </summary>
		public delegate void OnAckInHandler(object sender, MllpclientAckInEventArgs e);

		/// <summary>
		///   Fires immediately before sending an acknowledgement to the server.
		/// </summary>
		public delegate void OnAckOutHandler(object sender, MllpclientAckOutEventArgs e);

		/// <summary>
		///   This event is fired immediately after a connection completes (or fails).
		/// </summary>
		public delegate void OnConnectedHandler(object sender, MllpclientConnectedEventArgs e);

		/// <summary>
		///   This event is fired to indicate changes in the connection state.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, MllpclientConnectionStatusEventArgs e);

		/// <summary>
		///   This event is fired when a connection is closed.
		/// </summary>
		public delegate void OnDisconnectedHandler(object sender, MllpclientDisconnectedEventArgs e);

		/// <summary>
		///   Fires after incoming HL7 data finishes transferring.
		/// </summary>
		public delegate void OnEndTransferHandler(object sender, MllpclientEndTransferEventArgs e);

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		public delegate void OnErrorHandler(object sender, MllpclientErrorEventArgs e);

		/// <summary>
		///   Provides logging information.
		/// </summary>
		public delegate void OnLogHandler(object sender, MllpclientLogEventArgs e);

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, MllpclientSSLServerAuthenticationEventArgs e);

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		public delegate void OnSSLStatusHandler(object sender, MllpclientSSLStatusEventArgs e);

		/// <summary>
		///   Fires before incoming HL7 data begins transferring.
		/// </summary>
		public delegate void OnStartTransferHandler(object sender, MllpclientStartTransferEventArgs e);

		/// <summary>
		///   Fires during incoming data transfer.
		/// </summary>
		public delegate void OnTransferHandler(object sender, MllpclientTransferEventArgs e);

		#endregion

		#region Mllpclient Constructors

		/// <summary>
		/// All three shorter constructors chain to the two-argument one, passing null for whatever
		/// they lack.
		/// </summary>
		public Mllpclient()
			: this(null, null) { }

		public Mllpclient(string rtk)
			: this(null, rtk) { }

		public Mllpclient(System.ComponentModel.IContainer container)
			: this(container, null) { }

		/// <summary>
		/// Becomes true after the first RTKCheck, so every later RTKCheck on this instance does
		/// nothing.
		/// </summary>
		bool rtk_pass = false;
		public Mllpclient(System.ComponentModel.IContainer container, string rtk)
		{
			// Adding to a container lets the container dispose this component along with its other
			// members.
			if (container != null)
				container.Add(this);

			// The engine calls below push the defaults that the property attributes advertise:
			// KeepAlive false, LocalPort 0, RemoteHost empty, RemotePort 0 and Timeout 60,
			// matching the setters that use Ov, OZ, Os, Ur and Tr.
			try {
				syncObj = new object();
				obj = new alviVia.SyncMllpClientEngine(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				obj.Ov(false);
				obj.OZ(0);
				obj.Os("");
				obj.Ur(0);
				obj.Tr(60);
			} catch (alviVia.ewr) {
			}
			// An explicit key takes priority. It is stored and checked at once, so rtk_pass is
			// already true when the first operation runs.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null
				&& System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type serializes changes to its process-wide
				// CurrentContext with other code doing the same. The temporary context is
				// installed before LockContext because setting CurrentContext while the context is
				// locked throws.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext prevLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The result is discarded and any exception is swallowed, so on this
						// branch license stays null and construction never fails for licensing
						// reasons.
						System.ComponentModel.LicenseManager.Validate(typeof(Mllpclient), this);
					} catch (System.Exception) {
					} finally {
						// Unlocking has to come before the restore, because assigning
						// CurrentContext while it is still locked would throw.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevLicenseContext;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// so on this branch the constructor fails instead of returning an unlicensed
				// component.
				license = System.ComponentModel.LicenseManager.Validate(typeof(Mllpclient), this);
			}
		}
		#endregion

		#region Mllpclient Properties

		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// 
		/// <para>This property returns information about the component and its version.</para>
		/// </summary>
		[DefaultValue("IPWorks EDI 2022 - www.edivendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(
			"nsoftware.IPWorksEDI.AboutMllpclientTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Returns a fixed string; the setter below accepts and ignores any value so designers
			// can write the property without effect.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("MLLPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense
		{
			// A non-empty cached key is returned as is. Otherwise a key is requested from
			// alviVia.Jai and cached in rtk, and a failure or null result comes back as an empty
			// string, never null.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int code = 0;
					rtk = alviVia.Jai.o(83, typeof(Mllpclient), ref code);
				} catch (Exception) {
				}
				return rtk ?? "";
			}
			// Null or empty values leave the key unchanged. The value "-" first passes the length
			// check and is stored, then the next line clears rtk to null. A later read therefore
			// derives the key again.
			set {
				if (value != null && value.Length > 0) {
					this.rtk = value;
				}
				if (value == "-") this.rtk = null;
			}
		}

		/// <summary>
		/// Guarded by rtk_pass so the alviVia.Jai call runs at most once per instance, even though
		/// Connect, Send, Config and the other operations each call this.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.Jai.u(83, typeof(Mllpclient), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		///   This property triggers a connection or disconnection.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("MLLPClient")]
		[Description("This property triggers a connection or disconnection.")]
		public bool Connected {
			// Reading the state does not run RTKCheck; only the setter does.
			get {
				try {
					return obj.vJ();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			// Setting false sends the same engine call that Disconnect makes.
			set {
				RTKCheck();
				try {
					obj.OW(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("MLLPClient")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			// Each read wraps the engine's object in a new Firewall, so two reads return different
			// wrapper instances even when they wrap the same engine object. A null from the engine
			// stays null.
			get {
				try {
					alviVia.etK firewall = obj.OM();
					return firewall != null ? new Firewall(firewall) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Unwrap hands the engine its own underlying object; null is passed through
					// unchanged.
					obj.UV(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		/// Designer serialization looks for ShouldSerialize methods like this one. It persists
		/// Firewall only when the getter returns a non-null value, and a failing getter surfaces
		/// here as an exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>
		///   The raw HL7 data to send.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("MLLPClient")]
		[Description("The raw HL7 data to send.")]
		public byte[] InputDataB {
			// Returns the engine's bytes directly; only the setter clones.
			get {
				try {
					return obj.E();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// The clone means later changes to the caller's array do not reach the data
					// queued for sending.
					obj.V(value != null ? (byte[])value.Clone() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The raw HL7 data to send.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("The raw HL7 data to send.")]
		[Category("MLLPClient")]
		public string InputData {
			get {
				try {
					// Decodes the engine's bytes with the engine's charset, the same value every
					// event receives as Charset, so the string and byte views stay consistent.
					return alviVia.BSx.V(obj.E(), ((alviVia.ewY)obj).H());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Encodes the string with that same charset before storing, the reverse of the
					// getter.
					obj.V(alviVia.BSx.L(value, ((alviVia.ewY)obj).H()));
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		/// Stores only the slice given by offset and length, built by alviVia.ewa.B, through the
		/// same engine setter as InputDataB. For example, value of 10 bytes, offset 2 and length 3
		/// selects bytes 2 to 4.
		/// </summary>
		public void SetInputData(byte[] value, int offset, int length) {
			try {
				obj.V(alviVia.ewa.B(value, offset, length));
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   The path of a file containing HL7 data to send.
		/// </summary>
		[Browsable(false)]
		[Description("The path of a file containing HL7 data to send.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("MLLPClient")]
		[DefaultValue("")]
		public string InputFilename {
			get {
				try {
					// File-based input goes through its own engine accessors, separate from the
					// byte and string input properties.
					return obj.M();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					obj.n(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   When True, KEEPALIVE packets are enabled (for long connections).
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Category("MLLPClient")]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		public bool KeepAlive {
			get {
				try {
					return obj.vf();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Same engine call the constructor uses to seed false.
					obj.Ov(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("MLLPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost {
			get {
				try {
					return obj.UI();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Passed straight to the engine; empty is the default declared by the
					// attribute.
					obj.Oh(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The TCP port in the local host where the component binds.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Category("MLLPClient")]
		[Description("The TCP port in the local host where the component binds.")]
		public int LocalPort {
			get {
				try {
					return obj.Uy();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// The constructor seeds 0, matching DefaultValue(0).
					obj.OZ(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The raw HL7 data received.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("MLLPClient")]
		[Description("The raw HL7 data received.")]
		public byte[] OutputDataB {
			get {
				try {
					// Read-only view of the received data; there is no setter, so only the engine
					// fills it.
					return obj.H();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The raw HL7 data received.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("The raw HL7 data received.")]
		[Category("MLLPClient")]
		public string OutputData {
			get {
				try {
					// Decoded with the same engine charset as InputData and the events.
					return alviVia.BSx.V(obj.H(), ((alviVia.ewY)obj).H());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The path of a file in which to store received HL7 data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("MLLPClient")]
		[Description("The path of a file in which to store received HL7 data.")]
		public string OutputFilename {
			get {
				try {
					return obj.g();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Received data goes to this path through its own engine accessor.
					obj.o(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   This property includes the address of the remote host. Domain names are resolved to IP addresses.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("MLLPClient")]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
		public string RemoteHost {
			get {
				try {
					return obj.Ue();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// The constructor seeds an empty string here, matching DefaultValue("").
					obj.Os(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   This property includes the Transmission Control Protocol (TCP) port in the remote host.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0)]
		[Category("MLLPClient")]
		[Description("This property includes the Transmission Control Protocol (TCP) port in the remote host.")]
		public int RemotePort {
			get {
				try {
					return obj.Ok();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// The constructor seeds 0, matching DefaultValue(0).
					obj.Ur(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor(
			"nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("MLLPClient")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					// A new Certificate wrapper is built on every read, as with Firewall; a null
					// engine certificate gives null.
					alviVia.etP cert = obj.UW();
					return cert != null ? new Certificate(cert) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Null clears the engine value; otherwise the wrapper's underlying certificate
					// is passed.
					obj.OJ(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		/// Persists the accepted server certificate only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[Editor(
			"nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("MLLPClient")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		public Certificate SSLCert {
			get {
				try {
					alviVia.etP cert = obj.UQ();
					return cert != null ? new Certificate(cert) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Same unwrap pattern as SSLAcceptServerCert, but stored through a different
					// engine accessor.
					obj.Op(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		/// Persists the client certificate only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>
		///   Whether TLS/SSL is enabled.
		/// </summary>
		[Description("Whether TLS/SSL is enabled.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("MLLPClient")]
		[DefaultValue(false)]
		public bool SSLEnabled {
			get {
				try {
					return obj.Ei();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// Hidden from the designer and not persisted, so code has to set it at run
					// time.
					obj.nC(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		[Category("MLLPClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only; a new wrapper is built on every read, and null when the engine
					// has none.
					alviVia.etP cert = obj.UK();
					return cert != null ? new Certificate(cert) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer never persists this run-time value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[Category("MLLPClient")]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public int Timeout {
			get {
				try {
					return obj.B();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					// The constructor seeds 60, matching DefaultValue(60).
					obj.Tr(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		/// <summary>
		///   The MLLP version to use.
		/// </summary>
		[DefaultValue(MllpclientVersions.mvVersion2)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("MLLPClient")]
		[Description("The MLLP version to use.")]
		[Browsable(false)]
		public MllpclientVersions Version {
			get {
				try {
					// The enum is converted to and from its underlying int with a plain cast, and
					// no range check happens in this class.
					return (MllpclientVersions)obj.C();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
			set {
				try {
					obj.M((int)value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIMllpclientException(ex);
				}
			}
		}

		#endregion

		#region Mllpclient Methods

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			// These four keys are answered here without touching the engine and without RTKCheck.
			// The comparison is exact and case-sensitive, so "buildinfo" falls through to the
			// engine.
			if (configurationString == "NodeID")
				return alviVia.BhC.F();
			if (configurationString == "BuildInfo")
				return "22.0.8797";
			if (configurationString == "MajorVersion")
				return "22";
			if (configurationString == "LicenseInfo")
				return alviVia.Jai.E(83, typeof(Mllpclient), rtk, "");

			// A setting such as "UseFIPSCompliantAPI=true" (prefix matched case-insensitively
			// after trimming, '=' at index 19) triggers an extra alviVia.Jai call with the key
			// first. A bare "UseFIPSCompliantAPI" read, with no '=', skips that call. Both are
			// then forwarded to the engine.
			if (configurationString != null
				&& configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)
				&& configurationString.IndexOf('=') > 0) {
				alviVia.Jai.E(rtk);
			}
			RTKCheck();
			try {
				return obj.TO(configurationString);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Connects to the remote host.
		/// </summary>
		public void Connect() {
			// Runs the one-time license step before the engine call; every operation method below
			// follows the same pattern and wraps engine failures the same way.
			RTKCheck();
			try {
				obj.vT();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Disconnects from the remote host.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				// Same engine call as setting Connected to false, so the two are interchangeable.
				obj.OW(false);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Processes events from the internal message queue.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				// Forwarded to the engine after the one-time license step.
				obj.vc();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Interrupts the current action.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				// Takes no argument, unlike the OZ(int) overload that LocalPort's setter uses.
				obj.OZ();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Resets the state of the component.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				// Forwarded to the engine after the one-time license step.
				obj.vm();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Sends the HL7 data to the server.
		/// </summary>
		public void Send() {
			RTKCheck();
			try {
				// Forwarded to the engine after the one-time license step.
				obj.X();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Sets the stream from which the HL7 data is read.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				// The engine's stream type (BSi) converts from any Stream.
				obj.w((alviVia.BSi)inputStream);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		/// <summary>
		///   Sets the stream to which received HL7 data is written.
		/// </summary>
		public void SetOutputStream(System.IO.Stream outputStream) {
			RTKCheck();
			try {
				// Converted to the engine's stream type in the same way as the input stream.
				obj.F((alviVia.BSi)outputStream);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIMllpclientException(ex);
			}
		}

		#endregion

		/// <summary>
		/// Releases the license first, then the engine. The license field is nulled so a repeated
		/// call skips it, but obj is not nulled.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}

			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure the base Component disposal runs even when disposing the
		/// license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}



		#region Mllpclient Events
		/// <summary>
		///   Fires immediately after receiving an acknowledgement from the server.
		/// </summary>
		[Description("Fires immediately after receiving an acknowledgement from the server.")]
		public event OnAckInHandler OnAckIn {
			// Add and remove rebuild the multicast delegate with Delegate.Combine and
			// Delegate.Remove, and every event below follows this pattern.
			add { ackInHandler = (OnAckInHandler)Delegate.Combine(ackInHandler, value); }
			remove { ackInHandler = (OnAckInHandler)Delegate.Remove(ackInHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAckIn(bool accepted)
		{
			// Returns at once when nobody subscribed, so no arguments are built.
			if (ackInHandler != null)
			{
				MllpclientAckInEventArgs e = new MllpclientAckInEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Accepted = accepted;
				try
				{
					// Marshals only when a context is set and differs from the current one; calls
					// already on that context run the handler directly, avoiding a Post to the
					// very thread that would have to process it.
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(ackInHandler, e);
					else
						ackInHandler(this, e);
				}
				catch(Exception ex)
				{
					// The handler's exception is wrapped with code -1, reported through OnError
					// and then handed to the engine's TT call instead of propagating to the
					// caller. Every Fire method except FireError does this.
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the AckIn event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Fires immediately before sending an acknowledgement to the server.
		/// </summary>
		[Description("Fires immediately before sending an acknowledgement to the server.")]
		public event OnAckOutHandler OnAckOut {
			add { ackOutHandler = (OnAckOutHandler)Delegate.Combine(ackOutHandler, value); }
			remove { ackOutHandler = (OnAckOutHandler)Delegate.Remove(ackOutHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAckOut(bool[] accept)
		{
			if (ackOutHandler != null)
			{
				MllpclientAckOutEventArgs e = new MllpclientAckOutEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				// The one-element array serves as an in/out parameter: the engine's current value
				// seeds the argument here, and the handler's choice is copied back afterwards.
				e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(ackOutHandler, e);
					else
						ackOutHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the AckOut event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
				// Runs after the try/catch, so the value is written back even when the handler
				// threw. For example, {false} in and Accept set to true by the handler gives
				// {true} out.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///   This event is fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected {
			add { connectedHandler = (OnConnectedHandler)Delegate.Combine(connectedHandler, value); }
			remove { connectedHandler = (OnConnectedHandler)Delegate.Remove(connectedHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			if (connectedHandler != null)
			{
				MllpclientConnectedEventArgs e = new MllpclientConnectedEventArgs();
				// Every event carries the engine charset, the same one used to decode InputData
				// and OutputData.
				e.Charset = ((alviVia.ewY)obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(connectedHandler, e);
					else
						connectedHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   This event is fired to indicate changes in the connection state.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus {
			add { connectionStatusHandler = (OnConnectionStatusHandler)Delegate.Combine(connectionStatusHandler, value); }
			remove { connectionStatusHandler = (OnConnectionStatusHandler)Delegate.Remove(connectionStatusHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (connectionStatusHandler != null)
			{
				MllpclientConnectionStatusEventArgs e = new MllpclientConnectionStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				// Connection event name, status code and description are copied unchanged into the
				// arguments.
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(connectionStatusHandler, e);
					else
						connectionStatusHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   This event is fired when a connection is closed.
		/// </summary>
		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected {
			add { disconnectedHandler = (OnDisconnectedHandler)Delegate.Combine(disconnectedHandler, value); }
			remove { disconnectedHandler = (OnDisconnectedHandler)Delegate.Remove(disconnectedHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			if (disconnectedHandler != null)
			{
				MllpclientDisconnectedEventArgs e = new MllpclientDisconnectedEventArgs();
				// Same dispatch and error routing as FireConnected.
				e.Charset = ((alviVia.ewY)obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(disconnectedHandler, e);
					else
						disconnectedHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Fires after incoming HL7 data finishes transferring.
		/// </summary>
		[Description("Fires after incoming HL7 data finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer {
			add { endTransferHandler = (OnEndTransferHandler)Delegate.Combine(endTransferHandler, value); }
			remove { endTransferHandler = (OnEndTransferHandler)Delegate.Remove(endTransferHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer()
		{
			if (endTransferHandler != null)
			{
				MllpclientEndTransferEventArgs e = new MllpclientEndTransferEventArgs();
				// No payload besides the charset; the event only marks the end of incoming data.
				e.Charset = ((alviVia.ewY)obj).H();
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(endTransferHandler, e);
					else
						endTransferHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			add { errorHandler = (OnErrorHandler)Delegate.Combine(errorHandler, value); }
			remove { errorHandler = (OnErrorHandler)Delegate.Remove(errorHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (errorHandler != null)
			{
				MllpclientErrorEventArgs e = new MllpclientErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(errorHandler, e);
					else
						errorHandler(this, e);
				}
				catch(Exception ex)
				{
					// ReportEventError is left out here because it would call the same error
					// handlers that just threw; the failure goes only to the engine's TT call.
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Provides logging information.
		/// </summary>
		[Description("Provides logging information.")]
		public event OnLogHandler OnLog {
			add { logHandler = (OnLogHandler)Delegate.Combine(logHandler, value); }
			remove { logHandler = (OnLogHandler)Delegate.Remove(logHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
		{
			if (logHandler != null)
			{
				MllpclientLogEventArgs e = new MllpclientLogEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				// Level, message and type are copied unchanged for the handler.
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(logHandler, e);
					else
						logHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			add { sslServerAuthenticationHandler = (OnSSLServerAuthenticationHandler)Delegate.Combine(sslServerAuthenticationHandler, value); }
			remove { sslServerAuthenticationHandler = (OnSSLServerAuthenticationHandler)Delegate.Remove(sslServerAuthenticationHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (sslServerAuthenticationHandler != null)
			{
				MllpclientSSLServerAuthenticationEventArgs e = new MllpclientSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				// The encoded certificate array is handed over as received, not cloned.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(sslServerAuthenticationHandler, e);
					else
						sslServerAuthenticationHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
				// As in FireAckOut, the handler's decision goes back through accept[0] after the
				// handler has run or thrown.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			add { sslStatusHandler = (OnSSLStatusHandler)Delegate.Combine(sslStatusHandler, value); }
			remove { sslStatusHandler = (OnSSLStatusHandler)Delegate.Remove(sslStatusHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (sslStatusHandler != null)
			{
				MllpclientSSLStatusEventArgs e = new MllpclientSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				// Only the status message and the charset are passed.
				e._Message = message;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(sslStatusHandler, e);
					else
						sslStatusHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Fires before incoming HL7 data begins transferring.
		/// </summary>
		[Description("Fires before incoming HL7 data begins transferring.")]
		public event OnStartTransferHandler OnStartTransfer {
			add { startTransferHandler = (OnStartTransferHandler)Delegate.Combine(startTransferHandler, value); }
			remove { startTransferHandler = (OnStartTransferHandler)Delegate.Remove(startTransferHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer()
		{
			if (startTransferHandler != null)
			{
				MllpclientStartTransferEventArgs e = new MllpclientStartTransferEventArgs();
				// No payload besides the charset; the event only marks the start of incoming data.
				e.Charset = ((alviVia.ewY)obj).H();
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(startTransferHandler, e);
					else
						startTransferHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		///   Fires during incoming data transfer.
		/// </summary>
		[Description("Fires during incoming data transfer.")]
		public event OnTransferHandler OnTransfer {
			add { transferHandler = (OnTransferHandler)Delegate.Combine(transferHandler, value); }
			remove { transferHandler = (OnTransferHandler)Delegate.Remove(transferHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(long bytesTransferred, byte[] data)
		{
			if (transferHandler != null)
			{
				MllpclientTransferEventArgs e = new MllpclientTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				// The byte count and data chunk are passed as received; the data array is not
				// cloned.
				e._BytesTransferred = bytesTransferred;
				e._DataB = data;
				try
				{
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(transferHandler, e);
					else
						transferHandler(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
					ReportEventError(ee);
					obj.TT(ee);
				}
			}
		}

		/// <summary>
		/// Calls the error handlers directly on the current thread, even when InvokeThrough is set,
		/// and leaves Charset unset. With no subscriber nothing is reported.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if (errorHandler != null) {
				MllpclientErrorEventArgs ee = new MllpclientErrorEventArgs();
				ee._ErrorCode = ce.E();
				ee._Description = ce.P();
				errorHandler(this, ee);
			}
		}

		#endregion

		#region Thread Synchronization

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			// Null, the default, makes every Fire method call its handlers directly.
			get { return invoker; }
			set { invoker = value; }
		}

		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{
		  // Holding syncObj for the whole wait serializes marshalled events from this component. A
		  // handler exception rethrown below reaches the calling Fire method's catch and is
		  // reported like a direct failure.
		  lock (syncObj) {
		    bool finished = false;
		    Exception handlerError = null;
		    // DynamicInvoke wraps a handler exception in a TargetInvocationException on the
		    // context's thread; its inner exception is rethrown here after the wait. The finally block
		    // still sets finished, so the waiting caller is released even when the handler throws.
		    invoker.Post(delegate (object _) {
		      try {
		        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
		      } catch (System.Reflection.TargetInvocationException ex) {
		        handlerError = ex.InnerException;
		      } finally {
		        finished = true;
		      }
		    }, null);
		    while (!finished) alviVia.ewz.F(syncObj, 10);
		    if (handlerError != null) throw handlerError;
		  }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors go straight to the engine and do not read or change the syncObj field
			// used by InvokeEvent.
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}
		#endregion
	}
}
