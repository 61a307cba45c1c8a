/*
 * Wraps one inner alviVia.Jwd object as a Component and forwards every property and EDI-writing
 * operation (interchange, group, transaction, segment, element) to it. Each async method runs the
 * once-per-instance runtime-key check, takes a single-slot semaphore that belongs to that method
 * alone, passes the caller's token to the inner object, awaits the inner call and turns Jqo
 * failures into IPWorksEDITradacomswriterException unless a TaskCanceledException is nested
 * inside. The public Fire methods raise OnError, OnOutput and OnWarning directly or, when
 * InvokeThrough is set, by posting to that context and blocking until the handler finishes.
 * Dispose frees the license, the inner object and the semaphores.
 */
using System;
using System.ComponentModel;
using System.IO;
using nsoftware.IPWorksEDI;
using System.Threading;
using System.Threading.Tasks;
namespace nsoftware.async.IPWorksEDI {

    /// <summary>
    /// LicenseManager.Validate in the constructor uses the provider named here, and DefaultEvent
    /// makes OnWarning the event a designer wires up first for this component.
    /// </summary>
    [LicenseProvider(typeof(TradacomswriterExtraValues))]
    [DefaultEvent("OnWarning")]
    public class Tradacomswriter : Component, alviVia.Jgf, alviVia.Jdz
    {
        /// <summary>
        /// Single inner object that every property getter, setter and async method delegates to; it
        /// is created once in the constructor with this instance and syncObj, and is never
        /// reassigned afterwards.
        /// </summary>
        private alviVia.Jwd obj;
        /// <summary>
        /// Lock object shared with the inner object through its constructor and locked by
        /// InvokeEvent while a marshalled handler runs; it is created before obj so the same
        /// instance reaches both.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Chains to the full constructor with no container and no key, so licensing goes through
        /// the JY.F() check or one of the LicenseManager paths rather than an explicit key.
        /// </summary>
        public Tradacomswriter() : this( null, null) {}
    
        /// <summary>
        /// A supplied key is stored and RTKCheck runs at once, unless JY.F() already returned true,
        /// so whatever that check throws surfaces from the constructor instead of from the first
        /// method call.
        /// </summary>
        public Tradacomswriter(string rtk) : this( null, rtk) {}

        /// <summary>
        /// Registers the component with a designer container; licensing then takes the same paths
        /// as the parameterless constructor.
        /// </summary>
        public Tradacomswriter(IContainer container) : this( container, null) {}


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

        private static object GetHttpContextBase() {
            return null;
        }


        /// <summary>
        /// Backing delegates for the three events; changed only by the compare-exchange loops in
        /// the add and remove accessors, and null when no handler is attached, which each Fire
        /// method tests before building event arguments.
        /// </summary>
        private System.EventHandler<TradacomswriterErrorEventArgs> errorHandler;
        private System.EventHandler<TradacomswriterOutputEventArgs> outputHandler;
        private System.EventHandler<TradacomswriterWarningEventArgs> warningHandler;
        private static readonly object licenseManagerLock = new object();

        private static object httpCtx = null;


        
        /// <summary>
        /// Walks the exception and its InnerException chain, and the first TaskCanceledException
        /// found is rethrown itself, so cancellation reaches the awaiting caller as cancellation
        /// rather than as a wrapped component exception. Example: a Jqo whose inner exception is a
        /// TaskCanceledException makes this throw that TaskCanceledException; a Jqo without one
        /// returns normally and the caller wraps it.
        /// </summary>
        private void CheckCancelException(Exception e) {
          while (e!=null) {
            if (e is System.Threading.Tasks.TaskCanceledException) throw e;
            e = e.InnerException;
          }
          return;
        }
          /// <summary>
          /// SynchronizationContext used to marshal events; null, the default, means handlers run
          /// on whichever thread calls the Fire method.
          /// </summary>
          private System.Threading.SynchronizationContext invoker = null;

