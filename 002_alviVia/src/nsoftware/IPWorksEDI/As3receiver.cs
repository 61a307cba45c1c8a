using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;

using alviVia;


namespace nsoftware.IPWorksEDI 
{
	/// <summary>
    ///   Represents an input event class for AS3Receiver ConnectionStatus event.
	/// </summary>
	public class As3receiverConnectionStatusEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Returns the connection event message.</para>
		/// </summary>
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		internal string _ConnectionEvent;

		/// <summary>
		///	<para>Returns the status code from the connection event.</para>
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode;

		/// <summary>
		///	<para>Returns the description of the status code.</para>
		/// </summary>
		public string Description { get { return _Description; } }
		internal string _Description;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver DirList event.
	/// </summary>
	public class As3receiverDirListEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The directory entry in "LIST" form.</para>
		/// </summary>
		public string DirEntry { get { return _DirEntry; } }
		internal string _DirEntry;

		/// <summary>
		///	<para>The name of the file.</para>
		/// </summary>
		public string FileName { get { return _FileName; } }
		internal string _FileName;

		/// <summary>
		///	<para>True if the entry is a directory.</para>
		/// </summary>
		public bool IsDir { get { return _IsDir; } }
		internal bool _IsDir;

		/// <summary>
		///	<para>The size of the file in bytes.</para>
		/// </summary>
		public long FileSize { get { return _FileSize; } }
		internal long _FileSize;

		/// <summary>
		///	<para>The time/date stamp of the file.</para>
		/// </summary>
		public string FileTime { get { return _FileTime; } }
		internal string _FileTime;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver EndTransfer event.
	/// </summary>
	public class As3receiverEndTransferEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The direction of the transfer.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver Error event.
	/// </summary>
	public class As3receiverErrorEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Returns the code associated with this error.</para>
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode;

		/// <summary>
		///	<para>Returns the description of the error.</para>
		/// </summary>
		public string Description { get { return _Description; } }
		internal string _Description;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver Log event.
	/// </summary>
	public class As3receiverLogEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The type of information represented by LogMessage.</para>
		/// </summary>
		public string LogType { get { return _LogType; } }
		internal string _LogType;

		/// <summary>
		///	<para>Containing the information being logged.</para>
		/// </summary>
		public string LogMessage { get { return _LogMessageB == null ? null : BSx.V(_LogMessageB, Charset); } }
		/// <summary>
		///	<para>Containing the information being logged.</para>
		/// </summary>
		public byte[] LogMessageB { get { return _LogMessageB; } }
		internal byte[] _LogMessageB;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver PITrail event.
	/// </summary>
	public class As3receiverPITrailEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Shows whether the message was sent by the client or by the server.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>The full command or reply text.</para>
		/// </summary>
		public string Message { get { return _Message; } }
		internal string _Message;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver SignerCertInfo event.
	/// </summary>
	public class As3receiverSignerCertInfoEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Returns the issuer of the certificate.</para>
		/// </summary>
		public string Issuer { get { return _Issuer; } }
		internal string _Issuer;

		/// <summary>
		///	<para>Returns the serial number of the certificate.</para>
		/// </summary>
		public string SerialNumber { get { return _SerialNumber; } }
		internal string _SerialNumber;

		/// <summary>
		///	<para>Returns the certificate's subject key identifier.</para>
		/// </summary>
		public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
		internal string _SubjectKeyIdentifier;

		/// <summary>
		///	<para>Returns the full encoded certificate</para>
		/// </summary>
		public string CertEncoded { get { return _CertEncodedB == null ? null : BSx.V(_CertEncodedB, Charset); } }
		/// <summary>
		///	<para>Returns the full encoded certificate</para>
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		internal byte[] _CertEncodedB;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver SSLServerAuthentication event.
	/// </summary>
	public class As3receiverSSLServerAuthenticationEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The certificate to be accepted or declined.</para>
		/// </summary>
		public string CertEncoded { get { return _CertEncodedB == null ? null : BSx.V(_CertEncodedB, Charset); } }

		/// <summary>
		///	<para>The certificate to be accepted or declined.</para>
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		internal byte[] _CertEncodedB;

		/// <summary>
		///	<para>The subject of the certificate.</para>
		/// </summary>
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertSubject;

		/// <summary>
		///	<para>The issuer of the certificate.</para>
		/// </summary>
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _CertIssuer;

		/// <summary>
		///	<para>Status message indicating the problem (if any) with the certificate.</para>
		/// </summary>
		public string Status { get { return _Status; } }
		internal string _Status;

