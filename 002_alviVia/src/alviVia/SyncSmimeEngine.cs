using alviVia;
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using nsoftware.IPWorksEDI;

namespace alviVia {
  internal sealed class SyncSmimeEngine : ewY {
    /// <summary>
    /// Current operation code, set by td and read by UseSystemApi, yt and yo. Codes 3 and 6 keep
    /// the internal path, and 8 skips the helper calls and the capture of output bytes.
    /// </summary>
    protected internal int I;
    /// <summary>
    /// Key length in bits that q derives from the encryption algorithm name; 0 when the name
    /// matches none of the listed forms.
    /// </summary>
    protected internal int f;
    /// <summary>
    /// Passed to writers through nn, and also gates the content-type and transfer-encoding
    /// detection in PrepareHeaders; lu resets it to true.
    /// </summary>
    protected internal bool a;
    protected internal bool D;
    /// <summary>
    /// The ApplyB64Encoding setting stores its value here and the inverse in wyh. Writers receive
    /// wyh through ne and wyg as an argument to n. tx changes only this field, not wyh.
    /// </summary>
    protected internal bool wyg = true;
    protected internal bool wyh = false;
    protected internal exY wzh;
    /// <summary>
    /// Digest selector for ts: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512; any other
    /// value makes ts return without touching wzf.
    /// </summary>
    protected internal int e = 0;
    /// <summary>
    /// Set by yt when it opened the input stream itself; yo and the error path in td close the
    /// input stream only when this flag (or closeInputStream) is set.
    /// </summary>
    protected internal bool G = false;
    /// <summary>
    /// Output counterpart of G: true when yt created the output stream, which also makes yo capture
    /// the written bytes into outputData.
    /// </summary>
    protected internal bool wyi = false;
    protected internal bool U = true;
    protected internal bool V = false;
    protected internal bool wyj = false;
    /// <summary>
    /// IncludeInternalHeaders: when false, encrypt-only and sign-only pass an empty header string
    /// instead of l; sign-and-encrypt always passes l.
    /// </summary>
    protected internal bool wyk = true;
    protected internal bool y = true;
    protected internal bool wyl = false;
    protected internal bool wym = false;
    protected internal bool wyn = false;
    protected internal bool wyo = false;
    protected internal bool wyp = true;
    protected internal bool wyq = true;
    private string inputFile;
    private byte[] inputData;
    private string outputFile;
    private byte[] outputData;
    private bool overwrite = true;
    /// <summary>
    /// Working streams for the operation in progress, chosen by yt from the caller streams, the
    /// file names or the in-memory data, and released by yo.
    /// </summary>
    private BSi inputStream;
    private BSi outputStream;
    private bool closeInputStream;
    private bool closeOutputStream;
    private bool useAlgorithmOids = false;
    private bool verifyCertChain = false;
    private bool normalizeMic = false;
    private bool normalizeCrlf = false;
    private string oaepRsaHashAlgorithm = "sha256";
    private string oaepMgf1HashAlgorithm = "";
    private string oaepParams = "";
    /// <summary>
    /// Input message headers, filled by i or by yE when headers are read off the input stream, and
    /// used by PrepareHeaders as the starting set.
    /// </summary>
    protected internal Bha wyu = new Bha();
    /// <summary>
    /// Output headers, replaced through tv with the writer's or reader's header text after each
    /// operation.
    /// </summary>
    protected internal Bha wyv = new Bha();
    /// <summary>
    /// InputContentType and InputContentTransferEncoding overrides that PrepareHeaders applies for
    /// signing operations, replacing or adding the header.
    /// </summary>
    protected internal string A = "";
    protected internal string W = "";
    private bool hasTransferEncoding = false;
    private bool processTransferEncoding = true;
    private int signerInfoType = 0;
    private int recipientInfoType = 0;
    /// <summary>
    /// Recipient certificates for encryption; yu requires at least one with a non-empty vx value.
    /// </summary>
    protected internal Bha p = new Bha();
    /// <summary>
    /// Certificate list taken from the reader after verification; P(byte[], byte[]) appends to it
    /// instead of replacing it.
    /// </summary>
    protected internal Bha wyy = new Bha();
    protected internal string Q = "";
    protected internal string K = "";
    protected internal string wyz = "";
    protected internal string wza = "";
    protected internal string wzb = "";
    /// <summary>
    /// Header block written in front of the content. lu sets a text/plain default, n(string) sets
    /// it directly and PrepareHeaders rebuilds it for operations 2, 3 and 4.
    /// </summary>
    protected internal string l = "";
    protected internal string N = "";
    /// <summary>
    /// Recipient certificate text and file name, handed to readers through uf and uQ during
    /// decryption.
    /// </summary>
    protected internal string m = "";
    protected internal string T = "";
    /// <summary>
    /// SMIMECapabilities value that writers receive through nJ; verification overwrites it with the
    /// capabilities found in the message.
    /// </summary>
    protected internal string wzc = "";
    /// <summary>
    /// Read-only results: wzd is filled only by P(byte[], byte[]), and wze only by the decrypt path
    /// in lz.
    /// </summary>
    protected internal string wzd = "";
    protected internal string wze = "";
    /// <summary>
    /// Digest bytes; lS resets them to ewY.h at the start of every td call, and ts, P(byte[],
    /// byte[]) or H then fill them.
    /// </summary>
    protected internal byte[] wzf = ewY.h;
    /// <summary>
    /// Caller-supplied input and output streams set by t(BSi) and w(BSi); in yt they take
    /// precedence over file names and byte arrays.
    /// </summary>
    protected internal BSi wzg = null;
    protected internal BSi r = null;
    /// <summary>
    /// Y is the signing or decrypting certificate set by H(etP). wzi is the signer certificate, set
    /// by M or filled after verification. wzj goes to readers through a and wzk to writers through
    /// S.
    /// </summary>
    protected internal etP Y = null;
    protected internal etP wzi = null;
    protected internal etP wzj = null;
    protected internal etP wzk = null;
    /// <summary>
    /// Extra signer certificates that GetSignerCerts places ahead of wzi.
    /// </summary>
    protected internal Bha d = new Bha();
    /// <summary>
    /// Lookup from attribute OIDs to short names, filled in the constructor.
    /// </summary>
    protected internal Hashtable wzl = new Hashtable();
    private object apiHelper = null;
    private eaf owner = null;
    /// <summary>
    /// Non-null only while yn runs, so that M can push a changed signer list into a verification in
    /// progress.
    /// </summary>
    private eor activeVerifier = null;

