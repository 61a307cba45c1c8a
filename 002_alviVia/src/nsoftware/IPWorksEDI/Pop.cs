using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Diagnostics;
using alviVia;


namespace nsoftware.IPWorksEDI {
	/// <summary>
	///   <para><b> Provides access to mail retrieval from POP3 and APOP servers.</b></para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// <b>Introduction</b>
	/// </para>
	/// <para>
	/// The Pop class allows users to access and retrieve mail messages from POP (Post Office Protocol) mail servers.  IPWorks EDI POP
	/// conforms to RFC 1939.
	/// </para>
	/// <para>
	/// <b>Message Retrieval</b>
	/// </para>
	/// <para>
	/// Set the User, Password, and MailServer to the appropriate values, then call
	/// {@link nsoftware.IPWorksEDI.Pop#ListMessageUIDs() ListMessageUIDs}.  The MessageCount property will reflect the number of
	/// messages on the server, and each message can be selected by setting the MessageNumber property.  For example:
	/// </para>
	/// <para>
	/// <pre>
	/// ' obtaining the message UIDs:
	/// Pop1.ListMessageUIDs()
	/// For I = 1 To Pop1.MessageCount
	///   Pop1.MessageNumber = I
	///   Debug.WriteLine(Pop1.QueryMessageUID())
	/// Next
	/// </pre>
	/// </para>
	/// <para>
	/// It is possible to save the information to a local file or to a stream.  This is done by specifying a file name through
	/// the LocalFile property, or by calling {@link nsoftware.IPWorksEDI.Pop#SetMessageStream(System.IO.Stream) SetMessageStream()}.  The
	/// maximum number of lines to retrieve can be set through MaxLines.
	/// </para>
	/// [VB.NET] for example:
	/// <pre>
	///   Pop1.LocalFile = "email.txt"
	///   Pop1.MessageNumber = MyMessageNumber
	///   </pre>
	/// [C#]<pre>Pop1.LocalFile = "email.txt";
	///Pop1.MessageNumber = MyMessageNumber;</pre>
	/// <para>
	/// {@link nsoftware.IPWorksEDI.Pop#Retrieve() Retrieve()} will download the message to the specified location.  Retrieval operations can be cancelled
	/// at any time through {@link nsoftware.IPWorksEDI.Pop#Interrupt() Interrupt()}.
	/// </para>
	/// <para>
	/// If the only information desired is headers, then the call to {@link nsoftware.IPWorksEDI.Pop#RetrieveHeaders() RetrieveHeaders()} will be sufficient.  Likewise, if
	/// you are interested in checking the size of a message in bytes before retrieving it, use {@link nsoftware.IPWorksEDI.Pop#QueryMessageSize() QueryMessageSize()}.
	/// </para>
	/// <para>
	/// When the headers are retrieved they are available through MessageHeaders, and the more important fields through
	/// MessageFrom, MessageTo, MessageCc, MessageDate, MessageSubject and MessageReplyTo.  Headers can also be
	/// discovered through the {@link nsoftware.IPWorksEDI.Pop#Header} event.
	/// </para>
	/// <para>
	/// Access to the full message is achieved by accessing the MessageText property.  Any stream can be used to store the
	/// message body by calling {@link nsoftware.IPWorksEDI.Pop#SetMessageStream(System.IO.Stream) SetMessageStream()}.
	/// </para>
	/// <para>
	/// <b>Message Deletion</b>
	/// </para>
	/// <para>
	/// By default, IPWorks EDI POP is not destructive with respect to the message store on the server.  Deletion of messages can be achieved by
	/// properly setting the MessageNumber and calling {@link nsoftware.IPWorksEDI.Pop#Delete() Delete()}.  For example, assume that the following actions occur:
	/// </para>
	/// <para>
	/// <pre>
	///   Pop1.MessageNumber = 1
	///   Pop1.RetrieveHeaders()
	///   Pop1.MessageNumber = 2
	///   Pop1.Delete()
	///   Pop1.MessageNumber = 3
	///   Pop1.Delete()
	/// </pre>
	/// </para>
	/// <para>
	/// The messages numbered 2 and 3 will be deleted.
	/// </para>
	/// </remarks>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(PopExtraValues))]
	public class Pop : Component, eNM, eNw {

		private static readonly object licenseManagerLock = new object();

		private eLL obj;
		private object syncObj;

		#region Event Handling boilerplate

		/// <summary>
		/// httpCtx is never assigned in this class, so GetHttpContext returns whatever
		/// GetHttpContextBase returns, and null if that throws.
		/// </summary>
		private static object httpCtx = null;
		private static object GetHttpContext() 
		{
		  try {
			return httpCtx != null ? httpCtx : GetHttpContextBase();
		  }
		  catch(Exception) {
			  return null;
		  }
		}

