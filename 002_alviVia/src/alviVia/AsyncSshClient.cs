/*
 * Implements the client side of an SSH connection on top of AsyncSshTransport: the connect
 * sequence, the client's part of key exchange, server host-key acceptance, user authentication,
 * channel requests, and forwarding of transport callbacks to optional listeners. Connecting runs
 * from w(host, port) to r(true) to d(), which runs the base handshake and then L for
 * ssh-connection. During key exchange cs sends the client's first message and cc routes replies to
 * HandleKeyExchangePacketAsync, where w(Kf) decides on the host key. Settings are read and written
 * by name through U(Jqu) into private fields that these steps read. After w(host, port), a
 * background chain of ReconnectStepAsync ticks retries through Yr and YO within MaxRetryCount and
 * RetryInterval; connectLock and bjl keep those ticks from overlapping with m.
 */
namespace alviVia {
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Both listeners are optional: every forwarding override below checks its listener for null
    /// and does nothing without one, so events are dropped rather than held when none is
    /// registered.
    /// </summary>
    internal class AsyncSshClient: AsyncSshTransport {
        /// <summary>
        /// These imports serve the Pageant path only: FindWindow is called from L and
        /// PageantAuthenticateAsync, while the file-mapping calls, CloseHandle and SendMessage are
        /// called only from PageantAuthenticateAsync.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "CreateFileMapping")]
        private static extern IntPtr CreateFileMapping(IntPtr file, uint attributes, uint protect, uint maximumSizeHigh, uint maximumSizeLow, string name);
        [DllImport("Kernel32", EntryPoint = "MapViewOfFile")]
        private static extern IntPtr MapViewOfFile(IntPtr mapping, uint desiredAccess, uint fileOffsetHigh, uint fileOffsetLow, uint bytesToMap);
        [DllImport("Kernel32", EntryPoint = "UnmapViewOfFile")]
        private static extern int UnmapViewOfFile(IntPtr view);
        [DllImport("Kernel32", EntryPoint = "CloseHandle")]
        private static extern int CloseHandle(IntPtr handle);
        [DllImport("user32", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string className, string windowName);
        [DllImport("user32", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr window, int message, IntPtr wParam, ref JCx data);

        /// <summary>
        /// True from the moment StartReconnectLoop queues the loop until a ReconnectStepAsync
        /// finally block finds that ShouldContinueReconnect returns false; while it is true,
        /// StartReconnectLoop does not start a second chain.
        /// </summary>
        private bool reconnectLoopRunning = false;
        /// <summary>
        /// Set by StopReconnect and by m(true), and cleared only by w(host, port); a true value
        /// keeps ReconnectStepAsync from attempting anything and makes ShouldContinueReconnect end
        /// the chain.
        /// </summary>
        private bool stopReconnect = false;
        /// <summary>
        /// Single-slot semaphore that ReconnectStepAsync acquires after connectLock and releases
        /// before it, holding it while Yr and Jd run.
        /// </summary>
        protected System.Threading.SemaphoreSlim bjl = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Single-slot semaphore shared by ReconnectStepAsync, which awaits it, and m, which blocks
        /// on it, so a close never runs in the middle of a reconnect step.
        /// </summary>
        private System.Threading.SemaphoreSlim connectLock = new System.Threading.SemaphoreSlim(1, 1);
        private void StopReconnect() {
            this.stopReconnect = true;
        }

        /// <summary>
        /// Starts the reconnect chain at most once per run. Nothing happens when AutoReconnect is 0
        /// and H() is not positive, or when a chain is already running. The task is queued on the
        /// thread pool and not awaited; errors inside a step are handed to N there.
        /// </summary>
        private void StartReconnectLoop() {
            if (this.P() == 0 && !(this.H() > 0))
                 return;
            if (this.reconnectLoopRunning)
                 return;
            // The flag is set before Task.Run, so any call made after this line returns early
            // instead of queueing a second chain.
            this.reconnectLoopRunning = true;
            Task pending = Task.Run(new Func<Task>(this.ReconnectLoopAsync));
        }

        /// <summary>
        /// Runs one tick of the reconnect chain. It takes connectLock and then bjl, and acts only
        /// when stopReconnect and biy are both false: Yr is tried when Ay() is false, no attempt is
        /// in progress, reconnection is armed and AutoReconnect is positive, and Jd runs on every
        /// such tick either way. The finally block releases both semaphores and either queues the
        /// next tick or marks the chain stopped.
        /// </summary>
        private async Task ReconnectStepAsync() {
            try {
                try {
                    await this.connectLock.WaitAsync();
                    await this.bjl.WaitAsync();
                    if ((this.stopReconnect == false) && this.biy == false) {
                        if (((this.Ay() == false) && (this.connecting == false) && (this.reconnectArmed == true) && (this.P() > 0)))
                            await this.Yr();
                        await this.Jd();
                    }
                }
                catch (System.Exception ex) {
                    // Errors from Yr or Jd are passed to N and not rethrown, so one failed tick
                    // does not end the chain; ShouldContinueReconnect alone decides that.
                    this.N(ex);
                }
            }
            finally {
                // Released in reverse order of acquisition, and both before the next tick is
                // queued, so m can take connectLock between ticks.
                this.bjl.Release();
                this.connectLock.Release();
                // Each tick queues a fresh task instead of looping here, so neither semaphore is
                // held across the delay in DelayedReconnectStepAsync.
                if (this.ShouldContinueReconnect()) {
                    Task pending = Task.Run(new Func<Task>(this.DelayedReconnectStepAsync));
                } else {
                    this.reconnectLoopRunning = false;
                }
            }
        }

        /// <summary>
        /// Decides whether another tick is queued. The stop flag or biy ends the chain, and Ay()
        /// being true keeps it going regardless of counts. Otherwise the retry limit applies: with
        /// MaxRetryCount 3 and retryAttemptCount 3 the test 3 &lt; 3 fails and the chain ends,
        /// while a MaxRetryCount of 0 or less never ends it on count. Any nonzero AutoReconnect
        /// value keeps the chain alive while the limit allows; 0 ends it.
        /// </summary>
        private bool ShouldContinueReconnect() {
            if (this.stopReconnect)
                 return false;
            if (this.biy)
                 return false;
            if (this.Ay())
                 return true;
            if ((this.P() == 2))
                return ((this.B() <= 0) || (this.retryAttemptCount < this.B()));
            if (((this.B() <= 0) || (this.retryAttemptCount < this.B())))
                return (this.P() != 0);
            return false;
        }

        /// <summary>
        /// Closes through the base class while holding connectLock, so it waits for a running
        /// reconnect step to release the lock. With force true, stopReconnect is set before the
        /// wait, so the step in progress finishes and the chain stops at its next
        /// ShouldContinueReconnect check instead of reconnecting. Wait blocks the calling thread.
        /// </summary>
        public override void m(bool force) {
            if (force) {
                this.stopReconnect = true;
            }
            this.connectLock.Wait();
            try {
                base.m(force);
            } finally {
                this.connectLock.Release();
            }
        }

        /// <summary>
        /// When set, w(Kf) replaces the acceptance flag with whether this key's oj() value equals
        /// the server key's oj() value, provided both are non-null.
        /// </summary>
        private No expectedHostKey = null;
        /// <summary>
        /// Starting value of the acceptance flag in w(Kf); the expected-key comparison, the ON
        /// chain check and the A listener can all still change it.
        /// </summary>
        private bool acceptAnyServerHostKey = false;
        /// <summary>
        /// Comma-separated fingerprints; w(Kf) accepts the key when one matches its fingerprint in
        /// the configured hash, or else in one of the other names among SHA256, SHA1 and MD5.
        /// </summary>
        private string acceptedFingerprints = "";
        /// <summary>
        /// Public key text in the three-part form that g parses; w(Kf) compares a certificate's CA
        /// key against it. Writing it through a(String) also rebuilds the signature algorithm list.
        /// </summary>
        private string acceptedCaKey = "";
        /// <summary>
        /// Public key text whose second part supplies the publickey blob and whose first part the
        /// algorithm name, used by L when it has no usable private key signer.
        /// </summary>
        private string signedSshCert = "";
        private string userName = "";
        private string password = "";
        /// <summary>
        /// Host key accepted on the first key exchange of a connection. d() clears it, so the next
        /// w(Kf) runs the acceptance checks; every later exchange on that connection must present a
        /// key whose oj() value equals this one.
        /// </summary>
        private No serverHostKey = null;
        /// <summary>
        /// Keyboard-interactive prompt that L answers with the stored password when JoM.n matches
        /// it against the lower-cased, trimmed server prompt; the listener still sees the prompt
        /// and may replace the answer.
        /// </summary>
        private string passwordPrompt = "";
        /// <summary>
        /// Read back through Z(); L treats 6 as custom authentication and 5 as the gssapi-with-mic
        /// mode, and S refuses 5 when JY.H() is false.
        /// </summary>
        private int authMode = 2;
        /// <summary>
        /// When true the first userauth request names the method none; when false it carries an
        /// empty method string and a false flag instead. The reply's method list drives the loop in
        /// either case.
        /// </summary>
        private bool useNone = true;
        /// <summary>
        /// When true, each method marks its slot in L's tried array after one attempt, so the loop
        /// moves on instead of repeating it.
        /// </summary>
        private bool doNotRepeatAuthMethods = true;
        private String kerberosRealm = null;
        private bool kerberosDelegation = true;
        private bool allowRejectedSignature = false;
        /// <summary>
        /// Passed to JCi.L to obtain the mechanism strings that L encodes as OIDs in a
        /// gssapi-with-mic request.
        /// </summary>
        private int gssapiMechanisms = 0;
        /// <summary>
        /// 0 disables reconnection; 2 also arms it in w(host, port) even when the first connect
        /// fails. Any nonzero value keeps the chain alive while the retry limit allows.
        /// </summary>
        private int autoReconnect = 0;
        /// <summary>
        /// Retry limit; 0 or below means unlimited, and YO then reports the remaining count as -1.
        /// </summary>
        private int maxRetryCount = 0;
        /// <summary>
        /// Seconds between reconnect attempts: Yr adds retryInterval * 1000 to Jod.S() after each
        /// attempt, so 5 adds 5000. A value of 0 also shortens the tick delay to 10 ms while Ay()
        /// is false.
        /// </summary>
        private int retryInterval = 5;
        /// <summary>
        /// Hash used for the first fingerprint match in w(Kf); Init does not reset it.
        /// </summary>
        private String fingerprintHashAlgorithm = "SHA256";
        /// <summary>
        /// Holds the new key only while the A listener runs in w(Kf), so the SSHFingerPrint
        /// settings return fingerprints during that callback and empty text at other times.
        /// </summary>
        private No currentHostKey = null;
        /// <summary>
        /// Earliest Jod.S() value at which Yr may attempt again; 0 allows an attempt at once.
        /// </summary>
        private long nextConnectAttempt = 0;
        /// <summary>
        /// Consecutive failed attempts; reset to 0 after a success, a cancelled attempt, or error
        /// 301.
        /// </summary>
        private int retryAttemptCount = 0;
        /// <summary>
        /// Whether Yr may reconnect: set after d() succeeds in r(true), and in w(host, port) for
        /// mode 2; cleared by a disconnect, a cancel from the b hook, error 301, or reaching
        /// MaxRetryCount.
        /// </summary>
        private bool reconnectArmed = false;
        /// <summary>
        /// Guards Yr against overlapping attempts; true for the duration of one attempt.
        /// </summary>
        private bool connecting = false;
        /// <summary>
        /// 0 leaves Pageant unused, 1 tries it and moves on if it fails, 2 makes its failure end
        /// authentication.
        /// </summary>
        private int pageantAuth = 0;
        private bool fallbackKeyboardAuth = false;
        /// <summary>
        /// Together with waitForServerDisconnect, controls how r(false) waits after the logoff:
        /// this flag waits for channels to close, the next one waits for the server to drop the
        /// connection instead of closing locally.
        /// </summary>
        private bool waitForChannelClose = true;
        private bool waitForServerDisconnect = false;
        /// <summary>
        /// True only while r(false) runs its disconnect sequence.
        /// </summary>
        protected internal bool bkj = false;
        /// <summary>
        /// When true, a failed method makes L try another offered method it still has credentials
        /// for instead of throwing.
        /// </summary>
        private bool tryAllAuthMethods = false;
        private bool fallbackPasswordAuth = false;
        /// <summary>
        /// Tokens of the GSS key exchange: the server token arrives in
        /// HandleKeyExchangePacketAsync, and the client token is produced by InitGssContext and
        /// SignGssapiMic.
        /// </summary>
        private byte[] gssClientToken = null;
        private byte[] gssServerToken = null;

        /// <summary>
        /// Replaced by each InitGssContext call; SignGssapiMic reuses whatever context the key
        /// exchange left here.
        /// </summary>
        private JCL gssContext = new JCL();

        /// <summary>
        /// Optional listeners; null until the constructor or G receives an object of the matching
        /// type, and cleared by v.
        /// </summary>
        private JuP sshEvents = null;
        private JCz channelEvents = null;

        /// <summary>
        /// Passes ab to the base as its first argument and keeps it as either listener by runtime
        /// type, so one object implementing both JCz and JuP fills both fields.
        /// </summary>
        public AsyncSshClient(object ab, object ac) : base(ab, null, ac) {
            if (ab is JCz) {
                this.channelEvents = (JCz)ab;
            }
            if (ab is JuP) {
                this.sshEvents = (JuP)ab;
            }
            this.Init();
        }

        /// <summary>
        /// Restores connection, host-key, authentication and reconnect settings to their defaults.
        /// It leaves the Pageant, fallback, wait, try-all, fingerprint-hash and SendExtInfoC
        /// settings as they are, so those survive U().
        /// </summary>
        private void Init() {
            this.expectedHostKey = null;
            this.acceptAnyServerHostKey = false;
            this.acceptedFingerprints = "";
            this.acceptedCaKey = "";
            this.signedSshCert = "";
            this.userName = "";
            this.password = "";
            this.serverHostKey = null;
            this.passwordPrompt = "";
            this.authMode = 2;
            this.useNone = true;
            this.doNotRepeatAuthMethods = true;
            this.kerberosRealm = null;
            this.kerberosDelegation = true;
            this.allowRejectedSignature = false;
            this.gssapiMechanisms = 0;
            this.autoReconnect = 0;
            this.maxRetryCount = 0;
            this.retryInterval = 5;
            this.nextConnectAttempt = 0;
            this.retryAttemptCount = 0;
            this.reconnectArmed = false;
            this.connecting = false;
            this.Uw("SSH-2.0-IPWorks SSH Client 2022"); // ClientSSHVersionString
            this.mde = 2048; // PreferredDHGroupBits
        }

        /// <summary>
        /// Registers listeners by runtime type, like the constructor; a listener of the other type
        /// stays registered.
        /// </summary>
        public override void G(object ab) {
            if (ab is JCz) {
                this.channelEvents = (JCz)ab;
            }
            if (ab is JuP) {
                this.sshEvents = (JuP)ab;
            }
            base.G(ab);
        }

        /// <summary>
        /// Clears both listeners before the base call, so events raised during that call go
        /// nowhere.
        /// </summary>
        public override void v() {
            this.channelEvents = null;
            this.sshEvents = null;
            base.v();
        }

        public int P() { // AutoReconnect
            return this.autoReconnect;
        }

        public int B() { // MaxRetryCount
            return this.maxRetryCount;
        }

        public int a() { // RetryInterval
            return this.retryInterval;
        }

        public No h() {
            return this.expectedHostKey;
        }

        public bool t() { // SSHAcceptAnyServerHostKey
            return this.acceptAnyServerHostKey;
        }

        public String L() { // Username
            return this.userName;
        }

        public String F() { // Password
            return this.password;
        }

        public int Z() { // SSHAuthMode
            return this.authMode;
        }

        public int Yv() { // GSSAPIMechanisms
            return this.gssapiMechanisms;
        }

        public string YY() { // SSHAcceptServerCAKey
            return this.acceptedCaKey;
        }

        public void R(No value) {
            this.expectedHostKey = value;
        }

        public void q(bool value) { // SSHAcceptAnyServerHostKey
            this.acceptAnyServerHostKey = value;
        }

        public void C(String value) { // Username
            this.userName = value;
        }

        public void o(String value) { // Password
            this.password = value;
        }

        /// <summary>
        /// Only value 5 is checked: it is refused with error 702 when JY.H() is false. Other values
        /// are stored without a range check.
        /// </summary>
        public void S(int value) { // SSHAuthMode
            if (!alviVia.JY.H() && (value == 5)) {
                throw new Jqo(702, "GSSAPIWithMic mode is not supported on this operating system.");
            }
            this.authMode = value;
        }

        public void i(int value) { // GSSAPIMechanisms
            this.gssapiMechanisms = value;
        }

        public void a(String value) { // SSHAcceptServerCAKey
            this.acceptedCaKey = value;
            String[] sigAlgs = this.JJ();
            Joi list = new Joi();
            if (!JqY.bL(value))
                 list.Add("ssh-rsa-cert-v01@openssh.com");
            for (int i = 0; i < sigAlgs.Length; i++) {
                var algType = sigAlgs[i];
                if (!JqY.KQ(algType, "ssh-rsa-cert-v01@openssh.com"))
                     list.Add(sigAlgs[i]);
            }
            sigAlgs = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
                 sigAlgs[i] = (string)list[i];
            this.UC(sigAlgs);
        }

        public void u(String value) { // SSHFingerprintHashAlgorithm
            this.fingerprintHashAlgorithm = value;
        }

        public String Ym() { // SSHFingerprintHashAlgorithm
            return this.fingerprintHashAlgorithm;
        }

        /// <summary>
        /// After the base reset, Init restores this class's defaults as well.
        /// </summary>
        public override async Task U() {
            await base.U();
            this.Init();
        }

        protected internal virtual void YJ() { // raised after a successful reconnect
        }

        /// <summary>
        /// Receives the error code and message from Jqo.o and Jqo.B, the 1-based attempt number,
        /// and the remaining count that YO computed.
        /// </summary>
        protected internal virtual void d(int ab, String ac, int ak, int al) { // raised when a reconnect attempt fails
        }

        /// <summary>
        /// Runs one reconnect attempt and does nothing if Ay() is already true. The b hook is
        /// called first with the remaining count: with MaxRetryCount 3 and two failures so far, 3 -
        /// 2 - 1 = 0 remain after this attempt; with MaxRetryCount 0 the count is -1.
        /// </summary>
        protected internal virtual async Task YO() { // one reconnect attempt
            if (this.Ay())
                 return;
            bool[] cancel = new bool[1];
            int remaining = this.B() <= 0 ? -1 : this.B() - this.retryAttemptCount - 1;
            this.b(this.mki(), this.C(), this.retryAttemptCount + 1, remaining, this.B(), this.a(), 0, 0, cancel);
            // An override of b that sets cancel[0] disarms reconnection; YO then returns normally,
            // so Yr resets retryAttemptCount to 0.
            if (cancel[0]) {
                this.reconnectArmed = false;
                return;
            }
            try {
                // Success is judged by Ay() after r(true), not merely by r(true) returning without
                // an exception.
                await this.r(true);
                if (this.Ay()) {
                    this.retryAttemptCount = 0;
                    this.YJ();
                }
            } catch (Exception ex) {
                // Failure is reported through FireError and the d hook only when Ay() is false; in
                // both cases the exception is rethrown as a Jqo so Yr can count it.
                if (!this.Ay()) {
                    this.FireError(Jqo.o(ex), Jqo.B(ex));
                    this.d(Jqo.o(ex), Jqo.B(ex), this.retryAttemptCount + 1, remaining);
                }
                throw new Jqo(ex);
            }
        }

        /// <summary>
        /// Gatekeeper around YO: skips when an attempt is already running, when the retry limit is
        /// used up, or when Jod.S() is still below nextConnectAttempt.
        /// </summary>
        protected internal virtual async Task Yr() { // reconnect when the retry limit and interval allow
            if (this.connecting)
                 return;
            if (!((this.B() <= 0) || (this.retryAttemptCount < this.B())))
                 return;
            if (Jod.S() < this.nextConnectAttempt)
                 return;
            try {
                try {
                    this.connecting = true;
                    await this.YO();
                    // Reached whenever YO returns, including after a cancel.
                    this.retryAttemptCount = 0;
                } catch (Exception ex) {
                    this.retryAttemptCount = this.retryAttemptCount + 1;
                    // Error code 301 disarms reconnection and clears the count, so no further
                    // attempts are made.
                    if (ex is Jqo && ((Jqo)ex).n() == 301) {
                        this.reconnectArmed = false;
                        this.retryAttemptCount = 0;
                    }
                }
            } finally {
                // Runs after every attempt. With MaxRetryCount 3, the third failure makes
                // retryAttemptCount 3 and the limit is reached: reconnection is disarmed and error
                // 1037 is raised unless Ay() is true.
                if (this.reconnectArmed && this.B() > 0 && !(this.retryAttemptCount < this.B())) {
                    this.reconnectArmed = false;
                    if (!this.Ay()) {
                        this.FireError(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
                    }
                }
                // The next attempt time is set after success and failure alike, so RetryInterval
                // also spaces an attempt that follows a successful one.
                this.nextConnectAttempt = Jod.S() + this.retryInterval * 1000;
                this.connecting = false;
            }
        }

        /// <summary>
        /// Reads or writes one named setting. Each branch tests the name with setting.mQ; when
        /// setting.mx() is true it returns the current value as text, otherwise it stores the new
        /// value from mh, mJ, mZ or mp and returns an empty string. Names not matched here, and
        /// accesses no branch takes, go to base.U. Boolean values come back in the form
        /// bool.ToString() gives, for example "True".
        /// </summary>
        protected internal override async Task<string> U(Jqu setting) {
            string result;
            if (setting.mQ("UseNone")) {
                if (setting.mx()) {
                    result = this.useNone.ToString() ?? "";
                } else {
                    this.useNone = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("AcceptAnyServerCert") || setting.mQ("SSHAcceptAnyServerHostKey")) {
                if (setting.mx()) {
                    result = this.t().ToString() ?? "";
                } else {
                    this.q(setting.mh());
                    result = "";
                }
            } else if (setting.mQ("SSHAcceptServerHostKeyFingerPrint")) {
                if (setting.mx()) {
                    result = this.acceptedFingerprints;
                } else {
                    this.acceptedFingerprints = setting.mJ();
                    result = "";
                }
            } else if (setting.mQ("SSHAcceptServerCAKey")) {
                if (setting.mx()) {
                    result = this.YY();
                } else {
                    this.a(setting.mJ());
                    result = "";
                }
            } else if (setting.mQ("DoNotRepeatAuthMethods")) {
                if (setting.mx()) {
                    result = this.doNotRepeatAuthMethods.ToString() ?? "";
                } else {
                    this.doNotRepeatAuthMethods = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("ClientSSHVersion") || setting.mQ("ClientSSHVersionString")) {
                if (setting.mx()) {
                    result = this.Jv();
                } else {
                    this.Uw(setting.mJ());
                    result = "";
                }
            } else if ((setting.mQ("ServerSSHVersion") || setting.mQ("ServerSSHVersionString")) && setting.mx()) {
                result = this.f();
            } else if (setting.mQ("KerberosRealm")) {
                if (setting.mx()) {
                    result = this.kerberosRealm;
                } else {
                    this.kerberosRealm = setting.mp();
                    result = "";
                }
            } else if (setting.mQ("KerberosDelegation")) {
                if (setting.mx()) {
                    result = this.kerberosDelegation.ToString() ?? "";
                } else {
                    this.kerberosDelegation = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("GSSAPIMechanisms")) {
                if (setting.mx()) {
                    result = this.Yv().ToString() ?? "";
                } else {
                    this.i(setting.mZ());
                    result = "";
                }
            } else if (setting.mQ("KerberosCacheCredentials")) {
                if (!alviVia.JY.H()) {
                    throw new Jqo(702, "KerberosCacheCredentials is not supported on this operating system.");
                }
                if (setting.mx()) {
                    result = JCL.o().ToString() ?? "";
                } else {
                    JCL.E(setting.mh());
                    result = "";
                }
            } else if (setting.mQ("KerberosCacheExpiration")) {
                if (!alviVia.JY.H()) {
                    throw new Jqo(702, "KerberosCacheExpiration is not supported on this operating system.");
                }
                if (setting.mx()) {
                    result = JCL.j().ToString() ?? "";
                } else {
                    JCL.P(setting.mZ());
                    result = "";
                }
            } else if (setting.mQ("KerberosReleaseCachedCredentials")) {
                if (!alviVia.JY.H()) {
                    throw new Jqo(702, "KerberosReleaseCachedCredentials is not supported on this operating system.");
                }
                JCL.V();
                result = "";
            } else if (setting.mQ("PreferredDHGroupBits")) {
                // The written value passes through JCi.z before it is stored in mde, which YS
                // sends as the preferred group size.
                if (setting.mx()) {
                    result = this.mde.ToString() ?? "";
                } else {
                    this.mde = JCi.z(setting.mZ());
                    result = "";
                }
            } else if (setting.mQ("MaxDHGroupBits")) {
                // The written value passes through JCi.Or before it is stored in mdg, the third
                // value YS sends.
                if (setting.mx()) {
                    result = this.mdg.ToString() ?? "";
                } else {
                    this.mdg = JCi.Or(setting.mZ());
                    result = "";
                }
            } else if (setting.mQ("AllowRejectedSignature")) {
                if (setting.mx()) {
                    result = this.allowRejectedSignature.ToString() ?? "";
                } else {
                    this.allowRejectedSignature = setting.mh();
                    result = "";
                }
            } else if ((setting.mQ("UpdateTerminalSize")) && (!setting.mx())) {
                string[] terminalInfo = JqY.Qp(setting.mJ(), ",");
                if (terminalInfo.Length == 4) {
                    await this.m(this.bw(terminalInfo[0]), (int)JqY.Ud(terminalInfo[1]), (int)JqY.Ud(terminalInfo[2]), (this.E(terminalInfo[3], "true") == 0));
                }
                result = "";
            } else if (setting.mQ("SignedSSHCert")) {
                if (setting.mx()) {
                    result = this.signedSshCert ?? "";
                } else {
                    this.signedSshCert = setting.mJ();
                    result = "";
                }
            } else if (setting.mQ("SSHPubKeyAuthSigAlgorithms")) {
                if (setting.mx()) {
                    result = this.q();
                } else {
                    this.UI(setting.mJ());
                    result = "";
                }
            } else if (setting.mQ("PasswordPrompt")) {
                if (setting.mx()) {
                    result = this.passwordPrompt;
                } else {
                    this.passwordPrompt = setting.mJ();
                    result = "";
                }
            } else if (setting.mQ("AutoReconnect")) {
                if (setting.mx()) {
                    result = this.autoReconnect.ToString() ?? "";
                } else {
                    this.autoReconnect = setting.mZ();
                    result = "";
                }
            } else if (setting.mQ("MaxRetryCount")) {
                if (setting.mx()) {
                    result = this.maxRetryCount.ToString() ?? "";
                } else {
                    this.maxRetryCount = setting.mZ();
                    result = "";
                }
            } else if (setting.mQ("RetryInterval")) {
                if (setting.mx()) {
                    result = this.retryInterval.ToString() ?? "";
                } else {
                    this.retryInterval = setting.mZ();
                    result = "";
                }
            } else if (setting.mQ("SSHFingerprintHashAlgorithm")) {
                if (setting.mx()) {
                    result = this.Ym();
                } else {
                    this.u(setting.mJ());
                    result = "";
                }
            } else if (setting.mQ("EnablePageantAuth")) {
                if (setting.mx()) {
                    result = this.pageantAuth.ToString() ?? "";
                } else {
                    if (((!alviVia.JY.H()) && (setting.mZ() != 0)))
                         throw new Jqo(702, "EnablePageantAuth is not supported on this operating system.");
                    this.pageantAuth = setting.mZ();
                    result = "";
                }
            } else if (setting.mQ("FallbackKeyboardAuth")) {
                if (setting.mx()) {
                    result = this.fallbackKeyboardAuth.ToString() ?? "";
                } else {
                    this.fallbackKeyboardAuth = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("FallbackPasswordAuth")) {
                if (setting.mx()) {
                    result = this.fallbackPasswordAuth.ToString() ?? "";
                } else {
                    this.fallbackPasswordAuth = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("WaitForServerDisconnect")) {
                if (setting.mx()) {
                    result = this.waitForServerDisconnect.ToString() ?? "";
                } else {
                    this.waitForServerDisconnect = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("WaitForChannelClose")) {
                if (setting.mx()) {
                    result = this.waitForChannelClose.ToString() ?? "";
                } else {
                    this.waitForChannelClose = setting.mh();
                    result = "";
                }
            } else if (setting.mQ("TryAllAvailableAuthMethods")) {
                if (setting.mx()) {
                    result = this.tryAllAuthMethods.ToString() ?? "";
                } else {
                    this.tryAllAuthMethods = setting.mh();
                    result = "";
                }
            } else if ((setting.mQ("SSHFingerPrintMD5")) && (setting.mx())) {
                result = this.currentHostKey == null ? "" : this.currentHostKey.wc("MD5");
            } else if ((setting.mQ("SSHFingerPrintSHA1")) && (setting.mx())) {
                result = this.currentHostKey == null ? "" : this.currentHostKey.wc("SHA1");
            } else if ((setting.mQ("SSHFingerPrintSHA256")) && (setting.mx())) {
                result = this.currentHostKey == null ? "" : this.currentHostKey.wc("SHA256");
            } else if (setting.mQ("SendExtInfoC")) {
                if (setting.mx()) {
                    result = ((AsyncSshTransport)this).gd.ToString() ?? "";
                } else {
                    ((AsyncSshTransport)this).gd = setting.mh();
                    result = "";
                }
            } else {
                result = await base.U(setting);
            }
            return result;
        }

        /// <summary>
        /// Connects to host and port. stopReconnect is cleared first, so a previous forced close
        /// does not block the new chain. The finally block runs whether or not r(true) succeeds:
        /// mode 2 arms reconnection, D is called through Md, and the reconnect chain is started, so
        /// in mode 2 a failed first connect is retried in the background while the exception still
        /// reaches the caller.
        /// </summary>
        public virtual async Task w(String host, int port) {
            try {
                this.stopReconnect = false;
                this.S(host);
                this.C(port);
                await this.r(true);
            } finally {
                if (this.P() == 2) {
                    this.reconnectArmed = true;
                }
                ((Md)this).D();
                this.StartReconnectLoop();
            }
        }

        /// <summary>
        /// With connect true, runs the handshake through d() and arms reconnection on success. With
        /// false, it disconnects only when Ay() is true and otherwise does nothing.
        /// </summary>
        public override async Task r(bool connect) {
            if (connect) {
                // A second connect is refused with 104 rather than dropping the current session.
                if (this.Ay())
                     throw new Jqo(104, "Already connected. If you want to reconnect, close the current connection first.");
                int errorState = 0;
                Exception connectError = null;
                try {
                    await this.d();
                    this.reconnectArmed = true;
                }
                catch (Exception ex) {
                    connectError = ex;
                    errorState = 1;
                }
                // On failure the transport is closed through base.r(false) first, then the error
                // is sorted. A Jqo with code 1200 restarts the whole connect by calling r(true)
                // again, which repeats for as long as 1200 comes back. Any other Jqo is rethrown
                // wrapped, and anything else becomes 1036 with "SSH connection failed: " and the
                // Jqo.B text.
                if (errorState == 1) {
                    await base.r(false);
                    if (connectError is Jqo) {
                        if (connect && ((Jqo)connectError).n() == 1200) {
                            await this.r(true);
                            return;
                        }
                        throw new Jqo(connectError);
                    }
                    String message = "SSH connection failed: " + Jqo.B(connectError);
                    throw new Jqo(connectError, 1036, message);
                }
            } else if (this.Ay()) {
                // Reconnection is stopped and disarmed before anything else, so the chain does not
                // reopen the session being closed.
                this.StopReconnect();
                this.reconnectArmed = false;
                this.bkj = true;
                try {
                    Hashtable channels = this.JH();
                    IEnumerator channelEnumerator = alviVia.Jq.J(channels);
                    while (channelEnumerator.MoveNext()) {
                        String localChannelId = (String)channelEnumerator.Current;
                        // An error closing one channel is ignored, so every channel still gets its
                        // PV call.
                        try {
                            await ((JCt)alviVia.Jq.O(channels, localChannelId)).PV();
                        }
                        catch (Exception) {
                        }
                    }
                    // E(11, "logoff") is sent only after every channel has been asked to close.
                    await this.E(11, "logoff");
                    // Incoming data keeps being processed only when bvw is true and the code will
                    // wait, either for channel closes or for the server; in that case R is called
                    // through Md before waiting and D after, as a pair.
                    bool keepProcessingIncoming = (this.bvw && (this.waitForChannelClose || this.waitForServerDisconnect));
                    Exception caughtException = null;
                    try {
                        if (keepProcessingIncoming)
                             ((Md)this).R();
                        if (this.waitForChannelClose)
                        {
                            // Calls bT until Ay() turns false or Jq.h reports no channels left.
                            while (this.Ay() && 
                                (alviVia.Jq.h(channels) > 0))
                            {
                                await this.bT();
                            }
                        }
                    }
                    catch (Exception channelEx) {
                        // An error while waiting is held until cleanup (clearing channels, closing
                        // or waiting for the server, calling D) is done, and is then rethrown with
                        // its original stack through ExceptionDispatchInfo.
                        caughtException = channelEx;
                    }
                    channels.Clear();
                    // With waitForServerDisconnect the local side does not close; it keeps calling
                    // bT until Ay() turns false. Otherwise base.r(false) closes at once.
                    if (this.waitForServerDisconnect) {
                        while (this.Ay()) {
                            await this.bT();
                        }
                    } else {
                        await base.r(false);
                    }
                    if (keepProcessingIncoming) {
                        ((Md)this).D();
                    }
                    if (caughtException != null) {
                        ExceptionDispatchInfo.Capture(caughtException).Throw();
                    }
                } finally {
                    // Reset even when the disconnect throws.
                    this.bkj = false;
                }
            }
        }

        /// <summary>
        /// Runs the handshake for a new connection in a fixed order: bO, clearing serverHostKey so
        /// the coming w(Kf) treats the key as new, JD and QK, base.d(true, true), base.d(), then
        /// user authentication for ssh-connection through L, with D called last. r(true) arms
        /// reconnection only after this whole sequence returns.
        /// </summary>
        protected internal override async Task d() {
            this.bO();
            this.serverHostKey = null;
            this.JD(alviVia.JY.bin);
            this.QK(true);
            await base.d(true, true);
            await base.d();
            await this.L("ssh-connection");
            ((Md)this).D();
        }

        public virtual async Task G() {
            await this.r(false);
        }

        public async Task YQ() {
            await this.Jg();
        }

        /// <summary>
        /// Opens a channel of channelType through Yx and returns its t() value as text; P and Y
        /// take that id back and pass it to bw.
        /// </summary>
        public async Task<string> n(string channelType) {
            JCt channel = await this.Yx(channelType, null);
            return channel.t().ToString() ?? "";
        }

        public async Task<string> f(string host, int port, string originHost, int originPort) {
            JCt channel = await this.H(host, port, originHost, originPort);
            return channel.t().ToString() ?? "";
        }

        public async Task P(string channelId, string terminalType, int width, int height, bool usePixels, string modes) {
            await this.G(this.bw(channelId), terminalType, width, height, usePixels, modes);
        }

        public async Task Y(string channelId, string requestType, string command) {
            await this.R(this.bw(channelId), requestType, command);
        }

        protected internal override void r() {
            this.Dz(22);
        }

        protected internal override String b(string[] ab, string[] ac) {
            return AsyncSshTransport.YF(ab, ac);
        }

        /// <summary>
        /// These setters store key-exchange values: x(L) fills mdb, which F(Kf) sends; f(L) fills
        /// mdc, which x() uses and w(Kf) supplies from the server; x(byte[]) fills mef, the public
        /// value from YW that cs sends in the GSS path; f(byte[]) fills mee, the peer value that
        /// x() combines with med.
        /// </summary>
        public override void x(L ab) {
            this.mdb = ab;
        }

        public override void f(L ab) {
            this.mdc = ab;
        }

        public override void x(byte[] ab) {
            this.mef = ab;
        }

        public override void f(byte[] ab) {
            this.mee = ab;
        }

        /// <summary>
        /// Computes the shared secret into O when JY.biq is set. For JCi.n algorithms dL.UI
        /// combines med with a dv built from med.I and the peer value mee; a failure there is
        /// reported as 1038 through FireError instead of being thrown. Other algorithms go through
        /// JP.I with mdc, mdb, mda, mcy and mcz, and failures become a Jqo 1038 prefixed "Diffie
        /// Hellman failed."
        /// </summary>
        private void ComputeSharedSecretCompliant() {
            if (JCi.n(this.mch)) {
                byte[] z = null;
                dv f = new dv(this.med.I, this.mee);
                try {
                    z = dL.UI(this.med, f);
                } catch (Exception ex) {
                    this.FireError(1038, Jqo.B(ex));
                }
                this.O = new L(1, z);
            } else {
                try
                {
                    this.O = new L(1, JP.I(this.mdc, this.mdb, this.mda, this.mcy, this.mcz));
                }
                catch (Exception ex)
                {
                    throw new Jqo(1038, "Diffie Hellman failed. " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Chooses how O is computed: the JY.biq route above; the same dL.UI combination inline for
        /// JCi.n or JCi.M algorithms; or mdc.c(mda, mcy) for the remaining ones, whose exceptions
        /// propagate unchanged.
        /// </summary>
        public override void x() {
            if (alviVia.JY.biq) {
                this.ComputeSharedSecretCompliant();
            } else if (JCi.n(this.mch) || JCi.M(this.mch)) {
                byte[] z = null;
                dv f = new dv(this.med.I, this.mee);
                try {
                    z = dL.UI(this.med, f);
                } catch (Exception ex) {
                    this.FireError(1038, Jqo.B(ex));
                }
                this.O = new L(1, z);
            } else {
                this.O = this.mdc.c(this.mda, this.mcy);
            }

        }

        public override void J(String ab) {
            this.mdk = ab;
        }

        public override void p(String ab) {
            this.mdl = ab;
        }

        /// <summary>
        /// Returns the value p stored, which the ServerSSHVersion settings read.
        /// </summary>
        public override String f() {
            return this.mdl;
        }

        public override void h(byte[] ab) {
            this.mdm = ab;
        }

        public override void Z(byte[] ab) {
            this.mdn = ab;
        }

        /// <summary>
        /// Sends the client's first key-exchange message after base.cs, choosing by algorithm
        /// family. JCi.F algorithms send the group request through YS; JCi.n algorithms call YW,
        /// which sends its own message. JCi.g algorithms build a public value (through YW for
        /// JCi.M, otherwise JK and Jn().V()), start the GSS context, and send message 30 with the
        /// client token followed by that value. The rest send message 30 with Jn().V().
        /// </summary>
        protected internal override async Task cs(Kf ab) {
            await base.cs(ab);
            if (JCi.F(this.mch)) {
                await this.YS();
            } else if (JCi.n(this.mch)) {
                await this.YW();
            } else if (JCi.g(this.mch)) {
                byte[] gssToken = alviVia.JY.bil;
                if (JCi.M(this.mch)) {
                    await this.YW();
                    gssToken = this.mef;
                }
                else
                {
                    this.JK();
                    gssToken = this.Jn().V();
                }
                // InitGssContext must run before the message is built, because it fills
                // gssClientToken, the first field written.
                this.InitGssContext();
                ab = AsyncSshTransport.Ud(30);
                ab.Ud(this.gssClientToken);
                ab.Ud(gssToken);
                await this.k(ab, true);
                gssToken = null;
            } else {
                this.JK();
                this.OY("Sending Diffie-Hellman key exchange initialization request.");
                ab = AsyncSshTransport.Ud(30);
                ab.Ud(this.Jn().V());
                await this.k(ab, true);
            }
        }

        protected internal async Task YS() { // Diffie-Hellman group exchange request
            this.OY("Sending Diffie-Hellman Group key exchange initialization request.");
            // With JY.biq set, a preferred size above 4096 is refused with 1034 before anything is
            // sent.
            if (alviVia.JY.biq && (this.mde > 4096))
                 throw new Jqo(1034, "The DH key size should less than or equal to 4096 bits.");
            // Written in this order: 1024, then mde (PreferredDHGroupBits), then mdg
            // (MaxDHGroupBits).
            Kf s = AsyncSshTransport.Ud(34);
            s.UA(1024);
            s.UA(this.mde);
            s.UA(this.mdg);
            await this.k(s, true);
        }

        /// <summary>
        /// Creates the ECDH key pair for mch: nistp256 or JCi.J use curve index 0 with SHA256,
        /// nistp384 index 1 with SHA384, nistp521 index 2 with SHA512, and the curve25519 names or
        /// JCi.x index 5 with SHA256, the hash going to PFd. The public value is stored through
        /// x(byte[]) and sent in message 30 only for non-GSS algorithms, because cs sends it itself
        /// in the GSS path. A CryptographicException becomes 1038.
        /// </summary>
        protected internal async Task YW() { // ECDH key exchange initialization
            this.OY("Sending ECDH key exchange initialization request.");
            try
            {
                Kf s = AsyncSshTransport.Ud(30);
                System.Security.Cryptography.AsymmetricAlgorithm keyPair = dL.t("ecdh");
                if (this.mch.Equals("ecdh-sha2-nistp256") || this.mch.Equals(JCi.J))
                {
                    dL.j(keyPair, 0);
                    this.PFd = dL.F("SHA256");
                }
                else if (this.mch.Equals("ecdh-sha2-nistp384"))
                {
                    dL.j(keyPair, 1);
                    this.PFd = dL.F("SHA384");
                }
                else if (this.mch.Equals("ecdh-sha2-nistp521"))
                {
                    dL.j(keyPair, 2);
                    this.PFd = dL.F("SHA512");
                }
                else if (this.mch.Equals("curve25519-sha256") || this.mch.Equals("curve25519-sha256@libssh.org") || this.mch.Equals(JCi.x))
                {
                    dL.j(keyPair, 5);
                    this.PFd = dL.F("SHA256");
                }
                this.med = (dv)dL.M(keyPair, true);
                byte[] mf = alviVia.JY.bil;
                // Curve25519 takes its public value from dbr; the NIST curves use S(false).
                if (this.mch.Equals("curve25519-sha256") || this.mch.Equals("curve25519-sha256@libssh.org") || this.mch.Equals(JCi.x)) {
                    mf = this.med.dbr;
                } else {
                    mf = this.med.S(false);
                }
                this.x(mf);
                if (!JCi.g(this.mch))
                {
                    s.Ud(mf);
                    await this.k(s, true);
                }
            }
            catch (CryptographicException ex)
            {
                throw new Jqo(1038, Jqo.B(ex));
            }
        }

        /// <summary>
        /// Handles the server's group message. The first value read goes to mcy and the second to
        /// mcz, and mcy.D() gives the size in bits that sizes the value passed to Uv. PFd is SHA256
        /// when mch equals JCi.f and SHA1 otherwise, and a CryptographicException there becomes
        /// 1034. It then sends message 32 with mdb.V().
        /// </summary>
        protected internal async Task F(Kf ab) { // server sent the Diffie-Hellman group
            mcy = new L(1, ab.YW());
            mcz = new L(1, ab.YW());
            int group_order = mcy.D();
            try {
                if (this.mch.Equals(JCi.f))
                {
                    this.PFd = dL.F("SHA256");
                } else
                {
                    this.PFd = dL.F("SHA1");
                }
            }
            catch (CryptographicException ex)
            {
                String ac = "Cannot set diffie-hellman group: " + Jqo.B(ex);
                throw new Jqo(1034, ac);
            }
            // group_order / 8 turns bits into bytes: a 2048-bit group asks dL.rx for 256.
            this.Uv(new L(1, dL.rx(group_order / 8)));
            this.OY("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + group_order + " bits.");
            ab = AsyncSshTransport.Ud(32);
            ab.Ud(mdb.V());
            await this.k(ab, true);
        }

        /// <summary>
        /// Processes the server's key-exchange reply. It parses the host key by algorithm, then
        /// either decides acceptance on the first exchange or checks the key against the stored one
        /// on later exchanges. It then reads the server value and signature, verifies the signature
        /// with i, and runs Ef and, when mcn is false, J.
        /// </summary>
        protected internal async Task w(Kf ab) { // server's key exchange reply and host key
            this.OY("Verifying server\'s Diffie-Hellman key exchange response.");
            byte[] host_key = ab.YW();
            this.UQ(host_key);
            byte[] caKey = alviVia.JY.bil;
            bool trusted = false;
            String certSubject = "";
            String certIssuer = "";
            No hostKey = null;
            if (JqY.KQ(this.mkm, "ssh-rsa-cert-v01@openssh.com"))
            {
                var host_key2 = this.gp(host_key);
                hostKey = new No(10, (byte[])alviVia.Jq.O(host_key2, "HostKey"), "", "");
                caKey = (byte[])alviVia.Jq.O(host_key2, "CAKey");
                trusted = JqY.KQ("true", (string)alviVia.Jq.O(host_key2, "Result"));
                host_key2 = null;
            }
            else if (AsyncSshTransport.ON(this.mkm))
            {
                hostKey = new No(host_key);
                certSubject = hostKey.YE();
                certIssuer = hostKey.YQ();
            }
            else
            {
                hostKey = new No(10, host_key, "", "");
            }
            // The acceptance checks run only on the first exchange of a connection; d() resets
            // serverHostKey so each new connection gets them.
            if (this.serverHostKey == null)
            {
                this.serverHostKey = hostKey;
                // A one-element array so the A listener can change the decision in place.
                bool[] oK = { this.acceptAnyServerHostKey };
                if (this.expectedHostKey != null)
                {
                    Bw expected = this.expectedHostKey.oj();
                    Bw actual = this.serverHostKey.oj();
                    // The expected-key result replaces the flag, so it can turn a true
                    // acceptAnyServerHostKey into false; when either oj() value is null the flag
                    // is left as it was.
                    if ((expected != null) && (actual != null))
                    {
                        oK[0] = expected.Equals(actual);
                    }
                    expected = null;
                    actual = null;
                }
                String t = this.serverHostKey.wc(this.Ym());
                // Fingerprint matching only runs while the flag is false. The configured hash is
                // tried against every entry first; if none matches, each other name among SHA256,
                // SHA1 and MD5 is tried in that order. With Ym() SHA256 and a list holding only an
                // MD5 fingerprint, the SHA256 and SHA1 passes fail and the MD5 pass matches.
                if ((this.acceptedFingerprints != null) && (this.acceptedFingerprints.Length > 0))
                {
                    String[] z = JqY.k(this.acceptedFingerprints, ",", true, false);
                    if ((z != null) && (z.Length > 0))
                    {
                        int i = 0;
                        while ((oK[0] == false) && (i < z.Length))
                        {
                            oK[0] = (oK[0] || JqY.KQ(t, z[i]));
                            i++;
                        }
                        if (oK[0] == false)
                        {
                            String[] hashAlgorithms = new String[] { "SHA256",
"SHA1",
"MD5" };
                            for (int a = 0; a < hashAlgorithms.Length; a++)
                            {
                                if (JqY.KQ(hashAlgorithms[a], this.Ym())) continue;
                                String a_2 = this.serverHostKey.wc(hashAlgorithms[a]);
                                int c_0 = 0;
                                while ((oK[0] == false) && (c_0 < z.Length))
                                {
                                    oK[0] = (oK[0] || JqY.KQ(a_2, z[c_0]));
                                    c_0++;
                                }
                                if (oK[0])
                                break;
                                a_2 = null;
                            }
                            hashAlgorithms = null;
                        }
                    }
                    z = null;
                }
                // CA acceptance is a last resort: it applies only when the flag is still false, gp
                // reported trusted, the certificate's CA key is non-empty and
                // JqY.bL(acceptedCaKey) is false. The CA key is then compared through JqY.Qr with
                // the blob g parses from acceptedCaKey.
                if (!oK[0] & trusted && caKey.Length != 0 && !JqY.bL(this.acceptedCaKey))
                {
                    if (JqY.Qr(caKey, this.g(this.acceptedCaKey, null)))
                         oK[0] = true;
                }
                String certStatus = "";
                // For ON algorithms the flag is replaced by the Na.I result, whatever the earlier
                // checks decided: 0 accepts, while any other value or an exception (recorded as
                // uint.MaxValue) rejects. The first status string is passed to the listener when
                // JqY.bL is false for it.
                if (AsyncSshTransport.ON(this.mkm)) {
                    String[] chainInfo = new String[1];
                    String[] chainStatus = new String[1];
                    uint d_0 = 0;
                    try {
                        d_0 = alviVia.Na.I(this.serverHostKey, new alviVia.Joi(), "", "", 0, "", "", chainInfo, chainStatus);
                    } catch (Exception) {
                        d_0 = uint.MaxValue;
                    }
                    oK[0] = (d_0 == 0);
                    if (!(JqY.bL(chainStatus[0])))
                        certStatus = chainStatus[0];
                    chainInfo = null;
                    chainStatus = null;
                }
                // currentHostKey is set only around the A call, so fingerprint settings can be
                // read from inside the callback.
                this.currentHostKey = this.serverHostKey;
                this.A(host_key, t, this.mkm, certSubject, certIssuer, certStatus, oK);
                this.currentHostKey = null;
                // A false flag after the callback ends the exchange with 1030.
                if (oK[0] == false) {
                    throw new Jqo(1030, "Server's host key has been rejected by user.");
                }
                oK = null;
                t = null;
                certStatus = null;
            } else
            {
                // Key renegotiation: the new key's oj() value must equal the stored key's; a null
                // on either side counts as a mismatch and throws 1030.
                this.OY("Verifying that server\'s host key matches original.");
                Bw l = hostKey.oj();
                Bw r = this.serverHostKey.oj();
                bool wD0 = false;
                if ((l != null) && (r != null))
                {
                    wD0 = l.Equals(r);
                }
                if (!wD0)
                {
                    throw new Jqo(1030, "Server\'s host key was different during key renegotiation.");
                }
                this.OY("Verified server\'s host key matched original.");
                l = null;
                r = null;
            }
            // JCi.n algorithms take the server value as raw bytes through f(byte[]); the others
            // wrap it in L for f(L).
            if (JCi.n(this.mch))
            {
                this.f(ab.YW());
            } else
            {
                this.f(new L(1, ab.YW()));
            }
            byte[] t1 = ab.YW();
            this.JB();
            // The certificate algorithm is verified under the name ssh-rsa, matching the plain
            // ssh-rsa blob that gp rebuilt.
            String alg = this.mkm.Equals("ssh-rsa-cert-v01@openssh.com") ? "ssh-rsa" : this.mkm;
            // The signature over Jl() is checked with the accepted key; a failure throws 1031
            // before Ef runs.
            if (!this.i(this.serverHostKey, alg, t1, this.Jl())) {
                throw new Jqo(1031, "Cannot verify server host key.");
            }
            this.OY("Diffie-Hellman key exchange complete. Calculating key sets.");
            this.Ef();
            if (this.mcn == false)
            {
                await this.J();
            }
        }

        /// <summary>
        /// Sends message 21 and then passes the six client-side key fields to n; p passes the
        /// server-side fields to U.
        /// </summary>
        protected internal override async Task J() {
            this.OY("Sending new key packet to server. Setting client keys.");
            await this.k(AsyncSshTransport.Ud(21), true);
            this.n(this.mdr, this.T, this.mds, this.mdt, this.mdu, this.mdx);
        }

        protected internal override void p() {
            this.OY("Received new key packet from server. Setting server keys.");
            this.U(this.mdy, this.mea, this.mdz, this.meb, this.mec, base.mkg);
        }

        /// <summary>
        /// Picks the signature algorithm name for the client key from the
        /// SSHPubKeyAuthSigAlgorithms list q(), according to EJ(): 1 yields RSA names, 2 ssh-dss, 3
        /// a name read from the key blob, 4 an Ed name. Entries are tried in preference order. For
        /// type 1 with a server list in mfy, however, rsa-sha2-256 and then rsa-sha2-512 are
        /// returned whenever JqY.QZ holds for them on both lists, ahead of the entry order. If
        /// nothing is chosen, it throws 1032.
        /// </summary>
        private string SelectClientSigningAlgorithm() {
            string list = ",";
            string preferred = this.q();
            if (preferred != null) {
                list = preferred + list;
            }
            string[] clientAlgs = JqY.k(list, ",", true, true);
            string[] serverAlgs = this.mfy.Length > 0 ? JqY.k(this.mfy, ",", true, true) : null;
            for (int index = 0; index < clientAlgs.Length; index++) {
                string alg = clientAlgs[index].Trim();
                if (this.EJ() == 1) {
                    if (serverAlgs != null) {
                        if (JqY.QZ(clientAlgs, "rsa-sha2-256") && JqY.QZ(serverAlgs, "rsa-sha2-256")) {
                            return "rsa-sha2-256";
                        }
                        if (JqY.QZ(clientAlgs, "rsa-sha2-512") && JqY.QZ(serverAlgs, "rsa-sha2-512")) {
                            return "rsa-sha2-512";
                        }
                    }
                    if (JqY.bL(preferred) || JqY.KQ(alg, "ssh-rsa")) {
                        return "ssh-rsa";
                    }
                    if (JqY.KQ(alg, "rsa-sha2-256")) {
                        return "rsa-sha2-256";
                    }
                    if (JqY.KQ(alg, "rsa-sha2-512")) {
                        return "rsa-sha2-512";
                    }
                    if (JqY.KQ(alg, "rsa-sha2-256-cert-v01@openssh.com")) {
                        return "rsa-sha2-256-cert-v01@openssh.com";
                    }
                    if (JqY.KQ(alg, "rsa-sha2-512-cert-v01@openssh.com")) {
                        return "rsa-sha2-512-cert-v01@openssh.com";
                    }
                }
                if (this.EJ() == 2 && (JqY.bL(preferred) || JqY.KQ(alg, "ssh-dss"))) {
                    return "ssh-dss";
                }
                // ECDSA names are not returned from the preference entry; the name is read from
                // the key's own blob through bS and Yo.
                if (this.EJ() == 3 && (JqY.bL(preferred) || JqY.KQ(alg, "ecdsa-sha2-nistp256") || JqY.KQ(alg, "ecdsa-sha2-nistp384") || JqY.KQ(alg, "ecdsa-sha2-nistp521"))) {
                    byte[] keyBlob = this.bS(this.JU());
                    Kf reader = new Kf(keyBlob);
                    return reader.Yo();
                }
                if (this.EJ() == 4 && JqY.bL(preferred)) {
                    // With no preference list the name is read from the key blob, so it matches
                    // the curve of the key.
                    Kf edReader = new Kf(this.bS(this.JU()));
                    return edReader.Yo();
                }
                if (this.EJ() == 4 && JqY.KQ(alg, "ssh-ed448")) {
                    return "ssh-ed448";
                }
                if (this.EJ() == 4 && (JqY.bL(preferred) || JqY.KQ(alg, "ssh-ed25519"))) {
                    return "ssh-ed25519";
                }
                // The x509v3 names are chosen only when JU().oA() is false.
                if (this.EJ() == 1 && !this.JU().oA() && JqY.KQ(alg, "x509v3-sign-rsa")) {
                    return "x509v3-sign-rsa";
                }
                if (this.EJ() == 2 && !this.JU().oA() && JqY.KQ(alg, "x509v3-sign-dss")) {
                    return "x509v3-sign-dss";
                }
            }
            if (JqY.bL(preferred)) {
                throw new Jqo(1032, "Cannot find a valid client signing algorithm.");
            }
            throw new Jqo(1032, "The client signing algorithm is not available: " + preferred);
        }

        protected internal async Task L(string service) { // user authentication for a service
            await this.bj("ssh-userauth");
            this.OY("Authenticating user for service \"" + service + "\".");
            Kf request = AsyncSshTransport.Ud(50);
            request.D(this.userName, "UTF-8");
            request.D(service, "US-ASCII");
            if (this.useNone) {
                request.D("none", "US-ASCII");
            } else {
                request.Ur("");
                request.UO(false);
            }
            this.OY("Requesting user's authentication mechanism list from SSH host.");
            // A 52 reply here skips both the method-list read and the whole loop, going straight
            // to the final steps.
            Kf response = await this.Yo(request, new byte[] { 52, 51 });
            string methods = "";
            if (AsyncSshTransport.bF(response) != 52) {
                methods = response.Yo();
            }
            bool[] tried = new bool[8];
            tried[0] = true;
            // The Pageant window is looked up once, and only when pageantAuth is nonzero;
            // otherwise the handle stays zero.
            IntPtr pageantWindow = this.pageantAuth != 0 ? FindWindow("Pageant", "Pageant") : IntPtr.Zero;
            bool retryPassword = false;
            // Methods are tried in a fixed order on each pass: custom (mode 6), publickey,
            // gssapi-keyex, gssapi-with-mic, password, keyboard-interactive. The first whose
            // conditions hold runs, and if none does the method throws 1032 listing the server's
            // methods.
            while (AsyncSshTransport.bF(response) != 52) {
                string[] available = JqY.Qp(methods, ",");
                string method = "Anonymous";
                request = AsyncSshTransport.Ud(50);
                request.D(this.userName, "UTF-8");
                request.D(service, "US-ASCII");
                if (this.Z() == 6) {
                    this.OY("Attempting custom authentication.");
                    // Custom mode exchanges tokens until the reply is 52 or 51: UK turns the last
                    // reply into a token, the gd event may replace it in custom[0], and Ur's
                    // result becomes the body of a request built from scratch rather than a
                    // userauth request.
                    do {
                        string customToken = await this.UK(response.k());
                        string[] custom = new string[] { customToken };
                        this.gd(custom);
                        request = new Kf();
                        request.UA(0);
                        request.US(0);
                        byte[] customData = await this.Ur(custom[0]);
                        request.UU(customData);
                        response = await this.Yo(request, alviVia.JY.bil);
                    } while (AsyncSshTransport.bF(response) != 52 && AsyncSshTransport.bF(response) != 51);
                } else if (JqY.QZ(available, "publickey") && (this.EJ() != 0 || this.pageantAuth == 2 || pageantWindow != IntPtr.Zero) && !tried[3]) {
                    method = "Public key";
                    this.OY("Attempting public key authentication.");
                    // Pageant is used when pageantAuth is 2, or when no client key is set (EJ() is
                    // 0) and the window was found. On failure, mode 2 rethrows and mode 1 marks
                    // publickey as tried and moves to the next pass.
                    if (this.pageantAuth == 2 || (this.EJ() == 0 && pageantWindow != IntPtr.Zero)) {
                        this.OY("PageantAuth is enabled, attempting Pageant authentication.");
                        try {
                            response = await this.PageantAuthenticateAsync(service, response);
                            this.OY("Pageant authentication succeeded.");
                        } catch (Exception ex) {
                            this.OY("Pageant authentication falied: " + ex.Message);
                            if (this.pageantAuth == 2) {
                                throw;
                            }
                            if (this.pageantAuth == 1) {
                                tried[3] = true;
                                continue;
                            }
                        }
                    } else {
                        byte[] publicKey = alviVia.JY.bil;
                        string algorithm = "";
                        int keyType = 0;
                        string hashAlgorithm = "";
                        Mh signer = null;
                        // A local private key is used through the Mh signer when JU().og() holds.
                        // oY gives the key type, and for types 3 and 4 the curve index picks the
                        // name (plus the hash for type 3): 0 nistp256 with SHA256, 1 nistp384 with
                        // SHA384, 2 nistp521 with SHA512, 3 ed25519, 4 ed448. Any exception
                        // releases the signer and leaves it null, which falls through to the other
                        // key sources.
                        if (this.JU() != null && this.JU().og()) {
                            try {
                                signer = new Mh(null, this.biz);
                                signer.k(this.JU());
                                keyType = this.JU().oY();
                                if (keyType == 1) {
                                    algorithm = "ssh-rsa";
                                } else if (keyType == 2) {
                                    algorithm = "ssh-dss";
                                } else if (keyType == 3) {
                                    int curve = ((dv)Na.j(this.JU())).I;
                                    if (curve == 0) {
                                        hashAlgorithm = "SHA256";
                                        algorithm = "ecdsa-sha2-nistp256";
                                    } else if (curve == 1) {
                                        hashAlgorithm = "SHA384";
                                        algorithm = "ecdsa-sha2-nistp384";
                                    } else if (curve == 2) {
                                        hashAlgorithm = "SHA512";
                                        algorithm = "ecdsa-sha2-nistp521";
                                    }
                                } else if (keyType == 4) {
                                    int curve = ((dv)Na.k(this.JU())).I;
                                    if (curve == 3) {
                                        algorithm = "ssh-ed25519";
                                    } else if (curve == 4) {
                                        algorithm = "ssh-ed448";
                                    }
                                }
                                publicKey = this.bS(this.JU());
                            } catch (Exception) {
                                if (signer.B()) signer.M();
                                signer.D();
                                signer = null;
                            }
                        }
                        // Without a signer, SignedSSHCert text supplies the blob and algorithm
                        // through g; unparsable text gives an empty blob and a status message, and
                        // the request is still sent. Otherwise SelectClientSigningAlgorithm picks
                        // the name and bC builds the blob.
                        if (signer == null) {
                            if (!JqY.bL(this.signedSshCert)) {
                                string[] certAlgorithm = new string[1];
                                publicKey = this.g(this.signedSshCert, certAlgorithm);
                                algorithm = certAlgorithm[0];
                                if (publicKey.Length == 0) this.OY("Failed to parse 'SignedSSHCert': \"" + this.signedSshCert + "\".");
                            } else {
                                algorithm = this.SelectClientSigningAlgorithm();
                                publicKey = this.bC(algorithm);
                                if (!(this.cG() < 2)) this.YL(2, "Selected public key signature algorithm: " + algorithm);
                            }
                        }
                        // The first request carries no signature (flag false). A 60 reply means
                        // the server would accept this key, and only then is the signed request
                        // built.
                        request.D("publickey", "US-ASCII");
                        request.UO(false);
                        request.Ur(algorithm);
                        request.Ud(publicKey);
                        response = await this.Yo(request, new byte[] { 60, 51, 52 });
                        if (AsyncSshTransport.bF(response) == 60) {
                            request = AsyncSshTransport.Ud(50);
                            request.D(this.userName, "UTF-8");
                            request.D(service, "US-ASCII");
                            request.D("publickey", "US-ASCII");
                            request.UO(true);
                            request.Ur(algorithm);
                            request.Ud(publicKey);
                            // The signed data is Jz() followed by the request bytes from offset 5
                            // on, taken after the true flag, algorithm and blob have been written.
                            Kf signedData = new Kf();
                            signedData.Ud(this.Jz());
                            signedData.UU(request.F(5));
                            if (signer != null) {
                                try {
                                    // RSA keys sign the data with E(6); ECDSA keys first hash it
                                    // with the curve's hash and sign the digest with E(4161).
                                    if (keyType == 1) {
                                        signer.E(6);
                                        signer.g(signedData.k());
                                    } else if (keyType == 3) {
                                        HashAlgorithm hash = dL.F(hashAlgorithm);
                                        byte[] digest = hash.ComputeHash(signedData.k());
                                        signer.E(4161);
                                        signer.g(digest);
                                    }
                                    signer.k();
                                    byte[] signature = signer.i();
                                    // The ECDSA signature is split into two equal halves, and each
                                    // is passed through dL.rS and written separately; a 64-byte
                                    // signature becomes two 32-byte parts.
                                    if (keyType == 3) {
                                        Kf ecSignature = new Kf();
                                        int half = signature.Length / 2;
                                        ecSignature.Ud(dL.rS(JqY.S(signature, 0, half)));
                                        ecSignature.Ud(dL.rS(JqY.S(signature, half, half)));
                                        signature = ecSignature.k();
                                    }
                                    // The length written first counts the name and the signature
                                    // plus 8 for their two 4-byte length fields: ssh-rsa (7) with
                                    // a 256-byte signature gives 271.
                                    request.UA(algorithm.Length + signature.Length + 8);
                                    request.Ur(algorithm);
                                    request.Ud(signature);
                                } finally {
                                    // The signer is released on success and failure alike.
                                    if (signer.B()) signer.M();
                                    signer.D();
                                    signer = null;
                                }
                            } else {
                                this.n(request, signedData.k(), algorithm);
                            }
                            response = await this.Yo(request, new byte[] { 52, 51 });
                            // With AllowRejectedSignature, a 51 reply whose last byte is 0 is
                            // replaced by a bare 52 message, so the loop ends as if the signature
                            // had been accepted.
                            if (AsyncSshTransport.bF(response) == 51 && this.allowRejectedSignature && response.C(response.B() - 1) == 0) {
                                response = AsyncSshTransport.Ud(52);
                            }
                        }
                    }
                    if (this.doNotRepeatAuthMethods) {
                        tried[3] = true;
                    }
                } else if (alviVia.JY.bip && JqY.QZ(available, "gssapi-keyex") && JCi.g(this.mch) && !tried[7] && alviVia.JY.H()) {
                    method = "GSS-API KeyExchange";
                    this.OY("Attempting GSS-API KeyExchange authentication.");
                    request.D("gssapi-keyex", "US-ASCII");
                    Kf micData = new Kf();
                    micData.Ud(this.Jz());
                    micData.UC(50);
                    micData.D(this.userName, "UTF-8");
                    micData.D(service, "US-ASCII");
                    micData.Ur("gssapi-keyex");
                    byte[] mic = this.SignGssapiMic(micData.k());
                    request.Ud(mic);
                    response = await this.Yo(request, new byte[] { 52, 51, 64 });
                    if (this.doNotRepeatAuthMethods) {
                        tried[7] = true;
                    }
                } else if (alviVia.JY.bip && JqY.QZ(available, "gssapi-with-mic") && this.Z() == 5 && !tried[5] && alviVia.JY.H()) {
                    method = "GSS-API with MIC";
                    this.OY("Attempting GSS-API with MIC authentication.");
                    request.D("gssapi-with-mic", "US-ASCII");
                    JCL gss = new JCL();
                    try {
                        string[] mechanisms = JCi.L(this.Yv());
                        request.UA(mechanisms.Length);
                        for (int mechIndex = 0; mechIndex < mechanisms.Length; mechIndex++) {
                            Nh oid = new Nh();
                            oid.vl(mechanisms[mechIndex]);
                            request.Ud(oid.ie());
                        }
                        response = await this.Yo(request, new byte[] { 60, 51 });
                        if (AsyncSshTransport.bF(response) == 60) {
                            bool isKerberos = true;
                            string realm = this.kerberosRealm;
                            gss.j(JCi.i(response.YW()));
                            isKerberos = gss.F();
                            bool hasPassword = this.F() != null && this.F().Length > 0;
                            // The default realm is looked up only for Kerberos, when KerberosRealm
                            // is empty and either no FV() principal is set or a password is given.
                            // With a password, credentials are acquired as user@realm for Kerberos
                            // and as the plain user otherwise.
                            bool lookupRealm = isKerberos && (realm == null || realm.Length == 0) && ((this.FV() == null || this.FV().Length == 0) | hasPassword);
                            if (lookupRealm) {
                                this.OY("Looking up default Kerberos Realm.");
                                realm = gss.t(null);
                            }
                            if (realm != null && realm.Length != 0) {
                                this.OY("Using Kerberos Realm '" + realm + "'.");
                            }
                            if (hasPassword) {
                                gss.n(this.L() + (isKerberos ? "@" + realm : ""), null, this.F());
                            }
                            string principal = this.FV();
                            if (isKerberos && (principal == null || principal.Length == 0)) {
                                // Without FV(), the Kerberos principal defaults to host/ plus
                                // mki() plus @realm; with mki() h1 and realm EXAMPLE it reads
                                // host/h1@EXAMPLE.
                                principal = "host/" + this.mki() + "@" + realm;
                            }
                            if (isKerberos) {
                                this.OY("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
                            }
                            Kf micData = new Kf();
                            micData.Ud(this.Jz());
                            micData.UC(50);
                            micData.D(this.userName, "UTF-8");
                            micData.D(service, "US-ASCII");
                            micData.Ur("gssapi-with-mic");
                            gss.n(principal, false);
                            byte[] serverToken = null;
                            byte[] clientToken = null;
                            bool continueNeeded = true;
                            while (continueNeeded) {
                                this.OY("Calling InitializeSecurityContext." + (serverToken == null ? "" : " Server Token has " + serverToken.Length + " bytes."));
                                continueNeeded = gss.a(principal, this.kerberosDelegation, false, serverToken, out clientToken);
                                if (continueNeeded) {
                                    request = AsyncSshTransport.Ud(61);
                                    request.Ud(clientToken);
                                    response = await this.Yo(request, new byte[] { 61, 51 });
                                    if (AsyncSshTransport.bF(response) != 61) {
                                        this.OY("GSSAPI-WITH-MIC authentication failed - invalid server response");
                                        break;
                                    }
                                    serverToken = response.YW();
                                }
                            }
                            // A final client token left after the loop is sent with Uh, which does
                            // not wait for a reply, before the MIC goes out in message 66.
                            if (clientToken != null && clientToken.Length != 0) {
                                request = AsyncSshTransport.Ud(61);
                                request.Ud(clientToken);
                                await this.Uh(request);
                            }
                            this.OY("Authenticating with username '" + gss.P() + "'.");
                            this.OY("Signing GSSAPI MIC packet.");
                            byte[] mic = gss.D(micData.k());
                            request = AsyncSshTransport.Ud(66);
                            request.Ud(mic);
                            response = await this.Yo(request, new byte[] { 52, 51, 64 });
                        }
                    } finally {
                        // gss.B() runs even when the exchange throws.
                        gss.B();
                    }
                    if (this.doNotRepeatAuthMethods) {
                        tried[5] = true;
                    }
                } else if (JqY.QZ(available, "password") && (this.fallbackPasswordAuth || (this.password != null && this.password.Length > 0)) && !tried[2]) {
                    method = "Password";
                    this.OY("Attempting password authentication.");
                    if (retryPassword || this.fallbackPasswordAuth) {
                        string[] input = new string[] { "" };
                        this.l("", "Please enter the password.", "Password: ", input, true);
                        this.password = input[0] == null ? "" : input[0];
                    }
                    request.D("password", "US-ASCII");
                    request.UO(false);
                    request.D(this.password, "UTF-8");
                    response = await this.Yo(request, new byte[] { 52, 51, 60 });
                    // A 60 reply asks for a password change: the new password is obtained through
                    // l, sent together with the old one, and kept unless the reply is 51.
                    if (AsyncSshTransport.bF(response) == 60) {
                        this.OY("SSHHost has requested that the user change their password.");
                        string[] newPassword = new string[] { "" };
                        this.l("", "Please enter a new password.", "New password: ", newPassword, true);
                        if (newPassword[0] == null) {
                            newPassword[0] = "";
                        }
                        this.OY("Requesting new user password.");
                        request = AsyncSshTransport.Ud(50);
                        request.D(this.userName, "UTF-8");
                        request.D(service, "US-ASCII");
                        request.D("password", "US-ASCII");
                        request.UO(true);
                        request.D(this.password, "UTF-8");
                        request.D(newPassword[0], "UTF-8");
                        response = await this.Yo(request, new byte[] { 52, 51 });
                        if (AsyncSshTransport.bF(response) != 51) {
                            this.password = newPassword[0];
                        }
                    }
                    if (this.doNotRepeatAuthMethods) {
                        tried[2] = true;
                    }
                } else if (JqY.QZ(available, "keyboard-interactive") && !tried[4]) {
                    method = "Keyboard-Interactive";
                    this.OY("Attempting keyboard-interactive authentication.");
                    request.D("keyboard-interactive", "US-ASCII");
                    request.Ur("");
                    request.Ur("");
                    response = await this.Yo(request, new byte[] { 52, 60, 51 });
                    // Each 60 reply carries a name, an instruction, one value that is read and
                    // discarded, and a prompt count. With zero prompts the l event is raised once
                    // with an empty prompt, and a reply with count 0 is sent. Otherwise each
                    // prompt is answered in order: a prompt matching PasswordPrompt is prefilled
                    // with the password, and a null answer is sent as empty text.
                    while (AsyncSshTransport.bF(response) == 60) {
                        string name = response.Yo();
                        string instruction = response.Yo();
                        response.Yo();
                        int promptCount = response.YD();
                        string[] answer = new string[] { "" };
                        request = AsyncSshTransport.Ud(61);
                        request.UA(promptCount);
                        if (promptCount == 0) {
                            this.l(name, instruction, "", answer, false);
                        } else {
                            for (int promptIndex = 0; promptIndex < promptCount; promptIndex++) {
                                string prompt = response.Yo();
                                bool echo = response.n();
                                if (JoM.n(prompt.ToLower(CultureInfo.InvariantCulture).Trim(), this.passwordPrompt.ToLower(CultureInfo.InvariantCulture))) {
                                    answer[0] = this.password;
                                }
                                this.l(name, instruction, prompt, answer, echo);
                                if (answer[0] == null) {
                                    answer[0] = "";
                                }
                                request.Ur(answer[0]);
                                // Cleared after each prompt so that one answer is not offered as
                                // the default for the next prompt.
                                answer[0] = "";
                            }
                        }
                        response = await this.Yo(request, new byte[] { 52, 60, 51 });
                    }
                    if (this.doNotRepeatAuthMethods) {
                        tried[4] = true;
                    }
                } else {
                    throw new Jqo(1032, "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + methods + ".");
                }

                // A 51 reply refreshes the method list and carries the partial-success flag; when
                // that flag is true the loop simply continues with the new list.
                if (AsyncSshTransport.bF(response) == 51) {
                    methods = response.Yo();
                    bool partialSuccess = response.n();
                    if (!partialSuccess) {
                        // Fallbacks after a full failure, in order: with FallbackKeyboardAuth and
                        // password already tried, password is retried once with a prompt
                        // (retryPassword); then keyboard-interactive if it has not been tried;
                        // with FallbackPasswordAuth, password if it has not been tried; with
                        // TryAllAvailableAuthMethods, any offered method not yet tried for which
                        // credentials exist.
                        if (this.fallbackKeyboardAuth && JqY.QZ(available, "password") && tried[2] && !retryPassword) {
                            tried[2] = false;
                            retryPassword = true;
                            continue;
                        }
                        if (this.fallbackKeyboardAuth && JqY.QZ(available, "keyboard-interactive") && !tried[4]) {
                            this.OY(method + " authentication failed. Attemping keyboard-interactive authentication.");
                            continue;
                        }
                        if (this.fallbackPasswordAuth && JqY.QZ(available, "password") && !tried[2]) {
                            this.OY(method + " authentication failed. Attemping Password authentication.");
                            continue;
                        }
                        bool otherMethodsLeft;
                        if (this.tryAllAuthMethods) {
                            otherMethodsLeft = (JqY.QZ(available, "password") && !tried[2] && this.password != null && this.password.Length > 0)
                                || (JqY.QZ(available, "publickey") && !tried[3] && (this.EJ() != 0 || this.pageantAuth == 2 || pageantWindow != IntPtr.Zero))
                                || (JqY.QZ(available, "gssapi-with-mic") && !tried[5] && alviVia.JY.bip && this.Z() == 5)
                                || (JqY.QZ(available, "keyboard-interactive") && !tried[4]);
                        } else {
                            otherMethodsLeft = false;
                        }
                        if (otherMethodsLeft) {
                            this.OY(method + " authentication failed.");
                            continue;
                        }
                        // For a failed publickey attempt, the message adds a reason when no entry
                        // of q() appears in the server's algorithm list mfy.
                        string reason = "";
                        if (method.Equals("Public key") && this.mfy.Length > 0) {
                            bool found = false;
                            string[] clientAlgs = JqY.k(this.q(), ",", true, true);
                            string[] serverAlgs = JqY.k(this.mfy, ",", true, true);
                            for (int algIndex = 0; algIndex < clientAlgs.Length; algIndex++) {
                                string clientAlg = clientAlgs[algIndex].Trim();
                                if (JqY.QZ(serverAlgs, clientAlg)) {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found) {
                                reason = "no mutually supported public key signature algorithms (client: " + JqY.QJ(",", clientAlgs) + " server: " + this.mfy + ")";
                            }
                        }
                        string message = method + " authentication failed. The following authentication methods are available for this user: " + methods + ".";
                        if (reason.Length > 0) message = message + " Possible reason: " + reason;
                        this.OY(message);
                        throw new Jqo(1032, message);
                    }
                }
                this.OY(method + " authentication succeeded.");
            }
            if (this.mkg.Equals("zlib@openssh.com")) {
                await this.EH();
            }
            this.OY("Successfully authenticated user for service \"" + service + "\".");
            this.mfi = true;
        }

        /// <summary>
        /// Sends a pty-req channel request asking for a reply. The size goes into either the
        /// character fields or the pixel fields, and the other pair is 0: 80 by 24 without pixels
        /// writes 80, 24, 0, 0, and 640 by 480 with pixels writes 0, 0, 640, 480. The modes text
        /// goes through JqY.UF, and a 100 reply throws 1033.
        /// </summary>
        protected internal async Task G(JCt channel, string terminalType, int width, int height, bool usePixels, string modes) { // pty request
            int channelId = channel.t();
            this.OY("Attempting to open " + terminalType + " terminal for channel [" + channelId + "].");
            Kf request = AsyncSshTransport.Ud(98);
            request.UA(channel.B());
            request.Ur("pty-req");
            request.UO(true);
            request.Ur(terminalType);
            request.UA(usePixels ? 0 : width);
            request.UA(usePixels ? 0 : height);
            request.UA(usePixels ? width : 0);
            request.UA(usePixels ? height : 0);
            request.Ud(JqY.UF(modes));
            Kf response = await this.Yo(request, new byte[] { 99, 100 });
            if (AsyncSshTransport.bF(response) == 100) {
                throw new Jqo(1033, "Could not open " + terminalType + " terminal for channel [" + channelId + "].");
            }
            this.OY("Successfully opened " + terminalType + " terminal for channel [" + channelId + "].");
        }

        /// <summary>
        /// Sends window-change with the same size layout as G but asks for no reply; it goes
        /// through Uh and returns once the message is sent.
        /// </summary>
        protected internal async Task m(JCt channel, int width, int height, bool usePixels) { // window-change request
            int channelId = channel.t();
            this.OY("Attempting to update terminal size for channel [" + channelId + "].");
            Kf request = AsyncSshTransport.Ud(98);
            request.UA(channel.B());
            request.Ur("window-change");
            request.UO(false);
            request.UA(usePixels ? 0 : width);
            request.UA(usePixels ? 0 : height);
            request.UA(usePixels ? width : 0);
            request.UA(usePixels ? height : 0);
            await this.Uh(request);
            this.OY("Successfully update terminal size for channel [" + channelId + "].");
        }

        /// <summary>
        /// Starts a service on the channel. The name in the status text is "sftp subsystem" for
        /// requestType subsystem with command sftp, and just requestType otherwise. A non-empty
        /// command is written with j() where other writes give an encoding name, and a 100 reply
        /// throws 1033.
        /// </summary>
        protected internal async Task R(JCt channel, string requestType, string command) { // channel service request
            string serviceName = "";
            if (JqY.KQ(requestType, "subsystem") && command != null && command.Length > 0) {
                serviceName = serviceName + command + " ";
            }
            serviceName += requestType;
            int channelId = channel.t();
            this.OY("Attempting to start service \"" + serviceName + "\" on channel [" + channelId + "].");
            Kf request = AsyncSshTransport.Ud(98);
            request.UA(channel.B());
            request.Ur(requestType);
            request.UO(true);
            if (command != null && command.Length > 0) {
                request.D(command, this.j());
            }
            Kf response = await this.Yo(request, new byte[] { 99, 100 });
            if (AsyncSshTransport.bF(response) == 100) {
                throw new Jqo(1033, "Channel request failed: could not start \"" + serviceName + "\".");
            }
            this.OY("Successfully started service \"" + serviceName + "\" on channel [" + channelId + "].");
        }

        /// <summary>
        /// Until mcm reaches 4, every packet goes to HandleKeyExchangePacketAsync. After that, 53
        /// is passed to OY as banner text, 64 is raised through FireError as 1032 with the two
        /// numbers read from it in parentheses, and anything else goes to base.cc.
        /// </summary>
        protected internal override async Task<bool> cc(Kf ab) {
            if (this.mcm != 4) {
                return await this.HandleKeyExchangePacketAsync(ab);
            }
            switch (AsyncSshTransport.bF(ab)) {
                case 53:
                    this.OY("Userauth banner: " + ab.UQ("UTF-8"));
                    return true;
                case 64:
                    string message = "(" + ab.YD().ToString() + "." + ab.YD().ToString() + ") " + ab.UQ("UTF-8");
                    this.FireError(1032, message);
                    return true;
                default:
                    return await base.cc(ab);
            }
        }

        /// <summary>
        /// Returns JY.bil when JqY.bL rejects the text, when it does not split into exactly three
        /// parts, or when decoding throws. Otherwise ac[0] receives the first part and the second
        /// part goes through JqY.j.
        /// </summary>
        protected internal byte[] g(String ab, string[] ac) { // parses "type base64 comment" public key text
            try {
                if (JqY.bL(ab)) return alviVia.JY.bil;
                String[] oJ = JqY.k(ab, " ", true, false);
                if (oJ.Length != 3) return alviVia.JY.bil;
                if ((ac != null) && (ac.Length > 0))
                    ac[0] = oJ[0];
                return JqY.j(oJ[1]);
            } catch (Exception) {
                return alviVia.JY.bil;
            }
        }

        /// <summary>
        /// Starts a fresh Kerberos GSS context for the key exchange, using the same realm and
        /// principal rules as gssapi-with-mic in L, and runs one a(...) step with whatever
        /// gssServerToken holds. The output lands in gssClientToken, which the caller sends.
        /// </summary>
        private void InitGssContext() {
            gssContext = new JCL();
            bool isKerberos = true;
            String realm = this.kerberosRealm;
            gssContext.j("Kerberos");
            isKerberos = gssContext.F();
            bool hasPassword = this.F() != null && this.F().Length > 0;
            if (isKerberos && (realm == null || realm.Length == 0) && ((this.FV() == null || this.FV().Length == 0) | hasPassword)) {
                OY("Looking up default Kerberos Realm.");
                realm = gssContext.t(null);
            }
            if ((realm != null) && (realm.Length > 0)) {
                OY("Using Kerberos Realm '" + realm + "'.");
            }
            if (hasPassword) {
                gssContext.n(this.L() + (isKerberos ? "@" + realm : ""), null, this.F());
            }
            String principal = this.FV();
            if (isKerberos && ((principal == null) || (principal.Length == 0))) {
                principal = "host/" + this.mki() + "@" + realm;
            }
            if (isKerberos) {
                OY("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
            }
            gssContext.n(principal, false);
            gssClientToken = null;
            OY("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
            gssContext.a(principal, kerberosDelegation, false, gssServerToken, out gssClientToken);
            OY("Authenticating with username '" + gssContext.P() + "'.");
        }

        /// <summary>
        /// Signs data with the context left by the key exchange. It repeats the credential and
        /// principal setup and one a(...) step with the current gssServerToken, then returns
        /// gssContext.D(data). It creates no new context, so it depends on InitGssContext having
        /// run during key exchange.
        /// </summary>
        private byte[] SignGssapiMic(byte[] data) {
            byte[] mic = null;
            bool isKerberos = true;
            String realm = this.kerberosRealm;
            isKerberos = gssContext.F();
            bool hasPassword = this.F() != null && this.F().Length > 0;
            if (isKerberos && (realm == null || realm.Length == 0) && ((this.FV() == null || this.FV().Length == 0) | hasPassword)) {
                OY("Looking up default Kerberos Realm.");
                realm = gssContext.t(null);
            }
            if ((realm != null) && (realm.Length > 0)) {
                OY("Using Kerberos Realm '" + realm + "'.");
            }
            if (hasPassword) {
                gssContext.n(this.L() + (isKerberos ? "@" + realm : ""), null, this.F());
            }
            String principal = this.FV();
            if (isKerberos && ((principal == null) || (principal.Length == 0))) {
                principal = "host/" + this.mki() + "@" + realm;
            }
            if (isKerberos) {
                OY("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
            }
            gssContext.n(principal, false);
            OY("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
            gssContext.a(principal, kerberosDelegation, false, gssServerToken, out gssClientToken);
            OY("Authenticating with username '" + gssContext.P() + "'.");
            OY("Signing GSSAPI MIC packet.");
            mic = gssContext.D(data);
            return mic;
        }

        /// <summary>
        /// Authenticates with a key held by Pageant in two rounds over a named 8192-byte shared
        /// mapping whose name is sent with SendMessage. Round one lists the keys and offers each in
        /// turn until the server answers 60. Round two has Pageant sign the data for that key and
        /// sends the signed request. The mapping and views are released after each round, and a
        /// missing window, a wrong reply byte, no keys, or no accepted key all throw.
        /// </summary>
        private async Task<Kf> PageantAuthenticateAsync(string service, Kf response) {
            string keyAlgorithm = "";
            byte[] keyBlob = null;
            byte[] publicKey = null;
            IntPtr mapping = IntPtr.Zero;
            IntPtr readView = IntPtr.Zero;
            IntPtr pageant = FindWindow("Pageant", "Pageant");
            if (pageant == IntPtr.Zero) {
                throw new Jqo("Pageant is not running");
            }
            try {
                string mapName = Path.GetRandomFileName();
                // Each round gets a fresh random name from Path.GetRandomFileName; the mapping is
                // created with handle -1 and size 8192, and every view maps all of it.
                mapping = CreateFileMapping(new IntPtr(-1), 0u, 4u, 0u, 8192u, mapName);
                if (mapping == IntPtr.Zero) {
                    throw new Jqo("Failed to CreateFileMapping.");
                }
                IntPtr writeView = IntPtr.Zero;
                try {
                    writeView = MapViewOfFile(mapping, 2u, 0u, 0u, 8192u);
                    if (writeView == IntPtr.Zero) {
                        throw new Jqo("Failed to MapViewOfFile for hWrite.");
                    }
                    // Integers in the buffer are big-endian: IPAddress.NetworkToHostOrder swaps
                    // the bytes on a little-endian host. Offset 0 gets 8188 and offset 4 the
                    // request byte 11.
                    Marshal.WriteInt32(writeView, 0, IPAddress.NetworkToHostOrder(8188));
                    Marshal.WriteByte(writeView, 4, (byte)11);
                } finally {
                    if (writeView != IntPtr.Zero) {
                        UnmapViewOfFile(writeView);
                        writeView = IntPtr.Zero;
                    }
                }
                JCx copyData = default(JCx);
                if (IntPtr.Size == 4) {
                    copyData.M = new IntPtr(-2142351174);
                } else {
                    copyData.M = new IntPtr(2152616122L);
                }
                // The length counts the terminating zero that StringToCoTaskMemAnsi appends to the
                // name.
                copyData.Y = mapName.Length + 1;
                try {
                    copyData.G = Marshal.StringToCoTaskMemAnsi(mapName);
                    SendMessage(pageant, 74, IntPtr.Zero, ref copyData);
                } finally {
                    if (copyData.G != IntPtr.Zero) {
                        Marshal.FreeCoTaskMem(copyData.G);
                        copyData.G = IntPtr.Zero;
                    }
                }
                readView = MapViewOfFile(mapping, 4u, 0u, 0u, 8192u);
                if (readView == IntPtr.Zero) {
                    throw new Jqo("Failed to MapViewOfFile for hRead.");
                }
                // The reply byte at offset 4 must be 12; any other value means no answer came
                // back, and the message points to the same-user requirement.
                if (Marshal.ReadByte(readView, 4) != 12) {
                    throw new Jqo("No response from Pageant. Verify this application and Pageant are running under the same user account.");
                }
                int keyCount = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, 5));
                if (keyCount == 0) {
                    throw new Jqo("No keys are available from Pageant.");
                }
                // Entries start at offset 9, each as a 4-byte length and blob followed by a 4-byte
                // length and comment: a 51-byte blob with a 10-byte comment moves offset from 9 to
                // 9 + 4 + 51 + 4 + 10 = 78.
                int offset = 9;
                for (int keyIndex = 0; keyIndex < keyCount; keyIndex++) {
                    int blobLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, offset));
                    offset += 4;
                    keyBlob = new byte[blobLength];
                    for (int b = 0; b < blobLength; b++) keyBlob[b] = Marshal.ReadByte(readView, offset + b);
                    offset += blobLength;
                    int commentLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, offset));
                    offset += 4;
                    byte[] comment = new byte[commentLength];
                    for (int b = 0; b < commentLength; b++) comment[b] = Marshal.ReadByte(readView, offset + b);
                    offset += commentLength;
                    string keyComment = JqY.Uv(comment);
                    Kf blobReader = new Kf(keyBlob);
                    // The algorithm name is read from the front of the blob. keyBlob, keyAlgorithm
                    // and publicKey keep the last key offered, which is the one round two signs
                    // for.
                    keyAlgorithm = blobReader.Yo();
                    No key = new No(99, keyBlob, "", "");
                    publicKey = this.bS(key);
                    Kf request = AsyncSshTransport.Ud(50);
                    request.D(this.userName, "UTF-8");
                    request.D(service, "US-ASCII");
                    request.D("publickey", "US-ASCII");
                    request.UO(false);
                    request.Ur(keyAlgorithm);
                    request.Ud(publicKey);
                    response = await this.Yo(request, new byte[] { 60, 51, 52 });
                    // The first 60 reply stops the search; if none comes, response holds the last
                    // reply and the method throws after the finally block.
                    if (AsyncSshTransport.bF(response) == 60) break;
                }
            } finally {
                if (readView != IntPtr.Zero) {
                    UnmapViewOfFile(readView);
                    readView = IntPtr.Zero;
                }
                if (mapping != IntPtr.Zero) {
                    CloseHandle(mapping);
                    mapping = IntPtr.Zero;
                }
            }
            if (response != null && AsyncSshTransport.bF(response) == 60) {
                Kf signRequest = AsyncSshTransport.Ud(50);
                signRequest.D(this.userName, "UTF-8");
                signRequest.D(service, "US-ASCII");
                signRequest.D("publickey", "US-ASCII");
                signRequest.UO(true);
                signRequest.Ur(keyAlgorithm);
                signRequest.Ud(publicKey);
                Kf signedData = new Kf();
                signedData.Ud(this.Jz());
                // The signed data is built as in L: Jz() followed by the request bytes from offset
                // 5.
                signedData.UU(signRequest.F(5));
                byte[] data = signedData.k();
                try {
                    string mapName = Path.GetRandomFileName();
                    mapping = CreateFileMapping(new IntPtr(-1), 0u, 4u, 0u, 8192u, mapName);
                    if (mapping == IntPtr.Zero) {
                        throw new Jqo("Failed to CreateFileMapping.");
                    }
                    IntPtr writeView = IntPtr.Zero;
                    try {
                        writeView = MapViewOfFile(mapping, 2u, 0u, 0u, 8192u);
                        if (writeView == IntPtr.Zero) {
                            throw new Jqo("Failed to MapViewOfFile for hWrite.");
                        }
                        // Round two layout: 8188 at 0, request byte 13 at 4, blob length at 5,
                        // blob from 9, data length at 9 + blob length, data from 13 + blob length.
                        // With a 51-byte blob the data length sits at 60 and the data starts at
                        // 64.
                        Marshal.WriteInt32(writeView, 0, IPAddress.NetworkToHostOrder(8188));
                        Marshal.WriteByte(writeView, 4, (byte)13);
                        Marshal.WriteInt32(writeView, 5, IPAddress.NetworkToHostOrder(keyBlob.Length));
                        for (int b = 0; b < keyBlob.Length; b++) {
                            Marshal.WriteByte(writeView, 9 + b, keyBlob[b]);
                        }
                        Marshal.WriteInt32(writeView, 9 + keyBlob.Length, IPAddress.NetworkToHostOrder(data.Length));
                        for (int b = 0; b < data.Length; b++) {
                            Marshal.WriteByte(writeView, 13 + keyBlob.Length + b, data[b]);
                        }
                    } finally {
                        if (writeView != IntPtr.Zero) {
                            UnmapViewOfFile(writeView);
                            writeView = IntPtr.Zero;
                        }
                    }
                    JCx copyData = default(JCx);
                    if (IntPtr.Size == 4) {
                        copyData.M = new IntPtr(-2142351174);
                    } else {
                        copyData.M = new IntPtr(2152616122L);
                    }
                    copyData.Y = mapName.Length + 1;
                    try {
                        copyData.G = Marshal.StringToCoTaskMemAnsi(mapName);
                        SendMessage(pageant, 74, IntPtr.Zero, ref copyData);
                    } finally {
                        if (copyData.G != IntPtr.Zero) {
                            Marshal.FreeCoTaskMem(copyData.G);
                            copyData.G = IntPtr.Zero;
                        }
                    }
                    readView = MapViewOfFile(mapping, 4u, 0u, 0u, 8192u);
                    if (readView == IntPtr.Zero) {
                        throw new Jqo("Failed to MapViewOfFile for hRead.");
                    }
                    // Reply byte 14 carries the signature length at offset 5 and the signature
                    // from offset 9.
                    if (Marshal.ReadByte(readView, 4) != 14) {
                        throw new Jqo("No response from Pageant. Verify this application and Pageant are running under the same user account.");
                    }
                    int signatureLength = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(readView, 5));
                    byte[] signature = new byte[signatureLength];
                    for (int b = 0; b < signatureLength; b++) {
                        signature[b] = Marshal.ReadByte(readView, 9 + b);
                    }
                    signRequest.Ud(signature);
                    response = await this.Yo(signRequest, new byte[] { 52, 51 });
                    // Only a 52 reply is returned; a 51 throws, and L then acts on the pageantAuth
                    // mode.
                    if (AsyncSshTransport.bF(response) == 52) {
                        return response;
                    }
                    throw new Jqo("Sign get response SSH_MSG_USERAUTH_FAILURE.");
                } finally {
                    if (readView != IntPtr.Zero) {
                        UnmapViewOfFile(readView);
                        readView = IntPtr.Zero;
                    }
                    if (mapping != IntPtr.Zero) {
                        CloseHandle(mapping);
                        mapping = IntPtr.Zero;
                    }
                }
            }
            throw new Jqo("Pageant does not contain the required key.");
        }

        /// <summary>
        /// Formats a count of seconds from the 1970 start text given to NC, passed to u as an int;
        /// only gp's expiry message uses it.
        /// </summary>
        private String FormatTimestamp(long seconds) {
            NC t = new NC("19700101000000+00:00").u((int) seconds);
            return t.M("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Reads an ssh-rsa certificate field by field in a fixed order: type, nonce, exponent,
        /// modulus, 8-byte serial, type number, key id, principals, the two validity bounds,
        /// critical options, extensions, reserved, and the CA key, itself read as type, exponent
        /// and modulus. The returned table starts with HostKey as the raw input, an empty CAKey and
        /// Result True; a parse failure leaves those as they are except Result, which becomes
        /// False.
        /// </summary>
        protected internal System.Collections.Hashtable gp(byte[] ab) { // parses a signed (certificate) host key
            System.Collections.Hashtable result = new System.Collections.Hashtable();
            alviVia.Jq.l(result, "HostKey", ab);
            alviVia.Jq.l(result, "CAKey", alviVia.JY.bil);
            alviVia.Jq.l(result, "Result", "True");
            try {
                Kf c = new Kf(ab);
                String certType = c.Yo();
                byte[] nonce = c.YW();
                byte[] exponent = c.YW();
                byte[] modulus = c.YW();
                byte[] serial = c.UT(8);
                int type = c.YD();
                String keyId = c.Yo();
                byte[] principals = c.YW();
                long validAfter = c.Yx();
                long validBefore = c.Yx();
                byte[] criticalOptions = c.YW();
                byte[] extensions = c.YW();
                byte[] reserved = c.YW();
                byte[] caKey = c.YW();
                Kf ab_0 = new Kf(caKey);
                String caKeyType = ab_0.Yo();
                byte[] caExponent = ab_0.YW();
                byte[] caModulus = ab_0.YW();
                long now = JqY.j();
                // The bounds are compared as unsigned values, so a validBefore with all 64 bits
                // set counts as the largest possible time and never passes.
                if ((unchecked((ulong)now) < unchecked((ulong)validAfter)) || (unchecked((ulong)now) > unchecked((ulong)validBefore))) {
                    OY("The server host key is expired.(valid after: " + this.FormatTimestamp(validAfter) + "  valid before: " + this.FormatTimestamp(validBefore) + ").");
                    alviVia.Jq.l(result, "Result", "False");
                } else {
                    // The signed portion's length comes from c.Y() before c.D() is called; that
                    // many bytes are then read as the data the CA signature covers.
                    int signedLength = c.Y();
                    c.D();
                    byte[] signedData = c.UT(signedLength);
                    byte[] signatureBlob = c.YW();
                    ab_0 = new Kf(signatureBlob);
                    String signatureType = ab_0.Yo();
                    byte[] signature = ab_0.YW();

                    RSAParameters rsaParam = new RSAParameters();
                    rsaParam.Exponent = caExponent;
                    rsaParam.Modulus = caModulus;

                    // The CA signature is checked as RSA with SHA1, using the CA exponent and
                    // modulus; a failure marks Result False, but the key fields are still
                    // returned.
                    if (!dL.p(rsaParam, signature, signedData, "SHA1")) {
                        OY("Failed to verify signed host key.");
                        alviVia.Jq.l(result, "Result", "False");
                    }
                }
                // On every path that does not throw, including an expired or unverified
                // certificate, HostKey becomes a plain ssh-rsa blob of the exponent and modulus,
                // and CAKey is filled for the CA comparison in w(Kf).
                Kf x = new Kf();
                x.Ur("ssh-rsa");
                x.Ud(exponent);
                x.Ud(modulus);
                alviVia.Jq.l(result, "HostKey", x.k());
                alviVia.Jq.l(result, "CAKey", caKey);
            } catch (Exception ex) {
                OY("Failed to parse signed host key: " + Jqo.B(ex));
                alviVia.Jq.l(result, "Result", "False");
            }
            return result;
        }

        /// <summary>
        /// Runs the key-exchange steps on mcm, by algorithm family. Group exchange accepts 31 only
        /// in state 1 (runs F, moves to state 2) and 33 only in state 2 (runs w, moves to state 3).
        /// The GSS family handles 31, 32, 33 and 34 without testing mcm. Plain exchanges accept 31
        /// only in state 1. An out-of-order message throws 13003, unknown types go to base.cc, and
        /// true is returned when the packet was handled here.
        /// </summary>
        private async Task<Boolean> HandleKeyExchangePacketAsync(Kf ab) {
            if (JCi.F(this.mch))
            {
                int dhPurpose = AsyncSshTransport.bF(ab);
                switch (dhPurpose)
                {
                    case 33:
                        if (this.mcm != 2)
                        {
                            string ac = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
                            throw new Jqo(13003, ac);
                        }
                        await this.w(ab);
                        this.mcm = 3;
                        break;
                    case 31:
                        if (this.mcm != 1)
                        {
                            string ac = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
                            throw new Jqo(13003, ac);
                        }
                        await this.F(ab);
                        this.mcm = 2;
                        break;
                    default:
                        return await base.cc(ab);
                }
            }
            else if (JCi.g(this.mch))
            {
                int paket = AsyncSshTransport.bF(ab);
                switch (paket)
                {
                    // Continuation token: InitGssContext starts a new context with the server's
                    // token, and the resulting client token is sent back in message 31.
                    case 31:
                        this.gssServerToken = ab.YW();
                        this.InitGssContext();
                        ab = AsyncSshTransport.Ud(31);
                        ab.Ud(this.gssClientToken);
                        await this.k(ab, true);
                        break;
                    case 33:
                        this.mdo = ab.YW();
                        break;
                    // Completion: the server value is stored through f, one value is skipped, and
                    // a flag says whether a final token follows; only when it does is the state
                    // set to 3 and Ef and, with mcn false, J run.
                    case 32:
                        if (JCi.M(this.mch)) {
                            this.f(ab.YW());
                        } else
                        {
                            this.f(new L(1, ab.YW()));
                        }
                        ab.Yo();
                        bool mic = ab.n();
                        if (mic)
                        {
                            this.gssServerToken = ab.YW();
                            this.mcm = 3;
                            this.Ef();
                            if (!this.mcn) {
                                await this.J();
                            }
                        }
                        break;
                    // Error message: two numbers before the text and one value after it are
                    // skipped, and the text becomes the 13003 exception message.
                    case 34:
                        ab.YD();
                        ab.YD();
                        string error = ab.Yo();
                        ab.Yo();
                        throw new Jqo(13003, "GSS Key exchange error: " + error);
                    default:
                        return await base.cc(ab);
                }
            }
            else
            {
                if (AsyncSshTransport.bF(ab) == 31)
                {
                    if (this.mcm != 1)
                    {
                        string ac = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
                        throw new Jqo(13003, ac);
                    }
                    await this.w(ab);
                    this.mcm = 3;
                }
                else
                {
                    return await base.cc(ab);
                }
            }
            return true;
        }

        /// <summary>
        /// Called by YO before each attempt with mki(), C(), the 1-based attempt number, the
        /// remaining count, MaxRetryCount, RetryInterval and two zeros; an override that sets ay[0]
        /// cancels the attempt and disarms reconnection.
        /// </summary>
        protected internal virtual void b(string ab, int ac, int ak, int al, int am, int an, int ap, int @as, bool[] ay) { // raised before a reconnect attempt
        }

        public override async Task A(int ab, String ac) {
            await base.A(ab, ac);
            if (channelEvents != null) {
                channelEvents.v(ab, ac);
            }
        }

        public override void W(String ab, int ac, String ak, String al) {
            if (channelEvents != null) {
                channelEvents.a(ab, ac, ak);
            }
        }

        /// <summary>
        /// After the base handling and the listener call, mfi is cleared and every entry of JH() is
        /// removed, so a new connection starts with no channels.
        /// </summary>
        public override async Task W(int ab, String ac) {
            await base.W(ab, ac);
            if (channelEvents != null) {
                channelEvents.t(ab, ac);
            }
            this.mfi = false;
            Hashtable channels = this.JH();
            IEnumerator l = alviVia.Jq.J(channels);
            while (l.MoveNext()) {
                String channelId = (String)l.Current;
                channels.Remove(channelId);
            }
        }

        /// <summary>
        /// Errors go only to channelEvents; with no channel listener they are dropped.
        /// </summary>
        public override void FireError(int ab, String ac) {
            if (channelEvents != null) {
                channelEvents.x(ab, ac);
            }
        }

        protected internal override async Task cb(JCt ab) {
            if (channelEvents != null) {
                channelEvents.B(ab.t().ToString() ?? "");
            }
        }

        protected internal override async Task cA(JCt ab) {
            if (channelEvents != null) {
                channelEvents.A(ab.t().ToString() ?? "");
            }
        }

        protected internal override async Task cW(JCt ab) {
            if (channelEvents != null) {
                channelEvents.o(ab.t().ToString() ?? "");
            }
        }

        protected internal override async Task Q(JCt ab, Kf ac) {
            if (channelEvents != null) {
                channelEvents.w(ab.L(), ac.YW());
            }
        }

        protected internal override void Q(JCt ab, String ac, Kf ak, bool[] al) {
            if (channelEvents != null) {
                channelEvents.o(ab.L(), ac, ak.k(), al);
            }
        }

        protected internal override void Q(JCt ab, String ac, Kf ak) {
            if (channelEvents != null) {
                channelEvents.o(ab.L(), ac, ak.k());
            }
        }

        protected internal override void cQ(JCt ab) {
            if (channelEvents != null) {
                channelEvents.l(ab.L());
            }
        }

        /// <summary>
        /// The listener may replace ab[0], which the custom branch of L then sends.
        /// </summary>
        protected internal virtual void gd(string[] ab) {
            if (sshEvents != null) {
                sshEvents.FireSSHCustomAuth(ab);
            }
        }

        /// <summary>
        /// The listener may change ap[0], which w(Kf) reads afterwards to accept or reject the host
        /// key.
        /// </summary>
        protected internal virtual void A(byte[] ab, String ac, String ak, String al, String am, String an, bool[] ap) {
            if (sshEvents != null) {
                sshEvents.FireSSHServerAuthentication(ab, ac, ak, al, am, an, ap);
            }
        }

        protected internal override void cK(String ab) {
            if (sshEvents != null) {
                sshEvents.FireSSHStatus(ab);
            }
        }

        public override void K(int ab, String ac, String ak) {
            if (sshEvents != null) {
                sshEvents.FireLog(ab, ac, ak);
            }
        }

        /// <summary>
        /// The listener fills al[0]; L treats a null answer as empty text.
        /// </summary>
        protected internal virtual void l(String ab, String ac, String ak, string[] al, bool am) {
            if (sshEvents != null) {
                sshEvents.FireSSHKeyboardInteractive(ab, ac, ak, al, am);
            }
        }

        protected internal override void K(String ab, String ac, byte[] ak, bool[] al) {
            if (channelEvents != null) {
                channelEvents.a(ab, ac, ak, al);
            }
        }

        /// <summary>
        /// Task.Yield lets the queued task return before the first step does any work.
        /// </summary>
        private async Task ReconnectLoopAsync() {
            await Task.Yield();
            await this.ReconnectStepAsync();
        }

        /// <summary>
        /// Waits before the next step: 10 ms when Ay() is false and RetryInterval is 0, otherwise
        /// 1000 ms. Attempts are still spaced by nextConnectAttempt in Yr, so RetryInterval 5 gives
        /// about five one-second ticks between attempts, and each tick may still run Jd.
        /// </summary>
        private async Task DelayedReconnectStepAsync() {
            bool flag = !this.Ay() && this.retryInterval == 0;
            if (flag)
            {
                await Task.Delay(10);
            }
            else
            {
                await Task.Delay(1000);
            }

            await this.ReconnectStepAsync();
        }
    }
}