    public SyncSmimeEngine(object ownerComponent, object context) : base(context) {
      // The owner is kept only when it is an eaf; otherwise FireError drops every error.
      if (ownerComponent is eaf) {
        owner = (eaf) ownerComponent;
      }
      wzh = new exY(null, context);
      // lu sets every default before the OID table is filled, so the table is not touched by it.
      lu();
      ewz.Y(wzl, "1.2.840.113549.1.9.1", "E");
      ewz.Y(wzl, "2.5.4.3", "CN");
      ewz.Y(wzl, "2.5.4.6", "C");
      ewz.Y(wzl, "2.5.4.7", "L");
      ewz.Y(wzl, "2.5.4.8", "S");
      ewz.Y(wzl, "2.5.4.9", "STREET");
      ewz.Y(wzl, "2.5.4.10", "O");
      ewz.Y(wzl, "2.5.4.11", "OU");
      ewz.Y(wzl, "2.5.4.12", "T");
      ewz.Y(wzl, "2.5.4.17", "PostalCode");
    } // constructor

    /// <summary>
    /// Handles named settings. When setting.Or() is true, a recognized name returns its current
    /// value as a string; otherwise the new value is stored and an empty string returned. Branches
    /// that store without returning, such as OAEPRSAHashAlgorithm, and write attempts on read-only
    /// names such as InputMessageSigned, fall through to base.TO at the end.
    /// </summary>
    protected internal override string TO(ewq setting) {
      if (setting.S("GenerateSignatureTimestamp")) {
        // base.D() true means the internal security path, since UseCryptoAPI reports its inverse;
        // timestamps can be configured only on that path.
        if (!base.D()) {
          throw new ewr(10204, "Generating timestamps is not configurable when using the Crypto API.");
        }
        if (!setting.Or()) {
          U = setting.Op();
          return "";
        } else {
          return U.ToString();
        }
      } else if (setting.S("IncludeHeaders")) {
        if (!setting.Or()) {
          wyj = setting.Op();
          return "";
        } else {
          return wyj.ToString();
        }
      } else if (setting.S("UseRandomFilling")) {
        if (!setting.Or()) {
          wyp = setting.Op();
          return "";
        } else {
          return wyp.ToString();
        }
      } else if (setting.S("RecipientCert")) {
        if (!setting.Or()) {
          m = setting.OJ();
          return "";
        } else {
          return m;
        }
      } else if (setting.S("RecipientCertFile")) {
        if (!setting.Or()) {
          T = setting.OJ();
          return "";
        } else {
          return T;
        }
      } else if (setting.S("ApplyB64Encoding")) {
        if (!setting.Or()) {
          wyg = setting.Op();
          // The inverse is kept in wyh because writers take the flag through ne in that form.
          wyh = !wyg;
          return "";
        } else {
          return wyg.ToString();
        }
      } else if (setting.S("ParseInternalHeaders")) {
        if (!setting.Or()) {
          y = setting.Op();
          return "";
        } else {
          return y.ToString();
        }
      } else if (setting.S("IncludeInternalHeaders")) {
        if (!setting.Or()) {
          wyk = setting.Op();
          return "";
        } else {
          return wyk.ToString();
        }
      } else if (setting.S("InputMessageSigned")) {
        // Derived from the current input headers, not from a stored flag.
        if (setting.Or()) {
          return B().ToString();
        }
      } else if (setting.S("InputMessageEncrypted")) {
        if (setting.Or()) {
          return i().ToString();
        }
      } else if (setting.S("useOAEP")) {
        if (!setting.Or()) {
          wyl = setting.Op();
          return "";
        } else {
          return wyl.ToString();
        }
      } else if (setting.S("OAEPRSAHashAlgorithm")) {
        if (setting.Or()) {
          return lE();
        } else {
          tU(setting.OJ());
        }
      } else if (setting.S("OAEPMGF1HashAlgorithm")) {
        if (setting.Or()) {
          return lw();
        } else {
          to(setting.OJ());
        }
      } else if (setting.S("OAEPParams")) {
        if (setting.Or()) {
          return lt();
        } else {
          tJ(setting.OJ());
        }
      } else if (setting.S("ApplyB64Encoding")) {
        if (setting.Or()) {
          return wyg.ToString();
        } else {
          wyg = setting.Op();
        }
      } else if (setting.S("NormalizeMIC")) {
        if (setting.Or()) {
          return normalizeMic.ToString();
        } else {
          normalizeMic = setting.Op();
          return "";
        }
      } else if (setting.S("NormalizeCRLF")) {
        if (setting.Or()) {
          return normalizeCrlf.ToString();
        } else {
          normalizeCrlf = setting.Op();
          return "";
        }
      } else if (setting.S("UsePSS")) {
        if (!setting.Or()) {
          wym = setting.Op();
          return "";
        } else {
          return wym.ToString();
        }
      } else if (setting.S("RequireOAEP")) {
        if (!setting.Or()) {
          wyn = setting.Op();
          return "";
        } else {
          return wyn.ToString();
        }
      } else if (setting.S("RequirePSS")) {
        if (!setting.Or()) {
          wyo = setting.Op();
          return "";
        } else {
          return wyo.ToString();
        }
      } else if (setting.S("WrapDigestInfo")) {
        if (setting.Or()) {
          return S().ToString();
        } else {
          k(setting.Op());
          return "";
        }
      } else if (setting.S("CloseInputStreamAfterProcess")) {
        if (setting.Or()) {
          return closeInputStream.ToString();
        } else {
          closeInputStream = setting.Op();
          return "";
        }
      } else if (setting.S("CloseOutputStreamAfterProcess")) {
        if (setting.Or()) {
          return closeOutputStream.ToString();
        } else {
          closeOutputStream = setting.Op();
          return "";
        }
      } else if (setting.S("SMIMECapabilities")) {
        if (setting.Or()) {
          return wzc;
        } else {
          wzc = setting.Of();
          return "";
        }
      } else if (setting.S("SignatureScheme")) {
        if (setting.Or()) {
          return wzd;
        }
      } else if (setting.S("EncryptionPaddingScheme")) {
        if (setting.Or()) {
          return wze;
        }
      } else if (setting.S("InputContentType")) {
        if (setting.Or()) {
          return A;
        } else {
          A = setting.OJ();
          return "";
        }
      } else if (setting.S("InputContentTransferEncoding")) {
        if (setting.Or()) {
          return W;
        } else {
          W = setting.OJ();
          return "";
        }
      } else if (setting.S("RecipientInfoType")) {
        if (setting.Or()) {
          return recipientInfoType.ToString();
        } else {
          recipientInfoType = setting.Oh();
          return "";
        }
      } else if (setting.S("SignerInfoType")) {
        if (setting.Or()) {
          return signerInfoType.ToString();
        } else {
          signerInfoType = setting.Oh();
          return "";
        }
      } else if (setting.S("UseAlgorithmOIDS")) {
        if (setting.Or()) {
          return useAlgorithmOids.ToString();
        } else {
          useAlgorithmOids = setting.Op();
          return "";
        }
      } else if (setting.S("VerifyCertChain")) {
        if (setting.Or()) {
          return verifyCertChain.ToString();
        } else {
          verifyCertChain = setting.Op();
          return "";
        }
      } else if (setting.S("VerifyMessageSignature")) {
        if (!setting.Or()) {
          // Requires exactly two comma-separated parts: "X,Y" becomes two byte arrays through
          // ewa.t that P verifies, while one or three parts throw.
          string[] parts = ewa.q(setting.Of(), ",", true);
          if (!(parts.Length == 2)) throw new ewr(0, "Invalid input parameters.");
          byte[] firstPart = ewa.t(parts[0]);
          byte[] secondPart = ewa.t(parts[1]);
          P(firstPart, secondPart);
          return "";
        }
      } else if (setting.S("SignerCertsThumbprint")) {
        if (!setting.Or()) {
          // A write to this name returns a result: the input is converted to bytes and tr returns
          // the certificate text found in it.
          byte[] encoded = ewa.t(setting.Of());
          return tr(encoded);
        }
      } else if (setting.S("ProcessTransferEncodingForResult")) {
        if (setting.Or()) {
          return processTransferEncoding.ToString();
        } else {
          processTransferEncoding = setting.Op();
          return "";
        }
      } else if (setting.S("UseCryptoAPI")) {
        if (!setting.Or()) {
          // Enabling the Crypto API throws where ewY.P() is false; the stored flag is the inverse,
          // since P(bool) takes the internal-API choice.
          if (!ewY.P() && setting.Op()) {
            throw new ewr(702, "UseCryptoAPI is not supported on this operating system.");
          }
          P(!setting.Op());
          return "";
        } else {
          return (!base.D()).ToString();
        }
      } else if (setting.S("CSP")) {
        // The CSP is reachable only when the internal path is off.
        if (base.D()) {
          throw new ewr(10204, "Getting the CSP is not available when not using the Crypto API.");
        }
        if (!setting.Or()) {
          tG(setting.Of());
          return "";
        } else {
          return lF();
        }
      } else if (setting.S("UseInternalSecurityAPI")) {
        if (!setting.Or()) {
          P(setting.Op());
          return "";
        } else {
          return base.D().ToString();
        }
      } else if (setting.S("UseFIPSCompliantAPI")) {
        // Writes are delegated to the base, while reads report ewY.vdr directly.
        if (!setting.Or()) {
          return base.TO(setting);
        } else {
          return ewY.vdr.ToString();
        }
      }
      return base.TO(setting);
    } // TO

