/*
 * Builds an outgoing AS2 message from the EDI data in P, from attachments or from
 * certificate-exchange data. It passes the message with the sign, encrypt and compress choices to
 * hbp.h, collects transport headers in aT, and then sends it, writes it to a file, or stores it in
 * l so an interrupted upload can resume. VerifyReceiptCore checks each receipt, whether returned
 * by a send or loaded later, against state kept from the build: s and micAlgorithm for the MIC,
 * hbd for the id and hap for the requested options. cemMode is set only for one build and send,
 * and InSitu tests record status files through S.
 */
using System;
using System.IO;
using System.Globalization;
using System.Net.Sockets;
using System.ComponentModel;
using alviVia;
namespace alviVia
{
#region AS2Sender Class

/// <summary>
/// The AS2Sender Component.
///
/// </summary>
internal class AsyncAs2SenderEngine : hi, Jeu, JSu, JSf
{
	#region Constructor
	/// <summary>
	/// ownerComponent is kept only when owner is a Jdx; otherwise the methods below that forward
	/// events to it skip the call. mimeParts and hbp are created here with runtimeLicense, and U
	/// later resets them through their own methods instead of creating new ones.
	/// </summary>
	public AsyncAs2SenderEngine(object owner, object runtimeLicense) : base(owner, runtimeLicense)
	{
        ownerComponent = owner as Jdx;

		hax = new JeC(this);
		mimeParts = new Cr(null, runtimeLicense);
		hbp = new Jha(runtimeLicense);
		
		// hbd starts with a generated value of the form <w>@<w>, so ys has an id before any
		// message is built.
		GenerateMessageId();
		// Ip is virtual and runs here, before the derived constructor body. An override such as
		// the AS1 one clears Z, aM and aa and then calls base.Ip, so the header-name table built
		// here holds empty strings for those three.
		Ip();
		pu("1.1");
		py("IPWorks EDI AS2Sender Component - www.nsoftware.com");
		bN(262144);
		// This is the same call YI makes, so it sets the default log file name pattern; U sets the
		// same value again after a reset.
		hax.M("%Timestamp%-sent");
	}

	#endregion

	#region Fields
    /// <summary>
    /// Receives the forwarded events; it is null when the owner passed in is not a Jdx, and every
    /// forwarding method checks for that.
    /// </summary>
    private Jdx ownerComponent = null;

	/// <summary>
	/// Computed Message Integrity Check of the outgoing message.
	/// </summary>
	protected internal byte[] s = null;

	/// <summary>
	/// The EDI data to send.
	/// </summary>
	public Jex P = new Jex();

	/// <summary>
	/// Certificate exchange (CEM) data.
	/// </summary>
    private JJv cemData = new JJv();

    /// <summary>
    /// Raw profile text given to Yn for the local side. ApplyProfiles parses it again on each run
    /// and does nothing until both this and partnerProfile are non-empty.
    /// </summary>
    private string selfProfile = "";

    private string partnerProfile = "";
    
    protected internal bool ham = true;

	/// <summary>
	/// Contains the user's "AS2 From" string.
	/// </summary>
	public string han = "";

	/// <summary>
	/// Contains the user's "AS2 To" string.
	/// </summary>
	public string hao = "";

	/// <summary>
	/// The AS2 version.
	/// </summary>
	public string TFd = "1.2";

	/// <summary>
	/// The address for the Disposition-Notification-To header; requests an MDN when set.
	/// </summary>
	public string x = "";

	/// <summary>
	/// Information about the MDNOptions that were requested.
	/// </summary>
	public string hap = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";

	/// <summary>
	/// The URL to which an asynchronous MDN is delivered.
	/// </summary>
	public string p = "";

	/// <summary>
	/// The content type of a multipart message with attachments.
	/// </summary>
	public string haq = "";

	/// <summary>
	/// The MDN being checked; it is null until YW, SendMessage or Lk sets it. wd falls back to has
	/// while it is null, and Ld and Lc throw 533 in that case.
	/// </summary>
	protected internal JBu har = null;
	protected internal JBu has = new JBu();

	/// <summary>
	/// Starts as r ("all"), so n() reports every category as enabled until LogOptions is changed.
	/// </summary>
	private string logOptions = r;

    private bool logHeadersToSeparateFile = false;

	/// <summary>
	/// The signature algorithm.
	/// </summary>
	public string hzo = "";

	/// <summary>
	/// The logger.
	/// </summary>
	protected internal JeC hax = null;

	/// <summary>
	/// The directory in which asynchronous MDN verification data is stored.
	/// </summary>
	public string I = "";

	/// <summary>
	/// The directory used to store data for restarting transmissions.
	/// </summary>
	public string l = "";

	/// <summary>
	/// Compression choice. o accepts only 0 and 1, and BuildMessage compresses when the value is 1;
	/// ApplyProfiles and the AS1 InSitu run set it to 1.
	/// </summary>
	public int hay = 0;

	private Joi attachments = new Joi();

	/// <summary>
	/// Certificate used to check the receipt signature when receiptSignerCertType is not 1.
	/// VerifyReceiptCore overwrites it with receiptVerifier.L() after checking a signed receipt,
	/// and SetupInSitu may load it from a test's certificate file.
	/// </summary>
	public No haz = null;

	private No rolloverReceiptSignerCert = null;

	/// <summary>
	/// When 1, Yo and wL work on rolloverReceiptSignerCert instead of haz. Yo and VerifyReceiptCore
	/// still give the verifier both certificates when they are set.
	/// </summary>
	private int receiptSignerCertType = 0;

    /// <summary>
    /// Id used by the previous build. BuildMessage regenerates hbd when it still equals this value,
    /// so two builds in a row do not reuse one Message-Id.
    /// </summary>
    private string lastMessageId = "";

    /// <summary>
    /// Encoded form of the message id, used to name stored MDN data. BuildMessage sets it to hbd,
    /// hashed by pU when hashLogNames is set; Ld, Lc, YW and bs also fill it.
    /// </summary>
    public string hbc = "";

    /// <summary>
    /// The Message-Id without angle brackets. wr wraps it in &lt;&gt; for the header, and
    /// CheckDisposition compares the MDN's Original-Message-ID against it.
    /// </summary>
    public string hbd = "";

    private bool hashLogNames = false;

    private bool quoteEncodedMessageId = true;

    /// <summary>
    /// True only after YD stores a caller-given id unchanged; GenerateMessageId,
    /// RegenerateMessageId and U clear it.
    /// </summary>
    protected internal bool hbf = false;

    private bool binarySignature = false;

    /// <summary>
    /// Parallel to customHeaderValues: entry i of one list belongs with entry i of the other. V
    /// appends to both lists or replaces at the same index, so the pair stays aligned.
    /// </summary>
    private Joi customHeaderNames = new Joi();

    private Joi customHeaderValues = new Joi();

    
	/// <summary>
	/// The computed value of the "Subject" Header.
	/// </summary>
	public string hbj = "";

	/// <summary>
	/// Debug text that grows with each build, verification and InSitu step. U does not clear it,
	/// and the DebugInfo setting returns all of it.
	/// </summary>
	protected internal string h = "";

	/// <summary>
	/// Names of the AS2 identity headers. When Z or aM is empty, BuildMessage skips the matching
	/// AS2From or AS2To check. An empty aM also makes wr leave out the identity block, including
	/// Date, Subject and Message-Id.
	/// </summary>
	protected internal string Z = "AS2-From";

	protected internal string aM = "AS2-To";

	protected internal string aa = "AS2-Version";

	protected internal string aN = "EDIINT-Features";

	protected internal string aW = "CEM, multiple-attachments, AS2-Reliability";

    /// <summary>
    /// If true, the data will be Base64 encoded before encryption. 
    /// </summary>
    protected internal bool hbk = false;

	/// <summary>
	/// Ip writes exactly 16 names here, one per slot, so adding a name to Ip needs a larger array.
	/// IsGeneratedHeader uses this list to keep custom headers from repeating the generated ones.
	/// </summary>
	private string[] generatedHeaderNames = new string[16];

	/// <summary>
	/// The transport headers of the current message.
	/// </summary>
	protected internal string aT = "";

	/// <summary>
	/// When empty, Lh builds and stores a new message; when set, Lh resumes the transmission saved
	/// under this id. Ly clears it before each call to Lh.
	/// </summary>
	private string restartId = "";

    private bool acceptAnySignerCert = false;
    
    /// <summary>
    /// When 1, bb and bZ keep the server certificate in cer instead of passing it to the base
    /// class.
    /// </summary>
    private int sslAcceptServerCertType = 0;

	private Cr mimeParts = null;

	protected internal Jha hbp = null;

	/// <summary>
	/// When empty, BufferMessage holds the encoded message in memory. Otherwise the message is
	/// written to a temporary file in this directory, which is kept in encodedTempFile and deleted
	/// after the send or post.
	/// </summary>
	private string encodeToTempDir = "";

	private Jox encodedTempFile = null;

	/// <summary>
	/// Whether to send the content transfer encoding header 
	/// </summary>
	private bool sendContentTransferEncoding = true;

    /// <summary>
    /// Byte count set by BufferMessage; PostToFile uses it for the Content-Length header when
    /// headers are included.
    /// </summary>
    private long encodedLength = 0;

	/// <summary>
	/// Internal flag to determine whether or not to send the headers in the HTTP request.
	/// </summary>
	private bool includeHeaders = true;

	/// <summary>
	/// The headers that were returned by the last request.
	/// </summary>
	private string messageHeaders = "";

	/// <summary>
	/// 0 for a normal transmission, 1 for a certificate exchange request, 2 for a certificate exchange response.
	/// </summary>
	private int cemMode = 0;
    /// <summary>
    /// Written into stored async-MDN data and restart info files and read back from them; bs writes
    /// it out for the CustomData name.
    /// </summary>
    private string customData = "";
    /// <summary>
    /// When false, CheckDisposition throws for any processed/warning disposition other than
    /// duplicate-document.
    /// </summary>
    private bool allowMDNWarnings = false;
    /// <summary>
    /// Chooses between quoted and bare parameter values in the generated Content-Type and
    /// Content-Disposition headers. When false, quotes are also removed from the headers returned
    /// by hbp.R.
    /// </summary>
    private bool useQuotesInHeaders = true;
    private bool normalizeMIC = false;
    private bool acceptAnyHashAlgorithm = false;
    private string requiredSignatureAlgorithms = "";

    private string rsaHashAlgorithm = "sha256"; // Used to hold the RSAHashAlgorithm when changed
    private string mgf1HashAlgorithm = ""; // Used to hold the MGF1HashAlgorithm when changed
    private string oaepParams = ""; // Used to hold the OAEPParams when changed

    /// <summary>
    /// Created in VerifyReceiptCore for each signed receipt; while it exists, Yo also refreshes its
    /// certificate list.
    /// </summary>
    private Jhr receiptVerifier = null;
    private eS asyncMDNInfo = eS.j();
	private int micAlgorithm = 0; //0 is none, 1 is sha1, 2 is md5, 3 is sha-224, 4 is sha-256, 5 is sha-384, 6 is sha-512

    /// <summary>
    /// Byte captures that S writes into InSitu status files. m appends outgoing chunks to hcc and N
    /// appends incoming data to hcd, each only while it is non-null. SendMessage replaces hcd on
    /// every send and hcc only when an InSitu test is active.
    /// </summary>
    protected internal Jqz hcc = null;
    protected internal Jqz hcd = null;

	/**
	 * Our in-situ ID
	 */
    
	protected internal string aU = "";

	/**
	 * Path to initial request file
	 */
	
	protected internal string aq = "";

	/**
	 * Path to default in-situ request
	 */
	
	protected internal string af = "";

	/**
	 * Path to default log dir for in-situ requests
	 */
	
	protected internal string ay = "";

	/**
	 * Path to status dir for in-situ requests
	 */
	
	protected internal string aO = "";

	/**
	 * Path to archive dir for in-situ requests
	 */
	
	protected internal string aI = "";

	/**
	 * Path to where the data files (or text) are
	 */
	
	protected internal string al = "";
	/// <summary>
	/// Current InSitu test case, set by SetupInSitu or pc. While it is non-null, builds, sends and
	/// verifications write status files through S, which also needs hcf to be set.
	/// </summary>
	protected ex hce = null;
	protected eL hcf = null;


    /// <summary>
    /// True during VerifyReceiptCore when it checks an asynchronous MDN; S uses it to choose which
    /// MDN bytes go into the .sts file.
    /// </summary>
    private bool verifyingAsyncMDN = false;


	#endregion

	#region AS2Sender Methods

	/// <summary>
	/// Fills the 16 generated-header slots in order. Four of them read the current values of aM, Z,
	/// aa and aN, so any change to those names must happen before this runs, as in the AS1
	/// override, which clears them first.
	/// </summary>
	protected internal virtual void Ip()
	{
		int i = 0;

		generatedHeaderNames[i++] = "Accept";
		generatedHeaderNames[i++] = "From";
		generatedHeaderNames[i++] = "Referer";
		generatedHeaderNames[i++] = "Pragma";
		generatedHeaderNames[i++] = "Date";
		generatedHeaderNames[i++] = aM;
		generatedHeaderNames[i++] = Z;
		generatedHeaderNames[i++] = aa;
		generatedHeaderNames[i++] = aN;
		generatedHeaderNames[i++] = "Subject";
		generatedHeaderNames[i++] = "Message-Id";
		generatedHeaderNames[i++] = "Disposition-Notification-To";
		generatedHeaderNames[i++] = "Disposition-Notification-Options";
		generatedHeaderNames[i++] = "Receipt-Delivery-Option";
		generatedHeaderNames[i++] = "Host";
		generatedHeaderNames[i++] = "Content-Length";
	}

	/// <summary>
	/// Resets message-level state for a new transfer after base.X completes. The id, subject, MDN
	/// settings, custom headers and profiles are cleared, and GenerateMessageId runs near the end
	/// so hbd is not left empty. Attachments, logOptions, hbk, micAlgorithm and the InSitu paths
	/// keep their values.
	/// </summary>
	public override async System.Threading.Tasks.Task U()
	{
		await base.X();

		hce = null;
		s = null;
		P = new Jex();
		han = "";
		hao = "";
		TFd = "1.2";
		x = "";
		hap = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
		p = "";
		hay = 0;
		har = null;
		lastMessageId = "";
		hzo = "";
		hbd = "";
		hbf = false;
		hbj = "";
		restartId = "";
		encodeToTempDir = "";
		gZ(null);
		
		selfProfile = "";
		partnerProfile = "";
		customHeaderNames = new Joi();
		customHeaderValues = new Joi();
		
		await mimeParts.nA();

		sendContentTransferEncoding = false;
		includeHeaders = true;

		messageHeaders = "";

		GenerateMessageId();

		hax.M("%Timestamp%-sent");

		hbp.M();
		
		receiptVerifier = null;
	}

    /// <summary>
    /// Returns the sender's AS2 ID.
    /// </summary>
	public string j()
	{
		return han;
	}

    /// <summary>
    /// Sets the sender's AS2 ID.
    /// </summary>
	public void B(string value)
	{
		han = value;
	}

    /// <summary>
    /// AS2 ID of the message recipient.
    /// </summary>
	public string w()
	{
		return hao;
	}

    /// <summary>
    /// AS2 ID of the message recipient.
    /// </summary>
	public void Y(string value)
	{
		hao = value;
	}

    /// <summary>
    /// The AS2 version.
    /// </summary>
	public string L()
	{
		return TFd;
	}

    /// <summary>
    /// The AS2 version.
    /// </summary>
	public void D(string value)
	{
		TFd = value;
	}

    /// <summary>
    /// Specifies the compression algorithm to be used.
    /// </summary>
	public int n()
	{
		return hay;
	}

    /// <summary>
    /// Specifies the compression algorithm to be used.
    /// </summary>
	public void o(int value)
	{
		// Only 0 (no compression) and 1 are accepted; a value such as 2 throws 511 and leaves hay
		// unchanged.
		if ((((value != 0) && (value != 1))))
			throw new Jqo(511, "Unsupported compression format.");
		hay = value;
	}

    /// <summary>
    /// The EDI data to send.
    /// </summary>
	public Jex k()
	{
        return P;
	}

    /// <summary>
    /// The EDI data to send.
    /// </summary>
	public void k(Jex value)
	{
        P = value;
	}

    /// <summary>
    /// Encryption algorithm used (if encryption requested).
    /// </summary>
	public string X()
	{
        // BuildMessage encrypts only when this is non-empty and wc() holds at least one
        // certificate; ApplyProfiles either sets it to "3DES" or clears it.
        return hbp.i();
	}

    /// <summary>
    /// Encryption algorithm used (if encryption requested).
    /// </summary>
    public void L(string value)
	{
        hbp.M(value);
	}

	public string M()
	{
        return hax.F();
	}

	public string E()
	{
        return hax.M();
	}

    /// <summary>
    /// The directory in which log files are written.
    /// </summary>
	public void R(string value)
	{
        hax.j(value);
	}

