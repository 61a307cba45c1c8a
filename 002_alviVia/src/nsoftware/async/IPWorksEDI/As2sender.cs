/*
 * Exposes an AS2 sending engine as a designer-friendly component with properties, events and
 * awaitable methods, and does none of the AS2 work itself. Every property and method forwards to
 * one AsyncAs2SenderEngine held in obj. The constructor seeds that engine with defaults and then
 * chooses one of four license paths. Each async method first runs RTKCheck, then takes its own
 * one-slot semaphore and hands its cancellation token to the engine. It awaits the engine call,
 * then clears the engine token and releases the semaphore. The Fire methods raise the events
 * either directly or through the InvokeThrough context, and route handler failures back into the
 * engine.
 */
namespace nsoftware.async.IPWorksEDI {
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Threading;
  using System.Drawing.Design;
  using System.Security.Permissions;
  using alviVia;

  /// <summary>
  ///   The As2sender component sends files over the Internet using the AS2 protocol.
  /// </summary>
  /// <remarks>
  ///   The As2sender component allows the application to easily send files over the Internet using the AS2 protocol.
  ///   EndTransfer is fired when the transfer is complete.
  ///   The EDIData property contains the data to be sent as an AS2 message.
  /// </remarks>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(As2senderExtraValues))]
  public class As2sender : System.ComponentModel.Component, alviVia.Jdx, alviVia.ae {
    /// <summary>
    /// Chains to the parameterless constructor first, so the engine already exists when obj.YA
    /// receives the context. A null uiContext only skips that call; the component is otherwise
    /// built the same way.
    /// </summary>
    public As2sender(object uiContext) : this() {
      if (uiContext != null) {
        obj.YA(uiContext);
      }
    }

    #region Constructors and Destructors

    /// <summary>
    /// Passes a null container and a null runtime key, so nothing is registered with a container
    /// and the license branch is picked by the later tests in the main constructor.
    /// </summary>
    public As2sender()
      : this((IContainer)null, null) {
    }

    #region Method Guards
    /// <summary>
    /// Each public async method owns one semaphore with an initial and maximum count of 1. Two
    /// overlapping calls to the same method therefore run one after the other, while calls to
    /// different methods never wait on each other's guard.
    /// </summary>
    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Interrupt has its own guard, separate from PostGuard, so an Interrupt started while a Post
    /// is still being awaited does not queue behind that Post.
    /// </summary>
    private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Post and Restart use separate guards, so a Restart is not serialized against a Post that is
    /// still in progress.
    /// </summary>
    private SemaphoreSlim PostGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim ReadAsyncReceiptGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim RestartGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim SendCEMRequestGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim SendCEMResponseGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim SetRequestHeaderGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim SetTPInfoGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Every guard here is disposed only once, inside Dispose under the disposed flag, and the
    /// methods stop waiting on or releasing them once that flag is set.
    /// </summary>
    private SemaphoreSlim VerifyReceiptGuard = new SemaphoreSlim(1, 1);

    #endregion

    #region Member Fields

    /// <summary>
    /// The single engine every property, event argument and method goes through. It is created in
    /// the main constructor with this component and syncObj, and disposed in MyDispose.
    /// </summary>
    private AsyncAs2SenderEngine obj;
    /// <summary>
    /// Lock object created before the engine because the engine constructor receives it.
    /// InvokeEvent also locks it and passes it to alviVia.Jq.I while waiting for a marshalled
    /// handler.
    /// </summary>
    private Object syncObj;
    /// <summary>
    /// Set only on the last license branch of the main constructor, where LicenseManager.Validate
    /// returns a License. The other branches leave it null, and MyDispose disposes it when present.
    /// </summary>
    private License lob;

    /// <summary>
    /// The same static object must be given to LockContext and UnlockContext. The pairing in the
    /// constructor's finally block relies on this single shared key.
    /// </summary>
    private static readonly Object licenseManagerLock = new Object();
    private static Object httpCtx = null;

    /// <summary>
    /// Returns httpCtx when it is set, otherwise the value from GetHttpContextBase. Any exception
    /// while getting it yields null, which makes the constructor skip the branch that swaps in a
    /// temporary license context.
    /// </summary>
    private static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }

    private static Object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks the InnerException chain from e outward-in and rethrows the first
    /// TaskCanceledException it finds, so callers see a plain cancellation instead of the wrapped
    /// engine error. For example, a Jqo whose InnerException is a TaskCanceledException makes this
    /// method throw that inner exception. If no link in the chain is a cancellation, it returns and
    /// the caller goes on to wrap e.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }

