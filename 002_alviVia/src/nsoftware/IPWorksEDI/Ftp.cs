/*
 * Exposes an FTP client as a designer-friendly component whose properties and methods forward to
 * one alviVia.SyncFtpSession held in obj, translating that session's alviVia.ewr failures into
 * IPWorksEDIFtpException. The constructor seeds the session and then checks the license, either
 * with a runtime key or through LicenseManager. The operation methods call RTKCheck before they
 * touch the session. The Fire methods build event-argument objects and call handlers either
 * directly or on the InvokeThrough context via InvokeEvent. A handler exception is wrapped,
 * reported through OnError and handed to the session's TT instead of being rethrown by the Fire
 * method, and syncObj is shared between the session and InvokeEvent.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorksEDI;

namespace nsoftware.IPWorksEDI{
	/// <summary>
	/// The class implements alviVia.eiq and alviVia.eoi, the LicenseProvider attribute points
	/// LicenseManager.Validate at FtpExtraValues, and OnTransfer is the event a designer opens by
	/// default.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(FtpExtraValues))]
	public class Ftp:System.ComponentModel.Component, alviVia.eiq, alviVia.eoi {
		/// <summary>
		/// The session behind every property and method; it is created once in the constructor and
		/// disposed in MyDispose.
		/// </summary>
		private alviVia.SyncFtpSession obj;
		/// <summary>
		/// Lock object created before the session and passed into it, so the session and
		/// InvokeEvent lock on the same instance.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key: null until it is passed to the constructor, assigned through
		/// RuntimeLicense, or fetched by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		private License license;
		/// <summary>
		/// Becomes true once RTKCheck's key check has returned without throwing, so after one
		/// success the check does not run again for this instance.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// When non-null, handlers raised from a different synchronization context are posted here
		/// instead of being called inline.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;

		/// <summary>
		/// Static token shared by all instances and handed to both LicenseManager.LockContext and
		/// UnlockContext, so the swapped context is unlocked with the same token that locked it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Checked by GetHttpContext ahead of GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

        #region Event Declarations

        /// <summary>
        /// This event is fired to indicate changes in the connection state.
        /// </summary>
        [Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, FtpConnectionStatusEventArgs e);

        /// <summary>
        /// This event is fired when a directory entry is received.
        /// </summary>
        [Description("This event is fired when a directory entry is received.")]
		public event OnDirListHandler OnDirList;
		public delegate void OnDirListHandler(object sender, FtpDirListEventArgs e);

        /// <summary>
        /// This event is fired when a file finishes downloading or uploading.
        /// </summary>
        [Description("This event is fired when a file finishes downloading or uploading.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, FtpEndTransferEventArgs e);

        /// <summary>
        /// Information about errors during data delivery.
        /// </summary>
        [Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, FtpErrorEventArgs e);

        /// <summary>
        /// This event traces the commands sent to the server, and the respective replies.
        /// </summary>
        [Description("This event traces the commands sent to the server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, FtpPITrailEventArgs e);

        /// <summary>
        /// Fired after the server presents its certificate to the client.
        /// </summary>
        [Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, FtpSSLServerAuthenticationEventArgs e);

        /// <summary>
        /// Shows the progress of the secure connection.
        /// </summary>
        [Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, FtpSSLStatusEventArgs e);

        /// <summary>
        /// This event fires when a file starts downloading or uploading.
        /// </summary>
        [Description("This event fires when a file starts downloading or uploading.")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, FtpStartTransferEventArgs e);

        /// <summary>
        /// This event is fired during the file download or upload.
        /// </summary>
        [Description("This event is fired during the file download or upload.")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, FtpTransferEventArgs e);

        #endregion

		/// <summary>
		/// Returns httpCtx when it is set and otherwise the base lookup. Any exception becomes
		/// null, so the constructor moves on to another licensing branch instead of failing.
		/// Because GetHttpContextBase returns null, a null httpCtx yields null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Every overload funnels into the two-argument constructor: a null container means no
		/// container registration, and a null key selects LicenseManager validation.
		/// </summary>
		public Ftp() : this(null, null) {
		}

		public Ftp(string rtk) : this(null, rtk) {
		}

		public Ftp(IContainer container) : this(container, null) {
		}

		public Ftp(IContainer container, string rtk) {
			// Adding the component to a container lets the container dispose it together with its
			// other components.
			if (container != null) container.Add(this);
			// An alviVia.ewr from any seeding call is swallowed, so construction carries on with
			// whatever settings were applied before the failure.
			try {
				// syncObj must exist before the session is built, because the session receives it.
				syncObj = new object();
				obj = new alviVia.SyncFtpSession(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				// These calls reach the same session members as the property setters, which gives
				// the starting values: Account, LocalFile, Password, RemoteFile, RemoteHost,
				// RemotePath and User are empty, Overwrite is false, Passive is true, SSLProvider
				// is 0, SSLStartMode is 3, Timeout is 60 and TransferMode is 0.
				obj.Bt("");
				obj.Oc("");
				obj.Bv(false);
				obj.BU(true);
				obj.Be("");
				obj.Bq("");
				obj.Os("");
				obj.Br("");
				obj.nY(0);
				obj.Of(3);
				obj.Tr(60);
				obj.By(0);
				obj.Bs("");
			} catch (alviVia.ewr) {
			}
			// There are three licensing paths. An explicit key is checked at once through
			// RTKCheck. When an HTTP context exists at runtime, validation runs under a temporary
			// license context and every error is ignored. Otherwise LicenseManager.Validate runs
			// normally, and a LicenseException it throws escapes the constructor. Only the last
			// path stores a License in the license field.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type keeps instances that are constructed
				// concurrently from swapping the process-wide CurrentContext at the same time.
				lock (typeof(LicenseManager)) {
					LicenseContext previousContext = LicenseManager.CurrentContext;
					try {
						try {
							LicenseManager.CurrentContext = new alviVia.Jat();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(Ftp), this);
						} catch (Exception) {
						}
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						// Restoring the previous context in finally leaves later validations of
						// other components unaffected, even when Validate throws.
						LicenseManager.CurrentContext = previousContext;
					}
				}
			} else {
				license = LicenseManager.Validate(typeof(Ftp), this);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.edi-vendor.example")]
		[Editor("nsoftware.IPWorksEDI.AboutFtpTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			get {
				return "IPWorks EDI 2022 [Build 8797]";
			}
			// The setter discards its value, so assigning About never changes the fixed string the
			// getter returns.
			set {
			}
		}

		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("FTP")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned without calling Jai again.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int status = 0;
					// Jai.o is called with 17 and this type, and its result is cached in rtk even
					// when it is null. An exception leaves rtk unchanged, and a null rtk is
					// reported as "".
					rtk = alviVia.Jai.o(17, typeof(Ftp), ref status);
				} catch (Exception) {
				}
				return rtk ?? "";
			}
			set {
				// Null and empty values are ignored, so they cannot clear a key. The literal "-"
				// is what clears it: it is first stored and then replaced by null, after which the
				// getter tries to fetch a key again.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Calls Jai.u with 17, this type and the current key. rtk_pass is set only after that call
		/// returns, so a throwing check is repeated on the next operation. Once rtk_pass is true, a
		/// key changed later through RuntimeLicense is not checked again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.Jai.u(17, typeof(Ftp), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// license is nulled after disposal so that a second Dispose does not dispose it again. obj
		/// is not nulled, so it receives Dispose on each call.
		/// </summary>
		private void MyDispose() {
			if (license != null) {
				license.Dispose();
				license = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			// finally makes sure base.Dispose runs even when MyDispose throws.
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose (disposing);
			}
		}
        /// <summary>
        /// Raises ConnectionStatus. The arguments are built only when a handler is attached, and
        /// Charset comes from the session viewed as alviVia.ewY. A handler exception is wrapped as
        /// an alviVia.ewr with code -1 and the handler's message, raised again through
        /// ReportEventError and passed to obj.TT. The other Fire methods follow this pattern.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null)
			{
				FtpConnectionStatusEventArgs e = new FtpConnectionStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

				try {
					// Posting is skipped when the caller already runs on invoker, because
					// InvokeEvent would then block the very thread that has to run the posted
					// callback.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnConnectionStatus, e);
					}
					else { OnConnectionStatus(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
                    // ReportEventError runs before obj.TT, so an OnError handler sees the failure
                    // before the session receives it.
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}

        /// <summary>
        /// Raises DirList once per call, passing the entry text together with its name, directory
        /// flag, size and time fields as given.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
			if (OnDirList != null)
			{
				FtpDirListEventArgs e = new FtpDirListEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._DirEntry = dirEntry;
				e._FileName = fileName;
				e._IsDir = isDir;
				e._FileSize = fileSize;
				e._FileTime = fileTime;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnDirList, e);
					}
					else { OnDirList(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}

        /// <summary>
        /// Raises EndTransfer; the int direction passes through unchanged, and FireStartTransfer
        /// has the same shape.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null)
			{
				FtpEndTransferEventArgs e = new FtpEndTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnEndTransfer, e);
					}
					else { OnEndTransfer(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null)
			{
				FtpErrorEventArgs e = new FtpErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnError, e);
					}
					else { OnError(this, e); }
				}
				catch (Exception ex)
				{
					// Unlike the other Fire methods, a failing Error handler is not routed to
					// ReportEventError, which would call the same OnError handler again; it goes
					// only to obj.TT.
					var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(exception);
				}

			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message) {
			if (OnPITrail != null)
			{
				FtpPITrailEventArgs e = new FtpPITrailEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._Message = message;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnPITrail, e);
					}
					else { OnPITrail(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}

        /// <summary>
        /// Raises SSLServerAuthentication; accept serves as a one-element in/out slot between the
        /// session and the handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null)
			{
				FtpSSLServerAuthenticationEventArgs e = new FtpSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept must hold at least one element, and its first slot is the value the
				// handler starts with.
				e._Accept = accept[0];

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else { OnSSLServerAuthentication(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

				// The write-back comes after the try block, so an Accept value the handler set
				// before throwing still reaches the caller through accept[0].
				accept[0] = e._Accept;
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null)
			{
				FtpSSLStatusEventArgs e = new FtpSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Message = message;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnSSLStatus, e);
					}
					else { OnSSLStatus(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null)
			{
				FtpStartTransferEventArgs e = new FtpStartTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnStartTransfer, e);
					}
					else { OnStartTransfer(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null)
			{
				FtpTransferEventArgs e = new FtpTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;

				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					{
						InvokeEvent(OnTransfer, e);
					}
					else { OnTransfer(this, e); }
				}
				catch (Exception ex)
				{
                    var exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
                    ReportEventError(exception);
                    obj.TT(exception);
				}

			}
		}


        /// <summary>
        /// Calls OnError directly on the current thread, bypassing invoker and leaving Charset
        /// unset; the code and description come from ce.E() and ce.P(). An exception thrown by this
        /// handler is not caught here, so it leaves the Fire method's catch block before obj.TT is
        /// reached.
        /// </summary>
        private void ReportEventError(alviVia.ewr ce)
        {
            if (OnError != null)
            {
                FtpErrorEventArgs e = new FtpErrorEventArgs();
                e._ErrorCode = ce.E();
                e._Description = ce.P();
                OnError(this, e);
            }
        }

		/// <summary>
		/// Setting a context routes handler calls from other threads through it; while it is null,
		/// handlers run on whichever thread raises them.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler call to invoker and blocks the raising thread until the callback
		/// finishes, holding syncObj throughout. This keeps event order, and arguments written back
		/// such as Accept, the same as with a direct call.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// The callback runs on the invoker context, not on this thread. An exception from
				// the handler is kept and rethrown here after the wait, so the catch block in the
				// calling Fire method sees it.
				invoker.Post(new System.Threading.SendOrPostCallback((object state) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						finished = true;
					}
				}), null);
				// Between checks of finished, ewz.F is called with syncObj and 10. There is no
				// timeout, so the loop ends only after the callback's finally block has run.
				while (!finished) {
					alviVia.ewz.F(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get {
				return ((alviVia.ewY)obj).M();
			}
			set {
				// Assigning a new object passes it to the session through Tl; the private syncObj
				// used by InvokeEvent is not replaced.
				obj.Tl(value);
			}
		}

		/// <summary>
		/// Like every property here, Account translates only alviVia.ewr into
		/// IPWorksEDIFtpException, and any other exception from the session passes through
		/// unchanged.
		/// </summary>
		[Category("FTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The property includes the user account needed to log in.")]
		[DefaultValue("")]
		public string Account {
			get {
				try {
					return obj.Ls();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Bt(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please use the SendCommand method instead.")]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("This property is used to send additional commands directly to the server.")]
		[Category("FTP")]
		public string Command {
			// The getter returns "" whatever was assigned. The setter sends the text through the
			// same session call as SendCommand.
			get {
				return "";
			}
			set {
				try {
					obj.lB(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("FTP")]
		[Description("This shows whether the component is connected.")]
		public bool Connected {
			get {
				try {
					return obj.vJ();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			// Assigning false uses the same session call as Disconnect.
			set {
				try {
					obj.OW(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This is a collection of entries resulting in the last directory listing.")]
		[Category("FTP")]
		[Browsable(false)]
		public DirEntryList DirList {
			get {
				try {
					// Each read builds a new DirEntryList around obj.LC().
					return new DirEntryList(obj.LC(), true);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		/// <summary>
		/// FileExists, FileSize and FileTime read through different session calls from
		/// CheckFileExists, QueryFileSize and QueryFileTime, and unlike those methods they do not
		/// run RTKCheck.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("This property returns True if the file specified by RemoteFile exists on the remote server.")]
		[DefaultValue(false)]
		[Obsolete("Please use the CheckFileExists method instead.")]
		[Category("FTP")]
		public bool FileExists {
			get {
				try {
					return obj.Ly();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0L)]
		[ReadOnly(true)]
		[Obsolete("Please use the QueryFileSize method instead.")]
		[Browsable(false)]
		[Category("FTP")]
		[Description("This is the size of the file pointed to by RemoteFile .")]
		public long FileSize {
			get {
				try {
					return obj.Lz();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Obsolete("Please use the QueryFileTime method instead.")]
		[DefaultValue("")]
		[Browsable(false)]
		[Category("FTP")]
		[Description("This is the last modification time of the file pointed to by RemoteFile .")]
		public string FileTime {
			get {
				try {
					return obj.LA();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("FTP")]
		public Firewall Firewall {
			get {
				try {
					alviVia.etK data = obj.OM();
					// When the session has no firewall data, the getter returns null rather than
					// an empty Firewall. Otherwise each read builds a new wrapper.
					return data != null ? new Firewall(data) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					// A null value is forwarded as null; otherwise the wrapped data from Unwrap is
					// stored.
					obj.UV(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() {
			return this.Firewall != null;
		}

		[ReadOnly(true)]
		[Description("The current status of the component.")]
		[Category("FTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool Idle {
			get {
				try {
					return obj.LB();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("The last reply from the server.")]
		[DefaultValue("")]
		[Category("FTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public string LastReply {
			get {
				try {
					return obj.D();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("This is the path to a local file for download or upload. If the file exists, it is overwritten.")]
		[DefaultValue("")]
		[Category("FTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string LocalFile {
			get {
				try {
					return obj.H();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Oc(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Category("FTP")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string LocalHost {
			get {
				try {
					return obj.UI();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Oh(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("This indicates whether or not the component should overwrite files during transfer.")]
		[Browsable(true)]
		[Category("FTP")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Overwrite {
			get {
				try {
					return obj.Lu();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Bv(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall.")]
		[Category("FTP")]
		[Browsable(true)]
		public bool Passive {
			get {
				try {
					return obj.Lt();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.BU(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Category("FTP")]
		[Browsable(true)]
		[Description("This is the password used to log in.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string Password {
			get {
				try {
					return obj.Lr();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Be(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DefaultValue("")]
		[Description("This is the name of the remote file for uploading, downloading, and performing other operations.")]
		[Browsable(true)]
		[Category("FTP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteFile {
			get {
				try {
					return obj.Lp();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Bq(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Category("FTP")]
		[Description("This is the domain name or IP address of the FTP server.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string RemoteHost {
			get {
				try {
					return obj.Ue();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Os(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Category("FTP")]
		[Description("This is the current path in the FTP server.")]
		[Obsolete("Please use the QueryRemotePath method or the ChangeRemotePath method instead.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string RemotePath {
			// The getter uses the same session call as QueryRemotePath, while the setter uses Br
			// rather than the call behind ChangeRemotePath.
			get {
				try {
					return obj.Lq();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Br(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DefaultValue(21)]
		[Description("This is the port for the FTP service (default is 21).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("FTP")]
		public int RemotePort {
			// RemotePort is not seeded in the constructor, so its starting value comes from the
			// session itself.
			get {
				try {
					return obj.Ok();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Ur(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("FTP")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					alviVia.etP data = obj.UW();
					// Follows the same pattern as Firewall: a null from the session stays null,
					// and any other value gets a new Certificate wrapper on each read.
					return data != null ? new Certificate(data) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.OJ(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return SSLAcceptServerCert != null;
		}

		[Browsable(true)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("FTP")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					alviVia.etP data = obj.UQ();
					return data != null ? new Certificate(data) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Op(value != null ? value.Unwrap() : null);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return SSLCert != null;
		}

		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("FTP")]
		[Description("Whether TLS/SSL is enabled.")]
		public bool SSLEnabled {
			get {
				try {
					return obj.Ei();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.nC(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Category("FTP")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(FtpSSLProviders.sslpAutomatic)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public FtpSSLProviders SSLProvider {
			get {
				try {
					// Casting an int to an enum does not validate it, so a session value outside
					// FtpSSLProviders comes back as an unnamed member, and the setter forwards any
					// int.
					return (FtpSSLProviders)obj.Er();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.nY((int)value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("The server certificate for the last established connection.")]
		[Category("FTP")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public Certificate SSLServerCert {
			get {
				try {
					alviVia.etP data = obj.UK();
					return data != null ? new Certificate(data) : null;
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			// Returns false so that the server certificate, which the session fills in for the
			// last connection, is never persisted by the designer.
			return false;
		}

		[DefaultValue(FtpSSLStartModes.sslNone)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Determines how the component starts the SSL negotiation.")]
		[Category("FTP")]
		public FtpSSLStartModes SSLStartMode {
			get {
				try {
					// As with SSLProvider, the int from the session is cast without a range check.
					return (FtpSSLStartModes)obj.UA();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Of((int)value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[Description("This is the byte index in RemoteFile and LocalFile from which to start a transmission.")]
		[Category("FTP")]
		[DefaultValue("0")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StartByte {
			// The offset is exchanged as a string and not as a number, with "0" as the designer
			// default.
			get {
				try {
					return obj.Lx();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Bz(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("FTP")]
		[Browsable(true)]
		[Description("A timeout for the component.")]
		[DefaultValue(60)]
		public int Timeout {
			get {
				try {
					return obj.B();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Tr(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes the transfer mode (ASCII or binary). If the value is 0 (default), the initial server mode will be used.")]
		[Browsable(true)]
		[DefaultValue(FtpTransferModes.tmDefault)]
		[Category("FTP")]
		public FtpTransferModes TransferMode {
			get {
				try {
					// The enum is converted to and from an int, while ChangeTransferMode takes a
					// raw int.
					return (FtpTransferModes)obj.Lw();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.By((int)value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		[DefaultValue("")]
		[Description("This property contains the user identifier to use to log in.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("FTP")]
		public string User {
			get {
				try {
					return obj.Lj();
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
			set {
				try {
					obj.Bs(value);
				} catch (alviVia.ewr ex) {
					throw new IPWorksEDIFtpException(ex);
				}
			}
		}

		/// <summary>
		/// RTKCheck comes first in each operation method, so the key check still runs on the first
		/// operation even when the constructor skipped it.
		/// </summary>
		public void Abort() {
			RTKCheck();
			try {
				obj.F();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Append() {
			RTKCheck();
			try {
				obj.LD();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void ChangeRemotePath(string remotePath) {
			RTKCheck();
			try {
				obj.g(remotePath);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// Takes a raw int and sends it through BF, a different session call from the By call
		/// behind the TransferMode setter.
		/// </summary>
		public void ChangeTransferMode(int transferMode) {
			RTKCheck();
			try {
				obj.BF(transferMode);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public bool CheckFileExists() {
			RTKCheck();
			try {
				return obj.LF();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// Four exact, case-sensitive keys are answered here, before RTKCheck and without the
		/// session. For example, "BuildInfo" returns "22.0.8797", while "buildinfo" falls through
		/// to the session.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return alviVia.BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return alviVia.Jai.E(17, typeof(Ftp), rtk, "");
			// A string such as "  usefipscompliantapi=true" matches: leading spaces are trimmed,
			// the name is compared ignoring case, and an '=' must appear after position 0.
			// "UseFIPSCompliantAPI" alone has no '=', so IndexOf returns -1 and Jai.E is skipped.
			// A null string skips every test and reaches the session unchanged.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				alviVia.Jai.E(rtk);
			}
			RTKCheck();
			try {
				return obj.TO(configurationString);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// Connect and Logon make the same session call.
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				obj.C();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void DeleteFile(string fileName) {
			RTKCheck();
			try {
				obj.BB(fileName);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// Uses the same session call as assigning false to Connected.
		/// </summary>
		public void Disconnect() {
			RTKCheck();
			try {
				obj.OW(false);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void DoEvents() {
			RTKCheck();
			try {
				obj.vc();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Download() {
			RTKCheck();
			try {
				obj.M();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Interrupt() {
			RTKCheck();
			try {
				obj.OZ();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void ListDirectory() {
			RTKCheck();
			try {
				obj.a();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void ListDirectoryLong() {
			RTKCheck();
			try {
				obj.i();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Logoff() {
			RTKCheck();
			try {
				obj.u();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Logon() {
			RTKCheck();
			try {
				obj.C();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void MakeDirectory(string newDir) {
			RTKCheck();
			try {
				obj.BC(newDir);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public long QueryFileSize() {
			RTKCheck();
			try {
				return obj.LG();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public string QueryFileTime() {
			RTKCheck();
			try {
				return obj.LH();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// Reads the same value as the RemotePath getter, but runs RTKCheck first, which the
		/// property does not.
		/// </summary>
		public string QueryRemotePath() {
			RTKCheck();
			try {
				return obj.Lq();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void RemoveDirectory(string dirName) {
			RTKCheck();
			try {
				obj.BD(dirName);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void RenameFile(string newName) {
			RTKCheck();
			try {
				obj.BE(newName);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				obj.vm();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void SendCommand(string command) {
			RTKCheck();
			try {
				obj.lB(command);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// The stream is cast to alviVia.BSi. A stream of any other type throws
		/// InvalidCastException, which is not wrapped because only alviVia.ewr is caught. A null
		/// stream casts without error and is passed on.
		/// </summary>
		public void SetDownloadStream(System.IO.Stream downloadStream) {
			RTKCheck();
			try {
				obj.BG((alviVia.BSi)downloadStream);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		/// <summary>
		/// The same cast rule applies as in SetDownloadStream.
		/// </summary>
		public void SetUploadStream(System.IO.Stream uploadStream) {
			RTKCheck();
			try {
				obj.BH((alviVia.BSi)uploadStream);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void StoreUnique() {
			RTKCheck();
			try {
				obj.LE();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}

		public void Upload() {
			RTKCheck();
			try {
				obj.LL();
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDIFtpException(ex);
			}
		}
    }
}
