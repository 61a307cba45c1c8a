using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;
using nsoftware.async.IPWorksEDI;
using alviVia;
namespace nsoftware.async.IPWorksEDI {
	// Event Args for the event AcceptConnection
	public class OftpserverAcceptConnectionEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// The SFID code of the Client.
		internal string _ClientSSIDCode;
		public string ClientSSIDCode {
			get { return _ClientSSIDCode; }
		}
		// The password of the Client.
		internal string _ClientPassword;
		public string ClientPassword {
			get { return _ClientPassword; }
		}
		// The version of the Client.
		internal int _ClientVersion;
		public int ClientVersion {
			get { return _ClientVersion; }
		}
		// The version of the Server.
		internal int _ServerVersion;
		public int ServerVersion {
			get { return _ServerVersion; }
			set { _ServerVersion = value; }
		}
		// The updated value of the Accept parameter.
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		// A numeric error code that is to be sent to the Client.
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
			set { _ErrorCode = value; }
		}
		// A description of the error that is to be sent to the Client.
		internal string _ErrorDescription;
		public string ErrorDescription {
			get { return _ErrorDescription; }
			set { _ErrorDescription = value; }
		}
		internal string Charset;
	}

	// Event Args for the event AcceptFile
	public class OftpserverAcceptFileEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// The virtual filename of the file.
		internal string _VirtualFileName;
		public string VirtualFileName {
			get { return _VirtualFileName; }
		}
		// The virtual file date.
		internal string _VirtualFileDate;
		public string VirtualFileDate {
			get { return _VirtualFileDate; }
		}
		// Holds the destination of the file.
		internal string _Destination;
		public string Destination {
			get { return _Destination; }
		}
		// Holds the originator of the file.
		internal string _Originator;
		public string Originator {
			get { return _Originator; }
		}
		// The updated value of the Accept parameter.
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		// The storage path and/or file name where the file is to be stored.
		internal string _Filename;
		public string Filename {
			get { return _Filename; }
			set { _Filename = value; }
		}
		// The updated value of the Overwrite parameter.
		internal bool _Overwrite;
		public bool Overwrite {
			get { return _Overwrite; }
			set { _Overwrite = value; }
		}
		// A numeric error code that is to be sent to the Client.
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
			set { _ErrorCode = value; }
		}
		// A description of the error that is to be sent to the Client.
		internal string _ErrorDescription;
		public string ErrorDescription {
			get { return _ErrorDescription; }
			set { _ErrorDescription = value; }
		}
		internal string Charset;
	}

	// Event Args for the event CertificateReceived
	public class OftpserverCertificateReceivedEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// The name of the certificate file to be stored.
		internal string _CertificateFileName;
		public string CertificateFileName {
			get { return _CertificateFileName; }
		}
		// The certificate exchange type.
		internal int _CertificateExchangeType;
		public int CertificateExchangeType {
			get { return _CertificateExchangeType; }
		}
		internal string Charset;
	}

	// Event Args for the event Connected
	public class OftpserverConnectedEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the status code or message (if any) from the connection attempt.
		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}
		// Holds the description that accompanies the status code (if any).
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		internal string Charset;
	}

	// Event Args for the event ConnectionRequest
	public class OftpserverConnectionRequestEventArgs : EventArgs {
		// The IP address of the incoming connection request.
		internal string _Address;
		public string Address {
			get { return _Address; }
		}
		// The remote port of the incoming connection request.
		internal int _Port;
		public int Port {
			get { return _Port; }
		}
		// The updated value of the Accept parameter.
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		internal string Charset;
	}

	// Event Args for the event Disconnected
	public class OftpserverDisconnectedEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the status code or message (if any) from the disconnection.
		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}
		// Holds the description that accompanies the status code (if any).
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		internal string Charset;
	}

	// Event Args for the event EndResponse
	public class OftpserverEndResponseEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// The virtual filename of the file.
		internal string _VirtualFileName;
		public string VirtualFileName {
			get { return _VirtualFileName; }
		}
		// The virtual file date.
		internal string _VirtualFileDate;
		public string VirtualFileDate {
			get { return _VirtualFileDate; }
		}
		// The OFTP destination Sfid.
		internal string _Destination;
		public string Destination {
			get { return _Destination; }
		}
		// The OFTP origin Sfid.
		internal string _Originator;
		public string Originator {
			get { return _Originator; }
		}
		// The OFTP creator Sfid.
		internal string _Creator;
		public string Creator {
			get { return _Creator; }
		}
		// The reason code for the response.
		internal int _ReasonCode;
		public int ReasonCode {
			get { return _ReasonCode; }
		}
		// A reason string which helps to identify the response.
		internal string _ReasonText;
		public string ReasonText {
			get { return _ReasonText; }
		}
		// A hash of the file, used to verify its integrity.
		internal string _FileHash;
		public string FileHash {
			get { return _FileHash; }
			set { _FileHash = value; }
		}
		// The file's signature.
		internal string _Signature;
		public string Signature {
			get { return _Signature; }
		}
		// The direction of transmission.
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		internal string Charset;
	}

	// Event Args for the event EndTransfer
	public class OftpserverEndTransferEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the transmission direction.
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		// The filename used locally.
		internal string _LocalFile;
		public string LocalFile {
			get { return _LocalFile; }
		}
		// The virtual filename of the file.
		internal string _VirtualFileName;
		public string VirtualFileName {
			get { return _VirtualFileName; }
		}
		// The virtual file date.
		internal string _VirtualFileDate;
		public string VirtualFileDate {
			get { return _VirtualFileDate; }
		}
		// Holds the destination of the file.
		internal string _Destination;
		public string Destination {
			get { return _Destination; }
		}
		// The OFTP origin Sfid.
		internal string _Originator;
		public string Originator {
			get { return _Originator; }
		}
		// Holds the reason for ending the file transfer.
		internal int _ReasonCode;
		public int ReasonCode {
			get { return _ReasonCode; }
		}
		// Holds an explanation of why the file was terminated.
		internal string _ReasonText;
		public string ReasonText {
			get { return _ReasonText; }
		}
		// File size in bytes, used to verify its integrity.
		internal long _FileSize;
		public long FileSize {
			get { return _FileSize; }
		}
		// A hash of the file, used to verify its integrity.
		internal string _FileHash;
		public string FileHash {
			get { return _FileHash; }
		}
		// If set to False, an end response will not be sent automatically in the OnEndTransfer event if a file was successfully received.
		internal bool _SendEndResponse;
		public bool SendEndResponse {
			get { return _SendEndResponse; }
			set { _SendEndResponse = value; }
		}
		internal string Charset;
	}

	// Event Args for the event Error
	public class OftpserverErrorEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the error code.
		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		// Holds the error description.
		internal string _Description;
		public string Description {
			get { return _Description; }
		}
		internal string Charset;
	}

	// Event Args for the event Log
	public class OftpserverLogEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// A value indicating the level of the message.
		internal int _LogLevel;
		public int LogLevel {
			get { return _LogLevel; }
		}
		// The log message.
		internal string _Message;
		public string Message {
			get { return _Message; }
		}
		// The type of log entry.
		internal string _LogType;
		public string LogType {
			get { return _LogType; }
		}
		internal string Charset;
	}

	// Event Args for the event PITrail
	public class OftpserverPITrailEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// The direction of the data.
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		// The raw protocol data.
		internal byte[] _DataB;
		public string Data {
			get {return(_DataB != null) ? Encoding.GetEncoding(Charset).GetString(_DataB) : ""; }
		}
		public byte[] DataB {
			get {return _DataB; }
		}
		// The OFTP commandID.
		internal int _CommandId;
		public int CommandId {
			get { return _CommandId; }
		}
		// The OFTP command description.
		internal string _CommandDescription;
		public string CommandDescription {
			get { return _CommandDescription; }
		}
		internal string Charset;
	}

	// Event Args for the event ReadyToSend
	public class OftpserverReadyToSendEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		internal string Charset;
	}

	// Event Args for the event SSLClientAuthentication
	public class OftpserverSSLClientAuthenticationEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// The client certificate as a byte array.
		internal byte[] _CertEncodedB;
		public string CertEncoded {
			get {return(_CertEncodedB != null) ? Encoding.GetEncoding(Charset).GetString(_CertEncodedB) : ""; }
		}
		public byte[] CertEncodedB {
			get {return _CertEncodedB; }
		}
		// The subject of the client certificate.
		internal string _CertSubject;
		public string CertSubject {
			get { return _CertSubject; }
		}
		// The name of the certificate issuer.
		internal string _CertIssuer;
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		// A short description of the status of this certificate.
		internal string _Status;
		public string Status {
			get { return _Status; }
		}
		// Indicates whether or not the server will accept this client certificate.
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		internal string Charset;
	}

	// Event Args for the event SSLConnectionRequest
	public class OftpserverSSLConnectionRequestEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// A comma-delimited list of the SSL cipher suites (encryption algorithms) the client supports.
		internal string _SupportedCipherSuites;
		public string SupportedCipherSuites {
			get { return _SupportedCipherSuites; }
		}
		// A list of the supported signature algorithms sent by the client.
		internal string _SupportedSignatureAlgs;
		public string SupportedSignatureAlgs {
			get { return _SupportedSignatureAlgs; }
		}
		// One of the stores in Certificate Store Types.
		internal int _CertStoreType;
		public int CertStoreType {
			get { return _CertStoreType; }
			set { _CertStoreType = value; }
		}
		// The name of the certificate store.
		internal string _CertStore;
		public string CertStore {
			get { return _CertStore; }
			set { _CertStore = value; }
		}
		// The password for the certificate store (if any).
		internal string _CertPassword;
		public string CertPassword {
			get { return _CertPassword; }
			set { _CertPassword = value; }
		}
		// The subject of the certificate.
		internal string _CertSubject;
		public string CertSubject {
			get { return _CertSubject; }
			set { _CertSubject = value; }
		}
		internal string Charset;
	}

	// Event Args for the event SSLStatus
	public class OftpserverSSLStatusEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the SSL-related status message.
		internal string _Message;
		public string Message {
			get { return _Message; }
		}
		internal string Charset;
	}

	// Event Args for the event StartTransfer
	public class OftpserverStartTransferEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the transmission direction.
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		// The file to send or to receive, depending on Direction.
		internal string _LocalFile;
		public string LocalFile {
			get { return _LocalFile; }
			set { _LocalFile = value; }
		}
		// The virtual filename of the file.
		internal string _VirtualFileName;
		public string VirtualFileName {
			get { return _VirtualFileName; }
		}
		// The virtual file date.
		internal string _VirtualFileDate;
		public string VirtualFileDate {
			get { return _VirtualFileDate; }
		}
		// Holds the OFTP destination Sfid.
		internal string _Destination;
		public string Destination {
			get { return _Destination; }
		}
		// Holds the OFTP origin Sfid.
		internal string _Originator;
		public string Originator {
			get { return _Originator; }
		}
		internal string Charset;
	}

	// Event Args for the event Transfer
	public class OftpserverTransferEventArgs : EventArgs {
		// Holds the connection ID of the connection sending this event.
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		// Holds the transmission direction.
		internal int _Direction;
		public int Direction {
			get { return _Direction; }
		}
		// The filename used locally.
		internal string _LocalFile;
		public string LocalFile {
			get { return _LocalFile; }
		}
		// The virtual filename of the file.
		internal string _VirtualFileName;
		public string VirtualFileName {
			get { return _VirtualFileName; }
		}
		// The virtual file date.
		internal string _VirtualFileDate;
		public string VirtualFileDate {
			get { return _VirtualFileDate; }
		}
		// The OFTP destination Sfid.
		internal string _Destination;
		public string Destination {
			get { return _Destination; }
		}
		// The OFTP origin Sfid.
		internal string _Originator;
		public string Originator {
			get { return _Originator; }
		}
		// The number of bytes transmitted thus far.
		internal long _BytesTransferred;
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		// Holds the document text so far.
		internal byte[] _TextB;
		public string Text {
			get {return(_TextB != null) ? Encoding.GetEncoding(Charset).GetString(_TextB) : ""; }
		}
		public byte[] TextB {
			get {return _TextB; }
		}
		internal string Charset;
	}

	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(nsoftware.async.IPWorksEDI.OftpserverExtraValues))]
	public class Oftpserver : Component, JgL, aM {
		/// <summary>
		/// This object is the key used to lock and unlock LicenseManager's context during the
		/// runtime validation in the constructor.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		static object httpCtx = null;
		private static object GetHttpContext() {
			try
			{
				// With httpCtx unset and GetHttpContextBase returning null, this yields null. The
				// catch turns any failure into null as well.
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}
		private static object GetHttpContextBase() {
			return null;
		}

		private AsyncOftpServerEngine obj;
		private Object syncObj;

		/* Private members */
		private string rtk;
		private bool disposed = false;
		private System.ComponentModel.License lob = null;
		private bool rtk_pass = false;

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds.
		/// Cancellation therefore reaches the caller as cancellation, not wrapped in
		/// IPWorksEDIOftpserverException.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while(e != null)
			{
				if (e is TaskCanceledException)
					throw e;
				e = e.InnerException;
			}
		}


		// guards to prevent concurrent execution of long-running async methods
		private SemaphoreSlim ChangeDirectionGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ExchangeCertificateGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ImportTrustedCertsGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim LogoffGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim SendEndResponseGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim SendFileGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ShutdownGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim StartListeningGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim StopListeningGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ValidateCertGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ValidateRecipientCertGuard = new SemaphoreSlim(1,1);


        /* Constructors */
		public Oftpserver() : this((System.ComponentModel.IContainer)null) {
		}

		public Oftpserver(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
		}

		public Oftpserver(System.ComponentModel.IContainer container) : this(container, null) {
		}

		public Oftpserver(System.ComponentModel.IContainer container, string rtk) {
			// Registering with the container lets the container dispose this component along with
			// its other members.
			if (container != null) container.Add(this);
			
			// These calls seed the same values the properties declare as defaults: DefaultTimeout
			// 60, LocalPort 3305, empty ServerPassword, ServerSFIDCode and ServerSSIDCode, and
			// SSLAuthenticateClients false.
			try { 
				syncObj = new Object();
				obj = new AsyncOftpServerEngine(this, syncObj);
				((JY) (obj)).E("IPWorksEDI");
				((JY) (obj)).C("8797");
				obj.a(60);
				obj.bI(3305);
				obj.a("");
				obj.S("");
				obj.j("");
				obj.bW(false);
			}
			catch (Jqo) {
			}

			// License checks run in a fixed order. The first test short-circuits. An explicit
			// runtime key is checked next. The web-context path follows, and design-time
			// validation through LicenseManager comes last.
			if (JY.F()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
				// The current LicenseContext is process-wide. The swap is therefore done under a
				// lock on the LicenseManager type, and the old context is restored in the finally
				// block.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Oftpserver), this);
					}catch(Exception){
					}					
					finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// The returned license is kept in lob and released in MyDispose.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Oftpserver), this);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorksEDI.AboutOftpserverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		// Runtime Key
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[Category("OFTPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A non-empty key that is already held is returned as is. Otherwise a key is
				// looked up and cached in rtk, and failures leave it null, which is returned as an
				// empty string.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int plen = 0;
					rtk = M.G(87, typeof(Oftpserver), ref plen);
				}catch(Exception){
				}
				return rtk ?? "";
			}
			set {
				// Null or empty assignments are ignored and keep the current key. Assigning "-" is
				// the only way to clear it.
				if (value != null && value.Length > 0) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}
		/// <summary>
		/// The check runs only once per instance. After it passes, rtk_pass skips it on every later
		/// call.
		/// </summary>
		private void RTKCheck() {
			if (!(rtk_pass)) {
				M.k(87, typeof(Oftpserver), rtk);
				rtk_pass = true;
			}
		}

		// Close license handle and any owned resources, etc. 
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		protected override void Dispose(bool disposing) 
		{
			try {
				MyDispose();
				// The disposed flag makes sure the semaphores are disposed exactly once. The async
				// methods read this flag to skip WaitAsync and Release on disposed semaphores.
				if (!disposed) {
					disposed = true;
					
					ChangeDirectionGuard.Dispose();
					ConfigGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					ExchangeCertificateGuard.Dispose();
					ImportTrustedCertsGuard.Dispose();
					InterruptGuard.Dispose();
					LogoffGuard.Dispose();
					ResetGuard.Dispose();
					SendEndResponseGuard.Dispose();
					SendFileGuard.Dispose();
					ShutdownGuard.Dispose();
					StartListeningGuard.Dispose();
					StopListeningGuard.Dispose();
					ValidateCertGuard.Dispose();
					ValidateRecipientCertGuard.Dispose();
				}
			} finally{
				// base.Dispose runs in the finally block, so container removal and the Disposed
				// event still happen if cleanup throws.
				base.Dispose(disposing);
			}
		}

		/* Events */

		[Description("Fired when a client connects.")]
		public event EventHandler<OftpserverAcceptConnectionEventArgs> OnAcceptConnection;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAcceptConnection(string connectionId, string clientSSIDCode, string clientPassword, int clientVersion, int[] serverVersion, bool[] accept, int[] errorCode, string[] errorDescription) {
			// Handlers fill in the single-element arrays serverVersion, accept, errorCode and
			// errorDescription as out values. When no handler is attached, the method returns here
			// and the caller's arrays stay exactly as passed in.
			if (OnAcceptConnection == null) return;  // if event is null then return immediately.

			OftpserverAcceptConnectionEventArgs e = new OftpserverAcceptConnectionEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._ClientSSIDCode = clientSSIDCode;
			e._ClientPassword = clientPassword;
			e._ClientVersion = clientVersion;
			// Only element 0 of each array is read and later written back, so every array must
			// have at least one element. An empty array throws IndexOutOfRangeException before the
			// handler runs.
			e._ServerVersion = serverVersion[0];
			e._Accept = accept[0];
			e._ErrorCode = errorCode[0];
			e._ErrorDescription = errorDescription[0];
			try {
				// The event is marshalled through InvokeThrough only when a context is set and the
				// current thread is not already on it. Otherwise the handler runs inline on the
				// calling thread, so handler code must be safe on the caller's thread.
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnAcceptConnection,e);
				else
					OnAcceptConnection(this, e);
			}
			catch (Exception ex) {
				// A handler exception is not rethrown to the caller. It is wrapped with code -1,
				// raised through OnError, and then passed to obj.N.
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the AcceptConnection event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			// The write-back happens after the catch, so whatever the handler assigned before
			// throwing still reaches the caller.
			serverVersion[0] = e._ServerVersion;
			accept[0] = e._Accept;
			errorCode[0] = e._ErrorCode;
			errorDescription[0] = e._ErrorDescription;
		}

		[Description("Fired when the client sends a file.")]
		public event EventHandler<OftpserverAcceptFileEventArgs> OnAcceptFile;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAcceptFile(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription) {
			// The same out-array contract as FireAcceptConnection applies here: accept, filename,
			// overwrite, errorCode and errorDescription each need at least one element.
			if (OnAcceptFile == null) return;  // if event is null then return immediately.

			OftpserverAcceptFileEventArgs e = new OftpserverAcceptFileEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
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
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnAcceptFile,e);
				else
					OnAcceptFile(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the AcceptFile event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			// Values are copied back even when the handler threw, so a partly updated Filename or
			// Accept still takes effect.
			accept[0] = e._Accept;
			filename[0] = e._Filename;
			overwrite[0] = e._Overwrite;
			errorCode[0] = e._ErrorCode;
			errorDescription[0] = e._ErrorDescription;
		}

		[Description("Fired when a certificate is received from the remote host.")]
		public event EventHandler<OftpserverCertificateReceivedEventArgs> OnCertificateReceived;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCertificateReceived(string connectionId, string certificateFileName, int certificateExchangeType) {
			if (OnCertificateReceived == null) return;  // if event is null then return immediately.

			OftpserverCertificateReceivedEventArgs e = new OftpserverCertificateReceivedEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._CertificateFileName = certificateFileName;
			e._CertificateExchangeType = certificateExchangeType;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnCertificateReceived,e);
				else
					OnCertificateReceived(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the CertificateReceived event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event EventHandler<OftpserverConnectedEventArgs> OnConnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(string connectionId, int statusCode, string description) {
			if (OnConnected == null) return;  // if event is null then return immediately.

			OftpserverConnectedEventArgs e = new OftpserverConnectedEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnConnected,e);
				else
					OnConnected(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Connected event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("This event is fired when a request for connection comes from a remote host.")]
		public event EventHandler<OftpserverConnectionRequestEventArgs> OnConnectionRequest;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionRequest(string address, int port, bool[] accept) {
			// accept[0] holds the caller's default going in and the handler's decision coming out.
			// With no handler, that default stands.
			if (OnConnectionRequest == null) return;  // if event is null then return immediately.

			OftpserverConnectionRequestEventArgs e = new OftpserverConnectionRequestEventArgs();
			e.Charset = obj.j();
			e._Address = address;
			e._Port = port;
			e._Accept = accept[0];
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnConnectionRequest,e);
				else
					OnConnectionRequest(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			accept[0] = e._Accept;
		}

		[Description("This event is fired when a connection is closed.")]
		public event EventHandler<OftpserverDisconnectedEventArgs> OnDisconnected;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(string connectionId, int statusCode, string description) {
			if (OnDisconnected == null) return;  // if event is null then return immediately.

			OftpserverDisconnectedEventArgs e = new OftpserverDisconnectedEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._StatusCode = statusCode;
			e._Description = description;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnDisconnected,e);
				else
					OnDisconnected(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Disconnected event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("Fired every time an end response is received from the client.")]
		public event EventHandler<OftpserverEndResponseEventArgs> OnEndResponse;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
			if (OnEndResponse == null) return;  // if event is null then return immediately.

			OftpserverEndResponseEventArgs e = new OftpserverEndResponseEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._VirtualFileName = virtualFileName;
			e._VirtualFileDate = virtualFileDate;
			e._Destination = destination;
			e._Originator = originator;
			e._Creator = creator;
			e._ReasonCode = reasonCode;
			e._ReasonText = reasonText;
			// FileHash is the only writable field here, so it is the only value copied back to the
			// caller.
			e._FileHash = fileHash[0];
			e._Signature = signature;
			e._Direction = direction;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnEndResponse,e);
				else
					OnEndResponse(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndResponse event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			fileHash[0] = e._FileHash;
		}

		[Description("Fired when a file finishes transferring.")]
		public event EventHandler<OftpserverEndTransferEventArgs> OnEndTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse) {
			if (OnEndTransfer == null) return;  // if event is null then return immediately.

			OftpserverEndTransferEventArgs e = new OftpserverEndTransferEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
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
			// The handler can clear SendEndResponse to stop the automatic end response. The caller
			// reads the result from sendEndResponse[0].
			e._SendEndResponse = sendEndResponse[0];
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnEndTransfer,e);
				else
					OnEndTransfer(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			sendEndResponse[0] = e._SendEndResponse;
		}

		[Description("Information about errors during data delivery.")]
		public event EventHandler<OftpserverErrorEventArgs> OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(string connectionId, int errorCode, string description) {
			if (OnError == null) return;  // if event is null then return immediately.

			OftpserverErrorEventArgs e = new OftpserverErrorEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnError,e);
				else
					OnError(this, e);
			}
			catch (Exception ex) {
				// This path does not call ReportEventError. A throwing OnError handler would
				// otherwise raise OnError again from within itself.
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler"+ ": " + ex.Message);
				obj.N(ce);
			}
		}

		[Description("Fires once for each log message.")]
		public event EventHandler<OftpserverLogEventArgs> OnLog;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string connectionId, int logLevel, string message, string logType) {
			if (OnLog == null) return;  // if event is null then return immediately.

			OftpserverLogEventArgs e = new OftpserverLogEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnLog,e);
				else
					OnLog(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Log event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("Fired when any protocol level communication occurs.")]
		public event EventHandler<OftpserverPITrailEventArgs> OnPITrail;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(string connectionId, int direction, byte[] data, int commandId, string commandDescription) {
			if (OnPITrail == null) return;  // if event is null then return immediately.

			OftpserverPITrailEventArgs e = new OftpserverPITrailEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._Direction = direction;
			// The byte array is stored by reference. Data decodes it with Charset on every access
			// and returns an empty string when the array is null.
			e._DataB = data;
			e._CommandId = commandId;
			e._CommandDescription = commandDescription;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnPITrail,e);
				else
					OnPITrail(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the PITrail event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("Fired when the component is ready to send data.")]
		public event EventHandler<OftpserverReadyToSendEventArgs> OnReadyToSend;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend(string connectionId) {
			if (OnReadyToSend == null) return;  // if event is null then return immediately.

			OftpserverReadyToSendEventArgs e = new OftpserverReadyToSendEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnReadyToSend,e);
				else
					OnReadyToSend(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the ReadyToSend event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("This event is fired when the client presents its credentials to the server.")]
		public event EventHandler<OftpserverSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLClientAuthentication == null) return;  // if event is null then return immediately.

			OftpserverSSLClientAuthenticationEventArgs e = new OftpserverSSLClientAuthenticationEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// accept[0] is the default offered to the handler. The handler's final value is copied
			// back even if the handler threw.
			e._Accept = accept[0];
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnSSLClientAuthentication,e);
				else
					OnSSLClientAuthentication(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			accept[0] = e._Accept;
		}

		[Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
		public event EventHandler<OftpserverSSLConnectionRequestEventArgs> OnSSLConnectionRequest;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
			if (OnSSLConnectionRequest == null) return;  // if event is null then return immediately.

			OftpserverSSLConnectionRequestEventArgs e = new OftpserverSSLConnectionRequestEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._SupportedCipherSuites = supportedCipherSuites;
			e._SupportedSignatureAlgs = supportedSignatureAlgs;
			// Store type, store, password and subject all travel as single-element out arrays. A
			// handler can replace any of them, and all four are copied back.
			e._CertStoreType = certStoreType[0];
			e._CertStore = certStore[0];
			e._CertPassword = certPassword[0];
			e._CertSubject = certSubject[0];
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnSSLConnectionRequest,e);
				else
					OnSSLConnectionRequest(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			certStoreType[0] = e._CertStoreType;
			certStore[0] = e._CertStore;
			certPassword[0] = e._CertPassword;
			certSubject[0] = e._CertSubject;
		}

		[Description("This event is fired to show the progress of the secure connection.")]
		public event EventHandler<OftpserverSSLStatusEventArgs> OnSSLStatus;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string connectionId, string message) {
			if (OnSSLStatus == null) return;  // if event is null then return immediately.

			OftpserverSSLStatusEventArgs e = new OftpserverSSLStatusEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._Message = message;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnSSLStatus,e);
				else
					OnSSLStatus(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		[Description("Fired when a document starts transferring.")]
		public event EventHandler<OftpserverStartTransferEventArgs> OnStartTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) {
			if (OnStartTransfer == null) return;  // if event is null then return immediately.

			OftpserverStartTransferEventArgs e = new OftpserverStartTransferEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._Direction = direction;
			// LocalFile is writable, so a handler can redirect the file to send or receive. The
			// new path returns through localFile[0].
			e._LocalFile = localFile[0];
			e._VirtualFileName = virtualFileName;
			e._VirtualFileDate = virtualFileDate;
			e._Destination = destination;
			e._Originator = originator;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnStartTransfer,e);
				else
					OnStartTransfer(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
			localFile[0] = e._LocalFile;
		}

		[Description("Fired while a document transfers (delivers document).")]
		public event EventHandler<OftpserverTransferEventArgs> OnTransfer;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) {
			if (OnTransfer == null) return;  // if event is null then return immediately.

			OftpserverTransferEventArgs e = new OftpserverTransferEventArgs();
			e.Charset = obj.j();
			e._ConnectionId = connectionId;
			e._Direction = direction;
			e._LocalFile = localFile;
			e._VirtualFileName = virtualFileName;
			e._VirtualFileDate = virtualFileDate;
			e._Destination = destination;
			e._Originator = originator;
			e._BytesTransferred = bytesTransferred;
			// The buffer is passed without copying. Text decodes it with Charset each time it is
			// read.
			e._TextB = text;
			try {
				if(invoker != null && !(invoker == SynchronizationContext.Current))
					 InvokeEvent(OnTransfer,e);
				else
					OnTransfer(this, e);
			}
			catch (Exception ex) {
				Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler"+ ": " + ex.Message);
				ReportEventError(ce);
				obj.N(ce);
			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread without going through InvokeThrough. Only
		/// ErrorCode and Description are set, so ConnectionId and Charset stay null.
		/// </summary>
		private void ReportEventError(Jqo ce){
			if (OnError != null) {
				OftpserverErrorEventArgs e = new OftpserverErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}
		/* InvokeThrough, InvokeEvent */
		SynchronizationContext invoker = null;

		[Browsable(true), DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler to the context and then polls until the posted delegate has run. The
		/// call therefore stays synchronous, and the handler's changes to the event args are
		/// visible when it returns.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// The lock on syncObj serialises marshalled events, so only one posted handler is
			// outstanding at a time.
			lock (syncObj)
			{
				bool finished = false;
				Exception handlerError = null;
				// finished is set in a finally block, so the wait ends even when the handler
				// throws. Such an exception is rethrown here after the wait.
				invoker.Post(delegate { try { onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});} catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; } finally {finished = true;} }, null);
				// If the target context never pumps its posted work, this loop never exits.
				while (!finished) {
					Jq.I(syncObj,10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot {
			// SyncRoot is read from and written to the inner object. It is a separate object from
			// the syncObj used by InvokeEvent.
			get { return ((JY) (obj)).k(); }
			set { obj.T(value); }
		}

		/* Property Classes */

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("The certificate used for session authentication, signing, and decryption.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate Certificate {
			get {
				try {
					// Each read wraps the current value in a new Certificate instance, so two
					// reads do not return the same reference.
					No val = obj.Y();
					return (val != null) ? new Certificate(val) : null;
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.i((value != null) ? value.Unwrap() : null);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			// The certificate is serialised into the designer only when one is set.
			return (this.Certificate != null);
		}

		[Browsable(false)]
		[Category("OFTPServer")]
		[Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.")]
		[DefaultValue(5)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ConnectionBacklog {
			get {
				try {
					return obj.n();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.S(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("A collection of currently connected clients.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OFTPConnectionMap Connections {
			get {
				try {
					// Each access builds a new map over the current connections.
					return new OFTPConnectionMap(obj.vv());
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("An initial timeout value to be used by incoming connections.")]
		[DefaultValue(60)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int DefaultTimeout {
			get {
				try {
					return obj.D();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.a(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(false)]
		[Category("OFTPServer")]
		[Description("If set to True, the component accepts incoming connections on LocalPort.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Listening {
			get {
				try {
					return obj.i();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost {
			get {
				try {
					return obj.AQ();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.bK(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("The TCP port in the local host where the component listens.")]
		[DefaultValue(3305)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort {
			get {
				try {
					return obj.AK();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.bI(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("The server's password.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerPassword {
			get {
				try {
					return obj.a();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.a(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("Server's SFID code.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerSFIDCode {
			get {
				try {
					return obj.X();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.S(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("The server's SSID code.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerSSIDCode {
			get {
				try {
					return obj.B();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.j(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("If set to True, the server asks the client(s) for a certificate.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool SSLAuthenticateClients {
			get {
				try {
					return obj.Ac();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.bW(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(true)]
		[Category("OFTPServer")]
		[Description("The certificate to be used during SSL negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					No val = obj.As();
					return (val != null) ? new Certificate(val) : null;
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.bA((value != null) ? value.Unwrap() : null);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return (SSLCert != null);
		}

		[Browsable(false)]
		[Category("OFTPServer")]
		[Description("A collection of trusted CA certificates.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCerts {
			get {
				try {
					// The list is rebuilt on each read.
					return new CertificateList(obj.u(), false);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		[Browsable(false)]
		[Category("OFTPServer")]
		[Description("Use SSL to access the RemoteHost .")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseSSL {
			get {
				try {
					return obj.w();
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
			set {
				try {
					obj.F(value);
				} catch (Jqo e) { throw new IPWorksEDIOftpserverException(e); }
			}
		}

		/// <summary> Cause the Client to send controls back, if the sender has changed the direction of data transfer. </summary>
		///<param name="connectionId">Connection identifier.</param>
		public async Task ChangeDirection(string connectionId) {
			await ChangeDirection(connectionId, CancellationToken.None);
		}

		public async Task ChangeDirection(string connectionId, CancellationToken cancellationToken) {
			RTKCheck();
			// The semaphore wait comes before the try block. If the token cancels the wait, the
			// exception propagates without a Release, which is correct because nothing was
			// acquired.
			if (!disposed) await ChangeDirectionGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.ci(connectionId);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				// Once the component is disposed, the guard is neither awaited nor released,
				// because touching a disposed SemaphoreSlim would throw.
				if (!disposed) ChangeDirectionGuard.Release();
			}
		}

		/// <summary> Configures or queries specific properties of the class. </summary>
		/// <remarks>
		/// Config is a generic method available in every class. It is used 
		/// to set or retrieve properties that are not included in the class.
		/// 
		/// To set a property, pass in the "PropertyName=Value" in the ConfigurationString parameter.
		/// 
		/// To query a property, pass in the property name in the ConfigurationString parameter. The
		/// value of the property will be returned.
		///
		/// </remarks>
		///<param name="configurationString">The configuration string.</param>
		public async Task<string> Config(string configurationString) {
			return await Config(configurationString, CancellationToken.None);
		}

		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// These read-only keys are answered before RTKCheck and without taking ConfigGuard.
			// Matching is exact and case-sensitive, with no trimming.
			if (configurationString == "NodeID")
			{
				return wB.a();
			}
			if (configurationString == "BuildInfo")
			{
				return "22.0.8797";
			}
			if (configurationString == "MajorVersion")
			{
				return "22";
			}
			if (configurationString == "LicenseInfo")
				return M.W(87, typeof(Oftpserver), rtk, "");
			// This branch is taken only for a setting of the form "UseFIPSCompliantAPI=...": the
			// name is matched case-insensitively after leading spaces, and an '=' must appear
			// after the first character. A plain query of that name skips it.
			if (configurationString?.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) == true && configurationString.IndexOf('=') > 0)
				M.N(rtk);
			RTKCheck();
			// All other configuration strings go to the inner object under ConfigGuard, so only
			// one Config call runs at a time.
			if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
			try {
				string ret;
				((JY) (obj)).n(cancellationToken);
				ret = await obj.U(configurationString);
				return ret;
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				((JY) (obj)).n(CancellationToken.None);
				if (!disposed) ConfigGuard.Release();
			}
		}

		/// <summary> Disconnect from an Oftp Client. </summary>
		/// <remarks>
		/// Disconnects an active connection to a client.
		/// </remarks>
		///<param name="connectionId">Connection identifier.</param>
		public async Task Disconnect(string connectionId) {
			await Disconnect(connectionId, CancellationToken.None);
		}

		public async Task Disconnect(string connectionId, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await DisconnectGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.R(connectionId);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) DisconnectGuard.Release();
			}
		}

		/// <summary> Processes events from the internal message queue. </summary>
		public async Task DoEvents() {
			await DoEvents(CancellationToken.None);
		}

		public async Task DoEvents(CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.m();
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) DoEventsGuard.Release();
			}
		}

		/// <summary> Sends the Server's certificate to the client. </summary>
		/// <remarks>
		/// Sends the Server's certificate to the client.
		/// The Clients SFID code is required. This SFID indifies the location on the server where the certificate is to be stored.
		/// </remarks>
		///<param name="connectionId">Connection identifier.</param>
		///<param name="clientSFIDCode">SFID code of the Client's certificate store.</param>
		///<param name="certificateStore">Certificate store file path and file name. Typically this is the partner's SFID code.</param>
		///<param name="certificateExchangeType">The certificate exchange type.</param>
		public async Task ExchangeCertificate(string connectionId, string clientSFIDCode, string certificateStore, int certificateExchangeType) {
			await ExchangeCertificate(connectionId, clientSFIDCode, certificateStore, certificateExchangeType, CancellationToken.None);
		}

		public async Task ExchangeCertificate(string connectionId, string clientSFIDCode, string certificateStore, int certificateExchangeType, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await ExchangeCertificateGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.Y(connectionId, clientSFIDCode, certificateStore, certificateExchangeType);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ExchangeCertificateGuard.Release();
			}
		}

		/// <summary> When a new certificate is selected, imports the trusted CA certificates. </summary>
		public async Task ImportTrustedCerts() {
			await ImportTrustedCerts(CancellationToken.None);
		}

		public async Task ImportTrustedCerts(CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await ImportTrustedCertsGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.RY();
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ImportTrustedCertsGuard.Release();
			}
		}

		/// <summary> Ends the transmission. </summary>
		///<param name="connectionId">Connection identifier.</param>
		public async Task Interrupt(string connectionId) {
			await Interrupt(connectionId, CancellationToken.None);
		}

		public async Task Interrupt(string connectionId, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await InterruptGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.q(connectionId);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) InterruptGuard.Release();
			}
		}

		/// <summary> Logs off the host if connected. </summary>
		///<param name="connectionId">Connection identifier.</param>
		public async Task Logoff(string connectionId) {
			await Logoff(connectionId, CancellationToken.None);
		}

		public async Task Logoff(string connectionId, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await LogoffGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.cE(connectionId);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) LogoffGuard.Release();
			}
		}

		/// <summary> Resets the component. </summary>
		public async Task Reset() {
			await Reset(CancellationToken.None);
		}

		public async Task Reset(CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.U();
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ResetGuard.Release();
			}
		}

		/// <summary> Sends the EndResponse Transmission Control Command. </summary>
		/// <remarks>
		/// Sends an EndResponse TCC. The end response TCC acknowledges the successful transmission of a file.
		/// </remarks>
		///<param name="connectionId">Connection identifier.</param>
		///<param name="virtualFileName">The virtual filename as specified in the protocol.</param>
		///<param name="virtualFileDate">The virtual file date as specified in the protocol.</param>
		///<param name="destination">The OFTP destination Sfid.</param>
		///<param name="originator">The OFTP origin Sfid.</param>
		///<param name="creator">The file creator Sfid.</param>
		///<param name="reasonCode">The reason code (enumerated in Reason Codes).</param>
		///<param name="reasonText">An explanation of the reason code.</param>
		///<param name="fileHash">A hash of the file.</param>
		///<param name="signature">A message or file signature.</param>
		public async Task SendEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
			await SendEndResponse(connectionId, virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature, CancellationToken.None);
		}

		public async Task SendEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await SendEndResponseGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				// Every argument is passed through unchanged. Validating codes such as reasonCode
				// is left to the inner object.
				await obj.d(connectionId, virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) SendEndResponseGuard.Release();
			}
		}

		/// <summary> Sends a local file. </summary>
		///<param name="connectionId">Connection identifier.</param>
		///<param name="clientSFIDCode">Destination SFID to match.</param>
		///<param name="fileName">Local file name.</param>
		///<param name="virtualFileName">Virtual filename.</param>
		public async Task SendFile(string connectionId, string clientSFIDCode, string fileName, string virtualFileName) {
			await SendFile(connectionId, clientSFIDCode, fileName, virtualFileName, CancellationToken.None);
		}

		public async Task SendFile(string connectionId, string clientSFIDCode, string fileName, string virtualFileName, CancellationToken cancellationToken) {
			RTKCheck();
			// SendFileGuard lets only one SendFile run at a time across all connections, even when
			// the connectionIds differ.
			if (!disposed) await SendFileGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.j(connectionId, clientSFIDCode, fileName, virtualFileName);
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) SendFileGuard.Release();
			}
		}

		/// <summary> Shuts down the transmission component instance gracefully. </summary>
		public async Task Shutdown() {
			await Shutdown(CancellationToken.None);
		}

		public async Task Shutdown(CancellationToken cancellationToken) {
			RTKCheck();
			// Shutdown and StopListening use different guards, so one can overlap the other.
			if (!disposed) await ShutdownGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.S();
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ShutdownGuard.Release();
			}
		}

		/// <summary> Starts listening for incoming connections. </summary>
		public async Task StartListening() {
			await StartListening(CancellationToken.None);
		}

		public async Task StartListening(CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await StartListeningGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.g();
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) StartListeningGuard.Release();
			}
		}

		/// <summary> Stop listening. </summary>
		public async Task StopListening() {
			await StopListening(CancellationToken.None);
		}

		public async Task StopListening(CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await StopListeningGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.q();
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) StopListeningGuard.Release();
			}
		}

		/// <summary> Validates the selected certificate. </summary>
		public async Task<bool> ValidateCert() {
			return await ValidateCert(CancellationToken.None);
		}

		public async Task<bool> ValidateCert(CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await ValidateCertGuard.WaitAsync(cancellationToken);
			try {
				bool ret;
				obj.n(cancellationToken);
				ret = await obj.R();
				return ret;
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ValidateCertGuard.Release();
			}
		}

		/// <summary> Validates the recipient certificate. </summary>
		///<param name="connectionId">Connection identifier.</param>
		public async Task<bool> ValidateRecipientCert(string connectionId) {
			return await ValidateRecipientCert(connectionId, CancellationToken.None);
		}

		public async Task<bool> ValidateRecipientCert(string connectionId, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await ValidateRecipientCertGuard.WaitAsync(cancellationToken);
			try {
				bool ret;
				obj.n(cancellationToken);
				ret = await obj.E(connectionId);
				return ret;
			}
			catch (Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIOftpserverException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ValidateRecipientCertGuard.Release();
			}
		}
    }
}
