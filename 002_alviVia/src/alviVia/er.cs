/*
 * Hashes, signs, verifies and transforms data with the key held in the rsa field, reading from a
 * caller stream, an input file or an in-memory message, and writing to a caller stream, an output
 * file or an in-memory buffer. Signing runs ComputeHash and then SignHash with the key from key or
 * certificate. Verification hashes the input and checks hashSignature with signerKey or
 * signerCertificate. V and u apply rsa.d with the own key, while z and GM apply rsa.j with the
 * recipient key. The methods that read input bracket their I/O between OpenStreams and
 * CloseStreams, which share bqa, outputStream and the close flags. Settings are read and written
 * by name through U, and Gw restores per-operation state.
 */
namespace alviVia
{
    #region Using directives
    using System;
    using System.IO;
    
    using System.Security;
    using System.Security.Cryptography;
    
    
    #endregion


#pragma warning disable CS8767, CS8603, CS8602, CS8600

    /// <summary>
    /// Derives from JY. Setting names not matched in U go to JY's U, and FireError overrides a JY
    /// member.
    /// </summary>
    internal sealed class er : JY {
        private xe rsa;
        /// <summary>
        /// Numeric hash choice. Each operation turns it into a name with JLr.S, and Gw resets it to
        /// 2.
        /// </summary>
        private int hashAlgorithm;
        /// <summary>
        /// Set in OpenStreams from the input stream's Qe(), or -1 when that call throws. sr uses it
        /// as the base of the percentage.
        /// </summary>
        private long totalBytes;
        /// <summary>
        /// Running byte count for progress. sr adds to it, and OpenStreams and Gw zero it.
        /// </summary>
        private long processedBytes;
        private bool overwrite;
        private bool useHex;
        /// <summary>
        /// Size used by n() for key generation. LoadKey and LoadPeerKey overwrite it with the size
        /// derived from the loaded modulus.
        /// </summary>
        private int keySize;
        /// <summary>
        /// Passed with usePSS to rsa.f and rsa.S. It starts at -1, and Gw leaves it as it is.
        /// </summary>
        private int saltLength;
        private bool usePSS;
        private bool checkDigestInfo;
        /// <summary>
        /// Applies only to streams the caller supplies. Streams this class opens are always marked
        /// for closing.
        /// </summary>
        private bool closeInputStream;
        private bool closeOutputStream;
        /// <summary>
        /// Own key, used by LoadKey for signing and for V and u. n() stores a generated pair here.
        /// When key.ly() is false, this key wins over certificate.
        /// </summary>
        private Jxa key = new Jxa();
        /// <summary>
        /// Loaded by LoadPeerKey(true) for z and GM, unless recipientKey.ly() is true and
        /// recipientCertificate is set.
        /// </summary>
        private Jxa recipientKey = new Jxa();
        /// <summary>
        /// Loaded by LoadPeerKey(false) for verification, unless signerKey.ly() is true and
        /// signerCertificate is set.
        /// </summary>
        private Jxa signerKey = new Jxa();
        protected internal JoJ bpv = new JoJ();
        /// <summary>
        /// Filled by SignHash or supplied through P for GG. It holds the JLr.E form when useHex is
        /// set.
        /// </summary>
        private JoP hashSignature = new JoP();
        /// <summary>
        /// ComputeHash overwrites this whenever input is present and only falls back to its
        /// existing content when there is none.
        /// </summary>
        private JoP hashValue = new JoP();
        private No certificate = null;
        private No signerCertificate = null;
        private No recipientCertificate = null;
        /// <summary>
        /// Stays null unless the constructor's owner is a Jie. In that case progress and error
        /// callbacks do nothing.
        /// </summary>
        private Jie eventSink = null;
        /// <summary>
        /// Input stream, set by E or opened by OpenStreams. CloseStreams sets it back to null when
        /// it is marked for closing.
        /// </summary>
        protected internal JaJ bqa = null;
        private JaJ outputStream = null;
        private JoP inputFile = new JoP();
        private JoP outputFile = new JoP();
        /// <summary>
        /// Bytes from o. OpenStreams wraps them in a JaB when neither a stream nor an input file is
        /// given.
        /// </summary>
        private JoJ inputMessage = new JoJ();
        /// <summary>
        /// Receives the Jae buffer's content when CloseStreams closes it, and is read through D.
        /// </summary>
        private JoP outputMessage = new JoP();
        private bool useOAEP = false;
        /// <summary>
        /// Text converted with JLr.i into the parameter bytes for rsa.d and rsa.j, but only when
        /// useOAEP is set and the text is not empty.
        /// </summary>
        private JoP oaepParams = new JoP();
        private JoP mgf1HashAlgorithm = new JoP();
        /// <summary>
        /// Decided per operation by OpenStreams and read by CloseStreams.
        /// </summary>
        private bool shouldCloseInput = false;
        private bool shouldCloseOutput = false;
        
