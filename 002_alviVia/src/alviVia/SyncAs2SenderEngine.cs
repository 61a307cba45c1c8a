/*
 * Builds outgoing AS2 messages, posts them over HTTP and checks the MDN receipt that comes back in
 * the reply or is supplied later. A send starts at Wk. It either runs CreateRequest and
 * SendRequest directly or, when an Etag directory is set, goes through Wg, which stores the built
 * request on disk so a later call can resend it from a byte offset. CreateRequest gathers the
 * payload (a file, bytes, a multipart body or a certificate-exchange message) and builds the
 * header block in RB. It then hands the stream to the eoa helper r for signing, encryption and
 * compression, and r later supplies the MIC kept in ybh. SendRequest wraps the HTTP reply in a Bgo
 * and VerifyMdn checks its signature, disposition, MIC and original message id; NB does the same
 * for an MDN loaded through bS or the MDNFile option. Fields such as ybh, micAlgorithm, m, ybl,
 * ybm and cemMode carry state from one step to the next, and the InSitu fields (ycv, ycw) add
 * per-test status files.
 */
namespace alviVia {
    using System;
    using System.Text;
    using System.Globalization;
    using System.IO;
    using System.Xml.XPath;
    using nsoftware.IPWorksEDI;

    /// <summary>
    /// One instance holds a sender's settings together with the state of its latest send. Much of
    /// that state (ybh, RB, ybn, tempFile) is cleared or overwritten by the next send, so calls on
    /// one instance run one after another. Events go to the BLK owner passed to the constructor.
    /// </summary>
    internal class SyncAs2SenderEngine : etf, Bdo, eau, eaf {
        /// <summary>
        /// The only values w() accepts. CreateRequest compresses only when ybv equals
        /// DeflateCompression.
        /// </summary>
        private const int NoCompression = 0;
        private const int DeflateCompression = 1;

        /// <summary>
        /// Codes stored in micAlgorithm, the hash behind ybh. Uj, ax, SetMicAlgorithm and
        /// CheckDisposition each translate between these codes and text names such as "sha-256".
        /// UNSET_HASHING means no name is known.
        /// </summary>
        private const int UNSET_HASHING = 0;
        private const int SHA1_HASHING = 1;
        private const int MD5_HASHING = 2;
        private const int SHA224_HASHING = 3;
        private const int SHA256_HASHING = 4;
        private const int SHA384_HASHING = 5;
        private const int SHA512_HASHING = 6;

        private const int THROW_NO_PRIVATEKEY = 10223;

        /// <summary>
        /// Event target. It stays null when the constructor's first argument is not a BLK, and then
        /// the forwarding overrides below drop their events.
        /// </summary>
        private BLK owner;
        /// <summary>
        /// MIC of the outgoing content. CreateRequest clears it, it is filled from r.Y() after a
        /// send or file write, Uj can load it from stored text, and CheckDisposition compares it
        /// with the MDN's Received-Content-MIC.
        /// </summary>
        protected internal byte[] ybh = null;

        public BdK b = new BdK();
        private BdJ cemInfo = new BdJ();

        /// <summary>
        /// Raw profile text set through OF. ApplyProfiles needs both to be non-empty.
        /// </summary>
        private string localProfile = "";
        private string partnerProfile = "";
        protected internal bool s = true;
        /// <summary>
        /// G is AS2From, ybj is AS2To and ybk is the AS2 version. bS overwrites G and ybj with the
        /// swapped AS2 addresses of an incoming MDN.
        /// </summary>
        public string G = "";
        public string ybj = "";
        public string ybk = "1.2";
        /// <summary>
        /// Address for the MDN request. While it is empty, NS sends no MDN options or delivery URL,
        /// and VerifyMdn does not expect a receipt on the synchronous path.
        /// </summary>
        public string ybl = "";
        /// <summary>
        /// The default asks for a signed receipt with a sha-256 or sha1 MIC. E picks "sha-256" from
        /// this text because that name appears first.
        /// </summary>
        public string m = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, " +
            "sha-256, sha1";

        /// <summary>
        /// A non-empty ybm makes the MDN request asynchronous: CreateRequest logs it that way, and
        /// VerifyMdn then stops requiring a receipt in the HTTP reply.
        /// </summary>
        public string ybm = "";
        public string u = "";
        /// <summary>
        /// ybn is the MDN under check. ap falls back to the empty o while ybn is null.
        /// </summary>
        protected internal Bgo ybn = null;
        protected internal Bgo o = new Bgo();
        /// <summary>
        /// The default "all" makes US report every log category as enabled.
        /// </summary>
        private string logOptions = ybo;
        private bool logHeadersSeparately = false;
        public string ybs = "";
        protected internal Bdq ybt = null;
        /// <summary>
        /// AsyncMDNInfoDir. UC appends the Bhq.hU() suffix to it, and NB looks for stored
        /// verification data under it.
        /// </summary>
        public string N = "";
        /// <summary>
        /// Etag directory. A non-empty value sends Wk through the restartable Wg path instead of a
        /// direct post.
        /// </summary>
        public string ybu = "";
        public int ybv = 0;
        private Bha attachments = new Bha();
        /// <summary>
        /// ybx and rolloverReceiptSignerCert are the two receipt signer slots.
        /// receiptSignerCertType 1 points aS and UF at the rollover slot. VerifyMdn offers both
        /// slots to the verifier.
        /// </summary>
        public etP ybx = null;
        private etP rolloverReceiptSignerCert = null;
        private int receiptSignerCertType = 0;
        /// <summary>
        /// Id of the previous send. CreateRequest renews ycb when it still equals this value, so
        /// two sends in a row never share an id.
        /// </summary>
        private string lastMessageId = "";
        /// <summary>
        /// Message id in the form used for file names: hashed by Sr when hashLogNames is on, or
        /// encoded by BwP.n in II.
        /// </summary>
        public string yca = "";
        public string ycb = "";
        private bool hashLogNames = false;
        private bool quoteEncodedMessageId = true;
        /// <summary>
        /// True only after UL stored a caller-given id verbatim. Every generated or renewed id
        /// resets it to false.
        /// </summary>
        protected internal bool W = false;
        private bool binarySignature = false;

        /// <summary>
        /// Parallel lists of custom headers. D keeps them aligned, so an index from SI is valid in
        /// both.
        /// </summary>
        private Bha headerNames = new Bha();
        private Bha headerValues = new Bha();
        public string yce = "";

        /// <summary>
        /// Running debug text returned by the DebugInfo option. Sends, verifications and InSitu
        /// steps append to it.
        /// </summary>
        protected internal string ycf = "";
        /// <summary>
        /// Header names written by NS. An empty RY suppresses the AS2 identity headers and the
        /// AS2To check in CreateRequest. An empty zFd skips the AS2From check.
        /// </summary>
        protected internal string zFd = "AS2-From";
        protected internal string RY = "AS2-To";
        protected internal string RR = "AS2-Version";
        protected internal string RG = "EDIINT-Features";
        /// <summary>
        /// Value sent in the EDIINT-Features header.
        /// </summary>
        protected internal string RX = "CEM, multiple-attachments, AS2-Reliability";
        /// <summary>
        /// ApplyB64Encoding. It makes MIME parts base64 (2) instead of binary (4) and changes the
        /// unsigned path of CreateRequest.
        /// </summary>
        protected internal bool K = false;
        /// <summary>
        /// Sixteen slots, exactly the number fU assigns.
        /// </summary>
        private string[] reservedHeaders = new string[16];

        /// <summary>
        /// Outgoing header block. NS builds it, CreateRequest appends the content headers, and
        /// SendRequest, WriteRequestToFile and Wg pass it to Gu.
        /// </summary>
        protected internal string RB = "";
        private string etagId = "";
        private bool acceptAnySignerCert = false;
        private int sslAcceptServerCertType = 0;
        private exY mimeBuilder = null;
        protected internal eoa r = null;
        private string encodeTempDir = "";
        /// <summary>
        /// Temp file left by BufferStream when EncodeToTempDir is set. SendRequest and
        /// WriteRequestToFile delete it in their finally blocks.
        /// </summary>
        private Bhq tempFile = null;
        private bool sendContentTransferEncoding = true;
        /// <summary>
        /// Byte count of the last buffered stream. WriteRequestToFile uses it for Content-Length.
        /// </summary>
        private long encodedLength = 0;
        private bool includeHeaders = true;
        private string messageHeaders = "";
        /// <summary>
        /// 0 sends the normal payload, 1 builds a certificate-exchange request and 2 builds a
        /// certificate-exchange response. SS, SC and PostToFile each reset it to 0 in a finally
        /// block.
        /// </summary>
        private int cemMode = 0;
        private string customData = "";
        private bool allowMdnWarnings = false;
        private bool useQuotesInHeaders = true;
        private bool normalizeMic = false;
        private bool acceptAnyHashAlgorithm = false;
        private string requiredSignatureAlgorithms = "";
        private string rsaHashAlgorithm = "sha256";
        private string mgf1HashAlgorithm = "";
        private string oaepParams = "";
        /// <summary>
        /// Receipt verifier created by VerifyMdn. UF refreshes its certificate list when it already
        /// exists.
        /// </summary>
        private eor receiptVerifier = null;
        private Bhg responseSource = Bhg.S();
        /// <summary>
        /// Hash code behind ybh, one of the *_HASHING constants.
        /// </summary>
        private int micAlgorithm = 0;
        /// <summary>
        /// Capture buffers filled by Qf (ycu) and Qv (d). X writes them out as InSitu status data.
        /// </summary>
        protected internal edB ycu = null;
        protected internal edB d = null;

        /// <summary>
        /// InSitu settings set through TO: Rl is InSitu-MyId, RjFd is Data-Dir, RS is Request-Dir,
        /// RTFd is Log-Dir, RoFd is Status-Dir, RNFd is Archive-Dir and Rk is Payload-Dir.
        /// </summary>
        protected internal string Rl = "";
        protected internal string RjFd = "";
        protected internal string RS = "";
        protected internal string RTFd = "";
        protected internal string RoFd = "";
        protected internal string RNFd = "";
        protected internal string Rk = "";
        /// <summary>
        /// ycv is the InSitu test that matches the current partners, and ycw is the settings object
        /// used to find it and to move its files.
        /// </summary>
        protected BhJ ycv = null;
        protected Bhe ycw = null;
        /// <summary>
        /// True only while VerifyMdn runs for an asynchronous verification. X uses it to pick which
        /// MDN bytes to write.
        /// </summary>
        private bool verifyingIntegrity = false;

        /// <summary>
        /// Log category keywords tested by US. Each also appears in the matching log entry
        /// extensions.
        /// </summary>
        internal protected static string ybo = "all";
        internal protected static string H = "status";
        internal protected static string I = "errors";
        internal protected static string ybp = "request";
        internal protected static string l = "payload";
        internal protected static string ybq = "mdn";
        internal protected static string ybr = "etag";

        /// <summary>
        /// The fields are initialized before this body runs, so fU copies the final header-name
        /// values. NewMessageId gives every new instance a random id before the first send.
        /// </summary>
        public SyncAs2SenderEngine(object ab, object am) : base(ab, am) {
            if (ab is BLK) {
                owner = (BLK)ab;
            }

            ybt = new Bdq(this);
            mimeBuilder = new exY(null, am);
            this.r = new eoa(am);
            this.NewMessageId();
            fU();
            GI("1.1");
            GB("IPWorks EDI AS2Sender Component - www.nsoftware.com");
            OA(262144);
            // Default log file name template, the same value the LogFilename option sets through
            // OY.
            ybt.X("%Timestamp%-sent");
        }

        /// <summary>
        /// Fills reservedHeaders with the names NS writes itself or ApplyStandardHeaders moves. RY,
        /// zFd, RR and RG are copied by value, so later changes to them reach the array only if fU
        /// runs again.
        /// </summary>
        internal protected virtual void fU() {
            int i = 0;
            
            reservedHeaders[i++] = "Accept";
            reservedHeaders[i++] = "From";
            reservedHeaders[i++] = "Referer";
            reservedHeaders[i++] = "Pragma";
            reservedHeaders[i++] = "Date";
            reservedHeaders[i++] = RY;
            reservedHeaders[i++] = zFd;
            reservedHeaders[i++] = RR;
            reservedHeaders[i++] = RG;
            reservedHeaders[i++] = "Subject";
            reservedHeaders[i++] = "Message-Id";
            reservedHeaders[i++] = "Disposition-Notification-To";
            reservedHeaders[i++] = "Disposition-Notification-Options";
            reservedHeaders[i++] = "Receipt-Delivery-Option";
            reservedHeaders[i++] = "Host";
            reservedHeaders[i++] = "Content-Length";
        }

        // Resets the Component to its initial state.
        public override void vm() {
            // Restores the message-level settings and buffers to their defaults and draws a fresh
            // message id. Fields not touched here, such as logOptions, hashLogNames,
            // allowMdnWarnings, the receipt signer certs and the InSitu directories, keep their
            // values.
            base.S();
            ycv = null;
            ybh = null;
            b = new BdK();
            G = "";
            ybj = "";
            ybk = "1.2";
            ybl = "";
            m = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
            ybm = "";
            ybv = 0;
            ybn = null;
            lastMessageId = "";
            ybs = "";
            ycb = "";
            W = false;
            yce = "";
            etagId = "";
            encodeTempDir = "";
            RN(null);
            localProfile = "";
            partnerProfile = "";
            headerNames = new Bha();
            headerValues = new Bha();
            mimeBuilder.L();
            sendContentTransferEncoding = false;
            this.includeHeaders = true;
            messageHeaders = "";
            this.NewMessageId();
            ybt.X("%Timestamp%-sent");
            this.r.j();
            receiptVerifier = null;
        }

        // Specifies the source of the message.
        public string M() {
            return G;
        }

        public void S(string value) {
            G = value;
        }

        // Identifies the AS2 recipient to whom the message should be sent.
        public string a() {
            return ybj;
        }

        public void C(string value) {
            ybj = value;
        }

        // Specifes the AS2 version being used.
        public string S() {
            return ybk;
        }

        public void Y(string value) {
            ybk = value;
        }

        // Determines whether the file is compressed (and to what algorithm) before sending.
        public int k() {
            return this.ybv;
        }

        /// <summary>
        /// A value other than 0 or 1 throws 511 and leaves the previous setting in place.
        /// </summary>
        public void w(int value) {
            if (value != DeflateCompression && value != NoCompression) {
                throw new ewr(511, "Unsupported compression format.");
            }
            else {
                this.ybv = value;
            }
        }

        // File to send as message content.
        public BdK g() {
            return b;
        }

        public void M(BdK value) {
            b = value;
        }

        // Encryption algorithm to use on the outgoing message.
        public string q() {
            return r.H();
        }

        public void L(string value) {
            r.V(value);
        }

        // Allows for logging of the transferred data and other session information.
        public string E() {
            return ybt.Y();
        }

        // File to log to.
        public string B() {
            return ybt.R();
        }

        public void j(string value) {
            ybt.o(value);
        }

        // Configures the logger.
        public string aM() {
            return logOptions;
        }

        public void F(string value) {
            this.logOptions = value;
        }