    /// <summary>
    /// Comma-separated list of the activities to log.
    /// </summary>
	public string q()
	{
		return logOptions;
	}

    /// <summary>
    /// Comma-separated list of the activities to log.
    /// </summary>
	public void t(string value)
	{
		logOptions = value;
	}

	/// <summary>
	/// Uses ordinal, case-sensitive substring tests and returns true when logOptions contains "all"
	/// or the given category. With logOptions "status,errors", n(J) and n(g) are true and n(hau) is
	/// false. The LogOptions setting lowercases its input so that these lowercase names match.
	/// </summary>
	protected internal bool n(string value)
	{
		return ((logOptions.IndexOf(r, StringComparison.Ordinal) != -1) || (!((logOptions.IndexOf(value, StringComparison.Ordinal) == -1))));
	}

    /// <summary>
    /// The directory in which asynchronous MDN verification data is stored.
    /// </summary>
	public string S()
	{ 
        return I;
	}

    /// <summary>
    /// The directory in which asynchronous MDN verification data is stored.
    /// </summary>
	public void F(string value)
	{
        I = "";
        if (value.Equals("")) return;

		try
		{

            I = new Jox(value).fv();
            
            if (!I.EndsWith(Jox.fp().ToString(), StringComparison.Ordinal))
			{
				I += Jox.fp().ToString();
			}

			if (!new Jox(I).j())
			{
				new Jox(I).fd();
			}
		}
		catch (Exception e)
		{
			throw new Jqo(614, Jqo.B(e));
		}
	}

    /// <summary>
    /// The URL to which an asynchronous MDN should be delivered.
    /// </summary>
	public string F()
	{
		return p;
	}

    /// <summary>
    /// The URL to which an asynchronous MDN should be delivered.
    /// </summary>
	public void YB(string value)
	{
		p = value;
	}

	public string z()
	{
        return hap;
	}

	public void YY(string value)
	{
		// Bare algorithm names are expanded to a full option string that asks for a signed receipt
		// with that MIC algorithm. The match ignores case, so "SHA-256" works. Any other value,
		// including "sha256" without the dash, is stored as given. YG, Ld and the resume branch of
		// Lh also pass values through here.
		if ((value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1")))
			value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
		else if ((value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5")))
			value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
		else if ((value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256")))
            value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
		else if ((value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384")))
            value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
		else if ((value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512")))
            value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
		else if ((value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224")))
            value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
		hap = value;
	}

    /// <summary>
    /// Email address to send MDNs to.
    /// </summary>
    public string wj()
	{
        return x;
	}

    /// <summary>
    /// Email address to send MDNs to.
    /// </summary>
    public void Yp(string value)
	{
		x = value;
	}

    /// <summary>
    /// The Message-Id of the outgoing message.
    /// </summary>
    public virtual string ys()
	{ 
        return hbd; 
	}

    /// <summary>
    /// The Message-Id of the outgoing message.
    /// </summary>
    public void YD(string value)
	{
        // There are three cases. An empty value calls RegenerateMessageId on the current id. A
        // value starting with '@' is passed to KW with offset 1, each listed character in the
        // result is replaced by '_' (so "a.b c" becomes "a_b_c"), "x@" is put in front, and the id
        // is then regenerated. Any other value is stored as given and sets hbf.
        hbf = false;
        if (value.Equals(""))
        {
            RegenerateMessageId();
        }
        else if (value.StartsWith("@", StringComparison.Ordinal))
        {
            value = JqY.KW(value, 1);
            char[] invalidChars = new char[] {'\"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\n', '\r'};
            for(int i=0; i<invalidChars.Length; i++)
            {
                value = value.Replace(invalidChars[i], '_');
            }
            hbd = "x@" + value;
            RegenerateMessageId();
        }
        else
        {
            hbd = value;
            hbf = true;
        } 
	}

    /// <summary>
    /// The Message Integrity Check; must be retrieved from the original message. 
    /// </summary>
    public void Yx(string value)
	{
        // An empty value clears s. Otherwise each line from Joh must end, case-sensitively, in ",
        // sha1", ", sha-1", ", md5", ", sha-256", ", sha-384", ", sha-512" or ", sha-224". That
        // sets micAlgorithm, and UF decodes into s the text UO gives up to the suffix position.
        // Any other line throws 524, and with several lines the last one wins.
        if (value.Equals(""))
        {
            s = null;
        }
        else
        {
            Joh lines = new Joh(value, "\r\n");
            while(lines.i())
            {
                string line = lines.E();
                if(line.EndsWith(", sha1", StringComparison.Ordinal))
                {
                    micAlgorithm = 1;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha1", StringComparison.Ordinal)));
                }
                else if(line.EndsWith(", sha-1", StringComparison.Ordinal))
                {
                    micAlgorithm = 1;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-1", StringComparison.Ordinal)));
                }
                else if(line.EndsWith(", md5", StringComparison.Ordinal))
                {
                    micAlgorithm = 2;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", md5", StringComparison.Ordinal)));
                }
                else if(line.EndsWith(", sha-256", StringComparison.Ordinal))
                {
                    micAlgorithm = 4;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-256", StringComparison.Ordinal)));
                }
                else if(line.EndsWith(", sha-384", StringComparison.Ordinal))
                {
                    micAlgorithm = 5;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-384", StringComparison.Ordinal)));
                }
                else if(line.EndsWith(", sha-512", StringComparison.Ordinal))
                {
                    micAlgorithm = 6;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-512", StringComparison.Ordinal)));
                }
                else if(line.EndsWith(", sha-224", StringComparison.Ordinal))
                {
                    micAlgorithm = 3;
                    s = JqY.UF(JqY.UO(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-224", StringComparison.Ordinal)));
                }
                else 
                {
                    string message = "Unrecognized or absent hashing algorithm name in MIC value " + line;
                    throw new Jqo(524, message);
                }
            }
        }
	}

    /// <summary>
    /// The Message Integrity Check; must be retrieved from the original message. 
    /// </summary>
    public string ww()
	{ 
        // Returns "" when s is null. Otherwise it returns JqY.UQ of s followed by the ",
        // <alg>\r\n" suffix for the current micAlgorithm, using the same names Yx recognises, or
        // no suffix when micAlgorithm is 0.
        string temp = "";
        if(s != null)
        {
            temp += JqY.UQ(s);

            if(micAlgorithm == 2)//md5
                temp += ", md5\r\n";
            else if(micAlgorithm == 1)//sha1
                temp += ", sha1\r\n";
            else if(micAlgorithm == 4)//sha256 or sha2-256
                temp += ", sha-256\r\n";
            else if(micAlgorithm == 5)//sha384 or sha2-384
                temp += ", sha-384\r\n";
            else if (micAlgorithm == 6)//sha512 or sha2-512
                temp += ", sha-512\r\n";
            else if (micAlgorithm == 3)//sha224 or sha2-224
                temp += ", sha-224\r\n";
        }
        return temp;
	}

    /// <summary>
    /// Certificate used to verify the signature on receipts.
    /// </summary>
	public No wL()
	{
        if (receiptSignerCertType == 1)
		{
			return rolloverReceiptSignerCert;
		}

		return haz;
	}

    /// <summary>
    /// Certificate used to verify the signature on receipts.
    /// </summary>
	public void Yo(No value)
	{
        // Stores the certificate in the slot chosen by receiptSignerCertType. When a verifier
        // exists, its list is rebuilt from haz and the rollover certificate when either is set, or
        // otherwise from the first encryption certificate in hbp.B(); VerifyReceiptCore builds its
        // list by the same rule.
        if (receiptSignerCertType == 1)
		{
			rolloverReceiptSignerCert = value;
		}
		else
		{
			haz = value;
		}

        if (receiptVerifier != null)
		{
			Joi tempReceiptSignerCertExtended = new Joi();

			if (haz != null || rolloverReceiptSignerCert != null)
			{
				if (haz != null)
					tempReceiptSignerCertExtended.Add(haz);
				if (rolloverReceiptSignerCert != null)
					tempReceiptSignerCertExtended.Add(rolloverReceiptSignerCert);
			}
			else if (hbp.B().Count > 0)
			{
				tempReceiptSignerCertExtended.Add(hbp.B()[0]);
			}

			receiptVerifier.z(tempReceiptSignerCertExtended);
		}
	}

	public override void bb(No value)
	{
        if (sslAcceptServerCertType == 1)
        {
            cer = value;
        }
        else
            base.bb(value);
	}

	public override No bZ()
	{
        if (sslAcceptServerCertType == 1)
			return cer;
        else
            return base.bZ();
	}

    /// <summary>
    /// Headers and body of the MDN.
    /// </summary>
	public JBu wd()
	{
        return har == null ? has : har;
	}

    /// <summary>
    /// Headers and body of the MDN.
    /// </summary>
	public void YW(JBu value)
	{
		// Stores the MDN and reads the identities from its headers in reverse: the Z header
		// (AS2-From) goes into hao and the aM header into han, because the partner sends the
		// receipt back. hbd then takes har.V(), and CheckDisposition later compares against that
		// value.
		har = value;

		//here we parse the headers per the AS2 spec; parse out from, to
		try
		{
			Joi Markers = new Joi();
			Ya.S(Markers, har.o());
			hao = px(AsyncSmimeEngine.B(Markers, Z));
			han = px(AsyncSmimeEngine.B(Markers, aM));

            // With an InSitu id configured, SetupInSitu runs here, after han and hao are set,
            // because yc looks up the test by those two ids.
            if (aU != null && aU.Length > 0)
            {
                SetupInSitu();
            }

			hbd = har.V();
            
			if (hashLogNames)
			{
				hbc = pU(hbd); //hash it here
			}
		}
		catch (Exception e)
		{
            // Any exception while parsing becomes Jqo 611 with a fixed message. The underlying
            // text goes only to the .log and .err outputs, and the raw headers and body go to .mdn
            // when the mdn category is logged.
            if (!hax.j() && !hax.S())
			{
				hax.cE();
			}
            string temp = "Could not parse incoming message as an MDN: " + Jqo.B(e);

			if (n(J))
                hax.M(".log", temp);
			if (n(g))
                hax.M(".err", temp);
			if (n(hau))
			{
                hax.w(".mdn", JqY.Ux(har.o() + "\r\n"));
                hax.w(".mdn", har.B());
			}

			string temp2 = "Message was not a valid Message Disposition Notification.";
			throw new Jqo(611, temp2);
		}

        // An MDN that yields no id fails the same way, also with 611, after the same logging.
        if (hbd == null || hbd.Equals(""))
		{
			string temp = "Could not parse Message Id in MDN.";
            if (!hax.j() && !hax.S())
			{
				hax.cE();
			}

			if (n(J))
                hax.M(".log", temp);
			if (n(g))
                hax.M(".err", temp);
			if (n(hau))
			{
                hax.w(".mdn", JqY.Ux(har.o() + "\r\n"));
                hax.w(".mdn", har.B());
			}

			string temp2 = "Was not able to find a MessageId.";
			throw new Jqo(611, temp2);
		}
	}

    /// <summary>
    /// Certificates used to encrypt outgoing messages.
    /// </summary>
	public Joi wc()
	{
		// ApplyProfiles and the AS1 InSitu run change the encryption certificates through this
		// same hbp.B() call.
		return hbp.B();
	}

    /// <summary>
    /// The signature algorithm hash used to sign outgoing messages.
    /// </summary>
	public string wn()
	{
        return hzo;
	}

    /// <summary>
    /// The signature algorithm hash used to sign outgoing messages.
    /// </summary>
	public void YG(string value)
	{
        // Jwq.i normalises the name, and any Jqo it raises becomes 601. A non-empty result is also
        // passed to YY, so a result of "sha-256" rewrites hap to request a sha-256 MIC in the
        // receipt, which keeps the signing and receipt algorithms the same.
        try
        {
            hzo = (Jwq.i(value));
        }
        catch (Jqo)
        {
            throw new Jqo(601, "Unsupported signature algorithm.");
        }

		if(hzo.Length > 0)
			this.YY(hzo);
	}

    /// <summary>
    /// Certificate used for signing outgoing messages.
    /// </summary>
	public No wk()
	{
		return hbp.D();
	}

    /// <summary>
    /// Certificate used for signing outgoing messages.
    /// </summary>
    public No wb()
	{
        return hbp.k();
	}

    /// <summary>
    /// Certificate used for signing outgoing messages.
    /// </summary>
    public void YU(No value)
	{
        // null is accepted and passed on. A non-null certificate must have Yb() true, otherwise
        // 10223 is thrown before hbp is changed.
        if (value != null && !(value.Yb()))
        {
            throw new Jqo(10223, "SigningCert must have a private key.");
        }
        hbp.t(value);
	}

    /// <summary>
    /// Rollover certificate used for signing outgoing messages.
    /// </summary>
	public void YJ(No value)
	{
        if (value != null && !(value.Yb()))
        {
                throw new Jqo(10223, "RolloverSigningCert must have a private key.");
        }
        hbp.L(value);
	}

    /// <summary>
    /// Whether receipts signed by any certificate are accepted.
    /// </summary>
    public bool wy()
	{
        return acceptAnySignerCert;
	}

    /// <summary>
    /// Whether receipts signed by any certificate are accepted.
    /// </summary>
    public void Yh(bool value)
	{
        acceptAnySignerCert = value;
	}

    /// <summary>
    /// Whether RSA-PSS is used for signing.
    /// </summary>
    public bool wh()
	{
        return hbp.GM();
	}

    /// <summary>
    /// Whether RSA-PSS is used for signing.
    /// </summary>
    public void Yk(bool value)
	{
        hbp.RL(value);
	}

    /// <summary>
    /// Controls whether the OAEP Padding algorithm is used.
    /// </summary>
    public bool wU()
	{
        return hbp.n();
	}

    /// <summary>
    /// Controls whether the OAEP Padding algorithm is used.
    /// </summary>
    public void Ye(bool value)
	{
        hbp.n(value);
	}

    /// <summary>
    /// Subject of the message.
    /// </summary>
    public string wX()
	{
        return hbj;
	}

    /// <summary>
    /// Subject of the message.
    /// </summary>
    public void YL(string value)
	{
        hbj = value;
	}

    /// <summary>
    /// Additional attachments to send.
    /// </summary>
    public Joi wT()
	{
        return attachments;
	}
	public Joi wI()
	{
		return this.cemData.R();
	}
	public string wM()
	{
		return this.restartId;
	}
	public void Yc(string value)
	{
		this.restartId = value;
	}
    /// <summary>
    /// The directory used to store data for restarting transmissions.
    /// </summary>
    public string wv()
	{
        return l;
	}

    /// <summary>
    /// The directory used to store data for restarting transmissions.
    /// </summary>
    public void YR(string value)
	{
        l = value;
	}

    /// <summary>
    /// The name of the log file.
    /// </summary>
    public string wp()
	{
		return hax.cn();
	}

    /// <summary>
    /// The name of the log file.
    /// </summary>
	public void YI(string value)
	{
        hax.M(value);
	}

    /// <summary>
    /// The algorithm to use to calculate the digestInfo. This property is set by default to the value that will be used in most cases.
    /// </summary>
    public void Yt(string value)
	{
       	rsaHashAlgorithm = value;	
	}
    
    /// <summary>
    /// The algorithm to use to calculate the digestInfo. This property is set by default to the value that will be used in most cases.
    /// </summary>
    public string wG()
	{
        return rsaHashAlgorithm;
	}

    /// <summary>
    /// The hash algorithm to use in the mask generation function.
    /// </summary>
    public string wE()
	{
        return mgf1HashAlgorithm;
	}

    /// <summary>
    /// The hash algorithm to use in the mask generation function.
    /// </summary>
    public void YQ(string value)
	{
        mgf1HashAlgorithm = value;	
	}

    /// <summary>
    /// The value to be encoded with the OAEP operation. The value should be the DER encoding for the type PSourceAlgorithm ASN.1 type Any from 3447 Section A.2.1.
    /// </summary>
    public void Ys(string value)
	{
        oaepParams = value;	
	}

    /// <summary>
    /// The value to be encoded with the OAEP operation. The value should be the DER encoding for the type PSourceAlgorithm ASN.1 type Any from 3447 Section A.2.1.
    /// </summary>
    public string wq()
	{
        return oaepParams;
	}

    /// <summary>
    /// Sets the asynchronous MDN information.
    /// </summary>
    public void YA(object value)
    {
        // A null value is ignored and the previous asyncMDNInfo is kept; Lk reads from it.
        if (value != null)
            asyncMDNInfo = new eS(value);
    }

    /// <summary>
    /// Loads a profile (own or partner) and applies the profiles.
    /// </summary>
    public async System.Threading.Tasks.Task Yn(string profile)
    {
        // The profile is parsed here only to decide its side: a parser.M() value of "self" stores
        // it as the local profile, and any other value stores it as the partner's. ApplyProfiles
        // then parses both again.
        JPa parser = new JPa(null, this);
        await parser.yx(profile);

        if (parser.M().Equals("self"))
        {
            selfProfile = profile;
        }
        else
        {
            partnerProfile = profile;
        }

        await ApplyProfiles();
    }


    void GenerateMessageId()
    {
        // Joins two JqY.w() values with '@' and clears hbf, because the id is generated.
        string temp1 = JqY.w();
        string temp2 = JqY.w();

        hbd = temp1+"@"+temp2;
        hbf = false;
    }
    void RegenerateMessageId()
    {
        // Joins a fresh JqY.w() value to KW of hbd at the index of '@'. If any exception occurs,
        // GenerateMessageId builds an entirely new id.
        try
        {
            string temp1 = JqY.w();
            hbd = temp1 + JqY.KW(hbd, hbd.IndexOf('@'));
            hbf = false;
        }
        catch (Exception)
        {
            GenerateMessageId();
        }
    }

	public override async System.Threading.Tasks.Task A(int connectionId, string statusLine)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireConnected(connectionId, statusLine);
        }
	}

	public override async System.Threading.Tasks.Task W(int connectionId, string statusLine)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireDisconnected(connectionId, statusLine);
        }
	}

	/// <summary>
	/// Each Fire method here forwards to ownerComponent only when it is set, so events are dropped
	/// when the owner was not a Jdx.
	/// </summary>
	public override void FireError(int errorCode, string description)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireError(errorCode, description);
        }
	}

	public override void FireHeader(string field, string value)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireHeader(field, value);
        }
	}

	public override void FireStartTransfer(int direction)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireStartTransfer(direction);
        }
	}

	public override void FireEndTransfer(int direction)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireEndTransfer(direction);
        }
	}

