/*
 * Builds and parses RosettaNet business messages in one of two formats, chosen by rnifVersion.
 * Version 0 is a binary object: a MIME multipart framed by length prefixes and followed by an
 * optional signature. Version 1 is a nested MIME multipart whose payload can be encrypted and
 * whose whole message can be signed. Most getters and setters forward to the preamble,
 * delivery-header and service-header objects or to the S/MIME engine, and several setters write
 * one value into more than one header. KV builds from the current state; parsing takes oV then KM,
 * where oV unpacks the MIME envelope into innerMessage and KM extracts the header, content and
 * attachments. Kw and KF reset everything between messages.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
internal sealed class AsyncRnifPackager : Md {
    private JML preamble = null;
    private JJz deliveryHeader = null;
    private JMo serviceHeader = null;
    private AsyncSmimeEngine security = null;
    private Cr httpMessage = null;
    private JMu innerMessage = null;
    private JMu payloadMessage = null;
    /// <summary>
    /// Bytes taken from security.Gf() after signing or after checking a signature; QV turns a null
    /// here into the empty array.
    /// </summary>
    private byte[] securityResult = JY.bil;
    /// <summary>
    /// Starts at 2, but the constructor's Kw call runs q(0), so a new instance actually has
    /// encryption type 0.
    /// </summary>
    private int encryptionType = 2;
    private string serviceContent = "";
    private string attachmentFolder = "";
    private string baseFolder = "";
    /// <summary>
    /// When true, generated Content-IDs are written as "&lt;...&gt;" and attachment IDs are wrapped
    /// in angle brackets while building.
    /// </summary>
    private bool bracketContentIds = false;
    /// <summary>
    /// Changed only through the PrependMessageWithCRLF setting in U, and applied to httpMessage
    /// just before the final serialization in BuildRnif20Message.
    /// </summary>
    private bool prependCrlf = false;
    /// <summary>
    /// 0 selects the binary object format and 1 the MIME format; every version-dependent member
    /// goes through Version(), which throws for any other value.
    /// </summary>
    private int rnifVersion = 1;
    /// <summary>
    /// Holds the version 0 object. BuildRnif10Object writes it, ParseRnif10Object reads it, and
    /// dX/Bc expose it only while the version is 0.
    /// </summary>
    private byte[] rnifObject = JY.bil;
    /// <summary>
    /// When false, a multipart/signed part is accepted only if the outer headers also contain the
    /// literal "multipart/signed".
    /// </summary>
    private bool lenientContentType = true;
    private bool encryptionRequired = false;
    private bool signatureRequired = false;
    /// <summary>
    /// Raw service-header text found during version 1 parsing, whether it sat outside or inside the
    /// encrypted container; both resets clear it.
    /// </summary>
    private string serviceHeaderXml = "";

    /// <summary>
    /// Security defaults to UA(true) and the "sha-256" algorithm string, the same call Bo makes. Kw
    /// then resets all state, and any exception it throws is swallowed so that construction still
    /// completes.
    /// </summary>
    public AsyncRnifPackager(Object obj) : base (obj) { 
      serviceHeader = new JMo(obj); 
      deliveryHeader = new JJz(obj); 
      preamble = new JML(obj); 
      security = new AsyncSmimeEngine(null, obj); 
      security.UA(true); 
      security.UN("sha-256"); 
      httpMessage = new Cr(null, obj); 
      httpMessage.n(true); 
      this.innerMessage = new JMu(obj); 
      this.innerMessage.n(true); 
      try { 
        this.Kw(); 
      } catch (Exception) { 
      } 
    }

    public Joi o() { 
      return serviceHeader.UZ(); 
    }

    public String B() { 
      return serviceContent; 
    }

    public int n() { 
      return encryptionType; 
    }

    public bool t() { 
      return bracketContentIds; 
    }

    public void B(bool value) { 
      bracketContentIds = value; 
    }

    public bool V() { 
      return preamble.X(); 
    }

    /// <summary>
    /// Pushes one flag to all three header objects. V() reads it back only from the preamble.
    /// </summary>
    public void o(bool value) { 
      preamble.j(value); 
      serviceHeader.R(value); 
      deliveryHeader.D(value); 
    }

    /// <summary>
    /// The check runs before every read, so each version branch below throws Jqo 3004 for an
    /// out-of-range stored value.
    /// </summary>
    private int Version() { 
      CheckVersion(); 
      return rnifVersion; 
    }

    /// <summary>
    /// The value is stored first and then validated, so a value outside 0..1 throws before it
    /// reaches the three headers.
    /// </summary>
    public void V(int value) { 
      rnifVersion = value; 
      CheckVersion(); 
      ((JMS)preamble).n(value); 
      serviceHeader.n(value); 
      deliveryHeader.n(value); 
    }

    public bool X() {
      return encryptionRequired; 
    }

    public void j(bool value) { 
      encryptionRequired = value; 
    }

    public bool w() { 
      return signatureRequired; 
    }

    public void F(bool value) { 
      signatureRequired = value; 
    }

    public String F() { 
      return security.GD(); 
    }

    /// <summary>
    /// Returns the first entry of the engine's list, or null when the list is empty; BA keeps that
    /// list at zero or one entry.
    /// </summary>
    public No H() { 
      if (security.Gn().Count == 0) 
        return null; 
      else return (No)security.Gn()[0]; 
    }

    public No Qo() { 
      return security.GM(); 
    }

    public No QB() { 
      return security.GG(); 
    }

    public String Qn() { 
      return security.GT(); 
    }

    public bool Qt() { 
      return security.Gh(); 
    }

    public void P(bool value) { 
      security.Uw(value); 
    }

    public byte[] QV() { 
      return securityResult != null ? securityResult : JY.bil; 
    }

    public String QM() { 
      return preamble.j(); 
    }

    public String QX() { 
      return preamble.w(); 
    }

    public String Qw() { 
      return preamble.V(); 
    }

    public String QF() { 
      return deliveryHeader.j(); 
    }

    public String QH() { 
      if (this.Version() == 1) 
        return deliveryHeader.S(); 
      else if (this.Version() == 0) 
        return preamble.C(); 
      
      else return ""; 
    }

    public String eG() { 
      if (this.Version() == 1) 
        return deliveryHeader.g(); 
      else if (this.Version() == 0) 
        return serviceHeader.bY(); 
      
      else return ""; 
    }

    public String eQ() { 
      return serviceHeader.bw(); 
    }

    public String ee() { 
      return serviceHeader.bM(); 
    }

    public String ed() { 
      return serviceHeader.bL(); 
    }

    public String eK() { 
      return serviceHeader.bj(); 
    }

    public String el() { 
      return serviceHeader.bF(); 
    }

    public String eo() { 
      return serviceHeader.OI(); 
    }

    public String er() { 
      return deliveryHeader.M(); 
    }

    public String eB() { 
      if (this.Version() == 1) 
        return deliveryHeader.t(); 
      else if (this.Version() == 0) 
        return serviceHeader.bS(); 
      
      else return ""; 
    }

    public String en() { 
      return serviceHeader.bC(); 
    }

    public String eU() { 
      return deliveryHeader.V(); 
    }

    public String et() { 
      if (this.Version() == 1) 
        return deliveryHeader.C(); 
      else if (this.Version() == 0) 
        return serviceHeader.w(); 
      
      else return ""; 
    }

    public bool eV() { 
      return deliveryHeader.L(); 
    }

    public String eM() {
      return ((JMS)serviceHeader).j(); 
    }

    public bool ey() {
      return serviceHeader.UN(); 
    }

    public String ep() {
      return serviceHeader.Uw(); 
    }

    public String eX() {
      return serviceHeader.UA(); 
    }

    public String eI() {
      return serviceHeader.Ue(); 
    }

    public String eJ() {
      return serviceHeader.M(); 
    }

    public bool ew() {
      return serviceHeader.UK(); 
    }

    public String eA() {
      return serviceHeader.Ur(); 
    }

    public String eF() {
      return serviceHeader.Ud(); 
    }

    public String eH() {
      return serviceHeader.j(); 
    }

    public String eZ() {
      return serviceHeader.F(); 
    }

    public bool dG() {
      return serviceHeader.UI(); 
    }

    public String dQ() {
      return serviceHeader.UU(); 
    }

    public String de() {
      return serviceHeader.Ub(); 
    }

    public String dd() {
      return serviceHeader.UO(); 
    }

    public String dK() {
      return serviceHeader.US(); 
    }

    public String dl() {
      return serviceHeader.UC(); 
    }

    public String ds() {
      return serviceHeader.UY(); 
    }

    public int @do() {
      if (this.Version() == 1) 
        return serviceHeader.Uh(); 
      else if (this.Version() == 0) 
        return preamble.o(); 
      
      else return -1; 
    }

    public String dr() {
      return serviceHeader.UM(); 
    }

    public String dB() {
      return serviceHeader.UT(); 
    }

    public String dc() {
      return serviceHeader.UL(); 
    }

    public String dn() {
      return serviceHeader.UQ(); 
    }

    public String dU() {
      return serviceHeader.Uj(); 
    }

    public Joi dt() {
      return serviceHeader.Uv(); 
    }

    public bool dV() {
      return serviceHeader.Ux(); 
    }

    public String dM() {
      return serviceHeader.UF(); 
    }

    public String dy() {
      return serviceHeader.Up(); 
    }

    public String dp() {
      return serviceHeader.UG(); 
    }

    public void t(String value) { 
      serviceContent = (value); 
    }

    public void q(int value) { 
      // Only 0, 1 and 2 are accepted. For example, 3 fails the !(value < 3) test and -1 fails
      // value < 0, and both throw Jqo 3004.
      if (value < 0 || !(value < 3)) 
        throw new Jqo(3004, "Invalid encryption type value."); 
      encryptionType = value; 
    }

    public void g(String value) { 
      security.Ub(value); 
    }

    public void BA(No value) { 
      security.Gn().Clear(); 
      if (value != null) { 
        security.Gn().Add(value); 
      } 
    }

    /// <summary>
    /// A null certificate skips the private-key check, which lets Kw and KF clear it. A non-null
    /// certificate whose Yb() is false throws Jqo 10223.
    /// </summary>
    public void BB(No value) { 
      if (value != null && !value.Yb()) {
        throw new Jqo(10223, "Certificate must have a private key.");        
      } 
      security.M(value); 
    }

    public void Bl(No value) { 
      security.F(value); 
    }

    public void Bo(String value) { 
      security.UN(value); 
    }

    /// <summary>
    /// The value reaches preamble.j only when JqY.bL returns false for it; BF and BU guard their
    /// headers the same way.
    /// </summary>
    public void BV(String value) { 
      if (!JqY.bL(value)) preamble.j(value, true); 
    }

    public void Bj(String value) { 
      preamble.w(value); 
    }

    public void BN(String value) { 
      preamble.L(value); 
    }

    public void BF(String value) { 
      if (!JqY.bL(value)) deliveryHeader.j(value, true); 
    }

    /// <summary>
    /// Version 0 returns the stored binary object; version 1 returns the serialized HTTP message
    /// body.
    /// </summary>
    public byte[] dX() { 
      if (this.Version() == 0) 
        return rnifObject; 
      else { 
        return httpMessage.nO(); 
      } 
    }

    /// <summary>
    /// For version 0 the array reference is kept as given, and KM then parses it as a binary
    /// object.
    /// </summary>
    public void Bc(byte[] value) { 
      if (this.Version() == 0) 
        rnifObject = value; 
      else { 
        httpMessage.nA((value)); 
      } 
    }

    public async Task dI() {
      await security.wn(); 
    }

    public async Task dJ() {
      await security.n(); 
    }

    /// <summary>
    /// HTTP headers exist only in the version 1 format, so version 0 gets an empty string and Bm
    /// ignores its value.
    /// </summary>
    public String dw() { 
      if (this.Version() == 1) 
        return httpMessage.nJ(); 
      else return ""; 
    }

    public void Bm(String value) { 
      if (this.Version() == 1) { 
        httpMessage.np(value); 
      } 
    }

    /// <summary>
    /// Writes the same value into both the delivery header and the preamble, so either format picks
    /// it up; BP, Be, Bq and oA pair the delivery header with the service header in the same way.
    /// </summary>
    public void Bd(String value) { 
      deliveryHeader.o(value); 
      preamble.k(value); 
    }

    public void BP(String value) { 
      deliveryHeader.w(value); 
      serviceHeader.Hv(value); 
    }

    public void BK(String value) { 
      serviceHeader.Ha(value); 
    }

    public void Bt(String value) { 
      serviceHeader.Hg(value); 
    }

    public void BI(String value) { 
      serviceHeader.HW(value); 
    }

    public void Bs(String value) { 
      deliveryHeader.E(value); 
    }

    public void Be(String value) { 
      deliveryHeader.a(value); 
      serviceHeader.Hj(value); 
    }

    public void BW(String value) { 
      serviceHeader.Hs(value); 
    }

    public void Br(String value) { 
      deliveryHeader.n(value); 
    }

    public void Bq(String value) { 
      deliveryHeader.F(value); 
      serviceHeader.M(value); 
    }

    public void Bg(bool value) { 
      deliveryHeader.H(value); 
    }

    public void BU(String value) { 
      if (!JqY.bL(value)) serviceHeader.j(value, true); 
    }

    public void By(bool value) { 
      serviceHeader.E(value); 
    }

    public void Bh(String value) { 
      serviceHeader.z(value); 
    }

    public void Bx(String value) { 
      serviceHeader.HY(value); 
    }

    public void BZ(String value) { 
      serviceHeader.HH(value); 
    }

    public void lA(String value) { 
      serviceHeader.D(value); 
    }

    public void lB(bool value) { 
      serviceHeader.HM(value); 
    }

    public void ll(String value) { 
      serviceHeader.HO(value); 
    }

    public void lo(String value) { 
      serviceHeader.HK(value); 
    }

    public void lV(String value) { 
      serviceHeader.t(value); 
    }

    public void lj(String value) { 
      serviceHeader.B(value); 
    }

    public void lN(bool value) { 
      serviceHeader.X(value); 
    }

    public void lF(String value) { 
      serviceHeader.L(value); 
    }

    public void lc(String value) { 
      serviceHeader.n(value); 
    }

    public void lm(String value) { 
      serviceHeader.u(value); 
    }

    public void ld(String value) { 
      serviceHeader.j(value); 
    }

    public void lP(String value) { 
      serviceHeader.a(value); 
    }

    public void lK(String value) { 
      serviceHeader.g(value); 
    }

    public void lt(int value) { 
      serviceHeader.HD(value); 
      preamble.n(value); 
    }

    public void lI(String value) { 
      serviceHeader.Hp(value); 
    }

    public void ls(String value) { 
      serviceHeader.HF(value); 
    }

    public void le(String value) { 
      serviceHeader.HQ(value); 
    }

    public void lW(String value) { 
      serviceHeader.Hc(value); 
    }

    public void lr(String value) { 
      serviceHeader.Ht(value); 
    }

    public void lq(bool value) { 
      serviceHeader.HB(value); 
    }

    public void lg(String value) { 
      serviceHeader.HL(value); 
    }

    public void lU(String value) { 
      serviceHeader.Hn(value); 
    }

    public void ly(String value) { 
      serviceHeader.Hu(value); 
    }

    public void lh(String value) { 
      serviceHeader.HR(value); 
    }

    public void lx(String value) { 
      serviceHeader.HE(value); 
    }

    public void lZ(String value) { 
      serviceHeader.HI(value); 
    }

    public String dA() { 
      return serviceHeader.L(); 
    }

    public void oA(String value) { 
      deliveryHeader.S(value); 
      serviceHeader.F(value); 
    }

    public bool dF() { 
      return lenientContentType; 
    }

    public void oB(bool value) { 
      lenientContentType = value; 
    }

    public String dH() { 
      return serviceHeaderXml; 
    }

    /// <summary>
    /// The suffix is Jod.S() modulo 100000, formatted by JqY.UG. For example, 1234567 gives 34567,
    /// so "preamble" with brackets off becomes the name, the fixed literal tag, "34567" and ".cid".
    /// </summary>
    private String NewContentId(String name) { 
      String suffix = JqY.UG((int)(Jod.S() % 100000L)); 
      if (bracketContentIds) { 
        return "<" + name + ".IPWorksRNIF." + suffix + ".cid>"; 
      } 
      else { 
        return name + ".IPWorksRNIF." + suffix + ".cid"; 
      } 
    }

    /// <summary>
    /// Allowed range is 0..1. For example, 2 fails !(2 &lt; 2) and throws Jqo 3004.
    /// </summary>
    private void CheckVersion() { 
      if (rnifVersion < 0 || !(rnifVersion < 2)) { 
        throw new Jqo(3004, "Invalid RNIF version value."); 
      } 
    }

    /// <summary>
    /// Builds the version 1 message in three layers: an outer multipart holding the preamble,
    /// delivery header, service header, content and attachments; an optional encrypted payload
    /// container inside it; and the HTTP body that wraps the outer multipart, signed or unsigned.
    /// </summary>
    private async Task BuildRnif20Message() {
      Cr msg = new Cr(null, biz); 
      String headerId = NewContentId("service-headers"); 
      String contentId = NewContentId("service-content"); 
      Joi attachments = serviceHeader.UZ(); 
      // Attachments without an ID get "service-attachment-<index>". The ID is written back onto
      // the attachment, so it stays there for later builds and for the Content-ID set below.
      for (int i = 0; i < attachments.Count; i++) { 
        JMh attachment = (JMh)attachments[i]; 
        String attachmentId = attachment.n(); 
        if (JqY.bL(attachmentId)) { 
          attachmentId = NewContentId("service-attachment-" + i); 
          attachment.j(attachmentId); 
        } 
      } 
      ue preamblePart = new ue("Content-Type: application/XML\r\n"
          + "Content-Location: RN-Preamble\r\n"
          + "Content-Description: RosettaNet-Preamble-Header\r\n"
          + "Content-ID: " + NewContentId("preamble") + "", 3, ((JMS)preamble).w()); 

      ue deliveryPart = new ue("Content-Type: application/XML\r\n"
          + "Content-Location: RN-Delivery-Header\r\n"
          + "Content-Description: RosettaNet-Delivery-Header\r\n"
          + "Content-ID: " + NewContentId("delivery-header") + "", 3, deliveryHeader.w()); 
      
      ue serviceHeaderPart = new ue("Content-Type: application/XML\r\n"
          + "Content-Location: RN-Service-Header\r\n"
          + "Content-Description: RosettaNet-Service-Header\r\n"
          + "Content-ID: " + headerId + "", 3, ((JMS)serviceHeader).w()); 
      
      ue serviceContentPart = new ue("Content-Type: application/XML; charset=utf-8\r\n"
          + "Content-Location: RN-Service-Content\r\n"
          + "Content-Description: RosettaNet-Service-Content\r\n"
          + "Content-ID: " + contentId + "", 3, JqY.Up(this.serviceContent)); 

      // The preamble and delivery header are always parts 0 and 1 of the outer message.
      // ParseMimeEnvelope reads them from those indices, and ParseRnif20Payload starts at index 2.
      msg.nV().Add(preamblePart); 
      msg.nV().Add(deliveryPart); 
      String start = ""; 
      String description = ""; 
      Cr payload = msg; 
      // When encryption is on, the content and attachments (and for type 2 the service header) go
      // into a separate container that is encrypted as one part; when it is off they are added straight to the
      // outer message after the preamble and delivery header.
      if (this.encryptionType != 0) { 
        payload = new Cr(null, biz); 
      } 
      // Encryption type 2 makes the service header the start part of the encrypted container;
      // otherwise the content is named as start and the service header part stays in the outer
      // message.
      if (this.encryptionType == 2) { 
        start = headerId; 
        description = "Content-Description: This is the payload container.\r\n"; 
        payload.nV().Add(serviceHeaderPart); 
      } 
 else { 
        start = contentId; 
        description = "Content-Description: This is the payload.\r\n"; 
        msg.nV().Add(serviceHeaderPart); 
      } 
      // Content and then attachments follow the service header in whichever container was chosen,
      // so their order matches what ParseRnif20Payload reads after the header.
      payload.nV().Add(serviceContentPart); 
      for (int j = 0; j < attachments.Count; j++) { 
        JMh attachment = (JMh)attachments[j]; 
        // When bracketing is on, an ID that does not already start with "<" is wrapped before
        // being set through o. Otherwise the ID is set unchanged, so an ID is never bracketed
        // twice.
        if (bracketContentIds && !attachment.n().StartsWith("<", StringComparison.Ordinal)) { 
          attachment.o("<" + attachment.n() + ">"); 
        } 
 else { 
          attachment.o((attachment.n())); 
        } 
        // An attachment whose a() is empty but whose KJ() is not gets KJ's value passed to S with
        // true before the attachment is added.
        if (attachment.a().Length == 0 && attachment.KJ().Length > 0) { 
          attachment.S(attachment.KJ(), true); 
        } 
        payload.nV().Add(attachment); 
      } 

      String payloadHeaders = ""; 
      JaB input = null; 
      Jae output = null; 
      ue encryptedPart = null; 

      // The container is serialized with its own boundary, and its multipart headers name the
      // start part chosen above. The engine gets those headers, the body as input and a fresh
      // output. The engine's Gi() headers plus the description then become the header of the
      // single encrypted part added to the outer message.
      if (this.encryptionType != 0) { 
        payload.ne("boundary-IPWRNIF-Payload"); 
        await payload.nn(); 
        payloadHeaders = ("Mime-Version: 1.0\r\n"
            + "Content-Type: multipart/related;\r\n"
            + "\ttype=\"application/XML\";\r\n"
            + "\tboundary=\"boundary-IPWRNIF-Payload\";\r\n"
            + "\tstart=\"" + start + "\"")
            ; 

        input = new JaB(payload.nO()); 
        output = new Jae(); 
        security.UO(payloadHeaders); 
        await security.C(input); 
        await security.Y(output); 
        await security.E(false, false, true, 0); 
        encryptedPart = new ue(security.Gi() + description, 3, output.i()); 
        msg.nV().Add(encryptedPart); 
        payloadHeaders = null; 
        input = null; 
        output = null; 
        encryptedPart = null; 
      } 
      // The outer message gets its boundary and is serialized before the HTTP layer reads its
      // bytes through msg.nO().
      msg.ne("boundary-IPWRNIF-Msg"); 
      await msg.nn(); 
      await httpMessage.nA(); 
      httpMessage.ne("boundary-IPWRNIF-HTTP-Body"); 
      httpMessage.nn("multipart/related"); 
      // Signing runs only when Qo() returns a certificate. In both branches httpMessage ends with
      // exactly one part, which ParseMimeEnvelope requires when it rejects more than one.
      if (Qo() != null) {
        security.UI(true); 
        JaB signInput = new JaB(msg.nO()); 
        Jae signOutput = new Jae(); 
        security.UO("Mime-Version: 1.0\r\n"
            + "Content-Type: multipart/related;\r\n"
            + "\ttype=\"application/xml\";\r\n"
            + "\tboundary=\"boundary-IPWRNIF-Msg\"\r\n"
        ); 
        await security.C(signInput); 
        await security.Y(signOutput); 
        await security.E(false, true, false, 0); 
        // The engine's result is kept here after signing, so QV reports it after a build.
        securityResult = security.Gf(); 
        httpMessage.nV().Add(new ue(security.Gi() + "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, signOutput.i())); 
        httpMessage.np("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
        signInput = null; 
        signOutput = null; 
      }
      else { 
        httpMessage.nV().Add(new ue(
            "Mime-Version: 1.0\r\n"
            + "Content-Type: multipart/related;\r\n"
            + "\ttype=\"application/xml\";\r\n"
            + "\tboundary=\"boundary-IPWRNIF-Msg\"\r\n"
            + "Content-Description: This is the RosettaNet Business Message.\r\n",
          3, msg.nO())); 

        httpMessage.np("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
      } 
      httpMessage.nI(prependCrlf); 
      await httpMessage.nn(); 
    }

    /// <summary>
    /// The media type of a Content-Type value, without its parameters ("multipart/signed; ..."
    /// gives "multipart/signed"): the part types below are compared whole, as the sync twin SyncRnifPackager
    /// compares exv.F().
    /// </summary>
    private static String MediaType(String contentType) {
      int semicolon = contentType.IndexOf(';');
      return (semicolon < 0 ? contentType : contentType.Substring(0, semicolon)).Trim();
    }

    /// <summary>
    /// With parseHeaders false, the content-type checks are skipped and the preamble and delivery
    /// header are not read; only the envelope is unwrapped into innerMessage.
    /// </summary>
    private async Task ParseMimeEnvelope(
        bool parseHeaders
    ) {
      await httpMessage.Y();  
      String contentType = httpMessage.ng(); 
      if (parseHeaders && !JqY.KQ(contentType, "multipart/related")) {
        throw new Jqo(3005, "Unable to parse response: Invalid MIME content type header.");        
      }

      String headers = httpMessage.nf(); 
      // The HTTP body must carry a single part, either the signed wrapper or the plain business
      // message.
      if (httpMessage.nV().Count > 1) { 
        throw new Jqo(3005, "Too many parts in MIME entity."); 
      } 
      String partType = MediaType(httpMessage.nO(0).B()); 

      // For a signed body, the part's headers and body go to the security engine. httpMessage is
      // then reloaded with that part's own headers and body and reparsed, so part 0 afterwards is
      // the inner business message. The later content-type test in ParseRnif20Payload still sees
      // multipart/signed.
      if (JqY.KQ(partType, "multipart/signed")) 
      {
        if (!this.lenientContentType && headers.IndexOf("multipart/signed", StringComparison.Ordinal) < 0) { 
          throw new Jqo(3005, "Unable to parse response: Invalid MIME content type header."); 
        } 
        security.US(httpMessage.nO(0).a()); 
        JaB input = new JaB(httpMessage.nO(0).E()); 
        Jae output = new Jae(); 

        await security.C(input); 
        await security.Y(output); 

        httpMessage.np(httpMessage.nO(0).a()); 
        httpMessage.nA((httpMessage.nO(0).E())); 
        await httpMessage.Y(); 
        input = null; 
        output = null; 
      }

      // innerMessage always gets part 0 of httpMessage, whether or not the signed layer was
      // unwrapped.
      this.innerMessage.np(httpMessage.nO(0).a()); 
      this.innerMessage.nA((httpMessage.nO(0).E())); 
      await this.innerMessage.Y(); 

      contentType = this.innerMessage.ng(); 
      if (parseHeaders) { 
        if (!JqY.KQ(contentType, "multipart/related")) {
          throw new Jqo(3005, "Unable to parse response: Invalid MIME content type header.");        
        }
        // Indices 0 and 1 match the order BuildRnif20Message adds the preamble and delivery
        // header.
        preamble.j(JqY.Uv(this.innerMessage.nO(0).E()), false); 
        deliveryHeader.j(JqY.Uv(this.innerMessage.nO(1).E()), false); 
      } 
    }

    /// <summary>
    /// Builds the version 0 object as a 4-byte marker 65792, a 4-byte length of headers plus body,
    /// the headers, the body, a 4-byte signature length and the signature bytes. For example, 120
    /// header characters and an 880-byte body give a length field of 1000.
    /// </summary>
    private async Task BuildRnif10Object() {
      Jqz rnObject; 

      rnObject = new Jqz(); 
      Cr msg = new Cr(null, biz); 
      ue preamblePart = new ue(
          "Content-Type: Application/XML; RNSubType=\"preamble-header\"\r\n" +
          "Content-Description: Preamble of business message", 3, ((JMS)preamble).w()); 

      ue serviceHeaderPart = new ue(
          "Content-Type: Application/XML; RNSubType=\"service-header\"\r\n" +
          "Content-Description: Service headr of business message", 3, ((JMS)serviceHeader).w()); 

      ue serviceContentPart = new ue(
          "Content-Type: Application/XML; RNSubType=\"service-content\"\r\n" +
          "Content-Description: Service content of business message", 3, JqY.Up(serviceContent)); 
      
      msg.nV().Add(preamblePart); 
      msg.nV().Add(serviceHeaderPart); 
      msg.nV().Add(serviceContentPart); 

      msg.np("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\ttype=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
      msg.ne("boundary-IPWRNIF-Msg"); 
      await msg.nn(); 
      rnObject.B(65792, 4); 
      rnObject.B(msg.nJ().Length + msg.nO().Length, 4); 
      rnObject.C(msg.nJ()); 
      rnObject.R(msg.nO()); 

      byte[] signature;

      // The signature covers the same headers and body written into the content field.
      // ParseRnif10Object passes bytes 8 to 8+contentLength as the signed data, so both sides use
      // one byte range.
      if (Qo() != null) { 
        Jqz signedContent = new Jqz(); 
        signedContent.C(msg.nJ()); 
        signedContent.R(msg.nO()); 
        signature = security.Uv((signedContent.H())); 
        rnObject.B(signature.Length, 4); 
        rnObject.R(signature); 
        signedContent = null; 
        signature = null; 
      }
      else { 
        // An unsigned object still ends with a 4-byte zero length, which the parser requires,
        // needing at least contentLength + 12 bytes.
        rnObject.B(0, 4); 
      } 
      this.rnifObject = rnObject.H(); 
    }

    /// <summary>
    /// Handles PrependMessageWithCRLF locally. When setting.mx() is true, it returns the current
    /// flag as bool.ToString ("True" or "False"); otherwise it stores setting.mh() and returns "".
    /// Every other setting goes to the base class.
    /// </summary>
    protected internal async override Task<String> 
      U(
          Jqu setting
      ) {
      if (setting.mQ("PrependMessageWithCRLF")) { 
        if (setting.mx()) { 
          return ("" + this.prependCrlf);
        }
        else { 
          this.prependCrlf = setting.mh(); 
        } 
      }
      else { 
        return await BaseConfig(setting); 
      } 
      return "";
    }

    /// <summary>
    /// Builds for the current version: a binary object in rnifObject for 0, or a MIME message in
    /// httpMessage for 1.
    /// </summary>
    public async Task KV() {
      if (this.Version() == 0) { 
        await BuildRnif10Object(); 
      }
      else if (this.Version() == 1) { 
        await BuildRnif20Message(); 
      } 
    }

    /// <summary>
    /// Version 0 has no envelope step; its whole object is parsed in KM.
    /// </summary>
    public async Task oV(
        bool parseHeaders
    ) {
      if (this.Version() == 1) {
        await ParseMimeEnvelope(parseHeaders); 
      } 
    }

    /// <summary>
    /// For version 1, oV must run first so that httpMessage and innerMessage are filled before the
    /// payload is read.
    /// </summary>
    public async Task KM() {
      if (this.Version() == 0) { 
        await ParseRnif10Object(); 
      }
      else if (this.Version() == 1) { 
        await ParseRnif20Payload(); 
      } 
    }

    /// <summary>
    /// Adds the platform separator unless the value already ends in either separator. For example,
    /// "att" becomes "att/" on Unix, and a null value stores the separator alone.
    /// </summary>
    public void oj(
        String value
    ) { 
      if (value != null && (value.EndsWith(""  + Path.DirectorySeparatorChar + "", StringComparison.Ordinal) 
          || value.EndsWith("" + Path.AltDirectorySeparatorChar + "", StringComparison.Ordinal))) { 
        attachmentFolder = (value); 
      }
 else { 
        attachmentFolder = value + Path.DirectorySeparatorChar + ""; 
      } 
    }

    public String KX() { 
      return attachmentFolder; 
    }

    /// <summary>
    /// Uses the same trailing-separator rule as oj, and the stored value is combined with the
    /// attachment folder in ParseRnif20Payload.
    /// </summary>
    public void oN(
        String value
    ) { 
      if (value != null && (value.EndsWith("" + Path.DirectorySeparatorChar + "", StringComparison.Ordinal) 
          || value.EndsWith("" + Path.AltDirectorySeparatorChar + "", StringComparison.Ordinal))) { 
        baseFolder = value; 
      }
 else { 
        baseFolder = value + Path.DirectorySeparatorChar + ""; 
      } 
    }

    /// <summary>
    /// Reset order: q(0) clears the encryption type, and BB(null) passes its private-key check
    /// because the value is null. KF performs the same reset but awaits security.u() instead of
    /// calling security.z().
    /// </summary>
    public void Kw() { 
      this.q(0); 
      httpMessage.L(); 
      this.innerMessage.L(); 
      security.z(); 
      this.BB(null); 
      this.Bl(null); 
      this.BA(null); 
      preamble.IO(); 
      deliveryHeader.IO(); 
      serviceHeader.IO(); 
      serviceHeader.UZ().Clear(); 
      serviceHeaderXml = ""; 
    }

    public async Task KF() {
      this.q(0); 
      httpMessage.L(); 
      this.innerMessage.L(); 
      await security.u(); 
      this.BB(null); 
      this.Bl(null); 
      this.BA(null); 
      preamble.IO(); 
      deliveryHeader.IO(); 
      serviceHeader.IO(); 
      serviceHeader.UZ().Clear(); 
      serviceHeaderXml = ""; 
    }

    
    /// <summary>
    /// The object must start with marker 65792 and satisfy each length check. For example,
    /// contentLength 1000 needs at least 1008 bytes; the signature length at offset 1008 needs at
    /// least 1012; and a 256-byte signature needs at least 1268.
    /// </summary>
    private async Task ParseRnif10Object() {
      if (rnifObject != null && rnifObject.Length >= 4 && JqY.Km(rnifObject, 0) == 65792) { 
        if (rnifObject.Length < 8) { 
          throw new Jqo(3010, "Unable get content length: Bad RosettaNet Object format."); 
        } 
        int contentLength = JqY.Km(rnifObject, 4); 
        if (rnifObject.Length < contentLength + 8) { 
          throw new Jqo(3010, "Invalid content length: Bad RosettaNet Object format."); 
        } 
        string content = this.bit.P(rnifObject, 8, contentLength); 
        // The headers end at the first blank line. The rest is converted back to bytes and parsed
        // as the multipart, whose parts 0, 1 and 2 become the preamble, service header and
        // content.
        int headerEnd = content.IndexOf("\r\n\r\n", StringComparison.Ordinal); 
        if (headerEnd < 0) { 
          throw new Jqo(3005, "Cannot find mime header: Invalid MIME."); 
        } 
        Cr msg = new Cr(null, biz); 
        msg.np(JqY.UO(content, 0, headerEnd)); 
        msg.nA(JqY.KN(JqY.KW(content, headerEnd + 4), this.bit.mf())); 
        await msg.Y(); 
        preamble.j(this.bit.i(msg.nO(0).E()), false); 
        serviceHeader.j(this.bit.i(msg.nO(1).E()), false); 
        this.t(this.bit.i(msg.nO(2).E())); 
        if (rnifObject.Length < contentLength + 12) { 
          throw new Jqo(3010, "Unable get signature length: Bad RosettaNet Object format."); 
        } 
        int signatureLength = JqY.Km(rnifObject, contentLength + 8); 
        if (rnifObject.Length < signatureLength + contentLength + 12) { 
          throw new Jqo(3010, "Invalid signature length: Bad RosettaNet Object format."); 
        } 
        if (signatureLength > 0) { 
          // The engine is given the content bytes from offset 8 and the signature bytes that
          // follow the signature length field; its result is kept in securityResult.
          security.Y(JqY.S(rnifObject, 8, contentLength), JqY.S(rnifObject, contentLength + 12, signatureLength)); 
          securityResult = security.Gf(); 
        } 
      } 
      else { 
        throw new Jqo(3009, "Invalid version number."); 
      } 
    }

    /// <summary>
    /// Starts at index 2 because parts 0 and 1 of innerMessage are the preamble and delivery
    /// header. Parts are consumed in order, and index always points at the next unread part.
    /// </summary>
    private async Task ParseRnif20Payload() {
      int index = 2; 
      String partType = ""; 
      String contentType = ""; 
      this.payloadMessage = this.innerMessage; 
      serviceHeaderXml = ""; 

      partType = MediaType(this.payloadMessage.nO(index).B()); 
      contentType = httpMessage.ng(); 
      // httpMessage reports multipart/signed here only when ParseMimeEnvelope reloaded it from a
      // signed part. An unsigned message with signatureRequired set throws Jqo 1240.
      if (JqY.KQ(contentType, "multipart/signed"))
      {
        await security.P(false, true, false, this.signatureRequired); 
      }
      else if (this.signatureRequired) { 
        throw new Jqo(1240, "A signature was expected and not provided."); 
      } 
      this.securityResult = this.security.Gf(); 

      bool headerFound = false; 
      // A plain application/XML part at index 2 is an unencrypted service header, as produced when
      // encryption type 2 is not used. If encryption is required, this case throws Jqo 1240.
      if (JqY.KQ(partType, "application/XML")) { 
        if (this.encryptionRequired) { 
          throw new Jqo(1240, "Encryption was expected, and an unencrypted message was received."); 
        } 
        serviceHeaderXml = JqY.Uv(this.payloadMessage.nO(index++).E()); 
        partType = MediaType(this.payloadMessage.nO(index).B()); 
        headerFound = true; 
      } 
      // The encrypted container is decrypted into a new payloadMessage built from the engine's
      // Gy() headers, and index restarts at 0. The service header is the first decrypted part only
      // when it was not found outside, which matches encryption type 2.
      if (JqY.KQ(partType, "application/pkcs7-mime")) {
        security.US(this.innerMessage.nO(index).a()); 
        JaB input = new JaB(this.innerMessage.nO(index).E()); 
        Jae output = new Jae(); 

        await security.C(input); 
        await security.Y(output); 
        await security.P(true, false, this.encryptionRequired, false); 
        payloadMessage = new JMu(biz); 
        payloadMessage.nS(security.Gy()); 
        payloadMessage.nA((output.i())); 
        await payloadMessage.Y(); 
        index = 0; 
        if (!headerFound) { 
          serviceHeaderXml = JqY.Uv(this.payloadMessage.nO(index++).E()); 
          partType = MediaType(this.payloadMessage.nO(index).B()); 
        }
        else { 
          partType = MediaType(this.payloadMessage.nO(index).B()); 
        } 
        if (!JqY.KQ(partType, "application/XML")) { 
          throw new Jqo(3003, "Cannot find service header. The expected content type is: application/XML  but was: " + partType + ""); 
        } 
        input = null; 
        output = null; 
      } 
      // Whichever path was taken, the part at index must now be the XML service content, otherwise
      // Jqo 3005 is thrown.
      if (!JqY.KQ(partType, "application/XML")) { 
        throw new Jqo(3005, "Unable to parse response: Invalid MIME content type header."); 
      } 
      this.t(JqY.Uv(this.payloadMessage.nO(index++).E()));

      try {
        // Parts from index onward are handed to serviceHeader.B as attachments with the combined
        // folder; an absolute attachmentFolder replaces baseFolder under Path.Combine. The finally
        // block clears that state again even if parsing throws.
        serviceHeader.B(this.payloadMessage, index, Path.Combine(this.baseFolder, this.attachmentFolder));
        serviceHeader.j(serviceHeaderXml, false);
      }
      finally {
        serviceHeader.B(null, 0, ""); 
      }
    }

    /// <summary>
    /// Forwards to the base class U so the override can delegate settings it does not handle.
    /// </summary>
    private async Task<String> BaseConfig(
        Jqu setting
    ) => await base.U(setting);
}

}