        /// <summary>
        /// True when logOptions contains "all" or the given keyword as an ordinal substring. For
        /// logOptions "status,errors", US(H) and US(I) are true and US(ybq) is false. TO lowercases
        /// LogOptions, so the lowercase keywords match.
        /// </summary>
        internal protected bool US(string option) {
            return (logOptions.IndexOf(ybo, System.StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option, System.StringComparison.Ordinal) == -1));
        }

        // Directory in which to save asynchronous MDN requests.
        public string aa() {
            return N;
        }

        /// <summary>
        /// An empty value clears N without touching the file system. Otherwise the path gets the
        /// Bhq.hU() suffix when it lacks it, hT runs when pp() is false, and any exception is
        /// rethrown as ewr 614.
        /// </summary>
        public void UC(string value) {
            N = "";
            if (value.Equals("")) {
                return;
            }

            try {
                N = new Bhq(value).hI();
                if (!N.EndsWith(Bhq.hU().ToString(), System.StringComparison.Ordinal)) {
                    N += Bhq.hU().ToString();
                }

                if (!new Bhq(N).pp()) {
                    new Bhq(N).hT();
                }
            }
            catch (System.Exception e) {
                throw new ewr(614, ewr.n(e));
            }
        }

        // URL to send asynchronous MDNs to.
        public string aN() {
            return ybm;
        }

        public void UY(string value) {
            ybm = value;
        }

        // Specifies what type of Message Disposition Notification (MDN) to request.
        public string aW() {
            return m;
        }

