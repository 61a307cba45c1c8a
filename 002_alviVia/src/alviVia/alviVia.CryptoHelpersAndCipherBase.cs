/*
 * Provides a chunked symmetric encryption and decryption engine over a cipher object (xwd), plus
 * static helpers for hex parsing, text encoding, file checks and FIPS-mode guards. Callers
 * configure BMg through setters and the string-keyed TO method. They then either push byte arrays
 * through j/w with a final flag, or run a whole stream through Bj/BN. Both paths go through
 * Process: on its first call (streamState 0) it runs InitCipher to validate settings, derive or
 * generate the key and IV and start xwd, then buffers input so that a trailing block and any AEAD
 * tag wait for the final call. After the final call the state returns to 0 so the next call
 * reinitialises, while Bc clears keys, buffers and streams back to defaults.
 */
namespace alviVia {
    using System;

    /* Miscellaneous utility functions */
    internal sealed class BMB {
        /// <summary>
        /// Hands buffer the bytes eJf.X produces for the given length, through buffer.a. InitCipher
        /// calls this to supply an IV when encrypting with none set.
        /// </summary>
        public static void n(edM buffer, int length) {
            buffer.a(eJf.X(length));
        }

        /// <summary>
        /// Throws error 501 naming the algorithm whenever the shared ewY.vdr flag is on. BU uses it
        /// to reject algorithms other than aes and 3des in FIPS compliant mode.
        /// </summary>
        public static void X(string algorithm) {
            if (ewY.vdr) {
                throw new ewr(501, algorithm + " is not supported in FIPS mode.");
            }
        }

        /// <summary>
        /// Asks Bhq about the path through pp. OpenStreams uses the answer to refuse writing over
        /// an existing OutputFile.
        /// </summary>
        public static bool w(string path) {
            return new Bhq(path).pp();
        }

        /// <summary>
        /// Maps a hash index from 0 to 8 to its algorithm name. Any other value, including
        /// negatives, yields an empty string rather than an exception.
        /// </summary>
        public static string n(int hashAlgorithm) {
            switch (hashAlgorithm) {
            case 0:
                return "SHA1";
            case 1:
                return "SHA224";
            case 2:
                return "SHA256";
            case 3:
                return "SHA384";
            case 4:
                return "SHA512";
            case 5:
                return "RIPEMD160";
            case 6:
                return "MD2";
            case 7:
                return "MD5";
            case 8:
                return "MD5SHA1";
            default:
                return "";
            }
        }

        /// <summary>
        /// Converts the first length bytes of data to text through ewa and stores it in output with
        /// E. Bo and BV use it to fill the text forms of the tag and the additional data, and
        /// Process uses it to keep a chacha20 tag as text when EncryptedDataEncoding is 2.
        /// </summary>
        public static void B(byte[] data, int length, edM output) {
            output.E(ewa.Br(ewa.C(8, data, 0, length, true)));
        }

        /// <summary>
        /// Accepts only ASCII letters and digits. InitCipher tests the first two KeyPasswordSalt
        /// characters with it, and a salt that fails the test, or is shorter than two characters,
        /// is not used at all.
        /// </summary>
        public static bool C(char ch) {
            if (ch >= 'a' && ch <= 'z') {
                return true;
            } else if (ch >= 'A' && ch <= 'Z') {
                return true;
            } else if (ch >= '0' && ch <= '9') {
                return true;
            } else return false;
        }

        /// <summary>
        /// Converts hex text to bytes through ewa and passes them to output.a. Text of odd length
        /// is ignored and leaves output as it was. Callers clear output first, and for additional
        /// data they validate with j beforehand.
        /// </summary>
        public static void S(string hex, edM output) {
            if (hex.Length % 2 != 0) {
            } else output.a(ewa.w(8, ewa.BU(hex)));
        }

