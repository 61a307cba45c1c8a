/*
 * Receives an AS2 message from the current HTTP context or from a request file, checks it, stores
 * its payload and attachments, and builds and delivers the MDN receipt. The usual order is oI,
 * then F or P, then IU. oI reads the headers through oE, handles a restart or duplicate check, and
 * routes secured, plain or certificate-exchange content. F or P build the receipt from
 * processingStatus and receivedFileHash. IU sends a 200 OK, a synchronous receipt, or an
 * asynchronous post or mail, and yA chains the first two steps. Fields hold the header list l, the
 * request stream gur, per-message results and the receipt gvr, and Ix resets them all to defaults.
 */
using System;
using System.Collections.Specialized;


using System.IO;
using System.Text;


using System.Threading.Tasks;

namespace alviVia
{
  /// <summary>
  /// Events arriving here are forwarded to the owner set in the constructor or IO, when there is
  /// one; many of the event hooks below are empty.
  /// </summary>
  internal class AsyncAs2ReceiverEngine : Md, oS, ae, Jeu, JSu, JSf
  {
    private static object syncRoot = new object();


    /// <summary>
    /// writeAttachments checks these after parsing: missing signing, encryption, PSS or OAEP sets
    /// status bit 64 and throws 773. requireSign and requireEncrypt also force the secured path in
    /// oI and are passed to the secure parser.
    /// </summary>
    private bool requireSign = false;
    private bool requireEncrypt = false;
    private bool requireOAEP = false;
    private bool requirePSS = false;
    /// <summary>
    /// When true, oj sends the 200 acknowledgement with an empty body and Content-Length 0 instead
    /// of the six-byte text.
    /// </summary>
    private bool useStatusCodeOnly = false;
    private bool decodeQuotedPrintable = true;
    /// <summary>
    /// When non-empty, decoding writes here instead of incomingDirectory, and oI then copies the
    /// decoded file into incomingDirectory under a unique name.
    /// </summary>
    private string decodeTempDirectory = "";
    private string encryptionAlgorithm = "";
    private string encryptionPaddingScheme = "";
    private string incomingDirectory = "";
    private string logNotes = "";
    /// <summary>
    /// Stored by S without angle brackets. Null makes buildReceiptHeaders generate an id from the
    /// sender name; oI clears it for every message.
    /// </summary>
    private string mdnMessageId = null;
    private string requireAS2To = "";
    private string restartDirectory = "";
    protected internal JaJ gur = null;
    protected internal JaJ gus = null;
    protected internal bool gut = false;
    private bool asyncMdnClientAuth = false;
    private string user = "";
    private string password = "";
    private int authScheme = 0;
    protected internal bool gux = true;
    protected internal bool guy = false;
    protected internal bool e = false;
    protected internal string guz = "";
    /// <summary>
    /// Free-form text matched by substring in xx, where "all" enables every category; values set
    /// through LogOptions are lowercased first.
    /// </summary>
    private string logOptions = gva;
    /// <summary>
    /// Log categories and the outputs they enable: status writes .log, errors writes .err (errors
    /// also reach .log), request writes .req, payload writes .dat and mdn writes .mdn.
    /// </summary>
    protected internal static string gva = "all";
    protected internal static string H = "status";
    protected internal static string gvb = "errors";
    protected internal static string gvc = "request";
    protected internal static string gvd = "payload";
    protected internal static string gve = "mdn";
    /// <summary>
    /// Sent as the EDIINT-Features value in every receipt built by buildReceiptHeaders.
    /// </summary>
    private static string ediintFeatures = "CEM, multiple-attachments";

    /// <summary>
    /// gvg holds the MDNMICAlgorithm setting read by getMicAlgorithm. G holds
    /// ReceiptSigningProtocol, read by getReceiptProtocol, and X holds MDNSendingMode, which picks
    /// the disposition prefix. gvh is set to 1 when the secure parser reports compression.
    /// </summary>
    public int gvg = 0;
    public int G = 0;
    public int X = 0;
    public int gvh = 0;

    /// <summary>
    /// Raw MIC bytes of the received content. They come from the secure parser, the plain or
    /// certificate-exchange digest, or a duplicate marker file; YF formats them and checkDuplicate
    /// stores them.
    /// </summary>
    private byte[] receivedFileHash = null;
    

    protected internal JeC gvq = null;

    private bool isMultipartRelated = false;

    private bool isCertExchange = false;

    public string gvj = "1.2";
    public string gvk = "";
    public string gvl = "";
    public string gvm = "";
    public string gvn = "";
    public string gvo = "";
    public string gvp = "";
    public string Z = "";
    public string EW = "";
    public string EE = "";
    public string EO = "";
    public string Ey = "";
    public string EP = "";
    public string Ej = "";

    protected internal JBu gvr = null;
    private Joi mdnHeaderNames = new Joi();
    private Joi mdnHeaderValues = new Joi();
    private string mdnWarning = "";
    private string mdnReportingUA = "";
    private string mdnDisposition = "";
    /// <summary>
    /// Bit masks over the processingStatus bits. A bit set in errorProcessingFlags lets processing
    /// continue without throwing for that failure. Bits set in errorReportingFlags are removed from
    /// the status before the receipt text and disposition are chosen.
    /// </summary>
    private int errorProcessingFlags = 0;
    private int errorReportingFlags = 0;
    /// <summary>
    /// Failure bits for the current message: 32768 means nothing processed yet and 0 means success.
    /// Bits: 1 decryption, 2 decompression, 4 integrity, 8 authentication, 16 signature protocol,
    /// 32 MIC algorithm, 64 insufficient security, 128 unexpected error, 256 duplicate filename,
    /// 512 illegal filename, 1024 missing filename, 2048 file write failure.
    /// </summary>
    private int processingStatus = 32768;

    private bool processChunkedEncoding = false;

    private bool acceptAnySignerCert = false;


    /// <summary>
    /// certificateType picks which of certificate, certificate1 and certificate2 the accessors j
    /// and B use. signerCertType picks between the two signer slots and sslAcceptServerCertType
    /// between the two accepted server certificates. Receipt signing in F and P reads the slots
    /// directly.
    /// </summary>
    private No rolloverCert = null;
    private No certificate = null;
    private No secondaryCert = null;
    private No signerCert = null;
    private No signerCert1 = null;
    private No certificate1 = null;
    private No certificate2 = null;
    private No sslCert = null;
    private No sslAcceptServerCert = null;
    private No sslAcceptServerCert1 = null;
    private int timeout = 0;
    private int signerCertType = 0;
    private int certificateType = 0;
    private int sslAcceptServerCertType = 0;

    private bool acceptAnyServerCert = false;
    private bool signWithSecondary = false;
    private bool processMimeHeaders = true;
    private bool hashLogNames = false;
    private bool quoteEncodedMessageId = true;
    private bool detectDuplicates = false;
    private bool warnOnMdnFailure = false;
    private string detectDuplicatesFolder = "";


    private string encryptionType = "";
    private string signatureType = "";
    private string fileName = "";
    private string payloadFileName = "";
    private Jex ediData = new Jex();
    private JJv certExchange = new JJv();
    private string dataDir = null;
    private string contentType = "";
    protected internal Joi l = new Joi();
    /// <summary>
    /// Raw request body supplied through xT; oI clears it once the message has been parsed.
    /// </summary>
    protected internal byte[] gwp = JY.bil;

    private string responseSubject = "Message Disposition Notification";
    private string smtpServer = "";
    private string smtpFrom = "";

    private string debugInfo = "";
    private string inSituMyId = "";
    private string inSituRequestDir = "";
    private string inSituLogDir = "";
    private string inSituStatusDir = "";
    private string inSituArchiveDir = "";
    private string inSituPayloadDir = "";

    private bool acknowledged = false;

    private bool useCryptoAPI = false;

    /// <summary>
    /// Header names read by oR and written by buildReceiptHeaders with From and To swapped; an
    /// empty OW turns off both uses.
    /// </summary>
    protected internal string OW = "AS2-From";
    protected internal string OE = "AS2-To";
    protected internal string OO = "AS2-Version";
    protected internal string Oy = "EDIINT-Features";


    private Joi signerCACerts = new Joi();


    /// <summary>
    /// CloseStreamAfterProcessing: when true, the secure parser's stream is closed right after a
    /// successful parse.
    /// </summary>
    protected internal bool gws = true;


    /// <summary>
    /// BufferRequest setting, stored and reported through U.
    /// </summary>
    protected internal bool gwt = true;


    private hP proxySettings = new hP();


    private hi httpClient = null;

    private JPr mimeParser = null;

    private Jhr secureParser = null;

    private bool normalizeMic = false;
    private bool logHeadersToSeparateFile = false;

    private Jdt owner = null;

    private string cemCertDir = "";
    private int invalidFilenameMdnAction = 0;
    private int requestType = 0;


    private string customData = "";

    private bool overwriteCemCerts = false;

    private int filenameSource = 0;

    private bool wrapDigestInfo = true;

    private bool usePss = false;

    private string alternateCharsetNames = "";

    private bool acceptAnyHashAlgorithm = false;

    private string requiredSignatureAlgorithms = "";

    private bool useResponseEnd = false;

    /// <summary>
    /// Creates the logger gvq, the MIME parser and the HTTP client for asynchronous receipts. ab
    /// becomes the event owner only when it is a Jdt; ac goes to the base type and the helpers.
    /// </summary>
    public AsyncAs2ReceiverEngine(object ab, object ac) : base(ac)
    {
      gvq = new JeC(this);
      mimeParser = new JPr(ac);
      httpClient = createHttpClient(this, ac);
      if (ab is Jdt) owner = (Jdt)ab;
    }
    
    /// <summary>
    /// Replaces the event owner; a value that is not a Jdt leaves the current owner in place.
    /// </summary>
    public virtual void IO(object ab)
    {
      if (ab is Jdt) owner = (Jdt)ab;
    }
    private bool usePrintWriter = true;
    private eS httpContext = eS.j();
    
    protected ex gxe = null;
    protected eL gxf = null;
    private string inSituMessage = "";
    
    public virtual void Iv(string ab)
    {
      httpClient.bK(ab);
    }
    public virtual string Ir()
    {
      return httpClient.AQ();
    }
    

    /// <summary>
    /// Returns the MDN message id in angle brackets; when mdnMessageId is null the result is
    /// "&lt;&gt;".
    /// </summary>
    public string Y()
    {
      return "<" + mdnMessageId + ">";
    }
    public void S(string ab)
    {
      if (JqY.bL(ab))
      {
        return;
      }
      if (ab.StartsWith("<", StringComparison.Ordinal)) ab = JqY.KW(ab, 1);
      if (ab.EndsWith(">", StringComparison.Ordinal)) ab = JqY.UO(ab, 0, ab.Length - 1);
      if (ab.StartsWith("@", StringComparison.Ordinal))
      {
        char[] an = new char[] { '"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n' };
        for (int ap = 0; ap < an.Length; ap++)
        {
          ab = ab.Replace(an[ap], '_');
        }
        try
        {
          String ay = JqY.w();
          mdnMessageId = ay + "@" + JqY.KW(ab, 1);
        }
        catch (Exception )
        {
          mdnMessageId = null;
        }
      }
      else mdnMessageId = ab;
    }
    
    public string o()
    {
      return gvk;
    }
    

    public string V()
    {
      return gvl;
    }
    

    public string F()
    {
      return gvm;
    }
    

    public string t()
    {
      return gvj;
    }
    
    public void i(string ab)
    {
      gvj = ab;
    }
    
    public int R()
    {
      return errorProcessingFlags;
    }
    
    public void q(int ab)
    {
      errorProcessingFlags = ab;
    }
    
    public int L()
    {
      return errorReportingFlags;
    }
    
    public void L(int ab)
    {
      errorReportingFlags = ab;
    }
    

    /// <summary>
    /// Returns the slot chosen by certificateType (0, 1 or 2); any other value falls back to the
    /// first slot.
    /// </summary>
    public No j()
    {
      if (certificateType == 0) return certificate; else if (certificateType == 1) return certificate1; else if (certificateType == 2) return certificate2; else return certificate;
    }
    
    /// <summary>
    /// Stores a certificate in the slot chosen by certificateType. A non-null certificate whose
    /// Yb() is false (no private key) is rejected with 10223. Only the first slot is passed on to
    /// an existing secure parser.
    /// </summary>
    public void B(No ab)
    {
      if (ab != null && !ab.Yb()) throw new Jqo(10223, "Certificate must have a private key.");
      if (certificateType == 0) certificate = ab; else if (certificateType == 1) certificate1 = ab; else if (certificateType == 2) certificate2 = ab; else certificate = ab;
      if (secureParser != null) secureParser.B(certificate);
    }
    

    public No k()
    {
      return rolloverCert;
    }
    
    /// <summary>
    /// Same private-key rule as B. The rollover certificate becomes the second signer for receipts
    /// when certificate2 is empty and is given to the secure parser in processSecuredMessage.
    /// </summary>
    public void n(No ab)
    {
      if (ab != null && !ab.Yb()) throw new Jqo(10223, "RolloverCertificate must have a private key.");
      rolloverCert = ab;
    }
    

    public No E()
    {
      return sslCert;
    }
    
    /// <summary>
    /// Client certificate for asynchronous MDN posts; it must carry a private key.
    /// </summary>
    public virtual void E(No ab)
    {
      if (ab != null && !ab.Yb()) throw new Jqo(10223, "SSLCert must have a private key.");
      sslCert = ab;
    }
    
    /// <summary>
    /// Timeout handed to the HTTP client in o before an asynchronous post.
    /// </summary>
    public void k(int ab)
    {
      this.timeout = ab;
    }
    
    public int w()
    {
      return this.timeout;
    }
    

    public int g()
    {
      return gvh;
    }
    

    public Jex n()
    {
      return ediData;
    }
    

    public string M()
    {
      return encryptionType;
    }
    

    public string Yh()
    {
      return encryptionAlgorithm;
    }
    

    public string YY()
    {
      return encryptionPaddingScheme;
    }
    

    public string Yo()
    {
      return gvq.F();
    }
    

    /// <summary>
    /// checkDuplicate uses this value, trimmed, as the marker folder when DetectDuplicatesFolder is
    /// empty.
    /// </summary>
    public string YU()
    {
      return gvq.M();
    }
    
    /// <summary>
    /// applyProfile passes the profile's "Received" log folder here.
    /// </summary>
    public void F(string ab)
    {
      gvq.j(ab);
    }
    
    public string Yc()
    {
      return logOptions;
    }
    
    public void xO(string ab)
    {
      logOptions = ab;
    }
    
    /// <summary>
    /// True when logOptions contains "all" or the category anywhere, matched ordinally by
    /// substring. For "status,errors", .log and .err output is on while request, payload and mdn
    /// logging stay off.
    /// </summary>
    protected internal bool xx(string ab)
    {
      return (logOptions.IndexOf(gva, StringComparison.Ordinal) != -1 || (logOptions.IndexOf(ab, StringComparison.Ordinal) != -1));
    }
    
    public string Yx()
    {
      return incomingDirectory;
    }
    
    public void xG(string ab)
    {
      incomingDirectory = ab;
    }
    
    public string YV()
    {
      return cemCertDir;
    }
    
    public void xS(string ab)
    {
      cemCertDir = ab;
    }
    
    public int Ys()
    {
      return gvg;
    }
    
    public void xp(int ab)
    {
      gvg = ab;
    }
    
    /// <summary>
    /// Formats the MIC for Received-Content-MIC as JqY.UQ of the hash, a comma and an algorithm
    /// name, ending in CRLF, or "" with no hash. The name follows the length of JqY.L(hash): 16
    /// md5, 20 sha1, 28 sha-224, 32 sha-256, 48 sha-384, 64 sha-512. Any other length uses the
    /// receipt MIC algorithm when it is one of these six names, else sha1.
    /// </summary>
    public string YF()
    {
      if (receivedFileHash == null || receivedFileHash.Length == 0) return "";
      String ab = JqY.UQ(receivedFileHash) + ", ";
      int ac = JqY.L(receivedFileHash).Length;
      switch (ac)
      {
        case 16:
          ab += "md5";
          break;
        case 20:
          ab += "sha1";
          break;
        case 28:
          ab += "sha-224";
          break;
        case 32:
          ab += "sha-256";
          break;
        case 48:
          ab += "sha-384";
          break;
        case 64:
          ab += "sha-512";
          break;
        default:
          String al = getMicAlgorithm();
          if (JqY.KQ(al, "sha1") || JqY.KQ(al, "md5") || JqY.KQ(al, "sha-256") || JqY.KQ(al, "sha-384") || JqY.KQ(al, "sha-512") || JqY.KQ(al, "sha-224"))
            ab += al.ToLower(System.Globalization.CultureInfo.InvariantCulture);
          else
            ab += "sha1";
          break;
      }
      
      return ab + "\r\n";
    }
    
    public JBu Yp()
    {
      return gvr;
    }
    
    public void xi(JBu ab)
    {
      gvr = ab;
    }
    
    public string Yt()
    {
      return mdnReportingUA;
    }
    
    public void xA(string ab)
    {
      mdnReportingUA = ab;
    }
    
    public int YR()
    {
      return X;
    }
    
    public void xc(int ab)
    {
      X = ab;
    }
    
    public string YL()
    {
      return gvp;
    }
    
