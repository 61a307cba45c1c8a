/*
 * Wraps an inner parser object (obj) in a Component that exposes EDIFACT-reading properties, async
 * operations and events. Properties forward their get and set to obj and rewrap any CoreException
 * as IPWorksEDIEdifactreaderException. Each async method runs RTKCheck, takes its own one-slot
 * semaphore, passes the caller's cancellation token to obj, awaits the inner call, and then passes
 * CancellationToken.None and releases the semaphore in finally. obj is built with a reference to
 * this component and to syncObj. The public Fire methods build event args, copy the Charset value
 * from obj and route the handler through Dispatch, which can marshal it onto the InvokeThrough
 * context and reports handler exceptions instead of letting them escape.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EdiCore;
using CoreException = alviVia.Jqo;

namespace nsoftware.async.IPWorksEDI {
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(EdifactreaderExtraValues))]
  public class Edifactreader : Component, alviVia.Jgr, alviVia.Jda {
    /// <summary>
    /// Inner object that every property and async method delegates to; the constructor creates it
    /// with this component and syncObj.
    /// </summary>
    private alviVia.JeN obj;
    /// <summary>
    /// Lock object shared with obj at construction and held by InvokeEvent while it waits for a
    /// posted handler.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key, set by the string constructor, by the RuntimeLicense setter, or lazily by the
    /// RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Held only when the constructor used LicenseManager.Validate; MyDispose releases it.
    /// </summary>
    private License lob;
    private SynchronizationContext invoker;

    /// <summary>
    /// Once set by Dispose, async methods neither wait on nor release their semaphores, so calls
    /// made after disposal never touch a disposed SemaphoreSlim, which would throw
    /// ObjectDisposedException.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// When true, RTKCheck does nothing; set either by the constructor's static check or after the
    /// first successful key check.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// One semaphore per async method, each with a single slot, so concurrent calls of the same
    /// method run one at a time; semaphores of different methods are independent, so for example
    /// Parse and Reset do not block each other.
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
    /// Walks the InnerException chain and rethrows the first TaskCanceledException found, so a
    /// cancellation buried inside a CoreException reaches the caller as a cancellation rather than
    /// being wrapped; e.g. a CoreException whose inner exception's inner exception is a
    /// TaskCanceledException causes that innermost exception to be thrown. If none is found, the
    /// method returns and the caller wraps the original.
    /// </summary>
    private void CheckCancelException(Exception e) {
      for (; e != null; e = e.InnerException) {
        if (e is TaskCanceledException) {
          throw e;
        }
      }
    }

    /// <summary>
    /// The three shorter constructors all chain to the (container, rtk) constructor, passing null
    /// for whichever argument they lack.
    /// </summary>
    public Edifactreader() : this((IContainer)null, (string)null) {
    }

    public Edifactreader(string rtk) : this((IContainer)null, rtk) {
    }

    public Edifactreader(IContainer container) : this(container, (string)null) {
    }

    public Edifactreader(IContainer container, string rtk) {
      // The component joins the container before any setup, so it is registered there even if the
      // setup below fails.
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        obj = new alviVia.JeN(this, syncObj);
        ((alviVia.JY)obj).E("IPWorksEDI");
        obj.C("8797");
        // These are the same obj calls made by the BuildDOM, InputData, SchemaFormat and XPath
        // setters, so those properties start at enum value 0, empty, enum value 0 and empty.
        // Calling obj directly means a CoreException is swallowed by the catch below rather than
        // rewrapped.
        obj.P(0);
        obj.j("");
        obj.Y(0);
        obj.S("");
      } catch (CoreException) {
      }
      // Three license paths: if the static check returns true, no key is needed and RTKCheck
      // becomes a no-op. A supplied key is checked at once, so a bad key fails construction.
      // Otherwise LicenseManager.Validate runs, and it throws LicenseException if no license can
      // be granted.
      if (alviVia.JY.F()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else {
        lob = LicenseManager.Validate(typeof(Edifactreader), this);
      }
    }

    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorksEDI.AboutEdifactreaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      // The setter discards whatever value it receives, so About always returns this fixed string.
      get {
        return "IPWorks EDI 2022 [Build 8797]";
      }
      set {
      }
    }

    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("EDIFACTReader")]
    [DefaultValue("")]
    [Browsable(false)]
    public string RuntimeLicense {
      get {
        // A non-empty cached key is returned as is; only a null or empty key leads to the lookup
        // below, which uses the same id 63 as RTKCheck and Config.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int code = 0;
          // Any failure in the lookup is swallowed, and the getter then returns an empty string
          // instead of null.
          rtk = alviVia.M.G(63, typeof(Edifactreader), ref code);
        } catch (Exception) {
        }
        return rtk ?? "";
      }
      set {
        // A null or empty value leaves the current key unchanged. The value "-" is first stored
        // and then cleared to null on the next line, which makes "-" the only way to remove a key.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Called at the start of every async method, before its semaphore, so a key failure is never
    /// wrapped in IPWorksEDIEdifactreaderException. rtk_pass is set only after the check returns,
    /// so a failing check is retried on the next call.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.M.k(63, typeof(Edifactreader), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Runs on every Dispose call, not only the first. lob is nulled so it is released once, but
    /// obj is not nulled, so obj.Dispose is called again on each repeated Dispose.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// base.Dispose sits in finally so the Component base class still performs its own disposal,
    /// such as leaving its container and raising Disposed, even if disposing obj or a semaphore
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        // The disposed flag makes semaphore disposal happen at most once. Because the async
        // methods check the same flag in their finally blocks, a call already inside its semaphore
        // when Dispose runs skips Release instead of releasing a disposed semaphore.
        if (!disposed) {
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
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Runs a subscriber either on the InvokeThrough context or inline. A handler exception never
    /// leaves this method. It is wrapped in a CoreException with code -1, optionally raised as
    /// OnError, and then passed to obj.N. For example, a Segment handler that throws "bad" produces
    /// the message "An unhandled error occurred in the Segment event handler: bad".
    /// </summary>
    private void Dispatch<T>(EventHandler<T> handler, T args, string eventName, bool reportError) {
      try {
        // Marshalling happens only when a context is set and differs from the current one. When
        // the event already fires on that context, InvokeEvent is skipped, so the thread does not
        // post to itself and then wait for work it cannot run.
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(handler, args);
        } else {
          handler(this, args);
        }
      } catch (Exception ex) {
        CoreException error = new CoreException(ex, -1, "An unhandled error occurred in the " + eventName + " event handler: " + ex.Message);
        // FireError passes reportError as false, so an exception thrown by an OnError handler is
        // not reported through OnError again.
        if (reportError) ReportEventError(error);
        obj.N(error);
      }
    }

    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<EdifactreaderEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndFunctionalGroup != null) {
        EdifactreaderEndFunctionalGroupEventArgs args = new EdifactreaderEndFunctionalGroupEventArgs();
        // Each Fire method reads the Charset value from obj when the event fires, before the
        // handler runs.
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._Count = count;
        args._FullSegment = fullSegment;
        Dispatch(OnEndFunctionalGroup, args, "EndFunctionalGroup", true);
      }
    }

    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<EdifactreaderEndInterchangeEventArgs> OnEndInterchange;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnEndInterchange != null) {
        EdifactreaderEndInterchangeEventArgs args = new EdifactreaderEndInterchangeEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._FullSegment = fullSegment;
        Dispatch(OnEndInterchange, args, "EndInterchange", true);
      }
    }

    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event EventHandler<EdifactreaderEndLoopEventArgs> OnEndLoop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop() {
      if (OnEndLoop != null) {
        EdifactreaderEndLoopEventArgs args = new EdifactreaderEndLoopEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        Dispatch(OnEndLoop, args, "EndLoop", true);
      }
    }

    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event EventHandler<EdifactreaderEndTransactionEventArgs> OnEndTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndTransaction != null) {
        EdifactreaderEndTransactionEventArgs args = new EdifactreaderEndTransactionEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._Count = count;
        args._FullSegment = fullSegment;
        Dispatch(OnEndTransaction, args, "EndTransaction", true);
      }
    }

    [Description("Information about errors during data delivery.")]
    public event EventHandler<EdifactreaderErrorEventArgs> OnError;

    /// <summary>
    /// Unlike the other events, errors thrown by the OnError handler are only passed on to obj, not
    /// raised as OnError again.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        EdifactreaderErrorEventArgs args = new EdifactreaderErrorEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._ErrorCode = errorCode;
        args._Description = description;
        Dispatch(OnError, args, "Error", false);
      }
    }

    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event EventHandler<EdifactreaderResolveSchemaEventArgs> OnResolveSchema;

    /// <summary>
    /// The args carry only the transaction code and standard version; the handler receives them
    /// through Dispatch like any other event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion) {
      if (OnResolveSchema != null) {
        EdifactreaderResolveSchemaEventArgs args = new EdifactreaderResolveSchemaEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._TransactionCode = transactionCode;
        args._StandardVersion = standardVersion;
        Dispatch(OnResolveSchema, args, "ResolveSchema", true);
      }
    }

    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event EventHandler<EdifactreaderSegmentEventArgs> OnSegment;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment) {
      if (OnSegment != null) {
        EdifactreaderSegmentEventArgs args = new EdifactreaderSegmentEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._Name = name;
        args._LoopName = loopName;
        args._FullSegment = fullSegment;
        Dispatch(OnSegment, args, "Segment", true);
      }
    }

    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event EventHandler<EdifactreaderStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
      if (OnStartFunctionalGroup != null) {
        EdifactreaderStartFunctionalGroupEventArgs args = new EdifactreaderStartFunctionalGroupEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._FullSegment = fullSegment;
        Dispatch(OnStartFunctionalGroup, args, "StartFunctionalGroup", true);
      }
    }

    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event EventHandler<EdifactreaderStartInterchangeEventArgs> OnStartInterchange;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnStartInterchange != null) {
        EdifactreaderStartInterchangeEventArgs args = new EdifactreaderStartInterchangeEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._FullSegment = fullSegment;
        Dispatch(OnStartInterchange, args, "StartInterchange", true);
      }
    }

    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event EventHandler<EdifactreaderStartLoopEventArgs> OnStartLoop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name) {
      if (OnStartLoop != null) {
        EdifactreaderStartLoopEventArgs args = new EdifactreaderStartLoopEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Name = name;
        Dispatch(OnStartLoop, args, "StartLoop", true);
      }
    }

    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event EventHandler<EdifactreaderStartTransactionEventArgs> OnStartTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
      if (OnStartTransaction != null) {
        EdifactreaderStartTransactionEventArgs args = new EdifactreaderStartTransactionEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._Tag = tag;
        args._ControlNumber = controlNumber;
        args._Code = code;
        args._FullSegment = fullSegment;
        Dispatch(OnStartTransaction, args, "StartTransaction", true);
      }
    }

    [Description("Fires whenever a validation warning is encountered.")]
    public event EventHandler<EdifactreaderWarningEventArgs> OnWarning;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
      if (OnWarning != null) {
        EdifactreaderWarningEventArgs args = new EdifactreaderWarningEventArgs();
        args.Charset = ((alviVia.JY)obj).j();
        args._WarnCode = warnCode;
        args._Message = message;
        args._SegmentNumber = segmentNumber;
        args._SegmentTag = segmentTag;
        args._TechnicalErrorCode = technicalErrorCode;
        args._SegmentErrorCode = segmentErrorCode;
        args._ElementErrorCode = elementErrorCode;
        args._ElementPosition = elementPosition;
        Dispatch(OnWarning, args, "Warning", true);
      }
    }

    /// <summary>
    /// Invokes OnError directly, bypassing Dispatch and InvokeThrough, so it runs on the current
    /// thread; unlike the Fire methods, it leaves Charset unset.
    /// </summary>
    private void ReportEventError(CoreException error) {
      if (OnError != null) {
        EdifactreaderErrorEventArgs args = new EdifactreaderErrorEventArgs();
        args._ErrorCode = error.n();
        args._Description = error.S();
        OnError(this, args);
      }
    }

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
    /// Posts the handler to the context and blocks the calling thread, while holding syncObj, until
    /// the posted callback's finally sets finished. DynamicInvoke reports a handler exception as
    /// TargetInvocationException; its inner exception is stored and rethrown here so that it
    /// reaches Dispatch's catch. Any other exception type stays in the context, but finished is
    /// still set, so the loop ends.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        invoker.Post(state => {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);
        // Repeats the alviVia.Jq.I call with syncObj and 10 until the callback has run.
        while (!finished) {
          alviVia.Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      // The getter and setter go to obj through different members; nothing here checks that a
      // value set is the one read back.
      get {
        return ((alviVia.JY)obj).k();
      }
      set {
        obj.T(value);
      }
    }

    [Description("When True, an internal object model of the EDI document is created.")]
    [Category("EDIFACTReader")]
    [DefaultValue(EdifactreaderBuildDOMs.bdEntireDocument)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public EdifactreaderBuildDOMs BuildDOM {
      get {
        try {
          // The int from obj is cast to the enum without any check, so a value outside the defined
          // members is returned as an undefined enum value.
          return (EdifactreaderBuildDOMs)obj.j();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
      set {
        // The same obj call the constructor makes with 0.
        try {
          obj.P((int)value);
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Description("The version of the EDI specification.")]
    [Category("EDIFACTReader")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string EDIStandardVersion {
      get {
        try {
          // Read-only; like the other read-only properties, it only forwards to obj and rewraps a
          // CoreException.
          return obj.E();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Browsable(false)]
    [DefaultValue("")]
    [Description("Extra data that has not been parsed by the component.")]
    [ReadOnly(true)]
    [Category("EDIFACTReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ExtraData {
      get {
        try {
          return obj.g();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Browsable(true)]
    [Description("The data to parse.")]
    [Category("EDIFACTReader")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string InputData {
      get {
        try {
          return obj.P();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
      set {
        try {
          // The same obj call the constructor makes with "", which is where the empty default
          // comes from.
          obj.j(value);
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("EDIFACTReader")]
    [Description("The file to parse.")]
    public string InputFile {
      get {
        try {
          return obj.t();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
      set {
        try {
          obj.D(value);
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [DefaultValue(0L)]
    [Category("EDIFACTReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Current offset of the document being parsed.")]
    [Browsable(false)]
    [ReadOnly(true)]
    public long Offset {
      get {
        try {
          // A 64-bit offset, so a position past int.MaxValue is still reported without overflow.
          return obj.F();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Category("EDIFACTReader")]
    [Browsable(true)]
    [DefaultValue(EdifactreaderSchemaFormats.schemaAutomatic)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The format of the schema file.")]
    public EdifactreaderSchemaFormats SchemaFormat {
      get {
        try {
          // The getter reads through a cast of obj to alviVia.Jed, while the setter uses obj's own
          // Y member.
          return (EdifactreaderSchemaFormats)((alviVia.Jed)obj).j();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
      set {
        try {
          obj.Y((int)value);
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Browsable(false)]
    [Description("Number of child elements of the current segment.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0)]
    [Category("EDIFACTReader")]
    public int XChildren {
      get {
        try {
          return obj.BV();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Category("EDIFACTReader")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Collection of elements in the current EDI segment.")]
    public EDIElementList XElements {
      get {
        try {
          // Each read builds a new EDIElementList around the current result of obj.BF(), so a list
          // held from an earlier read is a separate object.
          return new EDIElementList(obj.BF(), true);
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Browsable(true)]
    [Description("Provides a way to point to a specific segment in the document.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("EDIFACTReader")]
    public string XPath {
      get {
        try {
          return obj.BN();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
      set {
        try {
          // The same obj call the constructor makes with "".
          obj.S(value);
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [DefaultValue("")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The name of the current segment.")]
    [Category("EDIFACTReader")]
    public string XSegment {
      get {
        try {
          return obj.BB();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Description("The number of the current segment.")]
    [ReadOnly(true)]
    [DefaultValue(0)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("EDIFACTReader")]
    public int XSegmentNumber {
      get {
        try {
          return obj.Bl();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Description("Indicates the current segment type.")]
    [Browsable(false)]
    [Category("EDIFACTReader")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(EdifactreaderXSegmentTypes.stNone)]
    [ReadOnly(true)]
    public EdifactreaderXSegmentTypes XSegmentType {
      get {
        try {
          // As with BuildDOM, the int is cast to the enum unchecked.
          return (EdifactreaderXSegmentTypes)obj.Bj();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [DefaultValue("")]
    [Category("EDIFACTReader")]
    [Description("The tag of the current segment.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    public string XTag {
      get {
        try {
          return obj.Bo();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("EDIFACTReader")]
    [Description("The transaction code of the current segment.")]
    public string XTransactionCode {
      get {
        try {
          return obj.BA();
        } catch (CoreException ex) {
          throw new IPWorksEDIEdifactreaderException(ex);
        }
      }
    }

    /// <summary>
    /// Like every short overload below, this only forwards with CancellationToken.None.
    /// </summary>
    public Task CompileSchema(string xsdSchema, string binSchema) {
      return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
    }

    /// <summary>
    /// This is the pattern every async method follows. entered becomes true only after WaitAsync
    /// succeeds, so a call that is cancelled while queued does not release a slot it never took.
    /// That cancellation is not a CoreException, so it escapes unwrapped. A CoreException is
    /// rethrown as the cancellation it contains, if any, and is otherwise wrapped; any other
    /// exception type passes through unchanged.
    /// </summary>
    public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        // After disposal, the method goes straight to obj with no semaphore at all.
        if (!disposed) { await CompileSchemaGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.P(xsdSchema, binSchema);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        // The finally block passes CancellationToken.None back to obj on every exit, including
        // when WaitAsync threw before the caller's token was ever passed.
        obj.n(CancellationToken.None);
        if (entered && !disposed) CompileSchemaGuard.Release();
      }
    }

    public Task<string> Config(string configurationString) {
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// Four exact, case-sensitive keys are answered at once, with no license check, semaphore or
    /// call to obj. A null string matches none of them and goes to obj.U.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      if (configurationString == "NodeID") return alviVia.wB.a();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return alviVia.M.W(63, typeof(Edifactreader), rtk, "");
      // Any string that, after leading whitespace, starts with UseFIPSCompliantAPI in any case and
      // has an '=' after its first character also triggers alviVia.M.N before the normal path. For
      // example, " usefipscompliantapi=true" matches, but "UseFIPSCompliantAPI" with no '=' does
      // not. Either way, the string is then passed on to obj.U.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        alviVia.M.N(rtk);
      }
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); entered = true; }
        ((alviVia.JY)obj).n(cancellationToken);
        return await obj.U(configurationString);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        ((alviVia.JY)obj).n(CancellationToken.None);
        if (entered && !disposed) ConfigGuard.Release();
      }
    }

    public Task<string> DisplaySchemaInfo() {
      return DisplaySchemaInfo(CancellationToken.None);
    }

    /// <summary>
    /// Returns the string result of obj.L under its own semaphore.
    /// </summary>
    public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        return await obj.L();
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) DisplaySchemaInfoGuard.Release();
      }
    }

    public Task<string> DisplayXMLInfo() {
      return DisplayXMLInfo(CancellationToken.None);
    }

    /// <summary>
    /// Returns the string result of obj.BP; the semaphore is separate from DisplaySchemaInfo's, so
    /// the two can run at once.
    /// </summary>
    public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await DisplayXMLInfoGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        return await obj.BP();
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) DisplayXMLInfoGuard.Release();
      }
    }

    public Task Flush() {
      return Flush(CancellationToken.None);
    }

    /// <summary>
    /// Has no result; only exceptions and cancellation reach the caller.
    /// </summary>
    public async Task Flush(CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await FlushGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.Bc();
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) FlushGuard.Release();
      }
    }

    public Task<string> GenerateAck() {
      return GenerateAck(CancellationToken.None);
    }

    /// <summary>
    /// Returns obj.BK's string. Nothing here checks that Parse has run first, so any such order is
    /// up to obj.
    /// </summary>
    public async Task<string> GenerateAck(CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await GenerateAckGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        return await obj.BK();
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) GenerateAckGuard.Release();
      }
    }

    public Task<bool> HasXPath(string XPath) {
      return HasXPath(XPath, CancellationToken.None);
    }

    /// <summary>
    /// The parameter named XPath hides the XPath property inside this method; the argument goes to
    /// obj.H and does not change the property.
    /// </summary>
    public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await HasXPathGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        return await obj.H(XPath);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) HasXPathGuard.Release();
      }
    }

    public Task LoadSchema(string fileName) {
      return LoadSchema(fileName, CancellationToken.None);
    }

    /// <summary>
    /// The file name goes to obj.If unchanged; a null or empty name is not checked here.
    /// </summary>
    public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.If(fileName);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) LoadSchemaGuard.Release();
      }
    }

    public Task LoadSchemaStream(Stream schemaStream) {
      return LoadSchemaStream(schemaStream, CancellationToken.None);
    }

    /// <summary>
    /// The stream is passed through an explicit cast to alviVia.JaJ before the call.
    /// </summary>
    public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.IJ((alviVia.JaJ)schemaStream);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) LoadSchemaStreamGuard.Release();
      }
    }

    public Task Parse() {
      return Parse(CancellationToken.None);
    }

    /// <summary>
    /// Parse and the methods that configure it each have their own semaphore, so a Parse call does
    /// not wait for a running LoadSchema, SetInputStream or Reset.
    /// </summary>
    public async Task Parse(CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await ParseGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.Bm();
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) ParseGuard.Release();
      }
    }

    public Task Reset() {
      return Reset(CancellationToken.None);
    }

    /// <summary>
    /// Uses its own semaphore, so it can overlap a Parse call still in progress.
    /// </summary>
    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.Bd();
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) ResetGuard.Release();
      }
    }

    public Task SetInputStream(Stream inputStream) {
      return SetInputStream(inputStream, CancellationToken.None);
    }

    /// <summary>
    /// The stream goes through the same explicit alviVia.JaJ cast as in LoadSchemaStream.
    /// </summary>
    public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        await obj.M((alviVia.JaJ)inputStream);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) SetInputStreamGuard.Release();
      }
    }

    public Task<bool> TryXPath(string xpath) {
      return TryXPath(xpath, CancellationToken.None);
    }

    /// <summary>
    /// Returns obj.V's bool for the given path. It has its own semaphore, separate from HasXPath's,
    /// and it does not go through the XPath property setter.
    /// </summary>
    public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken) {
      RTKCheck();
      bool entered = false;
      try {
        if (!disposed) { await TryXPathGuard.WaitAsync(cancellationToken); entered = true; }
        obj.n(cancellationToken);
        return await obj.V(xpath);
      } catch (CoreException ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifactreaderException(ex);
      } finally {
        obj.n(CancellationToken.None);
        if (entered && !disposed) TryXPathGuard.Release();
      }
    }
  }
}