        /// <summary>
        /// Expands shorthand names (sha1 or sha-1, md5, sha-256, sha-384, sha-512, sha-224, any
        /// case) into a full option string that asks for a signed receipt with that single MIC
        /// algorithm. For example "SHA-384" becomes the text ending "micalg=optional, sha-384". Any
        /// other text is stored as given, including an empty string and "sha256" without the
        /// hyphen.
        /// </summary>
        public void Uw(string value) {
            if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || value.ToLower
                (System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1")) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
            }
            else if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5")) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
            }
            else if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256")) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
            }
            else if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384")) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
            }
            else if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512")) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
            }
            else if (value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224")) {
                value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
            }

            m = value;
        }

        // Email address to receive MDNs, which specifies that an MDN was requested.
        public string aT() {
            return ybl;
        }

        public void UM(string value) {
            ybl = value;
        }

        public virtual string fr() {
            return ycb;
        }

        public void UL(string value) {
            W = false;
            if (value.Equals("")) {
                RenewMessageId();
            }
            else if (value.StartsWith("@", System.StringComparison.Ordinal)) {
                value = ewa.UM(value, 1);

                char[] oldChars = new char[] {
                    '"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n'
                };
                for (int i = 0; i < oldChars.Length; i++) {
                    value = value.Replace(oldChars[i], '_');
                }

                ycb = "x@" + value;
                RenewMessageId();
            }
            else {
                ycb = value;
                W = true;
            }
        }

        /// <summary>
        /// Every CRLF-separated line must end in ", " plus a lowercase algorithm name. The text
        /// before that suffix becomes ybh and the name sets micAlgorithm, so with several lines the
        /// last one wins. "abc=, sha-256" gives SHA256_HASHING; an unknown or missing name throws
        /// 524. Empty input clears ybh but leaves micAlgorithm as it was.
        /// </summary>
        public void Uj(string value) {
            if (value.Equals("")) {
                ybh = null;
            }
            else {
                Bhz sl = new Bhz(value, "\r\n");
                while (sl.i()) {
                    string hashAlg = sl.E();
                    if (hashAlg.EndsWith(", sha1", System.StringComparison.Ordinal)) {
                        micAlgorithm = SHA1_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha1", System.StringComparison.Ordinal)));
                    }
                    else if (hashAlg.EndsWith(", sha-1", System.StringComparison.Ordinal)) {
                        micAlgorithm = SHA1_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-1", System.StringComparison.Ordinal)));
                    }
                    else if (hashAlg.EndsWith(", md5", System.StringComparison.Ordinal)) {
                        micAlgorithm = MD5_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", md5", System.StringComparison.Ordinal)));
                    }
                    else if (hashAlg.EndsWith(", sha-256", System.StringComparison.Ordinal)) {
                        micAlgorithm = SHA256_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-256", System.StringComparison.Ordinal)));
                    }
                    else if (hashAlg.EndsWith(", sha-384", System.StringComparison.Ordinal)) {
                        micAlgorithm = SHA384_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-384", System.StringComparison.Ordinal)));
                    }
                    else if (hashAlg.EndsWith(", sha-512", System.StringComparison.Ordinal)) {
                        micAlgorithm = SHA512_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-512", System.StringComparison.Ordinal)));
                    }
                    else if (hashAlg.EndsWith(", sha-224", System.StringComparison.Ordinal)) {
                        micAlgorithm = SHA224_HASHING;
                        ybh = ewa.By(ewa.Bl(hashAlg, 0, hashAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-224", System.StringComparison.Ordinal)));
                    }
                    else {
                        string to = "Unrecognized or absent hashing algorithm name in MIC value " + hashAlg;
                        throw new ewr(524, to);
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of Uj: returns the ewa.Br form of ybh followed by ", &lt;name&gt;\r\n", or ""
        /// while ybh is null. With UNSET_HASHING the name and line end are left off.
        /// </summary>
        public string ax() {
            string returnStr = "";
            if (ybh != null) {
                returnStr += ewa.Br(ybh);

                if (micAlgorithm == MD5_HASHING) {
                    returnStr += ", md5\r\n";
                }
                else if (micAlgorithm == SHA1_HASHING) {
                    returnStr += ", sha1\r\n";
                }
                else if (micAlgorithm == SHA256_HASHING) {
                    returnStr += ", sha-256\r\n";
                }
                else if (micAlgorithm == SHA384_HASHING) {
                    returnStr += ", sha-384\r\n";
                }
                else if (micAlgorithm == SHA512_HASHING) {
                    returnStr += ", sha-512\r\n";
                }
                else if (micAlgorithm == SHA224_HASHING) {
                    returnStr += ", sha-224\r\n";
                }
            }

            return returnStr;
        }

        // Certificate used to verify the signature on the receipt.
        public etP aS() {
            // ReceiptSignerCertType 1 redirects both this getter and UF to the rollover slot.
            if (receiptSignerCertType == 1) {
                return rolloverReceiptSignerCert;
            }
            else {
                return ybx;
            }
        }

        public void UF(etP value) {
            if (receiptSignerCertType == 1) {
                rolloverReceiptSignerCert = value;
            }
            else {
                ybx = value;
            }

            // A verifier left from an earlier VerifyMdn gets the same list VerifyMdn builds: the
            // configured receipt certs, or else the first encryption cert.
            if (receiptVerifier != null) {
                Bha certs = new Bha();

                if (ybx != null || rolloverReceiptSignerCert != null) {
                    if (ybx != null) certs.Add(ybx);
                    if (rolloverReceiptSignerCert != null) certs.Add(rolloverReceiptSignerCert);
                }
                else if (r.w().Count > 0) {
                    certs.Add(r.w()[0]);
                }

                receiptVerifier.uD(certs);
            }
        }

        public override void OJ(etP value) {
            // SSLAcceptServerCertType 1 keeps the certificate in vqm instead of passing it to
            // base.OJ. UW reads it back from the same place.
            if (sslAcceptServerCertType == 1) {
                vqm = value;
            }
            else {
                base.OJ(value);
            }
        }

        public override etP UW() {
            if (sslAcceptServerCertType == 1) {
                return vqm;
            }
            else {
                return base.UW();
            }
        }

        // Returns the received MDN.
        public Bgo ap() {
            if (ybn != null) {
                return ybn;
            }
            else {
                return o;
            }
        }

        /// <summary>
        /// The MDN's AS2-From becomes ybj and its AS2-To becomes G, because the receipt travels
        /// back from the partner. With InSitu-MyId set, the matching test is loaded. ycb takes the
        /// original id from ybn.k(), and yca gets its hash when hashLogNames is on.
        /// </summary>
        public void bS(Bgo value) {
            ybn = value;
            try {
                Bha headers = new Bha();
                eLh.n(headers, ybn.j());

                ybj = Sw(SyncSmimeEngine.M(headers, zFd));
                G = Sw(SyncSmimeEngine.M(headers, RY));
                if (Rl != null && Rl.Length > 0) {
                    LoadInSituTest();
                }

                ycb = ybn.k();

                if (hashLogNames) {
                    yca = Sr(ycb);
                }
            }
            catch (System.Exception ex) {
                // When parsing fails, the raw MDN headers and body are logged under the enabled
                // categories, and the log is opened first when ybt.S() and ybt.n() are both false.
                // The method then throws 611.
                if (!ybt.S() && !ybt.n()) {
                    ybt.L();
                }

                string errStr = "Could not parse incoming message as an MDN: " + ewr.n(ex);
                if (US(H)) {
                    ybt.n("." + "log", errStr);
                }

                if (US(I)) {
                    ybt.n("." + "err", errStr);
                }

                if (US(ybq)) {
                    ybt.i("." + "mdn", ewa.BU(ybn.j() + "\r\n"));
                    ybt.i("." + "mdn", ybn.w());
                }

                string to = "Message was not a valid Message Disposition Notification.";

                throw new ewr(611, to);
            }

            // An MDN that yields no original message id cannot be matched to a sent message, so it
            // is rejected with the same logging and error code.
            if (ycb == null || ycb.Equals("")) {
                string errStr = "Could not parse Message Id in MDN.";
                if (!ybt.S() && !ybt.n()) {
                    ybt.L();
                }

                if (US(H)) {
                    ybt.n(".log", errStr);
                }

                if (US(I)) {
                    ybt.n(".err", errStr);
                }

                if (US(ybq)) {
                    ybt.i(".mdn", ewa.BU(ybn.j() + "\r\n"));
                    ybt.i(".mdn", ybn.w());
                }

                string to = "Was not able to find a MessageId.";

                throw new ewr(611, to);
            }
        }

        // Certificates used to encrypt the outgoing message.
        public Bha ak() {
            return r.w();
        }

        // If a CMS signature is configured, this SignatureAlgorithm specifies the algorithm to be used.
        public string ar() {
            return ybs;
        }

        /// <summary>
        /// An unknown algorithm becomes error 601. A non-empty normalized name is also passed to
        /// Uw, so the MDN options then request a MIC in that same algorithm when Uw recognizes the
        /// name.
        /// </summary>
        public void bC(string value) {
            try {
                ybs = BLw.C(value);
            }
            catch (ewr) {
                throw new ewr(601, "Unsupported signature algorithm.");
            }

            if (ybs.Length > 0) {
                Uw(ybs);
            }
        }

        public etP aJ() {
            return r.t();
        }

        public etP ag() {
            return r.u();
        }

        public void bY(etP value) {
            // A non-null certificate whose Uv() is false is rejected with THROW_NO_PRIVATEKEY
            // before reaching r. Null passes through to r.g.
            if (value != null && !value.Uv()) {
                throw new ewr(THROW_NO_PRIVATEKEY, "SigningCert must have a private key.");
            }
            r.g(value);
        }

        public void bw(etP value) {
            if (value != null && !value.Uv()) {
                throw new ewr(THROW_NO_PRIVATEKEY, "RolloverSigningCert must have a private key.");
            }
            r.S(value);
        }

        public bool ad() {
            return acceptAnySignerCert;
        }

        public void bM(bool value) {
            acceptAnySignerCert = value;
        }

        // Whether to use RSA-PSS when signing.
        public bool aU() {
            return r.dj();
        }

        public void bL(bool value) {
            r.nM(value);
        }

        public bool aq() {
            return r.i();
        }

        public void bj(bool value) {
            r.C(value);
        }

        // The Subject header associated with the message.
        public string af() {
            return yce;
        }

        public void bF(string value) {
            yce = value;
        }

        public Bha ay() {
            return attachments;
        }

        public Bha aO() {
            return cemInfo.C();
        }

        public string aI() {
            return etagId;
        }

        public void OS(string value) {
            etagId = value;
        }

        public string al() {
            return ybu;
        }

        public void OC(string value) {
            ybu = value;
        }

        public string ac() {
            return ybt.u();
        }

        public void OY(string value) {
            ybt.X(value);
        }

        public void Ow(string value) {
            rsaHashAlgorithm = value;
        }

        public string aE() {
            return rsaHashAlgorithm;
        }

        public string av() {
            return mgf1HashAlgorithm;
        }

        public void OM(string value) {
            mgf1HashAlgorithm = value;
        }

        public void OL(string value) {
            oaepParams = value;
        }

        public string aB() {
            return oaepParams;
        }

        public void Oj(object value) {
            // Null leaves the previous response source in place. Wa reads this source when it
            // builds a test MDN.
            if (value != null) {
                responseSource = new Bhg(value);
            }
        }

        // Sets a trading partner profile.
        public void OF(string value) {
            // The profile is parsed once to read j(): "self" stores it as the local profile and
            // anything else as the partner profile. ApplyProfiles then acts only when both have
            // been set.
            BwP isso = new BwP(null, this);
            isso.hU(value);
            if (isso.j().Equals("self")) {
                localProfile = value;
            }
            else {
                partnerProfile = value;
            }

            ApplyProfiles();
        }

        /// <summary>
        /// Builds "&lt;random&gt;@&lt;random&gt;" from two ewa.q() values and marks the id as
        /// generated.
        /// </summary>
        private void NewMessageId() {
            string randString = ewa.q();
            string randString2 = ewa.q();

            ycb = randString + "@" + randString2;
            W = false;
        }

        /// <summary>
        /// Replaces the part before '@' with a new random string and keeps the rest. When that step
        /// throws, a completely new id is generated instead.
        /// </summary>
        private void RenewMessageId() {
            try {
                string randString = ewa.q();
                ycb = randString + ewa.UM(ycb, ycb.IndexOf('@'));
                W = false;
            }
            catch (System.Exception) {
                NewMessageId();
            }
        }

        /// <summary>
        /// Passes the event to the owner. This and the other forwarding overrides below do nothing
        /// when the constructor received no BLK.
        /// </summary>
        public override void QO(int httpVersion, string statusLine) {
            if (owner != null) {
                owner.FireConnected(httpVersion, statusLine);
            }
        }

        public override void QU(int httpVersion, string statusLine) {
            if (owner != null) {
                owner.FireDisconnected(httpVersion, statusLine);
            }
        }

        public override void FireError(int errorCode, string description) {
            if (owner != null) {
                owner.FireError(errorCode, description);
            }
        }

        public override void FireHeader(string field, string value) {
            if (owner != null) {
                owner.FireHeader(field, value);
            }
        }

        public override void FireStartTransfer(int direction) {
            if (owner != null) {
                owner.FireStartTransfer(direction);
            }
        }

        public override void FireEndTransfer(int direction) {
            if (owner != null) {
                owner.FireEndTransfer(direction);
            }
        }

        public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
            if (owner != null) {
                owner.FireTransfer(direction, bytesTransferred, percentDone, text);
            }
        }

        public virtual void Iy(string logType, byte[] data) {
            if (owner != null) owner.FireLog(logType, data);
        }

        public override void FireSSLStatus(string eStr) {
            base.FireSSLStatus(eStr);

            // The status text is written to the .log entry only when A equals ewz.M() and status
            // logging is on. It is cut at the index of "Negotiated SSL parameters".
            if (A != null && ewz.M() == A) {
                if (US(H) && eStr.Contains("Negotiated SSL parameters")) {
                    int ssl_result = eStr.IndexOf("Negotiated SSL parameters", System.StringComparison.Ordinal);
                    eStr = ewa.UM(eStr, ssl_result);
                    ybt.n("." + "log", "\r\n" + eStr + "\r\n");
                }
            }
        }

        public void bs(string signerSubject, string chainSubject, bool matchfound, bool acceptfound, bool trusted) {
            return;
        }

        public void WQ(string signerIssuer, string signerSubject, string signerSerialNumber, string signerThumbprint) {
            return;
        }

        public void WK(string signerIssuer, string signerSubject, string signerSerialNumber, byte[] signerCertEncoded) {
            if (owner != null) {
                owner.FireSignerCertInfo(signerIssuer, signerSubject, signerSerialNumber, signerCertEncoded);
            }
        }

        /// <summary>
        /// Copies every body chunk into d before the base sees it, and after the last chunk also
        /// appends yE(). d exists only once SendRequest has created it for the current send.
        /// </summary>
        public override void Qv(byte[] data, bool last) {
            if (d != null) {
                d.Tp(data);
                if (last) {
                    d.Tp(yE());
                }
            }

            base.Qv(data, last);
        }

        /// <summary>
        /// Copies the headers into ycu, which SendRequest creates only while an InSitu test (ycv)
        /// is active.
        /// </summary>
        public override void Qf(int code, byte[] messageHeaders) {
            if (ycu != null) {
                ycu.Tp(messageHeaders);
            }

            base.Qf(code, messageHeaders);
        }

        /// <summary>
        /// Index of the first custom header whose name matches s through ewa.UT, or -1 when none
        /// matches.
        /// </summary>
        public int SI(string s) {
            for (int i = 0; i < headerNames.Count; i++) {
                if (ewa.UT(s, ((string)headerNames[i]))) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Appending the separator keeps a sibling such as "/data/mdn2" from passing as inside
        /// "/data/mdn". A name like "../x" resolves to "/data/x", which does not start with
        /// "/data/mdn/", so the result is false.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string fileName) {
            string basePath = Path.GetFullPath(baseDir);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), System.StringComparison.Ordinal)) {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            return fullPath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// NS uses this to skip custom headers it writes elsewhere. A custom "Date" header, for
        /// example, is used only in NS's Date line and is not repeated.
        /// </summary>
        private bool IsReservedHeader(string s) {
            for (int i = 0; i < reservedHeaders.Length; i++) {
                if (ewa.UT(s, reservedHeaders[i])) {
                    return true;
                }
            }

            return false;
        }

        private void ApplyProfiles() {
            BwP x12Url = new BwP(null, this);
            BwP httpUrl = new BwP(null, this);

            // x12Url is read from the local profile and httpUrl from the partner profile. Each
            // step below applies immediately, so a later 618 error leaves the earlier steps in
            // effect.
            if (localProfile.Equals("") || partnerProfile.Equals("")) {
                // May not be an error if we are sending the receipt
                return;
            }

            x12Url.hU(localProfile);
            httpUrl.hU(partnerProfile);

            // Non-null names become AS2From through S (local) and AS2To through C (partner).
            if (x12Url.Bm() != null) this.S(x12Url.Bm());
            if (httpUrl.Bm() != null) this.C(httpUrl.Bm());

            // The local BK() value is applied through Op only when BF() is also non-null;
            // otherwise the method throws 618.
            if (x12Url.BK() != null) {
                if (x12Url.BF() == null) {
                    string errStr = "SSL cert specified, but SSL cert password omitted.";
                    throw new ewr(618, errStr);
                }

                Op(x12Url.BK());
            }

            // For a partner BA() value, a "Sent" folder below it is created when missing. When
            // that folder then exists and hl() is true, it is set through j as the log target.
            // Exceptions here are ignored, so the remaining profile settings still apply.
            if (httpUrl.BA() != null) {
                try {
                    Bhq lf = new Bhq(httpUrl.BA(), "Sent");

                    if (!lf.pp()) {
                        lf.hT();
                    }

                    if (lf.pp() && lf.hl()) {
                        j(lf.hI());
                    }
                }
                catch (System.Exception) {
                } //Do nothing if mkdir fails.
            }

            // A true BW() requests an MDN through UM, using the local Bj() address or a fixed
            // placeholder when that is empty.
            if (httpUrl.BW()) {
                if (x12Url.Bj() != null && !x12Url.Bj().Equals("")) {
                    UM(x12Url.Bj());
                }
                else {
                    UM("request-mdn@none.org");
                }
            }

            // With an MDN requested, a false Bg() makes the request asynchronous. That needs the
            // local BN() URL, which becomes ybm through UY, or the method throws 618.
            if (!ybl.Equals("")) {
                if (!httpUrl.Bq()) // clear mdn options & assume they are set by default
                {
                    m = "";
                }

                if (!httpUrl.Bg()) {
                    if (x12Url.BN() == null) {
                        string errStr = "Async MDN requested, but url for Async MDN not specified.";
                        throw new ewr(618, errStr);
                    }

                    UY(x12Url.BN());
                }
            }

            // A non-null partner Bd() replaces the whole encryption list returned by ak(). BI()
            // then sets the algorithm to "3DES", which needs that cert; otherwise the algorithm is
            // cleared, and CreateRequest then skips encryption because it needs both a cert and a
            // name.
            etP xferCert = httpUrl.Bd();
            if (xferCert != null) {
                r.w().Clear();
                r.w().Add(xferCert);
            }

            if (httpUrl.BI()) {
                if (xferCert == null) {
                    string errStr = "Encryption preferred, but partner's encryption cert not specified.";
                    throw new ewr(618, errStr);
                }

                L("3DES");
            }
            else {
                L("");
            }

            // For a true Bq(), the receipt signer cert comes from the partner's BP(), then from
            // its Bd(), or the method throws 618.
            if (httpUrl.Bq()) {
                etP mdnVerifyCert = httpUrl.BP();
                if (mdnVerifyCert != null) {
                    UF(mdnVerifyCert);
                }
                else if (xferCert != null) {
                    UF(xferCert);
                }
                else {
                    string errStr = "Requesting signed MDN, but partner's signing cert unknown.";
                    throw new ewr(618, errStr);
                }
            }

            // For a true Bt(), the signing cert comes from the local BP(), then from its Bd(),
            // through bY, which also demands a private key.
            if (httpUrl.Bt()) {
                etP sCert = x12Url.BP();
                etP xCert = x12Url.Bd();
                if (sCert != null) {
                    bY(sCert);
                }
                else if (xCert != null) {
                    bY(xCert);
                }
                else {
                    string errStr =
                        "Preference to sign outgoing data, but neither signing nor encryption cert(is also used for signing if a separate signing cert is not configured) is specified.";
                    throw new ewr(618, errStr);
                }
            }

            if (httpUrl.BK() != null) {
                OJ(httpUrl.BK());
            }

            // A true Bs() switches deflate on. A false value leaves the current compression
            // setting as it is.
            if (httpUrl.Bs()) {
                w(1);
            }

            if (httpUrl.Bc() != null) {
                Rj(httpUrl.Bc());
            }

            if (httpUrl.Bo() != null) {
                UC(httpUrl.Bo());
            }
        }

        // Some standard headers need to be taken out of the "AdditionalHeaders"
        //    section and placed in to the AS2 header section.
        //
        // Accept
        // Referer
        // From
        // Pragma
        private void ApplyStandardHeaders() {
            int i;

            // -------------
            if (!((i = SI("Accept")) == -1)) {
                GX((string)headerValues[i]);
            }

            // -------------
            if (!((i = SI("From")) == -1)) {
                OU((string)headerValues[i]);
            }


            // -------------
            if (!((i = SI("Referer")) == -1)) {
                Gm((string)headerValues[i]);
            }


            // -------------
            if (!((i = SI("Pragma")) == -1)) {
                Gw((string)headerValues[i]);
            }
        }

        // Outer HTTP headers, excluding the "Content-*".
        public string NS() {
            // Starts the header block that CreateRequest stores in RB. The AS2 addresses pass
            // through SN, so an id with a space or quote is sent quoted, and a custom Date header
            // replaces the generated one.
            string hdr = "";

            if (!RY.Equals("")) {
                hdr += SyncSmimeEngine.B(RY, SN(ybj));
                hdr += SyncSmimeEngine.B(zFd, SN(G));
                hdr += SyncSmimeEngine.B(RR, ybk);
                hdr += SyncSmimeEngine.B(RG, RX);

                int i = SI("Date");
                if (-1 == i) {
                    hdr += SyncSmimeEngine.B("Date", NE());
                }
                else {
                    hdr += SyncSmimeEngine.B("Date", (string)headerValues[i]);
                }

                string subHdr;

                subHdr = yce;

                hdr += SyncSmimeEngine.B("Subject", subHdr);
                // The id is sent in angle brackets. CheckDisposition strips them again from
                // Original-Message-ID before comparing with ycb.
                hdr += SyncSmimeEngine.B("Message-Id", "<" + ycb + ">");
            }

            // SyncSmimeEngine.B is called for Disposition-Notification-To whatever ybl holds. The
            // options and the delivery URL follow only when ybl is non-empty.
            hdr += SyncSmimeEngine.B("Disposition-Notification-To", ybl);

            if (!ybl.Equals("")) {
                hdr += SyncSmimeEngine.B("Disposition-Notification-Options", m);
                hdr += SyncSmimeEngine.B("Receipt-delivery-option", ybm);
            }

            // Custom headers keep the order in which D added them. Reserved names are skipped,
            // because the code above or ApplyStandardHeaders handles them.
            for (int i = 0; i < headerNames.Count; i++) {
                if (!IsReservedHeader((string)headerNames[i])) {
                    hdr += SyncSmimeEngine.B((string)headerNames[i], (string)headerValues[i]);
                }
            }

            return hdr;
        }

        // Set hash algorithm.
        private void SetSignatureAlgorithm() {
            // An unset ybs is derived from the MDN options, with "sha-256" as fallback. The
            // lowercase result is what SetMicAlgorithm's exact comparisons expect, so this must
            // run first.
            if (ybs.Equals("")) {
                ybs = E(m, "sha-256");
            }

            ybs = ybs.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        // Return the type of hash algorithm specified in the MDN options string.
        public static string E(string s, string def) {
            // Returns the hash name that appears earliest in s, or def. For the default options,
            // "sha-256" is found before "sha1", so the result is "sha-256". Null or empty s
            // returns def.
            if (s == null || !(s.Length > 0)) {
                return def;
            }
            else {
                s = s.ToLower(System.Globalization.CultureInfo.InvariantCulture);

                // "sha-1" is tried only when "sha1" is absent. The other names are tried with the
                // hyphen first and then without it.
                int sha1 = s.IndexOf("sha1", System.StringComparison.Ordinal);
                if (sha1 < 0) {
                    sha1 = s.IndexOf("sha-1", System.StringComparison.Ordinal);
                }

                int md5 = s.IndexOf("md5", System.StringComparison.Ordinal);
                int sha256 = s.IndexOf("sha-256", System.StringComparison.Ordinal);
                if (sha256 == -1) {
                    sha256 = s.IndexOf("sha256", System.StringComparison.Ordinal);
                }

                int sha384 = s.IndexOf("sha-384", System.StringComparison.Ordinal);
                if (sha384 == -1) {
                    sha384 = s.IndexOf("sha384", System.StringComparison.Ordinal);
                }

                int sha512 = s.IndexOf("sha-512", System.StringComparison.Ordinal);
                if (sha512 == -1) {
                    sha512 = s.IndexOf("sha512", System.StringComparison.Ordinal);
                }

                int sha224 = s.IndexOf("sha-224", System.StringComparison.Ordinal);
                if (sha224 == -1) {
                    sha224 = s.IndexOf("sha224", System.StringComparison.Ordinal);
                }

                // min starts at int.MaxValue when sha1 is absent. If no name is found, it stays
                // there, matches no index, and the final return gives def.
                int min = sha1;
                if (min == -1) {
                    min = int.MaxValue;
                }

                if (!(md5 == -1)) {
                    min = System.Math.Min(min, md5);
                }

                if (!(sha256 == -1)) {
                    min = System.Math.Min(min, sha256);
                }

                if (!(sha384 == -1)) {
                    min = System.Math.Min(min, sha384);
                }

                if (!(sha512 == -1)) {
                    min = System.Math.Min(min, sha512);
                }

                if (!(sha224 == -1)) {
                    min = System.Math.Min(min, sha224);
                }

                if (min == -1) {
                    return def;
                }
                else if (min == sha1) {
                    return "sha1";
                }
                else if (min == md5) {
                    return "md5";
                }
                else if (min == sha256) {
                    return "sha-256";
                }
                else if (min == sha384) {
                    return "sha-384";
                }
                else if (min == sha512) {
                    return "sha-512";
                }
                else if (min == sha224) {
                    return "sha-224";
                }

                return def;
            }
        }

        // Set a hashing algorithm if one is expected.
        private void SetMicAlgorithm() {
            // micAlgorithm is reset, then mapped from ybs only when a signing cert is set or an
            // MDN with non-empty options is requested. Names outside the six handled ones leave it
            // UNSET, and r.n then receives that code.
            micAlgorithm = UNSET_HASHING;
            if (this.aJ() != null || (!ybl.Equals("") && !m.Equals(""))) {
                string alg = ybs.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (alg.Equals("sha1")) {
                    micAlgorithm = SHA1_HASHING;
                }
                else if (alg.Equals("md5")) {
                    micAlgorithm = MD5_HASHING;
                }
                else if (alg.Equals("sha-256")) {
                    micAlgorithm = SHA256_HASHING;
                }
                else if (alg.Equals("sha-384")) {
                    micAlgorithm = SHA384_HASHING;
                }
                else if (alg.Equals("sha-512")) {
                    micAlgorithm = SHA512_HASHING;
                }
                else if (alg.Equals("sha-224")) {
                    micAlgorithm = SHA224_HASHING;
                }
            }
        }

        /// <summary>
        /// Banner line written to the .log entry before an MDN is logged, with the edz.o("") and
        /// Bhu.Y() values filled in.
        /// </summary>
        internal static string Nq() {
            string o = "";
            o = o + "---TIMESTAMP " + edz.o("") + " [" + Bhu.Y().ToString() + "]---\r\n";
            return o;
        }


        /// <summary>
        /// Current UTC time in the invariant "r" (RFC1123) pattern. NS uses it when no custom Date
        /// header is set.
        /// </summary>
        internal static string NE() {
            return System.DateTime.UtcNow.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Interprets the MDN disposition in a fixed order: failure, error, other failure, plain
        /// processed, then the MIC and id checks, and finally warnings. Any problem throws an ewr.
        /// The raw disposition is stored in ybn through g for the MDNDisposition option.
        /// </summary>
        private void CheckDisposition(bool verifyIntegrity, bool verifyOriginal) {
            Bha headers = new Bha();
            // The headers come from ybn.L(), the MDN part that carries Disposition and
            // Received-Content-MIC.
            eLh.n(headers, ybn.L());

            string disposition;
            disposition = SyncSmimeEngine.M(headers, "Disposition");
            ybn.g(disposition);

            string lcDisposition = disposition.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Adding 7 skips the seven characters of "failed/", so the checks see the text that
            // follows it in the original casing.
            int failedError = lcDisposition.IndexOf("failed/", System.StringComparison.Ordinal);
            if (!(failedError == -1)) {
                string errStr = ewa.UM(disposition, failedError + 7);
                if (ewa.UT(errStr, "Failure: unsupported format")) {
                    throw new ewr(600, "MDN Error: Unsupported signing protocol");
                }

                if (ewa.UT(errStr, "Failure: unsupported MIC-algorithms")) {
                    throw new ewr(601, "MDN Error: Unsupported MIC algorithms");
                }

                throw new ewr(602, "MDN Error: " + errStr);
            }

            // "processed/" is ten characters, so adding 10 starts the compared text right after
            // the slash. The same offset is used for failure and warning below.
            int procError = lcDisposition.IndexOf("processed/error", System.StringComparison.Ordinal);
            if (!(procError == -1)) {
                string errStr = ewa.UM(disposition, procError + 10);
                if (ewa.UT(errStr, "Error: decryption-failed")) {
                    throw new ewr(611, "MDN Error: Decryption failed.");
                }

                if (ewa.UT(errStr, "Error: authentication-failed")) {
                    throw new ewr(612, "MDN Error: Authentication failed.");
                }

                if (ewa.UT(errStr, "Error: integrity-check-failed")) {
                    throw new ewr(613, "MDN Error: Could not verify content integrity.");
                }

                if (ewa.UT(errStr, "Error: unexpected-processing-error")) {
                    throw new ewr(614, "MDN Error: Unexpected processing error.");
                }

                throw new ewr(615, "MDN Error: " + errStr);
            }

            int procFailure = lcDisposition.IndexOf("processed/failure", System.StringComparison.Ordinal);
            if (!(procFailure == -1)) {
                string errStr = ewa.UM(disposition, procFailure + 10);
                throw new ewr(602, "MDN Error: " + errStr);
            }

            // A disposition reaching this point must still mention "processed" or it throws 611.
            // Warnings also contain "processed" and are handled last, so errors and failures take
            // precedence over them.
            int procResult = lcDisposition.IndexOf("processed", System.StringComparison.Ordinal);
            if (procResult == -1) {
                throw new ewr(611, "Unable to parse MDN. Disposition: " + disposition);
            }

            // For "Received-Content-MIC: abc=, sha-256", cPos is the comma, actMic is "abc=" and
            // alg is "sha-256". The MDN's algorithm must match micAlgorithm, and ybh must be set,
            // before the values are compared.
            if (verifyIntegrity) {
                string mic = SyncSmimeEngine.M(headers, "Received-Content-MIC");
                if (mic.Equals("")) {
                    string errStr = "A Message Integrity Check was requested, but not provided in the MDN.";
                    throw new ewr(521, errStr);
                }

                int cPos = mic.IndexOf(',');
                if (cPos == -1) {
                    throw new ewr(523, "Unable to parse Message Integrity Check.");
                }

                string alg = ewa.UM(mic, cPos + 1).Trim();
                alg = alg.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                string actMic = ewa.Bl(mic, 0, cPos).Trim();
                string expMic = "<not calculated for this algorithm>";

                // Names written as "sha2_" plus three digits are rewritten, so "sha2_256" becomes
                // "sha-256" and then matches the branches below.
                if (alg.Length == 8 && alg.StartsWith("sha2_", System.StringComparison.Ordinal)) alg = alg.Replace(
                    "sha2_", "sha-");

                if (ewa.UT(alg, "sha1") || ewa.UT(alg, "sha-1")) {
                    if (ybh == null || !(micAlgorithm == SHA1_HASHING)) {
                        string errStr = "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
                        throw new ewr(524, errStr);
                    }

                    expMic = ewa.Br(ybh);
                }
                else if (ewa.UT(alg, "md5")) {
                    if (ybh == null || !(micAlgorithm == MD5_HASHING)) {
                        string errStr = "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
                        throw new ewr(524, errStr);
                    }

                    expMic = ewa.Br(ybh);
                }
                else if (ewa.UT(alg, "sha-256") || ewa.UT(alg, "sha256")) {
                    if (ybh == null || !(micAlgorithm == SHA256_HASHING)) {
                        string errStr = "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
                        throw new ewr(524, errStr);
                    }

                    expMic = ewa.Br(ybh);
                }
                else if (ewa.UT(alg, "sha-384") || ewa.UT(alg, "sha384")) {
                    if (ybh == null || !(micAlgorithm == SHA384_HASHING)) {
                        string errStr = "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
                        throw new ewr(524, errStr);
                    }

                    expMic = ewa.Br(ybh);
                }
                else if (ewa.UT(alg, "sha-512") || ewa.UT(alg, "sha512")) {
                    if (ybh == null || !(micAlgorithm == SHA512_HASHING)) {
                        string errStr = "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
                        throw new ewr(524, errStr);
                    }

                    expMic = ewa.Br(ybh);
                }
                else if (ewa.UT(alg, "sha-224") || ewa.UT(alg, "sha224")) {
                    if (ybh == null || !(micAlgorithm == SHA224_HASHING)) {
                        string errStr = "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
                        throw new ewr(524, errStr);
                    }

                    expMic = ewa.Br(ybh);
                }
                else {
                    string errStr = "Unsupported " + alg + " hashing algorithm used.";
                    throw new ewr(524, errStr);
                }

                // Each branch above either sets expMic from ybh or throws, so the placeholder text
                // never reaches this comparison.
                if (!expMic.Equals(actMic)) {
                    string errStr =
                        "The Message Integrity Check returned by the server is incorrect. Expected: " + expMic +
                        "; Received : " + actMic;
                    throw new ewr(522, errStr);
                }
            }

            // The angle brackets NS puts around the id are removed before comparing, so "<a@b>" is
            // compared as "a@b".
            if (verifyOriginal) {
                string repId = SyncSmimeEngine.M(headers, "Original-Message-ID");
                if (repId.StartsWith("<", System.StringComparison.Ordinal)) {
                    repId = ewa.UM(repId, 1);
                }

                if (repId.EndsWith(">", System.StringComparison.Ordinal)) {
                    repId = ewa.Bl(repId, 0, repId.Length - 1);
                }

                if (!repId.Equals(ycb)) {
                    string errStr =
                        "The Message ID returned by the server does not match. Expected: " + ycb + "; Received: " +
                        repId;
                    throw new ewr(522, errStr);
                }
            }

            // With AllowMDNWarnings false, a duplicate-document warning is still accepted. An
            // authentication warning throws 621 and any other warning throws 622.
            if (!allowMdnWarnings) {
                int procWarning = lcDisposition.IndexOf("processed/warning", System.StringComparison.Ordinal);
                if (!(procWarning == -1)) {
                    string warnStr = ewa.UM(disposition, procWarning + 10);
                    if (ewa.UT(warnStr, "Warning: duplicate-document")) {
                    }
                    else if (ewa.UT(warnStr, "Warning: authentication-failed, processing continued")) {
                        string errStr = "MDN Warning: Authentication failed, processing continued by receiver.";
                        throw new ewr(621, errStr);
                    }
                    else {
                        throw new ewr(622, "MDN Warning: " + warnStr);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Reads the whole file in 4 KB chunks, then splits it at the first ewY.c separator into
        /// header text and content, and loads the result through bS. Read errors other than ewr
        /// become 305, and the stream is closed either way.
        /// </summary>
        private void LoadMdnFile(string mdnFile) {
            BSi mdnStream = null;
            edB mdnParser = new edB();
            int indx;

            try {
                mdnStream = new BSS(mdnFile);
                byte[] inBuf = new byte[4096];
                int cnt = mdnStream.TJ(inBuf);
                while (cnt > 0) {
                    mdnParser.Ap(inBuf, 0, cnt);
                    cnt = mdnStream.TJ(inBuf);
                }
            }
            catch (ewr se) {
                throw se;
            }
            catch (System.Exception e) {
                throw new ewr(305, "Failed to process MDN file (" + ewr.n(e) + ").");
            }
            finally {
                if (mdnStream != null) {
                    try {
                        mdnStream.vQ();
                        mdnStream = null;
                    }
                    catch (System.Exception) {
                    }
                }
            }

            indx = mdnParser.OW(ewY.c);

            // The separator has to appear after position 0. A file with no separator, or one
            // starting with it, is rejected with 305.
            if (indx > 0) {
                string headers = ewa.Bq(mdnParser.D(0, indx));
                byte[] content = mdnParser.OI(indx + ewY.c.Length);
                bS(new Bgo(headers, content, false));
            }
            else {
                throw new ewr(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
            }
        }

        private void VerifyMdn(bool verifyIntegrity) {
            VerifyMdn(verifyIntegrity, false);
        }

        /// <summary>
        /// Checks the MDN now in ybn and records any problem in xE instead of throwing right away,
        /// so the InSitu status files are still written. The first error found is thrown at the
        /// end. verifyIntegrity is true for asynchronous verification through NB and false after a
        /// synchronous send.
        /// </summary>
        private void VerifyMdn(bool verifyIntegrity, bool verifyOriginal) {
            ewr xE = null;
            verifyingIntegrity = verifyIntegrity;

            if (US(ybq)) {
                ybt.n("." + "log", Nq());
                ybt.i("." + "mdn", ewa.BU(ybn.j() + "\r\n"));
                ybt.i("." + "mdn", ybn.w());
            }

            // Verify signature on MDN if necessary. 
            bool sigExpected = verifyIntegrity || (!ybl.Equals("") && ybm.Equals(""));
            // sigExpected holds for asynchronous verification or for a synchronous MDN request
            // (ybl set, ybm empty). A signature is then required only if the options ask for
            // signed-receipt-protocol.
            bool protocolRequired = sigExpected && !(m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", System.StringComparison.Ordinal) == -1);
            // MIC checking needs a signed MDN, a required signature and "signed-receipt-micalg" in
            // the options. Because CheckDisposition is called below with verifyOriginal true, this
            // flag is false in that call.
            bool doVerifyIntegrity = !verifyOriginal && ybn.M() && protocolRequired && !(m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-micalg", System.StringComparison.Ordinal) == -1);

            // A signed MDN must carry a PKCS#7 signature content type, with or without the "x-"
            // prefix; anything else throws 502 immediately.
            if (ybn.M()) {
                string cType = ybn.E();
                if (!ewa.UT(cType, "application/pkcs7-signature") && !ewa.UT(cType, "application/x-pkcs7-signature")) {
                    string errStr = "The receipt is signed with an unsupported signature format: " + ybn.E();
                    throw new ewr(502, errStr);
                }
                else {
                    try {
                        // The verifier takes the normalize, any-hash and required-algorithm
                        // settings. It is kept in receiptVerifier so UF can later update its
                        // certificates.
                        receiptVerifier = new eor(this, vdz, new BSN(), true);

                        receiptVerifier.TN(OU());
                        receiptVerifier.uo(normalizeMic);
                        receiptVerifier.Y(acceptAnyHashAlgorithm);
                        receiptVerifier.u(requiredSignatureAlgorithms);

                        // Configured receipt signer certs take precedence. Without them, the first
                        // encryption cert is offered, since a partner may sign with the same cert.
                        Bha certs = new Bha();
                        if (ybx != null || rolloverReceiptSignerCert != null) {
                            if (ybx != null) certs.Add(ybx);
                            if (rolloverReceiptSignerCert != null) certs.Add(rolloverReceiptSignerCert);
                        }
                        else if (r.w().Count > 0) {
                            certs.Add(r.w()[0]);
                        }

                        receiptVerifier.uD(certs);
                        receiptVerifier.w(ybn.j(), new BSK(ybn.w()));

                        // With no configured cert, no signer found by the verifier and
                        // AcceptAnySignerCert off, the signature is verified but not trusted, so
                        // the result is 532. Otherwise the signer found becomes ybx for later
                        // sends.
                        if (ybx == null && rolloverReceiptSignerCert == null && receiptVerifier.B() == null && !acceptAnySignerCert) {
                            string errStr =
                                "Signature could be verified using the certificate included in the response, but authenticity could not be established.";
                            xE = new ewr(532, errStr);
                        }
                        else {
                            ybx = receiptVerifier.B();
                        }
                    }
                    catch (ewr se) {
                        string errStr = "The receipt signature could not be verified: " + se.P();
                        xE = new ewr(se, 532, errStr);
                    }
                }
            }
            else if (protocolRequired) {
                // In theory this may be questioned, however the whole point of signing is to 
                //"lock"/digitally "sign for approval"
                string errStr = "The receipt was unsigned, and a signed receipt was expected.";
                xE = new ewr(531, errStr);
            }

            // The disposition is checked only when the MDN has a body and either an MDN was
            // requested or this is an asynchronous verification. An empty body is an error only
            // when a receipt was expected.
            if (xE == null) {
                if (ybn.L().Length > 0) {
                    if (!ybl.Equals("") | verifyIntegrity) {
                        try {
                            CheckDisposition(doVerifyIntegrity, true);
                        }
                        catch (ewr se) {
                            xE = se;
                        }
                    }
                }
                else if (sigExpected) {
                    string errStr = "An MDN was expected in the HTTP reply, but was not returned.";
                    xE = new ewr(533, errStr);
                }
            }

            ycf = ycf + "[AS2Sender] Doing InSitu? " + (ycv == null).ToString() + "\r\n";
            
            String errStrMsg = (xE == null) ? "" : xE.P();
            // InSitu status entries for the receipt are written only when a receipt was expected,
            // and they carry the error text ("" on success).
            if (ycv != null & sigExpected) {
                X(errStrMsg, ycv.zcj.W, true);
                X(errStrMsg, ycv.zcj.k, true);

                if (ycv.zcj.O != null) {
                    X(errStrMsg, ycv.zcj.O, false);
                }
            }

            // The payload status is written unless this is the synchronous step of an
            // asynchronous-MDN send with non-empty options. For example, ybm set, verifyIntegrity
            // false and m non-empty skips it.
            if (ycv != null && (!(!verifyIntegrity && !ybm.Equals("")) || m.Equals(""))) {
                X(errStrMsg, ycv.P, false);

                ycf = ycf + "[AS2Sender, InSitu] Results of moving file: " + ycw.HO(ycv);
            }

            verifyingIntegrity = false;

            if (xE != null) {
                throw xE;
            }
        }

        // Adds a custom header that will be included in the request.
        public void D(string field, string value) {
            // The name lookup here is an exact IndexOf, unlike SI. A name already present has its
            // value replaced through headerValues.o, and the order of headers stays as first
            // added.
            int i = headerNames.IndexOf(field);
            if (i == -1) {
                headerNames.Add(field);
                headerValues.Add(value);
            }
            else {
                headerValues.o(value, i);
            }
        }

        // Synchronously verifies an MDN.
        public void NB() {
            // Verifies an asynchronous MDN that has been loaded. When AsyncMDNInfoDir is set, the
            // MIC, MDN options and custom data stored for the original message are restored first,
            // from a file named by the MDN's message id (hashed when hashLogNames is on).
            if (ybn == null) {
                throw new ewr(533, "No MDN was specified.");
            }

            if (!(N.Equals(""))) {
                try {
                    yca = ybn.k();

                    if (hashLogNames) {
                        yca = Sr(yca);
                    }

                    Bhq fReqSent = new Bhq(N, yca);

                    // The lookup is limited to files that resolve inside N, so an id containing
                    // ".." or a rooted path finds nothing. That is reported like a missing file.
                    if (IsInsideDirectory(N, yca) && fReqSent.pp()) {
                        eix rd = new eix(null, this);
                        rd.Gl(true);
                        rd.Gi(fReqSent.hI());

                        if (rd.wM("/AsyncMDNVerificationData/CustomData")) {
                            customData = rd.hd();
                        }

                        rd.Gz("/AsyncMDNVerificationData/OriginalContentMIC");
                        string mic = rd.hd();
                        if (mic != null) {
                            Uj(mic);
                        }

                        rd.Gz("/AsyncMDNVerificationData/OriginalMDNOptions");
                        string options = rd.hd();
                        if (options != null) {
                            Uw(options);
                        }
                    }
                    else {
                        string errStr =
                            "The AysncMDNInfoDir was set, but the file corresponding to the incoming message could not be found. Please set the OriginalContentMIC and OriginalMDNOptions and try again.";
                        throw new ewr(615, errStr);
                    }
                }
                catch (System.Exception e) {
                    throw new ewr(614, ewr.n(e));
                }
            }

            ycf += "[AS2Sender] VerifyReceipt called.\r\n";

            ycf = ycf + "[AS2Sender] AS2From: " + G + "\r\n";
            ycf = ycf + "[AS2Sender] AS2To: " + ybj + "\r\n";
            if (ycv != null) {
                ycf += "[AS2Sender, InSitu] There is a current InSitu test. \r\n";
            }
            else {
                ycf += "[AS2Sender] There is not a current InSitu test.\r\n";
            }

            if (!ybt.S() && !ybt.n()) {
                ybt.L();
            }

            if (US(H)) {
                ybt.n("." + "log", "MDN verification requested.\r\n");
                ybt.n("." + "log", "Original message Id: " + ybn.k() + "\r\n");

                if (ax() != null && !ax().Equals("")) {
                    ybt.n("." + "log", "Original message MIC: " + this.ax() + "\r\n");
                }

                ybt.n("." + "log", "MDN Options: " + m + "\r\n");
            }

            try {
                // Success and failure are both logged. An ewr is rethrown as it is and any other
                // exception is wrapped in a new ewr.
                VerifyMdn(true);
                if (US(H)) {
                    ybt.n("." + "log", "The receipt was successfully verified.");
                }
            }
            catch (System.Exception e) {
                if (US(I)) {
                    ybt.n("." + "err", "FAILURE: " + ewr.n(e));
                }

                if (US(H)) {
                    ybt.n("." + "log", "FAILURE: " + ewr.n(e));
                }

                if (e is ewr) {
                    throw (ewr) e;
                }
                throw new ewr(e);
            }
        }

        /// <summary>
        /// Sends a certificate-exchange request. Every detail parsed from cemReq must pass rw(), or
        /// an error naming its index is thrown before anything is built. cemMode returns to 0 even
        /// when sending fails.
        /// </summary>
        public void SS(string cemReq) {
            cemMode = 1;
            try {
                cemInfo.j(cemReq);
                Bha cemReps = cemInfo.C();

                for (int i = 0; i < cemReps.Count; i++) {
                    BdP rep = (BdP) cemReps[i];

                    if (!rep.rw()) throw new ewr(0, "Missing certificate information for the CEMDetail object at index " + i.ToString() + ".");
                }

                BSi cem = WS();
                SendRequest(cem);
            }
            finally {
                cemMode = 0;
            }
        }

        /// <summary>
        /// Sends the certificate-exchange response for reqId. A request id for which ewa.lP is true
        /// is rejected with 619, and every parsed detail must pass rj().
        /// </summary>
        public void SC(string reqId) {
            if (ewa.lP(reqId)) throw new ewr(619, "Invalid request id.");

            cemMode = 2;
            try {

                cemInfo.j(reqId);
                Bha cemReqs = cemInfo.C();

                for (int i = 0; i < cemReqs.Count; i++) {
                    BdP rep = (BdP) cemReqs[i];

                    if (!rep.rj()) throw new ewr(0, "Missing certificate information for the CEMDetail object at index " + i.ToString() + ".");
                }

                BSi cem = this.WS();
                SendRequest(cem);
            }
            finally {
                cemMode = 0;
            }
        }

        internal protected virtual BhJ fx() {
            return this.t(ybj, G);
        }

        /// <summary>
        /// Finds the InSitu test for this recipient and originator through
        /// SyncAs2ReceiverEngine.bl, which may append its own text to ycf.
        /// </summary>
        internal BhJ t(string recipient, string originator) {
            return SyncAs2ReceiverEngine.bl(recipient, originator, false, ycw, ref ycf);
        }

        /// <summary>
        /// Rebuilds ycw from the current InSitu directory fields, so those options must be set
        /// before an MDN is loaded. A test that names a certificate file replaces ybx with the cert
        /// loaded from the request directory.
        /// </summary>
        private void LoadInSituTest() // called synchronously
        {
            ycw = new Bhe();

            ycw.H(RjFd);
            ycw.M(RS);
            ycw.D(Rk);
            ycw.F(RoFd);
            ycw.t(RNFd);
            ycw.B(RTFd);

            ycw.Y(Rl);

            ycv = this.fx();

            if (ycv != null) {
                ycf += "[AS2Sender, InSitu] Found an InSitu test request.\r\n";
                if (ycv.b != null && ycv.b != "") {
                    ybx = new etP(Path.Combine(RS, ycv.b));
                }
            }
        }

        //  Use in case of an incoming test, to generate app receipts
        public virtual void Wa() {
            // Turns the response source set through Oj into an MDN and loads it with bS, so it
            // goes through the same parsing and checks as a real one.
            BwB responseData = new BwB(responseSource);
            bS(new Bgo(responseData.S(), responseData.C(), false));
        }

        public static string Y(string s, string before, string after) {
            return s.Replace(before, after);
        }

        // Replace RFC-2045, RFC-2047 folding CRLF with blank.
        public static string SY(string header) {
            // Unfolds header continuations: "a;\r\n b" becomes "a; b", and a CRLF before a tab is
            // dropped the same way.
            string tmp = Y(header, "\r\n " , " " );
            return Y(tmp, "\r\n\t" , "\t" );
        }

        /// <summary>
        /// Quotes the value only when it contains a space, a backslash or a double quote.
        /// Backslashes are doubled before quotes are escaped, so the inserted escapes are not
        /// doubled again. For example, a"b becomes "a\"b".
        /// </summary>
        public static string SN(string data) {
            if (data == null || data.Length == 0) {
                return data;
            } else {
                int a = data.IndexOf(" " , System.StringComparison.Ordinal);
                int b = data.IndexOf("\\", System.StringComparison.Ordinal);
                int c = data.IndexOf("\"", System.StringComparison.Ordinal);

                if (a == -1 && b == -1 && c == -1) {
                    return data;
                }

                string tmp = Y(data, "\\" , "\\\\" );
                tmp = Y(tmp, "\"" , "\\\"" );

                return "\"" + tmp + "\"";
            }
        }

        /// <summary>
        /// Reverses SN for values that begin with a quote; other values, null and empty strings
        /// come back unchanged. "\"a\\\"b\"" becomes a"b. Escaped quotes are undone before doubled
        /// backslashes.
        /// </summary>
        public static string Sw(string data) {
            if (data == null || data.Length == 0) {
                return data;
            }
            else if (!(data[0] == '"')) {
                return data;
            }
            else {
                string tmp = data.Trim();
                bool good = data[data.Length - 1] == '"';

                if (good) {
                    tmp = ewa.Bl(tmp, 1, tmp.Length - 1);
                }
                else {
                    tmp = ewa.Bl(tmp, 1, tmp.Length);
                }

                tmp = Y(tmp, "\\\"" , "\"" );
                tmp = Y(tmp, "\\\\" , "\\" );

                return tmp;
            }
        }

        /// <summary>
        /// CreateRequest logs these as the originator and recipient of the outgoing transmission.
        /// </summary>
        internal protected virtual string fd() {
            return G;
        }

        internal protected virtual string fG() {
            return ybj;
        }

        /// <summary>
        /// Dispatches named configuration options. In branches that test option.Or(), the current
        /// value is returned when it is true, and otherwise the new value is stored. Setters fall
        /// through to the final return "". Names this method does not handle go to base.TO.
        /// </summary>
        internal protected override string TO(ewq option) {
            if (option.S("AS2Version")) {
                if (option.Or()) {
                    return S();
                }
                else {
                    Y(option.OJ());
                }
            }
            else if (option.S("AuthScheme")) {
                if (option.Or()) {
                    return base.hU().ToString() ?? "";
                }

                base.GG(option.Oh());
            }
            else if (option.S("BinarySignature")) {
                if (option.Or()) {
                    return binarySignature.ToString() ?? "";
                }

                binarySignature = option.Op();
            }
            else if (option.S("Data-Dir")) {
                // Directory options such as this one are write-only here and are read later by
                // LoadInSituTest and the InSitu-File branch.
                RjFd = option.OJ();
            }
            else if (option.S("DebugInfo")) {
                return ycf;
            }
            else if (option.S("AcceptAnySignerCert")) {
                if (option.Or()) {
                    return ad().ToString() ?? "";
                }

                bM(option.Op());
            }
            else if (option.S("FollowRedirects")) {
                if (option.Or()) {
                    return base.hr().ToString() ?? "";
                }

                base.GD(option.Oh());
            }
            else if (option.S("From")) {
                if (option.Or()) {
                    return base.vh();
                }
                else {
                    OU(option.Of());
                }
            }
            else if (option.S("GetSSLUrl")) {
                if (option.Or()) {
                    return "";
                }

                B(option.Of());
            }
            else if (option.S("InSitu-Archive-Dir")) {
                RNFd = option.OJ();
            }
            else if (option.S("InSitu-File")) {
                // Builds the InSitu settings from the directory fields as they are at this moment,
                // so the directory and MyId options have to be set before InSitu-File.
                ycw = new Bhe();

                ycw.Y(Rl);
                ycw.H(RjFd);
                ycw.M(RS);
                ycw.D(Rk);
                ycw.F(RoFd);
                ycw.t(RNFd);
                ycw.B(RTFd);

                ycw.HM(option.OJ());
                ycf = ycf + "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + ycw.zcn;
            }
            else if (option.S("InSitu-Log-Dir")) {
                RTFd = option.OJ();
            }
            else if (option.S("InSitu-MyId")) {
                Rl = option.OJ();
            }
            else if (option.S("InSitu-Originator")) {
                // Read-only entries. They need ycw to be set already, through InSitu-File, Sj or a
                // loaded MDN.
                return ycw.S();
            }
            else if (option.S("InSitu-Payload-Dir")) {
                Rk = option.OJ();
            }
            else if (option.S("InSitu-Recipient")) {
                return ycw.o();
            }
            else if (option.S("InSitu-Request-Dir")) {
                RS = option.OJ();
            }
            else if (option.S("InSitu-Start")) {
                ycf += "[AS2Sender, InSitu] Starting InSitu test.";
                // Starting a test needs ycw from InSitu-File or Sj first; the result of HK is
                // returned as the option value.
                if (ycw == null) {
                    throw new ewr(0, "InSituInfo is null.");
                }

                return ycw.HK(this);
            }
            else if (option.S("InSitu-Status-Dir")) {
                RoFd = option.OJ();
            }
            else if (option.S("LogOptions")) {
                if (option.Or()) {
                    return aM();
                }

                // Stored in lowercase so the lowercase keywords US searches for match whatever
                // case the caller used.
                F(option.OJ().ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (option.S("Password")) {
                if (option.Or()) {
                    return base.hT();
                }

                base.GY(option.Of());
            }
            else if (option.S("PostToFile")) {
                if (option.Or()) {
                    return "";
                }

                // The value is "file" or "file;type". "out.bin;cemres" writes a
                // certificate-exchange response to out.bin. A ';' at position 0 is not treated as
                // a separator. cemMode returns to 0 after the write.
                string fileName = option.OJ();
                string type = "";
                int idx = fileName.IndexOf(";", System.StringComparison.Ordinal);

                if (idx > 0) {
                    type = ewa.UM(fileName, idx + 1);
                    fileName = ewa.Bl(fileName, 0, idx);
                }

                if (ewa.UT(type, "cemreq")) cemMode = 1;
                else if (ewa.UT(type, "cemres")) cemMode = 2;

                try {
                    this.WriteRequestToFile(fileName);
                }
                finally {
                    cemMode = 0;
                }
            }
            else if (option.S("IncludeHeaders")) {
                if (option.Or()) {
                    return this.includeHeaders ? "True" : "False";
                }

                this.includeHeaders = option.Op();
            }
            else if (option.S("MDNFile")) {
                if (option.Or()) {
                    return "";
                }

                LoadMdnFile(option.OJ());
            }
            else if (option.S("MessageHeaders") && option.Or()) {
                return messageHeaders;
            }
            else if (option.S("Subject")) {
                if (option.Or()) {
                    return af();
                }

                bF(option.Of());
            }
            else if (option.S("User")) {
                if (option.Or()) {
                    return hG();
                }

                base.Rz(option.Of());
            }
            else if (option.S("UserAgent")) {
                if (option.Or()) {
                    return base.hd();
                }

                base.GB(option.Of());
            }
            else if (option.S("EncodedMessageId")) {
                if (option.Or()) {
                    return yca;
                }

                yca = option.Of();
            }
            else if (option.S("HashLogNames")) {
                if (option.Or()) {
                    return hashLogNames.ToString() ?? "";
                }

                hashLogNames = option.Op();
            }
            else if (option.S("QuoteEncodedMessageId")) {
                if (option.Or()) {
                    return quoteEncodedMessageId.ToString() ?? "";
                }

                quoteEncodedMessageId = option.Op();
            }
            else if (option.S("EncodeToTempDir")) {
                if (option.Or()) {
                    return encodeTempDir;
                }

                encodeTempDir = option.Of();
            }
            else if (option.S("LogFilename")) {
                if (option.Or()) {
                    return ac();
                }

                OY(option.Of());
            }
            else if (option.S("SendContentTransferEncoding")) {
                if (option.Or()) {
                    return sendContentTransferEncoding.ToString() ?? "";
                }
                sendContentTransferEncoding = option.Op();
            }
            else if (option.S("CompressFirst")) {
                if (option.Or()) {
                    return r.P().ToString() ?? "";
                }

                r.ng(option.Op());
            }
            else if (option.S("UsePSS")) {
                if (option.Or()) {
                    return r.dj().ToString() ?? "";
                }

                r.nM(option.Op());
            }
            else if (option.S("LogDebug")) {
                if (option.Or()) {
                    return ybt.rO().ToString() ?? "";
                }

                ybt.V(option.Op());
            }
            else if (option.S("LogHeadersToSeparateFile")) {
                if (option.Or()) {
                    return logHeadersSeparately.ToString() ?? "";
                }

                logHeadersSeparately = option.Op();
            }
            else if (option.S("CEMRequestId") && option.Or()) {
                return this.cemInfo.S();
            }
            else if (option.S("CEMNormalizeIssuer")) {
                if (option.Or()) {
                    return this.cemInfo.Y().ToString() ?? "";
                }

                this.cemInfo.L(option.Op());
            }
            else if (option.S("SSLAcceptServerCertType")) {
                if (option.Or()) {
                    return sslAcceptServerCertType.ToString() ?? "";
                }

                sslAcceptServerCertType = option.Oh();
            }
            else if (option.S("ReceiptSignerCertType")) {
                if (option.Or()) {
                    return receiptSignerCertType.ToString() ?? "";
                }

                receiptSignerCertType = option.Oh();
            }
            else if (option.S("CustomData")) {
                if (option.Or()) {
                    return customData;
                }

                customData = option.Of();
            }
            else if (option.S("MDNDisposition") && option.Or()) {
                // Empty until an MDN has been loaded. After CheckDisposition it reflects the
                // disposition stored through ybn.g.
                return ybn == null ? "" : ybn.q();
            }
            else if (option.S("AllowMDNWarnings")) {
                if (option.Or()) {
                    return allowMdnWarnings.ToString() ?? "";
                }

                allowMdnWarnings = option.Op();
            }
            else if (option.S("WrapDigestInfo")) {
                if (option.Or()) {
                    return r.C().ToString() ?? "";
                }

                r.nO(option.Op());
            }
            else if (option.S("UseOAEP")) {
                if (option.Or()) {
                    return aq().ToString() ?? "";
                }

                bj(option.Op());
            }
            else if (option.S("NormalizeMIC")) {
                if (option.Or()) {
                    return normalizeMic.ToString() ?? "";
                }

                normalizeMic = option.Op();
            }
            else if (option.S("RSAHashAlgorithm") || option.S("OAEPRSAHashAlgorithm")) {
                if (option.Or()) {
                    return aE() ?? "";
                }

                Ow(option.OJ());
            }
            else if (option.S("MGF1HashAlgorithm") || option.S("OAEPMGF1HashAlgorithm")) {
                if (option.Or()) {
                    return av() ?? "";
                }

                OM(option.OJ());
            }
            else if (option.S("OAEPParams")) {
                if (option.Or()) {
                    return aB() ?? "";
                }

                OL(option.OJ());
            }
            else if (option.S("ApplyB64Encoding")) {
                if (option.Or()) {
                    return K.ToString() ?? "";
                }

                K = option.Op();
            }
            else if (option.S("AcceptAnyHashAlgorithm")) {
                if (option.Or()) {
                    return acceptAnyHashAlgorithm.ToString() ?? "";
                }

                acceptAnyHashAlgorithm = option.Op();
            }
            else if (option.S("RequiredSignatureAlgorithms")) {
                if (option.Or()) {
                    return requiredSignatureAlgorithms;
                }

                requiredSignatureAlgorithms = option.OJ();
            }
            else if (option.S("UseQuotesInHeaders")) {
                if (option.Or()) {
                    return useQuotesInHeaders.ToString() ?? "";
                }

                useQuotesInHeaders = option.Op();
            }
            else if (option.S("LazyCreateLogFile")) {
                if (option.Or()) {
                    // Both logger options return "" right after setting, without reaching the end
                    // of the chain.
                    return ybt.E().ToString() ?? "";
                }

                ybt.g(option.Op());

                return "";
            }
            else if (option.S("IgnoreLoggingErrors")) {
                if (option.Or()) {
                    return ybt.B().ToString() ?? "";
                }

                ybt.u(option.Op());
                return "";
            }
            else {
                return base.TO(option);
            }

            return "";
        }

        /// <summary>
        /// Copies the whole input either to memory in 64 KB reads or, when EncodeToTempDir is set,
        /// to a new temp file in 4 KB reads. It returns a fresh stream over the copy and counts the
        /// bytes in encodedLength. The input is closed in every case, and the temp file is left for
        /// the caller to delete.
        /// </summary>
        private BSi BufferStream(BSi input) {
            tempFile = null;
            BSi stream = null;
            int size = 0;
            encodedLength = 0;

            try {
                if (encodeTempDir == null || encodeTempDir.Length == 0) {
                    edB buf = new edB();
                    byte[] temp_buf = new byte[65536];

                    while ((size = input.Af(temp_buf, 0, temp_buf.Length)) > 0) {
                        buf.Ap(temp_buf, 0, size);
                        encodedLength += size;
                    }

                    return new BSK(buf.F(), 0, buf.j());
                }
                else {
                    tempFile = Bhq.w(encodeTempDir);
                    stream = new BSC(tempFile, false);
                    byte[] temp_buf = new byte[4096];
                    while ((size = input.Af(temp_buf, 0, temp_buf.Length)) > 0) {
                        stream.WQ(temp_buf, 0, size);
                        encodedLength += size;
                    }

                    stream.Uv();
                    stream.vQ();

                    return new BSS(tempFile);
                }
            }
            catch (System.IO.IOException e) {
                // Only IOException is converted, to ewr 751. Other exceptions pass through after
                // the finally block has closed the streams.
                throw new ewr(751, ewr.n(e));
            }
            finally {
                if (stream != null) {
                    try {
                        stream.vQ();
                        stream = null;
                    }
                    catch (System.IO.IOException) {
                    }
                }

                if (input != null) {
                    try {
                        input.vQ();
                        input = null;
                    }
                    catch (System.IO.IOException) {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a multipart/related body: the main payload comes first, named after b.D() with
        /// b.M() or application/octet-stream as its type, and each entry in attachments follows.
        /// The multipart Content-Type is left in u for CreateRequest. msgData is closed and the
        /// builder reset even on failure.
        /// </summary>
        private BSi BuildMultipart(BSi msgData) {
            if (msgData == null) {
                throw new ewr(613, "EDI Data not specified.");
            }

            byte[] formData = null;
            try {
                exv primary = new exv(msgData);
                if (useQuotesInHeaders) {
                    primary.R("attachment; name=\"" + b.D() + "\"; filename=\"" + b.D() + "\"");
                }
                else {
                    primary.R("attachment; name=" + b.D() + "; filename=" + b.D());
                }

                if (b.M() != null && !b.M().Equals("")) {
                    primary.i(b.M());
                }
                else {
                    primary.i("application/octet-stream");
                }

                Bha parts = mimeBuilder.fd();
                parts.Clear();

                parts.Add(primary);

                for (int i = 0; i < attachments.Count; i++) {
                    Bdx partInfo = (Bdx)attachments[i];
                    exv newMsg = new exv();

                    // An attachment with an R() stream is sent as a named "attachment" part;
                    // otherwise gk loads it from its UO() value. A ci() value also fills the name
                    // when UO() is empty.
                    if (partInfo.R() != null) {
                        newMsg.gb(partInfo.R());
                        newMsg.vQ(partInfo.UO());
                        newMsg.R("attachment");
                    }
                    else {
                        newMsg.gk(partInfo.UO());
                    }

                    if (!ewa.lP(partInfo.ci())) {
                        newMsg.OI(partInfo.ci());

                        if (ewa.lP(newMsg.UO())) {
                            newMsg.vQ(partInfo.ci());
                        }
                    }

                    string cType = partInfo.F();
                    if (cType != null && cType.Length > 0) {
                        newMsg.i(partInfo.F());
                    }

                    parts.Add(newMsg);
                }

                // Content-IDs follow the part order, so with two attachments the parts are
                // <mime-part-0> to <mime-part-2>. The start parameter built below points to
                // <mime-part-0>, the main payload.
                for (int i = 0; i < parts.Count; i++) {
                    exv curPart = (exv)parts[i];
                    curPart.a("");
                    curPart.S("<mime-part-" + i.ToString() + ">");
                    // 2 for base-64, 4 for binary
                    if (K) {
                        curPart.u(2);
                    }
                    else {
                        curPart.u(4);
                    }
                }

                mimeBuilder.g();

                if (useQuotesInHeaders) {
                    u = "multipart/related;  boundary=\"" + mimeBuilder.ff() + "\";  start=\"" + primary.a() + "\";  type=\"" + primary.F() + "\"";
                }
                else {
                    u = "multipart/related;  boundary=" + mimeBuilder.ff() + ";  start=" + primary.a() + ";  type=" + primary.F();
                }

                formData = mimeBuilder.fO();
            }
            finally {
                try {
                    msgData.vQ();
                }
                catch (System.IO.IOException) {
                }
                mimeBuilder.S();
            }

            // A body that opens with CR LF is returned without those two bytes.
            int offset = 0;
            if (formData[0] == 13 && formData[1] == 10)
                offset = 2;

            return new BSK(formData, offset, formData.Length - offset);
        }

        /// <summary>
        /// Builds the certificate-exchange body: an XML part from cemInfo, then, for a request
        /// (cemMode 1), one certs-only PKCS#7 part per certificate detail. The boundary goes back
        /// through boundary[0] because CreateRequest needs it for the outer Content-Type.
        /// </summary>
        private BSi BuildCemMessage(string[] boundary)
        {
            bool makingCEM = (cemMode == 1);
            Bha certs = cemInfo.C();

            // cemInfo is given AS2From before the XML is generated, so the XML carries the current
            // sender.
            cemInfo.w(G);
            string cem = makingCEM ? cemInfo.w() : cemInfo.M();

            exY retVal = new exY(null, new object());
            Bha retParts = retVal.fd();
            retVal.Jd(false);

            exv newMsg = new exv();
            newMsg.gg(ewa.Bh(cem));
            newMsg.i("application/ediint-cert-exchange+xml");
            newMsg.S("<" + BdJ.j() + ".xml>");
            newMsg.n("");
            retParts.Add(newMsg);

            for (int i = 0; makingCEM && i < certs.Count; i++) {
                BdP c = (BdP)certs[i];

                exv newCert = new exv();
                newCert.gg(c.o());
                newCert.i("application/pkcs7-mime; smime-type=certs-only");
                newCert.S("<" + c.w() + ">");
                newCert.n("");
                retParts.Add(newCert);
            }

            retVal.g();
            boundary[0] = retVal.ff();

            return new BSK(retVal.fO());
        }

        /// <summary>
        /// Supplies values for the template names AS2To, MessageId and CustomData. It returns false
        /// for any other name, so the caller can handle it. For "&lt;abc@def&gt;" the brackets are
        /// removed, the id is hashed or BwP.n-encoded into yca, and it is written inside braces
        /// when QuoteEncodedMessageId is on. An empty id writes "NULL".
        /// </summary>
        public virtual bool II(BSL xy, string lP) {
            if (ewa.UT(lP, "AS2To")) {
                xy.fx(ybj);
            }
            else if (ewa.UT(lP, "MessageId")) {
                string id = ycb;
                if (id == null || id.Length == 0) {
                    yca = "NULL";
                }
                else {
                    int si = 0;
                    if (id.Length > 0 && id[0] == '<') {
                        si++;
                    }
                    int ei = id.Length;

                    if (id[ei - 1] == '>') {
                        ei--;
                    }

                    id = ewa.Bl(id, si, ei);

                    if (hashLogNames) {
                        yca = Sr(id);
                    }
                    else {
                        yca = BwP.n(id);
                    }
                }

                if (quoteEncodedMessageId) {
                    xy.fx("{" + yca + "}");
                }
                else {
                    xy.fx(yca);
                }
            }
            else if (ewa.UT(lP, "CustomData")) {
                xy.fx(customData);
            }
            else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the UTF form produced by ewa.By with SHA-1 and turns the result into a string
        /// through ewa.j(8, ...) and ewa.Bq. The same input always gives the same name. Any failure
        /// is wrapped in ewr.
        /// </summary>
        public static string Sr(string s) {
            try {
                System.Security.Cryptography.HashAlgorithm v = JzP.F("sha1");
                byte[] temp = v.ComputeHash(ewa.By(s));
                s = ewa.Bq(ewa.j(8, temp));
            }
            catch (System.Exception e) {
                throw new ewr(e);
            }

            return s;
        }

        /// <summary>
        /// Builds the outgoing request with request logging attached, for SS, SC, Wk and
        /// WriteRequestToFile.
        /// </summary>
        public BSi WS() {
            return CreateRequest(true);
        }

        /// <summary>
        /// Produces the body stream and fills RB. The steps are: validate the ids, choose the
        /// payload source, pick the hash algorithms, renew a reused id, build the outer headers,
        /// then have r sign, encrypt or compress, and add the matching content headers.
        /// bCreateStream false, used by Wg, leaves out the request-log wrapper.
        /// </summary>
        private BSi CreateRequest(bool bCreateStream) { // this is the real make request
            // Clearing ybh keeps an old MIC from being taken for this message; it is filled again
            // from r after sending or writing.
            ybh = null;

            RN(null);

            // --- Request logging stuff. ---
            ycf += "[ --- CAS2Sender --- ]\r\n";
            ycf = ycf + " AS2From = " + G + "\r\n";
            ycf = ycf + " AS2To = " + ybj + "\r\n";
            ycf = ycf + " URL: " + base.cj() + "\r\n";

            if (!ybt.S()) {
                ybt.L();
            }
            else {
                ybt.w();
            }

            // AS2From and AS2To are required only while their header names are non-empty; empty
            // names switch the checks off.
            if (!zFd.Equals("")) {
                if (G.Equals("")) {
                    throw new ewr(651, "You must set AS2From before posting.");
                }
            }

            if (!RY.Equals("")) {
                if (ybj.Equals("")) {
                    throw new ewr(651, "You must set AS2To before posting.");
                }
            }
            // ------------------------------

            if (ycv != null) {
                // For an InSitu test, each upload entry is written before sending with an empty
                // message, as a positive record.
                if (ycv.M.P != null) {
                    for (int i = 0; i < ycv.M.P.Count; i++) {
                        BKr zcc = (BKr) ycv.M.P[i];
                        X("", zcc, false);
                    }
                }
            }

            BSi aStream = null;
            string[] boundary = new string[] {""};

            // The payload is taken from b's stream first, then from the file named by b.H(), then
            // from the bytes b.L(). A file that cannot be opened throws 303.
            if (cemMode == 0) {
                aStream = b.R();
                if (aStream == null) {
                    if (b.H() != null && b.H().Length > 0) {
                        try {
                            aStream = new BSS(b.H());
                        }
                        catch (System.IO.IOException e) {
                            string errStr = "Could not open EDI data file: " + ewr.n(e);
                            throw new ewr(e, 303, errStr);
                        }
                    }
                    else if (b.L() != null) {
                        aStream = new BSK(b.L());
                    }
                }

                if (attachments.Count > 0) {
                    aStream = BuildMultipart(aStream);
                }
            }
            else {
                aStream = BuildCemMessage(boundary);
            }

            // This order matters: SetMicAlgorithm reads the ybs that SetSignatureAlgorithm fills
            // and lowercases.
            SetSignatureAlgorithm();
            SetMicAlgorithm();

            Ro(null);
            Gl(0);

            // A second send without a new id would repeat ycb, so the random part is renewed
            // first. For example, two Wk calls in a row post under different ids.
            if (lastMessageId.Equals(ycb)) {
                RenewMessageId();
            }
            lastMessageId = ycb;

            // Executed prior to creation of the request.
            ApplyStandardHeaders();

            // NS runs after ApplyStandardHeaders so the moved headers are already in the base
            // settings and are not repeated in RB.
            RB = NS();

            // Encryption needs at least one certificate and a non-empty algorithm; signing needs a
            // signing certificate; compression needs ybv set to deflate.
            bool bEncrypted = (ak().Count > 0 && !q().Equals(""));
            bool bSigned = (aJ() != null);
            bool bCompressed = (k() == DeflateCompression);
            ycf = ycf + "[AS2Sender] Sign: " + bSigned.ToString() + " Encrypt: " + bEncrypted.ToString() + " Compress: " + bCompressed.ToString() + "\r\n";

            // --- Request logging stuff. ---
            if (US(H)) {
                if (!base.cj().Equals("")) {
                    ybt.n("." + "log", "OUTGOING TRANSMISSION TO " + base.cj() + "\r\n");
                }
                ybt.n("." + "log", "Originator: " + fd() + "\r\n");
                ybt.n("." + "log", "Recipient: " + fG() + "\r\n");
                ybt.n("." + "log", "Signature: " + (bSigned ? "on (" + ar() + ")" : "off") + "\r\n");
                ybt.n("." + "log", "Encryption: " + (bEncrypted ? "on (" + q() + ")" : "off") + "\r\n");
                ybt.n("." + "log", "Compression: " + (bCompressed ? "on" : "off") + "\r\n");
                ybt.n("." + "log", "Filename: " + b.D() + "\r\n");
                ybt.n("." + "log", "MDN Requested: ");
                if (!ybl.Equals("") && ybm.Equals("")) {
                    ybt.n("." + "log", "Synchronous\r\n");
                }
                else if (!ybl.Equals("")) {
                    ybt.n("." + "log", "Asynchronous: " + ybm + "\r\n");
                }
                else {
                    ybt.n("." + "log", "None\r\n");
                }

                if (!ybl.Equals("")) {
                    ybt.n("." + "log",
                        "MDN Signature: " + (m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                            "signed-receipt-protocol", System.StringComparison.Ordinal ) == -1 ? "off" : "on"));
                }
            }
            // ------------------------------

            // Now encrypt/sign/compress
            r.nf(US(l) ? ybt : null);

            // Set the encryption parameters.
            r.H(aE());
            // r gets the logger only when payload logging is on, together with the RSA hash, MGF1
            // hash and OAEP parameters, before it processes the data.
            r.Y(av());
            r.z(aB());


            // Payload logging wraps the stream, so the .dat entry receives the data as it is read.
            if (US(l)) {
                aStream = new BNK(aStream, ybt, ".dat");
            }

            // Without signing, encryption or compression, only content headers are added around
            // the data. ApplyB64Encoding changes this into a single base64 MIME part.
            if (!(bSigned || bEncrypted || bCompressed)) {
                // Base64-encoded upload without signing, encryption or compression.
                if (K) {
                    // The data goes through eof into one base64 MIME part whose headers (fh) are
                    // appended to RB. The MIC is then taken from that object as SHA-1, whatever
                    // micAlgorithm was before.
                    eof pkcs7 = new eof(aStream, "", 1);
                    BSN outStream = new BSN();
                    // Wrap pkcs7 in the mime msg
                    exY uploadData = new exY(null, vdz);
                    exv mime = new exv();
                    mime.u(2);
                    if (this.u.Equals("")) {
                        mime.i(b.M());
                    }
                    else {
                        mime.i(this.u);
                    }

                    mime.gb(pkcs7);

                    uploadData.fd().Add(mime);
                    uploadData.L(outStream);

                    RB += uploadData.fh();

                    // Load the digest into the bundle.
                    micAlgorithm = SHA1_HASHING;
                    ybh = ewa.C(pkcs7.t(), false);

                    // Flip it to a stream.
                    aStream = ToInputStream(outStream);
                }
                else {
                    // Even with all flags false, the data passes through r.n with the current
                    // micAlgorithm before the plain content headers are added.
                    aStream = r.n(aStream, false, false, false, "", false, micAlgorithm);

                    if (cemMode == 0) {
                        if (!b.D().Equals("")) {
                            if (useQuotesInHeaders) {
                                RB += SyncSmimeEngine.B("Content-Disposition", "Attachment; filename=\"" + b.D() + "\"");
                            }
                            else {
                                RB += SyncSmimeEngine.B("Content-Disposition", "Attachment; filename=" + b.D());
                            }
                        }

                        if (this.u.Equals("")) {
                            RB += SyncSmimeEngine.B("Content-Type", b.M());
                        }
                        else {
                            RB += SyncSmimeEngine.B("Content-Type", this.u);
                        }
                    }
                    else {
                        // Certificate-exchange bodies use the boundary that BuildCemMessage
                        // returned, with or without quotes following useQuotesInHeaders.
                        if (useQuotesInHeaders) {
                            RB += SyncSmimeEngine.B("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
                        }
                        else {
                            RB += SyncSmimeEngine.B("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[0]);
                        }
                    }
                }
            }
            else {
                // cTOut holds the inner content headers that r places inside the protected entity.
                // The outer Content-Type comes back from r.k() afterwards.
                string cTOut = "";
                if (cemMode == 0) {
                    if (this.u.Equals("")) {
                        if (useQuotesInHeaders) {
                            cTOut = SyncSmimeEngine.B("Content-Type", b.M()) + (sendContentTransferEncoding ? SyncSmimeEngine.B("Content-Transfer-Encoding", "binary") : "") + SyncSmimeEngine.B("Content-Disposition", "Attachment; filename=\"" + b.D() + "\"");
                        }
                        else {
                            cTOut = SyncSmimeEngine.B("Content-Type", b.M()) + (sendContentTransferEncoding ? SyncSmimeEngine.B("Content-Transfer-Encoding", "binary") : "") + SyncSmimeEngine.B("Content-Disposition", "Attachment; filename=" + b.D());
                        }
                    }
                    else {
                        // With a multipart type already in u, only that Content-Type is given,
                        // followed by an extra CRLF.
                        cTOut = SyncSmimeEngine.B("Content-Type", this.u) + "\r\n";
                    }
                }
                else {
                    if (useQuotesInHeaders) {
                        cTOut += SyncSmimeEngine.B("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
                    }
                    else {
                        cTOut += SyncSmimeEngine.B("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[0]);
                    }
                }

                if (binarySignature) {
                    r.ne(true);
                }

                // Set the signing parameters.
                r.np(ybs);

                // r reports the outer Content-Type, which has its quotes removed when
                // UseQuotesInHeaders is off and is unfolded with SY before it joins RB.
                aStream = r.n(aStream, bEncrypted, bCompressed, bSigned, cTOut, K, micAlgorithm);
                String ct = r.k();
                if (!useQuotesInHeaders) {
                    ct = ct.Replace("\"", "");
                }

                RB += SY(ct);
            }

            // Store the request info in file for later re-verification
            if (!aa().Equals("") && !aN().Equals("")) {
                yca = ycb;
                if (hashLogNames) {
                    yca = Sr(yca);
                }

                r.k(aa(), aW(), yca, customData);
            }

            // This has to be done after the data has flowthrough.
            if (bCreateStream && US(ybp)) {
                // Tack on the '\r\n' to RB if it isn't there.
                string logRequest = RB;
                while (!logRequest.EndsWith("\r\n\r\n", System.StringComparison.Ordinal)) logRequest += "\r\n";

                // The header copy for the log gets CRLFs appended until it ends in a blank line,
                // so a block ending in one CRLF gets one more. With LogHeadersToSeparateFile,
                // headers go to a .headers entry and the .req wrapper logs only the body.
                if (logHeadersSeparately) ybt.n("." + "headers", logRequest);
                aStream = new BNK(aStream, ybt, ".req", logHeadersSeparately ? null : logRequest, true);
            }

            return aStream;
        }

        /// <summary>
        /// Writes the request to a file instead of posting it. With IncludeHeaders, the body is
        /// buffered first so Content-Length is known, and the bytes from z("POST") come before it.
        /// Otherwise only the body is written, and the header text is kept in messageHeaders for
        /// the MessageHeaders option.
        /// </summary>
        private void WriteRequestToFile(string fileName) {
            BSi o = WS();
            BSC outStream = null;

            try {
                Bhq f2s = new Bhq(fileName);
                outStream = new BSC(f2s);

                if (this.includeHeaders)
                {
                    o = BufferStream(o);
                    // Need to deal with this so we don't corrupt the outgoing message headers by adding a new one in the beginning.
                    Gu("Content-Length: " + encodedLength.ToString() + "\r\n" + RB);

                    byte[] httpHeaders = z("POST");
                    outStream.vK(httpHeaders);

                    byte[] buff = new byte[4096];
                    int bytesRead = 0;
                    while ((bytesRead = o.Af(buff, 0, buff.Length)) > 0) {
                        outStream.WQ(buff, 0, bytesRead);
                    }
                }
                else {
                    byte[] buff = new byte[4096];
                    int bytesRead = 0;
                    long fileSize = 0;

                    while ((bytesRead = o.Af(buff, 0, buff.Length)) > 0) {
                        outStream.WQ(buff, 0, bytesRead);
                        fileSize += bytesRead;
                    }

                    Gu("Content-Length: " + fileSize.ToString() + "\r\n" + RB);
                    messageHeaders = this.E("POST");
                }
            }
            catch (System.Exception e) {
                throw new ewr(614, ewr.n(e));
            }
            finally {
                try {
                    // The MIC is read from r here because no send follows. The temp file from
                    // BufferStream is deleted and both streams are closed even when writing
                    // failed.
                    if (ybh == null) {
                        ybh = this.r.Y();
                    }

                    o.vQ();
                    if (tempFile != null) {
                        try {
                            tempFile.ph();
                            tempFile = null;
                        }
                        catch (System.Exception) {
                        }
                    }
                }
                catch (System.IO.IOException) {
                }
                try {
                    if (outStream != null) outStream.vQ();
                }
                catch (System.IO.IOException) {
                }
            }
        }

        /// <summary>
        /// With an Etag directory, a new etag is built on every call, because etagId is cleared
        /// before Wg runs. Otherwise the request is built and posted directly.
        /// </summary>
        public void Wk() {
            if (ybu.Length > 0) {
                etagId = "";
                Wg();
            }
            else {
                BSi outStream = WS();
                SendRequest(outStream);
            }
        }

        // Lowercase hex encoding.
        private string ToHex(byte[] data) {
            // Two lowercase hex digits per byte, so {0x0a, 0xff} gives "0aff".
            System.Text.StringBuilder hex = new System.Text.StringBuilder(data.Length * 2);
            foreach (byte b in data) {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }

        /// <summary>
        /// Sends through the Etag directory. With no etagId, the request is built once and saved as
        /// four files (.url, .headers, .body, .info) named by the etag. With an etagId, those files
        /// are read back and the stored body is posted again from the offset the server reports.
        /// Returns the etag used.
        /// </summary>
        public string Wg() {
            string hdrs = "";

            if (etagId.Length == 0) {
                // Build EtagId.
                Bhq fEtag = new Bhq(ybu);
                if (!fEtag.pp()) {
                    fEtag.hT();
                }
                Bhq fUrl = Bhq.w(ybu);
                Bhq fHdr = Bhq.w(ybu);
                Bhq fBdy = Bhq.w(ybu);
                Bhq fInf = Bhq.w(ybu);

                // CreateRequest(false) leaves out the request-log wrapper; the stored body is
                // logged later, when it is actually posted.
                BSi tsRQG = this.CreateRequest(false);

                BSC req = null;
                BSC hdr = null;
                BSC url = null;
                BSC inf = null;

                try {
                    req = new BSC(fBdy);
                    byte[] _buf = new byte[4096];
                    int _read = 0;
                    while ((_read = tsRQG.Af(_buf, 0, _buf.Length)) > 0) {
                        req.WQ(_buf, 0, _read);
                    }

                    hdr = new BSC(fHdr);
                    hdrs = RB;
                    hdr.vK(ewa.By(hdrs));

                    url = new BSC(fUrl);
                    url.vK(ewa.By(this.cj()));

                    if (ybh == null) ybh = this.r.Y();

                    // The .info file keeps the message id, MDN address, MIC and options, and
                    // custom data. The resume path reads these back so the receipt can still be
                    // verified.
                    BSL cat = new BSL();

                    cat.fx("<RestartMDNVerificationData>\n");
                    cat.fx("<MessageId>" + ycb + "</MessageId>\n");
                    cat.fx("<MDNTo>" + ybl + "</MDNTo>\n");
                    cat.fx("<OriginalContentMIC>" + this.ax() + "</OriginalContentMIC>\n");
                    cat.fx("<OriginalMDNOptions>" + aW() + "</OriginalMDNOptions>\n");

                    if (!ewa.lP(customData)) {
                        cat.fx("<CustomData>" + customData + "</CustomData>\n");
                    }

                    cat.fx("</RestartMDNVerificationData>\n");

                    inf = new BSC(fInf);
                    inf.vK(ewa.BU(cat.n()));
                }
                catch (System.Exception e) {
                    // On failure, the temp files are deleted before the error is rethrown as 614.
                    fHdr.ph();
                    fBdy.ph();
                    fUrl.ph();
                    fInf.ph();

                    throw new ewr(614, ewr.n(e));
                }
                finally {
                    // A MIC is always present after this step, from r or from a hash of a random
                    // string, so the etag id below can be formed.
                    if (ybh == null) {
                        ybh = this.r.Y();

                        if (ybh == null) {
                            String rndStr = ewa.q();
                            ybh = eiC.Y(ewa.BU(rndStr));
                        }
                    }

                    try {
                        if (tsRQG != null) tsRQG.vQ();
                    }
                    catch (System.IO.IOException) {
                    }
                    try {
                        if (url != null) url.vQ();
                    }
                    catch (System.IO.IOException) {
                    }
                    try {
                        if (req != null) req.vQ();
                    }
                    catch (System.IO.IOException) {
                    }
                    try {
                        if (hdr != null) hdr.vQ();
                    }
                    catch (System.IO.IOException) {
                    }
                    try {
                        if (inf != null) inf.vQ();
                    }
                    catch (System.IO.IOException) {
                    }

                    // Base-64 encode for URL
                    etagId = ewa.g(ewa.By(ybj)) + "_" + ToHex(ybh);

                    if (US(ybr)) {
                        ybt.i("." + "etag", ewa.By(etagId));
                    }

                    // etagId is ewa.g of the AS2To bytes joined with the hex MIC, so the same MIC
                    // for the same AS2To gives the same file names. Each temp file is moved to its
                    // final name, replacing any older copy.
                    string dir = Path.Combine(ybu, etagId);

                    Bhq retFUrl = new Bhq(dir + ".url");
                    if (retFUrl.pp()) {
                        retFUrl.ph();
                    }

                    ewz.i(fUrl, retFUrl);

                    Bhq retFHdr = new Bhq(dir + ".headers");
                    if (retFHdr.pp()) {
                        retFHdr.ph();
                    }

                    ewz.i(fHdr, retFHdr);

                    Bhq retFBody = new Bhq(dir + ".body");
                    if (retFBody.pp()) {
                        retFBody.ph();
                    }

                    ewz.i(fBdy, retFBody);

                    Bhq retFInf = new Bhq(dir + ".info");
                    if (retFInf.pp()) {
                        retFInf.ph();
                    }

                    ewz.i(fInf, retFInf);
                }
            }
            else {
                Bhq fInfo = new Bhq(Path.Combine(ybu, etagId + ".info"));

                // Restoring from the .info file is best effort: any exception is ignored and the
                // current settings stay. Note that UL restores a stored message id verbatim.
                try {
                    if (fInfo.pp()) {
                        // --- Restore the following from a config File ---
                        eix pf = new eix(null, this);
                        pf.Gl(true);
                        pf.Gi(fInfo.hI());

                        if (pf.wM("/RestartMDNVerificationData/CustomData")) {
                            customData = pf.hd();
                        }

                        pf.Gz("/RestartMDNVerificationData/OriginalContentMIC");
                        string mic = pf.hd();
                        if (mic != null) {
                            Uj(mic);
                        }

                        pf.Gz("/RestartMDNVerificationData/OriginalMDNOptions");
                        string options = pf.hd();
                        if (options != null) {
                            Uw(options);
                        }

                        pf.Gz("/RestartMDNVerificationData/MDNTo");
                        string dest = pf.hd();
                        if (dest != null) {
                            UM(dest);
                        }

                        pf.Gz("/RestartMDNVerificationData/MessageId");
                        string msgId = pf.hd();
                        if (msgId != null) {
                            UL(msgId);
                        }
                    }
                }
                catch (System.Exception) {
                }

                if (!ybt.S()) {
                    ybt.L();
                }
                else {
                    ybt.w();
                }

                // Read stored Headers.
                BSi ff = null;
                BSi fg = null;

                try {
                    ff = new BSS(Path.Combine(ybu, etagId + ".headers"));
                    edB ms = new edB();
                    byte[] ca = new byte[4096];
                    int ln;
                    while ((ln = ff.TJ(ca)) > 0) {
                        ms.Ap(ca, 0, ln);
                    }

                    hdrs = ms.t();

                    // The stored URL is used only when no URL is configured at resume time.
                    if (cj().Length == 0) {
                        fg = new BSS(Path.Combine(ybu, etagId + ".url"));

                        ms.B();
                        while ((ln = fg.TJ(ca)) > 0) {
                            ms.Ap(ca, 0, ln);
                        }

                        Rj(ms.t());
                    }
                }
                catch (System.Exception e) {
                    throw new ewr(303, ewr.n(e));
                }
                finally {
                    try {
                        if (ff != null) ff.vQ();
                    }
                    catch (System.IO.IOException) {
                    }
                    try {
                        if (fg != null) fg.vQ();
                    }
                    catch (System.IO.IOException) {
                    }
                }
            }

            // The Etag header goes in front of the stored headers, so the server can tell which
            // earlier transfer this one continues.
            hdrs = SyncSmimeEngine.B("Etag", "\"" + etagId + "\"") + hdrs;
            Gu(hdrs);

            // Disable automatic redirects for this request.
            bool autoRedirect = hb();
            // The a(cj()) call runs with automatic redirects switched off, and the previous
            // setting is restored in finally even if the call throws.
            RF(false);

            try {
                a(cj());
            }
            finally {
                RF(autoRedirect);
            }

            // Attempt to honor a range header.
            Bha retHdrs = new Bha();

            // The Content-Length of that reply is taken as the number of bytes the server already
            // holds. A missing or negative value restarts from 0.
            eLh.n(retHdrs, hy());
            long offset = 0;
            string length = SyncSmimeEngine.M(retHdrs, "Content-Length");
            if (length != null && !length.Equals("")) {
                offset = ewa.BK(length);
            }

            if (offset < 0) {
                offset = 0;
            }

            BSi retFBdy = null;
            try {
                Bhq info = new Bhq(Path.Combine(ybu, etagId + ".body"));
                long fSize = info.pZ();

                // For a 1000-byte body and a reported 400, the range is "bytes 400-999/1000" and
                // the stream skips 400 bytes. A report of 1200 is clamped to 999, and an empty
                // body gives "bytes 0-0/0".
                long end = fSize - 1;
                if (offset >= fSize) {
                    offset = end;
                }

                if (fSize == 0) {
                    offset = 0;
                    end = 0;
                }

                retFBdy = new BSS(info);
                hdrs = SyncSmimeEngine.B("Content-Range", "bytes " + offset.ToString() + "-" + end.ToString() + "/" + fSize.ToString()) + hdrs;

                if (offset > 0) {
                    retFBdy.vW(offset);
                }

                RB = hdrs;

                if (US(ybp)) { //ALWAYS log that data we received if logging is enabled.
                    if (logHeadersSeparately) ybt.n("." + "headers", RB);

                    retFBdy = new BNK(retFBdy, ybt, ".req", logHeadersSeparately ? null : RB, true);
                }
                SendRequest(retFBdy);
            }
            catch (ewr iG) {
                throw iG;
            }
            catch (System.Exception e) {
                throw new ewr(303, ewr.n(e));
            }
            finally {
                try {
                    retFBdy.vQ();
                }
                catch (System.Exception) {
                }
            }

            return etagId;
        }

        /// <summary>
        /// Posts msgData with RB as headers, turns the reply into ybn and verifies it. Any failure
        /// is held in xE so cleanup, failure logging and InSitu files run first; it is thrown at
        /// the end.
        /// </summary>
        private void SendRequest(BSi msgData) // out
        {
            bool alreadyLogged = false;
            // The header capture buffer exists only during an InSitu test. The body capture buffer
            // d is recreated on every send, so Qv never appends to data from an earlier reply.
            if (ycv != null) {
                ycu = new edB();
            }

            d = new edB();
            ewr xE = null;

            try {
                // When hi() is false, the payload is first buffered by BufferStream, in memory or
                // under EncodeToTempDir.
                if (hi()) {
                    Y(msgData);
                }
                else {
                    msgData = BufferStream(msgData);
                    Y(msgData);
                }

                // Do this after, in case of redirect.
                Gu(RB);

                w(cj());

                // The MIC is read from r right after the post, except in Etag mode outside
                // certificate exchange, where Wg fills ybh instead. A MIC already present is kept.
                if ((ybu.Length == 0 || cemMode == 1 || cemMode == 2) && ybh == null) {
                    ybh = r.Y();
                }

                if (US(H)) {
                    ybt.n("." + "log", "\r\nTransmission was successful.\r\n");
                }

                if (ycv != null) {
                    alreadyLogged = true;
                    X("", ycv.M.v, false);

                    if (ycv.M.zcc != null) {
                        X("", ycv.M.zcc, false);
                    }
                }

                // The HTTP reply headers (hy) and body (hF) become the MDN to check.
                // VerifyMdn(false) demands a signed receipt here only for a synchronous MDN
                // request.
                ybn = new Bgo(hy(), hF(), false);
                VerifyMdn(false);

                if (US(H)) {
                    if (!ybl.Equals("") && ybm.Equals("")) {
                        if (!(m.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                            "signed-receipt-protocol", System.StringComparison.Ordinal) == -1)) {
                            ybt.n("." + "log", "The MDN was signed and was successfully verified.");
                        }
                        else {
                            ybt.n("." + "log", "The MDN was successfully verified.");
                        }
                    }
                    else if (!ybm.Equals("")) {
                        ybt.n("." + "log", "Verification of receipt is pending an asynchronous MDN.");
                    }
                }
            }
            catch (System.Exception e) {
                xE = new ewr(e);
            }
            finally {
                // The stream handed over through Y is cleared before msgData is closed and the
                // temp file is deleted.
                Y((BSi)null);

                if (msgData != null) {
                    try {
                        msgData.vQ();
                        msgData = null;
                    }
                    catch (System.IO.IOException) {
                    }
                }
                
                if (tempFile != null) {
                    try {
                        tempFile.ph();
                        tempFile = null;
                    }
                    catch (System.Exception) {
                    }
                }

                // An error held in vdv replaces the one caught here, so it is the one logged and
                // thrown.
                if (vdv != null) xE = vdv;
                if (xE != null) {
                    string errStr = xE.P();
                    ycf = ycf + "[AS2Sender] ERROR: " + errStr + "\r\n";
                    if (US(H)) {
                        ybt.n("." + "log", "\r\n\r\nFAILURE: " + errStr);
                    }

                    if (US(I)) {
                        ybt.n("." + "err", "FAILURE: " + errStr);
                    }

                    // InSitu records not written during a successful transfer are written here
                    // with the error text, and the result of moving the test files is added to the
                    // debug text.
                    if (ycv != null && !alreadyLogged) {
                        if (ycv.M.P != null) {
                            for (int i = 0; i < ycv.M.P.Count; i++) {
                                BKr zcc = (BKr) ycv.M.P[i];
                                X(errStr, zcc, false);
                            }
                        }
                        if (ycv.M.zcc != null) {
                            X(errStr, ycv.M.zcc, false);
                        }

                        X(errStr, ycv.P, false);

                        ycf = ycf + "[AS2Sender, InSitu] Results of moving file: " + ycw.HO(ycv);
                    }
                }

                if (xE != null) throw xE;
            }
        }

        // Converts the buffered output to an input stream.
        public BSi SL(BSN o) {
            // Flushes the buffered output and returns a stream over its bytes; an IOException
            // becomes ewr 751.
            try {
                o.Uv();
                return new BSK(o.B());
            }
            catch (System.IO.IOException e) {
                throw new ewr(e, 751, "Error reading stream.");
            }
        }

        private BSi ToInputStream(BSN o) {
            return SL(o);
        }

        // Decompresses gzip or deflate content.
        public static bool S(byte[] data, string contentEncoding, BSN output) {
            // Decompresses data into output when contentEncoding mentions gzip or deflate, in any
            // case, and returns true. Null or empty data, an empty encoding or another encoding
            // returns false and writes nothing.
            if (data == null || data.Length == 0 || ewa.lP(contentEncoding)) return false;

            contentEncoding = contentEncoding.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (!contentEncoding.Contains("gzip") && !contentEncoding.Contains("deflate")) return false;

            int hOffset = 0;
            // For gzip, the header is skipped by hand: the fixed bytes 31, 139, 8, then the flag
            // byte, then six bytes of modification time, XFL and OS. Optional fields follow
            // according to the flags.
            if (contentEncoding.Contains("gzip")) {
                byte[] gData = data;

                // Stripping the gzip header.
                if ((gData[hOffset++] != 31) || (gData[hOffset++] != 139) ||
                    (gData[hOffset++] != 8)) {
                    throw new ewr(102, "The GZIP header is invalid.");
                }

                {
                    int flg = gData[hOffset++];
                    if ((flg & 208) != 0) {
                        throw new ewr(102, "The GZIP header is invalid.");
                    }

                    for (int skip = 0; skip < 6; skip++) {
                        hOffset++;
                    }

                    // With flag bit 4 set, a two-byte little-endian length follows, and that many
                    // extra bytes are skipped; for bytes 5 and 1 that is 5 + 256 = 261.
                    if ((flg & 4) != 0) {
                        int nB = gData[hOffset++];
                        if (nB == -1) {
                            throw new ewr(102, "The GZIP header is invalid.");
                        }

                        int n1 = (byte)(nB & 255);
                        nB = gData[hOffset++];
                        if (nB == -1) {
                            throw new ewr(102, "The GZIP header is invalid.");
                        }

                        int n2 = (byte)(nB & 255);
                        int n = n1 + (n2 << 8);

                        for (int i = 0; i < n; i++) {
                            hOffset++;
                        }
                    }

                    // Bit 8 (file name) and bit 16 (comment) each skip a zero-terminated string;
                    // bit 2 skips the two-byte header CRC.
                    if ((flg & 8) != 0) {
                        while (hOffset < gData.Length && gData[hOffset++] != 0) {
                        }
                    }

                    if ((flg & 16) != 0) {
                        while (hOffset < gData.Length && gData[hOffset++] != 0) {
                        }
                    }

                    if ((flg & 2) != 0) {
                        hOffset++;
                        hOffset++;
                    }
                }
            }

            // For plain deflate, hOffset stays 0 and the whole buffer is decompressed. The loop
            // writes each chunk and stops once E() reports nothing left.
            ezL temp_decompressor = new ezL();
            byte[] temp_buf = new byte[65536];
            temp_decompressor.E(data, hOffset, data.Length - hOffset);
            int size = 0;

            do {
                size = temp_decompressor.P(temp_buf, 0, temp_buf.Length);
                output.WQ(temp_buf, 0, size);
            } while (temp_decompressor.E() > 0);

            return true;
        }

        public void SQ(BhJ cvu) {
            // Sets the InSitu test directly, as LoadInSituTest would.
            ycv = cvu;
        }

        public void Sj(Bhe value) {
            ycw = value;
        }

        /// <summary>
        /// Writes one InSitu status or upload file. The name is the status directory, the entry's
        /// zcb, "_send" when AS2From equals AS2To, and an extension: ".uld" for uploads, ".sts" for
        /// status, or "_P.sts"/"_N.sts" for pass or fail by whether message is empty. For example
        /// zcb "A1" sent to self gives "A1_send.uld". Entries of kind BKa.x with no message write
        /// nothing.
        /// </summary>
        protected void X(string message, BKv entry, bool isStatus) {
            string dir = ycw.R();

            if (entry.v == BKa.x) {
                if (message.Equals("")) {
                    return;
                }
            }

            dir += entry.zcb; // MyId

            if (G.Equals(ybj) && !G.Equals("")) {
                dir += "_send";
            }

            if (entry is BKr) {
                dir += ".uld";
            }
            else if (isStatus) {
                dir += ".sts";
            }
            else {
                dir += message.Equals("") ? "_P.sts" : "_N.sts";
            }

            byte[] ba;
            if (entry is BKr & !isStatus) {
                if (((BKr)entry).I == BKa.S) {
                    ba = ycu.V();
                }
                else {
                    if (ycv.zch.Count > 1) {
                        try {
                            BKr multi = (BKr)entry;
                            int n = multi.U - 1;
                            string fileName = (string)ycv.zch[n];
                            FileStream fs = new FileStream(Path.Combine(Rk, fileName), FileMode.Open, FileAccess.Read);
                            ba = new byte[fs.Length];
                            fs.Read(ba, 0, (int)fs.Length);
                            fs.Close();
                        }
                        catch {
                            ba = null;
                        }
                    }
                    else {
                        if (b.L() != null && b.L().Length != 0) {
                            ba = b.L();
                        }
                        else if (b.H() != null) {
                            FileStream fs = new FileStream(b.H(), FileMode.Open, FileAccess.Read);
                            ba = new byte[fs.Length];
                            fs.Read(ba, 0, (int)fs.Length);
                            fs.Close();
                        }
                        else {
                            ba = null;
                        }
                    }
                }
            }
            else if (entry is BKr & isStatus && !verifyingIntegrity) {
                if (((BKr)entry).I == BKa.S) {
                    ba = d.V();
                }
                else {
                    ba = ewa.BU(ybn.L());
                }
            }
            else if (entry is BKr & isStatus & verifyingIntegrity) {
                edB edB_zcj = new edB();
                if (((BKr)entry).I == BKa.S) {
                    edB_zcj.Tp((ewa.BU(ybn.j() + "\r\n")));
                }
                edB_zcj.Tp(ybn.w());
                ba = edB_zcj.V();
            }
            else {
                ba = ewa.BU(message);
            }

            // Nothing is written when no bytes were found; otherwise FileMode.Create overwrites a
            // file of the same name.
            if (ba != null) {
                FileStream f = new FileStream(dir, FileMode.Create, FileAccess.Write, FileShare.None);
                f.Write(ba, 0, ba.Length);
                f.Close();
            }
        }
    }
}