    public string Yj()
    {
      return mdnWarning;
    }
    
    public void xJ(string ab)
    {
      mdnWarning = ab;
    }
    
    public string Yk()
    {
      return gvo;
    }
    
    public string YE()
    {
      return Z;
    }
    
    public void xr(string ab)
    {
      EP = ab;
    }
    
    public string Yw()
    {
      return EP;
    }
    
    public string YQ()
    {
      return Ej;
    }
    public No YA()
    {
      if (signerCertType == 1) return signerCert1; else return signerCert;
    }
    
    public void xy(No ab)
    {
      if (signerCertType == 1) signerCert1 = ab; else signerCert = ab;
      if (secureParser != null)
      {
        Joi al = new Joi();
        if (signerCert != null) al.Add(signerCert);
        if (signerCert1 != null) al.Add(signerCert1);
        secureParser.z(al);
      }
    }
    public bool YI()
    {
      return acceptAnySignerCert;
    }
    public void xU(bool ab)
    {
      acceptAnySignerCert = ab;
    }
    public int Yb()
    {
      return G;
    }
    public void xm(int ab)
    {
      G = ab;
    }
    public byte[] Yd()
    {
      return gwp;
    }
    /// <summary>
    /// Supplies the request body directly and returns the status to 32768. A non-empty array
    /// becomes the request stream gur; null or empty leaves gur null, so oE reads from the HTTP
    /// context instead.
    /// </summary>
    public void xT(byte[] ab)
    {
      processingStatus = 32768;
      gur = null;
      gwp = (ab != null)? ab: JY.bil;
      if (gwp.Length != 0) gur = new JaB(ab);
    }
    
    public Joi Yg()
    {
      return l;
    }
    /// <summary>
    /// Replaces the header list and refreshes the AS2 fields from it.
    /// </summary>
    public void xq(Joi ab)
    {
      l = ab;
      oR();
    }
    
    public string Yn()
    {
      return Ya.j(l);
    }
    /// <summary>
    /// Loads header text into the header list through Ya.S, resets the status and refreshes the
    /// fields; oE uses it after collecting raw header bytes.
    /// </summary>
    public void xv(string ab)
    {
      Ya.S(l, ab);
      processingStatus = 32768;
      oR();
    }
    
    public string YM()
    {
      return EO;
    }
    
    public string YZ()
    {
      return EE;
    }
    
    public int oh()
    {
      return processingStatus;
    }
    
    public string oY()
    {
      return signatureType;
    }
    
    public Joi oo()
    {
      return mimeParser.nV();
    }
    
    public Joi oU()
    {
      return certExchange.R();
    }
    
    public virtual void xL(hP ab)
    {
      proxySettings = ab;
    }
    
    public virtual hP oc()
    {
      return proxySettings;
    }
    
    public string ox()
    {
      return gvq.cn();
    }
    
    public void xW(string ab)
    {
      gvq.M(ab);
    }
    
    public bool oV()
    {
      return usePss;
    }
    
    public void xB(bool ab)
    {
      usePss = ab;
    }
    
    /// <summary>
    /// Wraps a host request object as the HTTP context; null keeps the current context.
    /// </summary>
    public void xn(Object ab)
    {
      if (ab != null)
      {
        httpContext = new eS(ab);
      }
    }
    
    /// <summary>
    /// Hook for subclasses: when it returns true, startLog calls gvq.E() instead of gvq.cE().
    /// </summary>
    protected internal virtual bool yb()
    {
      return false;
    }
    
    /// <summary>
    /// Writes the value of a named token into ab and returns true, or returns false for unknown
    /// tokens. For MessageId, one leading '&lt;' and one trailing '&gt;' are stripped. The rest
    /// goes through AsyncAs2SenderEngine.pU when hashLogNames is set, or JPa.Id otherwise. The
    /// result is stored in gvn and optionally wrapped in braces; an empty id yields "NULL".
    /// checkDuplicate builds its marker name this way.
    /// </summary>
    public virtual bool bs(JaP ab, String ac)
    {
      if (JqY.KQ(ac, "AS2From"))
      {
        ab.mQ(gvk);
      }
      else if (JqY.KQ(ac, "MessageId"))
      {
        String am = gvo;
        
        if (am == null || am.Length == 0)
        {
          gvn = "NULL";
        }
        else
        {
          int ap = 0;
          if (am.Length > 0 && am[0] == '<')
          {
            ap++;
          }
          int @as = am.Length;
          if (am[@as - 1] == '>')
          {
            @as--;
          }
          am = JqY.UO(am, ap, @as);
          if (hashLogNames)
          {
            gvn = AsyncAs2SenderEngine.pU(am);
          }
          else
          {
            gvn = JPa.Id(am);
          }
        }
        if (quoteEncodedMessageId)
        {
          ab.mQ("{" + gvn + "}");
        }
        else
        {
          ab.mQ(gvn);
        }
      }
      else if (JqY.KQ(ac, "CustomData"))
      {
        ab.mQ(customData);
      }
      else
      {
        return false;
      }
      return true;
    }
    
    /// <summary>
    /// Opens the log once per message (guarded by gvq.j()). With status logging on, it writes the
    /// text from AsyncAs2SenderEngine.Lw() and, when a request is available, the client IP.
    /// </summary>
    private void startLog()
    {
      if (!gvq.j())
      {
        if (!yb())
        {
          gvq.cE();
        }
        else
        {
          gvq.E();
        }
        if (xx(H))
        {
          gvq.M(".log", AsyncAs2SenderEngine.Lw());
          eS al = httpContext; if (al != null) { eN an = al.ce(); if (an != null) gvq.M(".log", "IP: " + an.cs() + "\r\n"); };
        }
      }
    }
    
    /// <summary>
    /// Appends a summary to .log after parsing: signature and encryption types, compression when
    /// gvh is 1, the payload file name, the attachment count and any notes such as the AsyncMDN
    /// warning.
    /// </summary>
    private void finishLog()
    {
      if (xx(H))
      {
        if (signatureType != null && signatureType.Length > 0)
        {
          gvq.M(".log", "\r\nSignature: " + signatureType + "\r\n");
        }
        if (encryptionType != null && encryptionType.Length > 0)
        {
          gvq.M(".log", "\r\nEncryption: " + encryptionType + "\r\n");
        }
        if (gvh == 1)
        {
          gvq.M(".log", "\r\nCompression: Zlib\r\n");
        }
        if (fileName != null && fileName.Length > 0)
        {
          gvq.M(".log", "\r\nFilename: " + fileName + "\r\n");
        }
        if (mimeParser.nV().Count > 0)
        {
          gvq.M(".log", "\r\n\tWith " + mimeParser.nV().Count.ToString() + " attachments.\r\n");
        }
        gvq.M(".log", logNotes);
      }
    }
    
    /// <summary>
    /// Writes to .err when error logging is on and to .log when status logging is on; both can be
    /// written for one error.
    /// </summary>
    private void logError(String ab)
    {
      if (xx(gvb))
      {
        gvq.M(".err", "\r\nERROR: " + ab + "\r\n");
      }
      if (xx(H))
      {
        gvq.M(".log", "\r\nERROR: " + ab + "\r\n");
      }
    }
    
    private void writeMdnLog()
    {
      ot();
    }

    /// <summary>
    /// Writes the receipt headers, the JY.bin separator and the receipt body to .mdn, when mdn
    /// logging is on and a receipt exists.
    /// </summary>
    public void ot()
    {
      if (xx(gve) && gvr != null)
      {
        gvq.M(".mdn", gvr.o());
        gvq.w(".mdn", JY.bin);
        gvq.w(".mdn", gvr.B());
      }
    }

    /// <summary>
    /// Sets the request stream; the body runs synchronously even though the method is async.
    /// </summary>
    public async Task xd(JaJ ab)
    {
      gur = ab;
    }

    /// <summary>
    /// Reads the request from the HTTP context: the body stream becomes gur and every request
    /// header is copied into l, replacing the previous list. A missing context or session raises
    /// 704, read failures raise 703, and oR then refreshes the fields.
    /// </summary>
    public virtual async Task Iv()
    {
      eS al = httpContext;
      if (al == null) throw new Jqo(704, "There is not a current HTTP Context.");
      eN an = al.ce();
      if (an == null) throw new Jqo(704, "There is no valid HTTP session from which to read a request.");
      debugInfo = debugInfo + "[AS2Receiver] Reading request.\r\n";
      
      try
      {
        gur = (JaJ)an.E(true);
        l.Clear();
        NameValueCollection ap = an.cb(); String[] @as = ap.AllKeys; for (int ay = 0; ay < @as.Length; ay++)
        {
          String ba = @as[ay]; String bb = ap.Get(ba); l.Add(new hw(ba, bb));
        }
      }
      catch (Exception am)
      {
        throw new Jqo(am, 703, Jqo.B(am));
      }
      
      oR();
      debugInfo = debugInfo + "[AS2Receiver] Finished reading request.\r\n";
    }
    
    private String getHeader(String ab)
    {
      return AsyncSmimeEngine.B(l, ab);
    }

    private bool hasHeader(string ab)
    {
      return Ya.C(l, ab);
    }
    
    /// <summary>
    /// Derives message fields from the header list. Sender, receiver and version are read only when
    /// OW is non-empty, with From and To passed through AsyncAs2SenderEngine.px. Then Message-Id,
    /// receipt target, async delivery URL, subject, content type and features. From
    /// "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256"
    /// it takes EE "optional, pkcs7-signature" and EO "optional, sha-256".
    /// </summary>
    protected internal void oR()
    {
      if (!OW.Equals(""))
      {
        gvk = AsyncAs2SenderEngine.px(getHeader(OW));
        gvl = AsyncAs2SenderEngine.px(getHeader(OE));
        gvm = getHeader(OO);
      }
      gvo = getHeader("Message-Id");
      gvp = getHeader("Disposition-Notification-To");
      Z = getHeader("Receipt-delivery-option");
      EW = getHeader("Subject");
      contentType = getHeader("Content-Type");
      String ab = getHeader("Disposition-Notification-Options");
      EE = extractParameter(ab, 0, "signed-receipt-protocol=", ";\r");
      EO = extractParameter(ab, 0, "signed-receipt-micalg=", ";\r");
      Ey = getHeader("EDIINT-Features");
    }
    
