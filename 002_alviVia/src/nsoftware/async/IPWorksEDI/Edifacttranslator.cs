#region Usings

using System;
using System.ComponentModel;
using System.Threading;
using System.Security.Permissions;
using System.IO;
using System.Threading.Tasks;
using alviVia;

using System.ComponentModel.Design;
#endregion

namespace nsoftware.@async.IPWorksEDI {
  
  /// <summary>
  /// The Edifacttranslator:Edifacttranslator class is used for translating EDIFACT data into XML or JSON documents, and vice versa.
  /// </summary>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(EdifacttranslatorExtraValues))]
  public class Edifacttranslator:System.ComponentModel.Component, JdY, Jdv {
    
    #region Constructors and Destructors
    
    public Edifacttranslator() : this(null, null) { }
    
    public Edifacttranslator(string rtk) : this(null, rtk) { }

    public Edifacttranslator(IContainer container) : this(container, null) { }
    
    /// <summary>
    /// Every other constructor delegates here, so container registration, engine setup and license
    /// validation always run once per instance.
    /// </summary>
    public Edifacttranslator(IContainer container, string rtk) {
      // Add to the container, initialize, and handle licensing
      if (container != null) container.Add(this);
      // Engine defaults are applied here; a Jqo thrown during setup is swallowed so that
      // construction still reaches license validation.
      try {
        syncObj = new object();
        obj = new JeK(this, syncObj);
        obj.E("IPWorksEDI");
        obj.C("8797");
        // Matches the documented default of false for Overwrite.
        obj.aW(false);
        // Sets SchemaFormat to its first value, which the docs list as Automatic.
        obj.Y(0);
        // Matches the documented default of false for UseSchemaName.
        obj.aT(false);
      } catch (Jqo) {
      }
      // When this check passes no key is needed and RTKCheck becomes a no-op for the life of the
      // instance.
      if (JY.F()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this swap of the process-wide license
        // context with other instances doing the same.
        lock(typeof(LicenseManager)) {
          LicenseContext oldCtx = LicenseManager.CurrentContext;
          try {
            // set the license manager's current context to our own context
            LicenseManager.CurrentContext = new alviVia.e();
            // lock the license context to prevent the CLR from overriding our 
            // context
            LicenseManager.LockContext(licenseManagerLock);
            // The result is discarded and failures are swallowed in this branch, so lob stays null
            // here.
            LicenseManager.Validate(typeof(Edifacttranslator), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldCtx;
          }
        }
      }
      else {
        // The returned license is kept in lob and released in MyDispose.
        lob = LicenseManager.Validate(typeof(Edifacttranslator), this);
      }
    }

    #endregion
    
    #region Member Fields
    /// <summary>
    /// Static so that the same key unlocks the context that any instance locked.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
        bool disposed = false;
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

        /// <summary>
        /// Always null in this code, so GetHttpContext returns null and the hosted-context branch
        /// of the constructor is never taken.
        /// </summary>
        static object httpCtx = null;
        static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }
        static object GetHttpContextBase() {    return null; }

        #endregion // Member Fields

