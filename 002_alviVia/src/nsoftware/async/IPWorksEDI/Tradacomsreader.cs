/*
 * Wraps an inner parser object in a designer-friendly component: the constructor configures that
 * object and validates a license, then properties and methods forward to it and rewrap any Jqo it
 * throws as IPWorksEDITradacomsreaderException. The Fire methods build event-args objects stamped
 * with the inner object's charset. They call handlers directly or through the
 * SynchronizationContext in InvokeThrough, and turn handler exceptions into an Error report plus a
 * call to obj.N. Each asynchronous method runs under its own one-slot SemaphoreSlim, hands the
 * caller's token to obj.n for the call and hands it CancellationToken.None again in finally.
 * Dispose releases the license, the inner object and the semaphores, after which the methods no
 * longer take their guards.
 */
using System;
using System.ComponentModel;
using System.Web;
using nsoftware.@async.IPWorksEDI;
using System.Threading;
using System.Threading.Tasks;
using alviVia;

namespace nsoftware.@async.IPWorksEDI{

/// <summary>
/// LicenseProvider makes LicenseManager.Validate consult TradacomsreaderExtraValues for this type,
/// and DefaultEvent makes OnWarning the event a designer opens when the component is
/// double-clicked.
/// </summary>
[LicenseProvider(typeof(TradacomsreaderExtraValues))]
[DefaultEvent("OnWarning")]
public class Tradacomsreader : System.ComponentModel.Component, alviVia.JgS, alviVia.Jda {
    #region Static Initializer

    /// <summary>
    /// Static key handed to LicenseManager.LockContext and UnlockContext in the constructor; while
    /// the context is locked, only a caller presenting this same object can unlock it, so the
    /// substitute license context cannot be replaced mid-validation.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    #endregion


    #region constructor 
    /// <summary>
    /// Set once by Dispose; after that every async method skips both WaitAsync and Release, because
    /// the semaphores they would use have been disposed.
    /// </summary>
    private bool disposed=false;
    /// <summary>
    /// True once the key has passed RTKCheck or JY.F() returned true in the constructor; RTKCheck
    /// reads it so M.k runs at most once per successful check.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Shared by every instance; GetHttpContext returns it when it is non-null instead of asking
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Built in the constructor with this component and syncObj; every property and method below
    /// forwards to it.
    /// </summary>
    private alviVia.JwB obj;
    /// <summary>
    /// Created before obj and passed to it; InvokeEvent locks it for the whole time a posted
    /// handler runs, and hands it to Jq.I while waiting.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Filled by the constructor argument, the RuntimeLicense setter or lazily by the
    /// RuntimeLicense getter, then passed to M.k, M.W and M.N.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Set only on the constructor's final path from LicenseManager.Validate; MyDispose disposes it
    /// and sets it to null, so a second Dispose does not dispose it twice.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Backs InvokeThrough; null means handlers always run on the thread that fires the event.
    /// </summary>
    private SynchronizationContext invoker;

    /// <summary>
    /// One single-slot semaphore per async method: two concurrent calls of the same method run one
    /// after the other, while calls of different methods, such as Parse and Reset, do not wait for
    /// each other.
    /// </summary>
    private SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim DisplayXMLInfoGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim FlushGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim GenerateAckGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim HasXPathGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ParseGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);
    private SemaphoreSlim TryXPathGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Any exception while looking up the context yields null, which the constructor treats as no
    /// HTTP context, so it moves on to the plain LicenseManager.Validate branch.
    /// </summary>
    private static Object GetHttpContext() {
      try {
	      return httpCtx ?? GetHttpContextBase();
      }
      catch {
	      return null;
      }
    }