        /// <summary>
        /// Order matters here: the container registration happens first, then the inner object is
        /// built with syncObj, then exactly one branch of the licensing if/else chain runs.
        /// </summary>
        public Tradacomswriter(IContainer container, string rtk) {
            // Runs before anything that can throw, so the component is already in the container if
            // licensing later throws out of this constructor.
            if (container != null) container.Add(this);
            try {
                // Must exist before obj, because the inner object receives it in its constructor
                // and InvokeEvent locks this same instance.
                syncObj = new object();
                obj = new alviVia.Jwd(this, syncObj);
  obj.E("IPWorksEDI");
            obj.C("8797");
            // The values 0, empty string and 0 passed here go through the same inner calls that
            // the FileWriteMode, OutputFile and SchemaFormat setters use.
            obj.g(0);
            obj.H("");
            obj.Y(0);
  
            } catch(alviVia.Jqo) {
            }
                // When JY.F() is true the key check is latched as passed, so every later RTKCheck
                // returns without calling out, and no License object is kept in lob.
                if (alviVia.JY.F()) {
                    rtk_pass = true;
                }
                else if (rtk != null) {
                    // An explicit key is stored and checked right away; RTKCheck sets rtk_pass
                    // only after its check call returns, so if that call throws, the exception
                    // leaves the constructor.
                    this.rtk = rtk;
                    RTKCheck();
                }
                else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                    lock (typeof(System.ComponentModel.LicenseManager)) {
                        System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
                        try {
                            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
                            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);

                            System.ComponentModel.LicenseManager.Validate(typeof(Tradacomswriter), this);
                        }
                        catch (Exception) {
                        }
                            finally
                        {
                                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                                System.ComponentModel.LicenseManager.CurrentContext = context;
                        }
                    }
                }
                else {
                    // LicenseManager.Validate throws LicenseException when no valid license is
                    // granted, which fails construction; the returned License is kept in lob so
                    // MyDispose can dispose it.
                    lob = System.ComponentModel.LicenseManager.Validate(typeof(Tradacomswriter), this);
                }

        }
        [ParenthesizePropertyName(true)]
        [Editor("nsoftware.async.IPWorksEDI.AboutTradacomswriterTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
        public string About {
            // The getter always returns the same fixed text and the setter discards whatever is
            // assigned, so the value cannot be changed in code or in a designer.
            get { return "IPWorks EDI 2022 [Build 8797]"; }
            set { } 
        }
        
        /// <summary>
        /// Latch for the runtime-key check: it starts false, is set true by the constructor's first
        /// branch or by a completed RTKCheck, and is never reset, not even by Reset.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Runtime key; null or empty means no key is held, in which case the RuntimeLicense getter
        /// calls M.G to obtain one.
        /// </summary>
        private string rtk;

        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Category("TRADACOMSWriter")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public string RuntimeLicense {
            // Returns the cached key when it is non-empty; otherwise calls M.G, stores its result
            // in rtk and returns that.
            get {
                if ((rtk != null) && (rtk.Length > 0)) return rtk; else {
                    try {
                        // n is only the required ref argument of the call below; its updated value
                        // is not used here.
                        int n = 0;
                        // Any exception from the call is swallowed, leaving rtk as it was, so
                        // reading this property never throws.
                        rtk = alviVia.M.G(67,typeof(Tradacomswriter), ref n);
                    }
                    catch (Exception) {
                    }
                    // Never returns null: a missing key is reported as an empty string.
                    return rtk != null ? rtk : "";
                }
            }
            // Null and empty values are ignored, so they cannot clear a key; the single string "-"
            // clears it. Example: assigning "-" first stores "-" because its length is 1, then the
            // next line replaces it with null, so the next get calls M.G again.
            set {
                if ((value != null) && (value.Length > 0)) rtk = value;
                if (value == "-") rtk = null;
            }
            
        }
    


        /// <summary>
        /// Runs the check only until it has passed once: the flag is set only after M.k returns, so
        /// a throwing check is tried again on the next call. Each async method calls this before
        /// taking its semaphore, except Config for its fixed keys.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                    alviVia.M.k(67, typeof(Tradacomswriter), rtk);
                    rtk_pass = true;
            }
        }
        private System.ComponentModel.License lob; // for dealing with try-dispose
        /// <summary>
        /// Disposes the License from LicenseManager and nulls the field, so repeated Dispose calls
        /// release it only once, then disposes the inner object.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {lob.Dispose(); lob = null;}
            if (obj != null) obj.Dispose();
        }

        
        private bool disposed = false;
        // The Dispose method is called by consumers when they are done using the component. This is different than the
        //   garbage collection system calling the finalizer (~Tradacomswriter()).
        protected override void Dispose(bool disposing) {
            // MyDispose runs on every Dispose call, while the flag makes the semaphore disposal
            // happen only on the first; the base Component disposal sits in finally so it still
            // runs if MyDispose throws.
            try {
                MyDispose();

                if (!disposed) {
                    // Set before the semaphores are disposed, so any async method finishing
                    // afterwards sees it and skips Release, which would throw
                    // ObjectDisposedException on a disposed SemaphoreSlim.
                    disposed = true;
                    // After disposal, WaitAsync on a guard throws ObjectDisposedException, which
                    // each async method catches before going on to call the inner object without
                    // the guard.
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
            } finally {
                base.Dispose(disposing);
            }
        }
        #region Events
        
        [Description("Information about errors during data delivery.")]
        public event System.EventHandler<TradacomswriterErrorEventArgs> OnError {
            // Lock-free add: read the current list, build a combined one, and publish it only if
            // the field still holds what was read, otherwise retry. Example: threads A and B both
            // read null; B publishes first, so A's CompareExchange returns B's delegate, which
            // differs from null, and A loops and recombines with B's handler so neither is lost.
            add{
                System.EventHandler<TradacomswriterErrorEventArgs> handler = null;
                System.EventHandler<TradacomswriterErrorEventArgs> handler2;
                do
                {
                    handler2 = errorHandler;
                    System.EventHandler<TradacomswriterErrorEventArgs> handler3 = (System.EventHandler<TradacomswriterErrorEventArgs>)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<TradacomswriterErrorEventArgs>>(ref errorHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            // Same retry loop using Delegate.Remove; removing a handler that is not attached
            // leaves the list unchanged and exits after one pass, and removing the last handler
            // sets the field to null.
            remove{
                System.EventHandler<TradacomswriterErrorEventArgs> handler = null;
                System.EventHandler<TradacomswriterErrorEventArgs> handler2;
                do
                {
                    handler2 = errorHandler;
                    System.EventHandler<TradacomswriterErrorEventArgs> handler3 = (System.EventHandler<TradacomswriterErrorEventArgs>)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<TradacomswriterErrorEventArgs>>(ref errorHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

    
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (errorHandler != null) {
                TradacomswriterErrorEventArgs e = new TradacomswriterErrorEventArgs(); 
                e.Charset = ((alviVia.JY)obj).j();
                e._ErrorCode = errorCode;
                e._Description = description;
                try
                  {
                    // Marshals only when InvokeThrough is set and the firing thread is not already
                    // running under it. Example: with InvokeThrough set to a UI context, a fire
                    // from a worker thread posts and waits, while a fire from the UI thread calls
                    // the handler directly.
                    if ((invoker != null) && (invoker != SynchronizationContext.Current))
                      {
                        InvokeEvent(errorHandler, e);
                      }
                    else
                      {
                        errorHandler(this, e);
                      }
                  }
                catch (Exception ex)
                  {
                    // Exceptions from a marshalled handler arrive here as well, because
                    // InvokeEvent rethrows them on the firing thread.
                    alviVia.Jqo exCopy = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.N(exCopy);
                  }
            }
        }

        [Description("Fires whenever a segment is complete.")]
        public event System.EventHandler<TradacomswriterOutputEventArgs> OnOutput {
            // Same compare-exchange add as OnError, applied to outputHandler.
            add{
                System.EventHandler<TradacomswriterOutputEventArgs> handler = null;
                System.EventHandler<TradacomswriterOutputEventArgs> handler2;
                do
                {
                    handler2 = outputHandler;
                    System.EventHandler<TradacomswriterOutputEventArgs> handler3 = (System.EventHandler<TradacomswriterOutputEventArgs>)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<TradacomswriterOutputEventArgs>>(ref outputHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            // When one delegate is attached more than once, each Delegate.Remove call takes out
            // only its last occurrence, so it must be removed as many times as it was added.
            remove{
                System.EventHandler<TradacomswriterOutputEventArgs> handler = null;
                System.EventHandler<TradacomswriterOutputEventArgs> handler2;
                do
                {
                    handler2 = outputHandler;
                    System.EventHandler<TradacomswriterOutputEventArgs> handler3 = (System.EventHandler<TradacomswriterOutputEventArgs>)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<TradacomswriterOutputEventArgs>>(ref outputHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

    
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireOutput(byte[] outputData) {
            if (outputHandler != null) {
                TradacomswriterOutputEventArgs e = new TradacomswriterOutputEventArgs(); 
                e.Charset = ((alviVia.JY)obj).j();
                e._OutputDataB = outputData;
                try
                  {
                    if ((invoker != null) && (invoker != SynchronizationContext.Current))
                      {
                        InvokeEvent(outputHandler, e);
                      }
                    else
                      {
                        outputHandler(this, e);
                      }
                  }
                catch (Exception ex)
                  {
                    // A handler failure is reported twice, first as an OnError event through
                    // ReportEventError and then to the inner object through obj.N. Example: a
                    // handler throwing "boom" yields error code -1 and the description "An
                    // unhandled error occurred in the Output event handler: boom".
                    alviVia.Jqo exCopy = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
                    ReportEventError(exCopy);
                    obj.N(exCopy);
                  }
            }
        }

        [Description("Fires whenever a validation warning is encountered.")]
        public event System.EventHandler<TradacomswriterWarningEventArgs> OnWarning {
            // When the same handler is added twice, Combine keeps both entries and it runs twice
            // for each warning.
            add{
                System.EventHandler<TradacomswriterWarningEventArgs> handler = null;
                System.EventHandler<TradacomswriterWarningEventArgs> handler2;
                do
                {
                    handler2 = warningHandler;
                    System.EventHandler<TradacomswriterWarningEventArgs> handler3 = (System.EventHandler<TradacomswriterWarningEventArgs>)System.Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<TradacomswriterWarningEventArgs>>(ref warningHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            // Mirrors the other remove accessors; the loop only repeats when another thread
            // changed warningHandler between the read and the CompareExchange.
            remove{
                System.EventHandler<TradacomswriterWarningEventArgs> handler = null;
                System.EventHandler<TradacomswriterWarningEventArgs> handler2;
                do
                {
                    handler2 = warningHandler;
                    System.EventHandler<TradacomswriterWarningEventArgs> handler3 = (System.EventHandler<TradacomswriterWarningEventArgs>)System.Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange<System.EventHandler<TradacomswriterWarningEventArgs>>(ref warningHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

    
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) {
            if (warningHandler != null) {
                TradacomswriterWarningEventArgs e = new TradacomswriterWarningEventArgs(); 
                e.Charset = ((alviVia.JY)obj).j();
                e._WarnCode = warnCode;
                e._Message = message;
                e._SegmentNumber = segmentNumber;
                e._SegmentTag = segmentTag;
                e._SegmentErrorCode = segmentErrorCode;
                e._ElementErrorCode = elementErrorCode;
                e._ElementPosition = elementPosition;
                try
                  {
                    if ((invoker != null) && (invoker != SynchronizationContext.Current))
                      {
                        InvokeEvent(warningHandler, e);
                      }
                    else
                      {
                        warningHandler(this, e);
                      }
                  }
                catch (Exception ex)
                  {
                    // Handled like an Output handler failure: OnError first, then obj.N, both with
                    // code -1 and the handler's message appended.
                    alviVia.Jqo exCopy = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
                    ReportEventError(exCopy);
                    obj.N(exCopy);
                  }
            }
        }

    
        /// <summary>
        /// Raises OnError synchronously on the current thread, with the code and description read
        /// from the Jqo through n() and S(); it does not go through InvokeThrough, even when that
        /// is set.
        /// </summary>
        private void ReportEventError(alviVia.Jqo ce)
          {
                if (errorHandler != null)
                {
                    TradacomswriterErrorEventArgs ee = new TradacomswriterErrorEventArgs();
                    ee._ErrorCode = ce.n();
                    ee._Description = ce.S();
                    errorHandler(this, ee);
                }
          }
                [DefaultValue(null)]
                [Description("If set to a valid Control, all event calls are synchronized through it.")]
                [Browsable(true)]
                public System.Threading.SynchronizationContext InvokeThrough
                  {
                    get
                      {
                        return invoker;
                      }
                    // Can be changed at any time; each Fire method reads it when it fires, so a
                    // change applies to the next event, and setting null returns to direct
                    // invocation.
                    set
                      {
                        invoker = value;
                      }
                  }
                /// <summary>
                /// Posts the handler to invoker and blocks the firing thread until it has run,
                /// holding syncObj throughout, so marshalled events fired from different threads
                /// run one at a time.
                /// </summary>
                private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
                  {
                    lock (syncObj)
                      {
                        // finished and handlerError are captured by the posted delegate and
                        // written on the context's thread; the loop below reads finished until it
                        // turns true.
                        bool finished = false;
                        Exception handlerError = null;
                        invoker.Post(delegate (object state)
                          {
                            try
                              {
                                // DynamicInvoke wraps any handler exception in
                                // TargetInvocationException; only that type is caught, and its
                                // inner exception is kept for rethrow.
                                onEventDelegate.DynamicInvoke(this, onEventArgs);
                              }
                            catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                            finally
                              {
                                // Set in finally so the waiting loop ends whether the handler
                                // returned or threw.
                                finished = true;
                              }
                          }, null);
                        // Polls the flag, calling Jq.I with syncObj and 10 between checks, until
                        // the posted callback has run.
                        while (!finished)
                          {
                            alviVia.Jq.I(syncObj,10);
                          }
                        // Rethrows the handler's own exception on the firing thread, where the
                        // calling Fire method's catch block reports it.
                        if (handlerError != null) throw handlerError;
                      }
                  }
    
                #endregion
                #region Properties

                [Description("Gets or sets an object that can be used to synchronize access to this component.")]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
                [Browsable(false)]
                public object SyncRoot {
                    // Both directions go to the inner object, and Jqo errors are not translated
                    // here; this value is separate from the private syncObj field that InvokeEvent
                    // locks.
                    get {
                        return ((alviVia.JY)obj).k();
                    }
                    set {
                        obj.T(value);
                    }
                }
    
                [ReadOnly(true)]
                [Category("TRADACOMSWriter")]
                [Description("Contains the output data.")]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
                [Browsable(false)]
                public byte[] OutputDataB {
                    // Read-only; returns the bytes the inner object holds, translating a Jqo into
                    // IPWorksEDITradacomswriterException as the data and settings properties below
                    // also do.
                    get {
                        try
                        {
                        return obj.k();
                             
                        }
                        catch(alviVia.Jqo e)
                        {
                          throw new IPWorksEDITradacomswriterException(e);
                        }
                    }
                }
    
                [Browsable(true)]
                [Category("TRADACOMSWriter")]
                [Description("Contains the output data.")]
                [DefaultValue("")]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string OutputData {
          get {
            try {
              // Same bytes as OutputDataB, turned into a string by Joz.Y using the value from
              // ((JY)obj).j(); read OutputDataB when the exact bytes are needed.
              return (alviVia.Joz.Y(obj.k(), ((alviVia.JY)obj).j()));
            }
            catch(alviVia.Jqo e) {
              throw new IPWorksEDITradacomswriterException(e);
            }
          }
        }

                [Browsable(true)]
                [Category("TRADACOMSWriter")]
                [Description("Controls how the output file is opened.")]
                [DefaultValue(TradacomswriterFileWriteModes.fwmCreate)]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TradacomswriterFileWriteModes FileWriteMode {
            get {
              try {
                // The inner object carries the mode as an int; this cast and the (int) cast in the
                // setter are the only conversion, so the enum's numeric values must stay in step
                // with the inner object.
                return (TradacomswriterFileWriteModes)obj.P();
              }
              catch(alviVia.Jqo e) {
                throw new IPWorksEDITradacomswriterException(e);
              }
            }
            set {
              try {
                obj.g((int)(value));
              }
              catch(alviVia.Jqo e) {
                throw new IPWorksEDITradacomswriterException(e);
              }
            }
        }
          [Browsable(true)]
          [Category("TRADACOMSWriter")]
          [Description("Specifies the name of the EDI file to write to.")]
          [DefaultValue("")]
          [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string OutputFile {
          get {
            try {
              // Set to an empty string by the constructor; both directions go straight to the
              // inner object, with no null or empty check in this class.
              return obj.C();
            }
            catch(alviVia.Jqo e) {
              throw new IPWorksEDITradacomswriterException(e);
            }
          }
          set {
            try {
              obj.H(value);
            }
            catch(alviVia.Jqo e) {
              throw new IPWorksEDITradacomswriterException(e);
            }
          }
        }

                [Browsable(true)]
                [Category("TRADACOMSWriter")]
                [Description("The format of the schema file.")]
                [DefaultValue(TradacomswriterSchemaFormats.schemaAutomatic)]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TradacomswriterSchemaFormats SchemaFormat {
            get {
              try {
                // The getter reads through the Jed view of the same inner object while the setter
                // calls obj.Y directly; both carry the format as an int.
                return (TradacomswriterSchemaFormats)((alviVia.Jed)(obj)).j();
              }
              catch(alviVia.Jqo e) {
                throw new IPWorksEDITradacomswriterException(e);
              }
            }
            set {
              try {
                obj.Y((int)(value));
              }
              catch(alviVia.Jqo e) {
                throw new IPWorksEDITradacomswriterException(e);
              }
            }
        }

                [Browsable(false)]
                [Category("TRADACOMSWriter")]
                [Description("What to append after each segment delimiter.")]
                [DefaultValue(TradacomswriterSuffixes.suffixNone)]
                [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TradacomswriterSuffixes Suffix {
            get {
              try {
                // Hidden from the property grid and from designer serialization, unlike
                // FileWriteMode, OutputFile and SchemaFormat, so it has to be set in code; the
                // value crosses as an int.
                return (TradacomswriterSuffixes)obj.a();
              }
              catch(alviVia.Jqo e) {
                throw new IPWorksEDITradacomswriterException(e);
              }
            }
            set {
              try {
                obj.D((int)(value));
              }
              catch(alviVia.Jqo e) {
                throw new IPWorksEDITradacomswriterException(e);
              }
            }
        }

    
            #endregion    
    
            #region Methods

      /// <summary>
      /// Prepares the component to write using the given schema. If the schema is already in its binary form this method saves that to file. 
      /// </summary>
            public Task CompileSchema(string xsdSchema, string binSchema) {
                // Passes CancellationToken.None, so the wait for the guard cannot be cancelled by
                // the caller.
                return CompileSchema(xsdSchema, binSchema, System.Threading.CancellationToken.None);
            }

      /// <summary>
      /// Prepares the component to write using the given schema. If the schema is already in its binary form this method saves that to file. 
      /// </summary>
            public async Task CompileSchema(string xsdSchema, string binSchema, System.Threading.CancellationToken cancellationToken) {
                // The key check comes before the guard, so a throwing check leaves without having
                // taken CompileSchemaGuard and nothing needs releasing.
                RTKCheck();
                try {
                    // A cancelled wait throws OperationCanceledException here, outside the try, so
                    // the finally block never releases a slot that was not acquired; only
                    // ObjectDisposedException is swallowed, after which the call goes on.
                    await CompileSchemaGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                // Holds the caught Jqo so it can be tested for nested cancellation and then
                // wrapped.
                alviVia.Jqo ex = null;
                try {
                  // The caller's token is handed to the inner object before the inner call starts.
                  this.obj.n(cancellationToken);
                  await obj.P(xsdSchema, binSchema);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  // Tested first, so a cancellation nested in the Jqo is rethrown as
                  // TaskCanceledException and the wrapping line below is not reached.
                  this.CheckCancelException(ex);
                  // Any other Jqo becomes IPWorksEDITradacomswriterException; exceptions of other
                  // types are not caught and reach the caller unwrapped.
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  // Passes CancellationToken.None on every exit path, success, failure or
                  // cancellation, so the next call starts from the token it supplies itself.
                  this.obj.n(System.Threading.CancellationToken.None);
                  // Release is skipped after Dispose because the guard has been disposed and
                  // Release would throw.
                  if (!disposed) CompileSchemaGuard.Release();
                }
            }

            /// <summary>Retrieves the value of the indicated property.</summary>
            public Task<string> Config(string configurationString) {
                // Same fixed-key answers as the token overload; only the guard wait is
                // uncancellable.
                return Config(configurationString, System.Threading.CancellationToken.None);
            }

            /// <summary>Retrieves the value of the indicated property.</summary>
            public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
                // These exact keys are answered before RTKCheck and the guard, so they work even
                // without a passed key check. Matching is exact and case-sensitive: "buildinfo"
                // matches none of them and goes on to the inner Config call.
                if (configurationString == "NodeID") {
                  return alviVia.wB.a();
                }
                if (configurationString == "BuildInfo") {
                  return "22.0.8797";
                }
                if (configurationString == "MajorVersion") {
                  return "22";
                }
                if (configurationString == "LicenseInfo") {
                  // Answered from M.W with the current rtk, which is null when no key has been set
                  // or read through RuntimeLicense.
                  return alviVia.M.W(67, typeof(Tradacomswriter), this.rtk, "");
                }
                // Only a setting request triggers M.N: ignoring leading whitespace and case, the
                // string must start with UseFIPSCompliantAPI and hold '=' after position 0.
                // Example: " usefipscompliantapi=true" calls M.N, while "UseFIPSCompliantAPI"
                // alone does not; in both cases processing continues below.
                if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                  alviVia.M.N(this.rtk);
                }
                // Every other key, including the UseFIPSCompliantAPI setting, needs the key check
                // and ConfigGuard before reaching the inner object.
                RTKCheck();
                try {
                    await ConfigGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  ((alviVia.JY)this.obj).n(cancellationToken);
                  // The awaited string is returned from inside try, so the finally block still
                  // passes None to the inner object and releases the guard after the value is
                  // obtained.
                  string resultString = await obj.U(configurationString);
                  return resultString;
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  ((alviVia.JY)this.obj).n(System.Threading.CancellationToken.None);
                  if (!disposed) ConfigGuard.Release();
                }
            }

      /// <summary>Sets the values necessary to start a new functional group. </summary>
            public Task CreateFunctionalGroupFooter() {
                // Like every token-less overload, it forwards CancellationToken.None and returns
                // the task of the full method.
                return CreateFunctionalGroupFooter(System.Threading.CancellationToken.None);
            }

      /// <summary>Sets the values necessary to start a new functional group. </summary>
            public async Task CreateFunctionalGroupFooter(System.Threading.CancellationToken cancellationToken) {
                // Same flow as CompileSchema with its own guard, so it serializes only overlapping
                // CreateFunctionalGroupFooter calls; nothing here orders it against header or
                // segment calls made concurrently.
                RTKCheck();
                try {
                    await CreateFunctionalGroupFooterGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wU();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) CreateFunctionalGroupFooterGuard.Release();
                }
            }

      /// <summary>Sets the values necessary to start a new interchange. </summary>
            public Task CreateInterchangeFooter() {
                return CreateInterchangeFooter(System.Threading.CancellationToken.None);
            }

      /// <summary>Sets the values necessary to start a new interchange. </summary>
            public async Task CreateInterchangeFooter(System.Threading.CancellationToken cancellationToken) {
                // Takes no arguments; the task completes when the inner call's task does, and a
                // Jqo from it arrives as IPWorksEDITradacomswriterException unless a cancellation
                // is nested inside.
                RTKCheck();
                try {
                    await CreateInterchangeFooterGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wx();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) CreateInterchangeFooterGuard.Release();
                }
            }

      /// <summary>Sets the values necessary to start a new transaction. </summary>
            public Task CreateTransactionFooter() {
                return CreateTransactionFooter(System.Threading.CancellationToken.None);
            }

      /// <summary>Sets the values necessary to start a new transaction. </summary>
            public async Task CreateTransactionFooter(System.Threading.CancellationToken cancellationToken) {
                // If the guard wait is cancelled, OperationCanceledException comes straight from
                // WaitAsync and the inner object is not touched, neither its token nor the inner
                // call.
                RTKCheck();
                try {
                    await CreateTransactionFooterGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wj();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) CreateTransactionFooterGuard.Release();
                }
            }

      /// <summary>Displays information about the currently loaded schema in human-readable form. </summary>
            public Task<string> DisplaySchemaInfo() {
                return DisplaySchemaInfo(System.Threading.CancellationToken.None);
            }

      /// <summary>Displays information about the currently loaded schema in human-readable form. </summary>
            public async Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken) {
                // Returns the inner call's string as is, with no null check or formatting in this
                // class.
                RTKCheck();
                try {
                    await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  return await obj.L();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) DisplaySchemaInfoGuard.Release();
                }
            }

      /// <summary>Ends an element that was started by a call to StartElement. </summary>
            public Task EndElement() {
                return EndElement(System.Threading.CancellationToken.None);
            }

      /// <summary>Ends an element that was started by a call to StartElement. </summary>
            public async Task EndElement(System.Threading.CancellationToken cancellationToken) {
                // Uses EndElementGuard, separate from StartElementGuard, so nothing in this class
                // stops an EndElement and a StartElement issued without awaiting from running at
                // the same time; awaiting each call before the next keeps them in order.
                RTKCheck();
                try {
                    await EndElementGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wC();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) EndElementGuard.Release();
                }
            }

      /// <summary>Ends the current segment. </summary>
            public Task EndSegment() {
                return EndSegment(System.Threading.CancellationToken.None);
            }

      /// <summary>Ends the current segment. </summary>
            public async Task EndSegment(System.Threading.CancellationToken cancellationToken) {
                // Two overlapping EndSegment calls run one after the other because the second
                // waits on EndSegmentGuard; calls to other methods are not held back by it.
                RTKCheck();
                try {
                    await EndSegmentGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wO();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) EndSegmentGuard.Release();
                }
            }

      /// <summary>Forces the component to write any buffered output to the file. </summary>
            public Task Flush() {
                return Flush(System.Threading.CancellationToken.None);
            }

      /// <summary>Forces the component to write any buffered output to the file. </summary>
            public async Task Flush(System.Threading.CancellationToken cancellationToken) {
                // The finally block runs even when a non-Jqo exception escapes the try, so the
                // token is still reset and FlushGuard still released before that exception reaches
                // the caller.
                RTKCheck();
                try {
                    await FlushGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.ww();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) FlushGuard.Release();
                }
            }

      /// <summary>Loads the schema from the specified file. </summary>
            public Task LoadSchema(string fileName) {
                return LoadSchema(fileName, System.Threading.CancellationToken.None);
            }

      /// <summary>Loads the schema from the specified file. </summary>
            public async Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
                // fileName is forwarded as given, including null or empty, so whatever the inner
                // call raises for it surfaces here, a Jqo as IPWorksEDITradacomswriterException.
                RTKCheck();
                try {
                    await LoadSchemaGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.If(fileName);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) LoadSchemaGuard.Release();
                }
            }

      /// <summary>Loads the schema from the specified stream. </summary>
            public Task LoadSchemaStream(System.IO.Stream schemaStream) {
                return LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None);
            }

      /// <summary>Loads the schema from the specified stream. </summary>
            public async Task LoadSchemaStream(System.IO.Stream schemaStream, System.Threading.CancellationToken cancellationToken) {
                // The stream is cast to JaJ inside the try, but only Jqo is caught, so an
                // exception from the cast itself reaches the caller unwrapped; this method passes
                // the stream on without reading it.
                RTKCheck();
                try {
                    await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.IJ((alviVia.JaJ)schemaStream); 
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) LoadSchemaStreamGuard.Release();
                }
            }

      /// <summary>Repeats an element that was sent via the last call to WriteElementString or StartElement/EndElement. </summary>
            public Task RepeatElement() {
                return RepeatElement(System.Threading.CancellationToken.None);
            }

      /// <summary>Repeats an element that was sent via the last call to WriteElementString or StartElement/EndElement. </summary>
            public async Task RepeatElement(System.Threading.CancellationToken cancellationToken) {
                // Which element is repeated is decided by the inner object; this class keeps no
                // record of earlier Write or Start calls.
                RTKCheck();
                try {
                    await RepeatElementGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wy();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) RepeatElementGuard.Release();
                }
            }

      /// <summary>Resets the component. </summary>
            public Task Reset() {
                return Reset(System.Threading.CancellationToken.None);
            }

      /// <summary>Resets the component. </summary>
            public async Task Reset(System.Threading.CancellationToken cancellationToken) {
                // Only the inner object is reset: rtk, rtk_pass, InvokeThrough, the attached event
                // handlers and the semaphores in this class keep their current values.
                RTKCheck();
                try {
                    await ResetGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.z();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) ResetGuard.Release();
                }
            }

      /// <summary>Sets an output stream. </summary>
            public Task SetOutputStream(System.IO.Stream outputStream) {
                return SetOutputStream(outputStream, System.Threading.CancellationToken.None);
            }

      /// <summary>Sets an output stream. </summary>
            public async Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken) {
                // Same JaJ cast as LoadSchemaStream; this class keeps no reference to the stream,
                // so its lifetime and disposal rest with the caller and the inner object.
                RTKCheck();
                try {
                    await SetOutputStreamGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vf((alviVia.JaJ)outputStream);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) SetOutputStreamGuard.Release();
                }
            }

      /// <summary>Saves the next character data as is. </summary>
            public Task SkipComponent() {
                return SkipComponent(System.Threading.CancellationToken.None);
            }

      /// <summary>Saves the next character data as is. </summary>
            public async Task SkipComponent(System.Threading.CancellationToken cancellationToken) {
                // Takes no arguments and returns no value; only SkipComponentGuard is held during
                // the call, so component and element calls can still overlap if not awaited in
                // turn.
                RTKCheck();
                try {
                    await SkipComponentGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wQ();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) SkipComponentGuard.Release();
                }
            }

      /// <summary>Skips an element that was sent via the last call to WriteElementString or StartElement/EndElement. </summary>
            public Task SkipElement() {
                return SkipElement(System.Threading.CancellationToken.None);
            }

      /// <summary>Skips an element that was sent via the last call to WriteElementString or StartElement/EndElement. </summary>
            public async Task SkipElement(System.Threading.CancellationToken cancellationToken) {
                // Decides nothing itself about which element is skipped; that state lives in the
                // inner object, and this wrapper adds only the key check, guard, token and error
                // translation.
                RTKCheck();
                try {
                    await SkipElementGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wR();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) SkipElementGuard.Release();
                }
            }

      /// <summary>Starts an element, to be ended by EndElement. </summary>
            public Task StartElement() {
                return StartElement(System.Threading.CancellationToken.None);
            }

      /// <summary>Starts an element, to be ended by EndElement. </summary>
            public async Task StartElement(System.Threading.CancellationToken cancellationToken) {
                // This class counts no open elements, so a StartElement without a matching
                // EndElement is not detected here.
                RTKCheck();
                try {
                    await StartElementGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wV();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) StartElementGuard.Release();
                }
            }

      /// <summary>Writes the start of a functional group. </summary>
            public Task StartFunctionalGroupHeader() {
                return StartFunctionalGroupHeader(System.Threading.CancellationToken.None);
            }

      /// <summary>Writes the start of a functional group. </summary>
            public async Task StartFunctionalGroupHeader(System.Threading.CancellationToken cancellationToken) {
                // Headers and footers use separate guards, so a header and its footer issued
                // without awaiting are not ordered by this class.
                RTKCheck();
                try {
                    await StartFunctionalGroupHeaderGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.wg();
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) StartFunctionalGroupHeaderGuard.Release();
                }
            }

      /// <summary>Writes the start of an interchange using the given interchange version number. </summary>
            public Task StartInterchangeHeader(string version) {
                return StartInterchangeHeader(version, System.Threading.CancellationToken.None);
            }

      /// <summary>Writes the start of an interchange using the given interchange version number. </summary>
            public async Task StartInterchangeHeader(string version, System.Threading.CancellationToken cancellationToken) {
                // version is forwarded unchanged, with no format or null check in this class.
                RTKCheck();
                try {
                    await StartInterchangeHeaderGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vl(version);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) StartInterchangeHeaderGuard.Release();
                }
            }

      /// <summary>Starts the specified segment. </summary>
            public Task StartSegment(string segmentType) {
                return StartSegment(segmentType, System.Threading.CancellationToken.None);
            }

      /// <summary>Starts the specified segment. </summary>
            public async Task StartSegment(string segmentType, System.Threading.CancellationToken cancellationToken) {
                // segmentType is forwarded unchanged; StartSegment and EndSegment use separate
                // guards, so each call must be awaited before the next to keep segment boundaries
                // in order.
                RTKCheck();
                try {
                    await StartSegmentGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vn(segmentType);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) StartSegmentGuard.Release();
                }
            }

      /// <summary>Writes the start of a transaction of the type given in the 'code' parameter. </summary>
            public Task StartTransactionHeader(string code) {
                return StartTransactionHeader(code, System.Threading.CancellationToken.None);
            }

      /// <summary>Writes the start of a transaction of the type given in the 'code' parameter. </summary>
            public async Task StartTransactionHeader(string code, System.Threading.CancellationToken cancellationToken) {
                // code is forwarded unchanged; the token passed here applies only to this call,
                // since finally replaces it with None.
                RTKCheck();
                try {
                    await StartTransactionHeaderGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vO(code);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) StartTransactionHeaderGuard.Release();
                }
            }

      /// <summary>Writes the given component string. </summary>
            public Task WriteComponentString(string value) {
                return WriteComponentString(value, System.Threading.CancellationToken.None);
            }

      /// <summary>Writes the given component string. </summary>
            public async Task WriteComponentString(string value, System.Threading.CancellationToken cancellationToken) {
                // value goes to the inner object unmodified; any escaping of delimiter characters
                // is not done in this class.
                RTKCheck();
                try {
                    await WriteComponentStringGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vW(value);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) WriteComponentStringGuard.Release();
                }
            }

      /// <summary>Combines the start/end operations into one call to write an element. </summary>
            public Task WriteElementString(string value) {
                return WriteElementString(value, System.Threading.CancellationToken.None);
            }

      /// <summary>Combines the start/end operations into one call to write an element. </summary>
            public async Task WriteElementString(string value, System.Threading.CancellationToken cancellationToken) {
                // Uses its own guard rather than StartElementGuard or EndElementGuard, so it is
                // serialized only against other WriteElementString calls.
                RTKCheck();
                try {
                    await WriteElementStringGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vI(value);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) WriteElementStringGuard.Release();
                }
            }

      /// <summary>Writes the given raw transaction data. </summary>
            public Task WriteTransaction(string value) {
                return WriteTransaction(value, System.Threading.CancellationToken.None);
            }

      /// <summary>Writes the given raw transaction data. </summary>
            public async Task WriteTransaction(string value, System.Threading.CancellationToken cancellationToken) {
                // The raw string is forwarded unchanged; with CancellationToken.None from the
                // short overload, only completion or a failure ends the call.
                RTKCheck();
                try {
                    await WriteTransactionGuard.WaitAsync(cancellationToken);
                } catch (ObjectDisposedException) {
                }
                alviVia.Jqo ex = null;
                try {
                  this.obj.n(cancellationToken);
                  await obj.vU(value);
                } catch (alviVia.Jqo e) {
                  ex = e;
                  this.CheckCancelException(ex);
                  throw new IPWorksEDITradacomswriterException(ex);
                } finally {
                  this.obj.n(System.Threading.CancellationToken.None);
                  if (!disposed) WriteTransactionGuard.Release();
                }
            }

            #endregion
    
    /// <summary>
    /// One binary semaphore per async method, initial and maximum count 1, so at most one call of
    /// that method is inside the inner object at a time; they are instance fields, so two instances
    /// never block each other.
    /// </summary>
    SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim CreateFunctionalGroupFooterGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim CreateInterchangeFooterGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim CreateTransactionFooterGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim EndElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim EndSegmentGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim FlushGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim RepeatElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim SetOutputStreamGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim SkipComponentGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim SkipElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartFunctionalGroupHeaderGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartInterchangeHeaderGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartSegmentGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartTransactionHeaderGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim WriteComponentStringGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim WriteElementStringGuard = new SemaphoreSlim(1,1);
    /// <summary>
    /// All of these are disposed together by the first Dispose call, after which the disposed flag
    /// stops any further Release.
    /// </summary>
    SemaphoreSlim WriteTransactionGuard = new SemaphoreSlim(1,1);
}
}