        /// <summary>
        /// Returns true only if the length is even and every character is 0-9, a-f or A-F; the
        /// first bad character ends the scan with false. For example, "0aFf" passes, "0g" fails on
        /// 'g', and "abc" fails on its length alone.
        /// </summary>
        public static bool j(string value) {
            if (value.Length % 2 != 0) {
                return false;
            } else {
                bool valid;
                char ch;
                int length = value.Length;
                for (int i = 0; i < length; i++) {
                    ch = value[i];
                    bool isHexDigit;
                    if (ch >= 'a' && ch <= 'f' || ch >= 'A' && ch <= 'F' || ch >= '0' && ch <= '9') {
                        isHexDigit = true;
                    } else {
                        isHexDigit = false;
                    }
                    valid = isHexDigit;
                    if (!valid) {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Translates EncryptedDataEncoding values 1, 2 and 3 into the codes eLw.M expects. Any
        /// other value gives -1, which WO and Wv turn into error 500. Value 0 never reaches here,
        /// because both callers treat it as no encoding.
        /// </summary>
        private static int ToEncodingCode(int encoding) {
            if (encoding == 1) {
                return 1;
            } else if (encoding == 2) {
                return 8;
            } else if (encoding == 3) {
                return 14;
            } else return -1;
        }

        /// <summary>
        /// ProcessStream applies this to each chunk it reads before decrypting. Encoding 0 just
        /// copies count bytes from offset. Otherwise an eLw instance is loaded with the range
        /// through Y, given the code and direction 1, and its result is taken from Ur.
        /// </summary>
        public static byte[] WO(int encoding, byte[] data, int offset, int count) {
            if (encoding == 0) {
                return ewa.B(data, offset, count);
            } else {
                int code = ToEncodingCode(encoding);
                if (code == -1) {
                    throw new ewr(500, "Unsupported encoding format.");
                }
                eLw encoder = new eLw(null, new object());
                encoder.Y(data, offset, count);
                encoder.M(code);
                encoder.tG(1);
                return encoder.Ur();
            }
        }

        /// <summary>
        /// Counterpart of WO, used on ciphertext after encryption. It sets td(true), loads the
        /// range through j, uses direction 2 and takes the result from Ux. Encoding 0 again returns
        /// a plain copy of the range.
        /// </summary>
        public static byte[] Wv(int encoding, byte[] data, int offset, int count) {
            if (encoding == 0) {
                return ewa.B(data, offset, count);
            } else {
                int code = ToEncodingCode(encoding);
                if (code == -1) {
                    throw new ewr(500, "Unsupported encoding format.");
                }
                eLw encoder = new eLw(null, new object());
                encoder.td(true);
                encoder.j(data, offset, count);
                encoder.M(code);
                encoder.tG(2);
                return encoder.Ux();
            }
        }

        /// <summary>
        /// Reads the file length through Bhq.pZ. OpenStreams uses it as totalLength for progress
        /// percentages, and any exception raised there turns totalLength into -1.
        /// </summary>
        public static long S(string path) {
            Bhq file = new Bhq(path);
            return file.pZ();
        }

        /// <summary>
        /// Copies the whole stream into output in reads of 262144 bytes (256 KiB), stopping at the
        /// first read that returns zero or less. An IOException is rethrown as error 104 carrying
        /// the original message.
        /// </summary>
        public static void g(BSi stream, edM output) {
            int read = 0;
            byte[] buffer = new byte[262144];
            try {
                while ((read = stream.TJ(buffer)) > 0) {
                    output.i(buffer, read);
                }
            } catch (System.IO.IOException ex) {
                throw new ewr(104, "An I/O exception has occurred: " + ewr.n(ex));
            }
        }
    }
    /* Base class for encapsulating encryption/decryption functionality. */

    internal class BMg : ewY {
        /// <summary>
        /// Algorithm id given to the constructor. Bm maps it to algorithmName, and much of the
        /// logic tests it directly: 0 aes, 6 rc4, 7 the TEA family, 8 3des, 11 chacha20, 12
        /// salsa20.
        /// </summary>
        private int algorithm;
        protected internal eJf xwd;
        private int paddingMode;
        private int cipherMode;
        /// <summary>
        /// Progress of the current operation in Process: 0 not started, 1 decrypting while still
        /// collecting a leading IV, 2 encrypting, 3 decrypting. ResetState sets it back to 0, which
        /// forces InitCipher on the next Process call.
        /// </summary>
        private int streamState;
        /// <summary>
        /// Input size in bytes, used for progress and filled by OpenStreams. A value of -1 or 0
        /// makes nd report a percent of -1.
        /// </summary>
        private long totalLength;
        private long processedLength;
        private bool overwrite;
        private long initialCounter;
        private int teaRounds;
        private int xteaAlgorithm;
        private int authTagLength;
        private bool chachaAead;
        private int salsa20Algorithm;
        private int salsaRounds;
        private int xtsDataUnitLength;
        private long xtsInitialTweak;
        private bool closeInputStream;
        private bool closeOutputStream;
        private int blockSize;
        private int keySize;
        private bool includeIV;
        private bool includeAuthTag;
        private int keyPasswordIterations;
        private bool reserved;
        private bool usePlatformAes;
        private int ivLength;
        private int encryptedDataEncoding;
        /// <summary>
        /// IV supplied by the caller, derived from KeyPassword, or read from the data when
        /// IncludeIV is on while decrypting. InitCipher copies it into J, the IV actually handed to
        /// xwd; J is generated instead when v is empty.
        /// </summary>
        protected internal edM v = new edM();
        protected internal edM J = new edM();
        private string algorithmName = "";
        private edM key = new edM();
        private edM inputData = new edM();
        private edM outputData = new edM();
        private edM inputFile = new edM();
        private edM outputFile = new edM();
        private edM keyPassword = new edM();
        private BSi inputStream = null;
        private BSi outputStream = null;
        /// <summary>
        /// Holds what one Process call returns, and is cleared at the start of each call.
        /// </summary>
        private edw outputBuffer = new edw();
        /// <summary>
        /// Carries unprocessed input between Process calls, so the last block and any AEAD tag stay
        /// until the final call.
        /// </summary>
        private edw pendingInput = new edw();
        private int teaAlgorithm = 0;
        private edM additionalAuthData = new edM();
        private edM authTag = new edM();
        private edM additionalAuthDataText = new edM();
        private edM authTagText = new edM();
        /// <summary>
        /// Key used for the last AES-GCM encryption. InitCipher compares it, together with the IV,
        /// against the current values to refuse reusing the same pair.
        /// </summary>
        private edM lastGcmKey = new edM();
        /// <summary>
        /// Receives error and progress events. It stays null when the constructor's eventSink is
        /// not a BMd, and then FireError and L do nothing.
        /// </summary>
        private BMd owner = null;
        /// <summary>
        /// True when CloseStreams may close the stream. Streams this class opened itself are always
        /// owned; caller-supplied ones are owned only if the matching
        /// CloseInputStreamAfterProcessing or CloseOutputStreamAfterProcessing setting is true.
        /// </summary>
        private bool ownsInputStream = false;
        private bool ownsOutputStream = false;
        private edM keyPasswordAlgorithm = new edM();
        private edM keyPasswordSalt = new edM();
        /// <summary>
        /// Bm reads teaAlgorithm before Bc touches it; for id 7 the field still has its initializer
        /// value 0 and so selects xxtea. An unknown id throws from Bm. Bc then resets the
        /// per-operation settings but leaves the constructor's own defaults in place: IV length 12,
        /// 20 Salsa rounds, 512-byte XTS units and the MD5 key password algorithm.
        /// </summary>
        public BMg(object eventSink, object context, int algorithmId) : base(context) {
            if (eventSink is BMd) {
                owner = (BMd)eventSink;
            }
            algorithm = algorithmId;
            includeIV = false;
            includeAuthTag = false;
            this.reserved = false;
            usePlatformAes = false;
            chachaAead = false;
            closeInputStream = true;
            closeOutputStream = true;
            blockSize = 0;
            keySize = 0;
            ivLength = 12;
            salsaRounds = 20;
            xtsDataUnitLength = 512;
            xtsInitialTweak = 0L;
            z("MD5");
            Bm();
            Bc();
            Y(0);
        }

        /// <summary>
        /// Returns the caller's IV when one is set, and otherwise J. After an encryption that
        /// generated its own IV, this hands back the generated value.
        /// </summary>
        public byte[] B() {
            if (this.v.n() > 0) {
                return this.v.Y();
            } else {
                return J.Y();
            }
        }

        /// <summary>
        /// Setting a new IV, or a new key through P below, resets streamState. The next Process
        /// call therefore reinitialises the cipher instead of continuing the old operation.
        /// </summary>
        public void n(byte[] iv) {
            this.ResetState();
            this.v.B(iv);
        }

        public void P(byte[] value) {
            this.ResetState();
            key.B(value);
        }

        public int o() {
            return cipherMode;
        }

        public void S(int value) {
            cipherMode = value;
        }

        public int V() {
            return paddingMode;
        }

        public void Y(int value) {
            paddingMode = value;
        }

        /// <summary>
        /// Block size in bits: the explicit BlockSize if it is nonzero, else eJf's default for
        /// algorithmName. Process divides it by 8 to get the byte block length, and nf derives the
        /// default IV size from it.
        /// </summary>
        public int j() {
            return blockSize == 0 ? this.DefaultBlockSize() : blockSize;
        }

        public void E(int value) {
            blockSize = value;
        }

        /// <summary>
        /// Key size in bits, defaulting to P(). InitCipher divides it by 8 to size a
        /// password-derived key.
        /// </summary>
        public int F() {
            return keySize == 0 ? this.P() : keySize;
        }

        public void C(int value) {
            keySize = value;
        }

        public virtual int P() {
            return eJf.RR(algorithmName);
        }
        
        /// <summary>
        /// True only when EncryptedDataEncoding is 2. For chacha20 this makes the AuthTag be kept
        /// and read as encoded text rather than raw bytes.
        /// </summary>
        public bool t() {
            return encryptedDataEncoding == 2;
        }

        public bool q() {
            return includeIV;
        }

        public void R(bool value) {
            includeIV = value;
        }

        public bool g() {
            return includeAuthTag;
        }

        public void B(bool value) {
            includeAuthTag = value;
        }

        public void a(int value) {
            authTagLength = value;
        }

        /// <summary>
        /// Selects the TEA variant and its name: 0 xxtea, 1 xtea, 2 tea. Other values are stored
        /// but leave algorithmName unchanged.
        /// </summary>
        public void o(int value) {
            teaAlgorithm = value;

            if (teaAlgorithm == 0) {
                algorithmName = "xxtea";
            } else if (teaAlgorithm == 1) {
                algorithmName = "xtea";
            } else if (teaAlgorithm == 2) {
                algorithmName = "tea";
            }
        }

        public void g(int value) {
            salsa20Algorithm = value;
        }

        public int BA() {
            return salsa20Algorithm;
        }

        public void H(int value) {
            salsaRounds = value;
        }

        public void V(long value) {
            this.initialCounter = value;
        }

        public long BB() {
            return this.initialCounter;
        }

        public void z(string value) {
            keyPasswordAlgorithm.E(value);
        }

        public virtual void nx(byte[] value) {
            authTag.B(value);
        }

        public virtual byte[] Bl() {
            return authTag.Y();
        }

        /// <summary>
        /// Clears the tag, then parses the given hex text into it. Text of odd length leaves the
        /// tag empty.
        /// </summary>
        public void nn(string value) {
            authTag.k();
            BMB.S(value, authTag);
        }

        /// <summary>
        /// For chacha20 with encoding 2 the tag is already held as text, so it is copied over.
        /// Otherwise the stored bytes are encoded through BMB.B, but only while the text form is
        /// empty; once filled, the text stays as it is until Bc clears it.
        /// </summary>
        public string Bo() {
            if (algorithm == 11 && this.t()) {
                authTagText.ag(authTag);
            }
            if (authTagText.n() <= 0 && authTag.n() > 0) {
                BMB.B(authTag.Y(), authTag.n(), authTagText);
            }
            return authTagText.j(); // base64
        }

        public void nP(string value) {
            this.additionalAuthDataText.E(value);
        }

        /// <summary>
        /// Same caching rule as Bo. The AdditionalAuthData text is returned as it was set, and only
        /// when none was set is it built from the parsed bytes.
        /// </summary>
        public string BV() {
            if (this.additionalAuthDataText.n() <= 0 && additionalAuthData.n() > 0) {
                BMB.B(additionalAuthData.Y(), additionalAuthData.n(), this.additionalAuthDataText);
            }
            return this.additionalAuthDataText.j(); // base64
        }

        /// <summary>
        /// Bj encrypts and BN decrypts everything from the configured input stream, file or byte
        /// data into the configured output, through ProcessStream.
        /// </summary>
        public void Bj() {
            ProcessStream(true);
        }

        public void BN() {
            ProcessStream(false);
        }

        /// <summary>
        /// j encrypts and w decrypts one chunk. Data may arrive over several calls, and only the
        /// call with final true flushes held-back bytes and handles the tag. Each call returns only
        /// the output produced by that call.
        /// </summary>
        public byte[] j(byte[] data, bool final) {
            return Process(true, data, data.Length, final);
        }

        public byte[] w(byte[] data, bool final) {
            return Process(false, data, data.Length, final);
        }

        public virtual void BF() {
            Bc();
        }

        public void nS(BSi stream) {
            inputStream = stream;
        }

        public void nY(BSi stream) {
            outputStream = stream;
        }
        
        /// <summary>
        /// Handles named settings. When setting.Or() is true, the current value is returned as
        /// text. Otherwise the new value is read as bool (Op), int (Oh), long (OZ) or string (Of),
        /// stored, and an empty string is returned. Unmatched names, and guarded names whose guard
        /// fails, go to the base class.
        /// </summary>
        protected internal override string TO(ewq setting) {
            if (setting.S("CloseInputStreamAfterProcessing")) {
                if (setting.Or()) return closeInputStream.ToString() ?? "";
                closeInputStream = setting.Op();
            } else if (setting.S("CloseOutputStreamAfterProcessing")) {
                if (setting.Or()) return closeOutputStream.ToString() ?? "";
                closeOutputStream = setting.Op();
            } else if (setting.S("BlockSize") && !this.IsStreamCipher()) {
                if (setting.Or()) return this.j().ToString() ?? "";
                E(setting.Oh());
            } else if (setting.S("KeySize")) {
                if (setting.Or()) return F().ToString() ?? "";
                C(setting.Oh());
            } else if (setting.S("IncludeIV") && !(algorithm == 6)) {
                if (setting.Or()) return this.q().ToString() ?? "";
                R(setting.Op());
            } else if (setting.S("IncludeAuthTag")) {
                if (setting.Or()) return g().ToString() ?? "";
                B(setting.Op());
            } else if (setting.S("TeaRounds")) {
                if (setting.Or()) return teaRounds.ToString() ?? "";
                teaRounds = setting.Oh();
            } else if (setting.S("XTEAAlgorithm")) {
                if (setting.Or()) return this.xteaAlgorithm.ToString() ?? "";
                this.xteaAlgorithm = setting.Oh();
            } else if (setting.S("KeyPasswordAlgorithm")) {
                if (setting.Or()) return keyPasswordAlgorithm.j() ?? "";
                z(setting.Of());
            } else if (setting.S("UseFIPSCompliantAPI")) {
                if (setting.Or()) return base.TO(setting);
                base.TO(setting);
            } else if (setting.S("CipherMode")) {
                if (setting.Or()) return o().ToString() ?? "";
                S(setting.Oh());
            } else if (setting.S("KeyPasswordSalt")) {
                if (setting.Or()) return keyPasswordSalt.j() ?? "";
                keyPasswordSalt.E(setting.Of());
            } else if (setting.S("DigestPasswordIterations") || setting.S("KeyPasswordIterations")) {
                if (setting.Or()) return keyPasswordIterations.ToString() ?? "";
                keyPasswordIterations = setting.Oh();                
            } else if (setting.S("AdditionalAuthData")) {
                if (setting.Or()) return BV();
                nP(setting.Of());
            } else if (setting.S("AuthTag")) {
                if (setting.Or()) return this.Bo();
                nn(setting.Of());
            } else if (setting.S("AuthTagLength")) {
                if (setting.Or()) return authTagLength.ToString() ?? "";
                authTagLength = setting.Oh();
            } else if (setting.S("InitialCounter")) {
                if (setting.Or()) return this.BB().ToString() ?? "";
                V(setting.OZ());
            } else if (setting.S("IVLength")) {
                if (setting.Or()) return ivLength.ToString() ?? "";
                ivLength = setting.Oh();
            } else if (setting.S("ChaChaAEAD")) {
                if (setting.Or()) return chachaAead.ToString() ?? "";
                chachaAead = setting.Op();
            } else if (setting.S("Salsa20Algorithm")) {
                if (setting.Or()) return BA().ToString() ?? "";
                g(setting.Oh());
            } else if (setting.S("SalsaRounds")) {
                if (setting.Or()) return salsaRounds.ToString() ?? "";
                H(setting.Oh());
            } else if (setting.S("UsePlatformAES")) {
                if (setting.Or()) return usePlatformAes.ToString() ?? "";
                // Turning UsePlatformAES on is refused with error 702 when ewY.P() is false.
                // Turning it off is always accepted.
                if (!ewY.P() && setting.Op()) {
                    throw new ewr(702, "UsePlatformAES is not supported on this operating system.");
                }
                usePlatformAes = setting.Op();
            } else if (setting.S("XTSDataUnitLength")) {
                if (setting.Or()) return xtsDataUnitLength.ToString() ?? "";
                xtsDataUnitLength = setting.Oh();
            } else if (setting.S("XTSInitialTweak")) {
                if (setting.Or()) return xtsInitialTweak.ToString() ?? "";
                xtsInitialTweak = setting.OZ();
            } else if (setting.S("EncryptedDataEncoding")) {
                if (setting.Or()) return encryptedDataEncoding.ToString() ?? "";
                encryptedDataEncoding = setting.Oh();
            } else {
                return base.TO(setting);
            }
            return "";
        }
        
        // Resets the cipher to clear memory of old data.
        protected internal virtual void Bc() {
            // Clears state so the object can be reused. Streams are closed through CloseStreams,
            // so caller streams are closed only if owned. IncludeIV, IncludeAuthTag, KeySize,
            // BlockSize, IVLength, ChaChaAEAD and the close-stream flags are not reset here.
            this.ResetState();
            inputData.k();
            outputData.k();
            inputFile.k();
            outputFile.k();
            outputBuffer.Ox();
            pendingInput.Ox();
            key.k();
            this.v.k();
            J.k();
            lastGcmKey.k();
            this.keyPassword.k();
            keyPasswordSalt.k();
            additionalAuthData.k();
            authTag.k();
            this.additionalAuthDataText.k();
            authTagText.k();
            this.CloseStreams();
            totalLength = 0L;
            processedLength = 0L;

            // Defaults: 128-bit tags, padding 0 and mode 0 (PKCS7 and CBC per the mappings below),
            // 64 TEA rounds, and salsa20 variant 1, which gets a 24-byte IV in nf.
            authTagLength = 128;
            overwrite = false;
            encryptedDataEncoding = 0;
            paddingMode = 0;
            cipherMode = 0;
            this.initialCounter = 0L;
            this.xteaAlgorithm = 0;
            teaRounds = 64;
            teaAlgorithm = 0;
            // -1 means no explicit iteration count. InitCipher then uses 10, or 10000 for
            // HMAC-based algorithms.
            keyPasswordIterations = -1;
            salsa20Algorithm = 1;
        }
        
        /// <summary>
        /// Creates a new eJf cipher object and sets algorithmName from the algorithm id. Id 7 takes
        /// its name from teaAlgorithm through o, and unknown ids throw error 101.
        /// </summary>
        protected internal virtual void Bm() {
            xwd = new eJf();
            switch (algorithm) {
            case 0:
                algorithmName = "aes";
                break;
            case 3:
                algorithmName = "des";
                break;
            case 4:
                algorithmName = "idea";
                break;
            case 5:
                algorithmName = "rc2";
                break;
            case 6:
                algorithmName = "rc4";
                break;
            case 11:
                algorithmName = "chacha20";
                break;
            case 8:
                algorithmName = "3des";
                break;
            case 1:
                algorithmName = "blowfish";
                break;
            case 9:
                algorithmName = "twofish";
                break;
            case 2:
                algorithmName = "cast5";
                break;
            case 7:
                if (teaAlgorithm == 0 || teaAlgorithm == 1 || teaAlgorithm == 2)
                    o(teaAlgorithm);
                else {
                    throw new ewr(101, "Unsupported algorithm");
                }
                break;
            case 10:
                algorithmName = "Rijndael";
                break;
            case 12:
                algorithmName = "salsa20";
                break;
            default:
                throw new ewr(101, "Unsupported algorithm");
            }
        }
        
        /* Returns a string containing additional cipher parameters */
        private edM BuildCipherParameters() {
            // Builds the comma-terminated "Name=value," list passed as the last argument of xwd.R.
            // For xtea with defaults it yields "TeaRounds=64,XTEAAlgorithm=0,"; for chacha20 with
            // counter 0 it yields "ChaChaInitialCounter=0,". TEA variants and salsa20 are refused
            // in FIPS mode.
            edM parameters = new edM();
            if (algorithm == 7) {
                if (ewY.vdr) throw new ewr("TEA is not supported in FIPS compliant mode.");
                if (teaAlgorithm == 0) { // XXTEA
                    // XXTEA with a block size above 2048 bits rejects padding modes 0, 3 and 4.
                    // These are the modes ToPaddingMode maps to PKCS7, ANSIX923 and ISO10126.
                    if (this.j() > 2048 && (V() == 0 || V() == 3 || V() == 4)) {
                        throw new ewr(119, "Invalid PaddingMode.");
                    }
                } else {
                    parameters.B("TeaRounds=%d,", new object[] { teaRounds });
                    if (teaAlgorithm == 1) { // XTEA
                        parameters.B("XTEAAlgorithm=%d,", new object[] { this.xteaAlgorithm });
                    }
                }
            } else if (algorithm == 12) {
                if (ewY.vdr) throw new ewr("Salsa20 is not supported in FIPS compliant mode.");
                parameters.B("Salsa20Algorithm=%d,", new object[] { salsa20Algorithm });
                // The rounds are checked after the variant is written but before the rounds are
                // added. An invalid count throws error 130, so the partial list is discarded.
                if (salsaRounds != 8 && salsaRounds != 12 && salsaRounds != 20) {
                    throw new ewr(130, "The number of rounds must be 8, 12, or 20.");
                }
                parameters.B("SalsaRounds=%d,", new object[] { salsaRounds });
            } else if (algorithm == 11) {
                parameters.B("ChaChaInitialCounter=%lld,", new object[] { this.BB() });
            }
            return parameters;
        }
        
        /// <summary>
        /// Resets the progress counters, then picks input and output: caller streams first, else a
        /// file, else in-memory data. The overwrite check runs before any stream is opened, so no
        /// output file is created when it fails.
        /// </summary>
        private void OpenStreams() {
            totalLength = processedLength = 0L;
            if (outputStream == null && outputFile.n() > 0 && !overwrite && BMB.w(outputFile.j())) {
                throw new ewr(111, "OutputFile already exists and Overwrite is False.");
            }
            ownsInputStream = ownsOutputStream = false;
            bool fromFile = false;
            if (inputStream == null) {
                ownsInputStream = true;
                if (inputFile.n() > 0) {
                    fromFile = true;
                    try {
                        inputStream = new BSS(inputFile.j());
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new ewr(305, "An I/O exception has occurred: " + ewr.n(ex));
                    }
                } else {
                    inputStream = new BSK(inputData.Y());
                }
            } else {
                // A caller-supplied stream is owned, and so later closed, only when the matching
                // close setting is true.
                ownsInputStream = closeInputStream;
            }
            try {
                if (fromFile) {
                    totalLength = BMB.S(inputFile.j());
                } else {
                    totalLength = inputStream.vA();
                }
            } catch (System.Exception) {
                // Any failure to learn the length leaves totalLength at -1. Progress events then
                // report -1 percent instead of failing the operation.
                totalLength = -1L;
            }
            if (outputStream == null) {
                ownsOutputStream = true;
                if (outputFile.n() > 0) {
                    try {
                        outputStream = new BSC(outputFile.j());
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new ewr(306, "An I/O exception has occurred: " + ewr.n(ex));
                    }
                } else {
                    outputStream = new BSN();
                }
            } else {
                ownsOutputStream = closeOutputStream;
            }
        }
        
        // Cleans up streams created if Encrypt was used with filenames.
        private void CloseStreams() {
            // Closes only owned streams and sets them to null, so a later OpenStreams creates
            // fresh ones. An in-memory output (BSN) has its bytes copied into outputData before
            // closing. An IOException becomes error 304.
            try {
                if (ownsInputStream && inputStream != null) {
                    inputStream.vQ();
                    inputStream = null;
                }
                if (ownsOutputStream && outputStream != null) {
                    if (outputStream is BSN) {
                        outputData.B(((BSN)outputStream).B());
                    }
                    outputStream.vQ();
                    outputStream = null;
                }
            } catch (System.IO.IOException) {
                throw new ewr(304, "Error writing data.");
            }
        }

        // Initiates encryption/decryption of a byte array
        private void InitCipher(bool encrypt) {
            // FIPS checks run first, so a disallowed configuration fails before any key material
            // is derived.
            BU();

            edM parameters = this.BuildCipherParameters();
            bool gcm = IsGcm();
            bool aead = AeadName().Length > 0;
            // platformFlag becomes 1 only outside FIPS mode with UsePlatformAES on, and only for
            // aes-gcm or plain aes (id 0). It is passed through to xwd.R.
            int platformFlag = 0;
            if (aead) {
                // algorithmName is replaced by the AEAD name and stays replaced. Later P and
                // DefaultBlockSize calls therefore look up aes-gcm or chacha20-poly1305.
                algorithmName = AeadName();
                if (gcm) {
                    if (!ewY.vdr && usePlatformAes) {
                        platformFlag = 1;
                    }
                }
            } else if (algorithm == 0) {
                if (!ewY.vdr && usePlatformAes) {
                    platformFlag = 1;
                }
            }
            // Both mappings call ResetState, which sets streamState to 0. Process therefore sets
            // its state only after InitCipher returns.
            int mode = ToCipherMode(cipherMode);
            if (mode < 0)
                throw new ewr(101, "Invalid CipherMode.");
            int padding = ToPaddingMode(paddingMode);
            if (padding < 0)
                throw new ewr(101, "Invalid PaddingMode.");

            // Explicit sizes equal to the algorithm default are accepted without asking eJf; only
            // nondefault values are validated.
            if (keySize > 0 && keySize != this.P()) {
                if (!eJf.nf(algorithmName, keySize))
                    throw new ewr(108, "Key size is not valid for this algorithm.");
            }
            if (blockSize > 0) {
                if (blockSize != this.DefaultBlockSize()) {
                    if (!eJf.np(algorithmName, this.j()))
                        throw new ewr(107, "Block size is not valid for this algorithm.");
                    parameters.B("BlockSize=%d,", new object[] { this.j() });
                }
                // With an explicit block size, both IV buffers are passed to al with the IV length
                // for that size: 12 for GCM, IVLength for chacha20, else the block size in bytes.
                int ivSize = nf(blockSize);
                this.v.al(ivSize);
                J.al(ivSize);
            }
            try {
                // Worked example: with F() at 256 and a 128-bit block, keyBytes is 32 and ivBytes
                // is 16. An HMAC derivation then requests 48 bytes, takes bytes 0-31 as the key
                // and bytes 32-47 as the IV.
                int keyBytes = F() / 8;
                int ivBytes = nf(this.j());
                if (this.keyPassword.n() > 0) {
                    byte[] derivedKey = new byte[keyBytes];
                    byte[] derivedIV = new byte[ivBytes];
                    CheckKeyPasswordAlgorithm();
                    edM algName = new edM();
                    algName.E(keyPasswordAlgorithm.j());
                    algName.w("-", "");
                    algName.w("_", "");
                    algName.P();
                    int iterations = 0;
                    // -1 is the unset value from Bc. Any other count, even 0, is passed on as
                    // given.
                    if (keyPasswordIterations == -1) {
                        iterations = 10; // ipworks default
                        if (algName.ak("HMAC") >= 0) {
                            iterations = 10000; // platform default
                        }
                    } else {
                        iterations = keyPasswordIterations;
                    }
                    edM salt = new edM();
                    // The salt is used only if it has at least two characters and the first two
                    // are ASCII letters or digits; it is then converted through ewa. Otherwise the
                    // derivation runs with an empty salt.
                    if (keyPasswordSalt.n() >= 2 && BMB.C(keyPasswordSalt.aI(0)) && BMB.C(keyPasswordSalt.aI(1))) {
                        salt.B(ewa.w(8, keyPasswordSalt.Y()));
                    } 
                    // Names containing HMAC, after removing dashes and underscores, use eJf.S.
                    // Other names use eeg, the path the FIPS error calls PBKDF1, fed the
                    // iterations, the password text and the salt when present.
                    if (algName.ak("HMAC") >= 0) {
                        byte[] derived = eJf.S(algName.j(), this.keyPassword.Y(), salt.Y(), iterations, keyBytes + ivBytes);
                        Bhu.k(derived, 0, derivedKey, 0, derivedKey.Length);
                        Bhu.k(derived, derivedKey.Length, derivedIV, 0, derivedIV.Length);
                    } else {
                        if (ewY.vdr) {
                            throw new ewr(4001, "PBKDF1 is not supported in FIPS approved mode");
                        }
                        eeg kdf = new eeg();
                        if (salt.n() > 0) {
                            kdf.a(salt.Y());
                        }
                        kdf.k(algName.j());
                        kdf.P(this.keyPassword.j());
                        kdf.k(iterations, derivedKey, derivedIV);
                    }
                    // The derived values replace both the caller's IV (v) and the key, so a later
                    // B() returns the derived IV.
                    this.v.F(derivedIV, ivBytes);
                    key.F(derivedKey, keyBytes);
                }
                // Refuses a GCM encryption when the IV about to be used equals J and the key
                // equals the last GCM key. J still holds the previous operation's IV at this
                // point, because it is overwritten from v only after this test.
                if (gcm & encrypt && J.a(this.v.Y(), this.v.n()) && lastGcmKey.a(key.Y(), key.n())) {
                    throw new ewr(129, "Cannot reuse IV for AES GCM encryption.");
                }
                if (key.n() <= 0) {
                    throw new ewr(102, "No Key specified.");
                }
                // J takes v's content through ag. When that leaves J empty, it is filled or
                // rejected below.
                J.ag(this.v);

                // rc4 and modes 1 (ECB) and 9 (XTS) run without an IV. Every other case needs one:
                // it is generated with ivBytes bytes when encrypting, and its absence raises error
                // 103 when decrypting.
                if (algorithm != 6 && (o() != 1 && o() != 9)) {
                    if (J.n() <= 0) {
                        if (!encrypt) {
                            throw new ewr(103, "IV must be specified.");
                        }
                        BMB.n(J, ivBytes); // automatically generate IV for encryption
                    }
                }
                // ChaCha20-Poly1305 accepts only IVLength values of 8 or 12 once an IV is present.
                if (J.n() > 0 && aead && algorithm == 11) { // chacha20-poly1305
                    if (ivBytes != 8 && ivBytes != 12) {
                        throw new ewr(123, "Specified IV is not a valid size for this algorithm.");
                    }
                }
                // Modes 5 and 7 map to OFB and CFB with an 8-bit feedback size. Modes 2 and 3 use
                // the full block size as feedback.
                if (cipherMode == 5 || cipherMode == 7) {
                    parameters.B("FeedbackSize=%d,", new object[] { 8 });
                } else if (cipherMode == 2 || cipherMode == 3) {
                    parameters.B("FeedbackSize=%d,", new object[] { this.j() });
                }
                // Non-AEAD setup ends in this block. XTS adds its initial tweak and data-unit
                // length to the parameter list first. The fourth argument of xwd.R is false for
                // encryption and true for decryption.
                if (!aead) {
                    if (this.IsXts()) {
                        parameters.B("AESXTSInitialTweak=%lld,", new object[] { xtsInitialTweak });
                        parameters.B("AESXTSDataUnitLength=%d,", new object[] { xtsDataUnitLength });
                    }
                    if (encrypt) {
                        xwd.R(algorithmName, key.Y(), J.Y(), false, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, platformFlag, parameters.j());
                    } else {
                        xwd.R(algorithmName, key.Y(), J.Y(), true, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, platformFlag, parameters.j());
                    }
                    return;
                }
                if (aead) {
                    // The hex AdditionalAuthData text is parsed into bytes again on every
                    // initialisation, replacing the previous bytes. Text that is not hex throws
                    // error 127.
                    if (this.additionalAuthDataText.n() > 0) {
                        if (!BMB.j(this.additionalAuthDataText.j())) {
                            throw new ewr(127, "AdditionalAuthData must be hex encoded.");
                        }
                        additionalAuthData.k();
                        BMB.S(this.additionalAuthDataText.j(), additionalAuthData);
                    }
                    // GCM tags must be 96 to 128 bits in steps of 8, with 0 also allowed.
                    // ChaCha20-Poly1305 accepts only 128.
                    if (authTagLength >= 0) {
                        if (gcm) {
                            if ((authTagLength < 96 || authTagLength > 128 || authTagLength % 8 != 0) && authTagLength != 0) {
                                throw new ewr(125, "Tag length is not valid.");
                            }
                        } else if (algorithm == 11) { // chacha20-poly1305
                            if (authTagLength != 128) {
                                throw new ewr(125, "Tag length is not valid.");
                            }
                        }
                    }
                    // Encryption records the key for the reuse check above. After xwd.R, xwd.g
                    // receives the IV, the tag length in bytes (128 bits gives 16) and the
                    // additional data.
                    if (encrypt) {
                        if (gcm) {
                            lastGcmKey.E(key.j());
                        }
                        xwd.R(algorithmName, key.Y(), J.Y(), false, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, platformFlag, parameters.j());
                        xwd.g(J.Y(), authTagLength / 8, additionalAuthData.Y());
                    } else {
                        xwd.R(algorithmName, key.Y(), J.Y(), true, (System.Security.Cryptography.CipherMode)mode, (System.Security.Cryptography.PaddingMode)padding, platformFlag, parameters.j());
                        xwd.g(J.Y(), authTagLength / 8, additionalAuthData.Y());
                    }
                }
            } catch (System.Security.Cryptography.CryptographicException ex) {
                throw new ewr(ex);
            }
        }

        // Encrypts or decrypts a chunk of data; the final call flushes the remaining
        // data and handles the authentication tag.
        private byte[] Process(bool encrypt, byte[] data, int count, bool final) {
            int blockBytes, ivBytes;
            int offset = 0;
            int processLength = 0;
            // authTagLength 128 gives tagBytes 16. A length that is not a multiple of 8 loses its
            // remainder in the integer division.
            int tagBytes = authTagLength / 8;
            bool streamCipher = this.IsStreamCipher();
            bool aead = AeadName().Length > 0;
            outputBuffer.Ox();

            // Switching direction mid-operation starts over: state 2 during decryption, state 3
            // during encryption, or encrypting while a decryption is still collecting its IV
            // (state 1).
            if ((streamState == 2 || streamState == 3) && streamState != (encrypt ? 2 : 3)) {
                streamState = 0;
            }
            if (encrypt && streamState == 1) {
                streamState = 0;
            }

            // The block length in bytes decides how much input is held back. For XTS the data unit
            // length (512 by default) is used instead.
            blockBytes = this.j() / 8;
            if (o() == 9) {
                blockBytes = xtsDataUnitLength;
            }
            ivBytes = nf(this.j());
            byte[] result;
            // First call of an operation. With IncludeIV on while decrypting, leading bytes move
            // into v until ivBytes are collected. State 1 keeps a partial IV so the next call
            // continues it, and a call that still lacks bytes returns ewY.h without initialising.
            if ((streamState == 0) || (streamState == 1)) { // First Run
                if (includeIV && !encrypt) { // strip out IV if necessary
                    if (streamState == 0) {
                        this.v.k();
                        streamState = 1;
                    }
                    offset = 0;
                    while (this.v.n() < ivBytes && offset < count) {
                        this.v.aa(data[offset++]);
                    }
                    if (this.v.n() < ivBytes) {
                        return ewY.h;
                    }
                    // The IV bytes are cut off, so only ciphertext goes on to pendingInput.
                    count -= offset;
                    byte[] rest = new byte[count];
                    ewz.X(data, offset, rest, 0, count);
                    data = rest;
                }
                // InitCipher resets streamState to 0 through the mode mappings, so the state is
                // set to 2 or 3 only afterwards.
                InitCipher(encrypt);
                pendingInput.Ox();
                // With IncludeIV on, encryption output starts with the IV held in J.
                if (includeIV & encrypt) {
                    outputBuffer.Y(J.Y(), J.n());
                }
                streamState = encrypt ? 2 : 3;
            }
            pendingInput.C(data, count);
            // Non-stream data is held back so the last block, and for AEAD decryption with
            // IncludeAuthTag the trailing tag, remain for the final call. With 16-byte blocks, 40
            // pending bytes give (40/16-1)*16 = 16 processed and 24 kept. With 16 or fewer pending
            // bytes the result is 0 or less, and nothing is processed.
            if (aead && !encrypt && includeAuthTag) {
                processLength = ((pendingInput.Of() - tagBytes) / blockBytes - 1) * blockBytes;
            } else if (streamCipher || (o() == 8 && V() == 2)) {
                processLength = pendingInput.Of();
            } else {
                processLength = (pendingInput.Of() / blockBytes - 1) * blockBytes;
            }
            // AEAD ciphers go through xwd.k or xwd.i, others through xwd.B or xwd.D, with final
            // set to false. The processed prefix is then consumed from pendingInput with
            // C(processLength). Any exception is rethrown as error 105.
            if (processLength > 0) {
                try {
                    if (aead) {
                        if (encrypt) {
                            result = xwd.k(pendingInput.Or(), 0, processLength, false);
                        } else {
                            result = xwd.i(pendingInput.Or(), 0, processLength, false);
                        }
                    } else {
                        if (encrypt) {
                            result = xwd.B(pendingInput.Or(), 0, processLength, false);
                        } else {
                            result = xwd.D(pendingInput.Or(), 0, processLength, false);
                        }
                    }
                } catch (System.Exception ex) {
                    throw new ewr(105, ewr.n(ex));
                }
                outputBuffer.C(result, result.Length);
                pendingInput.C(processLength);
            }
            // Final call: everything left in pendingInput is processed with final set to true.
            if (final) {
                if (aead && !encrypt) { // decrypting, must be last call to this function so finalize
                    if (includeAuthTag) {
                        // With IncludeAuthTag, the tag must be among the held-back bytes. Fewer
                        // than tagBytes remaining means it is missing, giving error 128.
                        if (pendingInput.Of() < tagBytes) {
                            throw new ewr(128, "No AuthTag found!");
                        }
                    } else {
                        // Without IncludeAuthTag, the tag comes from the AuthTag property and is
                        // appended after the ciphertext. For chacha20 with encoding 2 it is first
                        // converted from text through ewa; otherwise its text form is appended
                        // directly. No tag, together with a positive tag length, throws error 126.
                        if (authTag.n() > 0) {
                            if (algorithm == 11 && this.t()) {
                                pendingInput.o(ewa.w(8, ewa.BU(authTag.j())));
                            } else {
                                pendingInput.a(authTag.j());
                            }
                        } else if (authTagLength > 0) {
                            throw new ewr(126, "AuthTag must be specified.");
                        }
                    }
                }
                processLength = pendingInput.Of();
                try {
                    if (aead) {
                        if (encrypt) {
                            result = xwd.k(pendingInput.Or(), 0, processLength, true);
                        } else {
                            result = xwd.i(pendingInput.Or(), 0, processLength, true);
                        }
                    } else {
                        if (encrypt) {
                            result = xwd.B(pendingInput.Or(), 0, processLength, true);
                        } else {
                            result = xwd.D(pendingInput.Or(), 0, processLength, true);
                        }
                    }
                } catch (System.Exception ex) {
                    // Failures that ewr.i codes as 2001 are reported as error 128, "Invalid cipher
                    // text." Any other code is kept with the original message.
                    int code = ewr.i(ex);
                    if (code == 2001) {
                        throw new ewr(128, "Invalid cipher text.");
                    }
                    throw new ewr(code, ewr.n(ex));
                }
                // After AEAD encryption the tag is the last tagBytes of the result. It is stored
                // in authTag, as text for chacha20 with encoding 2, and trimmed from the output
                // unless IncludeAuthTag is set. A final result of 56 bytes with tagBytes 16 thus
                // yields a 16-byte tag and, without IncludeAuthTag, 40 returned bytes.
                if (aead & encrypt) {
                    authTag.k();
                    byte[] tag = new byte[tagBytes];
                    Bhu.k(result, result.Length - tagBytes, tag, 0, tagBytes);
                    if (algorithm == 11 && this.t()) {
                        BMB.B(tag, tagBytes, authTag);
                    } else {
                        authTag.B(tag);
                    }
                    // clear out these bytes since they're the AuthTag
                    if (!includeAuthTag) { // excludeAuthTag
                        byte[] trimmed = new byte[result.Length - tagBytes];
                        Bhu.k(result, 0, trimmed, 0, result.Length - tagBytes);
                        result = trimmed;
                    }
                }
                outputBuffer.o(result);
                // Ending the operation returns streamState to 0, so the next call starts a new
                // operation with InitCipher.
                this.ResetState();
            }
            return outputBuffer.Or();
        }
        // Initiates encryption/decryption of a file
        private void ProcessStream(bool encrypt) {
            // Reads 262144 bytes (256 KiB) at a time. Each chunk passes through Process with final
            // false and its output is written immediately, and progress is reported after each
            // read.
            byte[] buffer = new byte[262144];
            byte[] converted;
            int read = 0;
            this.OpenStreams();
            try {
                do {
                    read = inputStream.TJ(buffer);
                    if (read > 0) {
                        // With EncryptedDataEncoding set, encryption encodes each chunk's
                        // ciphertext with Wv, and decryption decodes each chunk it reads with WO
                        // before processing.
                        if (this.HasEncoding()) {
                            if (encrypt) {
                                byte[] processed = Process(encrypt, buffer, read, false);
                                converted = BMB.Wv(encryptedDataEncoding, processed, 0, processed.Length);
                                outputStream.WQ(converted, 0, converted.Length);
                            } else {
                                converted = BMB.WO(encryptedDataEncoding, buffer, 0, read);
                                outputStream.vK(Process(encrypt, converted, converted.Length, false));
                            }
                        } else {
                            outputStream.vK(Process(encrypt, buffer, read, false));
                        }
                    }
                    nd(read);
                } while (read > 0);

                // A decryption that never reached state 3 had no input, or not even a full leading
                // IV, and fails with error 112. rc4 is exempt.
                if (read <= 0 && (!encrypt && streamState != 3 && algorithm != 6)) {
                    throw new ewr(112, "Input cannot be empty.");
                }
                // The final Process call with zero bytes flushes held-back data and produces or
                // checks the tag. Encryption output is encoded before writing.
                buffer = Process(encrypt, ewY.h, 0, true);
                if (this.HasEncoding() & encrypt) {
                    converted = BMB.Wv(encryptedDataEncoding, buffer, 0, buffer.Length);
                } else {
                    converted = buffer;
                }
                outputStream.WQ(converted, 0, converted.Length);
            } catch (System.IO.IOException ex) {
                throw new ewr(104, "An I/O exception has occurred: " + ewr.n(ex));
            } finally {
                // Streams are closed in every case, including failures, but only those OpenStreams
                // marked as owned.
                this.CloseStreams();
            }
        }
        
        // Resets the streaming state so the object can be reused for further
        // encryptions/decryptions with differing options.
        private void ResetState() {
            // Leaves buffers and keys intact; it only makes the next Process call start a new
            // operation.
            streamState = 0;
        }

        // Returns a value corresponding to .NET's PaddingMode enumeration values
        // based upon the value of PadMode.
        private int ToPaddingMode(int value) {
            // Maps to System.Security.Cryptography.PaddingMode: 0 to PKCS7 (2), 1 to Zeros (3), 2
            // to None (1), 3 to ANSIX923 (4) and 4 to ISO10126 (5). Other values give -1, which
            // InitCipher rejects.
            this.ResetState();
            int result = -1;
            if (value == 0) {
                result = 2;
            } else if (value == 1) {
                result = 3;
            } else if (value == 2) {
                result = 1;
            } else if (value == 3) {
                result = 4;
            } else if (value == 4) {
                result = 5;
            }
            return result;
        }

        /* Returns a value corresponding to .NET's CipherMode enumeration values
         * based upon the value of CipherMode. */
        private int ToCipherMode(int value) {
            // Maps to CipherMode: 0 to CBC (1), 1 to ECB (2), 2 and 5 to OFB (3), 3 and 7 to CFB
            // (4), and 4 to CTS (5). Mode 6 gives 0, mode 8 gives 6 and mode 9 gives 7; these are
            // not named CipherMode members but are cast and passed to xwd.R as they are. Unknown
            // values throw error 101 here.
            this.ResetState();
            int result = 0;
            switch (value) {
            case 0:
                result = 1;
                break;
            case 1:
                result = 2;
                break;
            case 2:
            case 5:
                result = 3;
                break;
            case 3:
            case 7:
                result = 4;
                break;
            case 4:
                result = 5;
                break;
            case 6:
                break;
            case 8:
                result = 6;
                break;
            case 9:
                result = 7;
                break;
            default:
                throw new ewr(101, "Invalid CipherMode.");
            }
            return result;
        }
        // Validates the KeyPasswordAlgorithm used to derive the key
        private void CheckKeyPasswordAlgorithm() {
            // A copy transformed by C is tested. It accepts names starting with "hmac" that
            // mention ripemd160, sha1, md5, sha224, sha256, sha384 or sha512, or names matching
            // sha1, md5 or md2 through aW. Anything else, such as sha256 alone, throws error 101.
            edM name = new edM();
            name.E(keyPasswordAlgorithm.j());
            name.C();

            if (name.ak("hmac") == 0 && (name.ak("ripemd160") >= 0 || name.ak("sha1") >= 0 || name.ak("md5") >= 0 || name.ak("sha224") >= 0 || name.ak("sha256") >= 0 || name.ak("sha384") >= 0 || name.ak("sha512") >= 0)) {

            } else {
                if (name.aW("sha1") || name.aW("md5") || name.aW("md2")) {
                    return;
                }
                throw new ewr(101, "Invalid KeyPasswordAlgorithm.");
            }
        }
        
        /* Gets the proper iv size */
        internal int nf(int blockBits) {
            // IV size in bytes: 12 for AES-GCM, IVLength for chacha20, and 8 or 24 for salsa20
            // variants 0 and 1. Otherwise it is the block size in bytes, so 128 bits gives 16;
            // other salsa20 variants also fall through to this rule.
            if (IsGcm()) {
                return 12;
            } else if (algorithm == 11) {
                return ivLength;
            } else if (algorithm == 12) {
                if (salsa20Algorithm == 0) {
                    return 8;
                } else if (salsa20Algorithm == 1) {
                    return 24;
                }
            }
            return blockBits / 8;
        }

        // Determines if the component is in Aes Gcm Mode
        private bool IsGcm() {
            // GCM and XTS are recognised only for aes (id 0). The same mode numbers on other
            // algorithms are not treated as GCM or XTS here.
            return this.cipherMode == 6 && algorithm == 0;
        }

        // Determines if the component is in Aes Xts Mode
        private bool IsXts() {
            return this.cipherMode == 9 && algorithm == 0;
        }

        /// <summary>
        /// A nonempty result marks AEAD operation throughout the class. chacha20 counts as AEAD
        /// only when ChaChaAEAD is on.
        /// </summary>
        private string AeadName() {
            if (IsGcm()) {
                return "aes-gcm";
            } else if (algorithm == 11 && chachaAead) {
                return "chacha20-poly1305";
            }
            return "";
        }

        private bool HasEncoding() {
            return encryptedDataEncoding != 0;
        }
        
        /// <summary>
        /// rc4, chacha20 and salsa20 process data without holding back a block, and TO does not
        /// handle BlockSize for them.
        /// </summary>
        private bool IsStreamCipher() {
            return algorithm == 6 || algorithm == 11 || algorithm == 12;
        }
        
        private int DefaultBlockSize() {
            return eJf.RL(algorithmName);
        }

        internal void BU() {
            // Applies only when ewY.vdr is on. Only aes and 3des are allowed, and CTS mode (4) is
            // refused. With a KeyPassword, the algorithm must be SHA1 or HMAC with SHA1, SHA256,
            // SHA384 or SHA512, compared through aT. Any violation throws error 501.
            if (!ewY.vdr) return;
            if (algorithm != 0 && algorithm != 8) {
                BMB.X(algorithmName);
            }
            if (cipherMode == 4) {
                throw new ewr(501, "CTS mode is not supported in FIPS compliant mode.");
            }
            if (keyPassword.n() > 0) {
                if (!keyPasswordAlgorithm.aT("HMAC-SHA1") && !keyPasswordAlgorithm.aT("HMAC-SHA256") && 
                    !keyPasswordAlgorithm.aT("HMAC-SHA384") && !keyPasswordAlgorithm.aT("HMAC-SHA512") && !keyPasswordAlgorithm.aT("SHA1")) {
                    edM message = new edM();
                    message.B("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[]{keyPasswordAlgorithm.j()});
                    message.M("SHA1, ");
                    message.M("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
                    throw new ewr(501, message.j());
                }
            }
        }

        public virtual void nd(long count) {
            // Adds the bytes read to processedLength and reports them with a percentage;
            // non-positive counts are ignored. For example, 131072 of 524288 bytes gives 25. An
            // unknown or zero total gives -1, and an overshoot is clamped at 100.
            if (!(count > 0L))
                return;
            processedLength += count;
            int percent = -1;
            if (totalLength > 0L) {
                // The multiplication is done in long before dividing, so large sizes keep their
                // precision.
                percent = (int)(processedLength * 100L / totalLength);
                if (percent > 100) {
                    percent = 100;
                }
            }
            this.L(processedLength, percent);
        }
        
        public override void FireError(int p, string ab) {
            // Error events go to the owner's W. With no owner they are dropped.
            if (owner != null) {
                owner.W(p, ab);
            }
        }

        public virtual void L(long bytesProcessed, int percentProcessed) {
            // Progress goes to the owner's E. Subclasses may override this to send it elsewhere.
            if (owner != null) {
                owner.E(bytesProcessed, percentProcessed);
            }
        }
    }
}
