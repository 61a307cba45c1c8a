/*
 * Applies PGP encryption, signing, decryption and verification to a message held as a byte body in
 * messageData plus header text in messageHeaders. Each operation reads both and replaces them with
 * its result. Options arrive through property setters and through t, which checks the parameter
 * name, stores some values in fields, and forwards all accepted names to the reflected provider.
 * On the built-in path, encrypting and signing create a fresh SyncOpenPgpEngine per call, while
 * decrypting and verifying reuse the pgp field; the key events handled by IA and QA change that
 * shared engine.
 */
namespace alviVia {
    using System;
    using System.Globalization;
    using System.Reflection;
    /// <summary>
    /// Wraps PGP encrypt, sign, decrypt and verify over messageData and messageHeaders.
    /// providerType 0 routes every operation through a provider type loaded by reflection; any
    /// other value uses a freshly configured SyncOpenPgpEngine engine.
    /// </summary>
    internal sealed class SyncGisbPgpEngine : ewY, BPN {
        private SyncOpenPgpEngine pgp;
        /// <summary>
        /// Defaults to 1, the built-in path; only 0 selects the reflected provider.
        /// </summary>
        private int providerType = 1;
        private string providerPath = "";
        /// <summary>
        /// The type name Di looks up in the loaded assembly.
        /// </summary>
        private string providerTypeName = "IPWorksGISBPGPProvider";
        private bool validateParamNames = true;
        private Type providerClass = null;
        private object providerInstance = null;
        private byte[] messageData = new byte[0];
        private string messageHeaders = "";
        /// <summary>
        /// Passed to every exY built here. When set, the boundary parameter in the Content-Type
        /// header written by i and Dj is left unquoted.
        /// </summary>
        private bool unquotedBoundary = false;
        private bool includeHeaders = true;
        private bool mimeFlag = false;
        private bool encryptHeaders = true;
        private bool signHeaders = false;
        private bool verifyHeaders = false;
        /// <summary>
        /// When non-empty, ConfigurePgp builds both keys from keyData and keyExtra instead of
        /// homeDir.
        /// </summary>
        private byte[] keyData = null;
        private byte[] keyExtra = null;
        private string homeDir = "";
        private string passphrase = "";
        private string userId = "";
        private string recipientUserId = "";
        /// <summary>
        /// Holds the name as normalized by Dg. The default sha256 passes to the engine unchanged
        /// and is also written as micalg.
        /// </summary>
        private string signingAlgorithm = "sha256";
        private string encryptingAlgorithm = "";
        private string compressionMethod = "";
        private string dsaHashSelection = "";
        private bool builtInFlagA = false;
        private bool builtInFlagB = false;
        private BPN eventSink = null;
        private int builtInOption = 1;
        /// <summary>
        /// pgp gets this object as its sink, so its events arrive at IA, QA and the other relays
        /// below. A sink that does not implement BPN is ignored, and events then go nowhere.
        /// </summary>
        public SyncGisbPgpEngine(Object sink, Object owner) : base(owner) {
            this.providerPath = "";
            this.pgp = new SyncOpenPgpEngine(this, owner);
            if (sink is BPN) {
                eventSink = (BPN)sink;
            }
        }
        public int n() {
            return builtInOption;
        }
        /// <summary>
        /// Also pushes the option into the shared engine immediately; ConfigurePgp applies the same
        /// value again before each built-in operation.
        /// </summary>
        public void R(int value) {
            builtInOption = value;
            this.pgp.Y(builtInOption);
        }
        public byte[] i() {
            return this.keyData;
        }
        public void D(byte[] value) {
            this.keyData = value;
        }
        public byte[] E() {
            return this.keyExtra;
        }
        public void H(byte[] value) {
            this.keyExtra = value;
        }
        public byte[] S() {
            return this.messageData;
        }
        public void i(byte[] value) {
            this.messageData = value;
        }
        public string j() {
            return this.messageHeaders;
        }
        public void g(string value) {
            this.messageHeaders = value;
        }
        public void j(bool value) {
            this.unquotedBoundary = value;
        }
        public void F(bool value) {
            this.mimeFlag = value;
        }
        public bool a() {
            return this.includeHeaders;
        }
        public void E(bool value) {
            this.includeHeaders = value;
        }
        public bool F() {
            return this.encryptHeaders;
        }
        public void C(bool value) {
            this.encryptHeaders = value;
        }
        public int M() {
            return this.providerType;
        }
        public void k(int value) {
            this.providerType = value;
        }
        public bool z() {
            return this.validateParamNames;
        }
        public void a(bool value) {
            this.validateParamNames = value;
        }
        public bool cn() {
            return this.signHeaders;
        }
        public void z(bool value) {
            this.signHeaders = value;
        }
        public bool ci() {
            return this.verifyHeaders;
        }
        public void DR(bool value) {
            this.verifyHeaders = value;
        }
        public bool cE() {
            return this.builtInFlagA;
        }
        public void DD(bool value) {
            this.builtInFlagA = value;
        }
        public bool cS() {
            return this.builtInFlagB;
        }
        public void DH(bool value) {
            this.builtInFlagB = value;
        }
        /// <summary>
        /// providerPath is recorded before loading, so it keeps the path even when loading fails.
        /// The type is looked up by providerTypeName and created through its public parameterless
        /// constructor. If the type is missing, InvokeMember is called on null and fails; that
        /// error, like any other, is unwrapped from TargetInvocationException layers and rethrown
        /// as error 665.
        /// </summary>
        public void Di(string path) {
            try {
                this.providerPath = path;
                Assembly providerAssembly = Assembly.LoadFrom(path);
                this.providerClass = providerAssembly.GetType(this.providerTypeName);
                this.providerInstance = this.providerClass.InvokeMember("",
                                                 BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance,
                                                 null,
                                                 null,
                                                 null
                                                 );
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                throw new ewr(error, 665, "Unable to load the PGP Provider");
            }
        }
        public string cj() {
            return this.providerPath;
        }
        /// <summary>
        /// Names are trimmed and lowercased first, so " UserID " and "userid" match. With
        /// validateParamNames on, any name outside the fourteen listed throws. asciiarmor,
        /// signature, timeout, usetempfile and gpg-path pass the check but have no branch of their
        /// own below. With providerType 0, every name that gets this far is sent to SetParam, which
        /// throws if Di has not loaded a provider.
        /// </summary>
        public void t(string name, string value) {
            if (name == null || name.Trim().Length == 0) {
                throw new ewr(665, "The PGP parameter name must not be empty.");
            }
            name = name.ToLower(CultureInfo.InvariantCulture).Trim();
            if (this.validateParamNames) {
                if (!(
                        name.Equals("asciiarmor") || name.Equals("homedir") || name.Equals("userid") ||
                        name.Equals("recipient-userid") || name.Equals("passphrase") || name.Equals("compressionmethod") ||
                        name.Equals("encryptingalgorithm") || name.Equals("signingalgorithm") || name.Equals("signature") ||
                        name.Equals("autoselectdsasignaturehashalgorithm") || name.Equals("ensurevaliddsasignaturehashalgorithm") ||
                        name.Equals("timeout") || name.Equals("usetempfile") || name.Equals("gpg-path")
                       )) {
                    throw new ewr(665, "The PGP parameter name is invalid (" + name + ").");
                }
            }
            if (k(name, "homedir") == 0) {
                this.homeDir = value;
            }
            else if (k(name, "passphrase") == 0) {
                this.passphrase = value;
            }
            else if (k(name, "userid") == 0) {
                this.userId = value;
            }
            else if (k(name, "recipient-userid") == 0) {
                this.recipientUserId = value;
            }
            else if (k(name, "compressionmethod") == 0) {
                this.compressionMethod = value;
            }
            else if (k(name, "encryptingalgorithm") == 0) {
                this.encryptingAlgorithm = value;
            }
            else if (k(name, "signingalgorithm") == 0) {
                this.Dg(value);
            }
            else if (k(name, "autoselectdsasignaturehashalgorithm") == 0) {
                // Both DSA hash names write the same field, so whichever is set last wins.
                this.dsaHashSelection = value;
            }
            else if (k(name, "ensurevaliddsasignaturehashalgorithm") == 0) {
                this.dsaHashSelection = value;
            }

            if (this.providerType == 0) {
                this.SetProviderParam(name, value);
            }
        }
        /// <summary>
        /// Accepts five spellings case-insensitively and stores the name later used as micalg. For
        /// example, "SHA1" becomes "pgp-sha1" and "md5" stays "md5". Anything else, such as
        /// "sha512", throws error 202 and leaves the previous value in place.
        /// </summary>
        public void Dg(string algorithm) {
            algorithm = algorithm.ToLower(CultureInfo.InvariantCulture);
            if (algorithm.Equals("pgp-sha1")) {
                this.signingAlgorithm = "pgp-sha1";
            }
            else if (algorithm.Equals("sha1")) {
                this.signingAlgorithm = "pgp-sha1";
            }
            else if (algorithm.Equals("pgp-md5")) {
                this.signingAlgorithm = "pgp-md5";
            }
            else if (algorithm.Equals("md5")) {
                this.signingAlgorithm = "md5";
            }
            else if (algorithm.Equals("sha256")) {
                this.signingAlgorithm = "sha256";
            }
            else {
                throw new ewr(202, "Signing algorithm " + algorithm + " not recognized.");
            }
        }
        /// <summary>
        /// Strips the pgp- form for the built-in engine: "pgp-sha1" gives "sha1" and "pgp-md5"
        /// gives "md5". Any other value is returned unchanged, in its original case.
        /// </summary>
        private static string ToHashName(string algorithm) {
            string lowered = algorithm.ToLower(CultureInfo.InvariantCulture);
            if (lowered.Equals("pgp-sha1")) {
                return "sha1";
            }
            else if (lowered.Equals("pgp-md5")) {
                return "md5";
            }
            return algorithm;
        }
        /// <summary>
        /// Splits messageData into headers and body at the first match of ewY.c found by OW. With
        /// no match, headerEnd is 0, so the headers become empty and the body keeps every byte.
        /// With a match at index 10, headerEnd is 14, the header text comes from D(0, 12) and the
        /// body from OI(14).
        /// </summary>
        protected internal void ca() {
            edB buffer = new edB();
            buffer.Tr(this.messageData);
            int headerEnd = buffer.OW(ewY.c);
            headerEnd = (headerEnd == -1 ? 0 : headerEnd + 4);
            this.messageHeaders = (headerEnd >= 2 ? ewa.Bq(buffer.D(0, headerEnd - 2)) : "");
            this.messageData = buffer.OI(headerEnd);
        }
        public void cF() {
            this.messageData = new byte[0];
            this.messageHeaders = "";
        }
        /// <summary>
        /// Headers are prepended to the plaintext only when both encryptHeaders and asMime are set.
        /// In MIME mode the result is a two-part body (a Version: 1 control part, then the
        /// ciphertext), and messageHeaders becomes a multipart/encrypted header whose boundary
        /// comes from ff. Without MIME only messageData changes, to ewa.j of the ciphertext, and
        /// the old headers remain.
        /// </summary>
        public void i(bool asMime, bool andSign) {
            edB buffer = new edB();
            if (this.encryptHeaders & asMime) {
                buffer.Tp(ewa.By(this.messageHeaders));
                buffer.Tp(ewY.U);
            }
            buffer.Tp(this.messageData);
            byte[] plainData = buffer.V();
            byte[] encryptedData = (this.providerType == 0 ? EncryptWithProvider(plainData, andSign) : EncryptBuiltIn(plainData, andSign));
            if (asMime) {
                exY multipart = new exY(null, this);
                multipart.Jd(false);
                multipart.a(this.unquotedBoundary);
                multipart.z(this.mimeFlag);
                multipart.fd().Add(new exv("Content-Type: application/pgp-encrypted", 0,
                                             ewa.BU("Version: 1\r\n")));
                multipart.fd().Add(new exv("Content-Type: application/octet-stream", 0,
                                             encryptedData));
                multipart.g();
                this.messageData = multipart.fO();
                this.messageHeaders = "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=" +
                    (!this.unquotedBoundary ? "\"" : "") + multipart.ff() + (!this.unquotedBoundary ? "\"" : "");
            }
            else {
                this.messageData = ewa.j(encryptedData);
            }
        }
        /// <summary>
        /// The signed bytes are the headers, ewY.U and the body when signHeaders and asMime are
        /// both set; otherwise just the body. The verifier must rebuild the same bytes, and cz
        /// includes the first part's headers only when verifyHeaders is set.
        /// </summary>
        public void Dj(bool asMime) {
            edB buffer = new edB();
            if (this.signHeaders & asMime) {
                buffer.Tp(ewa.By(this.messageHeaders));
                buffer.Tp(ewY.U);
            }
            buffer.Tp(this.messageData);
            byte[] plainData = buffer.V();
            byte[] signature = this.providerType == 0 ? SignWithProvider(plainData) : SignBuiltIn(plainData);
            if (asMime) {
                exY multipart = new exY(null, this);
                multipart.Jd(false);
                multipart.a(this.unquotedBoundary);
                multipart.z(this.mimeFlag);
                // With includeHeaders off, the first part is built from the body with an empty
                // header string, -1 and an empty i value, instead of from messageHeaders.
                if (this.includeHeaders) {
                    multipart.fd().Add(new exv(this.messageHeaders, 0, this.messageData));
                }
                else {
                    exv bodyPart = new exv("", -1, this.messageData);
                    bodyPart.i("");
                    multipart.fd().Add(bodyPart);
                }
                multipart.fd().Add(new exv("Content-Type: application/pgp-signature", 0,
                                             signature));
                multipart.g();
                this.messageData = multipart.fO();
                // Unlike the encrypted form, this header ends with CRLF, and micalg carries
                // signingAlgorithm as normalized by Dg, for example pgp-sha1.
                this.messageHeaders = "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=" + this.signingAlgorithm + "; boundary=" +
                    (!this.unquotedBoundary ? "\"" : "") + multipart.ff() + (!this.unquotedBoundary ? "\"" : "") + "\r\n";
            }
            else {
                // Non-MIME signing replaces the body with the encoded signature alone; the headers
                // are left as they were.
                this.messageData = ewa.j(signature);
            }
        }
        public void cM() {
            byte[] encryptedData = null;
            byte[] decryptedData;
            // Header text containing "boundary" in any case is treated as MIME, and the ciphertext
            // is then the part at index 1, matching the layout i writes. Otherwise the whole body
            // is taken as the ciphertext.
            if (this.messageHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("boundary", StringComparison.Ordinal) == -1) {
                encryptedData = this.messageData;
            }
            else {
                exY multipart = new exY(null, this);
                multipart.a(this.unquotedBoundary);
                multipart.z(this.mimeFlag);
                multipart.o(this.messageHeaders);
                multipart.Y(this.messageData);
                multipart.u();
                encryptedData = multipart.JP(1).ca();
            }
            decryptedData = (this.providerType == 0 ? DecryptWithProvider(encryptedData) : DecryptBuiltIn(encryptedData));
            this.messageData = decryptedData;
            // The decrypted bytes replace the body and are split again by ca. Any leading header
            // block in the plaintext moves into messageHeaders; plaintext without one leaves
            // messageHeaders empty.
            this.ca();
        }
        public bool cz() {
            byte[] signature = null;
            byte[] signedData = null;
            try {
                exY multipart = new exY(null, this);
                multipart.a(this.unquotedBoundary);
                multipart.z(this.mimeFlag);
                // Without the signature content type in the headers there is nothing to split, so
                // this throws. Like every failure in this block, it is rewrapped as error 665 with
                // the prefix Unable to verify signature.
                if (this.messageHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1) {
                    throw new ewr(0, "Data is not PGP signed data.");
                }
                multipart.o(this.messageHeaders);
                multipart.Y(this.messageData);
                multipart.u();
                // The body and headers are replaced by the first part before verification runs, so
                // they hold the signed content even if verification later fails or returns false.
                this.messageData = multipart.JP(0).ca();
                this.messageHeaders = multipart.JP(0).cS();
                signature = multipart.JP(1).ca();
                string signatureHeaders = multipart.JP(1).F();
                if (signatureHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1) {
                    throw new ewr(0, "Unable to find PGP signature.");
                }

                edB buffer = new edB();
                if (this.verifyHeaders) {
                    buffer.Tp(ewa.By(this.messageHeaders));
                    buffer.Tp(ewY.U);
                }
                buffer.Tp(this.messageData);
                signedData = buffer.V();
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                string message = "Unable to verify signature: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
            // The provider's answer is returned as given; the built-in path either returns true or
            // throws.
            return (this.providerType == 0 ? VerifyWithProvider(signature, signedData) : VerifyBuiltIn(signature, signedData));
        }

        /// <summary>
        /// Calls SignAndEncrypt or Encrypt on the provider instance, with the plaintext as the only
        /// argument. A null or empty result counts as failure. Every error is unwrapped from
        /// TargetInvocationException and rethrown as error 665 carrying prefix.
        /// </summary>
        private byte[] EncryptWithProvider(byte[] data, bool andSign) {
            string prefix = "Failure to " + (andSign ? "sign and encrypt " : "encrypt ") + "message: ";
            this.CheckProvider(prefix + "No PGP provider has been specified");
            byte[] result = null;
            try {
                result = (byte[])this.providerClass.InvokeMember(andSign ? "SignAndEncrypt" : "Encrypt",
                                                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                                            null,
                                                            this.providerInstance,
                                                            new object[] { data }
                                                            );
                if (result == null || result.Length == 0) {
                    throw new ewr(665, prefix + "data returned from the provider was empty.");
                }
                return result;
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                string message = prefix + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        private byte[] SignWithProvider(byte[] data) {
            this.CheckProvider("Unable to compute signature: No PGP provider has been specified");
            byte[] result = null;
            try {
                result = (byte[])this.providerClass.InvokeMember("Sign",
                                                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                                            null,
                                                            this.providerInstance,
                                                            new object[] { data }
                                                            );
                if (result == null || result.Length == 0) {
                    throw new ewr(665,
                                 "Failure to sign message: data returned from the provider was empty.");
                }
                return result;
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                string message = "Unable to compute signature: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        /// <summary>
        /// The result of Decrypt is returned without the empty-result check that encrypting and
        /// signing apply.
        /// </summary>
        private byte[] DecryptWithProvider(byte[] data) {
            this.CheckProvider("Unable to decrypt: No PGP provider has been specified");
            byte[] result = null;
            try {
                result = (byte[])this.providerClass.InvokeMember("Decrypt",
                                                           BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                                           null,
                                                           this.providerInstance,
                                                           new object[] { data }
                                                           );
                return result;
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                throw new ewr(error, 665, "Unable to decrypt: " + ewr.n(error));
            }
        }
        /// <summary>
        /// VerifySignature gets the detached signature first and the signed bytes second; its bool
        /// result is passed straight back.
        /// </summary>
        private bool VerifyWithProvider(byte[] signature, byte[] signedData) {
            this.CheckProvider("Unable to verify signature: No PGP provider has been specified");
            bool verified = false;
            try {
                verified = (bool)this.providerClass.InvokeMember("VerifySignature",
                                                          BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                                          null,
                                                          this.providerInstance,
                                                          new object[] { signature, signedData }
                                                          );
                return verified;
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                string message = "Unable to verify signature: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        private void SetProviderParam(string name,
                      string value) {
            this.CheckProvider("Could not invoke the method SetParam of the PGP provider: No PGP provider has been specified");
            try {
                this.providerClass.InvokeMember("SetParam",
                                     BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod,
                                     null,
                                     this.providerInstance,
                                     new object[] { name, value }
                                     );
            }
            catch (Exception error) {
                while (error is TargetInvocationException) {
                    error = error.InnerException;
                }
                string message = "Could not invoke the method SetParam of the PGP provider:" +
                    ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        /// <summary>
        /// Does nothing unless providerType is 0, so built-in mode never needs Di. Only the loaded
        /// type is checked, not providerInstance.
        /// </summary>
        private void CheckProvider(string message) {
            if (this.providerType != 0) {
                return;
            }
            if (this.providerClass == null) {
                throw new ewr(665, message);
            }
        }

        /// <summary>
        /// Runs before every built-in operation, on a fresh engine or on the shared pgp. Non-empty
        /// keyData takes precedence over homeDir as the key source. The signer and recipient keys
        /// are separate BPx objects built from the same source, and the recipient key goes into
        /// both nU and nA. Optional algorithm settings are applied only when ewa.lP returns false
        /// for them. A dsaHashSelection value is applied after the fixed
        /// AutoSelectDSASignatureHashAlgorithm=true, so it is the later setting.
        /// </summary>
        private void ConfigurePgp(SyncOpenPgpEngine target) {
            target.nM();
            target.TO("AutoSelectDSASignatureHashAlgorithm=true");
            target.Y(this.builtInOption);
            BPx signerKey;
            BPx recipientKey;
            if (this.keyData != null && this.keyData.Length != 0) {
                signerKey = new BPx(this.keyData, this.keyExtra, "*");
                recipientKey = new BPx(this.keyData, this.keyExtra, "*");
            }
            else {
                signerKey = new BPx(this.homeDir);
                recipientKey = new BPx(this.homeDir);
            }
            signerKey.L(this.passphrase);
            signerKey.M(this.userId);
            target.nn().Add(signerKey);
            recipientKey.M(this.recipientUserId);
            target.nU().Add(recipientKey);
            target.nA().Add(recipientKey);
            target.R(true);
            target.L(this.builtInFlagA);
            target.F(this.builtInFlagB);
            if (!ewa.lP(this.compressionMethod)) {
                target.i(this.compressionMethod);
            }
            if (!ewa.lP(this.encryptingAlgorithm)) {
                target.w(this.encryptingAlgorithm);
            }
            if (!ewa.lP(this.signingAlgorithm)) {
                target.M(ToHashName(this.signingAlgorithm));
            }
            if (!ewa.lP(this.dsaHashSelection)) {
                target.TO("AutoSelectDSASignatureHashAlgorithm=" + this.dsaHashSelection);
            }
        }

        /// <summary>
        /// Each call builds its own engine with this object as sink and vdz as owner, loads the
        /// data with q, then calls nx to sign and encrypt or nO to encrypt alone, and returns nS.
        /// Any error is wrapped as error 665.
        /// </summary>
        private byte[] EncryptBuiltIn(byte[] data, bool andSign) {
            try {
                SyncOpenPgpEngine engine = new SyncOpenPgpEngine(this, this.vdz);
                this.ConfigurePgp(engine);
                engine.q(data);
                if (andSign) {
                    engine.nx();
                }
                else {
                    engine.nO();
                }
                return engine.nS();
            }
            catch (Exception error) {
                string message = "Failure to " + (andSign ? "sign and encrypt" : "encrypt") + " message: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        /// <summary>
        /// Sets H(true) on the engine before nJ; VerifyBuiltIn sets the same flag before checking.
        /// </summary>
        private byte[] SignBuiltIn(byte[] data) {
            try {
                SyncOpenPgpEngine engine = new SyncOpenPgpEngine(this, this.vdz);
                this.ConfigurePgp(engine);
                engine.q(data);
                engine.H(true);
                engine.nJ();
                return engine.nS();
            }
            catch (Exception error) {
                string message = "Unable to compute signature: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        /// <summary>
        /// Reuses the shared pgp engine, so the keys and settings from ConfigurePgp land on the
        /// object that IA and QA inspect.
        /// </summary>
        private byte[] DecryptBuiltIn(byte[] data) {
            try {
                this.ConfigurePgp(this.pgp);
                this.pgp.q(data);
                this.pgp.nf();
                return this.pgp.nS();
            }
            catch (Exception error) {
                string message = "Unable to decrypt: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        /// <summary>
        /// The detached signature reaches the engine as a DetachedSignatureData setting built from
        /// ewa.j(8, signature) and ewa.Br. The signed bytes go in through q and nt checks them, so
        /// success means only that nt returned without an exception.
        /// </summary>
        private bool VerifyBuiltIn(byte[] signature, byte[] signedData) {
            try {
                this.ConfigurePgp(this.pgp);
                string setting = "DetachedSignatureData=" + ewa.Br(ewa.j(8, signature));
                this.pgp.TO(setting);
                this.pgp.H(true);
                this.pgp.q(signedData);
                this.pgp.nt();
                return true;
            }
            catch (Exception error) {
                string message = "Unable to decrypt: " + ewr.n(error);
                throw new ewr(error, 665, message);
            }
        }
        /// <summary>
        /// Qb, IW and rh are plain relays that do nothing when no sink was given.
        /// </summary>
        public void Qb(string first,
                       string second,
                       string[] values) {
            if (this.eventSink != null) {
                this.eventSink.Qb(first, second, values);
            }
        }
        /// <summary>
        /// When no userid was set, the first signing key on the shared engine takes the user id
        /// reported by the event before the event is passed on.
        /// </summary>
        public void IA(string keyUserId,
                       string keyId) {
            if (ewa.lP(this.userId) && this.pgp.nn().Count > 0) {
                ((BPx)this.pgp.nn()[0]).M(keyUserId);
            }
            if (this.eventSink != null) {
                this.eventSink.IA(keyUserId, keyId);
            }
        }
        /// <summary>
        /// Same fallback for recipients: with no recipient-userid set, the first key in nA takes
        /// the reported user id.
        /// </summary>
        public void QA(string keyUserId,
                       string keyId,
                       string extra) {
            if (ewa.lP(this.recipientUserId) && this.pgp.nA().Count > 0) {
                ((BPx)this.pgp.nA()[0]).M(keyUserId);
            }
            if (this.eventSink != null) {
                this.eventSink.QA(keyUserId, keyId, extra);
            }
        }
        public void IW(string text,
                       int level) {
            if (this.eventSink != null) {
                this.eventSink.IW(text, level);
            }
        }
        public void rh(string text) {
            if (this.eventSink != null) {
                this.eventSink.rh(text);
            }
        }
        /// <summary>
        /// cancel is passed on as the same array, so an element the sink sets in it is visible to
        /// the caller.
        /// </summary>
        public void WT(long bytesProcessed,
                       int percentProcessed,
                       int operation,
                       bool[] cancel) {
            if (this.eventSink != null) {
                this.eventSink.WT(bytesProcessed, percentProcessed, operation, cancel);
            }
        }
    }
}