        #region Dispose and Other Standard Methods
    /// <summary>
    /// Runs on every Dispose call, guarded by null checks on lob; obj is disposed again on repeat
    /// calls since it is not cleared.
    /// </summary>
    void MyDispose()
    {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      try {
        MyDispose();
                // The flag makes semaphore disposal happen only once even if Dispose is called
                // repeatedly.
                if (!disposed)
                {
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
        // Runs even if releasing the engine or a guard throws, so component cleanup in the base
        // class is not skipped.
        base.Dispose(disposing);
      }
    }

        void CheckCancelException(Exception e)
        {
            // Walks the whole InnerException chain so a cancellation wrapped by the engine is
            // rethrown as the cancellation itself rather than being converted into a component
            // exception.
            for (; e != null; e = e.InnerException)
            {
                if (e is System.Threading.Tasks.TaskCanceledException)
                {
                    // Rethrowing with throw e resets the stack trace of that inner exception.
                    throw e;
                }
            }
        }
    #endregion // Dispose and Other Standard Methods
    
    #region Public Events
    
    /// <summary>
    /// Fires whenever a control segment is read that marks the end of an interchange.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<EdifacttranslatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

    /// <summary>
    /// Public only so the engine can raise the event through the interface; hidden from editors
    /// because callers are not meant to invoke it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {  
      if (OnEndFunctionalGroup != null) {
        EdifacttranslatorEndFunctionalGroupEventArgs e = new EdifacttranslatorEndFunctionalGroupEventArgs();
      // Charset comes from the engine at the time the event fires, so handlers see the current
      // encoding setting.
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try {
          // Handlers run on the InvokeThrough context only when the raising thread is not already
          // on it; otherwise they run inline, which keeps InvokeEvent from waiting on its own
          // thread.
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndFunctionalGroup, e);
          } else {
            OnEndFunctionalGroup(this, e);
          }
        } catch (Exception ex) {
          // A handler exception is wrapped with code -1 and passed back to the engine instead of
          // escaping into the parse loop, so a faulty handler does not tear down the read in
          // progress.
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a control segment is read that marks the end of an interchange.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event EventHandler<EdifacttranslatorEndInterchangeEventArgs> OnEndInterchange;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {  
      if (OnEndInterchange != null) {
        EdifacttranslatorEndInterchangeEventArgs e = new EdifacttranslatorEndInterchangeEventArgs();
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndInterchange, e);
          } else {
            OnEndInterchange(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires when the end of a loop is detected in a transaction set.
    /// </summary>
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event EventHandler<EdifacttranslatorEndLoopEventArgs> OnEndLoop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop() {  
      if (OnEndLoop != null) {
        EdifacttranslatorEndLoopEventArgs e = new EdifacttranslatorEndLoopEventArgs();
      e.Charset = ((JY)obj).j();
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndLoop, e);
          } else {
            OnEndLoop(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a control segment is read that marks the end of a transaction.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event EventHandler<EdifacttranslatorEndTransactionEventArgs> OnEndTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {  
      if (OnEndTransaction != null) {
        EdifacttranslatorEndTransactionEventArgs e = new EdifacttranslatorEndTransactionEventArgs();
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndTransaction, e);
          } else {
            OnEndTransaction(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event EventHandler<EdifacttranslatorErrorEventArgs> OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {  
      if (OnError != null) {
        EdifacttranslatorErrorEventArgs e = new EdifacttranslatorErrorEventArgs();
      e.Charset = ((JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else {
            OnError(this, e);
          }
        } catch (Exception ex) {
          // Unlike the other events, an Error handler failure is not reported through
          // ReportEventError, since that would raise OnError again and could recurse.
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a new transaction set is encountered and no schema is found for it.
    /// </summary>
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event EventHandler<EdifacttranslatorResolveSchemaEventArgs> OnResolveSchema;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion) {  
      if (OnResolveSchema != null) {
        EdifacttranslatorResolveSchemaEventArgs e = new EdifacttranslatorResolveSchemaEventArgs();
      e.Charset = ((JY)obj).j();
        e._TransactionCode = transactionCode;
        e._StandardVersion = standardVersion;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnResolveSchema, e);
          } else {
            OnResolveSchema(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a data segment in a transaction set is read.
    /// </summary>
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event EventHandler<EdifacttranslatorSegmentEventArgs> OnSegment;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment) {  
      if (OnSegment != null) {
        EdifacttranslatorSegmentEventArgs e = new EdifacttranslatorSegmentEventArgs();
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._Name = name;
        e._LoopName = loopName;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSegment, e);
          } else {
            OnSegment(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a control segment is read that marks the start of a functional group.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event EventHandler<EdifacttranslatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {  
      if (OnStartFunctionalGroup != null) {
        EdifacttranslatorStartFunctionalGroupEventArgs e = new EdifacttranslatorStartFunctionalGroupEventArgs();
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartFunctionalGroup, e);
          } else {
            OnStartFunctionalGroup(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a control segment is read that marks the start of an interchange.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event EventHandler<EdifacttranslatorStartInterchangeEventArgs> OnStartInterchange;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {  
      if (OnStartInterchange != null) {
        EdifacttranslatorStartInterchangeEventArgs e = new EdifacttranslatorStartInterchangeEventArgs();
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartInterchange, e);
          } else {
            OnStartInterchange(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires when the starting of a loop is detected in a transaction set.
    /// </summary>
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event EventHandler<EdifacttranslatorStartLoopEventArgs> OnStartLoop;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name) {  
      if (OnStartLoop != null) {
        EdifacttranslatorStartLoopEventArgs e = new EdifacttranslatorStartLoopEventArgs();
      e.Charset = ((JY)obj).j();
        e._Name = name;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartLoop, e);
          } else {
            OnStartLoop(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a control segment is read that marks the start of a transaction.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event EventHandler<EdifacttranslatorStartTransactionEventArgs> OnStartTransaction;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {  
      if (OnStartTransaction != null) {
        EdifacttranslatorStartTransactionEventArgs e = new EdifacttranslatorStartTransactionEventArgs();
      e.Charset = ((JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Code = code;
        e._FullSegment = fullSegment;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartTransaction, e);
          } else {
            OnStartTransaction(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  
    
    /// <summary>
    /// Fires whenever a validation warning is encountered.
    /// </summary>
    [Description("Fires whenever a validation warning is encountered.")]
    public event EventHandler<EdifacttranslatorWarningEventArgs> OnWarning;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {  
      if (OnWarning != null) {
        EdifacttranslatorWarningEventArgs e = new EdifacttranslatorWarningEventArgs();
      e.Charset = ((JY)obj).j();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._TechnicalErrorCode = technicalErrorCode;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnWarning, e);
          } else {
            OnWarning(this, e);
          }
        } catch (Exception ex) {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }  

    /// <summary>
    /// Calls OnError directly on the current thread, bypassing InvokeThrough, and sets no Charset
    /// on the arguments.
    /// </summary>
    void ReportEventError(Jqo ce) {
      if (OnError != null) {
        EdifacttranslatorErrorEventArgs eh = new EdifacttranslatorErrorEventArgs ();
        eh._ErrorCode = ce.n();
        eh._Description = ce.S();
        OnError(this, eh);
      }
    }
    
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
    /// Holds syncObj for the whole round trip, so only one marshalled event is in flight at a time.
    /// </summary>
    void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        // The callback runs on the target context, so completion is signalled through a flag
        // rather than a return value; the Post call itself does not wait.
        invoker.Post(delegate(object state)
        {
          try {
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            finished = true;
          }
        }, null);
        // Blocks the raising thread until the handler has run, polling every 10 milliseconds under
        // syncObj, so event order and handler side effects stay in step with translation. If the
        // target context is the blocked thread itself, this loop never ends; the Current check in
        // each Fire method avoids that case.
        while (!finished)
          Jq.I(syncObj, 10);
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Reads and writes go to the engine, so the lock object is whatever the engine holds, not
      // the local syncObj.
      get {
        return ((JY)obj).k();
      }
      set {
        obj.T(value);
      }
    }
    #endregion

    #region Runtime License
    [Category("EDIFACTTranslator")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Browsable(false)]
    public string RuntimeLicense {
      get {
        // A key already set is returned as is; otherwise one is derived and cached in rtk for
        // later reads.
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int lp_nTargetSize = 0;
          rtk = M.G(65, typeof(Edifacttranslator), ref lp_nTargetSize);
        }
        catch(Exception) {
        }
        // Derivation failures are swallowed, so the getter returns an empty string rather than
        // throwing.
        if (rtk == null) return "";
        else return rtk;
      }
      set {
        // Null or empty values are ignored and leave the current key; the single dash clears it so
        // the next get derives a key again.
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }
         
   /// <summary>
   /// Validation runs at most once; after success every public method skips it.
   /// </summary>
   void RTKCheck()
   {
    if (!rtk_pass) {
      M.k(65, typeof(Edifacttranslator), rtk);
      rtk_pass = true;
    }
   }

   private bool rtk_pass = false;
    #endregion
    
    #region Property  Implementations

    private object syncObj;
    private string rtk;
    private License lob;
    private SynchronizationContext invoker;
    
    #region About Property  Implementation
    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor("nsoftware.async.IPWorksEDI.AboutEdifacttranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    public string About {
      get {    
        return "IPWorks EDI 2022 [Build 8797]";
      }
      // The setter ignores the value so designer serialization can assign it without effect.
      set {}
    }
    #endregion
   #region InputData Property  Implementation
    /// <summary>
    /// The data to translate.
    /// </summary>
    /// 
    /// <remarks>
    /// If both InputData and <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.InputFile">InputFile</see> are set, InputFile takes precedence.
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The data to translate.")]
    [Browsable(false)]
    [DefaultValue("")]
    public string InputData {
      get {
        try {
          return obj.B();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.M(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region InputFile Property  Implementation
    /// <summary>
    /// The file to translate.
    /// </summary>
    /// 
    /// <remarks>
    /// If both <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.InputData">InputData</see> and InputFile are set, InputFile takes precedence.
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The file to translate.")]
    [Browsable(false)]
    [DefaultValue("")]
    public string InputFile {
      get {
        try {
          return obj.V();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region InputFormat Property  Implementation
    /// <summary>
    /// The format of the input data.
    /// </summary>
    /// 
    /// <remarks>
    /// Use this property to specify the format of the input data.
    /// 
    /// The available options are as follows:
    /// 
    /// <ul>
    /// 	<li>X12: Input data will be in X12 format.</li>
    /// 	<li>XML: Input data will be in XML format.</li>
    /// 	<li>EDIFACT (default): Input data will be in EDIFACT format.</li>
    /// 	<li>JSON: Input data will be in JSON format.</li>
    /// 	<li>Custom: Input data will be in custom format.</li>
    /// </ul>
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The format of the input data.")]
    [Browsable(false)]
    [DefaultValue(EdifacttranslatorInputFormats.eifEDIFACT)]
    public EdifacttranslatorInputFormats InputFormat {
      get {
        try {
          return (EdifacttranslatorInputFormats)obj.a();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.B((Int32)value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region OutputData Property  Implementation
    /// <summary>
    /// The translated data.
    /// </summary>
    /// 
    /// <remarks>
    /// This property contains the data that has been translated.
    /// 
    /// This property will not be set if <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.OutputFile">OutputFile</see> is set.
    /// 
    /// Note: Translation must first be performed by calling the Translate method.
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The translated data.")]
    [Browsable(false)]
    [DefaultValue("")]
    public string OutputData {
      get {
        try {
          return obj.F();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.S(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region OutputFile Property  Implementation
    /// <summary>
    /// The file to which the translated data will be written.
    /// </summary>
    /// 
    /// <remarks>
    /// When specifed, Translate will write the translated doc to the file specified. This property is useful when translating EDI to other formats.
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The file to which the translated data will be written.")]
    [Browsable(false)]
    [DefaultValue("")]
    public string OutputFile {
      get {
        try {
          return obj.H();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.k(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region OutputFormat Property  Implementation
    /// <summary>
    /// The format of the output data.
    /// </summary>
    /// 
    /// <remarks>
    /// Use this property to specify the format of the output data. For example, an XML input document will be used to generate an EDI output file if this property is set to eofEDIFACT.
    /// 
    /// The available options are as follows:
    /// 
    /// <ul>
    /// 	<li>XML (default): The output data will be in XML format.</li>
    /// 	<li>EDIFACT: The output data will be in EDIFACT format.</li>
    /// 	<li>X12: The output data will be in X12 format.</li>
    /// 	<li>JSON: The output data will be in JSON format.</li>
    /// 	<li>Custom: The output data will be in custom format.</li>
    /// </ul>
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The format of the output data.")]
    [Browsable(false)]
    [DefaultValue(EdifacttranslatorOutputFormats.eofXML)]
    public EdifacttranslatorOutputFormats OutputFormat {
      get {
        try {
          return (EdifacttranslatorOutputFormats)obj.k();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.aM((Int32)value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region Overwrite Property  Implementation
    /// <summary>
    /// Whether to overwrite the file.
    /// </summary>
    /// 
    /// <remarks>This property specifies whether the output file will be overwritten (if it exists).</remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 
    [Category("EDIFACTTranslator")]
    [Description("Whether to overwrite the file.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool Overwrite {
      get {
        try {
          return obj.z();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.aW(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region RenamingRule Property  Implementation
    /// <summary>
    /// The rule defining how EDI elements are renamed when translating to XML or JSON.
    /// </summary>
    /// 
    /// <remarks>EDI elements can be renamed to a more user-friendly name when translating to XML or JSON using this property. An example renaming rule may look like:
    /// 
    /// ST ST_Information
    /// ST.01 TransactionCode
    /// ST.02 ControlNumber
    /// ST.01.01 GroupVersion
    /// 
    /// 	</remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
    [Browsable(false)]
    [DefaultValue("")]
    public string RenamingRule {
      get {
        try {
          return obj.u();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.aN(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region RenamingRuleCount Property  Implementation
    /// <summary>
    /// The number of renaming rules.
    /// </summary>
    /// 
    /// <remarks>
    /// Use this property to get the number of renaming rules defined. 
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The number of renaming rules.")]
    [Browsable(false)]
    [DefaultValue(0)]
    [ReadOnly(true)]
    public int RenamingRuleCount {
      get {
        try {
          return obj.w();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region RenamingRuleIndex Property  Implementation
    /// <summary>
    /// The index of the current renaming rule.
    /// </summary>
    /// 
    /// <remarks>
    /// Use these properties to iterate through the renaming rules. See the <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.RenamingRule">RenamingRule</see> property for more details.
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("The index of the current renaming rule.")]
    [Browsable(false)]
    [DefaultValue(-1)]
    public int RenamingRuleIndex {
      get {
        try {
          return obj.j();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.aa(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region SchemaFormat Property  Implementation
    /// <summary>
    /// The format of the schema file.
    /// </summary>
    /// 
    /// <remarks>
    /// Schema files are files that DEFINE the format of EDI documents. Schema files are custom-built for each EDI standard.
    /// 
    /// Here are the available options:
    /// 
    /// <ul>
    /// 	<li>Automatic (default): Automatically detect the schema format and standard version from the input file.</li>
    /// 	<li>X12: Use an X.12 schema to translate data.</li>
    /// 	<li>EDIFACT: Use an EDIFACT schema to translate data.</li>
    /// 	<li>XML: Use an XML schema to translate data.</li>
    /// 	<li>JSON: Use a JSON schema to translate data.</li>
    /// 	<li>IPWorksEDI: Use an IPWorksEDI schema to translate data.</li>
    /// 	<li>Custom: Use a custom schema to translate data.</li>
    /// </ul>
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 
    [Category("EDIFACTTranslator")]
    [Description("The format of the schema file.")]
    [Browsable(true)]
    [DefaultValue(EdifacttranslatorSchemaFormats.schemaAutomatic)]
    public EdifacttranslatorSchemaFormats SchemaFormat {
      get {
        try {
          // Read through the Jed view of the engine, while the setter goes through JeK directly.
          return (EdifacttranslatorSchemaFormats)((Jed)obj).j();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.Y((Int32)value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region Suffix Property  Implementation
    /// <summary>
    /// What to append after each segment delimiter.
    /// </summary>
    /// 
    /// <remarks>
    /// This is a formatting option. Use this property to specify what to append after each segment delimiter in the output. By default, CRLF is appended after each segment delimiter.
    /// 
    /// The available options are:
    /// 
    /// <ul>
    /// 	<li>None: No suffix should be added.</li>
    /// 	<li>CR: A carriage return suffix should be added.</li>
    /// 	<li>LF: A line feed suffix should be added.</li>
    /// 	<li>CRLF: A carriage return + line feed suffix should be added.</li>
    /// </ul>
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
    [Category("EDIFACTTranslator")]
    [Description("What to append after each segment delimiter.")]
    [Browsable(false)]
    [DefaultValue(EdifacttranslatorSuffixes.suffixCRLF)]
    public EdifacttranslatorSuffixes Suffix {
      get {
        try {
          return (EdifacttranslatorSuffixes)obj.ii();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.ax((Int32)value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #region UseSchemaName Property  Implementation
    /// <summary>
    /// Whether the output XML uses element names based on name defined in the schema.
    /// </summary>
    /// 
    /// <remarks>
    /// When set to true, this parameter causes the output XML or JSON to use element names (tags) based on the name defined in the schema.
    /// </remarks>
    ///
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 
    [Category("EDIFACTTranslator")]
    [Description("Whether the output XML uses element names based on name defined in the schema.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool UseSchemaName {
      get {
        try {
          return obj.it();
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
      set {
        try {
          obj.aT(value);
        }
        catch(Jqo ex) {
          throw new IPWorksEDIEdifacttranslatorException(ex);
        }
      }
    }

    #endregion
    
    #endregion
    
    #region Methods
    
    /// <summary>
    /// Adds a renaming rule.
    /// </summary>
    /// 
    /// <remarks>
    /// This method adds a renaming rule in the form of "EL NewName". Example:
    /// 
    /// ST ST_Information
    /// 
    /// Where "ST" is the EDI element, and "ST_Information" is the new name for ST elements. Use the <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.RenamingRule">RenamingRule</see> property to specify an entire set of rules.
    /// 	</remarks>
    ///
    public Task AddRenamingRule(string rule) {
      return AddRenamingRule(rule, CancellationToken.None);
    }

    public async Task AddRenamingRule(string rule, CancellationToken cancellationToken) {
      RTKCheck();
      // Once disposed, the guard is neither awaited nor released, because the semaphores have been
      // disposed; calls after Dispose then run without mutual exclusion.
      if (!disposed) await AddRenamingRuleGuard.WaitAsync(cancellationToken);
      // Each method has its own guard, so calls to the same method are serialized, but different
      // methods can still run concurrently on the shared engine.
      try {
        obj.n(cancellationToken);
        await obj.ak(rule);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        // Release must mirror the conditional wait above; the disposed check is read again here,
        // so a Dispose during the call skips the release of a semaphore that is already disposed.
        if (!disposed) AddRenamingRuleGuard.Release();
      }
    }
    /// <summary>
    /// Sets or retrieves a configuration setting.
    /// </summary>
    public Task<string> Config(string configurationString) {
      return Config(configurationString, CancellationToken.None);
    }

    public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
      // These reserved names are answered before the license check and the guard, so they work
      // even when the runtime license is invalid and never reach the engine.
      if(configurationString == "NodeID") {
        string t;
        t = alviVia.wB.a();
        return t;
      }
      if(configurationString == "BuildInfo") {
        string t;
        t = "22.0.8797";
        return t;
      }
      if(configurationString == "MajorVersion") {
        string t;
        t = "22";
        return t;
      }
      if(configurationString == "LicenseInfo") {
        string t;
        t = M.W(65, typeof(Edifacttranslator), rtk, "");
        return t;
      }
      if (configurationString != null) {
        var s = configurationString.TrimStart();
        // The option is only acted on when an equals sign follows the name, that is, when the
        // setting is being assigned rather than queried; the leading whitespace is trimmed only
        // for the name test.
        if (s.StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
          M.N(rtk);
      }
      // The license is checked only after the reserved queries above, so those stay available
      // without it.
      RTKCheck();
      if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
      try {
        ((JY)obj).n(cancellationToken);
        string _retVal = await obj.U(configurationString);
        return _retVal;
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        ((JY)obj).n(CancellationToken.None);
        if (!disposed) ConfigGuard.Release();
      }
    }

    /// <summary>
    /// Returns a string containing the schema info.
    /// </summary>
    public Task<string> DisplaySchemaInfo() {
      return DisplaySchemaInfo(CancellationToken.None);
    }

    public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        return await obj.L();
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) DisplaySchemaInfoGuard.Release();
      }
    }

    /// <summary>
    /// Export the custom schema in XML format.
    /// </summary>
    public Task ExportXMLSchema(string schemaFile) {
      return ExportXMLSchema(schemaFile, CancellationToken.None);
    }

    public async Task ExportXMLSchema(string schemaFile, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await ExportXMLSchemaGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.ap(schemaFile);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) ExportXMLSchemaGuard.Release();
      }
    }
    /// <summary>
    /// Generates an acknowledgment for the input EDI transactions.
    /// </summary>
    /// 
    /// <remarks>
    /// This method is used to generate an acknowledgment of the input transactions. The output is returned as a single string.
    /// </remarks>
    ///
    public Task<string> GenerateAck() {
      return GenerateAck(CancellationToken.None);
    }

    public async Task<string> GenerateAck(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await GenerateAckGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        return await obj.iF();
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) GenerateAckGuard.Release();
      }
    }
    /// <summary>
    /// Load renaming rules from a file.
    /// </summary>
    /// 
    /// <remarks>
    /// The format of the file must be of the form specified in the documentation for the <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.RenamingRule">RenamingRule</see> property.
    /// 	</remarks>
    ///
    public Task LoadRenamingRules(string ruleFile) {
      return LoadRenamingRules(ruleFile, CancellationToken.None);
    }

    public async Task LoadRenamingRules(string ruleFile, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await LoadRenamingRulesGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.ar(ruleFile);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) LoadRenamingRulesGuard.Release();
      }
    }

    /// <summary>
    /// Load a custom schema from a file.
    /// </summary>
    public Task LoadSchema(string fileName) {
      return LoadSchema(fileName, CancellationToken.None);
    }

    public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await LoadSchemaGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.If(fileName);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) LoadSchemaGuard.Release();
      }
    }

    /// <summary>
    /// Load a custom schema from a stream.
    /// </summary>
    public Task LoadSchemaStream(Stream schemaStream) {
      return LoadSchemaStream(schemaStream, CancellationToken.None);
    }

    public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // The cast to JaJ fails for streams that are not of that type, and the failure is not a
        // Jqo, so it escapes without being wrapped.
        await obj.IJ((alviVia.JaJ)schemaStream);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) LoadSchemaStreamGuard.Release();
      }
    }
    /// <summary>
    /// Reset the class's properties to their default values.
    /// </summary>
    public Task Reset() {
      return Reset(CancellationToken.None);
    }

    public async Task Reset(CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.ym();
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) ResetGuard.Release();
      }
    }

    /// <summary>
    /// Saves renaming rules to a file.
    /// </summary>
    public Task SaveRenamingRules(string ruleFile) {
      return SaveRenamingRules(ruleFile, CancellationToken.None);
    }

    public async Task SaveRenamingRules(string ruleFile, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await SaveRenamingRulesGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.aJ(ruleFile);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) SaveRenamingRulesGuard.Release();
      }
    }
    /// <summary>
    /// Sets the stream from which the data to translate is read.
    /// </summary>
    public Task SetInputStream(Stream inputStream) {
      return SetInputStream(inputStream, CancellationToken.None);
    }

    public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await SetInputStreamGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // Same cast rule as for the schema stream; the component keeps using the stream until
        // translation, so it must stay open.
        await obj.ag((alviVia.JaJ)inputStream);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) SetInputStreamGuard.Release();
      }
    }

    /// <summary>
    /// Sets the stream to which the data is written.
    /// </summary>
    /// 
    /// <remarks>
    /// If this parameter is set to a valid stream, the component will write the output to the stream. 
    ///  The component will NOT close the stream after transaction. It is the responsibility of the caller to close the stream.</remarks>
    ///
    public Task SetOutputStream(Stream outputStream) {
      return SetOutputStream(outputStream, CancellationToken.None);
    }

    public async Task SetOutputStream(Stream outputStream, CancellationToken cancellationToken) {
      RTKCheck();
      if (!disposed) await SetOutputStreamGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        // The caller keeps ownership and must close the stream; the component does not.
        await obj.ad((alviVia.JaJ)outputStream);
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) SetOutputStreamGuard.Release();
      }
    }
    /// <summary>
    /// Begins the translation of the input data.
    /// </summary>
    /// 
    /// <remarks>This method translates the input data. Specify either <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.InputFile">InputFile</see> or <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.InputData">InputData</see> before calling this method. Specify either <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.OutputFile">OutputFile</see> or check the <see cref="nsoftware.@async.IPWorksEDI.Edifacttranslator.OutputData">OutputData</see> property after the translation is completed.
    /// 	</remarks>
    ///
    public Task Translate() {
      return Translate(CancellationToken.None);
    }

    public async Task Translate(CancellationToken cancellationToken) {
      RTKCheck();
      // Translate holds only its own guard, so changing inputs or outputs while it runs is not
      // blocked here.
      if (!disposed) await TranslateGuard.WaitAsync(cancellationToken);
      try {
        obj.n(cancellationToken);
        await obj.ic();
      }
      catch(Jqo ex) {
        CheckCancelException(ex);
        throw new IPWorksEDIEdifacttranslatorException(ex);
      }
      finally {
        obj.n(CancellationToken.None);
        if (!disposed) TranslateGuard.Release();
      }
    }
    #endregion
    
    #region Internal Implementation

    /// <summary>
    /// The engine that holds all state; every property and method forwards to it, and it is
    /// disposed with the component.
    /// </summary>
    private JeK obj;

    #endregion
  }   
  
}
