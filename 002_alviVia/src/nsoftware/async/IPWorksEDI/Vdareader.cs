/*
 * Exposes the object held in obj as a component with async methods, events and properties. Each
 * public async method first runs the license check, then waits on its own one-slot semaphore,
 * hands the caller's cancellation token to obj, and awaits the call on obj. Engine errors
 * (alviVia.Jqo) become IPWorksEDIVdareaderException, unless a TaskCanceledException lies in the
 * inner-exception chain. Each public Fire method builds an event-args object and runs the handler,
 * either directly or posted to InvokeThrough while the caller blocks; a handler failure is
 * reported to OnError and to obj. The constructor sets obj's starting values and validates the
 * license, and Dispose releases the license, obj and the semaphores.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI
{
    /// <summary>
    /// Component whose members all forward to obj. The constructor passes this instance and syncObj
    /// into obj, so obj can reach the public Fire methods, which are hidden from editors. A
    /// designer opens OnWarning by default, and LicenseManager.Validate uses VdareaderExtraValues
    /// as the provider for this type.
    /// </summary>
    [DefaultEvent("OnWarning")]
    [LicenseProvider(typeof(VdareaderExtraValues))]
    public class Vdareader : System.ComponentModel.Component, alviVia.Jgr, alviVia.Jda
    {
        /// <summary>
        /// Object that every property and method forwards to; each event-args Charset is also read
        /// from it when the event fires. It is created in the constructor with this instance and
        /// syncObj, and disposed in MyDispose.
        /// </summary>
        private alviVia.Jwt obj;
        /// <summary>
        /// Lock object shared with obj at construction; InvokeEvent holds it for the whole time a
        /// handler runs on another synchronization context.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime license key, taken from the constructor or from RuntimeLicense; RTKCheck, the
        /// LicenseInfo query and the UseFIPSCompliantAPI setting in Config pass it on, and null
        /// means none was given.
        /// </summary>
        private string rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate in the constructor's last branch; it stays
        /// null in the other branches and is disposed and cleared by MyDispose.
        /// </summary>
        private System.ComponentModel.License lob;
        /// <summary>
        /// Backing field of InvokeThrough; null means handlers run on whatever thread fires the
        /// event.
        /// </summary>
        private System.Threading.SynchronizationContext invoker;

        /// <summary>
        /// Set by the first Dispose call; from then on the async methods neither wait on nor
        /// release their semaphores, since those have been disposed.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Becomes true once the key check has passed or was found unnecessary; RTKCheck only calls
        /// the checker while this is false.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// One semaphore per async method, each with a single slot. Two overlapping calls of the
        /// same method run one after the other, but these guards do not hold calls to different
        /// methods against each other.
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
        /// Static key passed to both LicenseManager.LockContext and UnlockContext; the unlock
        /// succeeds only with the same object that did the lock.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();

        #region Event Declarations

        //Events

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment)
        {
            // No args object is built and obj is not queried when nobody has subscribed, so firing
            // costs nothing without a handler.
            if (OnEndFunctionalGroup != null) {
                VdareaderEndFunctionalGroupEventArgs e = new VdareaderEndFunctionalGroupEventArgs();

                // Charset is read from obj at fire time, so handlers see the value that is current
                // at that moment, not the one at subscription.
                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._ControlNumber = controlNumber;
                e._Count = count;
                e._FullSegment = fullSegment;

                try
                {
                    // Handlers are posted through InvokeEvent only when a context is set and it is
                    // not the current one. Example: with InvokeThrough set to a UI context, a call
                    // from a worker thread is posted and waits, while a call already on that UI
                    // context runs directly and does not wait on itself.
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnEndFunctionalGroup, e);
                    }
                    else {
                        this.OnEndFunctionalGroup(this, e);
                    }
                }
                catch(Exception ex)
                {
                    // -1 is the error code given to every handler failure. The original exception
                    // stays as the inner exception, and its message is added after the event name.
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
                    // The wrapped failure goes first to OnError subscribers through
                    // ReportEventError and then to obj; the exception is not rethrown, so the
                    // firing call returns normally.
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
        public event EventHandler<VdareaderEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndInterchange(string tag, string controlNumber, string fullSegment)
        {
            // Same dispatch as FireEndFunctionalGroup, without a count; the handler receives tag,
            // control number and the full segment text.
            if (OnEndInterchange != null) {
                VdareaderEndInterchangeEventArgs e = new VdareaderEndInterchangeEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._ControlNumber = controlNumber;
                e._FullSegment = fullSegment;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnEndInterchange, e);
                    }
                    else {
                        this.OnEndInterchange(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
        public event EventHandler<VdareaderEndInterchangeEventArgs> OnEndInterchange;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndLoop()
        {
            // Carries no data of its own; handlers get only the Charset and must read positional
            // state from the component's properties if they need it.
            if (OnEndLoop != null) {
                VdareaderEndLoopEventArgs e = new VdareaderEndLoopEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnEndLoop, e);
                    }
                    else {
                        this.OnEndLoop(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires when the end of a loop is detected in a transaction set.")]
        public event EventHandler<VdareaderEndLoopEventArgs> OnEndLoop;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment)
        {
            // Same shape as FireEndFunctionalGroup: tag, control number, count and full segment
            // are copied into the args before dispatch.
            if (OnEndTransaction != null) {
                VdareaderEndTransactionEventArgs e = new VdareaderEndTransactionEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._ControlNumber = controlNumber;
                e._Count = count;
                e._FullSegment = fullSegment;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnEndTransaction, e);
                    }
                    else {
                        this.OnEndTransaction(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
        public event EventHandler<VdareaderEndTransactionEventArgs> OnEndTransaction;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Unlike the other Fire methods, a failing OnError handler is not passed to
            // ReportEventError, so OnError is never re-raised for its own exception; the failure
            // goes to obj only.
            if (OnError != null) {
                VdareaderErrorEventArgs e = new VdareaderErrorEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._ErrorCode = errorCode;
                e._Description = description;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnError, e);
                    }
                    else {
                        this.OnError(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.N(ce);
                }
            }
        }

        [Description("Information about errors during data delivery.")]
        public event EventHandler<VdareaderErrorEventArgs> OnError;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResolveSchema(string transactionCode, string standardVersion)
        {
            // Raised with the transaction code and standard version; whatever the handler does
            // runs before this method returns, including when it is posted through InvokeThrough.
            if (OnResolveSchema != null) {
                VdareaderResolveSchemaEventArgs e = new VdareaderResolveSchemaEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._TransactionCode = transactionCode;
                e._StandardVersion = standardVersion;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnResolveSchema, e);
                    }
                    else {
                        this.OnResolveSchema(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
        public event EventHandler<VdareaderResolveSchemaEventArgs> OnResolveSchema;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSegment(string tag, string name, string loopName, string fullSegment)
        {
            // Per-segment event carrying tag, name, loop name and full segment; it uses the same
            // direct-or-posted dispatch, so a slow handler delays the caller for each segment.
            if (OnSegment != null) {
                VdareaderSegmentEventArgs e = new VdareaderSegmentEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._Name = name;
                e._LoopName = loopName;
                e._FullSegment = fullSegment;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnSegment, e);
                    }
                    else {
                        this.OnSegment(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a data segment in a transaction set is read.")]
        public event EventHandler<VdareaderSegmentEventArgs> OnSegment;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment)
        {
            // Start counterpart of FireEndFunctionalGroup; it takes no count.
            if (OnStartFunctionalGroup != null) {
                VdareaderStartFunctionalGroupEventArgs e = new VdareaderStartFunctionalGroupEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._ControlNumber = controlNumber;
                e._FullSegment = fullSegment;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnStartFunctionalGroup, e);
                    }
                    else {
                        this.OnStartFunctionalGroup(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
        public event EventHandler<VdareaderStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartInterchange(string tag, string controlNumber, string fullSegment)
        {
            // Same pattern, carrying tag, control number and full segment for an interchange
            // start.
            if (OnStartInterchange != null) {
                VdareaderStartInterchangeEventArgs e = new VdareaderStartInterchangeEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._ControlNumber = controlNumber;
                e._FullSegment = fullSegment;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnStartInterchange, e);
                    }
                    else {
                        this.OnStartInterchange(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
        public event EventHandler<VdareaderStartInterchangeEventArgs> OnStartInterchange;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartLoop(string name)
        {
            // Only the loop name is passed; the matching end event, FireEndLoop, passes none.
            if (OnStartLoop != null) {
                VdareaderStartLoopEventArgs e = new VdareaderStartLoopEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Name = name;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnStartLoop, e);
                    }
                    else {
                        this.OnStartLoop(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires when the starting of a loop is detected in a transaction set.")]
        public event EventHandler<VdareaderStartLoopEventArgs> OnStartLoop;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment)
        {
            // Like the other start events, plus a code value copied into _Code.
            if (OnStartTransaction != null) {
                VdareaderStartTransactionEventArgs e = new VdareaderStartTransactionEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._Tag = tag;
                e._ControlNumber = controlNumber;
                e._Code = code;
                e._FullSegment = fullSegment;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnStartTransaction, e);
                    }
                    else {
                        this.OnStartTransaction(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
        public event EventHandler<VdareaderStartTransactionEventArgs> OnStartTransaction;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition)
        {
            // Carries eight values copied straight into the args, including segment number,
            // element position and three separate error-code strings.
            if (OnWarning != null) {
                VdareaderWarningEventArgs e = new VdareaderWarningEventArgs();

                e.Charset = ((alviVia.JY)obj).j();

                e._WarnCode = warnCode;
                e._Message = message;
                e._SegmentNumber = segmentNumber;
                e._SegmentTag = segmentTag;
                e._TechnicalErrorCode = technicalErrorCode;
                e._SegmentErrorCode = segmentErrorCode;
                e._ElementErrorCode = elementErrorCode;
                e._ElementPosition = elementPosition;

                try
                {
                    if (InvokeThrough != null && !(InvokeThrough == System.Threading.SynchronizationContext.Current)) {
                        InvokeEvent(OnWarning, e);
                    }
                    else {
                        this.OnWarning(this, e);
                    }
                }
                catch(Exception ex)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
            }
        }

        [Description("Fires whenever a validation warning is encountered.")]
        public event EventHandler<VdareaderWarningEventArgs> OnWarning;

        #endregion

        //ErrorEvent
        private void ReportEventError(alviVia.Jqo ce)
        {
            // Raises OnError on the calling thread and never posts through InvokeThrough. Charset
            // is not set on these args, and the code and message come from the wrapped exception.
            if (OnError != null)
            {
                VdareaderErrorEventArgs e = new VdareaderErrorEventArgs();
                e._ErrorCode = ce.n();
                e._Description = ce.Message;
                OnError(this, e);
            }
        }

        //Special InvokeThrough exception handling
        private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
            // Holding syncObj for the whole post-and-wait means only one posted handler from this
            // instance is outstanding at a time; other threads that lock syncObj wait until the
            // handler has finished.
            lock (syncObj)
            {
                bool finished = false;
                Exception handlerError = null;

                // Post queues the delegate without waiting, so the loop below is what makes this
                // call synchronous for the caller.
                InvokeThrough.Post(
                    delegate (object obj)
                    {
                        try
                        {
                            // DynamicInvoke wraps a handler's own exception in
                            // TargetInvocationException; only its inner exception is kept, so the
                            // caller sees the handler's original exception type.
                            onEventDelegate.DynamicInvoke(this, onEventArgs);
                        }
                        catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                        finally
                        {
                            // Set in finally so the wait loop always ends, even when the handler
                            // throws. An exception thrown there is rethrown after the wait and
                            // caught by the firing method's catch block.
                            finished = true;
                        }
                    }, null
                );
                // The flag is checked again after every alviVia.Jq.I call on syncObj, which is
                // given 10 each time, until the posted delegate has set it.
                while (!finished)
                {
                    alviVia.Jq.I(syncObj, 10);
                }
                // Rethrown on the firing thread after the wait, where the firing method's catch
                // block wraps it in a Jqo.
                if (handlerError != null) throw handlerError;
            }
        }
        /// <summary>
        /// Gives httpCtx when it is set, otherwise the result of GetHttpContextBase; any exception
        /// while reading either one yields null.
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

        /// <summary>
        /// Static, so a value stored here would apply to every instance in the process.
        /// </summary>
        private static object httpCtx = null;
        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// Walks the inner-exception chain and rethrows the first TaskCanceledException it finds.
        /// Example: a Jqo whose InnerException is a TaskCanceledException reaches the caller as
        /// that TaskCanceledException; a Jqo with no such inner exception returns here and is
        /// wrapped by the caller.
        /// </summary>
        private void CheckCancelException(Exception e) {
            while(e != null)
            {
                if(e is System.Threading.Tasks.TaskCanceledException)
                    throw e;
                e = e.InnerException;
            }
        }
        #region Constructors and Destructors
            /// <summary>
            /// The parameterless, key-only and container-only constructors all pass nulls for what
            /// they lack to the two-argument constructor.
            /// </summary>
            public Vdareader()
                : this((System.ComponentModel.IContainer)null, null) {}

            public Vdareader(string rtk)
                : this((System.ComponentModel.IContainer)null, rtk) {}

            public Vdareader(System.ComponentModel.IContainer container)
                : this(container, null) {}

            /// <summary>
            /// Order matters: the component joins its container, then obj is built and given its
            /// starting values, and the license is validated last.
            /// </summary>
            public Vdareader(System.ComponentModel.IContainer container, string rtk) {
                if (container != null)
                   container.Add(this);
                // A Jqo thrown while setting the starting values is swallowed, so construction
                // goes on to the license step and obj keeps whatever state it reached.
                try
                {
                    syncObj = new object();
                    obj = new alviVia.Jwt(this, syncObj);
                    ((alviVia.JY)obj).E("IPWorksEDI");
                    obj.C("8797");
                    obj.P(0);
                    obj.j("");
                    obj.Y(0);
                    obj.S("");
                }
                catch (alviVia.Jqo)
                {}
                // The license branches are exclusive, and only the first one that matches runs: no
                // check needed, an explicit key, an HTTP-context runtime validation, or plain
                // LicenseManager validation.
                if (alviVia.JY.F())
                    rtk_pass = true; //nothing to check
                else if (rtk != null) {
                    // The key is stored before RTKCheck so the check uses it; a failure there
                    // propagates out of the constructor.
                    this.rtk = rtk;
                    RTKCheck();
                }
                else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                   // Locking on the LicenseManager type serializes this context swap across all
                   // instances in the process, because CurrentContext is process-wide.
                   lock (typeof(System.ComponentModel.LicenseManager)) {
                      System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
                      try {
                         // A temporary context is installed and locked so that Validate runs
                         // against it and it cannot be replaced during the call.
                         System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
                         System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                         System.ComponentModel.LicenseManager.Validate(typeof(Vdareader), this);
                      }
                      catch (System.Exception){}
                      finally {
                         // Unlock comes before the old context is restored, because LicenseManager
                         // refuses to change CurrentContext while it is locked.
                         System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                         System.ComponentModel.LicenseManager.CurrentContext = oldContext;
                      }
                   }
                }
                else lob = System.ComponentModel.LicenseManager.Validate(typeof(Vdareader), this);
            }

            /// <summary>
            /// Every public async method calls this before doing anything else. If the checker
            /// throws, rtk_pass stays false and the next method call tries again.
            /// </summary>
            private void RTKCheck()
            {
                if (!rtk_pass){
                    alviVia.M.k(69, typeof(Vdareader), rtk);
                    rtk_pass = true;
                }
            }

            /// <summary>
            /// Safe to call more than once for the license, because lob is cleared after disposal;
            /// obj is not cleared and is disposed on each call.
            /// </summary>
            private void MyDispose()
            {
                if (lob != null) {
                    lob.Dispose();
                    lob = null;
                }
                if (obj != null)
                    obj.Dispose();
            }

            /// <summary>
            /// MyDispose runs on every call, while the semaphores are disposed only once because
            /// disposed is checked first; base.Dispose runs in finally even if either step throws.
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
                finally
                {
                    base.Dispose(disposing);
                }
            }
        #endregion

        #region Properties

            [Description("Information about the component. Click to visit the product web page.")]
            [DefaultValue("IPWorks EDI 2022 - www.vendor.example")]
            [ParenthesizePropertyName(true)]
            [Editor("nsoftware.async.IPWorksEDI.AboutVdareaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
            public string About
            {
                // Returns a fixed descriptive string; it does not come from obj.
                get { return "IPWorks EDI 2022 [Build 8797]"; }
                // Accepts and discards any value, so designer serialization can write the property
                // without effect.
                set {}
            }

            [DefaultValue("")]
            [Category("VDAReader")]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
            [Browsable(false)]
            [Description("Runtime license key (derived automatically from the development license).")]
            public string RuntimeLicense
            {
                // Returns the stored key when it is non-empty; otherwise it tries to derive one,
                // keeps the result in rtk, and ignores any error so the getter itself never
                // throws.
                get
                {
                    if (rtk != null && rtk.Length > 0)
                        return rtk;
                    try
                    {
                        int count = 0;
                        rtk = alviVia.M.G(69, typeof(Vdareader), ref count);
                    }
                    catch (Exception)
                    {
                    }
                    // Falls back to an empty string when no key was stored or derived, so callers
                    // never get null.
                    return rtk ?? "";
                }
                // Null or empty values leave the key unchanged, while "-" clears it to null.
                // Example: setting "abc" stores "abc"; setting "" keeps "abc"; setting "-" first
                // stores "-" and then nulls it. Setting a key does not reset rtk_pass, so a key
                // check that already passed is not repeated.
                set
                {
                    if (value != null && value.Length > 0)
                        rtk = value;
                    if (value == "-")
                        rtk = null;
                }
            }

            [Description("If set to a valid Control, all event calls are synchronized through it.")]
            [DefaultValue(null)]
            [Browsable(true)]
            public System.Threading.SynchronizationContext InvokeThrough {
                // Plain field access; the Fire methods compare this with
                // SynchronizationContext.Current each time an event fires.
                get { return  invoker; }
                set { invoker = value;}
            }

            [Browsable(false)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Description("Gets or sets an object that can be used to synchronize access to this component.")]
            public object SyncRoot {
                // Both directions go through obj, so the value read back is whatever obj reports,
                // not a field kept here.
                get { return ((alviVia.JY)obj).k(); }
                set { obj.T(value); }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            [Description("When True, an internal object model of the EDI document is created.")]
            [Browsable(true)]
            [DefaultValue(VdareaderBuildDOMs.bdEntireDocument)]
            [Category("VDAReader")]
            public VdareaderBuildDOMs BuildDOM
            {
                // The integer from obj is cast straight to the enum; C# does not check that the
                // value is one of the enum's defined members.
                get
                {
                    try
                    {
                        // Each wrapper below converts the engine error (alviVia.Jqo) into
                        // IPWorksEDIVdareaderException, so callers catch one exception type per
                        // component. Other exception types pass through unchanged.
                        return (VdareaderBuildDOMs) obj.j();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
                set
                {
                    try
                    {
                        // The enum is passed to obj as its integer value; the constructor sets 0
                        // through the same call.
                        obj.P((int) value);
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("The version of the EDI specification.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public string EDIStandardVersion
            {
                get
                {
                    try
                    {
                        // Read-only; computed by obj on each read, not cached here.
                        return obj.E();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("Extra data that has not been parsed by the component.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public string ExtraData
            {
                get
                {
                    try
                    {
                        return obj.g();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("The data to parse.")]
            [Browsable(true)]
            public string InputData
            {
                get
                {
                    try
                    {
                        // Getter and setter use two different calls on obj; the constructor starts
                        // the data at an empty string through the setter's call.
                        return obj.P();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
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
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("The file to parse.")]
            [Browsable(false)]
            public string InputFile
            {
                get
                {
                    try
                    {
                        // InputFile has the same get/set structure as InputData but is hidden from
                        // the designer and not serialized.
                        return obj.t();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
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
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue(0L)]
            [Description("Current offset of the document being parsed.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public long Offset
            {
                get
                {
                    try
                    {
                        // Read-only position reported by obj; reading it does not move the parse.
                        return obj.F();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            [Category("VDAReader")]
            [DefaultValue(VdareaderSchemaFormats.schemaAutomatic)]
            [Description("The format of the schema file.")]
            [Browsable(true)]
            public VdareaderSchemaFormats SchemaFormat
            {
                get
                {
                    try
                    {
                        // The getter reads through obj cast to alviVia.Jed while the setter calls
                        // obj.Y directly; the constructor sets 0 through the setter's call.
                        return (VdareaderSchemaFormats) ((alviVia.Jed)obj).j();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
                set
                {
                    try
                    {
                        obj.Y((int) value);
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue(0)]
            [Description("Number of child elements of the current segment.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public int XChildren
            {
                get
                {
                    try
                    {
                        // Counts children of the segment obj currently points at, so the value
                        // depends on the last XPath or parse step.
                        return obj.BV();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            [Category("VDAReader")]
            [Description("Collection of elements in the current EDI segment.")]
            [Browsable(false)]
            public EDIElementList XElements
            {
                get
                {
                    try
                    {
                        // Each read builds a new EDIElementList around what obj returns; callers
                        // comparing two reads get two different list objects.
                        return new EDIElementList(obj.BF(), true);
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("Provides a way to point to a specific segment in the document.")]
            [Browsable(true)]
            public string XPath
            {
                get
                {
                    try
                    {
                        // XPath read and write both go to obj; the constructor sets it to an empty
                        // string, so a later read reflects obj's own value.
                        return obj.BN();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
                set
                {
                    try
                    {
                        obj.S(value);
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("The name of the current segment.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public string XSegment
            {
                get
                {
                    try
                    {
                        // The X-prefixed read-only properties that follow all report on the
                        // segment obj currently points at, and each rereads it on every access.
                        return obj.BB();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue(0)]
            [Description("The number of the current segment.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public int XSegmentNumber
            {
                get
                {
                    try
                    {
                        return obj.Bl();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue(VdareaderXSegmentTypes.stNone)]
            [Description("Indicates the current segment type.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public VdareaderXSegmentTypes XSegmentType
            {
                get
                {
                    try
                    {
                        // Same unchecked integer-to-enum cast as BuildDOM.
                        return (VdareaderXSegmentTypes) obj.Bj();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("The tag of the current segment.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public string XTag
            {
                get
                {
                    try
                    {
                        return obj.Bo();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            [Category("VDAReader")]
            [DefaultValue("")]
            [Description("The transaction code of the current segment.")]
            [Browsable(false)]
            [ReadOnly(true)]
            public string XTransactionCode
            {
                get
                {
                    try
                    {
                        return obj.BA();
                    }
                    catch (alviVia.Jqo ex)
                    {
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                }
            }
        #endregion

        #region Methods

            /// <summary>
            /// Allows developers to compile an XML schema to the internal binary format.
            /// </summary>
                public Task CompileSchema(string xsdSchema, string binSchema)
                {
                    // Each overload without a token passes CancellationToken.None, so the call can
                    // only end by completing or failing.
                    return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
                }

                /// <summary>
                /// This is the pattern every async method below follows: license check, per-method
                /// semaphore, token handed to obj, awaited call, then error conversion and cleanup
                /// in finally.
                /// </summary>
                public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken)
                {
                    // Runs before the semaphore wait, so a license failure throws without taking
                    // or leaking the slot.
                    RTKCheck();
                    // If WaitAsync is cancelled it throws before the try block, so the finally
                    // block's Release is not reached and the slot count stays correct.
                    if (!disposed)
                        await CompileSchemaGuard.WaitAsync(cancellationToken);
                    try {
                        // The token is given to obj immediately before the awaited call so the
                        // call can see cancellation.
                        obj.n(cancellationToken);
                        await obj.P(xsdSchema, binSchema);
                    }
                    catch (alviVia.Jqo ex) {
                        // A cancellation surfaces as TaskCanceledException rather than as the
                        // component's exception type; every other Jqo is wrapped.
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        // Resetting to CancellationToken.None on success and on failure keeps a
                        // spent token from reaching the next call made through obj.
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            CompileSchemaGuard.Release();
                    }
                }

            /// <summary>
            /// This method sets or retrieves configuration settings.
            /// </summary>
                public Task<string> Config(string configurationString)
                {
                    return Config(configurationString, CancellationToken.None);
                }

                public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
                {
                    // These named queries are matched exactly and case-sensitively, and they are
                    // answered before the license check and the semaphore, so they never reach
                    // obj.
                    if (configurationString == "NodeID")
                        return alviVia.wB.a();
                    if (configurationString == "BuildInfo")
                        return "22.0.8797";
                    if (configurationString == "MajorVersion")
                        return "22";
                    // Reports license details built from the stored key without reading it through
                    // RuntimeLicense.
                    if (configurationString == "LicenseInfo") {
                        return alviVia.M.W(69, typeof(Vdareader), rtk, "");
                    }
                    // Matches a setting of that name, ignoring leading whitespace and letter case,
                    // only when an '=' appears after the first character. Example: "
                    // usefipscompliantapi=true" matches, "UseFIPSCompliantAPI" without '=' does
                    // not; the string is still passed on to obj afterwards.
                    if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                        alviVia.M.N(rtk);
                    }
                    // From here Config follows the common pattern, but it reaches obj's token
                    // through the alviVia.JY cast, and its result is whatever obj returns for the
                    // string.
                    RTKCheck();
                    if (!disposed)
                        await ConfigGuard.WaitAsync(cancellationToken);
                    try {
                        ((alviVia.JY)obj).n(cancellationToken);
                        return await obj.U(configurationString);
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        ((alviVia.JY)obj).n(CancellationToken.None);
                        if (!disposed)
                            ConfigGuard.Release();
                    }
                }

            /// <summary>
            /// Returns a short description of the loaded schema.
            /// </summary>
                public Task<string> DisplaySchemaInfo()
                {
                    return DisplaySchemaInfo(CancellationToken.None);
                }

                public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken)
                {
                    // Same license, guard, token and error pattern as CompileSchema; the returned
                    // text comes straight from obj.
                    RTKCheck();
                    if (!disposed)
                        await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        return await obj.L();
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            DisplaySchemaInfoGuard.Release();
                    }
                }

            /// <summary>
            /// Returns a string that contains the current EDI Segment encoded as XML.
            /// </summary>
                public Task<string> DisplayXMLInfo()
                {
                    return DisplayXMLInfo(CancellationToken.None);
                }

                public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken)
                {
                    // Same pattern; the text describes the segment obj currently points at, so its
                    // content depends on an earlier parse or XPath step.
                    RTKCheck();
                    if (!disposed)
                        await DisplayXMLInfoGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        return await obj.BP();
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            DisplayXMLInfoGuard.Release();
                    }
                }

            /// <summary>
            /// Flushes the specified data before finishing the parsing operation.
            /// </summary>
                public Task Flush()
                {
                    return Flush(CancellationToken.None);
                }

                public async Task Flush(CancellationToken cancellationToken)
                {
                    // Same pattern around a call with no arguments and no result.
                    RTKCheck();
                    if (!disposed)
                        await FlushGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        await obj.Bc();
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            FlushGuard.Release();
                    }
                }

            /// <summary>
            /// This method generates a functional acknowledgement for the parsed EDI document.
            /// </summary>
                public Task<string> GenerateAck()
                {
                    return GenerateAck(CancellationToken.None);
                }

                public async Task<string> GenerateAck(CancellationToken cancellationToken)
                {
                    // Same pattern; the acknowledgement text is returned exactly as obj produces
                    // it.
                    RTKCheck();
                    if (!disposed)
                        await GenerateAckGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        return await obj.BK();
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            GenerateAckGuard.Release();
                    }
                }

            /// <summary>
            /// This method returns the existence of the XPath field in the input document.
            /// </summary>
                public  Task<bool> HasXPath(string XPath)
                {
                    return HasXPath(XPath, CancellationToken.None);
                }

                public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken)
                {
                    // Same pattern, returning obj's boolean for the given path.
                    RTKCheck();
                    if (!disposed)
                        await HasXPathGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        return await obj.H(XPath);
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            HasXPathGuard.Release();
                    }
                }

            /// <summary>
            /// This methods loads and compiles a standard XML schema.
            /// </summary>
                public Task LoadSchema(string fileName)
                {
                    return LoadSchema(fileName, CancellationToken.None);
                }

                public async Task LoadSchema(string fileName, CancellationToken cancellationToken)
                {
                    // Same pattern with a file name; errors from obj are wrapped, and a
                    // cancellation passes through as TaskCanceledException.
                    RTKCheck();
                    if (!disposed)
                        await LoadSchemaGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        await obj.If(fileName);
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            LoadSchemaGuard.Release();
                    }
                }

            /// <summary>
            /// This method loads and compiles a standard XML schema.
            /// </summary>
                public Task LoadSchemaStream(System.IO.Stream schemaStream)
                {
                    return LoadSchemaStream(schemaStream, CancellationToken.None);
                }

                public async Task LoadSchemaStream(System.IO.Stream schemaStream, CancellationToken cancellationToken)
                {
                    RTKCheck();
                    if (!disposed)
                        await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        // The caller's Stream is handed to obj through an explicit cast to
                        // alviVia.JaJ before the call.
                        await obj.IJ((alviVia.JaJ)schemaStream);
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            LoadSchemaStreamGuard.Release();
                    }
                }

            /// <summary>
            /// This method starts or continues parsing the input EDI document.
            /// </summary>
                public Task Parse()
                {
                    return Parse(CancellationToken.None);
                }

                public async Task Parse(CancellationToken cancellationToken)
                {
                    // Parse has its own guard, so two overlapping Parse calls run in sequence, but
                    // a Reset or SetInputStream call is not held back by ParseGuard.
                    RTKCheck();
                    if (!disposed)
                        await ParseGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        await obj.Bm();
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            ParseGuard.Release();
                    }
                }

            /// <summary>
            /// Resets the component.
            /// </summary>
                public Task Reset()
                {
                    return Reset(CancellationToken.None);
                }

                public async Task Reset(CancellationToken cancellationToken)
                {
                    // Same pattern; Reset is guarded only against other Reset calls on this
                    // instance.
                    RTKCheck();
                    if (!disposed)
                        await ResetGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        await obj.Bd();
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            ResetGuard.Release();
                    }
                }

            /// <summary>
            /// This method sets the input stream.
            /// </summary>
                public Task SetInputStream(System.IO.Stream inputStream)
                {
                    return SetInputStream(inputStream, CancellationToken.None);
                }

                public async Task SetInputStream(System.IO.Stream inputStream, CancellationToken cancellationToken)
                {
                    RTKCheck();
                    if (!disposed)
                        await SetInputStreamGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        // Same explicit cast to alviVia.JaJ as LoadSchemaStream, applied to the
                        // input stream.
                        await obj.M((alviVia.JaJ)inputStream);
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            SetInputStreamGuard.Release();
                    }
                }

            /// <summary>
            /// Sets an XPath expression.
            /// </summary>
                public  Task<bool> TryXPath(string xpath)
                {
                    return TryXPath(xpath, CancellationToken.None);
                }

                public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken)
                {
                    // Same pattern as HasXPath with its own separate guard, so the two can
                    // overlap.
                    RTKCheck();
                    if (!disposed)
                        await TryXPathGuard.WaitAsync(cancellationToken);
                    try {
                        obj.n(cancellationToken);
                        return await obj.V(xpath);
                    }
                    catch (alviVia.Jqo ex) {
                        CheckCancelException(ex);
                        throw new IPWorksEDIVdareaderException(ex);
                    }
                    finally {
                        obj.n(CancellationToken.None);
                        if (!disposed)
                            TryXPathGuard.Release();
                    }
                }
        #endregion
    }
}
