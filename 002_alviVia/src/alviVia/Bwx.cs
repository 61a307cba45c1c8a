/*
 * Drives ebMS 3.0 messaging in both directions. For outgoing messages it builds the eb3:Messaging
 * header with UserMessage, PullRequest, Receipt and Error content. For incoming ones it reads,
 * checks and unpacks them. Settings arrive through accessor pairs and the TO name dispatcher, and
 * Y copies them into a fresh BxM that it returns with the finished header. Incoming data flows
 * through the long-lived BxM in yep: xB reads it and parses the header, then Sa applies policy
 * checks and calls xg to write payloads and possibly build a receipt. yeo records how far
 * processing got so steps are not repeated, ydt gathers errors, and vp resets state between
 * messages.
 */
using System;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;

using BBY = alviVia.XmlHelperBase;
namespace alviVia {
/// <summary>
/// Abstract base. A subclass can override Iy, Wv, WU, Wd, II, WO, xg and fp, and it drives the flow
/// by calling the protected internal steps such as xB, Sa, Gt, Gw, ff and Y.
/// </summary>
internal abstract class Bwx : etf, Bdo, Bif
  {
    /// <summary>
    /// yec is built first and passed to the new BxM in yep through fy, so the component and its
    /// message object share one Bdq that the logging in H and the log-path helpers both read. The
    /// profile in ydh starts at 0, and the prefixes and the sending flag start at the same values
    /// vp restores later.
    /// </summary>
    public Bwx(string name, object owner, object context) : base(owner, context) {
      this.componentName = name;
      yec = new Bdq(this);
      yep = new BxM(this, context);
      yep.fy(yec);
      GI("1.1");
      base.GB("IPWorks EDI " +  name + " Component - www.nsoftware.com");
      ydh = 0;
      ebPrefix = "eb3";
      soapPrefix = "soapenv";
      enableSendingSoap = false;
    }
    
    
    /// <summary>
    /// Backs the ContentTransferEncoding setting. The field starts at 4, vp does not reset it, and
    /// Y hands it to every BxM it builds through S.
    /// </summary>
    public int M() {
      return contentTransferEncoding;
    }
    
    public void k(int value) {
      contentTransferEncoding = value;
    }
    
    
    
    /// <summary>
    /// This pair and the five after it, down to E and j, back the PullRefToMessageId,
    /// PullConversationId, PullAgreementRef, PullService, PullServiceType and PullAction settings.
    /// Y writes each one that is set as a child or attribute of the PullRequest it builds.
    /// ParsePullRequest fills them from a received PullRequest, so after parsing they describe the
    /// incoming request rather than the caller's values.
    /// </summary>
    public string a() {
      return ydo;
    }
    
    public void P(string value) {
      ydo = value;
    }
    
    
    
    public string S() {
      return ydp;
    }
    
    public void a(string value) {
      ydp = value;
    }
    
    
    
    public string k() {
      return c;
    }
    
    public void D(string value) {
      c = value;
    }
    
    
    
    public string g() {
      return this.N;
    }
    
    public void V(string value) {
      this.N = value;
    }
    
    
    
    public string q() {
      return Z;
    }
    
    public void S(string value) {
      Z = value;
    }
    
    
    
    public string E() {
      return this.Yv;
    }
    
    public void j(string value) {
      this.Yv = value;
    }
    
    
    
    /// <summary>
    /// Backs WsseHeaderPayloadNodesCount and WsseHeaderPayloadNode. The list is sized through i
    /// before entries are written. Y copies count and entries into the outgoing BxM, and Sa
    /// replaces them with what yep reports after parsing. vp does not clear it.
    /// </summary>
    public int B() {
      return wsseHeaderPayloadNodes.Count;
    }
    
    public void i(int count) {
      wsseHeaderPayloadNodes.j(count);
    }

    /// <summary>
    /// Indexes outside 0..Count-1 never reach the list: n returns "" and t below does nothing. A
    /// write to index 3 of a two-entry list is therefore silently dropped until i enlarges the
    /// list.
    /// </summary>
    public string n(int index) {
      if (index >= 0 && index < wsseHeaderPayloadNodes.Count) {
        return (string) wsseHeaderPayloadNodes[index];
      }
      else return "";
    }

    public void t(int index, string value) {
      if (index >= 0 && index < wsseHeaderPayloadNodes.Count) {
        wsseHeaderPayloadNodes.o(value, index);
      }
    }

    
    
    /// <summary>
    /// Backs QuoteFilename. BuildUserMessage passes it through F to the MIME part of each
    /// attachment that is not the SOAP body part.
    /// </summary>
    public void M(bool value) {
      quoteFilename = value;
    }
    
    public bool aM() {
      return quoteFilename;
    }
    
    
    
    public bool aa() {
      return normalizeIssuerSubject;
    }
    
    public void L(bool value) {
      normalizeIssuerSubject = value;
    }
    
    
    
    /// <summary>
    /// Backs TransformReceipt. When true, WO and BuildReceipt take receipt XML from BxP.E or BxP.k
    /// called with the exclusive canonicalization algorithm URI. When false, they use the parser's
    /// Y output for the node.
    /// </summary>
    public bool aN() {
      return transformReceipt;
    }
    
    public void t(bool value) {
      transformReceipt = value;
    }
    
    
    
    public bool aW() {
      return buildInclusiveNamespaces;
    }
    
    public void w(bool value) {
      buildInclusiveNamespaces = value;
    }
    
    
    
    /// <summary>
    /// Signing and encryption token-format numbers. PL sets them for profiles 2 and 3, and Y passes
    /// them to the BxM through fI and ff. No range check happens here, so any integer is stored.
    /// </summary>
    public int aT() {
      return signingTokenFormat;
    }
    
    public void X(int value) {
      signingTokenFormat = value;
    }
    
    
    
    public int ax() {
      return encryptionTokenFormat;
    }
    
    public void q(int value) {
      encryptionTokenFormat = value;
    }
    
    
    
    public string aS() {
      return this.logOptions;
    }
    
    /// <summary>
    /// The value is stored even when xS() returns null; it reaches yep through fS only while a BxM
    /// exists. TO lower-cases it before calling here, while direct callers pass it unchanged.
    /// </summary>
    public void B(string value) {
      this.logOptions = value;
      if ( this.xS() != null ) {
        yep.fS(value);
      }
    }
    
    
    
    /// <summary>
    /// Returns yec.u(). SetMessageId and UpdateLogPathForFrom search its lower-cased form for the
    /// %messageid% and %as4from% placeholders.
    /// </summary>
    public string ap() {
      return yec.u();
    }
    
    
    
    /// <summary>
    /// Directory for stored originals. ff writes an outgoing message there as MessageId + ".msg".
    /// Gt reads it back by RefToMessageId when the original is not in memory, and deletes it after
    /// a receipt verifies. While ewa.lP(asyncReceiptInfoDir) holds, the save, read and delete
    /// helpers return without touching the disk.
    /// </summary>
    public void Pk(string value) {
      asyncReceiptInfoDir = value;
    }
    
    public string ak() {
      return asyncReceiptInfoDir;
    }
    
    
    
    /// <summary>
    /// Holds the MPC. BuildUserMessage and the PullRequest builder in Y write it as the mpc
    /// attribute. ParseUserMessage compares it with a received mpc, logs a mismatch and then adopts
    /// the received value.
    /// </summary>
    public void PP(string value) {
      this.YP = value;
    }
    
    public string ar() {
      return this.YP;
    }
    
    
    
    /// <summary>
    /// Backs the compression format. Value 1 makes BuildUserMessage mark parts whose MIME type
    /// Btr.Fp rejects with CompressionType application/gzip, and mark every enabled part while
    /// compressXmlPayloads is true. In that second case it also keeps an Fp-accepted part out of
    /// the SOAP body.
    /// </summary>
    public int aJ() {
      return compressionFormat;
    }
    
    public void PG(int value) {
      compressionFormat = value;
    }
    
    
    
    /// <summary>
    /// The encryption, RSA, MGF1 and OAEP settings from here down to aq are stored as given and
    /// copied into each BxM by Y (fX, fh, fQ, fr). vp restores AES128GCM and SHA256, while PL
    /// overwrites some of them for profiles 1 to 3.
    /// </summary>
    public string ag() {
      return encryptionAlgorithm;
    }
    
    public void Pf(string value) {
      encryptionAlgorithm = value;
    }
    
    
    
    public void Pa(string value) {
      rsaHashAlgorithm = value;
    }
    
    public string ad() {
      return rsaHashAlgorithm;
    }
    
    
    
    public string aU() {
      return mgf1HashAlgorithm;
    }
    
    public void PU(string value) {
      mgf1HashAlgorithm = value;
    }
    
    
    
    public void PD(string value) {
      oaepParams = value;
    }
    
    public string aq() {
      return oaepParams;
    }
    
    
    
    /// <summary>
    /// Returns the live recipient certificate list, so callers add certificates to it directly. Y
    /// passes it to the BxM only when it holds entries, BuildUserMessage flags each MIME part
    /// through FX with whether it does, and profile 3 checks its first entry.
    /// </summary>
    public Bha af() {
      return recipientCerts;
    }
    
    
    
    /// <summary>
    /// Signing certificate copied into the BxM by Y. CheckBdewCerts uses it first and falls back to
    /// decryptionCert when it is null.
    /// </summary>
    public etP ay() {
      return signingCert;
    }
    
    public void PV(etP value) {
      signingCert = value;
    }
    
    
    
    public string aO() {
      return this.Yr;
    }
    
