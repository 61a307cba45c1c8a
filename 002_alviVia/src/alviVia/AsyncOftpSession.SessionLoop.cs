/*
 * Runs one OFTP session for an AsyncOftpServerEngine. nM drives a loop over the integer field
 * state: it reads four-byte frame headers, decodes command lengths from them, and sends each
 * received command to a handler that reads fixed-offset text fields from buffer and raises errors
 * or events. Per-session settings (credentials and certificates kept in numbered slots, security
 * level, compression, receipt and hash choices, protocol version) are held in fields and read when
 * the start-file command and the receipt are built. The same state and header fields are shared by
 * the main loop, the reply-wait loops and ToggleReady. Setting finished, as cd() does, stops the
 * loop at its next check.
 */
using System;
using System.Text;
using nsoftware.IPWorksEDIInternal;
using nsoftware.IPWorksEDI;
using System.IO;
using System.Threading.Tasks;
using nsoftware.async;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace alviVia {
	internal sealed partial class AsyncOftpSession : Ku {
		/// <summary>
		/// Engine that created this session. Several members check it for null first; nn and BF
		/// return early without it, while some others use it unchecked.
		/// </summary>
		private AsyncOftpServerEngine owner = null;

		/// <summary>
		/// Body of the current command. ReadAsync grows it by appending chunks, Export reads
		/// replace it with four fresh bytes, and some exchanges set it to null. Handlers read
		/// fixed-offset fields from it, starting at index 5.
		/// </summary>
		private byte[] buffer = JY.bil;
		/// <summary>
		/// First four bytes of the current frame. If bit 7 of byte 0 is set, the frame goes to
		/// OfferData. Otherwise bit 7 of byte 1 chooses between a 16-bit length in bytes 2 and 3
		/// and a 23-bit length in bytes 1 to 3.
		/// </summary>
		private byte[] header = new byte[4];
		private byte[] leftover = JY.bil;
		/// <summary>
		/// protocolVersion starts at 3 and is replaced by the remote's value in ReadStartSession
		/// through BZ. Every Is* helper below also requires it to be at least 3.
		/// </summary>
		private int headerOffset = 0, commandLength = 0, receivedCount = 0, processedCount = 0, receiptVersion = 0, receiptHashAlgorithm = 0, securityLevel = 0, protocolVersion = 3;
        /// <summary>
        /// finished ends the nM loop and closeHandled stops cd() from forcing the close state.
        /// readyFlag is only ever flipped, by ToggleReady, and never assigned directly.
        /// </summary>
        private bool compression = false, extraOption = false, transferActive = false, closeHandled = false, signedReceipt = false, readyFlag = false, busy = false, finished = false, allowIdle = true, acceptFiles = true, spareOption = false;
        private string lastReply = "", statusText = "", originator = "", destination = "", userData = "", pathSeparator = ".";
		/// <summary>
		/// The one element starts as null, so nz returns null until a reply is stored, not an empty
		/// string.
		/// </summary>
		private string[] replies = new string[1];
		private string spareText = "", fileDescription = "", sendFile = "", virtualFile = "";

		private int recordCount = 0, maxRecordSize = 0, creditCount = 0, restartPosition = 0;
		private int recordFormat = 0;
		private long bytesSent = 0, bytesTotal = 0;

		private JaJ inputData = null;
		private No certificate2 = null;
		private No certificate3 = null;
		private No certificate4 = null;
		private No certificate = null;
		private No certificate10 = null;
		private No certificate11 = null;

        /// <summary>
        /// Credential slots 1 to 4 and 10. F, P, t and q write them according to settingIndex.
        /// Index 0 fills slots 1 to 4 together and clears slot 10.
        /// </summary>
        private string host2 = null;
        private int port2 = 0;
        private string user2 = null;
        private string password2 = null;
        private string host10 = null;
        private int port10 = 0;
        private string user10 = null;
        private string password10 = null;
        private string host4 = null;
        private int port4 = 0;
        private string user4 = null;
        private string password4 = null;
        private string host3 = null;
        private int port3 = 0;
        private string user3 = null;
        private string password3 = null;
        private string host1 = null;
        private int port1 = 0;
        private string user1 = null;
        private string password1 = null;

        /// <summary>
        /// Chooses the credential slot that F, P, t and q write. Values other than 0 to 4 and 10
        /// make those setters do nothing.
        /// </summary>
        private int settingIndex = 0;

		/// <summary>
		/// Null means there is no file date. lA stores null for an empty string, bf() resets it to
		/// null, and nW then returns an empty string.
		/// </summary>
		private NC fileDate = null;

		private string extraText = "";

		/// <summary>
		/// startFile is rebuilt by BuildStartFile, after a reset through g(), and then serialized
		/// for sending. receivedStartFile receives the result of that exchange in
		/// SendStartFileAsync.
		/// </summary>
		private JBz startFile = new JBz(), receivedStartFile = new JBz();
		private JMP localSession = new JMP(), remoteSession = new JMP();
		private JMe localFile = new JMe(), remoteFile = new JMe();
		private JMJ endFile = new JMJ();
        private string remoteSsid = "";
        private string remotePassword = "";
        private string remoteCode = "";
        private string remoteVersion = "";
        private bool ackEnabled = false, retryAllowed = false;
        private int fileHashAlgorithm = 1;
        /// <summary>
        /// Protocol position, holding icE values cast to int. Ae() and ToggleReady also compare it
        /// with the literals 2, 6, 7 and 9.
        /// </summary>
        private int state = 0;
		private JaJ uploadStream = null;
		private byte[] uploadBytes = null;
		private JaJ downloadStream = null;
		private byte[] certStore = JY.bil;

		private string certStorePassword = "", certSubject = "";
		private int certStoreType = 0;
		private string cipherName = null;

		/// <summary>
		/// The parent is kept as owner before the base-class setup calls. bf() then clears the file
		/// name, virtual file name, extra text and file date.
		/// </summary>
		internal AsyncOftpSession(AsyncOftpServerEngine parent, System.Net.Sockets.Socket socket, object userState, string address) : base(parent, socket, userState, address) {
			owner = parent;
			JH(4);
            Dz(3305);
            bf();
		}

		public void B(JaJ value) { uploadStream = value; }
		public void o(JaJ value) { downloadStream = value; }
		public JaJ n() { return downloadStream; }
		public JaJ S() { return uploadStream; }
		public JBz g() { return receivedStartFile; }
		public JMP M() { return localSession; }
		public JMP t() { return remoteSession; }
        public int V() { return settingIndex; }
        public void V(int value) { settingIndex = value; }

        /// <summary>
        /// Acts on the slot chosen by settingIndex, copying sendFile into one host or password
        /// field. The ibm.J case also copies the result of ocR() into host2, user4 and password4,
        /// and zeroes all ports and nulls host10 and user10. The ibm.L case and unmatched values
        /// change nothing. Every path returns the certificate that nn() picks.
        /// </summary>
        public async Task<No> j(int value) {
            switch (settingIndex) {
                case (int)ibm.J: {
                        host1 = sendFile;
                        user10 = null;
                        host2 = user4 = password4 = ocR();
                        port10 = 0;
                        port4 = port2 = port3 = port1 = 0;
                        host10 = null;
                        break;
                    }

                case (int)ibm.ByR: {
                        host1 = sendFile;
                        break;
                    }

                case (int)ibm.t: {
                        host2 = sendFile;
                        break;
                    }

                case (int)ibm.f: {
                        password4 = sendFile;
                        break;
                    }

                case (int)ibm.B: {
                        password1 = sendFile;
                        break;
                    }

                case (int)ibm.L: {
                        break;
                    }

            }

            return nn();
        }

        /// <summary>
        /// Writes a host slot. For example, settingIndex 0 with "h" sets host1 to host4 to "h" and
        /// host10 to null, while settingIndex 3 changes only host3.
        /// </summary>
        public void F(string value) {
            switch (settingIndex) {
                case 0: {
                        host4 = host3 = host2 = host1 = value;
                        host10 = null;
                        break;
                    }

                case 1: {
                        host1 = value;
                        break;
                    }

                case 2: {
                        host2 = value;
                        break;
                    }

                case 3: {
                        host3 = value;
                        break;
                    }

                case 4: {
                        host4 = value;
                        break;
                    }

                case 10: {
                        host10 = value;
                        break;
                    }

            }
        }

        /// <summary>
        /// Writes a port slot by the same rule as F: index 0 sets ports 1 to 4 and zeroes port10.
        /// </summary>
        public void P(int value) {
            switch (settingIndex) {
                case 0: {
                        port4 = port3 = port2 = port1 = value;
                        port10 = 0;
                        break;
                    }

                case 1: {
                        port1 = value;
                        break;
                    }

                case 2: {
                        port2 = value;
                        break;
                    }

                case 3: {
                        port3 = value;
                        break;
                    }

                case 4: {
                        port4 = value;
                        break;
                    }

                case 10: {
                        port10 = value;
                        break;
                    }

            }
        }

        /// <summary>
        /// Writes a user slot by the same rule as F: index 0 sets users 1 to 4 and nulls user10.
        /// </summary>
        public void t(string value) {
            switch (settingIndex) {
                case 0: {
                        user4 = user3 = user2 = user1 = value;
                        user10 = null;
                        break;
                    }

                case 1: {
                        user1 = value;
                        break;
                    }

                case 2: {
                        user2 = value;
                        break;
                    }

                case 3: {
                        user3 = value;
                        break;
                    }

                case 4: {
                        user4 = value;
                        break;
                    }

                case 10: {
                        user10 = value;
                        break;
                    }

            }
        }

        /// <summary>
        /// Writes a password slot by the same rule as F: index 0 sets passwords 1 to 4 and nulls
        /// password10.
        /// </summary>
        public void q(string value) {
            switch (settingIndex) {
                case 0: {
                        password4 = password3 = password2 = password1 = value;
                        password10 = null;
                        break;
                    }

                case 1: {
                        password1 = value;
                        break;
                    }

                case 2: {
                        password2 = value;
                        break;
                    }

                case 3: {
                        password3 = value;
                        break;
                    }

                case 4: {
                        password4 = value;
                        break;
                    }

                case 10: {
                        password10 = value;
                        break;
                    }

            }
        }

        public bool C() { return compression; }
        public void g(bool value) { compression = value; }
        public string L() { return pathSeparator; }

        /// <summary>
        /// A null separator is stored as an empty string, so L() never returns null after this
        /// setter runs.
        /// </summary>
        public void BA(string value) {
            if (value == null) {
                value = "";
            }

            pathSeparator = value;
        }

        public int H() { return receiptVersion; }
        public void BB(int value) { receiptVersion = value; }

        /// <summary>
        /// Only 0, 1 and 2 are accepted. Any other value throws Jqo 682 and leaves the current
        /// setting unchanged.
        /// </summary>
        public void Bl(int value) {
            if (value < 0 || value > 2) throw new Jqo(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            receiptHashAlgorithm = value;
        }

        public int Y() { return fileHashAlgorithm; }

        /// <summary>
        /// Same 0 to 2 range check as Bl. The stored value is returned by Y(), which nM tests
        /// against icz values.
        /// </summary>
        public void Bo(int value) {
            if (value < 0 || value > 2) throw new Jqo(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            fileHashAlgorithm = value;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to the hash names, and any other value to an empty string.
        /// PrepareReceiptAsync passes the result to startFile.W.
        /// </summary>
        private string HashName(int algorithm) {
        if (algorithm == 0) return "SHA1"; else if (algorithm == 1) return "SHA256"; else if (algorithm == 2) return "SHA512"; else return "";
        }

        public int z() { return maxRecordSize; }
        public void Bj(int value) { maxRecordSize = value; }

        public string ne() { return fileDescription; }
        public void BN(string value) { fileDescription = value; }

        /// <summary>
        /// The session counts as ready only while readyFlag is true and state equals 2. ToggleReady
        /// changes both of these.
        /// </summary>
        public override bool Ae() { return (readyFlag && (state == 2)); }

        /// <summary>
        /// Picks the certificate slot by owner.D(). Values 0 and 1 both give the main certificate,
        /// 2, 3, 4, 10 and 11 give their own slots, and anything else or a missing owner gives
        /// null.
        /// </summary>
        public No nn() {
            if (owner == null) return null;
            switch (owner.D()) {
                case 0: {
                        return certificate;
                    }

                case 1: {
                        return certificate;
                    }

                case 2: {
                        return certificate2;
                    }

                case 3: {
                        return certificate3;
                    }

                case 4: {
                        return certificate4;
                    }

                case 10: {
                        return certificate10;
                    }

                case 11: {
                        return certificate11;
                    }

            }

            return null;
        }

        /// <summary>
        /// Stores into the slot that owner.D() names. Value 0 fills the main slot and slots 2 to 4
        /// together and clears slots 10 and 11. Unlisted values and a missing owner store nothing.
        /// </summary>
        public void BF(No value) {
            if (owner == null) return;
            switch (owner.D()) {
                case 0: {
                        certificate4 = certificate3 = certificate2 = certificate = value;
                        certificate10 = certificate11 = null;
                        break;
                    }

                case 1: {
                        certificate = value;
                        break;
                    }

                case 2: {
                        certificate2 = value;
                        break;
                    }

                case 3: {
                        certificate3 = value;
                        break;
                    }

                case 4: {
                        certificate4 = value;
                        break;
                    }

                case 11: {
                        certificate11 = value;
                        break;
                    }

                case 10: {
                        certificate10 = value;
                        break;
                    }

            }
        }

        public string nU() { return certSubject; }

        /// <summary>
        /// Builds a certificate from the current store type, store bytes, password and the new
        /// subject, then stores it through BF, so the slot depends on owner.D(). Afterwards
        /// certSubject is overwritten with what cert.YE() returns. Set the store and password
        /// before calling this.
        /// </summary>
        public void Bc(string value) {
            certSubject = value;
            No cert = new No(certStoreType, certStore, certStorePassword, certSubject);
            BF(cert);
            certSubject = cert.YE();
        }

        public byte[] nA() { return certStore; }
        public void Bm(byte[] value) { certStore = JqY.w(value); }
        public void S(byte[] value, int offset, int length) { certStore = JqY.S(value, offset, length); }
        public int nS() { return certStoreType; }
        public void Bd(int value) { certStoreType = value; }
        public string np() { return certStorePassword; }
        public void BP(string value) { certStorePassword = value; }
        public bool ng() { return acceptFiles; }
        public void BK(bool value) { acceptFiles = value; }
        public bool nf() { return ackEnabled; }
        public void Bt(bool value) { ackEnabled = value; }
        public bool nO() { return retryAllowed; }
        public void BI(bool value) { retryAllowed = value; }

        /// <summary>
        /// Main receive loop. It runs until finished is set or a close state returns early. Each
        /// pass looks at state, handles the command in buffer, and then moves state back to J to
        /// await the next header, or to ByI when a handler left it at w.
        /// </summary>
        public async Task nM() {
            // When owner.k() is true and the local session's value differs from destination, the
            // session reports iek.Ag and returns without opening.
            if (IsPartnerMismatch()) {
                FireError((int)iek.Ag, owner.H((int)iek.Ag));
                if (owner != null && owner.q_()) owner.Cn().Bi(true);
                return;
            }

            // When owner.q_() is false, a file hash choice of icz.J needs receiptVersion 2 or
            // more, and icz.M needs 3 or more. Otherwise this throws before any session state
            // changes.
            if (owner != null && !owner.q_()) {
                if ((Y() == (int)icz.J && receiptVersion < 2) || (Y() == (int)icz.M && receiptVersion < 3)) {
                    throw new JqK((int)iek.tx);
                }
            }

            // A session already at icE.q is closed straight away instead of being opened.
            if (state == (int)icE.q) {
                state = (int)icE.ByI;
                InvokeOnClose();
                return;
            }

            state = (int)icE.J;
            await OpenSessionAsync();
            closeHandled = false;

            // owner.Q here is paired with owner.i in the finally below. Both get
            // AsyncOftpServerEngine.V, so the second call runs even if the loop throws.
            if (owner != null) owner.Q(AsyncOftpServerEngine.V);
            try {
                while (!finished) {
                    // With Zj() at 0 while waiting for a header, the loop moves to icE.B.
                    if (Zj() == 0 && state == (int)icE.J) state = (int)icE.B;
                    switch (state) {
                        case (int)icE.q: {
                                state = (int)icE.ByI;
                                InvokeOnClose();
                                return;
                            }

                        case (int)icE.L: {
                                Import(buffer, 0, buffer.Length, false);

                                state = (int)icE.J;
                                break;
                            }

                        // NU() may change state. Only the header branch below is taken when it
                        // leaves state at anything but B.
                        case (int)icE.J: {
                                Boolean received = NU();
                                if (received == true) {
                                    if ((state == (int)icE.B)) {
                                        state = (int)icE.ByR;
                                        buffer = new byte[4];
                                        Export(buffer, 0, buffer.Length);
                                    } else {
                                        // Example: header 0x00 0x80 0x01 0x02 has byte 0 bit 7
                                        // clear and byte 1 bit 7 set, so state becomes t and
                                        // commandLength is 1*256+2 = 258.
                                        if ((header[0] & 128) != 0) {
                                            OfferData(JY.i(header, 0, 4), header[0]);
                                        } else {
                                            if ((header[1] & 128) != 0) {
                                                state = (int)icE.t;
                                                commandLength = ((header[2] & 255) * 256) + (header[3] & 255);
                                            } else {
                                                // Example: header 0x00 0x01 0x00 0x10 gives
                                                // (1*65536)+(0*256)+16 = 65552. Byte 1 is masked
                                                // with 127 so its flag bit is not counted in the
                                                // length.
                                                state = (int)icE.f;
                                                commandLength = ((header[1] & 127) * 65536) + ((header[2] & 255) * 256) + (header[3] & 255);
                                            }
                                            // The counters are reset after the import so the next
                                            // body read starts from zero. With a zero length
                                            // nothing is imported.
                                            if (commandLength > 0) Import(buffer, 0, buffer.Length, true);
                                            receivedCount = 0;
                                            processedCount = 0;
                                        }
                                    }
                                } else {
                                    state = (int)icE.J;
                                }
                                break;
                            }

                        case (int)icE.ByI: {
                                ToggleReady();
                                break;
                            }

                        // Each handler case has the same shape: work only on a non-empty buffer,
                        // call bd() and bp(), parse, and catch any exception so it becomes an
                        // error event labelled with the command name. The loop keeps running after
                        // such an error.
                        case (int)icE.ByR: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        // An eight-byte buffer is read as a start-session. Any
                                        // other length is read as text and then passed to ajZ().
                                        if (buffer.Length == 8) {
                                            ReadStartSession();
                                            ake();
                                        }
                                        else {
                                            ReadText();
                                            ajZ();
                                        }
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling ATTRIBUTES: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                // ake() runs here for every ATTRIBUTES pass, including after the
                                // start-session branch already called it.
                                ake();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                        case (int)icE.y: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        ihe();

                                        // FireACK runs only when Zz() is false, and before the
                                        // negative-answer parse that ends by throwing.
                                        if (!Zz()) FireACK();

                                        HandleNegativeAnswer();
                                        ajv();
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling FILE_TRANSFER_BUFFER: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                // This follow-up call runs even when the try block above failed.
                                // If it leaves state at w, the loop moves to ByI instead of
                                // waiting for another header.
                                ajv();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                        // USER_DATA, SP_DATA and CD_CHANGE_DIRECTORY are handled the same way: the
                        // whole buffer goes to OfferCommand with its first byte as the command
                        // code.
                        case (int)icE.D: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        ReadText();

                                        OfferCommand(buffer, buffer[0]);
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling USER_DATA: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                state = (int)icE.J;
                                break;
                            }

                        case (int)icE.c: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        ReadText();

                                        OfferCommand(buffer, buffer[0]);
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling SP_DATA: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                state = (int)icE.J;
                                break;
                            }

                        case (int)icE.A: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        ReadText();
                                        OfferCommand(buffer, buffer[0]);
                                        // bT() runs only if OfferCommand did not throw.
                                        bT();
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling END_ANSWER: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                ajt();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                        // A SESSION_CLOSE body is parsed by HandleSessionEnd, which reports the
                        // reason as an error and clears transferActive.
                        case (int)icE.w: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        HandleSessionEnd();
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling SESSION_CLOSE: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                ajt();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                        case (int)icE.F: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        ReadText();

                                        OfferCommand(buffer, buffer[0]);
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling CD_CHANGE_DIRECTORY: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                state = (int)icE.J;
                                break;
                            }

                        // The END_FILE_ACK case skips bp() but parses the buffer with the
                        // negative-answer reader, so an error event is fired for it too.
                        case (int)icE.B: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        HandleEndFileNegativeAnswer();
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling END_FILE_ACK: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                ajt();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                        case (int)icE.E: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();

                                        HandleEndFileNegativeAnswer();
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling END_FILE_NEGATIVE_ANSWER: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                ajt();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                        case (int)icE.G: {
                                if (buffer.Length != 0) {
                                    try {
                                        bd();
                                        bp();
                                        HandleSessionEnd();
                                    } catch (System.Exception ex) {
                                        Jqo error = new Jqo((int)iek.cU, "Error handling SESSION_CLOSE_NEGATIVE_ANSWER: " + ex.Message);
                                        FireError((int)error.bB, error.Message);
                                    }
                                }

                                ajt();
                                if (state == (int)icE.w) {
                                    state = (int)icE.ByI;
                                    break;
                                }

                                state = (int)icE.J;
                                break;
                            }

                    }
                }
            } finally {
                // Runs on every exit from the loop. Because ToggleReady flips readyFlag rather
                // than setting it, readiness here depends on how many toggles already happened
                // during the session.
                ToggleReady();
                if (owner != null) owner.i(AsyncOftpServerEngine.V);
            }
        }

        public bool nJ() { return localSession.n(); }
        public void Bs(bool value) { localSession.i(value); }
        public string nx() { return localSession.o(); }
        public void Be(string value) { localSession.g(value); }
        public string nt() { return destination; }
        public void BW(string value) { destination = value; }
        public string nV() { return localSession.D(); }
        public void Br(string value) { localSession.k(value); }
        public bool nb() { return signedReceipt; }
        public void Bq(bool value) { signedReceipt = value; }
        public string nI() { return userData; }
        public void Bg(string value) { userData = value; }
        public string nr() { return nQ(); }
        public void BU(string value) { By(value); }
        public string nQ() { return originator; }
        public void By(string value) { originator = value; }
        public string nC() { return remoteSsid; }
        public void Bh(string value) { remoteSsid = value; }
        public int nL() { return localSession.a(); }
        public void Bx(int value) { localSession.o(value); }
        /// <summary>
        /// True unless bp() returns 3.
        /// </summary>
        public bool nd() { return bp() != 3; }
        public int nH() { return protocolVersion; }

        /// <summary>
        /// Keeps the local session object at the same protocol version as this field.
        /// ReadStartSession goes through this method.
        /// </summary>
        public void BZ(int value) {
            protocolVersion = value;
            localSession.S(value);
        }

        /// <summary>
        /// Below version 2 the date is formatted with a fixed US pattern, parsed again and then
        /// formatted with owner.H(). From version 2 it is formatted with owner.H() directly.
        /// </summary>
        public string nW() {
            if (fileDate == null) return "";
            else if (protocolVersion < 2) {
                string text = fileDate.M("MM/dd/yyyy HH:mm:ss");
                return new NC(NC.h(text, false)).M(owner.H());
            } else {
                return fileDate.M(owner.H());
            }
        }

        /// <summary>
        /// An empty string clears the date. Any other text is parsed by NC.h and must be parseable.
        /// </summary>
        public void lA(string value) {
            fileDate = value.Length == 0 ? null : new NC(NC.h(value, false));
        }

        public int nK() { return recordFormat; }

        /// <summary>
        /// Values outside 0 to 3 are stored as 0, so 5 becomes 0.
        /// </summary>
        public void lB(int value) {
            if (value < 0 || value > 3) value = 0;
            recordFormat = value;
        }

        public int nY() { return securityLevel; }
        public void ll(int value) { securityLevel = value; }

        public void lo(bool value) {
            localFile.dj(value);
            remoteFile.dj(value);
        }

        /// <summary>
        /// Returns the first reply, or an empty string only when the array has no elements.
        /// </summary>
        public string nz() { return replies.Length != 0 ? replies[0] : ""; }
        public string Ue() { return cipherName; }
        public void lV(string value) { cipherName = value; }
        public int Un() { return localFile.j(); }

        /// <summary>
        /// The null checks here mean a missing localFile is ignored rather than causing an
        /// exception. Un() and UU() have no such check.
        /// </summary>
        public void lj(int value) {
            if (localFile != null) localFile.C(value);
        }

        public string UU() { return localFile.D(); }

        public void lN(string value) {
            if (localFile != null) localFile.P(value);
        }

        /// <summary>
        /// Clears the per-file fields so the next start file is not built with the previous file's
        /// name, date or extra text.
        /// </summary>
        public override void bf() {
            sendFile = virtualFile = "";
            fileDate = null;
            extraText = "";
        }

        /// <summary>
        /// Close handling. When owner.DV() is true and the session is not ready, it reports iek.tx,
        /// marks the session finished and toggles readiness. Otherwise, unless closeHandled is set,
        /// it sets finished and puts state at w so nM stops after its current pass.
        /// </summary>
        internal override async Task cd() {
            if (owner != null) {
                if (owner.DV()) {
                    // owner.Cn().Bi(true) runs only while the loop is still running.
                    if (!finished) owner.Cn().Bi(true);

                    if (!Ae()) {
                        Jqo ex = new Jqo((int)iek.tx, owner.H(((int)iek.tx)));
                        FireError(((int)ex.bB), ex.Message);
                        finished = true;
                        ToggleReady();
                        return;
                    }
                }
            }

            if (!closeHandled) {
                finished = true;
                state = (int)icE.w;
                startFile.g();
            }
        }

        /// <summary>
        /// owner.F() on the packet decides whether packet.C() runs first. The packet's VG() value
        /// is pushed on context around the bl call and popped after it.
        /// </summary>
        protected internal override async Task<string> U(Jqu packet) {
            if (packet.F() != 0) packet.C();
            context.Push(packet.VG());
            string result = bl(packet.iD());
            context.Pop();
            return result;
        }

        public async Task lc(int value) {

        }

        /// <summary>
        /// A non-negative result fires the connected and logged-in events and reads until state
        /// leaves J. At() runs only when the session is then ready and has a file description.
        /// Every other outcome toggles readiness.
        /// </summary>
        private async Task RunAsync(int result) {
            if (result >= 0) {
                FireConnected(0, "");
                FireLoggedIn(0, "");
                while (state == (int)icE.J) {
                    await ReadAsync();
                }
                if ((Ae() && fileDescription != "")) {
                    await At();
                } else {
                    ToggleReady();
                }
            } else {
                ToggleReady();
            }
        }

        /// <summary>
        /// Resets the per-read flags and then does one read. The read is either a four-byte header
        /// forwarded through mN, or a chunk from nk(Zj()) appended to buffer. Which one depends on
        /// readiness, owner.Db() and, in ByR, on settingIndex.
        /// </summary>
        private async Task ReadAsync() {
            imu = false;
            isD = false;
            iyO = false;
            Vw = true;
            Vk = 0;

            if (state == (int)icE.q) {
                state = (int)icE.ByI;
                InvokeOnClose();
            }

            // Reads exactly four bytes into a zeroed packet. A short read returns without
            // forwarding anything, so mN only ever receives complete headers.
            async Task ReadAndPutBytesInStream() {
                Jqu packet = new Jqu(new byte[] { 0, 0, 0, 0 });
                int count = packet.G(0);
                count = await sm(count, packet.An());
                if (count != 4) {
                    return;
                }
                await mN(26, packet.An(), 0, 4);
            }
            // A ready session, or one whose owner.Db() is any of the five listed Jv values, reads
            // only headers here.
            if ((Ae() || (owner != null && owner.Db() == (int)Jv.J) || (owner != null && owner.Db() == (int)Jv.Z) || (owner != null && owner.Db() == (int)Jv.g) || (owner != null && owner.Db() == (int)Jv.k) || (owner != null && owner.Db() == (int)Jv.h))) {
                await ReadAndPutBytesInStream();
            } else {
                if (state == (int)icE.ByR) {
                    switch (settingIndex) {
                        // For the ibm.t and ibm.f slots, ByR input is appended and ioN is always
                        // told 4, whatever the chunk size.
                        case (int)ibm.t:
                        case (int)ibm.f: {
                                // A null or empty chunk returns at once, leaving buffer and every
                                // counter unchanged.
                                byte[] chunk = await nk(Zj());
                                if (chunk == null || chunk.Length == 0) return;

                                if (buffer.Length == 0) {
                                    buffer = chunk;
                                }
                                else {
                                    // Example: a 3-byte buffer plus a 5-byte chunk gives an 8-byte
                                    // buffer with the old bytes first. That size then makes the
                                    // ByR case in nM read a start-session.
                                    byte[] combined = new byte[buffer.Length + chunk.Length];
                                    Array.Copy(buffer, combined, buffer.Length);
                                    Array.Copy(chunk, 0, combined, buffer.Length, chunk.Length);
                                    buffer = combined;
                                }

                                ioN(4);

                                break;
                            }
                        // For the ibm.J and ibm.B slots, a header read is followed by adding the
                        // whole buffer length to receivedCount. Other settingIndex values do
                        // nothing in ByR.
                        case (int)ibm.J:
                        case (int)ibm.B: {
                                await ReadAndPutBytesInStream();
                                receivedCount += buffer.Length;
                                ioN(buffer.Length);
                                break;
                            }

                    }
                } else {
                    byte[] chunk = await nk(Zj());
                    if (chunk == null || chunk.Length == 0) return;

                    if (buffer.Length == 0) {
                        buffer = chunk;
                    }
                    else {
                        byte[] combined = new byte[buffer.Length + chunk.Length];
                        Array.Copy(buffer, combined, buffer.Length);
                        Array.Copy(chunk, 0, combined, buffer.Length, chunk.Length);
                        buffer = combined;
                    }
                }
            }
        }

        /// <summary>
        /// Flips readyFlag and moves states 7 and 9, and state 6 when idle is not allowed, back to
        /// 2. If the session is then ready, At() is started. Two calls in a row restore the
        /// original flag.
        /// </summary>
        private void ToggleReady() {
            readyFlag = !readyFlag;
            if (state == 7) state = 2;
            if ((state == 6 && !allowIdle) || (state == 9)) state = 2;
            if (Ae()) At();
        }

        private bool IsCompressed() {
            return compression && protocolVersion >= 3;
        }

        private bool IsSignedReceipt() {
            return signedReceipt && protocolVersion >= 3;
        }

        /// <summary>
        /// Signing is on for security levels 2 and 3, and encryption (next helper) for 1 and 3.
        /// Level 3 therefore turns on both, and any non-zero level counts as secured. Each helper
        /// gives false below protocol version 3 whatever the settings.
        /// </summary>
        private bool IsSigned() {
            return (securityLevel == 2 || securityLevel == 3) && protocolVersion >= 3;
        }

        private bool IsEncrypted() {
            return (securityLevel == 1 || securityLevel == 3) && protocolVersion >= 3;
        }

        private bool IsSecured() {
            return (securityLevel != 0 && protocolVersion >= 3);
        }

        /// <summary>
        /// The check applies only when owner.k() is true. The compared strings must match exactly.
        /// </summary>
        private bool IsPartnerMismatch() {
            if (owner != null && owner.k()) {
                return (!nV().Equals(nt()));
            } else {
                return false;
            }
        }

        private bool OwnerRequiresReceipt() {
            return owner != null && owner.F();
        }

        /// <summary>
        /// Size in whole kilobytes by integer division, from the upload stream if one is set,
        /// otherwise from the file at sendFile. For example, 2047 bytes gives 1. A failure fires
        /// error 688 and counts as 0.
        /// </summary>
        private int GetSendSizeKb() {
            if (uploadStream != null) {
                try {
                    return (uploadStream.Qe() / 1024);
                } catch (System.Exception ex) {
                    FireError(688, "Failed to get the size of upload stream.(" + Jqo.B(ex) + ")");
                    return 0;
                }
            } else {
                try {
                    return (int)(new Jox(sendFile).S() / 1024);
                } catch (System.Exception ex) {
                    FireError(688, "Failed to get the size of sending file.(" + Jqo.B(ex) + ")");
                    return 0;
                }
            }
        }

        /// <summary>
        /// Resets startFile and fills it from the current settings. Version 3 adds size, security,
        /// receipt, compression and description fields. The size fields get one more than
        /// GetSendSizeKb, so an empty file is sent as 1 and a 2047-byte file as 2.
        /// </summary>
        private void BuildStartFile() {
            startFile.g();
            startFile.n(virtualFile);
            startFile.C(fileDate, protocolVersion);
            startFile.i(destination);
            startFile.E(originator);
            // Record format is sent as 0 whenever the data is secured or compressed, and the JMg.P
            // value is computed with that same flag.
            startFile.a((IsSecured() || IsCompressed()) ? 0 : recordFormat);
            startFile.F(JMg.P(recordFormat, IsCompressed() || IsSecured(), maxRecordSize));

            if (extraText.Length > 0) startFile.Y(extraText, protocolVersion);

            if (protocolVersion != 3) {
                startFile.M(GetSendSizeKb() + 1);
                startFile.cn(restartPosition);
            } else {
                // GetSendSizeKb runs once for each size field, so the file is measured twice and a
                // failure fires error 688 twice.
                startFile.M(GetSendSizeKb() + 1);
                startFile.z(GetSendSizeKb() + 1);
                startFile.cn(restartPosition);
                startFile.ci(securityLevel);

                // The receipt code is 2*hash + 1 + receiptVersion. For example, version 1 with
                // SHA256 (1) gives 4. A receiptVersion other than 0 or 1 leaves the field as the
                // reset in g() left it.
                if (IsSecured() || IsSignedReceipt()) {
                    switch (receiptVersion) {
                        case 0: {
                            if (receiptHashAlgorithm == 0)
                                startFile.cE(1);
                            else if (receiptHashAlgorithm == 1)
                                startFile.cE(3);
                            else if (receiptHashAlgorithm == 2)
                                startFile.cE(5);
                            else throw new Jqo(682, "Invalid receipt hash algorithm.");
                            break;
                        }

                        case 1: {
                            if (receiptHashAlgorithm == 0)
                                startFile.cE(2);
                            else if (receiptHashAlgorithm == 1)
                                startFile.cE(4);
                            else if (receiptHashAlgorithm == 2)
                                startFile.cE(6);
                            else throw new Jqo(682, "Invalid receipt hash algorithm.");
                            break;
                        }

                    }
                } else {
                    // Without security or a signed receipt, the code is 0.
                    startFile.cE(0);
                }

                startFile.cS(IsCompressed() ? 1 : 0);
                // The second flag is 0 only when the data is neither secured nor compressed.
                // Security alone sets it to 1.
                if (!IsSecured() && !IsCompressed()) {
                    startFile.cj(0);
                } else {
                    startFile.cj(1);
                }

                startFile.j((IsSignedReceipt()) ? "Y" : "N");
                startFile.S(fileDescription);
            }
        }

        /// <summary>
        /// Serializes startFile and passes it through isF, Rj and Fy. The result is written through
        /// localFile.E and isW, and that answer is stored into receivedStartFile. Finally a status
        /// of igc.g or igc.J is recorded there, depending on whether localFile.U() equals icP.g.
        /// </summary>
        private async Task SendStartFileAsync(JBr transfer) {
            msc();

            byte[] data;
            MemoryStream stream;

            data = startFile.BM();

            isF();
            Rj();
            data = Fy(data);

            // The MemoryStream is read-only and exposes its buffer, and it wraps data without
            // copying.
            stream = new MemoryStream(data, 0, data.Length, false, true);
            receivedStartFile.BC(await isW(localFile.E(stream)), true);
            msc();

            receivedStartFile.cd((int)icP.g == localFile.U() ? (int)igc.g : (int)igc.J);
        }

        /// <summary>
        /// A null target is passed on as null. Otherwise the target is wrapped and the binary flag
        /// is true only when localFile.y() is the very JZD.J or JZD.w object, compared by
        /// reference.
        /// </summary>
        private async Task<JaJ> ReceiveDataAsync(JaJ target) {
            JaJ wrapped;

            if (target == null) wrapped = null; else wrapped = new JaP(new JBQ(target, true, false), 0);
            return await StoreDataAsync(wrapped, localFile.D(), target != null
                                       ? Object.ReferenceEquals(localFile.y(), JZD.J) ||
                                         Object.ReferenceEquals(localFile.y(), JZD.w)
                                       : false);
        }

        /// <summary>
        /// A null stream does not parse data. Instead it takes the name as a date and returns what
        /// the XML filter processor's MX(true) gives. A non-null stream is parsed between isF and
        /// Rj, dated from the parser, and passed to nP. That stream must be an xPM or the casts
        /// throw.
        /// </summary>
        private async Task<JaJ> StoreDataAsync(JaJ stream, string name, bool binary) {
            NC date;

            if (stream == null) {
                date = new NC(NC.h(name, false));
                return await new AsyncXmlFilterProcessor(this, stream, date).MX(true);
            }

            JqB parser = new JqB(-1, true);

            WebTransfer progress = this;

            try {
                // progress is this session, so the progress start and the VS() in the finally
                // always run. VS() runs even when parsing throws.
                if (progress != null) progress.ProgressStart(progress.iSN.bf(), stream.Qe(), 0);

                parser.P(stream, binary);
                isF();
                iRn(parser);
                Rj();

                // owner.H() is used when there is an owner, otherwise the core default.
                date = parser.I.dG((owner != null ? owner.H() : IPWorksEDICore.JO.xc()));
                await nP(date, ((xPM)stream).bN(), ((xPM)stream).Y(), ((xPM)stream).bx().n());
            } finally {
                if (progress != null) progress.VS();
            }

            return stream;
        }

        /// <summary>
        /// Prepares a session run by clearing the finished flag and counters and copying iym into
        /// signedReceipt, then fires either connected or accepted. finished is cleared before the
        /// busy check, so nM's loop still starts after an iek.tW error is reported here.
        /// </summary>
        private async Task OpenSessionAsync() {
            ou();
            isD = false;

            signedReceipt = iym;
            finished = false;
            Vk = 0;

            // A session that is already ready or busy reports iek.tW and returns before the owner
            // call and the events.
            if (Ae() || busy) {
                Jqo ex = new Jqo((int)iek.tW, owner.H(((int)iek.tW)));
                FireError(((int)ex.bB), ex.Message);
                return;
            }

            if (owner != null && owner.q_()) owner.Cn().Bi(true);

            if (OM()) FireConnected(0, "");
            else FireAccepted();

            return;
        }

        /// <summary>
        /// Bit 7 marks the last part, bit 6 the flag, and the low six bits the length. For example,
        /// last, flag and length 70 give 128+64+(70&amp;63) = 198, so lengths above 63 wrap.
        /// </summary>
        private byte MakeHeader(bool last, bool flag, int length) {
            int value = 0;
            value += (last) ? 128 : 0;
            value += (flag) ? 64 : 0;
            value += (length & 63);
            return (byte)value;
        }

        /// <summary>
        /// Encoding 0 sends the existing buffer unchanged. Encodings 1 to 5 pass UTF-8 bytes
        /// through Fr between isF and Rj. Encoding 6 keeps the low byte of each character. Anything
        /// else throws.
        /// </summary>
        private async Task SendTextAsync(int encoding, string text) {
            if (encoding == 0) {
                OfferData(buffer, MakeHeader(true, true, buffer.Length));
            }
            else {
                byte[] encoded;

                if (encoding >= 1 && encoding <= 5) {
                    isF();
                    encoded = Fr(System.Text.Encoding.UTF8.GetBytes(text));
                    Rj();
                } else if (encoding == 6) {
                    encoded = new byte[text.Length];

                    for (int i = 0; i < text.Length; i++)
                        encoded[i] = (byte)text[i];

                } else {
                    throw new System.Exception("Invalid encoding");
                }

                // The two-byte prefix holds the length high byte first. For example, 300 bytes
                // gives 1 and 44. The frame flag is set only below protocol version 3.
                int length = encoded.Length;
                byte[] message = new byte[2 + length];
                message[0] = (byte)(length / 256);
                message[1] = (byte)(length % 256);

                JY.j(encoded, 0, message, 2, length);

                buffer = null;
                OfferData(message, MakeHeader(true, (protocolVersion >= 3) ? false : true, 2));
            }
        }

        /// <summary>
        /// Builds originator from the owner's result plus the remote file and end-file strings,
        /// serializes startFile through Fy, and writes it via localFile. It then records remote
        /// identity fields and waits for the reply in the same loop as WaitForReplyAsync. Readiness
        /// is toggled at the end.
        /// </summary>
        private async Task SendEndFileAsync(int value) {
            originator = (owner != null) ? owner.E(Y(JqY.A(value, 8)[(int)iao.B])) : "";
            byte[] data;

            remoteSession.C((long)localFile.j());
            // The sequence is local, so every call numbers the remote file 1.
            long sequence = 0;
            remoteFile.dE(++sequence);
            originator += remoteFile.rO();

            String name = localFile.D();
            // A "0" pad is sent only for protocol versions iba.g and iba.k. The end-file name is
            // the virtual file name, or the local file's name when that is empty.
            bool padded = ((protocolVersion == (int)iba.g) || (protocolVersion == (int)iba.k));
            endFile.P((virtualFile.Length == 0 ) ? name : virtualFile, (padded) ? "0" : "");

            originator += endFile.uQ();
            data = startFile.BW();

            msc();
            isF();
            data = Fy(data);

            MemoryStream stream = new MemoryStream(data, 0, data.Length, false, true);
            localSession.C(await isW(localFile.E(stream)), true);

            msc();

            remoteSsid = localFile.D();
            remotePassword = localSession.rO();
            remoteCode = Y(JqY.A(value, 8)[(int)iao.h ]);
            remoteVersion = Y(JqY.A(value, 8)[(int)iao.Z ]);

            //Wait for the OK.

            Vk = 0;

            // The importer is reset before the reply is read, as in the other wait loops.
            remoteSession.S();
            Import((JaJ)(null), 8, true);
            Import(buffer, 0, buffer.Length, true);

            receivedCount = 0;
            processedCount = 0;
            // The loop keeps going only while state stays J and each header has bit 7 of byte 0
            // set. A four-byte reply must start with 0 or 1; any other first byte fires a protocol
            // error and stops.
            do {
                Boolean received = NU();
                if (received == false)
                    break;
                if ((state == ((int)icE.B)) || (state == ((int)icE.ByR))) {
                    state = (int)icE.ByR;
                    buffer = new byte[4];
                    Export(buffer, 0, buffer.Length);
                    if (!(buffer[0] == 1 || buffer[0] == 0)) {
                        Jqo ex = new Jqo((int)iek.cU, "OFTP protocol error");
                        FireError((int)ex.bB, ex.Getmessage());
                        break;
                    }

                    buffer = null;
                }

                if ((state == ((int)icE.q))) {
                    state = (int)icE.ByI;
                    InvokeOnClose();
                    break;
                }

                // A header without the data bit still has its state and command length decoded, as
                // in nM, but the wait then stops with a protocol error.
                if ((header[0] & 128) == 0) {
                    state = (header[1] & 128) == 0 ? (int)icE.f : (int)icE.t;
                    commandLength = (header[1] & 128) == 0 ? commandLength = (int)(((header[1] & 127) * 65536) + ((header[2] & 255) * 256) + (header[3] & 255)) : commandLength = (int)(((header[2] & 255) * 256) + (header[3] & 255));

                    Jqo ex = new Jqo((int)iek.cU, "OFTP Protocol Error");
                    FireError((int)ex.bB, ex.Getmessage());
                    break;
                }
                if ((state != ((int)icE.J))) break;
            } while (true);

            ToggleReady();
        }

        /// <summary>
        /// Parses the start-session already in buffer, then reads the reply under the same rules as
        /// SendEndFileAsync's loop, but without toggling readiness at the end. buffer must hold the
        /// start-session when this is called.
        /// </summary>
        private async Task WaitForReplyAsync() {
            ReadStartSession();

            Vk = 0;
            remoteSession.S();
            Import(null, 8, true);
            Import(buffer, 0, buffer.Length, true);

            receivedCount = 0;
            processedCount = 0;

            do {
                Boolean received = NU();
                if (received == false)
                    break;
                if ((state == ((int)icE.B)) || (state == ((int)icE.ByR))) {
                    state = (int)icE.ByR;
                    buffer = new byte[4];
                    Export(buffer, 0, buffer.Length);
                    if (!(buffer[0] == 1 || buffer[0] == 0)) {
                        Jqo ex = new Jqo((int)iek.cU, "OFTP protocol error");
                        FireError((int)ex.bB, ex.Getmessage());
                        break;
                    }
                    buffer = null;
                }

                if ((state == ((int)icE.q))) {
                    state = (int)icE.ByI;
                    InvokeOnClose();
                    break;
                }

                if ((header[0] & 128) == 0) {
                    state = (header[1] & 128) == 0 ? (int)icE.f : (int)icE.t;

                    commandLength = (header[1] & 128) == 0 ? commandLength = (int)(((header[1] & 127) * 65536) + ((header[2] & 255) * 256) + (header[3] & 255)) : commandLength = (int)(((header[2] & 255) * 256) + (header[3] & 255));
                    Jqo ex = new Jqo((int)iek.cU, "OFTP Protocol Error");
                    FireError((int)ex.bB, ex.Getmessage());
                    break;
                }

                if ((state != ((int)icE.J))) break;
            } while (true);
        }

        /// <summary>
        /// Parses the remote start-session from offset 4 of buffer and copies its values into the
        /// local session. The protocol version is adopted first, so the version 3 test below uses
        /// the remote's version. A value of a() above 999 throws Jqo 671 before Bx runs.
        /// </summary>
        private void ReadStartSession() {
            remoteSession.j(buffer, 4);
            BZ(remoteSession.L());
            remoteSsid = remoteSession.D();
            remotePassword = remoteSession.o();
            localSession.C(remoteSession.E());
            localSession.R(remoteSession.w());
            if (remoteSession.a() > 999) {
                throw new Jqo(671, "OFTP protocol error.");
            }
            Bx(remoteSession.a());
            if (protocolVersion == 3) {
                Bs(remoteSession.n());
            }
        }

        /// <summary>
        /// Reads the start-session, then takes one of two paths. Signed security levels, a signed
        /// receipt or an owner that requires one skip the four unsigned steps. With a signed
        /// receipt, the start file instead gets the cipher-name length (only when compressed),
        /// receiptVersion+1 and the hash name.
        /// </summary>
        private async Task PrepareReceiptAsync() {
            ReadStartSession();
            ioP();

            bool skip = false;

            int dayNumber;
            string stamp = "";
            // When rT() is true the stamp comes from fileDate, which must then be set. Otherwise
            // it comes from the local clock, with "UTC" appended when JMg.AF approves the time.
            if (rT()) {
                dayNumber = JMg.lT(fileDate);
                stamp = fileDate.M("yyyyMMddHHmmss");
            } else {
                DateTime now = DateTime.Now;
                dayNumber = JMg.lT(now);
                stamp = now.ToString("yyyyMMddHHmmss");

                if (JMg.AF(now)) stamp += "UTC";
            }

            // Unlike IsSigned, this level test ignores the protocol version, so levels 2 and 3
            // skip the steps even below version 3.
            if ((securityLevel == 2 || securityLevel == 3) || IsSignedReceipt() || OwnerRequiresReceipt()) {
                skip = true;
            }
            retryAllowed = false;

            if (!skip) {
                oX();
            }

            if (!skip) {

                pC();
            }
            if (!skip) {
                // oo() is part of the unsigned path only for versions iba.h and iba.Z.
                if ((protocolVersion == (int)iba.h || protocolVersion == (int)iba.Z)) {
                    oo();
                }
            }
            if (!skip) {
                sE();
            }

            if (skip) {
                if (IsSignedReceipt()) {
                    startFile.IR(IsCompressed() ? cipherName.Length : 0);
                    startFile.k(receiptVersion + 1);
                    startFile.W(HashName(receiptHashAlgorithm));
                    startFile.fL(ss(JqY.bee));
                }
            }
        }
        
        /// <summary>
        /// Opens the session and reads until nothing more arrives or state reaches w. A close state
        /// at icE.q is moved to ByI, but the loop still goes on reading.
        /// </summary>
        private async Task AcceptAsync() {
            ou();
            pz();

            state = (int)icE.J;
            await OpenSessionAsync();

            do {
                Boolean received = NU();
                if (received == false)
                    break;
                if ((state == ((int)icE.q))) {
                    state = (int)icE.ByI;
                    InvokeOnClose();
                }

                // Loops until the session-close state, or until nothing more is received.
                if ((state == ((int)icE.w))) break;
            } while (true);
            return;
        }

        private void ReadText() {
            string text = JqY.UC(buffer, 5, buffer.Length - 5);
        }

        /// <summary>
        /// Reads a two-digit reason at offset 5 and a retry flag at offset 7. For version 3, it
        /// also reads a three-digit text length at offset 8 and text from offset 11. Every path
        /// throws Jqo 671, so callers get the result only as an exception. Digits that do not parse
        /// make int.Parse throw first.
        /// </summary>
        private void HandleNegativeAnswer() {
            int reason = int.Parse(JqY.UC(buffer, 5, 2));
            string retry = JqY.UC(buffer, 7, 1);
            if (JqY.KQ(retry, "y")) {
                retryAllowed = true;
            }

            String message;

            if (protocolVersion == 3) {
                int length = int.Parse(JqY.UC(buffer, 8, 3));

                // With text present the message is "reason: text", for example "4: denied".
                if (length > 0) {
                    string text = length > 0 ? JqY.UC(buffer, 11, length) : "";
                    throw new Jqo(671, reason.ToString() + ": " + text);
                }
            }

            message = JMg.k(reason);

            // Reason 13 replaces whatever JMg.k gave with a fixed overwrite message.
            if (reason == 13) message = "File exists and overwrite is set to false.";

            throw new Jqo(671, message);
        }

        /// <summary>
        /// Builds the container from ik(), calling hC() once and retrying if the first result is
        /// empty. It names the local file, sends the start file, waits for the reply, runs the
        /// version-specific data phase, then polls sd until it ends or state reaches B, E, G or y.
        /// The start and end transfer events wrap the whole run.
        /// </summary>
        private async Task TransferAsync() {
            JBr transfer = new JBr();
            string status;

            bool secured, padded;
            secured = rA(startFile.fO());
            padded = true;

            // For secured version iba.h, padding depends on the remote version string. Other
            // versions pad unless the version is iba.J.
            if (secured && protocolVersion == (int)iba.h) {
                padded = remoteVersion == "0840";
            }

            byte[] data;

            rj();

            //Build CONTAINER which will be sent.
            data = ik();

            if (data.Length == 0) {
                hC();
                data = ik();
            }

            // An empty container is reported as iek.btG, but the transfer still goes ahead.
            if (data.Length == 0) {
                Jqo ex = new Jqo((int)iek.btG, "No data sent.");
                FireError((int)ex.bB, ex.Getmessage());
            }

            if (protocolVersion == (int)iba.h) {
                localFile.P(Nl(), (padded) ? "0" : "" );
            } else {
                localFile.P(Nl(), (protocolVersion == (int)iba.J) ? "" : "0");
            }

            InvokeOnStartTransfer(new StartTransferEventArgs(localFile.D(), Uu));
            //Send to server.
            await SendStartFileAsync(transfer);

            await WaitForReplyAsync();

            // Versions iba.J, iba.g and iba.k use mc(); every other version uses hX().
            if (((protocolVersion == (int)iba.J) || (protocolVersion == (int)iba.g)) || (protocolVersion == (int)iba.k))
                await mc();
            else
                await hX();

            status = transfer.sU();
            do {
                Boolean more = sd(status);
                if (more == false)
                    break;
                if (((((state == ((int)icE.B)) || (state == ((int)icE.E))) || (state == ((int)icE.G))) || (state == ((int)icE.y))))
                    break;
            } while (true);
            InvokeOnEndTransfer(new EndTransferEventArgs(localFile.D(), transfer.lB()));
            transfer.MI();
            transfer = null;
        }

        /// <summary>
        /// Maps the two-digit reason at offset 5 to a message. For version 3 buffers longer than 10
        /// bytes, it appends the text that follows a three-digit length at offset 7. It then fires
        /// an error code chosen by reason and clears transferActive.
        /// </summary>
        private void HandleSessionEnd() {
            int reason = int.Parse(JqY.UC(buffer, 5, 2));
            string message = "";
            switch (reason) {
                case 1: message += "Command not recognized."; break;
                case 2: message += "Protocol violation."; break;
                case 3: message += "Invalid client SSID code."; break;
                case 4: message += "Invalid client password."; break;
                case 5: message += "Local site emergency close down."; break;
                case 6: message += "Command contained invalid data."; break;
                case 7: message += "Exchange Buffer size error."; break;
                case 8: message += "Resources not available."; break;
                case 9: message += "Timeout."; break;
                case 10: message += "Mode or capabilities incompatible."; break;
                case 11: message += "Invalid challenge response."; break;
                case 12: message += "Secure authentication requirements incompatible"; break;
                case 99: message += "Unspecified OFTP protocol error."; break;
            }

            // Example: reason 4 with text "bad" gives "Invalid client password. (bad)", which is
            // fired as 677.
            if (protocolVersion == 3 && buffer.Length > 10) {
                int length = int.Parse(JqY.UC(buffer, 7, 3));
                string text = JqY.UC(buffer, 10, length);
                if (text.Length > 0) message = message + " (" + text + ")";
            }

            // Reasons 3, 4 and 9 have their own codes, and the other listed reasons use 671. An
            // unlisted reason fires nothing but still clears transferActive.
            switch (reason) {
                case 3:
                    FireError(675, message);
                    break;
                case 4:
                    FireError(677, message);
                    break;
                case 9:
                    FireError(201, message);
                    break;
                case 1:
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 99:
                    FireError(671, message);
                    break;
            }

            transferActive = false;
        }

        /// <summary>
        /// Always fires 671 with a message such as "[EFNA:5] " followed by JMg.g's text for reason
        /// 5, plus any version 3 text read as in HandleSessionEnd. It also clears transferActive.
        /// </summary>
        private void HandleEndFileNegativeAnswer() {
            int reason = int.Parse(JqY.UC(buffer, 5, 2));
            string message = "[EFNA:" + reason.ToString() + "] ";
            message += JMg.g(reason);

            if (protocolVersion == 3 && buffer.Length > 10) {
                int length = int.Parse(JqY.UC(buffer, 7, 3));
                string text = JqY.UC(buffer, 10, length);
                if (text.Length > 0) message = message + " (" + text + ")";
            }

            FireError(671, message);
            transferActive = false;
        }

        /// <summary>
        /// Returns the low six bits of the first byte, the same field MakeHeader fills. For
        /// example, 0xC5 gives 5. The array must not be empty.
        /// </summary>
        private static int GetLength(byte[] data) {
            short value = (short)(data[0] & 255);
            return (byte)(value & 63);
        }

        /// <summary>
        /// Receives data into downloadStream, raises the data-out event, and runs TransferAsync. It
        /// then calls UY() when UD() is 0, and afterwards either awaits Uz(), when suZ() asked for
        /// a negative answer on an unsecured transfer, or calls UX().
        /// </summary>
        private async Task UploadAsync() {
            certSubject = ip(port1, certStore, certStorePassword);

            // The transfer counts as secured when startFile.fO() is false. Otherwise rA decides.
            // For version iba.h the remote version string then replaces that result.
            bool secured = startFile.fO() ? rA(startFile.fO()) : true;

            if (secured && protocolVersion == (int)iba.h) secured = remoteVersion == "0840";
            bool sendNegative = false;
            if (!secured) {
                sendNegative = suZ();
            }

            JBr transfer = new JBr();
            JaJ received = await ReceiveDataAsync(downloadStream);

            // When iSk is set, the event goes through InvokeOn with that target. Otherwise the
            // plain data-out invoker is used.
            if (iSk != null) InvokeOn(ref YTk, iSk, received, "OnDataOut"); else InvokeOnDataOut(received);

            //Receive.
            await TransferAsync();

            //Process output, abort on fail.
            if (UD() == 0) {
                UY();
            }

            //Send EFNA if required.
            if (sendNegative)
                await Uz();
            else
                UX();

            //Clear the output buffer.
            transfer.MI();
            transfer = null;
        }

        /// <summary>
        /// Like UploadAsync, but it raises the data-out event for uploadStream, sets certSubject
        /// from jb on downloadStream, and ends without the negative-answer step.
        /// </summary>
        private async Task DownloadAsync() {
            JBr transfer = new JBr();

            if (iSk != null) InvokeOn(ref YTk, iSk, uploadStream, "OnDataOut"); else InvokeOnDataOut(uploadStream);

            certSubject = jb(port1, downloadStream);

            //Receive.
            await TransferAsync();

            //Process output, abort on fail.
            if (UD() == 0) {
                UY();
            }

            //Clear the output buffer.
            transfer.MI();
            transfer = null;
        }

        /// <summary>
        /// Concatenates the command and argument bytes, wraps them with retryAllowed and the store
        /// password, and imports them. If ys(0) returns non-zero, it returns at once with that
        /// result. Otherwise it sends, waits for a reply, sets result to 1, and returns im() with
        /// the length bits of certStore's first byte.
        /// </summary>
        private async Task<string> SendCommandAsync(string command, string argument) {
            int result = 0;

            byte[] payload;
            JBr transfer = new JBr();

            using (var ms = new MemoryStream()) {
                // Exactly command.Length and argument.Length bytes are written. The arrays from
                // iei.nO must be at least that long, or Write throws.
                ms.Write(iei.nO(command), 0, command.Length);
                ms.Write(iei.nO(argument), 0, argument.Length);
                payload = ms.ToArray();
            }

            int attempts = 0;
            JaR stream = new JaR(payload, retryAllowed, certStorePassword);
            certSubject = ip(port1, stream, certStorePassword);

            // The do-while(false) body runs once. The break after ys lets the non-zero result skip
            // the send and wait.
            do {
                //Upload.
                Vk = 0;
                remoteSession.S();
                Import((JaJ)(null), 8, true);
                Import(stream, 0, (int)stream.Length, true);

                result = ys(0);
                if (result != 0) break;

                // Sending stops when sd reports no more work or state reaches J, B, ByR or q.
                do {
                    bool more = sd(transfer.sU());
                    if (more == false)
                        break;

                    if (((((state == ((int)icE.J)) || (state == ((int)icE.B))) || (state == ((int)icE.ByR))) || (state == ((int)icE.q)))) break;
                } while (true);

                transfer.MI();

                //Wait for the OK.
                receivedCount = 0;
                processedCount = 0;
                // The wait stops when input runs out, on ByI or close, on a non-data header, or
                // when state leaves J, B and ByR. The third pass still in those states forces
                // state to w.
                do {
                    Boolean more = NU();
                    if (more == false)
                        break;

                    if ((state == ((int)icE.ByI))) break;

                    if ((state == ((int)icE.q))) {
                        state = (int)icE.ByI;
                        InvokeOnClose();
                        break;
                    }

                    if ((header[0] & 128) == 0) {
                        state = (header[1] & 128) == 0 ? (int)icE.f : (int)icE.t;
                        commandLength = (header[1] & 128) == 0 ? commandLength = (int)(((header[1] & 127) * 65536) + ((header[2] & 255) * 256) + (header[3] & 255)) : commandLength = (int)(((header[2] & 255) * 256) + (header[3] & 255));

                        Jqo ex = new Jqo((int)iek.cU, "OFTP protocol error.");
                        FireError((int)ex.bB, ex.Getmessage());
                        break;
                    }

                    if ((state != ((int)icE.J)) && (state != ((int)icE.B)) && (state != ((int)icE.ByR)) && (state != ((int)icE.q))) break;
                    ++attempts;

                    if (attempts == 3) {
                        state = (int)icE.w;
                        break;
                    }
                } while (true);

                // If the wait ended in any state other than q, ByI or w, the session moves to y
                // and resets startFile and buffer.
                if ((state != ((int)icE.q)) && (state != ((int)icE.ByI)) && (state != ((int)icE.w))) {
                    state = (int)icE.y;
                    startFile.g();
                    buffer = null;
                }

                result = 1;
            } while (false);

            return im(GetLength(certStore), result, 0);
        }

        /// <summary>
        /// Imports the given byte range wrapped with the store password, then drives sd until it
        /// reports no more work or state reaches J, B, ByR or q. It does not wait for a reply.
        /// </summary>
        private async Task SendDataAsync(byte[] data, int offset, int length) {
            JBr transfer = new JBr();
            JaR stream = new JaR(data, offset, length, certStorePassword, null);
            certSubject = ip(port1, stream, certStorePassword);

            //Upload.
            Vk = 0;
            remoteSession.S();
            Import(null, 8, true);
            Import(stream, 0, ((int)stream.Length), true);

            do {
                Boolean more = sd(transfer.sU());
                if (false == more)
                    break;

                if ((state == (int)icE.J) ||
                    (state == (int)icE.B) ||
                    (state == (int)icE.ByR) ||
                    (state == (int)icE.q)) break;
            } while (true);

            transfer.MI();
        }

        /// <summary>
        /// When imu is set, owner.ProcessTail() runs before the data is passed to the owner through
        /// ib and rI.
        /// </summary>
        public async override Task N(byte[] data, bool last) {
            if (imu) owner.ProcessTail();

            owner.rI(ib(data, 0, data.Length));
        }
        
        /// <summary>
        /// The base call is started but not awaited, so owner.oC() can begin before it finishes.
        /// </summary>
        public async override Task W(int code, string message) {
            _ = base.W(code, message);
            await owner.oC();
        }

    }
}