      return;
    }

    #endregion

    /// <summary>
    /// Registers with the given container but passes no runtime key, so licensing falls through to
    /// the later branches.
    /// </summary>
    public As2sender(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Supplies a runtime key without a container. A non-null key selects the RTKCheck branch
    /// unless alviVia.JY.F() returns true first.
    /// </summary>
    public As2sender(string rtk) : this(null, rtk) {
    }

    /// <summary>
    /// The order matters here. The component joins the container, syncObj is created before the
    /// engine that needs it, the engine defaults are applied, and only then is the license branch
    /// run. A Jqo thrown while applying defaults is swallowed, so construction goes on with
    /// whatever settings were already accepted.
    /// </summary>
    public As2sender(System.ComponentModel.IContainer container, string rtk) {
      if (container != null)
        container.Add(this);

      try {
        syncObj = new Object();
        obj = new AsyncAs2SenderEngine(this, syncObj);
        obj.E("IPWorksEDI");
        ((alviVia.JY)obj).C("8797");
        // The setters below are the same engine members the public properties use, so they also
        // set the property defaults. B and Y back AS2From and AS2To, o backs CompressionFormat
        // (0), and L backs EncryptionAlgorithm ("3DES"). YY backs MDNOptions, YG backs
        // SignatureAlgorithm ("sha-256"), cv backs Timeout (60), Ye and Yk back UseOAEP and UsePSS
        // (false), and py backs UserAgent.
        obj.B("");
        obj.Y("");
        obj.F("");
        obj.o(0);
        obj.L("3DES");
        obj.Yc("");
        obj.R("");
        obj.YB("");
        obj.YY("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
        obj.Yp("");
        obj.Yx("");
        obj.YR("");
        obj.YG("sha-256");
        obj.Da(0);
        obj.YL("");
        obj.cv(60);
        obj.gF("");
        obj.Ye(false);
        obj.Yk(false);
        obj.py("IPWorks EDI AS2Sender Component - www.nsoftware.example");
      }
      catch (Jqo) {
      }

      // The first test that succeeds picks the branch. If alviVia.JY.F() is true, rtk_pass is set
      // and RTKCheck never calls the key check. Otherwise a supplied rtk is stored and checked at
      // once. Otherwise, with an HTTP context in runtime mode, validation runs under a temporary
      // context. Otherwise standard validation runs and its License is kept in lob.
      if (alviVia.JY.F()) {
        rtk_pass = true;
      }
      else if (rtk != null) {
        // The key is stored before RTKCheck runs because RTKCheck reads this.rtk. An exception
        // from the check propagates out of the constructor.
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes the context swap across all instances. The
        // previous context is captured first and restored in finally after the lock key is
        // released, so a failing Validate cannot leave the process-wide context replaced.
        // Exceptions from Validate in this branch are discarded, and lob stays null.
        lock (typeof(LicenseManager)) {
          LicenseContext prevCtx = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new alviVia.e();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(As2sender), this);
          }
          catch (Exception) {
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prevCtx;
          }
        }
      }
      else {
        // LicenseManager.Validate throws a LicenseException when no valid license is found, so on
        // this branch a failed validation makes the constructor itself throw.
        lob = LicenseManager.Validate(typeof(As2sender), this);
      }
    }

    #endregion

    [Editor("nsoftware.async.IPWorksEDI.AboutAs2senderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
    [ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // Returns a fixed text no matter what was assigned. The empty setter lets designers write
      // the property back without any effect.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set {  }
    }

    #region Runtime License
    private bool disposed = false;
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable (false)]
    [Category("AS2Sender")]
    [DefaultValue("")]
    public string RuntimeLicense {
      // A non-empty cached key is returned directly. Otherwise the value from alviVia.M.G is
      // cached in rtk, and any exception there is swallowed. A null result is reported as "" so
      // callers never receive null.
      get {
        if (this.rtk != null && this.rtk.Length > 0) return this.rtk; else {
          try {
            {
              int i = 0;
              this.rtk = alviVia.M.G(91, typeof(As2sender), ref i);
               }
          }
          catch (Exception) {
          }
          return this.rtk == null ? "" : this.rtk;
        }
      }
      // Null or empty values are ignored and keep the current key. The value "-" clears it: the
      // first test stores "-", and the second replaces it with null. After that, the getter tries
      // to obtain a key again on its next read.
      set {
        if (value != null && value.Length > 0) this.rtk = value;
        if (value == "-") this.rtk = null;
      }
    }
    /// <summary>
    /// Runtime key used by RTKCheck, by the LicenseInfo query in Config and by the
    /// UseFIPSCompliantAPI handling. It may stay null.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, it stays true for the component's lifetime, so the key check in RTKCheck runs at
    /// most once after it succeeds.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Runs the key check once. rtk_pass then stays true, and it is also set up front when
    /// alviVia.JY.F() returns true.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        // The flag is set only after this call returns. If the call throws, rtk_pass stays false,
        // and the exception surfaces from whichever public method called RTKCheck. The next call
        // then runs the check again.
        alviVia.M.k(91, typeof(As2sender), rtk);
        rtk_pass = true;
      }
    }
    #endregion

    #region IDisposable Implementation

    /// <summary>
    /// The License is disposed and set to null, so a second disposal does not touch it again. The
    /// engine is disposed when obj is non-null.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// MyDispose runs on every call. The guards are disposed only on the first call because of the
    /// disposed flag. base.Dispose sits in finally, so the Component base still runs even if
    /// disposing the engine or a semaphore throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();

        if (!disposed) {
          // The flag is set before the semaphores are disposed. The async methods test it both
          // before WaitAsync and before Release, so after disposal they go straight to the engine
          // call without touching a disposed semaphore.
          disposed = true;
          ConfigGuard.Dispose();
        DoEventsGuard.Dispose();
        InterruptGuard.Dispose();
        PostGuard.Dispose();
        ReadAsyncReceiptGuard.Dispose();
        ResetGuard.Dispose();
        RestartGuard.Dispose();
        SendCEMRequestGuard.Dispose();
        SendCEMResponseGuard.Dispose();
        SetRequestHeaderGuard.Dispose();
        SetTPInfoGuard.Dispose();
        VerifyReceiptGuard.Dispose();

        }
      }
      finally {
        base.Dispose(disposing);
        }
    }

    #endregion

    #region Events

    #region OnConnected

    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event EventHandler<As2senderConnectedEventArgs> OnConnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        As2senderConnectedEventArgs e = new As2senderConnectedEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // The non-short-circuit & evaluates both sides, but marshalling happens only when
          // invoker is set and differs from the current context. With invoker null, or already on
          // that context, the handler runs inline on the calling thread.
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnConnected, e);
          }
          else {
            OnConnected(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnDisconnected

    [Description("This event is fired when a connection is closed.")]
    public event EventHandler<As2senderDisconnectedEventArgs> OnDisconnected;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        As2senderDisconnectedEventArgs e = new As2senderDisconnectedEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnDisconnected, e);
          }
          else {
            OnDisconnected(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnEndTransfer

    [Description("This event is fired when a document finishes transferring.")]
    public event EventHandler<As2senderEndTransferEventArgs> OnEndTransfer;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (OnEndTransfer != null) {
        As2senderEndTransferEventArgs e = new As2senderEndTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Direction = direction;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          }
          else {
            OnEndTransfer(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnError

    [Description("Information about errors during data delivery.")]
    public event EventHandler<As2senderErrorEventArgs> OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        As2senderErrorEventArgs e = new As2senderErrorEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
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
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnHeader

    [Description("This event is fired every time a header line comes in.")]
    public event EventHandler<As2senderHeaderEventArgs> OnHeader;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      if (OnHeader != null) {
        As2senderHeaderEventArgs e = new As2senderHeaderEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Field = field;
        e._Value = value;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnHeader, e);
          }
          else {
            OnHeader(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnLog

    [Description("Fired with log information while processing a message.")]
    public event EventHandler<As2senderLogEventArgs> OnLog;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string logType, byte[] logMessage) {
      if (OnLog != null) {
        As2senderLogEventArgs e = new As2senderLogEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._LogType = logType;
        e._LogMessageB = logMessage;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          }
          else {
            OnLog(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnSetCookie

    [Description("This event is fired for every cookie set by the server.")]
    public event EventHandler<As2senderSetCookieEventArgs> OnSetCookie;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
      if (OnSetCookie != null) {
        As2senderSetCookieEventArgs e = new As2senderSetCookieEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Name = name;
        e._Value = value;
        e._Expires = expires;
        e._Domain = domain;
        e._Path = path;
        e._Secure = secure;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSetCookie, e);
          }
          else {
            OnSetCookie(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnSignerCertInfo

    [Description("This event is fired during verification of the signed message.")]
    public event EventHandler<As2senderSignerCertInfoEventArgs> OnSignerCertInfo;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
      if (OnSignerCertInfo != null) {
        As2senderSignerCertInfoEventArgs e = new As2senderSignerCertInfoEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Issuer = issuer;
        e._SerialNumber = serialNumber;
        e._SubjectKeyIdentifier = subjectKeyIdentifier;
        e._CertEncodedB = certEncoded;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSignerCertInfo, e);
          }
          else {
            OnSignerCertInfo(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnSSLServerAuthentication

    [Description("Fired after the server presents its certificate to the client.")]
    public event EventHandler<As2senderSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        As2senderSSLServerAuthenticationEventArgs e = new As2senderSSLServerAuthenticationEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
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
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
        // Runs outside the try block, so the write-back happens on both the success path and the
        // error-report path.
        accept[0] = e._Accept;
      }    }

    #endregion

    #region OnSSLStatus

    [Description("Shows the progress of the secure connection.")]
    public event EventHandler<As2senderSSLStatusEventArgs> OnSSLStatus;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        As2senderSSLStatusEventArgs e = new As2senderSSLStatusEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Message = message;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          }
          else {
            OnSSLStatus(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnStartTransfer

    [Description("This event is fired when a document starts transferring (after the headers).")]
    public event EventHandler<As2senderStartTransferEventArgs> OnStartTransfer;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (OnStartTransfer != null) {
        As2senderStartTransferEventArgs e = new As2senderStartTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Direction = direction;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          }
          else {
            OnStartTransfer(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    #region OnTransfer

    [Description("This event is fired while a document transfers (delivers document).")]
    public event EventHandler<As2senderTransferEventArgs> OnTransfer;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (OnTransfer != null) {
        As2senderTransferEventArgs e = new As2senderTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          }
          else {
            OnTransfer(this, e);
          }
        }
        catch (Exception ex) {
          alviVia.Jqo jqo1 = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(jqo1);
          obj.N(jqo1);
        }
      }    }

    #endregion

    /// <summary>
    /// Raises OnError directly on the calling thread, even when InvokeThrough is set, and does not
    /// set Charset on the arguments. The error code and description come from ce.n() and ce.S(). No
    /// try block surrounds it, so an exception from an Error handler escapes the catch block of the
    /// Fire method that called it.
    /// </summary>
    private void ReportEventError(alviVia.Jqo ce) {
      if (OnError != null) {
        As2senderErrorEventArgs e = new As2senderErrorEventArgs();
        e._ErrorCode = ce.n();
        e._Description = ce.S();
        OnError(this,e);
      }
    }

    #endregion

    /// <summary>Provides a SynchronizationContext instance used for thread synchronization.</summary>
    [BrowsableAttribute(true), DefaultValueAttribute(null), DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      // With null, the default, every handler runs on whatever thread raises the event. Any other
      // context makes the Fire methods post handlers to it and wait for them.
      get { return invoker; }
      set { invoker = value; }
    }

    private SynchronizationContext invoker;

    /// <summary>
    /// Posts the handler to invoker and blocks the calling thread until the posted delegate
    /// finishes, so a Fire method returns only after the handlers ran. This also lets in/out values
    /// such as the SSL acceptance flag be read back after dispatch.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
      lock(syncObj) {
        bool finished = false;
        Exception handlerError = null;
        // The delegate runs on the invoker's thread, so an exception from the handler is kept
        // and rethrown after the wait, into the catch block in the Fire method that called this.
        invoker.Post(delegate {
          try {
            // DynamicInvoke calls every subscriber of the multicast delegate with (this, args).
            // The first subscriber that throws stops the rest, and its exception arrives wrapped
            // in a TargetInvocationException, which is unwrapped on the next line.
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            // Set in finally so the waiting loop ends whether the handler returned or threw.
            // Without it, a throwing handler would leave the caller waiting forever.
            finished = true;
          }
        }, null);
        // Polls the captured flag, which the invoker's thread writes, by calling alviVia.Jq.I with
        // syncObj and 10 on each pass until the posted delegate has finished.
        while(!finished)
          alviVia.Jq.I(syncObj, 10);
        if (handlerError != null) throw handlerError;
      }
    }

/// <summary>
/// Gets or sets an object that can be used to synchronize access to this component.
/// </summary>
/// <remarks>
/// This property allows you to specify an object that can be used to synchronize access to the component.
/// </remarks>
    [Browsable(false)]
    [DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot{
      // Both directions go through the engine. The value read may come from a different engine
      // member than the one written, so reading back returns what the engine reports.
      get { return ((alviVia.JY)obj).k(); }
      set { obj.T(value); }
    }

    /// <summary>The AS2 Identifier of the sending system.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The AS2 Identifier of the sending system.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string AS2From {
      // Every property accessor follows this shape. It forwards straight to an engine member and
      // rethrows a Jqo as the As2sender exception type wrapping it, while any other exception type
      // passes through unchanged.
      get {
        try {
          return obj.j();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.B(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The AS2 Identifier of the receiving system.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The AS2 Identifier of the receiving system.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string AS2To {
      get {
        try {
          // Backed by obj.w for reading and obj.Y for writing. The constructor sets the value to
          // an empty string through the same setter.
          return obj.w();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Y(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The version of AS2 being used.</summary>
    [Browsable(true)]
    [DefaultValue("1.2")]
    [ReadOnly(true)]
    [DescriptionAttribute("The version of AS2 being used.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string AS2Version {
      get {
        try {
          // Has no setter, so the value always comes from the engine. The DefaultValue attribute
          // only affects designer display.
          return obj.L();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>Path to a directory to store data used in verifying AsyncMDNs.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("Path to a directory to store data used in verifying AsyncMDNs.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string AsyncMDNInfoDir {
      get {
        try {
          // Read through obj.S and written through obj.F. The constructor seeds an empty string
          // through the same setter.
          return obj.S();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.F(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>Collection of files attached to the current message.</summary>
    [Browsable(false)]
    [DescriptionAttribute("Collection of files attached to the current message.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public EDIAttachmentList Attachments {
      get {
        try {
          // Each read builds a new EDIAttachmentList over the engine's collection from obj.wT(),
          // so two reads give different wrapper objects even when the underlying list is the same.
          return new EDIAttachmentList(obj.wT(), false);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>A collection of Certificate Exchange Messaging (CEM) details.</summary>
    [Browsable(false)]
    [DescriptionAttribute("A collection of Certificate Exchange Messaging (CEM) details.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CEMDetailList CEMDetails {
      get {
        try {
          // Like Attachments, each read wraps the engine's collection in a fresh CEMDetailList. A
          // Jqo thrown while fetching it is converted to the component exception.
          return new CEMDetailList(obj.wI(), false);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The compression format (if any) to use.</summary>
    [Browsable(true)]
    [DefaultValue(As2senderCompressionFormats.cfNone)]
    [DescriptionAttribute("The compression format (if any) to use.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public As2senderCompressionFormats CompressionFormat {
      get {
        try {
          // Stored in the engine as an int. An engine value outside the enum is cast without a
          // check and returns an undefined enum value rather than failing.
          return (As2senderCompressionFormats) obj.n();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          // The enum is passed as its underlying int, and the constructor's obj.o(0) gives the
          // starting value.
          obj.o((int) value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>This property includes a collection of cookies.</summary>
    [Browsable(false)]
    [DescriptionAttribute("This property includes a collection of cookies.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public HTTPCookieList Cookies {
      get {
        try {
          // Returns a new HTTPCookieList wrapper on every read, built from obj.cu().
          return new HTTPCookieList(obj.cu(), false);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The EDI or other data to be sent.</summary>
    [Browsable(false)]
    [DescriptionAttribute("The EDI or other data to be sent.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public EDIData EDIData {
      get {
        try {
          alviVia.Jex val = obj.k();
          // A null engine object yields null instead of an empty wrapper. Otherwise a new EDIData
          // wraps the engine object on each read.
          return val == null ? null : new EDIData(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          // Assigning null passes a typed null to obj.k. Otherwise the engine receives the object
          // unwrapped from the EDIData wrapper.
          obj.k(value != null ? value.Unwrap() : (alviVia.Jex)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }
    /// <summary>
    /// Determines whether the EDIData should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeEDIData() {
      // Designers call ShouldSerialize methods to decide whether to persist a property. This one
      // reads EDIData through its getter, so an engine error here surfaces as the component
      // exception.
      return this.EDIData != null;
    }

    /// <summary>The algorithm used to encrypt the EDI data.</summary>
    [Browsable(true)]
    [DefaultValue("3DES")]
    [DescriptionAttribute("The algorithm used to encrypt the EDI data.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string EncryptionAlgorithm {
      get {
        try {
          // The constructor seeds "3DES" through obj.L, the same member the setter uses, so the
          // starting value matches the DefaultValue attribute.
          return obj.X();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.L(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The Etag of the file being sent.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The Etag of the file being sent.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Etag {
      get {
        try {
          // Read through obj.wM and written through obj.Yc. The constructor clears it to an empty
          // string.
          return obj.wM();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Yc(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>A set of properties related to firewall access.</summary>
    [Browsable(true)]
    [DescriptionAttribute("A set of properties related to firewall access.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          alviVia.hP val = obj.tE();
          // Like EDIData, a null engine object gives null, and any other value is rewrapped in a
          // new Firewall on each read.
          return val == null ? null : new Firewall(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          // Null is forwarded as a typed null, so clearing is left to obj.DK.
          obj.DK(value != null ? value.Unwrap() : (alviVia.hP)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }
    /// <summary>
    /// Determines whether the Firewall should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeFirewall() {
      // Returns true whenever the engine holds any Firewall object, so designers persist it even
      // when its contents are unchanged.
      return this.Firewall != null;
    }

    /// <summary>The email address of the HTTP agent (optional).</summary>
    [Browsable(false)]
    [DefaultValue("")]
    [DescriptionAttribute("The email address of the HTTP agent (optional).")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string From {
      get {
        try {
          // Hidden from the designer and not serialized. The value goes straight between obj.KT
          // and obj.Ks.
          return obj.KT();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Ks(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LocalHost {
      get {
        try {
          // Marked hidden for serialization, so a designer never stores a local interface in
          // generated code.
          return obj.AQ();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.bK(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The path to a directory for logging.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The path to a directory for logging.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LogDirectory {
      get {
        try {
          // Seeded empty through obj.R in the constructor, the same member the setter uses.
          return obj.E();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.R(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The log file written.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [DescriptionAttribute("The log file written.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string LogFile {
      get {
        try {
          // Read-only. The value comes from obj.M and cannot be set here.
          return obj.M();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>A URL indicating how the receipt is to be delivered.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("A URL indicating how the receipt is to be delivered.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string MDNDeliveryOption {
      get {
        try {
          // Read through obj.F and written through obj.YB. This is a different engine member from
          // the obj.F(string) overload that backs AsyncMDNInfoDir.
          return obj.F();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YB(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>Used to indicate the options requested for the MDN receipt.</summary>
    [Browsable(true)]
    [DefaultValue("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256")]
    [DescriptionAttribute("Used to indicate the options requested for the MDN receipt.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string MDNOptions {
      get {
        try {
          // The constructor seeds the long receipt-options string through obj.YY, so the starting
          // value matches the DefaultValue attribute.
          return obj.z();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YY(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The MDN receipt returned from the server.</summary>
    [Browsable(true)]
    [DescriptionAttribute("The MDN receipt returned from the server.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public MDNReceipt MDNReceipt {
      get {
        try {
          alviVia.JBu val = obj.wd();
          // A new MDNReceipt wrapper is created on each read. Comparing two reads by reference
          // never shows them as the same object.
          return val == null ? null : new MDNReceipt(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          // The setter allows a receipt object to be assigned back into the engine, and null is
          // forwarded as a typed null.
          obj.YW(value != null ? value.Unwrap() : (alviVia.JBu)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }
    /// <summary>
    /// Determines whether the MDNReceipt should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeMDNReceipt() {
      // Any non-null receipt counts as worth persisting for the designer.
      return this.MDNReceipt != null;
    }

    /// <summary>Used to indicate that a message disposition notification is requested.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("Used to indicate that a message disposition notification is requested.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string MDNTo {
      get {
        try {
          // Seeded empty through obj.Yp in the constructor.
          return obj.wj();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Yp(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The Id of the message.</summary>
    [Browsable(false)]
    [DefaultValue("")]
    [DescriptionAttribute("The Id of the message.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string MessageId {
      get {
        try {
          // Not seeded by the constructor, unlike most string properties here, so its starting
          // value is whatever the engine reports.
          return obj.ys();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YD(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The Message Integrity Check(s) (one-way hash) of the outgoing message.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The Message Integrity Check(s) (one-way hash) of the outgoing message.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string OriginalContentMIC {
      get {
        try {
          // Seeded empty through obj.Yx in the constructor. The setter lets a caller supply the
          // value rather than only read it.
          return obj.ww();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Yx(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>This property includes a set of properties related to proxy access.</summary>
    [Browsable(true)]
    [DescriptionAttribute("This property includes a set of properties related to proxy access.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Proxy Proxy {
      get {
        try {
          // A null engine object gives null. Otherwise a new Proxy wraps it on each read.
          alviVia.uK val = obj.sK();
          return val == null ? null : new Proxy(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.gw(value != null ? value.Unwrap() : (alviVia.uK)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }
    /// <summary>
    /// Determines whether the Proxy should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeProxy() {
      // Returns true whenever the engine holds any Proxy object.
      return this.Proxy != null;
    }

    /// <summary>The public key certificate for the MDN receipt signature.</summary>
    [Browsable(true)]
    [DescriptionAttribute("The public key certificate for the MDN receipt signature.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
    public Certificate ReceiptSignerCert {
      get {
        try {
          // Four certificate properties follow this shape. A null engine object gives null,
          // otherwise a new Certificate wraps it, and the setter forwards the unwrapped object or
          // a typed null.
          alviVia.No val = obj.wL();
          return val == null ? null : new Certificate(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Yo(value != null ? value.Unwrap() : (alviVia.No)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    ///   Determines whether the ReceiptSignerCert should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeReceiptSignerCert() {
      // Persists the receipt signer certificate whenever one is set.
      return this.ReceiptSignerCert != null;
    }

    /// <summary>The public key certificates of the recipients for this message.</summary>
    [Browsable(false)]
    [DescriptionAttribute("The public key certificates of the recipients for this message.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList RecipientCerts {
      get {
        try {
          // Returns a new CertificateList over obj.wc() on every read. There is no setter, so
          // recipients are changed only through the returned list.
          return new CertificateList(obj.wc(), false);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The directory to log cached files when using AS2 restart functionality.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The directory to log cached files when using AS2 restart functionality.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RestartDirectory {
      get {
        try {
          // Seeded empty through obj.YR in the constructor.
          return obj.wv();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YR(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>Contains the certificate to use when signing messages.</summary>
    [Browsable(true)]
    [DescriptionAttribute("Contains the certificate to use when signing messages.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
    public Certificate RolloverSigningCert {
      get {
        try {
          // Read from obj.wb and written through obj.YJ. These are separate engine members from
          // the ones behind SigningCert, even though both carry the same summary text.
          alviVia.No val = obj.wb();
          return val == null ? null : new Certificate(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YJ(value != null ? value.Unwrap() : (alviVia.No)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    ///   Determines whether the RolloverSigningCert should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeRolloverSigningCert() {
      return this.RolloverSigningCert != null;
    }

    /// <summary>Signature algorithm to be used in outgoing messages.</summary>
    [Browsable(true)]
    [DefaultValue("sha-256")]
    [DescriptionAttribute("Signature algorithm to be used in outgoing messages.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string SignatureAlgorithm {
      get {
        try {
          // The constructor seeds "sha-256" through obj.YG, matching the DefaultValue attribute.
          return obj.wn();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YG(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>Contains the certificate to use when signing messages.</summary>
    [Browsable(true)]
    [DescriptionAttribute("Contains the certificate to use when signing messages.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
    public Certificate SigningCert {
      get {
        try {
          // Read from obj.wk and written through obj.YU.
          alviVia.No val = obj.wk();
          return val == null ? null : new Certificate(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YU(value != null ? value.Unwrap() : (alviVia.No)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    ///   Determines whether the SigningCert should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSigningCert() {
      return this.SigningCert != null;
    }

    /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
    [Browsable(true)]
    [DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          // Read from obj.bZ and written through obj.bb.
          alviVia.No val = obj.bZ();
          return val == null ? null : new Certificate(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.bb(value != null ? value.Unwrap() : (alviVia.No)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    ///   Determines whether the SSLAcceptServerCert should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSSLAcceptServerCert() {
      return this.SSLAcceptServerCert != null;
    }

    /// <summary>The certificate to be used during SSL negotiation.</summary>
    [Browsable(true)]
    [DescriptionAttribute("The certificate to be used during SSL negotiation.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", typeof(UITypeEditor))]
    public Certificate SSLCert {
      get {
        try {
          // Read from obj.As and written through obj.bA.
          alviVia.No val = obj.As();
          return val == null ? null : new Certificate(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.bA(value != null ? value.Unwrap() : (alviVia.No)null);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>
    ///   Determines whether the SSLCert should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSSLCert() {
      return this.SSLCert != null;
    }

    /// <summary>This specifies the SSL/TLS implementation to use.</summary>
    [Browsable(true)]
    [DefaultValue(As2senderSSLProviders.sslpAutomatic)]
    [DescriptionAttribute("This specifies the SSL/TLS implementation to use.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public As2senderSSLProviders SSLProvider {
      get {
        try {
          // Same int round-trip as CompressionFormat. The constructor's obj.Da(0) sets the
          // starting value.
          return (As2senderSSLProviders) obj.Fz();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Da((int) value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The server certificate for the last established connection.</summary>
    [Browsable(true)]
    [DescriptionAttribute("The server certificate for the last established connection.")]
    [Category("AS2Sender")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only, with no setter, and fetched from obj.Ab on each read.
          alviVia.No val = obj.Ab();
          return val == null ? null : new Certificate(val);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }/// <summary>
    ///   Determines whether the SSLServerCert should be persisted at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSSLServerCert() {
      // Always returns false, so designers never persist this read-only certificate.
      return false;
    }

    /// <summary>The subject of the message.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The subject of the message.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Subject {
      get {
        try {
          // Seeded empty through obj.YL in the constructor.
          return obj.wX();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.YL(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>A timeout for the component.</summary>
    [Browsable(true)]
    [DefaultValue(60)]
    [DescriptionAttribute("A timeout for the component.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          // Read through a cast to alviVia.Md and its k member, but written through obj.cv. The
          // constructor's obj.cv(60) gives the starting value.
          return ((alviVia.Md)obj).k();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.cv(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>The URL to which the request is made.</summary>
    [Browsable(true)]
    [DefaultValue("")]
    [DescriptionAttribute("The URL to which the request is made.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string URL {
      get {
        try {
          // Seeded empty through obj.gF in the constructor.
          return obj.sh();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.gF(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>This property specifies whether or not to use Optimal Asymmetric Encryption Padding (OAEP).</summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [DescriptionAttribute("This property specifies whether or not to use Optimal Asymmetric Encryption Padding (OAEP).")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool UseOAEP {
      get {
        try {
          // Read through obj.wU and written through obj.Ye. The constructor seeds false.
          return obj.wU();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Ye(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>This property specifies whether or not RSA-PSS will be used during signing and verification.</summary>
    [Browsable(true)]
    [DefaultValue(false)]
    [DescriptionAttribute("This property specifies whether or not RSA-PSS will be used during signing and verification.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool UsePSS {
      get {
        try {
          // Read through obj.wh and written through obj.Yk. The constructor seeds false.
          return obj.wh();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.Yk(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }

    /// <summary>Information about the user agent.</summary>
    [Browsable(true)]
    [DefaultValue("IPWorks EDI AS2Sender Component - www.nsoftware.example")]
    [DescriptionAttribute("Information about the user agent.")]
    [Category("AS2Sender")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string UserAgent {
      get {
        try {
          // The constructor seeds the default agent text through obj.py, the member this setter
          // also calls.
          return obj.sT();
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
      set {
        try {
          obj.py(value);
        }
        catch (Jqo e) {
          throw new IPWorksEDIAs2senderException(e);
        }
      }
    }


    /// <summary>
    ///   Sets or retrieves a configuration setting.
    /// </summary>
    /// <remarks>
    ///   Config is a generic mechanism for setting special configurations in individual components.
    /// </remarks>
    /// <param name ="configurationString">
    /// <para>The configuration string to be interpreted by the component.</para>
    /// <para><b>   NodeID </b>(read-only) it returns the Node ID associated with your current license.</para>
    /// <para><b>   BuildInfo </b>(read-only) returns the build number for the product.</para>
    /// <para><b>   MajorVersion </b>(read-only) returns the major version of the product.</para>
    /// <para><b>   LicenseInfo </b>(read-only) returns details about the type of license installed.</para>
    /// </param>
    public System.Threading.Tasks.Task<string> Config(string configurationString) {
      // Passes CancellationToken.None, so the guard wait and the engine call cannot be canceled
      // from this overload.
      return Config(configurationString, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      // Exact, case-sensitive matches for these four keys return early, without RTKCheck, without
      // the guard and without the engine. For example, "BuildInfo" returns the fixed build text
      // here, while "buildinfo" falls through to obj.U.
      if (configurationString == "NodeID") {
        return alviVia.wB.a();
      }
      if (configurationString == "BuildInfo") {
        return "22.0.8797";
      }
      if (configurationString == "MajorVersion") {
        return "22";
      }
      if (configurationString == "LicenseInfo") {
        return alviVia.M.W(91, typeof(As2sender), rtk, "");
      }
      // Matches the setting name case-insensitively after leading whitespace, but only when an '='
      // appears past the first character. For example, "  usefipscompliantapi=true" triggers
      // alviVia.M.N(rtk), while a bare "UseFIPSCompliantAPI" does not. In both cases execution
      // continues and the string still reaches the engine.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        alviVia.M.N(rtk);
      }
      RTKCheck();
      // Records whether the semaphore was actually acquired. If WaitAsync is canceled, it throws
      // before this is set, and finally does not release a slot that was never taken.
      bool configHeld = false;
      try {
        // Once the component is disposed the guard is skipped, and the call goes to the engine
        // without serialization.
        if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
        ((alviVia.JY)obj).n(cancellationToken);
        // The token is handed to the engine just before this call. finally resets it to None, so a
        // later call does not inherit a token that was already canceled.
        string retVal = await obj.U(configurationString);
        return retVal;
      }
      catch (alviVia.Jqo ex){
        // A cancellation buried inside the engine's Jqo is rethrown as itself. Only errors without
        // one are wrapped in the component exception.
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
        // Skipping Release after disposal avoids touching a semaphore that Dispose may already
        // have released.
        if (!disposed && configHeld) ConfigGuard.Release();
      }
    }

    public System.Threading.Tasks.Task DoEvents() {
      // No token is passed, so a DoEvents call queued behind another DoEvents waits on the guard
      // for as long as that call runs.
      return DoEvents(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool doEventsHeld = false;
      try {
        if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); doEventsHeld = true; }
        obj.n(cancellationToken);
        // Awaits obj.m. Every method below repeats the same token hand-off, guard and error
        // handling with its own semaphore and engine call.
        await obj.m();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && doEventsHeld) DoEventsGuard.Release();
      }
    }

    /// <summary>
    /// Interrupts the current action.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task Interrupt() {
      // Uses CancellationToken.None. Interrupt still waits only on InterruptGuard, never on the
      // guard of the operation being interrupted.
      return Interrupt(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool interruptHeld = false;
      try {
        if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken); interruptHeld = true; }
        // Every method writes the same engine token setting through obj.n and clears it to None
        // when done, so that setting is shared across all calls on this instance.
        obj.n(cancellationToken);
        await obj.bv();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && interruptHeld) InterruptGuard.Release();
      }
    }

    /// <summary>Sends the current request.</summary>
    /// <remarks>
    ///   Once the properties are set to appropriate values, Post is called to submit the request.
    ///
    ///   The data received is pushed out to the consuming application via the Transfer event.  The HTTP headers are
    ///   pushed in the Header event.
    ///
    ///   The EDIData property contains the data to be sent as an AS2 message.
    /// </remarks>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task Post() {
      // Uses CancellationToken.None, so a Post waiting for an earlier Post cannot be abandoned
      // through this overload.
      return Post(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task Post(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool postHeld = false;
      try {
        if (!disposed) { await PostGuard.WaitAsync(cancellationToken); postHeld = true; }
        obj.n(cancellationToken);
        // The property values set beforehand are used by the engine inside obj.Ly. This wrapper
        // only serializes and forwards.
        await obj.Ly();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && postHeld) PostGuard.Release();
      }
    }

    /// <summary>Reads an Async MDN from the server.</summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task ReadAsyncReceipt() {
      // Uses CancellationToken.None.
      return ReadAsyncReceipt(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task ReadAsyncReceipt(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool readAsyncReceiptHeld = false;
      try {
        if (!disposed) { await ReadAsyncReceiptGuard.WaitAsync(cancellationToken); readAsyncReceiptHeld = true; }
        obj.n(cancellationToken);
        // Awaits obj.Lk. A cancellation inside it surfaces as TaskCanceledException, and any other
        // Jqo as the component exception.
        await obj.Lk();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && readAsyncReceiptHeld) ReadAsyncReceiptGuard.Release();
      }
    }

    /// <summary>Resets the component to its initial state.</summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task Reset() {
      // Uses CancellationToken.None.
      return Reset(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool resetHeld = false;
      try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
        obj.n(cancellationToken);
        // Calls the parameterless obj.U. The one-argument obj.U overload is the one Config uses.
        // The wrapper itself changes none of its own fields, such as rtk, invoker or the guards.
        await obj.U();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && resetHeld) ResetGuard.Release();
      }
    }

    /// <summary>Restarts sending an interrupted message.</summary>
    /// <remarks>
    ///   This method uses the files cached in RestartDirectory to resume the transfer.
    /// </remarks>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task Restart() {
      // Uses CancellationToken.None.
      return Restart(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task Restart(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool restartHeld = false;
      try {
        if (!disposed) { await RestartGuard.WaitAsync(cancellationToken); restartHeld = true; }
        obj.n(cancellationToken);
        // Awaits obj.Lh under RestartGuard only. A Restart can run alongside a Post, since each
        // holds its own semaphore.
        await obj.Lh();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && restartHeld) RestartGuard.Release();
      }
    }

    /// <summary>Sends a CEM request to a server.</summary>
    /// <remarks>
    ///   This method sends a Certificate Exchange Messaging (CEM) request.
    /// </remarks>
    /// <param name="requestId">A unique identifier for the CEM request.</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task SendCEMRequest(string requestId) {
      // Uses CancellationToken.None. requestId is passed on unchanged.
      return SendCEMRequest(requestId, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task SendCEMRequest(string requestId, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool sendCEMRequestHeld = false;
      try {
        if (!disposed) { await SendCEMRequestGuard.WaitAsync(cancellationToken); sendCEMRequestHeld = true; }
        obj.n(cancellationToken);
        // requestId reaches obj.pB as given, including null or empty values. Nothing is checked
        // here.
        await obj.pB(requestId);
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && sendCEMRequestHeld) SendCEMRequestGuard.Release();
      }
    }

    /// <summary>Sends a CEM response to a server.</summary>
    /// <remarks>
    ///   This method sends a Certificate Exchange Messaging (CEM) response to a server for a previous CEM request received from the server.
    /// </remarks>
    /// <param name="requestId">A unique identifier for the CEM response.</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task SendCEMResponse(string requestId) {
      // Uses CancellationToken.None. requestId is passed on unchanged.
      return SendCEMResponse(requestId, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task SendCEMResponse(string requestId, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool sendCEMResponseHeld = false;
      try {
        if (!disposed) { await SendCEMResponseGuard.WaitAsync(cancellationToken); sendCEMResponseHeld = true; }
        obj.n(cancellationToken);
        // Uses its own guard, separate from SendCEMRequest, so a request and a response can be in
        // progress together.
        await obj.pY(requestId);
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && sendCEMResponseHeld) SendCEMResponseGuard.Release();
      }
    }

    /// <summary>Adds a custom header to the HTTP request.</summary>
    /// <param name="headerName">The name of the header to be added.</param>
    /// <param name="headerValue">The contents of the header.</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task SetRequestHeader(string headerName, string headerValue) {
      // Uses CancellationToken.None.
      return SetRequestHeader(headerName, headerValue, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task SetRequestHeader(string headerName, string headerValue, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool setRequestHeaderHeld = false;
      try {
        if (!disposed) { await SetRequestHeaderGuard.WaitAsync(cancellationToken); setRequestHeaderHeld = true; }
        obj.n(cancellationToken);
        // Both strings go to obj.V unchanged. Calling this again with the same name does not merge
        // or remove anything here, and what happens depends on the engine.
        await obj.V(headerName, headerValue);
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && setRequestHeaderHeld) SetRequestHeaderGuard.Release();
      }
    }

    /// <summary>Applies a trading partner profile.</summary>
    /// <param name="profile">The trading profile.</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task SetTPInfo(string profile) {
      // Uses CancellationToken.None.
      return SetTPInfo(profile, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task SetTPInfo(string profile, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool setTPInfoHeld = false;
      try {
        if (!disposed) { await SetTPInfoGuard.WaitAsync(cancellationToken); setTPInfoHeld = true; }
        obj.n(cancellationToken);
        // The profile string is passed to obj.Yn as given. Any parsing error returns as a Jqo and
        // is wrapped before reaching the caller.
        await obj.Yn(profile);
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && setTPInfoHeld) SetTPInfoGuard.Release();
      }
    }

    /// <summary>Verifies a Message Disposition Notification (MDN) Receipt.</summary>
    /// <remarks>
    ///   This method verifies a MDN Receipt that is returned from posting a message previously.
    /// </remarks>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public System.Threading.Tasks.Task VerifyReceipt() {
      // Uses CancellationToken.None.
      return VerifyReceipt(System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task VerifyReceipt(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool verifyReceiptHeld = false;
      try {
        if (!disposed) { await VerifyReceiptGuard.WaitAsync(cancellationToken); verifyReceiptHeld = true; }
        obj.n(cancellationToken);
        // Awaits obj.Ld under VerifyReceiptGuard. A verification failure reported as a Jqo reaches
        // the caller as the component exception, unless a cancellation is found inside it.
        await obj.Ld();
      }
      catch (alviVia.Jqo ex){
        CheckCancelException(ex);
        throw new IPWorksEDIAs2senderException(ex);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && verifyReceiptHeld) VerifyReceiptGuard.Release();
      }
    }

  }

}