		private static object GetHttpContextBase() 
		{
			return null;
		}
		#endregion

		// overloaded construtctors
		/// <summary>Sets values for licensing.</summary>
		public Pop() : this ((IContainer)null, (string)null) {}

		/// <summary>Sets values for licensing.</summary>
		/// <param name="rtk">The run-time license key to set.</param>
		public Pop(string rtk) : this((IContainer)null, rtk) {}

		/// <summary>Sets values for licensing.</summary>
		/// <param name="container">The container to set.</param>
		public Pop(IContainer container) : this(container, (string)null) {}

		/// <summary>
		/// Set once the runtime key has passed its check, so later public calls skip the check.
		/// </summary>
		private bool rtk_pass;
		/// <summary>Sets values for licensing.</summary>
		/// <param name="container">The container to add to.</param>
		/// <param name="rtk">The run-time license key to set.</param>
		public Pop(IContainer container, string rtk) {
			/* Required for Windows.Forms Class Composition Designer support */
			if (container != null)
				container.Add(this);

			// Sets the initial property values on a fresh obj. Failures from obj are swallowed
			// here so that construction still goes on to the licence checks below.
			try {
				syncObj = new object();
				obj = new eLL(this, syncObj);
				obj.u("IPWorksEDI"); 
				obj.E("8797");;
				obj.Or((int)0);;
				obj.vv(false);;
				obj.Oc((string)"");;
				obj.t((string)"");;
				obj.z((int)0);;
				obj.P((int)1);;
				obj.M((string)"");;
				obj.nY((int)0);;
				obj.Of((int)3);;
				obj.Tr((int)60);;
				obj.D((string)"");;
			}catch(ewr e) { }		

			// An explicit runtime key takes precedence and is checked at once. The other two
			// branches are used only when no key is supplied.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && 
				LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locks on the LicenseManager type because CurrentContext is process-wide; this
				// keeps other threads from seeing the substituted context while it is in place.
				lock (typeof(LicenseManager)) {
					LicenseContext c = LicenseManager.CurrentContext;
					try {
						// Swaps in a different licence context only for this Validate call. Any
						// exception is ignored, so construction does not fail on this path.
						LicenseManager.CurrentContext = new Jat();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Pop), this);
					}
					catch(Exception) { }
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = c;
					}
				}
			}
			else 
				lob = LicenseManager.Validate(typeof(Pop),this);			
		}

		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutPopTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			// The setter does nothing, so designers can write the property back without effect;
			// the getter always returns the fixed text.
			set { }
		}

		private string rtk;
		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[Category("POP"), Browsable(false), Description("Runtime license key (derived automatically from the development license)."), DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty stored key is returned as it is. Otherwise a key is fetched and cached
			// in rtk, and failures give "" instead of throwing.
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;

				try {
					int i = 0;
					rtk = Jai.o(24, typeof(Pop), ref i);
				}catch(Exception e) { }
				return (rtk == null ? "" : rtk); 
			}
			// Empty or null values are ignored so that the designer cannot wipe a key, and "-" is
			// the one value that clears it. A cleared key is fetched again on the next get.
			set { 
				if (value != null && value.Length > 0) {
				rtk = value; 
			}		
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Called at the start of every public method; the check runs once per instance and after
		/// that only costs a flag test. rtk_pass is set only after Jai.u returns, so if it throws,
		/// the next call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				Jai.u(24, typeof(Pop), rtk);
				rtk_pass = true;
			}
		}
		#region IDisposable Implementation

		/// <summary>
		/// Disposes the licence before the wrapped object. lob is set to null so that a second
		/// Dispose call skips it. obj is not set to null, so obj.Dispose runs again on repeated
		/// calls.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose is in finally so the Component is still released (and removed from its
		/// container) when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		#endregion
		
		
		
				
		#region Events
		#region ConnectionStatus Event
		/// <summary>This event is fired to indicate changes in the connection state.</summary>
		/// <remarks>
		///  This event is fired to indicate changes in the connection state.
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopConnectionStatusEventArgs that contains the event data.</param>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, PopConnectionStatusEventArgs e);

		/// <summary>This methods raises the OnConnectionStatus event.</summary>
		/// <remarks>This methods raises the OnConnectionStatus event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null) {
				PopConnectionStatusEventArgs e = new PopConnectionStatusEventArgs();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				// Charset is taken from obj at the time of firing, so the argument's string views
				// of byte data follow the component's setting at that moment.
				e.Charset = ((ewY)obj).H();

				try {
					// Posts through the context only when one is set and it differs from the
					// current one; calling Post on the context the code is already running on
					// would make the wait in InvokeEvent depend on that same context running the
					// post.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
						} else OnConnectionStatus(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region EndTransfer Event
		/// <summary>This event is fired when the message completes transferring.</summary>
		/// <remarks>
		///  This event is fired when the message completes transferring.
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopEndTransferEventArgs that contains the event data.</param>
		[Description("This event is fired when the message completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, PopEndTransferEventArgs e);

		/// <summary>This methods raises the OnEndTransfer event.</summary>
		/// <remarks>This methods raises the OnEndTransfer event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null) {
				PopEndTransferEventArgs e = new PopEndTransferEventArgs();
				e._Direction = direction;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransfer, e);
						} else OnEndTransfer(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region Error Event
		/// <summary>Information about errors during data delivery.</summary>
		/// <remarks>
		///  The component fires the Error event when it encounters an error during message
		///  delivery. You may ignore the error without terminating the data transfer; to do so,
		///  set the ErrorCode parameter to 0 (zero). Returning any other value will cause the
		///  component to terminate the transfer. The component will treat the error as fatal
		///  and pass an exception to the caller.
		///  <para>The Error event will be fired only while message delivery is active. Error events
		///  signaling problems while connecting or disconnecting to or from a mail server will
		///  not fire the Error event, and exceptions will be raised instead.</para>
		///  <para>For the sake of robustness, the component takes a conservative approach with
		///  regards to message delivery: in case an error occurs during message delivery (download
		///  or upload), the component will take any possible measure to not remove, delete, or
		///  modify data unless specifically asked to do so.</para>
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopErrorEventArgs that contains the event data.</param>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, PopErrorEventArgs e);

		/// <summary>This methods raises the OnError event.</summary>
		/// <remarks>This methods raises the OnError event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null) {
				PopErrorEventArgs e = new PopErrorEventArgs();
				e._ErrorCode = errorCode;
				e._Description = description;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
						} else OnError(this, e);
				} catch (Exception ex) {
				// Unlike the other Fire methods, this one does not call ReportEventError, because
				// that would raise OnError again from inside a failing OnError handler.
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region Header Event
		/// <summary>This event is fired for every message header being retrieved.</summary>
		/// <remarks>
		///  This event is fired for every message header being retrieved.
		///  <para>Looping on this event with the {@link #RetrieveHeaders RetrieveHeaders} method is an alternative to accepting the
		///  entire RFC822 header set at once through the MessageHeaders property.</para>
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopHeaderEventArgs that contains the event data.</param>
		[Description("This event is fired for every message header being retrieved.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, PopHeaderEventArgs e);

		/// <summary>This methods raises the OnHeader event.</summary>
		/// <remarks>This methods raises the OnHeader event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			if (OnHeader != null) {
				PopHeaderEventArgs e = new PopHeaderEventArgs();
				e._Field = field;
				e._Value = value;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnHeader, e);
						} else OnHeader(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region MessageList Event
		/// <summary>This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs . </summary>
		/// <remarks>
		///  This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs . 
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopMessageListEventArgs that contains the event data.</param>
		[Description("This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
		public event OnMessageListHandler OnMessageList;
		public delegate void OnMessageListHandler(object sender, PopMessageListEventArgs e);

		/// <summary>This methods raises the OnMessageList event.</summary>
		/// <remarks>This methods raises the OnMessageList event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageList(int messageNumber, string messageUID, int messageSize)
		{
			if (OnMessageList != null) {
				PopMessageListEventArgs e = new PopMessageListEventArgs();
				e._MessageNumber = messageNumber;
				e._MessageUID = messageUID;
				e._MessageSize = messageSize;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnMessageList, e);
						} else OnMessageList(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the MessageList event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region PITrail Event
		/// <summary>Traces the commands sent to the mail server, and the respective replies.</summary>
		/// <remarks>
		///  The PITrail event is fired when data is sent or received.  In the case of mail, the
		///  data is exclusively text in either direction since POP consists of commands and
		///  replies. <i>Direction</i> describes whether the information was sent or received from the client
		///  perspective. 0 means the text was sent and 1 means it was received.
		///  <i>Message</i> is the data in question, which includes trailing carriage returns and line feeds.
		///  <para>
		///  Note that unlike control connections for other protocols (such as FTP and
		///  HTTP), POP generates only one PI trail by design.
		///  </para>
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopPITrailEventArgs that contains the event data.</param>
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, PopPITrailEventArgs e);

		/// <summary>This methods raises the OnPITrail event.</summary>
		/// <remarks>This methods raises the OnPITrail event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null) {
				PopPITrailEventArgs e = new PopPITrailEventArgs();
				e._Direction = direction;
				e._Message = message;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnPITrail, e);
						} else OnPITrail(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region SSLServerAuthentication Event
		/// <summary>Fired after the server presents its certificate to the client.</summary>
		/// <remarks>
		///  This event is fired after the server presents its certificate to the client. If no
		///  certificate is presented by the server, this event will not fire.
		///  <para>The event provides the certificate (<i>certEncoded</i>, <i>certSubject</i>, <i>certIssuer</i>) and
		///  a boolean (<i>accept</i>) that may be set to <i>true</i> if the client will accept the
		///  server certificate presented.</para>
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopSSLServerAuthenticationEventArgs that contains the event data.</param>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, PopSSLServerAuthenticationEventArgs e);

		/// <summary>This methods raises the OnSSLServerAuthentication event.</summary>
		/// <remarks>This methods raises the OnSSLServerAuthentication event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null) {
				PopSSLServerAuthenticationEventArgs e = new PopSSLServerAuthenticationEventArgs();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Only element 0 of accept is read and written back; the caller must pass an array
				// with at least one element.
				e._Accept = accept[0];
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
						} else OnSSLServerAuthentication(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
				// Copies the handler's choice back into the one-element array, which is how the
				// caller receives the accept decision. This runs even after a handler exception,
				// in which case the value set before the throw, or the original value, is
				// returned.
				accept[0] = e._Accept;
			}
		}
		#endregion

		#region SSLStatus Event
		/// <summary>Shows the progress of the secure connection.</summary>
		/// <remarks>
		///  The event is fired for informational
		///  and logging purposes only.
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopSSLStatusEventArgs that contains the event data.</param>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, PopSSLStatusEventArgs e);

		/// <summary>This methods raises the OnSSLStatus event.</summary>
		/// <remarks>This methods raises the OnSSLStatus event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null) {
				PopSSLStatusEventArgs e = new PopSSLStatusEventArgs();
				e._Message = message;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
						} else OnSSLStatus(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region StartTransfer Event
		/// <summary>This event is fired when the message starts transferring.</summary>
		/// <remarks>
		///  This event is fired when the message starts transferring.
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopStartTransferEventArgs that contains the event data.</param>
		[Description("This event is fired when the message starts transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, PopStartTransferEventArgs e);

		/// <summary>This methods raises the OnStartTransfer event.</summary>
		/// <remarks>This methods raises the OnStartTransfer event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null) {
				PopStartTransferEventArgs e = new PopStartTransferEventArgs();
				e._Direction = direction;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransfer, e);
						} else OnStartTransfer(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		#region Transfer Event
		/// <summary>This event is fired when the message is transferred from MailServer . </summary>
		/// <remarks>
		///  The Transfer event is fired as the message is downloaded from the mail server.
		///  <para>The arguments include: <i>direction</i> (0 = downloaded, 1=uploader), <i>bytesTransferred</i>,
		///  the <i>percentDone</i>, <i>text</i>, and <i>EOL</i>.</para>
		///  <para><i>direction</i>
		///  ({@link nsoftware.IPWorksEDI.Pop PopTransferEventArgs.Direction}) specifies whether the text was
		///  downloaded or uploaded. The <i>bytesTransferred</i>
		///  ({@link nsoftware.IPWorksEDI.Pop PopTransferEventArgs.BytesTransferred}) parameter shows the
		///  total number of bytes that have been transferred since the beginning of the
		///  transmission.  Use this parameter to keep track of the total progress of the
		///  message transmission. <i>percentDone</i> ({@link nsoftware.IPWorksEDI.Pop PopTransferEventArgs.PercentDone}) shows the progress as what percentage of the
		///  bytes has been successfully sent.</para>
		///  <para>In addition, <i>text</i> is the (possibly partial) data that was transferred and EOL
		///  indicates whether the current <i>text</i> chunk ends with a linefeed.</para>
		/// </remarks>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A PopTransferEventArgs that contains the event data.</param>
		[Description("This event is fired when the message is transferred from MailServer .")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, PopTransferEventArgs e);

		/// <summary>This methods raises the OnTransfer event.</summary>
		/// <remarks>This methods raises the OnTransfer event.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL)
		{
			if (OnTransfer != null) {
				PopTransferEventArgs e = new PopTransferEventArgs();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				e._EOL = EOL;
				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnTransfer, e);
						} else OnTransfer(this, e);
				} catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
				ReportEventError(err);
				obj.TT(err);
				}
			}
		}
		#endregion

		/// <summary>
		/// Raises OnError directly on the current thread, without going through InvokeThrough and
		/// without its own try/catch, so an exception thrown by the OnError handler here propagates
		/// to the Fire method's caller.
		/// </summary>
		private void ReportEventError(ewr ce) {
			if (OnError != null) {
				PopErrorEventArgs err = new PopErrorEventArgs();
				err._ErrorCode = ce.E();
				err._Description = ce.P();
				OnError(this, err);
			}
		}

		#endregion
		

		System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough { get { return invoker; }  set { invoker = value; }}
		
		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks the calling thread until it
		/// returns, so event arguments the handler changes are visible to the caller afterwards.
		/// The lock on syncObj keeps a second event from being posted until the first one has
		/// finished.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(
					(obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally {
						// Set in finally so the waiting loop below ends even when the handler
						// throws; the exception itself is rethrown here after the wait.
						finished = true;
					}
					}, null);

					// Wait for event to finish; while processing is occuring on another thread Wait on syncObj
					// The other thread will signal when complete.
					while (!finished) {
						ewz.F(syncObj, 10);
					}
					if (handlerError != null) throw handlerError;
			} // lock
		} // function

		private License lob;

		#region Properties

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			// Reads and writes go through obj, so the object returned here is the one obj holds
			// rather than the syncObj created in the constructor.
			get { return ((ewY)obj).M(); }
			set { obj.Tl(value); }
		}

		/// <summary>This property includes the authentication mechanism to be used when connecting to the mail server.</summary>
		[DefaultValue(PopAuthMechanisms.amUserPassword)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP")]
		[Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
		public PopAuthMechanisms AuthMechanism {
			get {
				try {
					return (PopAuthMechanisms)((exM)obj).R();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.Or((int)value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property is used to send additional commands directly to the server.</summary>
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Obsolete("Please use the SendCommand method instead.")]
		[Description("This property is used to send additional commands directly to the server.")]
		public string Command {
			// Write-only in effect: reading always gives "", so the last command sent cannot be
			// read back here.
			get { return ""; }
			set {
				try {
					obj.vl(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This shows whether the component is connected.</summary>
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			get {
				try {
					return obj.vJ();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.OW(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>A set of properties related to firewall access.</summary>
		[Description("A set of properties related to firewall access.")]
		[Category("POP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Firewall Firewall {
			get {
				try {
					etK f = obj.OM();
					// A new Firewall wrapper is made on each get; changes made to it reach obj
					// only if they write through the wrapped object, and reassigning the property
					// always passes the unwrapped value back to obj.
					return f != null ? new Firewall(f) : null;
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					// A null value is passed on to obj as null rather than being rejected.
					obj.UV(value != null ? value.Unwrap() : null);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		/// <summary>The current status of the component.</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("POP")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		public bool Idle {
			get {
				try {
					return obj.OS();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property instructs the component to include the headers in the MessageText and LocalFile.</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Category("POP")]
		[Description("This property instructs the component to include the headers in the MessageText and LocalFile.")]
		public bool IncludeHeaders {
			get {
				try {
					return obj.Rh();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.vv(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>The last reply from the server.</summary>
		[DefaultValue("")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The last reply from the server.")]
		[Category("POP")]
		public string LastReply {
			get {
				try {
					return obj.D();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).")]
		[Browsable(true)]
		[Category("POP")]
		public string LocalFile {
			get {
				try {
					return obj.H();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.Oc(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		public string LocalHost {
			get {
				try {
					return obj.UI();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.Oh(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the server port for POP (default 110).</summary>
		[Browsable(false)]
		[Description("This property includes the server port for POP (default 110).")]
		[DefaultValue(110)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		public int MailPort {
			get {
				try {
					return obj.Oa();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.H(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the name or address of a mail server (internet post office server).</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP")]
		[DefaultValue("")]
		[Description("This property includes the name or address of a mail server (internet post office server).")]
		public string MailServer {
			get {
				try {
					return obj.OY();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.t(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the maximum number of message lines other than headers to retrieve.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the maximum number of message lines other than headers to retrieve.")]
		[Browsable(true)]
		[Category("POP")]
		[DefaultValue(0)]
		public int MaxLines {
			get {
				try {
					return obj.RS();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					// 0 is the default. Negative or very large values are passed on to obj without
					// any check here.
					obj.z(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property provides the raw message content.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("POP")]
		[Description("This property provides the raw message content.")]
		public byte[] MessageB {
			get {
				try {
					return obj.RM();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property provides the raw message content.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property provides the raw message content.")]
		[Category("POP")]
		public string Message {
			get {
				try {
					// Decodes the same bytes that MessageB returns, using obj's current charset;
					// changing the charset changes this string without fetching again.
					return BSx.V(obj.RM(), ((ewY)obj).H());
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the value of the CC header of the last retrieved message.</summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property includes the value of the CC header of the last retrieved message.")]
		[DefaultValue("")]
		public string MessageCc {
			get {
				try {
					return obj.RV();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the number of messages in the mailbox.</summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property includes the number of messages in the mailbox.")]
		[DefaultValue(0)]
		public int MessageCount {
			get {
				try {
					return obj.Ri();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the value of the date header of the last retrieved message.</summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property includes the value of the date header of the last retrieved message.")]
		[DefaultValue("")]
		public string MessageDate {
			get {
				try {
					return obj.Rc();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the value of the from header of the last retrieved message.</summary>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("This property includes the value of the from header of the last retrieved message.")]
		[Browsable(true)]
		public string MessageFrom {
			get {
				try {
					return obj.Rd();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes a collection of the message headers as retrieved from the server.</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP")]
		[Description("This property includes a collection of the message headers as retrieved from the server.")]
		public HeaderList MessageHeaders {
			get {
				try {
					// A new HeaderList wrapper is built on every get, so callers should keep one
					// reference when they loop over it instead of reading the property again and
					// again.
					return new HeaderList(obj.RB(), true);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes a string representation of the full headers of the message as retrieved from the server.</summary>
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a string representation of the full headers of the message as retrieved from the server.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string MessageHeadersString {
			get {
				try {
					return obj.RE();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the current (selected) message.</summary>
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(1)]
		[Description("This property includes the current (selected) message.")]
		[Browsable(true)]
		public int MessageNumber {
			get {
				try {
					return obj.RQ();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					// Each message operation below uses the number set here. Messages are counted
					// from 1, which is also the default.
					obj.P(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes a collection of recipients for the current message.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("POP")]
		[Description("This property includes a collection of recipients for the current message.")]
		public MessageRecipientList MessageRecipients {
			get {
				try {
					// Like MessageHeaders, this returns a new wrapper on each get.
					return new MessageRecipientList(obj.Ow(), true);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the value of the Reply-To header of the last retrieved message.</summary>
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property includes the value of the Reply-To header of the last retrieved message.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string MessageReplyTo {
			get {
				try {
					return obj.RJ();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the size in bytes of the current message.</summary>
		[Category("POP")]
		[Description("This property includes the size in bytes of the current message.")]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please use the QueryMessageSize method instead.")]
		[Browsable(true)]
		[ReadOnly(true)]
		public int MessageSize {
			get {
				try {
					return obj.Rx();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the value of the Subject header of the last retrieved message.</summary>
		[Description("This property includes the value of the Subject header of the last retrieved message.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("POP")]
		[Browsable(true)]
		public string MessageSubject {
			get {
				try {
					return obj.Rp();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the full text of the message as retrieved from the server.</summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property includes the full text of the message as retrieved from the server.")]
		[DefaultValue("")]
		public string MessageText {
			get {
				try {
					return obj.RK();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the value of the To header of the last retrieved message.</summary>
		[Category("POP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("This property includes the value of the To header of the last retrieved message.")]
		public string MessageTo {
			get {
				try {
					return obj.RN();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the unique identifier of the message as specified by the server.</summary>
		[ReadOnly(true)]
		[Obsolete("Please use the QueryMessageUID method instead.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("POP")]
		[Description("This property includes the unique identifier of the message as specified by the server.")]
		public string MessageUID {
			get {
				try {
					return obj.RR();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the password for the mailbox user.</summary>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("POP")]
		[Description("This property includes the password for the mailbox user.")]
		public string Password {
			get {
				try {
					return obj.RO();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.M(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("POP")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					etP c = obj.UW();
					// Returns null instead of an empty wrapper when no certificate is set, and
					// ShouldSerializeSSLAcceptServerCert depends on that null.
					return c != null ? new Certificate(c) : null;
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.OJ(value != null ? value.Unwrap() : null);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("POP")]
		public Certificate SSLCert {
			get {
				try {
					etP c = obj.UQ();
					return c != null ? new Certificate(c) : null;
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.Op(value != null ? value.Unwrap() : null);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		/// <summary>Whether TLS/SSL is enabled.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("Whether TLS/SSL is enabled.")]
		[Browsable(false)]
		[DefaultValue(false)]
		public bool SSLEnabled {
			get {
				try {
					return obj.Ei();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.nC(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This specifies the SSL/TLS implementation to use.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP")]
		[Browsable(true)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		[DefaultValue(PopSSLProviders.sslpAutomatic)]
		public PopSSLProviders SSLProvider {
			get {
				try {
					return (PopSSLProviders)obj.Er();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.nY((int)value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>The server certificate for the last established connection.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("POP")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		public Certificate SSLServerCert {
			get {
				try {
					etP c = obj.UK();
					return c != null ? new Certificate(c) : null;
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}

		/// <summary>Determines how the component starts the SSL negotiation.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Determines how the component starts the SSL negotiation.")]
		[DefaultValue(PopSSLStartModes.sslNone)]
		[Browsable(true)]
		[Category("POP")]
		public PopSSLStartModes SSLStartMode {
			get {
				try {
					return (PopSSLStartModes)obj.UA();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					// Set to 3 in the constructor, which is the value shown as the designer
					// default sslNone.
					obj.Of((int)value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>A timeout for the component.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP")]
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		public int Timeout {
			get {
				try {
					return ((egJ)obj).B();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					// The value goes to obj unchanged; 60 is the default set in the constructor.
					obj.Tr(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes cumulative size in bytes of messages in the mailbox (including headers).</summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Obsolete("Please use the QueryTotalSize method instead.")]
		[Description("This property includes cumulative size in bytes of messages in the mailbox (including headers).")]
		[DefaultValue(0L)]
		[Category("POP")]
		public long TotalSize {
			get {
				try {
					return obj.Rf();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		/// <summary>This property includes the user identifier for the mailbox.</summary>
		[Description("This property includes the user identifier for the mailbox.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string User {
			get {
				try {
					return obj.Rl();
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
			set {
				try {
					obj.D(value);
				}catch(ewr e) { throw new IPWorksEDIPopException(e); }
			}
		}

		#endregion

		#region Public Methods

		/// <summary>Sets or retrieves a configuration setting.</summary>
		/// <param name="configurationString">The configuration setting to query or set.</param>
		public string Config(string configurationString) {
			// These keys are answered before RTKCheck and without calling obj, so they work even
			// when the runtime key has not been checked.
			if (configurationString == "NodeID") return BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return Jai.E(24, typeof(Pop), rtk, "");

			// Only a setting of the form "UseFIPSCompliantAPI=..." takes this path (a name
			// followed by '=' after at least one character), with leading spaces and case ignored.
			// A plain query of the name goes straight to obj.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				Jai.E(rtk);
			}
			RTKCheck();
			try {
				// All other settings, including the FIPS one after the step above, are handled by
				// obj; its errors are wrapped in IPWorksEDIPopException like those of the other
				// members.
				return obj.TO(configurationString);
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Sets the stream to be used to store the message body.</summary>
		/// <remarks>When retrieving a message through {@link #Retrieve Retrieve}, calling {@link #SetMessageStream SetMessageStream} allows developers
		/// to control how the message body is stored. By default the message body is obtained through the {@link #MessageText MessageText}
		/// or {@link #MessageB MessageB} properties. When a stream is supplied, the data is written directly to the supplied stream.		 
		/// </remarks>
		/// <param name="messageStream">The stream in which the message body is stored.</param>
		public void SetMessageStream(Stream messageStream) {
			RTKCheck();
			try {
				// The cast needs messageStream to be a BSi; any other Stream makes this throw
				// InvalidCastException, which is not wrapped in IPWorksEDIPopException. A null
				// passes the cast.
				obj.S((BSi)messageStream);
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Interrupts the current method.</summary>
		/// <remarks>
		/// {@link #Interrupt Interrupt} interrupts the current retrieve operation, returning control to the caller as soon
		/// as possible.
		/// </remarks>
		public void Interrupt() {
			RTKCheck();
			try {
				// Runs the licence check first like every other method, so an instance that failed
				// its key check cannot be interrupted either.
				obj.OZ();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Retrieves the current message from the server.</summary>
		/// <remarks>
		///   Set the <b>User</b>, <b>Password</b>, <b>MailServer</b> and <b>MessageNumber</b> properties, then call {@link #Retrieve Retrieve}.
		///   To debug, use the {@link #OnPITrail PITrail} event.
		///   
		///   <i>LocalFile</i> is the path to a local file to download the message. If the file exists,
		///   it is overwritten.  A stream can be supplied instead through {@link #SetMessageStream SetMessageStream}.
		/// </remarks>
		public void Retrieve() {
			RTKCheck();
			try {
				obj.E();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Resets all properties to their default values.</summary>
		/// <remarks>
		/// {@link #Reset Reset} resets all properties (including 
		/// non-standard configuration properties) to their default values.
		/// </remarks>
		public void Reset() {
			RTKCheck();
			try {
				// Resets only what obj holds. The runtime key, InvokeThrough and the event
				// subscriptions on this class are kept.
				obj.vm();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Queries the mail server for the size of the current message.</summary>
		/// <remarks>
		///  {@link #QueryMessageSize QueryMessageSize} queries the server for the size of the current message in bytes and returns it.
		///  It is useful for checking whether or not to retrieve the non-header portion of a message.
		/// </remarks>
		public long QueryMessageSize() {
			RTKCheck();
			try {
				return obj.R();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Queries the mail server for the UID of the current message.</summary>
		/// <remarks>
		///   {@link #QueryMessageUID QueryMessageUID} queries the server for the UID of the current message and returns it.
		/// </remarks>
		public string QueryMessageUID() {
			RTKCheck();
			try {
				return obj.S();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Queries the server for the current size of the mailbox.</summary>
		/// <remarks>
		///   {@link #QueryTotalSize QueryTotalSize} queries the mail server for the cumulative size in bytes of all messages in the
		///   mailbox.  This includes headers and content for each message.
		/// </remarks>
		public long QueryTotalSize() {
			RTKCheck();
			try {
				return obj.i();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Retrieves all headers for a RFC822 message from the POP server.</summary>
		/// <remarks>
		///   {@link #RetrieveHeaders RetrieveHeaders} retrieves all of the headers for a single RFC822 message from the POP server.  The  
		///   {@link #OnHeader Header} event is fired for each retrieved
		///   header.  It is only necessary to call this function if a mail program is rendering a header list for a user interface.
		/// </remarks>
		public void RetrieveHeaders() {
			RTKCheck();
			try {
				obj.M();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}


		/// <summary>Sends a custom command to the server.</summary>
		/// <remarks>
		///   This function sends the user-supplied argument directly to
		///   the POP server.
		///   
		///   PITrail will return the actual reply from the server.
		/// </remarks>
		/// <param name="command">The command to send to the server.</param>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				// The command goes to obj exactly as given; replies are reported through PITrail,
				// and no reply is returned here.
				obj.g(command);
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Connects the component to the POP server and logs in the user.</summary>
		/// <remarks>
		///   {@link #Connect Connect} can be called explicitly to login to the server.  The connection is
		///   closed by {@link #Disconnect Disconnect} or {@link #Reset Reset}.  For example:
		///   
		///   {@link #Connect Connect}<br/>
		///   ...<br/>
		///   {@link #Disconnect Disconnect};
		///   
		///   PITrail will return the command and reply text generated by {@link #Connect Connect}.
		/// </remarks>
		public void Connect() {
			RTKCheck();
			try {
				obj.vT();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Deletes a message from the server.</summary>
		/// <remarks>
		///   Calling Delete instructs the POP server to delete the message
		///   identified by the MessageNumber property.  If for some reason
		///   the messages cannot be deleted, an error will be thrown.
		/// </remarks>
		public void Delete() {
			RTKCheck();
			try {
				// Acts on the current MessageNumber, so set that number before calling.
				obj.B();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Logs off the user from the server.</summary>
		/// <remarks>
		///   {@link #Disconnect Disconnect} logs off the user from the server after using {@link #Connect Connect},
		///   and disconnects the component from the server.
		/// </remarks>
		public void Disconnect() {
			RTKCheck();
			try {
				obj.vZ();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Processes events from the internal message queue.</summary>
		/// <remarks>
		///   When called, DoEvents checks the internal queue for events
		///   that need to be passed to the application.
		///   These events are fired from within {@link #DoEvents DoEvents}.
		/// </remarks>
		public void DoEvents() {
			RTKCheck();
			try {
				// Queued events are fired on the calling thread, through the Fire methods above,
				// with the same InvokeThrough handling.
				obj.vc();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Lists the size in bytes of the messages on the server.</summary>
		/// <remarks>
		///  {@link #ListMessageSizes ListMessageSizes} will list the size in bytes of the messages on the server.
		///  As each message is listed the {@link #OnMessageList MessageList} event will be fired, including the message number, UID, and size in bytes.
		/// </remarks>
		public void ListMessageSizes() {
			RTKCheck();
			try {
				obj.V();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Lists the UIDs of the messages on the server.</summary>
		/// <remarks>
		///   {@link #ListMessageUIDs ListMessageUIDs} lists the server's unique message IDs for each mail message.  The {@link #OnMessageList MessageList}
		///   event will fire for each message, containing the UID string.
		///   
		///   Unique IDs are optional in the POP protocol so not every mail server will support this function.
		///   If the mail server does not support unique IDs, the {@link #ListMessageSizes ListMessageSizes} function should be used instead.
		/// </remarks>
		public void ListMessageUIDs() {
			RTKCheck();
			try {
				obj.w();
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		/// <summary>Returns the date and time adjusted to the local time zone.</summary>
		/// <remarks>
		///  <i>dateTime</i> is a string containing the date and time to be adjusted by this function.
		/// </remarks>
		/// <param name="dateTime">The date and time to adjust.</param>
		public string LocalizeDate(string dateTime) {
			RTKCheck();
			try {
				return obj.n(dateTime);
			}catch(ewr e) { throw new IPWorksEDIPopException(e); }
		}

		#endregion

} // Pop
} // nsoftware.IPWorksEDI