    /// <summary>
    /// Handles one named setting. For most keys, ab.mx() marks a read that returns the current
    /// value. Otherwise the value from mh (bool), mZ (int), or mp or mJ (string) is stored and ""
    /// is returned. Keys guarded by "&amp;&amp; ab.mx()" are read-only: a write to them matches no
    /// branch and reaches baseConfig, as unknown keys do.
    /// </summary>
    protected internal override async Task<string> U(Jqu ab)
    {
      if (ab.mQ("AcceptAnySignerCert"))
      {
        if (ab.mx()) return YI().ToString() ?? ""; else xU(ab.mh());
      }
      else if (ab.mQ("AcceptAnySSLServerCert") || ab.mQ("AcceptAnyServerCert"))
      {
        if (ab.mx()) return acceptAnyServerCert.ToString() ?? ""; else acceptAnyServerCert = ab.mh();
      }
      else if (ab.mQ("AssumeEncrypted"))
      {
        if (ab.mx()) return guy.ToString() ?? ""; else guy = ab.mh();
      }
      else if (ab.mQ("AssumeSigned"))
      {
        if (ab.mx()) return e.ToString() ?? ""; else e = ab.mh();
      }
      else if (ab.mQ("AsyncMDNClientAuth"))
      {
        if (ab.mx()) return asyncMdnClientAuth.ToString() ?? ""; else asyncMdnClientAuth = ab.mh();
      }
      else if (ab.mQ("User"))
      {
        if (ab.mx()) return user; else user = ab.mp();
      }
      else if (ab.mQ("Password"))
      {
        if (ab.mx()) return password; else password = ab.mp();
      }
      else if (ab.mQ("AuthScheme"))
      {
        if (ab.mx()) return authScheme.ToString() ?? ""; else authScheme = ab.mZ();
      }
      else if (ab.mQ("MaxParts"))
      {
        if (ab.mx()) return mimeParser.C().ToString() ?? ""; else mimeParser.t((ab.mZ()));
      }
      else if (ab.mQ("AS2Version") || ab.mQ("AS2VersionOutgoing"))
      {
        if (ab.mx()) return t(); else i(ab.mp());
      }
      else if (ab.mQ("AS2VersionIncoming") && ab.mx())
      {
        return F();
      }
      else if (ab.mQ("data-dir"))
      {
        // data-dir and the InSitu directory keys store the value without checking for a read.
        dataDir = ab.mp();
      }
      else if (ab.mQ("debuginfo"))
      {
        return debugInfo;
      }
      else if (ab.mQ("DecodeQuotedPrintable"))
      {
        if (ab.mx()) return decodeQuotedPrintable.ToString() ?? ""; else decodeQuotedPrintable = ab.mh();
      }
      else if (ab.mQ("EncryptionAlgorithm") && ab.mx())
      {
        return JSL.j(Yh());
      }
      else if (ab.mQ("EncryptionPaddingScheme") && ab.mx())
      {
        return YY();
      }
      else if (ab.mQ("EncryptionType") && ab.mx())
      {
        return M();
      }
      else if (ab.mQ("ErrorProcessingFlags"))
      {
        if (ab.mx()) return R().ToString() ?? ""; else q((ab.mZ()));
      }
      else if (ab.mQ("ErrorReportingFlags"))
      {
        if (ab.mx()) return L().ToString() ?? ""; else L((ab.mZ()));
      }
      else if (ab.mQ("FileName") && ab.mx())
      {
        return fileName;
      }
      else if (ab.mQ("InSitu-Archive-Dir"))
      {
        inSituArchiveDir = ab.mp();
      }
      else if (ab.mQ("InSitu-Log-Dir"))
      {
        inSituLogDir = ab.mp();
      }
      else if (ab.mQ("InSitu-MyId"))
      {
        inSituMyId = ab.mp();
      }
      else if (ab.mQ("InSitu-Payload-Dir"))
      {
        inSituPayloadDir = ab.mp();
      }
      else if (ab.mQ("InSitu-Request-Dir"))
      {
        // Setting the request directory also creates gxf, which turns on the InSitu steps in oI.
        inSituRequestDir = ab.mp(); gxf = new eL();
      }
      else if (ab.mQ("InSitu-Status-Dir"))
      {
        inSituStatusDir = ab.mp();
      }
      else if (ab.mQ("LogOptions"))
      {
        if (ab.mx()) return Yc(); else xO(ab.mp().ToLower(System.Globalization.CultureInfo.InvariantCulture));
      }
      else if (ab.mQ("MDNMessageId"))
      {
        if (ab.mx()) return Y(); else S(ab.mJ());
      }
      else if (ab.mQ("MDNMICAlgorithm"))
      {
        if (ab.mx()) return Ys().ToString() ?? ""; else xp((ab.mZ()));
      }
      else if (ab.mQ("MDNReportingUA"))
      {
        if (ab.mx()) return Yt(); else xA(ab.mJ());
      }
      else if (ab.mQ("MDNSendingMode"))
      {
        if (ab.mx()) return YR().ToString() ?? ""; else xc((ab.mZ()));
      }
      else if (ab.mQ("MDNWarning"))
      {
        if (ab.mx()) return Yj(); else xJ(ab.mJ());
      }
      else if (ab.mQ("ProcessingError"))
      {
        // A read reports whether any status bit is set, which includes 32768 before any message.
        // Writing true adds the unexpected-error bit 128; writing false clears the status to 0.
        if (ab.mx()) return (processingStatus != 0).ToString() ?? ""; else if (ab.mh()) processingStatus = processingStatus | 128; else processingStatus = 0;
      }
      else if (ab.mQ("ProcessMIMEHeaders"))
      {
        if (ab.mx()) return processMimeHeaders.ToString() ?? ""; else processMimeHeaders = ab.mh();
      }
      else if (ab.mQ("RequireAS2To"))
      {
        if (ab.mx()) return requireAS2To; else requireAS2To = ab.mp();
      }
      else if (ab.mQ("ReceiptSigningProtocol"))
      {
        if (ab.mx()) return Yb().ToString() ?? ""; else xm((ab.mZ()));
      }
      else if (ab.mQ("RequestFile"))
      {
        if (ab.mx()) return guz ?? ""; else guz = ab.mp();
      }
      else if (ab.mQ("RequestedMICAlgorithms") && ab.mx())
      {
        return YM();
      }
      else if (ab.mQ("RequestedSignatureProtocol") && ab.mx())
      {
        return YZ();
      }
      else if (ab.mQ("RequireEncrypt"))
      {
        if (ab.mx()) return requireEncrypt.ToString() ?? ""; else requireEncrypt = ab.mh();
      }
      else if (ab.mQ("RequireSign"))
      {
        if (ab.mx()) return requireSign.ToString() ?? ""; else requireSign = ab.mh();
      }
      else if (ab.mQ("RequireOAEP"))
      {
        if (ab.mx()) return requireOAEP.ToString() ?? ""; else requireOAEP = ab.mh();
      }
      else if (ab.mQ("RequirePSS"))
      {
        if (ab.mx()) return requirePSS.ToString() ?? ""; else requirePSS = ab.mh();
      }
      else if (ab.mQ("SenderSignatureAlgorithm"))
      {
        if (ab.mx()) return Yw(); else xr(ab.mp());
      }
      else if (ab.mQ("SenderSignatureScheme") && ab.mx())
      {
        return YQ();
      }
      else if (ab.mQ("SignatureType") && ab.mx())
      {
        return oY();
      }
      else if (ab.mQ("SignWithSecondary"))
      {
        if (ab.mx()) return signWithSecondary.ToString() ?? ""; else signWithSecondary = ab.mh();
      }
      else if (ab.mQ("SMTPFrom"))
      {
        if (ab.mx()) return smtpFrom; else smtpFrom = ab.mp();
      }
      else if (ab.mQ("SMTPServer"))
      {
        if (ab.mx()) return smtpServer; else smtpServer = ab.mp();
      }
      else if (ab.mQ("SMTPSubject") || ab.mQ("ResponseSubject"))
      {
        if (ab.mx()) return responseSubject; else responseSubject = ab.mp();
      }
      else if (ab.mQ("UseCryptoAPI"))
      {
        if (ab.mx()) return useCryptoAPI.ToString() ?? ""; else useCryptoAPI = ab.mh();
      }
      else if (ab.mQ("UseStatusCodeOnly"))
      {
        if (ab.mx()) return useStatusCodeOnly.ToString() ?? ""; else useStatusCodeOnly = ab.mh();
      }
      else if (ab.mQ("DecodeTempDirectory"))
      {
        if (ab.mx()) return decodeTempDirectory; else decodeTempDirectory = ab.mp();
      }
      else if (ab.mQ("CloseStreamAfterProcessing"))
      {
        if (ab.mx()) return gws.ToString() ?? ""; else gws = ab.mh();
      }
      else if (ab.mQ("BufferRequest"))
      {
        if (ab.mx()) return gwt.ToString() ?? ""; else gwt = ab.mh();
      }
      else if (ab.mQ("EncodedMessageId"))
      {
        if (ab.mx()) return gvn ?? ""; else gvn = ab.mp();
      }
      else if (ab.mQ("HashLogNames"))
      {
        if (ab.mx()) return hashLogNames.ToString() ?? ""; else hashLogNames = ab.mh();
      }
      else if (ab.mQ("QuoteEncodedMessageId"))
      {
        if (ab.mx()) return quoteEncodedMessageId.ToString() ?? ""; else quoteEncodedMessageId = ab.mh();
      }
      else if (ab.mQ("DetectDuplicates"))
      {
        if (ab.mx()) return detectDuplicates.ToString() ?? ""; else detectDuplicates = ab.mh();
      }
      else if (ab.mQ("DetectDuplicatesFolder"))
      {
        if (ab.mx()) return detectDuplicatesFolder; else detectDuplicatesFolder = ab.mJ();
      }
      else if (ab.mQ("WarnOnMDNFailure"))
      {
        if (ab.mx()) return warnOnMdnFailure.ToString() ?? ""; else warnOnMdnFailure = ab.mh();
      }
      else if (ab.mQ("NormalizeMIC"))
      {
        if (ab.mx()) return normalizeMic.ToString() ?? ""; else normalizeMic = ab.mh();
      }
      else if (ab.mQ("LogDebug"))
      {
        if (ab.mx()) return gvq.yT().ToString() ?? ""; else gvq.C(ab.mh());
      }
      else if (ab.mQ("LogHeadersToSeparateFile"))
      {
        if (ab.mx()) return logHeadersToSeparateFile.ToString() ?? ""; else logHeadersToSeparateFile = ab.mh();
      }
      else if (ab.mQ("LogFilename"))
      {
        if (ab.mx()) return ox();
        xW(ab.mJ());
      }
      else if (ab.mQ("ETag") && ab.mx())
      {
        String af = getETag();
        return af == null ? "" : af;
      }
      else if (ab.mQ("CEMCertDir"))
      {
        if (ab.mx()) return YV();
        xS(ab.mp());
      }
      else if (ab.mQ("InvalidFilenameMDNAction"))
      {
        if (ab.mx()) return invalidFilenameMdnAction.ToString() ?? ""; else invalidFilenameMdnAction = ab.mZ();
      }
      else if (ab.mQ("SignerCertType"))
      {
        if (ab.mx()) return signerCertType.ToString() ?? ""; else signerCertType = ab.mZ();
      }
      else if (ab.mQ("CertificateType"))
      {
        if (ab.mx()) return certificateType.ToString() ?? ""; else certificateType = ab.mZ();
      }
      else if (ab.mQ("SSLAcceptServerCertType"))
      {
        if (ab.mx()) return sslAcceptServerCertType.ToString() ?? ""; else sslAcceptServerCertType = ab.mZ();
      }
      else if (ab.mQ("RequestType") && ab.mx())
      {
        return requestType.ToString() ?? "";
      }
      else if (ab.mQ("CEMRequestId") && ab.mx())
      {
        return certExchange.Y();
      }
      else if (ab.mQ("CustomData"))
      {
        if (ab.mx()) return customData; else customData = ab.mJ();
      }
      else if (ab.mQ("OverwriteCEMCerts"))
      {
        if (ab.mx()) return overwriteCemCerts.ToString() ?? ""; else overwriteCemCerts = ab.mh();
      }
      else if (ab.mQ("MDNDisposition"))
      {
        if (ab.mx()) return mdnDisposition; else mdnDisposition = ab.mp();
      }
      else if (ab.mQ("FilenameSource"))
      {
        if (ab.mx()) return filenameSource.ToString() ?? ""; else filenameSource = ab.mZ();
      }
      else if (ab.mQ("ProxyAuthorization") || ab.mQ("ProxyAuthScheme") || ab.mQ("ProxyPassword") || ab.mQ("ProxyPort") || ab.mQ("ProxyServer") || ab.mQ("ProxySSL") || ab.mQ("ProxyUser") || ab.mQ("FirewallData") || ab.mQ("InBufferSize") || ab.mQ("OutBufferSize") || ab.mQ("SSLEnabledProtocols") || ab.mQ("UseIPv6") || ab.mQ("FollowRedirects") || ab.mQ("UserAgent") || ab.mQ("UsePlatformHTTPClient") || ab.mQ("HttpVersion") || ab.mQ("ReuseSSLSession") || ab.mQ("SSLCipherStrength") || ab.mQ("SSLIncludeCertChain") || ab.mQ("SSLSecurityFlags") || ab.mQ("SSLEnabledCipherSuites") || ab.mQ("TLS12SignatureAlgorithms") || ab.mQ("TLS12SupportedGroups") || ab.mQ("TLS13SupportedGroups") || ab.mQ("TLS13KeyShareGroups") || ab.mQ("TLS13SignatureAlgorithms")) { await httpClient.U(ab); }
      else if (ab.mQ("AsyncMDNTimeout"))
      {
        if (ab.mx()) return httpClient.k().ToString() ?? ""; else httpClient.cv(ab.mZ());
      }
      else if (ab.mQ("From"))
      {
        if (ab.mx()) return httpClient.KT(); else httpClient.Ks(ab.mJ());
      }
      else if (ab.mQ("WrapDigestInfo"))
      {
        if (ab.mx()) return wrapDigestInfo.ToString() ?? ""; else wrapDigestInfo = ab.mh();
      }
      else if (ab.mQ("UsePSS"))
      {
        if (ab.mx()) return usePss.ToString() ?? ""; else usePss = ab.mh();
      }
      else if (ab.mQ("AlternateCharsetNames"))
      {
        if (ab.mx()) return alternateCharsetNames ?? ""; else alternateCharsetNames = ab.mp();
      }
      else if (ab.mQ("UsePrintWriter"))
      {
        if (ab.mx()) return usePrintWriter.ToString() ?? ""; else usePrintWriter = ab.mh();
      }
      else if (ab.mQ("AcceptAnyHashAlgorithm"))
      {
        if (ab.mx()) return acceptAnyHashAlgorithm.ToString() ?? ""; else acceptAnyHashAlgorithm = ab.mh();
      }
      else if (ab.mQ("RequiredSignatureAlgorithms"))
      {
        if (ab.mx()) return requiredSignatureAlgorithms ?? ""; else requiredSignatureAlgorithms = ab.mp();
      }
      else if (ab.mQ("ProcessChunkedEncoding"))
      {
        if (ab.mx()) return processChunkedEncoding.ToString() ?? ""; else processChunkedEncoding = ab.mh();
      }
      else if (ab.mQ("ReceivedFileHash"))
      {
        if (ab.mx()) return JqY.Uj(receivedFileHash); else receivedFileHash = JqY.UF(ab.mJ());
      }
      else if (ab.mQ("SignerCACert"))
      {
        if (ab.mx()) return "";
        else
        {
          // A value starting with "+" adds one CA certificate to the list used by isTrustedSigner;
          // any other value replaces the list with that single entry.
          String ba = ab.mJ();
          if (ba.StartsWith("+", StringComparison.Ordinal))
          {
            signerCACerts.Add(JqY.KW(ba, 1));
          }
          else
          {
            signerCACerts.Clear();
            signerCACerts.Add(ba);
          }
        }
      }
      else if (ab.mQ("LazyCreateLogFile"))
      {
        if (ab.mx()) return gvq.ci().ToString() ?? ""; else gvq.R(ab.mh());
      }
      else if (ab.mQ("IgnoreLoggingErrors"))
      {
        if (ab.mx()) return gvq.a().ToString() ?? ""; else gvq.g(ab.mh());
      }
      else if (ab.mQ("UseResponseEnd"))
      {
        if (ab.mx()) return useResponseEnd.ToString() ?? ""; else useResponseEnd = ab.mh();
      }
      else
      {
         return await baseConfig(ab);
      }
      return "";
    }
    
    /// <summary>
    /// Parses the message and then always builds a receipt, so parse failures still reach the
    /// receipt through processingStatus. Jqo errors from parsing and any receipt error are handed
    /// to N, with non-Jqo receipt errors wrapped as 801; other exceptions from oI are not caught
    /// here.
    /// </summary>
    public virtual async Task yA()
    {
      try
      {
        await oI();
      }
      catch (Jqo al)
      {
        N(al);
      }
      
      try
      {
        await F("", "", "");
      }
      catch (Exception ap)
      {
        if (ap is Jqo)
        {
          N(ap);
        }
        else
        {
          N(new Jqo(801, Jqo.B(ap)));
        }
      }
      
      ((JY)this).V();
    }
    
    /// <summary>
    /// Builds the HTTP client for asynchronous receipts, set to HTTP version 1.1 with a fixed
    /// user-agent string.
    /// </summary>
    private static hi createHttpClient(AsyncAs2ReceiverEngine ab, Object ac)
    {
      hi ak = new hi(ab, ac);
      ak.pu("1.1");
      ak.py("IPWorks EDI AS2Receiver Component - www.nsoftware.com");
      return ak;
    }
    
    /// <summary>
    /// Ensures a request stream and headers exist. With no stream it reads from the HTTP context;
    /// with no headers it reads header bytes from the stream up to the blank line. ab records that
    /// the last two bytes were CRLF, so a second CRLF ends the loop: for "A: b\r\n\r\n" the first
    /// CRLF sets ab and the next one breaks. End of data or more than 5000 bytes raises 702.
    /// </summary>
    protected internal async Task oE()
    {
      if (gur == null) await Iv();
      if (gur == null) throw new Jqo(704, "No request present.");
      if (l.Count == 0)
      {
        Jqz ak = new Jqz();
        try
        {
          bool ab = false;
          while (true)
          {
            int ap = gur.Ql();
            if (ap == -1 || (ak.D() > (5000)))
            {
              throw new Jqo(702, "Invalid headers: no message headers.");
            }
            ak.B(ap);
            // A CR always causes one more byte to be read; if that byte is not LF it is kept and
            // ab is cleared.
            if (ap == 13)
            {
              ap = gur.Ql();
              ak.B(ap);
              if (ap == 10)
              {
                if (ab)
                {
                  break;
                }
                else
                {
                  ab = true;
                  continue;
                }
              }
            }
            ab = false;
          }
        }
        catch (IOException ap)
        {
          throw new Jqo(703, "Cannot read request stream: " + Jqo.B(ap));
        }
        
        // Going through xv also resets processingStatus to 32768 and fills the AS2 fields from the
        // collected header text.
        xv(ak.L());
      }
      
      // Headers supplied earlier without a Message-Id are parsed again so the fields match the
      // current list.
      if (JqY.bL(gvo))
      {
        oR();
      }
    }
    
    /// <summary>
    /// If a custom MDN header with this name exists, writes it and marks its index in ak, so
    /// buildReportFields does not write it again at the end. Returns whether one was found.
    /// </summary>
    private bool appendCustomHeader(string ab, JaP ac, bool[] ak)
    {
      int al = mdnHeaderNames.IndexOf(ab);
      if (al != -1)
      {
        ac.mQ(ab + ": " + (string)mdnHeaderValues[al] + "\r\n");
        ak[al] = true;
        return true;
      }
      return false;
    }
    
    /// <summary>
    /// Keeps only letters, digits, '_' and '-', and stops at the first '.' when ac is true.
    /// "po.123/x" gives "po123x", or "po" with ac true.
    /// </summary>
    private static string sanitizeFileName(string ab, bool ac)
    {
      string ak = "";
      for (int al = 0; al < ab.Length; al++)
      {
        char am = ab[al];
        if (am == '.' && ac)
        {
          break;
        }
        if (am == '_' || am == '-' || Char.IsLetterOrDigit(am))
        {
          ak += am.ToString();
        }
      }
      return ak;
    }
    
    /// <summary>
    /// Picks the receipt MIC algorithm. MDNMICAlgorithm codes 2, 3 and 5 to 8 force a name and 4
    /// forces none. Otherwise the partner's request in EO, as parsed by AsyncAs2SenderEngine.E, is
    /// used when non-null; then code 1 gives sha1 and 9 gives sha-256. Code 0 with no request gives
    /// "", which turns off the MIC in processSecuredMessage and the MIC header.
    /// </summary>
    private string getMicAlgorithm()
    {
      string ab = null;
      if (!EO.Equals(""))
      {
        ab = AsyncAs2SenderEngine.E(EO, null);
      }
      if (gvg == 3) return "md5";
      else if (gvg == 2) return "sha1";
      else if (gvg == 5) return "sha-256";
      else if (gvg == 6) return "sha-384";
      else if (gvg == 7) return "sha-512";
      else if (gvg == 8) return "sha-224";
      else if (gvg == 4) return "";
      else if (ab != null) return ab;
      else if (gvg == 1) return "sha1";
      else if (gvg == 9) return "sha-256";
      return "";
    }
    
