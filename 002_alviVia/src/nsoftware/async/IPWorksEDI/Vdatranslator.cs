/*
 * Wraps an inner translator object, obj, in a component that exposes its settings as properties,
 * its work as awaitable methods and its callbacks as .NET events. Property accessors and methods
 * forward to obj and rethrow any alviVia.Jqo it raises as IPWorksEDIVdatranslatorException. Each
 * async method first runs the runtime-license check. It then holds its own one-slot semaphore
 * while it gives obj the caller's cancellation token and awaits the inner call. The public Fire
 * methods build event arguments and raise each event either directly or marshalled through
 * InvokeThrough, then route handler failures to OnError and to obj. The constructor validates the
 * license, and Dispose releases the license, obj and the semaphores.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IPWorksEdi;

namespace nsoftware.async.IPWorksEDI{
///<summary>
///    This component translates EDI EDIFACT data to and from a variety of different formats.          
///</summary>
[DefaultEvent("OnWarning")]
[LicenseProvider(typeof(VdatranslatorExtraValues))]
public class Vdatranslator : System.ComponentModel.Component, alviVia.JdY, alviVia.Jdv {
  #region Private
  /// <summary>
  /// Inner object holding the translator state. Every property accessor, method and Fire method
  /// reads from it or forwards to it, and it receives this component and syncObj when it is built.
  /// </summary>
  private alviVia.Jwx obj;
  /// <summary>
  /// Lock object handed to obj at construction; InvokeEvent also takes it while it waits for a
  /// marshalled handler to finish.
  /// </summary>
  private System.Object syncObj;


  /// <summary>
  /// Runtime license key. It is set from the constructor argument or the RuntimeLicense setter,
  /// filled lazily by the RuntimeLicense getter, and passed to the license calls in RTKCheck and
  /// Config.
  /// </summary>
  private string rtk;

  #region
  /// <summary>
  /// Backing field for InvokeThrough. While it is null, every Fire method calls its handlers on the
  /// thread that called the Fire method.
  /// </summary>
  private System.Threading.SynchronizationContext invoker;
  /// <summary>
  /// Set once by Dispose. After that, the async methods stop taking and releasing their semaphores,
  /// because those semaphores have been disposed.
  /// </summary>
  private bool disposed = false;
  #endregion


  #region Runtime License Private
  // This section contains generated code for validating your runtime license.
  // RTKVersion:22.0.8797, RTKProduct:71
  private System.ComponentModel.License lob = null;
  /// <summary>
  /// Becomes true once the license check has succeeded, or once the constructor found that no check
  /// is needed; after that RTKCheck returns without doing anything.
  /// </summary>
  private bool rtk_pass = false;

/// <summary>
/// One semaphore per public async method, each with a single slot. Overlapping calls to the same
/// method run one after another, but calls to different methods do not wait on each other. Dispose
/// disposes all thirteen.
/// </summary>
private SemaphoreSlim AddRenamingRuleGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim ExportXMLSchemaGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim GenerateAckGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim LoadRenamingRulesGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim SaveRenamingRulesGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim SetOutputStreamGuard = new SemaphoreSlim(1, 1);
private SemaphoreSlim TranslateGuard = new SemaphoreSlim(1, 1);
  

  #endregion

  #endregion

  #region Constructor
  /// <summary>
  /// The three shorter constructors delegate to the two-argument one and pass null for whatever
  /// they lack. A null rtk leaves validation to the branches that do not use a supplied key.
  /// </summary>
  public Vdatranslator() : this(null, null) {}

  public Vdatranslator(string rtk) : this(null, rtk) {}

  public Vdatranslator(System.ComponentModel.IContainer container) : this(container, null) {}
  #pragma warning disable 0219 //suppress "assigned value is never used" compiler warning
  public Vdatranslator(System.ComponentModel.IContainer container, string rtk) {
    // The component is added to the container before anything else, so the container holds it even
    // if a later step fails.
    if (container != null)
      container.Add(this);

    // Creates obj and pushes its initial settings in order. A Jqo thrown by any step is swallowed:
    // the remaining steps are skipped, and construction still goes on to license validation.
    try {
      syncObj = new System.Object();
      obj = new alviVia.Jwx(this, syncObj);
      obj.E("IPWorksEDI");
      obj.C("8797");
      // aW, Y and aT are the same members that the Overwrite, SchemaFormat and UseSchemaName
      // setters call. These lines therefore start Overwrite as false, SchemaFormat as the integer
      // 0 and UseSchemaName as false; the two booleans match those properties' DefaultValue
      // attributes.
      obj.aW(false);
      obj.Y(0);
      obj.aT(false);
    }
    catch (alviVia.Jqo) {}

    #pragma warning restore 219

    // This section contains generated code for validating your runtime license.
    if (alviVia.JY.F()) {
      // When this check passes, no key is needed, and setting rtk_pass makes every later RTKCheck
      // return at once.
      rtk_pass = true;
    }
    else if (rtk != null) {
      // A key given to the constructor is stored and checked right away through RTKCheck, not
      // deferred to the first method call.
      this.rtk = rtk;
      RTKCheck();
    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      // Locking on the LicenseManager type serializes this temporary swap of the process-wide
      // CurrentContext across instances. The finally block unlocks and restores the previous
      // context even when Validate throws, and any exception from validation is discarded.
      lock(typeof(System.ComponentModel.LicenseManager)) {
        System.ComponentModel.LicenseContext lienv = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(Vdatranslator), this);
        }
        catch (System.Exception ) {
        }
        finally {
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = lienv;
        }
      }
    }
    else {
      // Default path. LicenseManager.Validate throws a LicenseException when it finds no valid
      // license, so construction fails; otherwise the returned License is kept in lob until
      // MyDispose.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(Vdatranslator), this);
    }

    // end of validation
  }

  /// <summary>
  /// Key passed to LockContext and UnlockContext. Because it is static, every instance locks and
  /// unlocks the context with the same key.
  /// </summary>
  private static readonly Object licenseManagerLock = new Object();
  #endregion
  #region Public Properties

  

  ///<summary>Information about the component. Click to visit the product web page.</summary>
  [DefaultValue("IPWorks EDI 2022 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor("nsoftware.async.IPWorksEDI.AboutVdatranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [ParenthesizePropertyName(true)]
  
public string About {
    get { 
      // Returns a fixed string. The setter discards whatever is assigned, so assignments to About
      // have no effect.
      return "IPWorks EDI 2022 [Build 8797]";
    }
    set { }
  }

  

  ///<summary>Runtime license key (derived automatically from the development license).</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [DefaultValue("")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("VDATranslator")]
  
public string RuntimeLicense {
    get {
      // A non-empty cached key is returned as it is. Otherwise alviVia.M.G is called and its
      // result is cached in rtk, so later reads return it without calling again.
      if (rtk != null && rtk.Length > 0)
        return rtk;
      else
      {
        try {
          int tag_offset = 0;
          rtk = alviVia.M.G(71, typeof(Vdatranslator), ref tag_offset);
        }
        catch (System.Exception) {
        }
      }
      // If the lookup threw or returned null, callers get an empty string instead of null.
      return (rtk != null) ? rtk : "";
    }
    set {
      // Null and empty values are ignored, so they cannot clear the key. The value "-" is handled
      // in two steps: it is first stored because its length is 1, then the next check replaces it
      // with null. That clears the key, and the next getter read looks it up again.
      if (value != null && value.Length > 0)
        rtk = value;
      if (value == "-")
        rtk = null;
    }
  }
/// <summary>
/// Runs the license check until it succeeds once per instance. rtk_pass is set only after
/// alviVia.M.k returns, so if k throws, the flag stays false and the next public method call tries
/// again. Each async method calls this before taking its semaphore, so a failure leaves no
/// semaphore held.
/// </summary>
private void RTKCheck() {
    // This section contains generated code for validating your runtime license.
    // RTKVersion:22.0.8797, RTKProduct:71
    if (!rtk_pass) {
      alviVia.M.k(71, typeof(Vdatranslator), rtk);
      rtk_pass = true;
    }
  }

  #endregion

  #region Disposable Private
  /// <summary>
  /// Releases the License returned by LicenseManager.Validate and disposes obj. Nulling lob makes a
  /// second call skip the license part.
  /// </summary>
  private void MyDispose() {
    // This section contains generated code for validating your runtime license.
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null)
      obj.Dispose();
  }
  #endregion  

  #region Dispose
  /// <summary>
  /// MyDispose runs on every call, while the disposed flag ensures the semaphores are disposed only
  /// once. base.Dispose sits in finally, so the Component base disposal still runs if MyDispose
  /// throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
      if (!disposed)
      {
        // The flag is set before the semaphores are disposed. Async methods whose finally runs
        // afterwards then skip Release, which would throw ObjectDisposedException on a disposed
        // SemaphoreSlim.
        disposed = true;
        AddRenamingRuleGuard.Dispose();
        ConfigGuard.Dispose();
        DisplaySchemaInfoGuard.Dispose();
        ExportXMLSchemaGuard.Dispose();
        GenerateAckGuard.Dispose();
        LoadRenamingRulesGuard.Dispose();
        LoadSchemaGuard.Dispose();
        LoadSchemaStreamGuard.Dispose();
        ResetGuard.Dispose();
        SaveRenamingRulesGuard.Dispose();
        SetInputStreamGuard.Dispose();
        SetOutputStreamGuard.Dispose();
        TranslateGuard.Dispose();
      }
    }
    finally {
      base.Dispose(disposing);
    }
  }
  #endregion

  #region Events
  #region EndFunctionalGroup

  ///<summary>    
  /// Fires whenever a control segment is read that marks the end of an interchange.  
  ///</summary>
  [Description("Fires whenever a control segment is read that marks the end of an interchange.")]

public event System.EventHandler<VdatranslatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;
  #endregion

  #region EndInterchange

  ///<summary>    
  /// Fires whenever a control segment is read that marks the end of an interchange.  
  ///</summary>
  [Description("Fires whenever a control segment is read that marks the end of an interchange.")]

public event System.EventHandler<VdatranslatorEndInterchangeEventArgs> OnEndInterchange;
  #endregion

  #region EndLoop

  ///<summary>    
  /// Fires when the end of a loop is detected in a transaction set.  
  ///</summary>
  [Description("Fires when the end of a loop is detected in a transaction set.")]

public event System.EventHandler<VdatranslatorEndLoopEventArgs> OnEndLoop;
  #endregion

  #region EndTransaction

  ///<summary>    
  /// Fires whenever a control segment is read that marks the end of a transaction.  
  ///</summary>
  [Description("Fires whenever a control segment is read that marks the end of a transaction.")]

public event System.EventHandler<VdatranslatorEndTransactionEventArgs> OnEndTransaction;
  #endregion

  #region Error

  ///<summary>    
  /// Information about errors during data delivery.  
  ///</summary>
  [Description("Information about errors during data delivery.")]

public event System.EventHandler<VdatranslatorErrorEventArgs> OnError;
  #endregion

  #region ResolveSchema

  ///<summary>    
  /// Fires whenever a new transaction set is encountered and no schema is found for it.  
  ///</summary>
  [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]

public event System.EventHandler<VdatranslatorResolveSchemaEventArgs> OnResolveSchema;
  #endregion

  #region Segment

  ///<summary>    
  /// Fires whenever a data segment in a transaction set is read.  
  ///</summary>
  [Description("Fires whenever a data segment in a transaction set is read.")]

public event System.EventHandler<VdatranslatorSegmentEventArgs> OnSegment;
  #endregion

  #region StartFunctionalGroup

  ///<summary>    
  /// Fires whenever a control segment is read that marks the start of a functional group.  
  ///</summary>
  [Description("Fires whenever a control segment is read that marks the start of a functional group.")]

public event System.EventHandler<VdatranslatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;
  #endregion

  #region StartInterchange

  ///<summary>    
  /// Fires whenever a control segment is read that marks the start of an interchange.  
  ///</summary>
  [Description("Fires whenever a control segment is read that marks the start of an interchange.")]

public event System.EventHandler<VdatranslatorStartInterchangeEventArgs> OnStartInterchange;
  #endregion

  #region StartLoop

  ///<summary>    
  /// Fires when the starting of a loop is detected in a transaction set.  
  ///</summary>
  [Description("Fires when the starting of a loop is detected in a transaction set.")]

public event System.EventHandler<VdatranslatorStartLoopEventArgs> OnStartLoop;
  #endregion

  #region StartTransaction

  ///<summary>    
  /// Fires whenever a control segment is read that marks the start of a transaction.  
  ///</summary>
  [Description("Fires whenever a control segment is read that marks the start of a transaction.")]

public event System.EventHandler<VdatranslatorStartTransactionEventArgs> OnStartTransaction;
  #endregion

  #region Warning

  ///<summary>    
  /// Fires whenever a validation warning is encountered.  
  ///</summary>
  [Description("Fires whenever a validation warning is encountered.")]

public event System.EventHandler<VdatranslatorWarningEventArgs> OnWarning;
  #endregion
  #endregion

  #region Event Firing Methods
  #region FireEndFunctionalGroup  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
    // The arguments are built only when a handler is attached, so with no subscriber the call does
    // nothing. Charset is read from obj through its alviVia.JY view each time the event is raised.
    if (OnEndFunctionalGroup != null) {
      VdatranslatorEndFunctionalGroupEventArgs e = new VdatranslatorEndFunctionalGroupEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Count = count;
      e._FullSegment = fullSegment;
      try {
        // The handler goes through InvokeEvent only when InvokeThrough is set and differs from the
        // calling thread's current SynchronizationContext. When no context is set, or the caller
        // already runs in that context, the handler is called directly, with no post and no wait.
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnEndFunctionalGroup, e);
        }
        else {
          OnEndFunctionalGroup(this, e);
        }
      }
      catch (Exception ex) {
        // Any exception from a handler, including one rethrown by InvokeEvent, is wrapped in an
        // alviVia.Jqo with code -1 and the handler's message. It is raised to OnError through
        // ReportEventError and then passed to obj.N.
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireEndInterchange  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
    // Same pattern as FireEndFunctionalGroup, but without a count: only tag, control number and
    // full segment are copied.
    if (OnEndInterchange != null) {
      VdatranslatorEndInterchangeEventArgs e = new VdatranslatorEndInterchangeEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnEndInterchange, e);
        }
        else {
          OnEndInterchange(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireEndLoop  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndLoop() {
    // Carries only Charset; unlike FireStartLoop, no loop name is passed.
    if (OnEndLoop != null) {
      VdatranslatorEndLoopEventArgs e = new VdatranslatorEndLoopEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnEndLoop, e);
        }
        else {
          OnEndLoop(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireEndTransaction  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
    // Same pattern as FireEndFunctionalGroup, with a count copied unchanged from the caller.
    if (OnEndTransaction != null) {
      VdatranslatorEndTransactionEventArgs e = new VdatranslatorEndTransactionEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Count = count;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnEndTransaction, e);
        }
        else {
          OnEndTransaction(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireError  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    // Error arguments carry the code and description exactly as given.
    if (OnError != null) {
      VdatranslatorErrorEventArgs e = new VdatranslatorErrorEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        }
        else {
          OnError(this, e);
        }
      }
      catch (Exception ex) {
        // Unlike the other Fire methods, a failure inside an Error handler is not sent back
        // through ReportEventError, so a throwing Error handler is not called again for its own
        // failure; the wrapped exception goes only to obj.N.
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireResolveSchema  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResolveSchema(string transactionCode, string standardVersion) {
    if (OnResolveSchema != null) {
      // The transaction code and standard version are passed to handlers exactly as obj supplied
      // them.
      VdatranslatorResolveSchemaEventArgs e = new VdatranslatorResolveSchemaEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._TransactionCode = transactionCode;
      e._StandardVersion = standardVersion;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnResolveSchema, e);
        }
        else {
          OnResolveSchema(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireSegment  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSegment(string tag, string name, string loopName, string fullSegment) {
    if (OnSegment != null) {
      // Segment arguments copy tag, name, loop name and full segment without change.
      VdatranslatorSegmentEventArgs e = new VdatranslatorSegmentEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._Name = name;
      e._LoopName = loopName;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnSegment, e);
        }
        else {
          OnSegment(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireStartFunctionalGroup  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
    if (OnStartFunctionalGroup != null) {
      // Same pattern as FireStartInterchange, for the start of a functional group.
      VdatranslatorStartFunctionalGroupEventArgs e = new VdatranslatorStartFunctionalGroupEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStartFunctionalGroup, e);
        }
        else {
          OnStartFunctionalGroup(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireStartInterchange  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
    if (OnStartInterchange != null) {
      VdatranslatorStartInterchangeEventArgs e = new VdatranslatorStartInterchangeEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStartInterchange, e);
        }
        else {
          OnStartInterchange(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireStartLoop  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartLoop(string name) {
    if (OnStartLoop != null) {
      // Only the loop name and Charset are set.
      VdatranslatorStartLoopEventArgs e = new VdatranslatorStartLoopEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Name = name;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStartLoop, e);
        }
        else {
          OnStartLoop(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireStartTransaction  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
    if (OnStartTransaction != null) {
      // Besides tag and control number, the start-of-transaction arguments carry the code string.
      VdatranslatorStartTransactionEventArgs e = new VdatranslatorStartTransactionEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Code = code;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnStartTransaction, e);
        }
        else {
          OnStartTransaction(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  #region FireWarning  
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
    if (OnWarning != null) {
      // All eight values are copied unchanged into the arguments; segment number and element
      // position get no range check here.
      VdatranslatorWarningEventArgs e = new VdatranslatorWarningEventArgs();
      e.Charset = ((alviVia.JY)obj).j();
      e._WarnCode = warnCode;
      e._Message = message;
      e._SegmentNumber = segmentNumber;
      e._SegmentTag = segmentTag;
      e._TechnicalErrorCode = technicalErrorCode;
      e._SegmentErrorCode = segmentErrorCode;
      e._ElementErrorCode = elementErrorCode;
      e._ElementPosition = elementPosition;
      try {
        if (invoker != null && !object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current)) {
          InvokeEvent(OnWarning, e);
        }
        else {
          OnWarning(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo iex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
        ReportEventError(iex);
        obj.N(iex);
      }
    }
  }
  #endregion  

  /// <summary>
  /// Raises OnError directly on the current thread, bypassing InvokeThrough. The error code comes
  /// from ce.n() and the description from the wrapped exception's message.
  /// </summary>
  private void ReportEventError(alviVia.Jqo ce) {
    if (OnError != null) {
      VdatranslatorErrorEventArgs eeArgs = new VdatranslatorErrorEventArgs();
      eeArgs._ErrorCode = ce.n();
      eeArgs._Description = ce.Message;
      OnError(this, eeArgs);
    }
  }
  #endregion

  #region Helper Methods 
  /// <summary>
  /// Setting null turns marshalling off, and the Fire methods then call handlers directly.
  /// </summary>
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [Browsable(true)]
  public System.Threading.SynchronizationContext InvokeThrough { 
    get { return invoker; }
    set { invoker = value; }
  }
  /// <summary>
  /// Posts the handler to invoker and blocks the calling thread, while holding syncObj, until the
  /// posted callback finishes. The Fire method therefore returns only after the handler has run,
  /// even though the handler ran in another context.
  /// </summary>
  private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
    lock(syncObj) {
      bool doneMre = false;
      Exception handlerError = null;
      // Exceptions thrown inside the posted handler are rethrown to this caller after the wait,
      // so the Fire* catch blocks see them as on a direct call.
      invoker.Post(
        delegate (object obj) {
          try {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException, and the
            // catch unwraps it so the original exception is the one rethrown. doneMre is set in
            // finally, so the wait ends whether or not the handler threw.
            onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
           doneMre = true;
          }
        },
        null);

      // wait until the callback is complete before returning control to the invoked function
      while (doneMre == false) {
        // Called repeatedly with syncObj and 10 until the posted callback sets doneMre.
        alviVia.Jq.I(syncObj,10);
      }
      if (handlerError != null) throw handlerError;
    }
  }

  ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot { 
    // Both accessors forward to obj; the getter goes through obj's alviVia.JY view.
    get { return ((alviVia.JY)obj).k(); }
    set { obj.T(value); }
  }

  #region HTTPContextAccessor
  private static object httpCtx = null;
  /// <summary>
  /// Uses GetHttpContextBase when httpCtx is null and turns any exception into null, so the
  /// constructor's check does not throw from here.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }catch{
      return null;
    }
  }
  private static object GetHttpContextBase() {
    return null;
  }

  #endregion

/// <summary>
/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds. For
/// example, a Jqo whose inner exception is a TaskCanceledException makes the caller see that
/// TaskCanceledException instead of a wrapped error. A plain OperationCanceledException in the
/// chain does not match and is left to the wrapping.
/// </summary>
private void CheckCancelException(Exception e) {
      while(e != null) {
        if(e is TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }
    }
  #endregion

  #region Properties

  /// <summary>
  /// Like every property below, both accessors forward to obj and rethrow any alviVia.Jqo as an
  /// IPWorksEDIVdatranslatorException built from it; other exception types pass through unchanged.
  /// </summary>
  [Category("VDATranslator")]
  [Description("The data to translate.")]
  [DefaultValue("")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string InputData {
    get {
      try  {
        return obj.B();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.M(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("VDATranslator")]
  [Description("The file to translate.")]
  [DefaultValue("")]
  public string InputFile {
    get {
      try  {
        return obj.V();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.a(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>The format of the input data.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(VdatranslatorInputFormats.vifVDA)]
  [Description("The format of the input data.")]
  [Category("VDATranslator")]
  public VdatranslatorInputFormats InputFormat {
    get {
      try {
        // The int from obj is cast without a range check. A value with no matching member comes
        // back as an unnamed VdatranslatorInputFormats value, and the setter passes any enum value
        // on as its int.
        return (VdatranslatorInputFormats) obj.a();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.B((int) value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("VDATranslator")]
  [Description("The translated data.")]
  [DefaultValue("")]
  public string OutputData {
    get {
      try  {
        return obj.F();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.S(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("VDATranslator")]
  [Description("The file to which the translated data will be written.")]
  [DefaultValue("")]
  public string OutputFile {
    get {
      try  {
        return obj.H();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.k(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>The format of the output data.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(VdatranslatorOutputFormats.vofXML)]
  [Description("The format of the output data.")]
  [Category("VDATranslator")]
  public VdatranslatorOutputFormats OutputFormat {
    get {
      try {
        // Same cast rule as InputFormat: an int with no matching member yields an unnamed
        // VdatranslatorOutputFormats value.
        return (VdatranslatorOutputFormats) obj.k();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.aM((int) value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>Whether to overwrite the file.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(false)]
  [Description("Whether to overwrite the file.")]
  [Category("VDATranslator")]
  public bool Overwrite {
    get {
      try {
        return obj.z();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.aW(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("VDATranslator")]
  [Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
  [DefaultValue("")]
  public string RenamingRule {
    get {
      try  {
        return obj.u();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.aN(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>The number of renaming rules.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(0)]
  [ReadOnly(true)]
  [Description("The number of renaming rules.")]
  [Category("VDATranslator")]
  public int RenamingRuleCount {
    get {
      try {
        // Read-only, with no setter; the count changes only through obj.
        return obj.w();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>The index of the current renaming rule.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(-1)]
  [Description("The index of the current renaming rule.")]
  [Category("VDATranslator")]
  public int RenamingRuleIndex {
    // DefaultValue(-1) is only a designer attribute. The value actually returned comes from obj.
    get {
      try {
        return obj.j();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.aa(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>The format of the schema file.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(VdatranslatorSchemaFormats.schemaAutomatic)]
  [Description("The format of the schema file.")]
  [Category("VDATranslator")]
  public VdatranslatorSchemaFormats SchemaFormat {
    get {
      try {
        // The getter reads through obj's alviVia.Jed view, while the setter calls obj directly.
        return (VdatranslatorSchemaFormats) ((alviVia.Jed)obj).j();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.Y((int) value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>What to append after each segment delimiter.</summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(VdatranslatorSuffixes.suffixCRLF)]
  [Description("What to append after each segment delimiter.")]
  [Category("VDATranslator")]
  public VdatranslatorSuffixes Suffix {
    get {
      try {
        // The int from obj is cast to VdatranslatorSuffixes without a range check.
        return (VdatranslatorSuffixes) obj.ii();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.ax((int) value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  
/// <summary>Whether the output XML uses element names based on name defined in the schema.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(false)]
  [Description("Whether the output XML uses element names based on name defined in the schema.")]
  [Category("VDATranslator")]
  public bool UseSchemaName {
    get {
      try {
        return obj.it();
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
    set {
      try  {
        obj.aT(value);
      }
      catch (alviVia.Jqo ex) {
        throw new IPWorksEDIVdatranslatorException(ex);
      }

    }
  }

  #endregion  

  #region Methods

  /// <summary>
  /// Each parameterless overload passes CancellationToken.None, so the call can still wait on its
  /// semaphore but cannot be cancelled.
  /// </summary>
  public Task AddRenamingRule(string rule) {
    return AddRenamingRule(rule, CancellationToken.None);
  }

  /// <summary>
  /// Pattern shared by every async method below: license check, then the method's own semaphore,
  /// then the token handed to obj and the inner call awaited. Any Jqo is either turned back into a
  /// cancellation or wrapped, and finally clears the token and releases the semaphore.
  /// </summary>
  public async Task AddRenamingRule(string rule, CancellationToken cancellationToken) {
    RTKCheck();
    // Records whether the semaphore was actually taken, so finally releases only what this call
    // acquired. A cancelled WaitAsync leaves it false, and nothing is released.
    bool addRenamingRuleHeld = false;
    try {
      // If WaitAsync is cancelled, it throws OperationCanceledException. That is not an
      // alviVia.Jqo, so it propagates to the caller without wrapping.
      if (!disposed) { await AddRenamingRuleGuard.WaitAsync(cancellationToken); addRenamingRuleHeld = true; }
      // obj.n receives the caller's token just before the inner call. The finally block passes
      // CancellationToken.None, so the token is cleared once this call ends, whether it succeeded
      // or threw.
      obj.n(cancellationToken);
      await obj.ak(rule);
    }
    catch (alviVia.Jqo ex) {
      // A cancellation buried in the inner exception chain is rethrown as the
      // TaskCanceledException itself; any other Jqo is wrapped.
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      // Skipped after Dispose, because the semaphore has been disposed and Release would throw.
      if (!disposed && addRenamingRuleHeld) AddRenamingRuleGuard.Release();
    }
  }

  public Task<string> Config(string configurationString) {
    return Config(configurationString, CancellationToken.None);
  }

  public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
    // These four keys are answered here, before the license check and before the semaphore. They
    // must equal the whole string exactly, with case, so "buildinfo" or " BuildInfo" does not
    // match and goes on to obj.U.
    if (configurationString == "NodeID") {
      return alviVia.wB.a();
    }
    else if (configurationString == "BuildInfo") {
      return "22.0.8797";
    }
    else if (configurationString == "MajorVersion") {
      return "22";
    }
    else if (configurationString == "LicenseInfo") {
      // Passes the rtk field as it stands, without reading RuntimeLicense, so a key that has not
      // been looked up yet is passed as null.
      return alviVia.M.W(71, typeof(Vdatranslator), this.rtk, "");
    }
    else if (configurationString != null && configurationString.TrimStart(System.Array.Empty<char>()).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      // Reached when the string, after leading whitespace is trimmed, starts with
      // UseFIPSCompliantAPI in any case, and the untrimmed string has '=' after its first
      // character. For example, " usefipscompliantapi=true" qualifies, while "UseFIPSCompliantAPI"
      // alone does not. The string is still passed on to obj.U below.
      alviVia.M.N(this.rtk);
    }
    RTKCheck();
    bool configHeld = false;
    try {
      // From here Config follows the same semaphore, token and exception handling as the other
      // async methods.
      if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
      ((alviVia.JY)obj).n(cancellationToken);
      // A null configurationString skips every special case above and reaches obj.U as null.
      return await obj.U((String) configurationString);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      ((alviVia.JY)obj).n(CancellationToken.None);
      if (!disposed && configHeld) ConfigGuard.Release();
    }
  }

  public Task<string> DisplaySchemaInfo() {
    return DisplaySchemaInfo(CancellationToken.None);
  }

  /// <summary>
  /// Returns whatever string obj.L produces, serialized only against other DisplaySchemaInfo calls.
  /// </summary>
  public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
    RTKCheck();
    bool displaySchemaInfoHeld = false;
    try {
      if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken); displaySchemaInfoHeld = true; }
      obj.n(cancellationToken);
      return await obj.L();
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && displaySchemaInfoHeld) DisplaySchemaInfoGuard.Release();
    }
  }

  public Task ExportXMLSchema(string schemaFile) {
    return ExportXMLSchema(schemaFile, CancellationToken.None);
  }

  /// <summary>
  /// The schemaFile path goes to obj.ap unchanged; an error from that call arrives as a wrapped
  /// exception unless it carries a cancellation.
  /// </summary>
  public async Task ExportXMLSchema(string schemaFile, CancellationToken cancellationToken) {
    RTKCheck();
    bool exportXMLSchemaHeld = false;
    try {
      if (!disposed) { await ExportXMLSchemaGuard.WaitAsync(cancellationToken); exportXMLSchemaHeld = true; }
      obj.n(cancellationToken);
      await obj.ap(schemaFile);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && exportXMLSchemaHeld) ExportXMLSchemaGuard.Release();
    }
  }

  public Task<string> GenerateAck() {
    return GenerateAck(CancellationToken.None);
  }

  /// <summary>
  /// The result string comes from obj.iF and is returned unchanged to the caller.
  /// </summary>
  public async Task<string> GenerateAck(CancellationToken cancellationToken) {
    RTKCheck();
    bool generateAckHeld = false;
    try {
      if (!disposed) { await GenerateAckGuard.WaitAsync(cancellationToken); generateAckHeld = true; }
      obj.n(cancellationToken);
      return await obj.iF();
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && generateAckHeld) GenerateAckGuard.Release();
    }
  }

  public Task LoadRenamingRules(string ruleFile) {
    return LoadRenamingRules(ruleFile, CancellationToken.None);
  }

  /// <summary>
  /// The rule file path goes to obj.ar unchanged; only overlapping LoadRenamingRules calls wait on
  /// this semaphore.
  /// </summary>
  public async Task LoadRenamingRules(string ruleFile, CancellationToken cancellationToken) {
    RTKCheck();
    bool loadRenamingRulesHeld = false;
    try {
      if (!disposed) { await LoadRenamingRulesGuard.WaitAsync(cancellationToken); loadRenamingRulesHeld = true; }
      obj.n(cancellationToken);
      await obj.ar(ruleFile);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && loadRenamingRulesHeld) LoadRenamingRulesGuard.Release();
    }
  }

  public Task LoadSchema(string fileName) {
    return LoadSchema(fileName, CancellationToken.None);
  }

  /// <summary>
  /// LoadSchema and LoadSchemaStream have separate semaphores, so a file load and a stream load are
  /// not serialized against each other.
  /// </summary>
  public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
    RTKCheck();
    bool loadSchemaHeld = false;
    try {
      if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken); loadSchemaHeld = true; }
      obj.n(cancellationToken);
      await obj.If(fileName);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && loadSchemaHeld) LoadSchemaGuard.Release();
    }
  }

  public Task LoadSchemaStream(Stream schemaStream) {
    return LoadSchemaStream(schemaStream, CancellationToken.None);
  }

  /// <summary>
  /// The Stream is converted to alviVia.JaJ by an explicit cast before obj receives it. An
  /// exception from that cast is not an alviVia.Jqo, so it reaches the caller unwrapped.
  /// </summary>
  public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken) {
    RTKCheck();
    bool loadSchemaStreamHeld = false;
    try {
      if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken); loadSchemaStreamHeld = true; }
      obj.n(cancellationToken);
      await obj.IJ((alviVia.JaJ)schemaStream);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && loadSchemaStreamHeld) LoadSchemaStreamGuard.Release();
    }
  }

  public Task Reset() {
    return Reset(CancellationToken.None);
  }

  /// <summary>
  /// Reset takes only ResetGuard, so it does not wait for a Translate or any other method already
  /// running.
  /// </summary>
  public async Task Reset(CancellationToken cancellationToken) {
    RTKCheck();
    bool resetHeld = false;
    try {
      if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
      obj.n(cancellationToken);
      await obj.ym();
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && resetHeld) ResetGuard.Release();
    }
  }

  public Task SaveRenamingRules(string ruleFile) {
    return SaveRenamingRules(ruleFile, CancellationToken.None);
  }

  /// <summary>
  /// The rule file path goes to obj.aJ unchanged, under the same pattern as LoadRenamingRules.
  /// </summary>
  public async Task SaveRenamingRules(string ruleFile, CancellationToken cancellationToken) {
    RTKCheck();
    bool saveRenamingRulesHeld = false;
    try {
      if (!disposed) { await SaveRenamingRulesGuard.WaitAsync(cancellationToken); saveRenamingRulesHeld = true; }
      obj.n(cancellationToken);
      await obj.aJ(ruleFile);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && saveRenamingRulesHeld) SaveRenamingRulesGuard.Release();
    }
  }

  public Task SetInputStream(Stream inputStream) {
    return SetInputStream(inputStream, CancellationToken.None);
  }

  /// <summary>
  /// Same cast to alviVia.JaJ as LoadSchemaStream; an exception from the cast is not wrapped.
  /// </summary>
  public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken) {
    RTKCheck();
    bool setInputStreamHeld = false;
    try {
      if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken); setInputStreamHeld = true; }
      obj.n(cancellationToken);
      await obj.ag((alviVia.JaJ)inputStream);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
    }
  }

  public Task SetOutputStream(Stream outputStream) {
    return SetOutputStream(outputStream, CancellationToken.None);
  }

  /// <summary>
  /// Same cast to alviVia.JaJ as SetInputStream, guarded by its own semaphore.
  /// </summary>
  public async Task SetOutputStream(Stream outputStream, CancellationToken cancellationToken) {
    RTKCheck();
    bool setOutputStreamHeld = false;
    try {
      if (!disposed) { await SetOutputStreamGuard.WaitAsync(cancellationToken); setOutputStreamHeld = true; }
      obj.n(cancellationToken);
      await obj.ad((alviVia.JaJ)outputStream);
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && setOutputStreamHeld) SetOutputStreamGuard.Release();
    }
  }

  public Task Translate() {
    return Translate(CancellationToken.None);
  }

  /// <summary>
  /// Serialized only against other Translate calls. A concurrent call to another method, for
  /// example SetInputStream or Reset, is not blocked by TranslateGuard.
  /// </summary>
  public async Task Translate(CancellationToken cancellationToken) {
    RTKCheck();
    bool translateHeld = false;
    try {
      if (!disposed) { await TranslateGuard.WaitAsync(cancellationToken); translateHeld = true; }
      obj.n(cancellationToken);
      await obj.ic();
    }
    catch (alviVia.Jqo ex) {
      CheckCancelException(ex);
      throw new IPWorksEDIVdatranslatorException(ex); 
    }
    finally {
      obj.n(CancellationToken.None);
      if (!disposed && translateHeld) TranslateGuard.Release();
    }
  }
#endregion

}

}