    public void t(BSi stream) {
      wzg = stream;
    }

    public void w(BSi stream) {
      r = stream;
    }

    /// <summary>
    /// n runs operation 2 (lR, encryption), j runs 3 (lB, signing), g runs 5 (lz, decryption), F
    /// runs 6 (yn, verification) and E runs 1, which only resets through lu.
    /// </summary>
    public void n() {
      td(2);
    }

    public void j() {
      td(3);
    }

    public void g() {
      td(5);
    }

    public void F() {
      td(6);
    }

    public void E() {
      td(1);
    }

    public void H(etP cert) {
      // Certificates whose dd() is true are refused before they are stored; null clears the
      // certificate.
      if (cert != null && cert.dd()) throw new ewr(702, "The SecurityKey store type is not supported for this operation.");
      Y = cert;
    }

    public etP w() {
      return Y;
    }

    public void o(etP cert) {
      wzk = cert;
    }

    public void C(etP cert) {
      wzj = cert;
    }

    public void M(etP cert) {
      wzi = cert;
      // While yn is running, this refreshes that verifier's certificate list with the new signer
      // certificate.
      if (activeVerifier != null) {
        activeVerifier.uD(GetSignerCerts());
      }
    }

    public etP t() {
      return wzi;
    }

    public Bha o() {
      return d;
    }

    public void B(bool value) {
      a = value;
    }

    public void k(bool value) {
      wyq = value;
    }

    public bool S() {
      return wyq;
    }

    /// <summary>
    /// Normalizes an encryption algorithm name and derives f. For example "aesgcm192" is
    /// upper-cased and matches AESGCM192, so f becomes 192, and eaL.a then resolves the final
    /// value. If that value is one of the two listed OIDs and no length was found, f defaults to
    /// 128. The default "3DES" from lu leaves f at 0.
    /// </summary>
    public void q(string algorithm) {
      algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      wza = ewa.o(algorithm);
      if (wza.Equals("RC2CBC40")) {
        f = 40;
      } else if (wza.Equals("RC2CBC64")) {
        f = 64;
      } else if (wza.Equals("RC2CBC128")) {
        f = 128;
      } else if (wza.Equals("AESCBC128") || wza.Equals("AESGCM128") || wza.Equals("AESGCM")) {
        f = 128;
      } else if (wza.Equals("AESCBC192") || wza.Equals("AESGCM192")) {
        f = 192;
      } else if (wza.Equals("AESCBC256") || wza.Equals("AESGCM256")) {
        f = 256;
      } else {
        f = 0;
      }
      wza = eaL.a(wza);
      if ((wza.Equals("1.2.840.113549.3.2") || wza.Equals("2.16.840.1.101.3.4.1.2")) && f == 0) {
        f = 128;
      }
    }

