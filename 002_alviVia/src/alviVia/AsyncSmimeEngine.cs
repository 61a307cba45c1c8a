/*
 * Runs encryption, signing, sign-and-encrypt, decryption, signature checks and two further encode
 * and decode routines over streams of MIME-headed messages. Each job has a numbered operation that
 * UL, or its Task twin UQ, handles in the same order: wu opens the input and output, the routine
 * for that number runs, and wA closes the streams and captures the output. Options live in shared
 * fields, set through U's named settings or the small getters and setters, and each routine copies
 * them into a new Jha encoder or Jhr decoder. Input headers enter through laq, which wR can fill
 * from the front of the input, and the encoder or decoder reports its headers back into lar. When
 * UsesCryptoApi holds, a lazily created JSh does the work instead.
 */
namespace alviVia {
  using System;
  /// <summary>
  /// Every option is a field, so settings made between operations persist. GA restores the
  /// per-message defaults; the constructor runs it, and so do operations 0 and 1.
  /// </summary>
  internal sealed class AsyncSmimeEngine : JY {
    /// <summary>
    /// Code of the operation in progress, 0 when idle. UsesCryptoApi, wu and wA all read it, so it
    /// must be set before wu runs and cleared only after wA.
    /// </summary>
    protected internal int r;
    /// <summary>
    /// Key length that Ub derives from the algorithm name; it stays 0 when the name yields none.
    /// </summary>
    protected internal int O;
    /// <summary>
    /// GA and UI set this. PrepareContentHeaders detects the input's content type, and may turn on
    /// includeContentHeaders, only while it is true.
    /// </summary>
    protected internal bool W;
    protected internal bool K;
    protected internal Cr lbm;
    private System.String inputFile;
    private System.Byte[] inputData;
    private System.String outputFile;
    private System.Byte[] outputData;
    /// <summary>
    /// The streams the running operation actually uses. wu takes them from the caller's streams, a
    /// file or the byte buffers, and wA closes them.
    /// </summary>
    private JaJ inputStream;
    private JaJ outputStream;
    /// <summary>
    /// When true, wA also closes streams the caller supplied, which otherwise stay open.
    /// </summary>
    private System.Boolean closeInputStream;
    private System.Boolean closeOutputStream;
    /// <summary>
    /// ApplyB64Encoding and Uw set this, and it is passed as the sixth argument of every h(...)
    /// call.
    /// </summary>
    protected internal System.Boolean s = true;
    protected internal System.Boolean c = false;
    /// <summary>
    /// Chooses the hash name UT uses. wk and wi reset it to 0, and with 0 UT does nothing.
    /// </summary>
    protected internal System.Int32 b = 0;
    /// <summary>
    /// Ownership flags that wu sets: lak when the input was opened from inputFile or inputData, A
    /// when the output was opened from outputFile or as a new Jae.
    /// </summary>
    protected internal System.Boolean lak = false;
    protected internal System.Boolean A = false;
    protected internal System.Boolean Q = true;
    protected internal System.Boolean I = false;
    /// <summary>
    /// IncludeHeaders. When true, the encoders write their header text at the start of the output,
    /// and the decoders read a header block off the input before decoding.
    /// </summary>
    protected internal System.Boolean y = false;
    /// <summary>
    /// IncludeInternalHeaders. When false, encrypt-only and sign-only pass an empty string to h in
    /// place of lbd.
    /// </summary>
    protected internal System.Boolean e = true;
    protected internal System.Boolean l = true;
    protected internal System.Boolean N = false;
    protected internal System.Boolean m = false;
    protected internal System.Boolean T = false;
    protected internal System.Boolean lal = false;
    protected internal System.Boolean v = true;
    protected internal System.Boolean lam = true;
    private System.Boolean overwrite = true;
    private System.Boolean useAlgorithmOids = false;
    private System.Boolean verifyCertChain = false;
    private System.Boolean normalizeMic = false;
    private System.Boolean normalizeCrlf = false;
    private System.String oaepRsaHashAlgorithm = "sha256";
    private System.String oaepMgf1HashAlgorithm = "";
    private System.String oaepParams = "";
    /// <summary>
    /// Input headers. US fills them from text or from the block wR reads; PrepareContentHeaders
    /// clones them, and Gk or UK renders them for the decoders.
    /// </summary>
    protected internal Joi laq = new Joi();
    /// <summary>
    /// Output headers. UY replaces them after each operation with what the encoder or decoder
    /// reports, and GO and Ge search them.
    /// </summary>
    protected internal Joi lar = new Joi();
    protected internal System.String las = "";
    protected internal System.String lat = "";
    private System.Boolean includeContentHeaders = false;
    private System.Boolean processTransferEncoding = true;
    private System.Int32 signerInfoType = 0;
    private System.Int32 recipientInfoType = 0;
    /// <summary>
    /// w(byte[]) adds entries and GA clears them. wc needs at least one entry whose M() is not
    /// empty.
    /// </summary>
    protected internal Joi law = new Joi();
    /// <summary>
    /// The stream verifications replace this with the verifier's gp(), but the detached Y(byte[],
    /// byte[]) appends to it.
    /// </summary>
    protected internal Joi lax = new Joi();
    protected internal System.String lay = "";
    protected internal System.String laz = "";
    protected internal System.String lba = "";
    protected internal System.String lbb = "";
    protected internal System.String lbc = "";
    /// <summary>
    /// Header text handed to h. PrepareContentHeaders rebuilds it before every encode that does not
    /// go through the Crypto API.
    /// </summary>
    protected internal System.String lbd = "";
    protected internal System.String lbe = "";
    protected internal System.String lbf = "";
    protected internal System.String lbg = "";
    protected internal System.String lbh = "";
    protected internal System.String lbi = "";
    protected internal System.String lbj = "";
    /// <summary>
    /// Gu resets this at the start of every operation. UT, Y(byte[], byte[]) or P fill it, and Gf
    /// hands it out.
    /// </summary>
    protected internal System.Byte[] lbk = JY.bil;
    /// <summary>
    /// Caller-supplied input (lbl, set by C) and output (g, set by Y). wu prefers them over files
    /// and buffers, and GA does not clear them.
    /// </summary>
    protected internal JaJ lbl = null;
    protected internal JaJ g = null;
    /// <summary>
    /// Set through M(No). Handed to the encoders' t(...) and the decoders' B(...), and wx requires
    /// it for signing.
    /// </summary>
    protected internal No t = null;
    /// <summary>
    /// F sets this and each verification overwrites it with its result; GA clears it.
    /// </summary>
    protected internal No lbn = null;
    protected internal No lbo = null;
    protected internal No lbp = null;
    /// <summary>
    /// Extra entries, exposed by Gw for callers to fill. CollectSignerCertificates places them
    /// before lbn.
    /// </summary>
    protected internal Joi lbq = new Joi();
    protected internal System.Collections.Hashtable lbr = new System.Collections.Hashtable();
    /// <summary>
    /// Created on first use by CryptoApi and reused for the life of the object.
    /// </summary>
    private System.Object cryptoApiHandler = null;
    private JSf ownerComponent = null;
    /// <summary>
    /// Not null only while wQ or wn is running, so that F can reach the verifier in use.
    /// </summary>
    private Jhr activeVerifier = null;
    /// <summary>
    /// lbm must exist before GA runs. The field initializers above cover state that GA never
    /// resets, such as the OAEP strings and verifyCertChain.
    /// </summary>
    public AsyncSmimeEngine(System.Object owner, System.Object context)
      : base(context) {
      // An owner of any other type is dropped, which leaves FireError silent and the JSB and Jhr
      // objects built with a null owner.
      if (owner is JSf) {
        ownerComponent = (JSf)owner;
      }
      lbm = new Cr(null, context);
      GA();
// Full Distinguished Name Object Identifiers from RFC 3280
      Jq.l(lbr, "1.2.840.113549.1.9.1", "E");
      Jq.l(lbr, "2.5.4.3", "CN");
      Jq.l(lbr, "2.5.4.6", "C");
      Jq.l(lbr, "2.5.4.7", "L");
      Jq.l(lbr, "2.5.4.8", "S");
      Jq.l(lbr, "2.5.4.9", "STREET");
      Jq.l(lbr, "2.5.4.10", "O");
      Jq.l(lbr, "2.5.4.11", "OU");
      Jq.l(lbr, "2.5.4.12", "T");
      Jq.l(lbr, "2.5.4.17", "PostalCode");
    }
    #region Async wrappers

    /// <summary>
    /// Passes straight to U. A read gets the current value as text; a write gets an empty string.
    /// </summary>
    public async System.Threading.Tasks.Task<System.String> S(Jqu setting) {
      return await U(setting);
    }
    /// <summary>
    /// Each branch tests setting.mQ against one literal. Where mx() is true it returns the current
    /// value as text (booleans through ToString, so "True" or "False"). Otherwise mh, mp, mJ or mZ
    /// supplies the value to store. Names not matched here, and reads or writes a branch does not
    /// accept, go to base.U.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<System.String> U(Jqu setting) {
      System.String[] parts;
      System.Byte[] signedData;
      System.Byte[] signature;
      System.Byte[] certData;
      System.String thumbprints;
      System.String result;

