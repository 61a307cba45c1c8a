/*
 * Wraps an inner `obj` (of type `JBh`) as a designer-visible component that raises HL7 validation
 * events. Properties and methods forward to `obj`, and its `Jqo` errors are rethrown as
 * `IPWorksEDIHl7validatorException`. The constructor creates `obj`, then settles licensing. Each
 * async method calls `RTKCheck`, takes its own one-slot semaphore and hands the cancellation token
 * to `obj`. It then awaits the work, and afterwards always resets the token and releases the
 * semaphore. Each `Fire` method builds an event-args object stamped with `obj`'s charset. It runs
 * the handler inline or through the `InvokeThrough` context, and reports a throwing handler to
 * `OnError` and to `obj.N`.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI
{
  /// <summary>
  /// `DefaultEvent` makes `OnValidationError` the event a designer opens first. `LicenseProvider`
  /// names the provider type that `LicenseManager.Validate` consults in the constructor.
  /// </summary>
  [DefaultEvent("OnValidationError")]
  [LicenseProvider(typeof(Hl7validatorExtraValues))]
  public class Hl7validator : Component, alviVia.JgM, alviVia.Jdr
  {
    /// <summary>
    /// Every property, method and `Fire` method reaches it. It is built with this instance and
    /// `syncObj`, and disposed in `MyDispose`.
    /// </summary>
    private alviVia.JBh obj;
    /// <summary>
    /// `InvokeEvent` holds this lock for as long as a posted handler runs. It is also the object
    /// passed to `Jq.I` while waiting.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Comes from the constructor or the `RuntimeLicense` setter, or is cached by the
    /// `RuntimeLicense` getter. It is passed to `M.k`, `M.W` and `M.N`.
    /// </summary>
    private string rtk;
    private License license;
    /// <summary>
    /// Null, the default, makes every `Fire` method call its handlers on the raising thread.
    /// </summary>
    private SynchronizationContext invoker;

    /// <summary>
    /// The same key object is given to `LockContext` and `UnlockContext`, since `LicenseManager`
    /// only unlocks with the key that locked it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Once set, the async methods skip the semaphores entirely, because they have been disposed
    /// and can be neither awaited nor released.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// While true, `RTKCheck` does nothing. It turns true when `JY.F()` passes in the constructor
    /// or when `M.k` returns without throwing.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Each async method has its own semaphore with one slot. Two concurrent calls to the same
    /// method run one after the other, but calls to different methods do not exclude each other.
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

    /// <summary>
    /// Returns `httpCtx` when it is set, otherwise `GetHttpContextBase`'s result. Any exception
    /// becomes null, and a null result keeps the constructor out of its context-swapping branch.
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }

    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Walks `e`, then its `InnerException`, and so on. For a `Jqo` whose inner exception is a
    /// `TaskCanceledException`, that inner exception is thrown, so the caller sees cancellation
    /// rather than a wrapped component error. If none is found it returns, and the caller wraps
    /// `e`.
    /// </summary>
    private void CheckCancelException(Exception e)
    {
      for (; e != null; e = e.InnerException)
      {
        if (e is TaskCanceledException)
        {
          throw e;
        }
      }
    }

    /// <summary>
    /// Passes a null container and a null key. Licensing then uses `LicenseManager` unless `JY.F()`
    /// reports a pass.
    /// </summary>
    public Hl7validator() : this((IContainer)null, (string)null)
    {
    }

    public Hl7validator(string rtk) : this((IContainer)null, rtk)
    {
    }

    public Hl7validator(IContainer container) : this(container, (string)null)
    {
    }

    /// <summary>
    /// Setup of `obj` comes first so that `RTKCheck` and the later members have an object to work
    /// with. Licensing is chosen only after that.
    /// </summary>
    public Hl7validator(IContainer container, string rtk)
    {
      // Registers with the container before anything can fail, so the container disposes this
      // instance along with its other components.
      if (container != null) container.Add(this);
      // A `Jqo` thrown while building or configuring `obj` is swallowed, and construction goes on
      // to the license step.
      try
      {
        syncObj = new object();
        obj = new alviVia.JBh(this, syncObj);
        ((alviVia.JY)obj).E("IPWorksEDI");
        obj.C("8797");
        // These are the same calls the `InputData` and `SchemaFormat` setters make, so the input
        // starts as the empty string and the schema format as integer 0.
        obj.j("");
        obj.Y(0);
      }
      catch (alviVia.Jqo)
      {
      }
      // There are four license paths, tried in order. A pass from `JY.F()` needs no key. A
      // supplied key is checked at once, and a rejected key makes the constructor throw. A web
      // context at runtime is validated under a temporary `LicenseContext` whose result and errors
      // are discarded. Otherwise `LicenseManager.Validate` runs, and it throws `LicenseException`
      // on failure.
      if (alviVia.JY.F())
      {
        rtk_pass = true;
      }
      else if (rtk != null)
      {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
      {
        // `LicenseManager.CurrentContext` is process-wide. Locking on the type object serializes
        // this swap with other code that locks the same object.
        lock (typeof(LicenseManager))
        {
          LicenseContext previousContext = LicenseManager.CurrentContext;
          try
          {
            // Errors from validation in this branch are discarded and no `License` is kept, so
            // `MyDispose` has nothing to release afterwards.
            try
            {
              LicenseManager.CurrentContext = new alviVia.e();
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Hl7validator), this);
            }
            catch (Exception)
            {
            }
          }
          finally
          {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = previousContext;
          }
        }
      }
      else
      {
        // The returned `License` is kept so that `MyDispose` can dispose it.
        license = LicenseManager.Validate(typeof(Hl7validator), this);
      }
    }

    [Editor("nsoftware.async.IPWorksEDI.AboutHl7validatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("IPWorks EDI 2022 - www.vendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About
    {
      get
      {
        return "IPWorks EDI 2022 [Build 8797]";
      }
      // Assigned values are discarded, and the getter always returns the fixed text.
      set
      {
      }
    }

    [DefaultValue("")]
    [Browsable(false)]
    [Category("HL7Validator")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense
    {
      get
      {
        // A non-empty stored key is returned as is. Otherwise the getter asks `M.G` once per read,
        // for as long as no key has been cached.
        if (rtk != null && rtk.Length > 0) return rtk;
        else
        {
          // The result of `M.G` is stored in `rtk`, so the next read returns it directly. Errors
          // leave `rtk` unchanged, and a null `rtk` is reported as "".
          try
          {
            int code = 0;
            rtk = alviVia.M.G(32, typeof(Hl7validator), ref code);
          }
          catch (Exception)
          {
          }
          return rtk ?? "";
        }
      }
      set
      {
        // Null and "" leave the key unchanged. "-" is first stored and then cleared to null by the
        // next line, which puts the getter back on `M.G`.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Runs `M.k` at most until it first succeeds. If `M.k` throws, `rtk_pass` stays false and the
    /// exception reaches the caller before any semaphore is taken, so the next call checks again.
    /// </summary>
    private void RTKCheck()
    {
      if (!rtk_pass)
      {
        alviVia.M.k(32, typeof(Hl7validator), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Runs on every `Dispose` call. The license is nulled and so released only once, but
    /// `obj.Dispose` is called again on each call.
    /// </summary>
    private void MyDispose()
    {
      if (license != null)
      {
        license.Dispose();
        license = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// Releases the license and `obj` first, then the semaphores once under the `disposed` flag.
    /// `base.Dispose` sits in `finally`, so `Component` still removes itself from its container and
    /// raises `Disposed` when an earlier step throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        MyDispose();
        if (!disposed)
        {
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

    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<Hl7validatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

    /// <summary>
    /// Builds the arguments only when a handler is attached, and stamps them with `obj`'s charset.
    /// A handler exception becomes a `Jqo` with code -1 and the handler's message after a fixed
    /// prefix. It goes first to `OnError`, then to `obj.N`.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment)
    {
      if (OnEndFunctionalGroup != null)
      {
        Hl7validatorEndFunctionalGroupEventArgs args = new Hl7validatorEndFunctionalGroupEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._Count = count;
        args._FullSegment = fullSegment;
        try
        {
          // Posting is needed only when a context is set and the current one is a different
          // instance. A context that ran posted work on this same thread could not run the
          // callback while `InvokeEvent` waits, so the handler is called inline instead.
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnEndFunctionalGroup, args);
          }
          else
          {
            OnEndFunctionalGroup(this, args);
          }
        }
        catch (Exception ex)
        {
          // The original exception is kept as the first argument, so it stays reachable from the
          // `Jqo` passed on.
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<Hl7validatorEndInterchangeEventArgs> OnEndInterchange;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment)
    {
      if (OnEndInterchange != null)
      {
        Hl7validatorEndInterchangeEventArgs args = new Hl7validatorEndInterchangeEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._FullSegment = fullSegment;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnEndInterchange, args);
          }
          else
          {
            OnEndInterchange(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event EventHandler<Hl7validatorEndLoopEventArgs> OnEndLoop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop()
    {
      if (OnEndLoop != null)
      {
        Hl7validatorEndLoopEventArgs args = new Hl7validatorEndLoopEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnEndLoop, args);
          }
          else
          {
            OnEndLoop(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event EventHandler<Hl7validatorEndTransactionEventArgs> OnEndTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment)
    {
      if (OnEndTransaction != null)
      {
        Hl7validatorEndTransactionEventArgs args = new Hl7validatorEndTransactionEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._Count = count;
        args._FullSegment = fullSegment;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnEndTransaction, args);
          }
          else
          {
            OnEndTransaction(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Information about errors during data delivery.")]
    public event EventHandler<Hl7validatorErrorEventArgs> OnError;

    /// <summary>
    /// Unlike the other `Fire` methods, a throwing `OnError` handler is not reported through
    /// `ReportEventError`, which would raise `OnError` again. The error goes only to `obj.N`.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError != null)
      {
        Hl7validatorErrorEventArgs args = new Hl7validatorErrorEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._ErrorCode = errorCode;
        args._Description = description;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnError, args);
          }
          else
          {
            OnError(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event EventHandler<Hl7validatorResolveSchemaEventArgs> OnResolveSchema;

    /// <summary>
    /// Dispatched like the other events. Whatever a handler does to the arguments is left for the
    /// caller of `FireResolveSchema` to read, because the same args instance is passed by
    /// reference.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion)
    {
      if (OnResolveSchema != null)
      {
        Hl7validatorResolveSchemaEventArgs args = new Hl7validatorResolveSchemaEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._TransactionCode = transactionCode;
        args._StandardVersion = standardVersion;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnResolveSchema, args);
          }
          else
          {
            OnResolveSchema(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event EventHandler<Hl7validatorSegmentEventArgs> OnSegment;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment)
    {
      if (OnSegment != null)
      {
        Hl7validatorSegmentEventArgs args = new Hl7validatorSegmentEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._Name = name;
        args._LoopName = loopName;
        args._FullSegment = fullSegment;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnSegment, args);
          }
          else
          {
            OnSegment(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event EventHandler<Hl7validatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment)
    {
      if (OnStartFunctionalGroup != null)
      {
        Hl7validatorStartFunctionalGroupEventArgs args = new Hl7validatorStartFunctionalGroupEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._FullSegment = fullSegment;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnStartFunctionalGroup, args);
          }
          else
          {
            OnStartFunctionalGroup(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event EventHandler<Hl7validatorStartInterchangeEventArgs> OnStartInterchange;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment)
    {
      if (OnStartInterchange != null)
      {
        Hl7validatorStartInterchangeEventArgs args = new Hl7validatorStartInterchangeEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._FullSegment = fullSegment;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnStartInterchange, args);
          }
          else
          {
            OnStartInterchange(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event EventHandler<Hl7validatorStartLoopEventArgs> OnStartLoop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name)
    {
      if (OnStartLoop != null)
      {
        Hl7validatorStartLoopEventArgs args = new Hl7validatorStartLoopEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Name = name;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnStartLoop, args);
          }
          else
          {
            OnStartLoop(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event EventHandler<Hl7validatorStartTransactionEventArgs> OnStartTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment)
    {
      if (OnStartTransaction != null)
      {
        Hl7validatorStartTransactionEventArgs args = new Hl7validatorStartTransactionEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._Code = code;
        args._FullSegment = fullSegment;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnStartTransaction, args);
          }
          else
          {
            OnStartTransaction(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    [Description("Fires whenever a validation error is encountered.")]
    public event EventHandler<Hl7validatorValidationErrorEventArgs> OnValidationError;

    /// <summary>
    /// Copies all ten values into the arguments. Every one of them is passed through unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column)
    {
      if (OnValidationError != null)
      {
        Hl7validatorValidationErrorEventArgs args = new Hl7validatorValidationErrorEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._ErrorCode = errorCode;
        args._Message = message;
        args._SegmentNumber = segmentNumber;
        args._SegmentTag = segmentTag;
        args._TechnicalErrorCode = technicalErrorCode;
        args._SegmentErrorCode = segmentErrorCode;
        args._ElementErrorCode = elementErrorCode;
        args._ElementPosition = elementPosition;
        args._Line = line;
        args._Column = column;
        try
        {
          if (invoker != null && invoker != SynchronizationContext.Current)
          {
            InvokeEvent(OnValidationError, args);
          }
          else
          {
            OnValidationError(this, args);
          }
        }
        catch (Exception ex)
        {
          alviVia.Jqo error = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
          ReportEventError(error);
          obj.N(error);
        }
      }
    }

    /// <summary>
    /// Calls `OnError` directly on the current thread, ignoring `InvokeThrough`, and leaves
    /// `Charset` unset. An exception from this handler leaves the calling `Fire` method's catch
    /// block before `obj.N` is reached.
    /// </summary>
    private void ReportEventError(alviVia.Jqo error)
    {
      if (OnError != null)
      {
        Hl7validatorErrorEventArgs args = new Hl7validatorErrorEventArgs();
        args._ErrorCode = error.n();
        args._Description = error.S();
        OnError(this, args);
      }
    }

    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough
    {
      get
      {
        return invoker;
      }
      set
      {
        invoker = value;
      }
    }

    /// <summary>
    /// Posts the handler to `invoker` and blocks the raising thread until the handler has finished.
    /// Then, if the handler threw, its exception is rethrown here so the caller's catch block
    /// handles it as an inline failure would.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
    {
      lock (syncObj)
      {
        bool finished = false;
        Exception handlerError = null;
        // `DynamicInvoke` calls every handler in the delegate's list with this instance and the
        // args. `TargetInvocationException` is unwrapped, so `handlerError` holds the handler's
        // own exception.
        invoker.Post(new SendOrPostCallback(state =>
        {
          try
          {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Reflection.TargetInvocationException ex)
          {
            handlerError = ex.InnerException;
          }
          finally
          {
            // Setting the flag in `finally` ends the wait below even when the handler throws.
            finished = true;
          }
        }), null);
        // Polls the flag, calling `Jq.I` with `syncObj` and 10 between checks. `syncObj` stays
        // locked throughout, so other threads that lock it wait for the handler.
        while (!finished)
        {
          alviVia.Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot
    {
      get
      {
        // Reads through the `JY` view of `obj` and writes through `obj.T`. It does not read or
        // replace the `syncObj` field.
        return ((alviVia.JY)obj).k();
      }
      set
      {
        obj.T(value);
      }
    }

    [Description("The version of the EDI specification.")]
    [Category("HL7Validator")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Browsable(false)]
    [ReadOnly(true)]
    public string EDIStandardVersion
    {
      get
      {
        try
        {
          // Only `Jqo` is translated into `IPWorksEDIHl7validatorException`. Any other exception
          // passes through unchanged, and the same holds for every property below.
          return obj.E();
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
    }

    [Category("HL7Validator")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("The data to parse.")]
    [DefaultValue("")]
    public string InputData
    {
      get
      {
        try
        {
          return obj.P();
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      set
      {
        try
        {
          obj.j(value);
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("HL7Validator")]
    [Description("The file to parse.")]
    public string InputFile
    {
      get
      {
        try
        {
          return obj.t();
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      set
      {
        try
        {
          obj.D(value);
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
    }

    [DefaultValue(Hl7validatorSchemaFormats.schemaAutomatic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("HL7Validator")]
    [Description("The format of the schema file.")]
    public Hl7validatorSchemaFormats SchemaFormat
    {
      get
      {
        try
        {
          // Reads the format as an integer through the `Jed` view of `obj`. A C# enum cast does
          // not check ranges, so any integer comes back as a `Hl7validatorSchemaFormats` value.
          return (Hl7validatorSchemaFormats)((alviVia.Jed)obj).j();
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      set
      {
        try
        {
          obj.Y((int)value);
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    [Category("HL7Validator")]
    [Description("Collection of validation errors for the current document.")]
    public ValidationErrorDetailList ValidationErrors
    {
      get
      {
        try
        {
          // Each read builds a new `ValidationErrorDetailList` over `obj.n()`, so the caller
          // should keep one instance rather than re-reading the property in a loop.
          return new ValidationErrorDetailList(obj.n(), true);
        }
        catch (alviVia.Jqo ex)
        {
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
    }

    public Task CompileSchema(string xsdSchema, string binSchema)
    {
      return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
    }

    /// <summary>
    /// `WaitAsync` throws `OperationCanceledException` on a cancelled token. That is not a `Jqo`,
    /// so it escapes unwrapped, and `acquired` stays false so that nothing is released. Once
    /// disposed, the semaphore is skipped and the work runs on `obj` without it.
    /// </summary>
    public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await CompileSchemaGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          // The token is handed to `obj` only after the semaphore is held. A call waiting its turn
          // therefore cannot replace the token of the call that is running.
          obj.n(cancellationToken);
          await obj.P(xsdSchema, binSchema);
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        // Resetting to `CancellationToken.None` in `finally` keeps a finished call's token from
        // affecting later work on `obj`.
        obj.n(CancellationToken.None);
        if (!disposed && acquired) CompileSchemaGuard.Release();
      }
    }

    public Task<string> Config(string configurationString)
    {
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// The four exact, case-sensitive names below are answered locally, with no license check,
    /// semaphore or `obj` call. For example, "nodeid" is not matched and goes on to `obj.U`.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
    {
      if (configurationString == "NodeID")
      {
        return alviVia.wB.a();
      }
      if (configurationString == "BuildInfo")
      {
        return "22.0.8797";
      }
      if (configurationString == "MajorVersion")
      {
        return "22";
      }
      if (configurationString == "LicenseInfo")
      {
        return alviVia.M.W(32, typeof(Hl7validator), rtk, "");
      }
      // The match ignores leading whitespace and case, and needs an '=' after the first character.
      // " usefipscompliantapi=true" calls `M.N`, while "UseFIPSCompliantAPI" alone does not. In
      // both cases the string still goes on to `obj.U`.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      {
        alviVia.M.N(rtk);
      }
      // The check runs after the local names, so those four still answer when the key check would
      // throw.
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await ConfigGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        ((alviVia.JY)obj).n(cancellationToken);
        return await obj.U(configurationString);
      }
      catch (alviVia.Jqo ex)
      {
        CheckCancelException(ex);
        throw new IPWorksEDIHl7validatorException(ex);
      }
      finally
      {
        ((alviVia.JY)obj).n(CancellationToken.None);
        if (!disposed && acquired) ConfigGuard.Release();
      }
    }

    public Task<string> DisplaySchemaInfo()
    {
      return DisplaySchemaInfo(CancellationToken.None);
    }

    /// <summary>
    /// The string is returned from `obj.L`. Semaphore, token and error handling are the same as in
    /// `CompileSchema`.
    /// </summary>
    public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.n(cancellationToken);
        return await obj.L();
      }
      catch (alviVia.Jqo ex)
      {
        CheckCancelException(ex);
        throw new IPWorksEDIHl7validatorException(ex);
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) DisplaySchemaInfoGuard.Release();
      }
    }

    public Task<string> DisplayXMLInfo()
    {
      return DisplayXMLInfo(CancellationToken.None);
    }

    /// <summary>
    /// Returns `obj.BP`'s string, with the same semaphore, token and `Jqo` translation as the other
    /// async methods.
    /// </summary>
    public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        if (!disposed)
        {
          await DisplayXMLInfoGuard.WaitAsync(cancellationToken);
          acquired = true;
        }
        obj.n(cancellationToken);
        return await obj.BP();
      }
      catch (alviVia.Jqo ex)
      {
        CheckCancelException(ex);
        throw new IPWorksEDIHl7validatorException(ex);
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) DisplayXMLInfoGuard.Release();
      }
    }

    public Task Flush()
    {
      return Flush(CancellationToken.None);
    }

    /// <summary>
    /// Runs `obj.Bc` under `FlushGuard`. Because each method has its own semaphore, a `Flush` can
    /// overlap a running `Validate` or `SetInputStream`.
    /// </summary>
    public async Task Flush(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await FlushGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          obj.n(cancellationToken);
          await obj.Bc();
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) FlushGuard.Release();
      }
    }

    public Task LoadSchema(string fileName)
    {
      return LoadSchema(fileName, CancellationToken.None);
    }

    /// <summary>
    /// `fileName` goes to `obj.If` unchanged. A null or missing file is reported only by whatever
    /// `Jqo` the call raises, which is rethrown wrapped.
    /// </summary>
    public async Task LoadSchema(string fileName, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await LoadSchemaGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          obj.n(cancellationToken);
          await obj.If(fileName);
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) LoadSchemaGuard.Release();
      }
    }

    public Task LoadSchemaStream(System.IO.Stream schemaStream)
    {
      return LoadSchemaStream(schemaStream, CancellationToken.None);
    }

    /// <summary>
    /// The stream is converted with an explicit cast to `JaJ` before the call. Any non-`Jqo`
    /// exception thrown there is not wrapped.
    /// </summary>
    public async Task LoadSchemaStream(System.IO.Stream schemaStream, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          obj.n(cancellationToken);
          await obj.IJ((alviVia.JaJ)schemaStream);
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) LoadSchemaStreamGuard.Release();
      }
    }

    public Task Reset()
    {
      return Reset(CancellationToken.None);
    }

    /// <summary>
    /// Runs `obj.Bd` under `ResetGuard`. `RuntimeLicense`, `InvokeThrough` and the event handlers
    /// are fields of this wrapper and are not touched here.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await ResetGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          obj.n(cancellationToken);
          await obj.Bd();
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) ResetGuard.Release();
      }
    }

    public Task SetInputStream(System.IO.Stream inputStream)
    {
      return SetInputStream(inputStream, CancellationToken.None);
    }

    /// <summary>
    /// The stream is cast to `JaJ` as in `LoadSchemaStream`, then passed to `obj.M` under
    /// `SetInputStreamGuard`.
    /// </summary>
    public async Task SetInputStream(System.IO.Stream inputStream, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await SetInputStreamGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          obj.n(cancellationToken);
          await obj.M((alviVia.JaJ)inputStream);
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) SetInputStreamGuard.Release();
      }
    }

    public Task Validate()
    {
      return Validate(CancellationToken.None);
    }

    /// <summary>
    /// Runs `obj.S` under `ValidateGuard`. A handler that throws during the run is reported through
    /// `OnError` and `obj.N` by the `Fire` methods, rather than surfacing from this task.
    /// </summary>
    public async Task Validate(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool acquired = false;
      try
      {
        try
        {
          if (!disposed)
          {
            await ValidateGuard.WaitAsync(cancellationToken);
            acquired = true;
          }
          obj.n(cancellationToken);
          await obj.S();
        }
        catch (alviVia.Jqo ex)
        {
          CheckCancelException(ex);
          throw new IPWorksEDIHl7validatorException(ex);
        }
      }
      finally
      {
        obj.n(CancellationToken.None);
        if (!disposed && acquired) ValidateGuard.Release();
      }
    }
  }
}