    public string u() {
      return wza;
    }

    public void n(string headers) {
      l = ewa.o(headers);
    }

    public string P() {
      return z(wyu);
    }

    public void i(string headers) {
      eLh.n(wyu, headers);
    }

    public Bha M() {
      return wyv;
    }

    /// <summary>
    /// Joins headers as "Name: value\r\n". A header with an empty name yields " value\r\n", a
    /// continuation-style line with a leading space, unlike tp, which emits "value\r\n".
    /// </summary>
    public string z(Bha headers) {
      string result = "";
      for (int index = 0; index < headers.Count; index++) {
        if (((etz) headers[index]).j().Length > 0) {
          result = result + ((etz) headers[index]).j() + ":";
        }
        result = result + " " + ((etz) headers[index]).Y() + "\r\n";
      }
      return result;
    }

    public void tv(string headers) {
      eLh.n(wyv, headers);
    }

    public string R() {
      return z(wyv);
    }

    /// <summary>
    /// Checks the lower-cased input header text for either pkcs7-signature type or "signed-data";
    /// any substring match counts.
    /// </summary>
    public bool B() {
      string headers = z(wyu).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (headers.IndexOf("application/pkcs7-signature", StringComparison.Ordinal) != -1) return true;
      if (headers.IndexOf("application/x-pkcs7-signature", StringComparison.Ordinal) != -1) return true;
      if (headers.IndexOf("signed-data", StringComparison.Ordinal) != -1) return true;
      return false;
    }