      try {
        if (setting.mQ("GenerateSignatureTimestamp")) {
          // Allowed only while base.M() is true; the CSP branch below requires the opposite.
          if (!base.M()) {
            throw new Jqo(10204, "Generating timestamps is not configurable when using the Crypto API.");
          }
          if (!setting.mx()) {
            this.Q = setting.mh();
            return "";
          }
          else {
            return this.Q.ToString();
          }
        }
        else if (setting.mQ("IncludeHeaders")) {
          if (!setting.mx()) {
            this.y = setting.mh();
            return "";
          }
          else {
            return this.y.ToString();
          }
        }
        else if (setting.mQ("UseRandomFilling")) {
          if (!setting.mx()) {
            this.v = setting.mh();
            return "";
          }
          else {
            return this.v.ToString();
          }
        }
        else if (setting.mQ("RecipientCert")) {
          if (!setting.mx()) {
            this.lbf = setting.mp();
            return "";
          }
          else {
            return this.lbf;
          }
        }
        else if (setting.mQ("RecipientCertFile")) {
          if (!setting.mx()) {
            this.lbg = setting.mp();
            return "";
          }
          else {
            return this.lbg;
          }
        }
        else if (setting.mQ("ApplyB64Encoding")) {
          if (!setting.mx()) {
            this.s = setting.mh();
            // c is kept as the inverse of s. The encoders get c through o(...) and s through
            // h(...), so the two must change together here.
            this.c = !(this.s);
            return "";
          }
          else {
            return this.s.ToString();
          }
        }
        else if (setting.mQ("ParseInternalHeaders")) {
          if (!setting.mx()) {
            this.l = setting.mh();
            return "";
          }
          else {
            return this.l.ToString();
          }
        }
        else if (setting.mQ("IncludeInternalHeaders")) {
          if (!setting.mx()) {
            this.e = setting.mh();
            return "";
          }
          else {
            return this.e.ToString();
          }
        }
        else if (setting.mQ("InputMessageSigned") && setting.mx()) {
          return this.GJ().ToString();
        }
        else if (setting.mQ("InputMessageEncrypted") && setting.mx()) {
          return this.GQ().ToString();
        }
        else if (setting.mQ("useOAEP")) {
          if (!setting.mx()) {
            this.N = setting.mh();
            return "";
          }
          else {
            return this.N.ToString();
          }
        }
        else if (setting.mQ("OAEPRSAHashAlgorithm")) {
          // On a write, this branch and the next two store the value without returning, so control
          // leaves the chain and also ends at the final base.U call.
          if (setting.mx()) {
            return this.Gp();
          }
          else {
            this.Ud(setting.mp());
          }
        }
        else if (setting.mQ("OAEPMGF1HashAlgorithm")) {
          if (setting.mx()) {
            return this.GR();
          }
          else {
            this.Uh(setting.mp());
          }
        }
        else if (setting.mQ("OAEPParams")) {
          if (setting.mx()) {
            return this.Gl();
          }
          else {
            this.UM(setting.mp());
          }
        }
        else if (setting.mQ("NormalizeMIC")) {
          if (setting.mx()) {
            return this.normalizeMic.ToString();
          }
          else {
            this.normalizeMic = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("NormalizeCRLF")) {
          if (setting.mx()) {
            return this.normalizeCrlf.ToString();
          }
          else {
            this.normalizeCrlf = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("UsePSS")) {
          if (!setting.mx()) {
            this.m = setting.mh();
            return "";
          }
          else {
            return this.m.ToString();
          }
        }
        else if (setting.mQ("RequireOAEP")) {
          if (!setting.mx()) {
            this.T = setting.mh();
            return "";
          }
          else {
            return this.T.ToString();
          }
        }
        else if (setting.mQ("RequirePSS")) {
          if (!setting.mx()) {
            this.lal = setting.mh();
            return "";
          }
          else {
            return this.lal.ToString();
          }
        }
        else if (setting.mQ("WrapDigestInfo")) {
          if (setting.mx()) {
            return this.GB().ToString();
          }
          else {
            // Stores into lam, which every encoder gets through RR(...).
            this.UU(setting.mh());
            return "";
          }
        }
        else if (setting.mQ("CloseInputStreamAfterProcess")) {
          if (setting.mx()) {
            return this.closeInputStream.ToString();
          }
          else {
            this.closeInputStream = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("CloseOutputStreamAfterProcess")) {
          if (setting.mx()) {
            return this.closeOutputStream.ToString();
          }
          else {
            this.closeOutputStream = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("SMIMECapabilities")) {
          // Written through mJ, while most string settings use mp. The stream verification and
          // Y(byte[], byte[]) later overwrite lbh with the value read from the message.
          if (setting.mx()) {
            return this.lbh;
          }
          else {
            this.lbh = setting.mJ();
            return "";
          }
        }
        else if (setting.mQ("SignatureScheme") && setting.mx()) {
          return this.lbi;
        }
        else if (setting.mQ("EncryptionPaddingScheme") && setting.mx()) {
          return this.lbj;
        }
        else if (setting.mQ("InputContentType")) {
          if (setting.mx()) {
            return this.las;
          }
          else {
            this.las = setting.mp();
            return "";
          }
        }
        else if (setting.mQ("InputContentTransferEncoding")) {
          if (setting.mx()) {
            return this.lat;
          }
          else {
            this.lat = setting.mp();
            return "";
          }
        }
        else if (setting.mQ("RecipientInfoType")) {
          if (setting.mx()) {
            return this.recipientInfoType.ToString();
          }
          else {
            this.recipientInfoType = setting.mZ();
            return "";
          }
        }
        else if (setting.mQ("SignerInfoType")) {
          if (setting.mx()) {
            return this.signerInfoType.ToString();
          }
          else {
            this.signerInfoType = setting.mZ();
            return "";
          }
        }
        else if (setting.mQ("UseAlgorithmOIDS")) {
          if (setting.mx()) {
            return this.useAlgorithmOids.ToString();
          }
          else {
            this.useAlgorithmOids = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("VerifyCertChain")) {
          if (setting.mx()) {
            return this.verifyCertChain.ToString();
          }
          else {
            this.verifyCertChain = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("VerifyMessageSignature") && !(setting.mx())) {
          // JqY.F must return exactly two parts for the separator ","; any other count throws Jqo
          // 0 before anything is decoded.
          parts = JqY.F(setting.mJ(), ",", true);
          if (!(parts.Length == 2))
            throw new Jqo(0, "Invalid input parameters.");
          signedData = JqY.j(parts[0]);
          signature = JqY.j(parts[1]);
          Y(signedData, signature);
          return "";
        }
        else if (setting.mQ("SignerCertsThumbprint") && !(setting.mx())) {
          // Returns the text that Uj joins, not an empty string, although it is only accepted as a
          // write.
          certData = JqY.j(setting.mJ());
          thumbprints = Uj(certData);
          return thumbprints;
        }
        else if (setting.mQ("ProcessTransferEncodingForResult")) {
          if (setting.mx()) {
            return this.processTransferEncoding.ToString();
          }
          else {
            this.processTransferEncoding = setting.mh();
            return "";
          }
        }
        else if (setting.mQ("UseCryptoAPI")) {
          if (!setting.mx()) {
            // Turning the option on is refused where JY.H() is false; turning it off is accepted
            // everywhere. The meaning is inverted: this setting writes S(!value) and reads
            // !base.M(), while UseInternalSecurityAPI writes S(value) and reads base.M().
            if (!JY.H() && setting.mh()) {
              throw new Jqo(702, "UseCryptoAPI is not supported on this operating system.");
            }
            S(!(setting.mh()));
            return "";
          }
          else {
            return (!base.M()).ToString();
          }
        }
        else if (setting.mQ("CSP")) {
          // Works only while base.M() is false; then mJ stores the value and Gs returns it.
          if (base.M()) {
            throw new Jqo(10204, "Getting the CSP is not available when not using the Crypto API.");
          }
          if (!setting.mx()) {
            this.Ue(setting.mJ());
            return "";
          }
          else {
            return this.Gs();
          }
        }
        else if (setting.mQ("UseInternalSecurityAPI")) {
          if (!setting.mx()) {
            S(setting.mh());
            return "";
          }
          else {
            return base.M().ToString();
          }
        }
        else if (setting.mQ("UseFIPSCompliantAPI")) {
          // A read answers from JY.biq, but a write is still left to base.U.
          if (setting.mx()) {
            return JY.biq.ToString();
          }
          else {
            result = await (base.U(setting));
            return result;
          }
        }
        else {
          return await (base.U(setting));
        }
        // Reached only by the three OAEP setters above, because every other branch returns.
        return await (base.U(setting));
      }
      catch (System.Exception) {
        throw;
      }
    }

    /// <summary>
    /// Reports GO(), which searches the output headers in lar, not the input headers.
    /// </summary>
    public async System.Threading.Tasks.Task<System.Boolean> M() {
      try {
        return GO();
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Reports Ge(), a search of lar for "enveloped-data".
    /// </summary>
    public async System.Threading.Tasks.Task<System.Boolean> w() {
      try {
        return Ge();
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Used by wu in place of inputFile and inputData. It stays set across operations until it is
    /// replaced.
    /// </summary>
    public async System.Threading.Tasks.Task C(JaJ stream) {
      lbl = stream;
    }

    public async System.Threading.Tasks.Task Y(JaJ stream) {
      g = stream;
    }

    /// <summary>
    /// If the No constructor throws, the exception propagates and nothing is added to law.
    /// </summary>
    public async System.Threading.Tasks.Task w(System.Byte[] certData) {
      No certificate;

      try {
        certificate = new No(certData);
        law.Add(certificate);
      }
      finally {
        certificate = null;
      }
    }

    /// <summary>
    /// B, D, i, n, R, V and u run UQ with codes 2, 3, 4, 5, 6, 7 and 1: encrypt, sign,
    /// sign-and-encrypt, decrypt, verify, decrypt-and-verify, and reset.
    /// </summary>
    public async System.Threading.Tasks.Task B() {
      try {
        await UQ(2);
      }
      catch (System.Exception) {
        throw;
      }

    }

    public async System.Threading.Tasks.Task D() {
      try {
        await UQ(3);
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Blocking counterpart of D: runs operation 3 through UL on the calling thread.
    /// </summary>
    public void k() {
      UL(3);
    }

    public async System.Threading.Tasks.Task i() {
      try {
        await UQ(4);
      }
      catch (System.Exception) {
        throw;
      }

    }

    public async System.Threading.Tasks.Task n() {
      try {
        await UQ(5);
      }
      catch (System.Exception) {
        throw;
      }

    }

    public async System.Threading.Tasks.Task R() {
      try {
        await UQ(6);
      }
      catch (System.Exception) {
        throw;
      }

    }

    public async System.Threading.Tasks.Task V() {
      try {
        await UQ(7);
      }
      catch (System.Exception) {
        throw;
      }

    }

    public async System.Threading.Tasks.Task u() {
      try {
        await UQ(1);
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Operation 1 only runs GA, so this restores the defaults without opening any stream.
    /// </summary>
    public void z() {
      UL(1);
    }

    #endregion

    /// <summary>
    /// A value whose og() is true is rejected with Jqo 702. Null is accepted and clears t, after
    /// which wx refuses to sign.
    /// </summary>
    public void M(No certificate) {
      if (certificate != null && certificate.og())
        throw new Jqo(702, "The SecurityKey store type is not supported for this operation.");
      this.t = certificate;
    }

    public No GM() {
      return this.t;
    }

    public void L(No certificate) {
      lbp = certificate;
    }

    public void j(No certificate) {
      lbo = certificate;
    }

    /// <summary>
    /// While a verification is running, the rebuilt list, now including this value, goes to that
    /// verifier through z(...).
    /// </summary>
    public void F(No certificate) {
      lbn = certificate;
      if (activeVerifier != null) {
        activeVerifier.z(CollectSignerCertificates());
      }
    }

    public No GG() {
      return lbn;
    }

    /// <summary>
    /// Returns lbq itself, not a copy, so callers add to it directly.
    /// </summary>
    public Joi Gw() {
      return lbq;
    }

    public void UI(System.Boolean value) {
      W = value;
    }

    public void UU(System.Boolean value) {
      lam = value;
    }

    public System.Boolean GB() {
      return lam;
    }

    /// <summary>
    /// Upper-cases the name, passes it through JqY.C and picks O from the result. For example, if
    /// JqY.C yields "AESGCM192", O becomes 192; RC2CBC40 gives 40; an unlisted name gives 0.
    /// </summary>
    public void Ub(System.String algorithm) {
      algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      lbb = JqY.C(algorithm);
      if (lbb.Equals("RC2CBC40"))
        O = 40;
      else if (lbb.Equals("RC2CBC64"))
        O = 64;
      else if (lbb.Equals("RC2CBC128"))
        O = 128;
      else if (lbb.Equals("AESCBC128") || lbb.Equals("AESGCM") || lbb.Equals("AESGCM128"))
        O = 128;
      else if (lbb.Equals("AESCBC192") || lbb.Equals("AESGCM192"))
        O = 192;
      else if (lbb.Equals("AESCBC256") || lbb.Equals("AESGCM256"))
        O = 256;
      else
        O = 0;
      // JSL.n then maps the name. The last check gives O a default of 128 only for the two listed
      // results, and only when no name above matched. GA's Ub("3DES") matches no name, so O stays
      // 0 unless JSL.n returns one of those two.
      lbb = JSL.n(lbb);
      if ((lbb.Equals("1.2.840.113549.3.2") || lbb.Equals("2.16.840.1.101.3.4.1.2")) && O == 0)
        O = 128;
    }

    public System.String GD() {
      return lbb;
    }

    /// <summary>
    /// GA's default and this value are both replaced by PrepareContentHeaders; only E(bool, bool,
    /// bool, int) uses lbd without rebuilding it.
    /// </summary>
    public void UO(System.String headers) {
      lbd = JqY.C(headers);
    }

    public System.String Gk() {
      return UC(laq);
    }

    /// <summary>
    /// Hands laq and the text to Ya.S. wR and wl use this to load the header block they read.
    /// </summary>
    public void US(System.String headers) {
      Ya.S(laq, headers);
    }

    public Joi Gy() {
      return lar;
    }

    /// <summary>
    /// Writes each entry as n() + ":" + " " + i() + CRLF. For example, n() "Content-Type" and i()
    /// "text/plain" give "Content-Type: text/plain\r\n"; an entry with an empty n() gives "
    /// text/plain\r\n", with a leading space.
    /// </summary>
    public System.String UC(Joi headers) {
      System.String result = "";

      for (System.Int32 i = 0; i < headers.Count; i++) {
        if (((hw)headers[i]).n().Length > 0) {
          result = result + ((hw)headers[i]).n() + ":";
        }

        result = result + " " + ((hw)headers[i]).i() + "\r\n";
      }

      return result;
    }

    public void UY(System.String headers) {
      Ya.S(lar, headers);
    }

    public System.String Gi() {
      return UC(lar);
    }

    /// <summary>
    /// A substring search over the lower-cased output headers. "application/pkcs7-mime;
    /// smime-type=signed-data" returns true through the third test, although neither signature type
    /// is present.
    /// </summary>
    public System.Boolean GO() {
      System.String headers = UC(lar).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (!(headers.IndexOf("application/pkcs7-signature", System.StringComparison.Ordinal) == -1))
        return true;
      else if (!(headers.IndexOf("application/x-pkcs7-signature", System.StringComparison.Ordinal) == -1))
        return true;
      else if (!(headers.IndexOf("signed-data", System.StringComparison.Ordinal) == -1))
        return true;
      else
        return false;
    }

    /// <summary>
    /// The string is already lower-cased, so the second ToLower changes nothing.
    /// </summary>
    public System.Boolean Ge() {
      System.String headers = UC(lar).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (!(headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", System.StringComparison.Ordinal) == -1))
        return true;
      else
        return false;
    }

    /// <summary>
    /// The same three tests as GO, applied to the input headers in laq; the InputMessageSigned
    /// setting reads it.
    /// </summary>
    public System.Boolean GJ() {
      System.String headers = UC(laq).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (!(headers.IndexOf("application/pkcs7-signature", System.StringComparison.Ordinal) == -1))
        return true;
      else if (!(headers.IndexOf("application/x-pkcs7-signature", System.StringComparison.Ordinal) == -1))
        return true;
      else if (!(headers.IndexOf("signed-data", System.StringComparison.Ordinal) == -1))
        return true;
      else
        return false;
    }

    /// <summary>
    /// A search of the input headers. A header holding "application/pkcs7-mime;
    /// smime-type=signed-data" makes both GQ and GJ return true.
    /// </summary>
    public System.Boolean GQ() {
      System.String headers = UC(laq).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (!(headers.IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) == -1))
        return true;
      else if (!(headers.IndexOf("application/x-pkcs7-mime", System.StringComparison.Ordinal) == -1))
        return true;
      else if (!(headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", System.StringComparison.Ordinal) == -1))
        return true;
      else
        return false;
    }

    public Joi Gn() {
      return law;
    }

    public System.String GT() {
      return lbc;
    }

    /// <summary>
    /// Stores the upper-cased name after JqY.C and JSL.n. GA sets "SHA256", and Y(byte[], byte[])
    /// overwrites it with the value found in the message.
    /// </summary>
    public void UN(System.String algorithm) {
      algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      lbc = JSL.n(JqY.C(algorithm));
    }

    /// <summary>
    /// Any exception from JqY.Qy yields null rather than a throw, so callers must handle null.
    /// </summary>
    public System.Byte[] Gf() {
      try {
        return JqY.Qy(lbk, false);
      }
      catch (System.Exception) {
        return null;
      }
    }

    public System.Boolean Gh() {
      return s;
    }

    public void Uw(System.Boolean value) {
      s = value;
    }

    public void UA(System.Boolean value) {
      lbm.n(value);
    }

    protected internal System.String Gs() {
      return lbe;
    }

    protected internal void Ue(System.String value) {
      lbe = value;
    }

    /// <summary>
    /// Unlike UC, puts the space after the colon and none before an unnamed value. Name "A" with
    /// value "b" gives "A: b\r\n"; an unnamed "b" gives "b\r\n". PrepareContentHeaders, wf, P and
    /// Gz build their text with this.
    /// </summary>
    public System.String UK(Joi headers) {
      System.String result = "";

      for (System.Int32 i = 0; i < headers.Count; i++) {
        hw header = (hw)headers[i];
        if (header.n().Length > 0) {
          result = result + header.n() + ": ";
        }

        result = result + header.i() + "\r\n";
      }

      return result;
    }

    public void Ur(System.Boolean value) {
      m = value;
    }

    public void Ud(System.String algorithm) {
      oaepRsaHashAlgorithm = algorithm;
    }

    public System.String Gp() {
      return oaepRsaHashAlgorithm;
    }

    public System.String GR() {
      return oaepMgf1HashAlgorithm;
    }

    public void Uh(System.String algorithm) {
      oaepMgf1HashAlgorithm = algorithm;
    }

    public void UM(System.String value) {
      this.oaepParams = value;
    }

    public System.String Gl() {
      return this.oaepParams;
    }

    /// <summary>
    /// Creates the JSh on first use and reuses it afterwards. Its S() and i() are called in pairs
    /// by wu and wA, and i() also by the failure paths of UL and UQ.
    /// </summary>
    private JSh CryptoApi() {
      if (cryptoApiHandler == null) {
        cryptoApiHandler = new JSh(this);
      }

      return (JSh)cryptoApiHandler;
    }

    /// <summary>
    /// Maps b to a hash name: 1 "sha1", 2 "md5", 3 "sha-224", 4 "sha-256", 5 "sha-384", 6
    /// "sha-512". Any other value returns at once and leaves lbk unchanged. For example, with b ==
    /// 4 lbk becomes ox.Y("sha-256", data).
    /// </summary>
    protected internal void UT(System.Byte[] data) {
      System.String algorithm = "";
      if (b == 2) {
        algorithm = "md5";
      }
      else if (b == 1) {
        algorithm = "sha1";
      }
      else if (b == 4)
        algorithm = "sha-256";
      else if (b == 5)
        algorithm = "sha-384";
      else if (b == 6)
        algorithm = "sha-512";
      else if (b == 3)
        algorithm = "sha-224";
      else
        return;
      try {
        lbk = ox.Y(algorithm, data);
      }
      catch (System.Security.Cryptography.CryptographicException ex) {
        // A CryptographicException from ox.Y is rewrapped as Jqo, so UL's cleanup handles it.
        throw new Jqo(ex);
      }
    }

    internal void Gu() {
      lbk = JY.bil;
    }

    /// <summary>
    /// Resets per-message state, and because r returns to 0 it also ends operations 0 and 1. Fields
    /// such as t, lbl, g, the OAEP options, verifyCertChain and normalizeCrlf are left as they
    /// were.
    /// </summary>
    public void GA() {
      this.r = 0;
      K = true;
      W = true;
      inputData = JY.bil;
      outputData = JY.bil;
      laq.Clear();
      lar.Clear();
      law.Clear();
      S(true);
      Ub("3DES");
      UN("SHA256");
      lbd = "Content-Type: text/plain\r\n";
      inputFile = "";
      outputFile = "";
      closeInputStream = false;
      closeOutputStream = false;
      this.v = true;
      las = "";
      lat = "";
      lbn = null;
      overwrite = true;
      y = false;
    }

    /// <summary>
    /// Gu clears the digest bytes and r records the operation before wu, because wu reads r. The
    /// switch then runs the routine, and wA finishes before r returns to 0.
    /// </summary>
    internal void UL(System.Int32 operation) {
      Gu();
      this.r = operation;
      // Operations 0 and 1 only reset state, so no stream is opened for them.
      if (operation != 0 &&
          !(operation == 1))
        this.wu();
      try {
        // A code outside 0 to 9 matches no case, and wA still closes the streams wu opened.
        switch (operation) {
          case 0:
          case 1:
            GA();
            return;
          case 2:
            this.wB();
            break;
          case 3:
            wk();
            break;
          case 4:
            this.wi();
            break;
          case 5:
            this.we();
            break;
          case 6:
            wQ();
            break;
          case 7:
            this.wf();
            break;
          case 8:
            Gz();
            break;
          case 9:
            wG();
            break;
        }
      }
      catch (Jqo ex) {
        if (UsesCryptoApi()) {
          CryptoApi().i();
        }
        else {
          try {
            // Only the streams that wu opened are closed here. Caller streams stay open even when
            // closeInputStream or closeOutputStream is set, unlike in wA.
            if (lak) {
              inputStream.QN();
              inputStream = null;
            }
            if (A) {
              outputStream.QN();
              outputStream = null;
            }
          }
          catch (System.Exception) {
          }
        }
        throw ex;
      }
      // wA runs before r is cleared because it reads r to decide on the Crypto API cleanup and on
      // output capture.
      wA();
      this.r = 0;
    }
    #region Async wrappers

    /// <summary>
    /// The same steps as UL, awaiting the Task forms. When an operation is added, both switches
    /// must be kept identical.
    /// </summary>
    internal async System.Threading.Tasks.Task UQ(System.Int32 operation) {
      Gu();
      this.r = operation;
      if (operation != 0 &&
          !(operation == 1))
        this.wu();
      try {
        switch (operation) {
          case 0:
          case 1:
            GA();
            return;
          case 2:
            await this.wD();
            break;
          case 3:
            await wy();
            break;
          case 4:
            await this.wO();
            break;
          case 5:
            await this.wJ();
            break;
          case 6:
            await this.wn();
            break;
          case 7:
            await this.wh();
            break;
          case 8:
            await this.wM();
            break;
          case 9:
            await this.ww();
            break;
        }
      }
      catch (Jqo ex) {
        if (UsesCryptoApi()) {
          CryptoApi().i();
        }
        else {
          try {
            if (lak) {
              inputStream.QN();
              inputStream = null;
            }
            if (A) {
              outputStream.QN();
              outputStream = null;
            }
          }
          catch (System.Exception) {
          }
        }
        throw ex;
      }
      wA();
      this.r = 0;
    }


    /// <summary>
    /// Gx and Gc run codes 8 and 9 through UQ.
    /// </summary>
    public async System.Threading.Tasks.Task Gx() {
      try {
        await UQ(8);
      }
      catch (System.Exception) {
        throw;
      }

    }

    public async System.Threading.Tasks.Task Gc() {
      try {
        await UQ(9);
      }
      catch (System.Exception) {
        throw;
      }

    }

    #endregion

    #region Encode & Decode Methods

    /// <summary>
    /// Operation 8. Hands UK(laq) and the input to a JSB but never outputStream, and wA skips
    /// output capture and the Crypto API calls for this code.
    /// </summary>
    public void Gz() {
      JSB builder = new JSB(ownerComponent);
      builder.B(useAlgorithmOids);
      builder.S(UK(laq), inputStream);
    }

    public async System.Threading.Tasks.Task wM() {
      try {
        JSB builder = new JSB(ownerComponent);
        builder.B(useAlgorithmOids);
        await builder.i(UK(laq), inputStream);
      }
      catch (System.Exception) {
        throw;
      }
    }

    /// <summary>
    /// Operation 9. Unlike the verify routine, it copies no result back into lar, lbn or lax.
    /// </summary>
    public void wG() {
      // When y is true, the short circuit skips ws, so the input is not peeked and the header
      // block is read without checking for one.
      if (y || ws()) {
        wR();
      }
      Jhr verifier = new Jhr(ownerComponent, biz, outputStream);
      verifier.C(true);
      verifier.j(true);
      verifier.C(Gk(), inputStream);
    }

    public async System.Threading.Tasks.Task ww() {
      try {
        if (y || await wp()) {
          await wl();
        }
        Jhr verifier = new Jhr(ownerComponent, biz, outputStream);
        verifier.C(true);
        verifier.j(true);
        await verifier.Y(Gk(), inputStream);
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Encrypt. On the Crypto API path, laq and lar go to JSh as they are, and no header
    /// preparation or recipient check happens here.
    /// </summary>
    public void wB() {
      if (UsesCryptoApi()) {
        CryptoApi().n(inputStream, outputStream, laq, lar);
      }
      else {
        // The header text must be ready before h is called. wc then throws if no entry in law has
        // a non-empty M().
        PrepareContentHeaders(2);
        wc();
        Jha encoder = new Jha(biz);
        encoder.M(lbb);
        encoder.R(law);
        encoder.n(this.N);
        encoder.B(Gp());
        encoder.H(GR());
        encoder.k(Gl());
        encoder.i(recipientInfoType);
        // The second and fourth arguments of h are (true, false) here, (false, true) in wk and
        // (true, true) in wi.
        JaJ encoded = encoder.h(inputStream, true, false, false, this.e ? lbd : "", s, 0);

        try {
          // With y set, the encoder's header text is written at the front of the output ahead of
          // the body; otherwise it becomes lar.
          if (y) {
            outputStream.Wr(JqY.Ux(encoder.R()));
          }
          else {
            UY(encoder.R());
          }

          System.Int32 count = 0;
          // Copies in 64 KiB chunks until Wd returns 0 or less.
          System.Byte[] buffer = new System.Byte[65536];
          while ((count = encoded.Wd(buffer)) > 0) {
            outputStream.O(buffer, 0, count);
          }
        }
        catch (System.IO.IOException ex) {
          throw new Jqo(10220, "Unable to encrypt stream (" + Jqo.g(ex, true) + ").");
        }
      }
    }

    /// <summary>
    /// Task form of wB. The JSH call and the encoder setup stay synchronous; only the copy loop
    /// awaits.
    /// </summary>
    public async System.Threading.Tasks.Task wD() {
      Jha encoder;
      JaJ encoded;
      System.Int32 count;
      System.Byte[] buffer;

      try {
        if (UsesCryptoApi()) {
          CryptoApi().n(inputStream, outputStream, laq, lar);
        }
        else {
          PrepareContentHeaders(2);
          wc();
          encoder = new Jha(biz);
          encoder.M(lbb);
          encoder.R(law);
          encoder.n(this.N);
          encoder.B(Gp());
          encoder.H(GR());
          encoder.k(Gl());
          encoder.i(recipientInfoType);
          encoded = encoder.h(inputStream, true, false, false, this.e ? lbd : "", s, 0);

          try {
            if (y) {
              outputStream.Wr(JqY.Ux(encoder.R()));
            }
            else {
              UY(encoder.R());
            }

            count = 0;
            buffer = new System.Byte[65536];
            while ((count = await encoded.WG(buffer)) > 0) {
              await outputStream.Al(buffer, 0, count);
            }
          }
          catch (System.IO.IOException ex) {
            throw new Jqo(10220, "Unable to encrypt stream (" + Jqo.g(ex, true) + ").");
          }
        }
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Sign. wx throws before encoding if no usable t is set.
    /// </summary>
    public void wk() {
      if (UsesCryptoApi()) {
        CryptoApi().i(inputStream, outputStream, laq, lar);
      }
      else {
        PrepareContentHeaders(3);
        this.wx();
        // b is cleared before signing, so a later UT call computes nothing until b is set again.
        b = 0;
        Jha encoder = new Jha(biz);
        encoder.o(c);
        encoder.t(this.t);
        encoder.F(signerInfoType);
        encoder.L(lbp);
        encoder.a(W);
        encoder.j(Q);
        encoder.S(lbc);
        encoder.X(K);
        encoder.w(I);
        encoder.RR(lam);
        encoder.RL(m);
        encoder.u(includeContentHeaders);
        encoder.Rt(lbh);
        // The encode flag is false and the sign flag true; the header text is dropped when e is
        // false.
        JaJ encoded = encoder.h(inputStream, false, false, true, this.e ? lbd : "", s, 0);

        try {
          if (y) {
            outputStream.Wr(JqY.Ux(encoder.R()));
          }
          else {
            UY(encoder.R());
          }

          System.Int32 count = 0;
          System.Byte[] buffer = new System.Byte[65536];
          while ((count = encoded.Wd(buffer)) > 0) {
            outputStream.O(buffer, 0, count);
          }
        }
        catch (System.IO.IOException ex) {
          throw new Jqo(10220, "Unable to encrypt stream (" + Jqo.g(ex, true) + ").");
        }
      }
    }

    /// <summary>
    /// Task form of wk, with the same checks in the same order.
    /// </summary>
    public async System.Threading.Tasks.Task wy() {
      Jha encoder;
      JaJ encoded;
      System.Int32 count;
      System.Byte[] buffer;

      try {
        if (UsesCryptoApi()) {
          CryptoApi().i(inputStream, outputStream, laq, lar);
        }
        else {
          PrepareContentHeaders(3);
          this.wx();
          b = 0;
          encoder = new Jha(biz);
          encoder.o(c);
          encoder.t(this.t);
          encoder.F(signerInfoType);
          encoder.L(lbp);
          encoder.a(W);
          encoder.j(Q);
          encoder.S(lbc);
          encoder.X(K);
          encoder.w(I);
          encoder.RR(lam);
          encoder.RL(m);
          encoder.u(includeContentHeaders);
          encoder.Rt(lbh);
          encoded = encoder.h(inputStream, false, false, true, this.e ? lbd : "", s, 0);

          try {
            if (y) {
              outputStream.Wr(JqY.Ux(encoder.R()));
            }
            else {
              UY(encoder.R());
            }

            count = 0;
            buffer = new System.Byte[65536];
            while ((count = await encoded.WG(buffer)) > 0) {
              await outputStream.Al(buffer, 0, count);
            }
          }
          catch (System.IO.IOException ex) {
            throw new Jqo(10220, "Unable to encrypt stream (" + Jqo.g(ex, true) + ").");
          }
        }
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Sign and encrypt. Only wc is checked up front; t goes to the encoder without the wx test
    /// that wk uses.
    /// </summary>
    public void wi() {
      if (UsesCryptoApi()) {
        CryptoApi().E(inputStream, outputStream, laq, lar);
      }
      else {
        PrepareContentHeaders(4);
        wc();
        b = 0;
        Jha encoder = new Jha(biz);
        encoder.o(c);
        encoder.t(this.t);
        encoder.L(lbp);
        encoder.a(W);
        encoder.M(lbb);
        encoder.j(Q);
        encoder.S(lbc);
        encoder.X(K);
        encoder.w(I);
        encoder.R(law);
        encoder.n(this.N);
        encoder.B(Gp());
        encoder.H(GR());
        encoder.k(Gl());
        encoder.RR(lam);
        encoder.RL(m);
        encoder.u(includeContentHeaders);
        encoder.i(recipientInfoType);
        encoder.F(signerInfoType);
        encoder.Rt(lbh);
        // lbd is passed whatever e is, unlike in wB and wk.
        JaJ encoded = encoder.h(inputStream, true, false, true, lbd, s, 0);

        try {
          if (y) {
            outputStream.Wr(JqY.Ux(encoder.R()));
          }
          else {
            UY(encoder.R());
          }

          System.Int32 count = 0;
          System.Byte[] buffer = new System.Byte[65536];
          while ((count = encoded.Wd(buffer)) > 0) {
            outputStream.O(buffer, 0, count);
          }
        }
        catch (System.IO.IOException ex) {
          throw new Jqo(10220, "Unable to encrypt stream (" + Jqo.g(ex, true) + ").");
        }
      }
    }

    /// <summary>
    /// Task form of wi.
    /// </summary>
    public async System.Threading.Tasks.Task wO() {
      Jha encoder;
      JaJ encoded;
      System.Int32 count;
      System.Byte[] buffer;

      try {
        if (UsesCryptoApi()) {
          CryptoApi().E(inputStream, outputStream, laq, lar);
        }
        else {
          PrepareContentHeaders(4);
          wc();
          b = 0;
          encoder = new Jha(biz);
          encoder.o(c);
          encoder.t(this.t);
          encoder.L(lbp);
          encoder.a(W);
          encoder.M(lbb);
          encoder.j(Q);
          encoder.S(lbc);
          encoder.X(K);
          encoder.w(I);
          encoder.R(law);
          encoder.n(this.N);
          encoder.B(Gp());
          encoder.H(GR());
          encoder.k(Gl());
          encoder.RR(lam);
          encoder.RL(m);
          encoder.u(includeContentHeaders);
          encoder.i(recipientInfoType);
          encoder.F(signerInfoType);
          encoder.Rt(lbh);
          encoded = encoder.h(inputStream, true, false, true, lbd, s, 0);

          try {
            if (y) {
              outputStream.Wr(JqY.Ux(encoder.R()));
            }
            else {
              UY(encoder.R());
            }

            count = 0;
            buffer = new System.Byte[65536];
            while ((count = await encoded.WG(buffer)) > 0) {
              await outputStream.Al(buffer, 0, count);
            }
          }
          catch (System.IO.IOException ex) {
            throw new Jqo(10220, "Unable to encrypt stream (" + Jqo.g(ex, true) + ").");
          }
        }
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Decrypt. A header block is first moved from the input into laq when y is set or ws finds
    /// one.
    /// </summary>
    public void we() {
      if (y || ws()) {
        wR();
      }

      if (UsesCryptoApi()) {
        CryptoApi().S(inputStream, outputStream, laq, lar);
      }
      else {
        Jhr decoder = new Jhr(ownerComponent, biz, outputStream);
        decoder.Ra(this.v);
        decoder.H(true);
        decoder.RG(T);
        decoder.RX(lal);
        decoder.B(this.t);
        decoder.a(lbo);
        decoder.F(lbf);
        decoder.E(lbg);
        decoder.Rw(processTransferEncoding);
        decoder.o(l);
        // Gk renders laq in UC's layout, while wf and P use UK's.
        decoder.C(Gk(), inputStream);
        UY(decoder.n());
        // Ub rebuilds lbb and O from what the decoder reports, so GD then returns the message's
        // algorithm rather than the configured one.
        Ub(decoder.a());
        lbj = decoder.u();
        // gb() is checked after the results are stored, so lar, lbb, O and lbj are already updated
        // when this throws.
        if (decoder.gb())
          throw new Jqo(10192, "Unable to decrypt message.");
      }
    }

    /// <summary>
    /// Task form of we.
    /// </summary>
    public async System.Threading.Tasks.Task wJ() {
      try {
        if (y || await wp()) {
          await wl();
        }

        if (UsesCryptoApi()) {
          CryptoApi().S(inputStream, outputStream, laq, lar);
        }
        else {
          Jhr decoder = new Jhr(ownerComponent, biz, outputStream);
          decoder.Ra(this.v);
          decoder.H(true);
          decoder.RG(T);
          decoder.RX(lal);
          decoder.B(this.t);
          decoder.a(lbo);
          decoder.F(lbf);
          decoder.E(lbg);
          decoder.Rw(processTransferEncoding);
          decoder.o(l);
          await decoder.Y(Gk(), inputStream);
          UY(decoder.n());
          Ub(decoder.a());
          lbj = decoder.u();
          if (decoder.gb()) throw new Jqo(10192, "Unable to decrypt message.");
        }
      }
      catch (System.Exception) {
        throw;
      }

    }

    /// <summary>
    /// Verify. Afterwards lbn, lax and lbh hold what the verifier reports, replacing the earlier
    /// values.
    /// </summary>
    public void wQ() {
      if (y || ws()) {
        wR();
      }

      if (UsesCryptoApi()) {
        CryptoApi().j(inputStream, outputStream, laq, lar);
      }
      else {
        try {
          // The verifier is kept in a field for the length of the run so that F can pass it an
          // updated list.
          activeVerifier = new Jhr(ownerComponent, biz, outputStream);
          activeVerifier.C(true);
          activeVerifier.RG(T);
          activeVerifier.RX(lal);
          activeVerifier.z(CollectSignerCertificates());
          activeVerifier.o(l);
          activeVerifier.S(verifyCertChain);
          activeVerifier.RR(normalizeMic);
          activeVerifier.C(Gk(), inputStream);
          UY(activeVerifier.n());
          lbn = activeVerifier.L();
          lax = activeVerifier.gp();
          lbh = activeVerifier.w();
        }
        catch (System.Exception ex) {
          // A Jqo keeps code 10201. Every other failure, non-Jqo exceptions included, becomes
          // 10196 inside a JSK.
          if (ex is Jqo) {
            System.Int32 code = ((Jqo)ex).n();
            if (!(code == 10201)) {
              code = 10196;
            }

            throw new JSK(
              ex,
              code,
              "Unable to verify signature: " + Jqo.B(ex));
          }
          else {
            throw new JSK(
              ex,
              10196,
              "Unable to verify signature: " + Jqo.B(ex));
          }
        }
        finally {
          // Cleared on every exit, so a later F call does not reach a finished verifier.
          activeVerifier = null;
        }
      }
    }

    /// <summary>
    /// Task form of wQ.
    /// </summary>
    public async System.Threading.Tasks.Task wn() {
      try {
        if (y || await wp()) {
          await wl();
        }
        if (UsesCryptoApi()) {
          CryptoApi().j(inputStream, outputStream, laq, lar);
        }
        else {
          try {
            activeVerifier = new Jhr(ownerComponent, biz, outputStream);
            activeVerifier.C(true);
            activeVerifier.RG(T);
            activeVerifier.RX(lal);
            activeVerifier.z(CollectSignerCertificates());
            activeVerifier.o(l);
            activeVerifier.S(verifyCertChain);
            activeVerifier.RR(normalizeMic);
            await activeVerifier.Y(Gk(), inputStream);
            UY(activeVerifier.n());
            lbn = activeVerifier.L();
            lax = activeVerifier.gp();
            lbh = activeVerifier.w();
          }
          catch (System.Exception ex) {
            if (ex is Jqo) {
              System.Int32 code = ((Jqo)ex).n();
              if (!(code == 10201)) {
                code = 10196;
              }

              throw new JSK(
                ex,
                code,
                "Unable to verify signature: " + Jqo.B(ex));
            }
            else {
              throw new JSK(
                ex,
                10196,
                "Unable to verify signature: " + Jqo.B(ex));
            }
          }
          finally {
            activeVerifier = null;
          }
        }

      }
      catch (System.Exception) {
        throw;
      }

    }
    #endregion

    /// <summary>
    /// Checks a detached signature over signedData without streams or headers. On success it sets
    /// lbn, lbc through UN, lbk, lbh and lbi from the returned JSw. Failures are wrapped the same
    /// way as in wQ.
    /// </summary>
    public void Y(System.Byte[] signedData, System.Byte[] signature) {
      JSM verifier;
      JSw info;
      try {
        verifier = new JSM(null, null, CollectSignerCertificates(), "");
        verifier.w(lal);
        info = verifier.w(signedData, signature, false);
        // Appends, so entries from earlier calls remain in lax.
        lax.AddRange(verifier.S());
        lbn = info.I;
        UN(info.k);
        lbk = info.kzx;
        lbh = info.g;
        lbi = info.p;
      }
      catch (System.Exception ex) {
        if (ex is Jqo) {
          System.Int32 code = ((Jqo)ex).n();
          if (!(code == 10201)) {
            code = 10196;
          }

          throw new JSK(
            ex,
            code,
            "Unable to verify signature: " + Jqo.B(ex));
        }
        else {
          throw new JSK(
            ex,
            10196,
            "Unable to verify signature: " + Jqo.B(ex));
        }
      }
    }

    /// <summary>
    /// For each entry of signedData.P, builds a No from signer.t.L(), or if that is null from
    /// signer.I.k.gos.L(); entries with neither are skipped. The oF() values are joined with CRLF.
    /// </summary>
    public System.String Uj(System.Byte[] data) {
      rP message = new rP();
      message.F(data);
      ro signedData = message.gon.v;
      JaP builder = new JaP();
      for (System.Int32 i = 0; i < signedData.P.n(); i++) {
        rh signer = (rh)signedData.P.Y(i);
        No certificate = null;
        if (signer.t != null) {
          certificate = new No(signer.t.L());
        }
        else if (signer.I != null) {
          certificate = new No(signer.I.k.gos.L());
        }

        if (certificate != null) {
          // The separator is added only once the builder holds text, so two values give "x\r\ny"
          // with no trailing break, and no values give an empty string.
          if (builder.B() > 0)
            builder.mQ("\r\n");
          builder.mQ(certificate.oF());
        }
      }

      return builder.V();
    }

    /// <summary>
    /// Builds a new Joi on each call, with lbq's entries first and lbn last when it is set.
    /// </summary>
    private Joi CollectSignerCertificates() {
      Joi certificates = new Joi();
      if (lbq != null && lbq.Count > 0)
        certificates.AddRange(lbq);
      if (lbn != null)
        certificates.Add(lbn);
      return certificates;
    }

    /// <summary>
    /// Decrypt and verify. It needs a usable t before anything is decoded, and the signer list
    /// comes from CollectSignerCertificates.
    /// </summary>
    public void wf() {
      if (y || ws()) {
        wR();
      }

      if (UsesCryptoApi()) {
        CryptoApi().a(inputStream, outputStream, laq, lar);
      }
      else {
        this.wx();
        Jhr decoder = new Jhr(ownerComponent, biz, outputStream);
        decoder.Ra(this.v);
        decoder.H(true);
        decoder.C(true);
        decoder.Rw(processTransferEncoding);
        decoder.RG(T);
        decoder.RX(lal);
        decoder.B(this.t);
        decoder.F(lbf);
        decoder.E(lbg);
        decoder.z(CollectSignerCertificates());
        decoder.S(verifyCertChain);
        // Like decrypt and verify, this decodes against the input headers (laq).
        decoder.C(UK(laq), inputStream);
        UY(decoder.n());
        lbn = decoder.L();
        lax = decoder.gp();
        // As in we, lar, lbn and lax are already updated when this throws.
        if (decoder.gb())
          throw new Jqo(10192, "Unable to decrypt message.");
      }
    }

    /// <summary>
    /// Task form of wf.
    /// </summary>
    public async System.Threading.Tasks.Task wh() {
      try {
        if (y || await wp()) {
          await wl();
        }

        if (UsesCryptoApi()) {
          CryptoApi().a(inputStream, outputStream, laq, lar);
        }
        else {
          wx();
          Jhr decoder = new Jhr(ownerComponent, biz, outputStream);
          decoder.Ra(this.v);
          decoder.H(true);
          decoder.C(true);
          decoder.Rw(processTransferEncoding);
          decoder.RG(T);
          decoder.RX(lal);
          decoder.B(this.t);
          decoder.F(lbf);
          decoder.E(lbg);
          decoder.z(CollectSignerCertificates());
          decoder.S(verifyCertChain);
          await decoder.Y(UK(laq), inputStream);
          UY(decoder.n());
          lbn = decoder.L();
          lax = decoder.gp();
          if (decoder.gb())
            throw new Jqo(10192, "Unable to decrypt message.");
        }

      }
      catch (System.Exception) {
        throw;
      }
    }

    /// <summary>
    /// Reads up to 8192 bytes through a JhY and reports whether the part before JY.g passes Jhr.w.
    /// The bytes read are then handed to reader.Nc.
    /// </summary>
    public System.Boolean ws() {
      try {
        System.Boolean hasHeaders = false;
        JhY reader = null;
        if (inputStream is JhY) {
          reader = (JhY)inputStream;
        }
        else {
          reader = new JhY(inputStream);
        }

        System.Byte[] buffer = new System.Byte[8192];
        System.Int32 count = reader.Wd(buffer);
        if (count > 0) {
          Jqz data = new Jqz(buffer, 0, count);
          System.Int32 end = data.z(JY.g);
          if (end >= 0 && Jhr.w(data.C(0, end), true))
            hasHeaders = true;
          reader.Nc(data.H());
        }

        // inputStream is replaced by the reader, so every later read in this operation goes
        // through the same JhY.
        inputStream = reader;
        return hasHeaders;
      }
      catch (System.IO.IOException ex) {
        throw new Jqo(0, "Error reading data:" + Jqo.B(ex));
      }
    }

    /// <summary>
    /// Task form of ws, with the same buffer size and test.
    /// </summary>
    public async System.Threading.Tasks.Task<System.Boolean> wp() {
      System.Boolean hasHeaders;
      System.Byte[] buffer;
      System.Int32 count;
      Jqz data;
      System.Int32 end;

      try {
        hasHeaders = false;
        JhY reader = null;
        if (inputStream is JhY) {
          reader = (JhY)inputStream;
        }
        else {
          reader = new JhY(inputStream);
        }

        buffer = new System.Byte[8192];
        count = await reader.WG(buffer);
        if (count > 0) {
          data = new Jqz(buffer, 0, count);
          end = data.z(JY.g);
          if (end >= 0 && Jhr.w(data.C(0, end), true)) hasHeaders = true;
          reader.Nc(data.H());
          data = null;
        }

        inputStream = reader;
        return hasHeaders;
      }
      catch (System.IO.IOException ex) {
        throw new Jqo(0, "Error reading data:" + Jqo.B(ex));
      }
    }

    /// <summary>
    /// Reads byte by byte until a blank line: LF followed by LF, or LF CR LF. For "A:
    /// 1\r\n\r\nbody", it stops after the second "\r\n", keeps those bytes in the block and leaves
    /// "body" in the stream.
    /// </summary>
    public void wR() {
      try {
        Jqz headers = new Jqz();
        System.Int32 ch = 0;
        while ((ch = inputStream.Ql()) > -1) {
          headers.B((System.Byte)ch);
          if (ch == 10) {
            ch = inputStream.Ql();
            headers.B((System.Byte)ch);
            if (ch == 13) {
              ch = inputStream.Ql();
              headers.B((System.Byte)ch);
              if (ch == 10) {
                break;
              }
            }
            else if (ch == 10) {
              break;
            }
          }
        }

        // The block, including its terminating blank line, replaces the contents handled by US for
        // laq.
        US(headers.F());
      }
      catch (System.IO.IOException ex) {
        throw new Jqo(0, "Error reading data:" + Jqo.B(ex));
      }
    }

    /// <summary>
    /// Although it returns a Task, it reads with the blocking Ql, exactly as wR does.
    /// </summary>
    public async System.Threading.Tasks.Task wl() {
      Jqz headers;
      System.Int32 ch;
      try {
        headers = new Jqz();
        ch = 0;
        while ((ch = inputStream.Ql()) > -1) {
          headers.B((System.Byte)ch);
          if (ch == 10) {
            ch = inputStream.Ql();
            headers.B((System.Byte)ch);
            if (ch == 13) {
              ch = inputStream.Ql();
              headers.B((System.Byte)ch);
              if (ch == 10) {
                break;
              }
            }
            else if (ch == 10) {
              break;
            }
          }
        }

        US(headers.F());
        headers = null;
      }
      catch (System.IO.IOException ex) {
        throw new Jqo(0, "Error reading data:" + Jqo.B(ex));
      }
    }

    /// <summary>
    /// Returns false wherever JY.H() is false, and true whenever base.M() is false. Otherwise, for
    /// operations other than 3 and 6, it is true when t or lbn has oo() equal to "IdEcPublicKey".
    /// Example: with base.M() true and r == 2, that key type selects JSh; with r == 3 it does not.
    /// </summary>
    private System.Boolean UsesCryptoApi() {
      if (!JY.H())
        return false;
      else if (!base.M())
        return true;
      else if (r != 3 &&
               !(r == 6)) {
        return ((t != null && t.oo() == "IdEcPublicKey")
                || (lbn != null && lbn.oo() == "IdEcPublicKey"));
      }
      else return false;
    }

    /// <summary>
    /// Opens the streams for an operation. An explicit stream is used first, then a file name, then
    /// the byte buffer, and ownership is recorded in lak and A for wA.
    /// </summary>
    protected internal void wu() {
      if (UsesCryptoApi() && !(this.r == 8)) {
        CryptoApi().S();
      }
      // Checked only when no output stream was supplied, a file name is set and overwrite is
      // false.
      if (g == null && outputFile.Length > 0 && !overwrite && new Jox(outputFile).j()) {
        throw new Jqo(10289, "OutputFile already exists and Overwrite is False.");
      }

      // The flags are cleared before the streams are chosen, so a stream from a previous run is
      // never treated as owned.
      lak = A = false;
      inputStream = lbl;
      if (inputStream == null) {
        // A set inputFile wins over inputData. A missing file becomes a Jqo.
        if (!JqY.bL(inputFile)) {
          try {
            inputStream = new Jof(new Jaw(inputFile));
          }
          catch (System.IO.FileNotFoundException ex) {
            throw new Jqo(ex);
          }
        }
        else {
          inputStream = new JaB(inputData);
        }
        lak = true;
      }
      // The wrapper is applied to caller streams as well as owned ones.
      if (normalizeCrlf)
        inputStream = new JhY(inputStream, true);
      outputStream = g;
      if (outputStream == null) {
        if (!JqY.bL(outputFile)) {
          try {
            outputStream = new JoY(new Jad(outputFile));
          }
          catch (System.IO.FileNotFoundException ex) {
            throw new Jqo(ex);
          }
        }
        else {
          outputStream = new Jae();
        }

        A = true;
      }
    }

    /// <summary>
    /// Closes the streams. For operation 8, output capture and the JSh call are skipped.
    /// </summary>
    protected internal void wA() {
      if (UsesCryptoApi() && !(this.r == 8)) {
        CryptoApi().i();
      }

      try {
        if (lak || closeInputStream) {
          inputStream.QN();
          inputStream = null;
        }

        if (A) {
          if (!(r == 8)) {
            if (outputStream != null) {
              // The bytes are copied before QN below runs, so wz can return them after the stream
              // is closed.
              System.IO.Stream inner = outputStream.a;
              if (inner is System.IO.MemoryStream) {
                outputData = ((System.IO.MemoryStream)inner).ToArray();
              }
            }
            // A Jae output overrides any value taken from a MemoryStream just above.
            if (outputStream is Jae) {
              outputData = ((Jae)outputStream).i();
            }
          }
        }
        if (A || closeOutputStream) {
          outputStream.QN();
          outputStream = null;
        }

      }
      catch (System.IO.IOException ex) {
        throw new Jqo(0, "Error writing data (" + Jqo.g(ex, true) + ").");
      }
    }

    /// <summary>
    /// Throws when t is missing or its Yb() is false.
    /// </summary>
    protected internal void wx() {
      if (t == null || !t.Yb()) {
        throw new Jqo(10222, "No digital id was specified.");
      }
    }

    /// <summary>
    /// Encodes in one pass with caller-chosen flags. It opens the streams itself and does not set r
    /// or clear lbk, and it skips PrepareContentHeaders, so lbd is used as it stands.
    /// </summary>
    public async System.Threading.Tasks.Task E(System.Boolean option, System.Boolean sign, System.Boolean encrypt, System.Int32 mode) {
      Jha encoder;
      JaJ encoded;
      System.Int32 count;
      System.Byte[] buffer;
      wu();
      try {
        encoder = new Jha(biz);
        encoder.o(c);
        encoder.t(this.t);
        encoder.L(lbp);
        encoder.a(W);
        encoder.M(lbb);
        encoder.S(lbc);
        encoder.R(law);
        encoder.n(this.N);
        encoder.B(Gp());
        encoder.H(GR());
        encoder.k(Gl());
        encoder.RR(lam);
        encoder.RL(m);
        // The order of h's arguments differs from the parameters: encrypt, then option, then sign.
        encoded = encoder.h(inputStream, encrypt, option, sign, lbd, s, mode);
        try {
          count = 0;
          buffer = new System.Byte[65536];
          while ((count = await encoded.WG(buffer)) > 0) {
            await outputStream.Al(buffer, 0, count);
          }
          // Both streams are closed here before wA runs in the finally block, and lar is set only
          // after the body is written.
          encoded.QN();
          outputStream.QN();
          UY(encoder.R());
          buffer = null;
        }
        catch (System.IO.IOException ex) {
          throw new Jqo(10220, "Unable to encrypt stream(" + Jqo.g(ex, true) + ").");
        }
        encoder = null;
        encoded = null;
      }
      finally {
        wA();
      }
    }
    /// <summary>
    /// Encodes one buffer through RF without streams, headers or recipient and OAEP checks.
    /// </summary>
    public System.Byte[] Uv(System.Byte[] data) {
      Jha encoder = new Jha(biz);
      encoder.o(c);
      encoder.t(this.t);
      encoder.L(lbp);
      encoder.a(W);
      encoder.M(lbb);
      encoder.S(lbc);
      encoder.R(law);
      encoder.RR(lam);
      encoder.RL(m);
      return encoder.RF(data);
    }
    /// <summary>
    /// Runs P with both extra flags false.
    /// </summary>
    public async System.Threading.Tasks.Task R(System.Boolean decrypt, System.Boolean verify) {
      try {
        await P(decrypt, verify, false, false);
      }
      catch (System.Exception) {
        throw;
      }
    }

    /// <summary>
    /// Decodes with caller-chosen decrypt and verify flags, opening the streams itself and always
    /// closing them through wA. The header block is not read off the input first.
    /// </summary>
    public async System.Threading.Tasks.Task P(System.Boolean decrypt, System.Boolean verify, System.Boolean firstOption, System.Boolean secondOption) {
      wu();
      try {
        Jhr decoder = new Jhr(ownerComponent, biz, outputStream, false, firstOption, secondOption);
        decoder.H(decrypt);
        decoder.C(verify);
        decoder.RG(T);
        decoder.RX(lal);
        decoder.B(this.t);
        decoder.z(CollectSignerCertificates());
        await decoder.Y(UK(laq), inputStream);
        UY(decoder.n());
        lbn = decoder.L();
        lax = decoder.gp();
        // Stores the decoder's g() through JqY.L into lbk, where Gf can read it.
        lbk = JqY.L(decoder.g());
      }
      finally {
        wA();
      }

    }

    /// <summary>
    /// Counts the entries in law whose M() is not empty. Two entries that both have empty M() still
    /// count as zero and throw.
    /// </summary>
    protected internal void wc() {
      System.Int32 count = 0;
      for (System.Int32 i = 0; i < law.Count; i++) {
        if (((No)law[i]).M().Length != 0)
          count++;
      }
      if (count == 0) {
        throw new Jqo(10199, "An encryption certificate was not specified.");
      }
    }

    /// <summary>
    /// Errors are forwarded only when the owner was a JSf; otherwise they are dropped.
    /// </summary>
    public override void FireError(System.Int32 code, System.String description) {
      if (ownerComponent != null) {
        ownerComponent.FireError(code, description);
      }
    }

    /// <summary>
    /// Returns an empty string when either name or value is empty. Otherwise it gives Jqq.X's
    /// result for the name followed by ": " and the value, within maxLength, plus CRLF.
    /// </summary>
    public static System.String E(System.String name, System.String value, System.Int32 maxLength) {
      if (!value.Equals("") && !name.Equals("")) {
        return Jqq.X(name + ": ", value, maxLength, "") + "\r\n";
      }
      else
        return "";
    }

    /// <summary>
    /// Int32.MaxValue effectively removes the length limit.
    /// </summary>
    public static System.String X(System.String name, System.String value) {
      return E(name, value, System.Int32.MaxValue);
    }

    public static System.String B(Joi headers, System.String name) {
      return Jqq.H(Ya.i(Ya.w(headers, name)));
    }

    public void Ux(System.String path) {
      inputFile = path;
    }

    public void UF(System.Byte[] data) {
      inputData = data;
    }

    public void Up(System.String path) {
      outputFile = path;
    }

    /// <summary>
    /// Holds what wA captured from an owned output; otherwise it keeps the empty value GA set or
    /// the last captured result.
    /// </summary>
    public System.Byte[] wz() {
      return outputData;
    }

    /// <summary>
    /// Builds lbd from a clone of laq, so laq itself is never changed. For operation 2 with no
    /// headers it adds Content-Type text/plain with charset iso-8859-1 and Transfer-Encoding 8bit.
    /// las and lat apply only to operations 3 and 4.
    /// </summary>
    private void PrepareContentHeaders(System.Int32 operation) {
      includeContentHeaders = false;
      Joi headers = (Joi)laq.Clone();
      if (operation == 2) {
        if (headers.Count == 0) {
          headers.Add(new hw("Content-Type", "text/plain; charset=\"iso-8859-1\""));
          headers.Add(new hw("Content-Transfer-Encoding", "8bit"));
        }
      }
      else if (operation == 3 || operation == 4) {
        String[] detected = null;
        // Detection needs W, no caller stream and a set inputFile. detected[0] is used as the
        // content type and detected[1] as the transfer encoding.
        if (W && lbl == null && !JqY.bL(inputFile)) {
          detected = ue.Fb(inputFile);
        }

        // True when W holds and any one of these is present: a detected type, a set lat, or an
        // existing Content-Transfer-Encoding. Otherwise the earlier reset to false stands.
        if (W && (!(detected == null && JqY.bL(lat)) || !(FindHeader(headers, "Content-Transfer-Encoding") < 0))) {
          includeContentHeaders = true;
        }

        // Example: with operation 3, no headers and nothing detected, lbd becomes "Content-Type:
        // text/plain; charset=\"iso-8859-1\"\r\nContent-Transfer-Encoding: 7bit\r\n". When headers
        // exist but lack the encoding, 8bit is added instead.
        if (headers.Count == 0) {
          headers.Add(new hw("Content-Type", detected == null ? "text/plain; charset=\"iso-8859-1\"" : detected[0]));
          headers.Add(new hw("Content-Transfer-Encoding", detected == null ? "7bit" : detected[1]));
        }
        else {
          if (FindHeader(headers, "Content-Transfer-Encoding") < 0) {
            headers.Add(new hw("Content-Transfer-Encoding", detected == null ? "8bit" : detected[1]));
          }

          if (detected != null && FindHeader(headers, "Content-Type") < 0) {
            headers.Add(new hw("Content-Type", detected[0]));
          }
        }

        // las and lat override whatever was given or detected, changing the existing entry in
        // place or appending one.
        if (!JqY.bL(las)) {
          System.Int32 typeIndex = FindHeader(headers, "Content-Type");
          if (typeIndex < 0) {
            headers.Add(new hw("Content-Type", las));
          }
          else {
            ((hw)headers[typeIndex]).C(las);
          }
        }

        if (!JqY.bL(lat)) {
          System.Int32 encodingIndex = FindHeader(headers, "Content-Transfer-Encoding");
          if (encodingIndex < 0) {
            headers.Add(new hw("Content-Transfer-Encoding", lat));
          }
          else {
            ((hw)headers[encodingIndex]).C(lat);
          }
        }
      }

      lbd = UK(headers);
    }

    /// <summary>
    /// Compares lower-cased names through JqY.KK, skips null entries and returns the first match,
    /// or -1.
    /// </summary>
    private System.Int32 FindHeader(Joi headers, System.String name) {
      for (System.Int32 i = 0; i < headers.Count; i++) {
        hw header = (hw)headers[i];
        if (header != null && JqY.KK(header.n().ToLower(System.Globalization.CultureInfo.InvariantCulture), name.ToLower(System.Globalization.CultureInfo.InvariantCulture)) == 0)
          return i;
      }

      return -1;
    }


  }

}
