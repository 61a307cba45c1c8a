using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>The OFTPClient component is used to deliver documents to OFTP servers.</summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(OftpclientExtraValues))]
	public class Oftpclient : Component, alviVia.BiK, alviVia.eNw {

		private alviVia.SyncOftpClientEngine obj;
		private object syncObj;
		private System.ComponentModel.License lob;

		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		#region Constructors

		/// <summary>Creates an instance of Oftpclient.</summary>
		public Oftpclient()
		: this((System.ComponentModel.IContainer) null, (string) null) {
		}

		/// <summary>Creates an instance of Oftpclient with a specific license.</summary>
		public Oftpclient(string rtk)
		: this((System.ComponentModel.IContainer) null, rtk) {
		}

		/// <summary>Creates an instance of Oftpclient from within a container.</summary>
		public Oftpclient(System.ComponentModel.IContainer container)
		: this(container, (string) null) {
		}

		private bool rtk_pass = false;

		/// <summary>Creates an instance of Oftpclient from within a container with a specific license.</summary>
		public Oftpclient(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			try {
				syncObj = new object();
				obj = new alviVia.SyncOftpClientEngine(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				obj.a("");
				obj.D("");
				obj.V("");
				obj.j("./");
				obj.t(0);
				obj.w(false);
				obj.Os("");
				obj.Pk("");
				obj.PP("");
				obj.PG("");
				obj.Tr(60);
				obj.PD(3);
				obj.PV("");


			} catch (alviVia.ewr ) {}
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				lock (typeof(System.ComponentModel.LicenseManager)) {
					LicenseContext oldCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new alviVia.Jat();
						LicenseManager.LockContext(licenseManagerLock);
						
						LicenseManager.Validate(typeof(Oftpclient), this);
					}
					catch (System.Exception)
					{ }
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldCtx;
					}
				}
			}
			else {
				lob = LicenseManager.Validate(typeof(Oftpclient), this);
			}
		}

		#endregion

		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[Editor("nsoftware.IPWorksEDI.AboutOftpclientTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		public string About {
			get{ return "IPWorks EDI 2022 [Build 8797]"; }
			set{}
		}

		private string rtk=null;
		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[Category("OFTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		#if !MONO
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		#endif
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int pi=0;
					rtk = Jai.o(88,typeof(Oftpclient), ref pi);
				}
				catch(Exception) { }
				return rtk ?? "";
			}
			set{
				if (value != null && value.Length > 0)
				{
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		void RTKCheck() {
			if (rtk_pass) return;
			Jai.u(88, typeof(Oftpclient), rtk);
			rtk_pass = true;
		}

		/// <summary>Fired when the client receives a file.</summary>
		[Description("Fired when the client receives a file.")]
		public event OnAcceptFileHandler OnAcceptFile;
		/// <summary>Handler for the OnAcceptFile event.</summary>
		public delegate void OnAcceptFileHandler(object sender, OftpclientAcceptFileEventArgs e);
		
		/// <summary>Fires the OnAcceptFile event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAcceptFile(string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription) {
			if (OnAcceptFile != null) {
				OftpclientAcceptFileEventArgs e = new OftpclientAcceptFileEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._Accept = accept[0];
				e._Filename = filename[0];
				e._Overwrite = overwrite[0];
				e._ErrorCode = errorCode[0];
				e._ErrorDescription = errorDescription[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnAcceptFile, e);
					else OnAcceptFile(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the AcceptFile event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
				accept[0] = e._Accept;
				filename[0] = e._Filename;
				overwrite[0] = e._Overwrite;
				errorCode[0] = e._ErrorCode;
				errorDescription[0] = e._ErrorDescription;
			}
		}

		/// <summary>Fired when a certificate is received from the remote host.</summary>
		[Description("Fired when a certificate is received from the remote host.")]
		public event OnCertificateReceivedHandler OnCertificateReceived;
		/// <summary>Handler for the OnCertificateReceived event.</summary>
		public delegate void OnCertificateReceivedHandler(object sender, OftpclientCertificateReceivedEventArgs e);
		
		/// <summary>Fires the OnCertificateReceived event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateReceived(string certificateFileName, int certificateExchangeType) {
			if (OnCertificateReceived != null) {
				OftpclientCertificateReceivedEventArgs e = new OftpclientCertificateReceivedEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._CertificateFileName = certificateFileName;
				e._CertificateExchangeType = certificateExchangeType;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnCertificateReceived, e);
					else OnCertificateReceived(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the CertificateReceived event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
			}
		}

		/// <summary>Fired every time an end response is received from the server.</summary>
		[Description("Fired every time an end response is received from the server.")]
		public event OnEndResponseHandler OnEndResponse;
		/// <summary>Handler for the OnEndResponse event.</summary>
		public delegate void OnEndResponseHandler(object sender, OftpclientEndResponseEventArgs e);
		
		/// <summary>Fires the OnEndResponse event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
			if (OnEndResponse != null) {
				OftpclientEndResponseEventArgs e = new OftpclientEndResponseEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._Creator = creator;
				e._ReasonCode = reasonCode;
				e._ReasonText = reasonText;
				e._FileHash = fileHash[0];
				e._Signature = signature;
				e._Direction = direction;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnEndResponse, e);
					else OnEndResponse(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the EndResponse event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
				fileHash[0] = e._FileHash;
			}
		}

		/// <summary>Fired when a file finishes transferring.</summary>
		[Description("Fired when a file finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		/// <summary>Handler for the OnEndTransfer event.</summary>
		public delegate void OnEndTransferHandler(object sender, OftpclientEndTransferEventArgs e);
		
		/// <summary>Fires the OnEndTransfer event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse) {
			if (OnEndTransfer != null) {
				OftpclientEndTransferEventArgs e = new OftpclientEndTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._LocalFile = localFile;
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._ReasonCode = reasonCode;
				e._ReasonText = reasonText;
				e._FileSize = fileSize;
				e._FileHash = fileHash;
				e._SendEndResponse = sendEndResponse[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnEndTransfer, e);
					else OnEndTransfer(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
				sendEndResponse[0] = e._SendEndResponse;
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>Handler for the OnError event.</summary>
		public delegate void OnErrorHandler(object sender, OftpclientErrorEventArgs e) ;
		
		/// <summary>Fires the OnError event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OftpclientErrorEventArgs e = new OftpclientErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnError, e);
					else OnError(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the Error event handler: " + ex1.Message); obj.TT(ex); };
			}
		}

		/// <summary>Fires once for each log message.</summary>
		[Description("Fires once for each log message.")]
		public event OnLogHandler OnLog;
		/// <summary>Handler for the OnLog event.</summary>
		public delegate void OnLogHandler(object sender, OftpclientLogEventArgs e);
		
		/// <summary>Fires the OnLog event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				OftpclientLogEventArgs e = new OftpclientLogEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnLog, e);
					else OnLog(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the Log event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
			}
		}

		/// <summary>Fired when any protocol level communication occurs.</summary>
		[Description("Fired when any protocol level communication occurs.")]
		public event OnPITrailHandler OnPITrail;
		/// <summary>Handler for the OnPITrail event.</summary>
		public delegate void OnPITrailHandler(object sender, OftpclientPITrailEventArgs e);
		
		/// <summary>Fires the OnPITrail event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, byte[] data, int commandId, string commandDescription) {
			if (OnPITrail != null) {
				OftpclientPITrailEventArgs e = new OftpclientPITrailEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._DataB = data;
				e._CommandId = commandId;
				e._CommandDescription = commandDescription;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnPITrail, e);
					else OnPITrail(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the PITrail event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>Handler for the OnSSLServerAuthentication event.</summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, OftpclientSSLServerAuthenticationEventArgs e);
		
		/// <summary>Fires the OnSSLServerAuthentication event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				OftpclientSSLServerAuthenticationEventArgs e = new OftpclientSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnSSLServerAuthentication, e);
					else OnSSLServerAuthentication(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
				accept[0] = e._Accept;
			}
		}

		/// <summary>Shows the progress of the secure connection.</summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		/// <summary>Handler for the OnSSLStatus event.</summary>
		public delegate void OnSSLStatusHandler(object sender, OftpclientSSLStatusEventArgs e);
		
		/// <summary>Fires the OnSSLStatus event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				OftpclientSSLStatusEventArgs e = new OftpclientSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Message = message;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnSSLStatus, e);
					else OnSSLStatus(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
			}
		}

		/// <summary>Fired when a document starts transferring.</summary>
		[Description("Fired when a document starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		/// <summary>Handler for the OnStartTransfer event.</summary>
		public delegate void OnStartTransferHandler(object sender, OftpclientStartTransferEventArgs e);
		
		/// <summary>Fires the OnStartTransfer event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) {
			if (OnStartTransfer != null) {
				OftpclientStartTransferEventArgs e = new OftpclientStartTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._LocalFile = localFile[0];
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnStartTransfer, e);
					else OnStartTransfer(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
				localFile[0] = e._LocalFile;
			}
		}

		/// <summary>Fired while a document transfers (delivers document).</summary>
		[Description("Fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		/// <summary>Handler for the OnTransfer event.</summary>
		public delegate void OnTransferHandler(object sender, OftpclientTransferEventArgs e);
		
		/// <summary>Fires the OnTransfer event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) {
			if (OnTransfer != null) {
				OftpclientTransferEventArgs e = new OftpclientTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._LocalFile = localFile;
				e._VirtualFileName = virtualFileName;
				e._VirtualFileDate = virtualFileDate;
				e._Destination = destination;
				e._Originator = originator;
				e._BytesTransferred = bytesTransferred;
				e._TextB = text;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnTransfer, e);
					else OnTransfer(this, e);
				} catch (Exception ex1) { alviVia.ewr ex = new alviVia.ewr(ex1, -1, "An unhandled error occurred in the Transfer event handler: " + ex1.Message); ReportEventError(ex); obj.TT(ex); };
			}
		}

		private void ReportEventError(alviVia.ewr ce) {
			if (OnError != null) {
				OftpclientErrorEventArgs e = new OftpclientErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}

		private System.Threading.SynchronizationContext invoker;
	    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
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

		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(
					(object state) => {
						try {
							onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
						} catch (System.Reflection.TargetInvocationException ex) {
							handlerError = ex.InnerException;
						} finally {
							finished = true;
						}
					}, null);
				while(!finished) { ewz.F(syncObj, 10); }
				if (handlerError != null) throw handlerError;
			}
		}
		
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		#if !MONO
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			
			get { return ((alviVia.ewY)obj).M();}
			set { obj.Tl(value);}
		}

		/// <summary>The current selected certificate.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		#endif
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("OFTPClient")]
		[Description("The current selected certificate.")]
		public Certificate Certificate {
			get {
				try {
					etP rp = obj.n();
					return rp == null ? null : new Certificate(rp);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.k(value == null ? null : value.Unwrap());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

		/// <summary>The client's password.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The client's password.")]
		public string ClientPassword {
			get {
				try {
					return obj.g();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.a( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Client's SFID code.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Client's SFID code.")]
		public string ClientSFIDCode {
			get {
				try {
					return obj.q();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.D( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The client's SSID code.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The client's SSID code.")]
		public string ClientSSIDCode {
			get {
				try {
					return obj.a();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.V( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Whether or not to compress the outgoing file.</summary>
		[DefaultValue(false)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Description("Whether or not to compress the outgoing file.")]
		[Category("OFTPClient")]
		public bool Compress {
			get {
				try {
					return obj.E();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.S( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Shows whether the component is connected.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("OFTPClient")]
		[Description("Shows whether the component is connected.")]
		public bool Connected {
			get {
				try {
					return obj.vJ();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.OW( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Download directory.</summary>
		[DefaultValue("./")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Download directory.")]
		public string DownloadDirectory {
			get {
				try {
					return obj.X();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.j( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The encryption algorithm.</summary>
		[DefaultValue(OftpclientEncryptionAlgorithms.encra3DES)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("The encryption algorithm.")]
		public OftpclientEncryptionAlgorithms EncryptionAlgorithm {
			get {
				try {
					return (OftpclientEncryptionAlgorithms) obj.t();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.i( (int) value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>A set of properties related to firewall access.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					etK rp = obj.OM();
					return rp == null ? null : new Firewall(rp);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.UV(value == null ? null : value.Unwrap());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					return obj.UI();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Oh( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The maximum length of a given record.</summary>
		[DefaultValue(0)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The maximum length of a given record.")]
		public int MaxRecordSize {
			get {
				try {
					return obj.M();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.t( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Whether or not the component should overwrite files during transfer.</summary>
		[DefaultValue(false)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Whether or not the component should overwrite files during transfer.")]
		public bool Overwrite {
			get {
				try {
					return obj.P();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.w( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The recipient certificate of the message.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("OFTPClient")]
		[Description("The recipient certificate of the message.")]
		public Certificate RecipientCert {
			get {
				try {
					etP rp = obj.z();
					return rp == null ? null : new Certificate(rp);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.X(value == null ? null : value.Unwrap());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientCert() {
			return RecipientCert != null;
		}

		/// <summary>The domain name or IP address of the OFTP server.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The domain name or IP address of the OFTP server.")]
		public string RemoteHost {
			get {
				try {
					return obj.Ue();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Os( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The port for the OFTP service (default is 3305).</summary>
		[DefaultValue(3305)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("The port for the OFTP service (default is 3305).")]
		public int RemotePort {
			get {
				try {
					return obj.Ok();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Ur( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Whether or not the component should perform secure Odette authentication.</summary>
		[DefaultValue(false)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("Whether or not the component should perform secure Odette authentication.")]
		public bool SecureAuthentication {
			get {
				try {
					return obj.vS();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.B( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The server's password.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The server's password.")]
		public string ServerPassword {
			get {
				try {
					return obj.vg();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Pk( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Server's SFID code.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Server's SFID code.")]
		public string ServerSFIDCode {
			get {
				try {
					return obj.vq();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.PP( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The server's SSID code.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The server's SSID code.")]
		public string ServerSSIDCode {
			get {
				try {
					return obj.va();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.PG( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Whether or not to require signed receipts.</summary>
		[DefaultValue(false)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("Whether or not to require signed receipts.")]
		public bool SignedReceipt {
			get {
				try {
					return obj.vE();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Pf( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		#endif
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("OFTPClient")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					etP rp = obj.UW();
					return rp == null ? null : new Certificate(rp);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.OJ(value == null ? null : value.Unwrap());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		#endif
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("OFTPClient")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					etP rp = obj.UQ();
					return rp == null ? null : new Certificate(rp);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Op(value == null ? null : value.Unwrap());
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>A timeout for the component.</summary>
		[DefaultValue(60)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					return obj.B();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Tr( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>A collection of trusted CA certificates.</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("A collection of trusted CA certificates.")]
		public CertificateList TrustedCerts {
			get {
				try {
					return new CertificateList(obj.vz(), false);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Use SSL to access the RemoteHost .</summary>
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("OFTPClient")]
		[Description("Use SSL to access the RemoteHost .")]
		public bool UseSSL {
			get {
				try {
					return obj.vt();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.PU( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Which version of the OFTP protocol the component is using.</summary>
		[DefaultValue(OftpclientVersions.oftpVer20)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("Which version of the OFTP protocol the component is using.")]
		public OftpclientVersions Version {
			get {
				try {
					return (OftpclientVersions) obj.vH();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.PD( (int) value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The date/time stamp for the virtual file.</summary>
		[DefaultValue("")]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		#endif
		[Browsable(true)]
		[Category("OFTPClient")]
		[Description("The date/time stamp for the virtual file.")]
		public string VirtualFileDate {
			get {
				try {
					return obj.vD();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.PV( value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The structure of the outgoing file.</summary>
		[DefaultValue(OftpclientVirtualFileFormats.ffUnstructured)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("The structure of the outgoing file.")]
		public OftpclientVirtualFileFormats VirtualFileFormat {
			get {
				try {
					return (OftpclientVirtualFileFormats) obj.vM();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.Pe( (int) value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>The level of security for the file.</summary>
		[DefaultValue(OftpclientVirtualFileSecurityLevels.slNone)]
		#if !MONO
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		#endif
		[Browsable(false)]
		[Category("OFTPClient")]
		[Description("The level of security for the file.")]
		public OftpclientVirtualFileSecurityLevels VirtualFileSecurityLevel {
			get {
				try {
					return (OftpclientVirtualFileSecurityLevels) obj.vP();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
			set {
				try {
					obj.PS( (int) value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
			}
		}

		/// <summary>Toggles the direction indicator of the component.</summary>

		public void ChangeDirection() {
			RTKCheck();
			try {
				obj.lq();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Looks up configuration data for the given key.</summary>
		///
		/// <remarks>
		/// Pass a configuration string (the key) to query its value, or a "key=value" string to set it.
		/// The keys NodeID, BuildInfo, MajorVersion and LicenseInfo are answered directly.
		/// </remarks>

		public string Config(string configurationString) {
			if (configurationString == "NodeID") return alviVia.BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return Jai.E(88, typeof(Oftpclient), rtk, "");

			if ((configurationString != null) && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) 
				Jai.E(rtk);
			RTKCheck();
			try {	return obj.TO( configurationString);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIOftpclientException(ex);
				}
		}

		/// <summary>Initiates the connection to the RemoteHost.</summary>
		///
		/// <remarks>
		/// The address of the server specified in the RemoteHost property must be specified before calling this method.
		/// </remarks>

		public void Connect() {
			RTKCheck();
			try {
				obj.vT();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Disconnect from the host.</summary>

		public void Disconnect() {
			RTKCheck();
			try {
				obj.vZ();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>This method processes events that are already in the queue.</summary>

		public void DoEvents() {
			RTKCheck();
			try {
				obj.vc();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Exchanges certificates with the remote system.</summary>
		///   <param name="certificateStore">The path to the certificate store.</param>
		///   <param name="certificateExchangeType">The type of certificate exchange.</param>

		public void ExchangeCertificate(string certificateStore, int certificateExchangeType) {
			RTKCheck();
			try {
				obj.o( certificateStore,  certificateExchangeType);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Imports trusted certificates into TrustedCerts.</summary>

		public void ImportTrustedCerts() {
			RTKCheck();
			try {
				obj.la();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Aborts the connection immediately.</summary>

		public void Interrupt() {
			RTKCheck();
			try {
				obj.OZ();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Logs out the currently logged on user.</summary>

		public void Logoff() {
			RTKCheck();
			try {
				obj.lX();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Logs on to an OFTP server.</summary>

		public void Logon() {
			RTKCheck();
			try {
				obj.lE();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Receives all files waiting at the RemoteHost.</summary>

		public void ReceiveFiles() {
			RTKCheck();
			try {
				obj.lt();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Aborts the file transfer and resets the component state immediately.</summary>

		public void Reset() {
			RTKCheck();
			try {
				obj.vm();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Signals an end of a transfer to the server and waits for a response.</summary>
		///   <param name="virtualFileName">The name of the virtual file sent / received</param>
		///   <param name="virtualFileDate">The date/timestamp of the virtual file</param>
		///   <param name="destination">The destination of the file.</param>
		///   <param name="originator">The originator of the file.</param>
		///   <param name="creator">The creator of the response.</param>
		///   <param name="reasonCode">A number representing a status of the transfer.</param>
		///   <param name="reasonText">A text message describing the transfer status.</param>
		///   <param name="fileHash">The hash of the file sent / received.</param>
		///   <param name="signature">The signature of the response.</param>

		public void SendEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
			RTKCheck();
			try {
				obj.Y( virtualFileName,  virtualFileDate,  destination,  originator,  creator,  reasonCode,  reasonText,  fileHash,  signature);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Sends a file.</summary>

		public void SendFile(string localFile, string virtualFileName) {
			RTKCheck();
			try {
				obj.a( localFile,  virtualFileName);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Sets an external Stream that will receive the next received file.</summary>
		///
		/// <remarks>
		/// The Stream object must be open and valid before it is passed in.
		/// It is the responsibility of the user to ensure the Stream object is properly closed and disposed of.
		/// </remarks>

		public void SetDownloadStream(System.IO.Stream downloadStream) {
			RTKCheck();
			try {
				obj.Pn( (alviVia.BSi) downloadStream);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Sets an external Stream that will provide the next data to send.</summary>
		///
		/// <remarks>
		/// The Stream object must be open and valid before it is passed in.
		/// It is the responsibility of the user to ensure the Stream object is properly closed and disposed of.
		/// </remarks>

		public void SetUploadStream(System.IO.Stream uploadStream) {
			RTKCheck();
			try {
				obj.Pi( (alviVia.BSi) uploadStream);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Validates the certificate.</summary>

		public bool ValidateCert() {
			RTKCheck();
			try {
				return obj.lS();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		/// <summary>Validates the recipient certificate.</summary>

		public bool ValidateRecipientCert() {
			RTKCheck();
			try {
				return obj.lg();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIOftpclientException(ex);
			}
		}

		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			try {  MyDispose(); } finally {
			base.Dispose(disposing);
			}
		}

		}
}