	public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireTransfer(direction, bytesTransferred, percentDone, text);
        }
	}

    public virtual void bc(string str, byte[] bytes)
    {
        if (ownerComponent != null)
            ownerComponent.FireLog(str, bytes);
    }

	public override void FireSSLStatus(string statusLine)
	{
		base.FireSSLStatus(statusLine);
		
		// Logging here requires bvu to be the same object as Jq.Y(), the status category to be on
		// and the text to contain "Negotiated SSL parameters". The index of that marker is passed
		// to KW before the text goes to .log.
		if (bvu != null && object.ReferenceEquals(Jq.Y(), bvu))
		{
            if (n(J) && statusLine.Contains("Negotiated SSL parameters"))
            {
                // Log the SSL connection info. but make sure the first lines are utilized.
                int index = statusLine.IndexOf("Negotiated SSL parameters", StringComparison.Ordinal);
                statusLine = JqY.KW(statusLine, index);

                hax.M(".log", "\r\n" + statusLine + "\r\n");
            }
		}
	}

    public void f(string signerSubject, string signerOrg, bool expired, bool rootTrusted, bool selfSigned)
	{
	}

    public void cb(string certId, string certSubject, string certIssuer, string certSerialNumber)
    {
    }

	public void cA(string certSubject, string certEncoded, string certIssuer, byte[] certHash)
	{
        if (ownerComponent != null)
        {
            ownerComponent.FireSignerCertInfo(certSubject, certEncoded, certIssuer, certHash);
        }
	}

    public override async System.Threading.Tasks.Task N(byte[] data, bool eol)
	{
        // Incoming data is copied into hcd before the base class handles it, with tq() added after
        // each end of line. S later writes this capture as the MDN content of an InSitu status
        // file.
        if (hcd != null)
        {
            hcd.R(data);
            if (eol)
            {
                this.hcd.R(tq());
            }
        }
        await base.N(data, eol);
	}

    public override async System.Threading.Tasks.Task m(int direction, byte[] data)
	{
        // Outgoing data is appended to hcc before the base class handles it. SendMessage creates
        // hcc only for InSitu tests, so in other sends nothing is captured.
        if(hcc != null)
            hcc.R(data);
        await base.m(direction, data);
	}

	/// <summary>
	/// Finds a custom header by name.
	/// </summary>
	///  
	/// <param name="name">name of potential header</param>
	/// <returns> -1 if not, else returns index in the custom header names where we found it</returns>
	public int Ym(string name)
	{
		// Returns the index of the first custom header whose name matches by JqY.KQ, or -1 if none
		// does. The same index gives the header's value in customHeaderValues.
		for (int i = 0; i < customHeaderNames.Count; i++)
		{
			if (JqY.KQ(name, ((string) customHeaderNames[i])))
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Determines whether the name is one of the headers generated here.
	/// </summary>
	///  
	/// <param name="name">name of potential header</param>
	/// <returns> returns true if the name indicates a header that AS2SenderLib generates, false otherwise</returns>
	private bool IsGeneratedHeader(string name)
	{
		// wr uses this to leave out custom headers whose names the generated headers already use,
		// or that ApplyRequestHeaders applies through setters.
		for (int i = 0; i < generatedHeaderNames.Length; i++)
		{
			if (JqY.KQ(name, generatedHeaderNames[i]))
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Applies both profiles in a fixed order in which later steps read state set by earlier ones.
    /// For example, x is set before the async URL check, and the partner's certificate goes into
    /// the encryption list before the encryption check. Apart from the Sent-directory step, which
    /// ignores its failures, an exception stops the sequence and leaves the earlier steps applied.
    /// </summary>
    async System.Threading.Tasks.Task ApplyProfiles()
    {
        JPa selfParser = new JPa(null, this);
        JPa partnerParser = new JPa(null, this);

        // Nothing is applied until both profiles have been loaded through Yn.
        if (selfProfile.Equals("") || partnerProfile.Equals(""))
        {
            return;
        }

        await selfParser.yx(selfProfile);
        await partnerParser.yx(partnerProfile);

        if (selfParser.nf() != null)
        {
            B(selfParser.nf());
        }

        if (partnerParser.nf() != null)
        {
            Y(partnerParser.nf());
        }

        // A local SSL certificate also needs a password in the profile, otherwise 618 is thrown.
        if (selfParser.nJ() != null)
        {
            if (selfParser.np() == null)
            {
                throw new Jqo(618, "SSL cert specified, but SSL cert password omitted.");
            }
            bA(selfParser.nJ());
        }

        if (partnerParser.Y() != null)
        {
            // A Sent subfolder is made under the partner's Y() directory and becomes the log
            // directory through R. Any failure here is ignored, and the log directory stays as it
            // was.
            try
            {
                Jox sentDir = new Jox(partnerParser.Y(), "Sent");
                if (!sentDir.j())
                {
                    sentDir.fd();
                }
                if (sentDir.j() && sentDir.fh())
                {
                    R(sentDir.fv());
                }
            }
            catch (Exception)
            {
            }
        }

        // When the partner asks for an MDN, x is set to the local profile's address, or to a fixed
        // default address when the profile has none.
        if (partnerParser.nI())
        {
            if (selfParser.nA() != null && !selfParser.nA().Equals(""))
            {
                Yp(selfParser.nA());
            }
            else
            {
                Yp("request-mdn@none.org");
            }
        }

        // With an MDN requested, hap is cleared when partnerParser.nQ() is false, so later checks
        // treat the receipt as unsigned. When nC() is false, the local profile must supply an
        // asynchronous MDN URL, otherwise 618 is thrown.
        if (!x.Equals(""))
        {
            if (!partnerParser.nQ())
            {
                hap = "";
            }
            if (!partnerParser.nC())
            {
                if (selfParser.nS() == null)
                {
                    throw new Jqo(618, "Async MDN requested, but url for Async MDN not specified.");
                }
                YB(selfParser.nS());
            }
        }

        // The partner's certificate replaces all encryption certificates instead of being added to
        // them.
        No partnerCert = partnerParser.nO();
        if (partnerCert != null)
        {
            hbp.B().Clear();
            hbp.B().Add(partnerCert);
        }

        // Encryption preference sets the algorithm to "3DES" and needs the partner certificate
        // from this profile. Without that preference, clearing the algorithm turns encryption off.
        if (partnerParser.nt())
        {
            if (partnerCert == null)
            {
                throw new Jqo(618, "Encryption preferred, but partner's encryption cert not specified.");
            }
            L("3DES");
        }
        else
        {
            L("");
        }

        // The receipt signer certificate comes from the partner's signing certificate, then its
        // encryption certificate; if neither exists, 618 is thrown.
        if (partnerParser.nQ())
        {
            No partnerSigningCert = partnerParser.nM();
            if (partnerSigningCert != null)
            {
                Yo(partnerSigningCert);
            }
            else if (partnerCert != null)
            {
                Yo(partnerCert);
            }
            else
            {
                throw new Jqo(618, "Requesting signed MDN, but partner's signing cert unknown.");
            }
        }

        if (partnerParser.nx())
        {
            // Local signing uses the local signing certificate, or the local encryption
            // certificate when there is none. YU still rejects a certificate whose Yb() check
            // fails.
            No signingCert = selfParser.nM();
            No encryptionCert = selfParser.nO();
            if (signingCert != null)
            {
                YU(signingCert);
            }
            else if (encryptionCert != null)
            {
                YU(encryptionCert);
            }
            else
            {
                throw new Jqo(618, "Preference to sign outgoing data, but neither signing nor encryption cert(is also used for signing if a separate signing cert is not configured) is specified.");
            }
        }

        if (partnerParser.nJ() != null)
        {
            bb(partnerParser.nJ());
        }

        // Compression is only switched on here; a profile without it leaves hay unchanged.
        if (partnerParser.nV())
        {
            o(1);
        }

        if (partnerParser.ng() != null)
        {
            gF(partnerParser.ng());
        }

        if (partnerParser.nn() != null)
        {
            F(partnerParser.nn());
        }
    }

    void ApplyRequestHeaders()
    {
        int tempIdx;

        if ( (tempIdx = Ym("Accept")) != -1)
        {
            pe((string) customHeaderValues[tempIdx]);
        }
        
        if ( (tempIdx = Ym("From")) != -1)
        {
            Ks((string) customHeaderValues[tempIdx]);
        }
        
        if ( (tempIdx = Ym("Referer")) != -1)
        {
            pv((string) customHeaderValues[tempIdx]);
        }
        
        if ( (tempIdx = Ym("Pragma")) != -1)
        {
            pS((string) customHeaderValues[tempIdx]);
        }
    }
    
    /// <summary>
    /// Assembles the transport header block that ends up in aT. The identity block is written only
    /// when aM is non-empty, and pD quotes the ids, so an id like my id is sent as "my id". Date
    /// uses a custom Date value when one exists, else LL(). The two MDN option headers follow only
    /// when x is set, and the other custom headers come last.
    /// </summary>
    public string wr()
    {

		string temp = "";
		if (!aM.Equals(""))
		{
			temp += AsyncSmimeEngine.X(aM, pD(hao));
			temp += AsyncSmimeEngine.X(Z, pD(han));
			temp += AsyncSmimeEngine.X(aa, TFd);
			temp += AsyncSmimeEngine.X(aN, aW);

			int i;
			if ((i = Ym("Date")) == -1)
			{
				temp += AsyncSmimeEngine.X("Date", LL());
			}
			else
			{
				temp += AsyncSmimeEngine.X("Date", (string) customHeaderValues[i]);
			}

			temp += AsyncSmimeEngine.X("Subject", hbj);
			
            temp += AsyncSmimeEngine.X("Message-Id", "<" + hbd + ">");
		}

		temp += AsyncSmimeEngine.X("Disposition-Notification-To", x);

		if (!(x.Equals("")))
		{
			temp += AsyncSmimeEngine.X("Disposition-Notification-Options", hap); //only set two sync headers if requested
			temp += AsyncSmimeEngine.X("Receipt-delivery-option", p); //only set two sync headers if requested
		}


		for (int i = 0; i < customHeaderNames.Count; i++)
		{
			if (!(IsGeneratedHeader((string) customHeaderNames[i])))
			{
				temp += AsyncSmimeEngine.X((string) customHeaderNames[i], (string) customHeaderValues[i]);
			}
		}

		return temp;
	}

	void ResolveSignatureAlgorithm()
	{
        // Only an unset algorithm is derived: it is the earliest algorithm named in hap, with
        // "sha-256" as the default. A value already set through YG is kept and only lowercased.
        if (hzo.Equals(""))
        {
            //we haven't set the Sign Algorithm specifically, so we check the hashing algorithm headers
            hzo = E(hap, "sha-256");
        }

        hzo = hzo.ToLower(System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Returns the algorithm named earliest in input. In the default hap, "sha-256" appears before
	/// "sha1", so the result is "sha-256"; with "...micalg=optional, md5, sha1" it is "md5". When
	/// no name occurs, lowestLoc stays Int32.MaxValue and the final else returns defaultValue. Null
	/// or empty input returns defaultValue at once.
	/// </summary>
	public static string E(string input, string defaultValue)
	{
        if (input == null || !(input.Length > 0))
            return defaultValue;

        input = input.ToLower(System.Globalization.CultureInfo.InvariantCulture);

		int sha1Loc = input.IndexOf("sha1", StringComparison.Ordinal);
		if(sha1Loc < 0)
			sha1Loc = input.IndexOf("sha-1", StringComparison.Ordinal);
		int md5Loc = input.IndexOf("md5", StringComparison.Ordinal);
		int sha256Loc = input.IndexOf("sha-256", StringComparison.Ordinal);
		if(sha256Loc == -1)
			sha256Loc = input.IndexOf("sha256", StringComparison.Ordinal);
		int sha384Loc = input.IndexOf("sha-384", StringComparison.Ordinal);
		if (sha384Loc == -1)
			sha384Loc = input.IndexOf("sha384", StringComparison.Ordinal);
		int sha512Loc = input.IndexOf("sha-512", StringComparison.Ordinal);
		if (sha512Loc == -1)
			sha512Loc = input.IndexOf("sha512", StringComparison.Ordinal);
		int sha224Loc = input.IndexOf("sha-224", StringComparison.Ordinal);
		if (sha224Loc == -1)
            sha224Loc = input.IndexOf("sha224", StringComparison.Ordinal);

		int lowestLoc = sha1Loc;
		if(lowestLoc == -1)
			lowestLoc = Int32.MaxValue;
		if(md5Loc != -1)
			lowestLoc = Math.Min(lowestLoc, md5Loc);
		if(sha256Loc != -1)
			lowestLoc = Math.Min(lowestLoc, sha256Loc);
		if (sha384Loc != -1)
			lowestLoc = Math.Min(lowestLoc, sha384Loc);
		if (sha512Loc != -1)
			lowestLoc = Math.Min(lowestLoc, sha512Loc);
		if (sha224Loc != -1)
			lowestLoc = Math.Min(lowestLoc, sha224Loc);


		if(lowestLoc == -1)
			return defaultValue;
		else if(lowestLoc == sha1Loc)
			return "sha1";
		else if(lowestLoc == md5Loc)
			return "md5";
		else if(lowestLoc == sha256Loc)
			return "sha-256";
		else if(lowestLoc == sha384Loc)
			return "sha-384";
		else if(lowestLoc == sha512Loc)
			return "sha-512";
		else if(lowestLoc == sha224Loc)
			return "sha-224";
		else
			return defaultValue;

	}

	void ResolveMICAlgorithm()
	{
        // micAlgorithm is reset to 0 first so nothing carries over from the previous message. By
        // operator precedence the test is wk() != null || (x non-empty && hap non-empty), so a
        // signing certificate alone is enough; otherwise a receipt must be requested with options.
        // A hzo value outside the six names leaves 0.
        micAlgorithm = 0;
        if (wk() != null || !x.Equals("") && !hap.Equals(""))
		{
			//we actually sign, lets figure out how
            string temp = hzo.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (temp.Equals("sha1"))
			{
                micAlgorithm = 1;
			}
            else if (temp.Equals("md5"))
			{
                micAlgorithm = 2; 
			}
            else if (temp.Equals("sha-256"))
			{
                micAlgorithm = 4; 
			}
            else if (temp.Equals("sha-384"))
			{
                micAlgorithm = 5;
			}
            else if (temp.Equals("sha-512"))
			{
                micAlgorithm = 6;
			}
            else if (temp.Equals("sha-224"))
			{
                micAlgorithm = 3;
			}
		}
	}

	/// <summary>
	/// Log category names tested by n(); r also sets the initial logOptions.
	/// </summary>
	protected internal static string r = "all";

	protected internal static string J = "status";

	protected internal static string g = "errors";

	protected internal static string d = "request";

	protected internal static string hat = "payload";

	protected internal static string hau = "mdn";

	protected internal static string hav = "etag";

	/// <summary>
	/// Builds the timestamp banner written before MDN data in the log from NC.w("") and Jod.S().
	/// </summary>
	internal static string Lw()
	{
		string message = "";

		message += "---TIMESTAMP " + NC.w("") + " [" + Jod.S().ToString() + "]---\r\n";

		return message;
	}

	internal static string LL()
	{
		// UTC time in the "r" (RFC 1123) pattern with invariant culture, used for the Date header
		// when no custom Date is set.
		return DateTime.UtcNow.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo);
	}

	/// <summary>
	/// checkMIC set if the Message Integrity Check is verified
	/// checkMessageId set if the original Message-Id is verified
	/// </summary>
	void CheckDisposition(bool checkMIC, bool checkMessageId)
	{
		// Checks the Disposition value parsed from har.n() in a fixed order. "failed/" throws 600
		// to 602, "processed/error" throws 611 to 615, "processed/failure" throws 602, and text
		// without "processed" throws 611. Only after that come the MIC, the message id and, unless
		// allowMDNWarnings is set, the warnings. The disposition is passed to har.Y before any
		// check.
		Joi markers = new Joi();
		Ya.S(markers, har.n());

		String disposition = AsyncSmimeEngine.B(markers, "Disposition");
		har.Y(disposition);

		String temp = disposition.ToLower(CultureInfo.InvariantCulture);
		int i = temp.IndexOf("failed/", StringComparison.Ordinal);
		// The offsets 7 and 10 are the lengths of "failed/" and "processed/". The case-insensitive
		// search runs on temp, while the reported text comes from the original disposition.
		if (i != -1)
		{
			string error = JqY.KW(disposition, i+7);

			if (JqY.KQ(error, "Failure: unsupported format"))
			{
				throw new Jqo(600, "MDN Error: Unsupported signing protocol");
			}
			else if (JqY.KQ(error, "Failure: unsupported MIC-algorithms"))
			{
				throw new Jqo(601, "MDN Error: Unsupported MIC algorithms");
			}
			else
			{
				throw new Jqo(602, "MDN Error: " + error);
			}
		}

		i = temp.IndexOf("processed/error", StringComparison.Ordinal);
		if (i != -1)
		{
			string error = JqY.KW(disposition, i+10);

			if (JqY.KQ(error, "Error: decryption-failed"))
			{
				throw new Jqo(611, "MDN Error: Decryption failed.");
			}
			else if (JqY.KQ(error, "Error: authentication-failed"))
			{
				throw new Jqo(612, "MDN Error: Authentication failed.");
			}
			else if (JqY.KQ(error, "Error: integrity-check-failed"))
			{
				throw new Jqo(613, "MDN Error: Could not verify content integrity.");
			}
			else if (JqY.KQ(error, "Error: unexpected-processing-error"))
			{
				throw new Jqo(614, "MDN Error: Unexpected processing error.");
			}
			else
			{
				throw new Jqo(615, "MDN Error: " + error);
			}
		}

		i = temp.IndexOf("processed/failure", StringComparison.Ordinal);
		if (i != -1)
		{
			string error = JqY.KW(disposition, i+10);

			throw new Jqo(602, "MDN Error: " + error);
		}

		if (temp.IndexOf("processed", StringComparison.Ordinal) == -1)
		{
			throw new Jqo(611, "Unable to parse MDN. Disposition: " + disposition);
		}

		if (checkMIC) //true if wants to check the Message Integrity Check
		{
			// The header has the form "<value>, <alg>". The algorithm is trimmed and lowercased,
			// and an eight-character "sha2_" form is rewritten, so "sha2_256" becomes "sha-256".
			// It must match the micAlgorithm recorded at build time or by Yx, otherwise 524 is
			// thrown; JqY.UQ(s) must then equal the value exactly, otherwise 522.
			string mdnMIC = AsyncSmimeEngine.B(markers, "Received-Content-MIC");

			if (mdnMIC.Equals(""))
			{
				string message = "A Message Integrity Check was requested, but not provided in the MDN.";
				throw new Jqo(521, message);
			}

			int commaIdx = mdnMIC.IndexOf(',');
			if (commaIdx == - 1)
			{
				throw new Jqo(523, "Unable to parse Message Integrity Check.");
			}
			string mdnMICHashAlg = JqY.KW(mdnMIC, commaIdx + 1).Trim();
			mdnMICHashAlg = mdnMICHashAlg.ToLower(CultureInfo.InvariantCulture);

			string mdnMICBase64Hash = JqY.UO(mdnMIC, 0, commaIdx).Trim();
			
			string calculatedHash = "<not calculated for this algorithm>";

			if(mdnMICHashAlg.Length == 8 && mdnMICHashAlg.StartsWith("sha2_", StringComparison.Ordinal))
				mdnMICHashAlg = mdnMICHashAlg.Replace("sha2_", "sha-");

            if (JqY.KQ(mdnMICHashAlg, "sha1") || JqY.KQ(mdnMICHashAlg, "sha-1"))
			{
				if (s == null || !(micAlgorithm == 1))
				{
					string message = "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
					throw new Jqo(524, message);
				}
				calculatedHash = JqY.UQ(s);
			}
			else if (JqY.KQ(mdnMICHashAlg, "md5"))
			{
				if (s == null || !(micAlgorithm == 2))
				{
					string message = "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
					throw new Jqo(524, message);
				}
				calculatedHash = JqY.UQ(s);
			}
            else if (JqY.KQ(mdnMICHashAlg, "sha-256") || JqY.KQ(mdnMICHashAlg, "sha256"))
			{
				if(s == null || !(micAlgorithm == 4))
				{
					string message = "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
					throw new Jqo(524, message);
				}
				calculatedHash = JqY.UQ(s);
            }
            else if (JqY.KQ(mdnMICHashAlg, "sha-384") || JqY.KQ(mdnMICHashAlg, "sha384"))
            {
				if(s == null || !(micAlgorithm == 5))
				{
					string message = "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
					throw new Jqo(524, message);
				}
				calculatedHash = JqY.UQ(s);
			}
            else if (JqY.KQ(mdnMICHashAlg, "sha-512") || JqY.KQ(mdnMICHashAlg, "sha512"))
            {
				if(s == null || !(micAlgorithm == 6))
				{
					string message = "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
					throw new Jqo(524, message);
				}
				calculatedHash = JqY.UQ(s);
			}
            else if (JqY.KQ(mdnMICHashAlg, "sha-224") || JqY.KQ(mdnMICHashAlg, "sha224"))
			{
				if(s == null || !(micAlgorithm == 3))
				{
					string message = "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
					throw new Jqo(524, message);
				}
				calculatedHash = JqY.UQ(s);
			}
			else
			{
				string message = "Unsupported " + mdnMICHashAlg + " hashing algorithm used.";
				throw new Jqo(524, message);
			}

			if (!(calculatedHash.Equals(mdnMICBase64Hash)))
			{
				string message = "The Message Integrity Check returned by the server is incorrect. Expected: " + calculatedHash + "; Received : " + mdnMICBase64Hash;
				throw new Jqo(522, message);
			}
		}

		if (checkMessageId == true)
		{
			string originalMessageId = AsyncSmimeEngine.B(markers, "Original-Message-ID");

			// Angle brackets around the returned id are removed before the exact comparison with
			// hbd, so "<abc>" matches an hbd of "abc".
			if (originalMessageId.StartsWith("<", StringComparison.Ordinal))
			{
				originalMessageId = JqY.KW(originalMessageId, 1);
			}

			if (originalMessageId.EndsWith(">", StringComparison.Ordinal))
			{
				originalMessageId = JqY.UO(originalMessageId, 0, originalMessageId.Length - 1);
			}

			if (!(originalMessageId.Equals(hbd)))
			{
				string message = "The Message ID returned by the server does not match. Expected: " + hbd + "; Received: " + originalMessageId;
				throw new Jqo(522, message);
			}
		}

		if (!(allowMDNWarnings))
		{
			// Only duplicate-document passes. An authentication-failed warning throws 621, any
			// other warning throws 622, and none of this runs when allowMDNWarnings is true.
			int j = temp.IndexOf("processed/warning", StringComparison.Ordinal);
			if (j != -1)
			{
				string warning = JqY.KW(disposition, j+10);

				if (JqY.KQ(warning, "Warning: duplicate-document"))
				{
					//no exception, this is not a problematic warning
				}
				else if (JqY.KQ(warning, "Warning: authentication-failed, processing continued"))
				{
					string message = "MDN Warning: Authentication failed, processing continued by receiver.";
					throw new Jqo(621, message);
				}
				else
				{
					throw new Jqo(622, "MDN Warning: " + warning);
				}
			}
		}
	}

	/// <summary>
	/// Reads the whole file into memory in 4096-byte chunks, closes it even on failure, and splits
	/// it at the first JY.g: headers before it, body after it. Finding the separator at position 0
	/// or not at all throws 305, as does any read failure that is not a Jqo; YW then parses the
	/// result.
	/// </summary>
	async System.Threading.Tasks.Task LoadMDNFile(string mdnFile)
	{
		JaJ fileStream = null;

		Jqz byteStreamMDNFile = new Jqz();

		int endOfHeaders;

		try
		{
			try
			{
				fileStream = new Jaw(mdnFile);

				byte[] temp = new byte[4096];

				int numRead = await fileStream.WG(temp);

				while (numRead > 0)
				{
					byteStreamMDNFile.k(temp, 0, numRead);
					numRead = await fileStream.WG(temp);
				}
			}
			catch (Jqo)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new Jqo(305, "Failed to process MDN file (" + Jqo.B(e) + ").");
			}
		}
		finally
		{
			if (fileStream != null)
			{
				try
				{
					fileStream.QN();
					fileStream = null;
				}
				catch (Exception)
				{
				}
			}
		}

		endOfHeaders = byteStreamMDNFile.z(JY.g);

		if (endOfHeaders > 0)
		{
			String MDNHeaders;
			byte[] MDNBody;
			MDNHeaders = JqY.Uj(byteStreamMDNFile.C(0, endOfHeaders));
			MDNBody = byteStreamMDNFile.nP(endOfHeaders + JY.g.Length);
			YW(new JBu(MDNHeaders, MDNBody, false));
		}
		else
		{
			throw new Jqo(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
		}
	}

	/// <summary>
	/// Runs VerifyReceiptCore with the MIC check left on; Lc is the caller that turns it off.
	/// </summary>
	async System.Threading.Tasks.Task VerifyReceipt(bool asyncMDN)
	{
		await VerifyReceiptCore(asyncMDN, false);
	}

	/// <summary>
	/// Stores failures in error instead of throwing, so the InSitu status files are still written
	/// and verifyingAsyncMDN is reset before the error is rethrown. The content-type check for
	/// signed receipts throws immediately.
	/// </summary>
	async System.Threading.Tasks.Task VerifyReceiptCore(bool asyncMDN, bool skipMICCheck)
	{
		Jqo error = null;

		verifyingAsyncMDN = asyncMDN;

		if (n(hau))
		{
            hax.M(".log", Lw());
            hax.w(".mdn", JqY.Ux(har.o() + "\r\n"));
            hax.w(".mdn", har.B());
		}

		// By operator precedence, a receipt is expected when checking an async MDN, or when x is
		// set and p is empty. A signed one is expected when hap also contains
		// signed-receipt-protocol. The MIC is checked only for a signed receipt, with
		// signed-receipt-micalg in hap and skipMICCheck false; with the default hap, x set and p
		// empty, all three conditions hold.
		bool receiptExpected = asyncMDN || !(this.x.Equals("")) && p.Equals("");
		bool checkDigestInfo = receiptExpected && (!(hap.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) == -1));

		bool checkMIC = (!skipMICCheck && har.X()) & checkDigestInfo 
			&& (!(hap.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-micalg", StringComparison.Ordinal) == -1));

		if (har.X()) //then signed
		{
			string mdnContentType = har.w();
			if (!(JqY.KQ(mdnContentType, "application/pkcs7-signature")) && !(JqY.KQ(mdnContentType, "application/x-pkcs7-signature")))
			{
				string message = "The receipt is signed with an unsupported signature format: " + har.w();
				throw new Jqo(502, message);
			}

			// The verifier trusts haz and the rollover certificate when either is set, or else the
			// first encryption certificate. When there is no haz, no rollover certificate and no
			// certificate found by the verifier, and acceptAnySignerCert is false, 532 is
			// recorded. Any Jqo raised during verification is also recorded as 532.
			try
			{
				receiptVerifier = new Jhr(this, biz, new Jae(), true);
				receiptVerifier.O(base.O());
				receiptVerifier.RR(normalizeMIC);
				receiptVerifier.R(acceptAnyHashAlgorithm);
                receiptVerifier.Y(requiredSignatureAlgorithms);

				Joi extCerts = new Joi();

				if (this.haz != null || rolloverReceiptSignerCert != null)
				{
					if (this.haz != null)
						extCerts.Add(this.haz);
					if (rolloverReceiptSignerCert != null)
						extCerts.Add(rolloverReceiptSignerCert);
				}
				else if (hbp.B().Count > 0)
				{
					extCerts.Add(hbp.B()[0]);
				}

				receiptVerifier.z(extCerts);

				await receiptVerifier.Y(har.o(), new JaB(har.B()));

				if (haz == null && this.rolloverReceiptSignerCert == null && receiptVerifier.L() == null && this.acceptAnySignerCert == false)
				{
					string message = "Signature could be verified using the certificate included in the response, " + "but authenticity could not be established.";
					error = new Jqo(532, message);
				}
				// haz is replaced by the certificate the verifier reports, even when that value is
				// null.
				haz = receiptVerifier.L();
			}
			catch (Jqo e)
			{
				string message = "The receipt signature could not be verified: " + e.S();
				error = new Jqo(e, 532, message);
			}
		}
		else if (checkDigestInfo)
		{
			string message = "The receipt was unsigned, and a signed receipt was expected.";
			error = new Jqo(531, message);
		}

		// The disposition is checked only when the signature step passed and har.n() is non-empty,
		// and only if an MDN was requested or this is an async check. When har.n() is empty and a
		// receipt was expected, 533 is recorded.
		if (error == null)
		{
			if (har.n().Length > 0)
			{
				if (!(x.Equals("")) | asyncMDN)
				{
					try
					{
						CheckDisposition(checkMIC, true);
					}
					catch (Jqo e)
					{
						error = e;
					}
				}
			}
			else if (receiptExpected)
			{
				string message = "An MDN was expected in the HTTP reply, but was not returned.";
				error = new Jqo(533, message);
			}
		}

		// The logged value is hce == null, so "True" means no InSitu test is running.
		h += "[AS2Sender] Doing InSitu? " + (hce == null).ToString() + "\r\n";

        string tempAS2Error = (error == null) ? "" : error.S();
		// Receipt status files are written only when a receipt was expected, containing the error
		// text, or "" on success.
		if (hce != null & receiptExpected)
		{
			S(tempAS2Error, hce.d.P, true);
			S(tempAS2Error, hce.d.I, true);
			if (hce.d.e != null)
			{
				S(tempAS2Error, hce.d.e, false);
			}
		}

        // The condition equals hce != null && (asyncMDN || p empty || hap empty). A synchronous
        // send that asked for an asynchronous MDN therefore leaves the final status and the file
        // move to the later asynchronous check.
        if (hce != null && (!(!asyncMDN && !p.Equals("")) || hap.Equals("")))
		{
            //its either what we requested or it is an error
			S(tempAS2Error, hce.P, false);
			h += "[AS2Sender, InSitu] Results of moving file: " + hcf.JM(hce);
		}
        
        verifyingAsyncMDN = false;
		if (error != null)
			throw error;
	}

	/// <summary>
	/// Adds or replaces a custom header.
	/// </summary>
	public async System.Threading.Tasks.Task V(string name, string value)
	{
		// Finds the header with the list's own IndexOf, not the JqY.KQ comparison Ym uses. A new
		// name is appended to both lists; for an existing name only the value at that index is
		// replaced.
		int i = customHeaderNames.IndexOf(name);

		if (i == -1)
		{
			customHeaderNames.Add(name);
			customHeaderValues.Add(value);
		}
		else
		{
			customHeaderValues.k(value, i);
		}
	}

    public async System.Threading.Tasks.Task Ld()
    {
        oB cp = null;
        if (this.har == null)
        {
            throw new Jqo(533, "No MDN was specified.");
        }
        else if (!(I.Equals("")))
        {
            try
            {
                hbc = har.V();
                if (hashLogNames)
                {
                    hbc = AsyncAs2SenderEngine.pU(hbc);
                }
                Jox tempHasher = new Jox(I, hbc);

                // IsInAsyncMDNInfoDir keeps a name taken from the received MDN, such as one
                // containing "..", from resolving outside I. A missing or outside file raises 615,
                // which the surrounding catch rethrows as 614 carrying that text.
                if (IsInAsyncMDNInfoDir(hbc) && tempHasher.j())
                {
                    cp = new oB(null, this);
                    cp.ik(true);

                    await cp.iF(tempHasher.fv());

                    if (cp.BB("/AsyncMDNVerificationData/CustomData"))
                    {
                        customData = cp.yf();
                    }

                    cp.Bi("/AsyncMDNVerificationData/OriginalContentMIC");
                    string temp = cp.yf();
                    if (temp != null)
                    {
                        Yx(temp);
                    }

                    cp.Bi("/AsyncMDNVerificationData/OriginalMDNOptions");
                    temp = cp.yf();
                    if (temp != null)
                    {
                        YY(temp);
                    }
                    cp = null;
                }
                else
                {
                    string where = "The AysncMDNInfoDir was set, but the file corresponding to the incoming message could not be found. Please set the OriginalContentMIC and OriginalMDNOptions and try again.";
                    throw new Jqo(615, where);
                }
            }
            catch (Exception e)
            {
                throw new Jqo(614, Jqo.B(e));
            }
        }

        h += "[AS2Sender] VerifyReceipt called.\r\n";
        h += "[AS2Sender] AS2From: " + han + "\r\n";
        h += "[AS2Sender] AS2To: " + hao + "\r\n";
        if (hce != null)
        {
            h += "[AS2Sender, InSitu] There is a current InSitu test. \r\n";
        }
        else
        {
            h += "[AS2Sender] There is not a current InSitu test.\r\n";
        }

        if (!(hax.j()) && !(hax.S()))
        {
            hax.cE();
        }

        if (n(J))
        {
            hax.M(".log", "MDN verification requested.\r\n");
            hax.M(".log", "Original message Id: " + har.V() + "\r\n");
            if (!(ww() == null) && !(ww().Equals("")))
            {
                hax.M(".log", "Original message MIC: " + ww() + "\r\n");
            }
            hax.M(".log", "MDN Options: " + hap + "\r\n");
        }

        // Failures are logged to .err and .log before being rethrown; an exception that is not a
        // Jqo is wrapped in one.
        try
        {
            await VerifyReceipt(true);
            if (n(J))
            {
                hax.M(".log", "The receipt was successfully verified.");
            }
        }
        catch(Exception e)
        {
            if (n(g))
            {
                hax.M(".err", "FAILURE: " + Jqo.B(e));
            }

            if (n(J))
            {
                hax.M(".log", "FAILURE: " + Jqo.B(e));
            }
            if(e is Jqo)
                throw;
            throw new Jqo(e);
        }

    }
    /// <summary>
    /// Sends a certificate exchange request; cemMode 1 makes BuildMessage build the CEM body
    /// instead of the EDI data. Every CEM detail must pass BF() before anything is built, and
    /// cemMode returns to 0 in finally so later sends are normal.
    /// </summary>
    public async System.Threading.Tasks.Task pB(string id)
    {
        Joi cems = null;

        cemMode = 1; 

        try
        {
            cemData.k(id);
            cems = cemData.R();

            for (int i = 0; i < cems.Count; i++)
            {
                JJa cem = (JJa) cems[i];
                if (!(cem.BF()))
                    throw new Jqo(0, "Missing certificate information for the CEMDetail object at index " + i.ToString() + ".");
            }
            JaJ answer = await Lb();
            await SendMessage(answer);
        }
        finally
        {
            cemMode = 0;
        }
    }
    /// <summary>
    /// Sends a certificate exchange response in cemMode 2. An id for which JqY.bL is true throws
    /// 619 first, and every detail must pass Bc().
    /// </summary>
    public async System.Threading.Tasks.Task pY(string id)
    {
        Joi custom = null;

        if (JqY.bL(id))
            throw new Jqo(619, "Invalid request id.");

        cemMode = 2;
        try
        {
            cemData.k(id);
            custom = cemData.R();

            for (int i = 0; i < custom.Count; i++)
            {
                JJa cem = (JJa) custom[i];
                if (!(cem.Bc()))
                    throw new Jqo(0, "Missing certificate information for the CEMDetail object at index " + i.ToString() + ".");
            }
            JaJ answer = await Lb();
            await SendMessage(answer);
        }
        finally
        {
            cemMode = 0;
        }
    }
	/// <summary>
	/// Loads and logs as Ld does, but verifies with the MIC check off and returns the MIC value
	/// from the MDN's Received-Content-MIC header: the trimmed text before the first comma. A
	/// missing header throws 521 and a value without a comma throws 523. The headers are parsed
	/// into the base field dul.
	/// </summary>
	internal async System.Threading.Tasks.Task<string> Lc()
	{
		oB cp = null;

		if (this.har == null)
		{
			throw new Jqo(533, "No MDN was specified.");
		}
		else if (!(I.Equals("")))
		{
			try
			{
				hbc = har.V();
				if (hashLogNames)
				{
					hbc = AsyncAs2SenderEngine.pU(hbc);
				}
				Jox tempHasher = new Jox(I, hbc);

				if (IsInAsyncMDNInfoDir(hbc) && tempHasher.j())
				{
					cp = new oB(null, this);
					cp.ik(true);

					await cp.iF(tempHasher.fv());

					if (cp.BB("/AsyncMDNVerificationData/CustomData"))
					{
						customData = cp.yf();
					}

					cp.Bi("/AsyncMDNVerificationData/OriginalContentMIC");
					string temp = cp.yf();
					if (temp != null)
					{
						Yx(temp);
					}

					cp.Bi("/AsyncMDNVerificationData/OriginalMDNOptions");
					temp = cp.yf();
					if (temp != null)
					{
						YY(temp);
					}
					cp = null;
				}
				else
				{
					string where = "The AysncMDNInfoDir was set, but the file corresponding to the incoming message could not be found. Please set the OriginalContentMIC and OriginalMDNOptions and try again.";
					throw new Jqo(615, where);
				}
			}
			catch (Exception e)
			{
				throw new Jqo(614, Jqo.B(e));
			}
		}

        h += "[AS2Sender] VerifyReceipt called.\r\n";
        h += "[AS2Sender] AS2From: " + han + "\r\n";
        h += "[AS2Sender] AS2To: " + hao + "\r\n";
        if (hce != null)
        {
            h += "[AS2Sender, InSitu] There is a current InSitu test. \r\n";
        }
        else
        {
            h += "[AS2Sender] There is not a current InSitu test.\r\n";
        }
        
        if (!(hax.j()) && !(hax.S()))
        {
            hax.cE();
        }

        if (n(J))
        {
            hax.M(".log", "MDN verification requested.\r\n");
            hax.M(".log", "Original message Id: " + har.V() + "\r\n");
            if (!(ww() == null) && !(ww().Equals("")))
            {
                hax.M(".log", "Original message MIC: " + ww() + "\r\n");
            }
            hax.M(".log", "MDN Options: " + hap + "\r\n");
        }

        try
        {
            await VerifyReceiptCore(true, true);
            
            if (n(J))
            {
                hax.M(".log", "The receipt was successfully verified.");
            }
        }
        catch(Exception e)
        {
            if (n(g))
            {
                hax.M(".err", "FAILURE: " + Jqo.B(e));
            }

            if (n(J))
            {
                hax.M(".log", "FAILURE: " + Jqo.B(e));
            }
            if(e is Jqo)
                throw;
            throw new Jqo(e);
        }
            
     
        Ya.S(dul, har.n());

        string mdnMIC = AsyncSmimeEngine.B(dul, "Received-Content-MIC");

        if (mdnMIC.Equals(""))
        {
            string message = "A Message Integrity Check was requested, but not provided in the MDN.";
            throw new Jqo(521, message);
        }

        int commaIdx = mdnMIC.IndexOf(',');
        if (commaIdx == - 1)
        {
            throw new Jqo(523, "Unable to parse Message Integrity Check.");
        }
        string mdnMICHashAlg = JqY.KW(mdnMIC, commaIdx + 1).Trim();
        mdnMICHashAlg = mdnMICHashAlg.ToLower(CultureInfo.InvariantCulture);


        return JqY.UO(mdnMIC, 0, commaIdx).Trim();
	}

	/// <summary>
	/// Looks up the InSitu test for the current pair, passing the recipient first; the AS1 subclass
	/// overrides this with its own addresses.
	/// </summary>
	protected internal virtual ex yc()
	{
		return o(hao, han);
	}

	private bool IsInAsyncMDNInfoDir(string fileName)
	{
		try
		{
			string baseDir = System.IO.Path.GetFullPath(I);
			if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
			{
				baseDir += System.IO.Path.DirectorySeparatorChar;
			}
			string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(I, fileName));
			return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		}
		catch (Exception)
		{
			return false;
		}
	}

    internal ex o(string inputAS2To, string inputAS2From)
    {
        // h is passed by reference, so the lookup can add its own notes to the debug text.
        return AsyncAs2ReceiverEngine.R(inputAS2To, inputAS2From, false, hcf, ref this.h);
    }

	/// <summary>
	/// Builds a new eL from the configured InSitu directories on each call, then asks yc for a test
	/// that matches the ids just parsed. When the test's p is non-empty, the file it names under af
	/// is loaded as haz.
	/// </summary>
	private void SetupInSitu()
	{
		// set the 3 standard input dirs
		// Set up InSituInfo for use.
		hcf = new eL();
		hcf.B(this.aq);
		hcf.M(this.af);
		hcf.w(al);
		hcf.g(aO);
		hcf.t(aI);
		hcf.L(ay);

		hcf.P(this.aU);
		// process incoming message looking for a test
        hce = yc();

        if (hce != null)
        {
            this.h += "[AS2Sender, InSitu] Found an InSitu test request.\r\n";
            if (hce.p != null && hce.p != "")
            {
                haz = new No(System.IO.Path.Combine(this.af, hce.p));
            }
        }
	}
	#endregion
	#region New Methods

    /// <summary>
    /// Loads the MDN from the asynchronous MDN information.
    /// </summary>
    public virtual async System.Threading.Tasks.Task Lk()
    {
		// The reader's g() and V() are wrapped in a JBu and passed to YW, so the same parsing,
		// InSitu setup and 611 failures apply.
		JPz reader = new JPz(asyncMDNInfo);
        YW(new JBu(reader.g(), reader.V(), false));
    }

	public static string M(string target, string find, string replace)
	{
        return target.Replace(find, replace);
	}

    /// <summary>
    /// Unfolds folded header lines.
    /// </summary>
    /// <returns></returns>
	public static string pp(string value)
	{ 
		// Unfolds header lines by removing each CRLF that comes before a space or tab, so "a\r\n
		// b" becomes "a b". BuildMessage applies this to the headers hbp.R returns.
		string temp = M(value, "\r\n ", " ");
		return M(temp, "\r\n\t", "\t");
	}

    /// <summary>
    /// Make a value a quoted string
    /// </summary>
    /// <returns></returns>
	public static string pD(string value)
	{
		// Quotes only when the value has a space, backslash or double quote. Backslashes are
		// escaped before quotes, because the other order would double the backslashes added for
		// the quotes. For example, a"b becomes "a\"b", and abc is returned unchanged.
		if (value == null || value.Length == 0)
		{
			return value;
		}

		int indexOf = value.IndexOf(" ", StringComparison.Ordinal);
		int indexBackslash = value.IndexOf("\\", StringComparison.Ordinal);
		int indexQuote = value.IndexOf("\"", StringComparison.Ordinal);

		if (indexOf == -1 && indexBackslash == -1 && indexQuote == -1)
		{
			return value;
		}

		string temp = M(value, "\\", "\\\\");

		temp = M(temp, "\"", "\\\""); // add quote to beginning and end

		return ("\"" + temp + "\"");
	}

    /// <summary>
    /// Reverse process of addQuotedString
    /// </summary>
    /// <returns></returns>
	public static string px(string value)
	{
		// Undoes pD for values whose first character is '"': UO gives the text between the quotes,
		// \" is turned back into a quote, and then \\ into a backslash. A value without a leading
		// quote, null or empty, is returned unchanged. YW uses this on the AS2 ids.
		if (value == null || value.Length == 0)
		{
			return value;
		}

		if (value[0] != '"')
		{
			return value; // not a quoted value
		}

		string temp = value.Trim();

		bool hasEndQuote = (value[value.Length - 1] == '"');

		if (hasEndQuote)
		{
			temp = JqY.UO(temp, 1, temp.Length - 1);
		}
		else
		{
			temp = JqY.UO(temp, 1, temp.Length);
		}

		temp = M(temp, "\\\"", "\"");

		temp = M(temp, "\\\\", "\\");

		return temp;
	}

	protected internal virtual string Ih()
	{
        return han;
	}

	protected internal virtual string IZ()
	{
		return hao;
	}

	/// <summary>
	/// Handles named settings: when mx() is true the value is read, otherwise it is written.
	/// Data-Dir and the InSitu directory names only write. DebugInfo, InSitu-Originator and
	/// InSitu-Recipient return a value in either mode. For MessageHeaders, CEMRequestId and
	/// MDNDisposition the read test is part of the match, so a write falls through to base.U with
	/// any other unlisted name.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task<string> U(Jqu args)
	{
		string temp;
		if (args.mQ("AS2Version"))
		{
			if (args.mx())
			{
				temp = this.L();
			}
			else
			{
				D(args.mp());
				temp = "";
			}
			return temp;
		}
		else if (args.mQ("AuthScheme"))
		{
			if (args.mx())
			{
				temp = sq().ToString();
			}
			else
			{
				pm(args.mZ());
                temp = "";
			}
			return temp;
		}
		else if (args.mQ("BinarySignature"))
		{
			if (args.mx())
			{
				temp = binarySignature.ToString();
			}
			else
            {
				binarySignature = args.mh();
                temp = "";
			}
			return temp;
		}
		else if (args.mQ("Data-Dir"))
		{
            this.aq = args.mp();
            return "";
		}
		else if (args.mQ("DebugInfo"))
		{
			temp = h;
            return temp;
		}
		else if (args.mQ("AcceptAnySignerCert"))
		{
			if (args.mx())
			{
				temp = wy().ToString();
			}
			else
			{
				this.Yh(args.mh());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("FollowRedirects"))
		{
			if (args.mx())
			{
				temp = cP().ToString();
			}
			else
			{
				pT(args.mZ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("From"))
		{
			if (args.mx())
			{
				temp = KT();
			}
			else
			{
				Ks(args.mJ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("GetSSLUrl"))
		{
			if (args.mx())
			{
				temp = "";
			}
			else
			{
				await q(args.mJ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("InSitu-Archive-Dir"))
		{
			this.aI = args.mp();
            return "";
		}
		else if (args.mQ("InSitu-File"))
		{
			// The InSitu id and directories are copied into a new eL now, so InSitu-MyId and the
			// directory settings must be written before InSitu-File; JB then parses the file.
			hcf = new eL();
			// turn it back on
			this.hcf.P(this.aU);
			this.hcf.B(this.aq);
			hcf.M(this.af);
			hcf.w(this.al);
			hcf.g(this.aO);
			hcf.t(this.aI);
			hcf.L(this.ay);

			hcf.JB(args.mp());
			h += "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + hcf.bpj;
			return "";
		}
		else if (args.mQ("InSitu-Log-Dir"))
		{
			this.ay = args.mp();
            return "";
		}
		else if (args.mQ("InSitu-MyId"))
		{
			this.aU = args.mp();
            return "";
		}
		else if (args.mQ("InSitu-Originator"))
		{
			// Needs an earlier InSitu-File, because hcf is used directly.
			temp = this.hcf.M();
            return temp;
		}
		else if (args.mQ("InSitu-Payload-Dir"))
		{
			this.al = args.mp();
            return "";
		}
		else if (args.mQ("InSitu-Recipient"))
		{
			temp = this.hcf.S();
            return temp;
		}
		else if (args.mQ("InSitu-Request-Dir"))
		{
			this.af = args.mp();
            return "";
		}
		else if (args.mQ("InSitu-Start"))
		{
			h += "[AS2Sender, InSitu] Starting InSitu test.";

			// InSitu-Start without an earlier InSitu-File throws Jqo 0; otherwise hcf.Jw runs the
			// test, and its result is returned.
			if (hcf == null)
			{
				throw new Jqo(0, "InSituInfo is null.");
			}
			temp = this.hcf.Jw(this);
            return temp;
		}
		else if (args.mQ("InSitu-Status-Dir"))
		{
			this.aO = args.mp();
            return "";
		}
		else if (args.mQ("LogOptions"))
		{
			if (args.mx())
			{
				temp = q();
			}
			else
			{
				// Lowercased so that the ordinal tests in n() match the lowercase category names;
				// "Status" is stored as "status".
				t(args.mp().ToLower(CultureInfo.InvariantCulture));
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("Password"))
		{
			if (args.mx())
			{
				temp = sm();
			}
			else
			{
				pq(args.mJ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("PostToFile"))
		{
			if (args.mx())
			{
				temp = "";
			}
			else
			{
                // A value such as "out.req;cemreq" is split at the first ';' into the file name
                // and a tag, unless the ';' is at position 0. A tag of "cemreq" selects cemMode 1
                // and "cemres" selects 2, compared with JqY.KQ. cemMode returns to 0 even when the
                // post fails.
                string fileName = args.mp();
                string tag = "";
                int i = fileName.IndexOf(";", StringComparison.Ordinal);
                // if url;cemreq or url;cemres, we want to handle the URL part and post to the specific URL.
                // thats the only way we know if it is a pubcert request
                if(i > 0)
                {
                    tag = JqY.KW(fileName, i+1);
                    fileName = JqY.UO(fileName, 0, i);
                }

                if(JqY.KQ(tag, "cemreq"))
                    cemMode = 1;
                else if(JqY.KQ(tag, "cemres"))
                    cemMode = 2;

                try
                {
                    await PostToFile(fileName);
                }
                finally
                {
                    cemMode = 0;
                }
				temp = "";
			}
            return temp;
		}
		else if (args.mQ("IncludeHeaders"))
		{
			if (args.mx())
			{
				temp = includeHeaders == true ? "True": "False";
			}
			else
			{
				includeHeaders = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("MDNFile"))
		{
			if (args.mx())
			{
				temp = "";
			}
			else
			{
				// A write loads the file and runs YW; a read returns "".
				await LoadMDNFile(args.mp());
                temp = "";
			}
            return temp;

		}
		else if (args.mQ("MessageHeaders") && args.mx())
		{
			temp = messageHeaders;
			return temp;
		}
		else if (args.mQ("Subject"))
		{
			if (args.mx())
			{
				temp = wX();
			}
			else
			{
				YL(args.mJ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("User"))
		{
			if (args.mx())
			{
				temp = sb();
			}
			else
			{
				pJ(args.mJ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("UserAgent"))
		{
			if (args.mx())
			{
				temp = sT();
			}
			else
			{
				py(args.mJ());
                temp = "";
			}
            return temp;

		}
		else if (args.mQ("EncodedMessageId"))
		{
			if (args.mx())
			{
				temp = hbc;
			}
			else
			{
				hbc = args.mJ();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("HashLogNames"))
		{
			if (args.mx())
			{
				temp = hashLogNames.ToString();
			}
			else
			{
				hashLogNames = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("QuoteEncodedMessageId"))
		{
			if (args.mx())
			{
				temp = quoteEncodedMessageId.ToString();
			}
			else
			{
				quoteEncodedMessageId = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("EncodeToTempDir"))
		{
			if (args.mx())
			{
				temp = encodeToTempDir;
			}
			else
			{
				encodeToTempDir = args.mJ();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("LogFilename"))
		{
			if (args.mx())
			{
				temp = wp();
			}
			else
			{
                YI(args.mJ());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("SendContentTransferEncoding"))
		{
			if (args.mx())
			{
				temp = sendContentTransferEncoding.ToString();
			}
			else
			{
				sendContentTransferEncoding = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("CompressFirst"))
		{
			if (args.mx())
			{
				temp = hbp.V().ToString();
			}
			else
			{
				hbp.z(args.mh());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("UsePSS"))
		{
			if (args.mx())
			{
				temp = hbp.GM().ToString();
			}
			else
			{
				hbp.RL(args.mh());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("LogDebug"))
		{
			if (args.mx())
			{
				temp = hax.yT().ToString();
			}
			else
			{
				hax.C(args.mh());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("LogHeadersToSeparateFile"))
		{
			if (args.mx())
			{
				temp = logHeadersToSeparateFile.ToString();
			}
			else
			{
				logHeadersToSeparateFile = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("CEMRequestId") && args.mx())
		{
			// Read-only: a write falls through to the base class.
			temp = cemData.Y();
			return temp;
		}
		else if (args.mQ("CEMNormalizeIssuer"))
		{
			if (args.mx())
			{
				temp = cemData.X().ToString();
			}
			else
			{
				cemData.R(args.mh());
                temp = "";
			}
            return temp;

		}
		else if (args.mQ("SSLAcceptServerCertType"))
		{
			if (args.mx())
			{
				temp = sslAcceptServerCertType.ToString();
			}
			else
			{
				sslAcceptServerCertType = args.mZ();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("ReceiptSignerCertType"))
		{
			if (args.mx())
			{
				temp = receiptSignerCertType.ToString();
			}
			else
			{
				receiptSignerCertType = args.mZ();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("CustomData"))
		{
			if (args.mx())
			{
				temp = customData;
			}
			else
			{
				customData = args.mJ();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("MDNDisposition") && args.mx())
		{
			// Returns "" when no MDN has been set.
			temp = har == null ?  "": har.F();
			return temp;
		}
		else if (args.mQ("AllowMDNWarnings"))
		{
			if (args.mx())
			{
				temp = allowMDNWarnings.ToString();
			}
			else
			{
				allowMDNWarnings = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("WrapDigestInfo"))
		{
			if (args.mx())
			{
				temp = hbp.z().ToString();
			}
			else
			{
				hbp.RR(args.mh());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("UseOAEP"))
		{
			if (args.mx())
			{
				temp = hbp.n().ToString();
			}
			else
			{
				hbp.n(args.mh());
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("NormalizeMIC"))
		{
			if (args.mx())
			{
				temp = normalizeMIC.ToString();
			}
			else
			{
				normalizeMIC = args.mh();
                temp = "";
			}
            return temp;
		}
		else if (args.mQ("RSAHashAlgorithm") || args.mQ("OAEPRSAHashAlgorithm"))
		{
			if (args.mx())
			{
				temp = wG();
			}
			else
			{
				Yt(args.mp());
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("MGF1HashAlgorithm") || args.mQ("OAEPMGF1HashAlgorithm"))
		{
			if (args.mx())
			{
				temp = wE();
			}
			else
			{
				YQ(args.mp());
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("OAEPParams"))
		{
			if (args.mx())
			{
				temp = wq();
			}
			else
			{
				Ys(args.mp());
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("ApplyB64Encoding"))
		{
			if (args.mx())
			{
				temp = hbk.ToString();
			}
			else
			{
				hbk = args.mh();
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("AcceptAnyHashAlgorithm"))
		{
			if (args.mx())
			{
				temp = acceptAnyHashAlgorithm.ToString();
			}
			else
			{
				acceptAnyHashAlgorithm = args.mh();
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("RequiredSignatureAlgorithms"))
		{
			if (args.mx())
			{
				temp = requiredSignatureAlgorithms;
			}
			else
			{
                requiredSignatureAlgorithms = args.mp();
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("UseQuotesInHeaders"))
		{
			if (args.mx())
			{
				temp = useQuotesInHeaders.ToString();
			}
			else
			{
				useQuotesInHeaders = args.mh();
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("LazyCreateLogFile"))
		{
			if (args.mx())
			{
				temp = hax.ci().ToString();
			}
			else
			{
                hax.R(args.mh());
                temp = "";
			}

			return temp;
		}
		else if (args.mQ("IgnoreLoggingErrors"))
		{
			if (args.mx())
			{
				temp = hax.a().ToString();
			}
			else
			{
				hax.g(args.mh());
                temp = "";
			}

			return temp;
		}
		else
		{
			return await base.U(args);
		}
	}

	/// <summary>
	/// Reads the whole encoded message so that its length is known. With no temp directory the data
	/// is held in memory, read 65536 bytes at a time. Otherwise it goes in 4096-byte chunks to a
	/// new temp file in encodeToTempDir, and a stream over that file is returned. encodedLength
	/// receives the byte count, the input is closed in finally, and an IOException becomes 751.
	/// </summary>
	async System.Threading.Tasks.Task<JaJ> BufferMessage(JaJ outgoingMessage)
	{
		JaJ tempOutStream = null;
		int numBytesRead = 0;

        encodedTempFile = null;
        encodedLength = 0;

		try
		{
			if (encodeToTempDir == null || (((encodeToTempDir.Length == 0))))
			{
				Jqz temp = new Jqz();
				byte[] tempByteArr = new byte[65536];

				while ((numBytesRead = await outgoingMessage.k(tempByteArr, 0, tempByteArr.Length)) > 0)
				{
					temp.k(tempByteArr, 0, numBytesRead);
                    encodedLength += numBytesRead;
				}

				return new JaB(temp.w(), 0, temp.D());
			}
			else
			{
				// The file is kept in encodedTempFile so SendMessage or PostToFile can delete it
				// after use.
				encodedTempFile = Jox.H(encodeToTempDir);

				tempOutStream = new Jad(encodedTempFile, false);

				byte[] tempByteArr = new byte[4096];

				while ((numBytesRead = await outgoingMessage.k(tempByteArr, 0, tempByteArr.Length)) > 0)
				{
					await tempOutStream.Al(tempByteArr, 0, numBytesRead);
                    encodedLength += numBytesRead;
				}

				await tempOutStream.t();
				tempOutStream.QN();

				return new Jaw(encodedTempFile);
			}
		}
		catch (IOException e)
		{
			throw new Jqo(751, Jqo.B(e));
		}
		finally
		{
			if (tempOutStream != null)
			{
				try
				{
					tempOutStream.QN();
					tempOutStream = null;
				}
				catch (IOException)
				{
				}
			}
			if (outgoingMessage != null)
			{
				try
				{
					outgoingMessage.QN();
					outgoingMessage = null;
				}
				catch (IOException)
				{
				}
			}
		}
	}

	/// <summary>
	/// Puts the EDI data and each attachment into a multipart/related body; a null input throws
	/// 613. The first part uses P.H() as its file name and P.i() as its content type, or
	/// application/octet-stream when P.i() is empty. Parts get Content-IDs "&lt;mime-part-0&gt;",
	/// "&lt;mime-part-1&gt;" and so on in list order, and haq is set to the resulting multipart
	/// type, which BuildMessage then uses as Content-Type.
	/// </summary>
	async System.Threading.Tasks.Task<JaJ> BuildMultipartMessage(JaJ outgoingMessage)
	{
		JaJ returnValue;

		if (outgoingMessage == null)
		{
			throw new Jqo(613, "EDI Data not specified.");
		}

        byte[] temp = null;

		try
		{
            ue mp = new ue(outgoingMessage);
            if (useQuotesInHeaders)
            {
                mp.H("attachment" + "; name=\"" + P.H() + "\"" + "; filename=\"" + P.H() + "\"");
            }
            else
            {
                mp.H("attachment" + "; name=" + P.H() + "; filename=" + P.H());
            }

			if (!(P.i() == null) && !(P.i().Equals("")))
			{
				mp.w(P.i());
			}
			else
			{
				mp.w("application/octet-stream");
			}
			Joi tempPartCollection = mimeParts.nV();

			// clear it since we do not guarantee to get a new CertMgr so we need a new mp object
			tempPartCollection.Clear();
			tempPartCollection.Add(mp);

			for (int i = 0; i < attachments.Count; i++)
			{
				Jew tempSomeData = (Jew) attachments[i];
				ue tempSomeMp = new ue();

				if (tempSomeData.H() != null)
				{
					tempSomeMp.Ft(tempSomeData.H());
					tempSomeMp.KO(tempSomeData.KJ());
					tempSomeMp.H("attachment"); // used with above
				}
				else
				{
					tempSomeMp.i(tempSomeData.KJ());
				}
				if (!(JqY.bL(tempSomeData.u())))
				{
					tempSomeMp.QT(tempSomeData.u());
					if (JqY.bL(tempSomeMp.KJ()))
					{
						tempSomeMp.KO(tempSomeData.u());
					}
				}

                string tempTransferEncoding = tempSomeData.B();
				if (!(tempTransferEncoding == null) && (((tempTransferEncoding.Length > 0))))
				{
					tempSomeMp.w(tempSomeData.B());
				}

				tempPartCollection.Add(tempSomeMp);
			}

			for (int i = 0; i < tempPartCollection.Count; i++)
			{
                ue currentPart = (ue) tempPartCollection[i];
				currentPart.V("");
				currentPart.o("<mime-part-" + i + ">");
				// hbk selects D(2) for every part, the Base64 encoding noted in BuildMessage, and
				// D(4) otherwise.
				if (hbk)
				{	
					currentPart.D(2);
				}
				else
				{
					currentPart.D(4);
				}
			}

			await mimeParts.nn();
			if (useQuotesInHeaders)
			{
				haq = "multipart/related;  boundary=\"" + mimeParts.np() + "\";  start=\"" + mp.t() + "\";  type=\"" + mp.B() + "\"";
			}
			else
			{
				haq = "multipart/related;  boundary=" + mimeParts.np() + ";  start=" + mp.t() + ";  type=" + mp.B();
			}
			

			temp = mimeParts.nO();
		}
		finally
		{
			// The input is closed and mimeParts.L() runs whether or not building succeeded.
			try
			{
				outgoingMessage.QN();
			}
			catch (IOException)
			{
			}

            mimeParts.L();
		}

		// When the generated bytes begin with 0x0D 0x0A, the returned stream starts at offset 2,
		// skipping that pair.
		int startLocation = 0;
		if(temp[0] == 0x0D && temp[1] == 0x0A)
		{
			startLocation = 2;
		}

		returnValue = new JaB(temp, startLocation, temp.Length - startLocation);

		return returnValue;
	}


	/// <summary>
	/// Builds the certificate exchange body: one XML part from cemData, plus one certs-only part
	/// per certificate for a request (cemMode 1); a response has only the XML part. Because an
	/// async method cannot have out parameters, the boundary is returned in mimeBoundary[0] for the
	/// Content-Type header.
	/// </summary>
	async System.Threading.Tasks.Task<JaJ> BuildCEMMessage(string[] mimeBoundary)
	{
		JaJ returnValue;

        bool isPubCertRequest = cemMode == 1;

		Joi pubCertObjects = cemData.R();

		cemData.g(han);

		string urlToUse = isPubCertRequest ? cemData.B() : cemData.a();

		Cr dmMime = new Cr(null, new object());

		Joi dmMimeParts = dmMime.nV();
		dmMime.nI(false);
		ue someData = new ue();

		ue certData;

		int i;

		someData.z(JqY.Up(urlToUse));
		someData.w("application/ediint-cert-exchange+xml");
		someData.o("<" + JJv.u() + ".xml>");
		someData.k("");
		dmMimeParts.Add(someData);

		for(i = 0; isPubCertRequest && i < pubCertObjects.Count; i++)
		{
			JJa pubCert = (JJa) pubCertObjects[i];
			certData = new ue();
			certData.z(pubCert.V());
			certData.w("application/pkcs7-mime; smime-type=certs-only");
			certData.o("<" + pubCert.j() + ">");
			certData.k("");
			dmMimeParts.Add(certData);
		}

		await dmMime.nn();
		mimeBoundary[0] = dmMime.np();

		returnValue = new JaB(dmMime.nO());

		return returnValue;
	}

	/// <summary>
	/// Writes a value into temp for the names AS2To, MessageId and CustomData and returns true, and
	/// returns false for any other name. For MessageId, a leading '&lt;' and trailing '&gt;' on hbd
	/// are skipped, so "&lt;abc&gt;" gives "abc". That text is hashed by pU or passed to JPa.Id; an
	/// empty id gives "NULL". The result goes to hbc and is wrapped in braces when
	/// quoteEncodedMessageId is set.
	/// </summary>
	public virtual bool bs(JaP temp, string p)
	{
		if (JqY.KQ(p, "AS2To"))
		{
            temp.mQ(hao);
		}
		else if (JqY.KQ(p, "MessageId"))
		{
			string id = hbd;
			if (id == null || (((id.Length == 0))))
			{
				hbc = "NULL";
			}
			else
			{
				int start = 0;
				if ((id.Length > 0 && id[0] == '<'))
				{
					start++;
				}

				int end = id.Length;
				if (id[end - 1] == '>')
				{
					end--;
				}

				id = JqY.UO(id, start, end);

                if (hashLogNames)
				{
					hbc = AsyncAs2SenderEngine.pU(id);
				}
				else
				{
					hbc = JPa.Id(id);
				}
			}


			if (quoteEncodedMessageId)
				temp.mQ("{" + hbc + "}");
			else
				temp.mQ(hbc);
		}
		else if (JqY.KQ(p, "CustomData"))
		{
			temp.mQ(customData);
		}
		else
			return false;

		return true;
	}

	/// <summary>
	/// Hashes the value with SHA-1 and encodes the result for use in file names.
	/// </summary>
	/// <param name="value"> The data to be hashed and encoded</param>
	/// <returns> The hashed and encoded value</returns>
	/// <exception cref="Jqo"> If there is an error during hashing, or encoding</exception>
	public static string pU(string value)
	{
		// Takes a SHA-1 hash from dL.F("sha1") over JqY.UF(value) and turns the digest back into
		// text through JqY.QT(8, ...) and Uj; any exception is wrapped in Jqo. The same input
		// gives the same name, so Ld can find stored MDN data by the hashed message id.
		try
		{
            System.Security.Cryptography.HashAlgorithm md = dL.F("sha1");

            byte[] d = md.ComputeHash(JqY.UF(value));
			value = JqY.Uj(JqY.QT(8, d));
		}
		catch (Exception e)
		{
			throw new Jqo(e);
		}
		return (value);
	}

	public async System.Threading.Tasks.Task<JaJ> Lb()
	{
		return await BuildMessage(true);
	}

	/// <summary>
	/// Builds the payload in stages: it picks the source, resolves the signing and MIC algorithms,
	/// settles the message id and builds aT. It then either passes the data through unsecured or
	/// gives it to hbp.h with the sign, encrypt and compress flags, and finally stores async MDN
	/// data and sets up request logging. The s and micAlgorithm left at the end are what
	/// CheckDisposition compares with the receipt's MIC.
	/// </summary>
	async System.Threading.Tasks.Task<JaJ> BuildMessage(bool logRequest)
	{
		// The MIC of the previous message is dropped so it cannot be compared with the next
		// receipt.
		s = null;
		gZ(null);

		h += "[ --- CAS2Sender --- ]\r\n";
		h += " AS2From = " + han + "\r\n";
		h += " AS2To = " + hao + "\r\n";
		h += " URL: " + sh() + "\r\n";

		if (!hax.j())
		{
			hax.cE();
		}
		else
		{
			hax.E();
		}

		// AS2From and AS2To are required only while their header names are set; the AS1 subclass
		// clears those names, so these checks do not apply there.
		if (!Z.Equals(""))
		{
			if (han.Equals(""))
			{
				throw new Jqo(651, "You must set AS2From before posting.");
			}
		}

		if (!aM.Equals(""))
		{
			if (hao.Equals(""))
			{
				throw new Jqo(651, "You must set AS2To before posting.");
			}
		}

		// For an InSitu test, the upload status files are written with an empty error before the
		// message is built.
		if (hce != null)
		{
			if (hce.boz.j != null)
			{
				for (int i = 0; i < hce.boz.j.Count; i++)
				{
					ed uploadStatus = (ed) hce.boz.j[i];
					S("", uploadStatus, false);
				}
			}
		}

		JaJ outgoingMessage = null;
		string[] mimeBoundary = new string[] {""};

        // The data source is tried in order: the stream from P.V(), then the file at P.B(), then
        // the bytes from P.t(); when none is set, outgoingMessage stays null. With attachments the
        // data becomes a multipart body, which throws 613 on null. In cemMode 1 or 2 the CEM body
        // replaces all of this.
        if (cemMode == 0)
		{
			outgoingMessage = P.V();

			if (outgoingMessage == null)
			{
				if (!(P.B() == null) && P.B().Length > 0)
				{
					try
					{
						outgoingMessage = new Jaw(P.B());
					}
					catch (IOException e)
					{
						string temp = "Could not open EDI data file: " + Jqo.B(e);
						throw new Jqo(e, 303, temp);
					}
				}
				else if (!(P.t() == null))
				{
					outgoingMessage = new JaB(P.t());
				}
			}

			if (attachments.Count > 0)
			{
				outgoingMessage = await BuildMultipartMessage(outgoingMessage);
			}
		}
		else
		{
			outgoingMessage = await BuildCEMMessage(mimeBoundary);
		}

		// ResolveSignatureAlgorithm must run first, because ResolveMICAlgorithm maps the hzo value
		// it sets.
		ResolveSignatureAlgorithm();

		ResolveMICAlgorithm();

		gL(null);
		pn(0);

		// A second build without a new id would repeat the previous Message-Id, so the id is
		// regenerated with a fresh JqY.w() value; lastMessageId then records the id in use.
		if(lastMessageId.Equals(hbd))
			RegenerateMessageId();
		lastMessageId = hbd;

		ApplyRequestHeaders();

		// AS2 Connection Headers
		aT = wr();


		// Encryption needs both a certificate in wc() and an algorithm in X(); signing needs a
		// certificate from wk(); compression needs hay == 1.
		bool encrypt = ((wc().Count > 0 && !(X().Equals(""))));
		bool sign = !(wk() == null);
		bool compress = n() == 1;

        h += "[AS2Sender] Sign: " + sign.ToString() + " Encrypt: " + encrypt.ToString() + " Compress: " + compress.ToString() + "\r\n";

		if (n(J))
		{
			if (!(sh().Equals("")))
			{
				hax.M(".log", "OUTGOING TRANSMISSION TO " + sh() + "\r\n");
			}
			hax.M(".log", "Originator: " + Ih() + "\r\n");
			hax.M(".log", "Recipient: " + IZ() + "\r\n");
			hax.M(".log", "Signature: " + ((sign == true) ? "on (" + wn() + ")" : "off") + "\r\n");
			hax.M(".log", "Encryption: " + ((encrypt == true) ? "on (" + X() + ")" : "off") + "\r\n");
			hax.M(".log", "Compression: " + ((compress == true) ? "on": "off") + "\r\n");
			hax.M(".log", "Filename: " + P.H() + "\r\n");
			hax.M(".log", "MDN Requested: ");
            if (!(x.Equals("")) && p.Equals(""))
			{
				hax.M(".log", "Synchronous\r\n");
			}
			else if (!(x.Equals("")))
			{
				hax.M(".log", "Asynchronous: " + p + "\r\n");
			}
			else
			{
				hax.M(".log", "None\r\n");
			}

			if (!(x.Equals("")))
			{
				hax.M(".log", "MDN Signature: " + ((hap.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) != -1) ? "on" : "off"));
			}
		}


		// hbp gets hax only when the payload category is logged, and null otherwise; the RSA hash,
		// MGF1 hash and OAEP parameters are passed on next.
		hbp.Rv(n(hat) ? hax : null);

		hbp.B(wG());
		hbp.H(wE());
		hbp.k(wq());

		if (n(hat))
		{
			outgoingMessage = new Jtx(outgoingMessage, hax, ".dat");
		}

        // With no signing, encryption or compression, hbk wraps the data in a single Base64 MIME
        // part, and the part collection's nJ() text is appended to aT. That path sets micAlgorithm
        // to 1 and computes s with JqY.Qy from the encoded data, so the receipt must report a sha1
        // MIC to pass CheckDisposition.
        if (sign == false && encrypt == false && compress == false)
		{
			if (hbk) //wrap as raw data, consistent with prior AS2 implementations
			{
                Jhf encodedMessage = new Jhf(outgoingMessage, "", 1);
				Jae jaE = new Jae();
                Cr temporaryPartCollection = new Cr(null, biz);
				ue temporaryMimePart = new ue();

				temporaryMimePart.D(2); //* Content-Transfer-Encoding: Base64
				if(haq.Equals(""))
					temporaryMimePart.w(P.i());
				else
					temporaryMimePart.w(haq);
				temporaryMimePart.Ft(encodedMessage);

				temporaryPartCollection.nV().Add(temporaryMimePart);
				
				await temporaryPartCollection.Y(jaE);

				aT += temporaryPartCollection.nJ();
				micAlgorithm = 1;//sha1
				s = JqY.Qy(encodedMessage.R(), false);

				outgoingMessage = await pL(jaE);
			}
			else
			{
				// Otherwise the data passes through hbp.h with all three flags off, and the
				// Content-Disposition and Content-Type headers are added here: taken from P and
				// haq for normal data, or multipart/related with the CEM boundary in cemMode 1 or
				// 2.
				outgoingMessage = hbp.h(outgoingMessage, false, false, false, "", false, micAlgorithm);

				// Set the transport headers based on configuration
				if (cemMode == 0)
				{
					if (P.H().Equals("") == false)
					{
						if (useQuotesInHeaders)
						{
							aT += AsyncSmimeEngine.X("Content-Disposition", "Attachment; filename=\"" + P.H() + "\"");
						}
						else
						{
							aT += AsyncSmimeEngine.X("Content-Disposition", "Attachment; filename=" + P.H());
						}
					}

					if (haq.Equals(""))
					{
						aT += AsyncSmimeEngine.X("Content-Type", P.i());
					}
					else
					{
						aT += AsyncSmimeEngine.X("Content-Type", haq);
					}
				}
				else
				{
					if (useQuotesInHeaders)
					{
						aT += AsyncSmimeEngine.X("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + mimeBoundary[0] + "\"");
					}
					else
					{
						aT += AsyncSmimeEngine.X("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + mimeBoundary[0]);
					}
				}
			}
		}
		else
		{
			// tempContent holds the inner MIME headers passed to hbp.h, chosen as in the unsecured
			// path; when haq is set, an extra CRLF follows it. The outer headers come back from
			// hbp.R(), lose their quotes when useQuotesInHeaders is false, and are unfolded by pp
			// before being added to aT.
			string tempContent = "";

			if (cemMode == 0)
			{
				if (haq.Equals(""))
				{
					if (useQuotesInHeaders)
					{
						tempContent = AsyncSmimeEngine.X("Content-Type", P.i()) + (sendContentTransferEncoding == true? AsyncSmimeEngine.X("Content-Transfer-Encoding", "binary") : "") + AsyncSmimeEngine.X("Content-Disposition", "Attachment; filename=\"" + P.H() + "\"");
					}
					else
					{
						tempContent = AsyncSmimeEngine.X("Content-Type", P.i()) + (sendContentTransferEncoding == true? AsyncSmimeEngine.X("Content-Transfer-Encoding", "binary") : "") + AsyncSmimeEngine.X("Content-Disposition", "Attachment; filename=" + P.H());
					}
				}
				else
				{
					tempContent = AsyncSmimeEngine.X("Content-Type", haq) + "\r\n";
				}
			}
			else
			{
				if (useQuotesInHeaders)
				{
					tempContent += AsyncSmimeEngine.X("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + mimeBoundary[0] + "\"");
				}
				else
				{
					tempContent += AsyncSmimeEngine.X("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + mimeBoundary[0]);
				}
			}

			// binarySignature can only switch hbp.o on; a false value leaves hbp's current setting
			// unchanged.
			if (binarySignature)
			{
				hbp.o(true);
			}

            hbp.S(hzo);
			outgoingMessage = hbp.h(outgoingMessage, encrypt, compress, sign, tempContent, hbk, micAlgorithm);

            // Set the transport headers based on configuration
            string tempMessageId = hbp.R();
            if (!(useQuotesInHeaders))
            {
                tempMessageId = tempMessageId.Replace("\"", "");
            }

            aT += pp(tempMessageId);
		}

		// When both the async MDN directory S() and the async URL F() are set, hbp.E receives S(),
		// z(), hbc and customData. Ld later looks in that same directory for a file named by the
		// incoming MDN's id, encoded the same way as hbc here.
		if (!(S().Equals("")) && !(F().Equals("")))
		{
            //Encode Message ID, if applicable
			hbc = hbd;
			if (hashLogNames)
			{
				hbc = AsyncAs2SenderEngine.pU(hbc);
			}

			hbp.E(S(), z(), hbc, customData);
		}

		// Request logging pads a copy of aT with CRLFs until it ends in a blank line, then writes
		// it either to .headers or as a prefix of the .req output. Lh passes false, so a
		// restartable message is logged when it is sent instead.
		if (logRequest == true && n(d))
		{
				string tempHeaders = aT;
				while(!tempHeaders.EndsWith("\r\n\r\n", StringComparison.Ordinal)) tempHeaders += "\r\n";
				if(logHeadersToSeparateFile) hax.M(".headers", tempHeaders);
				outgoingMessage = new Jtx(outgoingMessage, hax, ".req", (logHeadersToSeparateFile ? null : tempHeaders), true);
		}

		return outgoingMessage;
	}

    /// <summary>
    /// Writes the request to fileName instead of posting it. With includeHeaders, the message is
    /// buffered first so its length is known, and the file gets the header bytes from gJ("POST")
    /// followed by the body. Without it, only the body is written and counted, and gd("POST") fills
    /// messageHeaders for the MessageHeaders setting. Content-Length plus aT go to pi before the
    /// headers are produced, and failures become 614.
    /// </summary>
    async System.Threading.Tasks.Task PostToFile(string fileName)
    {
        JaJ outgoingMessage = await Lb();
        Jad fileStream = null;

        try
        {
            try
            {
                Jox targetFile = new Jox(fileName);
                fileStream = new Jad(targetFile);

                if (includeHeaders)
                {
                    outgoingMessage = await BufferMessage(outgoingMessage);

                    pi("Content-Length: " + encodedLength.ToString() + "\r\n" + aT);

                    byte[] requestHeaders = await gJ("POST");
                    fileStream.Wr(requestHeaders);

                    byte[] buffer = new byte[4096];
                    int numRead;
                    while ((numRead = await outgoingMessage.k(buffer, 0, buffer.Length)) > 0)
                    {
                        await fileStream.Al(buffer, 0, numRead);
                    }
                }
                else
                {
                    byte[] buffer = new byte[4096];
                    int numRead;
                    long totalWritten = 0;
                    while ((numRead = await outgoingMessage.k(buffer, 0, buffer.Length)) > 0)
                    {
                        await fileStream.Al(buffer, 0, numRead);
                        totalWritten += numRead;
                    }

                    pi("Content-Length: " + totalWritten.ToString() + "\r\n" + aT);

                    messageHeaders = await gd("POST");
                }
            }
            catch (Exception e)
            {
                throw new Jqo(614, Jqo.B(e));
            }
        }
        finally
        {
            // Cleanup runs on success and on failure: s falls back to hbp.w() when the build left
            // it null, the message stream is closed, and any encoded temp file is deleted.
            try
            {
                if (s == null)
                {
                    s = hbp.w();
                }

                outgoingMessage.QN();

                if (encodedTempFile != null)
                {
                    try
                    {
                        encodedTempFile.M();
                        encodedTempFile = null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (IOException)
            {
            }

            try
            {
                if (fileStream != null)
                {
                    fileStream.QN();
                }
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Sends the message; when a restart directory is set, the transmission can be restarted.
    /// </summary>
    public async System.Threading.Tasks.Task Ly()
    {
        // When a restart directory l is set, restartId is cleared so that Lh builds and stores a
        // new message instead of resuming an old one.
        if (l.Length > 0)
        {
            restartId = "";
            await Lh();
        }
        else
        {
            JaJ outgoingMessage = await Lb();
            await SendMessage(outgoingMessage);
        }
    }

    private string ToHex(byte[] data)
    {
        // Writes two lowercase hex digits per byte, so { 0x0A, 0xFF } gives "0aff".
        System.Text.StringBuilder hex = new System.Text.StringBuilder(data.Length * 2);
        foreach (byte value in data)
        {
            hex.AppendFormat("{0:x2}", value);
        }
        return hex.ToString();
    }

    /// <summary>
    /// Sends the message in a way that can be restarted and returns the restart id.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Lh()
    {
        // Lh has two modes, chosen by restartId. When it is empty, the message is built with
        // request logging off, saved in l as body, headers, URL and info files, and named by a new
        // restartId. When it is set, the stored headers, URL and MDN data for that id are read
        // back. Both modes then post with an Etag of the id and send the rest of the body from the
        // offset given by the response's Content-Length.
        string headers = "";

        if (restartId.Length == 0)
        {
            Jox restartDir = new Jox(l);
            if (!restartDir.j())
            {
                restartDir.fd();
            }

            // Four temp files are created in l first and renamed to <restartId>.url, .headers,
            // .body and .info at the end, because restartId depends on s, which is only known
            // after the message is built.
            Jox urlFile = Jox.H(l);
            Jox headersFile = Jox.H(l);
            Jox bodyFile = Jox.H(l);
            Jox infoFile = Jox.H(l);

            JaJ outgoingMessage = await BuildMessage(false);

            Jad bodyStream = null;
            Jad headersStream = null;
            Jad urlStream = null;
            Jad infoStream = null;

            try
            {
                try
                {
                    bodyStream = new Jad(bodyFile);
                    byte[] buffer = new byte[4096];
                    int numRead;
                    while ((numRead = await outgoingMessage.k(buffer, 0, buffer.Length)) > 0)
                    {
                        await bodyStream.Al(buffer, 0, numRead);
                    }

                    headersStream = new Jad(headersFile);
                    headers = aT;
                    headersStream.Wr(JqY.UF(headers));

                    urlStream = new Jad(urlFile);
                    urlStream.Wr(JqY.UF(sh()));

                    // s is read here so that ww() can write the MIC into the info file.
                    if (s == null) s = hbp.w();

                    JaP info = new JaP();
                    info.mQ("<RestartMDNVerificationData>\n");
                    info.mQ("<MessageId>" + hbd + "</MessageId>\n");
                    info.mQ("<MDNTo>" + x + "</MDNTo>\n");
                    info.mQ("<OriginalContentMIC>" + ww() + "</OriginalContentMIC>\n");
                    info.mQ("<OriginalMDNOptions>" + z() + "</OriginalMDNOptions>\n");
                    if (!JqY.bL(customData))
                    {
                        info.mQ("<CustomData>" + customData + "</CustomData>\n");
                    }
                    info.mQ("</RestartMDNVerificationData>\n");

                    infoStream = new Jad(infoFile);
                    infoStream.Wr(JqY.Ux(info.V()));
                }
                catch (Exception e)
                {
                    // On a write failure the four temp files are deleted and 614 is thrown; the
                    // finally block still runs afterwards.
                    headersFile.M();
                    bodyFile.M();
                    urlFile.M();
                    infoFile.M();
                    throw new Jqo(614, Jqo.B(e));
                }
            }
            finally
            {
                // When no MIC exists, s is filled from a random JqY.w() value passed through ox.B,
                // so restartId still has a value for its suffix.
                if (s == null)
                {
                    s = hbp.w();
                    if (s == null)
                    {
                        string randomValue = JqY.w();
                        s = ox.B(JqY.Ux(randomValue));
                    }
                }

                try
                {
                    if (outgoingMessage != null) outgoingMessage.QN();
                }
                catch (IOException)
                {
                }

                try
                {
                    if (urlStream != null) urlStream.QN();
                }
                catch (IOException)
                {
                }

                try
                {
                    if (bodyStream != null) bodyStream.QN();
                }
                catch (IOException)
                {
                }

                try
                {
                    if (headersStream != null) headersStream.QN();
                }
                catch (IOException)
                {
                }

                try
                {
                    if (infoStream != null) infoStream.QN();
                }
                catch (IOException)
                {
                }

                // restartId is JqY.UI of the recipient id bytes, then '_', then the hex of s, so
                // it depends only on hao and s.
                restartId = JqY.UI(JqY.UF(hao)) + "_" + ToHex(s);

                if (n(hav))
                {
                    hax.w(".etag", JqY.UF(restartId));
                }

                // Any existing file with a target name is deleted before Jq.h moves each temp file
                // into place.
                string basePath = System.IO.Path.Combine(l, restartId);

                Jox targetUrlFile = new Jox(basePath + ".url");
                if (targetUrlFile.j())
                {
                    targetUrlFile.M();
                }
                Jq.h(urlFile, targetUrlFile);

                Jox targetHeadersFile = new Jox(basePath + ".headers");
                if (targetHeadersFile.j())
                {
                    targetHeadersFile.M();
                }
                Jq.h(headersFile, targetHeadersFile);

                Jox targetBodyFile = new Jox(basePath + ".body");
                if (targetBodyFile.j())
                {
                    targetBodyFile.M();
                }
                Jq.h(bodyFile, targetBodyFile);

                Jox targetInfoFile = new Jox(basePath + ".info");
                if (targetInfoFile.j())
                {
                    targetInfoFile.M();
                }
                Jq.h(infoFile, targetInfoFile);
            }
        }
        else
        {
            // When resuming, the stored CustomData, MIC, MDN options, MDN address and Message-Id
            // are restored through Yx, YY, Yp and YD, so the later receipt check uses the original
            // message's values. Any failure while reading the info file is ignored.
            Jox infoFile = new Jox(System.IO.Path.Combine(l, restartId + ".info"));

            try
            {
                if (infoFile.j())
                {
                    oB reader = new oB(null, this);
                    reader.ik(true);

                    await reader.iF(infoFile.fv());

                    if (reader.BB("/RestartMDNVerificationData/CustomData"))
                    {
                        customData = reader.yf();
                    }

                    reader.Bi("/RestartMDNVerificationData/OriginalContentMIC");
                    string value = reader.yf();
                    if (value != null)
                    {
                        Yx(value);
                    }

                    reader.Bi("/RestartMDNVerificationData/OriginalMDNOptions");
                    value = reader.yf();
                    if (value != null)
                    {
                        YY(value);
                    }

                    reader.Bi("/RestartMDNVerificationData/MDNTo");
                    value = reader.yf();
                    if (value != null)
                    {
                        Yp(value);
                    }

                    reader.Bi("/RestartMDNVerificationData/MessageId");
                    value = reader.yf();
                    if (value != null)
                    {
                        YD(value);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (!hax.j())
            {
                hax.cE();
            }
            else
            {
                hax.E();
            }

            Jaw headersStream = null;
            Jaw urlStream = null;

            try
            {
                try
                {
                    headersStream = new Jaw(System.IO.Path.Combine(l, restartId + ".headers"));
                    Jqz buffer = new Jqz();
                    byte[] chunk = new byte[4096];
                    int numRead;

                    while ((numRead = await headersStream.WG(chunk)) > 0)
                    {
                        buffer.k(chunk, 0, numRead);
                    }

                    headers = buffer.F();

                    // The stored URL is used only when sh() is empty, and is applied through gF.
                    if (sh().Length == 0)
                    {
                        urlStream = new Jaw(System.IO.Path.Combine(l, restartId + ".url"));
                        buffer.R();

                        while ((numRead = await urlStream.WG(chunk)) > 0)
                        {
                            buffer.k(chunk, 0, numRead);
                        }

                        gF(buffer.F());
                    }
                }
                catch (Exception e)
                {
                    throw new Jqo(303, Jqo.B(e));
                }
            }
            finally
            {
                try
                {
                    if (headersStream != null) headersStream.QN();
                }
                catch (IOException)
                {
                }

                try
                {
                    if (urlStream != null) urlStream.QN();
                }
                catch (IOException)
                {
                }
            }
        }

        // Both modes put the quoted restartId in an Etag header in front of the headers before
        // passing them to pi.
        headers = AsyncSmimeEngine.X("Etag", "\"" + restartId + "\"") + headers;
        pi(headers);

        // The sg setting is forced off for the C call and restored in finally, even when C fails.
        bool previousSetting = sg();
        pg(false);
        try
        {
            await C(sh());
        }
        finally
        {
            pg(previousSetting);
        }

        Joi responseHeaders = new Joi();
        Ya.S(responseHeaders, co());

        // The response's Content-Length is taken as the resume offset, and a negative value
        // becomes 0. With a 1000-byte body, a reported 400 skips 400 bytes with KT and sends
        // "bytes 400-999/1000". A reported 1500 is clamped to 999, and an empty body gives "bytes
        // 0-0/0".
        long offset = 0;
        string contentLength = AsyncSmimeEngine.B(responseHeaders, "Content-Length");
        if (contentLength != null && !contentLength.Equals(""))
        {
            offset = JqY.Ud(contentLength);
        }
        if (offset < 0)
        {
            offset = 0;
        }

        JaJ bodyStreamIn = null;

        try
        {
            try
            {
                Jox bodyFile = new Jox(System.IO.Path.Combine(l, restartId + ".body"));
                long totalLength = bodyFile.S();
                long lastByte = totalLength - 1;

                if (!(offset < totalLength))
                {
                    offset = lastByte;
                }

                if (totalLength == 0)
                {
                    offset = 0;
                    lastByte = 0;
                }

                bodyStreamIn = new Jaw(bodyFile);

                headers = AsyncSmimeEngine.X("Content-Range", "bytes " + offset.ToString() + "-" + lastByte.ToString() + "/" + totalLength.ToString()) + headers;

                if (offset > 0)
                {
                    bodyStreamIn.KT(offset);
                }

                // aT now holds the Content-Range, Etag and stored headers, which SendMessage
                // passes to pi before posting.
                aT = headers;

                if (n(d))
                {
                    if (logHeadersToSeparateFile) hax.M(".headers", aT);
                    bodyStreamIn = new Jtx(bodyStreamIn, hax, ".req", logHeadersToSeparateFile ? null : aT, true);
                }

                await SendMessage(bodyStreamIn);
            }
            catch (Jqo)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Jqo(303, Jqo.B(e));
            }
        }
        finally
        {
            try
            {
                bodyStreamIn.QN();
            }
            catch (Exception)
            {
            }
        }

        return restartId;
    }

    async System.Threading.Tasks.Task SendMessage(JaJ postMessage)
    {
        // Posts postMessage, then builds har from the response and verifies it with
        // VerifyReceipt(false). Exceptions are collected rather than thrown, so w(null) runs, the
        // stream is closed and any temp file is deleted first. The error is then logged, InSitu
        // failure statuses are written and it is rethrown. A non-null biu replaces any collected
        // error, even when the send itself succeeded.
        bool set = false;

        if (hce != null)
        {
            hcc = new Jqz();
        }
        hcd = new Jqz();

        Jqo error = null;

        try
        {
            // When sy() is false, the message goes through BufferMessage before w.
            if (sy())
            {
                await w(postMessage);
            }
            else
            {
                postMessage = await this.BufferMessage(postMessage);

                await w(postMessage);
            }

            pi(this.aT);
            await o(sh());

            // s is filled after posting for ordinary sends and for CEM sends; a restart send
            // through Lh has already set it before posting.
            if ((l.Length == 0 || cemMode == 1 || cemMode == 2) && s == null)
            {
                s = hbp.w();
            }

            if (n(J))
            {
                hax.M(".log", "\r\nTransmission was successful.\r\n");
            }

            // set records that the InSitu upload statuses were written as successful, so the error
            // path below does not overwrite them.
            if(hce != null){
                set = true;
                S("", hce.boz.P, false);
                if(hce.boz.e != null)
                {
                    S("", hce.boz.e, false);
                }
            }    
                    
            har = new JBu(co(), cn(), false);
            await VerifyReceipt(false);
            if (n(J))
            {
                if (!(x.Equals("")) && p.Equals(""))
                {
                    if (!(hap.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) == -1))
                    {
                        hax.M(".log", "The MDN was signed and was successfully verified.");
                    }
                    else
                    {
                        hax.M(".log", "The MDN was successfully verified.");
                    }

                }
                else if (!(p.Equals("")))
                {
                    hax.M(".log", "Verification of receipt is pending an asynchronous MDN.");
                }
            }
        }
        catch (Exception e)
        {
            error = new Jqo(e);
        }

        await w(null);

        if (postMessage != null)
        {
            try
            {
                postMessage.QN();
                postMessage = null;
            }
            catch (IOException)
            {
            }
        }

        if (encodedTempFile != null)
        {
            try
            {
                encodedTempFile.M();
                encodedTempFile = null;
            }
            catch (Exception)
            {
            }
        }

        if (biu != null)
        {
            error = biu;
        }

        if (error != null)
        {
            string errorText = error.S();
            h += "[AS2Sender] ERROR: " + errorText + "\r\n";

            if (n(J))
            {
                hax.M(".log", "\r\n\r\nFAILURE: " + errorText);
            }

            if (n(g))
            {
                hax.M(".err", "FAILURE: " + errorText);
            }

            if (hce != null && !set)
            {
                if (hce.boz.j != null)
                {
                    for (int i = 0; i < hce.boz.j.Count; i++)
                    {
                        ed uploadStatus = (ed) hce.boz.j[i];
                        S(errorText, uploadStatus, false);
                    }
                }

                if (hce.boz.e != null)
                {
                    S(errorText, hce.boz.e, false);
                }

                S(errorText, hce.P, false);
                h += "[AS2Sender, InSitu] Results of moving file: " + hcf.JM(hce);
            }

            throw error;
        }
    }

    /// <summary>
    /// Completes the encoded data and returns it as a stream.
    /// </summary>
    /// <returns> a JaJ (an inputstream) holding the encoded data.
    /// </returns>
    public async System.Threading.Tasks.Task<JaJ> pL(Jae postData)
    {
        // t() is awaited before i() is read, and an IOException becomes 751; BuildMessage uses
        // this for the hbk-wrapped body.
        try
        {
            await postData.t();

            return new JaB(postData.i());
        }
        catch (IOException e)
        {
            throw new Jqo(e, 751, "Error reading stream.");
        }
    }

    /// <summary>
    /// Decompresses gzip or deflate encoded data into the output.
    /// </summary>
    /// <returns> false if the data is empty or not compressed with a supported encoding.</returns>
    public static bool a(byte[] data, string contentEncoding, Jae output)
    {
        // Returns false without writing when data is null or empty, when JqY.bL reports
        // contentEncoding as empty, or when contentEncoding mentions neither gzip nor deflate. For
        // gzip, the first three bytes must be 31, 139 and 8, and no bit of 208 may be set in the
        // flags byte, otherwise 102 is thrown. For deflate, inflation starts at byte 0, and output
        // is written in 65536-byte blocks until P() reports 0.
        if (!(data != null && data.Length != 0) || JqY.bL(contentEncoding))
        {
            return false;
        }

        contentEncoding = contentEncoding.ToLower(CultureInfo.InvariantCulture);

        if (!contentEncoding.Contains("gzip") && !contentEncoding.Contains("deflate"))
        {
            return false;
        }

        int position = 0;

        if (contentEncoding.Contains("gzip"))
        {
            bool invalidHeader;
            if (data[position++] == 31 && data[position++] == 139)
                invalidHeader = !(data[position++] == 8);
            else
                invalidHeader = true;

            if (invalidHeader)
            {
                throw new Jqo(102, "The GZIP header is invalid.");
            }

            int flags = data[position++];
            if ((flags & 208) != 0)
            {
                throw new Jqo(102, "The GZIP header is invalid.");
            }

            // After the flags come four time bytes, an extra-flags byte and an operating-system
            // byte. Flag 4 adds a little-endian length, so bytes 5 and 0 skip five more bytes.
            // Flags 8 and 16 each skip a zero-terminated field, and flag 2 skips two bytes.
            position += 4; // modification time
            position++; // extra flags
            position++; // operating system

            if ((flags & 4) != 0)
            {
                int lowByte = data[position++];
                int highByte = data[position++];
                int extraLength = lowByte + (highByte << 8);
                position += extraLength;
            }

            if ((flags & 8) != 0)
            {
                while (position < data.Length && data[position++] != 0)
                {
                }
            }

            if ((flags & 16) != 0)
            {
                while (position < data.Length && data[position++] != 0)
                {
                }
            }

            if ((flags & 2) != 0)
            {
                position += 2;
            }
        }

        Jfq inflater = new Jfq();
        byte[] buffer = new byte[65536];
        inflater.M(data, position, data.Length - position);

        int count;
        do
        {
            count = inflater.w(buffer, 0, buffer.Length);
            output.O(buffer, 0, count);
        } while (inflater.P() > 0);

        return true;
    }

    /// <summary>
    /// Sets the test case that BuildMessage, SendMessage and VerifyReceiptCore report on; the AS1
    /// InSitu run calls this and pR before sending.
    /// </summary>
    public void pc(ex value)
    {
        hce = value;
    }

    public void pR(eL value)
    {
        hcf = value;
    }

	/// <summary>
	/// Writes one InSitu status file. The name is hcf.j() plus y.W, then "_send" when han equals a
	/// non-empty hao, then ".uld" for an ed, ".sts" when r marks a requested MDN, or "_P.sts" for
	/// an empty str and "_N.sts" otherwise. Nothing is written for a y.I of eM.B with an empty str,
	/// or when no content is found. FileMode.Create replaces any earlier file with that name.
	/// </summary>
	protected void S(string str, ew y, bool r)
	{

        string tempFileName = hcf.j();

		if (y.I == eM.B)
		{
			if(str.Equals(""))
			{
				return;
			}
		}

		tempFileName += y.W;

		if (han.Equals(hao) && !(han.Equals("")))
		{
			tempFileName += "_send"; 
		}

		if (y is ed)
		{
			tempFileName += ".uld";
		}
		else if (r == true) // this means requested MDN
		{
			tempFileName += ".sts";
		}
		else
		{
			tempFileName += ((str.Equals("")) ? "_P.sts" : "_N.sts");
		}

		byte[] iiobj = null;
		// For an ed that is not an MDN, the content is the outgoing capture hcc when v == eM.o.
		// Otherwise it is the raw data: the attachment file in al when the test lists several
		// files, or P's bytes or file when it lists one.
		if (y is ed && r == false)
		{
            if (((ed) y).v == eM.o)
			{
				iiobj = hcc.H(); //payload im log
			}
			else
			{
				if (hce.Y.Count > 1)
				{
					try
					{
                        ed tempIndex = (ed) y;
                        // c counts from 1, so c == 2 reads hce.Y[1]; in the AS1 InSitu run, entry
                        // 0 is the main document and the later entries are attachments. Any
                        // failure here leaves the content null, so no file is written.
                        int tempCount = tempIndex.c - 1;
                        string tempBuffer = (string) hce.Y[tempCount];
                        System.IO.FileStream tempBaStream = new System.IO.FileStream(System.IO.Path.Combine(al, tempBuffer), System.IO.FileMode.Open, System.IO.FileAccess.Read);

						
                        iiobj = new byte[tempBaStream.Length];
						tempBaStream.Read(iiobj, 0, (int) tempBaStream.Length);
						tempBaStream.Close();
					}
					catch 
					{
						iiobj = null;
					}
				}
				else //try to grab this from the message posted
				{
                    if (P.t() != null && P.t().Length != 0)
					{
                        iiobj = P.t();
					}
                    else if (P.B() != null)
					{
                        System.IO.FileStream tempBaStream = new System.IO.FileStream(P.B(), System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        iiobj = new byte[tempBaStream.Length];
                        tempBaStream.Read(iiobj, 0, (int) tempBaStream.Length);
                        tempBaStream.Close();
					}
					else
					{
						iiobj = null;
					}
				}
			}
		}
		else if (y is ed & r == true && verifyingAsyncMDN == false)
		{
            // For a synchronous MDN, the content is the incoming capture hcd when v == eM.o, else
            // har.n(). For an asynchronous one, the headers from har.o() are included only when v
            // == eM.o, followed by har.B().
            if (((ed) y).v == eM.o)
			{
                iiobj = hcd.H(); //mdn content
			}
			else
			{
				iiobj = JqY.Ux(har.n());
			}
		}
		else if (y is ed & r == true && verifyingAsyncMDN == true)
		{
			Jqz aiobj = new Jqz();
            if (((ed) y).v == eM.o)
			{
				aiobj.R(JqY.Ux(har.o() + "\r\n"));
			}

			aiobj.R(har.B());
			iiobj = aiobj.H(); //complete MDN
		}
		else // grab the string
		{
			// In every other case the error text itself is written, so a negative status file
			// holds the failure message.
			iiobj = JqY.Ux(str);
		}

		if (iiobj != null)
		{
            System.IO.FileStream tempBaStream = new System.IO.FileStream(tempFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
            tempBaStream.Write(iiobj, 0, iiobj.Length);
            tempBaStream.Close();
		}

	}
    #endregion
}

#endregion
}
