/*
 * Drives the client side of an OFTP session, where protocolVersion 3 unlocks the OFTP 2.0 features
 * named in its error messages. Public calls run numbered actions through PM and DoAction: 2 starts
 * the session, 19 sends a file, 20 receives and 21 sends an end response. SendCommand and SendRaw
 * write packets, then lH spins until Qv has assembled a whole incoming packet into the shared
 * packet buffer, and HandlePacket dispatches on its first byte. Outgoing files go through
 * EncodeOutgoing (sign, compress, encrypt) and incoming ones through WriteData and DecodeFile in
 * the reverse order. The fields isSpeaker, receiving, fileReceived and waitingForReply are the
 * flags that these loops share, and every event is forwarded to the owner object.
 */
using System;
using nsoftware.async;
using nsoftware.IPWorksEDI;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.IO;

namespace alviVia {
  internal sealed partial class SyncOftpClientEngine : exM {

    /// <summary>
    /// Body of the most recently completed incoming packet, without its 4-byte header; packet[0] is
    /// the command byte that callers inspect after lH returns.
    /// </summary>
    private byte[] packet = ewY.h;
    /// <summary>
    /// Collects the 4-byte stream header across calls of Qv; headerOffset counts how many of those
    /// bytes have arrived so far.
    /// </summary>
    private byte[] header = new byte[4];
    private int packetOffset = 0;
    private int headerOffset = 0;

    /// <summary>
    /// 0 while Qv is collecting a header, 1 while it is collecting the packet body that the header
    /// announced.
    /// </summary>
    private int readState = 0;
    /// <summary>
    /// Action code being run by DoAction; it is restored in DoAction's finally block, so nested PM
    /// calls leave it unchanged.
    /// </summary>
    private int currentAction = 0;

    /// <summary>
    /// Selects the slot that n() reads and k() writes: 0 and 1 authentication, 2 decryption, 3
    /// signing, 4 receipt signing, 10 additional.
    /// </summary>
    private int certificateType = 0;
    private int encryptionAlgorithm = 0;
    private int receiptHashAlgorithm = 0;
    /// <summary>
    /// Same role as certificateType but for the remote party's certificates read by z() and written
    /// by X(), with 11 also selecting the additional signing certificate.
    /// </summary>
    private int recipientCertificateType = 0;

    /// <summary>
    /// 0 means no file security; 1 and 3 make IsEncrypted true, 2 and 3 make IsSigned true, and
    /// both also require protocolVersion 3.
    /// </summary>
    private int securityLevel = 0;
    /// <summary>
    /// Below 3, every OFTP 2.0 feature check returns false; below 2, vD reformats the date through
    /// a fixed layout and SendCommand refuses NERPs.
    /// </summary>
    private int protocolVersion = 3;
    private int followRedirects = 0;
    private bool compress = false;
    private bool overwrite = false;
    private bool receiving = false;
    private bool fileReceived = false;
    private bool signedReceipt = false;
    private bool waitingForReply = false;
    private bool inSession = false;
    /// <summary>
    /// Flipped by SwapSpeaker each time TracePacket sees an R packet in either direction; action 2
    /// sets it to true when it opens the connection itself.
    /// </summary>
    private bool isSpeaker = true;
    private bool friendlyLogFormat = true;
    private bool deleteOnError = true;
    /// <summary>
    /// When true, HandleEndFilePositive sends R even if the EFPA did not ask for a change of
    /// direction.
    /// </summary>
    private bool sendCDAfterEFPA = false;
    private bool failOnUntrustedCert = true;
    private bool sendReceipt = true;
    private bool fireEndResponseOnSend = true;
    private bool disconnectAfterEndSession = true;
    private bool enforceProtocolVersion = false;
    private bool allowRouting = true;
    private bool acceptAnySFIDCode = false;
    private string virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
    private string destination = "";
    private string encodedFileName = "";
    private string processedFile = "";
    private string originator = "";
    private string tempPath = "";
    /// <summary>
    /// Source handed to the trusted list import in la; it can be replaced through the
    /// TrustedCertsData setting.
    /// </summary>
    private string trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
    private string downloadDirectory = ".";
    /// <summary>
    /// One-element array, so that the AcceptFile handler can replace the local path in place; index
    /// 0 is the only slot that is used.
    /// </summary>
    private string[] receivedFileName = new string[1];
    private string receivedTempFile = "";
    private string fileDescription = "";
    private string sendingFile = "";
    private string virtualFileName = "";
    /// <summary>
    /// Incoming data packets since the last credit packet was sent; HandleData sends a new credit
    /// when this reaches vX().
    /// </summary>
    private int packetsSinceCredit = 0;
    private int maxRecordSize = 0;
    private int recordCount = 0;
    private int restartPosition = 0;
    private int fileFormat = 0;
    private long bytesSent = 0;
    private long bytesReceived = 0;
    /// <summary>
    /// Sink for the file being received; it is created by the first WriteData call for a file and
    /// set back to null in HandleEndFile or QU.
    /// </summary>
    private BSi outputStream = null;
    private etP decryptionCert = null;
    private etP additionalCert = null;
    private etP receiptSigningCert = null;
    private etP signingCert = null;
    private etP authCert = null;
    private etP recipientEncryptionCert = null;
    private etP recipientSigningCert = null;
    private etP recipientReceiptCert = null;
    private etP recipientAuthCert = null;
    private etP recipientAdditionalEncryptionCert = null;
    private etP recipientAdditionalSigningCert = null;
    private edz fileDateTime = null;
    private string sendingFileDateTime = "";
    /// <summary>
    /// Start-file (H) packets: the outgoing one is built by PrepareStartFile, and the incoming one
    /// is parsed by HandleStartFile and read again for events and receipts.
    /// </summary>
    private BtB outgoingStartFile = new BtB();
    private BtB incomingStartFile = new BtB();
    /// <summary>
    /// Start-session (X) packets; localStartSession also stores the SSID code, password, credit
    /// count and exchange buffer size used for this side.
    /// </summary>
    private BtM localStartSession = new BtM();
    private BtM remoteStartSession = new BtM();
    /// <summary>
    /// End responses (E or N): outgoing is filled by Y or from the received H, incoming is parsed
    /// by HandleEndResponse or HandleNegativeEndResponse.
    /// </summary>
    private Btd outgoingEndResponse = new Btd();
    private Btd incomingEndResponse = new Btd();
    private Btw endSession = new Btw();
    private Bha trustedCerts = new Bha();
    private string remoteSSID = "";
    private string remotePassword = "";
    /// <summary>
    /// Progress code written by TracePacket for each traced command; SwapSpeaker turns 7 back into
    /// 2.
    /// </summary>
    private int state = 0;
    private int exchangeCertStoreType = 8;
    private string exchangeCertSubject = "*";

    /// <summary>
    /// Template passed to incomingStartFile.z to build the local file name, which ReceivedFilePath
    /// then confines to downloadDirectory.
    /// </summary>
    private string receivedFileNameFormat = "%VirtualFileName%";
    private bool retry = false;
    private string answerReasonCode = "";
    private string answerReasonText = "";
    private bool allowRetry = false;
    private int fileHashAlgorithm = 1;

    /// <summary>
    /// Receives every event; while it is null, no event is raised.
    /// </summary>
    private BiK owner = null;
    /// <summary>
    /// The owner is taken from the first argument only when it is a BiK, then vm resets every
    /// protocol field to its default.
    /// </summary>
    public SyncOftpClientEngine(object ab, object ac) : base(ab, ac) {
      if (ab is BiK) {
        owner = (BiK) ab;
      }
      vm();

    }
    /// <summary>
    /// Keeps owner in step when the first argument is replaced later, before the base class stores
    /// it.
    /// </summary>
    public override void TZ(object ab) {
      if (ab is BiK) {
        owner = (BiK) ab;
      }
      base.TZ(ab);
    }
    /// <summary>
    /// Types 0 and 1 both return authCert, because type 0 writes the same certificate into all four
    /// main slots; any unlisted type returns null.
    /// </summary>
    public etP n() {
      switch (certificateType) {
        case 0: return authCert;
        case 1: return authCert;
        case 2: return decryptionCert;
        case 3: return signingCert;
        case 4: return receiptSigningCert;
        case 10: return additionalCert;
        default: return null;
      }
    }

    /// <summary>
    /// Type 0 copies one certificate into the authentication, decryption, signing and receipt slots
    /// and clears additionalCert; for example, k(c) under type 0 followed by k(d) under type 3
    /// signs with d and uses c everywhere else. Unlisted types store nothing.
    /// </summary>
    public void k(etP value) {
      switch (certificateType) {
        case 0: receiptSigningCert = signingCert = decryptionCert = authCert = value; additionalCert = null; break;
        case 1: authCert = value; break;
        case 2: decryptionCert = value; break;
        case 3: signingCert = value; break;
        case 4: receiptSigningCert = value; break;
        case 10: additionalCert = value; break;
      }
    }
    public int S() {
      return certificateType;
    }

    /// <summary>
    /// No range check: a value outside 0 to 4 and 10 makes n() return null and k() do nothing.
    /// </summary>
    public void P(int value) {
      certificateType = value;
    }
    public string g() {
      return localStartSession.V();
    }

    public void a(string value) {
      localStartSession.L(value);
    }
    public string q() {
      return destination;
    }

    public void D(string value) {
      destination = value;
    }
    public string a() {
      return localStartSession.o();
    }

    public void V(string value) {
      localStartSession.g(value);
    }
    public bool E() {
      return compress;
    }

    public void S(bool value) {
      compress = value;
    }
    public string X() {
      return downloadDirectory;
    }

    /// <summary>
    /// Null becomes the empty string; with an empty directory, HandleStartFile leaves
    /// receivedFileName[0] empty, so WriteData opens no local file.
    /// </summary>
    public void j(string value) {
      if ((Object) value == null) {
        value = "";
      }
      downloadDirectory = value;
    }
    public int t() {
      return encryptionAlgorithm;
    }

    public void i(int value) {
      encryptionAlgorithm = value;
    }
    public int H() {
      return receiptHashAlgorithm;
    }

