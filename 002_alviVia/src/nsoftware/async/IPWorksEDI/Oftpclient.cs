/*
 * Wraps an asynchronous OFTP engine, held in obj, as a ComponentModel component. Each property
 * forwards to one engine getter or setter and rethrows engine Jqo errors as
 * IPWorksEDIOftpclientException. The async methods run RTKCheck and take a one-slot semaphore of
 * their own. They pass the caller's cancellation token to the engine for one awaited engine call,
 * then pass CancellationToken.None and release the semaphore. The Fire methods fill event-args
 * objects and run handlers inline or through the InvokeThrough SynchronizationContext. Where they
 * receive one-element arrays, they copy handler edits back into them, and they hand handler
 * exceptions to the engine's N.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using alviVia;

namespace nsoftware.@async.IPWorksEDI {

  /// <summary>
  ///   The OFTP Client component is an interface to the Odette File Transfer Protocol (OFTP).
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(OftpclientExtraValues))]
  public class Oftpclient : Component, alviVia.Jgx, alviVia.ae {
    /// <summary>
    /// The engine behind every property and method. It is built in the constructor with this
    /// component and syncObj, and MyDispose disposes it without clearing the field.
    /// </summary>
    private alviVia.AsyncOftpClientEngine obj;
    /// <summary>
    /// Handed to the engine's constructor and also held by InvokeEvent for the whole of each posted
    /// event.
    /// </summary>
    private object syncObj = new object();

	  /// <summary>
	  /// Runtime key, set by the constructor or the RuntimeLicense setter, or filled lazily by the
	  /// RuntimeLicense getter. RTKCheck passes it to M.k, and Config passes it to M.W and M.N.
	  /// </summary>
	  private string rtk;
	  /// <summary>
	  /// Set only on the constructor's last branch. It stays null when JY.F() is true, when a
	  /// runtime key was supplied, or on the HTTP-context branch. MyDispose disposes it and nulls
	  /// it.
	  /// </summary>
	  private License lob;

    /// <summary>
    /// Every overload chains to the (container, rtk) constructor, passing null for whatever the
    /// caller did not supply.
    /// </summary>
    public Oftpclient() : this(null, null) {}

    public Oftpclient(string rtk) : this(null, rtk) {}

    public Oftpclient(IContainer container) : this(container, null) {}

    public Oftpclient(IContainer container, string rtk) {
      // Adding the component to a container means the container's own Dispose also disposes it.
      // Without a container, the caller must dispose it.
      if (container != null)
        container.Add(this);
      try {
				// The engine is bound to this component and to syncObj. A Jqo thrown by its
				// construction or by any setter in this block is swallowed, and the calls after
				// the failing one are skipped.
				obj = new alviVia.AsyncOftpClientEngine(this, syncObj); obj.E("IPWorksEDI");   ((alviVia.JY)(obj)).C("8797");
				// Each call here is a setter that a property below also uses. C backs
				// DownloadDirectory ("./"), z backs MaxRecordSize (0), Jv backs Overwrite (false)
				// and cv backs Timeout (60), matching their DefaultValue attributes. H, M, w, by,
				// Jg, JL, JU and Jb back ClientPassword, ClientSFIDCode, ClientSSIDCode,
				// RemoteHost, ServerPassword, ServerSFIDCode, ServerSSIDCode and VirtualFileDate,
				// and JM backs Version.
				obj.H(""); obj.M(""); obj.w(""); obj.C("./"); obj.z(0); obj.Jv(false); obj.by(""); obj.Jg(""); obj.JL(""); obj.JU(""); obj.cv(60); obj.JM(3); obj.Jb("");
      } catch(alviVia.Jqo) { }

      // The branches are tried in order and only one runs. If JY.F() is true, the key is marked as
      // passed, so RTKCheck never calls M.k. Otherwise a supplied key is checked at once.
      // Otherwise, with an HTTP context at run time, validation runs under a swapped license
      // context. In every other case LicenseManager.Validate is called directly, its license is
      // kept in lob, and a failed validation throws LicenseException out of the constructor.
      if (alviVia.JY.F())
        rtk_pass = true;
      else if (rtk != null) {
        // The key is stored before RTKCheck because RTKCheck passes rtk to M.k. The check
        // therefore runs during construction, and later method calls skip it once rtk_pass is set.
        this.rtk = rtk;
		    RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			  // Locking on typeof(LicenseManager) keeps instances on different threads from
			  // swapping the process-wide CurrentContext at the same time.
			  lock (typeof(LicenseManager))
			  {
				  // The previous context is saved so the finally block can put it back whether
				  // Validate succeeds or throws.
				  LicenseContext licenseContext = LicenseManager.CurrentContext;
				  try
				  {
					  // A temporary alviVia.e context is installed and locked with
					  // licenseManagerLock while Validate runs. Any exception is swallowed and the
					  // returned license is discarded, so lob stays null on this branch.
					  LicenseManager.CurrentContext = new alviVia.e();
					  LicenseManager.LockContext(licenseManagerLock);
					  LicenseManager.Validate(typeof(Oftpclient), this);
				  }
				  catch(Exception) { }
				  finally
				  {
					  // Unlocking must come first, because LicenseManager refuses to set
					  // CurrentContext while the context is locked. It only unlocks with the same
					  // key object that locked it.
					  LicenseManager.UnlockContext(licenseManagerLock);
					  LicenseManager.CurrentContext = licenseContext;
				  }
			  }
      }
      else
        lob = LicenseManager.Validate(typeof(Oftpclient), this);
    }

    /// <summary>
    /// The setter discards whatever is assigned, so the getter always returns the same fixed text.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Editor("nsoftware.async.IPWorksEDI.AboutOftpclientTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About { get { return "IPWorks EDI 2022 [Build 8797]"; } set {} }

    /// <summary>
    /// The getter returns rtk when it is non-empty. Otherwise it asks M.G for a value, caches the
    /// result in rtk, and returns "" if that result is null or M.G throws. The setter ignores null
    /// and "" and stores anything else. "-" acts as a reset: it is first stored because its length
    /// is 1, then the second test sets rtk to null, so the next read calls M.G again.
    /// </summary>
    [Description("Runtime license key (derived automatically from the development license).")]
	  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	  [DefaultValue("")]
	  [Category("OFTPClient")]
	  [Browsable(false)]
    public string RuntimeLicense { get { if (rtk != null && rtk.Length > 0) return rtk; else {  try { int c = 0; rtk = alviVia.M.G(88, typeof(Oftpclient), ref c); } catch(Exception) {} return rtk == null ? "" : rtk;} } set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; } }

    /// <summary>
    /// rtk_pass is set only after M.k returns. If M.k throws, the flag stays false, the exception
    /// reaches the calling method, and the next method call runs the check again. Each async method
    /// calls this before waiting on its guard.
    /// </summary>
    private void RTKCheck()
    {
      if (!rtk_pass) { alviVia.M.k(88, typeof(Oftpclient), rtk); rtk_pass = true; }
	  }

	  /// <summary>
	  /// Runs on every Dispose call, outside the disposed check. lob is disposed only once because
	  /// it is nulled, while obj keeps its reference and is disposed again on a repeated Dispose.
	  /// </summary>
	  private void MyDispose() {
		  if (lob != null)
      {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }

    /// <summary>
    /// MyDispose frees the license and engine first. The disposed flag then keeps the semaphores
    /// from being disposed twice. Afterwards every async method sees disposed and skips both
    /// WaitAsync and Release, because a disposed SemaphoreSlim throws ObjectDisposedException, so
    /// calls reach the engine unguarded.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try
      {
        MyDispose();
        if (!disposed)
        {
          disposed = true;
          ChangeDirectionGuard.Dispose();
          ConfigGuard.Dispose();
          ConnectGuard.Dispose();
          DisconnectGuard.Dispose();
          DoEventsGuard.Dispose();
          ExchangeCertificateGuard.Dispose();
          ImportTrustedCertsGuard.Dispose();
          InterruptGuard.Dispose();
          LogoffGuard.Dispose();
          LogonGuard.Dispose();
          ReceiveFilesGuard.Dispose();
          ResetGuard.Dispose();
          SendEndResponseGuard.Dispose();
          SendFileGuard.Dispose();
          SetDownloadStreamGuard.Dispose();
          SetUploadStreamGuard.Dispose();
          ValidateCertGuard.Dispose();
          ValidateRecipientCertGuard.Dispose();
        }
      }
      finally {
        // This is in finally so the base Component still leaves its container and raises Disposed
        // even if MyDispose or a semaphore's Dispose throws.
        base.Dispose(disposing);
      }
    }
    /// <summary>
    /// Returns httpCtx when it holds a value, and GetHttpContextBase() otherwise. Any exception
    /// yields null, which the constructor treats as having no HTTP context.
    /// </summary>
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
    /// <summary>
    /// Static, so every instance uses the same key, which both LockContext and UnlockContext must
    /// receive.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    /// <summary>
    /// Set once by Dispose. Each async method tests it both before WaitAsync and again before
    /// Release.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// Set by RTKCheck after M.k returns, or directly by the constructor when JY.F() is true. Once
    /// it is true, RTKCheck does nothing.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Rethrows the first TaskCanceledException found along the InnerException chain, so a
    /// cancelled call surfaces as cancellation rather than as a component error. If none is found,
    /// it returns and the caller wraps e. Example: a Jqo whose InnerException is a
    /// TaskCanceledException makes the method throw that TaskCanceledException. A Jqo with no such
    /// inner exception becomes an IPWorksEDIOftpclientException.
    /// </summary>
    private void CheckCancelException(System.Exception e) {
      Exception ex = e;
      while (ex != null) {
        if (ex is TaskCanceledException) {
          throw ex;
        }
        ex = ex.InnerException;
      }
    }
	/// <summary>
  ///   Fired when the client receives a file.
	/// </summary>
    [Description("Fired when the client receives a file.")]
    public event System.EventHandler<OftpclientAcceptFileEventArgs> OnAcceptFile;

    /// <summary>
    /// The one-element arrays act as by-reference values. Index 0 seeds the args, and the handler's
    /// values are written back to index 0 afterwards. With no handler subscribed, nothing is read
    /// or written and the arrays keep what the caller put in them.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAcceptFile(string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription) {
      if (OnAcceptFile != null) {
        OftpclientAcceptFileEventArgs e = new OftpclientAcceptFileEventArgs();
        // Each Fire method sets Charset from the engine's JY.j() before copying the other values.
        e.Charset = ((alviVia.JY)(obj)).j();
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        // Each array must have at least one element; only index 0 is read here and written below.
        e._Accept = accept[0];
        e._Filename = filename[0];
        e._Overwrite = overwrite[0];
        e._ErrorCode = errorCode[0];
        e._ErrorDescription = errorDescription[0];
        try {
          // Handlers are posted through InvokeThrough only when a context is set and the current
          // thread is not already running in it. Otherwise they run inline on this thread.
          // Example: with InvokeThrough null the call is inline, and with InvokeThrough equal to
          // SynchronizationContext.Current it is also inline. This avoids posting to a
          // single-threaded context from inside it and then waiting for that same thread.
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnAcceptFile, e);
          }
          else {
            OnAcceptFile(this, e);
          }
        }
        catch (Exception iex) {
          // A handler exception, including one rethrown by InvokeEvent, is wrapped with code -1
          // and the handler's message. It is raised on OnError through ReportEventError, then
          // handed to the engine's N. The original exception is not rethrown here.
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the AcceptFile event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
        // The copy-back sits after the catch, so it also runs when the handler threw, and values
        // the handler set before failing still reach the caller's arrays.
        accept[0] = e._Accept;
        filename[0] = e._Filename;
        overwrite[0] = e._Overwrite;
        errorCode[0] = e._ErrorCode;
        errorDescription[0] = e._ErrorDescription;
      }
    }

	/// <summary>
  ///   Fired when a certificate is received from the remote host.
	/// </summary>
    [Description("Fired when a certificate is received from the remote host.")]
    public event System.EventHandler<OftpclientCertificateReceivedEventArgs> OnCertificateReceived;

    /// <summary>
    /// Input-only event: nothing is copied back, so a handler cannot change the values passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCertificateReceived(string certificateFileName, int certificateExchangeType) {
      if (OnCertificateReceived != null) {
        OftpclientCertificateReceivedEventArgs e = new OftpclientCertificateReceivedEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._CertificateFileName = certificateFileName;
        e._CertificateExchangeType = certificateExchangeType;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnCertificateReceived, e);
          }
          else {
            OnCertificateReceived(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the CertificateReceived event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
      }
    }

	/// <summary>
  ///   Fired every time an end response is received from the server.
	/// </summary>
    [Description("Fired every time an end response is received from the server.")]
    public event System.EventHandler<OftpclientEndResponseEventArgs> OnEndResponse;

    /// <summary>
    /// Only fileHash arrives as a one-element array, so it is the one value a handler can change.
    /// signature and the other arguments are input-only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
      if (OnEndResponse != null) {
        OftpclientEndResponseEventArgs e = new OftpclientEndResponseEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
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
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndResponse, e);
          }
          else {
            OnEndResponse(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the EndResponse event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
        // Runs after the catch, so the handler's hash is returned even if the handler threw after
        // setting it.
        fileHash[0] = e._FileHash;
      }
    }

	/// <summary>
  /// Fired when a file finishes transferring.
  /// </summary>
    [Description("Fired when a file finishes transferring.")]
    public event System.EventHandler<OftpclientEndTransferEventArgs> OnEndTransfer;

    /// <summary>
    /// sendEndResponse is the only in-out value here; fileHash is input-only, unlike in
    /// FireEndResponse.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse) {
      if (OnEndTransfer != null) {
        OftpclientEndTransferEventArgs e = new OftpclientEndTransferEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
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
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          }
          else {
            OnEndTransfer(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the EndTransfer event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
        // The handler's choice is written back even when the handler threw after making it.
        sendEndResponse[0] = e._SendEndResponse;
      }
    }

	/// <summary>
  ///   Information about errors during data delivery.
	/// </summary>
    [Description("Information about errors during data delivery.")]
    public event System.EventHandler<OftpclientErrorEventArgs> OnError;

    /// <summary>
    /// Raises OnError for an error code and description supplied by the caller. ReportEventError
    /// raises the same event for handler failures in the other Fire methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        OftpclientErrorEventArgs e = new OftpclientErrorEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          }
          else {
            OnError(this, e);
          }
        }
        catch (Exception iex) {
          // Unlike the other Fire methods, this does not pass the failure to ReportEventError,
          // which would call the same OnError handlers again. The failure goes only to the
          // engine's N.
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the Error event handler: " + iex.Message);
          obj.N(bi);
        }
      }
    }

	/// <summary>
  ///   Fires once for each log message.
	/// </summary>
    [Description("Fires once for each log message.")]
    public event System.EventHandler<OftpclientLogEventArgs> OnLog;

    /// <summary>
    /// Input-only; handlers run once per call and nothing is read back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (OnLog != null) {
        OftpclientLogEventArgs e = new OftpclientLogEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          }
          else {
            OnLog(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the Log event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
      }
    }

	/// <summary>
  ///   Fired when any protocol level communication occurs.
	/// </summary>
    [Description("Fired when any protocol level communication occurs.")]
    public event System.EventHandler<OftpclientPITrailEventArgs> OnPITrail;

    /// <summary>
    /// direction, data, commandId and commandDescription are stored in the args as given, and
    /// nothing is read back afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, byte[] data, int commandId, string commandDescription) {
      if (OnPITrail != null) {
        OftpclientPITrailEventArgs e = new OftpclientPITrailEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._Direction = direction;
        e._DataB = data;
        e._CommandId = commandId;
        e._CommandDescription = commandDescription;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnPITrail, e);
          }
          else {
            OnPITrail(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the PITrail event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
      }
    }

	/// <summary>
  ///   Fired after the server presents its certificate to the client.
	/// </summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event System.EventHandler<OftpclientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

    /// <summary>
    /// accept[0] brings the incoming decision to the handler. Whatever _Accept holds after the
    /// handler returns or throws is written back. With no handler, the array is left as the caller
    /// set it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        OftpclientSSLServerAuthenticationEventArgs e = new OftpclientSSLServerAuthenticationEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLServerAuthentication, e);
          }
          else {
            OnSSLServerAuthentication(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
        accept[0] = e._Accept;
      }
    }

	/// <summary>
  ///   Shows the progress of the secure connection.
	/// </summary>
    [Description("Shows the progress of the secure connection.")]
    public event System.EventHandler<OftpclientSSLStatusEventArgs> OnSSLStatus;

    /// <summary>
    /// Input-only event carrying a single status message.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        OftpclientSSLStatusEventArgs e = new OftpclientSSLStatusEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._Message = message;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          }
          else {
            OnSSLStatus(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the SSLStatus event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
      }
    }

	/// <summary>
  /// Fired when a document starts transferring.
  /// </summary>
    [Description("Fired when a document starts transferring.")]
    public event System.EventHandler<OftpclientStartTransferEventArgs> OnStartTransfer;

    /// <summary>
    /// localFile is the only in-out value. Index 0 seeds _LocalFile, and the handler's _LocalFile
    /// is written back after the call, even if the handler threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator) {
      if (OnStartTransfer != null) {
        OftpclientStartTransferEventArgs e = new OftpclientStartTransferEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._Direction = direction;
        e._LocalFile = localFile[0];
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          }
          else {
            OnStartTransfer(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the StartTransfer event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
        localFile[0] = e._LocalFile;
      }
    }

	/// <summary>
  /// Fired while a document transfers (delivers document).
  /// </summary>
    [Description("Fired while a document transfers (delivers document).")]
    public event System.EventHandler<OftpclientTransferEventArgs> OnTransfer;

    /// <summary>
    /// Carries the running byte count and the data block; nothing flows back to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text) {
      if (OnTransfer != null) {
        OftpclientTransferEventArgs e = new OftpclientTransferEventArgs();
        e.Charset = ((alviVia.JY)(obj)).j();
        e._Direction = direction;
        e._LocalFile = localFile;
        e._VirtualFileName = virtualFileName;
        e._VirtualFileDate = virtualFileDate;
        e._Destination = destination;
        e._Originator = originator;
        e._BytesTransferred = bytesTransferred;
        e._TextB = text;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          }
          else {
            OnTransfer(this, e);
          }
        }
        catch (Exception iex) {
          alviVia.Jqo bi = new alviVia.Jqo(iex, -1, "An unhandled error occurred in the Transfer event handler: " + iex.Message);
          ReportEventError(bi);
          obj.N(bi);
        }
      }
    }    
    /// <summary>
    /// Raises OnError directly on the current thread, not through InvokeThrough. _ErrorCode is
    /// filled from ce.n() and _Description from ce.S(), and Charset is left unset on these args.
    /// Nothing happens when no OnError handler is subscribed.
    /// </summary>
    private void ReportEventError(alviVia.Jqo ce) {
      if (OnError != null) {
        OftpclientErrorEventArgs errArgs = new OftpclientErrorEventArgs();
        errArgs._ErrorCode = ce.n();
        errArgs._Description = ce.S();
        OnError(this, errArgs);
      }
    }

    /// <summary>
    /// Null by default, which makes every Fire method run its handlers inline on the raising
    /// thread.
    /// </summary>
    private SynchronizationContext invoker = null;
    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      // No validation is done here: any context, or null to go back to inline calls, is accepted
      // and used from the next Fire call on.
      set { invoker = value; }
    }
    /// <summary>
    /// Posts the handler call to InvokeThrough and blocks the calling thread until it has run. It
    /// then rethrows on this thread any exception the handler threw, so the Fire method's catch
    /// handles it as if the handler had run inline.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // The lock is held for the whole post-and-wait, so events sent through InvokeThrough are
      // delivered one at a time. syncObj is the same object handed to AsyncOftpClientEngine in the constructor.
      lock (syncObj) {
        // Both locals are captured by the posted lambda. finished is set in finally, so the wait
        // ends whether the handler returns or throws.
        bool finished = false;
        Exception handlerError = null;
        invoker.Post((object obj) => {
          try {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException. Keeping
            // InnerException means the original exception, not the wrapper, is the one rethrown.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);
        // Calls Jq.I with syncObj and 10 until the posted callback sets finished. There is no
        // other exit, so the caller waits as long as the context takes to run the handler.
        while (!finished) {
          Jq.I(syncObj, 10);
        }
        // Rethrown only after the wait, on the thread that raised the event.
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
          Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot { get {  return (((alviVia.JY)(obj)).k()); } set {  obj.T(value); } }

    #region Properties 
    /// <summary>
    ///   The current selected certificate.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [Description("The current selected certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate Certificate {
      // A new Certificate wrapper is built on every read, so two reads return different objects. A
      // null from the engine gives null.
      get {
        try { alviVia.No bi = obj.E(); return bi == null ? null : new Certificate(bi);}
        catch(alviVia.Jqo bi) { throw new IPWorksEDIOftpclientException(bi);}
      }
      set {
        // null is passed through as null; otherwise the engine receives the result of the
        // wrapper's Unwrap().
        try { obj.g(value == null ? null : value.Unwrap());}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }
    /// <summary>
    /// The designer serializes Certificate only when this returns true, that is, when the engine
    /// holds a certificate. The designer locates this private method by its name.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeCertificate() { return this.Certificate != null; }

    /// <summary>
    ///   The client's password.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The client's password.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ClientPassword {
      // Every property below follows this pattern. The engine call is the only work done, an
      // engine Jqo is rethrown as IPWorksEDIOftpclientException, and other exception types pass
      // through unchanged.
      get {
        try { return obj.j();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        // The value goes straight to H, the same setter the constructor calls; no null or length
        // check is made here.
        try { obj.H(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Client's SFID code.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("Client's SFID code.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ClientSFIDCode {
      get {
        try { return obj.D();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.M(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The client's SSID code.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The client's SSID code.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ClientSSIDCode {
      get {
        try { return obj.t();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.w(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Whether or not to compress the outgoing file.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(false)]
    [Description("Whether or not to compress the outgoing file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Compress {
      get {
        // Browsable(false) and Hidden keep this out of the property grid and out of
        // designer-generated code, so it can only be set in code.
        try { return obj.S();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.E(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Shows whether the component is connected.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(false)]
    [Description("Shows whether the component is connected.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Connected {
      // Read-only: there is no setter, and the value is fetched from the engine on each read.
      get {
        try { return obj.Ay();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Download directory.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("./")]
    [Description("Download directory.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string DownloadDirectory {
      get {
        try { return obj.M();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.C(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The encryption algorithm.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(OftpclientEncryptionAlgorithms.encra3DES)]
    [Description("The encryption algorithm.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public OftpclientEncryptionAlgorithms EncryptionAlgorithm {
      get {
        // The engine's int is cast without a range check, so a value outside
        // OftpclientEncryptionAlgorithms comes back as an unnamed enum value rather than an error.
        try { return (OftpclientEncryptionAlgorithms) obj.V();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        // Any int the enum holds, named or not, is passed to t unchanged.
        try { obj.t((int) value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   A set of properties related to firewall access.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [Description("A set of properties related to firewall access.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        // Like Certificate, each read builds a new Firewall wrapper over the engine's hP object,
        // or returns null when the engine has none.
        try { alviVia.hP bi = obj.tE(); return bi == null ? null : new Firewall(bi);}
        catch(alviVia.Jqo bi) { throw new IPWorksEDIOftpclientException(bi);}
      }
      set {
        // null passes through as null; otherwise the engine receives the wrapper's Unwrap()
        // result.
        try { obj.DK(value == null ? null : value.Unwrap());}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }
    /// <summary>
    /// Lets the designer write Firewall only while the engine holds one.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }

    /// <summary>
    ///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        // Browsable but Hidden: the value is editable in the property grid, but it is not written
        // into designer-generated code.
        try { return obj.AQ();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.bK(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The maximum length of a given record.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue(0)]
    [Description("The maximum length of a given record.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int MaxRecordSize {
      get {
        try { return obj.i();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        // The constructor also calls z, with 0, matching the DefaultValue attribute above.
        try { obj.z(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Whether or not the component should overwrite files during transfer.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue(false)]
    [Description("Whether or not the component should overwrite files during transfer.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool Overwrite {
      get {
        try { return obj.g();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Jv(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The recipient certificate of the message.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [Description("The recipient certificate of the message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate RecipientCert {
      get {
        // Each read builds a fresh wrapper around the engine's B() result, or returns null.
        try { alviVia.No bi = obj.B(); return bi == null ? null : new Certificate(bi);}
        catch(alviVia.Jqo bi) { throw new IPWorksEDIOftpclientException(bi);}
      }
      set {
        // Passing null sends null to JJ; otherwise the wrapper's Unwrap() result is sent.
        try { obj.JJ(value == null ? null : value.Unwrap());}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }
    /// <summary>
    /// Controls whether the designer writes RecipientCert: only while a certificate is held.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeRecipientCert() { return RecipientCert != null; }

    /// <summary>
    ///   The domain name or IP address of the OFTP server.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The domain name or IP address of the OFTP server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RemoteHost {
      get {
        try { return obj.AI();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.by(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The port for the OFTP service (default is 3305).
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(3305)]
    [Description("The port for the OFTP service (default is 3305).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int RemotePort {
      get {
        // The constructor never calls Dz, so the port starts at whatever tV reports. DefaultValue
        // only guides the designer and does not set the value.
        try { return obj.tV();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Dz(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Whether or not the component should perform secure Odette authentication.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(false)]
    [Description("Whether or not the component should perform secure Odette authentication.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SecureAuthentication {
      get {
        // The value is read from the engine each time, so it reflects any change made through
        // Config.
        try { return obj.L();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Jf(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The server's password.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The server's password.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ServerPassword {
      get {
        try { return obj.n();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Jg(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Server's SFID code.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("Server's SFID code.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ServerSFIDCode {
      get {
        try { return obj.q();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.JL(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The server's SSID code.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The server's SSID code.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ServerSSIDCode {
      get {
        try { return obj.EW();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.JU(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Whether or not to require signed receipts.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(false)]
    [Description("Whether or not to require signed receipts.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SignedReceipt {
      get {
        try { return obj.EE();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Jr(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLAcceptServerCert {
      get {
        // Each read builds a new wrapper around the engine's bZ() result, or returns null.
        try { alviVia.No bi = obj.bZ(); return bi == null ? null : new Certificate(bi);}
        catch(alviVia.Jqo bi) { throw new IPWorksEDIOftpclientException(bi);}
      }
      set {
        // null clears the setting by passing null to bb; otherwise the wrapper's Unwrap() result
        // is passed.
        try { obj.bb(value == null ? null : value.Unwrap());}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }
    /// <summary>
    /// The designer writes SSLAcceptServerCert only when this returns true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

    /// <summary>
    ///   The certificate to be used during SSL negotiation.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [Description("The certificate to be used during SSL negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        // Each read builds a new wrapper around the engine's As() result, or returns null.
        try { alviVia.No bi = obj.As(); return bi == null ? null : new Certificate(bi);}
        catch(alviVia.Jqo bi) { throw new IPWorksEDIOftpclientException(bi);}
      }
      set {
        try { obj.bA(value == null ? null : value.Unwrap());}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }
    /// <summary>
    /// The designer writes SSLCert only while one is held.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }

    /// <summary>
    ///   A timeout for the component.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue(60)]
    [Description("A timeout for the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        // Read through the engine's alviVia.Md view, while the setter calls cv on the engine
        // directly. The constructor sets 60 through cv.
        try { return ((alviVia.Md)(obj)).k();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.cv(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   A collection of trusted CA certificates.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [Description("A collection of trusted CA certificates.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TrustedCerts {
      get {
        // A new CertificateList is built over the engine's Et() on every read, so two reads return
        // different wrapper objects. The property has no setter.
        try { return new CertificateList(obj.Et(), false);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Use SSL to access the RemoteHost .
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(false)]
    [Description("Use SSL to access the RemoteHost .")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UseSSL {
      get {
        try { return obj.Ey();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.JO(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   Which version of the OFTP protocol the component is using.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue(OftpclientVersions.oftpVer20)]
    [Description("Which version of the OFTP protocol the component is using.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public OftpclientVersions Version {
      get {
        // Cast without a range check, like the other enum properties.
        try { return (OftpclientVersions) obj.EP();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        // The enum's int value is passed to JM, the same setter the constructor calls.
        try { obj.JM((int) value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The date/time stamp for the virtual file.
    /// </summary>
    [Browsable(true)]
    [Category("OFTPClient")]
    [DefaultValue("")]
    [Description("The date/time stamp for the virtual file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string VirtualFileDate {
      get {
        try { return obj.Ej();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Jb(value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The structure of the outgoing file.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(OftpclientVirtualFileFormats.ffUnstructured)]
    [Description("The structure of the outgoing file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public OftpclientVirtualFileFormats VirtualFileFormat {
      get {
        // Cast without a range check; an engine value outside the enum comes back unnamed.
        try { return (OftpclientVirtualFileFormats) obj.Ec();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.Jw((int) value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }

    /// <summary>
    ///   The level of security for the file.
    /// </summary>
    [Browsable(false)]
    [Category("OFTPClient")]
    [DefaultValue(OftpclientVirtualFileSecurityLevels.slNone)]
    [Description("The level of security for the file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public OftpclientVirtualFileSecurityLevels VirtualFileSecurityLevel {
      get {
        // Cast without a range check; an engine value outside the enum comes back unnamed.
        try { return (OftpclientVirtualFileSecurityLevels) obj.ED();}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
      set {
        try { obj.JN((int) value);}
        catch(alviVia.Jqo eX) { throw new IPWorksEDIOftpclientException(eX);}
      }
    }
    #endregion  

    #region Methods

    /// <summary>	Changes the Data Direction from Send to Receive.</summary>
    public Task ChangeDirection() {
      // Each overload without a token passes CancellationToken.None, so its call cannot be
      // cancelled through a token.
      return ChangeDirection(CancellationToken.None);
    }

    /// <summary>
    /// Every token overload follows this pattern. RTKCheck runs first, then the method's own guard
    /// is taken and the token is passed to the engine through n. One engine call is awaited, and in
    /// finally CancellationToken.None is passed through n and the guard is released. Each method
    /// has its own guard, so two calls to the same method run one after another, while calls to
    /// different methods can overlap.
    /// </summary>
    public async Task ChangeDirection(CancellationToken cancellationToken) {
      RTKCheck();
      // A cancelled wait throws an OperationCanceledException here, before the try, so the finally
      // never releases a slot that was not taken.
      if (!disposed) await ChangeDirectionGuard.WaitAsync(cancellationToken);
      try {
        // The token is set before the engine call and replaced with None in finally, whatever the
        // outcome.
        obj.n(cancellationToken);
        await obj.EH();
      }
      catch(alviVia.Jqo bi) {
        // A cancellation nested in the Jqo escapes through CheckCancelException. Any other Jqo is
        // wrapped, and non-Jqo exceptions pass through unwrapped.
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        // Checked again because Dispose may have run during the await. A disposed SemaphoreSlim
        // would throw on Release.
        if (!disposed) ChangeDirectionGuard.Release();
      }
    }

    /// <summary>	Configures the control.</summary>
    /// <param name="configurationString">	Configuration Data.</param>
    /// <returns>Configuration settings.</returns>
    public Task<string> Config(string configurationString) {
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// Four exact, case-sensitive keys are answered here without RTKCheck, the guard or the engine.
    /// For example, "BuildInfo" returns at once, while "buildinfo" falls through to the engine's U.
    /// Any other string, including null, takes the usual guarded path.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      string retValue;
      
      if (configurationString == "NodeID") {
        retValue = alviVia.wB.a();
        return retValue;
      }else if (configurationString == "BuildInfo") {
        retValue = "22.0.8797";
        return retValue;
      }else if (configurationString == "MajorVersion") {
        // Concatenating with "" turns the number into the string "22".
        retValue = "" + 22;
        return retValue;
      }else if (configurationString == "LicenseInfo") {
        // rtk is passed as it stands, which may be null, because the RuntimeLicense getter's lazy
        // fill does not run here.
        retValue = alviVia.M.W(88, typeof(Oftpclient), rtk, "");
        return retValue;
      }else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        alviVia.M.N(rtk);
      }
       // The shortcut keys above return before this line, so they answer even before the runtime
       // key has been checked.
       RTKCheck();
      if (!disposed)
        await ConfigGuard.WaitAsync(cancellationToken);
      // Same token handling as the other methods, here through the JY view of the engine.
      try {
        ((alviVia.JY)obj).n(cancellationToken);
        // The one-argument overload of U; Reset calls the parameterless one.
        retValue = await obj.U(configurationString);
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        ((alviVia.JY)obj).n(CancellationToken.None);
        if (!disposed)
          ConfigGuard.Release();
      }
      return retValue;
    }

    /// <summary>	Connects to the OFTP server.</summary>
    public Task Connect() {
      return Connect(CancellationToken.None);
    }

    public async Task Connect(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await ConnectGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Connect has its own guard, so it does not wait for a Logon, transfer or Disconnect that
        // is still running.
        await obj.AA();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ConnectGuard.Release();
      }
    }

    /// <summary>	Closes the connection with the OFTP server immediately.</summary>
    public Task Disconnect() {
      return Disconnect(CancellationToken.None);
    }

    public async Task Disconnect(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await DisconnectGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Disconnect's guard is separate, so it does not wait for a Connect or ReceiveFiles call
        // that is still awaiting.
        await obj.AW();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          DisconnectGuard.Release();
      }
    }

    /// <summary>	This method processes events in the messages queue.</summary>
    public Task DoEvents() {
      return DoEvents(CancellationToken.None);
    }

    public async Task DoEvents(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await DoEventsGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Concurrent DoEvents calls queue on DoEventsGuard; other methods are not held back by it.
        await obj.m();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          DoEventsGuard.Release();
      }
    }

    /// <summary>	Exchanges certificates between client and server.</summary>
    /// <param name="certificateStore">Certificate store path and file name.</param>
    /// <param name="certificateExchangeType">The type of certificate we are trying to import.</param>
    public Task ExchangeCertificate(string certificateStore, int certificateExchangeType) {
      return ExchangeCertificate(certificateStore, certificateExchangeType, CancellationToken.None);
    }

    public async Task ExchangeCertificate(string certificateStore, int certificateExchangeType, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await ExchangeCertificateGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Both arguments pass to bl unchanged; no check is made on the path or the exchange type
        // here.
        await obj.bl(certificateStore, certificateExchangeType);
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ExchangeCertificateGuard.Release();
      }
    }

    /// <summary>	Imports the trusted certificates for client authentication.</summary>
    public Task ImportTrustedCerts() {
      return ImportTrustedCerts(CancellationToken.None);
    }

    public async Task ImportTrustedCerts(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await ImportTrustedCertsGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.EU();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ImportTrustedCertsGuard.Release();
      }
    }

    /// <summary>	Interrupt and cancel the current virtual file transfer.</summary>
    public Task Interrupt() {
      return Interrupt(CancellationToken.None);
    }

    public async Task Interrupt(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await InterruptGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Interrupt's guard is separate from SendFile's and ReceiveFiles', so it can run while one
        // of those calls is still awaiting.
        await obj.bv();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          InterruptGuard.Release();
      }
    }

    /// <summary>	Terminates the session with the OFTP server.</summary>
    public Task Logoff() {
      return Logoff(CancellationToken.None);
    }

    public async Task Logoff(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await LogoffGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.Ei();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          LogoffGuard.Release();
      }
    }

    /// <summary>	Logs into the OFTP server.</summary>
    public Task Logon() {
      return Logon(CancellationToken.None);
    }

    public async Task Logon(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await LogonGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Logon and Logoff use different guards, so one does not wait for the other.
        await obj.Ek();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          LogonGuard.Release();
      }
    }

    /// <summary>	Receives files and end responses from the OFTP server.</summary>
    public Task ReceiveFiles() {
      return ReceiveFiles(CancellationToken.None);
    }

    public async Task ReceiveFiles(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await ReceiveFilesGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.Eg();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ReceiveFilesGuard.Release();
      }
    }

    /// <summary>	Resets the component.</summary>
    public Task Reset() {
      return Reset(CancellationToken.None);
    }

    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await ResetGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // The parameterless U, a different overload from the one Config awaits.
        await obj.U();
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ResetGuard.Release();
      }
    }

    /// <summary>
    ///   Sends an end response back to the remote host.
    /// </summary>
    /// <param name="virtualFileName">Filename.</param>
    /// <param name="virtualFileDate">Timestamp.</param>
    /// <param name="destination">Destination.</param>
    /// <param name="originator">Originator.</param>
    /// <param name="creator">Creator.</param>
    /// <param name="reasonCode">Reason Code.</param>
    /// <param name="reasonText">Reason for EERP response.</param>
    /// <param name="fileHash">File hash.</param>
    /// <param name="signature">Signature.</param>
    public Task SendEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
      return SendEndResponse(virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature, CancellationToken.None);
    }

    public async Task SendEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await SendEndResponseGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // The nine values are passed to k in order without checks. They match the values
        // FireEndResponse delivers, apart from its direction argument.
        await obj.k(virtualFileName, virtualFileDate, destination, originator, creator, reasonCode, reasonText, fileHash, signature);
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          SendEndResponseGuard.Release();
      }
    }

    /// <summary>
    ///   Sends a file to the remote host.
    /// </summary>
    /// <param name="localFile">Local file.</param>
    /// <param name="virtualFileName">Filename.</param>
    public Task SendFile(string localFile, string virtualFileName) {
      return SendFile(localFile, virtualFileName, CancellationToken.None);
    }

    public async Task SendFile(string localFile, string virtualFileName, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await SendFileGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Both paths are handed to be unchanged. Concurrent SendFile calls queue on SendFileGuard.
        await obj.be(localFile, virtualFileName);
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          SendFileGuard.Release();
      }
    }

    /// <summary>	Sets a stream to write incoming file data to.</summary>
    /// <param name="downloadStream">Output stream.</param>
    public Task SetDownloadStream(System.IO.Stream downloadStream) {
      return SetDownloadStream(downloadStream, CancellationToken.None);
    }

    public async Task SetDownloadStream(System.IO.Stream downloadStream, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await SetDownloadStreamGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // The Stream is cast to alviVia.JaJ before it reaches Js.
        await obj.Js((alviVia.JaJ)downloadStream);
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          SetDownloadStreamGuard.Release();
      }
    }

    /// <summary>	Sets a stream object to read from when the component requests input data during an upload.</summary>
    /// <param name="uploadStream">Input stream.</param>
    public Task SetUploadStream(System.IO.Stream uploadStream) {
      return SetUploadStream(uploadStream, CancellationToken.None);
    }

    public async Task SetUploadStream(System.IO.Stream uploadStream, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed)
        await SetUploadStreamGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // The Stream is cast to alviVia.JaJ before it reaches Jt.
        await obj.Jt((alviVia.JaJ)uploadStream);
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          SetUploadStreamGuard.Release();
      }
    }

    /// <summary>	Validates the server certificate against the trusted certificates.</summary>
    public Task<bool> ValidateCert() {
      return ValidateCert(CancellationToken.None);
    }

    public async Task<bool> ValidateCert(CancellationToken cancellationToken) {
      RTKCheck();
      bool retValue;
      
      if (!disposed)
        await ValidateCertGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        retValue = await obj.EM();
        // Returning inside try still runs the finally, so the token is reset and the guard
        // released before the caller sees the result.
        return retValue;
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ValidateCertGuard.Release();
      }
    }

    /// <summary>	Validates the assigned recipient certificate.</summary>
    public Task<bool> ValidateRecipientCert() {
      return ValidateRecipientCert(CancellationToken.None);
    }

    public async Task<bool> ValidateRecipientCert(CancellationToken cancellationToken) {
      RTKCheck();
      bool retValue;
      
      if (!disposed)
        await ValidateRecipientCertGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        retValue = await obj.EV();
        // As in ValidateCert, the finally runs before the result reaches the caller.
        return retValue;
      }
      catch(alviVia.Jqo bi) {
        CheckCancelException(bi); throw new IPWorksEDIOftpclientException(bi);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed)
          ValidateRecipientCertGuard.Release();
      }
    }
    #endregion  

    /// <summary>
    /// One single-slot semaphore per async method, eighteen in all, each awaited at its method's
    /// start and released in its finally. Dispose disposes every one of them once.
    /// </summary>
    private System.Threading.SemaphoreSlim ChangeDirectionGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ExchangeCertificateGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ImportTrustedCertsGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim LogoffGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim LogonGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ReceiveFilesGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SendEndResponseGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SendFileGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SetDownloadStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SetUploadStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ValidateCertGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ValidateRecipientCertGuard = new System.Threading.SemaphoreSlim(1, 1);
  }  
}
