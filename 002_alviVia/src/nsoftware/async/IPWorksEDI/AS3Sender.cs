/*
 * Wraps one AsyncAs3SenderEngine, held in obj, as a designer-friendly Component. Its properties
 * forward reads and writes to engine members and rethrow any Jqo as IPWorksEDIAs3senderException,
 * and its async operations forward to awaitable engine calls. The engine is built with this
 * instance and syncObj and reports back through the public Fire methods. Those methods build event
 * args, copy the engine's charset into them, and raise the matching event either directly or
 * through the InvokeThrough SynchronizationContext. Each async operation runs RTKCheck first, then
 * holds its own one-slot SemaphoreSlim while the caller's CancellationToken is handed to the
 * engine, and hands None back afterwards. Dispose releases the engine, any kept license object and
 * all the semaphores.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;
using alviVia;
namespace nsoftware.@async.IPWorksEDI{
  /// <summary>
  /// DefaultEvent makes OnTransfer the event a designer opens by default, and LicenseProvider ties
  /// LicenseManager.Validate calls for this type to As3senderExtraValues.
  /// </summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(As3senderExtraValues))]
  public class As3sender : Component, Jdi, ae {
    /// <summary>
    /// This lock is shared by all instances and passed to both LockContext and UnlockContext. While
    /// the license context is swapped, only code holding this exact object can change
    /// LicenseManager.CurrentContext.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Every property, event source and operation goes through this engine. It is created once in
    /// the constructor and disposed by MyDispose.
    /// </summary>
    private AsyncAs3SenderEngine obj;
    /// <summary>
    /// Created in the constructor and never replaced in this class. SyncRoot reads and writes go to
    /// the engine rather than to this field.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Static and initialized to null. While it stays null, GetHttpContext falls back to
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Holds the runtime license string. It comes from the constructor argument or the
    /// RuntimeLicense setter, or is filled lazily by the RuntimeLicense getter, and is passed to
    /// M.k, M.W and M.N.
    /// </summary>
    private string rtk;

    /// <summary>
    /// Returns httpCtx if it is set, otherwise GetHttpContextBase's result. Any exception from
    /// either becomes null, so the constructor's context-based license branch is simply not taken.
    /// </summary>
    static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Returns null unconditionally, so GetHttpContext yields null for as long as httpCtx is null.
    /// </summary>
    static object GetHttpContextBase() { return null;}

    /// <summary>
    /// Walks e and each InnerException in turn. If any link is a TaskCanceledException, that inner
    /// exception is thrown as is, so a cancelled operation surfaces as cancellation instead of a
    /// wrapped error. Example: a Jqo whose InnerException is a TaskCanceledException reaches the
    /// caller as that TaskCanceledException. If no link matches, the method returns and the caller
    /// wraps e itself.
    /// </summary>
    void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is TaskCanceledException) throw e;
        e = e.InnerException;
      }
    }
  
    /// <summary>
    /// Holds the license returned by LicenseManager.Validate in the constructor's last branch.
    /// MyDispose disposes it and sets it to null, so a repeated dispose skips it.
    /// </summary>
    System.ComponentModel.License lob;
    /// <summary>
    /// Set once by Dispose. The async operations check it before waiting on or releasing their
    /// semaphores, because Dispose has disposed those semaphores.
    /// </summary>
    bool disposed = false;
    /// <summary>
    /// Becomes true once RTKCheck has passed, or when JY.F() returned true in the constructor.
    /// After that, RTKCheck does nothing.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// There is one semaphore per public operation, each with a single slot. Two concurrent calls
    /// to the same operation run one after the other. Calls to different operations are not held
    /// back by each other's guards.
    /// </summary>
    SemaphoreSlim AbortGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ChangeRemotePathGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim DeleteFileGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim GetFileSizeGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim GetFileTimeGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ListDirectoryGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ListDirectoryLongGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim LogoffGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim LogonGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ReadReceiptGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim SendGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim SendFTPCommandGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim VerifyReceiptGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// The three shorter constructors pass null for whichever of container and rtk they leave out.
    /// </summary>
    public As3sender () : this((IContainer)null, (string)null) {}

    public As3sender(string rtk) : this((IContainer) null, rtk) {}

    public As3sender(IContainer container) : this(container, (string)null) {}

    /// <summary>
    /// Registers with the container, then builds the engine and applies defaults, then runs exactly
    /// one license branch. In the final branch, the license from Validate is stored in lob, and a
    /// failed validation throws out of the constructor.
    /// </summary>
    public As3sender(IContainer container, string rtk) {
      // Adding this component to a non-null container lets that container dispose it together with
      // its other components.
      if (container != null) container.Add(this);
      // Everything in this try is initial engine setup. A Jqo from any step is swallowed and the
      // steps after it are skipped, so construction still reaches the license step; other
      // exception types propagate.
      try {
        // syncObj must exist before AsyncAs3SenderEngine is built, because the same object is handed to AsyncAs3SenderEngine and is
        // later locked by InvokeEvent.
        syncObj = new object();
        obj = new AsyncAs3SenderEngine(this, syncObj);
        obj.E("IPWorksEDI");
        ((JY)obj).C("8797");
        // These calls use the same engine setters the properties below use, so they seed those
        // properties: Ix is AS3From, If AS3To, Ir AS3Version, o CompressionFormat, L
        // EncryptionAlgorithm, R LogDirectory, YY MDNOptions, Yp MDNTo, Yx OriginalContentMIC, yl
        // Passive, yI Password, by RemoteHost, YG SignatureAlgorithm, Da SSLProvider, yT
        // SSLStartMode and yK User.
        obj.Ix("");
        obj.If("");
        obj.Ir("1.0");
        obj.o(0);
        obj.L("3DES");
        obj.R("");
        obj.YY("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
        obj.Yp("");
        obj.Yx("");
        obj.yl(true);
        obj.yI("");
        obj.by("");
        // This ys takes a string and returns a Task, and Wait blocks the constructor until it
        // completes. The MessageId getter calls a different overload of ys that takes no argument.
        obj.ys("").Wait();
        obj.YG("sha-256");
        obj.Da(0);
        // Seeds SSLStartMode, since yT is the method that property's setter calls.
        obj.yT(3);
        // Seeds Subject through YL, the setter the Subject property also calls.
        obj.YL("");
        // 0x3c is 60, the value declared by Timeout's DefaultValue attribute; cv is the method
        // Timeout's setter calls.
        obj.cv(0x3c);
        obj.yK("");
      } catch (Jqo ) { 
      }

      //activate the license
      if (JY.F()) {
        // No license validation happens on this branch. Setting rtk_pass also makes every later
        // RTKCheck a no-op.
        rtk_pass = true;
      }
      else if (rtk != null) {
        // An explicit runtime key takes priority over LicenseManager validation. RTKCheck runs
        // once here and sets rtk_pass unless M.k throws, in which case the exception leaves the
        // constructor.
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext () != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on typeof(LicenseManager) serializes this context swap with any other code that
        // takes the same lock.
        lock (typeof(LicenseManager)) {
          // The previous context is restored in finally, so later validations use the original
          // context even if Validate throws.
          LicenseContext saveContext = LicenseManager.CurrentContext;
          try {
            // Validation on this path runs against a new e context instead of the current one.
            LicenseManager.CurrentContext = new e();
            // The context is locked only after the swap, so nothing else can replace the e context
            // during Validate. UnlockContext must receive the same licenseManagerLock object.
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(As3sender), this);
          }
          catch (Exception) { }
          finally {
            // Unlocking comes before restoring, because CurrentContext cannot be assigned while
            // the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saveContext;
          }
        }
      }
      else
        lob = LicenseManager.Validate(typeof(As3sender), this);
    }
    /// <summary>
    /// The About property exists only for designers and shows fixed product text.
    /// </summary>
    [DefaultValue("IPWorks EDI 2022 - www.edi-vendor.example")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorksEDI.AboutAs3senderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // The getter always returns this fixed text. Its build number matches the BuildInfo answer
      // in Config.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      // Assignments are discarded, so editing the value in a property grid changes nothing.
      set { }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS3Sender"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DefaultValue("")]
    public string RuntimeLicense {
      // A non-empty rtk is returned unchanged. Otherwise, each read asks M.G, stores the result in
      // rtk and ignores any exception, leaving rtk as it was; a null rtk is returned as "".
      get {
        if (rtk != null && rtk.Length > 0) { return rtk; }
        try { int sk = 0; 
          this.rtk = M.G(93, typeof(As3sender), ref sk); 
        } catch (Exception) { }
        return rtk ?? ""; 
      }
      // Null and "" leave rtk untouched. "-" is non-empty, so it is first stored and then replaced
      // with null by the second check; the next getter read therefore asks M.G again.
      set {
        if (value != null && value.Length > 0) { this.rtk = value; }
        if (value == "-") { this.rtk = null; }
      }
    }

    /// <summary>
    /// Calls M.k only until one call returns. rtk_pass is set after M.k, so if M.k throws, the
    /// exception reaches the caller and the next operation tries again. Every async operation and
    /// Config calls this before touching the engine.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        M.k(93, typeof(As3sender), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Runs on every Dispose call, not only the first. lob is nulled after disposal, so it is
    /// released once. obj is not cleared, so it is disposed on each call.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// MyDispose runs first, then the semaphores are disposed on the first call only. The base
    /// Component dispose always runs in finally, even if an earlier step throws.
    /// </summary>
    protected override void Dispose(bool disposing) {;
      try {
        MyDispose();
        if (!disposed) {
          // disposed is set before the semaphores are disposed. From then on, operations skip
          // WaitAsync and Release, so a call made after disposal goes straight to the engine
          // instead of touching a disposed semaphore.
          disposed = true;
        AbortGuard.Dispose();
        ChangeRemotePathGuard.Dispose();
        ConfigGuard.Dispose();
        DeleteFileGuard.Dispose();
        GetFileSizeGuard.Dispose();
        GetFileTimeGuard.Dispose();
        ListDirectoryGuard.Dispose();
        ListDirectoryLongGuard.Dispose();
        LogoffGuard.Dispose();
        LogonGuard.Dispose();
        ReadReceiptGuard.Dispose();
        ResetGuard.Dispose();
        SendGuard.Dispose();
        SendFTPCommandGuard.Dispose();
        VerifyReceiptGuard.Dispose();
        }
      } finally {
        base.Dispose(disposing);
      }
    }
    [Description("This event is fired to indicate changes in the connection state.")]
    public event EventHandler<As3senderConnectionStatusEventArgs> OnConnectionStatus;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      // This is the engine-facing raiser, hidden from IntelliSense. With no subscribers, no args
      // are built and nothing is raised.
      if (this.OnConnectionStatus != null) {
        As3senderConnectionStatusEventArgs e = new As3senderConnectionStatusEventArgs();
        // Charset is read from the engine's j each time an event is raised, so the args carry the
        // value current at that moment.
        e.Charset = ((JY)obj).j();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // Marshals only when InvokeThrough is set and differs from the raising thread's current
          // context. With no InvokeThrough, or when already on it, handlers run directly on the
          // raising thread. This means InvokeEvent never waits on a post to the very context that
          // is doing the waiting.
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnConnectionStatus, e);
          }
          else {
            OnConnectionStatus(this, e);
          }
        }
        catch (Exception ex) {
          // A handler exception is wrapped in a Jqo with code -1 and the handler's message. It is
          // raised to OnError through ReportEventError and then handed to the engine's N; it is
          // not rethrown here.
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("This event is fired when a directory entry is received.")]
    public event EventHandler<As3senderDirListEventArgs> OnDirList;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
      if (this.OnDirList != null) {
        As3senderDirListEventArgs e = new As3senderDirListEventArgs();
        e.Charset = ((JY)obj).j();
        e._DirEntry = dirEntry;
        e._FileName = fileName;
        e._IsDir = isDir;
        e._FileSize = fileSize;
        e._FileTime = fileTime;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnDirList, e);
          }
          else {
            OnDirList(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the DirList event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("This event is fired when a file finishes downloading or uploading.")]
    public event EventHandler<As3senderEndTransferEventArgs> OnEndTransfer;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      if (this.OnEndTransfer != null) {
        As3senderEndTransferEventArgs e = new As3senderEndTransferEventArgs();
        e.Charset = ((JY)obj).j();
        e._Direction = direction;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnEndTransfer, e);
          }
          else {
            OnEndTransfer(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("Information about errors during data delivery.")]
    public event EventHandler<As3senderErrorEventArgs> OnError;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (this.OnError != null) {
        As3senderErrorEventArgs e = new As3senderErrorEventArgs();
        e.Charset = ((JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnError, e);
          }
          else {
            OnError(this, e);
          }
        }
        catch (Exception ex) {
          // Unlike the other raisers, a failing OnError handler is not passed to ReportEventError,
          // which would call OnError again. Its Jqo goes straight to the engine's N.
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(ce);
        }
      }
    }
    [Description("Fired with log information while processing a message.")]
    public event EventHandler<As3senderLogEventArgs> OnLog;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string logType, byte[] logMessage) {
      if (this.OnLog != null) {
        As3senderLogEventArgs e = new As3senderLogEventArgs();
        e.Charset = ((JY)obj).j();
        e._LogType = logType;
        e._LogMessageB = logMessage;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnLog, e);
          }
          else {
            OnLog(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("This event traces the commands sent to the server, and the respective replies.")]
    public event EventHandler<As3senderPITrailEventArgs> OnPITrail;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
      if (this.OnPITrail != null) {
        As3senderPITrailEventArgs e = new As3senderPITrailEventArgs();
        e.Charset = ((JY)obj).j();
        e._Direction = direction;
        e._Message = message;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnPITrail, e);
          }
          else {
            OnPITrail(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("Fired after the server presents its certificate to the client.")]
    public event EventHandler<As3senderSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (this.OnSSLServerAuthentication != null) {
        As3senderSSLServerAuthenticationEventArgs e = new As3senderSSLServerAuthenticationEventArgs();
        e.Charset = ((JY)obj).j();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // accept is a one-element in/out array. Its first element seeds _Accept before the
        // handlers run.
        e._Accept = accept[0];
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnSSLServerAuthentication, e);
          }
          else {
            OnSSLServerAuthentication(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
        // Written back after the handlers finish, even when one threw, so the engine reads
        // whatever _Accept holds at that point. Example: accept starts as {false}; if a handler
        // sets acceptance to true, accept[0] is true when this returns. With no subscribers,
        // accept is left untouched.
        accept[0] = e._Accept;
      }
    }
    [Description("Shows the progress of the secure connection.")]
    public event EventHandler<As3senderSSLStatusEventArgs> OnSSLStatus;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (this.OnSSLStatus != null) {
        As3senderSSLStatusEventArgs e = new As3senderSSLStatusEventArgs();
        e.Charset = ((JY)obj).j();
        e._Message = message;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnSSLStatus, e);
          }
          else {
            OnSSLStatus(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("This event fires when a file starts downloading or uploading.")]
    public event EventHandler<As3senderStartTransferEventArgs> OnStartTransfer;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if (this.OnStartTransfer != null) {
        As3senderStartTransferEventArgs e = new As3senderStartTransferEventArgs();
        e.Charset = ((JY)obj).j();
        e._Direction = direction;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnStartTransfer, e);
          }
          else {
            OnStartTransfer(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    [Description("This event is fired during the file download or upload.")]
    public event EventHandler<As3senderTransferEventArgs> OnTransfer;
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (this.OnTransfer != null) {
        As3senderTransferEventArgs e = new As3senderTransferEventArgs();
        e.Charset = ((JY)obj).j();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._TextB = text;
        try {
          if ((invoker != null) && !(invoker == System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(OnTransfer, e);
          }
          else {
            OnTransfer(this, e);
          }
        }
        catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    /// <summary>
    /// Raises OnError synchronously on the current thread, bypassing InvokeThrough. The Jqo's n and
    /// S become the code and description. These args get no Charset, unlike the ones FireError
    /// builds. With no OnError subscribers, it does nothing.
    /// </summary>
    private void ReportEventError(Jqo ce) {
      if (OnError != null) {
        As3senderErrorEventArgs err = new As3senderErrorEventArgs();
        err._ErrorCode = ce.n();
        err._Description = ce.S();
        OnError(this, err);
      }
    }
    /// <summary>
    /// Null by default, which makes every event run directly on the thread the engine raises it
    /// from.
    /// </summary>
    SynchronizationContext invoker = null;    
    [Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null)]
    public SynchronizationContext InvokeThrough { get { return invoker;} set { invoker = value;} }

    /// <summary>
    /// Posts the handler to the InvokeThrough context and blocks the raising thread until it has
    /// run. The lock on syncObj is held for the whole wait, so a second event from another thread
    /// cannot interleave. The flag is set in a finally block, so the polling loop ends even when
    /// the handler throws. That exception is rethrown here after the wait, so the catch in the
    /// Fire method sees it.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        invoker.Post(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          } catch (System.Reflection.TargetInvocationException ex) {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException. Its
            // InnerException is kept so the original exception can be rethrown after the wait.
            // Other exception types escaping DynamicInvoke are not recorded here.
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);

        while (!finished) {
          // Jq.I receives syncObj and 10 on each pass. The loop ends only once the posted
          // delegate's finally block has set finished.
          Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Reads go to the engine's k and writes to its T, not to syncObj. Neither accessor
      // translates a Jqo into IPWorksEDIAs3senderException.
      get { return ((JY)obj).k(); }
      set { obj.T(value); }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("The identity of the sending system."), Category("AS3Sender"), Browsable(true), DefaultValue("")]
    public string AS3From {
      // Every property below follows this shape: one engine getter and one engine setter, each in
      // a try that rethrows a Jqo as IPWorksEDIAs3senderException built from it. Other exception
      // types pass through unchanged.
      get {
        try {
          return obj.P();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.Ix(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true), Category("AS3Sender"), Description("The identity of the receiving system."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string AS3To {
      get {
        try {
          return obj.a();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.If(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("The version of AS3 being used."), Category("AS3Sender"), DefaultValue("1.0")]
    public string AS3Version {
      get {
        try {
          // This engine getter is k, the same name SyncRoot reaches through a JY cast; the cast
          // there picks a different member.
          return obj.k();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.Ir(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("Collection of files attached to the current message."), Category("AS3Sender"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
    public EDIAttachmentList Attachments {
      get {
        try {
          // Each read wraps the engine's wT result in a new EDIAttachmentList, so two reads return
          // different wrapper objects. The property has no setter.
          return new EDIAttachmentList(obj.wT(), false);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DefaultValue(As3senderCompressionFormats.cfNone), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("AS3Sender"), Description("The compression format (if any) to use.")]
    public As3senderCompressionFormats CompressionFormat {
      get {
        try {
          // This getter reads through a cast to AsyncAs2SenderEngine, while the setter calls o on
          // obj directly. The int is cast to the enum without a range check, so an unlisted number
          // comes back as an unnamed enum value.
          return (As3senderCompressionFormats) ((AsyncAs2SenderEngine)obj).n();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.o((int)value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false), Category("AS3Sender"), Description("This shows whether the component is connected.")]
    public bool Connected {
      get {
        try {
          // Read-only: the connection state can only be changed by operations such as Logon and
          // Logoff, not assigned.
          return obj.L();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("The EDI or other data to be sent."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AS3Sender"), Browsable(false)]
    public EDIData EDIData {
      get {
        try {
          // A null from the engine stays null instead of becoming an empty EDIData. The setter
          // passes the value's Unwrap() result, or null when the property is cleared.
          Jex ret = ((AsyncAs2SenderEngine)obj).k();
          return ret == null ? null : new EDIData(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.k(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeEDIData() {
      // Follows the designer's ShouldSerialize convention: EDIData is only written out when it is
      // non-null.
      return this.EDIData != null;
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue("3DES"), Description("The algorithm used to encrypt the EDI data."), Category("AS3Sender"), Browsable(true)]
    public string EncryptionAlgorithm {
      get {
        try {
          // Read through the AsyncAs2SenderEngine cast; the setter's L is the same call the
          // constructor uses to seed "3DES".
          return ((AsyncAs2SenderEngine)obj).X();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.L(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("A set of properties related to firewall access."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS3Sender")]
    public Firewall Firewall {
      get {
        try {
          // Same null-preserving wrap as EDIData: a null hP from the engine gives a null Firewall,
          // and assigning null passes null through.
          hP ret = obj.B();
          return ret == null ? null : new Firewall(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.ye(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      // Firewall is serialized by the designer only when the getter returns non-null.
      return this.Firewall != null;
    }
    [Category("AS3Sender"), Description("The last reply from the FTP server."), DefaultValue(""), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(true)]
    public string FTPLastReply {
      get {
        try {
          // Read-only; the value comes from the engine's D on every read.
          return obj.D();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Category("AS3Sender"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.AQ();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // Goes to bK; the constructor does not seed this property.
          obj.bK(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DefaultValue(""), Browsable(true), Category("AS3Sender"), Description("The path to a directory for logging."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string LogDirectory {
      get {
        try {
          return obj.E();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // R is also what the constructor calls with "" to seed this property.
          obj.R(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [ReadOnly(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(true), Description("The log file written."), Category("AS3Sender")]
    public string LogFile {
      get {
        try {
          // Read-only and read through the AsyncAs2SenderEngine cast.
          return ((AsyncAs2SenderEngine)obj).M();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DefaultValue("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("Used to indicate the options requested for the MDN receipt."), Category("AS3Sender")]
    public string MDNOptions {
      get {
        try {
          return obj.z();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // YY is the same setter the constructor uses to install the default options string shown
          // in this property's DefaultValue.
          obj.YY(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("The MDN receipt returned from the server."), Category("AS3Sender")]
    public MDNReceipt MDNReceipt {
      get {
        try {
          // A null JBu from the engine gives a null MDNReceipt; otherwise a new wrapper is built
          // on each read.
          JBu ret = obj.wd();
          return ret == null ? null : new MDNReceipt(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.YW(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeMDNReceipt() {
      // MDNReceipt is serialized only while one is present.
      return this.MDNReceipt != null;
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("AS3Sender"), Description("The system to which an MDN should be directed.")]
    public string MDNTo {
      get {
        try {
          return obj.wj();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.Yp(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AS3Sender"), Browsable(false), Description("The Id of the message."), DefaultValue("")]
    public string MessageId {
      get {
        try {
          // The getter calls the argument-less ys and the setter calls YD.
          return obj.ys();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.YD(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("The Message Integrity Check(s) (one-way hash) of the outgoing message."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("AS3Sender")]
    public string OriginalContentMIC {
      get {
        try {
          return obj.ww();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.Yx(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DefaultValue(true), Description("This controls whether or not to direct the server into a passive mode. It is recommended if behind a firewall."), Category("AS3Sender"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool Passive {
      get {
        try {
          return obj.Pk();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // yl is the setter the constructor calls with true, matching this property's
          // DefaultValue.
          obj.yl(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("AS3Sender"), Description("This is the password used to log in.")]
    public string Password {
      get {
        try {
          // Returns the engine's stored value as a plain string.
          return obj.w();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.yI(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The public key certificate for the MDN receipt signature."), Category("AS3Sender")]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate ReceiptSignerCert {
      get {
        try {
          // Each of the certificate properties below wraps the engine's No in a new Certificate,
          // or returns null when the engine holds none.
          No ret = obj.wL();
          return ret == null ? null : new Certificate(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.Yo(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeReceiptSignerCert() {
      // Like the other ShouldSerialize methods, this returns true only when a certificate is
      // present.
      return ReceiptSignerCert != null;
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("The public key certificates of the recipients for this message."), Category("AS3Sender")]
    public CertificateList RecipientCerts {
      get {
        try {
          // Each read builds a new CertificateList over the engine's wc result. The property has
          // no setter.
          return new CertificateList(obj.wc(), false);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("AS3Sender"), Description("This is the domain name or IP address of the FTP server.")]
    public string RemoteHost {
      get {
        try {
          return obj.AI();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // by is what the constructor calls with "" to seed this property.
          obj.by(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("This is the port for the FTP service (default is 21)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(21), Category("AS3Sender")]
    public int RemotePort {
      get {
        try {
          // This X returns an int, while EncryptionAlgorithm reads a string X through the
          // AsyncAs2SenderEngine cast, so the two are different members.
          return obj.X();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.yy(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("Signature algorithm to be used in outgoing messages."), Category("AS3Sender"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), DefaultValue("sha-256")]
    public string SignatureAlgorithm {
      get {
        try {
          return obj.wn();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // YG also seeds "sha-256" in the constructor.
          obj.YG(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS3Sender"), Description("Contains the certificate to use when signing messages.")]
    public Certificate SigningCert {
      get {
        try {
          No ret = obj.wk();
          return ret == null ? null : new Certificate(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // Passing null clears the signing certificate on the engine.
          obj.YU(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCert() {
      return SigningCert != null;
    }
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), Category("AS3Sender")]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          No ret = obj.PP();
          return ret == null ? null : new Certificate(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // yN receives the unwrapped certificate, or null to clear it.
          obj.yN(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      return SSLAcceptServerCert != null;
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The certificate to be used during SSL negotiation."), Category("AS3Sender")]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public Certificate SSLCert {
      get {
        try {
          No ret = obj.PG();
          return ret == null ? null : new Certificate(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // ym receives the unwrapped certificate, or null.
          obj.ym(value == null ? null : value.Unwrap());
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      return SSLCert != null;
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(As3senderSSLProviders.sslpAutomatic), Category("AS3Sender"), Description("This specifies the SSL/TLS implementation to use.")]
    public As3senderSSLProviders SSLProvider {
      get {
        try {
          // The int from Fz is cast to the enum without validation; the setter casts back for Da,
          // which the constructor seeds with 0.
          return (As3senderSSLProviders) obj.Fz();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.Da((int)value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("AS3Sender"), Description("The server certificate for the last established connection."), ReadOnly(true)]
    public Certificate SSLServerCert {
      get {
        try {
          // Read-only; the value is filled by the engine when a connection is established.
          No ret = obj.Ab();
          return ret == null ? null : new Certificate(ret);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      // Always false, so the designer never writes out this read-only server value.
      return false;
    }
    [Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used."), Browsable(true), DefaultValue(As3senderSSLStartModes.sslNone), Category("AS3Sender"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public As3senderSSLStartModes SSLStartMode {
      get {
        try {
          // Pf's int is cast directly to the enum; yT is the setter the constructor seeds with 3.
          return (As3senderSSLStartModes) obj.Pf();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.yT((int)value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [DefaultValue(""), Category("AS3Sender"), Description("The subject of the message."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string Subject {
      get {
        try {
          return obj.wX();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.YL(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Browsable(true), DefaultValue(60), Description("A timeout for the component."), Category("AS3Sender"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Timeout {
      get {
        try {
          // The getter is q and the setter cv. The constructor seeds cv with 0x3c.
          return obj.q();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          obj.cv(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }
    [Description("This property contains the user identifier to use to log in."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Category("AS3Sender")]
    public string User {
      get {
        try {
          return obj.t();
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
      set {
        try {
          // yK also receives "" from the constructor.
          obj.yK(value);
        } catch (Jqo e) { throw new IPWorksEDIAs3senderException(e); }
      }
    }

    /// <summary>
    /// The overloads without a token pass CancellationToken.None, so those calls cannot be
    /// cancelled through a token.
    /// </summary>
    public Task Abort() {
      return Abort(CancellationToken.None);
    }

    /// <summary>
    /// RTKCheck runs before the guard, so a license failure throws before any waiting. If WaitAsync
    /// is cancelled, the OperationCanceledException is not a Jqo and leaves unwrapped;
    /// abortGuardTaken stays false, so finally releases nothing.
    /// </summary>
    public async Task Abort(CancellationToken cancellationToken) {
      RTKCheck();
      bool abortGuardTaken = false;
      try {
        // The guard is taken only while not disposed. abortGuardTaken records whether this call
        // owns the slot, so finally releases exactly what it took.
        if (!disposed) { await AbortGuard.WaitAsync(cancellationToken); abortGuardTaken = true; }
        // The token is handed to the engine through n only after the guard is held, so a call
        // still waiting for its turn does not replace the token of the call that is running.
        obj.n(cancellationToken);
        await obj.S();
      }
      catch (Jqo e) {
        // Only Jqo is translated. A cancellation found in its inner chain is rethrown by
        // CheckCancelException; anything else becomes IPWorksEDIAs3senderException.
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        // Runs whether the call succeeded, failed or was cancelled, so the engine is handed None
        // again before the guard is released.
        obj.n(CancellationToken.None);
        // Release is skipped after disposal, because Dispose has already disposed the semaphore.
        if (abortGuardTaken && !disposed) AbortGuard.Release();
      }
    }

    public Task ChangeRemotePath(string remotePath) {
      return ChangeRemotePath(remotePath, CancellationToken.None);
    }

    /// <summary>
    /// Same guard, token and error pattern as Abort, forwarding remotePath to the engine's yc.
    /// </summary>
    public async Task ChangeRemotePath(string remotePath, CancellationToken cancellationToken) {
      RTKCheck();
      bool changeRemotePathGuardTaken = false;
      try {
        if (!disposed) { await ChangeRemotePathGuard.WaitAsync(cancellationToken); changeRemotePathGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.yc(remotePath);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (changeRemotePathGuardTaken && !disposed) ChangeRemotePathGuard.Release();
      }
    }

    public Task<string> Config(string configurationString) {
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// Config answers four keys itself. Any other string goes to the engine under ConfigGuard.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      string ret;
      // The four keys are matched with == (exact and case-sensitive), and their answers skip
      // RTKCheck, the guard and the engine. Example: "NodeID" returns wB.a(), while "nodeid" falls
      // through to the engine.
      if (configurationString == "NodeID"){
        ret = wB.a();
        return ret;
      }
      else if (configurationString == "BuildInfo"){
        ret = "22.0.8797";
        return ret;
      }
      else if (configurationString == "MajorVersion"){
        ret = "22";
        return ret;
      }
      else if (configurationString == "LicenseInfo"){
        // M.W receives rtk, which may still be null if no key was set or fetched.
        ret = M.W(93, typeof(As3sender), rtk, "");
    return ret;
      }
      var UseFIPSCompliantAPIVar = configurationString;
      // Matches a case-insensitive prefix after leading whitespace and requires '=' after the
      // first character. Example: " usefipscompliantapi=true" calls M.N(rtk) before RTKCheck and
      // is then also passed to the engine; "UseFIPSCompliantAPI" alone is not matched.
      if (UseFIPSCompliantAPIVar != null && UseFIPSCompliantAPIVar.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && UseFIPSCompliantAPIVar.IndexOf('=') > 0) M.N(rtk);
      RTKCheck();
      bool configGuardTaken = false;
      try {
        if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configGuardTaken = true; }
        ((JY)obj).n(cancellationToken);
        // The engine's U receives the whole string and produces the returned text.
        ret = await obj.U(configurationString);
        return ret;
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        ((JY)obj).n(CancellationToken.None);
        // Same disposal rule as the other operations: no Release once the guard has been disposed.
        if (configGuardTaken && !disposed) ConfigGuard.Release();
      }
    }

    public Task DeleteFile(string fileName) {
      return DeleteFile(fileName, CancellationToken.None);
    }

    /// <summary>
    /// Forwards fileName to yb under DeleteFileGuard, using the common token and error pattern.
    /// </summary>
    public async Task DeleteFile(string fileName, CancellationToken cancellationToken) {
      RTKCheck();
      bool deleteFileGuardTaken = false;
      try {
        if (!disposed) { await DeleteFileGuard.WaitAsync(cancellationToken); deleteFileGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.yb(fileName);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (deleteFileGuardTaken && !disposed) DeleteFileGuard.Release();
      }
    }

    public Task GetFileSize(string fileName) {
      return GetFileSize(fileName, CancellationToken.None);
    }

    /// <summary>
    /// The engine's Ih is awaited under GetFileSizeGuard. The task carries no value, so any result
    /// reaches the caller through the engine's state or events, not through this task.
    /// </summary>
    public async Task GetFileSize(string fileName, CancellationToken cancellationToken) {
      RTKCheck();
      bool getFileSizeGuardTaken = false;
      try {
        if (!disposed) { await GetFileSizeGuard.WaitAsync(cancellationToken); getFileSizeGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.Ih(fileName);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (getFileSizeGuardTaken && !disposed) GetFileSizeGuard.Release();
      }
    }

    public Task GetFileTime(string fileName) {
      return GetFileTime(fileName, CancellationToken.None);
    }

    /// <summary>
    /// Like GetFileSize, this returns a plain Task; IZ is awaited under GetFileTimeGuard.
    /// </summary>
    public async Task GetFileTime(string fileName, CancellationToken cancellationToken) {
      RTKCheck();
      bool getFileTimeGuardTaken = false;
      try {
        if (!disposed) { await GetFileTimeGuard.WaitAsync(cancellationToken); getFileTimeGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.IZ(fileName);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (getFileTimeGuardTaken && !disposed) GetFileTimeGuard.Release();
      }
    }

    public Task ListDirectory(string filesToList) {
      return ListDirectory(filesToList, CancellationToken.None);
    }

    /// <summary>
    /// yA is awaited under ListDirectoryGuard. While it runs, entries may reach callers as
    /// OnDirList events raised through FireDirList.
    /// </summary>
    public async Task ListDirectory(string filesToList, CancellationToken cancellationToken) {
      RTKCheck();
      bool listDirectoryGuardTaken = false;
      try {
        if (!disposed) { await ListDirectoryGuard.WaitAsync(cancellationToken); listDirectoryGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.yA(filesToList);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (listDirectoryGuardTaken && !disposed) ListDirectoryGuard.Release();
      }
    }

    public Task ListDirectoryLong(string filesToList) {
      return ListDirectoryLong(filesToList, CancellationToken.None);
    }

    /// <summary>
    /// Same pattern as ListDirectory, but it uses ListDirectoryLongGuard and the engine's yW.
    /// Because the guards differ, a short and a long listing are not serialized against each other
    /// here.
    /// </summary>
    public async Task ListDirectoryLong(string filesToList, CancellationToken cancellationToken) {
      RTKCheck();
      bool listDirectoryLongGuardTaken = false;
      try {
        if (!disposed) { await ListDirectoryLongGuard.WaitAsync(cancellationToken); listDirectoryLongGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.yW(filesToList);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (listDirectoryLongGuardTaken && !disposed) ListDirectoryLongGuard.Release();
      }
    }

    public Task Logoff() {
      return Logoff(CancellationToken.None);
    }

    /// <summary>
    /// Awaits the engine's i under LogoffGuard. Logon and Logoff use separate guards, so these
    /// guards do not serialize a logoff against a logon that is still running.
    /// </summary>
    public async Task Logoff(CancellationToken cancellationToken) {
      RTKCheck();
      bool logoffGuardTaken = false;
      try {
        if (!disposed) { await LogoffGuard.WaitAsync(cancellationToken); logoffGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.i();
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (logoffGuardTaken && !disposed) LogoffGuard.Release();
      }
    }

    public Task Logon() {
      return Logon(CancellationToken.None);
    }

    /// <summary>
    /// Awaits the engine's j under LogonGuard, with the token handed over and reset like every
    /// other operation.
    /// </summary>
    public async Task Logon(CancellationToken cancellationToken) {
      RTKCheck();
      bool logonGuardTaken = false;
      try {
        if (!disposed) { await LogonGuard.WaitAsync(cancellationToken); logonGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.j();
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (logonGuardTaken && !disposed) LogonGuard.Release();
      }
    }

    public Task ReadReceipt(string filename) {
      return ReadReceipt(filename, CancellationToken.None);
    }

    /// <summary>
    /// Forwards filename to Id under ReadReceiptGuard. It can run alongside VerifyReceipt, since
    /// that operation has its own guard.
    /// </summary>
    public async Task ReadReceipt(string filename, CancellationToken cancellationToken) {
      RTKCheck();
      bool readReceiptGuardTaken = false;
      try {
        if (!disposed) { await ReadReceiptGuard.WaitAsync(cancellationToken); readReceiptGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.Id(filename);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (readReceiptGuardTaken && !disposed) ReadReceiptGuard.Release();
      }
    }

    public Task Reset() {
      return Reset(CancellationToken.None);
    }

    /// <summary>
    /// The engine's argument-less U is awaited here, while Config calls an overload of U that takes
    /// the configuration string.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      bool resetGuardTaken = false;
      try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.U();
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (resetGuardTaken && !disposed) ResetGuard.Release();
      }
    }

    public Task Send(string filename) {
      return Send(filename, CancellationToken.None);
    }

    /// <summary>
    /// Forwards filename to IG under SendGuard, so concurrent Send calls on one instance run one at
    /// a time.
    /// </summary>
    public async Task Send(string filename, CancellationToken cancellationToken) {
      RTKCheck();
      bool sendGuardTaken = false;
      try {
        if (!disposed) { await SendGuard.WaitAsync(cancellationToken); sendGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.IG(filename);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (sendGuardTaken && !disposed) SendGuard.Release();
      }
    }

    public Task SendFTPCommand(string command) {
      return SendFTPCommand(command, CancellationToken.None);
    }

    /// <summary>
    /// Forwards the raw command text to Ip without inspecting it. Replies can be seen through
    /// OnPITrail and FTPLastReply.
    /// </summary>
    public async Task SendFTPCommand(string command, CancellationToken cancellationToken) {
      RTKCheck();
      bool sendFTPCommandGuardTaken = false;
      try {
        if (!disposed) { await SendFTPCommandGuard.WaitAsync(cancellationToken); sendFTPCommandGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.Ip(command);
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (sendFTPCommandGuardTaken && !disposed) SendFTPCommandGuard.Release();
      }
    }

    public Task VerifyReceipt() {
      return VerifyReceipt(CancellationToken.None);
    }

    /// <summary>
    /// Awaits the engine's Ld under VerifyReceiptGuard; failures arrive as
    /// IPWorksEDIAs3senderException, or as TaskCanceledException when cancelled.
    /// </summary>
    public async Task VerifyReceipt(CancellationToken cancellationToken) {
      RTKCheck();
      bool verifyReceiptGuardTaken = false;
      try {
        if (!disposed) { await VerifyReceiptGuard.WaitAsync(cancellationToken); verifyReceiptGuardTaken = true; }
        obj.n(cancellationToken);
        await obj.Ld();
      }
      catch (Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIAs3senderException(e);
      }
      finally {
        obj.n(CancellationToken.None);
        if (verifyReceiptGuardTaken && !disposed) VerifyReceiptGuard.Release();
      }
    }
  }
}
