using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using nsoftware.@async.IPWorksEDI;
namespace nsoftware.@async.IPWorksEDI{

	using alviVia;

	/// <summary>
	///   The SMTP component is used to send mail messages with attachments.
	/// </summary>
	/// <remarks>
	///   The SMTP component can send multiple attachments and the message can include HTML formatting, <br>
	///embedded objects and graphics. <br>
	///<br>
	///The component can also send queued messages stored in files formatted like UNIX-style mail link files. <br>
	///Each message included in the queue appears as a file entity. The message is then sent to its specified <br>
	///destination. <br>
	///<br>
	///It is not necessary to have an external mail system to use the component. The component relies on a <br>
	///mail server to send the messages.
	/// 
	///  <h3>Methods</h3>
	///   <table border=0>
	///    <tr><th>Name</th><th>Description</th></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Config">Config</see></B></td><td valign="bottom">Sets or retrieves a configuration setting.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Connect">Connect</see></B></td><td valign="bottom">Connects to the mail server.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Disconnect">Disconnect</see></B></td><td valign="bottom">Disconnects from the mail server.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.DoEvents">DoEvents</see></B></td><td valign="bottom">Processes events from the internal message queue.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Expand">Expand</see></B></td><td valign="bottom">Returns a list of mail addresses corresponding to the listed recipient on the SMTP server.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Interrupt">Interrupt</see></B></td><td valign="bottom">Interrupt the current method.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.ProcessQueue">ProcessQueue</see></B></td><td valign="bottom">Process and send all queued messages.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Queue">Queue</see></B></td><td valign="bottom">Queues the current message to the local hard disk.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Reset">Reset</see></B></td><td valign="bottom">Clears the component properties.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.ResetHeaders">ResetHeaders</see></B></td><td valign="bottom">Clears the component properties.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Send">Send</see></B></td><td valign="bottom">Send the message.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.SendCommand">SendCommand</see></B></td><td valign="bottom">Lets the user send an arbitrary command to the SMTP server and receive the response.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.SendToTerminalAndEmail">SendToTerminalAndEmail</see></B></td><td valign="bottom">Sends a message to the terminal and an E-Mail.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.SendToTerminalOnly">SendToTerminalOnly</see></B></td><td valign="bottom">Sends a message to the terminal only.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.SendToTerminalOrEmail">SendToTerminalOrEmail</see></B></td><td valign="bottom">Sends a mail message to the terminal if it is available, and to the specified email address otherwise.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.SetMessageStream">SetMessageStream</see></B></td><td valign="bottom">Streams the message contents to the component.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.Verify">Verify</see></B></td><td valign="bottom">Ensures whether a mailbox is valid.</td></tr>
	///  </table>
	/// 
	///  <h3>Events</h3>
	///   <table border=0>
	///    <tr><th>Name</th><th>Description</th></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnConnectionStatus">OnConnectionStatus</see></B></td><td valign="bottom">This event is fired to indicate changes in the connection state.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnEndTransfer">OnEndTransfer</see></B></td><td valign="bottom">This event is fired when the message text completes transferring.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnError">OnError</see></B></td><td valign="bottom">Information about errors during data delivery.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnExpand">OnExpand</see></B></td><td valign="bottom">This event is fired for every email address returned by the server when the Expand method is called.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnPITrail">OnPITrail</see></B></td><td valign="bottom">Traces the commands sent to the mail server, and the respective replies.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnSSLServerAuthentication">OnSSLServerAuthentication</see></B></td><td valign="bottom">Fired after the server presents its certificate to the client.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnSSLStatus">OnSSLStatus</see></B></td><td valign="bottom">Shows the progress of the secure connection.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnStartTransfer">OnStartTransfer</see></B></td><td valign="bottom">Fired when the message text starts transferring.</td></tr>
	///    <tr><td valign="top"><B><see cref="nsoftware.@async.IPWorksEDI.Smtp.OnTransfer">OnTransfer</see></B></td><td valign="bottom">Fired while the message text gets transferred to MailServer .</td></tr>
	///  </table>
	/// </remarks>
	/// 
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(SmtpExtraValues))]
	public class Smtp : System.ComponentModel.Component, aJ, ae
		{
		/// <summary>
		/// One static lock object is shared by all instances, so only one constructor at a time can
		/// hold the process-wide LicenseManager context.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		private qJ obj;
		/// <summary>
		/// Handed to the inner object at construction and also locked by InvokeEvent, so event
		/// marshalling and the inner object coordinate on the same monitor.
		/// </summary>
		private Object syncObj;
		private string rtk;
		private SynchronizationContext invoker;
		
		/// <summary>
		/// There is one semaphore per async method, each with a count of 1. Concurrent calls to the
		/// same method run one after another, but calls to different methods are not serialized
		/// against each other by these guards.
		/// </summary>
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ExpandGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ProcessQueueGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim QueueGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim ResetHeadersGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendCommandGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendToTerminalAndEmailGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendToTerminalOnlyGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SendToTerminalOrEmailGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim SetMessageStreamGuard = new SemaphoreSlim(1, 1);
		private SemaphoreSlim VerifyGuard = new SemaphoreSlim(1, 1);
		
		public Smtp()
			: this((IContainer)null) {
		}

		public Smtp(System.String rtk)
			: this((IContainer)null, rtk) {
		}

		public Smtp(IContainer container) : this(container, null) {
		}
		
		/// <summary>
		/// All other constructors end here. An optional container takes ownership, so disposing the
		/// container also disposes this component.
		/// </summary>
		public Smtp(IContainer container, System.String rtk) {
			if (container != null)
				container.Add(this);
			try
			{

				// syncObj must exist before the inner object is created, because it is passed into
				// that object.
				syncObj = new Object();
				obj = new qJ(this,syncObj);
	 			((alviVia.JY)obj).E("IPWorksEDI");
				// These initial values match the enum and attribute defaults declared below: 0 is
				// amUserPassword, 3 is sslNone, 60 is the Timeout default, and 0 means Unspecified
				// for importance and sensitivity.
				obj.C("8797");
				obj.KQ(0);
				obj.oS("");
				obj.on("");
				obj.oP("");
				obj.ox("");
				obj.oh(0);
				obj.om("");
				obj.Qr("");
				obj.oD(0);
				obj.ma("");
				obj.oB("");
				obj.oT("");
				obj.ov("");
				obj.oj(0);
				obj.Da(0);
				obj.bc(3);
				obj.oG("");
				obj.cv(60);

			}
			catch(alviVia.Jqo)
			{
			}

			// License handling picks exactly one branch. An explicit runtime key takes precedence
			// over design-time LicenseManager validation.
			if (JY.F()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-global, so it is swapped only under a
				// lock.
				lock (typeof(LicenseManager))
				{
					LicenseContext licctx = LicenseManager.CurrentContext;
					try
					{
						LicenseManager.CurrentContext = (LicenseContext) new e();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Smtp), this);
					}
					catch (Exception)
					{
					}
					finally
					{
						// The context is unlocked and restored in finally, so other components see
						// the original context even if validation throws.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = licctx;
					}
				}

			}
			else {
				// The returned License is kept in lob so that MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Smtp), this);
			}

		}

		private System.ComponentModel.License lob;
		private static object httpCtx = null;

		/// <summary>
		/// Any failure while looking up the context is reported as null, which sends the
		/// constructor to the plain LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorksEDI.AboutSmtpTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("SMTP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
 		{
			// The key is computed once and cached in rtk. Later reads return the cached key, and a
			// failed lookup yields an empty string, never null.
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int ctx = 0;
					rtk = alviVia.M.G(23,typeof(Smtp),ref ctx);
				}
				catch (Exception) {
				}
				return rtk == null ? "" : rtk; 
			}
			// Null and empty values are ignored. "-" is the only value that clears a stored key.
			set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// The check runs at most once per instance because rtk_pass latches after the first
		/// success. Every public async method calls it before taking its guard.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.M.k(23,typeof(Smtp),rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// This releases the license and the inner object. It is safe to call again because lob is
		/// nulled after disposal.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// The disposed flag makes sure the semaphores are disposed only once. The methods check
		/// the same flag so they stop waiting on or releasing guards after disposal.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					ExpandGuard.Dispose();
					InterruptGuard.Dispose();
					ProcessQueueGuard.Dispose();
					QueueGuard.Dispose();
					ResetGuard.Dispose();
					ResetHeadersGuard.Dispose();
					SendGuard.Dispose();
					SendCommandGuard.Dispose();
					SendToTerminalAndEmailGuard.Dispose();
					SendToTerminalOnlyGuard.Dispose();
					SendToTerminalOrEmailGuard.Dispose();
					SetMessageStreamGuard.Dispose();
					VerifyGuard.Dispose();
				}
			}
			finally {
				// The base class is disposed in finally, so Component cleanup such as container
				// removal still runs if MyDispose throws.
				base.Dispose(disposing);
			}
		}
	
		/// <summary>
		///   This event is fired to indicate changes in the connection state.
		/// </summary>
		/// <remarks>
		///   The component establishes a full-duplex communication with the server, communicating with it using commands and returned replies. 
 		///  An ESMTP session consists of a Greeting sent by the server to the client, followed by a Hello (EHLO) command from the client to identify 
 		///  itself. Once the server accepts the client, the client can send mail to one or more recipients. For each mail message transfer the client must 
 		///  specify the Sender, the recipients and the message using specific commands that the component will handle automatically.
		/// </remarks>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event System.EventHandler<SmtpConnectionStatusEventArgs> OnConnectionStatus;
		
		
		/// <summary>
		/// Called by the inner object when the event fires. Charset is copied onto the args so that
		/// string and byte accessors decode text consistently.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null)
			{
				SmtpConnectionStatusEventArgs e = new SmtpConnectionStatusEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
			
				try
				{
					// When an InvokeThrough context is set and differs from the current one, the
					// handler is marshalled to it. Otherwise the handler runs on the calling
					// thread.
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnConnectionStatus, e);
					}
					else
					{
						OnConnectionStatus(this, e);
					}

				}
				catch (Exception ex)
				{
				    // Exceptions from a handler are not allowed to escape into the protocol code.
				    // They are wrapped with code -1, raised as an Error event, and then passed
				    // back to the inner object.
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   This event is fired when the message text completes transferring.
		/// </summary>
		/// <remarks>
		///   The EndTransfer event is fired after the message text completes transferring to the mail server.
		/// </remarks>
		[Description("This event is fired when the message text completes transferring.")]
		public event System.EventHandler<SmtpEndTransferEventArgs> OnEndTransfer;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null)
			{
				SmtpEndTransferEventArgs e = new SmtpEndTransferEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Direction = direction;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnEndTransfer, e);
					}
					else
					{
						OnEndTransfer(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   The Error event provides information about errors that occurred during data delivery. See the ErrorCode argument for information about the meaning of these events.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<SmtpErrorEventArgs> OnError;
		
		
		/// <summary>
		/// Unlike the other Fire methods, this one does not call ReportEventError when its handler
		/// throws. Doing so would call the OnError handler that just failed a second time.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				SmtpErrorEventArgs e = new SmtpErrorEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnError, e);
					}
					else
					{
						OnError(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   This event is fired for every email address returned by the server when the Expand method is called.
		/// </summary>
		/// <remarks>
		///   This event is fired after a successful execution of Expand. The client can expand the mailing list addressed to the recipient on the server.
		/// </remarks>
		[Description("This event is fired for every email address returned by the server when the Expand method is called.")]
		public event System.EventHandler<SmtpExpandEventArgs> OnExpand;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExpand(string address)
		{
			if (OnExpand != null)
			{
				SmtpExpandEventArgs e = new SmtpExpandEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Address = address;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnExpand, e);
					}
					else
					{
						OnExpand(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the Expand event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   Traces the commands sent to the mail server, and the respective replies.
		/// </summary>
		/// <remarks>
		///   This event traces the commands sent to the server by the client, and the corresponding replies from the server.
		/// </remarks>
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event System.EventHandler<SmtpPITrailEventArgs> OnPITrail;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null)
			{
				SmtpPITrailEventArgs e = new SmtpPITrailEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Direction = direction;
				e._Message = message;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnPITrail, e);
					}
					else
					{
						OnPITrail(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>
		///   SSLServerAuthentication is fired after the server presents its certificate to the client for validation. Depending on the validity of the certificate, the developer can take steps to allow the component to accept the certificate (e.g. by setting Accept to True), or to terminate the connection.
		/// 
		///  The parameters CertEncoded, CertSubject, CertIssuer, and Status present information that can be used to decide whether the certificate should be accepted.
		/// 
		///  CertEncoded contains the entire server certificate in binary format. Use an instance of <see cref="nsoftware.async.IPWorksEDI.Certificate">Certificate</see> to interpret it.
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event System.EventHandler<SmtpSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null)
			{
				SmtpSSLServerAuthenticationEventArgs e = new SmtpSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept is a one-element array used as an in/out parameter. The handler's
				// decision is written back into it at line 614.
				e._Accept = accept[0];
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else
					{
						OnSSLServerAuthentication(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
				// This runs after the handler and also after a handler exception, so the inner
				// object always sees the final Accept value.
				accept[0] = e._Accept;
			}
		}
		
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>
		///   Reports the progress of the secure connection through the Message parameter.
		/// </remarks>
		[Description("Shows the progress of the secure connection.")]
		public event System.EventHandler<SmtpSSLStatusEventArgs> OnSSLStatus;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null)
			{
				SmtpSSLStatusEventArgs e = new SmtpSSLStatusEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Message = message;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnSSLStatus, e);
					}
					else
					{
						OnSSLStatus(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   Fired when the message text starts transferring.
		/// </summary>
		/// <remarks>
		///   The StartTransfer event is fired when the message text starts transferring to the mail server.
		/// </remarks>
		[Description("Fired when the message text starts transferring.")]
		public event System.EventHandler<SmtpStartTransferEventArgs> OnStartTransfer;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null)
			{
				SmtpStartTransferEventArgs e = new SmtpStartTransferEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Direction = direction;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnStartTransfer, e);
					}
					else
					{
						OnStartTransfer(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		/// <summary>
		///   Fired while the message text gets transferred to MailServer .
		/// </summary>
		/// <remarks>
		///   The Transfer event is fired while the message text gets transferred to MailServer .
		/// </remarks>
		[Description("Fired while the message text gets transferred to MailServer .")]
		public event System.EventHandler<SmtpTransferEventArgs> OnTransfer;
		
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (OnTransfer != null)
			{
				SmtpTransferEventArgs e = new SmtpTransferEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
			
				try
				{
					if (invoker != null && !invoker.Equals(SynchronizationContext.Current))
					{
						InvokeEvent(OnTransfer, e);
					}
					else
					{
						OnTransfer(this, e);
					}

				}
				catch (Exception ex)
				{
				    alviVia.Jqo exc = new alviVia.Jqo(ex,-1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
				    ReportEventError(exc);
					 obj.N(exc);
				}
			}
		}
		
		 
		/// <summary>
		/// Raises OnError directly on the current thread, without going through InvokeThrough and
		/// without setting Charset.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce)
		{	
			if (OnError != null)
			{
				SmtpErrorEventArgs e = new SmtpErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}
		
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough
		{
			get
			{
				return invoker;
			}
			set
			{
				invoker = value;
			}
		}
		
		/// <summary>
		/// Posts the handler to the synchronization context and then waits, polling every 10 ms,
		/// until it finishes. The event therefore behaves synchronously, and values the handler
		/// writes to the args (such as Accept) are in place before the Fire method reads them back.
		/// The caller is blocked while this happens.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs)
		{
			lock(syncObj)
			{
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate (Object obj)
						     {
						       try
						       {
						        onEventDelegate.DynamicInvoke(new Object[] {this, onEventArgs});
						       }
						       catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
						       finally
						       {
						        // This flag is set in finally, so the waiting loop also ends if
						        // the handler throws.
						        finished = true;
						       }
						     }, null);
			
			
				while (!finished)
				{
					Jq.I(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		/// Reads and writes the sync object held by the inner object, not the syncObj field.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public Object SyncRoot
		{
			get {
			return ((alviVia.JY)obj).k();
			}
			set {
			obj.T(value);
			}
		}
	
	
		/// <summary>
		///   This property is a switch allowing the component to use ESMTP features (Extended SMTP).
		/// </summary>
		/// <remarks>
		///   The default value for AllowExtensions is True, which means that the component will use all Extended SMTP features if the server 
 		///  announces a support for them. Setting this property in False will disable using all ESMTP features; e.g. the AuthMechanism property will be ignored.
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property is a switch allowing the component to use ESMTP features (Extended SMTP).")]
		public bool AllowExtensions
		{
			get
			{
				try
				{
					return obj.Dv();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oi(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   This property is used when connecting to the mail server.
		/// </summary>
		/// <remarks>
		///   It can have one of the following values:
		///   <PRE>    Value   Description
		///    amUserPassword 0  User/password authentication (the default).
		///    amLogin 1  AUTHLOGIN (obsolete, not recommended).
		///    amPlain 2  AUTHPLAIN.
		///    amCramMd5 3  CRAMMD5.
		///    amDigestMd5 4  DIGESTMD5.
		///    amNTLM 5  NTLM.
		///    amMailServer 6  MailServer specific authorization.
		///    amNone 7  Let the component find out the auth mechanism most suited.</PRE>
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(SmtpAuthMechanisms.amUserPassword)]
		[Category("SMTP")]
		[Description("This property is used when connecting to the mail server.")]
		public SmtpAuthMechanisms AuthMechanism
		{
			get
			{
				try
				{
					return (SmtpAuthMechanisms) obj.n();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.KQ((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   This property includes a comma-separated list of addresses for blind carbon copies (optional).
		/// </summary>
		/// <remarks>
		///   This property includes a comma-separated list of addresses for blind carbon copies (optional).
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a comma-separated list of addresses for blind carbon copies (optional).")]
		public string BCc
		{
			get
			{
				try
				{
					return obj.DF();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oS(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   This property includes a comma-separated list of addresses for carbon copies (optional).
		/// </summary>
		/// <remarks>
		///   This property includes a comma-separated list of addresses for carbon copies (optional).
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a comma-separated list of addresses for carbon copies (optional).")]
		public string Cc
		{
			get
			{
				try
				{
					return obj.Db();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.on(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   This shows whether the component is connected.
		/// </summary>
		/// <remarks>
		///   This shows whether the component is connected. The value is True when the component is connected to the mail server. Call the Connect method to actually connect to the host.
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This shows whether the component is connected.")]
		public bool Connected
		{
			get
			{
				try
				{
					return obj.Ay();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the email address to which to send a delivery notification.
		/// </summary>
		/// <remarks>
		///   This property contains the email address to which a message receipt should be sent.
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the email address to which to send a delivery notification.")]
		public string DeliveryNotificationTo
		{
			get
			{
				try
				{
					return obj.DO();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oP(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		/// <remarks>
		///   This is the Firewall property.
		/// </remarks>
		[Category("SMTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get
			{
				try
				{
alviVia.hP ret =  obj.tE();
					// A new Firewall wrapper is created on every read. Changes made through the
					// returned object act on the underlying instance, but assigning the property
					// replaces that instance.
					return ret != null ? new Firewall(ret) : null;
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.DK((value != null)?value.Unwrap():null);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		/// <summary>
		/// Used by the designer: the Firewall is serialized only when it is non-null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
			return (this.Firewall != null);
		}
		
		/// <summary>
		///   The email address of the sender (required).
		/// </summary>
		/// <remarks>
		///   This property contains the email address of the sender, or originator, of the email message.
		/// </remarks>
		[Category("SMTP")]
		[Description("The email address of the sender (required).")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string From
		{
			get
			{
				try
				{
					return obj.Dj();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.ox(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The current status of the component.
		/// </summary>
		/// <remarks>
		///   This property becomes true when the component is idle and ready to accept more data or to close the connection.
		/// </remarks>
		[Category("SMTP")]
		[Description("The current status of the component.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool Idle
		{
			get
			{
				try
				{
					return obj.DR();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
		}
		
		/// <summary>
		///   Importance of the mail message (optional).
		/// </summary>
		/// <remarks>
		///   Importance represents the importance attribute of the mail message, and is used at the discretion of the recipient's mail client software; it can possibly be ignored. It can be one of the following values:
		///   <PRE>    Value   Description
		///    miUnspecified 0  Unspecified (the default).
		///    miLow 1  Low.
		///    miNormal 2  Normal.
		///    miHigh 3  High.</PRE>
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue(SmtpImportances.miUnspecified)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("Importance of the mail message (optional).")]
		public SmtpImportances Importance
		{
			get
			{
				try
				{
					return (SmtpImportances) obj.DN();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oh((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The last reply from the server.
		/// </summary>
		/// <remarks>
		///   This property shows the last reply from the server including reply code and any additional information passed along with it.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("SMTP")]
		[Description("The last reply from the server.")]
		[DefaultValue("")]
		public string LastReply
		{
			get
			{
				try
				{
					return obj.S();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
		}
		
		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		///   This property is a user-assigned name for the IP interface (or local host name) through which connections are made or accepted. This 
 		///  property's value can be an IP address or a domain name. The IP address or domain name 
 		///  must be bound to a network interface.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")]
		public string LocalHost
		{
			get
			{
				try
				{
					return obj.AQ();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.bK(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The server port for SMTP (default 25).
		/// </summary>
		/// <remarks>
		///   This property contains the port number for the SMTP service on the host specified by the MailServer property. The default port number is 25.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The server port for SMTP (default 25).")]
		[Browsable(false)]
		[Category("SMTP")]
		[DefaultValue(25)]
		public int MailPort
		{
			get
			{
				try
				{
					return obj.DW();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.ow(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The name or address of a mail server (mail relay).
		/// </summary>
		/// <remarks>
		///   This property contains the host name of the mail server. An attempt will be made to resolve the name via DNS. 
  		///  The fully qualified domain name for the host goes into this property.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The name or address of a mail server (mail relay).")]
		[Browsable(true)]
		[Category("SMTP")]
		[DefaultValue("")]
		public string MailServer
		{
			get
			{
				try
				{
					return obj.Dg();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.om(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   Provides a way to set the raw message content.
		/// </summary>
		/// <remarks>
		///   This property is useful for setting the MIME message content. Normally, this content is generated by the 
 		///  component from the MessageText property's value.
		/// </remarks>

		[Category("SMTP")]
		[Description("Provides a way to set the raw message content.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] MessageB
		{
			get
			{
				try
				{
					return obj.Dl();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					// The array is cloned so that later changes to the caller's buffer do not
					// alter the stored message.
					obj.ok((value != null) ? (byte[])value.Clone() : null);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}

		/// <summary>
		///   Provides a way to set the raw message content.
		/// </summary>
		/// <remarks>
		///   This property is useful for setting the MIME message content. Normally, this content is generated by the 
 		///  component from the MessageText property's value.
		/// </remarks>

		[Browsable(false)]
		[Description("Provides a way to set the raw message content.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SMTP")]
		[DefaultValue("")]
		public string Message
		{
			get
			{
				try
				{
					// Bytes and string are converted using the component's current charset.
					// Changing the charset between a set and a get can change the text returned.
					return alviVia.Joz.Y(obj.Dl(),((alviVia.JY)obj).j());
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.ok(alviVia.Joz.j(value, ((alviVia.JY)obj).j()));
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		/// Stores only the range from offset to offset + length of value, for example bytes 10
		/// through 29 when offset is 10 and length is 20.
		/// </summary>
		public void SetMessage(byte[] value, int offset, int length) {
			try {
				obj.ok(JqY.S(value, offset, length));
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDISmtpException(e);
			}
		}
		
		/// <summary>
		///   Date of the mail message (optional).
		/// </summary>
		/// <remarks>
		///   This property is the date to be specified in the RFC822-formatted mail message.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("*")]
		[Category("SMTP")]
		[Description("Date of the mail message (optional).")]
		public string MessageDate
		{
			get
			{
				try
				{
					return obj.Dx();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oQ(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}

		/// <summary>
		///   Collection of RFC822-encoded headers of the message.
		/// </summary>
		/// <remarks>
		///   This property is a collection of RFC822-encoded headers of the message.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Collection of RFC822-encoded headers of the message.")]
		[Browsable(false)]
		public HeaderList MessageHeaders
		{
			get
			{
				try
				{
					// Each read returns a new list wrapper over the same underlying headers.
					return new HeaderList(obj.j(), true);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
		}

		/// <summary>
		///   String representation of RFC822-encoded headers of the message.
		/// </summary>
		/// <remarks>
		///   This property is a string representation of RFC822-encoded headers of the message.
		/// </remarks>
		[Description("String representation of RFC822-encoded headers of the message.")]
		[Category("SMTP")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(true)]
		public string MessageHeadersString
		{
			get
			{
				try
				{
					return obj.F();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
		}

		/// <summary>
		///   The Message Identifier for the message.
		/// </summary>
		/// <remarks>
		///   This is the Message Identifier (Message-ID) for the message.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("*")]
		[Category("SMTP")]
		[Browsable(false)]
		[Description("The Message Identifier for the message.")]
		public string MessageId
		{
			get
			{
				try
				{
					return obj.DQ();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oZ(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The collection of recipients of the message.
		/// </summary>
		/// <remarks>
		///   Populate this collection to provide a specific list of recipient addresses for RCPT commands.
		/// </remarks>
		[Browsable(true)]
		[Category("SMTP")]
		[Description("The collection of recipients of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public MessageRecipientList MessageRecipients {
			get {
				try {
					// Each read returns a new wrapper. Recipients added here are used for the RCPT
					// commands.
					return new MessageRecipientList(obj.DD(), false);
				}
				catch(alviVia.Jqo e){
					throw new IPWorksEDISmtpException(e);
				}
			}
		}

		/// <summary>
		///   The full text of the message to send (without headers).
		/// </summary>
		/// <remarks>
		///   This property contains the message to be delivered.
		/// </remarks>

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The full text of the message to send (without headers).")]
		[Category("SMTP")]
		[DefaultValue("")]
		public string MessageText
		{
			get
			{
				try
				{
					return obj.KN();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.Qr(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   An RFC 822 compliant string consisting of extra headers.
		/// </summary>
		/// <remarks>
		///   The value of this property should follow the RFC 822 specifications for header content that is not associated 
 		///  with known properties already.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("SMTP")]
		[Description("An RFC 822 compliant string consisting of extra headers.")]
		public string OtherHeaders
		{
			get
			{
				try
				{
					return obj.Ke();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oY(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		 
		/// <summary>
		///   A password for logon to the MailServer .
		/// </summary>
		/// <remarks>
		///   This property contains the password corresponding to the User property. By default, this property is not set.
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A password for logon to the MailServer .")]
		public string Password
		{
			get
			{
				try
				{
					return obj.Di();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oo(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   Priority of the mail message (optional).
		/// </summary>
		/// <remarks>
		///   Priority represents the priority attribute of the mail message and is used at the discretion of the recipient's mail client software; it can possibly be ignored. It can be one of the following values:
		///   <PRE>    Value   Description
		///    epUnspecified 0  Unspecified (the default).
		///    epUrgent 1  Urgent-delivery.
		///    epNormal 2  Normal.
		///    epNonurgent 3  Non-urgent.</PRE>
		/// </remarks>
		[Category("SMTP")]
		[Description("Priority of the mail message (optional).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(SmtpPriorities.epUnspecified)]
		public SmtpPriorities Priority
		{
			get
			{
				try
				{
					return (SmtpPriorities) obj.Dk();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oD((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   Email address to send a read receipt to.
		/// </summary>
		/// <remarks>
		///   This property contains the email address to which a read receipt for the message should be sent.
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Email address to send a read receipt to.")]
		public string ReadReceiptTo
		{
			get
			{
				try
				{
					return obj.Dz();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.ma(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}

		/// <summary>
		///   A mail address to which to reply (optional).
		/// </summary>
		/// <remarks>
		///   This property indicates the Reply-To: header.
		/// </remarks>
		[Browsable(true)]
		[Category("SMTP")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A mail address to which to reply (optional).")]
		public string ReplyTo
		{
			get
			{
				try
				{
					return obj.DU();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oB(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   Sets the Return-Path to be used for sending email.
		/// </summary>
		/// <remarks>
		///   This property, if set, overrides the address specified by the From property in the message envelope during connection with the SMTP server.
		///  Some SMTP servers require this to be set for relaying messages.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Sets the Return-Path to be used for sending email.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string ReturnPath
		{
			get
			{
				try
				{
					return obj.Dm();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oT(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   A comma separated list of addresses for destinations (required).
		/// </summary>
		/// <remarks>
		///   This property contains a comma separated list of email addresses to which to send the message.
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("A comma separated list of addresses for destinations (required).")]
		public string SendTo
		{
			get
			{
				try
				{
					return obj.Dy();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.ov(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   Sensitivity of the mail message (optional).
		/// </summary>
		/// <remarks>
		///   Sensitivity represents the sensitivity attribute of the mail message and is used at the discretion of the recipient's mail client software; it can possibly be ignored.
 		///  It can be one of the following values:
		///   <PRE>    Value   Description
		///    esUnspecified 0  Unspecified (the default).
		///    esNone 1  No sensitivities.
		///    esPersonal 2  Personal.
		///    esPrivate 3  Private (not to be forwarded).
		///    esConfidential 4  Confidential.</PRE>
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("SMTP")]
		[Description("Sensitivity of the mail message (optional).")]
		[DefaultValue(SmtpSensitivities.esUnspecified)]
		public SmtpSensitivities Sensitivity
		{
			get
			{
				try
				{
					return (SmtpSensitivities) obj.Da();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oj((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		/// <remarks>
		///   This is the SSLAcceptServerCert property.
		/// </remarks>
		[Category("SMTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert
		{
			get
			{
				try
				{
alviVia.No ret =  obj.bZ();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.bb((value != null)?value.Unwrap():null);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{
			return(SSLAcceptServerCert != null);
		}
		
		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		/// <remarks>
		///   This is the SSLCert property.
		/// </remarks>
		[Category("SMTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert
		{
			get
			{
				try
				{
alviVia.No ret =  obj.As();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.bA((value != null)?value.Unwrap():null);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			return(SSLCert != null);
		}
		
		/// <summary>
		///   Whether TLS/SSL is enabled.
		/// </summary>
		/// <remarks>
		///   Whether TLS/SSL is enabled. This property is used together with SSLStartMode to 
 		///  determine the correct mode of SSL negotiation.
		/// </remarks>
		[DefaultValue(false)]
		[Description("Whether TLS/SSL is enabled.")]
		[Category("SMTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool SSLEnabled
		{
			get
			{
				try
				{
					return obj.Fs();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.DD(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		/// <remarks>
		///   The option you select on this property specifies whether the component will use the implementation provided by the operating system or its own internal implementation. 
		///  Available values are:
		///  <PRE>    Value   Description
		///    sslpAutomatic 0  Use the platform SSL/TLS if available, otherwise the internal implementation (the default).
		///    sslpPlatform 1  Force using the platform SSL/TLS.
		///    sslpInternal 2  Force using the internal SSL/TLS implementation.</PRE>
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[Category("SMTP")]
		[DefaultValue(SmtpSSLProviders.sslpAutomatic)]
		public SmtpSSLProviders SSLProvider
		{
			get
			{
				try
				{
					return (SmtpSSLProviders) obj.Fz();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.Da((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   After a secure connection this is the certificate received from the SMTP server; otherwise it is empty.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		[Category("SMTP")]
		public Certificate SSLServerCert
		{
			get
			{
				try
				{
alviVia.No ret =  obj.Ab();
					return ret != null ? new Certificate(ret) : null;
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
		}
		/// <summary>
		/// The server certificate is runtime state only, so the designer never serializes it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			return false;
		}
		
		/// <summary>
		///   Determines how the component starts the SSL negotiation.
		/// </summary>
		/// <remarks>
		///   This property is used to determine how the component starts the secure connection. 
 		///  The possible values the component supports are as follows:
		///   <PRE>    Value   Description
		///    sslImplicit 1  Start the SSL negotiation right after the connection is established.
		///    sslExplicit 2  Wait for the client to initiate the SSL negotiation by either the STARTTLS or AUTH TLS command.
		///    sslNone 3  No SSL (the default).</PRE>
		/// </remarks>
		[Browsable(true)]
		[DefaultValue(SmtpSSLStartModes.sslNone)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Determines how the component starts the SSL negotiation.")]
		[Category("SMTP")]
		public SmtpSSLStartModes SSLStartMode
		{
			get
			{
				try
				{
					return (SmtpSSLStartModes) obj.bp();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.bc((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   The subject of the mail message (optional).
		/// </summary>
		/// <remarks>
		///   This property contains the contents of the Subject: header.
		/// </remarks>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("SMTP")]
		[Description("The subject of the mail message (optional).")]
		public string Subject
		{
			get
			{
				try
				{
					return obj.Ds();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oG(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   A timeout for the component.
		/// </summary>
		/// <remarks>
		///   The default value for Timeout is 60 seconds. Note that some methods may cause multiple sends and receives; in this case the timeout applies to each such operation, not to the method call in its entirety.
		/// </remarks>

		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		[Category("SMTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public int Timeout
		{
			get
			{
				try
				{
					return obj.k();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.cv(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}
		
		/// <summary>
		///   A user identifier to login as in the MailServer .
		/// </summary>
		/// <remarks>
		///   If the MailServer requires mail user authorization, this property contains the user identifier that the client 
 		///  will put in the authorization field. By default, this property is not set.
		/// </remarks>
		[Category("SMTP")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A user identifier to login as in the MailServer .")]
		public string User {
			get {
				try
				{
					return obj.DH();
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);
				}
			}
			set
			{
				try
				{
					obj.oa(value);
				}
				catch(alviVia.Jqo e)
				{
					throw new IPWorksEDISmtpException(e);}
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		/// <remarks>
		///   Calling this method with only the first parameter will return the runtime value of the setting.
		/// </remarks>
		public System.Threading.Tasks.Task<string> Config(string configurationString)
		{
			return Config(configurationString, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		/// <remarks>
		///   Calling this method with only the first parameter will return the runtime value of the setting.
		/// </remarks>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)
	{
			// These informational keys are answered immediately, without RTKCheck or taking
			// ConfigGuard.
			if (configurationString == "NodeID")
				return alviVia.wB.a();
			else if (configurationString == "BuildInfo")
				return "22.0.8797";
			else if (configurationString == "MajorVersion")
				 return "22";
			else if (configurationString == "LicenseInfo")
				return alviVia.M.W(23,typeof(Smtp),rtk,"");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				M.N(rtk);
			// Every other key goes through the guarded path to the inner object.
			RTKCheck();
			bool configHeld = false;
			try
			{
				// After disposal the guard is skipped, and the release in finally is skipped too,
				// so waits and releases stay balanced.
				if (!disposed)
				{
					await ConfigGuard.WaitAsync(cancellationToken);
					configHeld = true;
				}
				((alviVia.JY)obj).n(cancellationToken);
				return await obj.U(configurationString); 
			}
			catch(alviVia.Jqo e)
			{
				// Cancellation is rethrown as-is, before wrapping, so callers see a
				// TaskCanceledException rather than an IPWorksEDISmtpException.
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
				if (!disposed && configHeld) 
				ConfigGuard.Release();
			}
		}

		public System.Threading.Tasks.Task Connect()
		{
			return Connect(System.Threading.CancellationToken.None);
		}

		public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool connectHeld = false;
			try
			{
				if (!disposed)
				{
					await ConnectGuard.WaitAsync(cancellationToken);
					connectHeld = true;
				}
				obj.n(cancellationToken);
				await obj.AA(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && connectHeld) 
				ConnectGuard.Release();
			}
		}

		public System.Threading.Tasks.Task Disconnect()
		{
			return Disconnect(System.Threading.CancellationToken.None);
		}

		public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool disconnectHeld = false;
			try
			{
				if (!disposed)
				{
					await DisconnectGuard.WaitAsync(cancellationToken);
					disconnectHeld = true;
				}
				obj.n(cancellationToken);
				await obj.AW(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && disconnectHeld) 
				DisconnectGuard.Release();
			}
		}


		public System.Threading.Tasks.Task DoEvents()
		{
			return DoEvents(System.Threading.CancellationToken.None);
		}

		public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool doEventsHeld = false;
			try
			{
				if (!disposed)
				{
					await DoEventsGuard.WaitAsync(cancellationToken);
					doEventsHeld = true;
				}
				obj.n(cancellationToken);
				await obj.m(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && doEventsHeld) 
				DoEventsGuard.Release();
			}
		}

		/// <summary>
		///   Returns a list of mail addresses corresponding to the listed recipient on the SMTP server.
		/// </summary>
		/// <remarks>
		///   This methods expands a mailing list on the server. If EmailAddress is a valid email alias, then the server will return a list 
 		///  of addresses corresponding to that list.  Events will be fired in this component in response to specific server results. 
		/// </remarks>
		public System.Threading.Tasks.Task Expand(string emailAddress)
		{
			return Expand(emailAddress, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Returns a list of mail addresses corresponding to the listed recipient on the SMTP server.
		/// </summary>
		/// <remarks>
		///   This methods expands a mailing list on the server. If EmailAddress is a valid email alias, then the server will return a list 
 		///  of addresses corresponding to that list.  Events will be fired in this component in response to specific server results. 
		/// </remarks>
		public async System.Threading.Tasks.Task Expand(string emailAddress, System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool expandHeld = false;
			try
			{
				if (!disposed)
				{
					await ExpandGuard.WaitAsync(cancellationToken);
					expandHeld = true;
				}
				obj.n(cancellationToken);
				await obj.a(emailAddress); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && expandHeld) 
				ExpandGuard.Release();
			}
		}

		/// <summary>
		///   Interrupt the current method.
		/// </summary>
		/// <remarks>
		///   Calling this method will interrupt the current method that the component is processing. This will allow the current method to return control back immediately to the caller. Depending on what the component is doing at the time, the method may take a few seconds to actually be interrupted as the component attempts a graceful shut down.
		/// </remarks>
		public System.Threading.Tasks.Task Interrupt()
		{
			return Interrupt(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Interrupt the current method.
		/// </summary>
		/// <remarks>
		///   Calling this method will interrupt the current method that the component is processing. This will allow the current method to return control back immediately to the caller. Depending on what the component is doing at the time, the method may take a few seconds to actually be interrupted as the component attempts a graceful shut down.
		/// </remarks>
		public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool interruptHeld = false;
			try
			{
				if (!disposed)
				{
					await InterruptGuard.WaitAsync(cancellationToken);
					interruptHeld = true;
				}
				obj.n(cancellationToken);
				// Interrupt has its own guard, so it can run while another method holds a
				// different guard, which is what allows it to stop that method.
				await obj.bv(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && interruptHeld) 
				InterruptGuard.Release();
			}
		}

		/// <summary>
		///   Process and send all queued messages.
		/// </summary>
		/// <remarks>
		///   This method will process and send all queued messages, as initiated by the Queue method.
		///  The component will connect to the user-supplied MailServer and then process all files in the 
 		///  supplied directory.
		/// </remarks>
		public System.Threading.Tasks.Task ProcessQueue(string queueDir)
		{
			return ProcessQueue(queueDir, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Process and send all queued messages.
		/// </summary>
		/// <remarks>
		///   This method will process and send all queued messages, as initiated by the Queue method.
		///  The component will connect to the user-supplied MailServer and then process all files in the 
 		///  supplied directory.
		/// </remarks>
		public async System.Threading.Tasks.Task ProcessQueue(string queueDir, System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool processQueueHeld = false;
			try
			{
				if (!disposed)
				{
					await ProcessQueueGuard.WaitAsync(cancellationToken);
					processQueueHeld = true;
				}
				obj.n(cancellationToken);
				await obj.o(queueDir); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && processQueueHeld) 
				ProcessQueueGuard.Release();
			}
		}

		/// <summary>
		///   Queues the current message to the local hard disk.
		/// </summary>
		/// <remarks>
		///   Calling Queue will cause the current message to be written to a file in the given queue directory. The name of 
 		///  the generated file is returned. Calling ProcessQueue will process messages in the queue directory.
		/// </remarks>
		public System.Threading.Tasks.Task<string> Queue(string queueDir)
		{
			return Queue(queueDir, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Queues the current message to the local hard disk.
		/// </summary>
		/// <remarks>
		///   Calling Queue will cause the current message to be written to a file in the given queue directory. The name of 
 		///  the generated file is returned. Calling ProcessQueue will process messages in the queue directory.
		/// </remarks>
		public async System.Threading.Tasks.Task<string> Queue(string queueDir, System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			string filenameGenerated = default(string);
			bool queueHeld = false;
			try
			{
				if (!disposed)
				{
					await QueueGuard.WaitAsync(cancellationToken);
					queueHeld = true;
				}
				obj.n(cancellationToken);
				// This is the generated file name. ProcessQueue later reads files from the same
				// directory.
				filenameGenerated = await obj.w(queueDir); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && queueHeld) 
				QueueGuard.Release();
			}
			// Returned after the guard has been released in finally. If an exception is thrown,
			// this line is never reached.
			return filenameGenerated; 
		}

		/// <summary>
		///   Clears the component properties.
		/// </summary>
		/// <remarks>
		///   Calling this method will clear out all the entries in the MessageRecipients and MessageHeaders collections.
		/// </remarks>
		public System.Threading.Tasks.Task Reset()
		{
			return Reset(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Clears the component properties.
		/// </summary>
		/// <remarks>
		///   Calling this method will clear out all the entries in the MessageRecipients and MessageHeaders collections.
		/// </remarks>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool resetHeld = false;
			try
			{
				if (!disposed)
				{
					await ResetGuard.WaitAsync(cancellationToken);
					resetHeld = true;
				}
				obj.n(cancellationToken);
				await obj.U(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && resetHeld) 
				ResetGuard.Release();
			}
		}

		/// <summary>
		///   Clears the component properties.
		/// </summary>
		/// <remarks>
		///   Calling this method will clear out all the entries in the MessageHeaders collection.
		/// </remarks>
		public System.Threading.Tasks.Task ResetHeaders()
		{
			return ResetHeaders(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Clears the component properties.
		/// </summary>
		/// <remarks>
		///   Calling this method will clear out all the entries in the MessageHeaders collection.
		/// </remarks>
		public async System.Threading.Tasks.Task ResetHeaders(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool resetHeadersHeld = false;
			try
			{
				if (!disposed)
				{
					await ResetHeadersGuard.WaitAsync(cancellationToken);
					resetHeadersHeld = true;
				}
				obj.n(cancellationToken);
				await obj.D(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && resetHeadersHeld) 
				ResetHeadersGuard.Release();
			}
		}

		/// <summary>
		///   Send the message.
		/// </summary>
		/// <remarks>
		///   Sends the message to the mail server.
		/// </remarks>
		public System.Threading.Tasks.Task Send()
		{
			return Send(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Send the message.
		/// </summary>
		/// <remarks>
		///   Sends the message to the mail server.
		/// </remarks>
		public async System.Threading.Tasks.Task Send(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool sendHeld = false;
			try
			{
				if (!disposed)
				{
					await SendGuard.WaitAsync(cancellationToken);
					sendHeld = true;
				}
				obj.n(cancellationToken);
				await obj.KI(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && sendHeld) 
				SendGuard.Release();
			}
		}

		/// <summary>
		///   Lets the user send an arbitrary command to the SMTP server and receive the response.
		/// </summary>
		/// <remarks>
		///   This method allows the user to send an arbitrary SMTP command to the server to which the client is connected via 
 		///  Connect.
		/// </remarks>
		public System.Threading.Tasks.Task SendCommand(string command)
		{
			return SendCommand(command, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Lets the user send an arbitrary command to the SMTP server and receive the response.
		/// </summary>
		/// <remarks>
		///   This method allows the user to send an arbitrary SMTP command to the server to which the client is connected via 
 		///  Connect.
		/// </remarks>
		public async System.Threading.Tasks.Task SendCommand(string command, System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool sendCommandHeld = false;
			try
			{
				if (!disposed)
				{
					await SendCommandGuard.WaitAsync(cancellationToken);
					sendCommandHeld = true;
				}
				obj.n(cancellationToken);
				await obj.B(command); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && sendCommandHeld) 
				SendCommandGuard.Release();
			}
		}

		/// <summary>
		///   Sends a message to the terminal and an E-Mail.
		/// </summary>
		/// <remarks>
		///   Sends a message to the terminal and an E-Mail.
		/// </remarks>
		public System.Threading.Tasks.Task SendToTerminalAndEmail()
		{
			return SendToTerminalAndEmail(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Sends a message to the terminal and an E-Mail.
		/// </summary>
		/// <remarks>
		///   Sends a message to the terminal and an E-Mail.
		/// </remarks>
		public async System.Threading.Tasks.Task SendToTerminalAndEmail(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool sendToTerminalAndEmailHeld = false;
			try
			{
				if (!disposed)
				{
					await SendToTerminalAndEmailGuard.WaitAsync(cancellationToken);
					sendToTerminalAndEmailHeld = true;
				}
				obj.n(cancellationToken);
				await obj.H(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && sendToTerminalAndEmailHeld) 
				SendToTerminalAndEmailGuard.Release();
			}
		}

		/// <summary>
		///   Sends a message to the terminal only.
		/// </summary>
		/// <remarks>
		///   Sends a message to the terminal only.
		/// </remarks>
		public System.Threading.Tasks.Task SendToTerminalOnly()
		{
			return SendToTerminalOnly(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Sends a message to the terminal only.
		/// </summary>
		/// <remarks>
		///   Sends a message to the terminal only.
		/// </remarks>
		public async System.Threading.Tasks.Task SendToTerminalOnly(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool sendToTerminalOnlyHeld = false;
			try
			{
				if (!disposed)
				{
					await SendToTerminalOnlyGuard.WaitAsync(cancellationToken);
					sendToTerminalOnlyHeld = true;
				}
				obj.n(cancellationToken);
				await obj.i(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && sendToTerminalOnlyHeld) 
				SendToTerminalOnlyGuard.Release();
			}
		}

		/// <summary>
		///   Sends a mail message to the terminal if it is available, and to the specified email address otherwise.
		/// </summary>
		/// <remarks>
		///   If a terminal is open, this method is equivalent to SendToTerminalOnly; otherwise it is equivalent to SendToTerminalAndEmail.
		/// </remarks>
		public System.Threading.Tasks.Task SendToTerminalOrEmail()
		{
			return SendToTerminalOrEmail(System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Sends a mail message to the terminal if it is available, and to the specified email address otherwise.
		/// </summary>
		/// <remarks>
		///   If a terminal is open, this method is equivalent to SendToTerminalOnly; otherwise it is equivalent to SendToTerminalAndEmail.
		/// </remarks>
		public async System.Threading.Tasks.Task SendToTerminalOrEmail(System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool sendToTerminalOrEmailHeld = false;
			try
			{
				if (!disposed)
				{
					await SendToTerminalOrEmailGuard.WaitAsync(cancellationToken);
					sendToTerminalOrEmailHeld = true;
				}
				obj.n(cancellationToken);
				await obj.g(); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && sendToTerminalOrEmailHeld) 
				SendToTerminalOrEmailGuard.Release();
			}
		}

		/// <summary>
		///   Streams the message contents to the component.
		/// </summary>
		/// <remarks>
		///   The message contents are read from the given stream.
		/// </remarks>
		/// <param name="messageStream">The message stream from which to upload mail message.</param>

		public System.Threading.Tasks.Task SetMessageStream(System.IO.Stream messageStream)
		{
			return SetMessageStream(messageStream, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Streams the message contents to the component.
		/// </summary>
		/// <remarks>
		///   The message contents are read from the given stream.
		/// </remarks>
		/// <param name="messageStream">The message stream from which to upload mail message.</param>

		public async System.Threading.Tasks.Task SetMessageStream(System.IO.Stream messageStream, System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool setMessageStreamHeld = false;
			try
			{
				if (!disposed)
				{
					await SetMessageStreamGuard.WaitAsync(cancellationToken);
					setMessageStreamHeld = true;
				}
				obj.n(cancellationToken);
				// This is a direct cast, not a conversion. A Stream that is not of the expected
				// type throws InvalidCastException, which is not a Jqo, so it passes through
				// unwrapped.
				await obj.S((alviVia.JaJ)messageStream); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && setMessageStreamHeld) 
				SetMessageStreamGuard.Release();
			}
		}

		/// <summary>
		///   Ensures whether a mailbox is valid.
		/// </summary>
		/// <remarks>
		///   This method checks whether the specified email address is valid or 
		///  not.
		/// </remarks>
		public System.Threading.Tasks.Task Verify(string emailAddress)
		{
			return Verify(emailAddress, System.Threading.CancellationToken.None);
		}

		/// <summary>
		///   Ensures whether a mailbox is valid.
		/// </summary>
		/// <remarks>
		///   This method checks whether the specified email address is valid or 
		///  not.
		/// </remarks>
		public async System.Threading.Tasks.Task Verify(string emailAddress, System.Threading.CancellationToken cancellationToken)
	{
			RTKCheck();
			bool verifyHeld = false;
			try
			{
				if (!disposed)
				{
					await VerifyGuard.WaitAsync(cancellationToken);
					verifyHeld = true;
				}
				obj.n(cancellationToken);
				await obj.n(emailAddress); 
			}
			catch(alviVia.Jqo e)
			{
				CheckCancelException(e);
				throw new IPWorksEDISmtpException(e);
			}
			finally
			{
				obj.n(System.Threading.CancellationToken.None);
				if (!disposed && verifyHeld) 
				VerifyGuard.Release();
			}
		}

	/// <summary>
	/// Walks the whole InnerException chain. The first TaskCanceledException found is thrown in
	/// place of the wrapper. If none is found, the method returns and the caller wraps the error.
	/// </summary>
	private void CheckCancelException(Exception e){
		for (; e != null; e = e.InnerException) {
				if (e is System.Threading.Tasks.TaskCanceledException) {
					throw e;
				}
			}
		}


		private bool disposed = false;
		private bool rtk_pass = false;
	}
}
