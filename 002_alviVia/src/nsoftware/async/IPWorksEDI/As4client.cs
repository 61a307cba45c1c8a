/*
 * Wraps an asynchronous engine object (obj, built in the constructor together with the shared lock
 * object syncObj) in a designer-visible Component. Each property reads or writes the engine and
 * turns the engine's alviVia.Jqo exceptions into IPWorksEDIAs4clientException, and object-valued
 * properties wrap what the engine returns in a new wrapper on every read. The engine calls the
 * public Fire methods, which build event arguments and either run handlers directly or marshal
 * them through InvokeThrough. Each async operation first passes RTKCheck, then waits on its own
 * single-slot semaphore, hands the cancellation token to the engine, awaits the engine call and
 * clears the token again. Dispose releases the license and the engine and then the semaphores, and
 * later operations stop waiting on those semaphores.
 */
#pragma warning disable
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace nsoftware.@async.IPWorksEDI {

/// <summary>
/// Designers treat OnTransfer as the default event. LicenseManager.Validate in the constructor
/// looks up the provider named on the attribute that follows.
/// </summary>
[DefaultEvent("OnTransfer")]
[LicenseProvider(typeof(nsoftware.@async.IPWorksEDI.As4clientExtraValues))]
public class As4client : System.ComponentModel.Component, alviVia.JdN {
  /// <summary>
  /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase. The constructor
  /// uses a non-null result, together with runtime usage mode, to pick its license check path.
  /// </summary>
  static object GetHttpContext() {
    try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } // In case this assembly is loaded using reflection (i.e. from external designers). If blocked, do not use HttpContext.
  }
  /// <summary>
  /// Always yields null, so GetHttpContext can only be non-null through httpCtx.
  /// </summary>
  static object GetHttpContextBase() {
    return null;
  }

  /// <summary>
  /// Walks the exception and then each InnerException in turn, and rethrows the first
  /// TaskCanceledException it finds. A cancellation raised deep inside the engine therefore reaches
  /// the caller as a cancellation and not wrapped in IPWorksEDIAs4clientException. When the chain
  /// has none, it returns and the caller wraps the original exception.
  /// </summary>
  private void CheckCancelException(Exception e) {
    for (; e != null; e = e.InnerException) if (e is System.Threading.Tasks.TaskCanceledException) throw e;
  }

  // Constructors
  public As4client() : this(null, null) {}
  /// <summary>
  /// With a runtime key, the license is checked through RTKCheck instead of LicenseManager, unless
  /// alviVia.JY.F() already returns true.
  /// </summary>
  public As4client(string rtk) : this(null, rtk) {}
  /// <summary>
  /// Adds the component to a designer container, which disposes its components when it is disposed.
  /// No runtime key is supplied.
  /// </summary>
  public As4client(System.ComponentModel.IContainer container) : this(container, null) {}

  /// <summary>
  /// Holds every setting and does all the work. It is created once in the constructor and disposed
  /// in MyDispose.
  /// </summary>
  private alviVia.AsyncAs4ClientEngine obj;
  /// <summary>
  /// Passed to the engine at construction and locked by InvokeEvent while a marshalled handler
  /// runs. SyncRoot goes through the engine and not through this field.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime key, set by the constructor or by RuntimeLicense and read by Config for LicenseInfo
  /// and the FIPS setting. Null means no key was given.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Holds the license returned by LicenseManager.Validate in the last constructor branch.
  /// MyDispose disposes it and clears the field.
  /// </summary>
  private System.ComponentModel.License lob;

  /// <summary>
  /// Set once by Dispose. The async operations read it so they stop waiting on, or releasing, the
  /// disposed semaphores.
  /// </summary>
  private bool disposed = false;
  /// <summary>
  /// Becomes true after one license check returns without throwing, or when alviVia.JY.F() returns
  /// true. After that RTKCheck does nothing.
  /// </summary>
  private bool rtk_pass = false;
  /// <summary>
  /// One semaphore per async operation, each with a single slot. Two overlapping calls to the same
  /// operation run one after the other, while different operations never wait on each other's
  /// semaphore.
  /// </summary>
  private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
  private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
  private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
  private System.Threading.SemaphoreSlim ReceiveFilesGuard = new System.Threading.SemaphoreSlim(1, 1);
  private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
  private System.Threading.SemaphoreSlim SendFilesGuard = new System.Threading.SemaphoreSlim(1, 1);
  /// <summary>
  /// Last of the seven semaphores. Dispose disposes all seven in declaration order after it sets
  /// the disposed flag.
  /// </summary>
  private System.Threading.SemaphoreSlim SendReceiptGuard = new System.Threading.SemaphoreSlim(1, 1);

  /// <summary>
  /// Adds itself to the container first, then builds and seeds the engine, then runs exactly one of
  /// four license paths. If an alviVia.Jqo is thrown while seeding, the remaining seeding calls are
  /// skipped, but the license check still runs. An exception from RTKCheck or from the last
  /// LicenseManager.Validate leaves the constructor.
  /// </summary>
  public As4client(System.ComponentModel.IContainer container, string rtk) {
    if (container != null) container.Add((System.ComponentModel.IComponent)this);
    try {
      // Created before the engine because the engine receives it as a constructor argument.
      syncObj = new Object();
      obj = new alviVia.AsyncAs4ClientEngine(this, syncObj);
      ((alviVia.JY)obj).E("IPWorksEDI");
      ((alviVia.JY)obj).C("8797");
      // Each value from here through gF equals the DefaultValue attribute of the property whose
      // setter calls the same engine member: vz with AgreementRef, vI with EncryptionAlgorithm, ll
      // with SignatureAlgorithm, cv with Timeout and 60. A fresh component therefore matches the
      // defaults a designer shows.
      obj.vz("");
      obj.vO("");
      // The integer seeds here and below are read back by the enum properties through an unchecked
      // cast, so 0 comes back as the enum member with value 0.
      obj.vS((int) 0);
      obj.va("");
      obj.vI("AES128GCM");
      obj.On("");
      obj.OO("");
      obj.vn("");
      obj.vE((int) 0);
      obj.vf((int) 0);
      obj.vt("");
      obj.vD("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
      obj.vP("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
      obj.vM("");
      obj.ll("sha-256");
      obj.Da((int) 0);
      // Timeout is the only seed that is not empty text or 0; its getter reads through the
      // alviVia.Md view of obj and not through cv.
      obj.cv(60);
      obj.OW("");
      obj.Og((int) 0);
      obj.Oy("");
      obj.gF("");
    }
    catch (alviVia.Jqo)
    {
    }
    // First license path: when alviVia.JY.F() returns true no check runs at all, and rtk_pass is
    // set so RTKCheck never calls the checker.
    if(alviVia.JY.F()) {
      rtk_pass = true;
    }
    else if (rtk != null)
    {
      // The key is stored before checking, so RuntimeLicense and Config see it. Any exception from
      // RTKCheck propagates out of the constructor.
      this.rtk = rtk;
      RTKCheck();
    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      //if this is deployed to a web site, then we need to check the runtime license differently.
      lock (typeof(System.ComponentModel.LicenseManager)) {
        // Saved so the finally can put the previous context back whatever Validate does.
        System.ComponentModel.LicenseContext oldCurrentContext = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          // Installs an alviVia.e instance as the license context for this one Validate call only.
          System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
          // LockContext stops other code from replacing CurrentContext while Validate runs. The
          // same licenseManagerLock object must be passed to UnlockContext.
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          // The result is not kept in lob, and the empty catch swallows any exception, so this
          // path never fails construction.
          System.ComponentModel.LicenseManager.Validate(typeof(As4client), this);
        } catch (Exception) {
        } finally {
          // Unlock has to come before the restore because LicenseManager refuses to change
          // CurrentContext while the context is locked.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = oldCurrentContext;
        }
      }
    }
    else{
      // Default path. Validate uses the LicenseProvider attribute on the class and throws
      // LicenseException when no valid license is granted. The returned license is kept so
      // MyDispose can dispose it.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(As4client), this);
    }
  }


  private static readonly object licenseManagerLock = new object(); //for read/write access to License
  private static object httpCtx = null; //used for deploying to web application
    /// <summary>
	/// Information about the component. Click to visit the product web page.
	///
	/// </summary>
  [Editor("nsoftware.async.IPWorksEDI.AboutAs4clientTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
  [ParenthesizePropertyName(true)]
  public string About
  {
    // Returns constant text. The setter discards any assigned value.
    get { return "IPWorks EDI 2022 [Build 8797]"; }
    set { }
  }
/// <summary>
	/// Runtime license key (derived automatically from the development license).
	///
	/// </summary>
  [Category("AS4Client")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    // Returns the stored key when it is non-empty. Otherwise it asks alviVia.M.G for one, caches
    // the answer in rtk and returns empty text when the answer is null.
    get {
      if (rtk != null && rtk.Length > 0) return rtk;
      // Exceptions from the lookup are swallowed, which leaves rtk as it was. If rtk was empty and
      // the lookup returns null, rtk becomes null and the getter still returns empty text.
      try { int i = 0; rtk = alviVia.M.G(86, typeof(As4client), ref i); } catch (Exception) { }
      return rtk ?? "";
    }
    // Null or empty values leave the key unchanged. "-" clears it: it passes the length test and
    // is stored, then the second test sets rtk to null, so the next get falls back to alviVia.M.G.
    set {
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }

  /// <summary>
  /// Checks the stored key through alviVia.M.k at most once per instance. rtk_pass is set only
  /// after the call returns, so a check that throws leaves the flag false and the next operation
  /// checks again. Every async operation calls this before touching its semaphore.
  /// </summary>
  void RTKCheck()
  {
    if (rtk_pass) return;
    alviVia.M.k(86, typeof(As4client), rtk);
    rtk_pass = true;
  }

  /// <summary>
  /// Runs on every Dispose call, before the disposed flag is tested. lob is cleared after disposal
  /// so the license is disposed only once.
  /// </summary>
  private void MyDispose()
  {
    if (lob != null) { lob.Dispose(); lob = null; }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// Setting disposed before disposing the semaphores is what makes later operations skip their
  /// guards. base.Dispose runs from the finally even when disposal of the license or engine throws.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    try
    {
      MyDispose();
      // A second Dispose returns here, so the semaphores are disposed once, and base.Dispose still
      // runs from the finally.
      if (disposed) return;
      disposed = true;
      ConfigGuard.Dispose();
      DoEventsGuard.Dispose();
      InterruptGuard.Dispose();
      ReceiveFilesGuard.Dispose();
      ResetGuard.Dispose();
      SendFilesGuard.Dispose();
      SendReceiptGuard.Dispose();
    }
    finally
    {
      base.Dispose(disposing);
    }
  }


  //These are the possible component events.

  ///<summary>This event is fired immediately after a connection completes (or fails).</summary>
  [Description("This event is fired immediately after a connection completes (or fails).")]
  public event System.EventHandler<As4clientConnectedEventArgs> OnConnected;

  /// <summary>
  /// Called by the engine, and does nothing when no handler is attached. The arguments carry the
  /// engine's current charset from ((alviVia.JY)obj).j(). A handler exception is wrapped in an
  /// alviVia.Jqo with code -1 and a message naming the event, reported to OnError and then passed
  /// to obj.N; it is not rethrown from here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnected(int statusCode, string description) {
    if (OnConnected != null)
    {
      As4clientConnectedEventArgs e = new As4clientConnectedEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._StatusCode = statusCode;
      e._Description = description;
      try
      {
        // The handler runs directly when InvokeThrough is null or is already the current
        // SynchronizationContext, and otherwise through InvokeEvent. If the handler were posted to
        // a context served by the calling thread itself, InvokeEvent's wait loop would hold that
        // thread while the posted handler waited for it.
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnConnected, e); } else { OnConnected(this, e); }
      }
      catch (Exception ex)
      {
        // The Jqo keeps the handler's exception as its first argument. ReportEventError shows the
        // failure to OnError before obj.N receives it.
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>This event is fired when a connection is closed.</summary>
  [Description("This event is fired when a connection is closed.")]
  public event System.EventHandler<As4clientDisconnectedEventArgs> OnDisconnected;

  /// <summary>
  /// Same flow as FireConnected: the status code and description are copied into the arguments
  /// without change.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireDisconnected(int statusCode, string description) {
    if (OnDisconnected != null)
    {
      As4clientDisconnectedEventArgs e = new As4clientDisconnectedEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._StatusCode = statusCode;
      e._Description = description;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnDisconnected, e); } else { OnDisconnected(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>This event is fired when a document finishes transferring.</summary>
  [Description("This event is fired when a document finishes transferring.")]
  public event System.EventHandler<As4clientEndTransferEventArgs> OnEndTransfer;

  /// <summary>
  /// Same flow, with only the direction value passed through as an int.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransfer(int direction) {
    if (OnEndTransfer != null)
    {
      As4clientEndTransferEventArgs e = new As4clientEndTransferEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Direction = direction;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnEndTransfer, e); } else { OnEndTransfer(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>Information about errors during data delivery.</summary>
  [Description("Information about errors during data delivery.")]
  public event System.EventHandler<As4clientErrorEventArgs> OnError;

  /// <summary>
  /// Differs from the other Fire methods: a failing OnError handler is not sent to
  /// ReportEventError, so it does not raise OnError again. The wrapped exception goes only to
  /// obj.N.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null)
    {
      As4clientErrorEventArgs e = new As4clientErrorEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._ErrorCode = errorCode;
      e._Description = description;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnError, e); } else { OnError(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.N(ce);
      }
    }
  }

  ///<summary>This event is fired every time a header line comes in.</summary>
  [Description("This event is fired every time a header line comes in.")]
  public event System.EventHandler<As4clientHeaderEventArgs> OnHeader;

  /// <summary>
  /// Raised once per call with a single field and value pair. A handler exception follows the
  /// common path of ReportEventError and then obj.N.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireHeader(string field, string value) {
    if (OnHeader != null)
    {
      As4clientHeaderEventArgs e = new As4clientHeaderEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Field = field;
      e._Value = value;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnHeader, e); } else { OnHeader(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>Fired with log information while processing a message.</summary>
  [Description("Fired with log information while processing a message.")]
  public event System.EventHandler<As4clientLogEventArgs> OnLog;

  /// <summary>
  /// Same flow. logType and logMessage are passed through as text, with nothing parsed or filtered
  /// here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireLog(string logType, string logMessage) {
    if (OnLog != null)
    {
      As4clientLogEventArgs e = new As4clientLogEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._LogType = logType;
      e._LogMessage = logMessage;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnLog, e); } else { OnLog(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>Fired for each recipient certificate of the encrypted message.</summary>
  [Description("Fired for each recipient certificate of the encrypted message.")]
  public event System.EventHandler<As4clientRecipientInfoEventArgs> OnRecipientInfo;

  /// <summary>
  /// Raised once per call with the four certificate fields given by the engine. A handler exception
  /// follows the common path of ReportEventError and then obj.N.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm) {
    if (OnRecipientInfo != null)
    {
      As4clientRecipientInfoEventArgs e = new As4clientRecipientInfoEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Issuer = issuer;
      e._SerialNumber = serialNumber;
      e._SubjectKeyIdentifier = subjectKeyIdentifier;
      e._EncryptionAlgorithm = encryptionAlgorithm;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnRecipientInfo, e); } else { OnRecipientInfo(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>This event is fired for every cookie set by the server.</summary>
  [Description("This event is fired for every cookie set by the server.")]
  public event System.EventHandler<As4clientSetCookieEventArgs> OnSetCookie;

  /// <summary>
  /// Copies all six cookie fields, including the secure flag, into the arguments. Nothing else is
  /// done with them here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
    if (OnSetCookie != null)
    {
      As4clientSetCookieEventArgs e = new As4clientSetCookieEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Name = name;
      e._Value = value;
      e._Expires = expires;
      e._Domain = domain;
      e._Path = path;
      e._Secure = secure;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnSetCookie, e); } else { OnSetCookie(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>This event is fired during verification of the signed message.</summary>
  [Description("This event is fired during verification of the signed message.")]
  public event System.EventHandler<As4clientSignerCertInfoEventArgs> OnSignerCertInfo;

  /// <summary>
  /// The encoded certificate bytes are stored in _CertEncodedB without copying here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
    if (OnSignerCertInfo != null)
    {
      As4clientSignerCertInfoEventArgs e = new As4clientSignerCertInfoEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Issuer = issuer;
      e._SerialNumber = serialNumber;
      e._SubjectKeyIdentifier = subjectKeyIdentifier;
      e._CertEncodedB = certEncoded;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnSignerCertInfo, e); } else { OnSignerCertInfo(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>Fired after the server presents its certificate to the client.</summary>
  [Description("Fired after the server presents its certificate to the client.")]
  public event System.EventHandler<As4clientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

  /// <summary>
  /// accept is a one-element array used as an in/out flag. accept[0] seeds e._Accept, and
  /// afterwards the final value is written back so the engine reads the handler's decision. With no
  /// handler attached, accept[0] stays as the engine passed it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null)
    {
      As4clientSSLServerAuthenticationEventArgs e = new As4clientSSLServerAuthenticationEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnSSLServerAuthentication, e); } else { OnSSLServerAuthentication(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    // Runs after the catch, so a value the handler set before it threw is still returned to the
    // engine.
    accept[0] = e._Accept;
    }
  }

  ///<summary>Shows the progress of the secure connection.</summary>
  [Description("Shows the progress of the secure connection.")]
  public event System.EventHandler<As4clientSSLStatusEventArgs> OnSSLStatus;

  /// <summary>
  /// Same flow, carrying a single status message.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null)
    {
      As4clientSSLStatusEventArgs e = new As4clientSSLStatusEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Message = message;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnSSLStatus, e); } else { OnSSLStatus(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>This event is fired when a document starts transferring (after the headers).</summary>
  [Description("This event is fired when a document starts transferring (after the headers).")]
  public event System.EventHandler<As4clientStartTransferEventArgs> OnStartTransfer;

  /// <summary>
  /// Same flow as FireEndTransfer, with only the direction value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransfer(int direction) {
    if (OnStartTransfer != null)
    {
      As4clientStartTransferEventArgs e = new As4clientStartTransferEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Direction = direction;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnStartTransfer, e); } else { OnStartTransfer(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  ///<summary>Fired when the server makes use of UsernameToken authentication.</summary>
  [Description("Fired when the server makes use of UsernameToken authentication.")]
  public event System.EventHandler<As4clientTokenAuthenticationEventArgs> OnTokenAuthentication;

  /// <summary>
  /// password and accept are one-element arrays that carry values both ways. Both are copied back
  /// after the handler, so the handler's changes to e._Password and e._Accept reach the engine.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTokenAuthentication(string user, string[] password, string passwordType, bool[] accept) {
    if (OnTokenAuthentication != null)
    {
      As4clientTokenAuthenticationEventArgs e = new As4clientTokenAuthenticationEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._User = user;
      e._Password = password[0];
      e._PasswordType = passwordType;
      e._Accept = accept[0];
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnTokenAuthentication, e); } else { OnTokenAuthentication(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the TokenAuthentication event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    // Written back even when the handler threw, keeping whatever it set before failing. With no
    // handler attached, neither array is touched.
    password[0] = e._Password;
    accept[0] = e._Accept;
    }
  }

  ///<summary>This event is fired while a document transfers (delivers document).</summary>
  [Description("This event is fired while a document transfers (delivers document).")]
  public event System.EventHandler<As4clientTransferEventArgs> OnTransfer;

  /// <summary>
  /// bytesTransferred, percentDone and the raw text bytes come from the engine as they are. This is
  /// also the designer's default event.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
    if (OnTransfer != null)
    {
      As4clientTransferEventArgs e = new As4clientTransferEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Direction = direction;
      e._BytesTransferred = bytesTransferred;
      e._PercentDone = percentDone;
      e._TextB = text;
      try
      {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) { InvokeEvent(OnTransfer, e); } else { OnTransfer(this, e); }
      }
      catch (Exception ex)
      {
        alviVia.Jqo ce =
    new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }
  }

  /// <summary>
  /// Raises OnError directly on the current thread and never through InvokeThrough. The code comes
  /// from the Jqo's n() and no Charset is set. Example: a Transfer handler that throws "x" gives
  /// code -1 and "An unhandled error occurred in the Transfer event handler: x".
  /// </summary>
  private void ReportEventError(alviVia.Jqo ce) {
    if (OnError != null) {
      As4clientErrorEventArgs errArgs = new As4clientErrorEventArgs();
      errArgs._ErrorCode = ce.n();
      errArgs._Description = ce.Message;
      OnError(this, errArgs);
    }
  }

  /// <summary>
  /// Null by default, so every handler then runs on whatever thread the engine raises the event
  /// from.
  /// </summary>
  private System.Threading.SynchronizationContext invoker = null;

  /// <summary> If set to a valid Control, all event calls are synchronized through it. </summary>
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [DefaultValue(null)]
  [Browsable(true)]
  public System.Threading.SynchronizationContext InvokeThrough
  {
    get { return invoker; }
    // Each Fire method reads the value at the moment the event is raised, so a change takes effect
    // from the next event.
    set { invoker = value; }
  }

  /// <summary>
  /// Runs a handler on the InvokeThrough context and blocks the calling thread until it has
  /// finished. The lock on syncObj means only one marshalled event runs at a time for this
  /// component. The caller waits in 10 ms sleeps on syncObj instead of using a wait handle. The
  /// finally sets the flag even when the handler throws, so the wait always ends. An exception
  /// thrown there is rethrown after the wait, through the caller's catch block.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
  {
    lock(syncObj) {
      bool finished = false;
      Exception handlerError = null;
      invoker.Post(obj => {
          try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally { finished = true; }
      }, null);
      while (!finished) alviVia.Jq.I(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }

  /// <summary> Gets or sets an object that can be used to synchronize access to this component. </summary>
  [BrowsableAttribute(false)]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public Object SyncRoot
  {
    // Both directions go to the engine: the getter through the alviVia.JY view, the setter through
    // obj.T.
    get { return ((alviVia.JY)obj).k(); }
    set { obj.T(value); }
  }

  /// <summary>
	/// The agreement reference.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The agreement reference.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string AgreementRef {
    // Like every property below, an alviVia.Jqo from the engine becomes an
    // IPWorksEDIAs4clientException built from it, and other exception types pass through
    // unwrapped.
    get {
      try {
        return obj.wy();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vz(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// Defines information about the originating party.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("Defines information about the originating party.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public EBPartyInfo AS4From {
    // Each get builds a new EBPartyInfo around the engine's object, or returns null when the
    // engine has none. Two reads therefore give two different wrapper instances.
    get {
      try {
        alviVia.Jee ret = obj.Gp();
        return ret != null ? new EBPartyInfo(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    // Null is passed to the engine as null; otherwise the engine receives the wrapper's Unwrap()
    // result.
    set {
      try {
        obj.vq(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// The designer finds this method through the ShouldSerialize naming convention. It calls the
  /// getter, so an engine error surfaces during serialization as IPWorksEDIAs4clientException.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeAS4From() {
    return AS4From != null;
  }

  /// <summary>
	/// Defines information about the responding party.
	///
	/// </summary>
  [Category("AS4Client")]
  [Description("Defines information about the responding party.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public EBPartyInfo AS4To {
    get {
      try {
        alviVia.Jee ret = obj.GR();
        return ret != null ? new EBPartyInfo(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vJ(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// Same rule as for AS4From: designer code writes AS4To only while the engine returns an object.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeAS4To() {
    return AS4To != null;
  }

  /// <summary>
	/// A directory to hold information used for asynchronous receipt verification.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("A directory to hold information used for asynchronous receipt verification.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string AsyncReceiptInfoDir {
    // Seeded with empty text in the constructor through vO, matching its DefaultValue.
    get {
      try {
        return obj.Gk();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vO(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The certificate with private key used for decryption.
	///
	/// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("AS4Client")]
  [Description("The certificate with private key used for decryption.")]
  
  
  public Certificate Certificate {
    // The certificate properties share one pattern: the engine returns an alviVia.No, and each
    // read wraps it in a new Certificate, or returns null.
    get {
      try {
        alviVia.No ret = obj.Gl();
        return ret != null ? new Certificate(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vc(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// Designer code writes the decryption certificate only while the engine holds one.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeCertificate() {
    return Certificate != null;
  }

  /// <summary>
	/// The compression format (if any) to use.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The compression format (if any) to use.")]
  [DefaultValue(As4clientCompressionFormats.ebcfNone)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public As4clientCompressionFormats CompressionFormat {
    // The engine stores an int, and the cast back is unchecked, so an int with no matching member
    // comes back as an unnamed enum value.
    get {
      try {
        return (As4clientCompressionFormats) obj.Gi();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        // The enum is passed as its int value, the same way the constructor seeded 0.
        obj.vS((int) value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The Conversation Id of the message.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The Conversation Id of the message.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string ConversationId {
    get {
      try {
        return obj.GV();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.va(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// This property includes a collection of cookies.
	///
	/// </summary>
  [Category("AS4Client")]
  [Description("This property includes a collection of cookies.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public HTTPCookieList Cookies {
    // There is no setter. Each get creates a new HTTPCookieList over the result of obj.cu().
    get {
      try {
        return new HTTPCookieList(obj.cu(), false);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The EDI data.
	///
	/// </summary>
  [Category("AS4Client")]
  [Description("The EDI data.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public EBDataList EDIData {
    // There is no setter. Each get creates a new EBDataList over the result of obj.GA().
    get {
      try {
        return new EBDataList(obj.GA(), false);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The algorithm used to encrypt the EDI data.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The algorithm used to encrypt the EDI data.")]
  [DefaultValue("AES128GCM")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string EncryptionAlgorithm {
    // Seeded with "AES128GCM" in the constructor through vI, so the getter and the DefaultValue
    // agree on a fresh component.
    get {
      try {
        return obj.GO();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vI(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// A collection of errors.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("A collection of errors.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public EBErrorList Errors {
    // There is no setter. Each get creates a new EBErrorList over the result of obj.Gx().
    get {
      try {
        return new EBErrorList(obj.Gx(), false);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// A set of properties related to firewall access.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("A set of properties related to firewall access.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Firewall Firewall {
    // Read through tE and written through DK, with the same null and Unwrap handling as the other
    // object-valued properties.
    get {
      try {
        alviVia.hP ret = obj.tE();
        return ret != null ? new Firewall(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.DK(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// Designer code writes the firewall settings only while the engine returns an object.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeFirewall() {
    return Firewall != null;
  }

  /// <summary>
	/// The directory to which incoming files are saved.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The directory to which incoming files are saved.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string IncomingDirectory {
    // Seeded with empty text in the constructor through On.
    get {
      try {
        return obj.Bp();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.On(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  
  public string LocalHost {
    // Hidden from designer serialization and not among the constructor's seeded values.
    get {
      try {
        return obj.AQ();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.bK(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The path to a directory for logging.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The path to a directory for logging.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string LogDirectory {
    get {
      try {
        return obj.Bh();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.OO(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The log file written.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The log file written.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  public string LogFile {
    // Read-only here, with no setter passed to the engine.
    get {
      try {
        return obj.Bs();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The unique Id of the message.
	///
	/// </summary>
  [Browsable(false)]
  [Category("AS4Client")]
  [Description("The unique Id of the message.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  
  public string MessageId {
    // Not browsable, hidden from serialization and not seeded in the constructor, so designer code
    // never sets it.
    get {
      try {
        return obj.Gc();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vX(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// A collection of message properties.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("A collection of message properties.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public EBPropertyList MessageProperties {
    // There is no setter. Each get creates a new EBPropertyList over the result of obj.wM().
    get {
      try {
        return new EBPropertyList(obj.wM(), false);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The MPC (Message Partition Channel) from which to receive files.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The MPC (Message Partition Channel) from which to receive files.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string MPC {
    // Seeded with empty text in the constructor through vn.
    get {
      try {
        return obj.Gy();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vn(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The original SOAP message used to verify the receipt.
	///
	/// </summary>
  [Browsable(false)]
  [Category("AS4Client")]
  [Description("The original SOAP message used to verify the receipt.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  
  public string OriginalSOAPMessage {
    // Not browsable or serialized. The value is passed between the caller and the engine without
    // change.
    get {
      try {
        return obj.Gf();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vr(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The original SOAP message Id used to verify the receipt.
	///
	/// </summary>
  [Browsable(false)]
  [Category("AS4Client")]
  [Description("The original SOAP message Id used to verify the receipt.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  
  public string OriginalSOAPMessageId {
    // Handled like OriginalSOAPMessage: not browsable, not serialized and not seeded in the
    // constructor.
    get {
      try {
        return obj.Gh();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vU(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The AS4 profile.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The AS4 profile.")]
  [DefaultValue(As4clientProfiles.ebpfStandard)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public As4clientProfiles Profile {
    // Seeded with 0 through vE in the constructor and read back through the same unchecked cast as
    // CompressionFormat.
    get {
      try {
        return (As4clientProfiles) obj.Gu();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vE((int) value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// This property includes a set of properties related to proxy access.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("This property includes a set of properties related to proxy access.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Proxy Proxy {
    // Read through sK and written through gw, with the same null and Unwrap handling as Firewall.
    get {
      try {
        alviVia.uK ret = obj.sK();
        return ret != null ? new Proxy(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.gw(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// Designer code writes the proxy settings only while the engine returns an object.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeProxy() {
    return Proxy != null;
  }

  /// <summary>
	/// The receipt of a message.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The receipt of a message.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public EBReceipt Receipt {
    // The engine's alviVia.JeM is wrapped in a new EBReceipt on each read, and null passes through
    // both ways.
    get {
      try {
        alviVia.JeM ret = obj.ww();
        return ret != null ? new EBReceipt(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vH(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeReceipt() {
    return Receipt != null;
  }

  /// <summary>
	/// The expected receipt reply mode.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The expected receipt reply mode.")]
  [DefaultValue(As4clientReceiptReplyModes.rrmSync)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public As4clientReceiptReplyModes ReceiptReplyMode {
    // Seeded with 0 through vf in the constructor.
    get {
      try {
        return (As4clientReceiptReplyModes) obj.Gs();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vf((int) value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The public certificate used to encrypt files when sending.
	///
	/// </summary>
  [Browsable(false)]
  [Category("AS4Client")]
  [Description("The public certificate used to encrypt files when sending.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList RecipientCerts {
    // There is no setter. Each get creates a new CertificateList over the result of obj.Gn().
    get {
      try {
        return new CertificateList(obj.Gn(), false);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// Specifies the RefToMessageId in the message.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("Specifies the RefToMessageId in the message.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string RefToMessageId {
    // Seeded with empty text through vt in the constructor.
    get {
      try {
        return obj.Gz();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vt(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The service which acts on the message.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The service which acts on the message.")]
  [DefaultValue("http://docs.oasis-open.org/ebxml-msg/as4/200902/service")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string Service {
    // The getter and setter call different engine members (wB and vD). The constructor seeds the
    // same text through vD that DefaultValue names.
    get {
      try {
        return obj.wB();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vD(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The action within a service that acts on the message.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The action within a service that acts on the message.")]
  [DefaultValue("http://docs.oasis-open.org/ebxml-msg/as4/200902/action")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string ServiceAction {
    // Seeded through vP with the text that DefaultValue names, so a fresh component is not
    // serialized for this property.
    get {
      try {
        return obj.wk();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vP(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The type of service.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The type of service.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string ServiceType {
    // Seeded with empty text through vM in the constructor.
    get {
      try {
        return obj.wD();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vM(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// Signature algorithm to be used in the message.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("Signature algorithm to be used in the message.")]
  [DefaultValue("sha-256")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string SignatureAlgorithm {
    // Seeded with "sha-256" through ll in the constructor, matching DefaultValue.
    get {
      try {
        return obj.we();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.ll(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The public certificate used to verify signatures.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The public certificate used to verify signatures.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SignerCert {
    // Read through wJ and written through lO, both as alviVia.No, with the Certificate wrapper
    // rebuilt on each read.
    get {
      try {
        alviVia.No ret = obj.wJ();
        return ret != null ? new Certificate(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.lO(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSignerCert() {
    return SignerCert != null;
  }

  /// <summary>
	/// The certificate with private key used to sign messages and files.
	///
	/// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("AS4Client")]
  [Description("The certificate with private key used to sign messages and files.")]
  
  
  public Certificate SigningCert {
    // Read through GT and written through vy, with the same wrapping rules as SignerCert.
    get {
      try {
        alviVia.No ret = obj.GT();
        return ret != null ? new Certificate(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.vy(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSigningCert() {
    return SigningCert != null;
  }

  /// <summary>
	/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
	///
	/// </summary>
  [Browsable(true)]
  [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("AS4Client")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public Certificate SSLAcceptServerCert {
    // Read through bZ and written through bb. The engine receives the unwrapped certificate, or
    // null when none is given.
    get {
      try {
        alviVia.No ret = obj.bZ();
        return ret != null ? new Certificate(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.bb(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSSLAcceptServerCert() {
    return SSLAcceptServerCert != null;
  }

  /// <summary>
	/// The certificate to be used during SSL negotiation.
	///
	/// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("AS4Client")]
  [Description("The certificate to be used during SSL negotiation.")]
  
  
  public Certificate SSLCert {
    // Read through As and written through bA, with the same wrapping rules as the other
    // certificates.
    get {
      try {
        alviVia.No ret = obj.As();
        return ret != null ? new Certificate(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.bA(value != null ? value.Unwrap() : null);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSSLCert() {
    return SSLCert != null;
  }

  /// <summary>
	/// This specifies the SSL/TLS implementation to use.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("This specifies the SSL/TLS implementation to use.")]
  [DefaultValue(As4clientSSLProviders.sslpAutomatic)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public As4clientSSLProviders SSLProvider {
    // Seeded with 0 through Da in the constructor.
    get {
      try {
        return (As4clientSSLProviders) obj.Fz();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.Da((int) value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The server certificate for the last established connection.
	///
	/// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [ReadOnly(true)]
  [Category("AS4Client")]
  [Description("The server certificate for the last established connection.")]
  
  public Certificate SSLServerCert {
    // There is no setter. Each read wraps the engine's current value from Ab.
    get {
      try {
        alviVia.No ret = obj.Ab();
        return ret != null ? new Certificate(ret) : null;
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// Always false, so designer code never contains this read-only property.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  bool ShouldSerializeSSLServerCert() {
    return false;
  }

  /// <summary>
	/// A timeout for the component.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("A timeout for the component.")]
  [DefaultValue(60)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public int Timeout {
    // Reads through the alviVia.Md view of obj, while the setter calls obj.cv. The constructor
    // seeds 60 through cv.
    get {
      try {
        return ((alviVia.Md)obj).k();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.cv(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The password used in UsernameToken authentication.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The password used in UsernameToken authentication.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string TokenPassword {
    // The value is passed between the caller and the engine without change, and seeded with empty
    // text through OW.
    get {
      try {
        return obj.Bu();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.OW(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The password type used in UsernameToken authentication.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The password type used in UsernameToken authentication.")]
  [DefaultValue(As4clientTokenPasswordTypes.tptDigest)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public As4clientTokenPasswordTypes TokenPasswordType {
    // Seeded with 0 through Og, and read back through BA with an unchecked cast.
    get {
      try {
        return (As4clientTokenPasswordTypes) obj.BA();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.Og((int) value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The username used in UsernameToken authentication.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The username used in UsernameToken authentication.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string TokenUser {
    // Seeded with empty text through Oy in the constructor.
    get {
      try {
        return obj.Bx();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.Oy(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
	/// The URL to which the request is made.
	///
	/// </summary>
  [Browsable(true)]
  [Category("AS4Client")]
  [Description("The URL to which the request is made.")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  
  public string URL {
    // Seeded with empty text through gF, which is the last step of the constructor's seeding
    // sequence.
    get {
      try {
        return obj.sh();
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
    set {
      try {
        obj.gF(value);
      }
      catch(alviVia.Jqo ex) {
        throw new IPWorksEDIAs4clientException(ex);
      }
    }
  }

  /// <summary>
  /// The overloads without a token pass CancellationToken.None, so those calls cannot be cancelled
  /// through a token.
  /// </summary>
  public System.Threading.Tasks.Task<string> Config(string configurationString) {
    return Config(configurationString, System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Four names are answered locally, without the license check, the semaphore or the engine:
  /// "NodeID", "BuildInfo", "MajorVersion" and "LicenseInfo". Matching is exact and case-sensitive,
  /// so "buildinfo" goes on to the engine. Any other string, null included, is passed to obj.U
  /// after RTKCheck and the semaphore, and the engine's answer is returned.
  /// </summary>
  public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
    string result;
    string oldStyleResult;
    if (configurationString == "NodeID")
      return alviVia.wB.a();
    if (configurationString == "BuildInfo")
      return "22.0.8797";
    if (configurationString == "MajorVersion")
      return "22";
    if (configurationString == "LicenseInfo")
      return alviVia.M.W(86, typeof(As4client), rtk, "");
    // Detected case-insensitively after leading spaces, and only when an '=' follows the first
    // character. For " usefipscompliantapi=true" the trimmed text matches and '=' is at index 20,
    // so alviVia.M.N(rtk) runs before the string goes on to the engine. A bare
    // "UseFIPSCompliantAPI" query does not trigger it.
    if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      alviVia.M.N(rtk);
    // Runs before the semaphore, so a failing check leaves the semaphore untouched.
    RTKCheck();
    bool entered = false;
    try {
      // Once the component is disposed, the call skips waiting and entered stays false. A token
      // cancelled while waiting makes WaitAsync throw OperationCanceledException, which is not a
      // Jqo, so it reaches the caller unwrapped with entered still false.
      if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      // The engine reads the token set just before this call while the await runs. Every operation
      // writes that same engine slot.
      oldStyleResult = await obj.U(configurationString);
      result = oldStyleResult;
    } catch (alviVia.Jqo ex) {
      // A cancellation anywhere in the Jqo's inner chain is rethrown as it is; any other Jqo is
      // wrapped.
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      // Released only when this call took the slot and the semaphore has not been disposed
      // meanwhile, because releasing a disposed SemaphoreSlim throws ObjectDisposedException.
      if (entered && !disposed) ConfigGuard.Release();
    }
    // Reached only after the engine call succeeds; every failure path leaves by throwing.
    return result;
  }

  /// <summary>
  /// Uncancellable overload: forwards with CancellationToken.None.
  /// </summary>
  public System.Threading.Tasks.Task DoEvents() {
    return DoEvents(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Same sequence as Config, without the locally answered names: license check, DoEventsGuard,
  /// token handed to the engine, await obj.m(), token cleared, semaphore released.
  /// </summary>
  public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
    RTKCheck();
    bool entered = false;
    try {
      if (!disposed) { await DoEventsGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      await obj.m();
    } catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      if (entered && !disposed) DoEventsGuard.Release();
    }
  }

  public System.Threading.Tasks.Task Interrupt() {
    return Interrupt(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Has its own semaphore, so it can run while SendFiles or ReceiveFiles holds theirs; only a
  /// second Interrupt waits for the first.
  /// </summary>
  public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken) {
    RTKCheck();
    bool entered = false;
    try {
      if (!disposed) { await InterruptGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      await obj.bv();
    } catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      if (entered && !disposed) InterruptGuard.Release();
    }
  }

  public System.Threading.Tasks.Task ReceiveFiles() {
    return ReceiveFiles(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Two overlapping ReceiveFiles calls run one after the other on ReceiveFilesGuard, and each
  /// one's token is handed to the engine only after it enters.
  /// </summary>
  public async System.Threading.Tasks.Task ReceiveFiles(System.Threading.CancellationToken cancellationToken) {
    RTKCheck();
    bool entered = false;
    try {
      if (!disposed) { await ReceiveFilesGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      await obj.i();
    } catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      if (entered && !disposed) ReceiveFilesGuard.Release();
    }
  }

  public System.Threading.Tasks.Task Reset() {
    return Reset(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Calls the engine's parameterless U overload, which is a different member from the U(string)
  /// that Config awaits.
  /// </summary>
  public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
    RTKCheck();
    bool entered = false;
    try {
      if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      await obj.U();
    } catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      if (entered && !disposed) ResetGuard.Release();
    }
  }

  public System.Threading.Tasks.Task SendFiles() {
    return SendFiles(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Waits only on SendFilesGuard. A SendReceipt or ReceiveFiles already running does not hold this
  /// call back.
  /// </summary>
  public async System.Threading.Tasks.Task SendFiles(System.Threading.CancellationToken cancellationToken) {
    RTKCheck();
    bool entered = false;
    try {
      if (!disposed) { await SendFilesGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      await obj.n();
    } catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      if (entered && !disposed) SendFilesGuard.Release();
    }
  }

  public System.Threading.Tasks.Task SendReceipt() {
    return SendReceipt(System.Threading.CancellationToken.None);
  }

  /// <summary>
  /// Same guarded sequence as SendFiles, on SendReceiptGuard, awaiting obj.S().
  /// </summary>
  public async System.Threading.Tasks.Task SendReceipt(System.Threading.CancellationToken cancellationToken) {
    RTKCheck();
    bool entered = false;
    try {
      if (!disposed) { await SendReceiptGuard.WaitAsync(cancellationToken); entered = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      await obj.S();
    } catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIAs4clientException(ex);
    } finally {
      ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
      // As in every operation, the slot is released only when this call took it and Dispose has
      // not run during the await.
      if (entered && !disposed) SendReceiptGuard.Release();
    }
  }

}

}
