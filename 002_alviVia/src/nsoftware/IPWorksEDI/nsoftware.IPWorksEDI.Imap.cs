/*
 * Wraps an IMAP mail client as a designer-visible Component whose state and protocol work all live
 * in one alviVia.exJ instance held in obj. The constructor creates that instance, applies default
 * settings through the same setters the properties use, and then validates a license. Properties
 * and action methods forward to obj and turn alviVia.ewr failures into IPWorksEDIImapException.
 * Each Fire* method is called back with raw values, packs them into an event-args object and
 * raises the matching event, either inline or posted through InvokeThrough. Action methods call
 * RTKCheck first, so the rtk check runs once before the first operation.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Threading;
using System.Xml.Schema;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// LicenseManager.Validate(typeof(Imap), this) in the constructor finds its provider through
	/// this LicenseProvider attribute, so the ImapExtraValues type decides whether validation
	/// succeeds.
	/// </summary>
	[LicenseProvider(typeof(ImapExtraValues))]
	[DefaultEvent("OnTransfer")]
	public class Imap : System.ComponentModel.Component, alviVia.eiv, alviVia.eNw {
		// variable declarations
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Holds all connection, mailbox and message state; every property and action method below
		/// reads or writes through it, and the Fire* methods read their Charset from it.
		/// </summary>
		private alviVia.exJ obj;
		/// <summary>
		/// Shared by exJ, which receives it at construction, and by InvokeEvent, which locks on it
		/// while waiting for a posted handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Set by the two constructors that take a string, by RuntimeLicense, and lazily by the
		/// RuntimeLicense getter; read by RTKCheck and by Config for the LicenseInfo and
		/// UseFIPSCompliantAPI keys.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the default constructor path; MyDispose
		/// releases it.
		/// </summary>
		private License lob;
		/// <summary>
		/// Target context for raising events; null means handlers run on whatever thread fires
		/// them.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// GetHttpContext returns this when it is non-null and otherwise falls back to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Any exception while resolving the context yields null, so the constructor then takes the
		/// plain LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// Returns null, so GetHttpContext yields null whenever httpCtx is null and the special
		/// licensing branch in the constructor is not taken.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

/// <summary>
/// The three convenience constructors all chain to Imap(IContainer, string), passing null for
/// whichever argument they omit.
/// </summary>
public Imap() : this(null, null) {
}

public Imap(string rtk) : this(null, rtk) {
}

public Imap(IContainer container) : this(container, null) {
}

/// <summary>
/// Becomes true only after alviVia.Jai.u returns in RTKCheck, so a throwing check is retried on the
/// next call.
/// </summary>
private bool rtk_pass;
/// <summary>
/// Registers with the container, builds obj and applies defaults, then picks one of three license
/// paths depending on whether an rtk string was given.
/// </summary>
public Imap(IContainer container, string rtk) {
	// Adding to the container happens before obj exists, so nothing here may touch obj-backed
	// properties.
	if (container != null)
		container.Add(this);

	try {
		// syncObj must exist before exJ is built because the same object is handed to it and later
		// locked by InvokeEvent.
		syncObj = new object();
		obj = new alviVia.exJ(this, syncObj);
		((alviVia.ewY)obj).u("IPWorksEDI");
		obj.E("8797");
// Each call below is the setter that a public property also uses: Or is AuthMechanism, fd is
// AutoDecodeParts, Oc is LocalFile, fe is Mailbox, fO is MailServer, fr is MessageSet, fb is
// Overwrite.
obj.Or(0);
obj.fd(false);
obj.Oc("");
// Mailbox starts as "Inbox", matching the DefaultValue attribute on the Mailbox property.
obj.fe("Inbox");
obj.fO("");
obj.fr("");
obj.fb(false);
// fw is Password, fn is SortCriteria, nY is SSLProvider, Of is SSLStartMode, Tr is Timeout and fj
// is User.
obj.fw("");
obj.fn("");
obj.nY(0);
obj.Of(3);
// Timeout starts at 60, the same value its DefaultValue attribute declares, so the designer treats
// a fresh instance as unchanged.
obj.Tr(60);
obj.fj("");
	}
	catch (alviVia.ewr ) {
	}
	// An explicit rtk string skips LicenseManager entirely: it is stored and checked at once, and
	// lob stays null.
	if (rtk != null) {
		this.rtk = rtk;
		RTKCheck();
	} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
		// Locks on the LicenseManager type so another constructor using the same pattern cannot
		// swap CurrentContext at the same time.
		lock(typeof(LicenseManager)) {
			// Saved so the finally block can put back whatever context the host application had
			// installed.
			LicenseContext context = LicenseManager.CurrentContext;
			try {
				// Validation in this branch runs under an alviVia.Jat context instead of the
				// host's own context.
				LicenseManager.CurrentContext = new alviVia.Jat();
				// Locking the context makes LicenseManager reject any other change to
				// CurrentContext until UnlockContext is called with the same key.
				LicenseManager.LockContext(licenseManagerLock);
				// The returned license is not kept in lob, and the catch below discards any
				// exception, so this branch cannot make the constructor fail.
				LicenseManager.Validate(typeof(Imap), this);
			}
			catch (System.Exception ) {
				
			}
			finally {
				// Unlock must come before the restore on the next line, because LicenseManager
				// throws when CurrentContext is set while the context is locked.
				LicenseManager.UnlockContext(licenseManagerLock);
				LicenseManager.CurrentContext = context;
			}
		}
	} else {
		// LicenseManager.Validate throws LicenseException when no valid license is found, so on
		// this path a missing license makes construction fail.
		lob = LicenseManager.Validate(typeof(Imap), this);
	}}

		[Editor("nsoftware.IPWorksEDI.AboutImapTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a fixed string; the DefaultValue attribute holds a different string, so the
			// designer always sees this property as changed.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			// The setter discards its value; assigning About has no effect.
			set {  }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("IMAP")]
		public string RuntimeLicense {
			// Returns a cached non-empty rtk as it is; otherwise it asks alviVia.Jai.o for one and
			// caches the answer in rtk.
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int k = 0;
					// Any exception from the lookup is swallowed, leaving rtk as it was, which may
					// be null.
					rtk = alviVia.Jai.o(31, typeof(Imap), ref k);
				} catch (System.Exception ) {}
				// A null rtk is reported as an empty string, so callers of the getter never
				// receive null.
				return rtk != null ? rtk : ""; 
			}
			set { 
				// Null and empty values leave rtk unchanged. For example, setting "ABC" stores
				// "ABC", while setting "" keeps the previous key.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" is non-empty, so the line above stores it first and this line then clears
				// rtk to null; the next get then calls Jai.o again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs alviVia.Jai.u for this type at most once per instance; the flag is set only after
		/// the call returns, so if it throws, the check runs again on the next method call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.Jai.u(31, typeof(Imap), rtk);
				rtk_pass = true;
			}
		}

		// included in dispose: free license, ...

		private void MyDispose() {
			// Clearing lob after disposing it means a second Dispose call does not dispose the
			// license again.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally block ensures the base Component disposal, including removal from its
		/// container, runs even if freeing the license or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		/// <summary>
		/// Every Fire* method below follows one pattern: do nothing without subscribers, build the
		/// args, take Charset from obj, raise inline or through InvokeEvent, and route handler
		/// exceptions to OnError and obj.TT.
		/// </summary>
		public delegate void OnConnectionStatusHandler(object sender, ImapConnectionStatusEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) {
				ImapConnectionStatusEventArgs e = new ImapConnectionStatusEventArgs();
				// Each args object gets the charset value returned by the ewY H() cast, the same
				// value the Message property passes to its conversions.
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				try {
					// Handlers are marshalled only when InvokeThrough is set and the caller is on
					// a different context; when the current context is invoker, the call is inline
					// and no post-and-wait happens.
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnConnectionStatus, e);
						}
					else OnConnectionStatus(this, e);}
				catch (System.Exception cce) {
					// A handler exception is wrapped with code -1 and a message naming the event.
					// For example, a FormatException with message "bad" becomes "An unhandled
					// error occurred in the ConnectionStatus event handler: bad".
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + cce.Message);
					// Raises OnError with the wrapped code and text before the error reaches
					// obj.TT.
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event is fired when the message or the part data finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, ImapEndTransferEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				ImapEndTransferEventArgs e = new ImapEndTransferEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Direction = direction;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnEndTransfer, e);
						}
					else OnEndTransfer(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the EndTransfer event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, ImapErrorEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				ImapErrorEventArgs e = new ImapErrorEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnError, e);
						}
					else OnError(this, e);}
				catch (System.Exception cce) {
					// Unlike every other Fire* method, this one does not call ReportEventError, so
					// a failing OnError handler does not raise OnError again; the error goes
					// straight to obj.TT.
					alviVia.ewr ce = new alviVia.ewr(cce, -1,	"An unhandled error occurred in the Error event handler: " + cce.Message);
					obj.TT(ce);
				}
			}
		}

		[Description("This event is fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, ImapHeaderEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				ImapHeaderEventArgs e = new ImapHeaderEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Field = field;
				e._Value = value;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnHeader, e);
						}
					else OnHeader(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the Header event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event fires whenever responses from the server are received while idling.")]
		public event OnIdleInfoHandler OnIdleInfo;
		public delegate void OnIdleInfoHandler(object sender, ImapIdleInfoEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIdleInfo(string message, bool[] cancel) {
			if (OnIdleInfo != null) {
				ImapIdleInfoEventArgs e = new ImapIdleInfoEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Message = message;
				// Reads only index 0; a null or empty array would throw here, before any handler
				// runs.
				e._Cancel = cancel[0];
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnIdleInfo, e);
						}
					else OnIdleInfo(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the IdleInfo event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
				// The write-back happens after the try/catch, so a handler that changed the flag
				// and then threw still passes its change back. For example, cancel[0] false, the
				// handler sets it true and throws, and cancel[0] ends up true.
				cancel[0] = e._Cancel;
			}
		}

		[Description("This event fires for each set of access control rights returned by the server.")]
		public event OnMailboxACLHandler OnMailboxACL;
		public delegate void OnMailboxACLHandler(object sender, ImapMailboxACLEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMailboxACL(string mailbox, string user, string rights) {
			if (OnMailboxACL != null) {
				ImapMailboxACLEventArgs e = new ImapMailboxACLEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Mailbox = mailbox;
				e._User = user;
				e._Rights = rights;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnMailboxACL, e);
						}
					else OnMailboxACL(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the MailboxACL event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods.")]
		public event OnMailboxListHandler OnMailboxList;
		public delegate void OnMailboxListHandler(object sender, ImapMailboxListEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMailboxList(string mailbox, string separator, string flags) {
			if (OnMailboxList != null) {
				ImapMailboxListEventArgs e = new ImapMailboxListEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Mailbox = mailbox;
				e._Separator = separator;
				e._Flags = flags;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnMailboxList, e);
						}
					else OnMailboxList(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the MailboxList event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event is fired with information for the messages retrieved by the server.")]
		public event OnMessageInfoHandler OnMessageInfo;
		public delegate void OnMessageInfoHandler(object sender, ImapMessageInfoEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) {
			if (OnMessageInfo != null) {
				ImapMessageInfoEventArgs e = new ImapMessageInfoEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._MessageId = messageId;
				e._Subject = subject;
				e._MessageDate = messageDate;
				e._From = from;
				e._Flags = flags;
				e._Size = size;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnMessageInfo, e);
						}
					else OnMessageInfo(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the MessageInfo event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event is fired for each message part when FetchMessageInfo is called.")]
		public event OnMessagePartHandler OnMessagePart;
		public delegate void OnMessagePartHandler(object sender, ImapMessagePartEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) {
			if (OnMessagePart != null) {
				ImapMessagePartEventArgs e = new ImapMessagePartEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._PartId = partId;
				e._Size = size;
				e._ContentType = contentType;
				e._Filename = filename;
				e._ContentEncoding = contentEncoding;
				e._Parameters = parameters;
				e._MultipartMode = multipartMode;
				e._ContentId = contentId;
				e._ContentDisposition = contentDisposition;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnMessagePart, e);
						}
					else OnMessagePart(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the MessagePart event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, ImapPITrailEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null) {
				ImapPITrailEventArgs e = new ImapPITrailEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Direction = direction;
				e._Message = message;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnPITrail, e);
						}
					else OnPITrail(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the PITrail event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, ImapSSLServerAuthenticationEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				ImapSSLServerAuthenticationEventArgs e = new ImapSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				// The certificate bytes array is handed to the args as given, with no copy made
				// here.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnSSLServerAuthentication, e);
						}
					else OnSSLServerAuthentication(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
				// Written back even when the handler threw. For example, if accept[0] starts false
				// and the handler sets acceptance to true, obj then sees true.
				accept[0] = e._Accept;
			}
		}

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, ImapSSLStatusEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				ImapSSLStatusEventArgs e = new ImapSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Message = message;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnSSLStatus, e);
						}
					else OnSSLStatus(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the SSLStatus event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event is fired when the message body or the part data start transferring.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, ImapStartTransferEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				ImapStartTransferEventArgs e = new ImapStartTransferEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Direction = direction;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnStartTransfer, e);
						}
					else OnStartTransfer(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the StartTransfer event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		[Description("This event is fired while the message is transferred from the MailServer .")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, ImapTransferEventArgs e);
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) {
			if (OnTransfer != null) {
				ImapTransferEventArgs e = new ImapTransferEventArgs();
				e.Charset = ((alviVia.ewY)this.obj).H();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._Text = text;
				try {
					if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current)
						{
						InvokeEvent(OnTransfer, e);
						}
					else OnTransfer(this, e);}
				catch (System.Exception cce) {
					alviVia.ewr ce = new alviVia.ewr(cce, -1, "An unhandled error occurred in the Transfer event handler: " + cce.Message);
					this.ReportEventError(ce);
					obj.TT(ce);
				}
			}
		}

		/// <summary>
		/// Raises OnError inline on the current thread, not through InvokeThrough, and sets no
		/// Charset; an exception from an OnError handler here is not caught and leaves the Fire*
		/// method.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce)
		{
			if (OnError != null) {
				ImapErrorEventArgs e = new ImapErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}

		/// <summary>
		/// Accepts any SynchronizationContext; setting null returns to running handlers on the
		/// firing thread.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get {
				return this.invoker;
			}
			set {
				this.invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler to invoker and blocks the firing thread until the handler completes,
		/// so event order and the in/out flags still behave as for a direct call.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// Holding syncObj during the wait means only one event is being marshalled at a time
			// for this instance.
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// DynamicInvoke wraps any handler exception in TargetInvocationException; the
				// inner exception is captured so it can be rethrown on the firing thread.
				this.invoker.Post(new System.Threading.SendOrPostCallback(delegate(object obj) {
					try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); }
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally { finished = true; }
				}), null);
				// Loops calling alviVia.ewz.F with syncObj and 10 until the posted callback sets
				// finished, which happens in its finally block whether or not the handler threw.
				while (!finished) {
					alviVia.ewz.F(syncObj, 10);
				}
				// Rethrowing here lands in the calling Fire* method's catch block. For example, a
				// handler error posted to a UI context becomes the ewr with code -1 on the firing
				// thread.
				if (handlerError != null) throw handlerError;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The getter reads through the ewY M() cast while the setter goes through obj.Tl, so
			// the two sides use different accessors on obj.
			get {
				return ((alviVia.ewY)this.obj).M();
			}
			set {
				obj.Tl(value);
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("IMAP")]
		[DefaultValue(ImapAuthMechanisms.amUserPassword)]
		[Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
		public ImapAuthMechanisms AuthMechanism {
			get {
				try {
					// The int from obj is cast straight to ImapAuthMechanisms; the cast does not
					// check that the value is a defined member.
					return (ImapAuthMechanisms) this.obj.R();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.Or((int) value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("This property determines whether or not to automatically decode message parts.")]
		public bool AutoDecodeParts {
			get {
				try {
					return this.obj.Bp();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fd(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property can be used to send additional commands directly to the server.")]
		[Obsolete("Please use the SendCommand method instead.")]
		public string Command {
			get {
				try {
					return "";
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.ff(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[DefaultValue(false)]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			get {
				try {
					// Connected is writable: assigning a value passes it to obj.OW, separately
					// from calling Connect or Disconnect.
					return this.obj.vJ();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.OW(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[DefaultValue(0L)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("This property includes the byte index of the position where the transfer should end.")]
		public long EndByte {
			get {
				try {
					return this.obj.ia();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fI(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					// A null value from obj gives a null Firewall; otherwise each read builds a
					// new Firewall wrapper around what obj returns.
					alviVia.etK value = this.obj.OM();
					return (value == null) ? null : new Firewall(value);
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					// The setter hands obj the object obtained from value.Unwrap(), and null
					// passes through as null.
					this.obj.UV(((value != null) ? value.Unwrap() : (null)));
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return (this.Firewall != null);
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The current status of the component.")]
		[ReadOnly(true)]
		public bool Idle {
			get {
				try {
					return this.obj.cz();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("The last reply from the server.")]
		[ReadOnly(true)]
		public string LastReply {
			get {
				try {
					// LastReply is read through the exM D() cast and has no setter.
					return ((alviVia.exM)this.obj).D();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the path to a local file for downloading the message body.")]
		public string LocalFile {
			get {
				try {
					// LocalFile is read through the exM H() cast but written through obj.Oc, the
					// same setter the constructor used for its default.
					return ((alviVia.exM)this.obj).H();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.Oc(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("IMAP")]
		public string LocalHost {
			get {
				try {
					return this.obj.UI();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.Oh(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("Inbox")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the name of the mailbox selected on the server.")]
		public string Mailbox {
			get {
				try {
					return this.obj.iy();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fe(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property defines flags in the selected mailbox.")]
		[ReadOnly(true)]
		public string MailboxFlags {
			get {
				try {
					return this.obj.iO();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The property includes the collection of mailboxes listed by the server.")]
		[Browsable(false)]
		public MailboxList MailboxList { 
			get { 
				try	{ 
					// Each read builds a new MailboxList around obj.iw(), passing true as its
					// second argument.
					return new MailboxList(this.obj.iw(), true);
				} 
				catch (alviVia.ewr e)	{
					throw new IPWorksEDIImapException(e);
				} 
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the port of the IMAP server (default is 143).")]
		[Category("IMAP")]
		[DefaultValue(143)]
		public int MailPort {
			get {
				try {
					return this.obj.iQ();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fv(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the name or address of the mail server (IMAP server).")]
		public string MailServer {
			get {
				try {
					return this.obj.iu();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fO(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[Description("This property provides the raw message content.")]
		public byte[] MessageB {
			get {
				try {
					// The getter returns the array from obj.Vi() as it is, with no copy made here.
					return this.obj.Vi();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					// Clone gives obj its own byte array, so later changes by the caller to the
					// array it passed in do not reach the stored message; null is passed as null.
					this.obj.vQ((value != null) ? ((byte[]) value.Clone()) : (null));
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property provides the raw message content.")]
		public string Message {
			get {
				try {
					// Message and MessageB read and write the same content through Vi and vQ; this
					// string form sends the data through alviVia.BSx together with the charset
					// value that events also receive.
					return alviVia.BSx.V(this.obj.Vi(),((alviVia.ewY)this.obj).H());
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.vQ(alviVia.BSx.L(value,((alviVia.ewY)this.obj).H()));
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}
		/// <summary>
		/// Stores a slice of a caller's buffer, built by alviVia.ewa.B from value, offset and
		/// length. Unlike the action methods below, it does not call RTKCheck.
		/// </summary>
		public void SetMessage(byte[] value, int offset, int length) {
			try {
				this.obj.vQ(alviVia.ewa.B(value, offset, length));
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}


		[DefaultValue("")]
		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Description("This property includes the ContentEncoding of the selected message.")]
		public string MessageContentEncoding {
			get {
				try {
					return this.obj.iz();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property includes the ContentType of the message.")]
		[ReadOnly(true)]
		public string MessageContentType {
			get {
				try {
					return this.obj.Bt();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue(0)]
		[Description("This property includes the total number of messages on the Mailbox .")]
		[ReadOnly(true)]
		public int MessageCount {
			get {
				try {
					return this.obj.Bi();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("The property includes the time the message was created.")]
		[ReadOnly(true)]
		public string MessageDate {
			get {
				try {
					return this.obj.BB();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the time the message was delivered to the mail server.")]
		[ReadOnly(true)]
		public string MessageDeliveryTime {
			get {
				try {
					return this.obj.Bc();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[DefaultValue("")]
		[Description("This property contains the flags of the current message.")]
		public string MessageFlags {
			get {
				try {
					return this.obj.BV();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fX(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the address of the author of the message.")]
		[ReadOnly(true)]
		public string MessageFrom {
			get {
				try {
					return this.obj.BF();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("IMAP")]
		[Description("This property includes the collection of RFC 822-encoded headers of the message.")]
		public HeaderList MessageHeaders { 
			get { 
				try	{ 
					// MessageHeaders passes false as the second constructor argument, whereas the
					// other list properties pass true.
					return new HeaderList(this.obj.BH(), false);
				} 
				catch (alviVia.ewr e)	{
					throw new IPWorksEDIImapException(e);
				} 
			}
		}

		[Browsable(false)]
		[DefaultValue("")]
		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the string version of the RFC 822-encoded headers in the message.")]
		public string MessageHeadersString {
			get {
				try {
					return this.obj.BN();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fh(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("This property includes the message identifier of the current message.")]
		public string MessageId {
			get {
				try {
					return this.obj.BD();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("This property includes the collection of messages retrieved by FetchMessageInfo .")]
		public MessageInfoList MessageInfo {
			get {
				try {
					// Each read wraps the current obj.ip() result in a new MessageInfoList.
					return new MessageInfoList(this.obj.ip(), true);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the unique message identifier of the message being replied to.")]
		[ReadOnly(true)]
		public string MessageInReplyTo {
			get {
				try {
					return this.obj.BM();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the globally unique identifier of the message.")]
		[ReadOnly(true)]
		public string MessageNetId {
			get {
				try {
					return this.obj.Be();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a collection of message parts collected by FetchMessageInfo .")]
		public MessagePartList MessageParts { 
			get { 
				try	{ 
					// Each read wraps the current obj.iG() result in a new MessagePartList,
					// passing true like MailboxList.
					return new MessagePartList(this.obj.iG(), true);
				} 
				catch (alviVia.ewr e)	{
					throw new IPWorksEDIImapException(e);
				} 
			}
		}

		[Category("IMAP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a collection of recipients for the current message.")]
		public MessageRecipientList MessageRecipients { 
			get { 
				try	{ 
					// Each read wraps the current obj.ir() result in a new MessageRecipientList,
					// passing true like MailboxList.
					return new MessageRecipientList(this.obj.ir(), true);
				} 
				catch (alviVia.ewr e)	{
					throw new IPWorksEDIImapException(e);
				} 
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the email addresses to which replies to the message should be sent.")]
		[ReadOnly(true)]
		public string MessageReplyTo {
			get {
				try {
					return this.obj.Bl();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the address of the sender of the message.")]
		[Category("IMAP")]
		[ReadOnly(true)]
		public string MessageSender {
			get {
				try {
					return this.obj.BS();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("This property includes the set of messages to operate on.")]
		public string MessageSet {
			get {
				try {
					return this.obj.Ba();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fr(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[ReadOnly(true)]
		[Browsable(false)]
		[DefaultValue(0L)]
		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the size of the selected message.")]
		public long MessageSize {
			get {
				try {
					return this.obj.By();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the subject of the message.")]
		public string MessageSubject {
			get {
				try {
					return this.obj.BO();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property includes the body of the retrieved message.")]
		[Category("IMAP")]
		public string MessageText {
			get {
				try {
					return this.obj.Br();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fQ(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("IMAP")]
		[Description("This property indicates whether or not the component should overwrite files during transfer.")]
		[DefaultValue(false)]
		public bool Overwrite {
			get {
				try {
					return this.obj.BG();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fb(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the password to be used to authenticate to the MailServer .")]
		public string Password {
			get {
				try {
					return this.obj.Bk();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fw(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Description("When set to True, the message Seen flag is not changed during reading.")]
		[Browsable(false)]
		public bool PeekMode {
			get {
				try {
					return this.obj.il();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.g(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("IMAP")]
		[Description("This property includes the number of new messages in the Mailbox .")]
		[DefaultValue(0)]
		public int RecentMessageCount {
			get {
				try {
					return this.obj.Bw();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("")]
		[Description("This property sorts criteria to use for message retrieval operations.")]
		public string SortCriteria {
			get {
				try {
					return this.obj.Bj();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fn(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Browsable(true)]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					alviVia.etP value = this.obj.UW();
					// A null certificate from obj yields null; otherwise each read builds a new
					// Certificate around the value returned by UW.
					return (value == null) ? null : new Certificate(value);
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					// null clears the accepted server certificate in obj, because the null check
					// passes null instead of calling Unwrap.
					this.obj.OJ(((value != null) ? value.Unwrap() : (null)));
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			// The designer persists SSLAcceptServerCert only when one is set.
			return (this.SSLAcceptServerCert != null);
		}

		[Category("IMAP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		public Certificate SSLCert {
			get {
				try {
					alviVia.etP value = this.obj.UQ();
					return (value == null) ? null : new Certificate(value);
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.Op(((value != null) ? value.Unwrap() : (null)));
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			// The designer persists SSLCert only when one is set.
			return (this.SSLCert != null);
		}

		[Category("IMAP")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Description("Whether TLS/SSL is enabled.")]
		public bool SSLEnabled {
			get {
				try {
					return this.obj.Ei();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.nC(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(ImapSSLProviders.sslpAutomatic)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public ImapSSLProviders SSLProvider {
			get {
				try {
					return (ImapSSLProviders) this.obj.Er();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.nY((int) value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("IMAP")]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only view of the certificate obj holds from the last connection; each
					// read builds a new wrapper.
					alviVia.etP value = this.obj.UK();
					return (value == null) ? null : new Certificate(value);
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Returns false unconditionally, so SSLServerCert is never written into
			// designer-generated code even though its visibility is Content.
			return false;
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(ImapSSLStartModes.sslNone)]
		[Category("IMAP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		public ImapSSLStartModes SSLStartMode {
			get {
				try {
					// The int from obj.UA() is cast to ImapSSLStartModes without a range check;
					// the constructor's default comes from obj.Of.
					return (ImapSSLStartModes) this.obj.UA();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.Of((int) value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0L)]
		[Category("IMAP")]
		[Description("This property includes the byte index of the position where the transfer should start.")]
		public long StartByte {
			get {
				try {
					return this.obj.iS();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.L(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("IMAP")]
		[DefaultValue(60)]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					// The getter reads through the egJ B() cast while the setter uses obj.Tr, the
					// same call that set the default of 60.
					return ((alviVia.egJ)this.obj).B();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.Tr(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("IMAP")]
		[Description("If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.")]
		public bool UIDMode {
			get {
				try {
					return this.obj.BQ();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fC(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("IMAP")]
		[Description("This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.")]
		[ReadOnly(true)]
		public string UIDValidity {
			get {
				try {
					return this.obj.Bu();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		[Category("IMAP")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the username used to authenticate to the MailServer .")]
		public string User {
			get {
				try {
					return this.obj.Bz();
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
			set {
				try {
					this.obj.fj(value);
				}
				catch(alviVia.ewr e) {
					throw new IPWorksEDIImapException(e);
				}
			}
		}

		/// <summary>
		/// From here to the end, each action method calls RTKCheck first, then forwards to obj and
		/// turns an ewr into IPWorksEDIImapException; a failing RTKCheck throws before obj is
		/// touched.
		/// </summary>
		public void AddMessageFlags(string flags) {
			RTKCheck();
			try {
				this.obj.M(flags);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void AppendToMailbox() {
			RTKCheck();
			try {
				this.obj.V();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void CheckMailbox() {
			RTKCheck();
			try {
				this.obj.F();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void CloseMailbox() {
			RTKCheck();
			try {
				this.obj.H();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		///<summary>Returns the value of the configuration setting specified by ConfigurationString.</summary>
		public string Config(string configurationString) {
			// Four exact, case-sensitive keys are answered here without RTKCheck or obj: NodeID,
			// BuildInfo, MajorVersion and LicenseInfo, the last using rtk. Every other string,
			// including null, goes on to obj.TO.
			if (configurationString == "NodeID") return alviVia.BhC.F(); else if (configurationString == "BuildInfo") return "22.0.8797"; else if (configurationString == "MajorVersion") return "22"; else if (configurationString == "LicenseInfo") return alviVia.Jai.E(31, typeof(Imap), rtk, "");			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				// Runs when the string, after leading whitespace, starts with UseFIPSCompliantAPI
				// in any case and has '=' after the first character. For example, "
				// usefipscompliantapi=true" matches, but "UseFIPSCompliantAPI" with no '=' does
				// not; the string is still forwarded afterwards.
				alviVia.Jai.E(rtk);
			}
			// Unlike the early keys, every forwarded setting first goes through the
			// once-per-instance check.
			RTKCheck();
			try {
				// The value obj.TO returns is passed back unchanged, so both reading and assigning
				// a setting go through this one call.
				return obj.TO(configurationString);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// Connect takes its settings, such as MailServer, MailPort and the SSL properties, from
		/// obj, so they must be set before this call.
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				this.obj.vT();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void CopyToMailbox() {
			RTKCheck();
			try {
				this.obj.D();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void CreateMailbox() {
			RTKCheck();
			try {
				this.obj.M();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void DeleteFromMailbox() {
			RTKCheck();
			try {
				this.obj.a();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void DeleteMailbox() {
			RTKCheck();
			try {
				this.obj.S();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void DeleteMailboxACL(string user) {
			RTKCheck();
			try {
				this.obj.X(user);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// Disconnect also calls RTKCheck, so on an instance where the check has not yet passed it
		/// can throw before reaching obj.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				this.obj.vZ();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// Forwards to obj.vc with no arguments; any events it triggers arrive through the Fire*
		/// methods above.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				this.obj.vc();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void ExamineMailbox() {
			RTKCheck();
			try {
				this.obj.j();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void ExpungeMailbox() {
			RTKCheck();
			try {
				this.obj.u();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void FetchMessageHeaders() {
			RTKCheck();
			try {
				this.obj.z();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// Fills the data that MessageInfo and MessageParts later wrap, which is read from obj
		/// after this call returns.
		/// </summary>
		public void FetchMessageInfo() {
			RTKCheck();
			try {
				this.obj.it();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// partId is passed through unchanged; a null or empty id is not checked here.
		/// </summary>
		public void FetchMessagePart(string partId) {
			RTKCheck();
			try {
				this.obj.w(partId);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void FetchMessagePartHeaders(string partId) {
			RTKCheck();
			try {
				this.obj.t(partId);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void FetchMessageText() {
			RTKCheck();
			try {
				this.obj.ii();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void GetMailboxACL() {
			RTKCheck();
			try {
				this.obj.k();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void Interrupt() {
			RTKCheck();
			try {
				this.obj.OZ();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void ListMailboxes() {
			RTKCheck();
			try {
				this.obj.iB();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void ListSubscribedMailboxes() {
			RTKCheck();
			try {
				this.obj.ic();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// The only action method besides Config that returns a value; the date string is passed to
		/// obj.n and its result returned as is.
		/// </summary>
		public string LocalizeDate(string dateTime) {
			RTKCheck();
			try {
				return this.obj.n(dateTime);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void MoveToMailbox() {
			RTKCheck();
			try {
				this.obj.iV();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void Noop() {
			RTKCheck();
			try {
				this.obj.iF();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void RenameMailbox(string newName) {
			RTKCheck();
			try {
				this.obj.C(newName);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				this.obj.vm();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void ResetMessageFlags() {
			RTKCheck();
			try {
				this.obj.iH();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// The search string is forwarded unchanged; how matches are reported is left to obj.
		/// </summary>
		public void SearchMailbox(string searchCriteria) {
			RTKCheck();
			try {
				this.obj.j(searchCriteria);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void SelectMailbox() {
			RTKCheck();
			try {
				this.obj.iN();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// This is the path the obsolete Command property points to; the command string goes to
		/// obj.u unchanged.
		/// </summary>
		public void SendCommand(string command) {
			RTKCheck();
			try {
				this.obj.u(command);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void SetMailboxACL(string user, string rights) {
			RTKCheck();
			try {
				this.obj.Qp(user, rights);
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void SetMessageStream(System.IO.Stream messageStream) {
			RTKCheck();
			try {
				// The Stream is cast directly to alviVia.BSi. Any other stream type throws
				// InvalidCastException, which the ewr catch does not convert, while null passes
				// through the cast.
				this.obj.S((alviVia.BSi) messageStream);
			}
			catch (alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// While idling, server responses are delivered through FireIdleInfo, whose cancel slot
		/// lets a handler ask obj to stop.
		/// </summary>
		public void StartIdle() {
			RTKCheck();
			try {
				this.obj.i();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// Forwards to obj.B; like every action method, it first runs RTKCheck.
		/// </summary>
		public void StopIdle() {
			RTKCheck();
			try {
				this.obj.B();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void SubscribeMailbox() {
			RTKCheck();
			try {
				this.obj.iD();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		public void UnsetMessageFlags() {
			RTKCheck();
			try {
				this.obj.iM();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}

		/// <summary>
		/// The last forwarding method; it passes no arguments, so it works on whatever Mailbox is
		/// currently set in obj.
		/// </summary>
		public void UnsubscribeMailbox() {
			RTKCheck();
			try {
				this.obj.ie();
			}
			catch(alviVia.ewr e) {
				throw new IPWorksEDIImapException(e);
			}
		}


	}
}