    /// <summary>
    /// Returns "pkcs7-signature" when the receipt must be signed: always for setting 1, never for
    /// 2, and otherwise only when EE contains pkcs7-signature in any letter case.
    /// </summary>
    private string getReceiptProtocol()
    {
      int ab = 0;
      if (!(EE.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", StringComparison.Ordinal) == -1))
      {
        ab = 1;
      }
      if (G == 1)
      {
        return "pkcs7-signature";
      }
      else if (G == 2)
      {
        return "";
      }
      else if (ab == 1)
      {
        return "pkcs7-signature";
      }
      
      return "";
    }
    
    /// <summary>
    /// Builds the readable receipt part from the status minus errorReportingFlags bits. 0 gives the
    /// success text plus any MDN warning, and exactly 32768 gives the "no data" text. Any other
    /// value lists one line for each set bit among 16, 32, 1, 8, 4, 2, 2048 and 128; status 5 lists
    /// the decryption and integrity failures.
    /// </summary>
    private String buildReceiptText()
    {
      long ab = (processingStatus & ~errorReportingFlags);
      String ac = "";
      if (ab == 0)
      {
        ac = "The incoming message from " + Id() + " to " + IG() + " with Id " + gvo + " was received successfully. This is not a guarantee that the message has been processed by the receiving translator.\r\n";
        if (!mdnWarning.Equals(""))
        {
          ac = ac + "\r\nA warning has occurred: " + mdnWarning;
        }
        
        return ac;
      }
      else if (ab == 32768)
      {
        return "No EDI data has been processed.";
      }
      
      ac = "The incoming message from " + gvk + " to " + gvl + " with Id " + gvo + " was NOT processed successfully. The following error(s) have occurred:\r\n";
      if ((ab & 16) != 0)
      {
        ac += "\r\nAn unsupported signature protocol was requested.";
      }
      if ((ab & 32) != 0)
      {
        ac += "\r\nUnsupported MIC algorithms were requested.";
      }
      if ((ab & 1) != 0)
      {
        ac += "\r\nThe message could not be decrypted.";
      }
      if ((ab & 8) != 0)
      {
        ac += "\r\nThe sender could not be authenticated.";
      }
      if ((ab & 4) != 0)
      {
        ac += "\r\nThe message integrity check failed.";
      }
      if ((ab & 2) != 0)
      {
        ac += "\r\nThe message could not be decompressed.";
      }
      if ((ab & 2048) != 0)
      {
        ac += "\r\nUnable to write incoming file.";
      }
      if ((ab & 128) != 0)
      {
        ac += "\r\nUnexpected processing error.";
      }
      ac += "\r\n";
      
      return ac;
    }
    
    /// <summary>
    /// Builds the Disposition value from a prefix for sending mode X (0, 1 or 2; other values add
    /// none) and the first set bit in the order 16, 32, 1, 8, 4, 2, 64, 128, 256, 512, 1024, 2048.
    /// Status 12 (bits 8 and 4) gives "processed/Error: authentication-failed". A status with none
    /// of these bits, such as 32768, ends in unexpected-processing-error.
    /// </summary>
    private String buildDisposition()
    {
      String ab = "";
      if (X == 0)
      {
        ab += "automatic-action/MDN-sent-automatically; ";
      }
      else if (X == 1)
      {
        ab += "manual-action/MDN-sent-automatically; ";
      }
      else if (X == 2)
      {
        ab += "manual-action/MDN-sent-manually; ";
      }
      
      long ac = (processingStatus & ~errorReportingFlags);
      if (ac == 0 && JqY.bL(mdnWarning))
      {
        return ab + "processed";
      }
      else if (ac == 0)
      {
        return ab + "processed/Warning: " + mdnWarning;
      }
      else if ((ac & 16) != 0)
      {
        return ab + "failed/Failure: unsupported format";
      }
      else if ((ac & 32) != 0)
      {
        return ab + "failed/Failure: unsupported MIC-algorithms";
      }
      else if ((ac & 1) != 0)
      {
        return ab + "processed/Error: decryption-failed";
      }
      else if ((ac & 8) != 0)
      {
        return ab + "processed/Error: authentication-failed";
      }
      else if ((ac & 4) != 0)
      {
        return ab + "processed/Error: integrity-check-failed";
      }
      else if ((ac & 2) != 0)
      {
        return ab + "processed/Error: decompression-failed";
      }
      else if ((ac & 64) != 0)
      {
        return ab + "processed/Error: insufficient-message-security";
      }
      else if ((ac & 128) != 0)
      {
        return ab + "processed/Error: unexpected-processing-error";
      }
      else if ((ac & 256) != 0)
      {
        return ab + "failed/Failure: Duplicate-filename-encountered, payload rejected";
      }
      else if ((ac & 512) != 0)
      {
        return ab + "failed/Failure: Illegal filename, payload rejected";
      }
      else if ((ac & 1024) != 0)
      {
        return ab + "failed/Failure: Filename for payload not provided, payload rejected";
      }
      else if ((ac & 2048) != 0)
      {
        return ab + "failed/Failure: Unable to write incoming file";
      }
      
      return ab + "processed/Error: unexpected-processing-error";
    }
    
    /// <summary>
    /// Returns the Received-Content-MIC line, or "" when no MIC algorithm applies or no hash was
    /// recorded; YF already ends the value with CRLF.
    /// </summary>
    private String buildMicHeader()
    {
      String ab = getMicAlgorithm();
      if (ab.Equals(""))
      {
        return "";
      }
      
      String ak = YF();
      if (JqY.bL(ak))
      {
        return "";
      }
      
      return "Received-Content-MIC: " + ak;
    }
    
    /// <summary>
    /// Sender and receiver names used in the success text and the recipient fields; subclasses may
    /// override them.
    /// </summary>
    protected internal virtual String Id()
    {
      return gvk;
    }
    
    protected internal virtual String IG()
    {
      return gvl;
    }
    
    /// <summary>
    /// Builds the machine-readable report fields. Each standard field comes from a custom MDN
    /// header of the same name when one exists; otherwise it is generated. Both recipient fields
    /// come from the receiver name, Disposition from mdnDisposition or buildDisposition, and the
    /// MIC from buildMicHeader. Custom headers not used this way follow at the end.
    /// </summary>
    private String buildReportFields()
    {
      JaP ab = new JaP();
      bool[] ac = new bool[mdnHeaderNames.Count];
      for (int ak = 0; ak < ac.Length; ak++)
      {
        ac[ak] = false;
      }
      
      if (!appendCustomHeader("Reporting-UA", ab, ac))
      {
        if (mdnReportingUA != null)
        {
          if (!mdnReportingUA.Equals(""))
          {
            ab.mQ("Reporting-UA: " + mdnReportingUA + "\r\n");
          }
        }
      }
      appendCustomHeader("Reporting-UA", ab, ac);
      appendCustomHeader("MDN-Gateway", ab, ac);
      if (!appendCustomHeader("Original-Recipient", ab, ac))
      {
        ab.mQ("Original-Recipient: rfc822;" + AsyncAs2SenderEngine.pD(IG()) + "\r\n");
      }
      if (!appendCustomHeader("Final-Recipient", ab, ac))
      {
        ab.mQ("Final-Recipient: rfc822;" + AsyncAs2SenderEngine.pD(IG()) + "\r\n");
      }
      if (!appendCustomHeader("Original-Message-ID", ab, ac))
      {
        ab.mQ("Original-Message-ID: " + gvo + "\r\n");
      }
      if (!appendCustomHeader("Disposition", ab, ac))
      {
        ab.mQ("Disposition: " + (JqY.bL(mdnDisposition) ? buildDisposition() : mdnDisposition) + "\r\n");
      }
      if (!appendCustomHeader("Received-Content-MIC", ab, ac))
      {
        ab.mQ(buildMicHeader());
      }
      for (int be = 0; be < ac.Length; be++)
      {
        if (!ac[be])
        {
          ab.mQ(mdnHeaderNames[be] + ": " + mdnHeaderValues[be] + "\r\n");
        }
      }
      
      return ab.V();
    }
    
    /// <summary>
    /// Builds the receipt's outer headers when AS2 header names are configured. From and To are
    /// swapped so the receipt goes back to the sender, followed by version, features, subject,
    /// description and Message-ID. A missing MDN id is generated through S from "@" plus the sender
    /// name.
    /// </summary>
    private String buildReceiptHeaders()
    {
      String ab = "";
      if (OW != null && OW.Length > 0)
      {
        ab = ab + OW + ": " + AsyncAs2SenderEngine.pD(gvl) + "\r\n";
        ab = ab + OE + ": " + AsyncAs2SenderEngine.pD(gvk) + "\r\n";
        ab = ab + OO + ": " + gvj + "\r\n";
        ab = ab + Oy + ": " + ediintFeatures + "\r\n";
        ab = ab + "Subject: " + responseSubject + "\r\n";
        ab += "Content-Description: MIME Message\r\n";
        if (mdnMessageId == null)
        {
          S("@" + gvk);
        }
        else
        {
          S(mdnMessageId);
        }
        ab = ab + "Message-ID: " + Y() + "\r\n";
      }
      
      return ab;
    }
    
    /// <summary>
    /// Builds the receipt asynchronously. ab adds outer headers. ac adds report fields after the
    /// generated ones, or, when it starts with "@", is the whole field text without the "@"; an
    /// empty ak uses buildReceiptText. The result is stored in gvr with the MIC text. If signing is
    /// required but no certificate exists, 741 is thrown after gvr is set, so the unsigned receipt
    /// remains stored.
    /// </summary>
    public virtual async Task F(String ab, String ac, String ak)
    {
      if (ac != null && ac.StartsWith("@", StringComparison.Ordinal))
      {
        ac = JqY.KW(ac, 1);
      }
      else
      {
        String ba;
        ba = buildReportFields();
        if (ac != null && ac.Length > 0)
        {
          ba += ac;
        }
        ac = ba;
      }
      if (ak == null || ak.Length == 0)
      {
        ak = buildReceiptText();
      }
      if (ab == null)
      {
        ab = "";
      }
      // The boundary comes from the MIME builder after nn(), and the Content-Type built from it
      // lets the receiving side split the two parts.
      Cr al = new Cr(null, biz);
      al.n(true);
      al.nV().Add(new ue("Content-Type: text/plain", JqY.Ux(ak)));
      al.nV().Add(new ue("Content-Type: message/disposition-notification", JqY.Ux(ac)));
      al.ne("MDNBoundary");
      await al.nn();
      String am;
      am = "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"" + al.np() + "\"\r\n";
      String an;
      an = getReceiptProtocol();
      byte[] ap = JY.bil;
      // Signs only when the protocol is pkcs7-signature and one of the first two certificate slots
      // is set.
      if (JqY.KQ(an, "pkcs7-signature") && (certificate != null || certificate1 != null))
      {
        AsyncSmimeEngine bg = new AsyncSmimeEngine(null, biz);
        if (useCryptoAPI)
        {
          await bg.U("UseCryptoAPI=true");
        }
        bg.Ur(usePss);
        // Prefers the typed certificate slots. When signing with the secondary (rollover) certificate, only
        // that one certificate is given to the signer.
        if (!signWithSecondary)
        {
          if (certificate1 == null) bg.M(certificate); else bg.M(certificate1);
          if (certificate2 == null) bg.L(rolloverCert); else bg.L(certificate2);
        }
        else
        {
          bg.M(certificate2 == null ? rolloverCert : certificate2);
        }
        // The signer takes the multipart body and its Content-Type; afterwards Gi() and wz() give
        // the signed headers and body, which replace the unsigned ones.
        bg.UF(al.nO());
        bg.US(am);
        bg.UN(getMicAlgorithm().ToUpper(System.Globalization.CultureInfo.InvariantCulture));
        bg.UU(wrapDigestInfo);
        await bg.D();
        am = bg.Gi();
        ap = bg.wz();
      }
      else
      {
        ap = al.nO();
      }
      // Outer headers come first, then the body's Content-Type (signed or not), then the caller's
      // extra headers.
      ab = buildReceiptHeaders() + am + ab;
      String micHash;
      micHash = "";
      if (receivedFileHash != null && receivedFileHash.Length != 0)
      {
        micHash = JqY.UQ(receivedFileHash);
      }
      // The headers pass through AsyncAs2SenderEngine.pp before being stored; the MIC text is
      // JqY.UQ of the hash, or empty.
      gvr = new JBu(AsyncAs2SenderEngine.pp(ab), ap, ac, ak, micHash);
      an = getReceiptProtocol();
      if (JqY.KQ(an, "pkcs7-signature") && (certificate == null && certificate1 == null))
      {
        String ay;
        ay = "The control has been configured to create a signed receipt, but a cert was not specified, or was not found.";
        throw new Jqo(741, ay);
      }
    }
    
    /// <summary>
    /// Blocking counterpart of F, with the same inputs, steps and stored result; it uses the
    /// synchronous calls nU and k on the MIME builder and signer.
    /// </summary>
    public virtual void P(String ab, String ac, String ak)
    {
      if (ac != null && ac.StartsWith("@", StringComparison.Ordinal))
      {
        ac = JqY.KW(ac, 1);
      }
      else
      {
        String ba = buildReportFields();
        if (ac != null && ac.Length > 0)
        {
          ba += ac;
        }
        ac = ba;
      }
      if (ak == null || ak.Length == 0)
      {
        ak = buildReceiptText();
      }
      if (ab == null)
      {
        ab = "";
      }
      Cr al = new Cr(null, biz);
      al.n(true);
      al.nV().Add(new ue("Content-Type: text/plain", JqY.Ux(ak)));
      al.nV().Add(new ue("Content-Type: message/disposition-notification", JqY.Ux(ac)));
      al.ne("MDNBoundary");
      al.nU();
      String am = "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"" + al.np() + "\"\r\n";
      String an = getReceiptProtocol();
      byte[] ap = JY.bil;
      if (JqY.KQ(an, "pkcs7-signature") && (certificate != null || certificate1 != null))
      {
        AsyncSmimeEngine bg = new AsyncSmimeEngine(null, biz);
        if (useCryptoAPI)
        {
          Jor.o<string>(bg.U("UseCryptoAPI=true"));
        }
        bg.Ur(usePss);
        if (!signWithSecondary)
        {
          if (certificate1 == null) bg.M(certificate); else bg.M(certificate1);
          if (certificate2 == null) bg.L(rolloverCert); else bg.L(certificate2);
        }
        else
        {
          bg.M(certificate2 == null ? rolloverCert : certificate2);
        }
        bg.UF(al.nO());
        bg.US(am);
        bg.UN(getMicAlgorithm().ToUpper(System.Globalization.CultureInfo.InvariantCulture));
        bg.UU(wrapDigestInfo);
        bg.k();
        am = bg.Gi();
        ap = bg.wz();
      }
      else
      {
        ap = al.nO();
      }
      ab = buildReceiptHeaders() + am + ab;
      String micHash = "";
      if (receivedFileHash != null && receivedFileHash.Length != 0)
      {
        micHash = JqY.UQ(receivedFileHash);
      }
      gvr = new JBu(AsyncAs2SenderEngine.pp(ab), ap, ac, ak, micHash);
      an = getReceiptProtocol();
      if (JqY.KQ(an, "pkcs7-signature") && (certificate == null && certificate1 == null))
      {
        String bn = "The control has been configured to create a signed receipt, but a cert was not specified, or was not found.";
        throw new Jqo(741, bn);
      }
    }
    
    private Task<string> baseConfig(Jqu ab)
    {
      return base.U(ab);
    }

    /// <summary>
    /// Stores the accepted server certificate in slot 1 or the default slot, according to
    /// sslAcceptServerCertType; FireSSLServerAuthentication checks both slots.
    /// </summary>
    public virtual void IU(No ab)
    {
      if (sslAcceptServerCertType == 1) sslAcceptServerCert1 = ab; else sslAcceptServerCert = ab;
    }
    
    public virtual No If()
    {
      if (sslAcceptServerCertType == 1) return sslAcceptServerCert1; else return sslAcceptServerCert;
    }
    
    public string oL()
    {
      return restartDirectory;
    }
    
    public void xF(string ab)
    {
      restartDirectory = ab;
    }
    
    public void cr(int ab, String ac)
    {
    }
    
    public virtual void FireConnectionStatus(String ab, int ac, String ak)
    {
    }
    
    public void cx(int ab, String ac)
    {
    }
    
    public virtual void FireEndTransfer(int ab)
    {
    }

    /// <summary>
    /// Forwarded to the owner when one is set; otherwise the error is dropped.
    /// </summary>
    public override void FireError(int ab, String ac)
    {
      if (owner != null)
      {
        owner.FireError(ab, ac);
      }
    }
    
    public void M(String ab, String ac)
    {
      if (owner != null)
      {
        owner.FireCEMRequest(ab, ac);
      }
    }
    
    public void a(String ab, String ac)
    {
      if (owner != null)
      {
        owner.FireCEMResponse(ab, ac);
      }
    }
    
    /// <summary>
    /// Fires EDIDataInfo and applies InvalidFilenameMDNAction to the result; the one-element array
    /// lets the owner's handler change the duplicate flag am. Action 1 records an MDN warning and a
    /// log line. Action 2 sets bit 256, 512 or 1024 and throws JhC 776, 777 or 778 unless that bit
    /// is in errorProcessingFlags. Only the first true case counts (duplicate, illegal, then
    /// missing), and certificate exchange and action 0 skip all of this.
    /// </summary>
    public void f(String ab, String ac, bool ak, bool al, bool am)
    {
      bool[] an = new bool[] { am };
      B(ab, ac, an);
      am = an[0];
      if(!isCertExchange && invalidFilenameMdnAction != 0) {
        if(invalidFilenameMdnAction == 1) {
          if(am){
            xJ("Duplicate-filename-encountered, unique filename generated");
            if(xx(H)) gvq.M(".log", "Duplicate document detected, unique filename generated.\r\n");
          }else if(al) {
            xJ("Illegal filename, unique filename generated");
            if(xx(H)) gvq.M(".log", "Illegal filename, unique filename generated.\r\n");
          }else if(ak) {
            xJ("Filename for payload not provided, unique filename generated");
            if(xx(H)) gvq.M(".log", "Filename for payload not provided, unique filename generated.\r\n");
          }
        }else if(invalidFilenameMdnAction == 2) {
          if(am){
            processingStatus = processingStatus | 256;
            if((errorProcessingFlags & 256) == 0)
            {
              String bj;
              bj = "Duplicate filename.";
              throw new JhC(776, bj);
            }
          }else if(al) {
            processingStatus = processingStatus | 512;
            if((errorProcessingFlags & 512) == 0)
            {
              String bm;
              bm = "Do not accept illegal filename.";
              throw new JhC(777, bm);
            }
          }else if(ak) {
            processingStatus = processingStatus | 1024;
            if((errorProcessingFlags & 1024) == 0)
            {
              String bp;
              bp = "Do not accept empty filename.";
              throw new JhC(778, bp);
            }
          }
        }
      }
    }
    
    public void B(String ab, String ac, bool[] ak)
    {
      if (owner != null)
      {
        owner.FireEDIDataInfo(ab, ac, ak);
      }
    }
    
    public void cb(String ab, String ac, String ak, String al)
    {
      if (owner != null)
      {
        owner.FireRecipientInfo(ab, ac, ak, al);
      }
    }
    
    /// <summary>
    /// After the owner's handler runs, the current signer slots are pushed to the secure parser
    /// again.
    /// </summary>
    public void cA(String ab, String ac, String ak, byte[] al)
    {
      if (owner != null)
      {
        owner.FireSignerCertInfo(ab, ac, ak, al);
        updateSignerCerts();
      }
    }
    
    public virtual  void FireHeader(String ab, String ac)
    {
    }
    
    public void ce(int ab, String ac, String ak)
    {
    }
    
    public void cf(String ab, bool[] ac)
    {
    }
    
    public void A(String ab, String ac, String ak, String al, String am, bool an)
    {
    }
    
    public virtual void FireStartTransfer(int ab)
    {
    }
    
    public void cl(String ab, int ac, String ak)
    {
    }
    
    public virtual void FireTransfer(int ab, long ac, int ak, byte[] al)
    {
    }
    
    public virtual  void FireSSLStatus(string ab)
    {
      if (owner != null)
      {
        owner.FireSSLStatus(ab);
      }
    }
    
    /// <summary>
    /// Accepts the server certificate when its bytes match either accepted slot, as compared by
    /// JqY.QG; the owner's handler then sees am[0] and may change it.
    /// </summary>
    public virtual  void FireSSLServerAuthentication(byte[] ab, String ac, String ak, String al, bool[] am)
    {
      if (sslAcceptServerCert != null && JqY.QG(ab, sslAcceptServerCert.M()))
      {
        am[0] = true;
      }
      if (!am[0] && sslAcceptServerCert1 != null && JqY.QG(ab, sslAcceptServerCert1.M()))
      {
        am[0] = true;
      }
      if (owner != null)
      {
        owner.FireSSLServerAuthentication(ab, ac, ak, al, am);
      }
    }
    
    public virtual void bc(String ab, byte[] ac)
    {
      if (owner != null) owner.FireLog(ab, ac);
    }
    
    /// <summary>
    /// Delivers an asynchronous receipt; the URL, body and headers must all be non-empty (772). A
    /// URL starting with "http" in any case is posted through the HTTP client. "mailto:", matched
    /// case-sensitively, is mailed to the text after the prefix. Anything else raises 702 quoting
    /// the delivery option Z.
    /// </summary>
    public async Task o(String ab, byte[] ac, String ak)
    {
      if (ab == null)
      {
        throw new Jqo(772, "Could not send Async MDN: you must specify the URL.");
      }
      if (ac == null || ac.Length == 0)
      {
        throw new Jqo(772, "Could not send Async MDN: you must specify the receipt to be sent.");
      }
      if (ak == null || ak.Length == 0)
      {
        throw new Jqo(772, "Could not send Async MDN: you must specify the receipt headers to be sent.");
      }
      if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("http", StringComparison.Ordinal))
      {
        try
        {
          if (httpClient == null) httpClient = createHttpClient(this, biz);
          hi al = httpClient;
          String am;
          // Copies the RecordToFile value, read through this engine's U and so from the base
          // settings, into the HTTP client.
          am = await U("RecordToFile");
          await al.U("RecordToFile=" + am);
          // Credentials are set only for a non-empty user; the TLS, timeout and proxy settings are
          // applied either way.
          if (user != null && !JqY.KQ(user, ""))
          {
            httpClient.pm(authScheme);
            httpClient.pJ(user);
            httpClient.pq(password);
          }
          httpClient.Dr(acceptAnyServerCert);
          httpClient.bb(sslAcceptServerCert);
          httpClient.bA(sslCert);
          httpClient.Da(timeout);
          httpClient.DK(proxySettings);
          // If building the Date header fails, the headers go out without it and the error is
          // ignored.
          try
          {
            ak = ak + "Date: " + AsyncAs2SenderEngine.LL() + "\r\n";
          }
          catch (Exception )
          {
          }
          httpClient.pi(ak);
          
          httpClient.gL(ac);
        }
        catch (Exception ab2)
        {
          throw new Jqo(762, "Could not configure asynchronous post: " + Jqo.B(ab2));
        }
        
        try
        {
          // A URL containing '%' is first passed through JqY.Qe with 3.
          if (ab.Contains("%"))
          {
            ab = JqY.Qe(3, ab);
          }
          await httpClient.o(ab);
        }
        catch (Exception an)
        {
          throw new Jqo(762, "Unable to post asynchronous receipt: " + Jqo.B(an));
        }
      }
      else if (ab.StartsWith("mailto:", StringComparison.Ordinal))
      {
        // Mail needs both a server and a From address (761); the text after the seven-character
        // "mailto:" prefix is the recipient.
        if (smtpServer.Equals(""))
        {
          throw new Jqo(761, "Could not mail asynchronous receipt: you must specify a mail server.");
        }
        if (smtpFrom.Equals(""))
        {
          throw new Jqo(761, "Could not mail asynchronous receipt: you must specify smtpFrom.");
        }
        try
        {
          String ax = JqY.KW(ab, 7);
          qJ ay;
          ay = new qJ(null, this);
          ay.by(smtpServer);
          ay.ox(smtpFrom);
          ay.oY(ak);
          ay.ok(ac);
          ay.ov(ax);
          await ay.KI();
        }
        catch (Jqo ba)
        {
          throw new Jqo(761, "Could not mail asynchronous receipt: " + ba.S());
        }
      }
      else
      {
        throw new Jqo(702, "Unrecognized value for ReceiptDeliveryOption: " + Z);
      }
    }

    /// <summary>
    /// Sends the response for the parsed message. With no receipt requested, or an asynchronous
    /// one, a plain 200 OK goes out first through oj unless it was already sent. After the .mdn
    /// log, a synchronous receipt is written into the HTTP response, or an asynchronous one is
    /// delivered through o. Send errors are kept in al so Gm's InSitu report runs first, then
    /// rethrown; warnOnMdnFailure sends their text to .wrn instead of .err.
    /// </summary>
    public virtual async Task IU()
    {
      Jqo al = null;
      bool ac = false;
      if (JqY.bL(gvp))
      {
        if (xx(H))
        {
          if (acknowledged)
          {
            gvq.M(".log", "Request was already acknowledged. No response to send.\r\n");
          }
          else
          {
            gvq.M(".log", "200 OK returned to client (no receipt requested).\r\n");
          }
        }
        // Both checks give the same answer: acknowledge only if oj has not already run for this
        // message.
        ac = !acknowledged;
      }
      if (!Z.Equals(""))
      {
        if (xx(H))
        {
          if (acknowledged)
          {
            gvq.M(".log", "200 OK already returned to client.\r\nAsynchronous receipt to " + Z + " requested.\r\n");
          }
          else
          {
            gvq.M(".log", "200 OK returned to client.\r\nAsynchronous receipt to " + Z + " requested.\r\n");
          }
        }
        ac = !acknowledged;
      }
      if (ac)
      {
        await oj();
      }
      
      writeMdnLog();
      if (!gvp.Equals("") && Z.Equals(""))
      {
        // A synchronous receipt needs an HTTP environment and session (721) and a built receipt
        // (705); these throw at once, before Gm runs.
        eS ak = httpContext; if (ak == null) throw new Jqo(721, "There is no HTTP environment in which to send a response.");
        eh am = ak.cl(); if (am == null) throw new Jqo(721, "There is no HTTP session in which to send a response.");
        // send the receipt
        if (gvr == null)
        {
          throw new Jqo(705, "There is no receipt to send.");
        }
        try
        {
          // The stored header text is split by Ya and each header is set on the response, followed
          // by Content-Length from the body size and then the body.
          Ya an = new Ya();
          an.P(gvr.o());
          an.g();
          for (int ap = 0; ap < an.k(); ap++)
          {
            am.K(an.a(ap), an.D(ap));
          }
          
          am.K("Content-Length", (gvr.B().Length).ToString() ?? "");
          am.cy(gvr.B());
          am.cK();
          try
          {
            // useResponseEnd chooses between ending through the response object and calling h() on
            // the context's cN(); a failure here is only logged.
            if (useResponseEnd) am.cy();
            else           ak.cN().h();
          }
          catch (Exception ay)
          {
            if (warnOnMdnFailure) gvq.M(".wrn", "Error in closing response: " + ay.Message); else logError("Error in closing response: " + ay.Message);
          }
        }
        catch (Exception ba)
        {
          if (warnOnMdnFailure)
          {
            if (xx(gvb)) gvq.M(".wrn", Jqo.B(ba));
          }
          else logError(Jqo.B(ba));
          if (ba is Jqo)
          {
            al = (Jqo)ba;
          }
          else
          {
            al = new Jqo(ba, 771, "Cannot send response: " + Jqo.B(ba));
          }
        }
      }
      else if (!gvp.Equals("") && !Z.Equals(""))
      {
        try
        {
          await o(Z, gvr.B(), gvr.o());
          if (xx(H))
          {
            gvq.M(".log", "Asynchronous receipt delivered successfully.\r\n");
          }
        }
        catch (Exception bb)
        {
          String bd = "FAILURE delivering asynchronous receipt: " + Jqo.B(bb);
          if (xx(H))
            gvq.M(".debug", debugInfo);
          if (xx(H))
            gvq.M(".debug", bb.StackTrace);
          if (xx(H))
          {
            gvq.M(".log", bd);
          }
          if (xx(gvb))
          {
            gvq.M(warnOnMdnFailure ? ".wrn" : ".err", bd);
          }
          if (bb is Jqo)
          {
            al = (Jqo)bb;
          }
          else
          {
            al = new Jqo(bb, 771, "Exception: " + Jqo.B(bb));
          }
        }
      }
      
      if (gxe != null)
      {
        Gm(al);
      }
      else
      {
        debugInfo = debugInfo + "[AS2Receiver] Not doing InSitu currently.\r\n";
      }

      if (al != null)
      {
        throw al;
      }
    }

    /// <summary>
    /// Loads a profile from the path and applies it through applyProfile.
    /// </summary>
    public async Task xZ(String ab)
    {
      JPa al;
      al = new JPa(null, this);
      await al.yx(ab);
      applyProfile(al);
    }
    
    /// <summary>
    /// Finds ak in ab, ignoring letter case, starting at position ac, and returns the text after it
    /// up to the first terminator character from al, or to the end. For "a=1;b=2", key "a=" and
    /// terminators ";\r" the result is "1"; a missing key gives "".
    /// </summary>
    private static string extractParameter(String ab, int ac, String ak, String al)
    {
      int am = ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(ak.ToLower(System.Globalization.CultureInfo.InvariantCulture), ac, StringComparison.Ordinal);
      if (am == -1)
      {
        return "";
      }
      int an = am + ak.Length;
      int ap = ab.Length;
      for (int ay = 0; ay < al.Length; ay++)
      {
        int ba = ab.IndexOf(al[ay], an);
        if (ba != -1 && ap > ba)
        {
          ap = ba;
        }
      }
      return JqY.UO(ab, an, ap);
    }
    
    /// <summary>
    /// Answers a restart probe with status 200 and a Content-Length equal to the bytes already held
    /// for the ETag, with no body. Accept-Encoding is first removed from the request headers, and a
    /// failure there is ignored.
    /// </summary>
    private void sendRestartResponse(long ab)
    {
      eS ac = httpContext; if (ac == null) throw new Jqo(721, "There is no HTTP environment in which to send a response.");
      eh ak;
      try { ac.ce().cb().Remove("Accept-Encoding"); } catch {};
      ak = ac.cl(); if (ak == null) throw new Jqo(721, "There is no HTTP session in which to send a response.");
      try
      {
        ak.cI(200);
        ak.K("Content-Length", (ab.ToString() ?? ""));
        try
        {
          if (useResponseEnd) ak.cy();
          else    ac.cN().h();
        }
        catch (Exception ap)
        {
          logError("Error in closing response: " + ap.Message);
        }
      }
      catch (Exception @as)
      {
        throw new Jqo(771, Jqo.B(@as));
      }
    }
    
    /// <summary>
    /// Restores settings and per-message state to their defaults and recreates the MIME parser and
    /// the HTTP client.
    /// </summary>
    public virtual async Task Ix()
    {
      requireSign = false;
      requireEncrypt = false;
      requirePSS = false;
      requireOAEP = false;
      useStatusCodeOnly = false;
      decodeQuotedPrintable = true;
      decodeTempDirectory = "";
      encryptionAlgorithm = "";
      encryptionPaddingScheme = "";
      incomingDirectory = "";
      logNotes = "";
      mdnMessageId = null;
      requireAS2To = "";
      restartDirectory = "";
      gur = null;
      gus = null;
      gut = false;
      asyncMdnClientAuth = false;
      user = "";
      password = "";
      authScheme = 0;
      gux = true;
      guy = false;
      e = false;
      guz = "";
      logOptions = gva;
      gvg = 0;
      G = 0;
      X = 0;
      gvh = 0;
      receivedFileHash = null;
      isMultipartRelated = false;
      gvj = "1.2";
      gvk = "";
      gvl = "";
      gvm = "";
      gvn = "";
      gvo = "";
      gvp = "";
      Z = "";
      EW = "";
      EE = "";
      EO = "";
      EP = "";
      Ej = "";
      gvq.E();
      gvq.j("");
      gvq.P("");
      gvr = null;
      mdnHeaderNames = new Joi();
      mdnHeaderValues = new Joi();
      mdnWarning = "";
      mdnReportingUA = "";
      errorProcessingFlags = 0;
      errorReportingFlags = 0;
      processingStatus = (32768);
      acceptAnySignerCert = false;
      certificate = null;
      certificate1 = null;
      certificate2 = null;
      secondaryCert = null;
      signerCert = null;
      signerCert1 = null;
      sslCert = null;
      sslAcceptServerCert = null;
      sslAcceptServerCert1 = null;
      acceptAnyServerCert = false;
      signWithSecondary = false;
      processMimeHeaders = true;
      hashLogNames = false;
      detectDuplicates = false;
      warnOnMdnFailure = false;
      encryptionType = "";
      signatureType = "";
      fileName = "";
      payloadFileName = "";
      ediData = new Jex();
      dataDir = null;
      contentType = "";
      responseSubject = "Message Disposition Notification";
      smtpServer = "";
      smtpFrom = "";
      debugInfo = "";
      inSituMyId = "";
      inSituRequestDir = "";
      inSituLogDir = "";
      inSituStatusDir = "";
      inSituArchiveDir = "";
      inSituPayloadDir = "";
      l = new Joi();
      gwp = (JY.bil);
      acknowledged = false;
      useCryptoAPI = false;
      OW = "AS2-From";
      OE = "AS2-To";
      OO = "AS2-Version";
      Oy = "EDIINT-Features";
      gws = true;
      gwt = true;
      proxySettings = new hP();
      httpClient = null;
      mimeParser = null;
      secureParser = null;
      normalizeMic = false;
      useResponseEnd = false;
      mimeParser = new JPr(biz);
      httpClient = createHttpClient(this, biz);
      signerCACerts.Clear();
    }

    /// <summary>
    /// Sends the plain 200 OK acknowledgement. It returns at once when a synchronous receipt was
    /// requested, because the receipt itself becomes the response. The body is the six bytes "200
    /// OK" unless useStatusCodeOnly asks for an empty body. acknowledged is set even when sending
    /// fails, so IU does not try again.
    /// </summary>
    public async Task oj()
    {
      if (gvp != null && gvp.Length > 0 && Z.Equals(""))
      {
        return;
      }
      eS ab = httpContext; if (ab == null) throw new Jqo(721, "There is no HTTP environment in which to send a response.");
      eh ac = ab.cl(); if (ac == null) throw new Jqo(721, "There is no HTTP session in which to send a response.");
      if (xx(H))
      {
        if (JqY.bL(gvp))
        {
          gvq.M(".log", "200 OK returned to client (no receipt requested).\r\n");
        }
        else if (!Z.Equals(""))
        {
          gvq.M(".log", "200 OK returned to client.\r\nAsynchronous receipt to " + Z + " requested.");
        }
      }
      try
      {
        try
        {
          // Send 200 OK response
          ac.cI(200);
          // Content-Type header left unspecified because the MIME stream's headers have not been sent yet.
          if (!useStatusCodeOnly)
          {
            ac.K("Content-Length", "6");
            ac.ce("200 OK");
          }
          else
          {
            ac.K("Content-Length", "0");
          }
          ac.cK();
          try
          {
            if (useResponseEnd) ac.cy();
            else ab.cN().h();
          }
          catch (Exception ak)
          {
            logError("Error in closing response: " + ak.Message);
          }
        }
        catch (Exception al)
        {
          throw new Jqo(771, Jqo.B(al));
        }
      }
      finally
      {
        acknowledged = true;
      }
    }
    
    /// <summary>
    /// Pushes the non-null signer slots to the secure parser, which must already exist.
    /// </summary>
    private void updateSignerCerts()
    {
      Joi ab = new Joi();
      if (signerCert != null) ab.Add(signerCert);
      if (signerCert1 != null) ab.Add(signerCert1);
      secureParser.z(ab);
    }
    
    /// <summary>
    /// Decrypts, decompresses and verifies a secured message through a new secure parser given the
    /// certificates, MIC code, decode folder, logging target and verification settings. Errors
    /// become status bits and are thrown or suppressed through errorProcessingFlags. The detected
    /// encryption, compression and signature details are then recorded and the signer certificate
    /// checked; certificate-exchange content goes on to processCertExchange.
    /// </summary>
    private async Task processSecuredMessage(JaJ ab)
    {
      secureParser = new Jhr(this, biz, ab, true, requireEncrypt, requireSign);
      secureParser.O(O());
      String ac;
      ac = getMicAlgorithm();
      bool ak;
      ak = !ac.Equals("");
      secureParser.k(true);
      // A MIC is calculated only when getMicAlgorithm returns a name, with its code taken from
      // micAlgorithmCode.
      secureParser.X(ak ? micAlgorithmCode(ac) : 0);
      secureParser.B(certificate);
      secureParser.a(rolloverCert);
      updateSignerCerts();
      secureParser.w(decodeQuotedPrintable);
      secureParser.u(decodeTempDirectory.Length > 0 ? decodeTempDirectory : incomingDirectory);
      secureParser.RR(normalizeMic);
      secureParser.RB(filenameSource);
      // The logger receives payload data only when payload logging is on.
      secureParser.P(xx(gvd) ? (JSC)gvq : null);
      secureParser.R(acceptAnyHashAlgorithm);
      secureParser.Y(requiredSignatureAlgorithms);
      secureParser.Rm(processChunkedEncoding);
      Jqo al2 = null;
      Jqo ap = null;
      try
      {
        await secureParser.Y(Yn(), gur);
        if (gws) secureParser.gd();
        // Certificate exchange is detected from the unwrapped content headers, and only other
        // payloads fill ediData.
        isCertExchange = secureParser.n().IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0;
        if (!isCertExchange)
        {
          payloadFileName = fileName = secureParser.S();
          ediData.M(secureParser.q());
          ediData.w(secureParser.C());
          ediData.R(secureParser.o());
          ediData.k(payloadFileName);
          ediData.D(fileName);
          // AlternateCharsetNames is a ';'-separated list of "charset:replacement" entries,
          // lowercased before matching. With "iso-8859-1:windows-1252" and payload charset
          // iso-8859-1, the payload charset becomes windows-1252.
          if (!JqY.bL(alternateCharsetNames) && !JqY.bL(ediData.Kp()))
          {
            String ay = alternateCharsetNames.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            String @as = ediData.Kp().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if ((ay.Contains(@as)))
            {
              String[] ba = JqY.F(ay, ";", true); for (int bb = 0; bb < ba.Length; bb++)
              {
                if (ba[bb].StartsWith(@as + ":", StringComparison.Ordinal))
                {
                  ediData.V(JqY.KW(ba[bb], @as.Length + 1));
                  break;
                }
              }
            }
          }
        }
      }
      catch (Jqo bg)
      {
        ap = bg;
      }
      // On failure, the rest of a logged request stream is read and discarded in 256 KB blocks,
      // the parser is closed and any partly written decoded file is deleted.
      if (ap != null)
      {
        if (gur is Jtx)
        {
          try
          {
            byte[] bi = new byte[262144];
            while (await gur.WG(bi) > 0)
            {
            }
          }
          catch (Exception )
          {
          }
        }
        try
        {
          secureParser.gd();
        }
        catch (Exception )
        {
        }
        if ((decodeTempDirectory.Length > 0 || incomingDirectory.Length > 0) && secureParser.S().Length > 0)
        {
          new Jox(secureParser.S()).M();
        }
        String bm;
        bm = ap.S();
        int bn;
        bn = ap.n();
        // Errors map to status bits: decryption 1, decompression 2, authentication 8, integrity 4,
        // file write 2048, and 128 for anything else. Filename errors from f pass through
        // unchanged. Code 447 (missing data) and the authentication, integrity and write cases can
        // be suppressed; other decryption errors and all decompression errors always raise.
        if (ap is JSi)
        {
          if (bn == 447)
          {
            processingStatus = processingStatus | 1;
            if ((errorProcessingFlags & 1) == 0)
            {
              al2 = new Jqo(ap, 712, "Unable to decrypt data: Missing data (check content-length).");
            }
          }
          else
          {
            processingStatus = processingStatus | 1;
            al2 = new Jqo(ap, 712, bm);
          }
        }
        else if (ap is JSN)
        {
          processingStatus = processingStatus | 2;
          al2 = new Jqo(ap, 712, bm);
        }
        else if (ap is JSK)
        {
          if (bn == 10201)
          {
            processingStatus = processingStatus | 8;
            if ((errorProcessingFlags & 8) == 0)
            {
              al2 = new Jqo(ap, 731, "Unable to authenticate signature: " + bm);
            }
          }
          else if (bn == 447)
          {
            processingStatus = processingStatus | 4;
            if ((errorProcessingFlags & 4) == 0)
            {
              al2 = new Jqo(ap, 732, "Unable to verify content integrity: Missing data (check content-length).");
            }
          }
          else if (bn == 304)
          {
            processingStatus = processingStatus | 2048;
            if ((errorProcessingFlags & 2048) == 0)
            {
              al2 = new Jqo(ap, 304, "Unable to write incoming file: " + bm);
            }
          }
          else
          {
            processingStatus = processingStatus | 4;
            if ((errorProcessingFlags & 4) == 0)
            {
              al2 = new Jqo(ap, 732, "Unable to verify content integrity: " + bm);
            }
          }
        }
        else if (ap is JhC)
        {
          al2 = ap;
        }
        else
        {
          processingStatus = processingStatus | 128;
          al2 = new Jqo(ap);
        }
      }
      // These details are recorded even after a failure, so the log, receipt and InSitu files
      // describe what was found.
      String bo;
      bo = secureParser.i();
      if (bo.Length > 0)
      {
        encryptionAlgorithm = secureParser.a();
        encryptionPaddingScheme = secureParser.u();
        encryptionType = "application/pkcs7-mime";
      }
      String bp;
      bp = secureParser.R();
      if (bp.Length > 0)
      {
        gvh = 1;
      }
      String bq;
      bq = secureParser.F();
      if (bq.Length > 0)
      {
        EP = secureParser.gk();
        Ej = secureParser.gg();
        int br;
        br = bq.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal);
        // The protocol parameter of the multipart/signed header becomes signatureType. With no
        // signer certificate configured, the parser's certificate is adopted when
        // AcceptAnySignerCert is on or isTrustedSigner matches it. Otherwise bit 128 is set and
        // 731 raised, unless an earlier error is already pending.
        if (br > 0)
        {
          signatureType = extractParameter(bq, br, "protocol=\"", "\"");
          if (signerCert == null && signerCert1 == null && acceptAnySignerCert)
          {
            signerCert = secureParser.L();
          }
          else if (signerCert == null && signerCert1 == null && !acceptAnySignerCert)
          {
            if (isTrustedSigner(secureParser.L()))
            {
              signerCert = secureParser.L();
            }
            else
            {
              processingStatus = processingStatus | 128;
              if (al2 == null)
              {
                String bs;
                bs = "Unable to authenticate signature: a signature was found in the request and SignerCert was not specified.";
                al2 = new Jqo(731, bs);
              }
            }
          }
        }
      }
      // A pending error is thrown only after the details above are saved.
      if (al2 != null)
      {
        throw al2;
      }
      // A successful parse records the MIC bytes and marks multipart/related content for MIME
      // splitting. It also notes when the content looks like an AsyncMDN posted to this receiver.
      receivedFileHash = secureParser.k();
      Joi headers;
      headers = new Joi();
      Ya.S(headers, secureParser.n());
      String bt;
      bt = AsyncSmimeEngine.B(headers, "Content-Type");
      if (bt.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/related", StringComparison.Ordinal) != -1) isMultipartRelated = true;
      if (bt.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("disposition-notification", StringComparison.Ordinal) != -1)
      {
        logNotes += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
      }
      if (isCertExchange)
      {
        await processCertExchange(secureParser.q(), secureParser.n());
      }
    }
    
    /// <summary>
    /// Checks the signer against the CA certificates added through SignerCACert. Each entry is
    /// loaded as No(7, entry, "", "*") and compared through Na.gp on the two YU() values, and
    /// entries that fail to load or compare are skipped. An empty list or a null signer gives
    /// false.
    /// </summary>
    private bool isTrustedSigner(No ab)
    {
      if (signerCACerts == null || ab == null)
      {
        return false;
      }
      for (int al = 0; al < signerCACerts.Count; al++)
      {
        String am = (String)signerCACerts[al];
        No an;
        an = new No(7, am, "", "*");
        try
        {
          if (Na.gp(ab.YU(), an.YU()))
          {
            return true;
          }
        }
        catch (Exception )
        {
        }
      }
      return false;
    }
    
    /// <summary>
    /// Maps a MIC name to the secure parser's code: sha1 1, md5 2, sha-224 3, sha-256 4, sha-384 5,
    /// sha-512 6, anything else 0. These codes differ from the MDNMICAlgorithm codes in
    /// getMicAlgorithm.
    /// </summary>
    private int micAlgorithmCode(string ab)
    {
      if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1"))
      {
        return 1;
      }
      else if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5"))
      {
        return 2;
      }
      else if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256"))
      {
        return 4;
      }
      else if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384"))
      {
        return 5;
      }
      else if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512"))
      {
        return 6;
      }
      else if (ab.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224"))
      {
        return 3;
      }
      
      return 0;
    }
    
    /// <summary>
    /// Handles a restart query: reads the headers and opens the log. When an ETag is present, it
    /// reports how many bytes of the restart file named after the sanitized ETag exist, or 0 if
    /// there is no such file.
    /// </summary>
    public async Task oQ()
    {
      await oE();
      startLog();
      String ab = getETag();
      if (ab.Length > 0)
      {
        Jox ak = new Jox(System.IO.Path.Combine(restartDirectory, sanitizeFileName(ab, false)));
        long ac = 0;
        if (ak.j())
        {
          ac = ak.S();
        }
        sendRestartResponse(ac);
      }
    }
    
    /// <summary>
    /// Returns the Etag header, passed through AsyncAs2SenderEngine.px, with one leading '&lt;' and
    /// one trailing '&gt;' removed.
    /// </summary>
    private string getETag()
    {
      String af = AsyncAs2SenderEngine.px(getHeader("Etag"));
      if (af.StartsWith("<", StringComparison.Ordinal)) af = JqY.KW(af, 1);
      if (af.EndsWith(">", StringComparison.Ordinal)) af = JqY.UO(af, 0, af.Length - 1);
      return af;
    }
    
    /// <summary>
    /// Writes attachment number ab from the MIME parser into the stream ac.
    /// </summary>
    public async Task k(int ab, JaJ ac)
    {
      Jew ak = (Jew)oo()[ab];
      await ak.X(ac);
    }
    
    /// <summary>
    /// Parses the incoming message in stages. It clears per-message results, opens RequestFile when
    /// set, reads headers and starts logging. Then it handles a restart upload or a duplicate
    /// check, validates the requested receipt options, routes the content, and splits MIME
    /// attachments. The finally block writes the InSitu report, closes file streams and finishes
    /// the log before an error is rethrown. Attachments and the duplicate marker are written last.
    /// </summary>
    public async Task oI()
    {
      // find the Content-Type header and branch accordingly
      signWithSecondary = false;
      encryptionType = "";
      signatureType = "";
      gvh = 0;
      mdnMessageId = null;
      requestType = 0;
      
      // EP, the SenderSignatureAlgorithm value, is cleared only when CryptoAPI is not in use.
      if (!useCryptoAPI)
      {
        EP = "";
      }
      
      Ej = "";
      
      bool fromFile = false;
      // A request file takes the place of the HTTP body, and fromFile makes sure that stream is
      // closed in this method.
      if (!JqY.bL(guz))
      {
        // Open request file in a byte stream
        try
        {
          gur = new Jaw(guz);
          fromFile = true;
        }
        catch (IOException ab)
        {
          throw new Jqo(751, Jqo.B(ab));
        }
      }
      await oE();
      // 0 marks that this message is now being processed, so later bits describe it; reading
      // headers in oE may have set 32768 just before.
      processingStatus = 0;
      
      startLog();
      bool logRequest = true;
      String headers = Yn();
      
      // Look for the etag which tells us that this request was a restart
      // of a previous incomplete download
      if (JqY.bL(guz) && (restartDirectory.Length > 0) && hasHeader("etag"))
      {
        // Restart uploads need three things: the request does not come from a file,
        // restartDirectory is set, and an ETag is present. They are first copied into a restart
        // file named after the sanitized ETag, and that file then becomes the request.
        String etag = getETag();
        String range = getHeader("Content-Range");
        long start = 0;
        long end = 0;
        long total = 0;
        // eg... "bytes 0-65532/95356"
        if (range.Length > 0)
        {
          // For "bytes 0-65532/95356", the start runs from after "bytes" to the last '-', the end
          // from there to '/', and the total after '/': start 0, end 65532, total 95356.
          int ac = range.IndexOf("bytes", StringComparison.Ordinal) + "bytes".Length;
          int ak = range.LastIndexOf("-", StringComparison.Ordinal);
          int al = range.IndexOf("/", StringComparison.Ordinal);

          start = JqY.Ud((JqY.UO(range, ac, ak).Trim()));
          end = JqY.Ud((JqY.UO(range, ak + 1, al).Trim()));
          total = JqY.Ud((JqY.KW(range, al + 1).Trim()));
        }

        Jox restartFile = new Jox(System.IO.Path.Combine(restartDirectory, sanitizeFileName(etag, false)));
        Jag restartStream = null;
        try
        {
          try
          {
            // make sure the incoming directory exists
            Jox dir = new Jox(restartDirectory);
            if (!dir.j())
            {
              dir.fd();
            }

            // Request logging starts before the copy so the logged copy includes the uploaded
            // data, and logRequest stops it from starting twice below.
            if (xx(gvc))
            {
              startRequestLog(fromFile);
            }

            logRequest = false;

            try
            {
              restartStream = new Jag(restartFile, "rw");
              // P(start) is applied only for a range starting after byte 0, so a fresh upload
              // writes from the beginning of the file.
              if ((range.Length > 0) && (start > 0))
              {
                // pad the file
                restartStream.P(start);
              }
            }
            catch (IOException am)
            {
              throw new Jqo(775, "Unable to open restart log file " + restartFile.C() + ": " + Jqo.B(am));
            }
            
            byte[] buffer = new byte[65536];
            int count;
            while ((count = await gur.k(buffer, 0, buffer.Length)) > 0)
            {
              await restartStream.j(buffer, 0, count);
            }
          }
          catch (IOException an)
          {
            throw new Jqo(701, "Unable to write log file " + restartFile.C() + ": " + Jqo.B(an));
          }
        }
        finally
        {
          // File and logged streams are closed here, and a close failure raises 304.
          if (fromFile || (gur is Jtx)) try { gur.QN(); } catch (Exception ) { throw new Jqo(304, "Logging file failed to close."); }
          
          if (restartStream != null)
          {
            try
            {
              restartStream.k();
            }
            catch (Exception )
            {
            }
          }
        }
        
        // Reset request's file
        guz = restartFile.fX();
        
        try
        {
          // fromFile is now true, so the finally block below closes this stream.
          gur = new Jaw(guz);
          fromFile = true;
        }
        catch (IOException ap)
        {
          throw new Jqo(751, Jqo.B(ap));
        }
      }
      else if (detectDuplicates)
      {
        // An existing marker for this Message-Id means a duplicate. The MDN warning becomes
        // "duplicate-document" and parsing stops with status 0, so the receipt says processed with
        // that warning; checkDuplicate has also loaded the stored MIC.
        int duplicate = await checkDuplicate(false);
        if (duplicate == 1)
        {
          xJ("duplicate-document");
          if (xx(H)) gvq.M(".log", "Duplicate document detected.\r\n");
          return;
        }
      }
      
      Jqo error = null;
      try
      {
        try
        {
          // With InSitu configured, the directories go to gxf and IJ looks for an expectation for
          // this sender and receiver. If one is found, the request is captured and a signer
          // certificate named in it is loaded from the request directory.
          if (gxf != null)
          {
            gxf.M(inSituRequestDir);
            gxf.w(inSituPayloadDir);
            gxf.g(inSituStatusDir);
            gxf.t(inSituArchiveDir);
            gxf.L(inSituLogDir);
            gxf.P(inSituMyId);
            gxe = IJ();
            if (gxe != null)
            {
              startInSituCapture(fromFile);
              if (gxe.j != null && gxe.j != "")
              {
                signerCert = new No(System.IO.Path.Combine(inSituRequestDir, gxe.j));
              }
            }
          }
          // Receipt options are checked before the body is read. A requested signature protocol
          // without pkcs7-signature sets bit 16, and a MIC list with no supported name sets bit
          // 32; each throws unless suppressed. "optional, sha-256" passes; "optional, sha3-256"
          // sets bit 32.
          if (!JqY.bL(EE) && EE.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", StringComparison.Ordinal) == -1)
          {
            processingStatus = processingStatus | 16;
            if ((errorProcessingFlags & 16) == 0)
            {
              throw new Jqo(733, "Unsupported signature protocol " + EE + " requested.");
            }
          }
          if (!JqY.bL(EO))
          {
            String micalg = EO.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (micalg.IndexOf("sha1", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha-1", StringComparison.Ordinal) == -1 && micalg.IndexOf("md5", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha-256", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha256", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha-384", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha384", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha-512", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha512", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha-224", StringComparison.Ordinal) == -1 && micalg.IndexOf("sha224", StringComparison.Ordinal) == -1)
            {
              processingStatus = processingStatus | 32;
              if ((errorProcessingFlags & 32) == 0)
              {
                throw new Jqo(734, "Unsupported MIC algorithm(s) requested.");
              }
            }
          }
          
          String type = contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture);

          // When the restart branch already started request logging, logRequest is false and this
          // is skipped.
          if (logRequest && xx(gvc)) startRequestLog(fromFile);
 
          // multipart/encrypted is rejected. Signed or pkcs7-mime content, or any required
          // protection, goes through the secure parser, which then supplies the unwrapped headers.
          if (type.StartsWith("multipart/encrypted", StringComparison.Ordinal))
          {
            throw new Jqo(711, "The AS2 message was encrypted with an unknown protocol.");
          }

          if (type.StartsWith("multipart/signed", StringComparison.Ordinal) || type.StartsWith("application/pkcs7-mime", StringComparison.Ordinal) || requireEncrypt || requireSign)
          {
            await processSecuredMessage(ediData.F());
            headers = secureParser.n();
          }
          else
          {
            if (type.IndexOf("multipart/related", StringComparison.Ordinal) != -1) isMultipartRelated = true;

            // Unsecured certificate exchange is handled only inside multipart/related content;
            // other unsecured bodies are decoded as plain payloads.
            isCertExchange = type.IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0;
            if (isMultipartRelated && isCertExchange)
            {
              byte[] data = await readCertExchangeData(gur);
              await processCertExchange(data, Yn());
            }
            else
            {
              if (type.IndexOf("disposition-notification", StringComparison.Ordinal) != -1)
              {
                logNotes = logNotes + "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
              }
              await processPlainMessage();
            }
          }
          // The raw body set through xT is dropped once it has been consumed.
          gwp = JY.bil;
          if (!isCertExchange)
          {
            await mimeParser.nA();
            // multipart/related content is split when MIME headers are processed and no output
            // stream was given. A payload file is copied to a ".mime" file and parsed from there;
            // otherwise the in-memory payload is parsed. The first part becomes the EDI payload
            // and is removed from the attachment list.
            if (processMimeHeaders && isMultipartRelated && ediData.F() == null)
            {
              mimeParser.np(headers);
              if ((payloadFileName.Length > 0))
              {
                // attachment is the entire message
                Jox source = new Jox(fileName);
                Jox mimeFile = new Jox(fileName + ".mime");
                Jq.h(source, mimeFile);
                fileName = mimeFile.fX();
                mimeParser.nA(JqY.UF(fileName));
                await mimeParser.H();
              }
              else
              {
                // write mime part to append to aggregate file
                mimeParser.nA(ediData.t());
                await mimeParser.Y();
              }
              Joi parts = mimeParser.nV();
              if (parts.Count > 0)
              {
                Jew first = (Jew)(parts[0]);
                parts.RemoveAt(0);
                ediData.w(first.B());
                // The first part goes to the output stream if one was given, else into
                // incomingDirectory under a unique name, else stays in memory with its charset.
                payloadFileName = System.IO.Path.Combine(incomingDirectory, first.KJ());
                ediData.B(payloadFileName);
                ediData.k(payloadFileName);
                if (ediData.F() != null)
                {
                  await first.FH(ediData.F());
                }
                else if (incomingDirectory.Length > 0)
                {
                  try
                  {
                    String tempFile = await first.R();
                    String name = first.KJ();
                    try
                    {
                      // Chooses a unique name in the incoming directory, falling back to
                      // "edi.data".
                      String target = V(incomingDirectory, name, "edi.data");
                      Jox source = new Jox(tempFile);
                      Jox dest = new Jox(target);
                      ediData.B(target);
                      if (!Jq.h(source, dest)) throw new System.IO.IOException("Cannot write " + target + ".");
                    }
                    catch (Exception )
                    {
                      // A failed copy sets bit 2048 and is then rethrown as 774.
                      processingStatus = processingStatus | 2048;
                      throw;
                    }
                  }
                  catch (Exception aq)
                  {
                    throw new Jqo(aq, 774, "Unable to write the incoming data to the directory specified in partner profile:" + Jqo.B(aq));
                  }
                }
                else
                {
                  ediData.M(((ue)first).E());
                  ediData.V(first.Kp());
                }
              }
            }
            else
            {
              // Without MIME splitting, a decoded file in a separate decode folder is copied into
              // incomingDirectory under a unique name, after any "-duplicate-N" suffix is removed.
              // fileName and payloadFileName are then set from the Content-Disposition filename
              // parameter.
              if ((decodeTempDirectory.Length > 0) && !decodeTempDirectory.Equals(incomingDirectory))
              {
                Jox source = new Jox(fileName);
                if (!JqY.bL(fileName))
                {
                  String name = stripDuplicateSuffix(source.C());
                  Jox dest = new Jox(V(incomingDirectory, name, "edi.data"));
                  ediData.B(dest.fX());
                  Jq.h(source, dest);
                }
              }
              
              fileName = getFileName(Jqq.H(JqY.QI(headers, "content-disposition")));
              payloadFileName = fileName;
            }
          }
        }
        catch (Jqo ar)
        {
          logError(Jqo.B(ar));
          error = ar;
        }
      }
      finally
      {
        // Runs whether or not parsing failed. A failure closing the file stream raises 304 only
        // when a parse error was recorded, and the recorded error is rethrown after the log is
        // finished.
        if (gxe != null)
        {
          writeInSituReport(error);
        }
        else
        {
          debugInfo = debugInfo + "[AS2Receiver] Finished with ParseRequest. ";
        }
        if (fromFile || (gur is Jtx)) try { gur.QN(); } catch (Exception ) { if (error != null) throw new Jqo(304, "Logging file failed to close."); }
        
        finishLog();
      }
      if (error != null)
      {
        throw error;
      }
      // Certificate exchange stops here. Otherwise the policy checks and attachment writing in
      // writeAttachments run only when InSitu-MyId is empty, and the duplicate marker is written
      // last.
      if (isCertExchange)
      {
        return;
      }
      // in situ
      if (inSituMyId.Equals(""))
      {
        await writeAttachments();
      }
      if (detectDuplicates)
      {
        await checkDuplicate(true);
      }
    }
    
    /// <summary>
    /// Looks up or records the duplicate marker for the current Message-Id. The folder is
    /// DetectDuplicatesFolder or, when empty, YU() trimmed, without a trailing slash; the file name
    /// comes from bs. Returns 1 when the marker exists, after loading its bytes into
    /// receivedFileHash so the receipt MIC matches the first delivery. Returns 0 when ab is true
    /// and a new marker is created, writing the hash if there is one. Returns 2 otherwise, deleting
    /// a marker that failed to read or write.
    /// </summary>
    private async Task<int> checkDuplicate(bool ab)
    {
      try
      {
        String folder = YU().Trim();
        if (!JqY.bL(detectDuplicatesFolder)) folder = detectDuplicatesFolder;
        if (folder.EndsWith("\\", StringComparison.Ordinal) || folder.EndsWith("/", StringComparison.Ordinal)) folder = JqY.UO(folder, 0, folder.Length - 1);
        JaP path = new JaP();
        path.mQ(folder + Jox.ff());
        if (bs(path, "MessageId"))
        {
          Jox marker = new Jox(path.V());
          if (marker.j())
          {
            JaJ input = null;
            try
            {
              input = new Jaw(marker);
              byte[] buffer = new byte[256];
              Jqz hash = new Jqz();
              int count;
              while ((count = await input.k(buffer, 0, buffer.Length)) > 0)
              {
                hash.k(buffer, 0, count);
              }
              receivedFileHash = hash.H();
              input.QN();
            }
            catch (Exception )
            {
              if (input != null) input.QN();
              marker.M();
              return 2;
            }
            return 1;
          }
          if (ab && marker.fe())
          {
            JaJ output = null;
            try
            {
              if (receivedFileHash != null && receivedFileHash.Length != 0)
              {
                output = new Jad(marker);
                output.Wr(receivedFileHash);
                await output.t();
                output.QN();
              }
            }
            catch (Exception )
            {
              if (output != null) output.QN();
              marker.M();
              return 2;
            }
            return 0;
          }
        }
      }
      catch (Exception )
      {
      }
      return 2;
    }
    
    /// <summary>
    /// Starts logging the raw request. The header text is padded to end with a blank line and
    /// written to .headers when headers go to a separate file. The body stream is wrapped by Jtx so
    /// everything read is copied to .req, prefixed by the headers unless they went to .headers.
    /// </summary>
    private void startRequestLog(bool ab)
    {
      String ac = Yn();
      while (!ac.EndsWith("\r\n\r\n", StringComparison.Ordinal)) ac += "\r\n";
      if (logHeadersToSeparateFile) gvq.M(".headers", ac);
      gur = new Jtx(gur, gvq, ".req", logHeadersToSeparateFile ? null : ac, ab);
    }
    
    /// <summary>
    /// Takes a Content-Disposition value and drops everything up to the first ';' when that ';' is
    /// not at position 0. It parses the remaining parameters with hd.B and returns the filename
    /// parameter; "attachment; filename=order.edi" is parsed from " filename=order.edi".
    /// </summary>
    private String getFileName(String ab)
    {
      int ac = ab.IndexOf(";", StringComparison.Ordinal);
      if (ac > 0)
      {
        ab = JqY.KW(ab, ac + 1);
      }
      Joi ak = hd.B(ab);
      return hd.n(ak, "filename");
    }
    
    /// <summary>
    /// Decodes an unsecured body: JhS writes the decoded data to the decode or incoming folder, or
    /// ediData's stream. JdB computes the MIC while the request is copied through it, using the
    /// receipt MIC algorithm or sha1. Failures with code 304 set bit 2048; others set 128 only when
    /// no bit is set yet, and all are rethrown as Jqo.
    /// </summary>
    private async Task processPlainMessage()
    {
      try
      {
        JaJ payloadLog = null;
        if (xx(gvd)) payloadLog = new JSJ(null, gvq, ".dat");
        JhS decoder = new JhS(decodeTempDirectory.Length > 0 ? decodeTempDirectory : incomingDirectory, Yn(), false, payloadLog, ediData.F(), this);
        JdB digest = null;
        String algorithm = getMicAlgorithm();
        if (JqY.bL(algorithm)) algorithm = "sha1";
        try
        {
          digest = new JdB(algorithm, decoder);
          byte[] buffer = new byte[4096];
          int count;
          while ((count = await gur.WG(buffer)) > 0)
          {
            await digest.Al(buffer, 0, count);
          }
          digest.QN();
        }
        catch (Exception ab)
        {
          throw new Jqo(ab, 751, "Cannot calculate MIC: " + Jqo.B(ab));
        }
        
        receivedFileHash = JqY.Qy(digest.S(), false);
        
        fileName = decoder.S();
        payloadFileName = fileName;
        
        ediData.M(decoder.j());
        ediData.w(decoder.D());
        ediData.R(decoder.t());
        ediData.k(payloadFileName);
        ediData.D(fileName);
      }
      catch (Exception ac)
      {
        if (ac is Jqo && ((Jqo)ac).n() == 304)
        {
          processingStatus = processingStatus | 2048;
        }
        else if (processingStatus == 0)
        {
          processingStatus = processingStatus | 128;
        }
        throw new Jqo(ac, Jqo.B(ac));
      }
    }
    
    /// <summary>
    /// Decodes a certificate-exchange body in memory, with no folder and no output stream. It
    /// computes a SHA1 MIC while reading and returns the decoded bytes.
    /// </summary>
    private async Task<byte[]> readCertExchangeData(JaJ ab)
    {
      JaJ payloadLog = null;
      if (xx(gvd)) payloadLog = new JSJ(null, gvq, ".dat");
      JhS decoder = new JhS("", Yn(), false, payloadLog, null, this);
      JdB digest = null;
      try
      {
        digest = new JdB("SHA1", decoder);
        byte[] buffer = new byte[4096];
        int count;
        while ((count = await ab.WG(buffer)) > 0)
        {
          await digest.Al(buffer, 0, count);
        }
        digest.QN();
      }
      catch (Exception ac)
      {
        throw new Jqo(ac, 751, "Cannot calculate MIC: " + Jqo.B(ac));
      }
      
      receivedFileHash = JqY.Qy(digest.S(), false);
      
      return decoder.j();
    }
    
    /// <summary>
    /// Processes a certificate exchange. The MIME parser splits the data, and the first XML part
    /// gives certExchange the request kind. Each certs-only pkcs7-mime part is stored through
    /// certExchange.S with a file in cemCertDir named from the request id and the part name. Kind 1
    /// then fires CEMRequest and kind 2 fires CEMResponse, each with the request id and the sender.
    /// </summary>
    private async Task processCertExchange(byte[] ab, String ac)
    {
      await mimeParser.nA();
      mimeParser.np(ac);
      mimeParser.nA(ab);
      await mimeParser.Y();
      Joi parts = mimeParser.nV();
      int requestKind = 0;
      for (int ak = 0; ak < parts.Count; ak++)
      {
        Jew part = (Jew)(parts[ak]);
        if (part.B().IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0)
        {
          requestKind = certExchange.q(JqY.Uj(((ue)part).E()));
          break;
        }
      }
      for (int al = 0; al < parts.Count; al++)
      {
        Jew part = (Jew)(parts[al]);
        String partType = part.B();
        if (partType.IndexOf("application/pkcs7-mime", StringComparison.Ordinal) >= 0 &&
        part.X().IndexOf("certs-only", StringComparison.Ordinal) >= 0)
        {
          String certFile = "";
          // When the file exists and overwriting is off, or it cannot be created, FireError 306
          // reports it and the certificate is stored without a file. An existing file is reused
          // when overwriting is on.
          if (cemCertDir.Length > 0)
          {
            // With ac true the sanitizer stops at the first '.', so "REQ1_cert.p7c" becomes
            // "REQ1_cert" before ".cer" is added.
            String name = sanitizeFileName(certExchange.Y() + "_" + ((ue)part).t(), true) + ".cer";
            certFile = System.IO.Path.Combine(cemCertDir, name);
            try
            {
              Jox file = new Jox(certFile);
              try
              {
                certFile = file.fX();
              }
              catch (Exception )
              {
              }
              if (file.j())
              {
                if (!overwriteCemCerts)
                {
                  FireError(306, "Failed to create local certificate file \"" + certFile + "\": It already exists.");
                  certFile = "";
                }
              }
              else if (!file.fe())
              {
                FireError(306, "Failed to create local certificate file \"" + certFile + "\".");
                certFile = "";
              }
            }
            catch (IOException am)
            {
              FireError(306, "Failed to create local certificate file \"" + certFile + "\": " + Jqo.B(am));
              certFile = "";
            }
          }
          try
          {
            await certExchange.S(((ue)part).t(), ((ue)part).E(), certFile);
          }
          catch (Jqo )
          {
            // A failed certificate store removes the file created for it before the error
            // propagates.
            if (certFile.Length > 0)
            {
              try
              {
                new Jox(certFile).M();
              }
              catch (Exception )
              {
              }
            }
            throw;
          }
        }
      }
      if (requestKind == 1)
      {
        requestType = 1;
        M(certExchange.Y(), gvk);
      }
      else if (requestKind == 2)
      {
        requestType = 2;
        a(certExchange.Y(), gvk);
      }
    }
    
    /// <summary>
    /// Removes the first "-duplicate-" marker and the digits after it, so "order-duplicate-3.edi"
    /// becomes "order.edi".
    /// </summary>
    private string stripDuplicateSuffix(string ab)
    {
      int ac = ab.IndexOf("-duplicate-", StringComparison.Ordinal);
      if (ac >= 0)
      {
        int al = ac + ("-duplicate-").Length;
        int am = 0;
        while (al + am < ab.Length && Char.IsDigit(ab[al + am]))
          am++;
        return ab.Substring(0, ac) + ab.Substring(al + am);
      }
      return ab;
    }
    /// <summary>
    /// Builds a unique path in folder ab for name ac, using ak when the name is empty or only dots;
    /// folder parts of the name are dropped. The name splits at its first '.', so "order.x12.edi"
    /// gives base "order" and suffix ".x12.edi". If "order.edi" exists the result is
    /// "order-duplicate-1.edi", then -2 and so on. If uniqueFileName fails, the plain path is
    /// returned.
    /// </summary>
    public static string V(String ab, String ac, String ak)
    {
      String al;
      String am;
      al = "";
      am = "";
      if (JqY.bL(ac))
      {
        ac = ak;
      }
      ac = System.IO.Path.GetFileName(ac);
      if (JqY.bL(ac) || ac.Trim('.').Length == 0)
      {
        ac = ak;
      }
      int an = ac.IndexOf(".", StringComparison.Ordinal);
      if (an > -1)
      {
        al = System.IO.Path.Combine(ab, ac.Substring(0, an));
        am = JqY.KW(ac, an);
      }
      else
      {
        al = System.IO.Path.Combine(ab, ac);
        am = "";
      }
      String ap = al + am;
      try
      {
        ap = uniqueFileName(al, am);
      }
      catch (Exception )
      {}
      return ap;
    }
    

    /// <summary>
    /// Tries the plain name, then "-duplicate-1", "-duplicate-2" and so on between base and suffix,
    /// until Jox.j() is false for the candidate.
    /// </summary>
    private static string uniqueFileName(String ab, String ac)
    {
      String ak = ab + ac;
      Jox al;
      al = new Jox(ak);
      for (int am = 1; al.j() && (am <= int.MaxValue); am++)
      {
        ak = ab + "-duplicate-" + am + ac;
        al = new Jox(ak);
      }
      return ak;
    }
    
    /// <summary>
    /// Applies the receiving policy, then writes attachments. AS2-To must equal RequireAS2To when
    /// that is set. A missing signature, encryption, PSS scheme or OAEP padding sets bit 64 and
    /// throws 773, which the receipt reports as insufficient message security. Each MIME part's
    /// temporary file is then copied under a unique name and the part renamed; if any copy fails,
    /// 774 is thrown.
    /// </summary>
    private async Task writeAttachments()
    {
      if (!requireAS2To.Equals("") && !gvl.Equals(requireAS2To))
      {
        throw new Jqo(773, "Post to unkown trading partner " + gvl + ". Post was from " + gvk + ".");
      }
      if (requireSign && oY().Equals(""))
      {
        processingStatus = processingStatus | 64;
        throw new Jqo(773, "A signature was expected and not provided.");
      }
      if (requireEncrypt && M().Equals(""))
      {
        processingStatus = processingStatus | 64;
        throw new Jqo(773, "Encryption was expected, and an unencrypted message was received.");
      }
      if (requirePSS && !"RSASSA-PSS".Equals(Ej))
      {
        processingStatus = processingStatus | 64;
        throw new Jqo(773, "RSASSA-PSS signature scheme was expected, and an " + (JqY.bL(Ej) ? "unsigned" : Ej + " scheme") + " message was received.");
      }
      if (requireOAEP && !"RSAES-OAEP".Equals(encryptionPaddingScheme))
      {
        processingStatus = processingStatus | 64;
        throw new Jqo(773, "RSAES-OAEP encryption padding scheme was expected, and an " + (JqY.bL(encryptionPaddingScheme) ? "unencrypted" : encryptionPaddingScheme + " scheme") + " message was received.");
      }
      // Without an incoming folder, no attachment is written and no file is deleted.
      if (incomingDirectory.Equals(""))
      {
        return;
      }
      int written = 0;
      try
      {
        Joi ab = mimeParser.nV();
        for (int am = 0; am < ab.Count; am++)
        {
          // write parts to separate files
          ue an = (ue)(ab[am]);
          String @as = await an.R();
          String ay = an.KJ();
          try
          {
            String ba = V(incomingDirectory, ay, "_attachment.dat");
            Jox bb = new Jox(@as);
            Jox bg = new Jox(ba);
            an.KO(bg.C());
            Jq.h(bb, bg);
            written++;
          }
          catch (Exception )
          {
          }
        }
      }
      catch (Exception bl)
      {
        throw new Jqo(bl, 774, "Unable to write the incoming data to the directory specified in partner profile:" + Jqo.B(bl));
      }
      if (written != mimeParser.nV().Count)
      {
        throw new Jqo(774, "Unable to write incoming data.");
      }
      
      // A leftover fileName that differs from payloadFileName, such as the ".mime" copy, is
      // deleted.
      if (!string.Equals(fileName, payloadFileName)) new Jox(fileName).M();
    }
    
    /// <summary>
    /// Applies a profile. The "self" profile supplies the certificate, through B and so with the
    /// private-key rule, and RequireAS2To. A partner profile supplies the signer and accepted
    /// server certificates, with nO as fallback, unless InSitu is configured, where any server
    /// certificate is accepted. It also sets the log folder, required encryption and signing, and
    /// the incoming folder.
    /// </summary>
    private void applyProfile(JPa ab)
    {
      if (ab.M().Equals("self"))
      {
        if (ab.nO() != null)
        {
          // disposition-notification-options
          B(ab.nO());
        }
        if (ab.nf() != null)
        {
          // disposition-notification-to
          requireAS2To = ab.nf();
        }
      }
      else
      {
        // from trading-partner
        if (!JqY.bL(inSituRequestDir))
        {
          acceptAnyServerCert = true;
        }
        else
        {
          if (ab.nM() != null)
          {
            xy(ab.nM());
          }
          else if (ab.nO() != null)
          {
            xy(ab.nO());
          }
          if (ab.nJ() != null)
          {
            IU(ab.nJ());
          }
          else if (ab.nO() != null)
          {
            IU(ab.nO());
          }
        }
        if (ab.Y() != null)
        {
          try
          {
            Jox al = new Jox(ab.Y(), "Received");
            if (!al.j()) al.fd();
            // The "Received" folder is created when missing and used for logging only if it then
            // exists and fh() holds; an IOException here raises 701.
            if (al.j() && al.fh())
            {
              F(al.fv());
            }
          }
          catch (IOException )
          {
            String am = "Uanble to access the log directory " + ab.Y() + Jox.ff() + "Received.";
            throw new Jqo(701, am);
          }
        }
        // Profile flags only switch requirements on and never clear an earlier setting.
        if (ab.nr())
        {
          requireEncrypt = true;
        }
        if (ab.nb())
        {
          requireSign = true;
        }
        if (ab.H() != null)
        {
          incomingDirectory = ab.H();
        }
      }
    }
    
    /// <summary>
    /// Looks up the InSitu expectation for this sender and receiver; subclasses may override the
    /// lookup.
    /// </summary>
    protected internal virtual ex IJ()
    {
      return B(gvk, gvl);
    }
    
    internal ex B(string ab, string ac)
    {
      return R(ab, ac, true, gxf, ref debugInfo);
    }
    
    /// <summary>
    /// Scans the *.xml files in al.E() for an expectation whose sender name is contained in ab and
    /// receiver name in ac. When ak is true, G is the sender and U the receiver; when false, they
    /// are swapped. The newest match by last write time wins: it is copied into al.D(), deleted,
    /// and its parsed form returned, or null if none match. Files that fail are noted in the debug
    /// text and skipped. An empty name in a file matches anything, since IndexOf of "" is 0.
    /// </summary>
    internal static ex R(string ab, string ac, bool ak, eL al, ref string am)
    {
      am = am + "[AS2Receiver, InSitu] Looking for InSitu File from " + ab + ".\r\n";
      System.IO.DirectoryInfo an = new System.IO.DirectoryInfo(al.E());
      System.IO.FileInfo[] ap = an.GetFiles("*.xml");
      long latest = 0;
      int index = -1;
      ex found = null;
      for (int bb = 0; bb < ap.Length; bb++)
      {
        System.IO.FileInfo bd = ap[bb];
        try
        {
          am = am + "[AS2Receiver, InSitu] Examining file in directory : " + bd.FullName + "\r\n";
          ex be = al.Je(bd.FullName);
          string from = ak ? be.G : be.U;
          string to = ak ? be.U : be.G;
          am = am + "[AS2Receiver, InSitu] Looking for " + ab + "; this file from " + from + " to " + to + ".\r\n";
          if (ab.IndexOf(from, StringComparison.Ordinal) > -1 && ac.IndexOf(to, StringComparison.Ordinal) > -1)
          {
            am = am + "[AS2Receiver, InSitu] Timestamp is " + bd.LastWriteTime.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo) + ".\r\n";
            long bi = bd.LastWriteTime.Ticks;
            if (bi > latest)
            {
              latest = bi;
              index = bb;
              found = be;
            }
          }
        }
        catch (Exception bl)
        {
          am = am + "[AS2Receiver, InSitu] An InSitu error has occured. " + bl.Message + "\r\n\r\nDebug info: \r\n" + al.bpj;
        }
      }
      if (index == -1)
      {
        return null;
      }
      System.IO.FileInfo bp = ap[index];
      am = am + "[AS2Receiver, InSitu] Returning the file " + bp.FullName + ".\r\n";
      System.IO.File.Copy(bp.FullName, al.D() + bp.Name, true);
      System.IO.File.Delete(bp.FullName);
      return found;
    }
    
    private bool shouldWrite(ew ab, bool ac)
    {
      if (ab == null)
      {
        return false;
      }
      else if (ac && ab.I == eM.B)
      {
        return false;
      }
      return true;
    }
    
    private void writeStatusFile(String ab, String ac)
    {
      writeFile(ab, JqY.Ux(ac));
    }
    
    /// <summary>
    /// Creates or overwrites the file with the given bytes.
    /// </summary>
    private void writeFile(String ab, byte[] ac)
    {
      System.IO.FileStream ak = new System.IO.FileStream(ab, System.IO.FileMode.Create);
      ak.Write(ac, 0, ac.Length);
      ak.Close();
    }
    
    /// <summary>
    /// Captures the request for InSitu. The headers and the first two bytes of JY.bin go to a .uld
    /// file in gxf.j() named by the expectation. JtL wraps the request stream so the body read
    /// later is copied there as well.
    /// </summary>
    private void startInSituCapture(bool ab)
    {
      String ac = gxf.j();
      et ak = gxe.bpb; String al = ac + ak.I.W + ".uld";
      System.IO.FileStream am = new System.IO.FileStream(al, System.IO.FileMode.Create);
      byte[] an = JqY.Ux(Yn());
      am.Write(an, 0, an.Length);
      am.Write(JY.bin, 0, 2);
      gur = new JtL(gur, (JaJ)am, ab);
    }
    
    /// <summary>
    /// Writes InSitu result files after parsing. ab is the parse error or null, and its text
    /// becomes inSituMessage and the content of failure status files. Status files end in _P or _N.
    /// Encryption passes without bit 1, signature without bits 4 and 8 (mask 12), and compression
    /// without bit 2; each file name passes when expected and received names are equal.
    /// </summary>
    private void writeInSituReport(Jqo ab)
    {
      String ac;
      ac = "";
      if (ab != null)
      {
        ac = ab.S();
        inSituMessage = ac;
      }
      debugInfo = debugInfo + "[AS2Receiver, InSitu] After-parse report. Message: " + ac + "\r\n";
      et ak = gxe.bpb; if (ak == null) return;
      String al = gxf.j();
      bool am;
      if (shouldWrite(ak.P, true))
      {
        String ay;
        ay = al + ak.P.W + ".sts";
        writeStatusFile(ay, "");
      }
      am = ab == null;
      if (shouldWrite((ed)ak.s[0], am))
      {
        String bb = al + ((ed)ak.s[0]).W + ".uld";
        String bd = al + ((ed)ak.s[0]).W + ".wip";
        // In-memory payload bytes are written to a .wip file and then renamed, so the .uld name
        // appears only once the whole payload is written. Otherwise the stored payload file is
        // moved from incomingDirectory.
        if (ediData != null)
        {
          byte[] bf = ediData.t();
          if (bf != null && bf.Length != 0)
          {
            writeFile(bd, ediData.t());
            System.IO.File.Move(bd, bb);
          }
          else
          {
            if (ediData.B().Length > 0)
            {
              System.IO.File.Move(System.IO.Path.Combine(incomingDirectory, ediData.B()), bb);
            }
          }
        }
      }
      // Attachment files are moved only when the attachment count equals the number of expected
      // targets after the first.
      if (ak.s.Count > 1 && mimeParser.nV().k() == (ak.s.Count - 1))
      {
        for (int bj = 1; bj < ak.s.Count; bj++)
        {
          ed bk;
          bk = (ed)(ak.s[bj]);
          if (shouldWrite(bk, am))
          {
            String bm = al + bk.W + ".uld";
            System.IO.File.Move(((Jew)(mimeParser.nV().Y(bj - 1))).g(), bm);
          }
        }
      }
      if (shouldWrite(ak.J, am))
      {
        if (!encryptionType.Equals(""))
        {
          bool bq = (processingStatus & 1) == 0;
          String br = al + ak.J.W + (bq ? "_P" : "_N") + ".sts";
          writeStatusFile(br, bq ? "" : ac);
        }
      }
      if (shouldWrite(ak.e, am))
      {
        if (!signatureType.Equals(""))
        {
          bool bx = (processingStatus & 12) == 0;
          String by = al + ak.e.W + (bx ? "_P" : "_N") + ".sts";
          writeStatusFile(by, bx ? "" : ac);
        }
      }
      if (shouldWrite(ak.B, am))
      {
        if (gvh != 0)
        {
          bool cg = (processingStatus & 2) == 0;
          String ch = al + ak.B.W + (cg ? "_P" : "_N") + ".sts";
          writeStatusFile(ch, cg ? "" : ac);
        }
      }
      for (int ci = 0; ci < ak.c.Count; ci++)
      {
        ew cj = (ew)(ak.c[ci]);
        if (shouldWrite(cj, am))
        {
          String cm = (String)(gxe.Y[ci]); String cn;
          if (ci == 0)
          {
            cn = payloadFileName.ToString().Trim(new char[] { '"', ' ' });
          }
          else
          {
            cn = ((Jew)(mimeParser.nV().Y(ci - 1))).KJ().Trim(new char[] { '"', ' ' });
          }
          bool co = cm.Equals(cn);
          String cp = al + cj.W + (co ? "_P" : "_N") + ".sts";
          writeStatusFile(cp, co ? "" : "Expected " + cm + "; received " + cn);
        }
      }
    }
    
    /// <summary>
    /// Compares the received message with the InSitu expectation: encryption, signature,
    /// compression, receipt request and signed-receipt request. For AS2 it also checks synchronous
    /// versus asynchronous receipt and, for asynchronous ones, whether the URL uses https; then
    /// each expected file name. Each mismatch is appended to inSituMessage and makes the result
    /// false.
    /// </summary>
    private bool checkInSituExpectations()
    {
      bool ab;
      ab = true;
      if (!(gxe.n == !encryptionType.Equals("")))
      {
        ab = false;
        inSituMessage = inSituMessage + "\r\nEncryption mismatch. Expected: " + gxe.n + "; Received: " + (!encryptionType.Equals("")).ToString();
      }
      if (!(gxe.h == !signatureType.Equals("")))
      {
        ab = false;
        inSituMessage = inSituMessage + "\r\nSignature mismatch. Expected: " + gxe.h + "; Received: " + (!signatureType.Equals("")).ToString();
      }
      if (!(gxe.c == gvh.Equals(1)))
      {
        ab = false;
        inSituMessage = inSituMessage + "\r\nCompression mismatch. Expected: " + gxe.c + "; Received: " + (gvh.Equals(1)).ToString();
      }
      if (!(gxe.b == !gvp.Equals("")))
      {
        ab = false;
        inSituMessage = inSituMessage + "\r\nMDN request mismatch. Expected: " + gxe.b + "; Received: " + (!gvp.Equals("")).ToString();
      }
      if (!(gxe.i == !EE.Equals("")))
      {
        ab = false;
        inSituMessage = inSituMessage + "\r\nMDN signature request mismatch. Expected: " + gxe.i + "; Received: " + (!EE.Equals("")).ToString();
      }
      if (gxe.D == "AS2")
      {
        if (!(gxe.E == Z.Equals("")))
        {
          ab = false;
          inSituMessage = inSituMessage + "\r\nMDN sync request mismatch. Expected: " + gxe.E + "; Received: " + (Z.Equals("")).ToString();
        }
        if (!gxe.E)
        {
          if (!(gxe.boy == !(Z.ToLower().IndexOf("https", StringComparison.Ordinal) == -1)))
          {
            ab = false;
            inSituMessage = inSituMessage + "\r\nMDN async SSL request mismatch. Expected: " + gxe.boy + "; Received: " + Z;
          }
        }
      }
      if (gxe.bpb != null && gxe.bpb.c.Count > 0)
      {
        for (int be = 0; be < gxe.Y.Count; be++)
        {
          String bf = (String)(gxe.Y[be]); String bg;
          if (be == 0)
          {
            bg = payloadFileName.ToString().Trim(new char[] { '"', ' ' });
          }
          else
          {
            bg = ((Jew)(mimeParser.nV().Y(be - 1))).KJ().Trim(new char[] { '"', ' ' });
          }
          if (!bf.Equals(bg))
          {
            ab = false;
            inSituMessage = inSituMessage + "\r\nExpected " + bf + "; received " + bg;
          }
        }
      }
      return ab;
    }
    
    protected void Gm(Jqo ab)
    {
      bool ac = ab == null;
      String ak;
      ak = ac ? "" : ab.S();
      bool al = processingStatus == 0;
      if (al)
      {
        al = checkInSituExpectations();
      }
      String am = gxf.j();
      eg an;
      an = gxe.bpa;
      ew ap;
      ap = gxe.P;
      if (an != null)
      {
        if (an.P != null)
        {
          if (an.P.I != eM.B || ab != null)
          {
            String bd = am + an.P.W + (ac ? "_P" : "_N") + ".sts";
            writeStatusFile(bd, ac ? "" : ak);
          }
        }
        if (an.e != null)
        {
          if (an.e.I != eM.B || ab != null)
          {
            String bg = am + an.e.W + ".uld";
            System.IO.FileStream bh = new System.IO.FileStream(bg, System.IO.FileMode.Create);
            byte[] bi = JqY.Ux(gvr.o() + "\r\n");
            bh.Write(bi, 0, bi.Length);
            bi = gvr.B();
            bh.Write(bi, 0, bi.Length);
            bh.Close();
          }
        }
        if (an.j != null)
        {
          for (int bk = 0; bk < an.j.Count; bk++)
          {
            ed bl;
            bl = (ed)(an.j[bk]);
            if (bl.I != eM.B || ab != null)
            {
              String bn = am + bl.W + ".uld";
              writeFile(bn, gvr.B());
            }
          }
        }
      }
      if (ap != null)
      {
        bool bq = ac && al;
        String br = "";
        if (!bq)
        {
          if (!al)
          {
            br = br + "Receive failed: " + inSituMessage + "\r\n";
          }
          if (!ac)
          {
            br = br + "Send MDN failed: " + ak + "\r\n";
          }
        }
        String bt = am + ap.W + (bq ? "_P" : "_N") + ".sts";
        writeStatusFile(bt, bq ? "" : br);
      }
    }
  }
}