    /// <summary>
    /// Returns null, so GetHttpContext yields null unless httpCtx has been set.
    /// </summary>
    private static Object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks the exception and its InnerException chain and rethrows the first
    /// TaskCanceledException it meets, so cancellation reaches the caller as a cancellation rather
    /// than wrapped in IPWorksEDITradacomsreaderException; with none in the chain it returns and
    /// the caller wraps the original.
    /// </summary>
    private void CheckCancelException(Exception e) {
      for (;e != null; e = e.InnerException) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }
      }
    }

    /// <summary>
    /// No container and no runtime key, so licensing is decided by JY.F(), the HTTP-context branch
    /// or LicenseManager.Validate.
    /// </summary>
    public Tradacomsreader()
      : this(null, null) {
    }

    /// <summary>
    /// A supplied key sends construction through RTKCheck unless JY.F() returns true first, in
    /// which case the key is not stored at all.
    /// </summary>
    public Tradacomsreader(string rtk)
      : this(null, rtk) {
    }

    /// <summary>
    /// Registering with a container lets the container dispose this component together with its
    /// other components.
    /// </summary>
    public Tradacomsreader(IContainer container)
      : this(container, null) {
    }

    /// <summary>
    /// Order matters: register with the container, build and configure the inner object, then
    /// choose exactly one license path; a Jqo raised while configuring is swallowed, so
    /// construction still reaches the license check.
    /// </summary>
    public Tradacomsreader(IContainer container, string rtk) {
      if (container != null)
		container.Add(this);

      // syncObj must exist before obj, which receives it; the 0 and "" passed to P, j, Y and S go
      // to the same members the BuildDOM, InputData, SchemaFormat and XPath setters use.
      try {
        syncObj = new object();
        this.obj = new alviVia.JwB(this, syncObj);
        ((alviVia.JY)this.obj).E("IPWorksEDI");
        this.obj.C("8797");
        this.obj.P(0);
        this.obj.j("");
        this.obj.Y(0);
        this.obj.S("");
      }
      catch(alviVia.Jqo) {
      }


      // Only the first matching branch runs: JY.F() true marks the key as passed, a non-null key
      // goes to RTKCheck, a non-null HTTP context at runtime validates under a substitute context,
      // and otherwise LicenseManager.Validate runs.
      if (alviVia.JY.F()) {
        rtk_pass = true;
      }
      else if(rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null &&
        System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type keeps two constructors on this path from interleaving
        // their swaps of CurrentContext, though it only excludes code that locks the same object.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // Saved before the swap so finally can put the caller's context back whether Validate
          // succeeds or throws.
          LicenseContext licenseContext = LicenseManager.CurrentContext;
          try {
            // Installs alviVia.e as the current context and then locks it, so Validate below
            // consults that context and nothing else can replace it meanwhile.
            LicenseManager.CurrentContext = new alviVia.e();
            LicenseManager.LockContext(licenseManagerLock);
            // The License returned here is discarded and any exception is swallowed, so on this
            // path lob stays null and construction never fails on licensing.
            System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsreader), this); 
          } catch (Exception) {
          }
          finally {
            // UnlockContext must come before restoring CurrentContext, because setting
            // CurrentContext while the context is locked throws InvalidOperationException.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = licenseContext;
          }
        }
      }
      else {
        // Unlike the branch above, a LicenseException from Validate propagates out of the
        // constructor; a granted License is kept in lob until MyDispose.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsreader), this);
      }

    }
    #endregion


    #region Properties
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor("nsoftware.async.IPWorksEDI.AboutTradacomsreaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    public string About {
      // Always returns the same fixed text; the empty setter lets designers and serializers treat
      // the property as read-write without changing anything.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set { }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("TRADACOMSReader")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      get { 
        // A stored non-empty key is returned at once without calling M.G again.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int status = 0;
          // status is passed by reference but never inspected; if M.G throws, rtk keeps its
          // previous value and the getter returns it, or an empty string when it is null.
          rtk = alviVia.M.G(66, typeof(Tradacomsreader), ref status);
        }
        catch (Exception) {
        }
        return rtk ?? "";
      }
      set { 
        // Null or empty assignments are ignored and leave the current key in place.
        if (value != null && value.Length > 0)
          rtk = value;
        // "-" has already passed the length test and been stored, so this clears it: assigning "-"
        // drops the key to null, and the next get asks M.G again.
        if (value == "-")
          rtk = null;
      }
    }
    #endregion


    #region Private Helper Methods
    /// <summary>
    /// rtk_pass is set only after M.k returns, so if M.k throws, the check is attempted again on
    /// the next call; every async method calls this before taking its guard.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.M.k(66, typeof(Tradacomsreader), rtk);
        rtk_pass = true;
      }
    }
    /// <summary>
    /// Runs on every Dispose call: lob is disposed once because it is nulled, but obj.Dispose is
    /// called each time Dispose is.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// Dispose of the component.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // finally guarantees base.Dispose runs even if disposing the license or inner object throws;
      // the disposed flag lets the semaphore block run only on the first call.
      try {
        MyDispose();
        if (!disposed) {
          // The flag is set before the semaphores are disposed; the async methods test it before
          // WaitAsync and before Release.
          disposed = true;        
          CompileSchemaGuard.Dispose();
          ConfigGuard.Dispose();
          DisplaySchemaInfoGuard.Dispose();
          DisplayXMLInfoGuard.Dispose();
          FlushGuard.Dispose();
          GenerateAckGuard.Dispose();
          HasXPathGuard.Dispose();
          LoadSchemaGuard.Dispose();
          LoadSchemaStreamGuard.Dispose();
          ParseGuard.Dispose();
          ResetGuard.Dispose();
          SetInputStreamGuard.Dispose();
          TryXPathGuard.Dispose();
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #endregion

    #region EventArg classes

    /// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<TradacomsreaderEndFunctionalGroupEventArgs> OnEndFunctionalGroup;
    /// <summary>
    /// Public but hidden from IntelliSense so code outside this class can raise the event; with no
    /// subscriber nothing is allocated, and with one, the args get Charset, the tag, control
    /// number, count and full segment exactly as passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndFunctionalGroup != null) {
        TradacomsreaderEndFunctionalGroupEventArgs e = new TradacomsreaderEndFunctionalGroupEventArgs();
       // The cast picks JY's j(), which returns the charset string; BuildDOM reads a different j()
       // on obj itself, so the cast here cannot be dropped.
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._ControlNumber = controlNumber;
 e._Count = count;
 e._FullSegment = fullSegment;
        try {
          // Handlers run directly when no context is set or the firing thread already has that
          // context; only a different context sends them through InvokeEvent, which blocks until
          // they finish.
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndFunctionalGroup, e);
          } else {
            this.OnEndFunctionalGroup(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          // A throwing handler becomes a Jqo with code -1 and a prefixed message, is reported
          // through OnError, then handed to obj.N; it is not rethrown from here unless the Error
          // handler itself throws.
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    } 

    /// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<TradacomsreaderEndInterchangeEventArgs> OnEndInterchange;
    /// <summary>
    /// Same dispatch as FireEndFunctionalGroup but without a count; tag, control number and full
    /// segment are copied unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnEndInterchange != null) {
        TradacomsreaderEndInterchangeEventArgs e = new TradacomsreaderEndInterchangeEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._ControlNumber = controlNumber;
 e._FullSegment = fullSegment;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndInterchange, e);
          } else {
            this.OnEndInterchange(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the EndInterchange event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    }

    /// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event EventHandler<TradacomsreaderEndLoopEventArgs> OnEndLoop;
    /// <summary>
    /// Takes no arguments, so the args carry only Charset; a handler that needs the loop's name
    /// must keep it from the matching StartLoop event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop() {
      if (OnEndLoop != null) {
        TradacomsreaderEndLoopEventArgs e = new TradacomsreaderEndLoopEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndLoop, e);
          } else {
            this.OnEndLoop(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the EndLoop event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event EventHandler<TradacomsreaderEndTransactionEventArgs> OnEndTransaction;
    /// <summary>
    /// Same dispatch as FireEndFunctionalGroup; count arrives as an int and is stored without
    /// checking its range.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndTransaction != null) {
        TradacomsreaderEndTransactionEventArgs e = new TradacomsreaderEndTransactionEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._ControlNumber = controlNumber;
 e._Count = count;
 e._FullSegment = fullSegment;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndTransaction, e);
          } else {
            this.OnEndTransaction(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the EndTransaction event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    }

    /// <summary>Information about errors during data delivery.</summary>
    [Description("Information about errors during data delivery.")]
    public event EventHandler<TradacomsreaderErrorEventArgs> OnError;
    /// <summary>
    /// Raised for errors passed in by callers; the same event also receives handler failures from
    /// the other Fire methods through ReportEventError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        TradacomsreaderErrorEventArgs e = new TradacomsreaderErrorEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._ErrorCode = errorCode;
 e._Description = description;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else {
            this.OnError(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the Error event handler: " + idParam.Message);
          // Unlike the other Fire methods, ReportEventError is not called here, since it would run
          // the same failing Error handler again; the exception goes straight to obj.N.
          obj.N(ex);
        }
      }
    } 

    /// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event EventHandler<TradacomsreaderResolveSchemaEventArgs> OnResolveSchema;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion) {
      if (OnResolveSchema != null) {
        TradacomsreaderResolveSchemaEventArgs e = new TradacomsreaderResolveSchemaEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._TransactionCode = transactionCode;
 e._StandardVersion = standardVersion;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnResolveSchema, e);
          } else {
            this.OnResolveSchema(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the ResolveSchema event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    } 

    /// <summary>Fires whenever a data segment in a transaction set is read.</summary>
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event EventHandler<TradacomsreaderSegmentEventArgs> OnSegment;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment) {
      if (OnSegment != null) {
        TradacomsreaderSegmentEventArgs e = new TradacomsreaderSegmentEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._Name = name;
 e._LoopName = loopName;
 e._FullSegment = fullSegment;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSegment, e);
          } else {
            this.OnSegment(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the Segment event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    }

    /// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event EventHandler<TradacomsreaderStartFunctionalGroupEventArgs> OnStartFunctionalGroup;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
      if (OnStartFunctionalGroup != null) {
        TradacomsreaderStartFunctionalGroupEventArgs e = new TradacomsreaderStartFunctionalGroupEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._ControlNumber = controlNumber;
 e._FullSegment = fullSegment;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartFunctionalGroup, e);
          } else {
            this.OnStartFunctionalGroup(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    } 

    /// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event EventHandler<TradacomsreaderStartInterchangeEventArgs> OnStartInterchange;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnStartInterchange != null) {
        TradacomsreaderStartInterchangeEventArgs e = new TradacomsreaderStartInterchangeEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._ControlNumber = controlNumber;
 e._FullSegment = fullSegment;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartInterchange, e);
          } else {
            this.OnStartInterchange(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the StartInterchange event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    } 

    /// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event EventHandler<TradacomsreaderStartLoopEventArgs> OnStartLoop;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name) {
      if (OnStartLoop != null) {
        TradacomsreaderStartLoopEventArgs e = new TradacomsreaderStartLoopEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Name = name;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartLoop, e);
          } else {
            this.OnStartLoop(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the StartLoop event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    } 

    /// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event EventHandler<TradacomsreaderStartTransactionEventArgs> OnStartTransaction;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
      if (OnStartTransaction != null) {
        TradacomsreaderStartTransactionEventArgs e = new TradacomsreaderStartTransactionEventArgs();
       e.Charset = ((alviVia.JY)obj).j();
 e._Tag = tag;
 e._ControlNumber = controlNumber;
 e._Code = code;
 e._FullSegment = fullSegment;
        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartTransaction, e);
          } else {
            this.OnStartTransaction(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the StartTransaction event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    }

    /// <summary>Fires whenever a validation warning is encountered.</summary>
    [Description("Fires whenever a validation warning is encountered.")]
    public event EventHandler<TradacomsreaderWarningEventArgs> OnWarning;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
      if (OnWarning != null) {
        TradacomsreaderWarningEventArgs e = new TradacomsreaderWarningEventArgs();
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
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
            InvokeEvent(OnWarning, e);
          } else {
            this.OnWarning(this, e);
          }
        }		      
        catch (Exception idParam) {		        
          alviVia.Jqo ex = new alviVia.Jqo(idParam, -1, "An unhandled error occurred in the Warning event handler: " + idParam.Message);
          ReportEventError(ex);
          obj.N(ex);
        }
      }
    }


    /// <summary>
    /// Calls the Error handler synchronously on the current thread, bypassing InvokeThrough, and
    /// leaves Charset null; if that handler throws, the exception escapes the calling Fire method's
    /// catch block and obj.N is skipped.
    /// </summary>
    private void ReportEventError(alviVia.Jqo ce) {
      if (OnError != null) {
        TradacomsreaderErrorEventArgs e = new TradacomsreaderErrorEventArgs();
        e._ErrorCode = ce.n();
        e._Description = ce.S();
        this.OnError(this, e);
      }
    }
    #endregion
    

    #region Public Properties

    /// <summary>
    /// Assign the context of the thread that should run handlers, such as a UI thread; null
    /// restores direct calls on the firing thread.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get {return invoker; }
      set {invoker = value; }
    }

    /// <summary>
    /// Holds syncObj for the whole round trip: posts the handler call to invoker, waits until the
    /// posted delegate has run, then rethrows the handler's own exception on this thread.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
	  lock(syncObj) {
		bool finished = false;
		Exception handlerError = null;
        // Post queues the delegate and returns at once, which is why the loop below must wait for
        // finished.
        invoker.Post(
          delegate(object obj) {
            try {
              onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
            }
            catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
            finally {
              // Set in finally so the wait loop below ends even when the handler throws.
              // DynamicInvoke wraps such an exception in TargetInvocationException, and its
              // inner exception is rethrown here after the wait.
              finished = true;
            }
          }, null);

		// The invoker must run posted work while this thread waits, or the loop never ends; the
		// Fire methods avoid the self-wait case by calling handlers directly when the invoker is
		// the current context.
		while(!finished){
			alviVia.Jq.I(syncObj,10);
		}
		// Rethrown here so the calling Fire method's catch handles it exactly like an exception
		// from a direct handler call.
		if (handlerError != null) throw handlerError;
	  }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot { 
      // Both accessors forward to the inner object; this setter does not change syncObj, which
      // InvokeEvent keeps using.
      get { return ((alviVia.JY)this.obj).k(); }
      set { this.obj.T(value); }
    }

    [Browsable(true)]
    [DefaultValue(TradacomsreaderBuildDOMs.bdEntireDocument)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("TRADACOMSReader")]
    [Description("When True, an internal object model of the EDI document is created.")]
    public TradacomsreaderBuildDOMs BuildDOM { 
      get {
        try {
          // The int from obj.j is cast without validation, so a value outside
          // TradacomsreaderBuildDOMs still comes back as an undefined enum value.
          return (TradacomsreaderBuildDOMs) obj.j();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
      set {
        try {
          // Any Jqo from either accessor is rewrapped; other exception types pass through
          // unchanged, as in every property below.
          obj.P((int) value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }    

    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("TRADACOMSReader")]
    [Description("The version of the EDI specification.")]
    [DefaultValue("")]
    public string EDIStandardVersion {
       get {
         try {
           // Read-only; the value comes from the inner object on every read and is not cached
           // here.
           return obj.E();
         }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("TRADACOMSReader")]
    [Description("Extra data that has not been parsed by the component.")]
    [DefaultValue("")]
    public string ExtraData {
       get {
         try {
           // Read-only pass-through to obj.g; a Jqo becomes IPWorksEDITradacomsreaderException.
           return obj.g();
         }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("TRADACOMSReader")]
    [Description("The data to parse.")]
    public string InputData {
      get {
        try {
          // InputData and InputFile go to separate inner members, j and D; setting one does not
          // clear the other anywhere in this class.
          return obj.P();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
      set {
        try {
          obj.j(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("TRADACOMSReader")]
    [Description("The file to parse.")]
    public string InputFile {
      get {
        try {
          // Getter and setter forward to t and D; the string is not checked here, so path errors
          // surface only as the inner object reports them.
          return obj.t();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
      set {
        try {
          obj.D(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("TRADACOMSReader")]
    [Description("Current offset of the document being parsed.")]
    [DefaultValue(0L)]
    public long Offset {
       get {
         try {
           // Returned as a long, so offsets past int.MaxValue are not truncated on the way out.
           return obj.F();
         }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }    

    [Browsable(true)]
    [DefaultValue(TradacomsreaderSchemaFormats.schemaAutomatic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("TRADACOMSReader")]
    [Description("The format of the schema file.")]
    public TradacomsreaderSchemaFormats SchemaFormat {
      get {
        try {
          // The cast to Jed selects that view's j(), a different member from the obj.j() that
          // BuildDOM reads; the setter passes the int value to Y.
          return (TradacomsreaderSchemaFormats) ((alviVia.Jed)obj).j();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
      set {
        try {
          obj.Y((int) value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [DefaultValue(0)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("TRADACOMSReader")]
    [Description("Number of child elements of the current segment.")]
    public int XChildren {
      get {
        try {
          // Read-only count from obj.BV; this property does not depend on XElements being read
          // first.
          return obj.BV();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

        
    [Description("Collection of elements in the current EDI segment.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("TRADACOMSReader")]
    public EDIElementList XElements { 
      get {
        try {
          // Each read constructs a new EDIElementList around obj.BF() with true as its second
          // argument, so two reads never return the same object reference.
          return new EDIElementList(obj.BF(), true);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("TRADACOMSReader")]
    [Description("Provides a way to point to a specific segment in the document.")]
    public string XPath {
      get {
        try {
          // The setter passes the path string unchanged to obj.S; an invalid path arrives as a Jqo
          // and is rethrown wrapped, while HasXPath and TryXPath take a path without going through
          // this setter.
          return obj.BN();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
      set {
        try {
          obj.S(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [DefaultValue("")]
    [Description("The name of the current segment.")]
    [Category("TRADACOMSReader")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string XSegment {
      get {
        try {
          // Read-only; like the other X properties it is fetched from the inner object on each
          // get.
          return obj.BB();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }    

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("TRADACOMSReader")]
    [Description("The number of the current segment.")]
    [DefaultValue(0)]
    public int XSegmentNumber {
      get {
        try {
          // Read-only int from obj.Bl, fetched on every access.
          return obj.Bl();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Indicates the current segment type.")]
    [Category("TRADACOMSReader")]
    [ReadOnly(true)]
    [DefaultValue(TradacomsreaderXSegmentTypes.stNone)]
    public TradacomsreaderXSegmentTypes XSegmentType {
      get {
        try {
          // The int from obj.Bj is cast without validation, so an unknown code becomes an
          // undefined TradacomsreaderXSegmentTypes value.
          return (TradacomsreaderXSegmentTypes) obj.Bj();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }    

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The tag of the current segment.")]
    [Category("TRADACOMSReader")]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string XTag {
      get {
        try {
          // Read-only pass-through to obj.Bo with the usual Jqo rewrap.
          return obj.Bo();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("TRADACOMSReader")]
    [Description("The transaction code of the current segment.")]
    [ReadOnly(true)]
    public string XTransactionCode {
      get {
        try {
          // Read-only pass-through to obj.BA with the usual Jqo rewrap.
          return obj.BA();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDITradacomsreaderException(e);
        }
      }
    }

    #endregion    

    #region Public Methods

    #region CompileSchemaAsync

    /// <summary>
    /// Passes CancellationToken.None, so this overload cannot be cancelled.
    /// </summary>
    public Task CompileSchema(string xsdSchema, string binSchema) {
      return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
    }

    /// <summary>
    /// Steps shared by every async method below: RTKCheck, wait on this method's own semaphore
    /// unless disposed, give the token to obj.n, await the inner call, then in finally give obj.n
    /// CancellationToken.None and release only a semaphore that was taken.
    /// </summary>
    public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken) {
      RTKCheck();
      bool compileSchemaHeld = false;
      try {
        // The held flag is set only after WaitAsync completes, so cancelling while waiting, which
        // throws OperationCanceledException rather than Jqo, reaches the caller unwrapped and
        // releases nothing.
        if (!disposed) { await CompileSchemaGuard.WaitAsync(cancellationToken); compileSchemaHeld = true; }
        obj.n(cancellationToken);
        await obj.P(xsdSchema, binSchema);
      }
      catch(alviVia.Jqo ex) {
        // A TaskCanceledException anywhere in the chain is rethrown as it is; any other Jqo is
        // rewrapped.
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        // Runs on success and failure, and before the release, so this call's reset always
        // precedes the next waiter's own obj.n call.
        obj.n(CancellationToken.None);
        // Re-checking disposed keeps Release off a semaphore disposed while this call was running,
        // which would otherwise throw ObjectDisposedException.
        if (!disposed && compileSchemaHeld) CompileSchemaGuard.Release();
      }

      
    }
    #endregion


    #region ConfigAsync

    /// <summary>Sets or retrieves a configuration setting.</summary>
          public Task<string> Config(string configurationString) {
        // Convenience overload that cannot be cancelled.
        return Config(configurationString, CancellationToken.None);
      }

          /// <summary>Sets or retrieves a configuration setting.</summary>
          public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      // Four exact, case-sensitive keys are answered here without RTKCheck, without the guard and
      // without calling the inner object; "nodeid", for example, goes on to obj.U.
      if(configurationString == "NodeID")
          return alviVia.wB.a();
      if(configurationString == "BuildInfo")
          return "22.0.8797";
      if(configurationString == "MajorVersion")
          return "22";
      if(configurationString == "LicenseInfo")
          return alviVia.M.W(66, typeof(Tradacomsreader), rtk, "");
      // Example: "  UseFIPSCompliantAPI=true" trims to a matching prefix and has '=' at index 21,
      // so M.N runs; a bare "UseFIPSCompliantAPI" has no '=' and skips it, and in both cases the
      // string still reaches obj.U below.
      if(configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
          alviVia.M.N(rtk);
      // Runs only after the fast paths above, so those four keys work even before any key check.
      RTKCheck();
      bool configHeld = false;
      try {
        // Unlike the other methods, n is called through the JY view of obj, both here and in
        // finally.
        if(!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configHeld = true; }
        ((alviVia.JY)obj).n(cancellationToken);
        // The whole string, including any "=value" part, goes to obj.U and its result is returned
        // unchanged; a null string skips every check above and is passed on as null.
        return  await obj.U(configurationString);
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        ((alviVia.JY)obj).n(CancellationToken.None);
        if (!disposed && configHeld) ConfigGuard.Release();
      }
    }    

    #endregion    

    #region DisplaySchemaInfoAsync
    /// <summary>
    /// Uncancellable overload; the result string is whatever obj.L produces.
    /// </summary>
    public Task<string> DisplaySchemaInfo() {
      return DisplaySchemaInfo(CancellationToken.None);
    }

    /// <summary>
    /// Same guarded sequence as CompileSchema, returning the string from obj.L.
    /// </summary>
    public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
      RTKCheck();
      bool displaySchemaInfoHeld = false;
      try {
        if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken); displaySchemaInfoHeld = true; }
        obj.n(cancellationToken);
        return await obj.L();
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && displaySchemaInfoHeld) DisplaySchemaInfoGuard.Release();
      }
    }

    #endregion

    #region DisplayXMLInfoAsync
    /// <summary>
    /// Uncancellable overload of DisplayXMLInfo.
    /// </summary>
    public Task<string> DisplayXMLInfo() {
      return DisplayXMLInfo(CancellationToken.None);
    }

    /// <summary>
    /// Same guarded sequence, returning the string from obj.BP.
    /// </summary>
    public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken) {
      RTKCheck();
      bool displayXMLInfoHeld = false;
      try {
        if (!disposed) { await DisplayXMLInfoGuard.WaitAsync(cancellationToken); displayXMLInfoHeld = true; }
        obj.n(cancellationToken);
        return await obj.BP();
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && displayXMLInfoHeld) DisplayXMLInfoGuard.Release();
      }
    }

    #endregion

    #region FlushAsync
    /// <summary>
    /// Uncancellable overload of Flush.
    /// </summary>
    public Task Flush() {
      return Flush(CancellationToken.None);
    }

    /// <summary>
    /// Has its own semaphore, so a Flush can run at the same time as a Parse on the same inner
    /// object.
    /// </summary>
    public async Task Flush(CancellationToken cancellationToken) {
      RTKCheck();
      bool flushHeld = false;
      try {
        if (!disposed) { await FlushGuard.WaitAsync(cancellationToken); flushHeld = true; }
        obj.n(cancellationToken);
        await obj.Bc();
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && flushHeld) FlushGuard.Release();
      }

      
    }
    #endregion

    #region GenerateAckAsync
    /// <summary>
    /// Uncancellable overload of GenerateAck.
    /// </summary>
    public Task<string> GenerateAck() {
      return GenerateAck(CancellationToken.None);
    }

    /// <summary>
    /// Same guarded sequence, returning the string produced by obj.BK.
    /// </summary>
    public async Task<string> GenerateAck(CancellationToken cancellationToken) {
      RTKCheck();
      bool generateAckHeld = false;
      try {
        if (!disposed) { await GenerateAckGuard.WaitAsync(cancellationToken); generateAckHeld = true; }
        obj.n(cancellationToken);
        return await obj.BK();
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && generateAckHeld) GenerateAckGuard.Release();
      }
    }

    #endregion

    #region HasXPathAsync
    /// <summary>
    /// Uncancellable overload of HasXPath.
    /// </summary>
    public Task<bool> HasXPath(string XPath) {
      return HasXPath(XPath, CancellationToken.None);
    }

    /// <summary>
    /// The parameter named XPath hides the XPath property inside this method, so obj.H receives the
    /// argument and the property is left unchanged.
    /// </summary>
    public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken) {
      RTKCheck();
      bool hasXPathHeld = false;
      try {
        if (!disposed) { await HasXPathGuard.WaitAsync(cancellationToken); hasXPathHeld = true; }
        obj.n(cancellationToken);
        return await obj.H(XPath);
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && hasXPathHeld) HasXPathGuard.Release();
      }
    }

    #endregion

    #region LoadSchemaAsync
    /// <summary>
    /// Uncancellable overload of LoadSchema.
    /// </summary>
    public Task LoadSchema(string fileName) {
      return LoadSchema(fileName, CancellationToken.None);
    }

    /// <summary>
    /// The file name goes to obj.If unchanged; a Jqo raised while loading is rethrown wrapped
    /// unless it carries a cancellation.
    /// </summary>
    public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
      RTKCheck();
      bool loadSchemaHeld = false;
      try {
        if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken); loadSchemaHeld = true; }
        obj.n(cancellationToken);
        await obj.If(fileName);
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && loadSchemaHeld) LoadSchemaGuard.Release();
      }

      
    }
    #endregion

    #region LoadSchemaStreamAsync
    /// <summary>
    /// Uncancellable overload of LoadSchemaStream.
    /// </summary>
    public Task LoadSchemaStream(System.IO.Stream schemaStream) {
      return LoadSchemaStream(schemaStream, CancellationToken.None);
    }

    public async Task LoadSchemaStream(System.IO.Stream schemaStream, CancellationToken cancellationToken) {
      RTKCheck();
      bool loadSchemaStreamHeld = false;
      try {
        // The cast below runs only after the semaphore is taken, so if it throws, finally still
        // resets the token and releases the slot.
        if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken); loadSchemaStreamHeld = true; }
        obj.n(cancellationToken);
        // The stream is cast to alviVia.JaJ. A stream that does not convert throws
        // InvalidCastException, which is not wrapped in IPWorksEDITradacomsreaderException.
        await obj.IJ((alviVia.JaJ)schemaStream);
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && loadSchemaStreamHeld) LoadSchemaStreamGuard.Release();
      }

      
    }
    #endregion

    #region ParseAsync
    /// <summary>
    /// Uncancellable overload of Parse.
    /// </summary>
    public Task Parse() {
      return Parse(CancellationToken.None);
    }

    /// <summary>
    /// Uses only ParseGuard, so a Reset or Flush from another caller is not kept waiting while a
    /// parse is in progress.
    /// </summary>
    public async Task Parse(CancellationToken cancellationToken) {
      RTKCheck();
      bool parseHeld = false;
      try {
        if (!disposed) { await ParseGuard.WaitAsync(cancellationToken); parseHeld = true; }
        obj.n(cancellationToken);
        await obj.Bm();
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && parseHeld) ParseGuard.Release();
      }

      
    }
    #endregion

    #region ResetAsync
    /// <summary>
    /// Uncancellable overload of Reset.
    /// </summary>
    public Task Reset() {
      return Reset(CancellationToken.None);
    }

    /// <summary>
    /// Same guarded sequence around obj.Bd; BuildDOM, InputData and other settings are not touched
    /// here.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      bool resetHeld = false;
      try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetHeld = true; }
        obj.n(cancellationToken);
        await obj.Bd();
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && resetHeld) ResetGuard.Release();
      }

      
    }
    #endregion

    #region SetInputStreamAsync
    /// <summary>
    /// Uncancellable overload of SetInputStream.
    /// </summary>
    public Task SetInputStream(System.IO.Stream inputStream) {
      return SetInputStream(inputStream, CancellationToken.None);
    }

    public async Task SetInputStream(System.IO.Stream inputStream, CancellationToken cancellationToken) {
      RTKCheck();
      bool setInputStreamHeld = false;
      try {
        // As in LoadSchemaStream, the semaphore is already held when the cast runs, so a failing
        // cast still ends in the finally block's reset and release.
        if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken); setInputStreamHeld = true; }
        obj.n(cancellationToken);
        // The same cast applies here: only streams convertible to alviVia.JaJ are accepted.
        await obj.M((alviVia.JaJ)inputStream);
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
      }

      
    }
    #endregion

    #region TryXPathAsync
    /// <summary>
    /// Uncancellable overload of TryXPath.
    /// </summary>
    public Task<bool> TryXPath(string xpath) {
      return TryXPath(xpath, CancellationToken.None);
    }

    /// <summary>
    /// Returns obj.V's bool for the given path; a lowercase xpath parameter, unlike in HasXPath,
    /// does not hide the XPath property.
    /// </summary>
    public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken) {
      RTKCheck();
      bool tryXPathHeld = false;
      try {
        if (!disposed) { await TryXPathGuard.WaitAsync(cancellationToken); tryXPathHeld = true; }
        obj.n(cancellationToken);
        return await obj.V(xpath);
      }
      catch(alviVia.Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDITradacomsreaderException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed && tryXPathHeld) TryXPathGuard.Release();
      }
    }

    #endregion
    #endregion

  }

  
  #region EventArg Classes
    
  /// <summary>
  ///   A class detailing an already parsed functional group in a transaction set.
  /// </summary>	
  public class TradacomsreaderEndFunctionalGroupEventArgs : System.EventArgs {
    /// <summary>
    /// Publicly settable, unlike the other fields, which are internal and filled only by code in
    /// this assembly such as the Fire methods.
    /// </summary>
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Internal so only this assembly fills it; handlers see it through the get-only Tag property.
    /// </summary>
    internal string _Tag;
    /// <summary>Contains the value of the last FG1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last FG2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    /// <summary>
    /// Copied from FireEndFunctionalGroup's int argument without checking its range.
    /// </summary>
    internal int _Count;
    /// <summary>Contains the value of the last FG3 segment parsed.</summary>
    public int Count {
      get { return _Count; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   A class detailing an already parsed interchange in a transaction set.
  /// </summary>	
  public class TradacomsreaderEndInterchangeEventArgs : System.EventArgs {
    /// <summary>
    /// Set by FireEndInterchange from the inner object's charset at the time of firing.
    /// </summary>
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Holds the tag argument of FireEndInterchange unchanged.
    /// </summary>
    internal string _Tag;
    /// <summary>Contains the value of the last STX1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last STX2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   A class indicating an end to a loop within a transaction set.
  /// </summary>	
  public class TradacomsreaderEndLoopEventArgs : System.EventArgs {
    /// <summary>
    /// Charset is the only data EndLoop args carry.
    /// </summary>
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
  }

  /// <summary>
  ///   A class detailing an already parsed transaction set.
  /// </summary>	
  public class TradacomsreaderEndTransactionEventArgs : System.EventArgs {
    /// <summary>
    /// Set when FireEndTransaction runs; a handler can overwrite it, since the setter is public.
    /// </summary>
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _Tag;
    /// <summary>Contains the value of the last MHD1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last MHD2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    /// <summary>
    /// Copied unchanged from FireEndTransaction's count argument.
    /// </summary>
    internal int _Count;
    /// <summary>The number of segments in the message body.</summary>
    public int Count {
      get { return _Count; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>	
  public class TradacomsreaderErrorEventArgs : System.EventArgs {
    /// <summary>
    /// Left null when the args come from ReportEventError, which does not set it; FireError fills
    /// it from the inner object.
    /// </summary>
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Filled by FireError from its argument, or by ReportEventError from the Jqo's n().
    /// </summary>
    internal int _ErrorCode;
    /// <summary>Error code from an asynchronous operation.</summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
		
    /// <summary>
    /// From FireError's description argument, or from the Jqo's S() when a handler failed.
    /// </summary>
    internal string _Description;
    /// <summary>Detailed error description from an asynchronous operation.</summary>
    public string Description {
      get { return _Description; }
    }
  }

  /// <summary>
  ///   Fires whenever a new transaction set is encountered and no schema is found for it.
  /// </summary>	
  public class TradacomsreaderResolveSchemaEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Get-only, like StandardVersion below, so a handler cannot change either value through the
    /// args.
    /// </summary>
    internal string _TransactionCode;
    /// <summary>The transaction code.</summary>
    public string TransactionCode {
      get { return _TransactionCode; }
    }
		
    internal string _StandardVersion;
    /// <summary>The version of the standard.</summary>
    public string StandardVersion {
      get { return _StandardVersion; }
    }
  }

  /// <summary>
  ///   A class indicating a segment in a transaction set.
  /// </summary>	
  public class TradacomsreaderSegmentEventArgs : System.EventArgs {
    /// <summary>
    /// Set by FireSegment from the inner object on each call.
    /// </summary>
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _Tag;
    /// <summary>The value of the tag in the segment.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _Name;
    /// <summary>The name of the segment minus any loop qualifiers.</summary>
    public string Name {
      get { return _Name; }
    }
		
    /// <summary>
    /// Filled with FireSegment's loopName argument as passed.
    /// </summary>
    internal string _LoopName;
    /// <summary>If the segment is in a loop, this field contains the loop identifier with its qualifier.
    /// </summary>
    public string LoopName {
      get { return _LoopName; }
    }
		
    /// <summary>
    /// Holds the fullSegment argument unchanged.
    /// </summary>
    internal string _FullSegment;
    /// <summary>The segment contents in the original input format.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   A class indicating a new functional group in a transaction set.
  /// </summary>	
  public class TradacomsreaderStartFunctionalGroupEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Holds FireStartFunctionalGroup's tag argument unchanged.
    /// </summary>
    internal string _Tag;
    /// <summary>Contains the value of the last FG1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last FG2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   A class indicating a new interchange in a transaction set.
  /// </summary>	
  public class TradacomsreaderStartInterchangeEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Holds FireStartInterchange's tag argument unchanged.
    /// </summary>
    internal string _Tag;
    /// <summary>Contains the value of the last STX1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last STX2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   A class indicating a new loop within a transaction set.
  /// </summary>	
  public class TradacomsreaderStartLoopEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Copied from FireStartLoop's name argument, qualifier included.
    /// </summary>
    internal string _Name;
    /// <summary>The name of the loop as the newly encountered segment appears (with qualifier).
    /// </summary>
    public string Name {
      get { return _Name; }
    }
		
  }

  /// <summary>
  ///   A class indicating a new transaction set.
  /// </summary>	
  public class TradacomsreaderStartTransactionEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _Tag;
    /// <summary>Contains the value of the last MHD1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last MHD2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    /// <summary>
    /// Holds FireStartTransaction's code argument unchanged.
    /// </summary>
    internal string _Code;
    /// <summary>The transaction set code.</summary>
    public string Code {
      get { return _Code; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }

  /// <summary>
  ///   A class detailing a validation or parsing warning.
  /// </summary>	
  public class TradacomsreaderWarningEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Copied from FireWarning's warnCode argument.
    /// </summary>
    internal int _WarnCode;
    /// <summary>A constant describing the warning condition encountered.</summary>
    public int WarnCode {
      get { return _WarnCode; }
    }
		
    internal string _Message;
    /// <summary>Message describing the warning condition encountered.</summary>
    public string Message {
      get { return _Message; }
    }
		
    /// <summary>
    /// Copied as an int from FireWarning's segmentNumber argument.
    /// </summary>
    internal int _SegmentNumber;
    /// <summary>The number of the segment in the transaction set that caused the warning condition.
    /// </summary>
    public int SegmentNumber {
      get { return _SegmentNumber; }
    }
		
    internal string _SegmentTag;
    /// <summary>The tag of the current warning segment.
    /// </summary>
    public string SegmentTag {
      get { return _SegmentTag; }
    }
		
    internal string _TechnicalErrorCode;
    /// <summary>Any technical error code that may be associated with the warning.
    /// </summary>
    public string TechnicalErrorCode {
      get { return _TechnicalErrorCode; }
    }
		
    internal string _SegmentErrorCode;
    /// <summary>Any segment error code that may be associated with the warning.
    /// </summary>
    public string SegmentErrorCode {
      get { return _SegmentErrorCode; }
    }
		
    internal string _ElementErrorCode;
    /// <summary>Any element error code that may be associated with the warning.
    /// </summary>
    public string ElementErrorCode {
      get { return _ElementErrorCode; }
    }
		
    /// <summary>
    /// Copied from FireWarning's elementPosition argument; no range check is done.
    /// </summary>
    internal int _ElementPosition;
    /// <summary>The position of the element in the segment that caused the warning condition.
    /// </summary>
    public int ElementPosition {
      get { return _ElementPosition; }
    }
  }

  #endregion

}