        /// <summary>
        /// Sets the defaults that Gw leaves untouched (key size, salt length, DigestInfo check,
        /// close flags and MGF1 hash), then runs Gw for the rest. Gw's CloseStreams call closes
        /// nothing here, because shouldCloseInput and shouldCloseOutput are still false.
        /// </summary>
        public er(object owner, object config) : base(config) {
            if (owner is Jie) {
                this.eventSink = ((Jie)(owner));
            }
            this.keySize = 1024;
            this.rsa = new xe();
            this.saltLength = -1;
            this.checkDigestInfo = true;
            this.closeInputStream = true;
            this.closeOutputStream = true;
            this.Gw();
            this.mgf1HashAlgorithm.M(("SHA256"));
        }
        
        /// <summary>
        /// Hashes the input into hashValue, or reuses hashValue when there is no input, then signs
        /// it into hashSignature.
        /// </summary>
        public async System.Threading.Tasks.Task M()  {
            await this.ComputeHashAsync();
            this.SignHash();
        }
        
        /// <summary>
        /// Blocking counterpart of M.
        /// </summary>
        public void w()  {
            this.ComputeHash();
            this.SignHash();
        }
        
        public byte[] B() {
            return this.hashSignature.t();
        }
        
        /// <summary>
        /// Supplies the signature that GG checks. With useHex set, it must be text that JLr.i
        /// converts.
        /// </summary>
        public void P(byte[] signature) {
            this.hashSignature.E(signature);
        }
        
        public void u(int algorithm) {
            this.hashAlgorithm = algorithm;
        }
        
        public void n(bool enabled) {
            this.useOAEP = enabled;
        }
        
        /// <summary>
        /// New input discards any previous hashValue, so the next hash comes from this data.
        /// </summary>
        public void o(byte[] data) {
            this.hashValue.H();
            this.inputMessage.M(data);
        }
        
        /// <summary>
        /// Holds the content of the last in-memory output closed by CloseStreams, such as a V, u, z
        /// or GM result when no output stream or file was given.
        /// </summary>
        public byte[] D() {
            return this.outputMessage.t();
        }
        
        public string k() {
            return this.mgf1HashAlgorithm.F();
        }
        
        public void X(string algorithm) {
            this.mgf1HashAlgorithm.M(algorithm);
        }
        
        public string i() {
            return this.oaepParams.F();
        }
        
        public void g(string parameters) {
            this.oaepParams.M(parameters);
        }
        
        public void a(No cert) {
            this.certificate = cert;
        }
        
        public void q(No cert) {
            this.signerCertificate = cert;
        }
        
        public void V(No cert) {
            this.recipientCertificate = cert;
        }
        