    /// <summary>
    /// Same substring test for the pkcs7-mime types or "enveloped-data".
    /// </summary>
    public bool i() {
      string headers = z(wyu).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (headers.IndexOf("application/pkcs7-mime", StringComparison.Ordinal) != -1) return true;
      if (headers.IndexOf("application/x-pkcs7-mime", StringComparison.Ordinal) != -1) return true;
      if (z(wyu).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", StringComparison.Ordinal) != -1) return true;
      return false;
    }

    public Bha z() {
      return p;
    }

    public string ln() {
      return wzb;
    }

    /// <summary>
    /// Upper-cases and normalizes a digest algorithm name; lu calls it with "SHA256", and P(byte[],
    /// byte[]) calls it with the algorithm found in the signature.
    /// </summary>
    public void tt(string algorithm) {
      algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      wzb = eaL.a(ewa.o(algorithm));
    }

    /// <summary>
    /// Returns the converted digest, or null if the conversion throws anything.
    /// </summary>
    public byte[] lj() {
      try {
        return ewa.C(wzf, false);
      } catch (Exception) {
        return null;
      }
    }

    public bool lg() {
      return wyg;
    }

    public void tx(bool value) {
      wyg = value;
    }

    public void tw(bool value) {
      wzh.P(value);
    }

    protected internal string lF() {
      return N;
    }

    protected internal void tG(string csp) {
      N = csp;
    }

    /// <summary>
    /// Same join as z, but a header without a name contributes only its value and CRLF, with no
    /// leading space; PrepareHeaders, lP, yg and H use this form.
    /// </summary>
    public string tp(Bha headers) {
      string result = "";
      for (int index = 0; index < headers.Count; index++) {
        etz header = (etz) headers[index];
        if (header.j().Length > 0) {
          result = result + header.j() + ": ";
        }
        result = result + header.Y() + "\r\n";
      }
      return result;
    }

    public void tH(bool value) {
      wym = value;
    }

    public void tU(string value) {
      oaepRsaHashAlgorithm = value;
    }

    public string lE() {
      return oaepRsaHashAlgorithm;
    }

    public string lw() {
      return oaepMgf1HashAlgorithm;
    }

    public void to(string value) {
      oaepMgf1HashAlgorithm = value;
    }

    public void tJ(string value) {
      oaepParams = value;
    }

    public string lt() {
      return oaepParams;
    }

    /// <summary>
    /// Created on first use and then reused for the life of the engine.
    /// </summary>
    private eah GetApiHelper() {
      if (apiHelper == null) {
        apiHelper = new eah(this);
      }
      return (eah) apiHelper;
    }

    /// <summary>
    /// Hashes data with the algorithm that e selects and stores the result in wzf; a
    /// CryptographicException from the hash is rethrown as ewr.
    /// </summary>
    protected internal void ts(byte[] data) {
      string  algorithm = "";
      if (e == 2) {
        algorithm = "md5";
      } else if (e == 1) {
        algorithm = "sha1";
      } else if (e == 4) {
        algorithm = "sha-256";
      } else if (e == 5) {
        algorithm = "sha-384";
      } else if (e == 6) {
        algorithm = "sha-512";
      } else if (e == 3) {
        algorithm = "sha-224";
      } else {
        return;
      }
      try {
        wzf = eiC.S(algorithm, data);
      } catch (System.Security.Cryptography.CryptographicException ex) {
        throw new ewr(ex);
      }
    }

    internal void lS() {
      wzf = ewY.h;
    }

    /// <summary>
    /// Restores defaults: cleared header and recipient lists, internal API, 3DES and SHA256, a
    /// text/plain header block, no file names or data, and overwrite on. It leaves Y, d, m, T and
    /// the caller streams wzg and r untouched.
    /// </summary>
    public void lu() {
      I = 0;
      D = true;
      a = true;
      inputData = ewY.h;
      outputData = ewY.h;
      wyu.Clear();
      wyv.Clear();
      p.Clear();
      P(true);
      q("3DES");
      tt("SHA256");
      l = "Content-Type: text/plain\r\n";
      inputFile = "";
      outputFile = "";
      closeInputStream = false;
      closeOutputStream = false;
      wyp = true ;
      A = "";
      W = "";
      wzi = null;
      overwrite = true;
      wyj = false;
    }

    internal void td(int operation) {
      lS();
      I = operation;
      if (operation != 0 && !(operation == 1)) {
        yt();
      }
      try {
        switch (operation) {
          case 0:
          case 1:
            lu();
            return;
          case 2:
            lR();
            break;
          case 3:
            lB();
            break;
          case 4:
            li();
            break;
          case 5:
            lz();
            break;
          case 6:
            yn();
            break;
          case 7:
            yg();
            break;
          case 8:
            lP();
            break;
          case 9:
            lM();
            break;
        }
      } catch (ewr ex) {
        if (UseSystemApi()) {
          GetApiHelper().X();
        } else {
          try {
            if (G) {
              inputStream.vQ();
              inputStream = null;
            }
            if (wyi) {
              outputStream.vQ();
              outputStream = null;
            }
          } catch (Exception) {
          }
        }
        throw ex;
      }
      yo();
      I = 0;
    }

    /// <summary>
    /// Operation 8 passes the formatted input headers and the input stream to eaB; no output is
    /// written, which is why yo skips output capture for this code.
    /// </summary>
    public void lP() {
      eaB largeFile = new eaB(owner);
      largeFile.E(useAlgorithmOids);
      largeFile.n(tp(wyu), inputStream);
    }

    public void lM() {
      // If IncludeHeaders is set or the input begins with a recognizable header block, yE first
      // moves those headers from the stream into wyu, so the reader sees only what follows.
      if (wyj || yF()) {
        yE();
      }
      eor reader = new eor(owner, vdz, outputStream);
      reader.uY(true);
      reader.uW(true);
      reader.w(P(), inputStream);
    }

    /// <summary>
    /// Encryption: writer.n receives encrypt true and sign false, matching the argument order in E.
    /// PrepareHeaders and yu run first, so a missing recipient certificate fails before any output
    /// is written.
    /// </summary>
    public void lR() {
      if (UseSystemApi()) {
        GetApiHelper().j(inputStream, outputStream, wyu, wyv);
      } else {
        PrepareHeaders(2);
        yu();
        eoa writer = new eoa(vdz);
        writer.V(wza);
        writer.n(p);
        writer.C(wyl);
        writer.H(lE());
        writer.Y(lw());
        writer.z(lt());
        writer.t(recipientInfoType);
        BSi resultStream = writer.n(inputStream, true, false, false, wyk ? l : "", wyg, 0);
        try {
          // With IncludeHeaders, the writer's headers go into the output stream ahead of the body;
          // otherwise they are kept in wyv.
          if (wyj) {
            outputStream.vK(ewa.BU(writer.k()));
          } else {
            tv(writer.k());
          }
          int count = 0;
          // The result is copied in 64 KiB chunks until TJ returns 0 or less.
          byte[] buffer = new byte[65536];
          while ((count = resultStream.TJ(buffer)) > 0) {
            outputStream.WQ(buffer, 0, count);
          }
        } catch (System.IO.IOException ex) {
          throw new ewr(10220, "Unable to encrypt stream (" + ewr.M(ex, true) + ").");
        }
      }
    }

    /// <summary>
    /// Signing: yS first requires a usable digital ID. The writer then gets the signing options and
    /// n runs with encrypt false and sign true.
    /// </summary>
    public void lB() {
      if (UseSystemApi()) {
        GetApiHelper().w(inputStream, outputStream, wyu, wyv);
      } else {
        PrepareHeaders(3);
        yS();
        // Under 0, ts computes no digest.
        e = 0;
        eoa writer = new eoa(vdz);
        writer.ne(wyh); // Apply Base64 Encoding opt
        writer.g(Y);
        writer.M(signerInfoType);
        writer.S(wzk);
        writer.nn(a);
        writer.nU(U);
        writer.np(wzb);
        writer.nA(D);
        writer.nS(V);
        writer.nO(wyq);
        writer.nM(wym);
        writer.L(hasTransferEncoding);
        writer.nJ(wzc);
        BSi resultStream = writer.n(inputStream, false, false, true, wyk ? l : "", wyg, 0);
        try {
          if (wyj) {
            outputStream.vK(ewa.BU(writer.k()));
          } else {
            tv(writer.k());
          }
          int count = 0;
          byte[] buffer = new byte[65536];
          while ((count = resultStream.TJ(buffer)) > 0) {
            outputStream.WQ(buffer, 0, count);
          }
        } catch (System.IO.IOException ex) {
          throw new ewr(10220, "Unable to encrypt stream (" + ewr.M(ex, true) + ").");
        }
      }
    }

    /// <summary>
    /// Sign-and-encrypt: it needs recipient certificates (yu) and applies both the encryption and
    /// signing settings. It always passes l, ignoring wyk.
    /// </summary>
    public void li() {
      if (UseSystemApi()) {
        GetApiHelper().L(inputStream, outputStream, wyu, wyv);
      } else {
        PrepareHeaders(4);
        yu();
        e = 0;
        eoa writer = new eoa(vdz);
        writer.ne(wyh);
        writer.g(Y);
        writer.S(wzk);
        writer.nn(a);
        writer.V(wza);
        writer.nU(U);
        writer.np(wzb);
        writer.nA(D);
        writer.nS(V);
        writer.n(p);
        writer.C(wyl);
        writer.H(lE());
        writer.Y(lw());
        writer.z(lt());
        writer.nO(wyq);
        writer.nM(wym);
        writer.L(hasTransferEncoding);
        writer.t(recipientInfoType);
        writer.M(signerInfoType);
        writer.nJ(wzc);
        BSi resultStream = writer.n(inputStream, true, false, true, l, wyg, 0);
        try {
          if (wyj) {
            outputStream.vK(ewa.BU(writer.k()));
          } else {
            tv(writer.k());
          }
          int count = 0;
          byte[] buffer = new byte[65536];
          while ((count = resultStream.TJ(buffer)) > 0) {
            outputStream.WQ(buffer, 0, count);
          }
        } catch (System.IO.IOException ex) {
          throw new ewr(10220, "Unable to encrypt stream (" + ewr.M(ex, true) + ").");
        }
      }
    }

    /// <summary>
    /// Decryption: after the reader finishes, the output headers, the content algorithm (through q,
    /// which also sets f) and the padding scheme are recorded.
    /// </summary>
    public void lz() {
      if (wyj || yF()) {
        yE();
      }
      if (UseSystemApi()) {
        GetApiHelper().n(inputStream, outputStream, wyu, wyv);
      } else {
        eor reader = new eor(owner, vdz, outputStream);
        reader.uM(wyp);
        reader.t(true);
        reader.uI(wyn);
        reader.ur(wyo);
        reader.o(Y);
        reader.a(wzj);
        reader.uf(m);
        reader.uQ(T);
        reader.ul(processTransferEncoding);
        reader.uG(y);
        reader.w(P(), inputStream);
        tv(reader.P());
        q(reader.S());
        wze = reader.u();
        // The reader's lj() flag signals that decryption did not succeed, and it is raised as
        // error 10192.
        if (reader.lj()) throw new ewr(10192, "Unable to decrypt message.");
      }
    }

    /// <summary>
    /// Verification: the signer certificate, the certificate list and the capabilities are taken
    /// from the reader after it runs.
    /// </summary>
    public void yn() {
      if (wyj || yF()) {
        yE();
      }
      if (UseSystemApi()) {
        GetApiHelper().k(inputStream, outputStream, wyu, wyv);
      } else {
        try {
          activeVerifier = new eor(owner, vdz, outputStream);
          activeVerifier.uY(true);
          activeVerifier.uI(wyn);
          activeVerifier.ur(wyo);
          activeVerifier.uD(GetSignerCerts());
          activeVerifier.uG(y);
          activeVerifier.uu(verifyCertChain);
          activeVerifier.uo(normalizeMic);
          activeVerifier.w(P(), inputStream);
          tv(activeVerifier.P());
          wzi = activeVerifier.B();
          wyy = activeVerifier.ln();
          wzc = activeVerifier.R();
        } catch (Exception ex) {
          if (ex is ewr) {
            int code = ((ewr) ex).E();
            if (!(code == 10201)) {
              code = 10196;
            }
            throw new eaK(ex, code, "Unable to verify signature: " + ewr.n(ex));
          }
          throw new eaK(ex, 10196, "Unable to verify signature: " + ewr.n(ex));
        } finally {
          activeVerifier = null;
        }
      }
    }

    /// <summary>
    /// Verifies two byte arrays through eaM with RequirePSS applied, then records the signer
    /// certificate, the digest algorithm (through tt), the digest, the capabilities and the
    /// signature scheme. Errors are mapped to eaK as in yn.
    /// </summary>
    public void P(byte[] firstPart, byte[] secondPart) {
      try {
        eaM verifier = new eaM(null, null, GetSignerCerts(), "");
        verifier.V(wyo);
        eaw result = verifier.a(firstPart, secondPart, false);
        wyy.AddRange(verifier.V());
        wzi = result.A;
        tt(result.M);
        wzf = result.wxy;
        wzc = result.a;
        wzd = result.N;
      } catch (Exception ex) {
        if (ex is ewr) {
          int code = ((ewr) ex).E();
          if (!(code == 10201)) {
            code = 10196;
          }
          throw new eaK(ex, code, "Unable to verify signature: " + ewr.n(ex));
        }
        throw new eaK(ex, 10196, "Unable to verify signature: " + ewr.n(ex));
      }
    }

    /// <summary>
    /// Parses the data, reads its signer list and collects each signer's certificate text through
    /// dA(), joined with CRLF; two certificates give "A\r\nB". Signers without a certificate in v
    /// or r are skipped. The cast to ehr throws if the parsed content is another type.
    /// </summary>
    public string tr(byte[] data) {
      ehB message = new ehB();
      message.w(data);
      ehr signedData = (ehr) message.wbp.A;
      BSL result = new BSL();
      for (int index = 0; index < signedData.e.a(); index++) {
        ehu signer = (ehu) signedData.e.w(index);
        etP cert = null;
        if (signer.v != null) {
          cert = new etP(signer.v.P());
        } else if (signer.r != null) {
          cert = new etP(signer.r.v.Y.P());
        }
        if (cert != null) {
          if (result.X() > 0) result.fx("\r\n");
          result.fx(cert.dA());
        }
      }
      return result.n() ;
    }

    /// <summary>
    /// Builds a new list on each call, with d first and then wzi if set, so callers never share or
    /// modify d.
    /// </summary>
    private Bha GetSignerCerts() {
      Bha certs = new Bha();
      if (d != null && d.Count > 0) certs.AddRange(d);
      if (wzi != null) certs.Add(wzi);
      return certs;
    }

    /// <summary>
    /// Decrypt-and-verify needs a digital ID (yS). Unlike lz and yn, it passes the tp-formatted
    /// headers to the reader.
    /// </summary>
    public void yg() {
      if (wyj || yF()) {
        yE();
      }
      if (UseSystemApi()) {
        GetApiHelper().X(inputStream, outputStream, wyu, wyv);
      } else {
        yS();
        eor reader = new eor(owner, vdz, outputStream);
        reader.uM(wyp);
        reader.t(true);
        reader.uY(true);
        reader.ul(processTransferEncoding);
        reader.uI(wyn);
        reader.ur(wyo);
        reader.o(Y);
        reader.uf(m);
        reader.uQ(T);
        reader.uD(GetSignerCerts());
        reader.uu(verifyCertChain);
        reader.w(tp(wyu), inputStream);
        tv(reader.P());
        wzi = reader.B();
        wyy = reader.ln();
        if (reader.lj()) throw new ewr(10192, "Unable to decrypt message.");
      }
    }

    /// <summary>
    /// Peeks at up to 8192 bytes to see whether the input starts with a header block. The bytes are
    /// pushed back into an eoY wrapper through k, and inputStream is replaced by that wrapper, so
    /// later reads still see them. Only the first read is examined.
    /// </summary>
    public bool yF() {
      try {
        bool found = false;
        eoY peekStream = null;
        if (inputStream is eoY) {
          peekStream = (eoY) inputStream;
        } else {
          peekStream = new eoY(inputStream);
        }
        byte[] buffer = new byte[8192];
        int count = peekStream.TJ(buffer);
        if (count > 0) {
          edB data = new edB(buffer, 0, count);
          // A block counts only if the terminator ewY.c is found within the bytes read and eor.F
          // accepts the text before it.
          int headerEnd = data.OW(ewY.c);
          if (headerEnd >= 0 && eor.F(data.D(0, headerEnd), true)) found = true;
          peekStream.k(data.V());
        }
        inputStream = peekStream;
        return found;
      } catch (System.IO.IOException ex) {
        throw new ewr(0, "Error reading data:" + ewr.n(ex));
      }
    }

    /// <summary>
    /// Reads single bytes up to a blank line, ending on LF LF or LF CR LF. For "A: b\r\n\r\nbody"
    /// it stops after the second "\n", so "body" remains in the stream, and the collected text,
    /// terminator included, goes to i.
    /// </summary>
    public void yE() {
      try {
        edB headers = new edB();
        int value = 0;
        while ((value = inputStream.vW()) > -1) {
          headers.Th((byte) value);
          if (value == 10) {
            value = inputStream.vW();
            headers.Th((byte) value);
            if (value == 13) {
              value = inputStream.vW();
              headers.Th((byte) value);
              if (value == 10) {
                break;
              }
            } else if (value == 10) {
              break;
            }
          }
        }
        i(headers.t());
      } catch (System.IO.IOException ex) {
        throw new ewr(0, "Error reading data:" + ewr.n(ex));
      }
    }

    /// <summary>
    /// The helper path is chosen when the platform supports it (ewY.P()) and either the internal
    /// API is off, or the operation is not 3 or 6 and Y or wzi has key type IdEcPublicKey.
    /// </summary>
    private bool UseSystemApi() {
      if (!ewY.P()) return false;
      if (!base.D()) return true;
      if (I == 3 || I == 6) return false;
      return ((Y != null && Y.Up() == "IdEcPublicKey") || (wzi != null && wzi.Up() == "IdEcPublicKey"));
    }

    /// <summary>
    /// Prepares the helper unless the code is 8, and refuses to replace an existing output file
    /// when overwrite is off and no caller stream is set. Input comes from wzg, then the named
    /// file, then inputData; output goes to r, then the named file, then an in-memory BSN.
    /// </summary>
    protected internal void yt() {
      if (UseSystemApi() && (I != 8)) {
        GetApiHelper().E();
      }
      if (r == null && outputFile.Length > 0 && !overwrite && new Bhq(outputFile).pp()) {
        throw new ewr(10289, "OutputFile already exists and Overwrite is False.");
      }
      G = wyi = false;
      inputStream = wzg;
      if (inputStream == null) {
        if (!ewa.lP(inputFile)) {
          try {
            inputStream = new BSB(new BSS(inputFile));
          } catch (System.IO.FileNotFoundException ex) {
            throw new ewr(ex);
          }
        } else {
          inputStream = new BSK(inputData);
        }
        G = true;
      }
      // With NormalizeCRLF set, every input source, a caller stream included, is wrapped in eoY.
      if (normalizeCrlf) inputStream = new eoY(inputStream, true);
      outputStream = r;
      if (outputStream == null) {
        if (!ewa.lP(outputFile)) {
          try {
            outputStream = new BSM(new BSC(outputFile));
          } catch (System.IO.FileNotFoundException ex) {
            throw new ewr(ex);
          }
        } else {
          outputStream = new BSN();
        }
        wyi = true;
      }
    }

    /// <summary>
    /// Releases the helper unless the code is 8. When the engine created the output, it saves the
    /// written bytes into outputData from a MemoryStream inner stream or from BSN. It then closes
    /// the streams this engine opened, or those flagged for closing.
    /// </summary>
    protected internal void yo() {
      if (UseSystemApi() && (I != 8)) {
        GetApiHelper().X();
      }
      try {
        if (G || closeInputStream) {
          inputStream.vQ();
          inputStream = null;
        }
        if (wyi) {
          if (I != 8) {
            if (outputStream != null) {
              Stream inner = outputStream.k;
              if (inner is MemoryStream) {
                outputData = ((MemoryStream)inner).ToArray();
              }
            }
            if ((outputStream is BSN)) {
              outputData = ((BSN)outputStream).B();
            }
          }
        }
        if (wyi || closeOutputStream) {
          outputStream.vQ();
          outputStream = null;
        }
      } catch (System.IO.IOException ex) {
        throw new ewr(0, "Error writing data (" + ewr.M(ex, true) + ").");
      }
    }

    /// <summary>
    /// Signing and decrypt-and-verify require a certificate whose Uv() is true.
    /// </summary>
    protected internal void yS() {
      if (Y == null || !Y.Uv()) {
        throw new ewr(10222, "No digital id was specified.");
      }
    }

    /// <summary>
    /// Runs the writer directly on streams opened by yt, without td, so I, the digest reset and
    /// PrepareHeaders are skipped and l is used as it stands. The output headers are recorded only
    /// after a successful copy, and yo runs in finally.
    /// </summary>
    public void E(bool flag, bool sign, bool encrypt, int mode) {
      yt();
      try {
        eoa writer = new eoa(vdz);
        writer.ne(wyh);
        writer.g(Y);
        writer.S(wzk);
        writer.nn(a);
        writer.V(wza);
        writer.np(wzb);
        writer.n(p);
        writer.C(wyl);
        writer.H(lE());
        writer.Y(lw());
        writer.z(lt());
        writer.nO(wyq);
        writer.nM(wym);
        BSi resultStream = writer.n(inputStream, encrypt, flag, sign, l, wyg, mode);
        try {
          int count = 0;
          byte[] buffer = new byte[65536];
          while ((count = resultStream.TJ(buffer)) > 0) {
            outputStream.WQ(buffer, 0, count);
          }
          resultStream.vQ();
          outputStream.vQ();
          tv(writer.k());
        } catch (System.IO.IOException ex) {
          throw new ewr(10220, "Unable to encrypt stream(" + ewr.M(ex, true) + ").");
        }
      } finally {
        yo();
      }
    }

    /// <summary>
    /// Produces output in memory through writer.nx, with no streams and no header preparation.
    /// </summary>
    public byte[] tC(byte[] data) {
      eoa writer = new eoa(vdz);
      writer.ne(wyh);
      writer.g(Y);
      writer.S(wzk);
      writer.nn(a);
      writer.V(wza);
      writer.np(wzb);
      writer.n(p);
      writer.nO(wyq);
      writer.nM(wym);
      return writer.nx(data);
    }

    /// <summary>
    /// Configurable read: decrypt and verify select the reader's steps. The signer results and the
    /// digest from reader.j() are kept, and yo runs even on failure.
    /// </summary>
    public void H(bool decrypt, bool verify, bool firstOption, bool secondOption) {
      yt();
      try {
        eor reader = new eor(owner, vdz, outputStream, false, firstOption, secondOption);
        reader.t(decrypt);
        reader.uY(verify);
        reader.uI(wyn);
        reader.ur(wyo);
        reader.o(Y);
        reader.uD(GetSignerCerts());
        reader.w(tp(wyu), inputStream);
        tv(reader.P());
        wzi = reader.B();
        wyy = reader.ln();
        wzf = ewa.P(reader.j());
      } finally {
        yo();
      }
    }

    /// <summary>
    /// Counts recipients with a non-empty vx; for example, two certificates of which one has an
    /// empty value give a count of 1 and pass, while 0 throws 10199.
    /// </summary>
    protected internal void yu() {
      int count = 0;
      for (int index = 0; index < p.Count; index++) {
        if (((etP) p[index]).vx().Length != 0) count++;
      }
      if (count == 0) {
        throw new ewr(10199, "An encryption certificate was not specified.");
      }
    }

    /// <summary>
    /// Errors go to the owner only when one was given to the constructor.
    /// </summary>
    public override void FireError(int code, string description) {
      if (owner != null) {
        owner.FireError(code, description);
      }
    }

    /// <summary>
    /// Formats "name: value" through ewv.w with maxLength and a trailing CRLF; an empty name or
    /// value yields "".
    /// </summary>
    public static string L(string name, string value, int maxLength) {
      if (!value.Equals("") && !name.Equals("")) {
        return ewv.w(name + ": ", value,maxLength,"") + "\r\n";
      } else {
        return "";
      }
    } // formatHeader

    public static string B(string name, string value) {
      return L(name, value, int.MaxValue);
    } // formatHeader

    /// <summary>
    /// Looks up the named header in the list and returns its value through ewv.V.
    /// </summary>
    public static string M(Bha headers, string name) {
      return ewv.V(eLh.t(eLh.S(headers, name)));
    } // getHeader

    public void ty(string fileName) {
      inputFile = fileName;
    }

    public void tM(byte[] data) {
      inputData = data;
    }

    public void te(string fileName) {
      outputFile = fileName;
    }

    public byte[] yP() {
      return outputData;
    }

    /// <summary>
    /// Builds l from a clone of wyu, so the input headers stay unchanged, and resets
    /// hasTransferEncoding on each call. Encryption only fills default headers when the list is
    /// empty. Signing detects the file type, adds the missing headers and then applies the A and W
    /// overrides.
    /// </summary>
    private void PrepareHeaders(int operation) {
      hasTransferEncoding = false;
      Bha headers = (Bha) wyu.Clone();
      switch (operation) {
        case 2:
          if (headers.Count == 0) {
            headers.Add(new etz("Content-Type", "text/plain; charset=\"iso-8859-1\""));
            headers.Add(new etz("Content-Transfer-Encoding", "8bit"));
          }
          break;
        case 3:
        case 4: {
          string[] fileTypes = null;
          // Type detection runs only when a is set, no caller stream exists and an input file is
          // named; gJ's result is used as a [content type, transfer encoding] pair.
          if (a && wzg == null && !ewa.lP(inputFile)) {
            fileTypes = exv.gJ(inputFile);
          }
          // hasTransferEncoding becomes true when a is set and a file type was found, or W is
          // given, or the headers already carry Content-Transfer-Encoding.
          if (a && (!(fileTypes == null && ewa.lP(W)) || FindHeader(headers, "Content-Transfer-Encoding") >= 0)) {
            hasTransferEncoding = true;
          }
          // With no input headers, defaults are text/plain and 7bit unless a file type was found.
          // With existing headers, a missing transfer encoding defaults to 8bit.
          if (headers.Count == 0) {
            headers.Add(new etz("Content-Type", fileTypes == null ? "text/plain; charset=\"iso-8859-1\"" : fileTypes[0]));
            headers.Add(new etz("Content-Transfer-Encoding", fileTypes == null ? "7bit" : fileTypes[1]));
          } else {
            if (FindHeader(headers, "Content-Transfer-Encoding") < 0) {
              headers.Add(new etz("Content-Transfer-Encoding", fileTypes == null ? "8bit" : fileTypes[1]));
            }
            if (fileTypes != null && FindHeader(headers, "Content-Type") < 0) {
              headers.Add(new etz("Content-Type", fileTypes[0]));
            }
          }
          if (!ewa.lP(A)) {
            int typeIndex = FindHeader(headers, "Content-Type");
            if (typeIndex < 0) {
              headers.Add(new etz("Content-Type", A));
            } else {
              ((etz)headers[typeIndex]).P(A);
            }
          }
          if (!ewa.lP(W)) {
            int encodingIndex = FindHeader(headers, "Content-Transfer-Encoding");
            if (encodingIndex < 0) {
              headers.Add(new etz("Content-Transfer-Encoding", W));
            } else {
              ((etz)headers[encodingIndex]).P(W);
            }
          }
          break;
        }
      }
      l = tp(headers);
    }

    /// <summary>
    /// Case-insensitive match through invariant lower-casing; returns the first matching index,
    /// skips null entries and returns -1 when the name is absent.
    /// </summary>
    private int FindHeader(Bha headers, string name) {
      for (int index = 0; index < headers.Count; index++) {
        etz header = (etz) headers[index];
        if (header != null && ewa.UL(header.j().ToLower(System.Globalization.CultureInfo.InvariantCulture), name.ToLower(System.Globalization.CultureInfo.InvariantCulture)) == 0) return index;
      }
      return -1;
    }

  }

} // namespace
