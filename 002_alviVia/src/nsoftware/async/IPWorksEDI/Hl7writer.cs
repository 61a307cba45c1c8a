/*
 * Exposes Hl7writer, a component whose properties and asynchronous methods forward to one
 * alviVia.JBS object held in obj, and which raises OnError, OnOutput and OnWarning when FireError,
 * FireOutput and FireWarning are called. The constructor builds obj around a private lock object,
 * gives it starting values and then runs one of several license checks. After that, the async
 * methods call RTKCheck, wait on a SemaphoreSlim kept for that method alone, pass the caller's
 * token to obj.n, await the obj call and convert a Jqo into IPWorksEDIHl7writerException unless a
 * TaskCanceledException is nested in it. Event handlers run on the firing thread, or on
 * InvokeThrough when that is set and is not the current context; in that case the firing thread
 * blocks until the handler has run. Dispose frees the license object and obj on every call, and
 * frees the semaphores on the first call only.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using nsoftware.async.IPWorksEDI;
using alviVia;

namespace nsoftware.async.IPWorksEDI {
  /**
   * The Hl7writer component generates HL7 messages out of raw 
   *  data.
   */
  [LicenseProviderAttribute(typeof(Hl7writerExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Hl7writer : System.ComponentModel.Component, alviVia.Jgw, alviVia.Jdz {
    /// <summary>
    /// The object the properties and async methods delegate to. It is built in the constructor with
    /// this component and syncObj, and its members are reached either directly or through casts to
    /// JY and Jed, as the properties below show.
    /// </summary>
    private alviVia.JBS obj;
    /// <summary>
    /// Lock object created per instance, handed to obj at construction and locked by InvokeEvent
    /// while it waits for a marshalled handler to run.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key. It is set from the constructor argument or the RuntimeLicense setter,
    /// filled lazily by the RuntimeLicense getter, and passed to the license calls in RTKCheck and
    /// Config.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's last branch. It stays null
    /// in the other branches and is disposed and cleared by MyDispose.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// Backing field of InvokeThrough. When it is non-null and is not the current
    /// SynchronizationContext, the Fire methods route handlers through InvokeEvent instead of
    /// calling them directly.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;

    /// <summary>
    /// Returns httpCtx when it is set and otherwise the GetHttpContextBase result. Any exception
    /// from either path yields null, which the constructor reads as having no web context, so it
    /// skips the branch that swaps the LicenseManager context.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch { return null; }
    }

    /// <summary>
    /// Returns null, so GetHttpContext gives null whenever httpCtx is null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks e and its InnerException chain and rethrows the first TaskCanceledException it finds,
    /// so a cancelled call reaches the caller as a cancellation rather than as
    /// IPWorksEDIHl7writerException. Example: for a Jqo whose InnerException is a
    /// TaskCanceledException, that inner exception object itself is thrown. A Jqo with no such
    /// exception anywhere in its chain falls through, and the caller wraps it. A plain
    /// OperationCanceledException fails the type test and is wrapped like any other error.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while(e != null) {
        if (e is TaskCanceledException) {
          throw e;
        }
        e = e.InnerException;
      }
    }

    /**
     * Creates a new Hl7writer instance.
     */
    public Hl7writer() : this(null, null) {}

    /**
     * Creates a new Hl7writer instance with the given runtime license key.
     */
    public Hl7writer(string rtk) : this(null, rtk) {}

    /**
     * Creates a new Hl7writer instance with the given container.
     */
    public Hl7writer(System.ComponentModel.IContainer container) : this(container, (string)null) { }

    /// <summary>
    /// Set once, by the first Dispose. The async methods read it so that, once the semaphores are
    /// disposed, they neither wait on them nor release them.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// Becomes true once a license check has passed, either in the constructor or in RTKCheck.
    /// While it is false, RTKCheck repeats its check on each call.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// One single-slot semaphore per async method, and each serializes only calls to its own
    /// method. Two overlapping WriteElementString calls run one after the other, but
    /// WriteElementString and StartSegment take different semaphores and can reach obj at the same
    /// time.
    /// </summary>
    private System.Threading.SemaphoreSlim CompileSchemaGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim CreateFunctionalGroupFooterGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim CreateInterchangeFooterGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim CreateTransactionFooterGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim DisplaySchemaInfoGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim EndElementGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim EndSegmentGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim FlushGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim LoadSchemaGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim LoadSchemaStreamGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim RepeatElementGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SetOutputStreamGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SkipComponentGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SkipElementGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StartElementGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StartFunctionalGroupHeaderGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StartInterchangeHeaderGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StartSegmentGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StartTransactionHeaderGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim WriteComponentStringGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim WriteElementStringGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim WriteTransactionGuard = new System.Threading.SemaphoreSlim(1,1);

    /**
     * Creates a new Hl7writer instance with the given container and runtime license key.
     */
    public Hl7writer(System.ComponentModel.IContainer container, string rtk) {
      // Registers with the container before anything else, so the instance is already sited even
      // if a license check below throws.
      if (container != null) container.Add(this);
      try {
        // syncObj has to exist before obj is built, because obj receives it in its constructor.
        syncObj = new object();
        obj = new alviVia.JBS(this, syncObj);
        // g, H and Y are the members the FileWriteMode, OutputFile and SchemaFormat setters also
        // call, so the 0, empty string and 0 here are what those properties are first given. A Jqo
        // thrown anywhere in this block is caught, and construction goes on to the license checks.
        obj.E("IPWorksEDI");obj.C("8797");obj.g(0);obj.H("");obj.Y(0);
      }
      catch (Jqo) {}

      // The license branches are tried in order and only one of them runs. When alviVia.JY.F()
      // returns true the check is marked as passed with no key. Otherwise an explicit key is
      // checked at once. Otherwise, with a web context at runtime, validation runs under a
      // substituted LicenseContext. Otherwise the standard LicenseManager.Validate runs.
      if (alviVia.JY.F()) { rtk_pass = true; }
      else if (rtk != null) {
        // The key is stored before RTKCheck so the check uses it. If the check throws, the
        // constructor throws and rtk_pass stays false.
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type keeps any other code that locks the same object from
        // changing CurrentContext while it is replaced here.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext old = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // CurrentContext is replaced with an alviVia.e instance for the Validate call only.
            // The previous context, saved in old, is put back in finally.
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
            // LockContext with the shared static licenseManagerLock blocks other changes to
            // CurrentContext until UnlockContext is called with that same object in finally.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The License returned here is not kept, and a failed validation is swallowed by the
            // empty catch, so construction continues.
            System.ComponentModel.LicenseManager.Validate(typeof(Hl7writer), this);
          }
          catch(System.Exception) {
          }
          finally {
            // Unlocking has to come before restoring old, because LicenseManager refuses to set
            // CurrentContext while the context is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = old;
          }
        }
      }
      else {
        // The License is kept in lob so MyDispose can release it. LicenseManager.Validate throws
        // LicenseException when no valid license is granted, and the constructor then throws it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Hl7writer), this);
      }
    }

    /**
     * Informational Only. This property reflects the name and version of the component.
     */
    [Editor("nsoftware.async.IPWorksEDI.AboutHl7writerTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page."), DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
    [ParenthesizePropertyName(true)]
    public string About { get { return "IPWorks EDI 2022 [Build 8797]"; } set {} }

    /// <summary>
    /// The getter returns the stored key, or derives one and caches it in rtk. The setter ignores
    /// null and empty values, and the value "-" clears the key.
    /// </summary>
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("HL7Writer")]
    [Browsable(false), DefaultValue("")]
    public string RuntimeLicense {
      get { 
        if (rtk != null && rtk.Length > 0) return rtk;
        // defLen only satisfies the ref parameter and is discarded. Any exception leaves rtk as it
        // was, so the getter still returns a string.
        try { int defLen=0; rtk = alviVia.M.G(73, typeof(Hl7writer), ref defLen); }
        catch(Exception) {}
        // Never returns null. With no key stored or derived, the result is an empty string, and
        // the next get tries to derive a key again.
        return (rtk == null ? "" : rtk);
      }
      set {
        if (value != null && value.Length > 0) rtk = value;
        // Example: setting "-" first stores "-", because it is non-empty, and then this check
        // clears rtk to null. Setting "" or null leaves the current key unchanged.
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Checks rtk through alviVia.M.k until one check succeeds. rtk_pass is set only after that
    /// call returns, so if it throws the flag stays false and the next async call checks again.
    /// Once the flag is true, this method only reads it. It runs at the start of the async methods,
    /// and in Config after the early-return keys.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.M.k(73, typeof(Hl7writer), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Runs on every Dispose call. lob is set to null, so the license is disposed only once. obj is
    /// not set to null, so a repeated Dispose calls obj.Dispose again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if(obj != null) obj.Dispose(); 
    }
    /**
    * Free the resources associated with the component instance.
    */
    protected override void Dispose(bool disposing) {
      // MyDispose runs first on every call, while the semaphores are disposed only on the first
      // call, behind the disposed flag. base.Dispose runs in finally, so the Component's own
      // cleanup happens even if a disposal above throws.
      try {
        MyDispose();
        if (!disposed) {
          // Because the flag is set before the semaphores are disposed, any async method started
          // from now on skips WaitAsync and goes to obj without holding a semaphore.
          disposed = true;
          CompileSchemaGuard.Dispose();
          ConfigGuard.Dispose();
          CreateFunctionalGroupFooterGuard.Dispose();
          CreateInterchangeFooterGuard.Dispose();
          CreateTransactionFooterGuard.Dispose();
          DisplaySchemaInfoGuard.Dispose();
          EndElementGuard.Dispose();
          EndSegmentGuard.Dispose();
          FlushGuard.Dispose();
          LoadSchemaGuard.Dispose();
          LoadSchemaStreamGuard.Dispose();
          RepeatElementGuard.Dispose();
          ResetGuard.Dispose();
          SetOutputStreamGuard.Dispose();
          SkipComponentGuard.Dispose();
          SkipElementGuard.Dispose();
          StartElementGuard.Dispose();
          StartFunctionalGroupHeaderGuard.Dispose();
          StartInterchangeHeaderGuard.Dispose();
          StartSegmentGuard.Dispose();
          StartTransactionHeaderGuard.Dispose();
          WriteComponentStringGuard.Dispose();
          WriteElementStringGuard.Dispose();
          WriteTransactionGuard.Dispose();
        }
      } finally { base.Dispose(disposing); }
    }
    #region Event Handlers

    #region Error

    /**
     * This event is fired when information about errors during data delivery is available.
     *
     * <i>ErrorCode</i> is the code associated with this error. <i>Description</i> is a
     * text description of the error.
     */
    [Description("Information about errors during data delivery.")]
    public event System.EventHandler<Hl7writerErrorEventArgs> OnError;

    /** @Brief Fires errors that are pushed from the class internals.
      * Used to ensure that the events hook to the right thread.
      */
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // No event args are built when nobody subscribes. A handler exception is wrapped in a Jqo
      // and passed to obj.N. Unlike FireOutput and FireWarning, this method does not also report
      // the failure through OnError.
      if (OnError!=null) {
        Hl7writerErrorEventArgs e = new Hl7writerErrorEventArgs();
        // Charset is read from obj through the JY cast each time the event fires, so handlers see
        // the value that is current at that moment.
        e.Charset = ((JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          // The handler is marshalled only when InvokeThrough is set and differs from the current
          // context. When the firing thread already runs on that context, the handler is called
          // directly instead of being posted and waited for.
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          }
          else {
            OnError(this, e);
          }
        }
        catch (Exception ex) {
          // The handler's own message is appended to a fixed prefix that names the Error event,
          // and the original exception is kept inside the Jqo.
          Jqo jex = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(jex);
        }
      }
    }
    #endregion

    #region Output

    /** This event fires whenever a segment is complete.
     */
    [Description("Fires whenever a segment is complete.")]
    public event System.EventHandler<Hl7writerOutputEventArgs> OnOutput;

    /**
    * @Brief Fires Output events that are pushed from the class internals.
    * Used to ensure that the events hook to the right thread.
    */
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOutput(byte[] outputData) {
      // Passes the byte array it receives to handlers through the args, together with the Charset
      // read at fire time. A handler exception is reported in two steps: first through
      // ReportEventError, then as a Jqo passed to obj.N.
      if (OnOutput!=null) {
        Hl7writerOutputEventArgs e = new Hl7writerOutputEventArgs();
        e.Charset = ((JY)obj).j();
        e._OutputDataB = outputData;

        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnOutput, e);
          }
          else {
            OnOutput(this, e);
          }
        }
        catch (Exception ex) {
          Jqo jex = new Jqo(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
          // ReportEventError raises OnError directly on this thread, without InvokeThrough and
          // without Charset, so an Error handler sees the Output handler's failure before obj.N
          // receives it.
          ReportEventError(jex);
          obj.N(jex);
        }
      }
    }
    #endregion

    #region Warning

    /**
     * This event fires whenever a validation warning is encountered.
     */
    [Description("Fires whenever a validation warning is encountered.")]
    public event System.EventHandler<Hl7writerWarningEventArgs> OnWarning;

    /**
    * Fires event for the warning.
    */
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) {
      // Copies the seven warning values into the args unchanged; no range checks are made here on
      // segmentNumber or elementPosition. Dispatch and handler-failure reporting follow the same
      // path as FireOutput.
      if (OnWarning != null) {
        Hl7writerWarningEventArgs e = new Hl7writerWarningEventArgs();
              e.Charset = ((JY)obj).j();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;

        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnWarning, e);
          }
          else {
            OnWarning(this, e);
          }
        }
        catch (Exception ex) {
          Jqo jex = new Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
          ReportEventError(jex);
          obj.N(jex);
        }
      }
    }
    #endregion

    /// <summary>
    /// Raises OnError synchronously on the calling thread, with the code and text read from the Jqo
    /// through n and S. It ignores InvokeThrough, leaves Charset unset, and does nothing when no
    /// handler is attached.
    /// </summary>
    private void ReportEventError(Jqo ce) {
      if (OnError != null) {
        Hl7writerErrorEventArgs e = new Hl7writerErrorEventArgs();
        e._ErrorCode = ce.n(); e._Description = ce.S();
        OnError(this, e);
      }
    }

    #endregion
    #region Properties

    /// <summary>
    /// Null, the default, runs handlers on the thread that fires the event. When a context is set,
    /// events fired from other threads wait until the posted handler has run on that context.
    /// </summary>
    [Browsable(true), DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } } 

    /// <summary>
    /// Posts the handler to invoker and then waits on the calling thread until it has run, so the
    /// Fire method returns only after the handler is finished. DynamicInvoke wraps a handler
    /// exception in TargetInvocationException. Its InnerException is captured and thrown here after
    /// the wait, and the Fire method's catch then wraps it in a Jqo.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {

      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;

        // Post returns at once. Inside the lambda, the parameter named obj is the null state
        // argument and hides the obj field.
        invoker.Post((object obj) => {
          try {
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            // Set in finally so a throwing handler still ends the wait; the exception itself is
            // rethrown after the wait, so it reaches the caller.
            finished = true;
          }
        }, null);

        // Calls alviVia.Jq.I with syncObj and 10 on each pass, and leaves the loop only once the
        // posted callback has set finished.
        while (!finished) {
          Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    /**
    * (API only) Gets or sets an object that can be used to synchronize access to this component.
    */
    [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot { get { return ((JY)obj).k(); } set { obj.T(value); } }

    /**
    * Controls how the output file is opened.
    */
    [Description("Controls how the output file is opened."), Category("HL7Writer")]
    [DefaultValue(Hl7writerFileWriteModes.fwmCreate), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]

    public Hl7writerFileWriteModes FileWriteMode { 
      // The int from obj.P is cast to the enum without a range check, so a value with no named
      // member is returned as it is. Only a Jqo is converted to IPWorksEDIHl7writerException; any
      // other exception passes through unchanged, here and in the other properties.
      get {
        try {
          return (Hl7writerFileWriteModes) obj.P();
        }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
      set {
        // Example: (Hl7writerFileWriteModes)5 reaches obj.g as 5. Whether that value is accepted
        // is left to obj.g.
        try { obj.g((int)value); }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
    }

    /**
    * Contains the output data.
    */
    [Browsable(false), ReadOnly(true)]
    [Category("HL7Writer")]
    [Description("Contains the output data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] OutputDataB {
      get {
        try {
          // Returns whatever array obj.k gives, and makes no copy here. Like OutputData, this
          // property has no setter.
          return obj.k();
        }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
    }

    /**
    * Contains the output data.
    */
    [Browsable(true), DefaultValue("")]
    [Category("HL7Writer")]
    [Description("Contains the output data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OutputData {
      get {
        try {
          // Builds the string by passing the same bytes OutputDataB returns to alviVia.Joz.Y,
          // together with the value the events expose as Charset. The same bytes can therefore
          // read differently when that value changes.
          return alviVia.Joz.Y(obj.k(), ((JY)obj).j());
        }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
    }

    /**
    * Specifies the name of the EDI file to write to.
    */
    [Description("Specifies the name of the EDI file to write to.")]
    [Browsable(true), DefaultValue("")]
    [Category("HL7Writer")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string OutputFile { 
      get {
        try {
          return obj.C();
        }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
      set {
        // The path is forwarded as given; neither null nor an empty string is filtered here.
        try { obj.H(value); }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
    }

    /**
    * The format of the schema file.
    *
    * This property specifies the format of the provided schema. 
    */
    [Browsable(true), DefaultValue(Hl7writerSchemaFormats.schemaAutomatic)]
    [Category("HL7Writer")]
    [Description("The format of the schema file.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    public Hl7writerSchemaFormats SchemaFormat { 
      get {
        try {
          // The getter reads through a cast to Jed, while the setter calls obj.Y directly. Both
          // reach the same obj instance.
          return (Hl7writerSchemaFormats) ((Jed)obj).j();
        }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
      set {
        try { obj.Y((int)value); }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
    }

    /**
    * What to append after each segment delimiter.
    */
    [Description("What to append after each segment delimiter.")]
    [Browsable(false)]
    [Category("HL7Writer"), DefaultValue(Hl7writerSuffixes.suffixNone)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Hl7writerSuffixes Suffix { 
      get {
        try {
          // Browsable(false) hides this property from the designer grid, but code can still read
          // and write it. Values pass to obj.a and obj.D as plain ints, with no range check.
          return (Hl7writerSuffixes) obj.a();
        }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
      set {
        try { obj.D((int)value); }
        catch (Jqo e) {
          throw new IPWorksEDIHl7writerException(e);
        }
      }
    }

    #endregion
    #region Methods

    /**
    * Compiles a schema from an XSD schema and optionally saves the compiled output to a file.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='CompileSchema#string#string']/*" />
    public System.Threading.Tasks.Task CompileSchema(string xsdSchema, string binSchema) {
      // Returns the task of the token overload with CancellationToken.None, so this call can only
      // end by completing or by failing.
      return CompileSchema(xsdSchema, binSchema, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='CompileSchema#string#string']/*" />
    public async System.Threading.Tasks.Task CompileSchema(string xsdSchema, string binSchema, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      // RTKCheck runs inside the async method, so a license failure is stored in the returned Task
      // instead of being thrown by the call itself. It also runs before any semaphore is taken.
      RTKCheck();

      bool acquired = false;
      try {
        // A cancelled WaitAsync throws OperationCanceledException outside the inner try, so the
        // caller receives it unwrapped. obj.n has not been called yet at that point, but finally
        // still passes CancellationToken.None to it.
        if (!disposed) { await CompileSchemaGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        // The token reaches obj.n only after the semaphore is held, so calls waiting on this
        // semaphore do not get to obj.n while another call of this method runs. Calls of other
        // methods, which hold their own semaphores, can.
        obj.n(cancellationToken);
        try {
          // xsdSchema and binSchema go to obj.P unchanged. This obj.P takes two strings and
          // returns a task, so it is a different overload from the one the FileWriteMode getter
          // uses.
          await obj.P(xsdSchema, binSchema).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          // A cancellation nested in the Jqo is rethrown unwrapped by CheckCancelException. Only
          // when none is found does the throw below wrap the Jqo.
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        // Runs on every exit, including a cancelled WaitAsync, so on every path the last token
        // passed to obj.n is CancellationToken.None.
        obj.n(CancellationToken.None);
        // Release happens only while the guard is live. If the component is disposed during the
        // await, release is skipped because the semaphore is already disposed. If WaitAsync is
        // cancelled, nothing was acquired, so release is skipped.
        if(!disposed && acquired) CompileSchemaGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Sets or retrieves a configuration setting.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='Config#string']/*" />
    public System.Threading.Tasks.Task<string> Config(string configurationString) {
      return Config(configurationString, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='Config#string']/*" />
    public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      // These four keys are answered before RTKCheck and before ConfigGuard, so they work without
      // the key check and without waiting behind a running Config call. The comparisons are exact
      // and case-sensitive, so "buildinfo" goes on to obj.U.
      if (configurationString == "NodeID") return alviVia.wB.a();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      // Built from the type, the stored rtk (which may be null) and an empty string. The key that
      // RuntimeLicense derives lazily is not consulted here.
      if (configurationString == "LicenseInfo") return alviVia.M.W(73, typeof(Hl7writer), rtk, "");
      // Example: "  usefipscompliantapi=true" triggers the alviVia.M.N call, because leading white
      // space is trimmed, the prefix test ignores case and '=' sits at a position above 0.
      // "UseFIPSCompliantAPI" alone has no '=' and skips that call. RTKCheck then runs for every
      // string that reaches this point, null included.
      if (configurationString != null && configurationString.TrimStart(System.Array.Empty<char>()).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { alviVia.M.N(rtk);} RTKCheck();
      string retval;

      bool acquired = false;
      try {
        // Waits on ConfigGuard like the other methods, but reaches obj.n through the JY cast, both
        // here and in finally.
        if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        ((JY)obj).n(cancellationToken);
        try {
          // Whatever obj.U returns becomes the result, and a null configurationString reaches it
          // unchanged.
          retval = await obj.U(configurationString).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        ((JY)obj).n(CancellationToken.None);
        if(!disposed && acquired) ConfigGuard.Release();
      }
      // retval is assigned on every path that gets this far, because each failure path throws.
      return retval;
      #pragma warning restore CS0162
    }

    /**
    * Create a functional group footer.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='CreateFunctionalGroupFooter']/*" />
    public System.Threading.Tasks.Task CreateFunctionalGroupFooter() {
      return CreateFunctionalGroupFooter(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='CreateFunctionalGroupFooter']/*" />
    public async System.Threading.Tasks.Task CreateFunctionalGroupFooter(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      // Once the constructor or an earlier call has passed the check, RTKCheck only reads rtk_pass
      // here.
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await CreateFunctionalGroupFooterGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          await obj.wU().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) CreateFunctionalGroupFooterGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Create an interchange footer.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='CreateInterchangeFooter']/*" />
    public System.Threading.Tasks.Task CreateInterchangeFooter() {
      return CreateInterchangeFooter(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='CreateInterchangeFooter']/*" />
    public async System.Threading.Tasks.Task CreateInterchangeFooter(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await CreateInterchangeFooterGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // The interchange, functional-group and transaction footer methods use three separate
          // semaphores, so one call of each can reach obj at once. Any order between them comes
          // only from the caller awaiting each call before starting the next.
          await obj.wx().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) CreateInterchangeFooterGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Create a transaction footer.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='CreateTransactionFooter']/*" />
    public System.Threading.Tasks.Task CreateTransactionFooter() {
      return CreateTransactionFooter(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='CreateTransactionFooter']/*" />
    public async System.Threading.Tasks.Task CreateTransactionFooter(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await CreateTransactionFooterGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          await obj.wj().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) CreateTransactionFooterGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Returns a listing of the schema understood by the component.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='DisplaySchemaInfo']/*" />
    public System.Threading.Tasks.Task<string> DisplaySchemaInfo() {
      return DisplaySchemaInfo(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='DisplaySchemaInfo']/*" />
    public async System.Threading.Tasks.Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();
      string retval;

      bool acquired = false;
      try {
        if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // The string obj.L returns is passed back unchanged. A Jqo from obj.L leaves retval
          // unassigned, but that path always throws, so it never returns.
          retval = await obj.L().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) DisplaySchemaInfoGuard.Release();
      }
      return retval;
      #pragma warning restore CS0162
    }
    /**
    * End an element.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='EndElement']/*" />
    public System.Threading.Tasks.Task EndElement() {
      return EndElement(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='EndElement']/*" />
    public async System.Threading.Tasks.Task EndElement(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await EndElementGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // StartElement and EndElement do not share a semaphore. Only the caller awaiting
          // StartElement before calling EndElement makes the two reach obj in that order.
          await obj.wC().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) EndElementGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * End a segment.
    * 
    * This method terminates the current segment.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='EndSegment']/*" />
    public System.Threading.Tasks.Task EndSegment() {
      return EndSegment(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='EndSegment']/*" />
    public async System.Threading.Tasks.Task EndSegment(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await EndSegmentGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // StartSegment and EndSegment likewise use separate semaphores, so a segment's start,
          // writes and end reach obj in order only if each call is awaited before the next.
          await obj.wO().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) EndSegmentGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Flushes the current output.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='Flush']/*" />
    public System.Threading.Tasks.Task Flush() {
      return Flush(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='Flush']/*" />
    public async System.Threading.Tasks.Task Flush(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await FlushGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // FlushGuard does not exclude the write methods, which hold their own semaphores, so a
          // Flush started while a write is in progress reaches obj alongside it.
          await obj.ww().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) FlushGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Loads a schema from a file.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='LoadSchema#string']/*" />
    public System.Threading.Tasks.Task LoadSchema(string fileName) {
      return LoadSchema(fileName, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='LoadSchema#string']/*" />
    public async System.Threading.Tasks.Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // fileName goes to obj.If as given, with no null or path check in this wrapper.
          await obj.If(fileName).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) LoadSchemaGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Loads a schema from a stream.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='LoadSchemaStream#Stream']/*" />
    public System.Threading.Tasks.Task LoadSchemaStream(Stream schemaStream) {
      return LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='LoadSchemaStream#Stream']/*" />
    public async System.Threading.Tasks.Task LoadSchemaStream(Stream schemaStream, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // The cast to alviVia.JaJ happens inside the inner try, but only a Jqo is caught there.
          // An exception of any other type, from the cast or from obj.IJ, reaches the caller
          // unwrapped.
          await obj.IJ((alviVia.JaJ)schemaStream).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) LoadSchemaStreamGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Repeat the current element.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='RepeatElement']/*" />
    public System.Threading.Tasks.Task RepeatElement() {
      return RepeatElement(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='RepeatElement']/*" />
    public async System.Threading.Tasks.Task RepeatElement(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await RepeatElementGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          await obj.wy().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) RepeatElementGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Resets the component.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='Reset']/*" />
    public System.Threading.Tasks.Task Reset() {
      return Reset(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='Reset']/*" />
    public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // ResetGuard excludes only other Reset calls. A write started on another thread can
          // still reach obj while Reset runs.
          await obj.z().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) ResetGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Sets the output to a custom stream object.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='SetOutputStream#Stream']/*" />
    public System.Threading.Tasks.Task SetOutputStream(Stream outputStream) {
      return SetOutputStream(outputStream, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='SetOutputStream#Stream']/*" />
    public async System.Threading.Tasks.Task SetOutputStream(Stream outputStream, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await SetOutputStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // Uses the same cast as LoadSchemaStream, with the same rule that only a Jqo is wrapped.
          // This wrapper does not dispose outputStream, either on success or on failure.
          await obj.vf((alviVia.JaJ)outputStream).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) SetOutputStreamGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Move to the next component in the segment.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='SkipComponent']/*" />
    public System.Threading.Tasks.Task SkipComponent() {
      return SkipComponent(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='SkipComponent']/*" />
    public async System.Threading.Tasks.Task SkipComponent(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await SkipComponentGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // SkipComponent and WriteComponentString take different semaphores, so the caller's
          // awaits alone decide which reaches obj first.
          await obj.wQ().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) SkipComponentGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Don't include the next element in the segment.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='SkipElement']/*" />
    public System.Threading.Tasks.Task SkipElement() {
      return SkipElement(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='SkipElement']/*" />
    public async System.Threading.Tasks.Task SkipElement(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await SkipElementGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          await obj.wR().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) SkipElementGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Start a new element in the segment.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='StartElement']/*" />
    public System.Threading.Tasks.Task StartElement() {
      return StartElement(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='StartElement']/*" />
    public async System.Threading.Tasks.Task StartElement(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await StartElementGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          await obj.wV().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) StartElementGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Start a functional group header.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='StartFunctionalGroupHeader']/*" />
    public System.Threading.Tasks.Task StartFunctionalGroupHeader() {
      return StartFunctionalGroupHeader(System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='StartFunctionalGroupHeader']/*" />
    public async System.Threading.Tasks.Task StartFunctionalGroupHeader(System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await StartFunctionalGroupHeaderGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // Like the other header and footer calls, this one takes no arguments, and it serializes
          // only against itself through StartFunctionalGroupHeaderGuard.
          await obj.wg().ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) StartFunctionalGroupHeaderGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Start an interchange header.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='StartInterchangeHeader#string']/*" />
    public System.Threading.Tasks.Task StartInterchangeHeader(string version) {
      return StartInterchangeHeader(version, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='StartInterchangeHeader#string']/*" />
    public async System.Threading.Tasks.Task StartInterchangeHeader(string version, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await StartInterchangeHeaderGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // version is passed to obj.vl unchanged, including null; this wrapper does no validation
          // of it.
          await obj.vl(version).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) StartInterchangeHeaderGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Start a new segment.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='StartSegment#string']/*" />
    public System.Threading.Tasks.Task StartSegment(string segmentType) {
      return StartSegment(segmentType, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='StartSegment#string']/*" />
    public async System.Threading.Tasks.Task StartSegment(string segmentType, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await StartSegmentGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // segmentType is passed to obj.vn exactly as given, with no trimming or case change.
          await obj.vn(segmentType).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) StartSegmentGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Start a transaction header.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='StartTransactionHeader#string']/*" />
    public System.Threading.Tasks.Task StartTransactionHeader(string code) {
      return StartTransactionHeader(code, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='StartTransactionHeader#string']/*" />
    public async System.Threading.Tasks.Task StartTransactionHeader(string code, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await StartTransactionHeaderGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // code is forwarded to obj.vO unchanged; only a Jqo raised by obj is converted, as in
          // the other methods.
          await obj.vO(code).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) StartTransactionHeaderGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Writes a string value to the current component in the current element.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='WriteComponentString#string']/*" />
    public System.Threading.Tasks.Task WriteComponentString(string value) {
      return WriteComponentString(value, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='WriteComponentString#string']/*" />
    public async System.Threading.Tasks.Task WriteComponentString(string value, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await WriteComponentStringGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // WriteComponentString and WriteElementString hold different semaphores, so concurrent
          // calls to the two can interleave at obj unless the caller awaits each one.
          await obj.vW(value).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) WriteComponentStringGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Writes a string value to the element in the current segment.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='WriteElementString#string']/*" />
    public System.Threading.Tasks.Task WriteElementString(string value) {
      return WriteElementString(value, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='WriteElementString#string']/*" />
    public async System.Threading.Tasks.Task WriteElementString(string value, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await WriteElementStringGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // value goes to obj.vI as given; a null or empty string is not filtered here.
          await obj.vI(value).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) WriteElementStringGuard.Release();
      }
      #pragma warning restore CS0162
    }
    /**
    * Writes a transaction to the output.
    */
    /// <include file="cs_doc.xml" path="doc/method[@name='WriteTransaction#string']/*" />
    public System.Threading.Tasks.Task WriteTransaction(string value) {
      return WriteTransaction(value, System.Threading.CancellationToken.None);
    }

    /// <include file="cs_doc.xml" path="doc/method[@name='WriteTransaction#string']/*" />
    public async System.Threading.Tasks.Task WriteTransaction(string value, System.Threading.CancellationToken cancellationToken) {
      #pragma warning disable CS0162
      RTKCheck();

      bool acquired = false;
      try {
        if (!disposed) { await WriteTransactionGuard.WaitAsync(cancellationToken).ConfigureAwait(false); acquired = true; }
        obj.n(cancellationToken);
        try {
          // The whole value string is handed to obj.vU in a single call, under
          // WriteTransactionGuard, unchanged.
          await obj.vU(value).ConfigureAwait(false);
        }
        catch (Jqo ex) {
          Jqo jex = ex;
          CheckCancelException(jex);
          throw new IPWorksEDIHl7writerException(jex);
        }
      } finally {
        obj.n(CancellationToken.None);
        if(!disposed && acquired) WriteTransactionGuard.Release();
      }
      #pragma warning restore CS0162
    }
    #endregion
    /// <summary>
    /// Static, so every Hl7writer instance locks and unlocks the LicenseManager context with this
    /// one object. UnlockContext has to receive the same object that LockContext did.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Static and null as declared, so GetHttpContext falls back to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
  }
}
