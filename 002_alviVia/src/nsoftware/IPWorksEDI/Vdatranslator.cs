/*
 * Wraps an internal translation engine (alviVia.BxK) as a .NET designer component that turns input
 * data, given as a string, file or stream and by default in VDA format, into output such as XML,
 * using schemas and renaming rules loaded beforehand. The constructor builds the engine around a
 * shared sync object, sets its starting options and then runs license validation. Each public
 * method runs a once-per-instance runtime-license check and forwards to the engine, rethrowing the
 * engine's ewr errors as IPWorksEDIVdatranslatorException. The public Fire* methods wrap values in
 * event-args objects and raise the matching events, either directly or posted through the
 * InvokeThrough SynchronizationContext. Handler exceptions are caught, reported through OnError
 * and handed to the engine.
 */
using nsoftware.IPWorksEDI;

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.IPWorksEDI {
/// <summary>
/// LicenseProvider makes the LicenseManager.Validate calls in the constructor use
/// VdatranslatorExtraValues for this type, and DefaultEvent makes OnWarning the event a designer
/// opens by default.
/// </summary>
[LicenseProvider(typeof(VdatranslatorExtraValues))]
[DefaultEvent("OnWarning")]
  public class Vdatranslator : System.ComponentModel.Component, alviVia.Bir, alviVia.BiJ {
    /// <summary>
    /// All three short constructors chain into the (container, rtk) constructor, passing null for
    /// whichever argument they lack.
    /// </summary>
    public Vdatranslator() : this(null, null) { }
    public Vdatranslator(string rtk) : this(null, rtk) { }
    public Vdatranslator(System.ComponentModel.IContainer container) : this(container, (string)null) { }

    /// <summary>
    /// Static, so every instance uses the same key with LicenseManager.LockContext and
    /// UnlockContext; unlocking needs the same object that did the locking.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// When this field is null, GetHttpContext falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Any exception during the lookup gives null, which sends the constructor to its plain
    /// LicenseManager.Validate branch instead of the context-swapping one.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
    }
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Set once RTKCheck's license call has returned without throwing, so later RTKCheck calls skip
    /// that call for this instance.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// The order matters: the engine must exist before license checks and property access, and any
    /// ewr thrown while setting it up is swallowed, so construction never fails at that stage.
    /// </summary>
    public Vdatranslator(System.ComponentModel.IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        // Created before the engine because the engine receives it, and InvokeEvent later locks on
        // the same object.
        syncObj = new object();
        obj = new alviVia.BxK(this, syncObj);
        obj.u("IPWorksEDI");
        obj.E("8797");
        // These calls match the property defaults: fI is the Overwrite setter's call, S on the BdL
        // view is the SchemaFormat setter's call with 0, and ff is the UseSchemaName setter's
        // call.
        obj.fI(false);
        ((alviVia.BdL)obj).S(0);
        obj.ff(false);
      }
      catch (alviVia.ewr) { }
      

      // Three license paths: an explicit runtime key is stored and checked at once; otherwise,
      // with an HTTP context at runtime, validation runs under a temporary license context; in
      // every other case Validate's returned License is kept in lob so MyDispose can release it.
      if (rtk != null) { this.rtk = rtk; RTKCheck(); }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes the swap of the process-wide
        // CurrentContext among instances built on several threads at once.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The replacement context is in force only for the Validate call below; this branch
            // discards Validate's result and swallows its exceptions, so lob stays null here.
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Vdatranslator), this);
          } catch (Exception) { }
          finally {
            // The finally block always unlocks and puts back the saved context, even when Validate
            // throws.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Vdatranslator), this);
    }

    /// <summary>
    /// The engine that does the real work; every property and method forwards to it.
    /// </summary>
    private alviVia.BxK obj;
    /// <summary>
    /// Only the plain Validate branch assigns this; it stays null after the other two license
    /// paths.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Runtime key, either passed to the constructor, set through RuntimeLicense or fetched lazily
    /// by its getter.
    /// </summary>
    private string rtk;

    /// <summary>
    /// Shared by the engine and InvokeEvent; it is never reassigned after the constructor.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// MyDispose runs inside try so base.Dispose still runs, and the container still drops this
    /// component, even if releasing the license or engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        this.MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    private void MyDispose() {
      // Nulling lob after disposing means a second Dispose skips the license.
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// Always returns a fixed string, and assignments are ignored; the attributes give it a custom
    /// about-box editor in the designer.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
    [Editor("nsoftware.IPWorksEDI.AboutVdatranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set { }
    }

    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Category("VDATranslator")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // A non-empty stored key is returned as it is; otherwise a key is fetched from alviVia.Jai.o
      // and cached in rtk, and any failure there yields an empty string rather than an exception.
      get { 
        if (rtk!=null && rtk.Length > 0) return rtk;
        try {
          int crret = 0;
          rtk = alviVia.Jai.o(71, typeof(Vdatranslator), ref crret);
        }
        catch (Exception) { }
        return rtk ?? "";
      }
      // Null and empty values are ignored and any other value is stored; "-" is first stored and
      // then cleared, so assigning "-" resets rtk to null and the getter fetches a key again next
      // time.
      set { if (value != null && value.Length > 0) { rtk = value; } if (value=="-") rtk=null; }
    }

    /// <summary>
    /// If Jai.u throws, rtk_pass stays false, the exception reaches the caller and the next public
    /// call retries.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.Jai.u(71, typeof(Vdatranslator), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the end of a functional group.</summary>
  public delegate void OnEndFunctionalGroupHandler(object sender, VdatranslatorEndFunctionalGroupEventArgs e);
  [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
  public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
  /// <summary>
  /// Each Fire* method follows the same pattern: do nothing without subscribers, fill an event-args
  /// object including the engine's Charset, raise the event, and turn any handler exception into an
  /// error report instead of letting it escape.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
    if (OnEndFunctionalGroup != null) {
      VdatranslatorEndFunctionalGroupEventArgs e = new VdatranslatorEndFunctionalGroupEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Count = count;
      e._FullSegment = fullSegment;
      try {
        // Posting is needed only when a SynchronizationContext is set and differs from the calling
        // thread's; on that context already, the handler runs inline, so the thread never posts to
        // itself and then waits for that work to finish.
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnEndFunctionalGroup, e);
        else
          OnEndFunctionalGroup(this, e);
      }
      catch (Exception ex) {
        // Handler exceptions are wrapped with code -1 and the handler's message, raised as OnError
        // through ReportEventError, and then passed to the engine through TT.
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
  public delegate void OnEndInterchangeHandler(object sender, VdatranslatorEndInterchangeEventArgs e);
  [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
  public event OnEndInterchangeHandler OnEndInterchange;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
    // Same pattern as FireEndFunctionalGroup, with no segment count in the event args.
    if (OnEndInterchange != null) {
      VdatranslatorEndInterchangeEventArgs e = new VdatranslatorEndInterchangeEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnEndInterchange, e);
        else
          OnEndInterchange(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
  public delegate void OnEndLoopHandler(object sender, VdatranslatorEndLoopEventArgs e);
  [Description("Fires when the end of a loop is detected in a transaction set.")]
  public event OnEndLoopHandler OnEndLoop;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndLoop() {
    // The args carry only Charset, since nothing identifying the loop is passed in.
    if (OnEndLoop != null) {
      VdatranslatorEndLoopEventArgs e = new VdatranslatorEndLoopEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnEndLoop, e);
        else
          OnEndLoop(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
  public delegate void OnEndTransactionHandler(object sender, VdatranslatorEndTransactionEventArgs e);
  [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
  public event OnEndTransactionHandler OnEndTransaction;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
    // Same pattern as FireEndFunctionalGroup, including the segment count.
    if (OnEndTransaction != null) {
      VdatranslatorEndTransactionEventArgs e = new VdatranslatorEndTransactionEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Count = count;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnEndTransaction, e);
        else
          OnEndTransaction(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Information about errors during data delivery.</summary>
  public delegate void OnErrorHandler(object sender, VdatranslatorErrorEventArgs e);
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  /// <summary>
  /// Raises OnError itself, using the same dispatch as the other events.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      VdatranslatorErrorEventArgs e = new VdatranslatorErrorEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnError, e);
        else
          OnError(this, e);
      }
      catch (Exception ex) {
        // A failing OnError handler goes only to the engine through TT and not through
        // ReportEventError, which would call the same OnError handler again.
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
  public delegate void OnResolveSchemaHandler(object sender, VdatranslatorResolveSchemaEventArgs e);
  [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
  public event OnResolveSchemaHandler OnResolveSchema;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireResolveSchema(string transactionCode, string standardVersion) {
    // Handlers get the transaction code and standard version of the set lacking a schema; any
    // schema a handler loads must come through the public Load methods, since the args carry no
    // return value in this class.
    if (OnResolveSchema != null) {
      VdatranslatorResolveSchemaEventArgs e = new VdatranslatorResolveSchemaEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._TransactionCode = transactionCode;
      e._StandardVersion = standardVersion;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnResolveSchema, e);
        else
          OnResolveSchema(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a data segment in a transaction set is read.</summary>
  public delegate void OnSegmentHandler(object sender, VdatranslatorSegmentEventArgs e);
  [Description("Fires whenever a data segment in a transaction set is read.")]
  public event OnSegmentHandler OnSegment;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSegment(string tag, string name, string loopName, string fullSegment) {
    // Segment events carry the tag, schema name, loop name and raw segment text.
    if (OnSegment != null) {
      VdatranslatorSegmentEventArgs e = new VdatranslatorSegmentEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._Name = name;
      e._LoopName = loopName;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnSegment, e);
        else
          OnSegment(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
  public delegate void OnStartFunctionalGroupHandler(object sender, VdatranslatorStartFunctionalGroupEventArgs e);
  [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
  public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
    // Same pattern as FireEndInterchange, with the same three values.
    if (OnStartFunctionalGroup != null) {
      VdatranslatorStartFunctionalGroupEventArgs e = new VdatranslatorStartFunctionalGroupEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnStartFunctionalGroup, e);
        else
          OnStartFunctionalGroup(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
  public delegate void OnStartInterchangeHandler(object sender, VdatranslatorStartInterchangeEventArgs e);
  [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
  public event OnStartInterchangeHandler OnStartInterchange;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
    // Same pattern as FireStartFunctionalGroup.
    if (OnStartInterchange != null) {
      VdatranslatorStartInterchangeEventArgs e = new VdatranslatorStartInterchangeEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnStartInterchange, e);
        else
          OnStartInterchange(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
  public delegate void OnStartLoopHandler(object sender, VdatranslatorStartLoopEventArgs e);
  [Description("Fires when the starting of a loop is detected in a transaction set.")]
  public event OnStartLoopHandler OnStartLoop;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartLoop(string name) {
    // Loop events carry only the loop name, matching the argument-less FireEndLoop.
    if (OnStartLoop != null) {
      VdatranslatorStartLoopEventArgs e = new VdatranslatorStartLoopEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Name = name;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnStartLoop, e);
        else
          OnStartLoop(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
  public delegate void OnStartTransactionHandler(object sender, VdatranslatorStartTransactionEventArgs e);
  [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
  public event OnStartTransactionHandler OnStartTransaction;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
    // Adds the transaction code to the usual tag, control number and raw segment.
    if (OnStartTransaction != null) {
      VdatranslatorStartTransactionEventArgs e = new VdatranslatorStartTransactionEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Code = code;
      e._FullSegment = fullSegment;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnStartTransaction, e);
        else
          OnStartTransaction(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

  /// <summary>Fires whenever a validation warning is encountered.</summary>
  public delegate void OnWarningHandler(object sender, VdatranslatorWarningEventArgs e);
  [Description("Fires whenever a validation warning is encountered.")]
  public event OnWarningHandler OnWarning;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
    // Warnings carry the most fields of any event: codes at the technical, segment and element
    // levels, plus the segment number and element position.
    if (OnWarning != null) {
      VdatranslatorWarningEventArgs e = new VdatranslatorWarningEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._WarnCode = warnCode;
      e._Message = message;
      e._SegmentNumber = segmentNumber;
      e._SegmentTag = segmentTag;
      e._TechnicalErrorCode = technicalErrorCode;
      e._SegmentErrorCode = segmentErrorCode;
      e._ElementErrorCode = elementErrorCode;
      e._ElementPosition = elementPosition;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current)
          InvokeEvent(OnWarning, e);
        else
          OnWarning(this, e);
      }
      catch (Exception ex) {
        alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
        ReportEventError(err);
        obj.TT(err);
      }
    }
  }

    /// <summary>
    /// Calls OnError directly, without InvokeThrough marshalling and without setting Charset, using
    /// the code and message from the wrapped exception; with no OnError subscriber the error goes
    /// only to the engine.
    /// </summary>
    private void ReportEventError(alviVia.ewr ce) {
      if (OnError != null) {
        VdatranslatorErrorEventArgs e = new VdatranslatorErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();
        OnError(this, e);
      }
    }


    /// <summary>
    /// Null means handlers run on whatever thread fires the event; when set, the Fire* methods
    /// block until the posted handler has finished.
    /// </summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    private SynchronizationContext invoker = null;

    /// <summary>
    /// Turns SynchronizationContext.Post, which returns at once, into a blocking call, so a
    /// handler's changes to the event args are visible once the Fire* method returns, just as with
    /// a direct call.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      // In some cases, events may still be invoked before the component
      // has been properly initialized. Locking the sync-object ensures that
      // the main thread has completed its initialization.
      lock (syncObj) {
        // Both locals are captured by the posted delegate and are the only channel back to this
        // thread.
        bool finished = false;
        Exception handlerError = null;
        invoker.Post(delegate(object obj) {
            // DynamicInvoke wraps a handler exception in TargetInvocationException, so the inner
            // exception is kept in order to rethrow the handler's own error.
            try { onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs }); }
            catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
            finally { finished = true; }
        }, null);

        // Polls until the delegate's finally sets finished, calling alviVia.ewz.F with syncObj and
        // a value of 10 on each pass.
        while (!finished) {
          alviVia.ewz.F(syncObj, 10);
        }
        // Rethrown on the firing thread, where the Fire* method's catch wraps and reports it.
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    /// Read through the engine's ewY view and set through the engine itself; this is separate from
    /// the private syncObj used by InvokeEvent.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
        get { return ((alviVia.ewY)obj).M(); }
        set { obj.Tl(value); }
    }

    /// <summary>The data to translate.</summary>
    [Description("The data to translate.")]
    [Category("VDATranslator")]
  
    [DefaultValue("")]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public string InputData
    {
      // Like every property below, a plain pass-through to the engine; only ewr errors are
      // converted, and other exceptions pass through unchanged.
      get {
        try {
          return obj.o();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.X(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The file to translate.</summary>
    [Description("The file to translate.")]
    [Category("VDATranslator")]
  
    [DefaultValue("")]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public string InputFile
    {
      // Getter and setter use two overloads of the engine's w member, one without an argument and
      // one with a value.
      get {
        try {
          return obj.w();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.w(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The format of the input data.</summary>
    [Description("The format of the input data.")]
    [Category("VDATranslator")]
  
    [DefaultValue(VdatranslatorInputFormats.vifVDA)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public VdatranslatorInputFormats InputFormat
    {
      get {
        try {
          // The enum travels as an int in both directions, so the engine's integer codes must
          // match the VdatranslatorInputFormats values.
          return (VdatranslatorInputFormats) obj.k();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.t((int) value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The translated data.</summary>
    [Description("The translated data.")]
    [Category("VDATranslator")]
  
    [DefaultValue("")]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public string OutputData
    {
      // Settable as well, through the one-argument overload of n on the engine.
      get {
        try {
          return obj.n();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.n(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The file to which the translated data will be written.</summary>
    [Description("The file to which the translated data will be written.")]
    [Category("VDATranslator")]
  
    [DefaultValue("")]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public string OutputFile
    {
      // The getter reads S and the setter writes C on the engine.
      get {
        try {
          return obj.S();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.C(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The format of the output data.</summary>
    [Description("The format of the output data.")]
    [Category("VDATranslator")]
  
    [DefaultValue(VdatranslatorOutputFormats.vofXML)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public VdatranslatorOutputFormats OutputFormat
    {
      get {
        try {
          // Like InputFormat, converted through int, so VdatranslatorOutputFormats must stay in
          // step with the engine's codes.
          return (VdatranslatorOutputFormats) obj.u();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.u((int) value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>Whether to overwrite the file.</summary>
    [Description("Whether to overwrite the file.")]
    [Category("VDATranslator")]
  
    [DefaultValue(false)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]  public bool Overwrite
    {
      get {
        try {
          return obj.C();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      // Same engine call the constructor makes with false, matching this property's default.
      set {
        try {
          obj.fI(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The rule defining how EDI elements are renamed when translating to XML or JSON.</summary>
    [Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
    [Category("VDATranslator")]
  
    [DefaultValue("")]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public string RenamingRule
    {
      // Read and written through the engine; the DefaultValue of an empty string matches the -1
      // default of RenamingRuleIndex.
      get {
        try {
          return obj.i();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.L(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The number of renaming rules.</summary>
    [Description("The number of renaming rules.")]
    [Category("VDATranslator")]
  
    [DefaultValue(0)]
  
    [ReadOnlyAttribute(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public int RenamingRuleCount
    {
      // Read-only here; the count changes through AddRenamingRule, LoadRenamingRules and Reset,
      // not through this property.
      get {
        try {
          return obj.E();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The index of the current renaming rule.</summary>
    [Description("The index of the current renaming rule.")]
    [Category("VDATranslator")]
  
    [DefaultValue(-1)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public int RenamingRuleIndex
    {
      // Defaults to -1 per its attribute; the engine decides what values it accepts.
      get {
        try {
          return obj.L();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      set {
        try {
          obj.g(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>The format of the schema file.</summary>
    [Description("The format of the schema file.")]
    [Category("VDATranslator")]
  
    [DefaultValue(VdatranslatorSchemaFormats.schemaAutomatic)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]  public VdatranslatorSchemaFormats SchemaFormat
    {
      get {
        try {
          return (VdatranslatorSchemaFormats) obj.H();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      // Goes through the engine's BdL view, the same call the constructor makes with 0.
      set {
        try {
          ((alviVia.BdL)obj).S((int) value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>What to append after each segment delimiter.</summary>
    [Description("What to append after each segment delimiter.")]
    [Category("VDATranslator")]
  
    [DefaultValue(VdatranslatorSuffixes.suffixCRLF)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]  public VdatranslatorSuffixes Suffix
    {
      get {
        try {
          return (VdatranslatorSuffixes) obj.j();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      // Like the other enum properties, passed as an int, so VdatranslatorSuffixes must keep the
      // engine's numbering.
      set {
        try {
          obj.fe((int) value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>Whether the output XML uses element names based on name defined in the schema.</summary>
    [Description("Whether the output XML uses element names based on name defined in the schema.")]
    [Category("VDATranslator")]
  
    [DefaultValue(false)]
  
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]  public bool UseSchemaName
    {
      get {
        try {
          return obj.D();
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
      // Same engine call the constructor makes with false.
      set {
        try {
          obj.ff(value);
        }
        catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
      }
    }

    /// <summary>Adds a renaming rule for the loaded schemas.</summary>
    public void AddRenamingRule(string rule) {
      // From here on, each action method runs RTKCheck before touching the engine, so an exception
      // from the license check comes out as Jai's own exception, not as an
      // IPWorksEDIVdatranslatorException.
      RTKCheck();
      try {
        obj.fX(rule);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Get or set configuration settings for the component.</summary>
    public string Config(string configurationString) {
      // The four exact keys are case-sensitive and answered before RTKCheck, so they work even
      // when the runtime-license check would fail; "BuildInfo" returns "22.0.8797", which agrees
      // with the build number in About.
      if (configurationString == "NodeID") return alviVia.BhC.F();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return alviVia.Jai.E(71, typeof(Vdatranslator), rtk, "");
      // Matches a setting such as "  usefipscompliantapi=true" (leading spaces and case ignored,
      // '=' after the first character), but not the bare query "UseFIPSCompliantAPI"; such
      // settings first call Jai.E with the runtime key and are then still forwarded to the engine.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {alviVia.Jai.E(rtk);}
      RTKCheck();

      try {
        // All other strings, including null, which passes every check above, go to the engine
        // unchanged; it handles both queries and "name=value" settings.
        return obj.TO(configurationString);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Returns information about the loaded schemas.</summary>
    public string DisplaySchemaInfo() {
      // Returns the engine's text as it is, so its layout depends entirely on the engine.
      RTKCheck();
      try {
        return obj.JM();
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Exports the schema as an XML Schema.</summary>
    public void ExportXMLSchema(string schemaFile) {
      RTKCheck();
      try {
        // Writes to the given path; overwrite behaviour for this file is decided by the engine,
        // not by this wrapper.
        obj.fO(schemaFile);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Generates an Application Confirmation from the translated data.</summary>
    public string GenerateAck() {
      RTKCheck();
      try {
        // Builds its result from the engine's current state, so it is meant to follow Translate.
        return obj.oo();
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Loads a renaming rule file.</summary>
    public void LoadRenamingRules(string ruleFile) {
      RTKCheck();
      try {
        // Loads rules from a file, in contrast to AddRenamingRule, which adds a single rule
        // string.
        obj.fh(ruleFile);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Loads a schema file for use in the translation.</summary>
    public void LoadSchema(string fileName) {
      RTKCheck();
      try {
        // Schemas must be loaded before Translate; when none matches a transaction set,
        // OnResolveSchema fires.
        obj.xe(fileName);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Loads a schema file located at a stream.</summary>
    public void LoadSchemaStream(System.IO.Stream schemaStream) {
      RTKCheck();
      try {
        // Stream form of LoadSchema; the stream is handed to the engine as it is.
        obj.xl(schemaStream);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Resets the component to its initial state.</summary>
    public void Reset() {
      RTKCheck();
      try {
        // Restores the engine's state; event subscriptions, InvokeThrough and the runtime key
        // belong to this wrapper and are not touched.
        obj.JW();
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Writes the current renaming rules to a file.</summary>
    public void SaveRenamingRules(string ruleFile) {
      RTKCheck();
      try {
        obj.fr(ruleFile);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Sets the input data directly from a stream.</summary>
    public void SetInputStream(System.IO.Stream inputStream) {
      RTKCheck();
      try {
        // An alternative to InputData and InputFile; the stream is passed to the engine without
        // being read or positioned here.
        obj.fQ(inputStream);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Sets the output data directly into a stream.</summary>
    public void SetOutputStream(System.IO.Stream outputStream) {
      RTKCheck();
      try {
        // An alternative to OutputFile and OutputData for receiving the translated result.
        obj.fd(outputStream);
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }

    /// <summary>Translates the input data based on the schema.</summary>
    public void Translate() {
      RTKCheck();
      try {
        // Runs the translation on the calling thread, and events fire while it runs; handler
        // errors do not escape from here because the Fire* methods catch them.
        obj.oa();
      }
      catch (alviVia.ewr e) { throw new IPWorksEDIVdatranslatorException(e); }
    }


  }
}