    /// <summary>
    /// Besides storing the original SOAP text in Yr, this parses it and copies the UserMessage
    /// MessageInfo MessageId into YQ through PS when that path exists. If the path is absent, YQ
    /// keeps whatever it held before, so call PS as well for text that carries no MessageId.
    /// </summary>
    public void Pe(string value) {
      this.Yr = value;
      eix parser = new eix(null, ((ewY) this).M());
      parser.Gl(true);
      parser.Gu(this.Yr);
      if (parser.Gx("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId") ) {
        parser.Gz("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
        PS(parser.hd());
      }
    }
    
    
    
    /// <summary>
    /// YQ is the original message id that Gt requires a received receipt's RefToMessageId to equal.
    /// It is also the base name of the stored file Gt deletes afterwards.
    /// </summary>
    public string aI() {
      return YQ;
    }
    
    public void PS(string value) {
      YQ = value;
    }
    
    
    
    /// <summary>
    /// Mode number read in three places. In xB, a value of 2 ignores any failure of yep.D(), and a
    /// value of 1 ignores it when yep.i() is empty or matches "200 OK" through ewa.UT. In xg, a
    /// value of 2 stops a receipt being built. vp resets it to 0.
    /// </summary>
    public int al() {
      return o;
    }
    
    public void Py(int value) {
      o = value;
    }
    
    
    
    /// <summary>
    /// ac and aE return the live From and To Bdd objects (ydq, ydr). The FromId and ToId settings
    /// edit them in place and ParseUserMessage refills them. BuildUserMessage throws 1210 unless,
    /// for each, F() is above 0 and ewa.lP(Y()) is false.
    /// </summary>
    public Bdd ac() {
      return ydq;
    }
    
    public void Pj(Bdd value) {
       ydq = value;
    }
    
    
    
    public Bdd aE() {
      return ydr;
    }
    
    public void Pi(Bdd value) {
      ydr = value;
    }
    
    
    
    /// <summary>
    /// Decryption certificate. It is pushed to yep in Sa and Wv, copied to the BxM by Y, and used
    /// by CheckBdewCerts when no signing certificate is set.
    /// </summary>
    public etP av() {
      return decryptionCert;
    }
    
    public void Pn(etP value) {
      decryptionCert = value;
    }
    
    
    
    /// <summary>
    /// ConversationId. ParseUserMessage requires and stores it. BuildUserMessage writes it,
    /// substituting the message id in ydi when ewa.lP(YD) holds, and writes an empty element under
    /// profile 1.
    /// </summary>
    public string aB() {
      return YD;
    }
    
    public void PM(string value) {
      YD = value;
    }
    
    
    
    /// <summary>
    /// Profile 0 only records ydh and restores nothing, so settings applied by an earlier profile
    /// stay in force after switching back to 0. Values outside 0 to 3 throw 1219 and leave ydh
    /// unchanged. Profiles 1 and 3 also change later behaviour through ydh, in BuildUserMessage and
    /// in Y's certificate check.
    /// </summary>
    public void PL(int profile) {
      if (profile == 0 || profile == 1 || profile == 2 || profile == 3) {
      ydh = profile;
      // Profile 1 turns on gzip compression, attaches XML files rather than placing them in the
      // SOAP body, and selects AES128GCM. It enables duplicate detection, which makes Sa require a
      // log directory, and uses SHA256 for signature, RSA, reference and MGF1 hashing. Under this
      // profile BuildUserMessage also omits RefToMessageId and writes an empty ConversationId.
      if (profile == 1) {
        PG(1);
        GD(true);
        Pf("AES128GCM");
        detectDuplicates = true;
        PZ("SHA256");
        Pa("SHA256");
        Gj("SHA256");
        PU("SHA256");
      }
      // Profile 2 matches profile 1 except in two ways. It requires encryption and signature on
      // received user messages instead of turning on duplicate detection, and it sets both token
      // formats to 1.
      if (profile == 2) {
        PG(1);
        GD(true);
        Pf("AES128GCM");
        fn(true);
        this.fM(true);
        PZ("SHA256");
        Pa("SHA256");
        Gj("SHA256");
        PU("SHA256");
        this.q(1);
        X(1);
      }
      // Profile 3 switches to ECDSA-SHA256 signing with signing token format 3 and encryption
      // token format 0, and forces the signing certificate. It passes "" to Gi and selects ECDH-ES
      // key agreement with ConcatKDF over SHA-256. Y then enforces the certificate rules in
      // CheckBdewCerts. The RSA, MGF1 and reference hashes are left as they were.
      if (profile == 3) {
        PG(1);
        GD(true);
        fn(true);
        Pf("AES128GCM");
        this.fM(true);
        PZ("ECDSA-SHA256");
        this.q(0);
        X(3);
        GS(true);
        Gi("");
        Gn("http://www.w3.org/2009/xmlenc11#ECDH-ES");
        GM("http://www.w3.org/2009/xmlenc11#ConcatKDF");
        GL("http://www.w3.org/2001/04/xmlenc#sha256");
      }
      }
      else {
      throw new ewr(1219, "Invalid profile value: " + profile);
      }
    }
    
    public int ah() {
      return ydh;
    }
    
    
    
    /// <summary>
    /// Payload parts. ParseUserMessage clears and fills the list from PartInfo entries, and xg
    /// writes each parsed part out. BuildUserMessage reads the caller's outgoing parts from it.
    /// Cleared by vp and by ResetUserMessageInfo.
    /// </summary>
    public Bha aZ() {
      return yds;
    }
    
    
    
    /// <summary>
    /// Collected Bdw errors. AddError and ParseSignalMessage add to the list and Sr prunes it. Y
    /// writes the remainder as an Error signal, and Gw turns received ones into an exception.
    /// </summary>
    public Bha NM() {
      return ydt;
    }
    
    
    
    public string Na() {
      return ydi;
    }
    
    /// <summary>
    /// An id set here sets ydl, so BuildUserMessage keeps it instead of generating one and
    /// SetMessageId does not move log files for it. Parsing a UserMessage clears ydl again. This
    /// setter bypasses SetMessageId.
    /// </summary>
    public void Pt(string value) {
      ydi = value;
      ydl = true;
    }
    
    
    
    public string NS() {
      return ydk;
    }
    
    public void Pc(string value) {
      ydk = value;
    }
    
    
    
    /// <summary>
    /// Message properties. ParseUserMessage adds one Bdg per received Property, and
    /// BuildUserMessage writes the list into MessageProperties when it has entries.
    /// </summary>
    public Bha Nk() {
      return d;
    }
    
    
    
    /// <summary>
    /// Ng returns s, the receipt most recently produced by WO; WO replaces s on every call, so with
    /// several Receipt elements the last one wins. Nq returns ydu, the receipt built by
    /// BuildReceipt, which xg also tests before deciding to build one.
    /// </summary>
    public Bdt Ng() {
      return s;
    }
    
    
    
    public Bdt Nq() {
      return ydu;
    }
    
    public void Ph(Bdt value) {
      ydu = value;
    }
    
    
    
    /// <summary>
    /// The accessors from here to Pr hold Service, its type, Action, AgreementRef and
    /// AgreementRef's type and pmode. ParseUserMessage fills them from CollaborationInfo, and
    /// ResetUserMessageInfo and vp clear them. BuildUserMessage requires Service and Action, and
    /// writes AgreementRef only when it is set.
    /// </summary>
    public string NE() {
      return YG;
    }
    
    public void Pw(string value) {
      YG = value;
    }
    
    
    
    public string NB() {
      return YX;
    }
    
    public void PX(string value) {
      YX = value;
    }
    
    
    
    public string WM() {
      return this.Yu;
    }
    
    public void Pq(string value) {
      this.Yu = value;
    }
    
    
    
    public string Wa() {
      return this.YK;
    }
    
    public void PB(string value) {
      this.YK = value;
    }
    
    
    
    public string WS() {
      return YW;
    }
    
    public void PO(string value) {
      YW = value;
    }
    
    
    
    public string Wk() {
      return this.YS;
    }
    
    public void Pr(string value) {
      this.YS = value;
    }
    
    
    
    public string Wg() {
      return this.signatureAlgorithm;
    }
    
    public void PZ(string value) {
      bool isShortName = !value.StartsWith("http://", System.StringComparison.Ordinal);
      yep.eg(value);
      string algorithm = yep.oQ();
      if (isShortName) {
        algorithm = ewa.UM(algorithm, algorithm.IndexOf("#", System.StringComparison.Ordinal) + 1);
        algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        if (algorithm.StartsWith("RSA-", System.StringComparison.Ordinal)) {
          algorithm = ewa.UM(algorithm, 4);
        }
      }
      
      this.signatureAlgorithm = algorithm;
    }
    
    
    
    /// <summary>
    /// Signer certificate for received messages. Sa pushes it to yep and, if it is still null after
    /// parsing, adopts what yep.Y() returns. vp does not clear it.
    /// </summary>
    public void Gk(etP value) {
      signerCert = value;
    }
    
    public etP Wq() {
      return signerCert;
    }
    
    
    
    public byte[] WE() {
      return requestBytes;
    }
    
    /// <summary>
    /// yee is cleared first, and null data becomes ewY.h. Only non-empty data is wrapped in a BSK,
    /// so empty input leaves yee null, and xB then passes null to yep through fj.
    /// </summary>
    public void GP(byte[] data) {
      yee = null;
      if (data == null) {
        data = ewY.h;
      }

      if (data.Length != 0) {
        yee = new BSK(data);
      }
    }
    
    
    
    /// <summary>
    /// Request headers are kept as a Bha in yeg and converted to and from one string by eLh. xB
    /// hands the string form to yep through fu.
    /// </summary>
    public string WB() {
      return eLh.C(yeg);
    }
    
    public void Ga(string value) {
      eLh.n(yeg, value);
    }
    
    
    
    /// <summary>
    /// Bit set describing what the parsed message held: 1 PullRequest, 2 UserMessage, 4 Receipt, 8
    /// Error, OR-ed in by the parsers. vp resets it to 0 while fp does not, and the MessageType
    /// setting is read-only.
    /// </summary>
    public int TM() {
      return messageType;
    }
    
    
    
    public bool Ta() {
      return attachXmlFiles;
    }
    
    /// <summary>
    /// AttachXMLFiles. While it is true, BuildUserMessage never places a payload in the SOAP body;
    /// profile 1 has the same effect whatever this flag holds.
    /// </summary>
    public void GD(bool value) {
      attachXmlFiles = value;
    }
    
    
    
    /// <summary>
    /// AllowWarnings. When true, Gw leaves errors whose j() is 0 (WARNING in fD) out of the
    /// exception it throws, though it still fires and logs them.
    /// </summary>
    public bool TS() {
      return allowWarnings;
    }
    
    public void GV(bool value) {
      allowWarnings = value;
    }
    
    
    
    public bool Tk() {
      return forceSigningCert;
    }
    
    /// <summary>
    /// ForceSigningCert. Profile 3 sets it, and Y copies it into the BxM through fd.
    /// </summary>
    public void GS(bool value) {
      forceSigningCert = value;
    }
    
    
    
    public string Tg() {
      return referenceHashAlgorithm;
    }
    
    public void Gj(string value) {
      referenceHashAlgorithm = value;
    }
    
    
    
    public string Tq() {
      return keyEncryptionAlgorithm;
    }
    
    /// <summary>
    /// Maps the short names RSA-v1.5, RSA-OAEP, RSA-OAEP-XMLENC11 and kw-aes128, kw-aes256 and
    /// kw-aes192 to their XML Encryption algorithm URIs through ewa.UT, testing in the order shown;
    /// the first match wins. Any other value, including a full URI or "", is stored unchanged.
    /// </summary>
    public void Gi(string value) {
      if (ewa.UT(value, "RSA-v1.5")) {
        value = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
      }
      else if (ewa.UT(value, "RSA-OAEP")) {
        value = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
      }
      else if (ewa.UT(value, "RSA-OAEP-XMLENC11")) {
        value = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
      }
      else if (ewa.UT(value, "kw-aes128")) {
        value = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
      }
      else if (ewa.UT(value, "kw-aes256")) {
        value = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
      }
      else if (ewa.UT(value, "kw-aes192")) {
        value = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
      }
      
      keyEncryptionAlgorithm = value;
    }
    
    
    
    public string TE() {
      return this.keyAgreementMethod;
    }
    
    /// <summary>
    /// After ECDH-ES, DH and DH-ES are mapped to their URIs, the value goes to yep through fb. The
    /// stored field is whatever yep.k() then returns, so TE reports yep's view rather than the raw
    /// input.
    /// </summary>
    public void Gn(string value) {
      if (ewa.UT(value, "ECDH-ES")) {
        value = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
      }
      else if (ewa.UT(value, "DH")) {
        value = "http://www.w3.org/2001/04/xmlenc#dh";
      }
      else if (ewa.UT(value, "DH-ES")) {
        value = "http://www.w3.org/2009/xmlenc11#dh-es";
      }
      
      yep.fb(value);
      this.keyAgreementMethod = yep.k();
    }
    
    
    
    public string TB() {
      return keyDerivationMethod;
    }
    
    /// <summary>
    /// Maps ConcatKDF and pbkdf2 to their URIs, forwards the result to yep through fp and stores
    /// the mapped value itself, unlike Gn, which reads the value back from yep.
    /// </summary>
    public void GM(string value) {
      if (ewa.UT(value, "ConcatKDF")) {
        value = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
      }
      else if (ewa.UT(value, "pbkdf2")) {
        value = "http://www.w3.org/2009/xmlenc11#pbkdf2";
      }
      
      yep.fp(value);
      keyDerivationMethod = value;
    }
    
    
    
    public string xM() {
      return concatKdfDigestMethod;
    }
    
    public void GL(string value) {
      if (!value.StartsWith("http://", System.StringComparison.Ordinal)) {
        edM digest = new edM();
        BBY mapper = new BBY(null, new object());
        mapper.M(value, digest);
        value = digest.j();
      }
      
      yep.fw(value);
      concatKdfDigestMethod = value;
    }
    
    
    
    /// <summary>
    /// xa and xS expose yec and yep; B, H, SetMessageId and TG test them for null before touching
    /// either.
    /// </summary>
    public Bdq xa()
    {
      return yec;
    }
    
    
    
    public BxM xS()
    {
      return yep;
    }
  
    /// <summary>
    /// Resets through vp.
    /// </summary>
    public override void vm() {
            vp();
          }
  
    /// <summary>
    /// Receipt creation happens at most once per message: yeo 3 means a receipt exists, and the
    /// call only logs. Otherwise BuildReceipt fills ydu and yeo moves to 3. Another receipt can
    /// only be made after vp sets yeo back to 0.
    /// </summary>
    public void t(string messageId, string message, string securityPath)
    {
      if ( yeo >= 3 )
      { 
        H(2, "The receipt is already created and will not be re-created."); 
      }
      else 
      { 
        H(1, "Creating receipt."); 
        BuildReceipt(messageId, message, securityPath); 
        yeo = 3; 
        H(1, "Finished creating receipt.");
      }
    }

    /// <summary>
    /// Checks a received receipt against the original outgoing message. The receipt's
    /// RefToMessageId must equal YQ, and its contents must echo the original's signature references
    /// or its UserMessage. Each failure records 1214 through AddError and throws 1214. Nothing is
    /// checked when ewa.lP(receipt.n()) holds.
    /// </summary>
    protected internal void Gt(Bdt receipt)
    {
      if ( !ewa.lP(receipt.n()) ) 
      { 
        // A receipt without RefToMessageId cannot be tied to a sent message, so it is rejected
        // before any lookup.
        if (ewa.lP(receipt.i())) 
        { 
          AddError(1214);
          throw new ewr(1214, "RefToMessageId of the receipt is empty.");
        }
        
        // When the original id or text is missing, it is recovered from the AsyncReceiptInfoDir
        // file named after the receipt's RefToMessageId, the file ff saved when the message was
        // sent. YQ is then taken from that file's UserMessage MessageId. With no directory
        // configured, the check below throws instead.
        if (ewa.lP(YQ) || ewa.lP(this.Yr)) 
        { 
          if (!ewa.lP(asyncReceiptInfoDir)) { 
              string refToMessageId = receipt.i();
              if (!ewa.lP(refToMessageId)) {
                this.Yr = this.ReadOriginalMessage(refToMessageId);
                if (ewa.lP(this.Yr)) { 
                  H(0, "Original message was not found in the AsyncReceiptInfoDir: " + ak());
                  AddError(1214);
                  throw new ewr(1214, "Original message was not found in the AsyncReceiptInfoDir.");
                }
                eix storedParser = new eix(null, new Object());
                storedParser.Gl(true);
                storedParser.Gu(this.Yr);           
                string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
                if ( storedParser.Gx(userMessagePath) ) {
                  eig userMessageNode = storedParser.Gc(userMessagePath);
                  YQ = BxP.t(userMessageNode, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                }
              } 
           }
           // Either piece still missing after the lookup means there is nothing to compare
           // against.
           if ( ewa.lP(YQ) || ewa.lP(this.Yr) ) { 
             AddError(1214);
             throw new ewr(1214, "OriginalSOAPMessage is empty.");
          }
        }
        
        // Ordinal, case-sensitive comparison, so "Abc@x" and "abc@x" do not match.
        if ( !YQ.Equals(receipt.i()) ) 
        { 
          AddError(1214);
          throw new ewr(1214, "The message Id in the receipt does not match the original message Id.");
        }
        
        // The receipt text and the original are parsed separately so that the paths below can be
        // resolved in each.
        eix receiptParser = new eix(this, vdz);
        receiptParser.Gl(true);
        receiptParser.Gu(receipt.n());

        eix originalParser = new eix(this, vdz);
        originalParser.Gl(true);
        originalParser.Gu(this.Yr);

        // A NonRepudiationInformation section means the receipt answers a signed message. For
        // every Reference in the original SignedInfo, there must be a MessagePartNRInformation
        // whose Reference has the same URI and the same DigestValue text. Receipt parts without a
        // matching original reference are not examined, and an original without SignedInfo fails
        // at once.
        if ( receiptParser.Gx("/Receipt/NonRepudiationInformation") ) 
        { 
          eig nrInfo = receiptParser.Gc("/Receipt/NonRepudiationInformation");
          eig signedInfo = originalParser.Gc("/Envelope/Header/Security/Signature/SignedInfo"); 
          if (signedInfo == null) { 
            AddError(1214);
            throw new ewr(1214, "The original message was not signed, but the receipt is signed.");
          }

          // Nested scan costing references times parts. For an original with references #a and #b
          // and a receipt listing only #a, #a passes and #b throws through the found check.
          for ( int i = 0; i < signedInfo.fO(); i++ ) 
          { 
            eig reference = signedInfo.w(i);      
            if ( reference.X("Reference") ) 
            { 
              string uri = this.M(reference, "URI", true);
              bool found = false;
              for ( int j = 0; j < nrInfo.fO(); j++ ) 
              { 
                eig partInfo = nrInfo.w(j);
                if ( partInfo.X("MessagePartNRInformation") ) 
                { 
                  eig partReference = D(partInfo, "Reference", true);
                  string partUri = this.M(partReference, "URI", true);
                  if ( uri.Equals(partUri) ) { 
                    found = true;
                    if ( !H(reference, "DigestValue", true).Equals(H(partReference, "DigestValue", true)) ) 
                    { 
                      AddError(1214);
                      throw new ewr(1214, "Receipt digest does not match (part " + uri + ").");
                    }
                  }
                }
              }
              if ( !found ) { 
                AddError(1214);
                throw new ewr(1214, "Receipt digest does not match (part " + uri + ").");
              }
            } 
          }
        }
        else 
        { 
          // Without NonRepudiationInformation, the receipt must carry the original UserMessage,
          // and the comparisons widen step by step until one matches. BxP.E of the receipt is
          // compared with originalParser.Y output of the original, as is and with CRLF turned into
          // LF. It is then compared with BxP.E of the original, then both sides go through BxP.k,
          // and last through BxP.B. Each BxP call gets the exclusive canonicalization algorithm
          // URI, and 1214 is thrown only when every step fails.
          eig originalUserMessage = D(originalParser.Gc("/Envelope/Header/Messaging"), "UserMessage", true);
          string receiptXml = BxP.E(receipt.n(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
          string originalXml = originalParser.Y(originalUserMessage.X(), originalUserMessage.w());
          
          if ( !receiptXml.Equals(originalXml) && !receiptXml.Equals(originalXml.Replace("\r\n", "\n")) ) 
          { 
            string canonicalOriginal = BxP.E(this.Yr, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
            if ( !receiptXml.Equals(canonicalOriginal) ) 
            {
              receiptXml = BxP.k(receipt.n(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
              canonicalOriginal = BxP.k(this.Yr, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
              if ( !receiptXml.Equals(canonicalOriginal) ) 
              { 
                if ( !BxP.B(canonicalOriginal, receiptXml) ) 
                { 
                  AddError(1214);
                  throw new ewr(1214, "The UserMessage in the receipt does not match the original message.");
                }
              }
            }
          }
        }
        
        // Reached only after all checks pass; removes the stored copy named YQ + ".msg".
        DeleteOriginalMessage(YQ);       
      }
    }
  
    /// <summary>
    /// Named-setting dispatcher. Each branch matches one name through setting.S. When setting.Or()
    /// is true the branch returns the current value as text; otherwise it stores the value read
    /// from setting (Op for booleans, Oh for integers, OJ or Of for strings) and the method ends
    /// with "". Booleans read back through bool.ToString as "True" or "False". Unmatched names go
    /// to base.TO.
    /// </summary>
    protected internal override string TO(ewq setting) {
      if ( setting.S("BufferRequest") ) {
                if (setting.Or()) {
                  return yeh.ToString() ?? "";
                }
                yeh = setting.Op();
              }
            
      else if ( setting.S("UseStatusCodeOnly") ) {
                if (setting.Or()) {
                  return yei.ToString() ?? "";
                }
                yei = setting.Op();
              }
            
      else if ( setting.S("WarnOnReceiptFailure") ) {
                if (setting.Or()) {
                  return yej.ToString() ?? "";
                }
                yej = setting.Op();
              }
            
      else if ( setting.S("TempPath") ) {
                if (setting.Or()) {
                  return this.Yh ?? "";
                }
                this.Yh = setting.OJ();
              }
            
      else if ( setting.S("LogOptions") ) {
                if (setting.Or()) {
                  return this.aS();
                }
                  // Stored lower-cased with invariant culture, so "ALL" reads back as "all".
                  B(setting.OJ().ToLower(System.Globalization.CultureInfo.InvariantCulture));
              }
            
      else if ( setting.S("PullMessageId") ) {
                // Read-only view of ydm, the pull request signal id; a write falls through and has
                // no effect.
                if (setting.Or()) {
                  return this.Sf();
                }
              }
            
      else if ( setting.S("CompressXmlPayloads") ) {
                if (setting.Or()) {
                  return Sy().ToString() ?? "";
                }
                this.fi(setting.Op());
              }
            
      else if ( setting.S("DetectDuplicates") ) {
                if (setting.Or()) {
                  return detectDuplicates.ToString() ?? "";
                }
                detectDuplicates = setting.Op();
              }
            
      else if ( setting.S("CloseStreamAfterProcessing") ) {
                if (setting.Or()) {
                  return closeStreamAfterProcessing.ToString() ?? "";
                }
                closeStreamAfterProcessing = setting.Op();
              }
            
      else if ( setting.S("IdRight") ) {
                if (setting.Or()) {
                  return this.idRight ?? "";
                }
                this.idRight = setting.OJ();
              }
            
      else if ( setting.S("LogLevel") ) {
                if (setting.Or()) {
                  return logLevel.ToString() ?? "";
                }
                  // Writes go through TG, which rejects anything outside 0 to 2 with 1223.
                  TG(setting.Oh());
              }
            
      else if ( setting.S("RequireEncryption") ) {
                if (setting.Or()) {
                  return requireEncryption.ToString() ?? "";
                }
                fn(setting.Op());
              }
            
      else if ( setting.S("RequireSignature") ) {
                if (setting.Or()) {
                  return requireSignature.ToString() ?? "";
                }
                this.fM(setting.Op());
              }
            
      else if ( setting.S("UseNonce") ) {
                if (setting.Or()) {
                  return useNonce.ToString() ?? "";
                }
                this.fh(setting.Op());
              }
            
      else if ( setting.S("FilenameProperty") ) {
                if (setting.Or()) {
                  return filenameProperty ?? "";
                }
                filenameProperty = setting.Of();
              }
            
      else if ( setting.S("MessageType") ) {
                if (setting.Or()) {
                  return messageType.ToString() ?? "";
                }
              }
            
      else if ( setting.S("AttachXMLFiles") ) {
                if (setting.Or()) {
                  return Ta().ToString() ?? "";
                }
                GD(setting.Op());
              }
            
      else if ( setting.S("AllowWarnings") ) {
                if (setting.Or()) {
                  return TS().ToString() ?? "";
                }
                GV(setting.Op());
              }
            
      else if ( setting.S("FromIdCount") ) {
                if (setting.Or()) {
                  return ac().F().ToString() ?? "";
                }
                ac().o(setting.Oh());
              }
            
      else if ( setting.S("FromId") ) {
                // Indexed settings take their index from setting.Od() before the read/write split.
                // The From and To id lists are read and written through the Bdd returned by ac()
                // or aE().
                int index = setting.Od();
                if (setting.Or()) {
                  return ac().C(index) ?? "";
                }
                ac().B(index, setting.OJ());
              }
            
      else if ( setting.S("FromIdType") ) {
                int index = setting.Od();
                if (setting.Or()) {
                  return ac().M(index) ?? "";
                }
                ac().n(index, setting.OJ());
              }
            
      else if ( setting.S("ToIdCount") ) {
                if (setting.Or()) {
                  return aE().F().ToString() ?? "";
                }
                aE().o(setting.Oh());
              }
            
      else if ( setting.S("ToId") ) {
                int index = setting.Od();
                if (setting.Or()) {
                  return aE().C(index) ?? "";
                }
                aE().B(index, setting.OJ());
              }
            
      else if ( setting.S("ToIdType") ) {
                int index = setting.Od();
                if (setting.Or()) {
                  return aE().M(index) ?? "";
                }
                aE().n(index, setting.OJ());
              }
            
      else if ( setting.S("agreementRefPMode") ) {
                if (setting.Or()) {
                  return WS() ?? "";
                }
                PO(setting.OJ());
              }
            
      else if ( setting.S("agreementRefType") ) {
                if (setting.Or()) {
                  return Wk() ?? "";
                }
                Pr(setting.OJ());
              }
            
      else if ( setting.S("RSAHashAlgorithm")  || setting.S("OAEPRSAHashAlgorithm") ) {
                if (setting.Or()) {
                  return this.ad() ?? "";
                }
                Pa(setting.OJ());
              }
            
      else if ( setting.S("MGF1HashAlgorithm")  || setting.S("OAEPMGF1HashAlgorithm") ) {
                if (setting.Or()) {
                  return aU() ?? "";
                }
                PU(setting.OJ());
              }
            
      else if ( setting.S("OAEPParams") ) {
                if (setting.Or()) {
                  return this.aq() ?? "";
                }
                PD(setting.OJ());
              }
            
      else if ( setting.S("SigningSecurityTokenFormat") ) {
                if (setting.Or()) {
                  return aT().ToString() ?? "";
                }
                    X(setting.Oh());
              }
            
      else if ( setting.S("EncryptionSecurityTokenFormat") ) {
                if (setting.Or()) {
                  return this.ax().ToString() ?? "";
                }
                    this.q(setting.Oh());
              }
            
      else if ( setting.S("BuildInclusiveNamespaces") ) {
                if (setting.Or()) {
                  return aW().ToString() ?? "";
                }
                this.w(setting.Op());
              }
            
      else if ( setting.S("TransformReceipt") ) {
                if (setting.Or()) {
                  return this.aN().ToString() ?? "";
                }
                this.t(setting.Op());
              }
            
      else if ( setting.S("EBPrefix") ) {
                // A received message overwrites ebPrefix with the prefix found on its Messaging
                // element in ParseMessagingHeader, so after parsing this reads back the incoming
                // prefix.
                if (setting.Or()) {
                  return this.SJ() ?? "";
                }
                this.fe(setting.OJ());
              }
            
      else if ( setting.S("SOAPPrefix") ) {
                if (setting.Or()) {
                  return this.Sg() ?? "";
                }
                this.fS(setting.OJ());
              }
            
      else if ( setting.S("normalizeIssuerSubject") ) {
                if (setting.Or()) {
                  return this.aa().ToString() ?? "";
                }
                this.L(setting.Op());
              }
            
      else if ( setting.S("EDIDataPartId") ) {
                // Works on the parsed payload part at the given index of yds, cast to BdM. A null
                // element is skipped, and the setting then returns "".
                int index = setting.Od();
                BdM part = (BdM) yds[index];
                if (part != null) {
                if (setting.Or()) {
                  return part.S();
                }
                   part.i(setting.Of());
                }
              }
            
      else if ( setting.S("ForceSigningCert") ) {
                if (setting.Or()) {
                  return Tk().ToString() ?? "";
                }
                GS(setting.Op());
              }
            
      else if ( setting.S("ReferenceHashAlgorithm") ) {
                if (setting.Or()) {
                  return Tg() ?? "";
                }
                Gj(setting.OJ());
              }
            
      else if ( setting.S("KeyEncryptionAlgorithm") ) {
                if (setting.Or()) {
                  return Tq() ?? "";
                }
                Gi(setting.OJ());
              }
            
      else if ( setting.S("KeyAgreementMethod") ) {
                if (setting.Or()) {
                  return TE() ?? "";
                }
                Gn(setting.OJ());
              }
            
      else if ( setting.S("KeyDerivationMethod") ) {
                if (setting.Or()) {
                  return TB() ?? "";
                }
                GM(setting.OJ());
              }
            
      else if ( setting.S("KeyDerivationConcatKDFDigestMethod") ) {
                if (setting.Or()) {
                  return this.xM() ?? "";
                }
                GL(setting.OJ());
              }
            
      else if ( setting.S("QuoteFilename") ) {
                if (setting.Or()) {
                  return this.aM().ToString() ?? "";
                }
 
                this.M(setting.Op());
              }
            
      else if ( setting.S("WsseHeaderPayloadNodesCount") ) {
                if (setting.Or()) {
                  return B().ToString() ?? "";
                }
                this.i(setting.Oh());
              }
            
      else if ( setting.S("WsseHeaderPayloadNode") ) {
                int index = setting.Od();
                if (setting.Or()) {
                  return n(index) ?? "";
                }
                this.t(index, setting.OJ());
              }
            
      else if ( setting.S("PullRefToMessageId") ) {
                if (setting.Or()) {
                  return a() ?? "";
                }
                P(setting.OJ());
              }
            
      else if ( setting.S("PullConversationId") ) {
                if (setting.Or()) {
                  return S() ?? "";
                }
                a(setting.OJ());
              }
            
      else if ( setting.S("PullAgreementRef") ) {
                if (setting.Or()) {
                  return k() ?? "";
                }
                D(setting.OJ());
              }
            
      else if ( setting.S("PullService") ) {
                if (setting.Or()) {
                  return g() ?? "";
                }
                V(setting.OJ());
              }
            
      else if ( setting.S("PullServiceType") ) {
                if (setting.Or()) {
                  return this.q() ?? "";
                }
                S(setting.OJ());
              }
            
      else if ( setting.S("PullAction") ) {
                if (setting.Or()) {
                  return this.E() ?? "";
                }
                this.j(setting.OJ());
              }
            
      else if ( setting.S("ContentTransferEncoding") ) {
                if (setting.Or()) {
                  return this.M().ToString() ?? "";
                }
                k(setting.Oh());
              }
            
      else if ( setting.S("SignerCACert") ) {
                if (setting.Or()) {
                  return "";
                }
                // A value starting with "+" adds ewa.UM(value, 1) to signerCACerts; any other
                // value first clears the list. So "A" then "+B" leaves two entries, and a
                // following "C" leaves one. Reading returns "", and Sa passes the list to yep.
                string value = setting.Of();
                if (value.StartsWith("+", System.StringComparison.Ordinal)) {
                  signerCACerts.Add(ewa.UM(value, 1));
                }
                else { 
                  signerCACerts.Clear();
                  signerCACerts.Add(value);
                }
              }
            
      else if ( setting.S("VerifySignerCertChain") ) {
                if (setting.Or()) {
                  return verifySignerCertChain.ToString() ?? "";
                }
                verifySignerCertChain = setting.Op();
              }
            
      else if ( setting.S("TTL") ) {
                if (setting.Or()) {
                  return ttl.ToString() ?? "";
                }
                ttl = setting.Oh();
              }
            
      else if ( setting.S("signTTL") ) {
                if (setting.Or()) {
                  return signTtl.ToString() ?? "";
                }
                signTtl = setting.Op();
              }
            
      else if ( setting.S("DebugSymmetricKey") ) {
                // Write-only. Each value is kept as a "DebugSymmetricKey=" line that xB replays
                // into yep.TO before reading; a read reaches the final "".
                debugSettings.Add("DebugSymmetricKey=" + setting.OJ());
              }
            
      else if ( setting.S("EnableSendingSoap") ) {
                if (setting.Or()) {
                  return enableSendingSoap.ToString() ?? "";
                }
                enableSendingSoap = setting.Op();
              }
            
      else if ( setting.S("EnableTokenReferenceTokenType") ) {
                if (setting.Or()) {
                  return enableTokenReferenceTokenType.ToString() ?? "";
                }
                enableTokenReferenceTokenType = setting.Op();
              }
            else if ( setting.S("UseTransformedXMLAttachment") ) {
                if (setting.Or()) {
                  return useTransformedXmlAttachment.ToString() ?? "";
                }
                useTransformedXmlAttachment = setting.Op();
            }
              
      else if ( setting.S("FireEDILogInEvent")  || setting.S("WriteLogFilesToEvent") ) {
                if (setting.Or()) {
                  return fireLogEvents.ToString() ?? "";
                }
                fireLogEvents = setting.Op();
              }
            
      else {
        return base.TO(setting);
      }
      
      return "";
    }
    
    /// <summary>
    /// Logs at error level and throws 1220. When raised inside xg, Sa records it with AddError,
    /// which maps 1220 to EBMS:0303 DecompressionFailure.
    /// </summary>
    private void ThrowBadGzip()
    {
      string message = "Bad GZIP format.";
      H(0, message);
      throw new ewr(1220, message);
    }
    
    /// <summary>
    /// Writes each parsed payload part to its destination: the part's own stream from part.t(),
    /// else a file under ediOutputDir, else memory that is then stored on the part. Data comes from
    /// the SOAP body for an empty or "#" href, and otherwise from the MIME part with that content
    /// id, unzipped when the part declares gzip. Afterwards it records duplicate-detection markers,
    /// builds a receipt when allowed and logs collected errors. The part loop runs only when a
    /// UserMessage was parsed.
    /// </summary>
    protected internal virtual void xg()
    {
      for ( int i = 0; userMessageFound && i < yds.Count; i++ ) {
        BdM part = (BdM) yds[i];
        // The part's lj() state is captured here and handed back to EO once the part has been
        // written.
        bool originalState = part.lj();
        bool ownsStream = false;
        BSi output = part.t();
        try {
        // With no caller stream and ediOutputDir set, the directory is created first.
        // SyncAs2ReceiverEngine.R then chooses a file name from the directory, part.o() and
        // "edi.data", and that name is recorded on the part through S before the BSC file stream
        // opens.
        if ( output == null && !ewa.lP(this.Sq()) ) {
          Bhq dir = new Bhq(ediOutputDir);
          dir.hT();
          string fileName = SyncAs2ReceiverEngine.R(ediOutputDir, part.o(), "edi.data");
          part.S(fileName);
          output = new BSC(fileName);
          ownsStream = true;
        }
        
        bool isMemory = false;
        // The last resort is an in-memory BSN. isMemory makes its bytes get stored on the part
        // through E after the copy.
        if ( output == null ) {
          output = new BSN(); 
          ownsStream = true;
          isMemory = true;
        }
        string href = part.S();
        // An empty or "#"-prefixed href refers to the SOAP body, whose bytes come from yep.on().
        // Otherwise a "cid:" prefix is passed through ewa.UM(href, 4) before the MIME lookup, and
        // a missing part throws 1204.
        if ( ewa.lP(href) || href.StartsWith("#", System.StringComparison.Ordinal) ) {
          byte[] data = yep.on();
          output.vK(data);
        } else { 
          string contentId = href;
          if ( href.StartsWith("cid:", System.StringComparison.Ordinal) ) {
            contentId = ewa.UM(href, 4);
          }
          
          Btr mimePart = yep.fZ(contentId);
          if ( mimePart == null ) {
            throw new ewr(1204, "Cannot find part href: " + href);
          }
          
          BxJ partData = mimePart.D();
          partData.n();
          
          BSi input = partData.z();
          // application/gzip is the only compression type accepted, and a compressed part must
          // carry a MIME type in part.g(), else 1245 is thrown. A stream ezP cannot open is
          // reported as 1220 through ThrowBadGzip, and any other declared type throws 1220 with
          // its name.
          if ( !ewa.lP(part.F()) ) {
            if ( ewa.UT(part.F(), "application/gzip" ) ) {
              if ( ewa.lP(part.g()) ) {    
                throw new ewr(1245, "MIME type of the payload is required.");
              }
              
              try {
                ezP gzip = new ezP(input);
                gzip.j("");
                input = gzip;
              } catch ( Exception ) {
                ThrowBadGzip();
              }
            } else { 
              throw new ewr(1220, "Unsupported compression type: " + part.F());
            }
          }
          
          // Copies in 4096-byte chunks until TJ returns 0 or less. Read errors with code 101 or
          // 102 are reported as bad gzip (1220); other errors propagate unchanged.
          byte[] buffer = new byte[4096];
          
          while ( true ) 
          { 
            int read = 0;
            try 
            { 
              read = input.TJ(buffer);
            } 
            catch ( ewr readError ) 
            { 
              if ( readError.E() == 102 || readError.E() == 101) 
              { 
                ThrowBadGzip();
              }
              else
              { 
                throw readError;
              }
            }
            if ( !( read > 0 )) { break; }
            output.WQ(buffer, 0, read);
          } 
        }
        if ( isMemory ) {
          part.E(((BSN) output).B());
        }
        
        part.EO(originalState);
        } catch ( System.IO.IOException ioError ) {
          H(0, "Error writing to stream: " + ewr.n(ioError));
          throw new ewr(ioError, 774, "Error writing to stream: " + ewr.n(ioError));
        } finally {
          if ( ownsStream && output != null ) {
            try { 
              output.vQ();
            } catch ( System.IO.IOException closeError ) {
              H(0, "Error closing stream: " + ewr.n(closeError));
            }
          }
        }
      } 
      // With duplicate detection on, a marker file is created for the message, pull and receipt
      // ids that are set, so a later Sa sees a repeated id as a duplicate. Failures here are only
      // logged.
      if ( detectDuplicates ) { 
        if (!ewa.lP(ydi)) {
          if (CheckMessageIdFile(true, "messageId", yep.i()) != 0) {
            H(0, "Creation of message id file failed for: " + ydi);
          }
        }
        if (!ewa.lP(ydm)) {
          if (CheckMessageIdFile(true, "pullMessageId", yep.i()) != 0) {
            H(0, "Creation of message id file failed for: " + ydm);
          }
        }
        if (!ewa.lP(this.YY)) {
          if (CheckMessageIdFile(true, "receiptMessageId", yep.i()) != 0) {
            H(0, "Creation of message id file failed for: " + this.YY);
          }
        }
      }
      // A receipt is built for a parsed UserMessage unless mode o is 2, and only while ydu is null
      // or ydu.S() is true. It receives the raw message from yep.i() and the security header path
      // that yep.eC writes into an edM.
      if ( userMessageFound && o != 2 && (ydu == null ||  ydu.S()) ) {
        string message = yep.i();
        edM securityPath = new edM();
        yep.eC(securityPath);
        this.t(ydi, message, securityPath.j());    
      }
      // Collected errors are logged at error level here, whether or not Gw later throws them.
      for ( int i = 0; i < ydt.Count; i++ ) {
        H(0, ydt[i].ToString());
      }
    }
  
    /// <summary>
    /// Clears the state one Messaging header parse produces before ParseMessagingHeader reads a new
    /// header: receipt and error signal ids and timestamps, collected errors, both receipt objects
    /// and the UserMessage flag. It leaves the user message fields, ydm, messageType and
    /// configuration alone; vp does the full reset.
    /// </summary>
    protected internal virtual void fp()
    {
      this.YY = ""; 
      Ym = ""; 
      this.YJ = "";
      YO = "";
      ydt.Clear();
      ydu.E();
      s.E();
      userMessageFound = false;
    }
    
    /// <summary>
    /// Reports received errors. Each one fires FireError with 1213 and is logged, and the relevant
    /// ones are joined with CRLF into one 1213 exception. An error is relevant when
    /// ewa.lP(refToMessageId) holds, when the argument equals the error's L(), or when it is the
    /// only error. While allowWarnings is set, errors with j() of 0 are left out. Nothing is thrown
    /// if no error qualifies.
    /// </summary>
    protected internal void Gw(string refToMessageId)
    {
      if (this.NM() != null && ydt.Count > 0 ) {
        string message = "";
        for ( int i = 0; i < ydt.Count; i++ ) {
          Bdw error = (Bdw) ydt[i];
          string text = error.ToString();
          FireError(1213, text);
          H(0, "Receive error: " + text);
          // Example: with refToMessageId "m1", error A with L() "m1" and j() 1, and error B with
          // L() "m2", only A's text reaches the exception. B alone would qualify, because Count
          // would then be 1.
          if ( ewa.lP(refToMessageId) || refToMessageId.Equals(error.L()) || ydt.Count == 1 ) {
            if ( !allowWarnings || error.j() != 0 )  
            {
              if ( !ewa.lP(message) ) {
                message += "\r\n";
              }
              message += text;
            }
          }
        }
        if (!ewa.lP(message)) {
          throw new ewr(1213, message);
        }
      }
    }
    
    /// <summary>
    /// Full reset to defaults. It clears per-message ids, party and collaboration data, payload and
    /// property lists, errors and receipts, resets the yep message and sets the stage yeo back to
    /// 0, and restores most configuration. Certificates, signatureAlgorithm, the key agreement, key
    /// derivation and ConcatKDF digest settings, ttl, signTtl, quoteFilename and fireLogEvents keep
    /// their current values.
    /// </summary>
    protected internal override void vp()
    {
      base.vp();
      yeo = 0;
      yee = null;
      requestBytes = ewY.h;
      ydi = ""; 
      ydj = ""; 
      ydl = false;
      this.h = ""; 
      ydk = ""; 
      ydq.o(); 
      ydr.o();
      this.YK = ""; 
      this.YS = ""; 
      YW = ""; 
      YG = ""; 
      YX = ""; 
      this.Yu = "";
      YD = ""; 
      d.Clear(); 
      yds.Clear();
      ydm = ""; 
      ydn = ""; 
      ydo = ""; 
      ydp = ""; 
      c = ""; 
      this.N = ""; 
      Z = ""; 
      this.Yv = "";
      this.YY = ""; 
      Ym = ""; 
      this.YJ = ""; 
      YO = "";
      this.Yh = "";
      ydh = 0;
      ydt.Clear(); 
      ydu.E();
      s.E();
      yep.L();
      o = 0;
      compressionFormat = 0; 
      encryptionAlgorithm = "AES128GCM"; 
      keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
      rsaHashAlgorithm = "SHA256"; 
      referenceHashAlgorithm = "SHA256";
      mgf1HashAlgorithm = "SHA256";
      this.Yr = ""; 
      YQ = ""; 
      this.YP = ""; 
      asyncReceiptInfoDir = ""; 
      ediOutputDir = ""; 
      compressXmlPayloads = true;
      detectDuplicates = false;
      this.isDuplicate = false;
      closeStreamAfterProcessing = true;
      logLevel = 1;
      requireEncryption = false;
      requireSignature = false; 
      this.usernameTokenPassword = "";
      usernameTokenPasswordType = 0; 
      this.usernameTokenUser = ""; 
      useNonce = true;
      filenameProperty = "";
      messageType = 0;
      attachXmlFiles = true;
      allowWarnings = false;
      ebPrefix = "eb3"; 
      soapPrefix = "soapenv"; 
      signingTokenFormat = 0;
      encryptionTokenFormat = 0; 
      buildInclusiveNamespaces = true; 
      transformReceipt = true; 
      normalizeIssuerSubject = true; 
      forceSigningCert = true; 
      debugSettings.Clear();
    }
    
    /// <summary>
    /// Profile 3 is the only profile with extra checks. Y runs this before writing any XML, so a
    /// missing or wrong certificate fails the whole build.
    /// </summary>
    private void CheckProfileRequirements()
    {
      if ( ydh == 3 ) {
        CheckBdewCerts();
      }
    }
    
    /// <summary>
    /// Both certificates must have UJ() equal to 3, which the error text calls ECDSA, and a key
    /// whose u() matches the curve identifier the error text names BrainpoolP256r1. The signing
    /// side uses the signing certificate or, if that is unset, the decryption certificate; the
    /// encryption side checks only the first recipient certificate. Error codes: 1239 means no
    /// signing certificate, 1240 no recipient certificate, 1238 a wrong type or curve.
    /// </summary>
    private void CheckBdewCerts()
    {
      etP cert = ay();
      if ( cert == null ) {
        cert = this.av();
      }
      if ( cert == null ) {
        throw new ewr(1239, "The BDEW profile requires a signing cert.");
      }
      if ( cert.UJ() != 3 ) {
        throw new ewr(1238, "The BDEW profile requires an ECDSA signing cert.");
      }
      JzK signingKey = (JzK) egw.R(cert); 
      if ( !ewa.UT("1.3.36.3.3.2.8.1.1.7", signingKey.u()) ) {
        throw new ewr(1238, "The BDEW profile requires an ECDSA signing cert of curve BrainpoolP256r1.");
      }
      
      if ( af() == null || recipientCerts.Count == 0 ) {
        throw new ewr(1240, "The BDEW profile requires an encryption cert.");
      }
      etP encryptionCert = (etP) recipientCerts[0]; 
      if ( encryptionCert.UJ() != 3 ) {
        throw new ewr(1238, "The BDEW profile requires an ECDSA encryption cert.");
      }
      JzK encryptionKey = (JzK) egw.R(encryptionCert); 
      if ( !ewa.UT("1.3.36.3.3.2.8.1.1.7", encryptionKey.u()) ) {
        throw new ewr(1238, "The BDEW profile requires an ECDSA encryption cert of curve BrainpoolP256r1.");
      }
    }

    /// <summary>
    /// Builds the outgoing message: a new BxM configured from this component's settings, plus an
    /// eb3:Messaging header. The header holds, in order, an optional UserMessage, a Receipt signal
    /// when receipt text is given, an optional PullRequest signal and an Error signal for pending
    /// errors. The header string and its wsu:Id are set on the BxM last. New signal ids and
    /// timestamps are stored in YY/Ym, ydm/ydn and YJ/YO for callers to read.
    /// </summary>
    protected internal BxM Y(string refToMessageId, string receiptRefToMessageId, string receipt , bool buildPullRequest , bool buildUserMessage)
    {
      eiK writer = new eiK(this, vdz);
      writer.g("");
      writer.j("");
      writer.B(ebPrefix + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");

      // Messaging gets a fresh wsu:Id from BxP.g(), and the same value is handed to the BxM
      // through eM at the end.
      string messagingId = BxP.g();
      writer.Y("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", messagingId);
      
      if ( ewa.lP(soapPrefix) ) {
        this.fS("soapenv");
      }
      
      // The header is marked for SOAP 1.2 (version 2 and the SOAP 1.2 envelope namespace) with
      // mustUnderstand true. An unset soapPrefix first falls back to soapenv.
      int soapVersion = 2; 
      string soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
      writer.Y(soapPrefix + ":mustUnderstand", soapNamespace, "true");
      
      BxM message = new BxM(this, vdz);
      message.vM(ebPrefix);
      message.vg("ebms");
      message.fy(yec);
      message.fS(this.aS());
      message.vS(OJ());
      message.ej(this.Yh);
      message.eS(soapPrefix);
      message.et(soapVersion);
      message.eL(ay());
      message.eg(Wg());
      message.fe(this.av());
      message.fv(Wq());
      message.fX(this.ag());
      message.fK(Tq());
      message.fb(TE());
      message.fp(TB());
      message.fw(this.xM());
      message.fh(this.ad());
      message.eu(Tg());
      message.fQ(aU());
      message.fr(this.aq());
      message.ff(this.ax());
      message.fI(aT());
      message.L(aW());
      message.g(this.aa());
      message.fd(Tk());
      if (this.af() != null && recipientCerts.Count > 0) {
        message.fO(recipientCerts);
      }
      message.vL(!ewa.lP(Sc()));
      message.vt(Sc());
      message.vu(SI());
      message.OX(Sl());
      message.Ow(SE());
      message.t(B());
      
      for ( int i = 0; i < B(); i++ ) 
      { 
        message.Y(i, n(i));
      }
      message.S(this.M());
      message.fn(ttl);
      message.fC(signTtl);
      message.n(enableSendingSoap);
      message.X(enableTokenReferenceTokenType);
      message.w(useTransformedXmlAttachment);

      // The profile check runs before any XML is written. Failures of BuildUserMessage are logged
      // and rethrown as 1206, wrapping the original exception.
      this.CheckProfileRequirements();
      if ( buildUserMessage ) {
        try {
          this.BuildUserMessage(writer, message, refToMessageId);
        } catch ( Exception ex ) {
          string error = "Could not build user message: " + ewr.n(ex);
          H(0, error);
          throw new ewr(ex, 1206, error);
        }
      }
      
      // A receipt string that passes the lP test as non-empty becomes a Receipt signal with a new
      // id and timestamp in YY and Ym, referring to receiptRefToMessageId.
      if ( !ewa.lP(receipt) ) {
        this.YY = NewMessageId();
        Ym = this.NewTimestamp();
        this.WriteSignalMessage(writer, receipt, this.YY, Ym, receiptRefToMessageId, false);
      }

      // The PullRequest is written by its own writer into a BSN buffer, with mpc and each set pull
      // field. It is then embedded as the content of a signal message whose fresh id goes to ydm.
      if ( buildPullRequest ) {
        eiK pullWriter = new eiK(null, new Object());
        pullWriter.j("");
        pullWriter.g("");
        BSN pullStream = new BSN();
        pullWriter.w(pullStream);
        pullWriter.B(ebPrefix + ":PullRequest", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        if (!ewa.lP(this.YP)) {
          pullWriter.Y("mpc", "", this.YP);
        }
        if (!ewa.lP(ydo)) {
          pullWriter.B(ebPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          pullWriter.t(ydo);
          pullWriter.n();
        }
        if (!ewa.lP(ydp)) {
          pullWriter.B(ebPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          pullWriter.t(ydp);
          pullWriter.n();
        }
        if (!ewa.lP(c)) {
          pullWriter.B(ebPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          pullWriter.t(c);
          pullWriter.n();
        }
        if (!ewa.lP(this.N)) {
          pullWriter.B(ebPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          if (!ewa.lP(Z)) {
            pullWriter.Y("type", "", Z);
          }
          pullWriter.t(this.N);
          pullWriter.n();
        }
        if (!ewa.lP(this.Yv)) {
          pullWriter.B(ebPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          pullWriter.t(this.Yv);
          pullWriter.n();
        }
        pullWriter.n();
        pullWriter.i();
        pullWriter.j();
        ydm = NewMessageId();
        ydn = this.NewTimestamp();
        string pullXml = ewa.Br(pullStream.B());
        this.WriteSignalMessage(writer, pullXml, ydm, ydn, "", false);
      }
      // Sr first drops errors that are no longer pending. Any that remain share one Error signal
      // whose RefToMessageId is the common L() of all of them, or empty when they differ. Example:
      // L() values "a","a" give "a"; "a","b" or "a","" give "".
      this.Sr();
      if (ydt.Count > 0) {
        this.YJ = NewMessageId(); 
        YO = this.NewTimestamp();
        string errorRefTo = ((Bdw) ydt[0]).L();
        for ( int i = 1; i < ydt.Count; i++ ) 
        { 
          string refTo = ((Bdw) ydt[i]).L();
          if (ewa.lP(refTo) || !refTo.Equals(errorRefTo))
          { 
            errorRefTo = ""; 
            break;
          }
        }
        this.WriteSignalMessage(writer, "", this.YJ, YO, errorRefTo, true);
      }
      
      // Closes the Messaging element and turns the writer output, through ewa.Bg, into the header
      // string the BxM carries.
      writer.j();
      string header = ewa.Bg(writer.V());
      message.eX(header);
      message.eM(messagingId);
      return message;
    }
  
    /// <summary>
    /// Reads the incoming message. yep is reset and configured from this component: temp path, log
    /// options and level, replayed debug settings, request headers and the yee stream. Then yep.D()
    /// runs, and a read failure is fatal unless mode o tolerates it. The Messaging header is parsed
    /// next, and yeo becomes 1.
    /// </summary>
    protected internal void xB()
    {
      yep.L();
      yep.ej(this.Yh);
      yep.vg("ebms");
      yep.fS(this.aS());
      yep.vS(OJ());
      
      if ( debugSettings.Count > 0 ) 
      { 
        for ( int i = 0; i < debugSettings.Count; i++ ) 
        { 
          string setting = (string) debugSettings[i];
          yep.TO(setting);
        } 
      }
      yep.fu(WB());
      yep.fj(yee);

      H(2, "Csoapsa: Starting to read message.");
      
      try {
        yep.D();
      } catch ( Exception ex ) {
        // After a failed read, a stream flagged by ydv is closed and dropped, so Sa does not touch
        // it again.
        if ( ydv && yee != null ) {
          try {
            yee.vQ();
          } catch ( Exception ) { }
          yee = null;
          ydv = false;
        }
        bool invalid = true;
        if ( o == 2 ) {
          invalid = false;
        }
        else if ( o == 1 ) {
          invalid = yep.i().Length > 0 && !ewa.UT(yep.i(), "200 OK");
        }
        
        if ( invalid ) {
          H(0, "Invalid eb message (Unexpected data). " + ewr.n(ex));
          AddError(1201);
          throw new ewr( ex, 1201, "Invalid eb message (Unexpected data). " + ewr.n(ex));
        }
      }
      
      // A 1201 from header parsing is not thrown here. yeo still moves to 1, and the error waits
      // in A until Sa retries the header after yep.ox(). A duplicate From (1246) or To (1247)
      // becomes 1201 with the same text and is thrown now; anything else is rethrown unchanged.
      try {
        ParseMessagingHeader();
        yeo = 1;
      } catch ( ewr parseError ) { 
        if (parseError.E() == 1201) { 
          yeo = 1;
          A = parseError;
        }
        else if (parseError.E() == 1246 || parseError.E() == 1247) { 
          throw new ewr(parseError, 1201, parseError.P());
        }
        else {
          throw parseError;
        }
      }
    }
    
    /// <summary>
    /// Takes the SOAP prefix and header text from yep. When the header has content, it resets
    /// signal state through fp and then walks the Messaging element's children. UserMessage goes to
    /// ParseUserMessage, and each SignalMessage goes to ParseSignalMessage with a 1-based count
    /// that WO uses in its path; other children are ignored.
    /// </summary>
    private void ParseMessagingHeader()
    {
      this.fS(yep.oT());
      string header = yep.ov();
      if (header.Length > 0) {
        fp();
        eix parser = new eix(this, vdz);
        parser.Gl(true);
        // The header fragment is wrapped in a Header element so it parses as one document. When
        // Messaging is not its direct child, the full message from yep.i() is parsed instead and
        // /Envelope/Header/Messaging is tried, failing with 1201.
        parser.Gu("<Header>" + header + "</Header>");
        
        if ( !parser.Gx("/Header/Messaging") ) {
          parser.dc();
          parser.Gu(yep.i());
          if (parser.Gx("/Envelope/Header/Messaging")) {
            parser.Gz("/Envelope/Header/Messaging");
          } else {
            throw new ewr(1201, "There is no ebXML Messaging element.");
          }
        }
        else { 
          parser.Gz("/Header/Messaging");
        }
        // The received prefix replaces ebPrefix, falling back to eb3, and messages built
        // afterwards use it until it is set again.
        ebPrefix = parser.hU();
        if ( ewa.lP(ebPrefix) ) {
          ebPrefix = "eb3";
        }
        Bha children = parser.cz();
        int signalCount = 0;
        for ( int i = 0; i < children.Count; i++ ) {
          eig node = (eig) children[i];
          if ( node.X("UserMessage") ) 
          {
            this.ParseUserMessage(parser, node);
          }
          else if ( node.X("SignalMessage") ) 
          {
            signalCount++;
            ParseSignalMessage(parser, node, signalCount);
          }
        }   
      }
    }
  
    /// <summary>
    /// Parses and checks the message body once per message: yeo 2 or higher means this already ran.
    /// It runs duplicate checks, lets yep decrypt and verify through ox(), enforces signature and
    /// encryption requirements and then writes payloads through xg. ewr failures are recorded
    /// through AddError before being rethrown.
    /// </summary>
    protected internal void Sa()
    {
      if ( yeo >= 2 )
      { 
        H(2, "The request is already parsed and will not be re-parsed."); 
      }
      else 
      {
        this.isDuplicate = false;
        // Duplicate detection needs a log directory in Sd(), else 1218 is thrown. A hit on any of
        // the three ids only sets isDuplicate and logs, and parsing continues.
        if (detectDuplicates) { 
          if (ewa.lP(this.Sd())) 
          { 
            string message = "LogDirectory must be set if DetectDuplicates is enabled."; 
            H(0, message);
            AddError(1218);
            throw new ewr(1218, message);
          }
          
          if (!ewa.lP(ydi)) {
            if (CheckMessageIdFile(false, "messageId", yep.i()) == 1) { 
              this.isDuplicate = true;
              string message = "Duplicate message detected with Id: " + ydi; 
              H(0, message);
            }
          }
          
          if (!ewa.lP(ydm)) {
            if (CheckMessageIdFile(false, "pullMessageId", yep.i()) == 1) { 
              this.isDuplicate = true;
              string message = "Duplicate message detected with Id: " + ydm; 
              H(0, message);
            }    
          }
          
          if (!ewa.lP(this.YY)) {
            if (CheckMessageIdFile(false, "receiptMessageId", yep.i()) == 1) { 
              this.isDuplicate = true;
              string message = "Duplicate message detected with Id: " + this.YY; 
              H(0, message);
            }    
          }         
        }
               
        // yep receives the temp path, certificates, CA list, chain-verification flag, Messaging
        // path and attachment option before ox() runs.
        H(1, "Parsing eb message.");
        yep.ej(this.Yh);
        yep.fe(this.av());
        yep.fv(Wq());
        yep.M(signerCACerts);
        yep.j(verifySignerCertChain);
        yep.C("/Envelope/Header/Messaging");
        yep.w (useTransformedXmlAttachment);
        try {
          yep.ox();
          // wsseHeaderPayloadNodes is resized to yep.o() and refilled from yep.u(i), replacing
          // whatever the caller set.
          this.i(yep.o());
        
          for ( int i = 0; i < B(); i++ )
          { 
            this.t(i, yep.u(i)); 
          } 
         
          // Retries a header parse deferred by xB. If it fails again the error now propagates and
          // is recorded through AddError in the catch below.
          if ( A != null ) { 
            ParseMessagingHeader();
            A = null;
          }
        } catch ( ewr ex ) { 
          AddError(ex.E());
          throw ex;
        } finally { 
          // The request stream is closed whether or not parsing succeeded, and signerCert is
          // defaulted from yep.Y() when none was supplied.
          if ( ydv && yee != null ) { 
            try {
              yee.vQ();
            } catch ( Exception ) { }
            yee = null;
            ydv = false;
          }
          if ( Wq() == null ) {
            Gk(yep.Y());
          }
        }

        // RequireSignature and RequireEncryption are enforced only for messages containing a
        // UserMessage (bit 2), so a bare receipt or error signal passes unchecked. Violations
        // record and throw 1239 or 1240.
        if ( (TM() & 2) == 2 ) {
          if ( requireSignature && !yep.oE() ) {
            string message = "RequireSignature is set to 'True', but the message is not signed."; 
            H(0, message);
            AddError(1239);
            throw new ewr(1239, message);
          }
         
          if ( requireEncryption && !yep.oL() ) {
            string message = "RequireEncryption is set to 'True', but the message is not encrypted.";
            H(0, message);
            AddError(1240);
            throw new ewr(1240, message);
          }
        }
        
        // The stage moves to 2 before xg runs, so a failure in payload writing is not retried by a
        // second Sa call.
        yeo = 2;
        
        try {
          xg();
        } catch ( ewr ex ) { 
          AddError(ex.E());
          throw ex;
        }
        
        H(1, "Finished parsing eb message.");
      }
    }

    /// <summary>
    /// Prepares logging through yec, with w() running first. When S() is false, L() and V(true)
    /// follow and yep receives the log options and level. Otherwise w() runs a second time, and
    /// V(true) plus the yep update happen only while fireLogEvents is set.
    /// </summary>
    protected internal void SN()
    {
      yec.w();
      if (!yec.S()) { 
        yec.L();
        yec.V(true);
        yep.fS(this.aS());
        yep.vS(OJ());
      }
   
      else {
        yec.w();
        if (fireLogEvents) {
          yec.V(true);
          yep.fS(this.aS());
          yep.vS(OJ());
        }
      }
    }
    
    /// <summary>
    /// Parses one UserMessage. Earlier user-message data is cleared, the found flag and messageType
    /// bit 2 are set, and each child element is then handled by local name. A second UserMessage in
    /// the same header resets and overwrites the first.
    /// </summary>
    private void ParseUserMessage(eix parser, eig userMessage)
    {
      if (userMessage == null) return;
      ResetUserMessageInfo();
      userMessageFound = true;
      H(2, "Found UserMessage element.");
      messageType |= 2;
      
      // A configured MPC that differs from the received one is logged at error level and then
      // replaced by the received value; no error is raised.
      if (!ewa.lP(this.YP)) 
      { 
        string mpc = this.M(userMessage, "mpc", true);
        if (!ewa.UT(this.YP, mpc)) {
          string warning = "The MPC in the response does not match the MPC in the request: expected: " + this.YP + ", but was: " + mpc;
          H(0, warning);
          this.PP(mpc);
        }
      }
      
      eig partyInfo = null;
      eig messageInfo = null;
      eig collaborationInfo = null;
      for ( int i = 0; i < userMessage.fO(); i++ ) 
      { 
        eig child = userMessage.w(i);
        if ( child.X("MessageInfo") ) 
        { 
          H(2, "Found MessageInfo element.");
          // MessageInfo, PartyInfo and CollaborationInfo may each appear once; a repeat throws
          // 1201, and the checks after the loop throw 1201 when one is missing. MessageProperties
          // and PayloadInfo have no such limit, and unknown children are only logged.
          if ( messageInfo != null ) 
          { 
            string error = "Invalid eb message (MessageInfo element can only occur once).";
            H(0, error);
            AddError(1201);
            throw new ewr(1201, error);
          }
          else 
          { 
            messageInfo = child;
          }
          
          // MessageId and Timestamp are required. ydl is cleared before SetMessageId so the
          // received id can move logs to a %messageid% path, and ydj keeps a second copy of the
          // id.
          string messageId = H(child, "MessageId", true);
          ydl = false;
          SetMessageId(messageId);
          ydj = messageId;
          this.h = H(child, "Timestamp", true); 
          ydk = H(child, "RefToMessageId", false);
          H(2, "\tMessageId: " + ydi + ", Timestamp: " + this.h);
          if ( !ewa.lP(ydk) ) 
          { 
            H(2, "\tRefToMessageId: " + ydk); 
          }
        }
        
        else if ( child.X("PartyInfo") ) 
        { 
          H(2, "Found PartyInfo element.");
          if ( partyInfo != null ) 
          { 
            string error = "Invalid eb message (PartyInfo element can only occur once).";
            H(0, error);
            AddError(1201);
            throw new ewr(1201, error);
          }
          else 
          { 
            partyInfo = child;
          }
          
          eig from = null, to = null;
          // PartyInfo may contain only From and To, each once and each with a Role; any other
          // element throws 1201. PartyId values are added together with their optional type
          // attribute.
          for ( int j = 0; j < partyInfo.fO(); j++ ) 
          { 
            eig party = partyInfo.w(j);
            if ( party.X("From") )  
            { 
              if ( from != null ) 
              { 
                string error = "Invalid eb message (From element can only occur once).";
                H(0, error);
                AddError(1201);
                // A repeated From or To records 1201 but throws 1246 or 1247; xB turns those codes
                // into 1201.
                throw new ewr(1246, error);
              }
              else { 
                from = party;
              }
              
              H(2, "Found From element in PartyInfo.");
              ydq.H(H(from, "Role", true));
              for ( int k = 0; k < from.fO();  k++ ) 
              { 
                eig partyId = from.w(k);
                if ( partyId.X("PartyId") ) 
                { 
                  ydq.o(partyId.fr(), this.M(partyId, "type", false));
                }
              }
              H(2, "\tPartyId: " + ydq.S() + ", Role: " + ydq.Y() + ", @type: " + ydq.j());
            }
            else if ( party.X("To") ) 
            { 

              if ( to != null ) 
              { 
                string error = "Invalid eb message (To element can only occur once).";
                H(0, error);
                AddError(1201);
                throw new ewr(1247, error);
              }
              else { 
                to = party;
              }
              
              H(2, "Found To element in PartyInfo.");
              ydr.H(H(to, "Role", true));
              for (int k = 0; k < to.fO(); k++) { 
                eig partyId = to.w(k);
                if (partyId.X("PartyId")) { 
                  ydr.o(partyId.fr(), this.M(partyId, "type", false));
                }
              }
              H(2, "\tPartyId: " + ydr.S() + ", Role: " + ydr.Y() + ", @type: " + ydr.j());
            }
            else 
            { 
              string error = "Invalid eb message (unexpected element: " + party.S() + ").";
              H(0, error);
              AddError(1201);
              throw new ewr(1201, error);
            }
          }
          
          if ( from == null ) {
            string error = "Invalid eb message (Cannot find From element).";
            H(0, error);
            AddError(1201);
            throw new ewr(1201, error);
          }
          if ( to == null ) {
            string error = "Invalid eb message (Cannot find To element).";
            H(0, error);
            AddError(1201);
            throw new ewr(1201, error);
          }
          // Runs once From is known, so a %as4from% log path can move the logs.
          UpdateLogPathForFrom();
        }
        
        else if ( child.X("CollaborationInfo") ) 
        { 
          H(2, "Found CollaborationInfo element.");
          if ( collaborationInfo != null ) 
          { 
            string error = "Invalid eb message (CollaborationInfo element can only occur once).";
            H(0, error);
            AddError(1201);
            throw new ewr(1201 , error);
          }
          else { 
            collaborationInfo = child;
          }
          
          // AgreementRef is optional. Service, Action and ConversationId are required: D and H
          // with required true throw 1201 when one is absent.
          eig agreementRef = D(collaborationInfo, "AgreementRef", false);
          if ( agreementRef != null ) {
            H(2, "Found AgreementRef element.");
            this.YK = agreementRef.fr(); 
            this.YS = this.M(agreementRef, "type", false); 
            YW = this.M(agreementRef, "pmode", false);
            H(2, "\tAgreementRef: " + this.YK + ", @type: " + this.YS + ", @pmode: " + YW);
          }
          
          eig service = D(child, "Service", true);
          H(2, "Found Service element.");
          YG = service.fr(); 
          YX = this.M(service, "type", false);
          H(2, "\tService: " + YG + ", @type: " + YX);
          this.Yu = H(child, "Action", true);
          H(2, "Found Action element.");
          H(2, "\tAction: " + this.Yu);
          YD = H(child, "ConversationId", true); 
          H(2, "Found ConversationId element.");
          H(2, "\tConversationId: " + YD);
        }
        else if ( child.X("MessageProperties") ) 
        { 
          H(2, "Found MessageProperties element.");
          for ( int j = 0; j < child.fO(); j++ ) 
          { 
            eig property = child.w(j);
            if ( property.X("Property") ) 
            { 
              H(2, "Found Property element."); 
              Bdg prop = new Bdg(this.M(property, "name", true), property.fr(), this.M(property, "type", false));
              d.Add(prop);
              H(2, "\tName: " + prop.B() + ", Value: " + prop.V() + ", @type: " + prop.o());
            }
          }
        }
        else if (child.X("PayloadInfo")) 
        { 
          H(2, "Found PayloadInfo element.");
          for ( int j = 0; j < child.fO(); j++ ) 
          { 
            eig partInfo = child.w(j);
            // Each PartInfo becomes a BdM appended to yds with its href. PartProperties are
            // compared by name through BLw.P: MimeType and CompressionType set their own fields, a
            // name matching filenameProperty sets the file name, and any other property is kept on
            // the part through EE.
            if ( partInfo.X("PartInfo") ) 
            { 
              H(2, "Found PartInfo element.");
              BdM part = new BdM();
              
              string href = this.M(partInfo, "href", false);
              part.i(href);
              yds.Add(part);
              bool hasMimeType = false;
              bool hasFilename = false;
              eig partProperties = D(partInfo, "PartProperties", false);
              if ( partProperties != null ) 
              { 
                H(2, "Found PartProperties element.");
                for ( int k = 0; k < partProperties.fO(); k++ ) 
                { 
                  eig property = partProperties.w(k);
                  if ( property.X("Property") ) 
                  { 
                    H(2, "Found Property element.");
                    string name = this.M(property, "name", true);
                    string value = property.fr();
                    H(2, "\tName: " + name + ", Value: " + value);
                    if ( BLw.P(name, "MimeType") ) {
                      part.P(value); 
                      part.j(value);
                      hasMimeType = true;
                    }
                    else if ( BLw.P(name, "CompressionType") ) {
                      part.D(value);
                    }
                    else if ( BLw.P(name, filenameProperty) ) {
                      part.t(value); 
                      part.M(value);
                      hasFilename = true;
                    }
                    else {
                      Bdg prop = new Bdg(name, value);
                      part.EE(prop);
                    }
                  }
                }
              }
              
              // The matching MIME part is the SOAP body part for an empty or "#" href, or the part
              // found by content id for "cid:". Other hrefs leave mimePart null, and the part
              // keeps only the properties above.
              Btr mimePart = null;
              if ( ewa.lP(href) || href.StartsWith("#", System.StringComparison.Ordinal) ) {
                mimePart = yep.oi();
              }
              else if ( part.S().StartsWith("cid:", System.StringComparison.Ordinal) ) {
                mimePart = yep.fZ(ewa.UM(part.S(), 4));
              }
              
              // A MimeType or file name missing from the properties is filled from the MIME
              // headers. For the name, the edM filled by Fa is used unless its n() is 0, in which
              // case the one filled by FY replaces it.
              if ( mimePart != null ) { 
                if ( !hasMimeType ) { 
                  edM mimeType = new edM();
                  mimePart.a(mimeType);
                  if ( mimeType.n() > 0 ) {
                    part.P(mimeType.j()); 
                  }
                }

                if ( !hasFilename ) { 
                  edM fileName = new edM();
                  mimePart.Fa(fileName);
                  edM contentName = new edM();
                  mimePart.FY(contentName);
                  if ( !( fileName.n() > 0 ) ) {
                    fileName = contentName;
                  }
                  if ( fileName.n() > 0 ) {
                    part.k(fileName.j());
                    part.M(contentName.j());
                    part.S(contentName.j());
                  }
                }
              }
              part.EO(false);
            }
          }
        }

        else 
        { 
          H(2, "Unknown element " + child.S()); 
        }
      }
      
      if ( partyInfo == null ) {
        string error = "Invalid eb message (Cannot find PartyInfo element).";
        H(0, error);
        AddError(1201);
        throw new ewr(1201, error);
      }
      
      if ( messageInfo == null ) {
        string error = "Invalid eb message (Cannot find MessageInfo element).";
        H(0, error);
        AddError(1201);
        throw new ewr(1201, error);
      }
      
      if ( collaborationInfo == null ) {
        string error = "Invalid eb message (Cannot find CollaborationInfo element).";
        H(0, error);
        AddError(1201);
        throw new ewr(1201, error);
      }

    }
    
    /// <summary>
    /// Copies the mpc attribute and the RefToMessageId, ConversationId, AgreementRef, Service (with
    /// its type) and Action children into the pull fields. Unknown children are ignored, a repeated
    /// child overwrites the earlier value, and fields whose child is absent keep their previous
    /// value.
    /// </summary>
    private void ParsePullRequest(eix parser, eig pullRequest)
    {
      this.YP = BxP.F(pullRequest, "mpc");
      for ( int i = 0; i < pullRequest.fO(); i++ ) 
      { 
        eig child = pullRequest.w(i);
        if ( child.X("RefToMessageId") ) 
        { 
          ydo = child.fr();
        }
        else if ( child.X("ConversationId") ) 
        { 
          ydp = child.fr();
        }
        else if ( child.X("AgreementRef") ) 
        { 
          c = child.fr();
        }
        else if ( child.X("Service") ) 
        { 
          this.N = child.fr();
          Z = BxP.F(child, "type"); 
        }
        else if ( child.X("Action") ) 
        { 
          this.Yv = child.fr();
        }
      }
    }
    
    /// <summary>
    /// Creates a new Bdt in s for a received Receipt. With transformReceipt, the XML is taken from
    /// the raw message by 1-based indexes, so the second Receipt of the first SignalMessage uses
    /// SignalMessage[1]/Receipt[2]. Otherwise the parser's Y output for the node is used.
    /// </summary>
    protected internal virtual Bdt WO(eix parser, eig receipt, int signalIndex, int receiptIndex)
    {
      s = new Bdt();
      if ( this.aN() ) { 
        s.S(BxP.E(yep.i(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
      }
      else 
      { 
        s.S(parser.Y(receipt.X(), receipt.w()));
      }
      return s;
    }
    
    /// <summary>
    /// Builds a Bdw from a received Error element. errorCode and severity are required (else 1201),
    /// and the severity text goes through fU, so anything other than failure becomes 0.
    /// </summary>
    private Bdw ParseError(eig node)
    {
      Bdw error = new Bdw();
      error.E(this.M(node, "origin", false)); 
      error.n(this.M(node, "category", false)); 
      error.P(this.M(node, "errorCode", true));
      error.R(fU(this.M(node, "severity", true))); 
      error.C(this.M(node, "refToMessageInError", false));
      error.S(H(node, "Description", false)); 
      error.Y(H(node, "ErrorDetail", false));
      error.B(this.M(node, "shortDescription", false));
      return error;
    }
    
    /// <summary>
    /// Records a local failure as an ebMS error for the Error signal Y writes. The internal code
    /// picks the EBMS code, short description and category; severity is 1 (FAILURE in fD) and the
    /// description stays empty. The reference is the user message id from Na(), except for 1242,
    /// which points at the pull request id. Example: 1220 gives EBMS:0303, DecompressionFailure,
    /// category Communication.
    /// </summary>
    private void AddError(int code)
    {
      string errorCode = "";
      string description = "";
      string shortDescription = "";
      string refTo = "";
      string category = "Communication";
      int severity = 1;
      if ( code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232 ) { 
        errorCode = "EBMS:0009";
        shortDescription = "InvalidHeader";
        category = "Unpackaging";
        refTo = this.Na();
      }
      else if ( code == 1242 ) { 
        errorCode = "EBMS:0101";
        shortDescription = "FailedAuthentication";
        category = "Processing";
        refTo = this.Sf();
      }
      else if ( code == 1230 || code == 1227 || code == 1229 ) { 
        errorCode = "EBMS:0101";
        shortDescription = "FailedAuthentication";
        category = "Processing";
        refTo = this.Na();
      }
      else if ( code == 1238 || code == 1236 ) { 
        errorCode = "EBMS:0102";
        shortDescription = "FailedDecryption";
        category = "Processing";
        refTo = this.Na();
      }
      else if ( code == 1220 ) { 
        errorCode = "EBMS:0303";
        shortDescription = "DecompressionFailure";
        category = "Communication";
        refTo = this.Na();
      }
      else if ( code == 1239 || code == 1240 ) { 
        errorCode = "EBMS:0103";
        shortDescription = "PolicyNoncompliance";
        category = "Processing";
        refTo = this.Na();
      }
      else if ( code == 1214 || code == 1240 ) { 
        errorCode = "EBMS:0302";
        shortDescription = "InvalidReceipt";
        category = "Communication";
        refTo = this.Na();
      }
      else if ( code == 1204 ) { 
        errorCode = "EBMS:0011";
        shortDescription = "ExternalPayloadError";
        category = "Content";
        refTo = this.Na();
      }
      else { 
        errorCode = "EBMS:0004";
        shortDescription = "Other";
        category = "Content";
        refTo = this.Na();
      }
      
      Bdw error = new Bdw(errorCode, severity, description, shortDescription);
      error.C(refTo); 
      error.n(category);
      ydt.Add(error);
    }
    
    /// <summary>
    /// Writes one Error element. errorCode and severity (as WARNING or FAILURE text) are written
    /// unconditionally; the other attributes and the Description and ErrorDetail children are
    /// written only when ewa.lP is false for their values. The error is then passed a(false).
    /// </summary>
    private void WriteError(eiK writer, Bdw error)
    {
      writer.B(ebPrefix + ":Error", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      writer.Y("errorCode", "", error.C());
      writer.Y("severity", "", fD(error.j()));
      if (!ewa.lP(error.M())) {
        writer.Y("origin", "", error.M()); 
      }
      if (!ewa.lP(error.S())) {
        writer.Y("category", "", error.S());
      }
      if (!ewa.lP(error.L())) {
        writer.Y("refToMessageInError", "", error.L());
      }
      if (!ewa.lP(error.F())) {
        writer.Y("shortDescription", "", error.F());
      }
      if (!ewa.lP(error.Y())) {
              writer.j(ebPrefix + ":Description", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.Y());
      }
      if (!ewa.lP(error.w())) {
        writer.j(ebPrefix + ":ErrorDetail", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.w());
      }
      error.a(false);
      writer.n();
    }
    
    /// <summary>
    /// Writes one SignalMessage with MessageInfo (timestamp, id, optional RefToMessageId), followed
    /// either by every collected error or by the raw content string. Nothing is written when
    /// ewa.lP(content) holds and no errors are pending.
    /// </summary>
    private void WriteSignalMessage(eiK writer, string content, string messageId, string timestamp, string refToMessageId, bool writeErrors)
    {
      if (ewa.lP(content) && ydt.Count == 0) {
        return;
      }
      writer.B(ebPrefix + ":SignalMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      writer.B(ebPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      writer.j(ebPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", timestamp);
      writer.j(ebPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", messageId);
      
      if ( !ewa.lP(refToMessageId) ) 
      { 
        writer.j(ebPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
      }
      writer.n();
      
      if ( writeErrors ) {
        for ( int i = 0; i < ydt.Count; i++ ) 
        { 
          WriteError(writer, (Bdw) ydt[i]);
        }
      }
      else {
        writer.o(content);
      }
      writer.n();
    }
  
    /// <summary>
    /// Writes the UserMessage element and adds attachments to the BxM. Required inputs are checked
    /// first (1210): From and To each need an id and a role, plus Service and Action. A first pass
    /// writes PayloadInfo and picks at most one part for the SOAP body; a second pass builds MIME
    /// parts, compressing where marked.
    /// </summary>
    private void BuildUserMessage(eiK writer, BxM message, string refToMessageId)
    {
      H(1, "Started building user message.");
      if ( ac() == null || ydq.F() == 0 || ewa.lP(ydq.Y()) ) { 
        throw new ewr(1210, "Id and Role of AS4From are required.");
      }
      if ( aE() == null || ydr.F() == 0 || ewa.lP(ydr.Y()) ) { 
        throw new ewr(1210, "Id and Role of AS4To are required.");
      }
      if ( ewa.lP(YG) ) {
        throw new ewr(1210, "Service is required.");
      }
      if ( ewa.lP(this.Yu) ) {
        throw new ewr(1210, "ServiceAction is required.");
      }
      writer.B(ebPrefix + ":UserMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      if ( !ewa.lP(this.YP) ) {
        writer.Y("mpc", "", this.YP);
      }
      // A caller-set id (ydl true) is kept. Otherwise a fresh id replaces ydi through
      // SetMessageId, which may move log files.
      if ( ewa.lP(ydi) || !ydl ) { 
        string messageId = NewMessageId();
        SetMessageId(messageId);
      }
      H(2, "Building UserMessage at id: " + ydi);
      
      H(2, "Building MessageInfo element.");
      writer.B(ebPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      writer.j(ebPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.NewTimestamp());
      writer.j(ebPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", ydi);

      // Under profile 1, RefToMessageId is never written here, even when one is passed.
      if ( ydh != 1 ) {
        if ( !ewa.lP(refToMessageId) ) {
          writer.j(ebPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
        }
      }
      H(2, "Building UserMessage with RefToMessageId: " + refToMessageId);
      
      writer.n();
      
      H(2, "Building PartyInfo element.");
      writer.B(ebPrefix + ":PartyInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/"); 
      writer.B(ebPrefix + ":From", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      for (int i = 0; i < ydq.F(); i++) {
        writer.B(ebPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/"); 
        if (!ewa.lP(ydq.M(i))) {
          writer.Y("type", "", ydq.M(i));
        }
        writer.t(ydq.C(i)); 
        writer.n();
      }
      writer.j(ebPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", ydq.Y());
      writer.n();
      
      writer.B(ebPrefix + ":To", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/"); 
      for (int i = 0; i < ydr.F(); i++) {
        writer.B(ebPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/"); 
        if (!ewa.lP(ydr.M(i))) {
          writer.Y("type", "", ydr.M(i));
        }
        writer.t(ydr.C(i)); 
        writer.n();
      }
      writer.j(ebPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", ydr.Y());
      writer.n();
      
      writer.n();
      
      // Called once From is written, so a %as4from% log path can relocate.
      UpdateLogPathForFrom();
      
      H(2, "Building CollaborationInfo element.");
      writer.B(ebPrefix + ":CollaborationInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      if ( !ewa.lP(this.YK) ) {
        writer.B(ebPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        if ( !ewa.lP(this.YS) ) {
          writer.Y("type", "", this.YS);
        }
        if ( !ewa.lP(YW) ) {
          writer.Y("pmode", "", YW);
        }
        writer.t(this.YK);
        writer.n();
      }
      
      writer.B(ebPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      if ( !ewa.lP(YX) ) {
        writer.Y("type", "", YX);
      }
      writer.t(YG);
      
      writer.n();
      writer.j(ebPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.Yu);
      // Profile 1 writes an empty ConversationId; other profiles fall back to the message id when
      // YD is unset.
      if (ydh == 1) 
      {
        writer.j(ebPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", "");
      }
      else 
      {
        writer.j(ebPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", ewa.lP(YD) ? ydi : YD);
      }
      writer.n();
      
      if ( Nk() != null && d.Count > 0 ) {
        H(2, "Building MessageProperties element.");
        writer.B(ebPrefix + ":MessageProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        for ( int i = 0; i < d.Count; i++ ) {
          Bdg property = (Bdg) d[i];
          writer.B(ebPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          writer.Y("name", "", property.B());
          if ( !ewa.lP(property.o()) ) {
            writer.Y("type", "", property.o());
          }
          writer.t(property.V());
          writer.n();
        }
        writer.n();
      }
      
      H(2, "Building PayloadInfo element.");
      writer.B(ebPrefix + ":PayloadInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");

      BdM bodyPart = null; 
      // A part becomes the body, with an empty id, only when all of these hold: attachAll is
      // false, no body has been chosen yet, the part has no content id, Btr.Fp accepts its MIME
      // type and XML compression is off. Every other part without an id gets NewContentId().
      // Example: two enabled Fp-accepted parts with no ids give the first an empty id and the
      // second a cid.
      bool attachAll = attachXmlFiles || ydh == 1;
      for (int i = 0; aZ() != null && i < yds.Count; i++) { 
        BdM part = (BdM) yds[i];
       
        if (!part.lj()) { 
          continue; 
        }
        if (ewa.lP(part.S())) { 
          if ( !attachAll && bodyPart == null && Btr.Fp(part.j()) && !(this.aJ() == 1 && compressXmlPayloads) ) { 
            part.i("");
            bodyPart = part;
          }
          else { 
            part.i(NewContentId());
          }
        }
      
        writer.B(ebPrefix + ":PartInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        
        if ( !ewa.lP(part.S()) ) {
          writer.Y("href", "", "cid:" + part.S());
        }

        writer.B(ebPrefix + ":PartProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
        
        Bha properties = new Bha();
        // With compression format 1, a part whose type Fp rejects, or any part while
        // compressXmlPayloads is true, is marked for gzip through Ey(true) and D. It gets a
        // CompressionType property ahead of its MimeType property.
        if ( this.aJ() == 1 ) {
          if ( !Btr.Fp(part.j()) || compressXmlPayloads) {
            Bdg compression = new Bdg("CompressionType", "application/gzip");   
            properties.Add(compression);
            part.Ey(true);
            part.D("application/gzip"); 
          }
        }

        if ( !ewa.lP(part.j()) ) {
          Bdg mimeType = new Bdg("MimeType", part.j());
          properties.Add(mimeType);
        }
        
        if ( part.u() > 0 ) { 
          properties.AddRange(part.ln());
        }
        
        for ( int j = 0; j < properties.Count; j++ ) {
          Bdg prop = (Bdg) properties[j];
          writer.B(ebPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          writer.Y("name", "", prop.B());
          writer.t(prop.V());
          writer.n();
        }
        // The configured filename property is written with part.o() as its value, even when that
        // value is empty.
        if ( !ewa.lP(filenameProperty) ) { 
          writer.B(ebPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          writer.Y("name", "", filenameProperty);
          writer.t(part.o());
          writer.n();
        }
        writer.n();
        writer.n();
      }
      writer.n();
      
      writer.n();
      H(2, "UserMessage XML is ready. Starting to build SOAP message");
      // Second pass over the same enabled parts. Data comes from a file path in part.E(), a stream
      // from part.w() or bytes from part.n(). A file that will be compressed is opened as a
      // stream, and a missing file throws 1221; an uncompressed file is given to the Btr by path.
      for ( int i = 0; aZ() != null && i < yds.Count; i++ ) { 
        BdM part = (BdM) yds[i];
        if ( !part.lj() ) {
          continue; 
        }
        Btr mimePart = null;
        BSi input = null;
        bool ownsInput = false;

        if ( !ewa.lP(part.E()) ) { 
          if ( part.lg() ) { 
            mimePart = new Btr();
            mimePart.j(this.Yh);
            mimePart.FF(this.M());
            ownsInput = true;
            try {
              input = new BSS(part.E());
            } catch ( System.IO.FileNotFoundException ) {
              H(0, "Error opening file to compress.");
              throw new ewr(1221, "Input file not found: " + part.E());
            }
          }
          else { 
            mimePart = new Btr(part.E());
            mimePart.j(this.Yh);
            mimePart.FF(this.M());
            string contentId = part.S();
            if ( ewa.lP(contentId) ) {
              contentId = BxP.g();
            }
            mimePart.D(contentId);
          }
        }
        else {
          mimePart = new Btr();
          mimePart.j(this.Yh);
          mimePart.FF(this.M());
          input = part.w();
          if ( input != null ) {
            mimePart.Fk(input);
          }
          else {
            try {
              // If FD rejects the bytes, 1224 names the part index.
              mimePart.FD(part.n());
            } catch ( ewr ) {
              throw new ewr(1224, "Error setting content for data at index " + i + " .");
            }
          }
        }
        // closeStreamAfterProcessing is passed to each MIME part through FR.
        mimePart.FR(closeStreamAfterProcessing);
        
        mimePart.D(part.S());
        mimePart.M(part.j());
        mimePart.FX(recipientCerts.Count > 0);
        // The body part's content goes into an edB and then into the message body through en, and
        // the part is not added to the attachment list. Its stream is closed if this method opened
        // it or closeStreamAfterProcessing is set.
        if ( part == bodyPart ) {
          edB body = new edB();
          mimePart.Y(body); 
          message.en(body.V());
          if ( ( ownsInput || closeStreamAfterProcessing ) && input != null ) { 
            try {
              input.vQ();
            } catch ( System.IO.IOException ) {
              H(0, "Error closing file stream.");
            }
          }
        } 
        else { 
          mimePart.F(this.aM());
          mimePart.FM(part.o());
          mimePart.FT(part.o());
          // Compression copies the input in 4096-byte chunks through ezJ into a BxJ created with
          // the temp path. An I/O failure throws 1222, and an input this method opened is closed
          // in finally. The compressed data then becomes the part's source, with its content type
          // taken from part.F().
          if ( part.lg() ) { 
            BxJ compressed = new BxJ(this.Yh, "");
            if ( input == null ) {
              input = new BSK(part.n());
            }
            ezJ gzip = new ezJ(compressed.M());
            try {
              byte[] buffer = new byte[4096];
              while ( true ) { 
                int read = input.TJ(buffer);
                if (!( read > 0 )) { 
                  gzip.vQ();
                  break;
                }
                
                gzip.WQ(buffer, 0, read);
              }
            } catch ( System.IO.IOException ex ) { 
              H(0, "Error compressing file.");
              throw new ewr(ex, 1222, "Error compressing file.");
            } finally { 
              if ( ownsInput && input != null ) { 
                try {
                  input.vQ();
                } catch ( System.IO.IOException ) {
                  H(0, "Error closing file stream.");
                }
              }
            }
            
            compressed.n();

            // With closeStreamAfterProcessing the original source is released through uJ;
            // otherwise Fk(null) detaches it from the MIME part.
            if ( closeStreamAfterProcessing ) {
              mimePart.uJ();
            }
            else { 
              mimePart.Fk(null);
            }
            mimePart.Fw(compressed);
            mimePart.M(part.F());
          }
          message.C().Add(mimePart);
        }
      }    
      
      H(1, "Finished building user message.");
    }
         
    /// <summary>
    /// Builds the receipt for a received message into a new ydu, whose C gets messageId. A signed
    /// message gets NonRepudiationInformation with one MessagePartNRInformation per Reference of
    /// SignedInfo. Otherwise the receipt carries a copy of the UserMessage, and a message with
    /// neither throws 1205. These are the two forms Gt checks when a receipt comes back.
    /// </summary>
    private void BuildReceipt(string messageId, string message, string securityPath)
    {
      ydu = new Bdt();
      ydu.C(messageId);

      eiK writer = new eiK(this, vdz);
      writer.g("");
      writer.j("");
      writer.B(ebPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
      eix parser = new eix(this, vdz);
      parser.Gl(true);
      parser.Gu(message);
      // When no security path was given, the standard /Envelope/Header/Security is tried; with
      // neither, the UserMessage branch is taken.
      if (ewa.lP(securityPath)) {
        if (parser.Gx("/Envelope/Header/Security")) {
          securityPath = "/Envelope/Header/Security";
        }
      }
      string referencePath = securityPath + "/Signature/SignedInfo/Reference";
      if ( !ewa.lP(securityPath) && parser.Gx(referencePath) ) 
      { 
        eig reference = parser.Gc(referencePath);
        writer.B("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
        eig signedInfo = reference.fv();
        // count is 1-based and counts only Reference children, matching the XPath index for the
        // canonical copy: the third Reference is referencePath[3] even if other elements sit
        // between.
        int count = 0;
        for ( int i = 0; i < signedInfo.fO(); i++ ) 
        { 
          reference = signedInfo.w(i);
          if ( reference.X("Reference") ) { 
            count++;
            writer.B("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
            if ( this.aN() ) {
              writer.o(BxP.k(message, referencePath + "[" + count + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
            }
            else {
              writer.o(parser.Y(reference.X(), reference.w()));
            }
            writer.n();
          }
        }
        writer.n(); 
      }
      else { 
        eig userMessage = parser.Gc("/Envelope/Header/Messaging/UserMessage");
        if ( userMessage == null ) { 
          H(0, "Unknown orginal message.");
          throw new ewr(1205, "Unknown original message.");
        }
        
        if ( this.aN() ) {
          writer.o(BxP.E(message, userMessage.fI(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
        }
        else {
          writer.o(parser.Y(userMessage.X(), userMessage.w()));
        }
      }
      writer.j();
      ydu.S(ewa.Bg(writer.V()));
    }
    
    /// <summary>
    /// Manages the duplicate-detection marker file under the log directory. Returns 1 if the file
    /// for the id already exists, 0 after creating it when create is true, and 2 otherwise: when
    /// the file is absent and create is false, when II declines the kind, or on any error, which is
    /// logged at debug level. Sa tests for 1 and xg for non-zero.
    /// </summary>
    private int CheckMessageIdFile(bool create, string kind, string message)
    {    
      try { 
        string dir = this.Sd();
        dir = dir.Trim();
        // The directory is trimmed and loses one trailing slash or backslash before Bhq.hQ() and
        // the id segment from II are appended.
        if (dir.EndsWith("\\", System.StringComparison.Ordinal) || dir.EndsWith("/", System.StringComparison.Ordinal)) dir = ewa.Bl(dir, 0, dir.Length - 1);
        BSL path = new BSL();
        path.fx(dir + Bhq.hQ());
        
        if (II(path, kind)) {
          Bhq file = new Bhq(path.n());
          if (file.pp()) {
            return 1;
          }
          else {
            if (create && file.hK()) {
              BSi stream = null;
              try {
                if (!ewa.lP(message)) {
                  stream = new BSC(file);
                  stream.vK(ewa.Bh(file.pJ()));
                  stream.Uv();
                  stream.vQ();
                  stream = null;
                }
              }
              catch (Exception) { 
                if (stream != null) stream.vQ();
                file.ph();
                return 2;
              }
              return 0;
            }
          }
        }
      } catch (Exception ex) {
        H(2, ewr.n(ex));
      }
      return 2;
    }
    
    /// <summary>
    /// Content ids and message ids share one format: a BxP.g() value, "@", then the IdRight
    /// setting.
    /// </summary>
    private string NewContentId()
    {
      return BxP.g() + "@" + SO();
    }
    
    private string NewMessageId()
    {
      return BxP.g() + "@" + SO();
    }
    
    private string NewTimestamp()
    {
      return BxP.L();
    }
    
    /// <summary>
    /// Stores a new id in ydi and moves log files when the lower-cased log name or directory
    /// contains %messageid% and ydl is false. Passing the current id, or having no yec, does
    /// nothing. Example: a log directory "Logs/%MessageId%" lower-cases to contain the placeholder,
    /// so a new id triggers RelocateLogFiles.
    /// </summary>
    private void SetMessageId(string messageId)
    {
      if ( messageId.Equals(ydi) || xa() == null ) { 
        return;
      }
      ydi = messageId;
      string logName = yec.k();
      logName = logName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      string logDir = ap();
      logDir = logDir.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      
      if ( !logName.Contains("%messageid%") && !logDir.Contains("%messageid%") ) {
        return;
      }
      
      if ( ydl ) {
        return;
      }
      
      RelocateLogFiles();
      return;
    }
  
    /// <summary>
    /// Recomputes the log location through yec, w() then L(). If the name from SU() changed, each
    /// file in the old directory moves to Sd() under the new base name, keeping the extension taken
    /// from its first '.'. A file already at its target is skipped, and an existing target is
    /// deleted first. The old directory is removed when the directory changed.
    /// </summary>
    private void RelocateLogFiles()
    {
      string oldDir = Sd();
      string oldName = SU();
      yec.w();
      yec.L();
	  	
      if ( !oldName.Equals(SU()) )
      {
        Bhq newBase = new Bhq(SU());
        string newName = newBase.pJ();
        Bhq dir = new Bhq(oldDir);
        Bhq[] files = dir.hv();
        
        for ( int i = 0; i < files.Length; i++ )
        {
          string fileName = files[i].pJ();
          string extension = ewa.UM(fileName, fileName.IndexOf('.'));
          Bhq target = new Bhq(Sd(), newName + extension);
          if ( target.pJ().Equals(fileName) ) {
            continue;
          }
          if ( target.pp() ) {
            target.ph();
          }
          ewz.i(files[i], target);
        }
        
        if ( !Sd().Equals(oldDir) ) {
          dir.ph();
        }
      }
    }
    
    /// <summary>
    /// The same relocation, triggered by a %as4from% placeholder in the log name or directory.
    /// </summary>
    private void UpdateLogPathForFrom()
    {
      string logName = yec.k();
      logName = logName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      string logDir = ap();
      logDir = logDir.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if ( !logName.Contains("%as4from%") && !logDir.Contains("%as4from%") )
      {
          return;
      }
      RelocateLogFiles();
      return;
    }
    
    /// <summary>
    /// Parses one SignalMessage. MessageInfo should come before Error children, because each Error
    /// copies the refTo read so far and then overrides it with its own refToMessageInError when
    /// present. messageType gains 8, 1 or 4 for Error, PullRequest or Receipt, so a signal holding
    /// an Error and a Receipt yields 12.
    /// </summary>
    private void ParseSignalMessage(eix parser, eig signal, int signalIndex)
    {
      if (signal == null) return;
      H(2, "Found SignalMessage element.");
      string messageId = "";
      string timestamp = "";
      string refTo = "";
      bool hasError = false;
      bool hasPullRequest = false;
      
      int receiptCount = 0;
      Bdt receipt = null;
      for ( int i = 0; i < signal.fO(); i++ ) 
      { 
        eig child = signal.w(i);
        if ( child.X("MessageInfo") ) 
        { 
          H(2, "Found MessageInfo element.");
          messageId = H(child, "MessageId", true);
          timestamp = H(child, "Timestamp", true);
          refTo = H(child, "RefToMessageId", false);
          H(2, "\tMessageId: " + messageId + ", Timestamp: " +  timestamp);
          if ( !ewa.lP(refTo) ) 
          { 
            H(2, "\tRefToMessageId: " + refTo); 
          }
        }
        else if ( child.X("Error") ) 
        { 
          messageType |= 8;
          hasError = true;
          H(2, "Found Error element.");
          Bdw error = ParseError(child);
          error.C(refTo);
          string refInError = this.M(child, "refToMessageInError", false);
          if ( !ewa.lP(refInError) ) {
            error.C(refInError);
          }
          ydt.Add(error);
          error.a(false);
          H(2, "\t@errorCode: " + error.C() +", @severity: " + fD(error.j()) + ", Description: " + error.Y());
        }
        else if ( child.X("PullRequest") ) 
        { 
          messageType |= 1;
          hasPullRequest = true;
          ParsePullRequest(parser , child);
        }
        else if ( child.X("Receipt") ) 
        { 
          receiptCount++;
          messageType |= 4;
          receipt = WO(parser, child, signalIndex, receiptCount);
        }
        else 
        { 
          H(2, "Unknown element " + child.S()); 
        }
      }
      
      // The signal's id and timestamp are filed by priority: Error, then PullRequest, then
      // Receipt. Only a receipt gets refTo, set after the loop, so element order does not matter
      // for it.
      if ( hasError ) {
        this.YJ = messageId; 
        YO = timestamp;
      }
      else if ( hasPullRequest ) {
        ydm = messageId; 
        ydn = timestamp;
      }
      else if ( receipt != null ) {
        this.YY = messageId;
        Ym = timestamp;
        receipt.C(refTo);
      }
    }
    
    /// <summary>
    /// Clears user-message fields only; signal ids and the error list stay.
    /// </summary>
    private void ResetUserMessageInfo()
    {
      ydi = "";
      ydj = "";
      this.h = "";
      ydk = "";
      ydq.o();
      ydr.o();
      this.YK = "";
      this.YS = "";
      YW = "";
      YG = "";
      YX = "";
      this.Yu = "";
      YD = "";
      d.Clear();
      yds.Clear();
    }
    
    /// <summary>
    /// Saves text under AsyncReceiptInfoDir, creating the directory when hl() is false. A name that
    /// resolves outside the directory throws 1215, as do write failures.
    /// </summary>
    private void SaveAsyncReceiptInfo(string fileName, string data)
    {
      if (ewa.lP(asyncReceiptInfoDir)) { 
        return;
      }
      Bhq dir = new Bhq(asyncReceiptInfoDir);
      if (!dir.hl()) {
        dir.hT();
      }
      if (!IsInAsyncReceiptInfoDir(fileName)) {
        H(0, "Error saving data to AsyncReceiptInfoDir (Invalid file name).");
        throw new ewr(1215, "Error saving data to AsyncReceiptInfoDir (Invalid file name).");
      }
      Bhq file = new Bhq(dir.hI(), fileName);
      BSC stream = null;
      try {
        stream = new BSC(file, false);
        stream.vK(ewa.Bh(data));
        stream.Uv();
        stream.vQ();
      } catch ( System.IO.FileNotFoundException ex ) {
        H(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
        throw new ewr(ex, 1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
      } catch ( System.IO.IOException ex ) {
        H(0, "Error saving data to AsyncReceiptInfoDir.");
        throw new ewr(ex, 1215, "Error saving data to AsyncReceiptInfoDir.");
      } finally {
        if ( stream != null ) {
          try {
            stream.vQ();
          } catch ( System.IO.IOException ) {
          }
        }
      }
    }
  
    /// <summary>
    /// Reads a stored file as text. It returns "" when the directory is unset or missing, when the
    /// name resolves outside it, or when hN() is false; read errors throw 1216.
    /// </summary>
    private string ReadAsyncReceiptInfo(string fileName)
    {
      if (ewa.lP(asyncReceiptInfoDir)) { 
        return "";
      }
      Bhq dir = new Bhq(asyncReceiptInfoDir);
      if (!dir.hl()) {
        return "";
      }
      if (!IsInAsyncReceiptInfoDir(fileName)) {
        return "";
      }
      Bhq file = new Bhq(dir.hI(), fileName);
      
      if (!file.hN()) {
        return "";
      }
      BSS stream = null;
      try {
        stream = new BSS(file);
        byte[] buffer = new byte[4096];
        edM data = new edM();
        while (stream.vA() > 0) {
          int read = stream.TJ(buffer);
          if (!(read > 0)) {
            break;
          }
          data.i(buffer, read);
        }
        return data.j();
      } catch ( System.IO.FileNotFoundException ex ) {
        H(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
        throw new ewr(ex, 1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
      } catch ( System.IO.IOException ex ) {
        H(0, "Error reading data from AsyncReceiptInfoDir.");
        throw new ewr(ex, 1216, "Error reading data from AsyncReceiptInfoDir.");
      } finally {
        if ( stream != null ) {
          try {
            stream.vQ();
          } catch ( System.IO.IOException ) {
          }
        }
      }
    }
    
    private string ReadOriginalMessage(string messageId)
    {
      return ReadAsyncReceiptInfo(messageId + ".msg");  
    }
  
    /// <summary>
    /// Deletes quietly: each failed precondition just returns.
    /// </summary>
    private void DeleteOriginalMessage(string messageId)
    {
      string fileName = messageId + ".msg";
      if (ewa.lP(asyncReceiptInfoDir)) {
        return;
      }
      if (!IsInAsyncReceiptInfoDir(fileName)) {
        return;
      }
      Bhq dir = new Bhq(asyncReceiptInfoDir);
      if (!dir.hl()) { 
        return; 
      }
      Bhq file = new Bhq(dir.hI(), fileName);
      if (!file.hN()) { 
        return; 
      }
      file.ph();
    }
    
    /// <summary>
    /// Both paths are made absolute and the base gets a trailing separator, so "/data/rx2/x" does
    /// not pass for base "/data/rx". Example: base "/data/rx" and name "../x.msg" resolve to
    /// "/data/x.msg", outside "/data/rx/", so the result is false. A rooted name replaces the base
    /// in Path.Combine and is judged the same way. Exceptions from invalid paths give false, and
    /// the comparison ignores case.
    /// </summary>
    private bool IsInAsyncReceiptInfoDir(string fileName)
    {
      try {
        string basePath = System.IO.Path.GetFullPath(asyncReceiptInfoDir);
        if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), System.StringComparison.Ordinal)) {
          basePath += System.IO.Path.DirectorySeparatorChar;
        }
        string filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, fileName));
        return filePath.StartsWith(basePath, System.StringComparison.OrdinalIgnoreCase);
      } catch (Exception) {
        return false;
      }
    }
    
    /// <summary>
    /// Removes errors whose US() is false, walking backwards so RemoveAt does not shift entries not
    /// yet visited.
    /// </summary>
    protected internal void Sr()
    {
      for ( int i = ydt.Count - 1; i >= 0; i-- ) {
        if ( !((Bdw) ydt[i]).US() ) {
          ydt.RemoveAt(i);
        }
      }
    }
    
    /// <summary>
    /// Saves an outgoing message as its UserMessage MessageId + ".msg" in AsyncReceiptInfoDir so Gt
    /// can verify the receipt later. Without a directory or a UserMessage, nothing is stored.
    /// </summary>
    protected internal void ff(string message)
    {
      if ( !ewa.lP(ak()) ) {
        eix parser = new eix(null, new Object());
        parser.Gl(true);
        parser.Gu(message);
        string path = "/Envelope/Header/Messaging/UserMessage";
        if ( parser.Gx(path) ) {
          eig userMessage = parser.Gc(path);
          string messageId = BxP.t(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
          SaveAsyncReceiptInfo(messageId + ".msg", message);
        }
        
      }
    }
  
    /// <summary>
    /// Level 0 is ERROR, 1 INFO and 2 DEBUG (see fa). Messages above logLevel are dropped, so the
    /// default of 1 hides debug output. The rest goes to the .log file through yec when
    /// yep.vj("log") is true, and then to Iy prefixed with the component name.
    /// </summary>
    protected internal void H(int level, string message)
    {
      if (level > OJ()) { 
        return; 
      }
      if ( xa() != null && yep.vj("log") ) {
        yec.n(".log", "[" + fa(level) + "]" + message + "\r\n"); 
      }
      Iy(fa(level), "[" + this.componentName + "]" + message);
    }
    
    protected internal string H(eig node, string name, bool required)
    {
      eig child = D(node, name, required);
      return child != null ? child.fr() : "";
    }
    
    /// <summary>
    /// Returns the named child or null; with required set, a missing child throws 1201.
    /// </summary>
    protected internal eig D(eig node, string name, bool required)
    {
      eig child = node.F(name);
      if ( child == null & required ) {
        throw (new ewr(1201, "The " +  name + " element is REQUIRED."));
      }
      return child;
    }
    
    /// <summary>
    /// Searches node.U in order for the first eiB whose w(name) is true. A missing required
    /// attribute throws 1201; a missing optional one gives "".
    /// </summary>
    protected internal string M(eig node, string name, bool required)
    {
      eiB attribute = null;
      for ( int i = 0; i < node.U.Count; i++ ) {
        if ( ((eiB) node.U[i]).w(name) ) {
          attribute = (eiB) node.U[i];
          break;
        }
      }
      if ( attribute == null & required ) {
        throw (new ewr(1201, "The " + name + " attribute is REQUIRED."));
      }
      if ( attribute == null ) return ""; else return attribute.u();
    }
    
    public static string fa(int level)
    {
      switch (level) {
        case 2: 
          return "DEBUG";
        case 1: 
          return "INFO";
        case 0: 
          return "ERROR";
        default: 
          return "";    
      } 
    }
    
    /// <summary>
    /// Maps "warning" to 0 and "failure" to 1 through BLw.P; any other text also gives 0.
    /// </summary>
    public static int fU(string severity)
    {
      if ( BLw.P(severity, "warning") ) {
         return 0;
        }
      else if ( BLw.P(severity, "failure") ) {
         return 1;   
      }
      return 0;
    }
    
    /// <summary>
    /// Inverse of fU for 0 and 1; other numbers give "".
    /// </summary>
    public static string fD(int severity)
    {
      switch (severity) {
        case 0: 
          return "WARNING";
        case 1: 
          return "FAILURE";
      }
      return "";
    } 
  
    /// <summary>
    /// Reads one line byte by byte with vW. It stops at LF, at end of data (a negative value) or at
    /// CR, after which one more byte is consumed, whether or not it is the LF of a CRLF pair. Bytes
    /// are cast straight to char, so multi-byte text is not decoded.
    /// </summary>
    protected internal static string fV(BSi stream)
    {
      System.Text.StringBuilder line = new System.Text.StringBuilder();

      for (int c = stream.vW(); c >= 0; c = stream.vW()) {
        if (c == '\r') {
          stream.vW();
          break;
        }
        if (c == '\n') {
          break;
        }
        line.Append((char) c);
      }

      return line.ToString();
    }

    #pragma warning disable 1591

    public virtual void Iy(string level, string message) { }

    #pragma warning restore 1591

    /// <summary>
    /// Byte data reaches the string hook only while fireLogEvents is set, after conversion by
    /// ewa.Bt.
    /// </summary>
    public void Iy(string level, byte[] data) 
    {
      if ( fireLogEvents ) {
        Iy(level, ewa.Bt(data));
      }
    }

    /// <summary>
    /// These certificate hooks ignore their arguments and push the current decryption or signer
    /// certificate into yep.
    /// </summary>
    public virtual void Wv(string type, string store, string password, string subject)
    {
      yep.fe(this.av()); 
    }

    public virtual void WU(string type, string store, string password, byte[] data)
    {
      yep.fv(Wq());
    }

    public virtual void Wd(string name, string[] values, string info, bool[] flags) { }

    /// <summary>
    /// Sets ebPrefix; ParseMessagingHeader later replaces it with the received prefix.
    /// </summary>
    public void fe(string prefix)
    {
      ebPrefix = prefix;   
    }

    public string SJ()
    {
      return ebPrefix;
    }

    public void fS(string prefix)
    {
      soapPrefix = prefix;   
    }

    public string Sg()
    {
      return soapPrefix;
    }

    public void fy(string value)
    {
      yec.o(value);    
    }

    public string Sd()
    {
      return yec.R();
    }

    public string SU()
    {
      return yec.Y();    
    }

    /// <summary>
    /// Adds the id segment for a marker or log path and reports whether it did. AS4From gives the
    /// first From id with ':' replaced by '_', or a BxP.g() value when there is none. MessageId
    /// uses ydi, generating one if it is unset; receiptMessageId uses YY. Other kinds return false.
    /// </summary>
    public virtual bool II(BSL path, string kind)
    {
      if ( ewa.UT(kind, "AS4From") ) 
      {
        if ( ydq.F() > 0 ) {
          string fromId = ydq.C(0);
          fromId = fromId.Replace(":", "_");
          path.fx(fromId);
        }
        else {
          path.fx(BxP.g());
        }
        return true; 
      }
      string id = null;
      if ( ewa.UT(kind, "MessageId") )
      { 
        if ( ewa.lP(ydi) ) {
          ydi = NewMessageId();
        }
        id = ydi;
      }
      if ( ewa.UT(kind, "receiptMessageId") )
      { 
        id = this.YY;
      }
      if ( !ewa.lP(id) )
      { 
        // Surrounding angle brackets are skipped: for "<a@b>", start is 1 and end is 4, and ewa.Bl
        // gets those bounds. The result goes through BwP.n and is wrapped in braces.
        int start = 0;
        if ( id.Length > 0 && id[0] == '<' )
        { 
          start++;
        }

        int end = id.Length;
        if ( id[end - 1] == '>' )
        { 
          end--;
        }
        id = ewa.Bl(id, start, end);
        path.fx("{" + BwP.n(id) + "}");
        return true;
      }
      return false;
    }

    public string Sq()
    {
      return ediOutputDir;   
    }

    public void fj(string value)
    {
      ediOutputDir = value;   
    }

    public string Sf()
    {
      return ydm; 
    }

    public bool Sy()
    {
      return compressXmlPayloads;
    }

    public void fi(bool value)
    {
      compressXmlPayloads = value;
    }

    public string SO()
    {
      return this.idRight; 
    }

    public override int OJ() 
    {
      return logLevel;   
    }

    /// <summary>
    /// Levels outside 0 to 2 throw 1223 and leave logLevel unchanged; a valid level is forwarded to
    /// yep when it exists.
    /// </summary>
    public override void TG(int level) {
      if ( level < 0 || level > 2 ) {
        throw new ewr(1223, "Only 0, 1 or 2 is valid for log level.");
      }
      logLevel = level;
      if (xS() != null) {
        yep.vS(level);
      }
    }

    public void fn(bool value)
    {
      requireEncryption = value;
    }

    public void fM(bool value) 
    {
      requireSignature = value;
    }
    
    public void fL(string value)
    {
      this.usernameTokenPassword = value;
    }
    
    public string SI()
    {
      return this.usernameTokenPassword;
    }

    public void ft(int value)
    {
      usernameTokenPasswordType = value;
    }
    
    public int Sl()
    {
      return usernameTokenPasswordType;
    }
    
    public void fc(string value)
    {
      this.usernameTokenUser = value;
    }
    
    public string Sc()
    {
      return this.usernameTokenUser;
    }
    
    public bool SE()
    {
      return useNonce;
    }

    public void fh(bool value)
    {
      useNonce = value;     
    }
    
    private string componentName = "";
    private string asyncReceiptInfoDir = "";
    private string ediOutputDir = "";
    private int compressionFormat = 0;
    private bool compressXmlPayloads = true;
    private string encryptionAlgorithm = "AES128GCM";
    private string keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
    private string keyAgreementMethod = "";
    private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
    private string concatKdfDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
    private string rsaHashAlgorithm = "SHA256";
    private string referenceHashAlgorithm = "SHA256";
    private string mgf1HashAlgorithm = "SHA256";
    private string oaepParams = "";
    private bool detectDuplicates = false;
    private bool isDuplicate = false;
    private string idRight = "nsoftware";
    private string soapPrefix = "soapenv";
    private string ebPrefix = "eb3";
    /// <summary>
    /// Receive mode read by xB and xg; see Py.
    /// </summary>
    protected internal int o = 0;
    protected internal int ydh = 0;
    /// <summary>
    /// ydi is the current UserMessage id, set by SetMessageId, Pt or II; ydj is a copy of the
    /// received id, h the received Timestamp and ydk the received RefToMessageId.
    /// </summary>
    protected internal string ydi = "";
    protected internal string ydj = "";
    protected internal string h = "";
    protected internal string ydk = "";
    /// <summary>
    /// True only after Pt; cleared when a UserMessage is parsed or vp runs.
    /// </summary>
    protected internal bool ydl = false;
    /// <summary>
    /// ydm and ydn are the pull request signal id and timestamp; ydo through Yv hold the pull
    /// request fields.
    /// </summary>
    protected internal string ydm = "";
    protected internal string ydn = "";
    protected internal string ydo = "";
    protected internal string ydp = "";
    protected internal string c = "";
    protected internal string N = "";
    protected internal string Z = "";
    protected internal string Yv = "";
    /// <summary>
    /// YY and Ym are the receipt signal id and timestamp; YJ and YO those of the error signal.
    /// </summary>
    protected internal string YY = "";
    protected internal string Ym = "";
    protected internal string YJ = "";
    protected internal string YO = "";
    /// <summary>
    /// The original outgoing SOAP text and its MessageId, used by Gt.
    /// </summary>
    protected internal string Yr = "";
    protected internal string YQ = "";
    /// <summary>
    /// From and To party data, constructed with true and false respectively.
    /// </summary>
    protected internal Bdd ydq = new Bdd(true);
    protected internal Bdd ydr = new Bdd(false);
    protected internal string YK = "";
    protected internal string YS = "";
    protected internal string YW = "";
    protected internal string YG = "";
    protected internal string YX = "";
    protected internal string Yu = "";
    protected internal string YD = "";
    protected internal string YP = "";
    /// <summary>
    /// d holds message properties, yds payload parts and ydt errors as Bdw.
    /// </summary>
    protected internal Bha d = new Bha();
    protected internal Bha yds = new Bha();
    protected internal Bha ydt = new Bha();
    /// <summary>
    /// ydu is the receipt built by BuildReceipt; s is a receipt received in a signal.
    /// </summary>
    protected internal Bdt ydu = new Bdt();
    protected internal Bdt s = new Bdt();
    /// <summary>
    /// When true, the yee stream is closed and released after reading or parsing.
    /// </summary>
    protected internal bool ydv = false;
    private etP signingCert = null;
    /// <summary>
    /// Normalized by PZ and passed to each built BxM through eg.
    /// </summary>
    private string signatureAlgorithm = "SHA256";
    private etP decryptionCert = null;
    private etP signerCert = null;
    private Bha recipientCerts = new Bha();
    private bool userMessageFound = false;
    private bool closeStreamAfterProcessing = true;
    private string logOptions = "all";
    /// <summary>
    /// Shared with yep; see the constructor.
    /// </summary>
    protected internal Bdq yec = null;
    private int logLevel = 1;
    /// <summary>
    /// Request stream set by GP and passed to yep by xB.
    /// </summary>
    protected internal BSi yee = null;
    private byte[] requestBytes = ewY.h;
    protected internal Bha yeg = new Bha();
    /// <summary>
    /// Values of the BufferRequest, UseStatusCodeOnly and WarnOnReceiptFailure settings; Yh below
    /// backs TempPath.
    /// </summary>
    protected internal bool yeh = true;
    protected internal bool yei = false;
    protected internal bool yej = false;
    protected internal string Yh = "";
    private bool requireEncryption = false;
    private bool requireSignature = false;
    private string usernameTokenPassword = "";
    private int usernameTokenPasswordType = 0;
    private string usernameTokenUser = "";
    private bool useNonce = true;
    private string filenameProperty = "";
    private int messageType = 0;
    private bool attachXmlFiles = true;
    private bool allowWarnings = false;
    /// <summary>
    /// Stage: 0 after vp, 1 after xB, 2 once Sa parses, 3 once a receipt is built.
    /// </summary>
    protected internal int yeo = 0;
    /// <summary>
    /// Message object reused for each incoming message; Y builds separate ones for outgoing
    /// messages.
    /// </summary>
    protected internal BxM yep = null;
    /// <summary>
    /// A 1201 error deferred from xB's header parse and retried in Sa.
    /// </summary>
    protected internal ewr A = null;
    private int signingTokenFormat = 0;
    private int encryptionTokenFormat = 0;
    private bool buildInclusiveNamespaces = true;
    private bool transformReceipt = true;
    private bool normalizeIssuerSubject = true;
    private bool forceSigningCert = true;
    private bool quoteFilename = true;
    private Bha wsseHeaderPayloadNodes = new Bha();
    private int contentTransferEncoding = 4;
    /// <summary>
    /// CA certificates from SignerCACert, passed to yep in Sa.
    /// </summary>
    private Bha signerCACerts = new Bha();
    private bool verifySignerCertChain = false;
    private int ttl = 0;
    private bool signTtl = false;
    private bool enableSendingSoap = false;
    private bool fireLogEvents = false;
    private bool enableTokenReferenceTokenType = false;
    private bool useTransformedXmlAttachment = true;
    /// <summary>
    /// DebugSymmetricKey lines replayed into yep.TO by xB; cleared by vp.
    /// </summary>
    private Bha debugSettings = new Bha();
  }
}
