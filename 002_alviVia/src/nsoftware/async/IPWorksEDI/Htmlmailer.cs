/*
 * Wraps an inner ht object, held in obj, behind a System.ComponentModel.Component with awaitable
 * methods, properties and events, and its property descriptions point to composing an HTML message
 * and delivering it to a mail server. Each public async method first runs the license check once,
 * then takes its own single-slot semaphore and hands the caller's token to obj through n. It then
 * awaits one obj call and converts alviVia.Jqo failures into IPWorksEDIHtmlmailerException, unless
 * a TaskCanceledException is buried inside. Properties forward straight to obj getters and setters
 * with the same exception conversion. obj raises events back through the public Fire* methods,
 * which can marshal handlers onto the InvokeThrough context.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using nsoftware.async.IPWorksEDI;
using alviVia;

#pragma warning disable CS1591, CS0067

namespace nsoftware.@async.IPWorksEDI {
    /// <summary>
    /// DefaultEvent makes OnTransfer the event a designer opens by default, and LicenseProvider
    /// names the provider that LicenseManager.Validate consults in the constructor's last two
    /// branches. The class implements oh and ae so that obj can call back into it; the Fire*
    /// methods below are the public entry points for those callbacks.
    /// </summary>
    [DefaultEvent("OnTransfer")]
    [LicenseProvider(typeof(HtmlmailerExtraValues))]
    public class Htmlmailer : System.ComponentModel.Component, alviVia.oh, ae {
        /// <summary>
        /// Inner ht instance that does all the work. It is created once in the constructor with
        /// this component and syncObj, and released in MyDispose. Nearly every member of the class
        /// reads or writes it, so it must be non-null before any method, property or event runs.
        /// </summary>
        private ht obj;
        /// <summary>
        /// Shared lock object. It is handed to obj at construction, InvokeEvent locks on it while a
        /// handler runs on another context, and it is passed to Jq.I while waiting.
        /// </summary>
        private object syncObj;

        /// <summary>
        /// Convenience overload that cannot be cancelled; it forwards with CancellationToken.None,
        /// and every parameterless async overload below follows the same shape.
        /// </summary>
        public async Task AddAttachment(string fileName) {
            await this.AddAttachment(fileName, CancellationToken.None);
        }

        /// <summary>
        /// Shows the pattern every async method in the class repeats: license check, wait on the
        /// method's own semaphore, skip the work if disposed, bracket the obj call with n(token)
        /// and n(None), and convert errors. The semaphores are separate per method, so
        /// AddAttachment calls are serialized with each other but can overlap with, say, Send.
        /// </summary>
        public async Task AddAttachment(string fileName, CancellationToken cancellationToken) {
            // License check is lazy and happens once per instance; after RTKCheck succeeds
            // rtk_pass stays true and later calls skip it.
            if (!rtk_pass) RTKCheck();
            // Records whether WaitAsync actually granted the slot, so the finally block releases
            // only a slot this call owns. If the wait is cancelled, the flag stays false and the
            // semaphore count is left untouched.
            bool addAttachmentHeld = false;
            try {
                // A cancelled token makes WaitAsync throw OperationCanceledException, which is not
                // an alviVia.Jqo, so it passes the catch below unwrapped. After Dispose the
                // semaphore is disposed and WaitAsync throws ObjectDisposedException, which also
                // passes through.
                await this.AddAttachmentGuard.WaitAsync(cancellationToken);
                addAttachmentHeld = true;
                // Covers a Dispose that lands while this call was waiting for the slot; in that
                // case the method returns without touching obj.
                if (!disposed) {
                    // The caller's token is given to obj through n right before the work, and the
                    // finally block always calls n again with CancellationToken.None.
                    obj.n(cancellationToken);
                    await this.obj.L(fileName);
                    return;
                }
            } catch(alviVia.Jqo e) {
                // If a TaskCanceledException sits anywhere in the chain, CheckCancelException
                // rethrows it, so callers see cancellation as cancellation rather than as a
                // component error.
                CheckCancelException(e);
                // Any other library failure is wrapped in the public exception type; exceptions
                // that are not alviVia.Jqo are not caught here.
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                // Runs on success, failure and early return alike, so the token handed over above
                // is replaced with CancellationToken.None before the call ends.
                obj.n(CancellationToken.None);
                // Release is skipped once disposed is set because Dispose has already disposed
                // this semaphore and Release on it would throw ObjectDisposedException; it is also
                // skipped when the slot was never acquired.
                if (!disposed && addAttachmentHeld) AddAttachmentGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of CalcMessageText; it runs with no cancellation.
        /// </summary>
        public async Task CalcMessageText() {
            await this.CalcMessageText(CancellationToken.None);
        }

        /// <summary>
        /// Same guard and error pattern as AddAttachment, serialized on CalcMessageTextGuard, with
        /// the work done by obj.k().
        /// </summary>
        public async Task CalcMessageText(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool calcMessageTextHeld = false;
            try {
                await this.CalcMessageTextGuard.WaitAsync(cancellationToken);
                calcMessageTextHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.k();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && calcMessageTextHeld) CalcMessageTextGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of Config; it runs with no cancellation.
        /// </summary>
        public async Task<string> Config(string configurationString) {
            return await this.Config(configurationString, CancellationToken.None);
        }

        /// <summary>
        /// Reads or sets a named setting. A few fixed names are answered locally, and everything
        /// else goes to obj.U under ConfigGuard; it returns null when the instance is disposed.
        /// </summary>
        public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
            // The four keys below return at once, before RTKCheck and without taking ConfigGuard,
            // so they work even when no license check has run. Matching is exact and
            // case-sensitive: "buildinfo" falls through to obj.U.
            if (null != configurationString)
                switch (configurationString) {
                case "NodeID":
                    // Returns whatever alviVia.wB.a() produces; the value is not interpreted here.
                    return alviVia.wB.a();
                case "BuildInfo":
                    // Fixed build string, matching the About text and the version passed to obj.C
                    // in the constructor.
                    return "22.0.8797";
                case "MajorVersion":
                    return "22";
                case "LicenseInfo":
                    // Passes the stored rtk and an empty string to alviVia.M.W with the same 42
                    // and component type used by RTKCheck and RuntimeLicense.
                    return alviVia.M.W(42, typeof(Htmlmailer), rtk, "");
                }
            // A UseFIPSCompliantAPI assignment triggers alviVia.M.N(rtk) before the usual path.
            // Leading whitespace and letter case are ignored, and '=' must appear after the first
            // character: "  usefipscompliantapi=true" triggers it, while a bare
            // "UseFIPSCompliantAPI" query does not. The string is still forwarded to obj.U
            // afterwards.
            if (null != configurationString && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
                alviVia.M.N(rtk);

            // License check runs only for strings not answered by the switch above.
            if (!rtk_pass) RTKCheck();
            bool configHeld = false;
            try {
                await this.ConfigGuard.WaitAsync(cancellationToken);
                configHeld = true;
                if (!disposed) {
                    ((alviVia.JY)obj).n(cancellationToken);
                    // Unlike the other methods, Config casts obj to alviVia.JY for the n calls;
                    // the guard, disposal and release handling are the same.
                    string ret_val = await this.obj.U(configurationString);
                    return ret_val;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                ((alviVia.JY)obj).n(CancellationToken.None);
                if (!disposed && configHeld) ConfigGuard.Release();
            }
            // Reached only when disposed was set by the time the slot was granted; the caller then
            // gets null.
            return default(string);
        }

        /// <summary>
        /// Parameterless form of Connect; it runs with no cancellation.
        /// </summary>
        public async Task Connect() {
            await this.Connect(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on ConnectGuard, with the work done by obj.AA(). Connect
        /// and Disconnect use different semaphores, so one does not wait for the other.
        /// </summary>
        public async Task Connect(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool connectHeld = false;
            try {
                await this.ConnectGuard.WaitAsync(cancellationToken);
                connectHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.AA();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && connectHeld) ConnectGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of Disconnect; it runs with no cancellation.
        /// </summary>
        public async Task Disconnect() {
            await this.Disconnect(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on DisconnectGuard, with the work done by obj.AW().
        /// </summary>
        public async Task Disconnect(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool disconnectHeld = false;
            try {
                await this.DisconnectGuard.WaitAsync(cancellationToken);
                disconnectHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.AW();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && disconnectHeld) DisconnectGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of DoEvents; it runs with no cancellation.
        /// </summary>
        public async Task DoEvents() {
            await this.DoEvents(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on DoEventsGuard, with the work done by obj.m().
        /// </summary>
        public async Task DoEvents(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool doEventsHeld = false;
            try {
                await this.DoEventsGuard.WaitAsync(cancellationToken);
                doEventsHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.m();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && doEventsHeld) DoEventsGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of Interrupt; it runs with no cancellation.
        /// </summary>
        public async Task Interrupt() {
            await this.Interrupt(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on InterruptGuard, with the work done by obj.bv().
        /// Because InterruptGuard is separate from SendGuard and ConnectGuard, an Interrupt call is
        /// not held back by a Send or Connect already in progress.
        /// </summary>
        public async Task Interrupt(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool interruptHeld = false;
            try {
                await this.InterruptGuard.WaitAsync(cancellationToken);
                interruptHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.bv();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && interruptHeld) InterruptGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of ProcessQueue; it runs with no cancellation.
        /// </summary>
        public async Task ProcessQueue(string queueDir) {
            await this.ProcessQueue(queueDir, CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on ProcessQueueGuard; queueDir is passed to obj.o
        /// unchanged, with no null or path check here.
        /// </summary>
        public async Task ProcessQueue(string queueDir, CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool processQueueHeld = false;
            try {
                await this.ProcessQueueGuard.WaitAsync(cancellationToken);
                processQueueHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.o(queueDir);
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && processQueueHeld) ProcessQueueGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of Queue; it runs with no cancellation.
        /// </summary>
        public async Task<string> Queue(string queueDir) {
            return await this.Queue(queueDir, CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on QueueGuard; it returns the string produced by
        /// obj.w(queueDir), or null when the instance is disposed.
        /// </summary>
        public async Task<string> Queue(string queueDir, CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool queueHeld = false;
            try {
                await this.QueueGuard.WaitAsync(cancellationToken);
                queueHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    string ret_val = await this.obj.w(queueDir);
                    return ret_val;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && queueHeld) QueueGuard.Release();
            }
            return default(string);
        }

        /// <summary>
        /// Parameterless form of Reset; it runs with no cancellation.
        /// </summary>
        public async Task Reset() {
            await this.Reset(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on ResetGuard; it calls the parameterless obj.U overload,
        /// not the string overload Config uses.
        /// </summary>
        public async Task Reset(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool resetHeld = false;
            try {
                await this.ResetGuard.WaitAsync(cancellationToken);
                resetHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.U();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && resetHeld) ResetGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of ResetHeaders; it runs with no cancellation.
        /// </summary>
        public async Task ResetHeaders() {
            await this.ResetHeaders(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on ResetHeadersGuard, with the work done through obj cast
        /// to alviVia.qJ.
        /// </summary>
        public async Task ResetHeaders(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool resetHeadersHeld = false;
            try {
                await this.ResetHeadersGuard.WaitAsync(cancellationToken);
                resetHeadersHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await ((alviVia.qJ)this.obj).D();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && resetHeadersHeld) ResetHeadersGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of Send; it runs with no cancellation.
        /// </summary>
        public async Task Send() {
            await this.Send(CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on SendGuard, with the work done by obj.KI(). While it
        /// runs, the Fire* callbacks below may be raised from inside that call.
        /// </summary>
        public async Task Send(CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool sendHeld = false;
            try {
                await this.SendGuard.WaitAsync(cancellationToken);
                sendHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.KI();
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && sendHeld) SendGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of SendCommand; it runs with no cancellation.
        /// </summary>
        public async Task SendCommand(string command) {
            await this.SendCommand(command, CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on SendCommandGuard; command goes unchanged to obj cast
        /// to alviVia.qJ.
        /// </summary>
        public async Task SendCommand(string command, CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool sendCommandHeld = false;
            try {
                await this.SendCommandGuard.WaitAsync(cancellationToken);
                sendCommandHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await ((alviVia.qJ)this.obj).B(command);
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && sendCommandHeld) SendCommandGuard.Release();
            }
        }

        /// <summary>
        /// Parameterless form of SetMessageHTMLStream; it runs with no cancellation.
        /// </summary>
        public async Task SetMessageHTMLStream(Stream messageStream) {
            await this.SetMessageHTMLStream(messageStream, CancellationToken.None);
        }

        /// <summary>
        /// Same guard pattern, serialized on SetMessageHTMLStreamGuard; messageStream goes to obj.V
        /// through an explicit cast to alviVia.JaJ.
        /// </summary>
        public async Task SetMessageHTMLStream(Stream messageStream, CancellationToken cancellationToken) {
            if (!rtk_pass) RTKCheck();
            bool setMessageHTMLStreamHeld = false;
            try {
                await this.SetMessageHTMLStreamGuard.WaitAsync(cancellationToken);
                setMessageHTMLStreamHeld = true;
                if (!disposed) {
                    obj.n(cancellationToken);
                    await this.obj.V((alviVia.JaJ)messageStream);
                    return;
                }
            } catch(alviVia.Jqo e) {
                CheckCancelException(e);
                throw new IPWorksEDIHtmlmailerException(e);
            } finally {
                obj.n(CancellationToken.None);
                if (!disposed && setMessageHTMLStreamHeld) SetMessageHTMLStreamGuard.Release();
            }
        }

        /// <summary>
        /// Static key passed to LicenseManager.LockContext and UnlockContext, so only code holding
        /// this same object can unlock the context during validation.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Set once by Dispose. The async methods check it to skip the work and to avoid releasing
        /// disposed semaphores.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// True once the license check has passed or JY.F() reported true at construction; every
        /// async method reads it before calling RTKCheck.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Runtime key from the constructor or RuntimeLicense, or looked up lazily by the
        /// RuntimeLicense getter; null means none is set.
        /// </summary>
        private String rtk;
        /// <summary>
        /// Static slot consulted first by GetHttpContext.
        /// </summary>
        private static object httpCtx;
        /// <summary>
        /// License object returned by LicenseManager.Validate in the constructor's last branch;
        /// MyDispose disposes and clears it.
        /// </summary>
        private System.ComponentModel.License lob = null;
        /// <summary>
        /// Returns httpCtx when set, otherwise GetHttpContextBase(); any exception becomes null, so
        /// the constructor's web-service branch is simply skipped instead of failing.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }
        /// <summary>
        /// Supplies the fallback for GetHttpContext and returns null.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }
        
        /// <summary>
        /// One single-slot semaphore per async method (initial count 1, maximum 1). Each one lets
        /// only one call of that method run at a time, while different methods do not block each
        /// other. All are disposed together in Dispose.
        /// </summary>
        private System.Threading.SemaphoreSlim AddAttachmentGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim CalcMessageTextGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ProcessQueueGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim QueueGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ResetHeadersGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim SendCommandGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim SetMessageHTMLStreamGuard = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Walks the InnerException chain from the outermost exception inward and throws the first
        /// TaskCanceledException it meets. If none is found it returns normally and the caller
        /// wraps the original exception. For example, Jqo → IOException → TaskCanceledException
        /// rethrows the third one; a null argument returns at once.
        /// </summary>
        private void CheckCancelException(Exception e) {
            while (e != null) {
                if (e is System.Threading.Tasks.TaskCanceledException) {
                    throw e;
                }
                // Moves one level inward; the loop ends when the chain runs out.
                e = e.InnerException;
            }
        }

        /// <summary>
        /// Default constructor with no container and no runtime key, so licensing falls through to
        /// the LicenseManager branches unless JY.F() is true.
        /// </summary>
        public Htmlmailer() : this((IContainer)null, (string) null) { }
        
        /// <summary>
        /// Takes an explicit runtime key, which makes the constructor run RTKCheck at once instead
        /// of using LicenseManager.
        /// </summary>
        public Htmlmailer(string rtk) : this((IContainer)null, rtk) { }
        
        /// <summary>
        /// Registers with a designer container and passes no runtime key.
        /// </summary>
        public Htmlmailer(IContainer container) : this(container, (string) null) { }
        
        /// <summary>
        /// All other constructors end up here. Order matters: obj is built and given its defaults
        /// first, then the license path is chosen.
        /// </summary>
        public Htmlmailer(IContainer container, string rtk)
            :base() {
            // Adding to the container lets the container dispose this component along with itself.
            if (container != null)
                container.Add(this);
            try {
                // syncObj has to exist before obj, because ht receives it and InvokeEvent later
                // locks on the same object.
                syncObj = new object();
                obj = new ht(this, syncObj);
                ((alviVia.JY)obj).E("IPWorksEDI");
                // Gives obj the build number that Config reports as BuildInfo.
                obj.C("8797");
                
                // Initial values that match the DefaultValue attributes on the properties below
                // (AuthMechanism, ParseHTML true, Timeout 60, and so on), so a designer sees them
                // as unchanged. If either side changes, keep the other in step, or designers will
                // serialize values that look changed.
                obj.KQ((int)HtmlmailerAuthMechanisms.amUserPassword);
                obj.oS("");
                obj.on("");
                obj.oP("");
                obj.ox("");
                obj.oh((int)HtmlmailerImportances.miUnspecified);
                obj.om("");
                obj.q("");
                obj.Qr("");
                obj.PD(true);
                obj.oD((int)HtmlmailerPriorities.epUnspecified);
                obj.ma("");
                obj.oB("");
                obj.ov("");
                obj.oj((int)HtmlmailerSensitivities.esUnspecified);
                obj.Da((int)HtmlmailerSSLProviders.sslpAutomatic);
                obj.bc((int)HtmlmailerSSLStartModes.sslNone);
                obj.oG("");
                // Timeout starts at 60, the same as the Timeout property's DefaultValue.
                obj.cv(60);
                
            }
            catch(alviVia.Jqo) {
                
            }
            // If JY.F() is true, no license check is run and rtk_pass is set at once, so later
            // calls never invoke RTKCheck.
            if (JY.F())
                rtk_pass = true;
            else if (null != rtk) {
                // An explicit key is stored and checked right away; if RTKCheck throws, the
                // exception leaves the constructor with obj already created.
                this.rtk = rtk;
                // rtk_pass becomes true only if RTKCheck completes.
                RTKCheck();
            }
            // If instantiated via webservice.
            else if ((null != GetHttpContext()) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
            {
                // Web-service branch: it temporarily swaps the process-wide
                // LicenseManager.CurrentContext, so the swap is done under a lock on
                // typeof(LicenseManager). Any validation failure is swallowed, and rtk_pass stays
                // false for the lazy check on first use. Otherwise the final else validates
                // normally and keeps the result in lob for MyDispose.
                lock (typeof(LicenseManager))
                {
                    // Save the previous license context
                    LicenseContext saveLicenseContext = LicenseManager.CurrentContext;
                    try
                    {
                        // Replaces the current context with an alviVia.e instance for this one
                        // Validate call only.
                        LicenseManager.CurrentContext = new alviVia.e();
                        
                        // Locking the context with licenseManagerLock prevents others from
                        // changing CurrentContext until the matching unlock.
                        LicenseManager.LockContext(licenseManagerLock);
                        
                        // The returned license object is discarded in this branch, so lob stays
                        // null here.
                        LicenseManager.Validate(typeof(Htmlmailer), this);            		
                    }
                    catch (Exception) { }
                    finally
                    {
                        // Unlock comes before the restore because CurrentContext cannot be
                        // assigned while the context is locked; the finally block makes both run
                        // even after a validation failure.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        // Puts back the saved context so other components see it unchanged.
                        LicenseManager.CurrentContext = saveLicenseContext;
                    }
                }   
            }
            else
                lob = LicenseManager.Validate(typeof(Htmlmailer), this);
        }

        
        /// <summary>Information about the component.  Click to visit the product web page.</summary>
        [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        [Editor("nsoftware.async.IPWorksEDI.AboutHtmlmailerTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public String About {
            // Always returns fixed text, whatever was assigned.
            get {
                return "IPWorks EDI 2022 [Build 8797]";
            }
            // The setter discards the value, so assignments from a designer or from code have no
            // effect.
            set { return; }
        }
        
        /// <summary>Runtime license key (derived automatically from the development license).</summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Category("HTMLMailer")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public String RuntimeLicense {
            // Returns the stored key when it is non-empty. Otherwise it asks alviVia.M.G with the
            // same 42 and type used by RTKCheck, swallowing any failure, and yields "" rather than
            // null when no key results.
            get {  if ((object) this.rtk != null && this.rtk.Length > 0) return this.rtk; else try {
                int c = 0;           
                // c is passed by reference and not read afterwards.
                this.rtk = alviVia.M.G(42, typeof(Htmlmailer), ref c);
                } catch { } return this.rtk ?? ""; }
            // A null or empty value leaves the stored key unchanged, and "-" clears it.
            set {
                // Null or "" is ignored here, so the property cannot be emptied with an empty
                // string.
                if(null != value && value.Length > 0) this.rtk = value;
                // Runs after the line above: for "-", rtk first becomes "-" (length 1) and is then
                // set to null, so the next read performs the lookup again.
                if(value == "-") this.rtk = null;
            }
        }

        /// <summary>
        /// Runs alviVia.M.k with the current rtk once. If M.k throws, rtk_pass stays false and the
        /// next public call tries again.
        /// </summary>
        void RTKCheck()
        {
            if (!rtk_pass)
            {
                // Uses whatever is in rtk, which can be null when no key was set.
                alviVia.M.k(42, typeof(Htmlmailer), rtk);
                rtk_pass = true;
            }
        }
        
        /// <summary>
        /// Releases the license object and obj. It is called on every Dispose, not only the first,
        /// so lob is nulled after disposal to avoid disposing it twice.
        /// </summary>
        private void MyDispose() {
            if(null != lob) {
                lob.Dispose();
                lob = null;
            }
            // obj is disposed but not set to null, so on a repeated Dispose obj.Dispose runs
            // again.
            if (null != this.obj) this.obj.Dispose();
        }
        
        /// <summary>
        /// MyDispose runs every time, while the semaphores are disposed only on the first call,
        /// guarded by the disposed flag.
        /// </summary>
        protected override void Dispose(bool disposing) {
            
            try
            {
                // Runs before disposed is set, so an async call already past its disposed check
                // may still be using obj while it is disposed.
                MyDispose();
                if(!disposed) {
                    // Setting the flag before disposing the semaphores makes async calls finishing
                    // now skip Release instead of calling it on a disposed semaphore.
                    disposed = true;
                    
                    AddAttachmentGuard.Dispose();
                    CalcMessageTextGuard.Dispose();
                    ConfigGuard.Dispose();
                    ConnectGuard.Dispose();
                    DisconnectGuard.Dispose();
                    DoEventsGuard.Dispose();
                    InterruptGuard.Dispose();
                    ProcessQueueGuard.Dispose();
                    QueueGuard.Dispose();
                    ResetGuard.Dispose();
                    ResetHeadersGuard.Dispose();
                    SendGuard.Dispose();
                    SendCommandGuard.Dispose();
                    SetMessageHTMLStreamGuard.Dispose();
                }

            }
            finally {
                // In finally, so the base Component cleanup, including removal from its container,
                // happens even if MyDispose throws.
                base.Dispose(disposing);
            }
        }
        
        /// <summary>This event is fired to indicate changes in the connection state.</summary>
        [Description("This event is fired to indicate changes in the connection state.")]
        public event EventHandler<HtmlmailerConnectionStatusEventArgs> OnConnectionStatus;
        /// <summary>
        /// Called by obj to raise OnConnectionStatus. The arguments are built only when someone is
        /// subscribed, and Charset is read from obj each time. Handlers run on the InvokeThrough
        /// context when it is set and differs from the current one; otherwise they run directly.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
            if (OnConnectionStatus != null) {
              HtmlmailerConnectionStatusEventArgs e = new HtmlmailerConnectionStatusEventArgs();
              // Every event args object gets Charset from obj cast to alviVia.JY, taken at the
              // moment the event fires.
              e.Charset = ((alviVia.JY)this.obj).j();
              e._ConnectionEvent = connectionEvent;
              e._StatusCode = statusCode;
              e._Description = description;
              try {
                // When invoker equals SynchronizationContext.Current, the handler is called
                // directly, because that caller is already on the target context and waiting
                // inside InvokeEvent would be pointless.
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnConnectionStatus, e );
                } else {
                    OnConnectionStatus(this, e);
                }
              }
              catch (Exception ex) {
                // A handler failure is turned into an alviVia.Jqo with code -1 and the handler's
                // message appended, so it can be reported through OnError and handed to obj.
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
                // Subscribers to OnError hear about failures in other handlers; ReportEventError
                // calls OnError directly, without InvokeThrough marshalling.
                ReportEventError(ce);
                // Hands the wrapped failure to obj.N.
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>This event is fired when the message text completes transferring.</summary>
        [Description("This event is fired when the message text completes transferring.")]
        public event EventHandler<HtmlmailerEndTransferEventArgs> OnEndTransfer;
        /// <summary>
        /// Raises OnEndTransfer for obj with the direction value passed through unchanged; dispatch
        /// and handler-error handling match FireConnectionStatus.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEndTransfer(int direction) {
            if (OnEndTransfer != null) {
              HtmlmailerEndTransferEventArgs e = new HtmlmailerEndTransferEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._Direction = direction;
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnEndTransfer, e );
                } else {
                    OnEndTransfer(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
                ReportEventError(ce);
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>Information about errors during data delivery.</summary>
        [Description("Information about errors during data delivery.")]
        public event EventHandler<HtmlmailerErrorEventArgs> OnError;
        /// <summary>
        /// Raises OnError for obj. Dispatch matches the other Fire methods, except that a failing
        /// OnError handler is not routed back through ReportEventError, which would call OnError
        /// again.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
              HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._ErrorCode = errorCode;
              e._Description = description;
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnError, e );
                } else {
                    OnError(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                // Only obj.N receives the wrapped failure here.
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>Traces the commands sent to the mail server, and the respective replies.</summary>
        [Description("Traces the commands sent to the mail server, and the respective replies.")]
        public event EventHandler<HtmlmailerPITrailEventArgs> OnPITrail;
        /// <summary>
        /// Raises OnPITrail with a direction and a message string; dispatch and error handling
        /// match FireConnectionStatus.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePITrail(int direction, string message) {
            if (OnPITrail != null) {
              HtmlmailerPITrailEventArgs e = new HtmlmailerPITrailEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._Direction = direction;
              e._Message = message;
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnPITrail, e );
                } else {
                    OnPITrail(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
                ReportEventError(ce);
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>Fired after the server presents its certificate to the client.</summary>
        [Description("Fired after the server presents its certificate to the client.")]
        public event EventHandler<HtmlmailerSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
        /// <summary>
        /// Raises OnSSLServerAuthentication. The one-element accept array carries the accept
        /// decision in and out: its first element seeds the event args, and whatever the handlers
        /// leave there is written back for obj to read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null) {
              HtmlmailerSSLServerAuthenticationEventArgs e = new HtmlmailerSSLServerAuthenticationEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._CertEncodedB = certEncoded;
              e._CertSubject = certSubject;
              e._CertIssuer = certIssuer;
              e._Status = status;
              // Only accept[0] is used; an empty array would throw IndexOutOfRangeException here,
              // before any handler runs.
              e._Accept = accept[0];
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnSSLServerAuthentication, e );
                } else {
                    OnSSLServerAuthentication(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
                ReportEventError(ce);
                this.obj.N(ce);
              }
              // Runs after the try/catch, so the decision is written back even when a handler
              // threw. For example, accept[0] starts false, a handler sets the args' accept flag
              // to true, and accept[0] ends true.
              accept[0] = e._Accept;
            }
        }
        
        /// <summary>Shows the progress of the secure connection.</summary>
        [Description("Shows the progress of the secure connection.")]
        public event EventHandler<HtmlmailerSSLStatusEventArgs> OnSSLStatus;
        /// <summary>
        /// Raises OnSSLStatus with a single message string; dispatch and error handling match
        /// FireConnectionStatus.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (OnSSLStatus != null) {
              HtmlmailerSSLStatusEventArgs e = new HtmlmailerSSLStatusEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._Message = message;
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnSSLStatus, e );
                } else {
                    OnSSLStatus(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
                ReportEventError(ce);
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>Fired when the message text starts transferring.</summary>
        [Description("Fired when the message text starts transferring.")]
        public event EventHandler<HtmlmailerStartTransferEventArgs> OnStartTransfer;
        /// <summary>
        /// Raises OnStartTransfer with the direction value; dispatch and error handling match
        /// FireConnectionStatus.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStartTransfer(int direction) {
            if (OnStartTransfer != null) {
              HtmlmailerStartTransferEventArgs e = new HtmlmailerStartTransferEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._Direction = direction;
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnStartTransfer, e );
                } else {
                    OnStartTransfer(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
                ReportEventError(ce);
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>Fired while the message text gets transferred to MailServer .</summary>
        [Description("Fired while the message text gets transferred to MailServer .")]
        public event EventHandler<HtmlmailerTransferEventArgs> OnTransfer;
        /// <summary>
        /// Raises OnTransfer with the byte count as a long, the percentage and the raw text bytes.
        /// The byte array is handed to the args as given, without a copy here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (OnTransfer != null) {
              HtmlmailerTransferEventArgs e = new HtmlmailerTransferEventArgs();
              e.Charset = ((alviVia.JY)this.obj).j();
              e._Direction = direction;
              e._BytesTransferred = bytesTransferred;
              e._PercentDone = percentDone;
              e._TextB = text;
              try {
                if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                    InvokeEvent( OnTransfer, e );
                } else {
                    OnTransfer(this, e);
                }
              }
              catch (Exception ex) {
                alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
                ReportEventError(ce);
                this.obj.N(ce);
              }
              
            }
        }
        
        /// <summary>
        /// Forwards a handler failure to OnError using the error's n() code and S() text. Charset
        /// is not set on these args, and the call does not go through InvokeThrough.
        /// </summary>
        private void ReportEventError(alviVia.Jqo ce){
          if (OnError != null) {
            HtmlmailerErrorEventArgs e = new HtmlmailerErrorEventArgs();
            e._ErrorCode = ce.n();
            e._Description = ce.S();
            OnError(this, e);
          }
        }
        
        /// <summary>
        /// Context that event handlers are marshalled onto; null means handlers run on whatever
        /// thread fires them.
        /// </summary>
        private SynchronizationContext invoker = null;
        /// <summary>
        /// Any SynchronizationContext can be assigned; null disables marshalling.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public SynchronizationContext InvokeThrough {
            get {return invoker;}
            set {invoker = value;}
        }
        /// <summary>
        /// Posts the handler to invoker and blocks the firing thread until the handler finishes, so
        /// each Fire method still behaves synchronously and sees handler results, such as
        /// SSLServerAuthentication's accept flag, before it continues.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            // Holding syncObj allows only one marshalled event at a time for this instance.
            lock (syncObj) {
                bool finished = false;
                Exception handlerError = null;
                // Post is asynchronous; finished and handlerError are captured locals that the
                // posted delegate writes and this thread polls.
                invoker.Post(delegate(object obj) {
                    try {
                        // DynamicInvoke calls every handler in the delegate with this component
                        // and the args.
                        onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
                    } catch (System.Reflection.TargetInvocationException ex) {
                        // DynamicInvoke wraps handler exceptions in TargetInvocationException. The
                        // inner exception is saved so the original error reaches the Fire method's
                        // catch block.
                        handlerError = ex.InnerException;
                    } finally {
                        // Set in finally so the waiting loop ends even when the handler throws.
                        finished = true;
                    }
                }, null);
                // Loops until the posted delegate has run, calling Jq.I with syncObj and 10 on
                // each pass. If the invoker context never runs the posted work, this loop does not
                // end.
                while (!finished) {
                    Jq.I(syncObj, 10);
                }
                // Rethrows the handler's exception on the firing thread, where the Fire method
                // wraps it in alviVia.Jqo.
                if (handlerError != null) throw handlerError;
            }
        }

        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            // Reads through obj cast to alviVia.JY but writes through obj.T, so the getter and
            // setter go through different members.
            get { return ((alviVia.JY)this.obj).k(); }
            set { this.obj.T(value); }
        }
        
        /// <summary>This property contains paths of the files to attach to the message.</summary>
        [Browsable(false)]
        [Description("This property contains paths of the files to attach to the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        public FileAttachmentList Attachments {
            // Each read builds a new FileAttachmentList around obj.M()'s result, so two reads give
            // different wrapper instances. Every property below converts alviVia.Jqo into
            // IPWorksEDIHtmlmailerException in the same way.
            get {
        try {
          return new FileAttachmentList(this.obj.M(), false);
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }
        
        /// <summary>This property is used when connecting to the mail server.</summary>
        [Browsable(true)]
        [DefaultValue(HtmlmailerAuthMechanisms.amUserPassword)]
        [Description("This property is used when connecting to the mail server.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public HtmlmailerAuthMechanisms AuthMechanism {
            get {
        try {
          // The int from obj.n() is cast to the enum without a range check, and the setter casts
          // back to int the same way; an undefined enum value passes through unchanged.
          return (HtmlmailerAuthMechanisms) this.obj.n();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.KQ((int) value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes a comma-separated list of addresses for blind carbon copies (optional).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("This property includes a comma-separated list of addresses for blind carbon copies (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string BCc {
            get {
        try {
          // Returns obj.DF() as is; the setter passes the value to obj.oS, the same setter the
          // constructor primes with "".
          return this.obj.DF();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oS(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes a comma-separated list of addresses for carbon copies (optional).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("This property includes a comma-separated list of addresses for carbon copies (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string Cc {
            get {
        try {
          // Reads through obj.Db(); the setter writes through obj.on, also primed with "" at
          // construction.
          return this.obj.Db();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.on(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This shows whether the component is connected.</summary>
        [Browsable(false)]
        [DefaultValue(false)]
        [Description("This shows whether the component is connected.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public bool Connected {
            get {
        try {
          // Read-only; the value comes from obj.Ay() on every read.
          return this.obj.Ay();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes the email address to which to send a delivery notification.</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("This property includes the email address to which to send a delivery notification.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string DeliveryNotificationTo {
            get {
        try {
          // Reads through obj.DO(); the setter writes through obj.oP, which the constructor sets
          // to "".
          return this.obj.DO();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oP(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>A set of properties related to firewall access.</summary>
        [Browsable(true)]
        [Description("A set of properties related to firewall access.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        public Firewall Firewall {
            get {
        try {
          // A null from obj.tE() stays null; otherwise a new Firewall wrapper is built on each
          // read.
          alviVia.hP ret = this.obj.tE();
          return ret != null ? new Firewall(ret) : null;
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          // Assigning null passes null to obj.DK; otherwise the wrapped object from Unwrap() is
          // passed.
          this.obj.DK(value == null ? null : value.Unwrap());
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }
        
        /// <summary>
        /// A designer calls ShouldSerializeFirewall by naming convention and writes Firewall to
        /// generated code only when this returns true, which here means when it is non-null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() {
            return this.Firewall != null;
        }
        
        /// <summary>The email address of the sender (required).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The email address of the sender (required).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string From {
            get {
        try {
          // Reads through obj.Dj(); the setter writes through obj.ox, primed with "" at
          // construction.
          return this.obj.Dj();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.ox(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes the path to a local HTML file.</summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Description("This property includes the path to a local HTML file.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string HTMLFile {
            get {
        try {
          // Reads through obj.it(); the setter writes through obj.PP.
          return this.obj.it();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.PP(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The current status of the component.</summary>
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("The current status of the component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        [ReadOnly(true)]
        public bool Idle {
            get {
        try {
          // Read-only; its value comes from obj.DR().
          return this.obj.DR();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes the embedded images in the HTML message.</summary>
        [Browsable(true)]
        [Description("This property includes the embedded images in the HTML message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        public HTMLImageList Images {
            get {
        try {
          // Each read builds a new HTMLImageList around obj.j()'s result.
          return new HTMLImageList(this.obj.j(), false);
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>Importance of the mail message (optional).</summary>
        [Browsable(true)]
        [DefaultValue(HtmlmailerImportances.miUnspecified)]
        [Description("Importance of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public HtmlmailerImportances Importance {
            get {
        try {
          // Cast from int without a range check; the setter uses obj.oh, the same call the
          // constructor makes with miUnspecified.
          return (HtmlmailerImportances) this.obj.DN();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oh((int) value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The last reply from the server.</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The last reply from the server.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        [ReadOnly(true)]
        public string LastReply {
            get {
        try {
          // Read-only; read through obj cast to alviVia.Sz.
          return ((alviVia.Sz)this.obj).S();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string LocalHost {
            get {
        try {
          // Reads through obj.AQ(); the setter writes through obj.bK.
          return this.obj.AQ();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.bK(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The server port for SMTP (default 25).</summary>
        [Browsable(false)]
        [DefaultValue(25)]
        [Description("The server port for SMTP (default 25).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public int MailPort {
            get {
        try {
          // Reads through obj.DW(); the setter writes through obj.ow. No range check on the port
          // is made here.
          return this.obj.DW();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.ow(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The name or address of a mail server (mail relay).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The name or address of a mail server (mail relay).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string MailServer {
            get {
        try {
          // Reads through obj.Dg(); the setter writes through obj.om, primed with "" at
          // construction.
          return this.obj.Dg();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.om(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>Date of the mail message (optional).</summary>
        [Browsable(false)]
        [DefaultValue("*")]
        [Description("Date of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string MessageDate {
            get {
        try {
          // Reads through obj.Dx(); the setter writes through obj.oQ.
          return this.obj.Dx();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oQ(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes the HTML version of the message.</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("This property includes the HTML version of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string MessageHTML {
            get {
        try {
          // Reads through obj.u(); the setter writes through obj.q, primed with "" at
          // construction.
          return this.obj.u();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.q(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The Message Identifier for the message.</summary>
        [Browsable(false)]
        [DefaultValue("*")]
        [Description("The Message Identifier for the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string MessageId {
            get {
        try {
          // Reads through obj.DQ(); the setter writes through obj.oZ.
          return this.obj.DQ();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oZ(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The collection of recipients of the message.</summary>
        [Browsable(true)]
        [Description("The collection of recipients of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        public MessageRecipientList MessageRecipients {
            get {
        try {
          // Each read builds a new MessageRecipientList around obj.DD()'s result. DD also names
          // the setter SSLEnabled uses, there with a bool argument.
          return new MessageRecipientList(this.obj.DD(), false);
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property includes the plaintext version of the message.</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("This property includes the plaintext version of the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string MessageText {
            get {
        try {
          // Reads through obj.KN(); the setter writes through obj.Qr, primed with "" at
          // construction.
          return this.obj.KN();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.Qr(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>An RFC 822 compliant string consisting of extra headers.</summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Description("An RFC 822 compliant string consisting of extra headers.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string OtherHeaders {
            get {
        try {
          // Reads through obj.Ke(); the setter writes through obj.oY.
          return this.obj.Ke();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oY(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This property controls the behavior of the MessageHTML property.</summary>
        [Browsable(true)]
        [DefaultValue(true)]
        [Description("This property controls the behavior of the MessageHTML property.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public bool ParseHTML {
            get {
        try {
          // Reads through obj.ii(); the setter uses obj.PD, the same call the constructor makes
          // with true.
          return this.obj.ii();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.PD(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>A password for logon to the MailServer .</summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Description("A password for logon to the MailServer .")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string Password {
            get {
        try {
          // Reads through obj.Di(); the setter writes through obj.oo.
          return this.obj.Di();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oo(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>Priority of the mail message (optional).</summary>
        [Browsable(true)]
        [DefaultValue(HtmlmailerPriorities.epUnspecified)]
        [Description("Priority of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public HtmlmailerPriorities Priority {
            get {
        try {
          // Cast from int without a range check; the setter uses obj.oD, primed with
          // epUnspecified.
          return (HtmlmailerPriorities) this.obj.Dk();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oD((int) value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>Email address to send a read receipt to.</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("Email address to send a read receipt to.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string ReadReceiptTo {
            get {
        try {
          // Reads through obj.Dz(); the setter writes through obj.ma, primed with "" at
          // construction.
          return this.obj.Dz();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.ma(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>A mail address to which to reply (optional).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("A mail address to which to reply (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string ReplyTo {
            get {
        try {
          // Reads through obj.DU(); the setter writes through obj.oB, primed with "" at
          // construction.
          return this.obj.DU();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oB(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>A comma separated list of addresses for destinations (required).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("A comma separated list of addresses for destinations (required).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string SendTo {
            get {
        try {
          // Reads through obj.Dy(); the setter writes through obj.ov, primed with "" at
          // construction.
          return this.obj.Dy();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.ov(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>Sensitivity of the mail message (optional).</summary>
        [Browsable(true)]
        [DefaultValue(HtmlmailerSensitivities.esUnspecified)]
        [Description("Sensitivity of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public HtmlmailerSensitivities Sensitivity {
            get {
        try {
          // Cast from int without a range check; the getter reads obj.Da(), whose name matches the
          // int setter SSLProvider uses, and the setter writes obj.oj.
          return (HtmlmailerSensitivities) this.obj.Da();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oj((int) value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
        [Browsable(true)]
        [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLAcceptServerCert {
            get {
        try {
          // A null from obj.bZ() stays null; otherwise a new Certificate wrapper is built on each
          // read.
          alviVia.No ret = this.obj.bZ();
          return ret != null ? new Certificate(ret) : null;
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          // Null is passed through; otherwise Unwrap() supplies the inner object for obj.bb.
          this.obj.bb(value == null ? null : value.Unwrap());
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }
        
        /// <summary>
        /// Designer serialization hook: this property is written out only when a certificate is
        /// set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
            return this.SSLAcceptServerCert != null;
        }
        
        /// <summary>The certificate to be used during SSL negotiation.</summary>
        [Browsable(true)]
        [Description("The certificate to be used during SSL negotiation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public Certificate SSLCert {
            get {
        try {
          // A null from obj.As() stays null; otherwise a fresh wrapper is built, and the setter
          // passes the unwrapped value or null to obj.bA.
          alviVia.No ret = this.obj.As();
          return ret != null ? new Certificate(ret) : null;
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.bA(value == null ? null : value.Unwrap());
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }
        
        /// <summary>
        /// Designer serialization hook: SSLCert is written out only when non-null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return this.SSLCert != null;
        }
        
        /// <summary>Whether TLS/SSL is enabled.</summary>
        [Browsable(false)]
        [DefaultValue(false)]
        [Description("Whether TLS/SSL is enabled.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public bool SSLEnabled {
            get {
        try {
          // Reads through obj.Fs(); the setter writes through obj.DD with the bool.
          return this.obj.Fs();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.DD(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>This specifies the SSL/TLS implementation to use.</summary>
        [Browsable(true)]
        [DefaultValue(HtmlmailerSSLProviders.sslpAutomatic)]
        [Description("This specifies the SSL/TLS implementation to use.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public HtmlmailerSSLProviders SSLProvider {
            get {
        try {
          // Cast from int without a range check; the setter uses obj.Da, primed with
          // sslpAutomatic.
          return (HtmlmailerSSLProviders) this.obj.Fz();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.Da((int) value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The server certificate for the last established connection.</summary>
        [Browsable(true)]
        [Description("The server certificate for the last established connection.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("HTMLMailer")]
        [ReadOnly(true)]
        public Certificate SSLServerCert {
            get {
        try {
          // Read-only; null from obj.Ab() stays null, otherwise a new Certificate wrapper is built
          // on each read.
          alviVia.No ret = this.obj.Ab();
          return ret != null ? new Certificate(ret) : null;
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }
        
        /// <summary>
        /// Always false, so designers never write this read-only certificate into generated code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() {
            return false;
        }

        /// <summary>Determines how the component starts the SSL negotiation.</summary>
        [Browsable(true)]
        [DefaultValue(HtmlmailerSSLStartModes.sslNone)]
        [Description("Determines how the component starts the SSL negotiation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public HtmlmailerSSLStartModes SSLStartMode {
            get {
        try {
          // Cast from int without a range check; the setter uses obj.bc, primed with sslNone.
          return (HtmlmailerSSLStartModes) this.obj.bp();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.bc((int) value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>The subject of the mail message (optional).</summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Description("The subject of the mail message (optional).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public string Subject {
            get {
        try {
          // Reads through obj.Ds(); the setter writes through obj.oG, primed with "" at
          // construction.
          return this.obj.Ds();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oG(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>A timeout for the component.</summary>
        [Browsable(true)]
        [DefaultValue(60)]
        [Description("A timeout for the component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("HTMLMailer")]
        public int Timeout {
            get {
        try {
          // Reads through obj cast to alviVia.Md but writes through obj.cv, the call the
          // constructor makes with 60.
          return ((alviVia.Md)this.obj).k();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.cv(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }

        /// <summary>A user identifier to login as in the MailServer .</summary>
        [Browsable(false)]
        [DefaultValue("")]
        [Description("A user identifier to login as in the MailServer .")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("HTMLMailer")]
        public string User {
            get {
        try {
          // Reads through obj.DH(); the setter writes through obj.oa.
          return this.obj.DH();
        }catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
            set {
        try {
          this.obj.oa(value);
        } catch(alviVia.Jqo e) {
            throw new IPWorksEDIHtmlmailerException(e);
        } }
        }



    }
}
#pragma warning restore CS1591, CS0067