    /// <summary>
    /// Accepts only 0 to 2, and PrepareStartFile turns that value into the cipher suite code
    /// together with encryptionAlgorithm.
    /// </summary>
    public void n(int value) {
      if (value < 0 || value > 2)
        throw new ewr(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
      receiptHashAlgorithm = value;
    }
    public int D() {
      return fileHashAlgorithm;
    }

    /// <summary>
    /// Accepts only 0 to 2; EncodeOutgoing passes the matching name to the signer through
    /// HashAlgorithmName.
    /// </summary>
    public void M(int value) {
      if (value < 0 || value > 2)
        throw new ewr(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
      fileHashAlgorithm = value;
    }
    /// <summary>
    /// Returns the name given to the S/MIME signer; the empty string is reachable only through
    /// values that the setters already reject.
    /// </summary>
    private string HashAlgorithmName(int algorithm) {
      if (algorithm == 0) return "SHA1";
      else if (algorithm == 1) return "SHA256";
      else if (algorithm == 2) return "SHA512";
      else return "";
    }
    public int M() {
      return maxRecordSize;
    }

    public void t(int value) {
      maxRecordSize = value;
    }
    public bool P() {
      return overwrite;
    }

    public void w(bool value) {
      overwrite = value;
    }
    /// <summary>
    /// Recipient side of n(): types 0 and 1 both return recipientAuthCert, and unlisted types
    /// return null.
    /// </summary>
    public etP z() {
      switch (recipientCertificateType) {
        case 0: return recipientAuthCert;
        case 1: return recipientAuthCert;
        case 2: return recipientEncryptionCert;
        case 3: return recipientSigningCert;
        case 4: return recipientReceiptCert;
        case 10: return recipientAdditionalEncryptionCert;
        case 11: return recipientAdditionalSigningCert;
        default: return null;
      }
    }

    /// <summary>
    /// Type 0 copies one certificate into the authentication, encryption, signing and receipt slots
    /// and clears both additional slots; unlisted types store nothing.
    /// </summary>
    public void X(etP value) {
      switch (recipientCertificateType) {
        case 0: recipientReceiptCert = recipientSigningCert = recipientEncryptionCert = recipientAuthCert = value; recipientAdditionalEncryptionCert = recipientAdditionalSigningCert = null; break;
        case 1: recipientAuthCert = value; break;
        case 2: recipientEncryptionCert = value; break;
        case 3: recipientSigningCert = value; break;
        case 4: recipientReceiptCert = value; break;
        case 11: recipientAdditionalSigningCert = value; break;
        case 10: recipientAdditionalEncryptionCert = value; break;
      }
    }
    public int vn() {
      return recipientCertificateType;
    }

    public void q(int value) {
      recipientCertificateType = value;
    }
    public bool vS() {
      return localStartSession.g();
    }

    public void B(bool value) {
      localStartSession.t(value);
    }
    public string vg() {
      return remotePassword;
    }

    public void Pk(string value) {
      remotePassword = value;
    }
    public string vq() {
      return originator;
    }

    public void PP(string value) {
      originator = value;
    }
    public string va() {
      return remoteSSID;
    }

    public void PG(string value) {
      remoteSSID = value;
    }
    public bool vE() {
      return signedReceipt;
    }

    public void Pf(bool value) {
      signedReceipt = value;
    }
    public int vX() {
      return localStartSession.t();
    }

    public void Pa(int value) {
      localStartSession.E(value);
    }
    public bool vt() {
      return !(UA() == 3);
    }

    public void PU(bool value) {
      Ur(value ? 6619 : 3305);
      Of((value ? 1 : 3));
    }
    public int vH() {
      return protocolVersion;
    }

    /// <summary>
    /// Keeps protocolVersion and the local X packet in step; HandleStartSession calls this with the
    /// server's version, so after start-up it holds the version the server sent.
    /// </summary>
    public void PD(int value) {
      protocolVersion = value;
      localStartSession.C(value);
    }
    /// <summary>
    /// Before version 2 the date is formatted with the fixed layout, parsed again, and then
    /// formatted with virtualFileDateFormat, so the value keeps only what that seconds-precision
    /// layout holds.
    /// </summary>
    public string vD() {
      if (fileDateTime == null) return "";
      else if (protocolVersion < 2) {
        string formatted = fileDateTime.P("MM/dd/yyyy HH:mm:ss");
        return new edz(edz.B(formatted, false)).P(virtualFileDateFormat);
      } else {
        return fileDateTime.P(virtualFileDateFormat);
      }
    }

    /// <summary>
    /// An empty string clears the date; a(fileName, virtualName) then fills it with a new edz
    /// before sending.
    /// </summary>
    public void PV(string value) {
      fileDateTime = value.Length == 0 ? null : new edz(edz.B(value, false));
    }
    public int vM() {
      return fileFormat;
    }

    /// <summary>
    /// Values outside 0 to 3 become 0 rather than throwing; TO maps 0 to U, 1 to T, 2 to F and 3 to
    /// V.
    /// </summary>
    public void Pe(int value) {
      if (value < 0 || value > 3)
        value = 0;
      fileFormat = value;
    }
    public int vP() {
      return securityLevel;
    }

    public void PS(int value) {
      securityLevel = value;
    }
    public Bha vz() {
      return trustedCerts;
    }

    public bool ln() {
      return outgoingEndResponse.k();
    }

    public void Py(bool value) {
      outgoingEndResponse.F(value);
      incomingEndResponse.F(value);
    }
    /// <summary>
    /// Stage 0 runs before the session starts (lE) and checks secure authentication; stage 1 runs
    /// before each send (a) and checks the signed receipt and file security, both skipped when
    /// IsRouted is true.
    /// </summary>
    private void ValidateSecurity(int stage) {
      if (stage == 0) {

        if (this.vS()) {
          if (protocolVersion < 3) throw new ewr(688, "SecureAuthentication is only supported when using OFTP version 2.0.");
          if (authCert == null) throw new ewr(689, "Certificate must be set for secure authentication.");
          if (recipientAuthCert == null) throw new ewr(689, "RecipientCert must be set for secure authentication.");
        }

      }
      if (stage == 1) {

        if (signedReceipt && !IsRouted()) {
          if (protocolVersion < 3) throw new ewr(688, "SignedReceipt is only supported when using OFTP version 2.0.");
          if (recipientReceiptCert == null) throw new ewr(689, "RecipientCert must be set for receipt signature verification.");

        }
        if (securityLevel != 0 && !IsRouted()) {
          if (protocolVersion < 3) throw new ewr(688, "VirtualFileSecurityLevel is only supported when using OFTP version 2.0.");
          if (IsSigned() && signingCert == null) throw new ewr(689, "Certificate must be set in order to sign the file.");
          // Encryption needs at least one of the two recipient encryption slots, since
          // EncodeOutgoing adds whichever of them is set.
          if (IsEncrypted() && recipientEncryptionCert == null && recipientAdditionalEncryptionCert == null) throw new ewr(689, "RecipientCert must be set in order to encrypt the file.");

        }
      }
    }
    /// <summary>
    /// Both checks fail with error 692 while the trusted list is empty, so ImportTrustedCerts must
    /// run first. A failed check returns false rather than throwing.
    /// </summary>
    public bool lS() {
      // The certificate checked is the one selected by certificateType through n(), so the same
      // CertificateType setting that k() uses picks the slot.
      if (trustedCerts.Count == 0) {
        throw new ewr(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
      }

      etP cert = n();
      if (cert == null) {
        throw new ewr(689, "No certificate specified. A valid certificate must be specified before calling this method.");
      }
      // With FailOnUntrustedCert off, VerifyCertificate only raises an error event and returns, so
      // this method returns true even for an untrusted certificate.
      try {
        VerifyCertificate(cert);
        return true;
      }
      catch (Exception) {
        return false;
      }
    }
    /// <summary>
    /// Recipient counterpart of lS: it checks the certificate chosen by recipientCertificateType
    /// and follows the same rules for the empty list and for failures.
    /// </summary>
    public bool lg() {
      if (trustedCerts.Count == 0) {
        throw new ewr(692, "No trusted certs are present. Call ImportTrustedCerts before calling this method.");
      }

      etP cert = z();
      if (cert == null) {
        throw new ewr(689, "No recipient certificate specified. A valid certificate must be specified before calling this method.");
      }
      try {
        VerifyCertificate(cert);
        return true;
      }
      catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// Sends R without waiting; TracePacket flips isSpeaker as the packet is traced, so this side
    /// becomes the listener at once.
    /// </summary>
    public void lq() {
      this.SendCommand(82, false);
    }
    /// <summary>
    /// Supplies an upload stream; SendFileData and GetSendSizeKB then use it instead of opening
    /// sendingFile.
    /// </summary>
    public void Pi(BSi value) {
      base.I = value;
    }
    /// <summary>
    /// Supplies a download stream; HandleStartFile then clears the local file name, and WriteData
    /// wraps this stream in a decoder instead of writing a file.
    /// </summary>
    public void Pn(BSi value) {
      base.f = value;
    }
    /// <summary>
    /// Validates stage 1 first, so a bad security setup fails before anything is sent; an empty
    /// virtualName falls back to a name computed from fileName, and an existing file date is kept
    /// between sends.
    /// </summary>
    public void a(string fileName, string virtualName) {
      ValidateSecurity(1);
      sendingFile = (Object) fileName == null ? "" : fileName;
      string defaultName =
        !((Object) fileName != null && fileName.Length != 0) ? "" :
          new Bhq(fileName).pJ();
      virtualFileName = virtualName.Length == 0 ? defaultName : virtualName;
      if (fileDateTime == null) {
        fileDateTime = new edz();
      }
      retry = false;
      PM(19);
    }
    /// <summary>
    /// The finally step acts on the exported path only after BtL.bl has returned, so a failed
    /// export leaves the caller's original certSource untouched.
    /// </summary>
    public void o(string certSource, int virtualFileKind) {
      bool exported = false;
      try {
        certSource = BtL.bl(certSource, exchangeCertStoreType, this.exchangeCertSubject, this.tempPath, vdz);
        exported = true;
        a(certSource, Bti.i(virtualFileKind));
      }
      finally {
        if (exported) {
          new Bhq(certSource).ph();
        }
      }
    }
    /// <summary>
    /// Fills every field of the outgoing end response, runs action 21 to send it as E or N (N when
    /// reasonCode is not 0), then waits for the reply packet.
    /// </summary>
    public void Y(string responseVirtualFile, string responseDate, string responseDestination, string responseOriginator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
      outgoingEndResponse.g(responseVirtualFile);
      outgoingEndResponse.L(responseDate, protocolVersion);
      outgoingEndResponse.R(responseDestination);
      outgoingEndResponse.q(responseOriginator);
      outgoingEndResponse.S(creator);
      outgoingEndResponse.u(reasonCode);
      outgoingEndResponse.i(reasonText);
      outgoingEndResponse.C(fileHash);
      outgoingEndResponse.o(signature);
      PM(21);
      lH();
    }
    /// <summary>
    /// Fills trustedCerts from trustedCertsData and honours followRedirects; lS and lg throw 692
    /// until this has added at least one entry.
    /// </summary>
    public void la() {
      BtL.Y(trustedCertsData, trustedCerts, ((ewY)this).H(), followRedirects);
    }
    /// <summary>
    /// Validation stage 0 runs before action 2, which connects when needed, exchanges X packets and
    /// performs secure authentication when it is enabled.
    /// </summary>
    public void lE() {
      ValidateSecurity(0);
      PM(2);
    }
    /// <summary>
    /// Acts only while vJ() is true, which lH treats as the connection still being up. As speaker
    /// it sends F and then either closes or loops until the remote side ends the connection; as
    /// listener it sends nothing.
    /// </summary>
    public void lX() {
      if (this.vJ()) {
        if (isSpeaker) {
          this.SendCommand(70, false);
          if (this.disconnectAfterEndSession) {
            CloseConnection();
          }
          else {
            while (this.vJ()) vb();
          }
        }
        else {
          if (this.disconnectAfterEndSession) {
            CloseConnection();
          }
        }
      }
    }
    /// <summary>
    /// Each round runs action 20, then loops until receiving is cleared by HandleEndFile, a
    /// negative end file, an unknown end-session reason or action 20 itself. A received file is
    /// answered with 4 and, if sendReceipt still holds, with an end response; the loop ends on an R
    /// reply, or on R or F when no receipt was sent.
    /// </summary>
    public void lt() {
      while (true) {
        receiving = true;
        fileReceived = false;
        PM(20);
        UC(true);
        while (receiving) {
          vb();
        }
        UC(false);
        if (fileReceived) {
          SendAndHandle(52);
          if (sendReceipt) {
            outgoingEndResponse.L(incomingStartFile);
            PM(21);
            lH();
            if (packet[0] == 82) {
              return;
            }
          }
          else {
            if (packet[0] == 82 || packet[0] == 70) return;
          }
        }
        else {
          return;
        }
      }
    }
    /// <summary>
    /// Restores the defaults for the fields listed here; fields such as followRedirects,
    /// allowRouting, sendCDAfterEFPA, fileHashAlgorithm and the exchange certificate settings keep
    /// their values across a reset.
    /// </summary>
    public override void vm() {
      Uz(4);
      Ur(3305);
      PU(false);
      packet = ewY.h;
      header = new byte[4];
      packetOffset = 0;
      headerOffset = 0;
      readState = 0;
      currentAction = 0;
      certificateType = 0;
      encryptionAlgorithm = 0;
      receiptHashAlgorithm = 0;
      recipientCertificateType = 0;
      securityLevel = 0;
      protocolVersion = 3;
      compress = false;
      overwrite = false;
      receiving = false;
      fileReceived = false;
      signedReceipt = false;
      waitingForReply = false;
      inSession = false;
      isSpeaker = true;
      friendlyLogFormat = true;
      deleteOnError = true;
      failOnUntrustedCert = true;
      sendReceipt = true;
      virtualFileDateFormat = "MM/dd/yyyy HH:mm:ss";
      destination = "";
      encodedFileName = "";
      processedFile = "";
      originator = "";
      tempPath = "";
      trustedCertsData = "http://www.odette.org/TSL/TSL_OFTP2.XML";
      downloadDirectory = ".";
      receivedFileName = new string[1];
      base.f = null;
      fileDescription = "";
      sendingFile = "";
      virtualFileName = "";
      packetsSinceCredit = 0;
      maxRecordSize = 0;
      recordCount = 0;
      restartPosition = 0;
      fileFormat = 0;
      bytesSent = 0;
      bytesReceived = 0;
      outputStream = null;
      decryptionCert = null;
      additionalCert = null;
      receiptSigningCert = null;
      signingCert = null;
      authCert = null;
      recipientEncryptionCert = null;
      recipientSigningCert = null;
      recipientReceiptCert = null;
      recipientAuthCert = null;
      recipientAdditionalSigningCert = null;
      recipientAdditionalEncryptionCert = null;
      fileDateTime = null;
      sendingFileDateTime = "";
      outgoingStartFile = new BtB();
      incomingStartFile = new BtB();
      localStartSession = new BtM();
      remoteStartSession = new BtM();
      outgoingEndResponse = new Btd();
      incomingEndResponse = new Btd();
      trustedCerts = new Bha();
      remoteSSID = "";
      remotePassword = "";
      state = 0;

    }

    /// <summary>
    /// Action 0 is handled at the top of DoAction, which only calls vs() and returns before the
    /// error clearing and cleanup steps.
    /// </summary>
    public override void OZ() {
      PM(0);
    }

    /// <summary>
    /// Each named setting reads when ab.Or() is true and returns the current value; otherwise it
    /// stores the new value and falls through to return "". Names that are not matched here go to
    /// base.TO.
    /// </summary>
    protected internal override string TO(ewq ab) {
      if (ab.S("SFIDFormat")) {
        if (ab.Or()) {
          switch (fileFormat) {
            case 0: return "U";
            case 1: return "T";
            case 2: return "F";
            case 3: return "V";
          }
        }
        // Letters other than U, T, V and F are ignored, so the format stays unchanged.
        string format = ab.Of();
        if (format.Equals("U")) {
          Pe(0);
        }
        else if (format.Equals("T")) {
          Pe(1);
        }
        else if (format.Equals("V")) {
          Pe(3);
        }
        else if (format.Equals("F")) {
          Pe(2);
        }
      }
      else if (ab.S("RestartSupported")) {
        if (ab.Or()) {
          return localStartSession.j();
        }
        localStartSession.H(ab.Of());
      }
      else if (ab.S("RestartPosition")) {
        if (ab.Or()) {
          return restartPosition + "";
        }
        restartPosition = ab.Oh();
      }
      else if (ab.S("MaxRecordSize")) {
        if (ab.Or()) {
          return maxRecordSize + "";
        }
        maxRecordSize = ab.Oh();
      }
      else if (ab.S("RecordCount")) {
        if (ab.Or()) {
          return recordCount + "";
        }
        recordCount = ab.Oh();
      }
      else if (ab.S("CreditCount")) {
        if (ab.Or()) {
          return vX() + "";
        }
        Pa(ab.Oh());
      }
      else if (ab.S("FileDescription")) {
        if (ab.Or()) {
          return fileDescription;
        }
        fileDescription = ab.OJ();
      }
      else if (ab.S("TempPath")) {
        if (ab.Or()) {
          return this.tempPath;
        }
        this.tempPath = ab.OJ();
      }
      else if (ab.S("TrustedCertsData")) {
        if (ab.Or()) {
          return trustedCertsData;
        }
        trustedCertsData = ab.OJ();
      }
      else if (ab.S("EncodeFile")) {
        if (!ab.Or()) {
          string fileName = ab.OJ();
          BSi stream = null;
          try
          {
            try { stream = new BSS(fileName); EncodeOutgoing(stream, fileName, true); }
            catch (Exception ex) {
              throw new ewr(679, "Error encoding file: " + ewr.n(ex));
            }
          }
          finally
          {
            if (stream != null) {
              try
              {
                stream.vQ();
              }
              catch (Exception) {
              }
              stream = null;
            }
          }
          return encodedFileName;
        }
      }
      else if (ab.S("DecodeFile")) {
        if (!ab.Or()) {
          string fileName = ab.OJ();
          return DecodeFile(fileName, fileName);
        }
      }
      else if (ab.S("ConnectionType")) {
        if (ab.Or()) {
          return localStartSession.F() + "";
        }
        localStartSession.M(ab.Oh());
      }
      else if (ab.S("ReceivedConnectionType")) {
        if (ab.Or()) {
          return remoteStartSession.F() + "";
        }
        remoteStartSession.M(ab.Oh());
      }
      else if (ab.S("FriendlyLogFormat")) {
        if (ab.Or()) {
          return (friendlyLogFormat ? "True" : "False");
        }
        friendlyLogFormat = ab.Op();
      }
      else if (ab.S("DeleteOnError")) {
        if (ab.Or()) {
          return (deleteOnError ? "True" : "False");
        }
        deleteOnError = ab.Op();
      }
      else if (ab.S("FollowRedirects")) {
        if (ab.Or()) {
          return followRedirects + "";
        }
        followRedirects = ab.Oh();
      }
      else if (ab.S("CertificateType")) {
        if (ab.Or()) {
          return S() + "";
        }
        P(ab.Oh());
      }
      else if (ab.S("RecipientCertificateType")) {
        if (ab.Or()) {
          return vn() + "";
        }
        q(ab.Oh());
      }
      else if (ab.S("FailOnUntrustedCert")) {
        if (ab.Or()) {
          return (failOnUntrustedCert ? "True" : "False");
        }
        failOnUntrustedCert = ab.Op();
      }
      else if (ab.S("AllowRouting")) {
        if (ab.Or()) {
          return (allowRouting ? "True" : "False");
        }
        allowRouting = ab.Op();
      }
      else if (ab.S("AcceptAnySFIDCode")) {
        if (ab.Or())
          return (acceptAnySFIDCode ? "True" : "False");
        acceptAnySFIDCode = ab.Op();
      }
      else if (ab.S("VirtualFileDateFormat")) {
        if (ab.Or()) {
          return virtualFileDateFormat;
        }
        virtualFileDateFormat = ab.Of();
      }
      else if (ab.S("ChangeDirection") && ab.Or()) {
        lq();
      }
      else if (ab.S("SignNERPCreator")) {
        if (ab.Or())
          return (ln() ? "True" : "False");
        Py(ab.Op());
      }
      else if (ab.S("FireEndResponseOnSend")) {
        if (ab.Or())
          return (fireEndResponseOnSend ? "True" : "False");
        fireEndResponseOnSend = ab.Op();
      }
      else if (ab.S("DisconnectAfterEndSession")) {
        if (ab.Or())
          return (disconnectAfterEndSession ? "True" : "False");
        disconnectAfterEndSession = ab.Op();
      }
      else if (ab.S("EnforceProtocolVersion")) {
        if (ab.Or())
          return (enforceProtocolVersion ? "True" : "False");
        enforceProtocolVersion = ab.Op();
      }
      else if (ab.S("ExchangeBufferSize")) {
        if (ab.Or())
          return (localStartSession.P() + "");
        localStartSession.w(ab.Oh());
      }
      else if (ab.S("ExchangeCertStoreType")) {
        if (ab.Or())
          return exchangeCertStoreType + "";
        exchangeCertStoreType = ab.Oh();
      }
      else if (ab.S("ExchangeCertSubject")) {
        if (ab.Or())
          return exchangeCertSubject;
        exchangeCertSubject = ab.Of();
      }
      else if (ab.S("ReceivedFileDescription") && ab.Or()) {
        return incomingStartFile.V();
      }
      else if (ab.S("ReceivedFileEncryptionAlg") && ab.Or()) {
        return (incomingStartFile.n() + "");
      }
      else if (ab.S("ReceivedFileNameFormat")) {
        if (ab.Or())
          return receivedFileNameFormat;
        receivedFileNameFormat = ab.Of();
      }
      else if (ab.S("ReceivedFileName") && ab.Or()) {
        return (receivedFileName.Length != 0 ? receivedFileName[0] : "");
      }
      else if (ab.S("SendingFileDateTime")) {
        if (ab.Or())
          return sendingFileDateTime;
        sendingFileDateTime = ab.Of();
      }
      else if (ab.S("ReceivedFileDateTime") && ab.Or()) {
        // The two values are joined with no separator.
        return incomingStartFile.j() + incomingStartFile.D();
      }
      else if (ab.S("SendCDAfterEFPA")) {
        if (ab.Or())
          return (sendCDAfterEFPA + "");
        sendCDAfterEFPA = ab.Op();
      }
      else if (ab.S("Retry")) {
        if (ab.Or())
          return (retry + "");
        retry = ab.Op();
      }
      else if (ab.S("AllowRetry")) {
        if (ab.Or())
          return (allowRetry + "");
        allowRetry = ab.Op();
      }
      else if (ab.S("OutgoingERPReasonCode")) {
        // The null check protects only the write; the read dereferences outgoingEndResponse
        // directly.
        if (ab.Or())
          return ((outgoingEndResponse.B() + ""));
        if (outgoingEndResponse != null)
          outgoingEndResponse.n(ab.Oh());
      }
      else if (ab.S("OutgoingERPReasonText")) {
        if (ab.Or())
          return (outgoingEndResponse.a());
        if (outgoingEndResponse != null)
          outgoingEndResponse.a(ab.Of());
      }
      else if (ab.S("ReceiptHashAlgorithm")) {
        // Writes go through n(int), so an out-of-range value throws 682 instead of being stored.
        if (ab.Or())
          return (H() + "");
        n(ab.Oh());
      }
      else if (ab.S("FileHashAlgorithm")) {
        if (ab.Or())
          return (D() + "");
        M(ab.Oh());
      }
      else {
        return base.TO(ab);
      }
      return "";
    }

    /// <summary>
    /// Single public entry into DoAction, which lets handlers re-enter actions such as PM(19) or
    /// PM(20) from inside a running action.
    /// </summary>
    public void PM(int ab) {
      DoAction(ab);
    }
    /// <summary>
    /// Serialises actions on vdz. Any action other than 2 first runs PM(2) when vJ() is false, so
    /// sending or receiving opens the session on demand. Protocol errors of type ewr clear
    /// inSession and go to TT instead of propagating.
    /// </summary>
    private void DoAction(int action) {
      int previousAction = currentAction;
      lock (vdz) {
        if (action == 0) {
          vs();
          return;
        }
        Oh(); //clear errors
        if (action != 2 && !this.vJ()) {
          PM(2);
        }
        else
          currentAction = action;
        //we want to attempt to authenticate unless if we are doing a receipt, nerp, or query meta
        //data swap direction or closing connection. Disconnect and query meta data actually
        //attempt to authenticate first
        try {
          switch (action) {
            // The side that opens the connection is made speaker. lH waits for the server's first
            // packet, which HandlePacket ignores, before X is sent, and the X reply is checked by
            // HandleStartSession.
            case 2:
              if (!this.vJ()) {
                this.i();
                isSpeaker = true;
              }
              lH();
              SendAndHandle(88);
              if (this.IsSecureAuthentication()) {
                // Sends J and passes the reply to HandlePacket: an A reply reaches
                // HandleAuthChallenge, which answers it and then handles the server's own J
                // through HandlePacket's case 74.
                SendAndHandle(74);
              }
              break;
            // Sends H and waits: 2 starts the data transfer, 3 goes to HandleStartFileNegative
            // (which throws in every path, after it may set retry), and any other reply is
            // dispatched normally.
            case 19:
              inSession = true;
              PrepareStartFile();
              this.SendCommand(72, false);
              lH();
              switch (packet[0]) {
                case 50:
                  HandleStartFilePositive();
                  SendFileData();
                  break;
                case 51:
                  HandleStartFileNegative();
                  PM(19);
                  break;
                default:
                  HandlePacket();
                  break;
              }
              break;
            // Only the speaker sends R. If the connection is gone or the last packet was R,
            // receiving is cleared so the waiting loop in lt or ReceiveFiles ends at once.
            case 20:
              inSession = true;
              if (isSpeaker)
                SendAndHandle(82);
              if (!this.vJ() || packet[0] == 82) {
                receiving = false;
              }
              break;
            // Loops until this side is speaker, because only the speaker may send the end
            // response. A non-zero reason code selects N, otherwise E; the EndResponse event then
            // reports direction 1.
            case 21:
              while (!isSpeaker) vb();
              if (outgoingEndResponse.B() != 0) {
                this.SendCommand(78, false);
              }
              else {
                this.SendCommand(69, false);
              }
              if (fireEndResponseOnSend)
                U(outgoingEndResponse.g(), outgoingEndResponse.k(virtualFileDateFormat), outgoingEndResponse.P(), outgoingEndResponse.j(), outgoingEndResponse.C(), outgoingEndResponse.B(), outgoingEndResponse.a(), new string[] { outgoingEndResponse.R() }, outgoingEndResponse.V(), 1 /*status of Transmission is Success*/);
              break;
          }
        }
        catch (ewr ex) {
          inSession = false;
          TT(ex);
        }
        try {
          if (vdv != null) {
            // Code 201 is the same code that HandleEndSession raises for end-session reason 9;
            // V(false, true) runs only in that case, and its own ewr errors are swallowed.
            if (vdv.E() == 201) {
              try {
                V(false, true);
              }
              catch (ewr) {}
            }
            ((ewY)this).i();
          }
        }
        finally {
          // The previous action and the Op() call run even when cleanup throws, so a nested PM
          // call cannot leave currentAction changed.
          currentAction = previousAction;
          Op();
        }
      }
    }

    /// <summary>
    /// Blocks until Qv has completed a packet and cleared waitingForReply, and throws 1120 if vJ()
    /// turns false first; the flag is cleared again in finally, so a throw leaves no stale wait.
    /// </summary>
    protected internal void lH() {
      waitingForReply = true;
      UC(true);
      Tf(0);
      lock (vdz) {
        try {
          while (waitingForReply) {
            if (!this.vJ()) {
              throw new ewr(1120, "Connection dropped by remote host.");
            }
            vb();
          }
        }
        finally {
          waitingForReply = false;
          ewz.w(vdz);
        }
      }
    }

    /// <summary>
    /// Outgoing buffers still carry their 4-byte header, which is why TracePacket reads the command
    /// at index 4 when direction is 0.
    /// </summary>
    private void SendRaw(byte[] data) {
      this.UY(data);
      TracePacket(0, data);
    }

    /// <summary>
    /// D and T are handled inside Qv as they arrive, and several other commands need no action
    /// here, so their cases only break.
    /// </summary>
    private void HandlePacket() {
      int command = packet[0];
      //get first character of command
      switch (command) {
          //start
        case 73: //I
          break;
        case 88: //X
          HandleStartSession();
          break;
        case 72: //H
          // A listener that is not yet receiving enters ReceiveFiles, which comes back here with
          // receiving set and so reaches HandleStartFile.
          if (!isSpeaker && !receiving)
            ReceiveFiles();
          else
            HandleStartFile();
          break;
        case 50: //2
          HandleStartFilePositive();
          break;
        case 51: //3
          HandleStartFileNegative();
          break;
        case 52: //4
          HandleEndFilePositive();
          break;
        case 53: //5
          // On EFNA the speaker sends F before closing, and HandleEndFileNegative then throws with
          // the reason text.
          if (this.vJ()) {
            if (isSpeaker)
              this.SendCommand(70, false);
            CloseConnection();
          }
          HandleEndFileNegative();
          break;
        case 65: //A
          HandleAuthChallenge();
          break;
        case 67: //C
          break;
        // After reporting the receipt, this side sends P and handles whatever follows: another H
        // starts a receive loop, and anything else is dispatched again.
        case 69: //E
          HandleEndResponse();
          SendReadyAndHandle();
          break;
        case 74: //J
          // The remote side asked for authentication: a 20-byte nonce filled by JzP.cE is
          // enveloped for recipientAuthCert, using 3DES for 0 and AES-CBC-256 for 1; any other
          // encryptionAlgorithm leaves the cipher choice to the envelope.
          byte[] nonce = new byte[20];
          JzP.cE(nonce);

          SyncSmimeEngine envelope = new SyncSmimeEngine(new Btg(this), new object());
          envelope.tx(false);
          envelope.TO("IncludeHeaders=false");
          envelope.TO("IncludeInternalHeaders=false");
          envelope.tM(nonce);
          envelope.z().Add(recipientAuthCert);
          switch (encryptionAlgorithm) {
            case 0:
              envelope.q("3DES");
              break;
            case 1:
              envelope.q("AESCBC256");
              break;
          }
          envelope.n();

          byte[] encrypted = envelope.yP();
          Bte challenge = new Bte(true);
          challenge.fs("A");
          //write length of encrypted nonce
          challenge.fc(encrypted.Length >> 8 & 255);
          // High byte first: a 300-byte envelope is written as 1 then 44, and HandleAuthChallenge
          // reads the value back with Bte.j from bytes 1 and 2.
          challenge.fc(encrypted.Length & 255);
          challenge.xZ(encrypted);
          challenge.o();
          SendRaw(challenge.B());
          lH();
          // An F reply goes to HandleEndSession, which throws for every known reason; any reply
          // other than S fails with 671.
          if (packet[0] == 70) //F
          {
            HandleEndSession();
          }
          else if (packet[0] != 83) //S
          {
            throw new ewr(671, "Authentication failed: Incorrect response packet type (" + Bti.n(packet[0]) + ").");
          }
          else {
            //check challenge response
            byte[] response = ewa.B(packet, 1, 20);
            // The 20 bytes after the S command must equal the nonce, which only a holder of the
            // matching private key could have decrypted.
            if (!edB.M(response, nonce)) {
              throw new ewr(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
            }
          }

          //checks if the auth data matches.
          break;
        case 78: //N
          HandleNegativeEndResponse();
          SendReadyAndHandle();
          break;
        case 82: //R
          break;
        case 80: //P
          break;
        case 70: //F
          CloseConnection();
          HandleEndSession();
          break;
        case 66: //B
          break;
        case 68: //D
          break;
        case 71: //G  
          break;
        case 75: //K
          break;
        case 76: //L
          break;
        case 77: //M
          break;
        case 79: //O
          break;
        case 81: //Q
          break;
      } //end switch
    }
    /// <summary>
    /// Sends P (ready to receive) and waits; H starts ReceiveFiles, and anything else returns to
    /// HandlePacket, which may come back here after another E or N.
    /// </summary>
    private void SendReadyAndHandle() {
      this.SendCommand(80, false);
      lH();
      if (packet[0] == 72) {
        ReceiveFiles();
      }
      else {
        HandlePacket();
      }
    }

    /// <summary>
    /// Same loop as lt, except that the first round handles the H already in packet directly
    /// instead of running action 20; later rounds run action 20.
    /// </summary>
    private void ReceiveFiles() {
      bool firstIteration = true;
      while (true) {
        receiving = true;
        fileReceived = false;
        if (firstIteration) {
          HandlePacket();
          firstIteration = false; //this way, we take care of the first iteration
          //and send the command if necessary.
        }
        else {
          PM(20);
        }
        while (receiving) {
          vb();
        }
        if (fileReceived) {
          SendAndHandle(52);
          if (sendReceipt) {
            outgoingEndResponse.L(incomingStartFile);
            PM(21);
            lH();
            if (packet[0] == 82) {
              return;
            }
          }
          else {
            if (packet[0] == 82 || packet[0] == 70)
              return;
          }
        }
        else {
          return;
        }
      }
    }

    /// <summary>
    /// State 7 is set by tracing E or N; a change of direction after a receipt returns it to 2.
    /// </summary>
    private void SwapSpeaker() {
      isSpeaker = !isSpeaker;
      if (state == 7)
        state = 2;
    }
    /// <summary>
    /// Each of these feature checks also requires protocolVersion 3, so settings left over from an
    /// OFTP 2.0 session are inert after a downgrade.
    /// </summary>
    private bool IsCompressed() {
      return (compress && !(protocolVersion < 3));
    }
    private bool IsSecureAuthentication() {
      return (this.vS() && !(protocolVersion < 3));
    }
    private bool IsSignedReceipt() {
      return (signedReceipt && !(protocolVersion < 3));
    }
    private bool IsSigned() {
      return ((securityLevel == 2 || securityLevel == 3) && !(protocolVersion < 3));
    }
    private bool IsEncrypted() {
      return ((securityLevel == 1 || securityLevel == 3) && !(protocolVersion < 3));
    }
    /// <summary>
    /// Example: local SSID code "A" and destination "B" with AllowRouting on give true, so the file
    /// is forwarded unencoded and no receipt is signed or verified.
    /// </summary>
    private bool IsRouted() {
      //if we can route, the return the difference using the routing SFID
      if (allowRouting) {
        return (!a().Equals(q()));
      }
      else {
        return false;
      }
    }
    private bool IsSecured() {
      return (securityLevel != 0 && !(protocolVersion < 3));
    }
    /// <summary>
    /// Uses integer division; failures are reported through FireError and count as 0.
    /// PrepareStartFile adds 1, so a 1500-byte file is announced as 2 and an empty file as 1.
    /// </summary>
    private int GetSendSizeKB() {
      if (base.I != null) {
        try {
          return base.I.vA() / 1024;
        }
        catch (Exception ex) {
          FireError(688, "Failed to get the size of upload stream.(" + ewr.n(ex) + ")");
          return 0;
        }
      }
      else {
        try {
          return (int) (new Bhq(sendingFile).pZ() / 1024);
        }
        catch (Exception ex) {
          FireError(688, "Failed to get the size of sending file.(" + ewr.n(ex) + ")");
          return 0;
        }
      }
    }

    /// <summary>
    /// Secured or compressed files are announced with format 0, and the record size comes from
    /// Bti.P with the same secured-or-compressed flag that SendFileData uses when cutting records.
    /// </summary>
    private void PrepareStartFile() {
      outgoingStartFile.E();
      outgoingStartFile.P(virtualFileName);
      outgoingStartFile.u(fileDateTime, protocolVersion);
      outgoingStartFile.B(destination);
      outgoingStartFile.M(originator);
      outgoingStartFile.t((IsSecured() || IsCompressed()) ? 0 : fileFormat);
      outgoingStartFile.L(Bti.P(fileFormat, (IsCompressed() || IsSecured()), maxRecordSize));

      if (sendingFileDateTime.Length > 0)
        outgoingStartFile.n(sendingFileDateTime, protocolVersion);

      // OFTP 2.0 fields: both size fields get GetSendSizeKB() + 1, which computes the size twice.
      // The cipher suite code combines encryptionAlgorithm and receiptHashAlgorithm, so 1 and 1
      // give 4; an unlisted encryptionAlgorithm sets no code.
      if (protocolVersion == 3) {
        outgoingStartFile.i(GetSendSizeKB() + 1);
        outgoingStartFile.S(GetSendSizeKB() + 1);
        outgoingStartFile.C(restartPosition);
        outgoingStartFile.u(securityLevel);
        if (IsSecured() || IsSignedReceipt()) {
          switch (encryptionAlgorithm) {
            case 0:
              if (receiptHashAlgorithm == 0) outgoingStartFile.Y(1);
              else if (receiptHashAlgorithm == 1) outgoingStartFile.Y(3);
              else if (receiptHashAlgorithm == 2) outgoingStartFile.Y(5);
              else throw new ewr(682, "Invalid receipt hash algorithm.");
              break;
            case 1:
              if (receiptHashAlgorithm == 0) outgoingStartFile.Y(2);
              else if (receiptHashAlgorithm == 1) outgoingStartFile.Y(4);
              else if (receiptHashAlgorithm == 2) outgoingStartFile.Y(6);
              else throw new ewr(682, "Invalid receipt hash algorithm.");
              break;
          }
        }
        else {
          outgoingStartFile.Y(0);
        }
        outgoingStartFile.q(IsCompressed() ? 1 : 0);
        if (!IsSecured() && !IsCompressed()) {
          outgoingStartFile.o(0);
        }
        else {
          // The envelope flag is set for compression alone as well as for any security level,
          // matching EncodeOutgoing, which wraps the file in both cases.
          outgoingStartFile.o(1);
        }
        outgoingStartFile.g(IsSignedReceipt() ? "Y" : "N");
        outgoingStartFile.w(fileDescription);
      }
      else {
        // Before version 2.0 only one size field and the restart position are sent.
        outgoingStartFile.i(GetSendSizeKB() + 1);
        outgoingStartFile.C(restartPosition);
      }
    }
    /// <summary>
    /// Every failure of the trust check becomes error 690, either thrown or only fired, depending
    /// on failOnUntrustedCert.
    /// </summary>
    private void VerifyCertificate(etP cert) {
      try {
        BtL.S(cert, trustedCerts);
      }
      catch (Exception ex) {
        string message = ewr.n(ex);
        if (failOnUntrustedCert)
          throw new ewr(690, message);
        FireError(690, message);
      }
    }

    /// <summary>
    /// Routed files pass through unchanged because the security layers belong to the final
    /// destination.
    /// </summary>
    private BSi PrepareOutgoing(BSi input) {
      if (IsRouted())
        return input;
      else return EncodeOutgoing(input, "", false);
    }

    /// <summary>
    /// Applies sign, then compress, then encrypt, each stage writing basePath plus a suffix and
    /// reopening that file as the next input; currentFile tracks the newest intermediate. For level
    /// 3 without compression the chain is .signed then .encrypted, and the .signed file is passed
    /// to Bhq.ph once encryption ends.
    /// </summary>
    private BSi EncodeOutgoing(BSi input, string fileName, bool keepResult) {
      string basePath = "";
      string currentFile = "";
      if (IsSecured() || IsCompressed()) {
        basePath = Bti.E(this.tempPath, fileName, vdz);
      }
      if (IsSigned()) {
        if (signingCert == null) {
          throw new ewr(686, "No certificate was specified.");
        }

        BSC signedStream = new BSC(basePath + ".signed");
        SyncSmimeEngine signer = new SyncSmimeEngine(new Btg(this), new object());
        signer.tt(HashAlgorithmName(fileHashAlgorithm));
        signer.tx(false);
        signer.TO("IncludeHeaders=false");
        signer.TO("IncludeInternalHeaders=false");
        signer.B(false);
        signer.H(signingCert);
        signer.t(input);
        signer.w(signedStream);
        signer.j();
        input.vQ();
        signedStream.vQ();
        if (currentFile.Length > 0) {
          new Bhq(currentFile).ph();
        }
        currentFile = basePath + ".signed";
        input = new BSS(currentFile);
      }
      if (IsCompressed()) {
        BSi compressedStream = new BSC(basePath + ".compressed");
        input = new eoK(input, "", null);
        int read = 0;
        byte[] buffer = new byte[65536];
        // Copies everything read through the eoK wrapper in 64 KB chunks into the .compressed
        // file.
        while ((read = input.Af(buffer, 0, buffer.Length)) > 0) {
          compressedStream.WQ(buffer, 0, read);
        }
        input.vQ();
        compressedStream.vQ();
        if (currentFile.Length > 0) {
          new Bhq(currentFile).ph();
        }
        currentFile = basePath + ".compressed";
        input = new BSS(currentFile);
      }
      if (IsEncrypted()) {
        if (recipientEncryptionCert == null && recipientAdditionalEncryptionCert == null) {
          throw new ewr(685, "No certificate was specified.");
        }
        BSC encryptedStream = new BSC(basePath + ".encrypted");
        SyncSmimeEngine encryptor = new SyncSmimeEngine(new Btg(this), new object());
        encryptor.tx(false);
        encryptor.TO("IncludeHeaders=false");
        encryptor.TO("IncludeInternalHeaders=false");
        encryptor.t(input);
        encryptor.w(encryptedStream);
        if (recipientEncryptionCert != null) encryptor.z().Add(recipientEncryptionCert);
        if (recipientAdditionalEncryptionCert != null) encryptor.z().Add(recipientAdditionalEncryptionCert);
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
        currentFile = basePath + ".encrypted";
        input = new BSS(currentFile);
      }

      // With keepResult (EncodeFile), no stream is returned and encodedFileName holds the path
      // built from fileName + ".processed"; otherwise processedFile records the intermediate so
      // that SendFileData can remove it after sending.
      if (keepResult) {
        input.vQ();
        Bhq resultFile = new Bhq(currentFile);
        string processedPath = Path.Combine(resultFile.px(), fileName + ".processed");
        ewz.a(currentFile, processedPath);
        encodedFileName = new Bhq(processedPath).he();
        input = null;
      }
      else {
        processedFile = currentFile;
      }

      return input;
    }

    /// <summary>
    /// Raises StartTransfer, opens the source, encodes it and packs it into D packets of subrecords
    /// that fit the exchange buffer, pausing for credit every vX() packets. After the EndTransfer
    /// event it sends T and handles the EFPA or EFNA reply. All errors surface as 679.
    /// </summary>
    private void SendFileData() {
      bytesSent = 0;
      string dateTime = vD();
      k(0, new string[] { sendingFile }, virtualFileName, dateTime, outgoingStartFile.M(), outgoingStartFile.S());
      BSi input = base.I;
      try {
        if (input == null) {
          input = new BSS(sendingFile);
        }
        if (IsSignedReceipt() && !IsRouted())
          outgoingStartFile.Ey();
        processedFile = "";

        input = PrepareOutgoing(input);
        string reportedFile = (processedFile.Length > 0 ? processedFile : sendingFile);
        int blocksSinceCredit = 1;
        int read = 0;
        bytesSent = recordCount = 0; //set sent to zero

        // The same record size was announced in the H packet; 0 means no record structure, and
        // then 4096-byte reads are used.
        int recordSize = Bti.P(fileFormat, (IsCompressed() || IsSecured()), maxRecordSize);
        byte[] buffer = (recordSize > 0 ? new byte[recordSize] : new byte[4096]);

        input = new egB(input); //for CRLF conversion
        Bte block = new Bte(true);
        block.fs("D");
        while (true) {
          read = input.TJ(buffer);
          if (read < 0) {
            break;
          }
          int offset = 0;
          int bufferSize = localStartSession.P();
          bytesSent += read;
          while (offset < read) {
            // A subrecord carries at most 63 bytes, and the second limit keeps room for its header
            // byte under the exchange buffer size. A fixed 80-byte record becomes chunks of 63 and
            // 17, only the second flagged as the record's end.
            int chunk = System.Math.Min(0x3F, read - offset);
            chunk = System.Math.Min(chunk, bufferSize - (block.Y() + 1));
            bool lastRecord = recordSize == 0 ? false : (offset + chunk >= read);
            if (lastRecord) {
              recordCount++;
            }

            if (recordSize == 0) {
              // Without records, the end flag goes only on the final chunk of a read, and only
              // when ((egB)input).E() is false.
              lastRecord = ((offset + chunk >= read) && !((egB)input).E());
            }
            block.fb(MakeSubrecordHeader(lastRecord, false, chunk));
            if (IsSignedReceipt() && !IsRouted()) {
              outgoingStartFile.JP(ewa.B(buffer, offset, chunk));
            }
            block.j(buffer, offset, chunk);
            offset += chunk;
            if (block.Y() >= bufferSize) {
              block.o();
              lock (vdz) {
                SendRaw(block.B());
              }
              int remaining = read - offset;
              // Progress counts bytes up to the end of this block: bytesSent already includes the
              // whole read, so the part of the read not yet packed is subtracted.
              W(0, reportedFile, virtualFileName, dateTime, outgoingStartFile.M(), outgoingStartFile.S(), (bytesSent - remaining), ewY.h);
              // With a credit count of 5, blocks 1 to 4 go out back to back and after the 5th lH
              // waits for the receiver's packet before the counter restarts at 1.
              if (blocksSinceCredit == vX()) {
                //we've reached the restart size
                lH();
                blocksSinceCredit = 1;
              }
              else {
                blocksSinceCredit++;
              }

              block = new Bte(true);
              block.fs("D");
            }
          }
        } //end while

        // A block holding only the D command is not sent; any partial block goes out with the same
        // credit accounting.
        if (block.Y() > 1) {
          block.o();
          SendRaw(block.B());
          W(0, reportedFile, virtualFileName, dateTime, outgoingStartFile.M(), outgoingStartFile.S(), bytesSent, ewY.h);
          if (blocksSinceCredit == vX()) {
            //we've reached the restart size
            lH();
            blocksSinceCredit = 1;
          }
          else {
            blocksSinceCredit++;
          }
        }
        vb();
      }
      catch (Exception ex) {
        throw new ewr(679, "Error sending files specified: " + ewr.n(ex));
      }
      finally {
        if (input != null && this.l) {
          try {
            input.vQ();
            if (L(processedFile) > 0)
              new Bhq(processedFile).ph();
          }
          catch (IOException) {}

          input = null;
        }
        if (IsSignedReceipt() && !IsRouted())
          outgoingStartFile.EP();
      }

      // EndTransfer reports success with the full byte count, and T then sends the record and byte
      // totals, with the reply handled through SendAndHandle.
      I(0, sendingFile, virtualFileName, dateTime, outgoingStartFile.M(), outgoingStartFile.S(), 0, "", bytesSent, outgoingStartFile.i(), new bool[] { true });
      SendAndHandle(84);
    }

    /// <summary>
    /// Example: end of record with 17 bytes gives 128 + 17 = 145. The length is masked to 6 bits,
    /// so callers must keep chunks at 63 or fewer, as SendFileData does.
    /// </summary>
    private byte MakeSubrecordHeader(bool endOfRecord, bool compressed, int length)
    {
      //last record & EFPD
      int value = 0;
      //check highest bit. Is it LastRecord now?
      value += (endOfRecord ? 128 : 0);
      value += (compressed ? 64 : 0);
      value += (length & 63);
      return (byte)value;
    }
    private void SendAndHandle(int command) {
      this.SendCommand(command, true);
    }

    /// <summary>
    /// Builds and sends one packet by command byte; building or sending failures become 678, while
    /// the optional wait and dispatch run outside that try, so their errors pass unchanged.
    /// </summary>
    private void SendCommand(int command, bool waitForReply) {
      if (command == 78 && protocolVersion < 2)
        throw new ewr(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
      Bte builder = new Bte(true);
      try {
        switch (command) {
          case 88: //X
            localStartSession.D(builder);
            break;
          case 72: //H
            outgoingStartFile.X(builder, protocolVersion);
            break;
          case 82: //R
            builder.fs("R");
            break;
          case 67: //C
            builder.fs("C");
            builder.F("", 2, "Reserved");
            break;
          case 50: //2
            // Version 2.0 writes the value 0 with width 17; earlier versions use width 9.
            if (protocolVersion == 3) {
              builder.fs("2");
              builder.w(0, 17, "");
            }
            else {
              builder.fs("2");
              builder.w(0, 9, "");
            }
            break;
          case 51: //3
            builder.fs("3");
            // Reason code, retry flag, and in version 2.0 a 3-digit text length followed by the
            // text; both values are set by HandleStartFile before this is sent.
            builder.fs(answerReasonCode);
            builder.fs(allowRetry ? "Y" : "N");
            if (protocolVersion == 3) {
              builder.w(answerReasonText.Length, 3, "Answer Reason Length");
              builder.fs(answerReasonText);
            }
            break;
          case 53: //5
            builder.fs("5");
            builder.w(99, 2, "");
            break;
          case 52: //4
            builder.fs("4");
            builder.fs(sendReceipt ? "Y" : "N");
            // Without a receipt the sender moves straight on, so the state goes back to 2 instead
            // of waiting for an end response.
            if (!sendReceipt) state = 2; //set it to IN_SEND, since we're sending another file next
            break;
          case 84: //T
            // Record count and byte count use widths 17 and 17 in version 2.0, and 9 and 12 before
            // it.
            if (protocolVersion == 3) {
              builder.fs("T");
              builder.w(recordCount, 17, "");
              builder.w(bytesSent, 17, "Total Sent");
            }
            else {
              builder.fs("T");
              builder.w(recordCount, 9, "");
              builder.w(bytesSent, 12, "Total Sent");
            }
            break;
          case 80: //P
            builder.fs("P");
            break;
          case 70: //F
            endSession.k(builder, protocolVersion);
            endSession.n();
            break;
          case 69: //E
            // The end response is signed with receiptSigningCert only when a signed receipt is in
            // effect; routing is passed in so the response can be handled accordingly.
            outgoingEndResponse.M(builder, protocolVersion, (IsSignedReceipt() ? receiptSigningCert : null), vdz, IsRouted());
            break;
          case 78: //N
            outgoingEndResponse.a(builder, protocolVersion, (IsSignedReceipt() ? receiptSigningCert : null), vdz, IsRouted());
            break;
          case 74: //J
            builder.fs("J");
            break;
        } //end switch

        builder.o();
        UY(builder.B());
        TracePacket(0, builder.B());
      }
      catch (Exception ex) {
        throw new ewr(678, "Error building packet to send: " + ewr.n(ex));
      }
      if (waitForReply) {
        lH(); //get reply
        HandlePacket();
      }
    }
    /// <summary>
    /// EL() runs only while vt() is true, and the base connection is shut down in every case.
    /// </summary>
    private void CloseConnection() {
      if (this.vt())
        EL();
      base.vZ(); //close the connection.
    }

    /// <summary>
    /// Validates the server's X packet against local expectations; every failure throws, and a
    /// version mismatch under EnforceProtocolVersion first sends F with reason 10.
    /// </summary>
    private void HandleStartSession() {
      remoteStartSession.B(packet, 0);
      if (remoteStartSession.q() != vH() && enforceProtocolVersion) {
        endSession.n(10);
        this.SendCommand(70, false);
        throw new ewr(671, "Server does not support current OFTP version.");
      }

      // The server's version is adopted, so every later version check follows the server.
      PD(remoteStartSession.q());
      if (!remoteStartSession.o().Equals(remoteSSID)) {
        throw new ewr(672, "Server supplied an invalid SSID code.");
      }
      if (!remoteStartSession.V().Equals(remotePassword)) {
        throw new ewr(674, "Server supplied an invalid password.");
      }
      // The server may offer a smaller credit window but not a larger one, and the smaller value
      // is adopted; for the exchange buffer the smaller size wins, so local 4096 and remote 2048
      // give 2048.
      if (vX() < remoteStartSession.t()) {
        throw new ewr(671, "OFTP protocol error.");
      }
      Pa(remoteStartSession.t());
      if (remoteStartSession.P() < localStartSession.P()) {
        localStartSession.w(remoteStartSession.P());
      }
      if (protocolVersion == 3) {
        // In version 2.0 both sides must agree on secure authentication; the message names which
        // side wanted it.
        if (!(this.vS() == remoteStartSession.g())) {
          if (this.IsSecureAuthentication()) {
            throw new ewr(671, "Server does not support secure authorization.");
          }
          else {
            throw new ewr(671, "Server requires secure authorization.");
          }
        }
      }
    }
    /// <summary>
    /// Bytes 1 and 2 give the envelope length, and the envelope starts at byte 3. It is decrypted
    /// with authCert and additionalCert; a failure sends F with reason 12 and the message, then
    /// throws 671.
    /// </summary>
    private void HandleAuthChallenge() {
      int length = Bte.j(packet[1], packet[2]);
      byte[] challenge = ewa.B(packet, 3, length);
      SyncSmimeEngine decryptor = new SyncSmimeEngine(new Btg(this), new object());
      Bte response;
      try {
        decryptor.tM(challenge);
        decryptor.H(authCert);
        decryptor.C(additionalCert);
        decryptor.g();
      }
      catch (Exception ex) {
        string message = "Authentication failed: " + ewr.n(ex);
        endSession.n(12);
        endSession.i(message);
        this.SendCommand(70, false);
        throw new ewr(671, message);
      } //no other authorization fields necessary.
      // The reply is S followed by the decrypted nonce; the next packet, normally the server's own
      // J, is dispatched to HandlePacket.
      response = new Bte(true);
      response.fs("S");
      response.xZ(decryptor.yP());
      response.o();
      SendRaw(response.B());
      lH();
      //no error checking necessary
      HandlePacket();
    }
    /// <summary>
    /// Checks a received H and answers with 2 or 3. Its values overwrite the fields used for
    /// sending (format, record size, security level, compression, signed receipt), so a later send
    /// in the same session inherits them unless they are set again.
    /// </summary>
    private void HandleStartFile() {
      incomingStartFile.QK(packet, 0, protocolVersion);
      answerReasonCode = "";
      answerReasonText = "";
      bool[] accept, overwriteFile;
      int[] reasonCode;
      string[] reasonText;
      // When localStartSession.BB() is false the file is refused with reason 14 and receiving
      // ends, so the waiting loop stops.
      if (!localStartSession.BB()) {
        answerReasonCode = 14.ToString();
        answerReasonText = "The client cannot receive files (SSIDSR=S).";
        this.SendCommand(51, true);
        receiving = false; //end the nobody's happy loop
      }
      else {
        //more error checking
        if (acceptAnySFIDCode) {
          destination = incomingStartFile.M();
          originator = incomingStartFile.S();
        }
        else {
          // The destination must match either the configured destination or the local SSID code;
          // otherwise the file is refused with reason "02", the session ends and 676 is thrown. An
          // originator mismatch throws 673 without any answer.
          if (!destination.Equals(incomingStartFile.M()) && !localStartSession.o().Equals(incomingStartFile.M())) {
            answerReasonCode = "0" + 2.ToString();
            answerReasonText = "Unexpected destination.";

            this.SendCommand(51, true);
            lX();
            throw new ewr(676, "Server returned an invalid client SFID code.");
          }
          if (!originator.Equals(incomingStartFile.S())) {
            throw new ewr(673, "Server supplied an invalid SFID code.");
          }
        }
        fileFormat = incomingStartFile.g();
        if (fileFormat == 2 || fileFormat == 3) {
          recordCount = 0;
        }
        maxRecordSize = incomingStartFile.B();
        if (protocolVersion == 3) {
          restartPosition = incomingStartFile.X();
          securityLevel = incomingStartFile.L();
          compress = incomingStartFile.EW() == 1;
          signedReceipt = ewa.UT(incomingStartFile.H(), "Y");
          fileDescription = incomingStartFile.V(); //business doc description
        }
        else {
          restartPosition = incomingStartFile.X();
        }

        // An empty downloadDirectory means no local path at all; otherwise the name from the
        // template is confined to that directory.
        receivedFileName[0] = (downloadDirectory.Length > 0 ? ReceivedFilePath(incomingStartFile.z(receivedFileNameFormat)) : "");
        accept = new bool[] { true };
        overwriteFile = new bool[] { overwrite };
        reasonCode = new int[1];
        reasonText = new string[] { "" };


        // The AcceptFile handler receives one-element arrays and may change the acceptance, local
        // path, overwrite flag, reason code and text before they are read below.
        R(incomingStartFile.P(), incomingStartFile.a(virtualFileDateFormat), incomingStartFile.M(), incomingStartFile.S(), accept, receivedFileName, overwriteFile, reasonCode, reasonText);


        if (IsSignedReceipt() && !IsRouted()) {
          incomingStartFile.Ey();
        }

        answerReasonCode = "";
        // Checks run in order: refusal, an attached download stream (no local file is used), an
        // existing file without overwrite (reason 13), and an existing file with overwrite, which
        // is passed to Bhq.ph before the new data arrives.
        if (!accept[0]) {
          answerReasonCode = Bti.P(reasonCode[0]);
          answerReasonText = reasonText[0];
          if (answerReasonText == null || answerReasonText.Length == 0) answerReasonText = Bti.a(answerReasonCode);
        }
        else if (base.f != null) {
          receivedFileName[0] = "";
        }
        else if (!overwriteFile[0] && new Bhq(receivedFileName[0]).pp()) {
          //file already exists
          answerReasonCode = ("" + 13);
          answerReasonText = "File exists and overwrite is set to false.";
        }
        else if (overwriteFile[0] && new Bhq(receivedFileName[0]).pp()) {
          // overwrite is okay; clear out the file and start over again.
          new Bhq(receivedFileName[0]).ph();
        }

        if (answerReasonCode.Length > 0) {
          // Any reason code means refusal: 3 is sent and the reply handled. Otherwise
          // StartTransfer fires, the credit counter restarts, and 2 is sent without waiting
          // because D packets follow through Qv.
          SendAndHandle(51);
        }
        else {
          k(1, receivedFileName, incomingStartFile.P(), incomingStartFile.a(virtualFileDateFormat), incomingStartFile.M(), incomingStartFile.S());
          packetsSinceCredit = 0; //0 packets sent since last checkpoint
          this.SendCommand(50, false);
        }
      }
    }
    /// <summary>
    /// Example: downloadDirectory "in" and name "../x.txt" resolve outside, so the bare "x.txt" is
    /// tried and accepted; a name of ".." still escapes on the second try and throws 679.
    /// </summary>
    private string ReceivedFilePath(string name) {
      string path = Path.Combine(downloadDirectory, name);
      if (!IsInDownloadDirectory(path)) {
        path = Path.Combine(downloadDirectory, Path.GetFileName(path));
        if (!IsInDownloadDirectory(path)) {
          throw new ewr(679, "Invalid received file name: " + name);
        }
      }
      return path;
    }
    private bool IsInDownloadDirectory(string path) {
      string root = Path.GetFullPath(downloadDirectory);
      // A trailing separator is appended so that a root of "/data/in" does not match
      // "/data/inbox/f"; the comparison ignores case.
      if (root.Length > 0 && root[root.Length - 1] != Path.DirectorySeparatorChar && root[root.Length - 1] != Path.AltDirectorySeparatorChar) {
        root += Path.DirectorySeparatorChar;
      }
      return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }
    private void HandleStartFilePositive() {
      // The answer text is read but not used.
      string answer = ewa.BV(packet, 1, packet.Length - 2);
      //Answer Reason not included in restart so nothing happens here
    }
    private void HandleStartFileNegative() {
      // Bytes 1 and 2 hold the reason and byte 3 the retry flag, compared with "y" through ewa.UT.
      // In version 2.0, bytes 4 to 6 hold the text length, and non-empty text is thrown as
      // "reason: text".
      int reason = int.Parse(ewa.BV(packet, 1, 2));
      string retryFlag = ewa.BV(packet, 3, 1);
      if (ewa.UT(retryFlag, "y")) {
        retry = true;
      }
      string message;
      if (protocolVersion == 3) {
        int textLength = int.Parse(ewa.BV(packet, 4, 3));
        //answer reason length

        //if textLength ==0 then do nothing -- cd can override erp... so EERP is not fatal.
        if (textLength > 0) {
          string text = (textLength > 0 ? ewa.BV(packet, 7, textLength) : "");
          throw new ewr(671, reason + ": " + text);
        }
      }
      message = Bti.D(reason);
      // Example: reason 13 with an empty text is thrown as "File exists and overwrite is set to
      // false." instead of the text from Bti.D.
      if (reason == 13)
        message = "File exists and overwrite is set to false.";
      throw new ewr(671, message);
    }
    private void HandleEndFilePositive() {
      // "Y" at byte 1, or SendCDAfterEFPA, makes this side send R and handle the reply.
      string changeDirection = ewa.BV(packet, 1, 1);
      if (changeDirection.Equals("Y") || sendCDAfterEFPA) {
        SendAndHandle(82);
      }
    }
    private void HandleEndResponse() {
      incomingEndResponse.j(packet, 0, protocolVersion);
      // The receipt's destination and originator become the send properties, and the EndResponse
      // event (direction 0) fires before any check, so a handler sees even a receipt that later
      // fails.
      D(incomingEndResponse.P());
      PP(incomingEndResponse.j());
      string[] hashes = new string[] { incomingEndResponse.R() };
      U(incomingEndResponse.g(), incomingEndResponse.k(virtualFileDateFormat), incomingEndResponse.P(), incomingEndResponse.j(), incomingEndResponse.C(), incomingEndResponse.B(), incomingEndResponse.a(), hashes, incomingEndResponse.V(), 0);

      // The hash comes from the event's array after the handler has run, so a handler can replace
      // it. An empty hash or a routed file skips both the hash comparison and the signature check
      // against recipientReceiptCert.
      byte[] receivedHash = ewa.t(hashes[0]);
      byte[] signature = incomingEndResponse.n();
      if (receivedHash.Length != 0 && !IsRouted()) {
        if (!edB.M(receivedHash, incomingEndResponse.M())) {
          throw new ewr(682, "Received hash did not match original hash.");
        }
        SyncSmimeEngine verifier = new SyncSmimeEngine(new Btg(this), new object());
        verifier.tx(false);
        verifier.tM(signature);
        verifier.M(recipientReceiptCert);
        verifier.F();
      }
    }

    /// <summary>
    /// Same checks as HandleEndResponse for the N packet; a non-routed negative receipt is reported
    /// through FireError with the reason text rather than thrown.
    /// </summary>
    private void HandleNegativeEndResponse() {
      incomingEndResponse.Y(packet, 0, protocolVersion);
      D(incomingEndResponse.P());
      PP(incomingEndResponse.j());
      string[] hashes = new string[] { incomingEndResponse.R() };
      U(incomingEndResponse.g(), incomingEndResponse.k(virtualFileDateFormat), incomingEndResponse.P(), incomingEndResponse.j(), incomingEndResponse.C(), incomingEndResponse.B(), incomingEndResponse.a(), hashes, incomingEndResponse.V(), 0);

      byte[] receivedHash = ewa.t(hashes[0]);
      byte[] signature = incomingEndResponse.n();
      if (receivedHash.Length != 0 && !IsRouted()) {
        if (!edB.M(receivedHash, incomingEndResponse.M())) {
          throw new ewr(682, "Received hash did not match original hash.");
        }
        SyncSmimeEngine verifier = new SyncSmimeEngine(new Btg(this), new object());
        verifier.tx(false);
        verifier.tM(signature);
        verifier.M(recipientReceiptCert);
        verifier.F();
      }

      if (!IsRouted()) {
        string message = Bti.S(incomingEndResponse.B());
        FireError(671, message);
      }
    }
    private void HandleEndSession()
    {
      // Bytes 1 and 2 hold the reason code. In version 2.0, when the packet is longer than 6
      // bytes, bytes 3 to 5 give the text length and the text starts at byte 6; "F", "04", "005",
      // "hello" gives "Invalid client password. (hello)" with 677.
      int reason = int.Parse(ewa.BV(packet, 1, 2));
      string message = "";
      switch (reason)
      {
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
      if (protocolVersion == 3 && packet.Length > 6)
      {
        int textLength = int.Parse(ewa.BV(packet, 3, 3));
        string text = ewa.BV(packet, 6, textLength);
        if (text.Length > 0)
          message = message + " (" + text + ")";
      }

      // Every listed reason throws: 3 gives 675, 4 gives 677, 9 gives 201 and the rest 671. An
      // unlisted reason only ends the receive loop.
      switch (reason)
      {
        case 1:
          throw new ewr(671, message);
        case 2:
          throw new ewr(671, message);
        case 3:
          throw new ewr(675, message);
        case 4:
          throw new ewr(677, message);
        case 5:
          throw new ewr(671, message);
        case 6:
          throw new ewr(671, message);
        case 7:
          throw new ewr(671, message);
        case 8:
          throw new ewr(671, message);
        case 9:
          throw new ewr(201, message);
        case 10:
          throw new ewr(671, message);
        case 11:
          throw new ewr(671, message);
        case 12:
          throw new ewr(671, message);
        case 99:
          throw new ewr(671, message);
        default:
          receiving = false;
          return;
      }
    }
    /// <summary>
    /// Same layout as the end-session packet; receiving is cleared before the throw so the receive
    /// loops stop.
    /// </summary>
    private void HandleEndFileNegative() {
      int reason = int.Parse(ewa.BV(packet, 1, 2));
      string message = "[EFNA:" + reason.ToString() + "] ";
      message += Bti.V(reason);
      if (protocolVersion == 3 && packet.Length > 6) {
        int textLength = int.Parse(ewa.BV(packet, 3, 3));
        string text = ewa.BV(packet, 6, textLength);
        if (text.Length > 0) message += " (" + text + ")";
      }
      receiving = false;
      throw new ewr(671, message);
    }
    /// <summary>
    /// The low 6 bits of a subrecord header give its length: 145 gives 17.
    /// </summary>
    private static int SubrecordLength(byte[] data) {
      short flags = (short) (data[0] & 0xff);
      return (byte) (flags & 0x3f);
    }
    /// <summary>
    /// Walks the subrecords after the D byte, passing each to WriteData and, for signed receipts,
    /// to JP. For F and V formats without security or compression, recordCount grows once per
    /// subrecord.
    /// </summary>
    private void HandleData() {
      if (outputStream == null && base.f == null) {
        if (outputStream == null && !overwrite && receivedFileName[0].Length > 0 && new Bhq(receivedFileName[0]).pp()) {
          throw new ewr(681, "Local file exists and overwrite is set to false.");
        }
      }
      packetsSinceCredit++;
      int offset = 1;
      while (offset < packet.Length) {
        int length = SubrecordLength(ewa.B(packet, offset, 1));
        offset++;
        if (IsSignedReceipt() && !IsRouted()) {
          incomingStartFile.JP(ewa.B(packet, offset, length));
        }
        this.WriteData(packet, offset, length);
        offset += length;
        if (!IsSecured() && !IsCompressed() && (fileFormat == 2 || fileFormat == 3)) {
          recordCount++;
        }
      }
      // At the credit window the receiver sends C with its reserved field and restarts the count,
      // which lets the sender out of its lH wait.
      if (!(packetsSinceCredit < vX())) {
        try {
          Bte credit = new Bte(true);
          credit.fs("C");
          credit.F("", 2, "Reserved");
          credit.o();
          SendRaw(credit.B());
          packetsSinceCredit = 0;
        }
        catch (Exception ex) {
          throw new ewr(678, "Error sending packet: " + ewr.n(ex));
        }
      }
    }
    /// <summary>
    /// Finishes the receipt hash and the output, decodes any temp file into the final name, then
    /// raises EndTransfer with an acknowledge flag that starts true. A handler that clears it makes
    /// lt and ReceiveFiles skip the end response, and 4 then carries "N".
    /// </summary>
    private void HandleEndFile() {
      if (IsSignedReceipt() && !IsRouted())
        incomingStartFile.EP();
      bool[] result;
      try {
        if (outputStream != null) {
          outputStream.vQ();
        }
        else {
          if (base.f != null && this.l) {
            base.f.vQ();
          }
        }
        outputStream = null;
        if (receivedTempFile.Length > 0) DecodeFile(receivedFileName[0], receivedTempFile);
      }
      catch (Exception ex) {
        FireError(679, "Error closing file: " + ewr.n(ex));
        throw new ewr(679, "Error closing file: " + ewr.n(ex));
      }
      sendReceipt = true;
      result = new bool[] { sendReceipt };
      I(1, receivedFileName[0], incomingStartFile.P(), incomingStartFile.a(virtualFileDateFormat), incomingStartFile.M(), incomingStartFile.S(), outgoingEndResponse.B(), outgoingEndResponse.a(), bytesReceived, incomingStartFile.i(), result);
      sendReceipt = result[0];
      // CertificateReceived is raised only when incomingStartFile.Ej() is true and the file is
      // addressed to the local SSID code.
      if (incomingStartFile.Ej() && incomingStartFile.M().Equals(localStartSession.o())) {
        B(receivedFileName[0], incomingStartFile.Ec());
      }
      // These two flags end the wait in lt or ReceiveFiles and tell it that a file is ready for
      // the positive end-file answer.
      fileReceived = true;
      receiving = false; //we have received an EFPD, so set transfer complete
      ewz.w(vdz);
    }
    /// <summary>
    /// Reverses EncodeOutgoing: decrypt, decompress, verify, each to a temp file for target plus a
    /// suffix. A failed stage sets reason 33, 32 or 31 in the outgoing end response, fires 671 and
    /// skips the later stages; a partial temp file is passed to Bti.M.
    /// </summary>
    private string DecodeFile(string targetFile, string currentFile) {
      BSS input = null;
      BSC output = null;
      bool failed = false;
      string decryptedFile = "";
      string decompressedFile = "";
      string verifiedFile = "";
      try {
        if (IsEncrypted()) {
          try {
            decryptedFile = Bti.E(this.tempPath, targetFile + ".decrypted", vdz);
            SyncSmimeEngine decryptor = new SyncSmimeEngine(new Btg(this), new object());
            decryptor.H(decryptionCert);
            decryptor.C(additionalCert);
            decryptor.ty(currentFile);
            decryptor.te(decryptedFile);
            decryptor.g();
            new Bhq(currentFile).ph();
            currentFile = decryptedFile;
          }
          catch (Exception ex) {
            outgoingEndResponse.u(33);
            outgoingEndResponse.i(Bti.S(33));
            FireError(671, "" + 33 + ":" + Bti.S(33) + " (" + ewr.n(ex) + ")");
            failed = true;
          }
          finally {
            if (!currentFile.Equals(decryptedFile)) Bti.M(decryptedFile);
          }
        }
        if (!failed && IsCompressed()) {
          //decompress the file.
          try {
            decompressedFile = Bti.E(this.tempPath, targetFile + ".decompressed", vdz);
            input = new BSS(currentFile); //automatically opens the files
            output = new BSC(decompressedFile);

            eor decompressor = new eor(null, vdz, output, true);
            decompressor.TN(OU());
            decompressor.t(false); //don't check headers for format mismatches
            decompressor.uY(false);
            decompressor.w("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", input);

            input.vQ();
            input = null;
            output.vQ();
            output = null;
            new Bhq(currentFile).ph();
            currentFile = decompressedFile;
          }
          catch (Exception ex) {
            outgoingEndResponse.u(32);
            outgoingEndResponse.i(Bti.S(32));
            FireError(671, "" + 32 + ":" + Bti.S(32) + " (" + ewr.n(ex) + ")");
            failed = true;
          }
          finally {
            if (input != null) {
              try {
                input.vQ();
                input = null;
              }
              catch (IOException) {}
            }
            if (output != null) {
              try {
                output.vQ();
                output = null;
              }
              catch (IOException) {}
            }
            if (!currentFile.Equals(decompressedFile)) Bti.M(decompressedFile);
          }
        }
        if (!failed && IsSigned()) {
          //process a verify operation.
          try {
            verifiedFile = Bti.E(this.tempPath, targetFile + ".verified", vdz);
            input = new BSS(currentFile);
            output = new BSC(verifiedFile);

            SyncSmimeEngine verifier = new SyncSmimeEngine(new Btg(this), new object());
            if (recipientAdditionalSigningCert != null) verifier.o().Add(recipientAdditionalSigningCert);
            if (recipientSigningCert != null) verifier.o().Add(recipientSigningCert);
            verifier.t(input);
            verifier.w(output);
            verifier.F();
            input.vQ();
            input = null;
            output.vQ();
            output = null;
            new Bhq(currentFile).ph();
            currentFile = verifiedFile;
          }
          catch (Exception ex) {
            outgoingEndResponse.u(31);
            outgoingEndResponse.i(Bti.S(31));
            FireError(671, "" + 31 + ":" + Bti.S(31) + " (" + ewr.n(ex) + ")");
            failed = true;
          }
          finally {
            if (input != null) {
              try {
                input.vQ();
                input = null;
              }
              catch (IOException) {}
            }
            if (output != null) {
              try {
                output.vQ();
                output = null;
              }
              catch (IOException) {}
            }
            if (!currentFile.Equals(verifiedFile)) Bti.M(verifiedFile);
          }
        }
        // Files without security or compression are not touched. On failure, DeleteOnError decides
        // whether the last intermediate goes to Bhq.ph; on success, overwrite clears the target
        // first and a failed move throws 679.
        if (IsSecured() || IsCompressed()) {
          if (failed) {
            if (deleteOnError) new Bhq(currentFile).ph();
          }
          else {
            if (overwrite)
              new Bhq(targetFile).ph();
            if (!ewz.a(currentFile, targetFile)) {
              FireError(679, "Error processing file: Failed to move the result file from '" + currentFile + "' to '" + targetFile + "'.");
              throw new ewr(679, "Error processing file: Failed to move the result file from '" + currentFile + "' to '" + targetFile + "'.");
            }
          }
        }
      }
      catch (Exception ex) {
        FireError(679, "Error processing file: " + ewr.n(ex));
        throw new ewr(679, "Error processing file: " + ewr.n(ex));
      }
      return targetFile;
    }
    /// <summary>
    /// The first call for each file chooses the sink: a decoder around the attached stream
    /// (decrypt, decompress and verify only when not routed) or a local file, which is the .tmp
    /// path when DecodeFile must run afterwards.
    /// </summary>
    private void WriteData(byte[] data, int offset, int length) {
      try {
        if (outputStream == null && base.f != null) {
          eor decoder = new eor(new Btg(this), vdz, base.f);
          decoder.TN(OU());
          decoder.t(!IsRouted() && IsEncrypted());
          decoder.n(!IsRouted() && IsCompressed());
          decoder.uY(!IsRouted() && IsSigned());
          decoder.o(decryptionCert);
          decoder.a(additionalCert);
          if (recipientAdditionalSigningCert != null) decoder.uK(recipientAdditionalSigningCert);
          if (recipientSigningCert != null) decoder.uK(recipientSigningCert);
          decoder.uG(false);
          outputStream = new BtP(decoder, this.l);
        }
        if (outputStream == null && receivedFileName[0].Length > 0) {
          bytesReceived = 0;
          string path = receivedFileName[0];
          if ((IsSecured() || IsCompressed()) && !IsRouted()) {
            path = Bti.E(this.tempPath, path + ".tmp", vdz);
            receivedTempFile = path;
          }
          else {
            receivedTempFile = "";
          }
          outputStream = new BSC(path);
        }
        bytesReceived += length;

        string reportedFile = (receivedTempFile.Length > 0 ? receivedTempFile : receivedFileName[0]);
        // The Transfer event gets a copy of the bytes and the temp path when one exists. With
        // neither an attached stream nor a local name, the data is only reported.
        W(1, reportedFile, incomingStartFile.P(), incomingStartFile.a(virtualFileDateFormat), incomingStartFile.M(), incomingStartFile.S(), bytesReceived, ewa.B(data, offset, length));
        if (outputStream != null) {
          outputStream.WQ(data, offset, length);
        }
      }
      catch (Exception ex) {
        FireError(679, "Error writing data to file: " + ewr.n(ex));
        throw new ewr(679, "Error writing data to file: " + ewr.n(ex));
      }
    }
    /// <summary>
    /// Reassembles packets from the stream: the value in header bytes 1 to 3 counts the header too,
    /// so 260 means a 256-byte body, and a value of exactly 4 is skipped as empty. Uz receives the
    /// number of bytes still missing.
    /// </summary>
    public override void Qv(byte[] ab, bool ac) {
      try {
        switch (readState) {
          case 0: //getting the header
            Bhu.k(ab, 0, header, headerOffset, ab.Length);
            headerOffset += ab.Length;
            if (headerOffset < header.Length) {
              Uz(header.Length - headerOffset);
            }
            else {
              int packetLength = ewa.F(header, 1, 3);
              if (packetLength - headerOffset == 0) {
                //empty data block.
                Uz(4);
                headerOffset = 0;
              }
              else {
                packet = new byte[packetLength - headerOffset];
                Uz(packetLength - headerOffset);
                packetOffset = 0;
                readState = 1;
              }
            }
            break;
          case 1: //getting the data
            Bhu.k(ab, 0, packet, packetOffset, ab.Length);
            packetOffset += ab.Length;
            if (packetOffset < packet.Length) {
              Uz(packet.Length - packetOffset);
            }
            else {
              // Data is written before tracing, T closes the file after tracing, and clearing
              // waitingForReply releases lH for every completed packet.
              if (packet[0] == 68) //D
              {
                HandleData();
              }
              Uz(4);
              readState = 0;
              TracePacket(1, packet);
              if (packet[0] == 84) //T
              {
                HandleEndFile();
              }
              headerOffset = 0;
              waitingForReply = false;
              // An F packet inside a session closes the connection and throws through
              // HandleEndSession; the catch below sends the error to TT.
              if (inSession && packet[0] == 70) //F
              {
                CloseConnection();
                HandleEndSession();
              }
            }
            break;
        }
      }
      catch (Exception ex) {
        TT(ex is ewr ? (ewr) ex : new ewr(ex));
      }
      ewz.w(vdz);
    }
    /// <summary>
    /// Closes the receive sink when the connection ends, so partially received data is not left
    /// open, then passes the possibly replaced end code to the base class.
    /// </summary>
    public override void QU(int ab, string ac) {
      if (outputStream != null) {
        try {
          outputStream.vQ();
        }
        catch (Exception ex) {
          // A close error is reported only when the connection ended normally (code 0);
          // otherwise the original end code takes priority.
          if (ab == 0) {
            FireError(679, "Error writing data to file: " + ewr.n(ex));
            ab = 679;
            ac = "Error writing data to file: " + ewr.n(ex);
          }
        }
        outputStream = null;
      }
      else {
        if (base.f != null && this.l) {
          try {
            base.f.vQ();
          }
          catch (Exception) {}
        }
      }
      base.QU(ab, ac);
    }
    /// <summary>
    /// Updates state, raises errors for refusals (3, 5, incoming N) and logs the packet; unlisted
    /// commands return before logging. Incoming bodies get their header put back, so both
    /// directions are logged in the same layout.
    /// </summary>
    private void TracePacket(int direction, byte[] data) {
      int command = direction == 0 ? (int) data[4] : (int) data[0];
      bool incoming = direction == 1;

      switch (command) {
        case 73: //I
          state = 1;
          break;
        case 88: //X
          if (incoming)
            state = 2;
          break;
        case 72: //H
          state = 3;
          break;
        case 50: //2
          state = 4;
          break;
        case 51: //3
          state = 9;
          FireError(687, "File was not accepted by the destination.");
          break;
        case 68: //D not needed since it will be incoming/outgoing
          break;
        case 67: //C not needed since it will be incoming/outgoing
          break;
        case 84: //T
          state = 5;
          break;
        case 52: //4
          state = 6;
          break;
        case 53: //5
          state = 6;
          FireError(687, "File was not successfully received by the destination.");
          break;
        case 70: //F
          state = 8;
          break;
        case 82: //R
          break;
        case 69: //E
          state = 7;
          break;
        case 78: //N
          state = 7;
          if (incoming)
            FireError(687, "The file was not processed successfully by the destination.");
          break;
        case 80: //P
          break;
        case 74: //J
          break;
        case 65: //A
          break;
        case 83: //S
          break;
        default:
          return; //this is nothing we'll care about, so exit the method

      }
      byte[] traced = data;

      if (direction == 1) {
        traced = new byte[data.Length + 4];
        Bhu.k(header, 0, traced, 0, 4);
        Bhu.k(data, 0, traced, 4, data.Length);
      }
      // When Ej() is true, the password in an X packet is masked before logging.
      if (Ej() && command == 88) traced = Pq(traced);
      if (friendlyLogFormat) traced = PB(traced);
      string description = Bti.n(command);
      k(direction, traced, command, description);
      // Level 1 and above logs a one-line summary and level 3 and above a dump, which uses the PB
      // format in both branches.
      if (!(OJ() < 1)) {
        Ws(1, (direction == 1 ? "Incoming [" : "Outgoing [") + command.ToString() + "] " + description, "OFTP");
      }
      if (!(OJ() < 3)) {
        string dump = (friendlyLogFormat ? ewa.Bq(traced) : ewa.Bq(PB(traced)));
        Ws(1, dump, "OFTP");
      }
      // The speaker swaps after logging, for R in either direction, so lq, action 20 and
      // HandleEndFilePositive all flip isSpeaker.
      if (command == 82) //R
        SwapSpeaker();
    }

    /// <summary>
    /// The EndResponse, Error, EndTransfer, StartTransfer and Transfer forwarders fire only while
    /// vdv is null; CertificateReceived, AcceptFile, PITrail and Log need only an owner.
    /// </summary>
    public void U(string virtualFile, string dateTime, string responseDestination, string responseOriginator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction) {
      if (vdv == null && owner != null)
      {
        owner.FireEndResponse(virtualFile, dateTime, responseDestination, responseOriginator, creator, reasonCode, reasonText, fileHash, signature, direction);
      }
    }

    public override void FireError(int ab, string ac) {
      if (vdv == null && owner != null)
      {
        owner.FireError(ab, ac);
      }
    }

    public void I(int direction, string localFile, string virtualFile, string dateTime, string transferDestination, string transferOriginator, int reasonCode, string reasonText, long bytesTransferred, string fileSize, bool[] acknowledge) {
      if (vdv == null && owner != null)
      {
        owner.FireEndTransfer(direction, localFile, virtualFile, dateTime, transferDestination, transferOriginator, reasonCode, reasonText, bytesTransferred, fileSize, acknowledge);
      }
    }

    public void k(int direction, string[] localFiles, string virtualFile, string dateTime, string transferDestination, string transferOriginator) {
      if (vdv == null && owner != null)
      {
        owner.FireStartTransfer(direction, localFiles, virtualFile, dateTime, transferDestination, transferOriginator);
      }
    }

    public void W(int direction, string localFile, string virtualFile, string dateTime, string transferDestination, string transferOriginator, long bytesTransferred, byte[] text) {
      if (vdv == null && owner != null)
      {
        owner.FireTransfer(direction, localFile, virtualFile, dateTime, transferDestination, transferOriginator, bytesTransferred, text);
      }
    }

    public void B(string certFile, int certType) {
      if (owner != null)
      {
        owner.FireCertificateReceived(certFile, certType);
      }
    }

    public void R(string virtualFile, string dateTime, string fileDestination, string fileOriginator, bool[] accept, string[] fileName, bool[] overwriteFile, int[] reasonCode, string[] reasonText) {
      if (owner != null)
      {
        owner.FireAcceptFile(virtualFile, dateTime, fileDestination, fileOriginator, accept, fileName, overwriteFile, reasonCode, reasonText);
      }
    }

    public void k(int direction, byte[] data, int command, string description) {
      if (owner != null)
      {
        owner.FirePITrail(direction, data, command, description);
      }
    }

    public override void Ws(int ab, string ac, string ak) {
      if (owner != null)
      {
        owner.FireLog(ab, ac, ak);
      }
    }

    /// <summary>
    /// In an X packet with its 4-byte header, bytes 31 to 38 are the 8-character password field (4
    /// header bytes, command, level and a 25-character SSID code), so the copy shows asterisks
    /// there and the original is left intact.
    /// </summary>
    public static byte[] Pq(byte[] data) {
      byte[] masked = new byte[data.Length];
      Bhu.k(data, 0, masked, 0, masked.Length);
      //fill in the SSID without the length
      for (int index = 0; index < 8; index++)
        masked[31 + index] = (byte) '*';
      return masked;
    }

    /// <summary>
    /// Runs the bytes through edM for the friendly log layout.
    /// </summary>
    public static byte[] PB(byte[] data) {
      edM formatter = new edM();
      formatter.aE(data);
      return formatter.Y();
    }
    private static bool isSlashSeparator = '/' == Bhq.hU();
  }
}