        /// <summary>
        /// For each known name, when setting.mx() is true the current value is returned as text.
        /// Otherwise the field is assigned from the setting and an empty string is returned.
        /// Unmatched names go to base.U.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting)  {
            string result = "";
            if (setting.mQ("UseOAEP")) {
                if (setting.mx()) {
                    result = (this.useOAEP + "");
                }
                else {
                    this.useOAEP = setting.mh();
                }
            }
            else if (setting.mQ("UsePSS")) {
                if (setting.mx()) {
                    result = (this.usePSS + "");
                }
                else {
                    this.usePSS = setting.mh();
                }
            }
            else if (setting.mQ("SaltLength")) {
                if (setting.mx()) {
                    result = (this.saltLength + "");
                }
                else {
                    this.saltLength = setting.mZ();
                }
            }
            else if (setting.mQ("KeySize")) {
                if (setting.mx()) {
                    result = (this.keySize + "");
                }
                else {
                    this.keySize = setting.mZ();
                }
            }
            else if (setting.mQ("ExchangeAlgorithm") && setting.mx()) {
                result = ("RSA-PKCS1-KeyEx");
            }
            else if (setting.mQ("SignatureAlgorithm") && setting.mx()) {
                result = ("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
            }
            else if (setting.mQ("CheckDigestInfo")) {
                if (setting.mx()) {
                    result = (this.checkDigestInfo + "");
                }
                else {
                    this.checkDigestInfo = setting.mh();
                }
            }
            else if (setting.mQ("CloseInputStreamAfterProcessing")) {
                if (setting.mx()) {
                    result = (this.closeInputStream + "");
                }
                else {
                    this.closeInputStream = setting.mh();
                }
            }
            else if (setting.mQ("CloseOutputStreamAfterProcessing")) {
                if (setting.mx()) {
                    result = (this.closeOutputStream + "");
                }
                else {
                    this.closeOutputStream = setting.mh();
                }
            }
            else if (setting.mQ("KeyFormat")) {
                if (setting.mx()) {
                    result = (this.key.lK() + "");
                }
                else {
                    // A write applies the same value to all three keys, while a read reports only
                    // key's format.
                    this.key.k(setting.mZ());
                    this.signerKey.k(setting.mZ());
                    this.recipientKey.k(setting.mZ());
                }
            }
            else if (setting.mQ("UseFIPSCompliantAPI")) {
                if (setting.mx()) {
                    result = await base.U(setting);
                }
                else {
                    // The base is told only when the value differs from JY.biq. The rsa field is
                    // then replaced with a new xe, which drops any key loaded into the old one.
                    if (setting.mh() != JY.biq) {
                        await base.U(setting);
                        this.rsa = new xe();
                    }
                }
            }
            else if (setting.mQ("MGF1HashAlgorithm")) {
                if (setting.mx()) {
                    result = (this.k() + "");
                }
                else {
                    this.X(setting.mJ());
                }
            }
            else if (setting.mQ("OAEPparams")) {
                if (setting.mx()) {
                    result = (this.i() + "");
                }
                else {
                    this.g(setting.mJ());
                }
            }
            else {
                result = await base.U(setting);
            }
            return result;
        }
        
