/*
 * Wraps an HL7 parsing engine held in the private field obj: each property and method forwards to
 * an obj member and rethrows that engine's alviVia.ewr exceptions as IPWorksEDIHl7readerException.
 * The public Fire* methods are the callbacks through which parse results come back, and each turns
 * its arguments into an event-args object and raises the matching On* event. Events run on the
 * calling thread, or are posted through the SynchronizationContext set in InvokeThrough, with the
 * caller blocked until the handler finishes. The constructor handles licensing, and each public
 * method except the early answers in Config calls RTKCheck before forwarding. The fields syncObj,
 * invoker, rtk and rtk_pass are the state these paths share.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography;
namespace nsoftware.IPWorksEDI {
  /// <summary>
  /// Designer component for reading HL7 data, with OnWarning as the event a designer opens by
  /// default. All parsing state lives in obj, so this class holds only license and dispatch state.
  /// </summary>
  [DefaultEvent("OnWarning")]
  [LicenseProviderAttribute(typeof(Hl7readerExtraValues))]
  public class Hl7reader : System.ComponentModel.Component
      , alviVia.Bid, alviVia.BiP {
  #region Static initialization

    /// <summary>
    /// Lock token passed to LicenseManager.LockContext and UnlockContext in the constructor. The
    /// same object must go to both calls, or the unlock is refused.
    /// </summary>
    private static object licenseManagerLock = new object();
    /// <summary>
    /// Returned by GetHttpContext when not null. While it stays null and GetHttpContextBase returns
    /// null, the constructor's second licensing branch is never taken.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Any exception during the lookup becomes null, so the constructor treats a failed lookup the
    /// same as having no context.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Fallback for GetHttpContext when httpCtx is null. As written it always yields null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

  #endregion

    /// <summary>
    /// Engine object behind every property and method. It is created in the constructor with
    /// syncObj and released in MyDispose.
    /// </summary>
    alviVia.BgC obj;
    /// <summary>
    /// Lock object shared with obj at creation and taken by InvokeEvent while a marshalled handler
    /// runs.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Target context for raising events, set through InvokeThrough. Null means handlers run on
    /// whatever thread calls a Fire method.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;

    /// <summary>
    /// Runtime key. Null or empty means none is set. It is filled by the constructor argument, the
    /// RuntimeLicense setter, or lazily by the RuntimeLicense getter.
    /// </summary>
    string rtk;
    /// <summary>
    /// License granted by LicenseManager.Validate in the constructor's last branch. It is kept only
    /// so MyDispose can dispose it.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Each shorter constructor passes null for the container, the key, or both to the full
    /// constructor.
    /// </summary>
    public Hl7reader() : this((System.ComponentModel.IContainer)null, (string)null) {}

    public Hl7reader(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

    public Hl7reader(System.ComponentModel.IContainer container) : this(container, (string)null) {}

    /// <summary>
    /// Set once RTKCheck has completed, so later calls skip the check for this instance.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Creates the engine, applies initial values, then runs one of three licensing paths chosen by
    /// whether a key was passed.
    /// </summary>
    public Hl7reader(System.ComponentModel.IContainer container, string rtk)
     {
      // Adding to the container lets the container dispose this component along with its other
      // members.
      if (container != null) container.Add(this);

      // obj must exist before the setup calls below. An ewr thrown by any of them is swallowed and
      // construction goes on to licensing.
      try {
        syncObj = new object();
        obj = new alviVia.BgC(this, syncObj);
        // w(0) is the same call the BuildDOM setter makes, so BuildDOM starts at value 0.
        obj.u("IPWorksEDI"); obj.E("8797"); obj.w( (int) 0);
        // H, S and M with these arguments are the calls behind the InputData, SchemaFormat and
        // XPath setters, so those start empty or 0.
        obj.H(""); obj.S( (int) 0); obj.M("");
      }
      catch (alviVia.ewr e) {}

      // An explicit key is stored and checked right away, so a rejected key fails in the
      // constructor instead of at the first method call.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null
          && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this temporary swap of CurrentContext
        // across all instances in the process. prevCtx lets the finally block restore the caller's
        // context.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext prevCtx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The alviVia.Jat context is installed and locked so that Validate below runs against
            // it. Validate's result and any exception it throws are discarded.
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // Call Validate to cache the context.
            System.ComponentModel.LicenseManager.Validate(typeof(Hl7reader), this);
          } catch (Exception ex) { // ignore any license exceptions, we just want to cache the context.
          } finally {
            // The context is unlocked before the old one is put back, because CurrentContext
            // cannot be replaced while it is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = prevCtx;
          }
        }
      } else
          lob = System.ComponentModel.LicenseManager.Validate(typeof(Hl7reader), this);
    }

    #region Properties

    /// <summary>
    /// Fixed text shown in the designer. The setter discards its value, so serialized designer
    /// values do not change it.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.IPWorksEDI.AboutHl7readerTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About {
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set { }
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Category("HL7Reader")]
    public string RuntimeLicense {
      // Returns a stored non-empty key as is. Otherwise it asks alviVia.Jai.o for one and caches
      // it in rtk. A failure is swallowed and reported as "" rather than null.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int c = 0;
          // The counter passed by reference is not read afterwards.
          rtk = alviVia.Jai.o(72, typeof(Hl7reader), ref c);
        }
        catch (Exception ex) { }
        return rtk ?? "";
      }
      // Null or empty values are ignored and keep the current key. Only a non-empty value replaces
      // it.
      set {
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        // "-" first passes the check above and is stored, then is turned into null here. The next
        // getter call then derives the key again.
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// Passes rtk to alviVia.Jai.u at most once per instance. A key set through RuntimeLicense
    /// after a check has succeeded is not checked again.
    /// </summary>
    void RTKCheck()
    {
       if (!rtk_pass) {
        alviVia.Jai.u(72, typeof(Hl7reader), rtk);
        // The flag is set only after Jai.u returns, so if that call throws, the next public method
        // call runs the check again.
        rtk_pass = true;
      }

    }

    #endregion

    #region Methods

    /// <summary>
    /// lob is disposed once and then cleared. obj is disposed but not cleared, so a repeated
    /// Dispose calls obj.Dispose again.
    /// </summary>
    void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally block makes base.Dispose run even when releasing lob or obj throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try { MyDispose(); } finally { base.Dispose(disposing); }
    }

    #endregion Methods

    #region Events

    // OnEndFunctionalGroup

    public delegate void OnEndFunctionalGroupHandler(object sender, Hl7readerEndFunctionalGroupEventArgs e);
    /// <summary>
    /// Raised by FireEndFunctionalGroup, which also carries a count.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;

    /// <summary>
    /// Template that every Fire* method follows. Nothing happens with no subscribers. Charset comes
    /// from obj through the ewY cast. Dispatch goes through InvokeEvent only when a different
    /// context is set. A handler that throws "boom" becomes an ewr with code -1 and message "An
    /// unhandled error occurred in the EndFunctionalGroup event handler: boom". That ewr is raised
    /// to OnError and then handed to obj.TT, and is not rethrown to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndFunctionalGroup != null) {
        Hl7readerEndFunctionalGroupEventArgs e = new Hl7readerEndFunctionalGroupEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try {
          // Calling directly when the set context is already current avoids posting to this same
          // context and then waiting on it, which would not return while the waiting thread is the
          // one that must run the post.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEndFunctionalGroup, e);
          else
            OnEndFunctionalGroup(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
            ReportEventError(ee);
            // obj.TT receives the wrapped handler error after OnError has seen it.
            obj.TT(ee);
        }
      }
    }

    /// <summary>
    /// Fires whenever a control segment is read that marks the end of an interchange.
    /// </summary>
    /// <param name="Tag">The tag of the current segment that ended the interchange.</param>
    /// <param name="ControlNumber">The control number of the interchange that ended.</param>
    /// <param name="FullSegment">The full text of the ending segment.</param>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event OnEndInterchangeHandler OnEndInterchange;
    /// <summary>
    /// Handler signature for OnEndInterchange.
    /// </summary>
    public delegate void OnEndInterchangeHandler(object sender, Hl7readerEndInterchangeEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnEndInterchange != null) {
        Hl7readerEndInterchangeEventArgs e = new Hl7readerEndInterchangeEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEndInterchange, e);
          else
            OnEndInterchange(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    /// <summary>
    /// Fires when the end of a loop is detected in a transaction set.
    /// </summary>
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event OnEndLoopHandler OnEndLoop;
    /// <summary>
    /// Handler signature for OnEndLoop. Its args carry only Charset.
    /// </summary>
    public delegate void OnEndLoopHandler(object sender, Hl7readerEndLoopEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop() {
      if (OnEndLoop != null) {
        Hl7readerEndLoopEventArgs e = new Hl7readerEndLoopEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEndLoop, e);
          else
            OnEndLoop(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    // OnEndTransaction

    public delegate void OnEndTransactionHandler(object sender, Hl7readerEndTransactionEventArgs e);
    /// <summary>
    /// Raised by FireEndTransaction with tag, control number, count and full segment text.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event OnEndTransactionHandler OnEndTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndTransaction != null) {
        Hl7readerEndTransactionEventArgs e = new Hl7readerEndTransactionEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEndTransaction, e);
          else
            OnEndTransaction(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    // OnError

    public delegate void OnErrorHandler(object sender, Hl7readerErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        Hl7readerErrorEventArgs e = new Hl7readerErrorEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnError, e);
          else
            OnError(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
            // No ReportEventError here, which keeps a failing OnError handler from re-entering
            // itself.
            obj.TT(ee);
        }
      }
    }

    // OnResolveSchema

    public delegate void OnResolveSchemaHandler(object sender, Hl7readerResolveSchemaEventArgs e);
    /// <summary>
    /// Raised by FireResolveSchema with the transaction code and standard version.
    /// </summary>
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event OnResolveSchemaHandler OnResolveSchema;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion) {
      if (OnResolveSchema != null) {
        Hl7readerResolveSchemaEventArgs e = new Hl7readerResolveSchemaEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._TransactionCode = transactionCode;
        e._StandardVersion = standardVersion;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnResolveSchema, e);
          else
            OnResolveSchema(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    // OnSegment

    public delegate void OnSegmentHandler(object sender, Hl7readerSegmentEventArgs e);
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event OnSegmentHandler OnSegment;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment) {
      if (OnSegment != null) {
        Hl7readerSegmentEventArgs e = new Hl7readerSegmentEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._Name = name;
        e._LoopName = loopName;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnSegment, e);
          else
            OnSegment(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    // OnStartFunctionalGroup

    public delegate void OnStartFunctionalGroupHandler(object sender, Hl7readerStartFunctionalGroupEventArgs e);
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
      if (OnStartFunctionalGroup != null) {
        Hl7readerStartFunctionalGroupEventArgs e = new Hl7readerStartFunctionalGroupEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnStartFunctionalGroup, e);
          else
            OnStartFunctionalGroup(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    /// <summary>
    /// Fires whenever a control segment is read that marks the start of an interchange.
    /// </summary>
    /// <param name="Tag">The tag of the starting segment.</param>
    /// <param name="ControlNumber">The control number of the interchange.</param>
    /// <param name="FullSegment">The full text of the starting segment.</param>
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event OnStartInterchangeHandler OnStartInterchange;
    /// <summary>
    /// Handler signature for OnStartInterchange.
    /// </summary>
    public delegate void OnStartInterchangeHandler(object sender, Hl7readerStartInterchangeEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
      if (OnStartInterchange != null) {
        Hl7readerStartInterchangeEventArgs e = new Hl7readerStartInterchangeEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnStartInterchange, e);
          else
            OnStartInterchange(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    /// <summary>
    /// Fires when the starting of a loop is detected in a transaction set.
    /// </summary>
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event OnStartLoopHandler OnStartLoop;
    /// <summary>
    /// Handler signature for OnStartLoop. Its args carry the loop name.
    /// </summary>
    public delegate void OnStartLoopHandler(object sender, Hl7readerStartLoopEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name) {
      if (OnStartLoop != null) {
        Hl7readerStartLoopEventArgs e = new Hl7readerStartLoopEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Name = name;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnStartLoop, e);
          else
            OnStartLoop(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    // OnStartTransaction

    public delegate void OnStartTransactionHandler(object sender, Hl7readerStartTransactionEventArgs e);
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event OnStartTransactionHandler OnStartTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
      if (OnStartTransaction != null) {
        Hl7readerStartTransactionEventArgs e = new Hl7readerStartTransactionEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Code = code;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnStartTransaction, e);
          else
            OnStartTransaction(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    // OnWarning

    public delegate void OnWarningHandler(object sender, Hl7readerWarningEventArgs e);
    [Description("Fires whenever a validation warning is encountered.")]
    public event OnWarningHandler OnWarning;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
      if (OnWarning != null) {
        Hl7readerWarningEventArgs e = new Hl7readerWarningEventArgs();
        e.Charset = ((alviVia.ewY) obj).H();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._TechnicalErrorCode = technicalErrorCode;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnWarning, e);
          else
            OnWarning(this, e);
        } catch (Exception ex) {
            alviVia.ewr ee = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
            ReportEventError(ee);
            obj.TT(ee);
        }
      }
    }

    /// <summary>
    /// Raises OnError with the ewr's E() as ErrorCode and P() as Description. Unlike the Fire
    /// methods it leaves Charset unset, always runs on the current thread even when InvokeThrough
    /// is set, and has no try block. An OnError handler that throws here therefore leaves the
    /// calling Fire method's catch block before obj.TT runs.
    /// </summary>
    void ReportEventError(alviVia.ewr ce) {
      if (OnError != null) {
        Hl7readerErrorEventArgs e = new Hl7readerErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();
        OnError(this, e);
      }
    }

    /// <summary>
    /// Null, the default, raises events on the parsing thread. Any non-null context makes Fire
    /// methods on other contexts block in InvokeEvent.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return this.invoker; }
      set { this.invoker = value; }
    }

    /// <summary>
    /// Runs a handler on invoker while the calling thread waits. syncObj is held throughout, so two
    /// threads cannot post and wait at the same time.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock (this.syncObj) { // prevent race condition on the private classes
        bool finished = false;
        Exception handlerError = null;
        // DynamicInvoke wraps handler exceptions in TargetInvocationException, so the inner
        // exception is kept to rethrow the handler's own error. Exceptions of other types are not
        // caught inside the callback.
        invoker.Post(new System.Threading.SendOrPostCallback(obj => {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            // Setting the flag in finally means a throwing handler still releases the waiting
            // thread. The exception itself is rethrown after the wait, into the caller's catch
            // block.
            finished = true;
          }
        }), null);
        while (!finished) alviVia.ewz.F(syncObj, 10);
        // Rethrowing on the waiting thread sends the handler's error into the calling Fire
        // method's catch block, as a direct call would.
        if (handlerError != null) throw handlerError;
      }
    }

    #endregion

    #region Configuration Properties

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Reads go through the ewY cast of obj and writes go to obj.Tl. Neither calls RTKCheck.
      get { return ((alviVia.ewY) obj).M(); }
      set { obj.Tl(value); }
    }

    /// <summary>
    /// When True, an internal object model of the EDI document is created.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(Hl7readerBuildDOMs.bdEntireDocument)]
    [Category("HL7Reader")]
    [Description("When True, an internal object model of the EDI document is created.")]
    public Hl7readerBuildDOMs BuildDOM {
      // A C# cast from int to enum never throws, so a value outside Hl7readerBuildDOMs comes back
      // as an unnamed enum value. Like every property here, only ewr is rewrapped and other
      // exceptions pass through unchanged.
      get {
        try {
          return (Hl7readerBuildDOMs) obj.o();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
      // Uses the same call the constructor makes with 0.
      set {
        try {
          obj.w( (int) value);
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The version of the EDI specification.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Description("The version of the EDI specification.")]
    [Category("HL7Reader")]
    [ReadOnly(true)]
    public string EDIStandardVersion {
      // Read-only. The value comes from obj.L().
      get {
        try {
          return obj.L();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// Extra data that has not been parsed by the component.
    /// </summary>
    [ReadOnly(true)]
    [Description("Extra data that has not been parsed by the component.")]
    [DefaultValue("")]
    [Category("HL7Reader")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ExtraData {
      // Read-only. It returns whatever obj.t() holds.
      get {
        try {
          return obj.t();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The data to parse.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("HL7Reader")]
    [Description("The data to parse.")]
    public string InputData {
      // The getter reads obj.M() while the setter writes obj.H(value). These are different engine
      // members from XPath's M(value) setter.
      get {
        try {
          return obj.M();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
      set {
        try {
          obj.H(value);
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The file to parse.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("The file to parse.")]
    [DefaultValue("")]
    public string InputFile {
      get {
        try {
          return obj.V();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
      // Passes the name to obj.o(value). The getter reads it back from obj.V().
      set {
        try {
          obj.o(value);
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// Current offset of the document being parsed.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("Current offset of the document being parsed.")]
    [DefaultValue(0L)]
    public long Offset {
      // Returned as a long from obj.a().
      get {
        try {
          return obj.a();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The format of the schema file.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(Hl7readerSchemaFormats.schemaAutomatic)]
    [Category("HL7Reader")]
    [Description("The format of the schema file.")]
    public Hl7readerSchemaFormats SchemaFormat {
      // Reads through obj.H() with no argument, an overload different from the H(string) used for
      // InputData. The value is cast without range checks.
      get {
        try {
          return (Hl7readerSchemaFormats) obj.H();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
      set {
        try {
          obj.S( (int) value);
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// Number of child elements of the current segment.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("Number of child elements of the current segment.")]
    [DefaultValue(0)]
    public int XChildren {
      // Read-only count taken from obj.uJ().
      get {
        try {
          return obj.uJ();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// Collection of elements in the current EDI segment.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("HL7Reader")]
    [Description("Collection of elements in the current EDI segment.")]
    public EDIElementList XElements {
      // Each read builds a new EDIElementList around obj.uY(), so two reads return distinct
      // wrapper objects.
      get {
        try {
          return new EDIElementList(obj.uY(), true);
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// Provides a way to point to a specific segment in the document.
    /// </summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("HL7Reader")]
    [Description("Provides a way to point to a specific segment in the document.")]
    public string XPath {
      // The getter reads obj.uQ(). The setter passes the path to obj.M(value), which the
      // constructor also calls with "".
      get {
        try {
          return obj.uQ();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
      set {
        try {
          obj.M(value);
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The name of the current segment.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("The name of the current segment.")]
    [DefaultValue("")]
    public string XSegment {
      // Read-only. The value comes from obj.uW().
      get {
        try {
          return obj.uW();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The number of the current segment.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("The number of the current segment.")]
    [DefaultValue(0)]
    public int XSegmentNumber {
      // Read-only. The value comes from obj.uu().
      get {
        try {
          return obj.uu();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// Indicates the current segment type.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("Indicates the current segment type.")]
    [DefaultValue(Hl7readerXSegmentTypes.stNone)]
    public Hl7readerXSegmentTypes XSegmentType {
      // The engine's integer is cast unchecked to Hl7readerXSegmentTypes.
      get {
        try {
          return (Hl7readerXSegmentTypes) obj.uf();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The tag of the current segment.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("The tag of the current segment.")]
    [DefaultValue("")]
    public string XTag {
      // Read-only. The value comes from obj.uG().
      get {
        try {
          return obj.uG();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    /// <summary>
    /// The transaction code of the current segment.
    /// </summary>
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("HL7Reader")]
    [Description("The transaction code of the current segment.")]
    [DefaultValue("")]
    public string XTransactionCode {
      // Read-only. The value comes from obj.n().
      get {
        try {
          return obj.n();
        }
        catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Compiles the specified XSD schema to its binary format.
    /// </summary>
    public void CompileSchema(string xsdSchema, string binSchema)
    {
      // RTKCheck runs before the engine call, so a license failure surfaces before any schema work
      // starts.
      RTKCheck();
      try {
        obj.n(xsdSchema, binSchema);
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Processes a configuration string.
    /// </summary>
    public string Config(string configurationString)
    {
      // Four exact, case-sensitive keys are answered here before RTKCheck and without calling obj.
      // For example, "BuildInfo" returns "22.0.8797", while "buildinfo" falls through to obj.TO.
      if (configurationString == "NodeID") return alviVia.BhC.F();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return alviVia.Jai.E(72, typeof(Hl7reader), rtk, "");
      // Matches a setting only after leading spaces are trimmed, ignoring case, and only when an
      // '=' follows. "  usefipscompliantapi=true" matches, but "UseFIPSCompliantAPI" alone does
      // not. A matching string is still passed on to obj.TO below.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)
          && configurationString.IndexOf('=') > 0) {
        alviVia.Jai.E(rtk);
      }
      // A null string skips every check above, since each comparison with null is false, and
      // reaches obj.TO.
      RTKCheck();
      try {
        return obj.TO(configurationString);
      }
      catch(alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Displays schema information.
    /// </summary>
    public string DisplaySchemaInfo()
    {
      // Returns obj.JM() as is, after the license check.
      RTKCheck();
      try {
        return obj.JM();
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Returns an indented representation of the internal DOM.
    /// </summary>
    public string DisplayXMLInfo()
    {
      // Returns obj.uI() as is, after the license check.
      RTKCheck();
      try {
        return obj.uI();
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Processes and clears the data remaining in the buffer.
    /// </summary>
    public void Flush()
    {
      // Forwards to obj.uD() with no arguments.
      RTKCheck();
      try {
        obj.uD();
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Generates the acknowledgment for the last segment read.
    /// </summary>
    public string GenerateAck()
    {
      // The returned text comes straight from obj.ur().
      RTKCheck();
      try {
        return obj.ur();
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Checks if the current segment has an element that matches the specified XPath.
    /// </summary>
    public bool HasXPath(string XPath)
    {
      // Forwards the path to obj.q and returns its result. Only ewr is rewrapped.
      RTKCheck();
      try {
        return obj.q(XPath);
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Loads an XSD schema file.
    /// </summary>
    public void LoadSchema(string fileName)
    {
      // The file name is passed to obj.xe unchanged.
      RTKCheck();
      try {
        obj.xe(fileName);
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Loads an XSD schema from an input stream.
    /// </summary>
    public void LoadSchemaStream(System.IO.Stream schemaStream)
    {
      RTKCheck();
      try {
        // The cast to alviVia.BSi is inside the try block, but only ewr is rewrapped, so any other
        // exception from the cast or the call propagates unchanged.
        obj.xl((alviVia.BSi) schemaStream);
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Parses the input document.
    /// </summary>
    public void Parse() {
      RTKCheck();
      try {
        // The parse itself runs in obj.uK. The Fire* methods above are what report its progress,
        // synchronously within this call or through InvokeThrough.
        obj.uK();
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Resets the parser while maintaining the document's DOM.
    /// </summary>
    public void Reset()
    {
      RTKCheck();
      try {
        // Forwards to obj.uo().
        obj.uo();
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Specifies an input stream to be used as input data.
    /// </summary>
    public void SetInputStream(System.IO.Stream inputStream)
    {
      RTKCheck();
      try {
        // Same cast and error handling as LoadSchemaStream, but the stream goes to obj.B as input
        // data.
        obj.B((alviVia.BSi) inputStream);
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    /// <summary>
    /// Checks if an element matching to the specified XPath exists.
    /// </summary>
    public bool TryXPath(string xpath)
    {
      RTKCheck();
      try {
        // Forwards to obj.k, a different engine member from the obj.q used by HasXPath.
        return obj.k(xpath);
      }
      catch (alviVia.ewr ex) { throw new IPWorksEDIHl7readerException(ex); }
    }

    #endregion
  }
}
