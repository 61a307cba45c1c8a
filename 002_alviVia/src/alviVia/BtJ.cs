/*
 * Runs one side of an OFTP connection over a socket accepted by a BtN owner. Incoming bytes are
 * framed in Qv, and TrackPacket then updates the protocol state number and flips the speaker role
 * on each 'R'. ProcessPacket then dispatches on the command byte at packet index 4. Outgoing
 * packets go through SendCommand or a hand-built Bte, then SendPacket, which runs TrackPacket as
 * well, so both directions drive the same state. Public calls such as g, B and pk enter RunAction,
 * which holds the vdz lock and may pump vb() until the peer's replies move the state. Files are
 * signed, compressed and encrypted into temp files by EncodeStream before sending, and received
 * files are undone in reverse order by DecodeFile. Most events are forwarded to the owner tagged
 * with base.A.
 */
using alviVia;
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace alviVia {
   /// <summary>
   /// Every event and certificate lookup goes to the BtN passed to the constructor; several paths
   /// call owner methods without a null check, so a working instance needs a non-null owner.
   /// </summary>
   internal sealed class BtJ : etJ {
 BtN owner = null;
      /// <summary>
      /// Holds the whole packet being processed, including its 4-byte header, so the command letter
      /// is at index 4 and payload fields start at index 5.
      /// </summary>
      private byte[] packet = ewY.h;
      /// <summary>
      /// Collects the 4 header bytes, which may arrive split over several reads; bytes 1 to 3 carry
      /// the total packet length, header included.
      /// </summary>
      private byte[] packetHeader = new byte[4];
      /// <summary>
      /// Keeps the 20 random bytes sent encrypted in an 'A' packet, so the peer's 'S' reply
      /// (command 83) can be compared against them.
      /// </summary>
      private byte[] challengeData = ewY.h;
      private int packetOffset = 0;
      private int headerOffset = 0;
      /// <summary>
      /// Qv's framing state: 0 while reading the header, 1 while reading the rest of the packet.
      /// </summary>
      private int readState = 0;
      /// <summary>
      /// RunAction saves this value and restores it in a finally block, so nested actions such as
      /// oZ(4) from ProcessPacket leave the outer value intact.
      /// </summary>
      private int currentAction = 0;
      private int encryptionAlgorithm = 0;
      private int receiptHashAlgorithm = 0;
      private int securityLevel = 0;
      /// <summary>
      /// Many checks treat 3 as the level that allows security, compression, signed receipts and
      /// the longer numeric fields; their error texts call it OFTP 2.0. Values below 2 select the
      /// old date handling and forbid command 78.
      /// </summary>
      private int protocolVersion = 3;
      private bool compression = false;
      private bool overwrite = false;
      private bool transferActive = false;
      private bool fileReceived = false;
      private bool signedReceipt = false;
      private bool isSpeaker = false;
      private bool receivingFile = false;
      private bool sendingFile = false;
      /// <summary>
      /// Set by the owner's reply in ProcessEndFile; it selects the Y/N of the '4' answer and
      /// whether a received 'R' triggers a receipt.
      /// </summary>
      private bool fileAccepted = true;
      /// <summary>
      /// Read when a 'P' arrives while this side is speaker: true sends 'R' at once to hand the
      /// turn back.
      /// </summary>
      private bool changeDirectionOnReady = true;
      /// <summary>
      /// Cleared by B before it waits, and set when a 'P' (command 80) arrives, which lets B
      /// return.
      /// </summary>
      private bool readyToReceive = false;
      private string encodedFileName = "";
      private string processedSendFile = "";
      private string originator = "";
      private string destination = "";
      private string tempPath = "";
      private string downloadDirectory = ".";
      /// <summary>
      /// A one-element array so that the owner's l callback can replace the local path in place; gh
      /// reads element 0.
      /// </summary>
      private string[] localFile = new String[1];
      private string receiveTempFile = "";
      /// <summary>
      /// A description of the file being sent.
      /// </summary>
      private string fileDescription = "";
      private string sendFilePath = "";
      private string virtualFileName = "";
      /// <summary>
      /// Counts data packets received since the last credit packet; ProcessData sends 'C' and
      /// resets it when it reaches the credit window ga().
      /// </summary>
      private int creditCounter = 0;
      private int maxRecordSize = 0;
      private int recordCount = 0;
      private int restartPosition = 0;
      private int recordFormat = 0;
      private long bytesSent = 0;
      private long bytesReceived = 0;
      private BSi receiveStream = null;
      private etP encryptionCert = null;
      private etP signerCert = null;
      private etP receiptSignerCert = null;
      private etP authenticationCert = null;
      private etP extraEncryptionCert = null;
      private etP extraSignerCert = null;
      private string decryptStore = null;
      private int decryptStoreType = 0;
      private string decryptStorePassword = null;
      private string decryptSubject = null;
      private string extraStore = null;
      private int extraStoreType = 0;
      private string extraStorePassword = null;
      private string extraSubject = null;
      private string receiptStore = null;
      private int receiptStoreType = 0;
      private string receiptStorePassword = null;
      private string receiptSubject = null;
      private string signingStore = null;
      private int signingStoreType = 0;
      private string signingStorePassword = null;
      private string signingSubject = null;
      private string authStore = null;
      private int authStoreType = 0;
      private string authStorePassword = null;
      private string authSubject = null;
      private int certificateIndex = 0;
      private edz fileDateTime = null;
      private string sendingFileDateTime = "";
      private BtB outgoingFile = new BtB();
      private BtB incomingFile = new BtB();
      private BtM localSession = new BtM();
      private BtM remoteSession = new BtM();
      private Btd outgoingReceipt = new Btd();
      private Btd incomingReceipt = new Btd();
      private Btw endSession = new Btw();
      private string remoteSsidCode = "";
      private string remotePassword = "";
      private string rejectCode = "";
      private string rejectReason = "";
      private bool retryLater = false;
      private bool retryRequested = false;
      private int fileHashAlgorithm = 1; // SHA256 
      /// <summary>
      /// Protocol state, written by TrackPacket and ToggleSpeaker: 1 after command 73, 2 ready
      /// after our session packet, 3 start file, 4 accepted, 5 end file, 6 end-file answer, 7
      /// receipt, 8 end session, 9 refused. Ul() reports ready only at 2 while speaking.
      /// </summary>
      private int state = 0;
      private BSi uploadStream = null;
      private byte[] uploadData = null;
      private BSi downloadStream = null;
      /// <summary>
      /// In-memory certificate store used by P together with certStoreType, certPassword and
      /// certSubject; the per-role stores below are used by w(int) instead.
      /// </summary>
      private byte[] certStore = ewY.h;
      private string certPassword = "";
      private string certSubject = "";
      private int certStoreType = 0;
      private string fileNameFormat = null;
      /// <summary>
      /// Uz is given the number of bytes still expected, as Qv shows, so 4 starts the connection by
      /// waiting for a packet header; vm clears any leftover send settings.
      /// </summary>
      internal BtJ(BtN server, Socket socket, Object userState, String connectionId) : base (server, socket, userState, connectionId){
         owner = server;
         Uz(4);
         Ur(3305);
         vm();
      }
      public override void Th(BSi stream) {
         uploadStream = stream;
      }
      public void a(BSi stream) {
         downloadStream = stream;
      }
      public BSi k() {
         return downloadStream;
      }
      public BSi g() {
         return uploadStream;
      }
      public BtB R() {
         return incomingFile;
      }
      public BtM q() {
         return localSession;
      }
      public BtM C() {
         return remoteSession;
      }
      public int o() {
         return certificateIndex;
      }
      public void o(int index) {
         certificateIndex = index;
      }
      /// <summary>
      /// Builds a certificate for a role from that role's stored settings: 0 and 1 both use the
      /// authentication store, 2 decrypt, 3 signing, 4 receipt and 10 extra. When nothing is
      /// stored, the owner's X supplies one; otherwise the built one is passed to owner.C. Without
      /// an owner the result is null when no store is set.
      /// </summary>
      public etP w(int index) {
         etP cert = null;
         switch (index) {
            case 0:
               if (authStore != null) cert = new etP(authStoreType, authStore, authStorePassword, authSubject);
               break;
            case 1:
               if (authStore != null) cert = new etP(authStoreType, authStore, authStorePassword, authSubject);
               break;
            case 2:
               if (decryptStore != null) cert = new etP(decryptStoreType, decryptStore, decryptStorePassword, decryptSubject);
               break;
            case 3:
               if (signingStore != null) cert = new etP(signingStoreType, signingStore, signingStorePassword, signingSubject);
               break;
            case 4:
               if (receiptStore != null) cert = new etP(receiptStoreType, receiptStore, receiptStorePassword, receiptSubject);
               break;
            case 10:
               if (extraStore != null) cert = new etP(extraStoreType, extraStore, extraStorePassword, extraSubject);
               break;

         }
         if (owner != null) {
            if (cert == null)
               cert = owner.X(index);
            else
               owner.C(cert);
         }
         return cert;
      }
      /// <summary>
      /// Stores a setting for the role chosen by certificateIndex. Index 0 sets all four main roles
      /// at once and clears the extra role, so setting 0 after 10 discards the extra store. Other
      /// indexes change only their own role. Values such as 11 are ignored. S, B and Y below follow
      /// the same pattern.
      /// </summary>
      public void n(string store) {
         switch (certificateIndex) {
            case 0:
               signingStore = decryptStore = authStore = receiptStore = store;
               extraStore = null;
               break;
            case 1:
               authStore = store;
               break;
            case 2:
               decryptStore = store;
               break;
            case 3:
               signingStore = store;
               break;
            case 4:
               receiptStore = store;
               break;
            case 10:
               extraStore = store;
               break;
         }
      }
      public void S(int storeType) {
         switch (certificateIndex) {
            case 0:
               authStoreType = decryptStoreType = signingStoreType = receiptStoreType = storeType;
               extraStoreType = 0;
               break;
            case 1:
               authStoreType = storeType;
               break;
            case 2:
               decryptStoreType = storeType;
               break;
            case 3:
               signingStoreType = storeType;
               break;
            case 4:
               receiptStoreType = storeType;
               break;
            case 10:
               extraStoreType = storeType;
               break;
         }
      }
      public void B(string password) {
         switch (certificateIndex) {
            case 0:
               authStorePassword = decryptStorePassword = signingStorePassword = receiptStorePassword = password;
               extraStorePassword = null;
               break;
            case 1:
               authStorePassword = password;
               break;
            case 2:
               decryptStorePassword = password;
               break;
            case 3:
               signingStorePassword = password;
               break;
            case 4:
               receiptStorePassword = password;
               break;
            case 10:
               extraStorePassword = password;
               break;
         }
      }
      public void Y(string subject) {
         switch (certificateIndex) {
            case 0:
               authSubject = decryptSubject = signingSubject = receiptSubject = subject;
               extraSubject = null;
               break;
            case 1:
               authSubject = subject;
               break;
            case 2:
               decryptSubject = subject;
               break;
            case 3:
               signingSubject = subject;
               break;
            case 4:
               receiptSubject = subject;
               break;
            case 10:
               extraSubject = subject;
               break;
         }
      }
      public bool S() {
         return compression;
      }

      public void R(bool value) {
         compression = value;
      }
      public String i() {
         return downloadDirectory;
      }
      public void k(string path) {
         if (path == null) {
            path = "";
         }
         downloadDirectory = path;
      }
      public int a() {
         return encryptionAlgorithm;
      }
      public void u(int algorithm) {
         encryptionAlgorithm = algorithm;
      }
      /// <summary>
      /// Values outside 0 to 2 throw error 682 and leave the setting unchanged; BuildStartFile
      /// pairs the value with encryptionAlgorithm to choose the cipher suite number.
      /// </summary>
      public void E(int algorithm) {
         if (algorithm < 0 || algorithm > 2)
            throw new ewr(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
         receiptHashAlgorithm = Convert.ToInt32(algorithm);
      }
      public int u() {
         return fileHashAlgorithm;
      }
      public void L(int algorithm) {
         if (algorithm < 0 || algorithm > 2)
            throw new ewr(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
         fileHashAlgorithm = Convert.ToInt32(algorithm);
      }
      /// <summary>
      /// Gives the digest name handed to the signer in EncodeStream; the setters keep the field
      /// between 0 and 2, so the empty default is not reached through them.
      /// </summary>
      private string HashAlgorithmName(int algorithm) {
         switch (algorithm) {
            case 0:
               return "SHA1";
            case 1:
               return "SHA256";
            case 2:
               return "SHA512";
            default:
               return "";
         }
      }
      public int n() {
         return maxRecordSize;
      }
      public void C(int size) {
         maxRecordSize = size;
      }
      public string F() {
         return fileDescription;
      }
      public void D(string description) {
         fileDescription = description;
      }
      /// <summary>
      /// Sending is allowed only while this side holds the speaker role and the state is the ready
      /// value 2; action 7 waits on this to learn that a transfer cycle has ended.
      /// </summary>
      public override bool Ul() {
         return isSpeaker && state == 2;
      }
      /// <summary>
      /// Returns the certificate held for the role number given by owner.cn(), where 0 and 1 both
      /// give the authentication certificate. Unlike the store setters, role 11 is the extra signer
      /// and role 10 the extra encryption certificate. Unknown roles and a missing owner give null.
      /// </summary>
      public etP w() {
         if (owner == null)
            return null;
         switch (owner.cn()) {
            case 0:
            case 1:
               return authenticationCert;
            case 2:
               return encryptionCert;
            case 3:
               return signerCert;
            case 4:
               return receiptSignerCert;
            case 11:
               return extraSignerCert;
            case 10:
               return extraEncryptionCert;
         }
         return null;
      }
      /// <summary>
      /// Stores a certificate for the role given by owner.cn(); role 0 assigns it to all four main
      /// roles and clears both extra certificates. Without an owner nothing is stored.
      /// </summary>
      public void j(etP cert) {
         if (owner == null)
            return;
         switch (owner.cn()) {
            case 0:
               authenticationCert = encryptionCert = signerCert = receiptSignerCert = cert;
               extraEncryptionCert = extraSignerCert = null;
               break;
            case 1:
               authenticationCert = cert;
               break;
            case 2:
               encryptionCert = cert;
               break;
            case 3:
               signerCert = cert;
               break;
            case 4:
               receiptSignerCert = cert;
               break;
            case 11:
               extraSignerCert = cert;
               break;
            case 10:
               extraEncryptionCert = cert;
               break;
         }
      }
      public string L() {
         return certSubject;
      }
      /// <summary>
      /// Builds a certificate from the in-memory store and the given subject, files it under the
      /// owner's current role through j, then replaces certSubject with the value the certificate
      /// reports from Ul().
      /// </summary>
      public void P(string subject) {
         certSubject = subject;
         etP cert = new etP(certStoreType, certStore, certPassword, certSubject);
         j(cert);
         certSubject = cert.Ul();
      }
      public byte[] gk() {
         return certStore;
      }
      public void oa(byte[] store) {
         certStore = ewa.j(store);
      }
      public void k(byte[] store, int offset, int length) {
         certStore = ewa.B(store, offset, length);
      }
      public int gg() {
         return certStoreType;
      }
      public void oo(int storeType) {
         certStoreType = storeType;
      }
      public string gp() {
         return certPassword;
      }
      public void om(string password) {
         certPassword = password;
      }
      public bool gb() {
         return changeDirectionOnReady;
      }
      public void ow(bool value) {
         changeDirectionOnReady = value;
      }
      public bool gd() {
         return retryLater;
      }
      public void ox(bool value) {
         retryLater = value;
      }
      public bool gR() {
         return retryRequested;
      }
      public void ov(bool value) {
         retryRequested = value;
      }
      /// <summary>
      /// Command 82 is written as the single letter "R" by SendCommand; sending it passes the
      /// speaker role to the peer through TrackPacket.
      /// </summary>
      public void gJ() {
         SendCommand(82);
      }
      public bool gq() {
         return localSession.g();
      }
      public void on(bool value) {
         localSession.t(value);
      }
      public string gC() {
         return localSession.V();
      }
      public void oS(string value) {
         localSession.L(value);
      }
      public String gm() {
         return destination;
      }
      public void oT(string value) {
         destination = value;
      }
      public string ge() {
         return localSession.o();
      }
      public void oB(string value) {
         localSession.g(value);
      }
      public bool gy() {
         return signedReceipt;
      }
      public void oQ(bool value) {
         signedReceipt = value;
      }
      public String go() {
         return tempPath;
      }
      public void oG(string path) {
         tempPath = path;
      }
      public string gv() {
         return gS();
      }
      public void oY(string value) {
         oR(value);
      }
      public string gS() {
         return originator;
      }
      public void oR(string value) {
         originator = value;
      }
      public string gi() {
         return remoteSsidCode;
      }
      public void ok(string value) {
         remoteSsidCode = value;
      }
      public int ga() {
         return localSession.t();
      }
      public void ou(int credit) {
         localSession.E(credit);
      }
      public bool gx() {
         return UA() != 3;
      }
      public int gu() {
         return protocolVersion;
      }
      public void of(int version) {
         protocolVersion = version;
         localSession.C(version);
      }
      /// <summary>
      /// Formats the file time with the owner's format from z(). Below version 2, the time is first
      /// printed as "MM/dd/yyyy HH:mm:ss" and parsed back, so only whole seconds reach the output.
      /// An unset time gives an empty string.
      /// </summary>
      public string gT() {
         if (fileDateTime == null)
            return "";
         if (protocolVersion < 2) {
            string text = fileDateTime.P("MM/dd/yyyy HH:mm:ss");
            return new edz(edz.B(text, false)).P(owner.z());
         } else {
            return fileDateTime.P(owner.z());
         }
      }
      /// <summary>
      /// An empty string clears the time, and g then fills in a new edz before the next send.
      /// </summary>
      public void oE(string value) {
         fileDateTime = value.Length == 0 ? null : new edz(edz.B(value, false));
      }
      public int gn() {
         return recordFormat;
      }
      /// <summary>
      /// Out-of-range values fall back to 0; TO maps 0, 1, 2 and 3 to the letters U, T, F and V.
      /// </summary>
      public void oL(int format) {
         if (format < 0 || format > 3)
            format = 0;
         recordFormat = format;
      }
      public int gF() {
         return securityLevel;
      }
      public void oi(int level) {
         securityLevel = level;
      }
      public void oC(bool value) {
         outgoingReceipt.F(value);
         incomingReceipt.F(value);
      }
      public string gh() {
         return localFile.Length != 0 ? localFile[0] : "";
      }
      public string gw() {
         return fileNameFormat;
      }
      public void oD(string format) {
         fileNameFormat = format;
      }
      public int gL() {
         return outgoingReceipt.B();
      }
      public void oj(int code) {
         if (outgoingReceipt != null) {
            outgoingReceipt.n(code);
         }
      }
      public string gZ() {
         return outgoingReceipt.a();
      }
      public void oP(string text) {
         if (outgoingReceipt != null) {
            outgoingReceipt.a(text);
         }
      }
      /// <summary>
      /// Stage 0 covers secure authentication and stage 1 checks a file send before it starts.
      /// Stage 1 rules apply only when not forwarding: signed receipts and any security level need
      /// version 3. Signing needs a role-3 certificate from w(3), and encryption needs either the
      /// main or the extra encryption certificate. A failure throws 688 or 689.
      /// </summary>
      private void CheckSecuritySettings(int stage) {
         if (stage == 0) {
            if (gq()) {
               if (protocolVersion < 3)
                  throw new ewr(688, "SecureAuthentication is only supported when using OFTP version 2.0.");
               if (w(1) == null && w(10) == null)
                  throw new ewr(689, "Certificate must be set for secure authentication.");
               if (authenticationCert == null)
                  throw new ewr(689, "RecipientCert must be set for secure authentication.");
            }
         }
         if (stage == 1) {
            if (signedReceipt && !IsForwarding()) {
               if (protocolVersion < 3)
                  throw new ewr(688, "SignedReceipt is only supported when using OFTP version 2.0.");

               if (receiptSignerCert == null)
                  throw new ewr(689, "RecipientCert must be set for receipt signature verification.");
            }
            if (securityLevel != 0 && !IsForwarding()) {
               if (protocolVersion < 3)
                  throw new ewr(688, "VirtualFileSecurityLevel is only supported when using OFTP version 2.0.");
               if (UseSigning() && w(3) == null)
                  throw new ewr(689, "Certificate must be set in order to sign the file.");
               if (UseEncryption() && encryptionCert == null && extraEncryptionCert == null)
                  throw new ewr(689, "RecipientCert must be set in order to encrypt the file.");
            }
         }
      }
      /// <summary>
      /// Starts sending one file and blocks inside action 7 until the cycle completes. An empty
      /// fileName falls back to the last component of localPath as given by Bhq.pJ(), which is
      /// empty for an empty path. retryRequested is cleared so that only a refusal of this send can
      /// set it again.
      /// </summary>
      public void g(string fileOriginator, string localPath, string fileName) {
         CheckSecuritySettings(1);
         if (!isSpeaker && state != 0)
            vc();
         // Ul() is checked after vc(), so vc has a chance to bring a non-speaking side to the
         // ready state before the check throws 687.
         if (!Ul())
            throw new ewr(687, "The client is not ready to receive files.");
         originator = fileOriginator;
         sendFilePath = localPath == null ? "" : localPath;
         string defaultName = localPath == null || localPath.Length == 0 ? "" : new Bhq(localPath).pJ();
         virtualFileName  = fileName.Length == 0 ? defaultName : fileName;
         if (fileDateTime == null) {
            fileDateTime = new edz();
         }
         retryRequested = false;
         oZ(7);
      }
      /// <summary>
      /// Fills the outgoing receipt and sends it through action 4, which waits for the speaker
      /// role. This method then pumps vb() until the peer's 'P' sets readyToReceive, so it returns
      /// only after the receipt is acknowledged.
      /// </summary>
      public void B(string virtualFile, string fileDate, string fileHash, string receiptDestination, string receiptOriginator, int reasonCode, string reasonText, string receiptCreator, string userData) {
         outgoingReceipt.g(virtualFile);
         outgoingReceipt.L(fileDate, protocolVersion);
         outgoingReceipt.R(fileHash);
         outgoingReceipt.q(receiptDestination);
         outgoingReceipt.S(receiptOriginator);
         outgoingReceipt.u(reasonCode);
         outgoingReceipt.i(reasonText);
         outgoingReceipt.C(receiptCreator);
         outgoingReceipt.o(userData);
         readyToReceive = false;
         oZ(4);
         while (!readyToReceive)
            vb();
      }
      /// <summary>
      /// Action 8 ends the session when this side is speaker and otherwise hands the turn over with
      /// 'R'.
      /// </summary>
      public void pk() {
         oZ(8);
      }
      public override void vm() {
         sendFilePath = virtualFileName = "";
         fileDateTime = null;
         sendingFileDateTime = "";
      }
      /// <summary>
      /// Used for action 0 and by RunAction(0); action 6 stops a transfer in progress, sending an
      /// end session only when receiving.
      /// </summary>
      internal override void vs() {
         oZ(6);
      }
      /// <summary>
      /// Named-setting hook: S(name) picks the setting and Or() true asks for its current value.
      /// Otherwise the new value is taken from Of(), Oh() or OJ(). After a write the method returns
      /// an empty string; unknown names go to the base class.
      /// </summary>
      protected internal override string TO(ewq setting) {
         if (setting.S("SFIDFormat")) {
            if (setting.Or()) {
               switch (recordFormat) {
                  case 0:
                     return "U";
                  case 1:
                     return "T";
                  case 2:
                     return "F";
                  case 3:
                     return "V";
               }
            }
            // Letters other than U, T, V and F leave recordFormat unchanged instead of resetting
            // it.
            string format = setting.Of();
            if (format.Equals("U")) {
               oL(0);
            } else if (format.Equals("T")) {
               oL(1);
            } else if (format.Equals("V")) {
               oL(3);
            } else if (format.Equals("F")) {
               oL(2);
            }
         } else if (setting.S("RestartSupported")) {
            if (setting.Or()) {
               return localSession.j();
            }
            localSession.H(setting.Of());
         } else if (setting.S("RestartPosition")) {
            if (setting.Or()) {
               return Convert.ToString(restartPosition);
            }
            restartPosition = setting.Oh();
         } else if (setting.S("MaxRecordSize")) {
            if (setting.Or()) {
               return Convert.ToString(maxRecordSize);
            }
            maxRecordSize = setting.Oh();
         } else if (setting.S("RecordCount")) {
            if (setting.Or()) {
               return Convert.ToString(recordCount);
            }
            recordCount = setting.Oh();
         } else if (setting.S("CreditCount")) {
            if (setting.Or()) {
               return Convert.ToString(ga());
            }
            ou(setting.Oh());
         } else if (setting.S("FileDescription")) {
            if (setting.Or()) {
               return fileDescription;
            }
            fileDescription = setting.OJ();
         } else if (setting.S("TempPath")) {
            if (setting.Or()) {
               return tempPath;
            }
            tempPath = setting.OJ();
         } else if (setting.S("EncodeFile")) {
            // Only the write form acts: the file at the given path goes through EncodeStream with
            // keepResult true, and the path of the ".processed" copy is returned. Any failure
            // becomes error 679, and the source stream is always closed with its close errors
            // ignored.
            if (!setting.Or()) {
               string path = setting.OJ();
               BSi stream = null;
               try {
                  stream = new BSS(path);
                  EncodeStream(stream, path, true);
               } catch (Exception ex) {
                  throw new ewr(679, "Error encoding file: " + ewr.n(ex));
               } finally {
                  if (stream != null) {
                     try {
                        stream.vQ();
                     } catch (Exception) {
                     }
                     stream = null;
                  }
               }
               return encodedFileName;
            }
         } else if (setting.S("DecodeFile")) {
            if (!setting.Or()) {
               string path = setting.OJ();
               // Target and source are the same path, so the decoded result replaces the file in
               // place; the encoded copy is deleted during decoding.
               return DecodeFile(path, path);
            }
         } else if (setting.S("ConnectionType")) {
            if (setting.Or()) {
               return localSession.F().ToString();
            }
            localSession.M(setting.Oh());
         } else if (setting.S("SendingFileDateTime")) {
            if (setting.Or())
               return sendingFileDateTime;
            sendingFileDateTime = setting.Of();
         } else if (setting.S("ReceivedFileDateTime") && setting.Or()) {
            // Read-only; a write request falls through to the base class because of the Or() test
            // in the condition.
            return incomingFile.j() + incomingFile.D();
         } else {
            return base.TO(setting);
         }
         return "";
      }
      public void oZ(int action) {
         RunAction(action);
      }
      /// <summary>
      /// All actions run while holding vdz, which Qv's packet handling does not take. Action 0 only
      /// interrupts and skips Oh and the vJ test. Any ewr from an action is handed to TT, so
      /// callers of oZ see failures through that path and not as exceptions. currentAction is set
      /// only after vJ() passes.
      /// </summary>
      private void RunAction(int action) {
         int previousAction = currentAction;
         lock (vdz) {
            if (action == 0) {
               vs();
               return;
            }
            Oh();
            if (!vJ()) {
               return;
            }
            currentAction = action;

            try {
               switch (action) {
                  case 5:
                     SendCommand(22);
                     break;
                  case 2:
                     BuildStartFile();
                     SendCommand(72);
                     // Tests the command byte currently in the packet buffer: '2' (50) sends the
                     // data at once, and '3' (51) is parsed by ProcessStartFileNegative, which
                     // throws. Anything else goes through the general dispatcher.
                     switch (packet[4]) {
                        case (byte) 50:
                           ProcessStartFilePositive();
                           SendFileData();
                           break;
                        case (byte) 51:
                           ProcessStartFileNegative();
                           oZ(2);
                           break;
                        default:
                           ProcessPacket();
                           break;
                     }
                     break;
                  case 3:
                     if (isSpeaker) 
                              SendCommand(82);
                     // The transfer is marked finished when the connection test fails or when the
                     // last packet in the buffer is an 'R'.
                     if (!vJ() || packet[4] == (byte) 82) {
                        transferActive = false;
                     }
                     break;
                  case 4:
                     // A receipt may only be sent by the speaker, so this waits, pumping vb(),
                     // until an 'R' from the peer passes the turn.
                     while (!isSpeaker)
                        vb();
                     // A nonzero reason code sends the negative receipt (78) and zero sends the
                     // positive one (69); SendCommand rejects 78 below version 2.
                     if (outgoingReceipt.B() != 0) {
                        SendCommand(78);
                     } else {
                        SendCommand(69);
                     }
                     if (owner != null) {
                        // When owner.cE() is set, the receipt just sent is also reported through t
                        // with direction 1, the same callback that incoming receipts use with
                        // direction 0.
                        if (owner.cE()) {
                           t(outgoingReceipt.g(), outgoingReceipt.k(owner.z()), outgoingReceipt.P(), outgoingReceipt.j(), outgoingReceipt.C(), outgoingReceipt.B(), outgoingReceipt.a(), new String[] {
                              outgoingReceipt.R()
                           }, outgoingReceipt.V(), 1);
                        }
                     }
                     break;
                  case 6:
                     // Only a receive in progress ends the session with reason 99; a send is
                     // stopped by clearing sendingFile, which SendFileData and the wait in action
                     // 7 both check.
                     if (receivingFile) {
                        SendEndSession(99, "Server interrupt.");
                        receivingFile = false;
                     } else if (sendingFile) {
                        sendingFile = false;
                     }
                     break;
                  case 7:
                     sendingFile = true;
                     BuildStartFile();
                     SendCommand(72);
                     try {
                        // Pumps vb() until the state returns to 2 while speaking. That happens
                        // through TrackPacket and ToggleSpeaker once the end-file answer and any
                        // receipt exchange are done, or after a refusal. If action 6 cleared
                        // sendingFile meanwhile, the send is reported as interrupted.
                        while (!Ul()) {
                           vb();
                        }
                        if (!sendingFile) {
                           throw new ewr(671, "Unspecified OFTP protocol error. (Server interrupt.)");
                        }
                     } finally {
                        sendingFile = false;
                     }
                     break;
                  case 8:
                     if (isSpeaker) {
                        SendCommand(70);
                        if (owner != null) {
                           if (owner.cS()) {
                              CloseConnection();
                           }
                        }
                     } else {
                        SendCommand(82);
                     }
                     break;
               }
            } catch (ewr ex) {
               TT(ex);
            }
            try {
               // Code 201 is the same code ProcessEndSession fires for reason 9, so that error
               // leads to V(false, true), whose own ewr is ignored before base.i() runs.
               if (vdv != null) {
                  if (vdv.E() == 201) {
                     try {
                        V(false, true);
                     } catch (ewr) {
                     }
                  }
                  base.i();
               }
            } finally {
               currentAction = previousAction;
               Op();
            }
         }
      }
      /// <summary>
      /// Dispatches one complete incoming packet. TrackPacket has already run for it, so on an 'R'
      /// (82) the speaker role has already flipped. Commands with empty cases are accepted and
      /// ignored, and unknown bytes are ignored too.
      /// </summary>
      private void ProcessPacket() {
         int command = 0;
         command = packet[4];
         switch (command) {
            case 73:
               break;
            case 88:
               ProcessStartSession();
               // Under version 3, owner.hc() of 2 accepts either mode, and other values must equal
               // the secure-authentication flag from the peer, 1 for on and 0 for off. A mismatch
               // ends the session with reason 12.
               if (protocolVersion == 3 && owner.hc() != 2 && (gq() ? 1 : 0) != owner.hc()) {
                  SendEndSession(12, "Secure authentication requirements incompatible");
               } else {
                  int[] version = new int[] {
                     gu() };
                  bool[] accept = new bool[] {
                     true };
                  int[] reasonCode = new int[1];
                  string[] reasonText = new string[] {
                     "" };
                  // The owner can refuse the login or lower the version through these one-element
                  // arrays; the chosen version is applied before the reply, so our session packet
                  // uses it.
                  n(remoteSsidCode, remotePassword, gu(), version, accept, reasonCode, reasonText);
                  of(version[0]);
                  if (!accept[0]) {
                     SendEndSession(reasonCode[0], reasonText[0]);
                  } else {
                     SendCommand(88);
                  }
               }
               break;

            case 72:
               ProcessStartFile();
               break;
            case 50:
               ProcessStartFilePositive();
               SendFileData();
               break;
            case 51:
               ProcessStartFileNegative();
               break;
            case 52:
               ProcessEndFilePositive();
               break;
            case 53:
               // A negative end-file answer closes the connection first, sending 'F' when speaker,
               // and only then reports the reason through ProcessEndFileNegative.
               transferActive = false;
               if (vJ()) {
                  if (isSpeaker) {
                     SendCommand(70);
                  }
                  CloseConnection();
               }
               ProcessEndFileNegative();
               break;
            case 65:
               ProcessChallenge();
               break;
            case 67:
               break;
            case 69:
               ProcessEndToEndResponse();
               SendCommand(80);
               break;
            case 74:
               // On 'J' (74) this side issues a challenge: 20 random bytes from JzP.cE are
               // encrypted to the authentication certificate. encryptionAlgorithm 0 selects 3DES
               // and 1 selects AES-CBC-256. The result goes into an 'A' packet whose two length
               // bytes are high then low; a 300-byte ciphertext gives 1 and 44.
               if (authenticationCert == null) {
                  throw new ewr(671, "Authentication failed: session authentication certificate is not set.");
               }
               byte[] challenge = new byte[20];
               JzP.cE(challenge);
               SyncSmimeEngine encryptor = new SyncSmimeEngine(new Btg(this), new System.Object());
               encryptor.tx(false);
               encryptor.TO("IncludeHeaders=false");
               encryptor.TO("IncludeInternalHeaders=false");
               encryptor.tM(challenge);
               encryptor.z().Add(authenticationCert);
               switch (encryptionAlgorithm) {
                  case 0:
                     encryptor.q("3DES");
                     break;
                  case 1:
                     encryptor.q("AESCBC256");
                     break;
               }
               encryptor.n();
               byte[] encrypted = encryptor.yP();
               Bte challengePacket = new Bte(true);
               challengePacket.fs("A");
               challengePacket.fc((encrypted.Length >> 8) & 255);
               challengePacket.fc(encrypted.Length & 0xff);
               challengePacket.xZ(encrypted);
               SendPacket(challengePacket);
               // Stored after the packet is sent; an 'S' reply is compared with this array in case
               // 83.
               challengeData = challenge;
               break;
            case 71:
               break;
            case 75:
               break;
            case 76:
               break;
            case 77:
               break;
            case 78:
               ProcessNegativeEndResponse();
               SendCommand(80);
               break;
            case 79:
               break;
            case 80:
               // A 'P' acknowledges a receipt: when speaking, changeDirectionOnReady decides
               // whether the turn goes straight back to the peer. readyToReceive releases the wait
               // in B.
               if (isSpeaker) {
                  if (changeDirectionOnReady)
                     SendCommand(82);
               }
               readyToReceive = true;
               break;
            case 81:
               break;
            case 82:
               // The receipt is sent only once a file has completed and the owner accepted it; the
               // 'R' has already made this side speaker, which action 4 needs. fileReceived is
               // cleared either way, so one receipt at most follows each file.
               if (fileReceived) {
                  if (fileAccepted) {
                     outgoingReceipt.L(incomingFile);
                     oZ(4);
                  }
                  fileReceived = false;
               }
               break;
            case 84:
               ProcessEndFile();
               // The '4' answer follows ProcessEndFile because it carries fileAccepted, which the
               // owner can change during that call.
               SendCommand(52);
               break;
            case 85:
               break;
            case 86:
               break;
            case 87:
               break;
            case 66:
               break;
            case 68:
               ProcessData();
               break;
            case 70:
               transferActive = false;
               CloseConnection();
               ProcessEndSession();
               break;
            case 83:
               // Bytes 5 to 24 of the 'S' packet are the peer's decrypted copy of the 20-byte
               // challenge; a match lets authentication continue with 'J'.
               byte[] response = ewa.B(packet, 5, 20);
               if (!edB.M(response, challengeData)) {
                  throw new ewr(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
               }
               SendCommand(74);
               break;
         }

      }
      /// <summary>
      /// Called by TrackPacket for every 'R' in either direction. States 7 and 9, and state 6 after
      /// a rejected file, are finished cycles and become ready again. When this side then may send,
      /// bk() notifies the owner.
      /// </summary>
      private void ToggleSpeaker() {
         isSpeaker = !isSpeaker;
         if (state == 7) state = 2;
         if (state == 6 && !fileAccepted || state == 9) state = 2;
         if (Ul()) bk();
      }
      /// <summary>
      /// The Use helpers apply a setting only at version 3 and above; securityLevel 1 means
      /// encryption, 2 signing, 3 both, and 0 none.
      /// </summary>
      private bool UseCompression() {
         return compression && !(protocolVersion < 3);
      }
      private bool UseSignedReceipt() {
         return signedReceipt && protocolVersion >= 3;
      }
      private bool UseSigning() {
         return (securityLevel == 2 || securityLevel == 3) && !(protocolVersion < 3);
      }
      private bool UseEncryption() {
         return (securityLevel == 1 || securityLevel == 3) && !(protocolVersion < 3);
      }
      private bool UseSecurity() {
         return securityLevel != 0 && !(protocolVersion < 3);
      }
      /// <summary>
      /// The connection counts as forwarding only when the owner's cj() is set and the destination
      /// differs from the local session identifier. Forwarded files pass through untouched, with no
      /// encoding, hashing or receipt checks.
      /// </summary>
      private bool IsForwarding() {
         if (owner != null && owner.cj()) {
            return !ge().Equals(gm());
         }
         return false;
      }
      private bool NotifyPerPacket() {
         return owner != null && owner.ca();
      }
      /// <summary>
      /// Returns whole kilobytes rounded down, so callers add one; a 2500-byte file gives 2 and the
      /// start file carries 3. A size failure fires error 688 and counts as 0.
      /// </summary>
      private int SendFileSizeKb() {
         if (uploadStream != null) {
            try {
               return uploadStream.vA() / 1024;
            } catch (Exception ex) {
               FireError(688, "Failed to get the size of upload stream.(" + ewr.n(ex) + ")");
               return 0;
            }
         } else {
            try {
               return (int) (new Bhq(sendFilePath).pZ() / 1024L);
            } catch (Exception ex) {
               FireError(688, "Failed to get the size of sending file.(" + ewr.n(ex) + ")");
               return 0;
            }
         }
      }
      /// <summary>
      /// Fills the outgoing start-file record. When security or compression is on, the record
      /// format is sent as 0 and Bti.P is told so for the maximum record size. For version 3 the
      /// same size estimate is sent twice, and a cipher suite number is chosen.
      /// </summary>
      private void BuildStartFile() {
         outgoingFile.E();
         outgoingFile.P(virtualFileName);
         outgoingFile.u(fileDateTime, protocolVersion);
         outgoingFile.B(destination);
         outgoingFile.M(originator);
         outgoingFile.t(UseSecurity() || UseCompression() ? 0 : recordFormat);
         outgoingFile.L(Bti.P(recordFormat, UseCompression() || UseSecurity(), maxRecordSize));
         if (sendingFileDateTime.Length > 0)
            outgoingFile.n(sendingFileDateTime, protocolVersion);
         if (!(protocolVersion == 3)) {
            outgoingFile.i(SendFileSizeKb() + 1);
            outgoingFile.C(restartPosition);
         } else {
            outgoingFile.i(SendFileSizeKb() + 1);
            outgoingFile.S(SendFileSizeKb() + 1);
            outgoingFile.C(restartPosition);
            outgoingFile.u(securityLevel);
            if (UseSecurity() || UseSignedReceipt()) {
               // The suite pairs the cipher with the receipt hash: 3DES gives 1, 3 or 5 and AES
               // gives 2, 4 or 6 for SHA1, SHA256 or SHA512; for example AES with SHA256 gives 4.
               // Without security or signed receipts the suite is 0.
               switch (encryptionAlgorithm) {
                  case 0:
                     if (receiptHashAlgorithm == 0)
                        outgoingFile.Y(1);
                     else if (receiptHashAlgorithm == 1)
                        outgoingFile.Y(3);
                     else if (receiptHashAlgorithm == 2)
                        outgoingFile.Y(5);
                     else
                        throw new ewr(682, "Invalid receipt hash algorithm.");
                     break;
                  case 1:
                     if (receiptHashAlgorithm == 0)
                        outgoingFile.Y(2);
                     else if (receiptHashAlgorithm == 1)
                        outgoingFile.Y(4);
                     else if (receiptHashAlgorithm == 2)
                        outgoingFile.Y(6);
                     else
                        throw new ewr(682, "Invalid receipt hash algorithm.");
                     break;
               }
            } else {
               outgoingFile.Y(0);
            }
            outgoingFile.q(UseCompression() ? 1 : 0);
            if (!UseSecurity() && !UseCompression()) {
               outgoingFile.o(0);
            } else {
               outgoingFile.o(1);
            }
            outgoingFile.g(UseSignedReceipt() ? "Y" : "N");
            outgoingFile.w(fileDescription);
         }
      }
      /// <summary>
      /// Outgoing packets pass through TrackPacket with direction 1, so the state, logging and the
      /// speaker flip on 'R' also follow what this side sends.
      /// </summary>
      private void SendPacket(Bte data) {
         data.o();
         UY(data.B());
         TrackPacket(1, data.B());
      }
      /// <summary>
      /// A forwarded file is sent exactly as received; otherwise EncodeStream applies signing,
      /// compression and encryption as configured and records any temp file in processedSendFile.
      /// </summary>
      private BSi PrepareSendStream(BSi input) {
         if (IsForwarding())
            return input;
         else
            return EncodeStream(input, "", false);
      }
      /// <summary>
      /// Applies up to three stages in a fixed order: sign, compress, encrypt, matching the reverse
      /// order in DecodeFile. Each stage reads the current stream, writes tempBase plus a suffix,
      /// and closes both streams. It then deletes the previous temp file and reopens its own output
      /// as the next input. currentFile starts empty, so the caller's original file is never
      /// deleted. When no stage runs, input comes back unchanged.
      /// </summary>
      private BSi EncodeStream(BSi input, string fileName, bool keepResult) {
         string tempBase = "";
         string currentFile = "";
         if (UseSecurity() || UseCompression()) {
            // tempBase is only computed when at least one stage will run, since each suffix is
            // appended to it.
            tempBase = Bti.E(tempPath, fileName, vdz);
         }
         if (UseSigning()) {
            if (w(3) == null) {
               throw new ewr(686, "No certificate was specified.");
            }
            BSC signedStream = new BSC(tempBase + ".signed");
            SyncSmimeEngine signer = new SyncSmimeEngine(new Btg(this), new Object());
            signer.tt(HashAlgorithmName(this.fileHashAlgorithm));
            signer.tx(false);
            signer.TO("IncludeHeaders=false");
            signer.TO("IncludeInternalHeaders=false");
            signer.B(false);
            signer.H(w(3));
            signer.t(input);
            signer.w(signedStream);
            signer.j();
            input.vQ();
            signedStream.vQ();
            if (currentFile.Length > 0) {
               new Bhq(currentFile).ph();
            }
            currentFile = tempBase + ".signed";
            input = new BSS(currentFile);
         }
         if (UseCompression()) {
            BSi compressedStream = new BSC(tempBase + ".compressed");
            // The eoK wrapper is read in 64 KiB blocks and its output is copied to the
            // ".compressed" file.
            input = new eoK(input, "", null);
            int count = 0;
            byte[] buffer = new byte[65536];
            while ((count = input.Af(buffer, 0, buffer.Length)) > 0) {
               compressedStream.WQ(buffer, 0, count);
            }
            input.vQ();
            compressedStream.vQ();
            if (currentFile.Length > 0) {
               new Bhq(currentFile).ph();
            }
            currentFile = tempBase + ".compressed";
            input = new BSS(currentFile);
         }
         if (UseEncryption()) {
            if (encryptionCert == null && extraEncryptionCert == null) {
               throw new ewr(685, "No certificate was specified.");
            }
            BSC encryptedStream = new BSC(tempBase + ".encrypted");
            SyncSmimeEngine encryptor = new SyncSmimeEngine(new Btg(this), new System.Object());
            encryptor.tx(false);
            encryptor.TO("IncludeHeaders=false");
            encryptor.TO("IncludeInternalHeaders=false");
            encryptor.t(input);
            encryptor.w(encryptedStream);
            // Both the main and the extra encryption certificates are added as recipients when
            // present, so either holder's key can decrypt the file.
            if (encryptionCert != null)
               encryptor.z().Add(encryptionCert);
            if (extraEncryptionCert != null)
               encryptor.z().Add(extraEncryptionCert);
            switch (encryptionAlgorithm) {
               case 0:
                  encryptor.q("3DES");
                  break;
               case 1:
                  encryptor.q("AESCBC256");
                  break;
            }
            encryptor.n();
            input.vQ();
            encryptedStream.vQ();
            if (currentFile.Length > 0) {
               new Bhq(currentFile).ph();
            }
            currentFile = tempBase + ".encrypted";
            input = new BSS(currentFile);
         }
         // With keepResult the last stage's file is moved beside it as fileName plus ".processed";
         // Path.Combine returns that name alone when it is rooted. The returned stream is then
         // null, and callers use encodedFileName. Without keepResult the temp path is left for
         // SendFileData to delete.
         if (keepResult) {
            input.vQ();
            Bhq resultFile = new Bhq(currentFile);
            string processedFile = System.IO.Path.Combine(resultFile.px(), fileName + ".processed");
            ewz.a(currentFile, processedFile);
            encodedFileName = new Bhq(processedFile).he();
            input = null;
         } else {
            processedSendFile = currentFile;
         }
         return input;
      }
      private void SendFileData() {
         bytesSent = 0;
         string dateTime = gT();
         h(1, new string[] {
            sendFilePath
         }, virtualFileName, dateTime, outgoingFile.M(), outgoingFile.S());
         BSi input = uploadStream;
         try {
            if (input == null && uploadData != null) {
               input = new BSK(uploadData);
            } else if (input == null && uploadData == null) {
               input = new BSS(sendFilePath);
            }
            // With signed receipts, a hash over the plain outgoing data is begun here, fed by JP
            // with each chunk and closed by EP in the finally block.
            if (UseSignedReceipt() && !IsForwarding()) {
               outgoingFile.Ey();
            }
            processedSendFile = "";
            input = PrepareSendStream(input);
            string reportedFile = processedSendFile.Length > 0 ? processedSendFile : sendFilePath;
            int creditIndex = 1;
            int count = 0;
            bytesSent = recordCount =0;
            int recordSize = Bti.P(this.recordFormat, UseCompression() || UseSecurity(), this.maxRecordSize);
            // A record size of 0 means unstructured data and a 4096-byte read buffer; otherwise
            // each read covers exactly one record.
            byte[] buffer = recordSize > 0 ? new byte[recordSize] : new byte[4096];
            input = new egB(input);
            Bte dataPacket = new Bte(true);
            dataPacket.fs("D");
            while ((count = input.TJ(buffer)) >= 0)
            {
               int position = 0;
               int maxPacketSize = localSession.P();
               bytesSent += count;
               while (position < count) {
                  // Clearing sendingFile, as action 6 does, stops the loop; 'T' is still sent with
                  // the counts so far, and the finally block still runs.
                  if (!sendingFile) {
                     SendCommand(84);
                     return;
                  }
                  int chunk = System.Math.Min(63, count - position);
                  // The chunk is also capped by the room left for it and its header byte. With a
                  // maximum of 100, the first chunk gives 63 and the packet length becomes 1+1+63
                  // = 65. The next gets min(63, 100-66) = 34, which reaches 100 and flushes the
                  // packet.
                  chunk = System.Math.Min(chunk, maxPacketSize - (dataPacket.Y() + 1));
                  // For fixed records the end-of-record bit goes on the last chunk of each buffer;
                  // for unstructured data it is set only on the last chunk when egB's E() returns
                  // false.
                  bool endOfRecord = recordSize != 0 && !(position + chunk < count);
            if (endOfRecord) {
                     recordCount++;
                  }
                  if (recordSize == 0) {
                     endOfRecord = (position + chunk >= count && !((egB) input).E());
                  }
                  dataPacket.fb(SubrecordHeader(endOfRecord, false, chunk));
                  if (UseSignedReceipt() && !IsForwarding()) {
                     outgoingFile.JP(ewa.B(buffer, position, chunk));
                  }
                  dataPacket.j(buffer, position, chunk);
                  position += chunk;
                  if (!(dataPacket.Y() < maxPacketSize)) {
                     lock (vdz) {
                        SendPacket(dataPacket);
                     }

                     int remaining = count - position;
                     // Progress counts only bytes already sent: bytesSent includes the whole
                     // buffer, so the part not yet packed is subtracted.
                     W(1, reportedFile, virtualFileName, dateTime, outgoingFile.M(), outgoingFile.S(), bytesSent - remaining, ewY.h);
                     if (creditIndex == ga()) {
                        creditIndex = 1;
                     } else {
                        creditIndex++;
                     }
                     dataPacket = new Bte(true);
                     dataPacket.fs("D");
                  }
               }
            }
            // A length above 1 means the packet holds data beyond its 'D' letter, so the remainder
            // is flushed.
            if (dataPacket.Y() > 1)
            {
               SendPacket(dataPacket);
               W(1, reportedFile, virtualFileName, dateTime, outgoingFile.M(), outgoingFile.S(), bytesSent, ewY.h);
               if (creditIndex == ga()) {
                  creditIndex = 1;
               } else {
                  creditIndex++;
               }
            }
         } catch (Exception ex) {
            throw new ewr(679, "Error sending files specified: " + ewr.n(ex));
         } finally {
            if (input != null) {
               // The stream is closed and the processed temp file deleted only when owner.Ub() is
               // set; close errors are ignored.
               if (owner.Ub()) {
                  try {
                     input.vQ();
                     if (processedSendFile.Length > 0)
                        new Bhq(processedSendFile).ph();
                  } catch (IOException) {
                  }
               }
               input = null;
            }
            if (UseSignedReceipt() && !IsForwarding()) outgoingFile.EP();
         }
         I(1, sendFilePath, virtualFileName, dateTime, outgoingFile.M(), outgoingFile.S(), 0, "", bytesSent, outgoingFile.i(), new bool[] {
            true });
         SendCommand(84);
      }
      /// <summary>
      /// Packs a subrecord header byte: bit 7 marks end of record, bit 6 compression, and the low 6
      /// bits the length. An ending 63-byte chunk gives 128 + 63 = 191.
      /// </summary>
      private byte SubrecordHeader(bool endOfRecord, bool compressed, int length) {
         int header = 0;
         header += endOfRecord ? 128 : 0;
         header += compressed ? 64 : 0;
         header += length & 63;
         return (byte) header;
      }
      private void SendEndSession(int reasonCode, string reasonText) {
         Bte data = new Bte(true);
         endSession.n(reasonCode);
         endSession.i(reasonText);
         endSession.k(data, protocolVersion);
         SendPacket(data);
         endSession.n();
      }
      /// <summary>
      /// Builds and sends one command packet. Every build or send failure is rewrapped as error
      /// 678, but the version check for 78 throws 688 before that. Numeric fields are wider at
      /// version 3: the 'T' counts use 17 digits each, against 9 and 12 before.
      /// </summary>
      private void SendCommand(int command) {
         if (command == 78 && protocolVersion < 2) {
            throw new ewr(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
         }
         Bte data = new Bte(true);
         try {
            switch (command) {
               case 22:
                  data.fs("IODETTE FTP READY ");
                  data.xZ(ewY.Y);
                  data.o();
                  break;
               case 88:
                  localSession.D(data);
                  break;
               case 72:
                  outgoingFile.X(data, protocolVersion);
                  break;
               case 82:
                  data.fs("R");
                  break;
               case 67:
                  data.fs("C");
                  data.F("", 2, "Reserved");
                  break;
               case 50:
                  if (protocolVersion == 3) {
                     data.fs("2");
                     data.w(0, 17, "");
                  } else {
                     data.fs("2");
                     data.w(0, 9, "");
                  }
                  break;
               case 51:
                  data.fs("3");
                  data.fs(rejectCode);
                  data.fs(retryLater ? "Y" : "N");
                  if (protocolVersion == 3) {
                     data.w(rejectReason.Length, 3, "Answer Reason Length");
                     data.fs(rejectReason);
                  }
                  break;
               case 53:
                  data.fs("5");
                  data.w(99, 2, "");
                  break;
               case 52:
                  data.fs("4");
                  data.fs(fileAccepted ? "Y" : "N");
                  // Rejecting a received file returns to the ready state at once, because no
                  // receipt follows.
                  if (!fileAccepted) state = 2;
                  break;
               case 84:
                  if (protocolVersion == 3) {
                     data.fs("T");
                     data.w(recordCount, 17, "");
                     data.w(bytesSent, 17, "Total Sent");
                  } else {
                     data.fs("T");
                     data.w(recordCount, 9, "");
                     data.w(bytesSent, 12, "Total Sent");
                  }
                  break;
               case 80:
                  data.fs("P");
                  break;
               case 70:
                  endSession.k(data, protocolVersion);
                  endSession.n();
                  break;
               case 69:
                  etP receiptCert = null;
                  if (UseSignedReceipt()) {
                     receiptCert = w(4);
                  }
                  outgoingReceipt.M(data, protocolVersion, receiptCert, vdz, IsForwarding());
                  break;
               case 78:
                  etP negativeReceiptCert = null;
                  if (UseSignedReceipt()) {
                     negativeReceiptCert = w(4);
                  }
                  outgoingReceipt.a(data, protocolVersion, negativeReceiptCert, vdz, IsForwarding());
                  break;
               case 74:
                  data.fs("J");
                  break;
            }
            SendPacket(data);
         } catch (Exception ex) {
            throw new ewr(678, "Error building packet to send: " + ewr.n(ex));
         }
      }
      /// <summary>
      /// EL() is called only when gx() is true, that is when UA() is not 3; the base close always
      /// runs.
      /// </summary>
      private void CloseConnection() {
         if (gx()) {
            EL();
         }
         base.vZ();
      }
      /// <summary>
      /// Adopts the version from the peer's session packet and keeps its identifier and password
      /// for the owner's check. It also copies two negotiated values into the local session. A
      /// credit above 999 is treated as a protocol error. The secure-authentication flag is taken
      /// only at version 3.
      /// </summary>
      private void ProcessStartSession() {
         remoteSession.B(packet, 4);
         of(remoteSession.q());
         remoteSsidCode = remoteSession.o();
         remotePassword = remoteSession.V();
         localSession.w(remoteSession.P());
         localSession.H(remoteSession.j());
         if (remoteSession.t() > 999) {
            throw new ewr(671, "OFTP protocol error.");
         }
         ou(remoteSession.t());
         if (protocolVersion == 3) {
            on(remoteSession.g());
         }
      }
      /// <summary>
      /// Answers a challenge 'A': bytes 5 and 6 give the ciphertext length, matching the two bytes
      /// written in ProcessPacket. The ciphertext is decrypted with the role-1 and role-10
      /// certificates, and the plain bytes are returned in an 'S' packet. A failed decryption ends
      /// the session with reason 12 and fires error 671 without throwing.
      /// </summary>
      private void ProcessChallenge() {
         int length = Convert.ToInt32(Bte.j(packet[5], packet[6]));
         byte[] encrypted = ewa.B(packet, 7, length);
         SyncSmimeEngine decryptor = new SyncSmimeEngine(new Btg(this), new System.Object());
         Bte response;
         try {
            decryptor.tM(encrypted);
            decryptor.H(w(1));
            decryptor.C(w(10));
            decryptor.TO("parseInternalHeaders=false");
            decryptor.g();
         } catch (Exception ex) {
            string message = "";
            message += "Authentication failed: " + ewr.n(ex);
            SendEndSession(12, message.ToString());
            FireError(671, message.ToString());
            return;
         }
         response = new Bte(true);
         response.fs("S");
         response.xZ(decryptor.yP());
         SendPacket(response);
      }
      private void ProcessStartFile() {
         receivingFile = true;
         fileReceived = false;
         incomingFile.QK(packet, 4, protocolVersion);
         originator = incomingFile.S();
         destination = incomingFile.M();
         recordFormat = incomingFile.g();
         // Formats 2 and 3 (F and V) count records, so the count restarts with each incoming file.
         if (recordFormat == 2 || recordFormat == 3) {
            recordCount = 0;
         }
         maxRecordSize = incomingFile.B();
         if (protocolVersion == 3) {
            restartPosition = incomingFile.X();
            securityLevel = incomingFile.L();
            compression = incomingFile.EW() == 1;
            signedReceipt = ewa.UT(incomingFile.H(), "Y");
            fileDescription = incomingFile.V();
         } else {
            restartPosition = incomingFile.X();
         }
         // The local path is the download directory joined with the name built from
         // fileNameFormat, confined to that directory by CombineDownloadPath. An empty directory
         // gives an empty path, and the data is then stored only if the owner supplies a path or a
         // stream is set.
         localFile[0] = downloadDirectory.Length > 0 ? CombineDownloadPath(downloadDirectory, incomingFile.z(fileNameFormat)) : "";
         bool[] accept = new bool[] { true };
         bool[] overwriteFile = new bool[] { overwrite };
         int[] reasonCode = new int[1];
         string[] reasonText = new string[] { "" };
         // The owner may reject, replace localFile[0] or set overwrite through the array
         // arguments; the signed-receipt hash starts only after that decision.
         l(incomingFile.P(), incomingFile.a(owner.z()), incomingFile.M(), incomingFile.S(), accept, localFile, overwriteFile, reasonCode, reasonText);
         if (UseSignedReceipt() && !IsForwarding()) {
            incomingFile.Ey();
         }
         overwrite = overwriteFile[0];
         rejectCode = "";
         // Refusal precedence: the owner's rejection first, using its reason text or the default
         // from Bti.a. A download stream then clears the local path, so data goes only to the
         // stream. Last, an existing file without overwrite is refused with code 13.
         if (!accept[0]) {
            rejectCode = Bti.P(reasonCode[0]);
            rejectReason = reasonText[0];
            if (rejectReason == null || rejectReason.Length == 0) rejectReason = Bti.a(rejectCode);
         } else if (downloadStream != null) {
            localFile[0] = "";
         } else if (!overwriteFile[0] && new Bhq(localFile[0]).pp()) {
            rejectCode = Convert.ToString(13);
            rejectReason = "File exists and overwrite is set to false.";
         }
         if (rejectCode.Length > 0) {
            SendCommand(51);
         } else {
            h(0, localFile, incomingFile.P(), incomingFile.a(owner.z()), incomingFile.M(), incomingFile.S());
            creditCounter = 0;
            SendCommand(50);
         }
      }
      /// <summary>
      /// Both paths are made absolute and a trailing separator is added to the base, so "/srv/in"
      /// does not accept "/srv/inbox/x". A name such as "../etc/x" resolves outside the base and
      /// throws 679. Comparison ignores case except where the path separator is '/'. The joined
      /// path is returned as built, not in its absolute form.
      /// </summary>
      private static string CombineDownloadPath(string baseDirectory, string name) {
         string combined = System.IO.Path.Combine(baseDirectory, name);
         string baseFull = System.IO.Path.GetFullPath(baseDirectory);
         string full = System.IO.Path.GetFullPath(combined);
         if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            baseFull += System.IO.Path.DirectorySeparatorChar;
         if (!full.StartsWith(baseFull, unixPaths ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
            throw new ewr(679, "Invalid file name: '" + name + "' is outside the download directory.");
         return combined;
      }
      private void ProcessStartFilePositive() {
         string answer = ewa.BV(packet, 5, packet.Length - 5);
      }
      /// <summary>
      /// Always throws 671: the two digits at byte 5 are the reason, and a 'y' at byte 7 marks that
      /// a retry is allowed. At version 3 a nonempty text, whose length is the three digits at byte
      /// 8, becomes the message. Otherwise Bti.D supplies it, with a fixed text for code 13.
      /// </summary>
      private void ProcessStartFileNegative() {
         int reasonCode = int.Parse(ewa.BV(packet, 5, 2));
         string retry = ewa.BV(packet, 7, 1);
         if (ewa.UT(retry, "y")) {
            retryRequested = true;
         }
         if (protocolVersion == 3) {
            int textLength = int.Parse(ewa.BV(packet, 8, 3));
            if (textLength > 0) {
               string text = textLength > 0 ? ewa.BV(packet, 11, textLength) : "";
               throw new ewr(671, Convert.ToString(reasonCode) + ": " + text);
            }
         }
         string message = Bti.D(reasonCode);
         if (reasonCode == 13) message = "File exists and overwrite is set to false.";
         throw new ewr(671, message);
      }
      private void ProcessEndFilePositive() {
         string answer = ewa.BV(packet, 5, 1);
         bool alwaysChangeDirection = owner != null && owner.cF();
         // The turn goes back to the peer when it answered 'Y' or when owner.cF() forces it;
         // otherwise this side stays speaker in the ready state.
         if (answer.Equals("Y") | alwaysChangeDirection) {
            SendCommand(82);
         } else {
            state = 2; // ready
         }
      }
      /// <summary>
      /// Parses a positive receipt, takes its destination and originator as ours, and reports it
      /// with direction 0. For non-forwarded files with a hash it compares the hash with
      /// incomingReceipt.M() and verifies the signature against receiptSignerCert. A mismatch or
      /// failed verification fires 682 or 683 and does not stop processing.
      /// </summary>
      private void ProcessEndToEndResponse() {
         incomingReceipt.j(packet, 4, protocolVersion);
         oT(incomingReceipt.P());
         oR(incomingReceipt.j());
         string[] fileHash = new string[] {
            incomingReceipt.R()
         };
         t(incomingReceipt.g(), incomingReceipt.k(owner.z()), incomingReceipt.P(), incomingReceipt.j(), incomingReceipt.C(), incomingReceipt.B(), incomingReceipt.a(), fileHash, incomingReceipt.V(), 0);
         byte[] expectedHash = ewa.t(fileHash[0]);
         byte[] signature = incomingReceipt.n();
         if (expectedHash.Length != 0 && !IsForwarding()) {
            if (!edB.M(expectedHash, incomingReceipt.M())) {
               FireError(682, "Invalid hash.");
            }
            try {
               SyncSmimeEngine verifier = new SyncSmimeEngine(new Btg(this), new System.Object());
               verifier.tx(false);
               verifier.tM(signature);
               verifier.M(receiptSignerCert);
               verifier.TO("parseInternalHeaders=false");
               verifier.F();
            } catch (Exception ex) {
               FireError(683, ewr.n(ex));
            }
         }
      }
      private void ProcessNegativeEndResponse() {
         incomingReceipt.Y(packet, 4, protocolVersion);
         oT(incomingReceipt.P());
         oR(incomingReceipt.j());
         string[] fileHash = new string[] {
            incomingReceipt.R()
         };
         t(incomingReceipt.g(), incomingReceipt.k(owner.z()), incomingReceipt.P(), incomingReceipt.j(), incomingReceipt.C(), incomingReceipt.B(), incomingReceipt.a(), fileHash, incomingReceipt.V(), 0);
         byte[] expectedHash = ewa.t(fileHash[0]);
         byte[] signature = incomingReceipt.n();
         if (expectedHash.Length != 0 && !IsForwarding()) {
            if (!edB.M(expectedHash, incomingReceipt.M())) {
               FireError(682, "Invalid hash.");
            }
            try {
               SyncSmimeEngine verifier = new SyncSmimeEngine(new Btg(this), new System.Object());
               verifier.tx(false);
               verifier.tM(signature);
               verifier.M(receiptSignerCert);
               verifier.TO("parseInternalHeaders=false");
               verifier.F();
            } catch (Exception ex) {
               FireError(683, ewr.n(ex));
            }
         }
         // Same checks as the positive receipt; a non-forwarded negative receipt additionally
         // fires 671 with the text Bti.S gives for its reason code.
         if (!IsForwarding()) {
            string message = Bti.S(incomingReceipt.B());
            FireError(671, message);
         }
      }
      /// <summary>
      /// The two digits at byte 5 select a message. At version 3, when the packet is longer than 10
      /// bytes, three digits at byte 7 give the length of extra text that starts at byte 10.
      /// Reasons 3, 4 and 9 fire 675, 677 and 201, other listed reasons fire 671, and unlisted
      /// codes fire nothing.
      /// </summary>
      private void ProcessEndSession() {
         int reasonCode = 0;
         string message = "";
         reasonCode = Convert.ToInt32(ewa.BV(packet, 5, 2));
         switch (reasonCode) {
            case 1:
               message += "Command not recognized.";
               break;
            case 2:
               message += "Protocol violation.";
               break;
            case 3:
               message += "Invalid client SSID code.";
               break;
            case 4:
               message += "Invalid client password.";
               break;
            case 5:
               message += "Local site emergency close down.";
               break;
            case 6:
               message += "Command contained invalid data.";
               break;
            case 7:
               message += "Exchange Buffer size error.";
               break;
            case 8:
               message += "Resources not available.";
               break;
            case 9:
               message += "Timeout.";
               break;
            case 10:
               message += "Mode or capabilities incompatible.";
               break;
            case 11:
               message += "Invalid challenge response.";
               break;
            case 12:
               message += "Secure authentication requirements incompatible";
               break;
            case 99:
               message += "Unspecified OFTP protocol error.";
               break;
         }
         if (protocolVersion == 3 && packet.Length > 10) {
            int textLength = int.Parse(ewa.BV(packet, 7, 3));
            string text = ewa.BV(packet, 10, textLength);
            if (text.Length > 0)
               message = message + " (" + text + ")";
         }
         switch (reasonCode) {
            case 1:
               FireError(671, Convert.ToString(message));
               break;
            case 2:
               FireError(671, Convert.ToString(message));
               break;
            case 3:
               FireError(675, Convert.ToString(message));
               break;
            case 4:
               FireError(677, Convert.ToString(message));
               break;
            case 5:
               FireError(671, Convert.ToString(message));
               break;
            case 6:
               FireError(671, Convert.ToString(message));
               break;
            case 7:
               FireError(671, Convert.ToString(message));
               break;
            case 8:
               FireError(671, Convert.ToString(message));
               break;
            case 9:
               FireError(201, Convert.ToString(message));
               break;
            case 10:
               FireError(671, Convert.ToString(message));
               break;
            case 11:
               FireError(671, Convert.ToString(message));
               break;
            case 12:
               FireError(671, Convert.ToString(message));
               break;
            case 99:
               FireError(671, Convert.ToString(message));
               break;
         }
         transferActive = false;
      }
      /// <summary>
      /// Reports the refusal as "[EFNA:code] " plus the Bti.V text and any version-3 reason text,
      /// using the same byte layout as ProcessEndSession.
      /// </summary>
      private void ProcessEndFileNegative() {
         int reasonCode = int.Parse(ewa.BV(packet, 5, 2));
         string message = "[EFNA:" + reasonCode.ToString() + "] ";
         message += Bti.V(reasonCode);
         if (protocolVersion == 3 && packet.Length > 10) {
            int textLength = int.Parse(ewa.BV(packet, 7, 3));
            string text = ewa.BV(packet, 10, textLength);
            if (text.Length > 0)
               message = message + " (" + text + ")";
         }
         FireError(671, message);
         transferActive = false;
      }
      /// <summary>
      /// Keeps the low 6 bits of a header byte, so 0xBF gives 63 and the flag bits are dropped.
      /// </summary>
      private static int SubrecordLength(byte[] header) {
         var value = Convert.ToInt16(header[0] & 0xff);
         return Convert.ToByte(value & 63);
      }
      /// <summary>
      /// Handles one 'D' packet. After the file has ended, a late data packet only runs
      /// ProcessEndFile if that has not already happened. Otherwise each subrecord from byte 5 is a
      /// header byte followed by that many data bytes, passed to WriteReceivedData.
      /// </summary>
      private void ProcessData() {
         if (!receivingFile) {
            if (!fileReceived) ProcessEndFile();
         } else {
            if (receiveStream == null && downloadStream == null) {
               if (receiveStream == null && !overwrite && localFile[0].Length > 0 && new Bhq(localFile[0]).pp()) {
                  throw new ewr(681, "Local file exists and overwrite is set to false.");
               }
            }
            creditCounter++;
            int offset = 5;
            while (offset < packet.Length) {
               if (!this.receivingFile) {
                  if (!this.fileReceived) ProcessEndFile();
                  return;
               }

               int length = SubrecordLength(ewa.B(packet, offset, 1));
               offset++;
               if (UseSignedReceipt() && !IsForwarding()) {
                  incomingFile.JP(ewa.B(packet, offset, length));
               }
               WriteReceivedData(packet, offset, length);
               offset += length;
               // Records are counted per subrecord only for plain F and V data, since encoded data
               // carries no record structure.
               if (!UseSecurity() && !UseCompression() && (recordFormat == 2 || recordFormat == 3)) {
                  recordCount++;
               }
            }
            if (NotifyPerPacket()) {
               W(0, localFile[0], incomingFile.P(), incomingFile.a(owner.z()), incomingFile.M(), incomingFile.S(), bytesReceived, ewY.h);
            }
            // With a credit window of 5, a 'C' packet goes out after the 5th, 10th and later data
            // packets, and the counter restarts each time.
            if (!(creditCounter < ga())) {
               try {
                  Bte credit = new Bte(true);
                  credit.fs("C");
                  credit.F("", 2, "Reserved");
                  SendPacket(credit);
                  creditCounter = 0;
               } catch (Exception ex) {
                  throw new ewr(678, "Error sending packet: " + ewr.n(ex));
               }
            }
         }
      }
      private void ProcessEndFile() {
         if (UseSignedReceipt() && !IsForwarding()) incomingFile.EP();
         try {
            if (receiveStream != null) {
               receiveStream.vQ();
            } else {
               if (downloadStream != null && base.l) {
                  downloadStream.vQ();
               }
            }
            receiveStream = null;
            if (receiveTempFile.Length > 0)
               DecodeFile(localFile[0], receiveTempFile);
         } catch (Exception ex) {
            FireError(679, "Error closing file: " + ewr.n(ex));
            throw new ewr(679, "Error closing file: " + ewr.n(ex));
         }
         fileAccepted = true;
         bool[] accepted = new bool[] { fileAccepted };
         I(0, localFile[0], incomingFile.P(), incomingFile.a(owner.z()), incomingFile.M(), incomingFile.S(), outgoingReceipt.B(), outgoingReceipt.a(), bytesReceived, incomingFile.i(), accepted);
         fileAccepted = accepted[0];
         // When incomingFile.Ej() is set and the file is addressed to this side's own identifier,
         // the owner is told through F with the code from Ec().
         if (incomingFile.Ej() && incomingFile.M().Equals(localSession.o())) {
            F(localFile[0], incomingFile.Ec());
         }
         fileReceived = true;
         transferActive = false;
         ewz.w(vdz);
      }
      /// <summary>
      /// Undoes EncodeStream in reverse: decrypt, then decompress, then verify. Each stage writes a
      /// temp file named from targetFile, and on success deletes its input and adopts its output. A
      /// failed stage records reason 33, 32 or 31 on the outgoing receipt, fires 671 and skips
      /// later stages without throwing. Its finally block deletes any output it did not adopt.
      /// </summary>
      private string DecodeFile(string targetFile, string currentFile) {
         BSS input = null;
         BSC output = null;
         Boolean failed = false;
         String decryptedFile = "";
         String decompressedFile = "";
         String verifiedFile = "";
         try {
            if (UseEncryption()) {
               try {
                  decryptedFile = Bti.E(tempPath, targetFile + ".decrypted", vdz);
                  SyncSmimeEngine decryptor = new SyncSmimeEngine(new Btg(this), new System.Object());
                  decryptor.H(w(2));
                  decryptor.C(w(10));
                  decryptor.TO("parseInternalHeaders=false");
                  decryptor.ty(currentFile);
                  decryptor.te(decryptedFile);
                  decryptor.g();
                  new Bhq(currentFile).ph();
                  currentFile = decryptedFile;
               } catch (Exception ex) {
                  outgoingReceipt.u(33);
                  outgoingReceipt.i(Bti.S(33));
                  FireError(671, Convert.ToString(33) + ":" + Bti.S(33) + " (" + ewr.n(ex) + ")");
                  failed = true;
               } finally {
                  if (!currentFile.Equals(decryptedFile))
                     Bti.M(decryptedFile);
               }
            }

            if (!failed && UseCompression()) {
               try {
                  decompressedFile = Bti.E(tempPath, targetFile + ".decompressed", vdz);
                  input = new BSS(currentFile);
                  output = new BSC(decompressedFile);
                  eor decompressor = new eor(null, vdz, output);
                  decompressor.TN(OU());
                  decompressor.t(false);
                  decompressor.uY(false);
                  decompressor.uG(false);
                  decompressor.w("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);
                  input.vQ();
                  input = null;
                  output.vQ();
                  output = null;
                  new Bhq(currentFile).ph();
                  currentFile = decompressedFile;
               } catch (Exception ex) {
                  outgoingReceipt.u(32);
                  outgoingReceipt.i(Bti.S(32));
                  FireError(671, Convert.ToString(32) + ":" + Bti.S(32) + " (" + ewr.n(ex) + ")");
                  failed = true;
               } finally {
                  if (input != null) {
                     try {
                        input.vQ();
                        input = null;
                     } catch (IOException) {
                     }
                  }
                  if (output != null) {
                     try {
                        output.vQ();
                        output = null;
                     } catch (IOException) {
                     }
                  }
                  if (!currentFile.Equals(decompressedFile))
                     Bti.M(decompressedFile);
               }
            }

            if (!failed && UseSigning()) {
               try {
                  verifiedFile = Bti.E(tempPath, targetFile + ".verified", vdz);
                  input = new BSS(currentFile);
                  output = new BSC(verifiedFile);
                  SyncSmimeEngine verifier = new SyncSmimeEngine(new Btg(this), new System.Object());
                  if (extraSignerCert != null)
                     verifier.o().Add(extraSignerCert);
                  if (signerCert != null)
                     verifier.o().Add(signerCert);
                  verifier.t(input);
                  verifier.w(output);
                  verifier.TO("parseInternalHeaders=false");
                  verifier.F();
                  input.vQ();
                  input = null;
                  output.vQ();
                  output = null;
                  new Bhq(currentFile).ph();
                  currentFile = verifiedFile;
               } catch (Exception ex) {
                  outgoingReceipt.u(31);
                  outgoingReceipt.i(Bti.S(31));
                  FireError(671, Convert.ToString(31) + ":" + Bti.S(31) + " (" + ewr.n(ex) + ")");
                  failed = true;
               } finally {
                  if (input != null) {
                     try {
                        input.vQ();
                        input = null;
                     } catch (IOException) {
                     }
                  }
                  if (output != null) {
                     try {
                        output.vQ();
                        output = null;
                     } catch (IOException) {
                     }
                  }
                  if (!currentFile.Equals(verifiedFile))
                     Bti.M(verifiedFile);
               }
            }

            // After processing, a failed result is deleted only when owner.cz() is set; a good one
            // replaces targetFile, deleted first when overwrite is on. A failed move throws 679,
            // which the outer catch wraps again.
            if (UseSecurity() || UseCompression()) {
               if (failed) {
                  if (owner.cz()) new Bhq(currentFile).ph();
               } else {
                  if (overwrite)
                     new Bhq(targetFile).ph();
                  if (!ewz.a(currentFile, targetFile)) {
                     FireError(679, "Error processing file: Failed to move the result file from '" + currentFile + "' to '" + targetFile + "'.");
                     throw new ewr(679, "Error processing file: Failed to move the result file from '" + currentFile + "' to '" + targetFile + "'.");
                  }
               }
            }
         } catch (Exception ex) {
            FireError(679, "Error processing file: " + ewr.n(ex));
            throw new ewr(679, "Error processing file: " + ewr.n(ex));
         }
         return targetFile;
      }
      /// <summary>
      /// Writes one subrecord. On first use with a download stream, an eor decoder is built over it
      /// that undoes encryption, compression and signing unless forwarding. Otherwise the first
      /// write opens the local file, or a ".tmp" temp file when encoded data must be decoded at the
      /// end. Per-subrecord progress is reported only when per-packet reporting is off.
      /// </summary>
      private void WriteReceivedData(byte[] data, int offset, int length) {
         try {
            String reportedFile;
            if (receiveStream == null && downloadStream != null) {
               eor decoder = new eor(new Btg(this), vdz, downloadStream);
               decoder.TN(this.OU());
               decoder.t(!IsForwarding() && UseEncryption());
               decoder.n(!IsForwarding() && UseCompression());
               decoder.uY(!IsForwarding() && UseSigning());
               decoder.o(this.w(2));
               decoder.a(this.w(10));
               if (extraSignerCert != null)
                  decoder.uK(extraSignerCert);
               if (signerCert != null)
                  decoder.uK(signerCert);
               decoder.uG(false);
               receiveStream = new BtP(decoder, base.l);
            }
            if (receiveStream == null && localFile[0].Length > 0) {
               this.bytesReceived = 0;
               String fileName = localFile[0];
               if ((UseSecurity() || UseCompression()) && !IsForwarding()) {
                  fileName = Bti.E(tempPath, fileName + ".tmp", vdz);
                  receiveTempFile = fileName;
               } else {
                  receiveTempFile = "";
               }
               receiveStream = new BSC(fileName);
            }
            bytesReceived += length;
            reportedFile = receiveTempFile.Length > 0 ? receiveTempFile : localFile[0];
            if (!NotifyPerPacket()) {
               W(0, reportedFile, incomingFile.P(), incomingFile.a(owner.z()), incomingFile.M(), incomingFile.S(), bytesReceived, ewa.B(data, offset, length));
            }
            if (receiveStream != null) {
               receiveStream.WQ(data, offset, length);
            }
         } catch (Exception ex) {
            FireError(679, "Error writing data to file: " + ewr.n(ex));
            throw new ewr(679, "Error writing data to file: " + ewr.n(ex));
         }
      }
      /// <summary>
      /// Reassembles packets from reads that can end anywhere. Once 4 header bytes are in, a length
      /// of 4 means an empty packet and the next header is awaited. For a length of 16 the header
      /// is copied into a new 16-byte buffer and Uz(12) requests the rest. A complete packet is
      /// tracked, the reader is reset for the next header, and the packet is dispatched.
      /// </summary>
      public override void Qv(byte[] data, bool finished) {
         try {
            switch (readState) {
               case 0:
                  Bhu.k(data, 0, packetHeader, headerOffset, data.Length);
                  headerOffset += data.Length;
                  if (headerOffset < packetHeader.Length) {
                     Uz(packetHeader.Length - headerOffset);
                  } else {
                     int packetLength = ewa.F(packetHeader, 1, 3);
                     if (packetLength - headerOffset == 0) {
                        Uz(4);
                        headerOffset = 0;
                     } else {
                        packet = new byte[packetLength];
                        Bhu.k(packetHeader, 0, packet, 0, packetHeader.Length);
                        Uz(packetLength - headerOffset);
                        packetOffset = 4;
                        readState = 1;
                     }
                  }
                  break;
               case 1:
                  Bhu.k(data, 0, packet, packetOffset, data.Length);
                  packetOffset += data.Length;
                  if (packetOffset < packet.Length) {
                     Uz(packet.Length - packetOffset);
                  } else {
                     TrackPacket(0, packet);
                     Uz(4);
                     readState = 0;
                     headerOffset = 0;
                     ProcessPacket();
                  }
                  break;
            }
         } catch (Exception ex) {
            // Any failure is reported through TT and answered with an end session carrying reason
            // 99 and the message; an error while sending that is ignored so the base handler still
            // runs.
            TT(ex is ewr ? (ewr) ex : new ewr(ex));
            string message = ex.Message;
            try {
               SendEndSession(99, message);
            } catch (Exception) {
            }
         }
         ewz.w(vdz);
         base.Qv(data, finished);
      }
      /// <summary>
      /// On close, an open receive or temp file is released and a partial temp file deleted. Close
      /// errors are raised as 679 only when code is 0, and the base handler runs in every case.
      /// </summary>
      public override void QU(int code, string description) {
         try {
            try {
               if (receiveStream != null) {
                  receiveStream.vQ();
               } else {
                  if (downloadStream != null && base.l) {
                     downloadStream.vQ();
                  }
               }
               receiveStream = null;
               if (receiveTempFile.Length > 0) new Bhq(receiveTempFile).ph();
            } catch (Exception ex) {
               if (code == 0) {
                  FireError(679, "Error closing file: " + ewr.n(ex));
                  throw new ewr(679, "Error closing file: " + ewr.n(ex));
               }
            }
         } finally {
            base.QU(code, description);
         }
      }
      /// <summary>
      /// Direction 0 is incoming and 1 outgoing. A session packet (88) sets the ready state only
      /// when sent, and refusals and negative receipts fire 687. The packet is then reported to the
      /// owner and logged at trace level 1 or higher. Level 3 or higher adds a dump, built from
      /// PB's output unless cM() already applied it. An 'R' flips the speaker role last.
      /// </summary>
      private void TrackPacket(int direction, byte[] data) {
         int command = data[4];
         bool incoming = direction == 0;
         switch (command) {
            case (byte) 73:
               state = 1;
               break;
            case (byte) 88:
               if (!incoming)
                  state = 2;
               break;
            case (byte) 72:
               state = 3;
               break;
            case (byte) 50:
               state = 4;
               break;
            case (byte) 51:
               state = 9;
               FireError(687, "File was not accepted by the destination.");
               break;
            case (byte) 68:
               break;
            case (byte) 67:
               break;
            case (byte) 84:
               state = 5;
               break;
            case (byte) 52:
               state = 6;
               break;
            case (byte) 53:
               state = 6;
               FireError(687, "File was not successfully received by the destination.");
               break;
            case (byte) 70:
               state = 8;
               break;
            case (byte) 82:
               break;
            case (byte) 69:
               state = 7;
               break;
            case (byte) 78:
               state = 7;
               if (incoming)
                  FireError(687, "The file was not processed successfully by the destination.");
               break;
            case (byte) 80:
               break;
            case (byte) 74:
               break;
            case (byte) 65:
               break;
            case (byte) 83:
               break;
            case (byte) 66:
               break;
            case (byte) 71:
               break;
            case (byte) 75:
               break;
            case (byte) 76:
               break;
            case (byte) 77:
               break;
            case (byte) 79:
               break;
            case (byte) 81:
               break;
            case (byte) 85:
               break;
            case (byte) 86:
               break;
            case (byte) 87:
               break;
         }
         // For session packets with owner.Ej() set, and for every packet when cM() is set, the
         // bytes are passed through the SyncOftpClientEngine helpers before being reported or
         // logged.
         if (owner.Ej() && command == 88) data = SyncOftpClientEngine.Pq(data);
         if (owner != null && owner.cM()) data = SyncOftpClientEngine.PB(data);
         string description = Bti.n(command);
         j(direction, data, command, description);
         if (owner != null && !(owner.OJ() < 1)) {
            Ws(1, (direction == 0 ? "Incoming [" : "Outgoing [") + Convert.ToString(command) + "] " + description, "OFTP");
         }
         if (owner != null && !(owner.OJ() < 3)) {
            string dump = owner != null && owner.cM() ? ewa.Bq(data) : ewa.Bq(SyncOftpClientEngine.PB(data));
            Ws(1, dump, "OFTP");
         }
         if (command == 82)
            ToggleSpeaker();
      }

      /// <summary>
      /// Expects a 4-byte header and sends the "IODETTE FTP READY " greeting that opens the
      /// exchange.
      /// </summary>
      public override void ve() {
         Uz(4);
         SendCommand(22);
      }

      public void bk() {
         owner.Ox(base.A);
      }

      /// <summary>
      /// The forwarding methods below pass base.A as the connection identifier; single-element
      /// array arguments let the owner return decisions such as acceptance, the version and reason
      /// codes.
      /// </summary>
      public void n(string ssidCode, string password, int version, int[] versionOut, bool[] accept, int[] reasonCode, string[] reasonText) {
         owner.B(base.A, ssidCode, password, version, versionOut, accept, reasonCode, reasonText);
      }
      public void l(string virtualFile, string fileDate, string fileDestination, string fileOriginator, bool[] accept, string[] localPath, bool[] overwriteFile, int[] reasonCode, string[] reasonText) {
         owner.O(base.A, virtualFile, fileDate, fileDestination, fileOriginator, accept, localPath, overwriteFile, reasonCode, reasonText);
      }
      public void j(int direction, byte[] data, int command, string description) {
         owner.B(base.A, direction, data, command, description);
      }
      public override void Ws(int level, string message, String source) {
         owner.L(base.A, level, message, source);
      }
      public void h(int direction, string[] localPath, string virtualFile, string fileDate, string fileDestination, string fileOriginator) {
         owner.U(base.A, direction, localPath, virtualFile, fileDate, fileDestination, fileOriginator);
      }
      public void W(int direction, string localPath, string virtualFile, string fileDate, string fileDestination, string fileOriginator, long bytesTransferred, byte[] data) {
         owner.j(base.A, direction, localPath, virtualFile, fileDate, fileDestination, fileOriginator, bytesTransferred, data);
      }
      public void I(int direction, string localPath, string virtualFile, string fileDate, string fileDestination, string fileOriginator, int reasonCode, string reasonText, long bytesTransferred, string fileHash, bool[] accept) {
         owner.A(base.A, direction, localPath, virtualFile, fileDate, fileDestination, fileOriginator, reasonCode, reasonText, bytesTransferred, fileHash, accept);
      }
      public void t(string virtualFile, string fileDate, string fileDestination, string fileOriginator, string receiptCreator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
         owner.O(base.A, virtualFile, fileDate, fileDestination, fileOriginator, receiptCreator, reasonCode, reasonText, fileHash, signature, direction);
      }
      public void F(string localPath, int code) {
         owner.M(base.A, localPath, code);
      }
      /// <summary>
      /// True when Bhq.hU() returns '/', which makes CombineDownloadPath compare paths
      /// case-sensitively.
      /// </summary>
      private static bool unixPaths = '/' == Bhq.hU();
   }
}