		/// <summary>
		///	<para>This parameter indicates whether the certificate should be accepted or not.</para>
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal bool _Accept;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver SSLStatus event.
	/// </summary>
	public class As3receiverSSLStatusEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Message describes the status of the SSL negotiation.</para>
		/// </summary>
		public string Message { get { return _Message; } }
		internal string _Message;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver StartTransfer event.
	/// </summary>
	public class As3receiverStartTransferEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The direction of the transfer.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}

	/// <summary>
    ///   Represents an input event class for As3receiver Transfer event.
	/// </summary>
	public class As3receiverTransferEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The direction of the transfer.</para>
		/// </summary>
		public int Direction { get { return _Direction; } }
		internal int _Direction;

		/// <summary>
		///	<para>Returns the count of bytes transferred so far.</para>
		/// </summary>
		public long BytesTransferred { get { return _BytesTransferred; } }
		internal long _BytesTransferred;

		/// <summary>
		///	<para>Returns the percentage so far of the file transfer completed.</para>
		/// </summary>
		public int PercentDone { get { return _PercentDone; } }
		internal int _PercentDone;

		/// <summary>
		///	<para>Returning the contents of each block of data transferred.</para>
		/// </summary>
		public string Text { get { return _TextB == null ? null : BSx.V(_TextB, Charset); } }
		/// <summary>
		///	<para>Returning the contents of each block of data transferred.</para>
		/// </summary>
		public byte[] TextB { get { return _TextB; } }
		internal byte[] _TextB;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}


	/// <summary>
	///   The AS3Receiver component is used for receiving AS3-encoded EDI messages.
	/// </summary>
	/// <remarks>
	///   <para><b>Using the AS3Receiver Component</b></para>
	///   <para>This component can be used to process secure AS3-encoded messages.</para>
	///   <para>The Request (or RequestB) property will contain the AS3 message to be processed. The component can then be used to process this message.</para>
	///   <para>For example, the component can be used to:</para>
	///   <para>- Verify the message came from a known and validated sender<br/>
	///   - Ensure the message has not been tampered with along the way</para>
	///   <para>AS3 Request Processing:</para>
	///   <para>The first step is to set the Request. This property contains the AS3 request that should be processed. Often you are then able to simply call ProcessRequest to authenticate the sender, verify the message, and process it; however, if the processing involves multiple steps then the ParseRequest method can be used first to aid in debugging.</para>
	///   <para>Sending Responses:</para>
	///   <para>Once the request has been processed, you might wish to send a response using SendResponse.</para>
	///   <para>Setting up the component:</para>
	///   <para>1. Set your trading partner's certificate on the SignerCert property to verify signatures.</para>
	///   <para>2. Set the decryption certificate (this must have the private key) on the Certificate property.</para>
	///   <para>3. Set the RemoteHost, User and Password properties when an FTP server is used.</para>
	///   <para>4. Process the request.</para>
	/// </remarks>
	[LicenseProvider(typeof(nsoftware.IPWorksEDI.As3receiverExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class As3receiver : Component, BLh, eNw
	{

		#region Event delegates declarations ...

		/// <summary>
		///	<para>Represents the method that will handle the ConnectionStatus event of an As3receiver.</para>
		///	<para>This event is fired to indicate changes in the connection state.</para>
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, As3receiverConnectionStatusEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the DirList event of an As3receiver.</para>
		///	<para>This event is fired when a directory entry is received.</para>
		/// </summary>
		public delegate void OnDirListHandler(object sender, As3receiverDirListEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the EndTransfer event of an As3receiver.</para>
		///	<para>This event is fired when a file finishes downloading or uploading.</para>
		/// </summary>
		public delegate void OnEndTransferHandler(object sender, As3receiverEndTransferEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the Error event of an As3receiver.</para>
		///	<para>Information about errors during data delivery.</para>
		/// </summary>
		public delegate void OnErrorHandler(object sender, As3receiverErrorEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the Log event of an As3receiver.</para>
		///	<para>Fired with log information while processing a message.</para>
		/// </summary>
		public delegate void OnLogHandler(object sender, As3receiverLogEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the PITrail event of an As3receiver.</para>
		///	<para>This event traces the commands sent to the server, and the respective replies.</para>
		/// </summary>
		public delegate void OnPITrailHandler(object sender, As3receiverPITrailEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the SignerCertInfo event of an As3receiver.</para>
		///	<para>This event is fired during verification of the signed message.</para>
		/// </summary>
		public delegate void OnSignerCertInfoHandler(object sender, As3receiverSignerCertInfoEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the SSLServerAuthentication event of an As3receiver.</para>
		///	<para>Fired after the server presents its certificate to the client.</para>
		/// </summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, As3receiverSSLServerAuthenticationEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the SSLStatus event of an As3receiver.</para>
		///	<para>Shows the progress of the secure connection.</para>
		/// </summary>
		public delegate void OnSSLStatusHandler(object sender, As3receiverSSLStatusEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the StartTransfer event of an As3receiver.</para>
		///	<para>This event fires when a file starts downloading or uploading.</para>
		/// </summary>
		public delegate void OnStartTransferHandler(object sender, As3receiverStartTransferEventArgs e);

		/// <summary>
		///	<para>Represents the method that will handle the Transfer event of an As3receiver.</para>
		///	<para>This event is fired during the file download or upload.</para>
		/// </summary>
		public delegate void OnTransferHandler(object sender, As3receiverTransferEventArgs e);

		#endregion

		#region Private variables ...

		private alviVia.SyncAs3ReceiverEngine obj;

		#endregion

		private object syncObj;

		#region Constructor/destructor ...

		public As3receiver() : this(null, null)
		{}

		public As3receiver(string rtk) : this(null, rtk)
		{}

		public As3receiver(IContainer container) : this(container, null)
		{}

		private bool rtk_pass = false;
		/// <summary>
		/// All public constructors end here; container and rtk may each be null.
		/// </summary>
		public As3receiver(IContainer container, string rtk) 
		{
			// The component is added to the container before the inner object exists. A failure
			// below still leaves it registered.
			if (container != null)
				container.Add(this);
			try
			{
				// The same lock object is shared with the inner object and with InvokeEvent, so
				// both serialise on one monitor.
				syncObj = new object();
				obj = new SyncAs3ReceiverEngine(this, syncObj);
				// These calls set the initial state in the order given. Several of them match the
				// DefaultValue attributes on the properties: passive on, SSL start mode 3, timeout
				// 60, and empty strings and an empty request. If these attributes and the calls
				// drift apart, the designer will treat real values as defaults.
				obj.u("IPWorksEDI");
				obj.E("8797");
				obj.j("1.0");
				obj.z(@"");
				obj.B(@"");
				obj.Bd(true);
				obj.Bj(@"");
				obj.BN(@"");
				obj.q(@"");
				obj.hb(new byte[0]);
				obj.hE(@"");
				obj.M(0);
				obj.Bt(3);
				obj.Bc(60);
				obj.BV(@"");
			}
			catch(ewr)
			{}
			// An explicit key takes priority and is checked at once. Otherwise validation goes
			// through LicenseManager.
			if (rtk != default(string)) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// CurrentContext is process-wide. It is swapped under a lock on the LicenseManager
			// type and always restored in finally, so other components validating at the same time
			// see the original context. Any validation exception in this branch is ignored.
			lock (typeof(LicenseManager)) {
				LicenseContext f = LicenseManager.CurrentContext;
				try {
					LicenseManager.CurrentContext = new Jat();
					// LockContext stops other code from replacing the context while the temporary
					// one is active. It must be paired with UnlockContext, using the same key
					// object, in the finally block.
					LicenseManager.LockContext(licenseManagerLock);
					LicenseManager.Validate(typeof(As3receiver), this);
				} catch (Exception) {
				} finally {
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = f;
				}
			}
		} else {
			// At design time, or when there is no HTTP context, a failed validation throws out of
			// the constructor. The returned license is kept so that it can be disposed.
			lob = LicenseManager.Validate(typeof(As3receiver), this);
		}
		}
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// This returns null whenever the lookup throws. Because httpCtx is never assigned here and
		/// the base lookup returns null, this path always yields null as shown.
		/// </summary>
		private static object GetHttpContext() {
			try {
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
		/// <summary>
		///   Information about the component.  Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutAs3receiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About
		{
			// This is fixed text; the setter ignores its value, so the designer can show the
			// property without storing anything.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set {  }
		}

		private string rtk;
		private System.ComponentModel.License lob = null; 

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("AS3Receiver")]
		public string RuntimeLicense
		{
			// Once a non-empty key is cached, it is returned without recomputing. Otherwise the
			// key is derived each time; a failure is ignored, and an empty string is returned
			// rather than null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int codeErr = 0;
					rtk = Jai.o(94, typeof(As3receiver), ref codeErr);
				} catch (Exception) { }
				return rtk ?? "";
			}
			// Setting null or empty leaves the current key unchanged. Setting "-" clears it, so
			// the next get derives it again.
			set 
			{  
				if (value != null && value.Length > 0) 
				{
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// The check runs only until it succeeds once per instance. If Jai.u throws, rtk_pass stays
		/// false and the check is repeated on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				Jai.u(94, typeof(As3receiver), rtk);
				rtk_pass = true;
			}
		}
		/// <summary>
		/// The license is disposed and nulled first, so a second Dispose does not dispose it again.
		/// The inner object is not nulled, so it may receive Dispose more than once.
		/// </summary>
		private void MyDispose() 
		{ 
			if( lob != null ) 
			{ 
				lob.Dispose(); 
				lob = null; 
			} 
			if (obj != null)
				obj.Dispose();
		}

		protected override void Dispose(bool disposing) 
		{
			// base.Dispose runs even if releasing the license or the inner object throws.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Public events ...

		/// <summary>
		///   This event is fired to indicate changes in the connection state.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;

		/// <summary>
		///   This method simulates firing of the ConnectionStatus event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null)
			{
				As3receiverConnectionStatusEventArgs e = new As3receiverConnectionStatusEventArgs();
				e.Charset = obj.H();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
				// A handler runs on the calling thread when no context is set, or when the caller
				// is already on that context. Posting and then waiting from the context's own
				// thread could block that thread while it waits on itself.
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnectionStatus, e);
				}
				else
				OnConnectionStatus(this, e);
				} catch (Exception err) {
					// Code -1 marks an error that came from user handler code rather than from the
					// component. The error is passed to obj.TT after Error has been raised.
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   This event is fired when a directory entry is received.
		/// </summary>
		[Description("This event is fired when a directory entry is received.")]
		public event OnDirListHandler OnDirList;

		/// <summary>
		///   This method simulates firing of the DirList event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime)
		{
			if (OnDirList != null)
			{
				As3receiverDirListEventArgs e = new As3receiverDirListEventArgs();
				e.Charset = obj.H();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnDirList, e);
				}
				else
				OnDirList(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the DirList event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   This event is fired when a file finishes downloading or uploading.
		/// </summary>
		[Description("This event is fired when a file finishes downloading or uploading.")]
		public event OnEndTransferHandler OnEndTransfer;

		/// <summary>
		///   This method simulates firing of the EndTransfer event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null)
			{
				As3receiverEndTransferEventArgs e = new As3receiverEndTransferEventArgs();
				e.Charset = obj.H();
				e._Direction = direction;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndTransfer, e);
				}
				else
				OnEndTransfer(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the EndTransfer event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		///   This method simulates firing of the Error event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				As3receiverErrorEventArgs e = new As3receiverErrorEventArgs();
				e.Charset = obj.H();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnError, e);
				}
				else
				OnError(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the Error event handler: " + err.Message);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   Fired with log information while processing a message.
		/// </summary>
		[Description("Fired with log information while processing a message.")]
		public event OnLogHandler OnLog;

		/// <summary>
		///   This method simulates firing of the Log event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(string logType, byte[] logMessage)
		{
			if (OnLog != null)
			{
				As3receiverLogEventArgs e = new As3receiverLogEventArgs();
				e.Charset = obj.H();
				e._LogType = logType;
				e._LogMessageB = logMessage;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnLog, e);
				}
				else
				OnLog(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the Log event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   This event traces the commands sent to the server, and the respective replies.
		/// </summary>
		[Description("This event traces the commands sent to the server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;

		/// <summary>
		///   This method simulates firing of the PITrail event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null)
			{
				As3receiverPITrailEventArgs e = new As3receiverPITrailEventArgs();
				e.Charset = obj.H();
				e._Direction = direction;
				e._Message = message;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnPITrail, e);
				}
				else
				OnPITrail(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the PITrail event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   This event is fired during verification of the signed message.
		/// </summary>
		[Description("This event is fired during verification of the signed message.")]
		public event OnSignerCertInfoHandler OnSignerCertInfo;

		/// <summary>
		///   This method simulates firing of the SignerCertInfo event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded)
		{
			if (OnSignerCertInfo != null)
			{
				As3receiverSignerCertInfoEventArgs e = new As3receiverSignerCertInfoEventArgs();
				e.Charset = obj.H();
				e._Issuer = issuer;
				e._SerialNumber = serialNumber;
				e._SubjectKeyIdentifier = subjectKeyIdentifier;
				e._CertEncodedB = certEncoded;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSignerCertInfo, e);
				}
				else
				OnSignerCertInfo(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

		/// <summary>
		///   This method simulates firing of the SSLServerAuthentication event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null)
			{
				As3receiverSSLServerAuthenticationEventArgs e = new As3receiverSSLServerAuthenticationEventArgs();
				e.Charset = obj.H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// The args start with the caller's current decision, so a handler that does
				// nothing keeps it. accept must have at least one element, or this line throws.
				e._Accept = accept[0];

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLServerAuthentication, e);
				}
				else
				OnSSLServerAuthentication(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}
				// Accept is an in/out value passed as a one-element array. The handler's choice,
				// or the original value if no handler changed it, is copied back even when the
				// handler threw. If no handler is attached, accept[0] is left untouched.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;

		/// <summary>
		///   This method simulates firing of the SSLStatus event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null)
			{
				As3receiverSSLStatusEventArgs e = new As3receiverSSLStatusEventArgs();
				e.Charset = obj.H();
				e._Message = message;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLStatus, e);
				}
				else
				OnSSLStatus(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the SSLStatus event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   This event fires when a file starts downloading or uploading.
		/// </summary>
		[Description("This event fires when a file starts downloading or uploading.")]
		public event OnStartTransferHandler OnStartTransfer;

		/// <summary>
		///   This method simulates firing of the StartTransfer event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null)
			{
				As3receiverStartTransferEventArgs e = new As3receiverStartTransferEventArgs();
				e.Charset = obj.H();
				e._Direction = direction;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartTransfer, e);
				}
				else
				OnStartTransfer(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the StartTransfer event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		///   This event is fired during the file download or upload.
		/// </summary>
		[Description("This event is fired during the file download or upload.")]
		public event OnTransferHandler OnTransfer;

		/// <summary>
		///   This method simulates firing of the Transfer event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (OnTransfer != null)
			{
				As3receiverTransferEventArgs e = new As3receiverTransferEventArgs();
				e.Charset = obj.H();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;

				try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnTransfer, e);
				}
				else
				OnTransfer(this, e);
				} catch (Exception err) {
					ewr ce = new ewr(err, -1, "An unhandled error occurred in the Transfer event handler: " + err.Message);
					ReportEventError(ce);
					obj.TT(ce);
				}

			}
		}

		/// <summary>
		/// A failure in another event's handler is re-raised through Error. The call is direct, not
		/// through InvokeThrough, so it runs on the current thread. Charset is not set here, so
		/// text-decoding members of these args see null.
		/// </summary>
		private void ReportEventError(ewr ce)
		{
			if (OnError != null)
			{
				As3receiverErrorEventArgs e = new As3receiverErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}

		#endregion

		#region Public properties ...

		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough { 
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		private SynchronizationContext invoker;

		/// <summary>
		/// This runs a handler on the InvokeThrough context and blocks the calling thread until it
		/// finishes. Post is asynchronous, so the caller spins on syncObj in 10 ms waits. Without
		/// this, the event arguments, and any value the handler writes back (such as Accept), would
		/// be read before the handler ran.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// Holding syncObj serialises event delivery: a second event cannot be posted until the
			// first handler has returned.
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(new SendOrPostCallback((object obj) => 
				{
				// The flag is set in finally, so the wait loop ends even when the handler throws.
				// An exception raised on the posted thread is rethrown after the wait, so the
				// caller's catch in the Fire methods sees it as on the direct-call path.
				try {
					onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
				} catch (System.Reflection.TargetInvocationException ex) {
					handlerError = ex.InnerException;
				} finally {
					finished = true;
				}
				}), null);
				while (!finished) ewz.F(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// This reads the sync object held by the inner object. The setter replaces it there,
			// not syncObj, so InvokeEvent keeps locking the original object.
			get { return ((ewY)obj).M(); }
			set { obj.Tl(value); }
		}

		/// <summary>
		///   The identity of the sending system.
		/// </summary>
		/// <remarks>
		///   When a request is processed it is parsed to provide information such as the sender (AS3From), 
		///   receiver (AS3To), unique id, and more. These properties can be used to verify that you are
		///   indeed connected to the valid sender before confirming the message body using ScanResult.
		///   
		///   If you are in the middle of processing a request and would like to query this property,
		///   you must follow these steps in the correct order so that the request is properly parsed:
		///   
		///   1. Set the Request
		///   2. Call  ParseRequest
		///   3. Check ScanResult to test if the request is valid
		///   
		///   If these steps are not followed the value returned will be empty for AS3From, and all
		///   other related properties..
		/// </remarks>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("AS3Receiver")]
		[Description("The identity of the sending system.")]
		public string AS3From
		{
			get {
				try
				{
					return obj.a();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The identity of the receiving system.
		/// </summary>
		/// <remarks>
		///   When a request is processed it is parsed to provide information such as the sender (AS3From), 
		///   receiver (AS3To), unique id, and more. These properties can be used to verify that you are
		///   indeed connected to the valid sender before confirming the message body using ScanResult.
		///   
		///   If you are in the middle of processing a request and would like to query this property,
		///   you must follow these steps in the correct order so that the request is properly parsed:
		///   
		///   1. Set the Request
		///   2. Call  ParseRequest
		///   3. Check ScanResult to test if the request is valid
		///   
		///   If these steps are not followed the value returned will be empty for AS3To, and all
		///   other related properties..
		/// </remarks>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("AS3Receiver")]
		[Description("The identity of the receiving system.")]
		public string AS3To
		{
			get {
				try
				{
					return obj.D();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The version of AS3 being used.
		/// </summary>
		/// <remarks>
		///   This property can be used after calling ParseRequest to determine the AS3 version
		///   being used by the incoming request.
		/// </remarks>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("1.0")]
		[Category("AS3Receiver")]
		[Description("The version of AS3 being used.")]
		public string AS3VersionIncoming
		{
			get {
				try
				{
					return obj.k();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The version of AS3 being used.
		/// </summary>
		/// <remarks>
		///   This property is the version used to respond to the current message.
		/// </remarks>
		[DefaultValue("1.0")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The version of AS3 being used.")]
		public string AS3VersionOutgoing
		{
			get {
				try
				{
					return obj.P();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.j(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   Collection of files attached to the current message.
		/// </summary>
		/// <remarks>
		///   This collection contains all the files attached to the EDI data being sent or received.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Collection of files attached to the current message.")]
		[Category("AS3Receiver")]
		public EDIAttachmentList Attachments
		{
			get
			{
				try
				{
					// A new wrapper is created on each read. Keep one reference when iterating
					// rather than calling the getter repeatedly.
					return new EDIAttachmentList(obj.WM(), true);
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
		}

		/// <summary>
		///   The decryption and receipt signing certificate.
		/// </summary>
		/// <remarks>
		///   This certificate is used to decrypt incoming messages and is also used to sign
		///   receipt (MDN) messages. As a result this certificate should have the private key
		///   attached to it.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS3Receiver")]
		[Description("The decryption and receipt signing certificate.")]
		public Certificate Certificate
		{
			get
			{
				try
				{
					// The getter reads through the SyncAs2ReceiverEngine view of the inner object, while the setter
					// goes through a j overload. Both refer to the same stored certificate.
					etP ret = ((alviVia.SyncAs2ReceiverEngine)obj).B();
					// Null from the inner object becomes null here, and ShouldSerializeCertificate
					// then skips it.
					return ret != null ? new Certificate(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set
			{
				try
				{
					obj.j(value != null ? value.Unwrap() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		/// Only a set certificate is written by the designer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate()
		{ return this.Certificate != null;
		}

		/// <summary>
		///   The compression format used on the incoming message.
		/// </summary>
		/// <remarks>
		///   This property returns the format of the incoming message, which may be
		///   compressed.
		/// </remarks>
		[ReadOnly(true)]
		[DefaultValue(As3receiverCompressionFormats.cfNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("The compression format used on the incoming message.")]
		public As3receiverCompressionFormats CompressionFormat
		{
			get {
				try
				{
					// The value is cast directly to the enum. A code with no matching member is
					// returned as a bare number, not rejected.
					return (As3receiverCompressionFormats) obj.aW();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
		/// <remarks>
		///   This property shows whether the component is connected to the remote host:
		///   
		///   True	Connected.
		///   False	Not connected (default).
		///   
		///   Use Logon to initiate a connection and Logoff to end it.
		/// </remarks>
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("This shows whether the component is connected.")]
		public bool Connected
		{
			get {
				try
				{
					return obj.M();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					// Setting this connects or disconnects through the inner object, rather than
					// only recording a flag.
					obj.Bo(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The EDI data sent in Request .
		/// </summary>
		/// <remarks>
		///   This property is populated with the EDI data sent in the current Request. This
		///   property is to be used as a convenience to prevent having to parse the Request
		///   in order to obtain the EDI data.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("AS3Receiver")]
		[Description("The EDI data sent in Request .")]
		public EDIData EDIData
		{
			get
			{
				try
				{
					alviVia.BdK ret = obj.aT();
					return ret != null ? new EDIData(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		/// EDIData is read-only, being filled from the parsed request, so it is never serialised.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEDIData()
		{
			return false;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS3Receiver")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get
			{
				try
				{
					etK ret = obj.B();
					return ret != null ? new Firewall(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set
			{
				try
				{
					obj.Bm(value != null ? value.Unwrap() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{ return this.Firewall != null;
		}

		/// <summary>
		///   An FTP command to be sent directly to the FTP server.
		/// </summary>
		[Obsolete("Please use the SendCommand method instead.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("AS3Receiver")]
		[Description("An FTP command to be sent directly to the FTP server.")]
		public string FTPCommand
		{
			get {
				try
				{
					// The command is write-only in practice: reading always returns an empty
					// string, whatever was last sent.
					return "";
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
			set {
				try
				{
					obj.F(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The last reply from the FTP server.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("AS3Receiver")]
		[Description("The last reply from the FTP server.")]
		public string FTPLastReply
		{
			get {
				try
				{
					return obj.V();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}



		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		///   Use this property to specify the local host or user-assigned IP interface through which the network traffic managed by the component must pass.
		///   
		///   It is strongly recommended to set this property ONLY when there is a specific need, such as when working with multi-homed systems (systems with multiple IP addresses).
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("AS3Receiver")]
		[DefaultValue("")]
		public string LocalHost
		{
			get {
				try
				{
					return obj.fm();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
			set {
				try
				{
					obj.xW(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
		}

		/// <summary>
		///   The path to a directory for logging.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The path to a directory for logging.")]
		[Category("AS3Receiver")]
		[DefaultValue("")]
		public string LogDirectory
		{
			get {
				try
				{
					return obj.ar();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
			set {
				try
				{
					obj.z(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
		}

		/// <summary>
		///   The log file written.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The log file written.")]
		[Category("AS3Receiver")]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LogFile
		{
			get {
				try
				{
					return obj.ak();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
		}

		/// <summary>
		///   The MDN-based receipt generated by the component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The MDN-based receipt generated by the component.")]
		[Category("AS3Receiver")]
		public MDNReceipt MDNReceipt
		{
			get
			{
				try
				{
					Bgo ret = obj.af();
					return ret != null ? new MDNReceipt(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set
			{
				try
				{
					obj.ca(value != null ? value.Unwrap() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMDNReceipt()
		{ return this.MDNReceipt != null;
		}

		/// <summary>
		///   The URL for the Message Disposition Notification (MDN).
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The URL for the Message Disposition Notification (MDN).")]
		public string MDNTo
		{
			get {
				try
				{
					return obj.aI();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.B(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The message ID of the incoming message.
		/// </summary>
		/// <remarks>
		///   This property returns the AS3-specific message ID of the incoming message.
		/// </remarks>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("AS3Receiver")]
		[Description("The message ID of the incoming message.")]
		public string MessageId
		{
			get {
				try
				{
					return obj.ac();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.")]
		public bool Passive
		{
			get {
				try
				{
					return obj.Pk();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.Bd(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This is the password used to log in.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This is the password used to log in.")]
		public string Password
		{
			get {
				try
				{
					return obj.t();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.Bj(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This is the domain name or IP address of the FTP server.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This is the domain name or IP address of the FTP server.")]
		public string RemoteHost
		{
			get {
				try
				{
					return obj.w();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.BN(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This is the current path in the FTP server.
		/// </summary>
		/// <remarks>
		///   This can be used to query or set the current directory path in the FTP server.
		/// </remarks>
		[Obsolete("Please use the QueryRemotePath method or the ChangeRemotePath method instead.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This is the current path in the FTP server.")]
		public string RemotePath
		{
			get {
				try
				{
					return obj.S();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.q(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This is the port for the FTP service (default is 21).
		/// </summary>
		[DefaultValue(21)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("This is the port for the FTP service (default is 21).")]
		public int RemotePort
		{
			get {
				try
				{
					return obj.X();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.BF(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The AS3 request to process.
		/// </summary>
		/// <remarks>
		///   This property contains the AS3 request to process.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The AS3 request to process.")]
		[Category("AS3Receiver")]
		public byte[] RequestB
		{
			get {
				try
				{
					return obj.Na();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					// The array is copied, so changes the caller makes to it later do not alter
					// the stored request. Null is passed through unchanged.
					obj.hb(value != null ? (byte[]) value.Clone() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}
		/// <summary>
		///   The AS3 request to process.
		/// </summary>
		/// <remarks>
		///   This property contains the AS3 request to process.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("AS3Receiver")]
		[Description("The AS3 request to process.")]
		public string Request
		{
			get {
				try
				{
					// The bytes are decoded with the component's current character set. A request
					// that is not valid in that set may not round-trip through the string form;
					// use RequestB for binary data.
					return BSx.V(obj.Na(), obj.H());
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					// The string is encoded with the current character set at the moment of the
					// set. Changing the set afterwards does not re-encode it.
					obj.hb(BSx.L(value, obj.H()));
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		/// Only the bytes from offset up to offset+length are stored. The range must lie inside
		/// value.
		/// </summary>
		public void SetRequest(byte[] value, int offset, int length)
		{
			try
			{
				obj.hb(ewa.B(value, offset, length));
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}

		/// <summary>
		///   The headers in the AS3 request.
		/// </summary>
		/// <remarks>
		///   This property contains all the headers in the current request.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Description("The headers in the AS3 request.")]
		[Category("AS3Receiver")]
		public HeaderList RequestHeaders
		{
			get
			{
				try
				{
					// A new wrapper is built on every read. The false flag differs from
					// Attachments, which passes true.
					return new HeaderList(obj.NS(), false);
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
			}
		}

		/// <summary>
		///   The headers in the AS3 request.
		/// </summary>
		/// <remarks>
		///   This property contains all the headers in the current request.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("The headers in the AS3 request.")]
		public string RequestHeadersString
		{
			get {
				try
				{
					return obj.Nk();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.hE(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   The result of invoking ParseRequest .
		/// </summary>
		/// <remarks>
		///   This property shows whether or not an error occurred while parsing a request.
		/// </remarks>
		[DefaultValue(0)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("AS3Receiver")]
		[Description("The result of invoking ParseRequest .")]
		[ReadOnly(true)]
		public int ScanResult
		{
			get {
				try
				{
					return obj.NE();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   Your trading partner's certificate.
		/// </summary>
		/// <remarks>
		///   This certificate is used to verify signatures on incoming messages.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS3Receiver")]
		[Description("Your trading partner's certificate.")]
		public Certificate SignerCert
		{
			get
			{
				try
				{
					etP ret = obj.ah();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set
			{
				try
				{
					obj.hc(value != null ? value.Unwrap() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert()
		{ return SignerCert != null;
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS3Receiver")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert
		{
			get
			{
				try
				{
					etP ret = obj.PP();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set
			{
				try
				{
					obj.BP(value != null ? value.Unwrap() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{ return SSLAcceptServerCert != null;
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		/// <remarks>
		///   This certificate will be sent to the server if the server requests a certificate for client authentication.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("AS3Receiver")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert
		{
			get
			{
				try
				{
					etP ret = obj.aa();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set
			{
				try
				{
					obj.BK(value != null ? value.Unwrap() : null);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{ return SSLCert != null;
		}

		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		/// <remarks>
		///   This specifies which security library will be used to perform SSL/TLS connections.
		/// </remarks>
		[DefaultValue(As3receiverSSLProviders.sslpAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public As3receiverSSLProviders SSLProvider
		{
			get {
				try
				{
					return (As3receiverSSLProviders) obj.aN();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					// The enum is passed as its underlying int. The constructor's default of 0 is
					// expected to match sslpAutomatic.
					obj.M((int) value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}
		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This property contains the server certificate for the last established connection. It is a read-only property.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("AS3Receiver")]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert
		{
			get
			{
				try
				{
					etP ret = obj.PG();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		/// The server certificate exists only after a connection, so it is never serialised.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			return false;
		}


		/// <summary>
		///   Determines how the component starts the SSL negotiation. By default, SSL will not be used.
		/// </summary>
		[DefaultValue(As3receiverSSLStartModes.sslNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
		public As3receiverSSLStartModes SSLStartMode
		{
			get {
				try
				{
					return (As3receiverSSLStartModes) obj.Pf();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					// The constructor sets this to 3, which must stay in line with the sslNone
					// default attribute.
					obj.Bt((int) value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[DefaultValue(60)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("A timeout for the component.")]
		public int Timeout
		{
			get {
				try
				{
					return obj.q();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					// The constructor sets 60, matching the DefaultValue attribute.
					obj.Bc(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}

		/// <summary>
		///   This property contains the user identifier to use to log in.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("AS3Receiver")]
		[Description("This property contains the user identifier to use to log in.")]
		public string User
		{
			get {
				try
				{
					return obj.L();
				}
				catch(ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
			set {
				try
				{
					obj.BV(value);
				}
				catch (ewr ex)
				{
					throw new IPWorksEDIAs3receiverException(ex);
				}
				
			}
		}


		#endregion

		#region Public methods ...

		/// <summary>
		///   This method is used to abort the current FTP data transfer.
		/// </summary>
		public void Abort()
		{
			RTKCheck();
			try
			{
				obj.j();
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   This method is used to Changes the current working directory on the FTP server.  This is similar to issuing the CD command in a typical FTP client.
		/// </summary>
		public void ChangeRemotePath(string remotePath)
		{
			RTKCheck();
			try
			{
				obj.g(remotePath);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}

		public string Config(string configurationString)
		{
			// These keys are answered here, before RTKCheck and before the inner object is asked.
			// So "NodeID", "BuildInfo", "MajorVersion" and "LicenseInfo" work even when the
			// license check would fail. Matching is exact and case-sensitive: "buildinfo" falls
			// through to the inner object.
			if(configurationString == "NodeID")
				return alviVia.BhC.F();

			if(configurationString == "BuildInfo")
				return "22.0.8797";

			if(configurationString == "MajorVersion")
				return "22";

			
			if(configurationString == "LicenseInfo")
				return alviVia.Jai.E(94, typeof(As3receiver), rtk, @"");

			// This branch is taken only for a setter form of "UseFIPSCompliantAPI". That means
			// leading whitespace is ignored, case is ignored, and an '=' must appear after at
			// least one character. A plain query with no '=' skips it and goes straight to the
			// inner object.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)
				&& configurationString.IndexOf('=') > 0) {
				alviVia.Jai.E(rtk);
			}
			// Every path that reaches the inner object passes the license check first. Only the
			// fixed keys above bypass it.
			RTKCheck();
			try
			{
				return obj.TO(configurationString);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}

		/// <summary>
		///   This method is used to Start MDN message with the given parameters.
		/// </summary>
		/// <remarks>
		///   This method is useful for generating MDN message.
		/// </remarks>
		public void CreateMDNReceipt(string headers, string MDN, string message)
		{
			RTKCheck();
			try
			{
				obj.C(headers, MDN, message);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   <para>Deletes the specified file on the FTP server.</para>
		/// </summary>
		/// <param name="fileName">The name of the file to be deleted.</param>
		public void DeleteFile(string fileName)
		{
			RTKCheck();
			try
			{
				obj.BA(fileName);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   Gets the size of the specified file on the repository server.
		/// </summary>
		public void GetFileSize(string fileName)
		{
			// This returns nothing. The result has to be read from component state or events after
			// the call.
			RTKCheck();
			try
			{
				obj.P(fileName);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   Gets the time of the specified file on the repository server.
		/// </summary>
		public void GetFileTime(string fileName)
		{
			// Like GetFileSize, this has no return value.
			RTKCheck();
			try
			{
				obj.t(fileName);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   This method generates the DirList event for each entry listed from the FTP server.
		/// </summary>
		public void ListDirectory(string filesToList)
		{
			RTKCheck();
			try
			{
				// Entries are reported one by one through the DirList event, not returned from the
				// call.
				obj.BB(filesToList);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   <para>Lists the files on the FTP server in a detailed form including extra directory information.</para>
		/// </summary>
		public void ListDirectoryLong(string filesToList)
		{
			RTKCheck();
			try
			{
				obj.Bl(filesToList);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   This method is used to Closes the connection to the repository server.
		/// </summary>
		public void Logoff()
		{
			RTKCheck();
			try
			{
				obj.n();
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   This method is used to Authenticates against The repository server using the parameters supplied in User and Password.
		/// </summary>
		public void Logon()
		{
			RTKCheck();
			try
			{
				obj.i();
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		/// Run this after setting Request and before reading AS3From, AS3To, MessageId or
		/// ScanResult. Until it runs, those members are empty.
		/// </summary>
		public void ParseRequest()
		{
			RTKCheck();
			try
			{
				obj.xa();
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   This method is used to Processes the entire request in one shot and is the preferred way to process a request.
		/// </summary>
		public void ProcessRequest()
		{
			// This is the one-call path: parsing, verifying and processing happen together.
			RTKCheck();
			try
			{
				obj.fJ();
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}

		/// <summary>
		///   This method is used to Reads the request data from file.
		/// </summary>
		public void ReadRequest(string filename)
		{
			RTKCheck();
			try
			{
				obj.o(filename);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		///   This method is used to Cancels any pending transfer operation.
		/// </summary>
		public void Reset()
		{
			RTKCheck();
			try
			{
				obj.fT();
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}


		/// <summary>
		/// The response is sent using the current MDN and connection settings.
		/// </summary>
		public void SendResponse(string filename)
		{
			RTKCheck();
			try
			{
				obj.V(filename);
			}
			catch (ewr ex)
			{
				throw new IPWorksEDIAs3receiverException(ex);
			}
		}

		#endregion
	}

}
