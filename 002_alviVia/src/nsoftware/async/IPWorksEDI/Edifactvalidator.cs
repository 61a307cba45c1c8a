/*
 * Exposes an inner validator, held in obj, as a component with properties, events and
 * Task-returning methods. The constructor builds obj from this instance and a shared syncObj, then
 * picks one license path. Each async method runs RTKCheck, takes its own one-slot SemaphoreSlim
 * and hands its cancellation token to obj. It then awaits obj and turns alviVia.Jqo failures into
 * IPWorksEDIEdifactvalidatorException, unless a TaskCanceledException is nested inside. The public
 * Fire methods, hidden from the editor, build event args with obj's Charset and raise each event
 * inline or through InvokeThrough; handler exceptions are wrapped, reported to OnError and handed
 * to obj.N.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;



namespace nsoftware.async.IPWorksEDI {
  /// <summary>The Edifactvalidator component is used to validate EDI messages against schemas.</summary>
  [DefaultEvent("OnValidationError")]
  [LicenseProvider(typeof(EdifactvalidatorExtraValues))]
  public class Edifactvalidator : System.ComponentModel.Component, alviVia.Jdq, alviVia.Jdr
  {
    /// <summary>
    /// Key for LicenseManager.LockContext and UnlockContext in the constructor's web branch.
    /// UnlockContext must get the same object that LockContext got, so both calls use this one
    /// static field.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

		#region Shared

    #region IPWorksEDI Singleton

    /// <summary>
    /// Inner engine behind every property, async method and Fire helper. It is built in the
    /// constructor with this instance and syncObj.
    /// </summary>
    private alviVia.Jeh obj;
    /// <summary>
    /// Created in the constructor and handed to obj. InvokeEvent also locks on it while a
    /// marshalled handler runs.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key. The constructor argument or the RuntimeLicense setter sets it, or the getter
    /// fills it lazily. RTKCheck and the LicenseInfo config query both read it.
    /// </summary>
    private string rtk;

    #endregion


    #region Runtime License Handling
    /// <summary>
    /// Set only on the constructor's last license branch. MyDispose disposes it and nulls the
    /// field, so it is released at most once however often Dispose runs.
    /// </summary>
    [NonSerialized]
    private System.ComponentModel.License lob;
    [DefaultValue("")]
    [Category("EDIFACTValidator")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A non-empty cached key is returned as is. Otherwise the getter asks alviVia.M.G for one
      // and stores the result in rtk, so the lookup runs again only while rtk stays null or empty.
      get { 
        if (rtk != null && rtk.Length > 0)
          return rtk;
        // Any exception from the lookup is swallowed, so reading this property never throws. When
        // the lookup fails, rtk keeps its old value and the getter returns an empty string in
        // place of null.
        try{
          int licCode = 0;
          rtk = alviVia.M.G(51, typeof(Edifactvalidator), ref licCode);
        }catch(Exception){}
        return (rtk != null) ? rtk : ""; 
      }
      // Null and empty values are ignored, so the current key is kept. The value "-" is stored by
      // the first test and then cleared to null by the second. After setting "-", the next get
      // runs the lookup again.
      set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
    }

    /// <summary>
    /// Runs the key check with the current rtk until one call gets through, then latches rtk_pass.
    /// If alviVia.M.k throws, rtk_pass stays false and the next public method tries again. The
    /// async methods call this before their try block, so its exceptions reach the caller
    /// unwrapped.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.M.k(51, typeof(Edifactvalidator), rtk);
        rtk_pass = true;
      }
    }
    #endregion

    /// <summary>
    /// Runs on every Dispose call. lob is nulled after its first disposal, but obj.Dispose is
    /// called again each time Dispose runs.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// MyDispose runs on every call, while the semaphores are disposed only on the first call,
    /// which the disposed flag guards. base.Dispose is in finally, so Component cleanup still runs
    /// when MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        MyDispose();
        if (!disposed)
        {
          // Set before the guards are disposed. From here on the async methods skip both WaitAsync
          // and Release, so no method touches a disposed SemaphoreSlim.
          disposed = true;
          CompileSchemaGuard.Dispose();
          ConfigGuard.Dispose();
          DisplaySchemaInfoGuard.Dispose();
          DisplayXMLInfoGuard.Dispose();
          FlushGuard.Dispose();
          LoadSchemaGuard.Dispose();
          LoadSchemaStreamGuard.Dispose();
          ResetGuard.Dispose();
          SetInputStreamGuard.Dispose();
          ValidateGuard.Dispose();
        }
      }
      finally
      {
        base.Dispose(disposing);
      }

    }


		#endregion

	
		#region Constructors/Destructors

    /// <summary>Constructs a new Edifactvalidator component.</summary>
    public Edifactvalidator() : this((IContainer)null, (string)null) {
    }

    /// <summary>Constructs a new Edifactvalidator component with a runtime license.</summary>
    public Edifactvalidator(string rtk) : this((IContainer)null, rtk) {
    }

    /// <summary>Constructs a new Edifactvalidator component.</summary>
    public Edifactvalidator(IContainer container) : this(container, (string)null) {
    }

    /// <summary>Constructs a new Edifactvalidator component with a runtime license in a container.</summary>
    public Edifactvalidator(IContainer container, string rtk) {
      // Added to the container before engine setup, so the container holds the component even when
      // setup fails.
      if (container != null) container.Add(this);
      try {
        // The setup steps run in order inside one try. An alviVia.Jqo from any step ends the
        // sequence silently, so the license branches below still run.
        syncObj = new Object();

        obj = new alviVia.Jeh(this, syncObj);

          ((alviVia.JY)obj).E("IPWorksEDI");

          obj.C("8797");

        obj.j("");

        obj.Y(0);
      } catch (alviVia.Jqo ) {
      }


      // The license paths are tried in order: the alviVia.JY.F() test, which marks the key check
      // passed outright; then an explicit rtk argument; then the web-context branch; and last a
      // plain LicenseManager.Validate.
      if (alviVia.JY.F()) {
        rtk_pass = true;
      }
      else if (rtk != null) {
        // The explicit key is stored and checked at once, so the check happens during construction
        // instead of at the first method call.
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locks on the LicenseManager type while CurrentContext is swapped, so this Validate call
        // runs under the temporary alviVia.e context. The finally block unlocks and puts the old
        // context back even when Validate throws.
        lock (typeof(LicenseManager)) {
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new alviVia.e();
            LicenseManager.LockContext(licenseManagerLock);
            // In this branch the returned License is discarded and any exception is swallowed, so
            // lob stays null and construction goes on.
            LicenseManager.Validate(typeof(Edifactvalidator), this);
          }
          catch(Exception){}
          finally {
             LicenseManager.UnlockContext(licenseManagerLock);
             LicenseManager.CurrentContext = oldContext;
          }
        }
      }
      else
        lob = LicenseManager.Validate(typeof(Edifactvalidator), this);
    }

    /// <summary>
    /// Returns httpCtx when it is set, otherwise GetHttpContextBase(). Any exception yields null,
    /// which sends the constructor past the web branch.
    /// </summary>
    private static Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static Object GetHttpContextBase() { 
      return null;
    }

    private static Object httpCtx = null;

		#endregion

    /// <summary>Information about the component. Click to visit the product web page.</summary>
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor("nsoftware.async.IPWorksEDI.AboutEdifactvalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
				// The getter returns a fixed string, and the setter discards any value assigned to
				// it.
				get { return "IPWorks EDI 2022 [Build 8797]"; }
				set { }
		}

		#region Events

    /// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<EdifactvalidatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;
    /// <summary>
    /// Returns before building args when nothing is subscribed. When InvokeThrough holds a context
    /// other than the current one, the handler runs through InvokeEvent; otherwise it runs inline
    /// on the firing thread. A handler exception is wrapped in alviVia.Jqo with code -1, reported
    /// through ReportEventError and then passed to obj.N.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndFunctionalGroup == null) return;
      EdifactvalidatorEndFunctionalGroupEventArgs e = new EdifactvalidatorEndFunctionalGroupEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Count = count;
      e._FullSegment = fullSegment;
      try {
        // Both operands are evaluated with the non-short-circuit &; with a null invoker the result
        // is false either way. When the firing thread already runs on the InvokeThrough context,
        // the handler runs inline, so that thread never posts to itself and waits.
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnEndFunctionalGroup, e);
        } else {
          OnEndFunctionalGroup(this, e);
        }
      }
      catch (Exception ex) {
        // The event name goes into the message so an OnError handler can tell which handler
        // failed, and the caught exception is passed to the wrapper's constructor.
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<EdifactvalidatorEndInterchangeEventArgs> OnEndInterchange;
    /// <summary>
    /// Uses the same dispatch and error path as FireEndFunctionalGroup, but without a count. The
    /// args carry the tag, control number and full segment text.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnEndInterchange == null) return;
      EdifactvalidatorEndInterchangeEventArgs e = new EdifactvalidatorEndInterchangeEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnEndInterchange, e);
        } else {
          OnEndInterchange(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event EventHandler<EdifactvalidatorEndLoopEventArgs> OnEndLoop;
    /// <summary>
    /// The args carry only Charset. Unlike FireStartLoop, no loop name is passed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop() {
      if (OnEndLoop == null) return;
      EdifactvalidatorEndLoopEventArgs e = new EdifactvalidatorEndLoopEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnEndLoop, e);
        } else {
          OnEndLoop(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event EventHandler<EdifactvalidatorEndTransactionEventArgs> OnEndTransaction;
    /// <summary>
    /// Has the same shape as FireEndFunctionalGroup: tag, control number, count and full segment.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndTransaction == null) return;
      EdifactvalidatorEndTransactionEventArgs e = new EdifactvalidatorEndTransactionEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Count = count;
      e._FullSegment = fullSegment;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnEndTransaction, e);
        } else {
          OnEndTransaction(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Information about errors during data delivery.</summary>
    [Description("Information about errors during data delivery.")]
    public event EventHandler<EdifactvalidatorErrorEventArgs> OnError;
    /// <summary>
    /// Unlike the other Fire methods, a failure here skips ReportEventError, so an exception from
    /// an OnError handler is not fed back into OnError. It only reaches obj.N.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError == null) return;
      EdifactvalidatorErrorEventArgs e = new EdifactvalidatorErrorEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        } else {
          OnError(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event EventHandler<EdifactvalidatorResolveSchemaEventArgs> OnResolveSchema;
    /// <summary>
    /// On both dispatch paths this returns only after the handler finishes, so the handler can act
    /// before the caller goes on. LoadSchema waits on its own guard, not ValidateGuard, so awaiting
    /// it from a handler raised during Validate does not wait on the guard Validate holds.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion) {
      if (OnResolveSchema == null) return;
      EdifactvalidatorResolveSchemaEventArgs e = new EdifactvalidatorResolveSchemaEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._TransactionCode = transactionCode;
      e._StandardVersion = standardVersion;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnResolveSchema, e);
        } else {
          OnResolveSchema(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a data segment in a transaction set is read.</summary>
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event EventHandler<EdifactvalidatorSegmentEventArgs> OnSegment;
    /// <summary>
    /// The args carry the tag, name, loop name and raw segment text. With InvokeThrough set, each
    /// segment costs a blocking round trip through that context.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment) {
      if (OnSegment == null) return;
      EdifactvalidatorSegmentEventArgs e = new EdifactvalidatorSegmentEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._Name = name;
      e._LoopName = loopName;
      e._FullSegment = fullSegment;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnSegment, e);
        } else {
          OnSegment(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event EventHandler<EdifactvalidatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;
    /// <summary>
    /// Same dispatch and error path as the other Fire methods. The args carry the tag, control
    /// number and full segment.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
      if (OnStartFunctionalGroup == null) return;
      EdifactvalidatorStartFunctionalGroupEventArgs e = new EdifactvalidatorStartFunctionalGroupEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStartFunctionalGroup, e);
        } else {
          OnStartFunctionalGroup(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event EventHandler<EdifactvalidatorStartInterchangeEventArgs> OnStartInterchange;
    /// <summary>
    /// Same shape as FireStartFunctionalGroup, with tag, control number and full segment text.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnStartInterchange == null) return;
      EdifactvalidatorStartInterchangeEventArgs e = new EdifactvalidatorStartInterchangeEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._FullSegment = fullSegment;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStartInterchange, e);
        } else {
          OnStartInterchange(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event EventHandler<EdifactvalidatorStartLoopEventArgs> OnStartLoop;
    /// <summary>
    /// The only value carried besides Charset is the loop name.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name) {
      if (OnStartLoop == null) return;
      EdifactvalidatorStartLoopEventArgs e = new EdifactvalidatorStartLoopEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Name = name;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStartLoop, e);
        } else {
          OnStartLoop(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event EventHandler<EdifactvalidatorStartTransactionEventArgs> OnStartTransaction;
    /// <summary>
    /// Adds the transaction code to the tag, control number and full segment carried by the other
    /// control-segment events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
      if (OnStartTransaction == null) return;
      EdifactvalidatorStartTransactionEventArgs e = new EdifactvalidatorStartTransactionEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._Tag = tag;
      e._ControlNumber = controlNumber;
      e._Code = code;
      e._FullSegment = fullSegment;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnStartTransaction, e);
        } else {
          OnStartTransaction(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>Fires whenever a validation error is encountered.</summary>
    [Description("Fires whenever a validation error is encountered.")]
    public event EventHandler<EdifactvalidatorValidationErrorEventArgs> OnValidationError;
    /// <summary>
    /// Copies all ten values into the args unchanged. Segment number, element position, line and
    /// column are not range-checked here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
      if (OnValidationError == null) return;
      EdifactvalidatorValidationErrorEventArgs e = new EdifactvalidatorValidationErrorEventArgs();
          e.Charset = ((alviVia.JY)obj).j();
      e._ErrorCode = errorCode;
      e._Message = message;
      e._SegmentNumber = segmentNumber;
      e._SegmentTag = segmentTag;
      e._TechnicalErrorCode = technicalErrorCode;
      e._SegmentErrorCode = segmentErrorCode;
      e._ElementErrorCode = elementErrorCode;
      e._ElementPosition = elementPosition;
      e._Line = line;
      e._Column = column;
      try {
        if ((invoker != null) & (invoker != SynchronizationContext.Current)) {
          InvokeEvent(OnValidationError, e);
        } else {
          OnValidationError(this, e);
        }
      }
      catch (Exception ex) {
        alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
        ReportEventError(ce);
        obj.N(ce);
      }
    }

    /// <summary>
    /// Raises OnError directly on the current thread, bypassing InvokeThrough, and leaves Charset
    /// unset. It runs inside each Fire method's catch block, so an exception from this OnError
    /// handler leaves that block before obj.N is called.
    /// </summary>
    private void ReportEventError(alviVia.Jqo ce) {
      if (OnError == null) {
        return;
      }
      EdifactvalidatorErrorEventArgs e = new EdifactvalidatorErrorEventArgs();
      e._ErrorCode = ce.n();
      e._Description = ce.S();
      OnError(this, e);
    }
		#endregion

		#region InvokeThrough Behavior
    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    /// <summary>
    /// Null by default, which makes every Fire method raise its event inline on the firing thread.
    /// </summary>
    private SynchronizationContext invoker = null;
    /// <summary>
    /// This runs the handler on the InvokeThrough context and blocks the firing thread until the
    /// handler has finished. The posted delegate sets "finished" in a finally block, so the wait
    /// loop also ends when the handler throws. That exception is rethrown here after the wait,
    /// so the calling Fire method's catch block sees it. The loop holds syncObj
    /// and rechecks every 10 ms. While it holds syncObj, no other event can be dispatched through
    /// this path.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock(syncObj) {
        // These locals are captured by the posted delegate. Post returns at once, so they are the
        // only way the result gets back from the context thread.
        bool finished = false;
        Exception handlerError = null;
        invoker.Post(delegate(object obj) {
          try {
            // DynamicInvoke reports a handler exception as TargetInvocationException, so only its
            // InnerException is stored.
            onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);
        while (!finished) {
          alviVia.Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }
		#endregion

		#region Miscellaneous Properties
    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Object SyncRoot
    {
      // Both accessors go straight to obj, with none of the exception wrapping the other
      // properties use.
      get { return ((alviVia.JY)obj).k(); }
      set { obj.T(value); }
    }

    /// <summary>The version of the EDI specification.</summary>
    [Category("EDIFACTValidator")]
    [Description("The version of the EDI specification.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
    [DefaultValue("")]
    [ReadOnly(true)]
    public string EDIStandardVersion 
    { 
      get 
      {
        try
        {
          // Read-only. An alviVia.Jqo from obj is rethrown as IPWorksEDIEdifactvalidatorException,
          // and every wrapped property below follows this pattern.
          return obj.E();
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
    }

    /// <summary>The data to parse.</summary>
    [Category("EDIFACTValidator")]
    [Description("The data to parse.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string InputData 
    { 
      get 
      {
        try
        {
          return obj.P();
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
      set 
      {
        try
        {
          // The constructor passes an empty string to this same member during setup.
          obj.j(value);
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
    }

    /// <summary>The file to parse.</summary>
    [Category("EDIFACTValidator")]
    [Description("The file to parse.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string InputFile 
    { 
      get 
      {
        try
        {
          return obj.t();
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
      set 
      {
        try
        {
          // Setting this property hands the path to obj; obj does the reading, not this wrapper.
          obj.D(value);
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
    }

    /// <summary>The format of the schema file.</summary>
    [Category("EDIFACTValidator")]
    [Description("The format of the schema file.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(EdifactvalidatorSchemaFormats.schemaAutomatic)]
    public EdifactvalidatorSchemaFormats SchemaFormat 
    { 
      get 
      {
        try
        {
          // The int from obj is cast straight to EdifactvalidatorSchemaFormats, and the cast does
          // not check that the value is a defined member. The constructor passes 0 to the setter's
          // member during setup.
          return (EdifactvalidatorSchemaFormats)((alviVia.Jed)obj).j();
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
      set 
      {
        try
        {
          obj.Y((int)value);
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
    }

    /// <summary>Collection of validation errors for the current document.</summary>
    [Category("EDIFACTValidator")]
    [Description("Collection of validation errors for the current document.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public ValidationErrorDetailList ValidationErrors 
    { 
      get
      {
        try
        {
          // Each read builds a new ValidationErrorDetailList around obj.n().
          return new ValidationErrorDetailList(obj.n(), true);
        }
        catch(alviVia.Jqo ex)
        {
          throw new IPWorksEDIEdifactvalidatorException(ex);
        }
      }
    }

		#endregion


    /// <summary>
    /// Compiles a schema into a binary schema file.
    /// </summary>
public Task CompileSchema(string xsdSchema, string binSchema) { return CompileSchema(xsdSchema, binSchema, System.Threading.CancellationToken.None); }
/// <summary>
/// Shows the pattern every async method follows: key check, then the method's own guard, then the
/// token handed to obj, then the awaited call. In finally, the same obj member gets
/// CancellationToken.None, so the caller's token is replaced on success, failure and cancellation
/// alike. Each method has its own guard, so calls to two different methods can overlap, while two
/// calls to the same method run one at a time.
/// </summary>
public async Task CompileSchema(string xsdSchema, string binSchema, System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool compileSchemaHeld = false;
  try {
    // The held flag records that the wait succeeded. If the token is cancelled inside WaitAsync,
    // OperationCanceledException escapes without setting the flag and the Jqo catch does not
    // apply. The finally block then skips Release, so the free count stays at 1.
    if (!disposed) { await CompileSchemaGuard.WaitAsync(cancellationToken); compileSchemaHeld = true; }
    obj.n(cancellationToken);
    await obj.P(xsdSchema, binSchema);

  } catch (alviVia.Jqo _ex) {
    // Checked before wrapping, so a nested TaskCanceledException reaches the caller as is rather
    // than inside IPWorksEDIEdifactvalidatorException.
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && compileSchemaHeld) CompileSchemaGuard.Release();
  }
}

  

    /// <summary>
    /// Sets or retrieves a configuration value.
    /// </summary>
    /// <param name="configurationString">A configuration string</param>
    /// <returns> the value of the requested setting otherwise string.empty. </returns>
public Task<string> Config(string configurationString) { return Config(configurationString, System.Threading.CancellationToken.None); }
/// <summary>
/// NodeID, BuildInfo, MajorVersion and LicenseInfo are answered before RTKCheck and without taking
/// ConfigGuard, so these queries work before the key check has passed.
/// </summary>
public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)  {
  if (configurationString == "NodeID") return alviVia.wB.a();
  if (configurationString == "BuildInfo") return "22.0.8797";
  if (configurationString == "MajorVersion") return "22";
  // TrimStart with an empty char array trims leading white space, and the prefix test ignores
  // case. For example, " usefipscompliantapi=true" matches and calls alviVia.M.N(rtk) before the
  // normal path, while "UseFIPSCompliantAPI" without '=' does not.
  if (configurationString == "LicenseInfo") return alviVia.M.W(51, typeof(Edifactvalidator), rtk, "");if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
    alviVia.M.N(rtk);
  // All other strings, including the matched FIPS setting, go through the key check and
  // ConfigGuard.
  RTKCheck();
  string retVal;
  bool configHeld = false;
  try {
    if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
    ((alviVia.JY)obj).n(cancellationToken);
    // The value comes from obj.U, and the method returns inside the try, so finally still resets
    // the token and releases ConfigGuard.
    retVal = await obj.U(configurationString);
    return retVal;
  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
    if (!disposed && configHeld) ConfigGuard.Release();
  }
}

  

    /// <summary>
    /// Returns information about the loaded schema.
    /// </summary>
public Task<string> DisplaySchemaInfo() { return DisplaySchemaInfo(System.Threading.CancellationToken.None); }
/// <summary>
/// The string result comes from obj.L and is returned from inside the try.
/// </summary>
public async Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool displaySchemaInfoHeld = false;
  try {
    if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken); displaySchemaInfoHeld = true; }
    obj.n(cancellationToken);
    return await obj.L();

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && displaySchemaInfoHeld) DisplaySchemaInfoGuard.Release();
  }
}

  

    /// <summary>
    /// Returns XML information about the loaded schema.
    /// </summary>
public Task<string> DisplayXMLInfo() { return DisplayXMLInfo(System.Threading.CancellationToken.None); }
/// <summary>
/// Same guarded pattern as DisplaySchemaInfo, with the text coming from obj.BP.
/// </summary>
public async Task<string> DisplayXMLInfo(System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool displayXMLInfoHeld = false;
  try {
    if (!disposed) { await DisplayXMLInfoGuard.WaitAsync(cancellationToken); displayXMLInfoHeld = true; }
    obj.n(cancellationToken);
    return await obj.BP();

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && displayXMLInfoHeld) DisplayXMLInfoGuard.Release();
  }
}

  
    /// <summary>
    /// Flushes all buffered data.
    /// </summary>
public Task Flush() { return Flush(System.Threading.CancellationToken.None); }
/// <summary>
/// Guarded by FlushGuard alone, so a Flush can overlap a running Validate or SetInputStream call.
/// </summary>
public async Task Flush(System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool flushHeld = false;
  try {
    if (!disposed) { await FlushGuard.WaitAsync(cancellationToken); flushHeld = true; }
    obj.n(cancellationToken);
    await obj.Bc();

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && flushHeld) FlushGuard.Release();
  }
}

  

    /// <summary>
    /// Loads a schema from a file.
    /// </summary>
    /// <param name="fileName">Path to a schema file.</param>
public Task LoadSchema(string fileName) { return LoadSchema(fileName, System.Threading.CancellationToken.None); }
/// <summary>
/// fileName is passed to obj unchecked, so problems with the path surface only as a wrapped
/// alviVia.Jqo.
/// </summary>
public async Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool loadSchemaHeld = false;
  try {
    if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken); loadSchemaHeld = true; }
    obj.n(cancellationToken);
    await obj.If(fileName);

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && loadSchemaHeld) LoadSchemaGuard.Release();
  }
}

  

    /// <summary>
    /// Loads a schema from a stream.
    /// </summary>
    /// <param name="schemaStream">A stream containing the schema.</param>
public Task LoadSchemaStream(System.IO.Stream schemaStream) { return LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None); }
/// <summary>
/// The Stream is cast to alviVia.JaJ before it reaches obj.
/// </summary>
public async Task LoadSchemaStream(System.IO.Stream schemaStream, System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool loadSchemaStreamHeld = false;
  try {
    if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken); loadSchemaStreamHeld = true; }
    obj.n(cancellationToken);
    await obj.IJ((alviVia.JaJ)schemaStream);

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && loadSchemaStreamHeld) LoadSchemaStreamGuard.Release();
  }
}

  

    /// <summary>
    /// Resets the component.
    /// </summary>
public Task Reset() { return Reset(System.Threading.CancellationToken.None); }
/// <summary>
/// Reset takes only ResetGuard, so it does not wait for other methods that are in progress.
/// </summary>
public async Task Reset(System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool resetHeld = false;
  try {
    if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
    obj.n(cancellationToken);
    await obj.Bd();

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && resetHeld) ResetGuard.Release();
  }
}

  

    /// <summary>
    /// Sets the input data stream.
    /// </summary>
    /// <param name="inputStream">A stream contained data that has not yet been validated. </param>
public Task SetInputStream(System.IO.Stream inputStream) { return SetInputStream(inputStream, System.Threading.CancellationToken.None); }
/// <summary>
/// The Stream is cast to alviVia.JaJ before it is handed to obj.
/// </summary>
public async Task SetInputStream(System.IO.Stream inputStream, System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool setInputStreamHeld = false;
  try {
    if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken); setInputStreamHeld = true; }
    obj.n(cancellationToken);
    await obj.M((alviVia.JaJ)inputStream);

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
  }
}

  

    /// <summary>
    /// Validates an EDI document.
    /// </summary>
public Task Validate() { return Validate(System.Threading.CancellationToken.None); }
/// <summary>
/// While this call is awaited, events raised from obj run their handlers before returning, so those
/// handlers run while ValidateGuard is held.
/// </summary>
public async Task Validate(System.Threading.CancellationToken cancellationToken)  {
  RTKCheck();
  bool validateHeld = false;
  try {
    if (!disposed) { await ValidateGuard.WaitAsync(cancellationToken); validateHeld = true; }
    obj.n(cancellationToken);
    await obj.S();

  } catch (alviVia.Jqo _ex) {
    CheckCancelException(_ex);
    throw new IPWorksEDIEdifactvalidatorException(_ex);
  }
  finally {
    obj.n(System.Threading.CancellationToken.None);
    if (!disposed && validateHeld) ValidateGuard.Release();
  }
}

  
		#region Helpers
    /// <summary>
    /// Walks the InnerException chain and throws the first TaskCanceledException it finds. For
    /// example, a Jqo wrapping an AggregateException that wraps a TaskCanceledException throws that
    /// TaskCanceledException; a chain with none of them returns normally.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while(e != null) {
        if (e is TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }
    }
    #endregion

    #region Deterministic Finalization

    /// <summary>
    /// Set once by Dispose. The async methods read it to decide whether to use their guards.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// Latches true after RTKCheck gets through or when the constructor's alviVia.JY.F() test
    /// succeeds.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Each guard starts with one free slot and a maximum of one, so it lets one call of its method
    /// in at a time and a second Release beyond that throws SemaphoreFullException.
    /// </summary>
    private SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim DisplayXMLInfoGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim FlushGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);

    private SemaphoreSlim ValidateGuard = new SemaphoreSlim(1, 1);


    #endregion
	}




}
