/*
 * Wraps a request-processing engine as a designer-visible component that parses incoming
 * GISB/NAESB HTTP requests, holds PGP keyring data and builds and sends responses. The constructor
 * creates the engine, seeds its settings to match the properties' DefaultValue attributes, then
 * validates a license through one of four branches. Each property forwards to an engine getter or
 * setter and rewraps engine Jqo exceptions as IPWorksEDIGisbreceiverException. Each async method
 * checks the runtime key, waits on its own one-slot semaphore, hands the caller's token to the
 * engine only for that call, and clears the token afterwards. FireError and FireLog raise the
 * events, posting them to InvokeThrough when that context differs from the current one.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;    // For Task
using System.Threading;    // For SemaphoreSlim

using nsoftware.async.IPWorksEDI;



namespace nsoftware.async.IPWorksEDI {
  using alviVia;
  /// <summary>
///   The Gisbreceiver class is used to read and process incoming GISB/NAESB requests.
/// </summary>
  [LicenseProvider(typeof(GisbreceiverExtraValues))]
  [DefaultEvent("OnLog")]
  public class Gisbreceiver : System.ComponentModel.Component, JgP {
    /// <summary>
    /// Shared by all instances as the key given to LicenseManager.LockContext and UnlockContext, so
    /// the context swap in the constructor unlocks with the same object it locked with.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// No code in this class assigns it, so GetHttpContext falls through to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    
    /// <summary>
    /// The engine behind every property and method; it is built with this component and syncObj.
    /// </summary>
    private GisbReceiverEngine obj;
    /// <summary>
    /// Lock object shared with the engine; InvokeEvent holds it for the whole wait on a posted
    /// handler.
    /// </summary>
    private object syncObj;
    #region Design-Time Support




    /// <summary>
    /// Returning false keeps the designer from writing GISBData into generated code, even though
    /// that property is marked for content serialization.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeGISBData() {
      return false;
    }

    /// <summary>
    /// Any exception from the lookup is swallowed and turned into null, which the constructor reads
    /// as having no web context.
    /// </summary>
    static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); } catch {
        return null;
      };
    }
    
    /// <summary>
    /// Always null here, so GetHttpContext returns null unless httpCtx holds a value.
    /// </summary>
    static object GetHttpContextBase() {
      return null;
    }
    #endregion
    #region ComponentModel.Component Overrides

    /// <summary>
    /// Runtime key, set by the string constructors, the RuntimeLicense setter or the RuntimeLicense
    /// getter, and passed to RTKCheck and the LicenseInfo query in Config.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Set only by the last constructor branch; MyDispose disposes it and clears the field.
    /// </summary>
    private System.ComponentModel.License lob = null;

    /// <summary>
    /// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so a
    /// cancelled call surfaces as cancellation instead of as IPWorksEDIGisbreceiverException. For
    /// example, a Jqo whose inner exception is a TaskCanceledException is replaced by that inner
    /// exception; if the chain has none, the method returns and the caller wraps the original.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }
    }

    /// <summary>
    /// The chained constructor runs first, so obj exists before the context is handed over; a null
    /// context leaves the engine untouched.
    /// </summary>
    public Gisbreceiver(object uiContext) : this() {
      if (uiContext != null) {
        obj.SetHttpContext(uiContext);
      }
    }

    public Gisbreceiver() : this(null, null) {
    }

    public Gisbreceiver(string rtk) : this(null, rtk) {
    }

    public Gisbreceiver(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Set once by Dispose(bool). After that, the async methods neither wait on nor release their
    /// semaphores, so they never touch a disposed SemaphoreSlim.
    /// </summary>
    private bool disposed = false;

    /// <summary>
    /// One single-slot semaphore per public async method: two calls to the same method run one
    /// after the other, while calls to different methods can overlap.
    /// </summary>
    SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim CreateResponseGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ParseFormDataGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ParseRequestGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ProcessRequestGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ReadRequestGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim SendResponseGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim SetPGPParamGuard = new SemaphoreSlim(1, 1);




    /// <summary>
    /// True once a key check has passed or JY.F() returned true in the constructor; RTKCheck does
    /// nothing while it is set.
    /// </summary>
    bool rtk_pass;

    /// <summary>
    /// Every other constructor ends here.
    /// </summary>
    public Gisbreceiver(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container lets the container dispose this component along with its other
      // members.
      if (container != null) container.Add(this);
      try {
        // syncObj must exist before the engine, because the engine is constructed with it.
        syncObj = new Object();
        obj = new GisbReceiverEngine(this, syncObj);
        ((JY)obj).E("IPWorksEDI");
        ((JY)obj).C("8797");
        // Seeds the engine with empty strings, empty byte arrays and "ok" for the request status,
        // the same values named in the DefaultValue attributes on LogDirectory, RequestHeaders,
        // RequestStatus, ServerId, TransactionId and ReceiptSigningProtocol.
        obj.SetLogDirectory("");
        obj.SetPgpKeyData(new byte[0]);
        obj.SetReceiptSecurity("");
        obj.SetRequestHeaders("");
        obj.SetRequestStatus("ok");
        obj.SetPgpSignerKeyData(new byte[0]);
        obj.SetServerId("");
        obj.SetTransactionId("");
      } catch (Jqo) {
      }
      // Only the first matching branch runs. With an explicit key, RTKCheck runs at once, so any
      // exception from the key check leaves the constructor.
      if (JY.F()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so it is swapped under a lock on the
        // LicenseManager type and restored in finally, and other callers see their own context
        // again afterwards.
        lock (typeof (System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // e is installed as the context for this single Validate call only.
            System.ComponentModel.LicenseManager.CurrentContext = new e();
            // LockContext stops other code from replacing CurrentContext until UnlockContext is
            // called with the same object.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The returned license is discarded and any failure is swallowed, so this branch never
            // throws and never sets lob.
            System.ComponentModel.LicenseManager.Validate(typeof (Gisbreceiver), this);
          } catch (Exception) {
          } finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else {
        // Here the license is kept in lob for disposal, and a failed validation propagates out of
        // the constructor as LicenseManager.Validate's exception.
        lob = System.ComponentModel.LicenseManager.Validate(typeof (Gisbreceiver), this);
      }
    }

    /// <summary>
    /// The setter ignores its value, so designer serialization cannot change the text.
    /// </summary>
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorksEDI.AboutGisbreceiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set { }
    }

    

    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("GISBReceiver")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A key already held is returned as is. Otherwise M.G is asked on each read, and if it
      // throws, rtk stays as it was; null becomes "", so with no key and a throwing M.G the result
      // is "".
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int code = 0;
          rtk = M.G(98, typeof(Gisbreceiver), ref code);
        } catch (Exception) {
        }
        return rtk ?? "";
      }
      // Null and empty values are ignored, so they cannot clear a key. "-" first becomes the key
      // because its length is 1, then the second test sets rtk to null, making "-" the one value
      // that clears it.
      set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
    }
    /// <summary>
    /// The check runs at most once per instance. If M.k throws, rtk_pass stays
    /// false and the next call checks again.
    /// </summary>
    private void RTKCheck() {
      if(!rtk_pass) {
        M.k(98, typeof(Gisbreceiver), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// lob is nulled so a second call does not dispose it again; obj stays assigned and is disposed
    /// on every call.
    /// </summary>
    private void MyDispose() {
      if(lob != null) { lob.Dispose(); lob = null; }
      if(obj != null) obj.Dispose();
    }    
    

    /// <summary>
    /// MyDispose runs on every call, the semaphores are disposed only on the first, and
    /// base.Dispose runs even when an earlier step throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();  
        if (!disposed) {
          // Set before the guards are disposed, so methods still in flight skip the Release of a
          // semaphore that is about to be disposed.
          disposed = true;
          
          ConfigGuard.Dispose();
          CreateResponseGuard.Dispose();
          ParseFormDataGuard.Dispose();
          ParseRequestGuard.Dispose();
          ProcessRequestGuard.Dispose();
          ReadRequestGuard.Dispose();
          ResetGuard.Dispose();
          SendResponseGuard.Dispose();
          SetPGPParamGuard.Dispose();
        }
      } finally {
        base.Dispose(disposing);
      }
    }
    #endregion
    
    #region Events
    
    [Description("Information about errors during data delivery.")]
    public event EventHandler<GisbreceiverErrorEventArgs> OnError;
    
    /// <summary>
    /// Returns at once when no handler is attached. The arguments carry obj.j() as Charset plus the
    /// code and description.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        GisbreceiverErrorEventArgs e = new GisbreceiverErrorEventArgs();
        e.Charset = obj.j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try
        {
          // The handler is posted through InvokeEvent only when InvokeThrough is set to a context
          // other than the caller's; with no context, or the same one, it runs directly on this
          // thread.
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else {
            OnError(this, e);
          }
        } catch(Exception ex) { 
          // A handler exception does not reach the engine's caller: it is wrapped in a Jqo with
          // code -1 and handed to obj.N.
          Jqo ipwex = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(ipwex);
        }
      }
    }
    

    [Description("Fired with log information while processing a message.")]
    public event EventHandler<GisbreceiverLogEventArgs> OnLog;
    
    /// <summary>
    /// Same dispatch as FireError. logMessage is stored as the given array, not copied, so a
    /// handler that changes it changes the caller's bytes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string logType, byte[] logMessage) {
      if (OnLog != null) {
        GisbreceiverLogEventArgs e = new GisbreceiverLogEventArgs();
        e.Charset = obj.j();
        e._LogType = logType;
        e._LogMessageB = logMessage;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          } else {
            OnLog(this, e);
          }
        } catch(Exception ex) {
          Jqo ipwex = new Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
        // A Log handler error is reported through OnError first and then passed to obj.N, as in
        // FireError.
        this.ReportEventError(ipwex);
          obj.N(ipwex);
        }
      }
    }
    
    /// <summary>
    /// Raises OnError directly on the current thread even when InvokeThrough is set, using ce.n()
    /// as the error code and ce.S() as the description. Unlike FireError it sets no Charset and
    /// catches nothing from the handler.
    /// </summary>
    private void ReportEventError(Jqo ce) {
      if (OnError != null) {
        GisbreceiverErrorEventArgs errArgs = new GisbreceiverErrorEventArgs();
        errArgs._ErrorCode = ce.n();
        errArgs._Description = ce.S();
        OnError(this, errArgs);
      }
    }

    #endregion
    
    #region Properties

    /// <summary>
    /// Null means every event is raised on the thread that fires it.
    /// </summary>
    private SynchronizationContext invoker;

    /// <summary>
/// If set to a valid Control, all event calls are synchronized through it.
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

    /// <summary>
    /// Blocks the firing thread until the handler has finished on the target context. Because
    /// syncObj stays locked for the whole wait, only one posted event per component is in flight at
    /// a time.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        // The caller is held here until the handler has run on the target context. Setting
        // finished in a finally block means a handler that throws still ends the wait; that
        // exception is raised inside the posted callback on the target context and rethrown
        // after the wait, so the catch blocks in FireError and FireLog see it.
        this.invoker.Post((object obj) => {
          try {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException, so only its
            // InnerException is kept to rethrow the handler's own error.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);
        while (!finished) {
          // The loop checks finished around each Jq.I(syncObj, 10) call and ends only once the
          // posted callback's finally block has run.
          Jq.I(syncObj, 10);
        }
        // Rethrown on the firing thread, so the catch blocks in FireError and FireLog handle it as
        // if the handler had run directly.
        if (handlerError != null) throw handlerError;
      }    }


    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Stored by the engine, not in a field here: the getter reads JY.k() and the setter calls
      // obj.T.
      get { return ((JY)obj).k(); }
      set {
        obj.T(value);
      }
    }
    
    /// <summary>
    /// Collection of data elements for the client's request.
    /// </summary>
    [Description("Collection of data elements for the client's request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("GISBReceiver")]
    public GISBElementList DataElements {
      get {
        try {
          // A new GISBElementList is built over obj.GetFormFields() on each read, with false as
          // its second argument, so callers should hold a reference rather than reread the
          // property in a loop.
          return new GISBElementList(obj.GetFormFields(), false);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    /// <summary>
    /// The identity of the sending system.
    /// </summary>
    [Description("The identity of the sending system.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string DataFrom {
      get {
        try {
          // Each accessor wraps a Jqo from the engine in IPWorksEDIGisbreceiverException; other
          // exception types pass through unchanged.
          return obj.GetFrom();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The identity of the receiving system.
    /// </summary>
    [Description("The identity of the receiving system.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string DataTo {
      get {
        try {
          return obj.GetTo();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// If the client sent an error notification, the error message.
    /// </summary>
    [Description("If the client sent an error notification, the error message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string ErrorMessage {
      get {
        try {
          return obj.GetErrorText();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The EDI Payload of the message.
    /// </summary>
    [Description("The EDI Payload of the message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    [Category("GISBReceiver")]
    public GISBData GISBData {
      get {
        try {
        // A null engine value yields null, not an empty wrapper; otherwise each read creates a new
        // GISBData over the engine's value.
        JBt val = obj.GetEdiData();
        return val != null ? new GISBData(val) : null;
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The version of the GISB/NAESB protocol used.
    /// </summary>
    [Description("The version of the GISB/NAESB protocol used.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("1.4")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string GISBVersion {
      get {
        try {
          // Read-only: there is no setter, so the value comes from the engine alone.
          return obj.GetVersion();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The path to a directory for logging.
    /// </summary>
    [Description("The path to a directory for logging.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string LogDirectory {
      get {
        try {
          return obj.GetLogDirectory();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          // The constructor seeds this with "", matching its DefaultValue.
          obj.SetLogDirectory(value);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The log file written.
    /// </summary>
    [Description("The log file written.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string LogFile {
      get {
        try {
          return obj.GetLogFile();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// Public keyring data.
    /// </summary>
    [Description("Public keyring data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("GISBReceiver")]
    public byte[] PublicKeyringDataB {
      get {
        try {
            // Returns the array the engine gives back, with no copy made here.
            return obj.GetPgpKeyData();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          // The setter stores a clone, so later writes to the caller's array do not reach the
          // engine; null is passed as null.
          obj.SetPgpKeyData((value == null) ? null : (byte[])value.Clone());
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    /// <summary>
    /// Public keyring data.
    /// </summary>
    [Description("Public keyring data.")]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string PublicKeyringData {
      get {
        // A string view of the same key data as PublicKeyringDataB, converted with Joz.Y and Joz.j
        // using obj.j(), the value the events report as Charset; setting either property replaces
        // what both read.
        try { return Joz.Y(obj.GetPgpKeyData(), obj.j()); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try { obj.SetPgpKeyData(Joz.j(value, obj.j())); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    public void SetPublicKeyringData(byte[] value, int offset, int length) {
      try {
        // The result of JqY.S over value, offset and length becomes the key data that
        // PublicKeyringDataB and PublicKeyringData read.
        obj.SetPgpKeyData(JqY.S(value, offset, length));
      } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
    }

    /// <summary>
    /// The protocol used to sign the receipt, if any.
    /// </summary>
    [Description("The protocol used to sign the receipt, if any.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string ReceiptSigningProtocol {
      get {
        try {
          // The constructor seeds this with "", matching its DefaultValue.
          return obj.GetReceiptSecurity();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          obj.SetReceiptSecurity(value);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The type of receipt to be returned, if any.
    /// </summary>
    [Description("The type of receipt to be returned, if any.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string ReceiptType {
      get {
        try {
          // Read-only: ReceiptType has no setter here.
          return obj.GetReceiptReportType();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The HTTP request to be processed.
    /// </summary>
    [Description("The HTTP request to be processed.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("GISBReceiver")]
    public byte[] RequestB {
      get {
        try {
            // Shares the engine's request body with Request and SetRequest.
            return obj.GetRequestBody();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          // A clone is stored, so later writes to the caller's array do not alter the stored
          // request; null is passed as null.
          obj.SetRequestBody((value == null) ? null : (byte[])value.Clone());
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    /// <summary>
    /// The HTTP request to be processed.
    /// </summary>
    [Description("The HTTP request to be processed.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Browsable(false)]
    [Category("GISBReceiver")]
    public string Request {
      get {
        // String view of the request body, converted with obj.j() like PublicKeyringData.
        try { return Joz.Y(obj.GetRequestBody(), obj.j()); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try { obj.SetRequestBody(Joz.j(value, obj.j())); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    public void SetRequest(byte[] value, int offset, int length) {
      try {
        // Stores the result of JqY.S over value, offset and length as the request body read by
        // RequestB and Request.
        obj.SetRequestBody(JqY.S(value, offset, length));
      } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
    }

    /// <summary>
    /// The HTTP headers in the request.
    /// </summary>
    [Description("The HTTP headers in the request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string RequestHeaders {
      get {
        try {
          // The constructor seeds this with "", matching its DefaultValue.
          return obj.GetRequestHeaders();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          obj.SetRequestHeaders(value);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The status of the request.
    /// </summary>
    [Description("The status of the request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("ok")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string RequestStatus {
      get {
        try {
          // The constructor seeds this with "ok", matching its DefaultValue.
          return obj.GetRequestStatus();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          obj.SetRequestStatus(value);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The response generated by the component.
    /// </summary>
    [Description("The response generated by the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    [Category("GISBReceiver")]
    public byte[] ResponseB {
      get {
        try {
            // No setter: ResponseB and Response only read the body the engine holds.
            return obj.GetResponseBody();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    /// <summary>
    /// The response generated by the component.
    /// </summary>
    [Description("The response generated by the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string Response {
      get {
        // Converted with obj.j() like Request, from the same body as ResponseB.
        try { return Joz.Y(obj.GetResponseBody(), obj.j()); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    /// <summary>
    /// The response headers generated by the component.
    /// </summary>
    [Description("The response headers generated by the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Category("GISBReceiver")]
    public string ResponseHeaders {
      get {
        try {
          // Read-only: there is no setter for the response headers.
          return obj.GetResponseHeaders();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// Secret keyring data.
    /// </summary>
    [Description("Secret keyring data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("GISBReceiver")]
    public byte[] SecretKeyringDataB {
      get {
        try {
            // Shares the engine's signer key data with SecretKeyringData and SetSecretKeyringData.
            return obj.GetPgpSignerKeyData();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          // A clone is stored, so later writes to the caller's array do not alter the key data;
          // null is passed as null.
          obj.SetPgpSignerKeyData((value == null) ? null : (byte[])value.Clone());
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    /// <summary>
    /// Secret keyring data.
    /// </summary>
    [Description("Secret keyring data.")]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string SecretKeyringData {
      get {
        // String view of the same signer key data as SecretKeyringDataB, converted with obj.j().
        try { return Joz.Y(obj.GetPgpSignerKeyData(), obj.j()); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try { obj.SetPgpSignerKeyData(Joz.j(value, obj.j())); }
        catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }

    public void SetSecretKeyringData(byte[] value, int offset, int length) {
      try {
        // Stores the result of JqY.S over value, offset and length as the signer key data.
        obj.SetPgpSignerKeyData(JqY.S(value, offset, length));
      } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
    }

    /// <summary>
    /// The ID of your server.
    /// </summary>
    [Description("The ID of your server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string ServerId {
      get {
        try {
          // The constructor seeds this with "", matching its DefaultValue.
          return obj.GetServerId();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          obj.SetServerId(value);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    
    /// <summary>
    /// The transaction ID of the message.
    /// </summary>
    [Description("The transaction ID of the message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    public string TransactionId {
      get {
        try {
          // The constructor seeds this with "", matching its DefaultValue.
          return obj.GetTransactionId();
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
      set {
        try {
          obj.SetTransactionId(value);
        } catch (Jqo ex) { throw new IPWorksEDIGisbreceiverException(ex); }
      }
    }
    #endregion
    
    #region Methods

    /// <summary>
    /// Each overload without a token passes CancellationToken.None, so those calls cannot be
    /// cancelled.
    /// </summary>
    public Task<string> Config(string configurationString) {
    return Config(configurationString, CancellationToken.None);
}
    /// <summary>
    /// Four exact, case-sensitive keys are answered locally without RTKCheck, the guard or the
    /// engine: "NodeID" matches, but "nodeid" or "NodeID " with a space goes on to the engine. Any
    /// other string runs RTKCheck and then obj.U under ConfigGuard, and that result is returned.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if (configurationString == "NodeID") return wB.a();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return M.W(98, typeof(Gisbreceiver), this.rtk, "");
      // The match ignores leading whitespace and case, so " usefipscompliantapi=true" calls
      // M.N(rtk) and then still goes through the normal engine path.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        M.N(rtk);

      RTKCheck();

      bool configHeld = false;
      try {
        // When disposed, the guard is skipped and configHeld stays false. A cancelled token makes
        // WaitAsync throw OperationCanceledException before anything is held; that is not a Jqo,
        // so it passes the catch unchanged.
        if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
        ((JY)obj).n(cancellationToken);
        // The engine sees the caller's token only during this call; finally resets it to None
        // whether the call succeeds, fails or is cancelled.
        return await obj.U(configurationString);
      } catch (Jqo ex) {
        // A Jqo caused by cancellation is rethrown as its TaskCanceledException; any other Jqo is
        // wrapped.
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        ((JY)obj).n(CancellationToken.None);
        // Releases only a slot that was taken. configHeld is false after a skipped or cancelled
        // wait, and if disposal happened during the call the semaphore is left alone.
        if (!disposed && configHeld) ConfigGuard.Release();
      }
}

    public Task CreateResponse() {
    return CreateResponse(CancellationToken.None);
}
    /// <summary>
    /// Same key check, guard, token handling and exception wrapping as Config, around
    /// obj.BuildReceipt.
    /// </summary>
    public async Task CreateResponse(CancellationToken cancellationToken) {
      RTKCheck();

      bool createResponseHeld = false;
      try {
        if (!disposed) { await CreateResponseGuard.WaitAsync(cancellationToken); createResponseHeld = true; }
        obj.n(cancellationToken);
        await obj.BuildReceipt();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && createResponseHeld) CreateResponseGuard.Release();
      }
}

    public Task ParseFormData() {
    return ParseFormData(CancellationToken.None);
}
    /// <summary>
    /// Same pattern as Config, around obj.ParseFormFields, under its own guard.
    /// </summary>
    public async Task ParseFormData(CancellationToken cancellationToken) {
      RTKCheck();

      bool parseFormDataHeld = false;
      try {
        if (!disposed) { await ParseFormDataGuard.WaitAsync(cancellationToken); parseFormDataHeld = true; }
        obj.n(cancellationToken);
        await obj.ParseFormFields();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && parseFormDataHeld) ParseFormDataGuard.Release();
      }
}

    public Task ParseRequest() {
    return ParseRequest(CancellationToken.None);
}
    /// <summary>
    /// Same pattern as Config, around obj.ParseHeaders.
    /// </summary>
    public async Task ParseRequest(CancellationToken cancellationToken) {
      RTKCheck();

      bool parseRequestHeld = false;
      try {
        if (!disposed) { await ParseRequestGuard.WaitAsync(cancellationToken); parseRequestHeld = true; }
        obj.n(cancellationToken);
        await obj.ParseHeaders();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && parseRequestHeld) ParseRequestGuard.Release();
      }
}

    public Task ProcessRequest() {
    return ProcessRequest(CancellationToken.None);
}
    /// <summary>
    /// Same pattern as Config, around the engine's ProcessRequest.
    /// </summary>
    public async Task ProcessRequest(CancellationToken cancellationToken) {
      RTKCheck();

      bool processRequestHeld = false;
      try {
        if (!disposed) { await ProcessRequestGuard.WaitAsync(cancellationToken); processRequestHeld = true; }
        obj.n(cancellationToken);
        await obj.ProcessRequest();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && processRequestHeld) ProcessRequestGuard.Release();
      }
}

    public Task ReadRequest() {
    return ReadRequest(CancellationToken.None);
}
    /// <summary>
    /// Same pattern as Config, around the engine's ReadRequest.
    /// </summary>
    public async Task ReadRequest(CancellationToken cancellationToken) {
      RTKCheck();

      bool readRequestHeld = false;
      try {
        if (!disposed) { await ReadRequestGuard.WaitAsync(cancellationToken); readRequestHeld = true; }
        obj.n(cancellationToken);
        await obj.ReadRequest();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && readRequestHeld) ReadRequestGuard.Release();
      }
}

    public Task Reset() {
    return Reset(CancellationToken.None);
}
    /// <summary>
    /// ResetGuard serializes only Reset calls with each other. A Reset can run while another method
    /// is in progress, because each method waits on a different semaphore.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();

      bool resetHeld = false;
      try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
        obj.n(cancellationToken);
        await obj.Reset();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && resetHeld) ResetGuard.Release();
      }
}

    public Task SendResponse() {
    return SendResponse(CancellationToken.None);
}
    /// <summary>
    /// Same pattern as Config, around the engine's SendResponse.
    /// </summary>
    public async Task SendResponse(CancellationToken cancellationToken) {
      RTKCheck();

      bool sendResponseHeld = false;
      try {
        if (!disposed) { await SendResponseGuard.WaitAsync(cancellationToken); sendResponseHeld = true; }
        obj.n(cancellationToken);
        await obj.SendResponse();
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && sendResponseHeld) SendResponseGuard.Release();
      }
}

    public Task SetPGPParam(string name, string value) {
    return SetPGPParam(name, value, CancellationToken.None);
}
    /// <summary>
    /// name and value go to obj.LoadPgpKey unchanged, under the same key check, guard and token
    /// handling as the other methods.
    /// </summary>
    public async Task SetPGPParam(string name, string value, CancellationToken cancellationToken) {
      RTKCheck();

      bool setPGPParamHeld = false;
      try {
        if (!disposed) { await SetPGPParamGuard.WaitAsync(cancellationToken); setPGPParamHeld = true; }
        obj.n(cancellationToken);
        await obj.LoadPgpKey(name, value);
      } catch (Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIGisbreceiverException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (!disposed && setPGPParamHeld) SetPGPParamGuard.Release();
      }
}


    #endregion
  }
}