        /// <summary>
        /// Creates a pair of keySize with xe.L, loads it into rsa and stores it in key, so that
        /// LoadKey finds it later. Failures become a Jqo.
        /// </summary>
        public async System.Threading.Tasks.Task n()  {
            try {
                System.Security.Cryptography.RSAParameters keyPair = xe.L(this.keySize);
                this.rsa.M(keyPair);
                this.key.u(keyPair);
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
        }
        
        /// <summary>
        /// Restores per-operation state through Gw. Certificates, OAEP parameters, MGF1 hash, key
        /// size, salt length and close flags keep their values.
        /// </summary>
        public async System.Threading.Tasks.Task R()  {
            this.Gw();
        }
        
        /// <summary>
        /// Reads all input, applies rsa.d with the own key and writes the result. LoadKey runs
        /// before OpenStreams, so a missing key fails before any stream or output file is opened.
        /// It also runs outside the try, so no cleanup is needed on that failure.
        /// </summary>
        public async System.Threading.Tasks.Task V()  {
            JoP input = new JoP();
            JoP output = new JoP();
            string hashName = JLr.S(this.hashAlgorithm);
            JoP parameters = new JoP();
            // When OAEP is off or no parameter text is set, parameters stays empty and its content
            // is passed as it is.
            if (this.useOAEP && (this.oaepParams.L() > 0)) {
                JLr.i(this.oaepParams.F(), parameters);
            }
            this.LoadKey();
            this.OpenStreams();
            try {
                await this.ReadInputAsync(input);
                // With useHex, the input text is converted through JLr.i before rsa.d. The output
                // object serves as scratch and is cleared, so only the result ends up in it.
                if (this.useHex) {
                    JLr.i(input.F(), output);
                    input.V(output.t(), output.L());
                    output.H();
                }
                output.w(this.rsa.d(input.t(), this.useOAEP, parameters.t(), hashName, this.mgf1HashAlgorithm.F()));
                this.outputStream.Wr(output.t());
            }
            catch (System.IO.IOException e) {
                throw new Jqo(104, ("An I/O exception has occurred: " + Jqo.B(e)));
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
            finally {
                // Runs after both success and failure, so owned streams close and an in-memory
                // result reaches outputMessage.
                this.CloseStreams();
            }
        }
        
        /// <summary>
        /// Blocking counterpart of V, with the same steps and error codes.
        /// </summary>
        public void u()  {
            JoP input = new JoP();
            JoP output = new JoP();
            string hashName = JLr.S(this.hashAlgorithm);
            JoP parameters = new JoP();
            if (this.useOAEP && (this.oaepParams.L() > 0)) {
                JLr.i(this.oaepParams.F(), parameters);
            }
            this.LoadKey();
            this.OpenStreams();
            try {
                this.ReadInput(input);
                if (this.useHex) {
                    JLr.i(input.F(), output);
                    input.V(output.t(), output.L());
                    output.H();
                }
                output.w(this.rsa.d(input.t(), this.useOAEP, parameters.t(), hashName, this.mgf1HashAlgorithm.F()));
                this.outputStream.Wr(output.t());
            }
            catch (System.IO.IOException e) {
                throw new Jqo(104, ("An I/O exception has occurred: " + Jqo.B(e)));
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
            finally {
                this.CloseStreams();
            }
        }
        
        /// <summary>
        /// Follows the same pattern as V, but loads the recipient key and applies rsa.j. With
        /// useHex the conversion runs on the result through JLr.E rather than on the input, the
        /// reverse of V.
        /// </summary>
        public async System.Threading.Tasks.Task z()  {
            JoP input = new JoP();
            JoP output = new JoP();
            string hashName = JLr.S(this.hashAlgorithm);
            JoP parameters = new JoP();
            if (this.useOAEP && (this.oaepParams.L() > 0)) {
                JLr.i(this.oaepParams.F(), parameters);
            }
            this.LoadPeerKey(true);
            this.OpenStreams();
            try {
                await this.ReadInputAsync(input);
                output.w(this.rsa.j(input.t(), this.useOAEP, parameters.t(), hashName, this.mgf1HashAlgorithm.F()));
                if (this.useHex) {
                    // The result moves into input so that output can receive its JLr.E form.
                    input.V(output.t(), output.L());
                    output.H();
                    JLr.E(input.t(), input.L(), output);
                }
                this.outputStream.Wr(output.t());
            }
            catch (System.IO.IOException e) {
                throw new Jqo(104, ("An I/O exception has occurred: " + Jqo.B(e)));
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
            finally {
                this.CloseStreams();
            }
        }
        
        /// <summary>
        /// Blocking counterpart of z.
        /// </summary>
        public void GM()  {
            JoP input = new JoP();
            JoP output = new JoP();
            string hashName = JLr.S(this.hashAlgorithm);
            JoP parameters = new JoP();
            if (this.useOAEP && (this.oaepParams.L() > 0)) {
                JLr.i(this.oaepParams.F(), parameters);
            }
            this.LoadPeerKey(true);
            this.OpenStreams();
            try {
                this.ReadInput(input);
                output.w(this.rsa.j(input.t(), this.useOAEP, parameters.t(), hashName, this.mgf1HashAlgorithm.F()));
                if (this.useHex) {
                    input.V(output.t(), output.L());
                    output.H();
                    JLr.E(input.t(), input.L(), output);
                }
                this.outputStream.Wr(output.t());
            }
            catch (System.IO.IOException e) {
                throw new Jqo(104, ("An I/O exception has occurred: " + Jqo.B(e)));
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
            finally {
                this.CloseStreams();
            }
        }
        
        /// <summary>
        /// Hashes the input, or reuses hashValue when there is none, then checks hashSignature with
        /// the signer key.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> GG()  {
            await this.ComputeHashAsync();
            return this.VerifyHashSignature();
        }
        
        /// <summary>
        /// A supplied stream discards any previous hashValue. Whether the stream is closed
        /// afterwards follows closeInputStream.
        /// </summary>
        public async System.Threading.Tasks.Task E(JaJ stream)  {
            this.hashValue.H();
            this.bqa = stream;
        }
        
        public async System.Threading.Tasks.Task F(JaJ stream)  {
            this.outputStream = stream;
        }
        
        /// <summary>
        /// Clears keys, buffers, inputs and stream state, and restores defaults such as
        /// hashAlgorithm 2 and OAEP off. CloseStreams closes only the streams the last OpenStreams
        /// marked.
        /// </summary>
        protected internal void Gw()  {
            this.rsa.D();
            this.bpv.V();
            this.key.lI();
            this.recipientKey.lI();
            this.signerKey.lI();
            this.hashValue.H();
            this.hashSignature.H();
            this.inputMessage.V();
            this.outputMessage.H();
            this.inputFile.H();
            this.outputFile.H();
            this.CloseStreams();
            this.hashAlgorithm = 2;
            this.useOAEP = false;
            this.overwrite = false;
            this.useHex = false;
            this.usePSS = false;
            this.totalBytes = 0;
            this.processedBytes = 0;
        }
        
        /// <summary>
        /// Loads the own key into rsa and sets keySize from its modulus.
        /// </summary>
        private void LoadKey()  {
            bool hasCertificate = (this.certificate != null);
            // Fails with 102 only when key.ly() is true and no certificate is available to fall
            // back on.
            if (this.key.ly() && !hasCertificate) {
                throw new Jqo(102, "No Key specified.");
            }
            System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
            // The certificate is used only when key.ly() is true. The first attempt passes false,
            // and any exception retries with true, whose own failure ends as error 121.
            if (hasCertificate && this.key.ly()) {
                try {
                    parameters = this.GetCertificateParameters(this.certificate, false);
                }
                catch (System.Exception) {
                    parameters = this.GetCertificateParameters(this.certificate, true);
                }
            }
            else {
                this.key.E(ref parameters);
            }
            try {
                if ((hasCertificate && this.key.ly()) && JY.H()) {
                    // This path is taken when JY.H() is true and the parameters hold neither D
                    // with Modulus nor all of P, Q and InverseQ. The key then comes from the
                    // certificate's ok() handle through rsa.B.
                    if (((parameters.D == null) || (parameters.Modulus == null)) && (((parameters.P == null) || (parameters.Q == null)) || (parameters.InverseQ == null))) {
                        nint handle = this.certificate.ok();
                        this.rsa.B(handle);
                    }
                    else {
                        this.rsa.M(parameters);
                    }
                }
                else {
                    this.rsa.M(parameters);
                }
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
            // Rounds the modulus byte length to the nearest multiple of 8 and converts it to bits.
            // For example, 256 bytes gives (260/8)*64 = 2048, and 129 bytes gives (133/8)*64 =
            // 1024.
            this.keySize = ((parameters.Modulus.Length + 4) / 8) * 8 * 8;
        }
        
        /// <summary>
        /// Works like LoadKey for recipientKey (forRecipient true) or signerKey. A certificate is
        /// used when that key's ly() is true, always with true as the second argument and with no
        /// handle path.
        /// </summary>
        private void LoadPeerKey(bool forRecipient)  {
            bool hasSignerCertificate = (this.signerCertificate != null);
            bool hasRecipientCertificate = (this.recipientCertificate != null);
            // Only the key for the chosen role is checked.
            if (forRecipient && this.recipientKey.ly() && !hasRecipientCertificate) {
                throw new Jqo(102, "No RecipientKey specified.");
            }
            if (!forRecipient && this.signerKey.ly() && !hasSignerCertificate) {
                throw new Jqo(102, "No SignerKey specified.");
            }
            System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
            if (forRecipient) {
                if (hasRecipientCertificate && this.recipientKey.ly()) {
                    parameters = this.GetCertificateParameters(this.recipientCertificate, true);
                }
                else {
                    this.recipientKey.E(ref parameters);
                }
            }
            else if (hasSignerCertificate && this.signerKey.ly()) {
                parameters = this.GetCertificateParameters(this.signerCertificate, true);
            }
            else {
                this.signerKey.E(ref parameters);
            }
            try {
                this.rsa.M(parameters);
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
            this.keySize = ((parameters.Modulus.Length + 4) / 8) * 8 * 8;
        }
        
        private void ComputeHash()  {
            // With no input file, message or stream, an existing hashValue is used unchanged, and
            // only its absence is an error (113).
            if (((this.inputFile.L() <= 0) && (this.inputMessage.F() <= 0)) && (this.bqa == null)) {
                if (this.hashValue.L() <= 0) {
                    throw new Jqo(113, "Input data or HashValue must be specified.");
                }
            }
            else {
                this.HashInput(this.hashValue);
                // The stored digest is the JLr.E form. SignHash and VerifyHashSignature convert it
                // back with JLr.i.
                if (this.useHex) {
                    JoP encoded = new JoP();
                    JLr.E(this.hashValue.t(), this.hashValue.L(), encoded);
                    this.hashValue.V(encoded.t(), encoded.L());
                }
            }
        }
        
        /// <summary>
        /// Async counterpart of ComputeHash, reading through WG.
        /// </summary>
        private async System.Threading.Tasks.Task ComputeHashAsync()  {
            if (((this.inputFile.L() <= 0) && (this.inputMessage.F() <= 0)) && (this.bqa == null)) {
                if (this.hashValue.L() <= 0) {
                    throw new Jqo(113, "Input data or HashValue must be specified.");
                }
            }
            else {
                await this.HashInputAsync(this.hashValue);
                if (this.useHex) {
                    JoP encoded = new JoP();
                    JLr.E(this.hashValue.t(), this.hashValue.L(), encoded);
                    this.hashValue.V(encoded.t(), encoded.L());
                }
            }
        }
        
        /// <summary>
        /// Gets parameters from Na.q and passes them by ref to dL.rD. Any exception from either
        /// becomes error 121, which is what LoadKey's retry catches.
        /// </summary>
        private System.Security.Cryptography.RSAParameters GetCertificateParameters(No cert, bool useFallback)  {
            try {
                System.Security.Cryptography.RSAParameters parameters = ((System.Security.Cryptography.RSAParameters)(Na.q(cert, useFallback)));
                dL.rD(ref parameters);
                return parameters;
            }
            catch (System.Exception) {
                throw new Jqo(121, "The specified certificate is not suitable for this operation.");
            }
        }
        
        private void OpenStreams()  {
            this.totalBytes = this.processedBytes = 0;
            // The existence check applies only when output goes to outputFile, where JLr.i reports
            // whether that file is present.
            if ((this.outputStream == null) && (this.outputFile.L() > 0)) {
                if (!this.overwrite && JLr.i(this.outputFile.F())) {
                    throw new Jqo(111, "OutputFile already exists and Overwrite is False.");
                }
            }
            this.shouldCloseInput = this.shouldCloseOutput = false;
            // Input precedence is the caller's stream, then inputFile, then inputMessage. Streams
            // created here are marked for closing.
            if (this.bqa == null) {
                this.shouldCloseInput = true;
                if (this.inputFile.L() > 0) {
                    try {
                        this.bqa = new Jaw(this.inputFile.F());
                    }
                    catch (System.IO.FileNotFoundException e) {
                        throw new Jqo(305, "An I/O exception has occurred: " + Jqo.B(e));
                    }
                }
                else {
                    this.bqa = new JaB(this.inputMessage.i());
                }
            }
            else {
                this.shouldCloseInput = this.closeInputStream;
            }
            try {
                this.totalBytes = this.bqa.Qe();
            }
            catch (System.Exception) {
                // A failing Qe() makes sr report percent -1 for this operation.
                this.totalBytes = -1;
            }
            // Output precedence is the caller's stream, then outputFile, then an in-memory Jae.
            if (this.outputStream == null) {
                this.shouldCloseOutput = true;
                if (this.outputFile.L() > 0) {
                    try {
                        this.outputStream = new Jad(this.outputFile.F());
                    }
                    catch (System.IO.FileNotFoundException e) {
                        throw new Jqo(306, "An I/O exception has occurred: " + Jqo.B(e));
                    }
                }
                else {
                    this.outputStream = new Jae();
                }
            }
            else {
                this.shouldCloseOutput = this.closeOutputStream;
            }
        }
        
        /// <summary>
        /// Closes only marked streams and nulls their fields, so a closed caller stream must be
        /// supplied again through E or F before the next operation. The Jae content is copied into
        /// outputMessage before the stream closes.
        /// </summary>
        private void CloseStreams()  {
            try {
                if (this.shouldCloseInput && (this.bqa != null)) {
                    this.bqa.QN();
                    this.bqa = null;
                }
                if (this.shouldCloseOutput && (this.outputStream != null)) {
                    if (this.outputStream is Jae) {
                        this.outputMessage.E((this.outputStream as Jae).i());
                    }
                    this.outputStream.QN();
                    this.outputStream = null;
                }
            }
            catch (System.IO.IOException) {
                // Any IOException while closing becomes error 304.
                throw new Jqo(304, "Error writing data.");
            }
        }
        
        /// <summary>
        /// Reads the input in 262,144-byte chunks and passes each chunk to hasher.x with false.
        /// After the loop a zero-length call with true follows, and hasher.P()'s result goes into
        /// digest.
        /// </summary>
        private void HashInput(JoP digest) {
            string hashName = JLr.S(this.hashAlgorithm);
            byte[] buffer = new byte[262144];
            int count = 0;
            xe hasher = new xe();
            // OpenStreams also prepares the output side, so the OutputFile check and output
            // creation happen during hashing too.
            this.OpenStreams();
            try {
                hasher.P(hashName);
                do {
                    count = this.bqa.Wd(buffer);
                    if (count > 0) {
                        hasher.x(buffer, 0, count, false);
                    }
                    // sr ignores the final zero count, so only data actually read is reported.
                    this.sr(count);
                }
                while(count > 0);
                hasher.x(JY.bil, 0, 0, true);
                digest.E(hasher.P());
            }
            catch (System.IO.IOException e) {
                throw new Jqo(104, ("An I/O exception has occurred: " + Jqo.B(e)));
            }
            catch (CryptographicException e) {
                // Hashing failures map to 106 and read failures to 104.
                throw new Jqo(106, Jqo.B(e));
            }
            finally {
                this.CloseStreams();
            }
        }
        
        /// <summary>
        /// Async counterpart of HashInput, reading through WG.
        /// </summary>
        private async System.Threading.Tasks.Task HashInputAsync(JoP digest) {
            string hashName = JLr.S(this.hashAlgorithm);
            byte[] buffer = new byte[262144];
            int count = 0;
            xe hasher = new xe();
            this.OpenStreams();
            try {
                hasher.P(hashName);
                do {
                    count = await this.bqa.WG(buffer);
                    if (count > 0) {
                        hasher.x(buffer, 0, count, false);
                    }
                    this.sr(count);
                }
                while(count > 0);
                hasher.x(JY.bil, 0, 0, true);
                digest.E(hasher.P());
            }
            catch (System.IO.IOException e) {
                throw new Jqo(104, ("An I/O exception has occurred: " + Jqo.B(e)));
            }
            catch (CryptographicException e) {
                throw new Jqo(106, Jqo.B(e));
            }
            finally {
                this.CloseStreams();
            }
        }
        
        /// <summary>
        /// The key loads first. hashSignature is then cleared, so a throw from rsa.f leaves it
        /// empty. One hash name fills both name arguments of rsa.f.
        /// </summary>
        private void SignHash()  {
            string hashName = JLr.S(this.hashAlgorithm);
            this.LoadKey();
            this.hashSignature.H();
            try {
                // The hashValue text is converted back with JLr.i, and the signature is stored in
                // JLr.E form.
                if (this.useHex) {
                    JoP signature = new JoP();
                    JoP digest = new JoP();
                    JLr.i(this.hashValue.F(), digest);
                    signature.E(this.rsa.f(digest.t(), hashName, this.usePSS, hashName, this.saltLength));
                    JLr.E(signature.t(), signature.L(), this.hashSignature);
                }
                else {
                    this.hashSignature.E(this.rsa.f(this.hashValue.t(), hashName, this.usePSS, hashName, this.saltLength));
                }
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
        }
        
        private bool VerifyHashSignature()  {
            string hashName = JLr.S(this.hashAlgorithm);
            JoP digest = new JoP();
            JoP signature = new JoP();
            // The key loads before the signature check, so a missing key (102) is reported ahead
            // of a missing signature (124).
            this.LoadPeerKey(false);
            if (this.hashSignature.L() <= 0) {
                throw new Jqo(124, "HashSignature must be specified.");
            }
            if (this.useHex) {
                // Both the signature and the digest are converted with JLr.i. Otherwise they are
                // copied as they are.
                JLr.i(this.hashSignature.F(), signature);
                JLr.i(this.hashValue.F(), digest);
            }
            else {
                digest.V(this.hashValue.t(), this.hashValue.L());
                signature.V(this.hashSignature.t(), this.hashSignature.L());
            }
            try {
                return this.rsa.S(signature.t(), digest.t(), hashName, this.usePSS, hashName, this.saltLength, this.checkDigestInfo);
            }
            catch (CryptographicException e) {
                throw new Jqo(e);
            }
        }
        
        /// <summary>
        /// Appends chunks of the open input to data until a read returns zero or less. It reports
        /// no progress and needs bqa already set by OpenStreams.
        /// </summary>
        private void ReadInput(JoP data) {
            byte[] buffer = new byte[262144];
            int count = 0;
            do {
                count = this.bqa.Wd(buffer);
                if (count > 0) {
                    data.B(buffer, count);
                }
            }
            while(count > 0);
        }

        /// <summary>
        /// Async counterpart of ReadInput.
        /// </summary>
        private async System.Threading.Tasks.Task ReadInputAsync(JoP data)  {
            byte[] buffer = new byte[262144];
            int count = 0;
            do {
                count = await this.bqa.WG(buffer);
                if (count > 0) {
                    data.B(buffer, count);
                }
            }
            while(count > 0);
        }
        
        /// <summary>
        /// Counts of zero or less are ignored. Percent is capped at 100, and is -1 when the total
        /// is unknown.
        /// </summary>
        public void sr(long count)  {
            if (count > 0) {
                this.processedBytes += count;
                int percent = -1;
                if (this.totalBytes > 0) {
                    // Multiplying before dividing keeps the fraction. For example, 262,144 read of
                    // 1,000,000 gives 26,214,400 / 1,000,000 = 26.
                    percent = ((int)((this.processedBytes * 100) / this.totalBytes));
                    if (percent > 100) {
                        percent = 100;
                    }
                }
                this.w(this.processedBytes, percent);
            }
        }
        
        /// <summary>
        /// Error reports are dropped when eventSink is null.
        /// </summary>
        public override void FireError(int code, string description)  {
            if (this.eventSink != null) {
                this.eventSink.v(code, description);
            }
        }
        
        /// <summary>
        /// Forwards progress to eventSink when one is set.
        /// </summary>
        public void w(long bytesProcessed, int percent)  {
            if (this.eventSink != null) {
                this.eventSink.J(bytesProcessed, percent);
            }
        }
    }

#pragma warning restore CS8767, CS8603, CS8602, CS8600
}
