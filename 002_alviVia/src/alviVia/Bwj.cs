/*
 * Receives one AS2 message, checks it, and answers with an MDN receipt. The request comes from an
 * HTTP context, a request file or raw bytes. xa drives parsing: Tq loads headers and Ta copies
 * them into fields; an optional ETag restart or duplicate check may come next. decodeMessage then
 * unwraps S/MIME layers, or readPlainPayload hashes a plain body, before MIME parts are split out
 * and validateMessage checks the result. C builds the receipt into xzh from processingStatus, a
 * bitmask shared by every stage, and fe delivers it synchronously or asynchronously. TO maps
 * string settings onto fields, and when an InSitu plan (ybe) is found, status files are written
 * after parsing and after sending.
 */
using System;
using System.IO;
using System.Text;
using ianH;
namespace alviVia
{
	/// <summary>
	/// Most interface callbacks here have empty bodies; errors, SSL, CEM, EDI data info, signer
	/// info and log events are forwarded to owner, and only when an owner of type BLN was supplied.
	/// </summary>
	internal class SyncAs2ReceiverEngine : egJ, eia, eNw, Bdo, eau, eaf
	{
		private bool requireSign = false;
		private bool requireEncrypt = false;
		private bool requireOaep = false;
		private bool requirePss = false;
		private bool useStatusCodeOnly = false;
		/// <summary>
		/// Passed to decoder.M in decodeMessage; true by default and restored to true by fT.
		/// </summary>
		private bool decodeQuotedPrintable = true;
		/// <summary>
		/// When non-empty, decoded payloads are written here instead of incomingDirectory, and xa
		/// later copies them into incomingDirectory under a unique name.
		/// </summary>
		private string decodeTempDirectory = "";
		private string encryptionAlgorithm = "";
		private string encryptionPaddingScheme = "";
		private string incomingDirectory = "";
		/// <summary>
		/// Collects warning text about bodies that look like MDNs; logSummary writes it to the .log
		/// output without further formatting.
		/// </summary>
		private string warnings = "";
		/// <summary>
		/// Null until n sets it; mdnHeaders generates one from "@" plus the sender's AS2-From when
		/// it is still null.
		/// </summary>
		private string mdnMessageId = null;
		private string requiredAs2To = "";
		private string restartDirectory = "";
		/// <summary>
		/// Current request stream; xa and its helpers replace it with a file stream (BSS), a
		/// logging wrapper (BNK) or an InSitu capture tee (BNh), so readers must always go through
		/// this field.
		/// </summary>
		protected internal BSi t = null;
		protected internal BSi xyn = null;
		protected internal bool h = false;
		private bool asyncMdnClientAuth = false;
		private string user = "";
		private string password = "";
		private int authScheme = 0;
		protected internal bool xyq = true;
		protected internal bool d = false;
		protected internal bool xyr = false;
		/// <summary>
		/// RequestFile path; when non-empty, xa reads the whole request from this file instead of
		/// the HTTP context. The ETag restart path also points it at the restart file.
		/// </summary>
		protected internal string l = "";
		/// <summary>
		/// Comma-free option text tested by ci with substring matching; the default "all" enables
		/// every log category.
		/// </summary>
		private string logOptions = N;
		/// <summary>
		/// MDN MIC algorithm code, mapped to a hash name by micAlgorithm (for example 5 is sha-256,
		/// 4 suppresses the MIC).
		/// </summary>
		public int xyw = 0;
		/// <summary>
		/// Receipt signing protocol code read by receiptSignatureProtocol: 1 forces a PKCS#7
		/// signature, 2 forbids one, other values follow the sender's request.
		/// </summary>
		public int xyx = 0;
		/// <summary>
		/// MDN sending mode used by dispositionText: 0 automatic-action, 1 manual-action sent
		/// automatically, 2 sent manually.
		/// </summary>
		public int o = 0;
		/// <summary>
		/// Set to 1 by decodeMessage when the decoder reports compressed headers; logSummary and
		/// the InSitu checks test for that value.
		/// </summary>
		public int xyy = 0;
		/// <summary>
		/// Raw hash bytes of the received content, taken from the decoder or the plain-payload
		/// hasher. checkDuplicate also reads it from, or writes it to, marker files.
		/// </summary>
		private byte[] receivedMic = null;
		private bool isMultipartRelated = false;
		private bool isCertExchange = false;
		/// <summary>
		/// Outgoing AS2-Version written into MDN headers; defaults to "1.2" and is set through the
		/// AS2Version settings.
		/// </summary>
		public string xzb = "1.2";
		/// <summary>
		/// AS2-From of the received request, set by Ta; mdnHeaders echoes it back as the receipt's
		/// AS2-To.
		/// </summary>
		public string xzc = "";
		/// <summary>
		/// AS2-To of the received request; validateMessage compares it with requiredAs2To.
		/// </summary>
		public string x = "";
		public string xzd = "";
		/// <summary>
		/// Encoded Message-Id used in log and marker file names, produced by II; "NULL" when the
		/// request has no Message-Id.
		/// </summary>
		public string J = "";
		public string xze = "";
		/// <summary>
		/// Disposition-Notification-To header value; empty means no MDN was requested, so fe only
		/// returns 200 OK.
		/// </summary>
		public string xzf = "";
		/// <summary>
		/// Receipt-delivery-option header value; when non-empty the MDN is sent asynchronously by g
		/// to this URL.
		/// </summary>
		public string Z = "";
		public string cs = "";
		/// <summary>
		/// Value of signed-receipt-protocol inside Disposition-Notification-Options, set by Ta.
		/// </summary>
		public string cc = "";
		/// <summary>
		/// Value of signed-receipt-micalg inside Disposition-Notification-Options; micAlgorithm
		/// uses it when xyw does not force an algorithm.
		/// </summary>
		public string cb = "";
		public string cA = "";
		/// <summary>
		/// Sender signature algorithm reported by the decoder; xa clears it per message only when
		/// the CryptoAPI is not in use.
		/// </summary>
		public string cW = "";
		/// <summary>
		/// Signature scheme reported by the decoder; validateMessage requires "RSASSA-PSS" here
		/// when RequirePSS is on.
		/// </summary>
		public string cQ = "";
		/// <summary>
		/// Log writer shared by all logging helpers; output goes to files distinguished by
		/// extensions such as .log, .err, .mdn, .req and .dat.
		/// </summary>
		protected internal Bdq xzg = null;
		/// <summary>
		/// Receipt built by C; j() gives its header text and w() its body bytes, which fe, TM and
		/// nn read.
		/// </summary>
		protected internal Bgo xzh = null;
		/// <summary>
		/// Parallel lists: the value at index i of mdnHeaderValues belongs to the header name at
		/// index i of mdnHeaderNames, and mdnReport relies on that pairing.
		/// </summary>
		private Bha mdnHeaderNames = new Bha();
		private Bha mdnHeaderValues = new Bha();
		private string mdnWarning = "";
		private string reportingUA = "";
		/// <summary>
		/// When non-empty, mdnReport writes this text as the Disposition value instead of the one
		/// dispositionText derives.
		/// </summary>
		private string mdnDisposition = "";
		/// <summary>
		/// Each set bit lets processing continue when the matching processingStatus failure occurs,
		/// instead of throwing (for example bit 8 suppresses the authentication error).
		/// </summary>
		private int errorProcessingFlags = 0;
		/// <summary>
		/// Bits cleared from processingStatus before mdnText and dispositionText read it, so a set
		/// bit hides that failure from the receipt.
		/// </summary>
		private int errorReportingFlags = 0;
		/// <summary>
		/// Failure bitmask: 1 decrypt, 2 decompress, 4 integrity, 8 authentication, 16 protocol, 32
		/// MIC, 64 security, 128 unexpected, 256/512/1024 filename, 2048 write. 32768 means nothing
		/// has been processed yet, and xa resets it to 0 when parsing starts.
		/// </summary>
		private int processingStatus = 32768;
		private bool processChunkedEncoding = false;
		private bool acceptAnySignerCert = false;
		/// <summary>
		/// Certificate slots; certificateType chooses which of certificate, altCertificate or
		/// altRolloverCert B and j use, and signerCertType chooses between the two signer slots.
		/// </summary>
		private etP rolloverCert = null;
		private etP certificate = null;
		private etP secondaryCert = null;
		private etP signerCert = null;
		private etP secondarySignerCert = null;
		private etP altCertificate = null;
		private etP altRolloverCert = null;
		private etP sslCert = null;
		private etP sslServerCert = null;
		private etP altSslServerCert = null;
		private int asyncPostOption = 0;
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
		/// <summary>
		/// Holds the received EDI payload: its bytes or output stream, content type, file names and
		/// charset, filled by the decoder or by readPlainPayload.
		/// </summary>
		private BdK ediData = new BdK();
		/// <summary>
		/// Certificate exchange state; its request id and stored certificates come from
		/// processCertExchange.
		/// </summary>
		private BdJ certExchange = new BdJ();
		private string dataDir = null;
		private string contentType = "";
		private string smtpSubject = "Message Disposition Notification";
		private string smtpServer = "";
		private string smtpFrom = "";
		private string debugInfo = "";
		private string inSituMyId = "";
		private string inSituRequestDir = "";
		private string inSituLogDir = "";
		private string inSituStatusDir = "";
		private string inSituArchiveDir = "";
		private string inSituPayloadDir = "";
		/// <summary>
		/// Request headers as a list; fy, Tq and hi fill it, and Ta, getHeader and Nk read it.
		/// </summary>
		protected internal Bha yak = new Bha();
		/// <summary>
		/// Raw request bytes set by hb; xa resets it to the empty array after the body has been
		/// read.
		/// </summary>
		protected internal byte[] yal = ewY.h;
		/// <summary>
		/// Set once Tk has tried to write a 200 OK, even if that failed, so fe does not send a
		/// second plain acknowledgement.
		/// </summary>
		private bool acknowledged = false;
		private bool useCryptoApi = false;
		/// <summary>
		/// Header names for AS2-From, AS2-To, AS2-Version and EDIINT-Features. When yao is empty,
		/// Ta skips the AS2 headers and mdnHeaders emits no headers at all.
		/// </summary>
		protected internal string yao = "AS2-From";
		protected internal string bc = "AS2-To";
		protected internal string bb = "AS2-Version";
		protected internal string bA = "EDIINT-Features";
		/// <summary>
		/// File paths of CA certificates; isTrustedBySignerCA loads each one to decide whether an
		/// unconfigured signer can be accepted.
		/// </summary>
		private Bha signerCACerts = new Bha();
		/// <summary>
		/// CloseStreamAfterProcessing; when true, decodeMessage calls decoder.lg right after
		/// decoding.
		/// </summary>
		protected internal bool L = true;
		protected internal bool yaq = true;
		private etK transportSettings = new etK();
		private etf httpClient = null;
		private Bwe mimeParser = null;
		private eor decoder = null;
		private bool normalizeMic = false;
		private bool logHeadersSeparately = false;
		private BLN owner = null;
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
		private bool usePrintWriter = true;
		private Bhg httpContext = Bhg.S();
		/// <summary>
		/// InSitu plan matched for the current message; when non-null, xa captures the request and
		/// writes status files, and fe writes MDN status files through nn.
		/// </summary>
		protected BhJ ybe = null;
		/// <summary>
		/// Created only when InSitu-Request-Dir is set; its directories feed the plan search in bl.
		/// </summary>
		protected Bhe ybf = null;
		/// <summary>
		/// Collects InSitu failure text from parsing and from inSituExpectationsMet for the final
		/// result file written by nn.
		/// </summary>
		private string inSituReceiveError = "";
		/// <summary>
		/// Creates the log writer, MIME parser and HTTP client from the config. The owner is kept
		/// only when it is a BLN; otherwise forwarded events are dropped.
		/// </summary>
		public SyncAs2ReceiverEngine(object ownerObject, object config) : base(config)
		{
			xzg = new Bdq(this);
			mimeParser = new Bwe(config);
			httpClient = createHttpClient(this, config);
			if (ownerObject is BLN)
			{
				owner = (BLN)ownerObject;
			}
		}
		public virtual void xA(object ownerObject)
		{
			if (ownerObject is BLN)
			{
				owner = (BLN)ownerObject;
			}
		}
		public virtual void xW(string value)
		{
			httpClient.Oh(value);
		}
		public virtual string fm()
		{
			return httpClient.UI();
		}
		/// <summary>
		/// A null mdnMessageId yields "&lt;&gt;", because concatenating null adds nothing.
		/// </summary>
		public string M()
		{
			return "<" + mdnMessageId + ">";
		}
		public void n(string value)
		{
			if (!ewa.lP(value))
			{
				if (value.StartsWith("<", System.StringComparison.Ordinal))
				{
					value = ewa.UM(value, 1);
				}
				if (value.EndsWith(">", System.StringComparison.Ordinal))
				{
					value = ewa.Bl(value, 0, value.Length - 1);
				}
				if (value.StartsWith("@", System.StringComparison.Ordinal))
				{
					// The list includes '@', so the leading '@' itself becomes '_'; the
					// ewa.UM(value, 1) below then drops that first character.
					char[] invalidChars = new char[]{'"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n'};
					for (int index = 0; index < invalidChars.Length; index++)
					{
						value = value.Replace(invalidChars[index], '_');
					}
					try
					{
						string localPart = ewa.q();
						mdnMessageId = localPart + "@" + ewa.UM(value, 1);
					}
					catch (Exception)
					{
						mdnMessageId = null;
					}
				}
				else
				{
					mdnMessageId = value;
				}
			}
		}
		public string a()
		{
			return xzc;
		}
		public string S()
		{
			return x;
		}
		public string k()
		{
			return xzd;
		}
		public string g()
		{
			return xzb;
		}
		public void i(string version)
		{
			xzb = version;
		}
		public int q()
		{
			return errorProcessingFlags;
		}
		public void E(int flags)
		{
			errorProcessingFlags = flags;
		}
		public int E()
		{
			return errorReportingFlags;
		}
		public void S(int flags)
		{
			errorReportingFlags = flags;
		}
		/// <summary>
		/// certificateType 0 selects the primary certificate, 1 the alternate and 2 the alternate
		/// rollover; any other value falls back to the primary.
		/// </summary>
		public etP B()
		{
			if (certificateType == 0)
			{
				return certificate;
			}
			else if (certificateType == 1)
			{
				return altCertificate;
			}
			else if (certificateType == 2)
			{
				return altRolloverCert;
			}
			else
			{
				return certificate;
			}
		}
		/// <summary>
		/// A non-null certificate must have a private key (Uv), or error 10223 is thrown before
		/// anything changes. Only the primary slot is pushed to an existing decoder, whichever slot
		/// was just set.
		/// </summary>
		public void j(etP cert)
		{
			if (cert != null && !cert.Uv())
			{
				throw new ewr(10223, "Certificate must have a private key.");
			}
			if (certificateType == 0)
			{
				certificate = cert;
			}
			else if (certificateType == 1)
			{
				altCertificate = cert;
			}
			else if (certificateType == 2)
			{
				altRolloverCert = cert;
			}
			else
			{
				certificate = cert;
			}
			if (decoder != null)
			{
				decoder.o(certificate);
			}
		}
		public etP aM()
		{
			return rolloverCert;
		}
		/// <summary>
		/// Rollover certificates need a private key too; C uses this slot when SignWithSecondary is
		/// on and no alternate rollover certificate is set.
		/// </summary>
		public void a(etP cert)
		{
			if (cert != null && !cert.Uv())
			{
				throw new ewr(10223, "RolloverCertificate must have a private key.");
			}
			rolloverCert = cert;
		}
		public etP aa()
		{
			return sslCert;
		}
		public virtual void F(etP cert)
		{
			if (cert != null && !cert.Uv())
			{
				throw new ewr(10223, "SSLCert must have a private key.");
			}
			sslCert = cert;
		}
		public void M(int value)
		{
			asyncPostOption = value;
		}
		public int aN()
		{
			return asyncPostOption;
		}
		public int aW()
		{
			return xyy;
		}
		public BdK aT()
		{
			return ediData;
		}
		public string ax()
		{
			return encryptionType;
		}
		public string aS()
		{
			return encryptionAlgorithm;
		}
		public string ap()
		{
			return encryptionPaddingScheme;
		}
		public string ak()
		{
			return xzg.Y();
		}
		public string ar()
		{
			return xzg.R();
		}
		public void z(string directory)
		{
			xzg.o(directory);
		}
		public string aJ()
		{
			return logOptions;
		}
		public void cn(string options)
		{
			logOptions = options;
		}
		/// <summary>
		/// True when logOptions contains "all" or contains option as an ordinal substring. Example:
		/// with "status,errors", ci("errors") is true and ci("mdn") false. TO lowercases LogOptions
		/// so the lowercase constants match.
		/// </summary>
		protected internal bool ci(string option)
		{
			return logOptions.IndexOf(SyncAs2ReceiverEngine.N, StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option, StringComparison.Ordinal) == -1);
		}
		public string ag()
		{
			return incomingDirectory;
		}
		public void cE(string directory)
		{
			incomingDirectory = directory;
		}
		public string ad()
		{
			return cemCertDir;
		}
		public void cS(string directory)
		{
			cemCertDir = directory;
		}
		public int aU()
		{
			return xyw;
		}
		public void cj(int algorithm)
		{
			xyw = algorithm;
		}
		/// <summary>
		/// Formats the Received-Content-MIC value as the ewa.Br text of receivedMic, ", ", the hash
		/// name and CRLF. The name comes from the byte length of ewa.P(receivedMic): 16 md5, 20
		/// sha1, 28 sha-224, 32 sha-256, 48 sha-384, 64 sha-512. Other lengths use micAlgorithm
		/// when it names one of those hashes, otherwise sha1. An empty or missing MIC returns "".
		/// </summary>
		public string aq()
		{
			if (receivedMic == null || receivedMic.Length == 0)
			{
				return "";
			}
			else
			{
				string mic = ewa.Br(receivedMic) + ", ";
				int hashLength = ewa.P(receivedMic).Length;
				switch (hashLength)
				{
					case 16 :
					{
						mic += "md5";
						break;
					}
					
					case 20 :
					{
						mic += "sha1";
						break;
					}
					
					case 28 :
					{
						mic += "sha-224";
						break;
					}
					
					case 32 :
					{
						mic += "sha-256";
						break;
					}
					
					case 48 :
					{
						mic += "sha-384";
						break;
					}
					
					case 64 :
					{
						mic += "sha-512";
						break;
					}
					
					default :
					{
						string algorithm = micAlgorithm();
						// Either part of this condition true means micAlgorithm returned one of
						// the six known names, so it is used lowercased; any other name is
						// reported as sha1.
						if (!(!ewa.UT(algorithm, "sha1") && !ewa.UT(algorithm, "md5") && !ewa.UT(algorithm, "sha-256") && !ewa.UT(algorithm, "sha-384") && !ewa.UT(algorithm, "sha-512")) || ewa.UT(algorithm, "sha-224"))
						{
							mic += algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
						}
						else
						{
							mic += "sha1";
						}
						break;
					}
					
				}
				return mic + "\r\n";
			}
		}
		public Bgo af()
		{
			return xzh;
		}
		public void ca(Bgo receipt)
		{
			xzh = receipt;
		}
		public string ay()
		{
			return reportingUA;
		}
		public void cF(string value)
		{
			reportingUA = value;
		}
		public int aO()
		{
			return o;
		}
		public void cM(int mode)
		{
			o = mode;
		}
		public string aI()
		{
			return xzf;
		}
		public string al()
		{
			return mdnWarning;
		}
		public void cz(string warning)
		{
			mdnWarning = warning;
		}
		public string ac()
		{
			return xze;
		}
		public string aE()
		{
			return Z;
		}
		public void hv(string algorithm)
		{
			cW = algorithm;
		}
		public string av()
		{
			return cW;
		}
		public string aB()
		{
			return cQ;
		}
		public etP ah()
		{
			if (signerCertType == 1)
			{
				return secondarySignerCert;
			}
			else
			{
				return signerCert;
			}
		}
		/// <summary>
		/// Stores into the slot chosen by signerCertType. An existing decoder is then given a fresh
		/// list holding whichever of the two signer slots are set.
		/// </summary>
		public void hc(etP cert)
		{
			if (signerCertType == 1)
			{
				secondarySignerCert = cert;
			}
			else
			{
				signerCert = cert;
			}
			if (decoder != null)
			{
				Bha certs = new Bha();
				if (signerCert != null)
					certs.Add(signerCert);
				if (secondarySignerCert != null)
					certs.Add(secondarySignerCert);
				decoder.uD(certs);
			}
		}
		public bool aZ()
		{
			return acceptAnySignerCert;
		}
		public void hh(bool accept)
		{
			acceptAnySignerCert = accept;
		}
		public int NM()
		{
			return xyx;
		}
		public void hn(int protocol)
		{
			xyx = protocol;
		}
		public byte[] Na()
		{
			return yal;
		}
		/// <summary>
		/// Loads the request from bytes: the status resets to 32768 and a non-empty array is
		/// wrapped in a BSK stream. Null or empty input leaves t null, so Tq will then read from
		/// the HTTP context through fy.
		/// </summary>
		public void hb(byte[] request)
		{
			processingStatus = 32768;
			this.t = null;
			yal = request != null?request : ewY.h;
			if (yal.Length != 0)
			{
				this.t = new BSK(request);
			}
		}
		public Bha NS()
		{
			return yak;
		}
		/// <summary>
		/// Replaces the header list and re-extracts AS2 fields, Message-Id and MDN options through
		/// Ta.
		/// </summary>
		public void hi(Bha headers)
		{
			yak = headers;
			Ta();
		}
		public string Nk()
		{
			return eLh.C(yak);
		}
		/// <summary>
		/// Parses header text into yak, resets the status to "nothing processed" and re-extracts
		/// fields; Tq uses this after reading headers from the stream.
		/// </summary>
		public void hE(string headers)
		{
			eLh.n(yak, headers);
			processingStatus = 32768;
			Ta();
		}
		public string Ng()
		{
			return cb;
		}
		public string Nq()
		{
			return cc;
		}
		public int NE()
		{
			return processingStatus;
		}
		public string NB()
		{
			return signatureType;
		}
		public Bha WM()
		{
			return mimeParser.fd();
		}
		public Bha Wa()
		{
			return certExchange.C();
		}
		public virtual void hp(etK settings)
		{
			transportSettings = settings;
		}
		public virtual etK WS()
		{
			return transportSettings;
		}
		public string Wk()
		{
			return xzg.u();
		}
		public void hW(string logFileName)
		{
			xzg.X(logFileName);
		}
		public bool Wg()
		{
			return usePss;
		}
		public void hG(bool value)
		{
			usePss = value;
		}
		/// <summary>
		/// A null context is ignored, so the previous context stays in use.
		/// </summary>
		public void hT(object context)
		{
			if (context != null)
			{
				httpContext = new Bhg(context);
			}
		}
		/// <summary>
		/// Virtual hook that beginLog checks: when false the log starts with xzg.L, otherwise with
		/// xzg.w.
		/// </summary>
		protected internal virtual bool ff()
		{
			return false;
		}
		/// <summary>
		/// Writes a log-name token for name into output and returns true, or returns false for
		/// unknown names. For "MessageId", one leading "&lt;" and one trailing "&gt;" are removed;
		/// the rest is hashed when HashLogNames is on, else encoded by BwP.n, and wrapped in braces
		/// unless QuoteEncodedMessageId is off. Example: "&lt;abc@host&gt;" is processed as
		/// "abc@host". checkDuplicate builds its marker path this way.
		/// </summary>
		public virtual bool II(BSL output, string name)
		{
			if (ewa.UT(name, "AS2From"))
			{
				output.fx(xzc);
			}
			else if (ewa.UT(name, "MessageId"))
			{
				string messageId = xze;
				if (messageId == null || messageId.Length == 0)
				{
					J = "NULL";
				}
				else
				{
					int start = 0;
					if (messageId.Length > 0 && messageId[0] == '<')
					{
						start++;
					}
					int end = messageId.Length;
					if (messageId[end - 1] == '>')
					{
						end--;
					}
					messageId = ewa.Bl(messageId, start, end);
					if (hashLogNames)
					{
						J = SyncAs2SenderEngine.Sr(messageId);
					}
					else
					{
						J = BwP.n(messageId);
					}
				}
				if (quoteEncodedMessageId)
				{
					output.fx("{" + J + "}");
				}
				else
				{
					output.fx(J);
				}
			}
			else if (ewa.UT(name, "CustomData"))
			{
				output.fx(customData);
			}
			else
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Starts the log once per message (xzg.S reports whether it already started). With
		/// "status" logging it writes the sender engine's banner text and the client IP when an
		/// HTTP request is available.
		/// </summary>
		private void beginLog()
		{
			if (!xzg.S())
			{
				if (!this.ff())
				{
					xzg.L();
				}
				else
				{
					xzg.w();
				}
				if (ci(SyncAs2ReceiverEngine.m))
				{
					xzg.n(".log", SyncAs2SenderEngine.Nq());
					Bhg context = httpContext;
					if (context != null)
					{
						BhM request = context.pU();
						if (request != null)
							xzg.n(".log", "IP: " + request.pI() + "\r\n");
					}
				}
			}
		}
		/// <summary>
		/// With "status" logging, appends signature, encryption, compression, file name and
		/// attachment count, followed by any collected warnings.
		/// </summary>
		private void logSummary()
		{
			if (ci(SyncAs2ReceiverEngine.m))
			{
				if (signatureType != null && signatureType.Length > 0)
				{
					xzg.n(".log", "\r\nSignature: " + signatureType + "\r\n");
				}
				if (encryptionType != null && encryptionType.Length > 0)
				{
					xzg.n(".log", "\r\nEncryption: " + encryptionType + "\r\n");
				}
				if (xyy == 1)
				{
					xzg.n(".log", "\r\nCompression: Zlib\r\n");
				}
				if (fileName != null && fileName.Length > 0)
				{
					xzg.n(".log", "\r\nFilename: " + fileName + "\r\n");
				}
				if (mimeParser.fd().Count > 0)
				{
					xzg.n(".log", "\r\n\tWith " + mimeParser.fd().Count.ToString() + " attachments.\r\n");
				}
				xzg.n(".log", warnings);
			}
		}
		/// <summary>
		/// Errors go to .err when "errors" is enabled and also to .log when "status" is enabled;
		/// each option is checked on its own.
		/// </summary>
		private void logError(string message)
		{
			if (ci(SyncAs2ReceiverEngine.T))
			{
				xzg.n(".err", "\r\nERROR: " + message + "\r\n");
			}
			if (ci(SyncAs2ReceiverEngine.m))
			{
				xzg.n(".log", "\r\nERROR: " + message + "\r\n");
			}
		}
		private void logMdn()
		{
			TM();
		}
		/// <summary>
		/// With "mdn" logging and a built receipt, writes its headers, the ewY.U separator bytes
		/// and its body to the .mdn log.
		/// </summary>
		public void TM()
		{
			if (ci(SyncAs2ReceiverEngine.U) && xzh != null)
			{
				xzg.n(".mdn", xzh.j());
				xzg.i(".mdn", ewY.U);
				xzg.i(".mdn", xzh.w());
			}
		}
		public void hd(BSi stream)
		{
			this.t = stream;
		}
		/// <summary>
		/// Reads the request from the current HTTP context: the input stream becomes t and every
		/// header is copied into yak after clearing it. A missing context or request throws 704;
		/// other failures are wrapped as 703. Ta then refreshes the derived fields.
		/// </summary>
		public virtual void fy()
		{
			Bhg context = httpContext;
			if (context == null)
			{
				throw new ewr(704, "There is not a current HTTP Context.");
			}
			BhM request = context.pU();
			if (request == null)
			{
				throw new ewr(704, "There is no valid HTTP session from which to read a request.");
			}
			debugInfo += "[AS2Receiver] Reading request.\r\n";
			try
			{
				this.t = (BSi)request.pl();
				yak.Clear();
				System.Collections.Specialized.NameValueCollection headers = request.pe();
				foreach (string key in headers.AllKeys)
				{
					string value = headers.Get(key);
					yak.Add(new etz(key, value));
				}
			}
			catch (Exception ex)
			{
				throw new ewr(ex, 703, ewr.n(ex));
			}
			Ta();
			debugInfo += "[AS2Receiver] Finished reading request.\r\n";
		}
		private string getHeader(string name)
		{
			return SyncSmimeEngine.M(yak, name);
		}
		private bool hasHeader(string name)
		{
			return eLh.i(yak, name);
		}
		/// <summary>
		/// Copies header values into fields. The AS2 headers are read only when yao is non-empty.
		/// Example: Disposition-Notification-Options "signed-receipt-protocol=optional,
		/// pkcs7-signature; signed-receipt-micalg=optional, sha-256" gives cc "optional,
		/// pkcs7-signature" (cut at ';') and cb "optional, sha-256" (runs to the end).
		/// </summary>
		protected internal void Ta()
		{
			if (!yao.Equals(""))
			{
				xzc = SyncAs2SenderEngine.Sw(this.getHeader(yao));
				x = SyncAs2SenderEngine.Sw(this.getHeader(bc));
				xzd = this.getHeader(bb);
			}
			xze = this.getHeader("Message-Id");
			xzf = this.getHeader("Disposition-Notification-To");
			Z = this.getHeader("Receipt-delivery-option");
			cs = this.getHeader("Subject");
			contentType = this.getHeader("Content-Type");
			string options = this.getHeader("Disposition-Notification-Options");
			cc = extractValue(options, 0, "signed-receipt-protocol=", ";\r");
			cb = extractValue(options, 0, "signed-receipt-micalg=", ";\r");
			cA = this.getHeader("EDIINT-Features");
		}
		/// <summary>
		/// String settings dispatcher. setting.S matches a name, Or() marks a query that returns
		/// the current value, and Op, Oh, OJ and Of read bool, int and string values. Names
		/// answered only for queries fall through to later checks when set, ending in base.TO.
		/// Unknown names also go to base.TO, and most handled settings return "".
		/// </summary>
		protected internal override string TO(ewq setting)
		{
			if (setting.S("AcceptAnySignerCert"))
			{
				if (setting.Or())
				{
					return (aZ().ToString()) ?? "";
				}
				this.hh(setting.Op());
			}
			else if (setting.S("AcceptAnySSLServerCert") || setting.S("AcceptAnyServerCert"))
			{
				if (setting.Or())
				{
					return (acceptAnyServerCert.ToString()) ?? "";
				}
				acceptAnyServerCert = setting.Op();
			}
			else if (setting.S("AssumeEncrypted"))
			{
				if (setting.Or())
				{
					return (d.ToString()) ?? "";
				}
				d = setting.Op();
			}
			else if (setting.S("AssumeSigned"))
			{
				if (setting.Or())
				{
					return (xyr.ToString()) ?? "";
				}
				xyr = setting.Op();
			}
			else if (setting.S("AsyncMDNClientAuth"))
			{
				if (setting.Or())
				{
					return (asyncMdnClientAuth.ToString()) ?? "";
				}
				asyncMdnClientAuth = setting.Op();
			}
			else if (setting.S("User"))
			{
				if (setting.Or())
				{
					return user;
				}
				user = setting.OJ();
			}
			else if (setting.S("Password"))
			{
				if (setting.Or())
				{
					return password;
				}
				password = setting.OJ();
			}
			else if (setting.S("AuthScheme"))
			{
				if (setting.Or())
				{
					return (authScheme.ToString()) ?? "";
				}
				authScheme = setting.Oh();
			}
			else if (setting.S("MaxParts"))
			{
				if (setting.Or())
				{
					return (mimeParser.M().ToString()) ?? "";
				}
				mimeParser.g(setting.Oh());
			}
			else if (setting.S("AS2Version") || setting.S("AS2VersionOutgoing"))
			{
				if (setting.Or())
				{
					return g();
				}
				this.i(setting.OJ());
			}
			else
			{
				if (setting.S("AS2VersionIncoming") && setting.Or())
				{
					return k();
				}
				// data-dir is write-only here; a query falls through to the same assignment, since
				// this branch does not check Or().
				if (setting.S("data-dir"))
				{
					dataDir = setting.OJ();
				}
				else
				{
					// debuginfo returns the collected trace text for both queries and assignments.
					if (setting.S("debuginfo"))
					{
						return debugInfo;
					}
					if (setting.S("DecodeQuotedPrintable"))
					{
						if (setting.Or())
						{
							return (decodeQuotedPrintable.ToString()) ?? "";
						}
						decodeQuotedPrintable = setting.Op();
					}
					else
					{
						if (setting.S("EncryptionAlgorithm") && setting.Or())
						{
							return eaL.o(this.aS());
						}
						if (setting.S("EncryptionPaddingScheme") && setting.Or())
						{
							return ap();
						}
						if (setting.S("EncryptionType") && setting.Or())
						{
							return this.ax();
						}
						if (setting.S("ErrorProcessingFlags"))
						{
							if (setting.Or())
							{
								return (this.q().ToString()) ?? "";
							}
							E(setting.Oh());
						}
						else if (setting.S("ErrorReportingFlags"))
						{
							if (setting.Or())
							{
								return (this.E().ToString()) ?? "";
							}
							this.S(setting.Oh());
						}
						else
						{
							if (setting.S("FileName") && setting.Or())
							{
								return fileName;
							}
							if (setting.S("InSitu-Archive-Dir"))
							{
								inSituArchiveDir = setting.OJ();
							}
							else if (setting.S("InSitu-Log-Dir"))
							{
								inSituLogDir = setting.OJ();
							}
							else if (setting.S("InSitu-MyId"))
							{
								inSituMyId = setting.OJ();
							}
							else if (setting.S("InSitu-Payload-Dir"))
							{
								inSituPayloadDir = setting.OJ();
							}
							else if (setting.S("InSitu-Request-Dir"))
							{
								inSituRequestDir = setting.OJ();
								// Setting the request directory creates the InSitu helper; xa only
								// searches for a plan when this object exists.
								ybf = new Bhe();
							}
							else if (setting.S("InSitu-Status-Dir"))
							{
								inSituStatusDir = setting.OJ();
							}
							else if (setting.S("LogOptions"))
							{
								if (setting.Or())
								{
									return this.aJ();
								}
								// Lowercased so ci's case-sensitive substring tests against the
								// lowercase option constants succeed.
								cn(setting.OJ().ToLower(System.Globalization.CultureInfo.InvariantCulture));
							}
							else if (setting.S("MDNMessageId"))
							{
								if (setting.Or())
								{
									return this.M();
								}
								this.n(setting.Of());
							}
							else if (setting.S("MDNMICAlgorithm"))
							{
								if (setting.Or())
								{
									return (aU().ToString()) ?? "";
								}
								cj(setting.Oh());
							}
							else if (setting.S("MDNReportingUA"))
							{
								if (setting.Or())
								{
									return ay();
								}
								cF(setting.Of());
							}
							else if (setting.S("MDNSendingMode"))
							{
								if (setting.Or())
								{
									return (aO().ToString()) ?? "";
								}
								cM(setting.Oh());
							}
							else if (setting.S("MDNWarning"))
							{
								if (setting.Or())
								{
									return al();
								}
								cz(setting.Of());
							}
							else if (setting.S("ProcessingError"))
							{
								// A query reports any non-zero status, including the 32768 "not
								// processed" value. Setting true adds bit 128 (unexpected error);
								// setting false clears every bit to 0.
								if (setting.Or())
								{
									return (processingStatus != 0).ToString() ?? "";
								}
								if (setting.Op())
								{
									processingStatus |= 128;
								}
								else
								{
									processingStatus = 0;
								}
							}
							else if (setting.S("ProcessMIMEHeaders"))
							{
								if (setting.Or())
								{
									return (processMimeHeaders.ToString()) ?? "";
								}
								processMimeHeaders = setting.Op();
							}
							else if (setting.S("RequireAS2To"))
							{
								if (setting.Or())
								{
									return requiredAs2To;
								}
								requiredAs2To = setting.OJ();
							}
							else if (setting.S("ReceiptSigningProtocol"))
							{
								if (setting.Or())
								{
									return (this.NM().ToString()) ?? "";
								}
								hn(setting.Oh());
							}
							else if (setting.S("RequestFile"))
							{
								if (setting.Or())
								{
									return l ?? "";
								}
								l = setting.OJ();
							}
							else
							{
								if (setting.S("RequestedMICAlgorithms") && setting.Or())
								{
									return this.Ng();
								}
								if (setting.S("RequestedSignatureProtocol") && setting.Or())
								{
									return this.Nq();
								}
								if (setting.S("RequireEncrypt"))
								{
									if (setting.Or())
									{
										return (requireEncrypt.ToString()) ?? "";
									}
									requireEncrypt = setting.Op();
								}
								else if (setting.S("RequireSign"))
								{
									if (setting.Or())
									{
										return (requireSign.ToString()) ?? "";
									}
									requireSign = setting.Op();
								}
								else if (setting.S("RequireOAEP"))
								{
									if (setting.Or())
									{
										return (requireOaep.ToString()) ?? "";
									}
									requireOaep = setting.Op();
								}
								else if (setting.S("RequirePSS"))
								{
									if (setting.Or())
									{
										return (requirePss.ToString()) ?? "";
									}
									requirePss = setting.Op();
								}
								else if (setting.S("SenderSignatureAlgorithm"))
								{
									if (setting.Or())
									{
										return this.av();
									}
									this.hv(setting.OJ());
								}
								else
								{
									if (setting.S("SenderSignatureScheme") && setting.Or())
									{
										return this.aB();
									}
									if (setting.S("SignatureType") && setting.Or())
									{
										return this.NB();
									}
									if (setting.S("SignWithSecondary"))
									{
										if (setting.Or())
										{
											return (signWithSecondary.ToString()) ?? "";
										}
										signWithSecondary = setting.Op();
									}
									else if (setting.S("SMTPFrom"))
									{
										if (setting.Or())
										{
											return smtpFrom;
										}
										smtpFrom = setting.OJ();
									}
									else if (setting.S("SMTPServer"))
									{
										if (setting.Or())
										{
											return smtpServer;
										}
										smtpServer = setting.OJ();
									}
									else if (setting.S("SMTPSubject") || setting.S("ResponseSubject"))
									{
										if (setting.Or())
										{
											return smtpSubject;
										}
										smtpSubject = setting.OJ();
									}
									else if (setting.S("UseCryptoAPI"))
									{
										if (setting.Or())
										{
											return (useCryptoApi.ToString()) ?? "";
										}
										useCryptoApi = setting.Op();
									}
									else if (setting.S("UseStatusCodeOnly"))
									{
										if (setting.Or())
										{
											return (useStatusCodeOnly.ToString()) ?? "";
										}
										useStatusCodeOnly = setting.Op();
									}
									else if (setting.S("DecodeTempDirectory"))
									{
										if (setting.Or())
										{
											return decodeTempDirectory;
										}
										decodeTempDirectory = setting.OJ();
									}
									else if (setting.S("CloseStreamAfterProcessing"))
									{
										if (setting.Or())
										{
											return (this.L.ToString()) ?? "";
										}
										this.L = setting.Op();
									}
									else if (setting.S("BufferRequest"))
									{
										if (setting.Or())
										{
											return (yaq.ToString()) ?? "";
										}
										yaq = setting.Op();
									}
									else if (setting.S("EncodedMessageId"))
									{
										if (setting.Or())
										{
											return (J) ?? "";
										}
										J = setting.OJ();
									}
									else if (setting.S("HashLogNames"))
									{
										if (setting.Or())
										{
											return (hashLogNames.ToString()) ?? "";
										}
										hashLogNames = setting.Op();
									}
									else if (setting.S("QuoteEncodedMessageId"))
									{
										if (setting.Or())
										{
											return (quoteEncodedMessageId.ToString()) ?? "";
										}
										quoteEncodedMessageId = setting.Op();
									}
									else if (setting.S("DetectDuplicates"))
									{
										if (setting.Or())
										{
											return (detectDuplicates.ToString()) ?? "";
										}
										detectDuplicates = setting.Op();
									}
									else if (setting.S("DetectDuplicatesFolder"))
									{
										if (setting.Or())
										{
											return detectDuplicatesFolder;
										}
										detectDuplicatesFolder = setting.Of();
									}
									else if (setting.S("WarnOnMDNFailure"))
									{
										if (setting.Or())
										{
											return (warnOnMdnFailure.ToString()) ?? "";
										}
										warnOnMdnFailure = setting.Op();
									}
									else if (setting.S("NormalizeMIC"))
									{
										if (setting.Or())
										{
											return (normalizeMic.ToString()) ?? "";
										}
										normalizeMic = setting.Op();
									}
									else if (setting.S("LogDebug"))
									{
										if (setting.Or())
										{
											return (xzg.rO().ToString()) ?? "";
										}
										xzg.V(setting.Op());
									}
									else if (setting.S("LogHeadersToSeparateFile"))
									{
										if (setting.Or())
										{
											return (logHeadersSeparately.ToString()) ?? "";
										}
										logHeadersSeparately = setting.Op();
									}
									else if (setting.S("LogFilename"))
									{
										if (setting.Or())
										{
											return Wk();
										}
										hW(setting.Of());
									}
									else
									{
										if (setting.S("ETag") && setting.Or())
										{
											string eTag = this.getETag();
											return eTag == null?"" : eTag;
										}
										if (setting.S("CEMCertDir"))
										{
											if (setting.Or())
												return this.ad();
											cS(setting.OJ());
										}
										else if (setting.S("InvalidFilenameMDNAction"))
										{
											if (setting.Or())
											{
												return (invalidFilenameMdnAction.ToString()) ?? "";
											}
											invalidFilenameMdnAction = setting.Oh();
										}
										else if (setting.S("SignerCertType"))
										{
											if (setting.Or())
											{
												return (signerCertType.ToString()) ?? "";
											}
											signerCertType = setting.Oh();
										}
										else if (setting.S("CertificateType"))
										{
											if (setting.Or())
											{
												return (certificateType.ToString()) ?? "";
											}
											certificateType = setting.Oh();
										}
										else if (setting.S("SSLAcceptServerCertType"))
										{
											if (setting.Or())
											{
												return (sslAcceptServerCertType.ToString()) ?? "";
											}
											sslAcceptServerCertType = setting.Oh();
										}
										else
										{
											if (setting.S("RequestType") && setting.Or())
											{
												return (requestType.ToString()) ?? "";
											}
											if (setting.S("CEMRequestId") && setting.Or())
											{
												return certExchange.S();
											}
											if (setting.S("CustomData"))
											{
												if (setting.Or())
												{
													return customData;
												}
												customData = setting.Of();
											}
											else if (setting.S("OverwriteCEMCerts"))
											{
												if (setting.Or())
												{
													return (overwriteCemCerts.ToString()) ?? "";
												}
												overwriteCemCerts = setting.Op();
											}
											else if (setting.S("MDNDisposition"))
											{
												if (setting.Or())
												{
													return mdnDisposition;
												}
												mdnDisposition = setting.OJ();
											}
											else if (setting.S("FilenameSource"))
											{
												if (setting.Or())
												{
													return (filenameSource.ToString()) ?? "";
												}
												filenameSource = setting.Oh();
											}
											else if (!(!setting.S("ProxyAuthorization") && !setting.S("ProxyAuthScheme") && !setting.S("ProxyPassword") && !setting.S("ProxyPort") && !setting.S("ProxyServer") && !setting.S("ProxySSL") && !setting.S("ProxyUser") && !setting.S("FirewallData") && !setting.S("InBufferSize") && !setting.S("OutBufferSize") && !setting.S("SSLEnabledProtocols") && !setting.S("UseIPv6") && !setting.S("FollowRedirects") && !setting.S("UserAgent") && !setting.S("UsePlatformHTTPClient") && !setting.S("HttpVersion") && !setting.S("ReuseSSLSession") && !setting.S("SSLCipherStrength") && !setting.S("SSLIncludeCertChain") && !setting.S("SSLSecurityFlags") && !setting.S("SSLEnabledCipherSuites") && !setting.S("TLS12SignatureAlgorithms") && !setting.S("TLS12SupportedGroups") && !setting.S("TLS13SupportedGroups") && !setting.S("TLS13KeyShareGroups")) || setting.S("TLS13SignatureAlgorithms"))
											{
												httpClient.TO(setting);
											}
											else if (setting.S("AsyncMDNTimeout"))
											{
												if (setting.Or())
												{
													return (httpClient.B().ToString()) ?? "";
												}
												httpClient.Tr(setting.Oh());
											}
											else if (setting.S("From"))
											{
												if (setting.Or())
												{
													return httpClient.vh();
												}
												httpClient.OU(setting.Of());
											}
											else if (setting.S("WrapDigestInfo"))
											{
												if (setting.Or())
												{
													return (wrapDigestInfo.ToString()) ?? "";
												}
												wrapDigestInfo = setting.Op();
											}
											else if (setting.S("UsePSS"))
											{
												if (setting.Or())
												{
													return (usePss.ToString()) ?? "";
												}
												usePss = setting.Op();
											}
											else if (setting.S("AlternateCharsetNames"))
											{
												if (setting.Or())
												{
													return (alternateCharsetNames) ?? "";
												}
												alternateCharsetNames = setting.OJ();
											}
											else if (setting.S("UsePrintWriter"))
											{
												if (setting.Or())
												{
													return (usePrintWriter.ToString()) ?? "";
												}
												usePrintWriter = setting.Op();
											}
											else if (setting.S("AcceptAnyHashAlgorithm"))
											{
												if (setting.Or())
												{
													return (acceptAnyHashAlgorithm.ToString()) ?? "";
												}
												acceptAnyHashAlgorithm = setting.Op();
											}
											else if (setting.S("RequiredSignatureAlgorithms"))
											{
												if (setting.Or())
												{
													return (requiredSignatureAlgorithms) ?? "";
												}
												requiredSignatureAlgorithms = setting.OJ();
											}
											else if (setting.S("ProcessChunkedEncoding"))
											{
												if (setting.Or())
												{
													return (processChunkedEncoding.ToString()) ?? "";
												}
												processChunkedEncoding = setting.Op();
											}
											else if (setting.S("ReceivedFileHash"))
											{
												if (setting.Or())
												{
													return ewa.Bq(receivedMic);
												}
												// The text is converted to bytes with ewa.By and
												// read back with ewa.Bq; checkDuplicate and aq then
												// work from these bytes.
												receivedMic = ewa.By(setting.Of());
											}
											else if (setting.S("SignerCACert"))
											{
												if (setting.Or())
												{
													return "";
												}
												// A leading "+" appends one CA certificate path;
												// without it the list is replaced by this single
												// path. Queries always return "".
												string caCert = setting.Of();
												if (caCert.StartsWith("+", System.StringComparison.Ordinal))
												{
													signerCACerts.Add(ewa.UM(caCert, 1));
												}
												else
												{
													signerCACerts.Clear();
													signerCACerts.Add(caCert);
												}
											}
											else
											{
												// Both logging switches below return "" directly
												// instead of reaching the shared return at the end.
												if (setting.S("LazyCreateLogFile"))
												{
													if (setting.Or())
													{
														return (xzg.E().ToString()) ?? "";
													}
													xzg.g(setting.Op());
													return "";
												}
												if (setting.S("IgnoreLoggingErrors"))
												{
													if (setting.Or())
													{
														return (xzg.B().ToString()) ?? "";
													}
													xzg.u(setting.Op());
													return "";
												}
												if (setting.S("UseResponseEnd"))
												{
													if (setting.Or())
													{
														return (useResponseEnd.ToString()) ?? "";
													}
													useResponseEnd = setting.Op();
												}
												else
												{
													return base.TO(setting);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		}
		/// <summary>
		/// sslAcceptServerCertType 1 selects the alternate slot; any other value uses the primary
		/// one. fO reads it back the same way.
		/// </summary>
		public virtual void xQ(etP cert)
		{
			if (sslAcceptServerCertType == 1)
			{
				altSslServerCert = cert;
			}
			else
			{
				sslServerCert = cert;
			}
		}
		public virtual etP fO()
		{
			if (sslAcceptServerCertType == 1)
			{
				return altSslServerCert;
			}
			else
			{
				return sslServerCert;
			}
		}
		public string TS()
		{
			return restartDirectory;
		}
		public void ha(string directory)
		{
			restartDirectory = directory;
		}
		/// <summary>
		/// Parses profile text into a BwP bound to this engine and applies certificates,
		/// directories and requirements through applyProfile.
		/// </summary>
		public void hK(string profileData)
		{
			BwP profile = new BwP(null, this);
			profile.hU(profileData);
			applyProfile(profile);
		}
		public void KK(int code, string message)
		{
		}
		public virtual void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
		}
		public void KI(int code, string message)
		{
		}
		public virtual void FireEndTransfer(int direction)
		{
		}
		public override void FireError(int errorCode, string description)
		{
			if (owner != null)
			{
				owner.FireError(errorCode, description);
			}
		}
		public void M(string requestId, string partner)
		{
			if (owner != null)
			{
				owner.FireCEMRequest(requestId, partner);
			}
		}
		public void w(string requestId, string partner)
		{
			if (owner != null)
			{
				owner.FireCEMResponse(requestId, partner);
			}
		}
		/// <summary>
		/// Handles a payload filename report. The owner may flag a duplicate through the
		/// one-element array. Unless this is a CEM message or the action is 0: action 1 records an
		/// MDN warning, with duplicate checked before illegal and illegal before missing. Action 2
		/// sets status bit 256, 512 or 1024 and throws eoC 776, 777 or 778 unless
		/// errorProcessingFlags has that bit.
		/// </summary>
		public void bs(string dataName, string dataInfo, bool nameMissing, bool nameIllegal, bool nameDuplicate)
		{
			bool[] duplicate = new bool[]{nameDuplicate};
			k(dataName, dataInfo, duplicate);
			nameDuplicate = duplicate[0];
			if (!isCertExchange && invalidFilenameMdnAction != 0)
			{
				if (invalidFilenameMdnAction == 1)
				{
					if (nameDuplicate)
					{
						cz("Duplicate-filename-encountered, unique filename generated");
						if (ci(SyncAs2ReceiverEngine.m))
							xzg.n(".log", "Duplicate document detected, unique filename generated.\r\n");
					}
					else if (nameIllegal)
					{
						cz("Illegal filename, unique filename generated");
						if (ci(SyncAs2ReceiverEngine.m))
							xzg.n(".log", "Illegal filename, unique filename generated.\r\n");
					}
					else if (nameMissing)
					{
						cz("Filename for payload not provided, unique filename generated");
						if (ci(SyncAs2ReceiverEngine.m))
							xzg.n(".log", "Filename for payload not provided, unique filename generated.\r\n");
					}
				}
				else if (invalidFilenameMdnAction == 2)
				{
					if (nameDuplicate)
					{
						processingStatus |= 256;
						if ((errorProcessingFlags & 256) == 0)
						{
							string duplicateMessage = "Duplicate filename.";
							throw new eoC(776, duplicateMessage);
						}
					}
					else if (nameIllegal)
					{
						processingStatus |= 512;
						if ((errorProcessingFlags & 512) == 0)
						{
							string illegalMessage = "Do not accept illegal filename.";
							throw new eoC(777, illegalMessage);
						}
					}
					else if (nameMissing)
					{
						processingStatus |= 1024;
						if ((errorProcessingFlags & 1024) == 0)
						{
							string emptyMessage = "Do not accept empty filename.";
							throw new eoC(778, emptyMessage);
						}
					}
				}
			}
		}
		public void k(string dataName, string dataInfo, bool[] duplicate)
		{
			if (owner != null)
			{
				owner.FireEDIDataInfo(dataName, dataInfo, duplicate);
			}
		}
		public void WQ(string issuer, string serialNumber, string subject, string algorithm)
		{
			if (owner != null)
			{
				owner.FireRecipientInfo(issuer, serialNumber, subject, algorithm);
			}
		}
		/// <summary>
		/// After the owner sees the signer certificate it may change the signer slots through hc,
		/// so the decoder's signer list is rebuilt afterwards.
		/// </summary>
		public void WK(string issuer, string serialNumber, string subject, byte[] certEncoded)
		{
			if (owner != null)
			{
				owner.FireSignerCertInfo(issuer, serialNumber, subject, certEncoded);
				applySignerCerts();
			}
		}
		public virtual void FireHeader(string field, string value)
		{
		}
		public void Wl(int code, string text, string detail)
		{
		}
		public void Ky(string name, bool[] accept)
		{
		}
		public void G(string first, string second, string third, string fourth, string fifth, bool flag)
		{
		}
		public virtual void FireStartTransfer(int direction)
		{
		}
		public void WN(string text, int code, string detail)
		{
		}
		public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
		}
		public virtual void FireSSLStatus(string message)
		{
			if (owner != null)
			{
				owner.FireSSLStatus(message);
			}
		}
		/// <summary>
		/// Pre-accepts a server certificate whose encoding equals either configured server
		/// certificate (compared with ewa.UO); the owner then sees the result and can change
		/// accept[0].
		/// </summary>
		public virtual void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (sslServerCert != null && ewa.UO(certEncoded, sslServerCert.vx()))
			{
				accept[0] = true;
			}
			if (!accept[0] && altSslServerCert != null && ewa.UO(certEncoded, altSslServerCert.vx()))
			{
				accept[0] = true;
			}
			if (owner != null)
			{
				owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public virtual void Iy(string logType, byte[] data)
		{
			if (owner != null)
				owner.FireLog(logType, data);
		}
		/// <summary>
		/// Delivers an asynchronous MDN. A null URL, empty receipt or empty headers throws 772.
		/// URLs starting with "http" in any case are posted through the HTTP client; setup errors
		/// and post errors both become 762. "mailto:" URLs, matched case-sensitively, are mailed
		/// through SMTP. Anything else throws 702, whose message reports Z rather than the url
		/// argument.
		/// </summary>
		public void g(string url, byte[] receipt, string headers)
		{
			if (url == null)
			{
				string urlMessage = "Could not send Async MDN: you must specify the URL.";
				throw new ewr(772, urlMessage);
			}
			if (receipt == null || receipt.Length == 0)
			{
				string receiptMessage = "Could not send Async MDN: you must specify the receipt to be sent.";
				throw new ewr(772, receiptMessage);
			}
			if (headers == null || headers.Length == 0)
			{
				string headersMessage = "Could not send Async MDN: you must specify the receipt headers to be sent.";
				throw new ewr(772, headersMessage);
			}
			if (url.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("http", System.StringComparison.Ordinal))
			{
				try
				{
					if (httpClient == null)
					{
						httpClient = createHttpClient(this, vdz);
					}
					// "RecordToFile" is not matched in this class, so TO resolves it through
					// base.TO and the result is passed on to the HTTP client.
					httpClient.TO("RecordToFile=" + TO("RecordToFile"));
					// Credentials and the auth scheme are applied only when a non-empty user is
					// set.
					if (user != null && !ewa.UT(user, ""))
					{
						httpClient.GG(authScheme);
						httpClient.Rz(user);
						httpClient.GY(password);
					}
					httpClient.Un(acceptAnyServerCert);
					httpClient.OJ(sslServerCert);
					httpClient.Op(sslCert);
					httpClient.nY(asyncPostOption);
					httpClient.UV(transportSettings);
					try
					{
						// The Date header is appended to the caller's headers; if its value cannot
						// be produced, the receipt is still posted without it.
						headers = headers + "Date: " + SyncAs2SenderEngine.NE() + "\r\n";
					}
					catch (Exception)
					{
					}
					httpClient.Gu(headers);
					httpClient.Ro(receipt);
				}
				catch (Exception configEx)
				{
					string configMessage = "Could not configure asynchronous post: " + ewr.n(configEx);
					throw new ewr(762, configMessage);
				}
				try
				{
					// URLs containing '%' are passed through ewa.Y(3, url) before the post.
					if (url.Contains("%"))
					{
						url = ewa.Y(3, url);
					}
					httpClient.w(url);
				}
				catch (Exception postEx)
				{
					string postMessage = "Unable to post asynchronous receipt: " + ewr.n(postEx);
					throw new ewr(762, postMessage);
				}
			}
			else if (url.StartsWith("mailto:", System.StringComparison.Ordinal))
			{
				if (smtpServer.Equals(""))
				{
					string serverMessage = "Could not mail asynchronous receipt: you must specify a mail server.";
					throw new ewr(761, serverMessage);
				}
				if (smtpFrom.Equals(""))
				{
					string fromMessage = "Could not mail asynchronous receipt: you must specify smtpFrom.";
					throw new ewr(761, fromMessage);
				}
				try
				{
					// Skips the seven characters of "mailto:", leaving the recipient address. Only
					// ewr failures from the mailer are caught and rewrapped as 761.
					string recipient = ewa.UM(url, 7);
					eLY mailer = new eLY(null, this);
					mailer.Os(smtpServer);
					mailer.Ud(smtpFrom);
					mailer.Ux(headers);
					mailer.Up(receipt);
					mailer.Uh(recipient);
					mailer.vU();
				}
				catch (ewr mailEx)
				{
					string mailMessage = "Could not mail asynchronous receipt: " + mailEx.P();
					throw new ewr(761, mailMessage);
				}
			}
			else
			{
				string optionMessage = "Unrecognized value for ReceiptDeliveryOption: " + Z;
				throw new ewr(702, optionMessage);
			}
		}
		/// <summary>
		/// Sends the response after the receipt is built. With no MDN requested, or an async MDN
		/// requested, Tk sends a plain 200 OK unless one was already sent. A sync MDN request
		/// writes xzh into the HTTP response, and an async one delivers it through g. Failures are
		/// kept in error so the InSitu report (nn) still runs before error is rethrown.
		/// </summary>
		public virtual void fe()
		{
			ewr error = null;
			bool sendOk = false;
			if (ewa.lP(xzf))
			{
				if (ci(SyncAs2ReceiverEngine.m))
				{
					if (acknowledged)
					{
						xzg.n(".log", "Request was already acknowledged. No response to send.\r\n");
					}
					else
					{
						xzg.n(".log", "200 OK returned to client (no receipt requested).\r\n");
					}
				}
				sendOk = !acknowledged;
			}
			if (!Z.Equals(""))
			{
				if (ci(SyncAs2ReceiverEngine.m))
				{
					if (acknowledged)
					{
						xzg.n(".log", "200 OK already returned to client.\r\nAsynchronous receipt to " + Z + " requested.\r\n");
					}
					else
					{
						xzg.n(".log", "200 OK returned to client.\r\nAsynchronous receipt to " + Z + " requested.\r\n");
					}
				}
				sendOk = !acknowledged;
			}
			if (sendOk)
			{
				Tk();
			}
			logMdn();
			// Synchronous MDN: a receipt was requested and no delivery URL was given, so the
			// receipt goes back as the HTTP response.
			if (!xzf.Equals("") && Z.Equals(""))
			{
				Bhg context = httpContext;
				if (context == null)
				{
					throw new ewr(721, "There is no HTTP environment in which to send a response.");
				}
				Bhd response = context.pd();
				if (response == null)
				{
					throw new ewr(721, "There is no HTTP session in which to send a response.");
				}
				if (xzh == null)
				{
					throw new ewr(705, "There is no receipt to send.");
				}
				try
				{
					// The receipt header text is parsed into name/value pairs, which become
					// response headers; Content-Length is the body byte count.
					eLh headerParser = new eLh();
					headerParser.L(xzh.j());
					headerParser.C();
					for (int index = 0; index < headerParser.S(); index++)
					{
						response.IT(headerParser.H(index), headerParser.M(index));
					}
					response.IT("Content-Length", xzh.w().Length.ToString() ?? "");
					response.fG(xzh.w());
					response.pT();
					// useResponseEnd chooses response.pv over closing through context.pG().pQ(). A
					// failure to close is only logged, or written to .wrn when WarnOnMDNFailure is
					// on.
					try
					{
						if (useResponseEnd)
						{
							response.pv();
						}
						else
						{
							context.pG().pQ();
						}
					}
					catch (Exception closeEx)
					{
						if (warnOnMdnFailure)
							xzg.n(".wrn", "Error in closing response: " + closeEx.Message);
						else
							logError("Error in closing response: " + closeEx.Message);
					}
				}
				catch (Exception sendEx)
				{
					if (warnOnMdnFailure)
					{
						if (ci(SyncAs2ReceiverEngine.T))
							xzg.n(".wrn", ewr.n(sendEx));
					}
					else
						logError(ewr.n(sendEx));
					// ewr failures are kept as they are and others are wrapped as 771, so the
					// caller always gets an ewr after the InSitu step.
					if (sendEx is ewr)
					{
						error = (ewr)sendEx;
					}
					else
					{
						string sendMessage = "Cannot send response: " + ewr.n(sendEx);
						error = new ewr(sendEx, 771, sendMessage);
					}
				}
			}
			else if (!xzf.Equals("") && !Z.Equals(""))
			{
				// Asynchronous MDN: the 200 OK was already sent above, and the receipt now goes to
				// Z. Failures are logged to .log, .debug and .err or .wrn, then kept for
				// rethrowing.
				try
				{
					g(Z, xzh.w(), xzh.j());
					if (ci(SyncAs2ReceiverEngine.m))
					{
						xzg.n(".log", "Asynchronous receipt delivered successfully.\r\n");
					}
				}
				catch (Exception asyncEx)
				{
					string failure = "FAILURE delivering asynchronous receipt: " + ewr.n(asyncEx);
					if (ci(SyncAs2ReceiverEngine.m))
						xzg.n(".debug", debugInfo);
					if (ci(SyncAs2ReceiverEngine.m))
						xzg.n(".debug", asyncEx.StackTrace);
					if (ci(SyncAs2ReceiverEngine.m))
					{
						xzg.n(".log", failure);
					}
					if (ci(SyncAs2ReceiverEngine.T))
					{
						xzg.n(warnOnMdnFailure?".wrn" : ".err", failure);
					}
					if (asyncEx is ewr)
					{
						error = (ewr)asyncEx;
					}
					else
					{
						string detail = "Exception: " + ewr.n(asyncEx);
						error = new ewr(asyncEx, 771, detail);
					}
				}
			}
			if (ybe != null)
			{
				nn(error);
			}
			else
			{
				debugInfo += "[AS2Receiver] Not doing InSitu currently.\r\n";
			}
			if (error != null)
			{
				throw error;
			}
		}
		/// <summary>
		/// Returns the text after key up to the earliest terminator character, or to the end of
		/// text. The key search is case-insensitive and starts at start; "" when the key is absent.
		/// Example: terminators ";\r" on "a=1; b=2" with key "a=" return "1".
		/// </summary>
		private static string extractValue(string text, int start, string key, string terminators)
		{
			int keyIndex = text.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(key.ToLower(System.Globalization.CultureInfo.InvariantCulture), start, System.StringComparison.Ordinal);
			if (keyIndex == -1)
			{
				return "";
			}
			else
			{
				int valueStart = keyIndex + key.Length;
				int valueEnd = text.Length;
				for (int index = 0; index < terminators.Length; index++)
				{
					int terminatorIndex = text.IndexOf(terminators[index], valueStart);
					if (terminatorIndex != -1 && valueEnd > terminatorIndex)
					{
						valueEnd = terminatorIndex;
					}
				}
				return ewa.Bl(text, valueStart, valueEnd);
			}
		}
		/// <summary>
		/// Answers an ETag restart probe with status 200 and a Content-Length equal to the bytes
		/// already stored, without writing a body. The Accept-Encoding header is removed from the
		/// request headers first; failure to remove it is ignored.
		/// </summary>
		private void sendRestartResponse(long length)
		{
			Bhg context = httpContext;
			if (context == null)
			{
				throw new ewr(721, "There is no HTTP environment in which to send a response.");
			}
			try
			{
				context.pU().pe().Remove("Accept-Encoding");
			}
			catch
			{
			}
			Bhd response = context.pd();
			if (response == null)
			{
				throw new ewr(721, "There is no HTTP session in which to send a response.");
			}
			try
			{
				response.fd(200);
				response.IT("Content-Length", length.ToString() ?? "");
				try
				{
					if (useResponseEnd)
					{
						response.pv();
					}
					else
					{
						context.pG().pQ();
					}
				}
				catch (Exception closeEx)
				{
					logError("Error in closing response: " + closeEx.Message);
				}
			}
			catch (Exception ex)
			{
				throw new ewr(771, ewr.n(ex));
			}
		}
		/// <summary>
		/// Restores per-instance defaults and clears message state, then recreates the MIME parser
		/// and HTTP client from the base config vdz. Among others, owner, httpContext,
		/// rolloverCert, cemCertDir and customData keep their values.
		/// </summary>
		public virtual void fT()
		{
			requireSign = false;
			requireEncrypt = false;
			requirePss = false;
			requireOaep = false;
			useStatusCodeOnly = false;
			decodeQuotedPrintable = true;
			decodeTempDirectory = "";
			encryptionAlgorithm = "";
			encryptionPaddingScheme = "";
			incomingDirectory = "";
			warnings = "";
			mdnMessageId = null;
			requiredAs2To = "";
			restartDirectory = "";
			this.t = null;
			xyn = null;
			this.h = false;
			asyncMdnClientAuth = false;
			user = "";
			password = "";
			authScheme = 0;
			xyq = true;
			d = false;
			xyr = false;
			l = "";
			logOptions = N;
			xyw = 0;
			xyx = 0;
			o = 0;
			xyy = 0;
			receivedMic = null;
			isMultipartRelated = false;
			xzb = "1.2";
			xzc = "";
			x = "";
			xzd = "";
			J = "";
			xze = "";
			xzf = "";
			Z = "";
			cs = "";
			cc = "";
			cb = "";
			cW = "";
			cQ = "";
			// Calls xzg.w and clears the log directory and another log setting by passing empty
			// strings to xzg.o and xzg.n.
			xzg.w();
			xzg.o("");
			xzg.n("");
			xzh = null;
			mdnHeaderNames = new Bha();
			mdnHeaderValues = new Bha();
			mdnWarning = "";
			reportingUA = "";
			errorProcessingFlags = 0;
			errorReportingFlags = 0;
			processingStatus = 32768;
			acceptAnySignerCert = false;
			certificate = null;
			altCertificate = null;
			altRolloverCert = null;
			secondaryCert = null;
			signerCert = null;
			secondarySignerCert = null;
			sslCert = null;
			sslServerCert = null;
			altSslServerCert = null;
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
			ediData = new BdK();
			dataDir = null;
			contentType = "";
			smtpSubject = "Message Disposition Notification";
			smtpServer = "";
			smtpFrom = "";
			debugInfo = "";
			inSituMyId = "";
			inSituRequestDir = "";
			inSituLogDir = "";
			inSituStatusDir = "";
			inSituArchiveDir = "";
			inSituPayloadDir = "";
			yak = new Bha();
			yal = ewY.h;
			acknowledged = false;
			useCryptoApi = false;
			yao = "AS2-From";
			bc = "AS2-To";
			bb = "AS2-Version";
			bA = "EDIINT-Features";
			this.L = true;
			yaq = true;
			transportSettings = new etK();
			httpClient = null;
			mimeParser = null;
			decoder = null;
			normalizeMic = false;
			useResponseEnd = false;
			mimeParser = new Bwe(vdz);
			httpClient = createHttpClient(this, vdz);
			signerCACerts.Clear();
		}
		/// <summary>
		/// Writes a plain 200 OK unless a synchronous MDN is pending (Disposition-Notification-To
		/// set and no delivery URL); in that case it does nothing. The body is "200 OK" with
		/// Content-Length 6, or empty with UseStatusCodeOnly. acknowledged is set in finally, so a
		/// failed attempt is not repeated by fe.
		/// </summary>
		public void Tk()
		{
			if (!(xzf != null && xzf.Length > 0 && Z.Equals("")))
			{
				Bhg context = httpContext;
				if (context == null)
				{
					throw new ewr(721, "There is no HTTP environment in which to send a response.");
				}
				Bhd response = context.pd();
				if (response == null)
				{
					throw new ewr(721, "There is no HTTP session in which to send a response.");
				}
				if (ci(SyncAs2ReceiverEngine.m))
				{
					if (ewa.lP(xzf))
					{
						xzg.n(".log", "200 OK returned to client (no receipt requested).\r\n");
					}
					else if (!Z.Equals(""))
					{
						xzg.n(".log", "200 OK returned to client.\r\nAsynchronous receipt to " + Z + " requested.");
					}
				}
				try
				{
					try
					{
						response.fd(200);
						if (!useStatusCodeOnly)
						{
							response.IT("Content-Length", "6");
							response.fr("200 OK");
						}
						else
						{
							response.IT("Content-Length", "0");
						}
						response.pT();
						try
						{
							if (useResponseEnd)
							{
								response.pv();
							}
							else
							{
								context.pG().pQ();
							}
						}
						catch (Exception closeEx)
						{
							logError("Error in closing response: " + closeEx.Message);
						}
					}
					catch (Exception ex)
					{
						throw new ewr(771, ewr.n(ex));
					}
				}
				finally
				{
					acknowledged = true;
				}
			}
		}
		/// <summary>
		/// Gives the decoder every signer slot that is set; the decoder must already exist.
		/// </summary>
		private void applySignerCerts()
		{
			Bha certs = new Bha();
			if (signerCert != null)
				certs.Add(signerCert);
			if (secondarySignerCert != null)
				certs.Add(secondarySignerCert);
			decoder.uD(certs);
		}
		/// <summary>
		/// Decodes the S/MIME layers of the request through an eor decoder configured with the
		/// requirements, certificates, MIC algorithm id and output directory. Payload metadata is
		/// copied into ediData unless this is a certificate exchange. Decoder failures become
		/// processingStatus bits and an ewr. The encryption, compression and signature details are
		/// still collected before that error is thrown.
		/// </summary>
		private void decodeMessage(BSi payloadStream)
		{
			decoder = new eor(this, vdz, payloadStream, true, requireEncrypt, requireSign);
			decoder.TN(OU());
			string micAlg = micAlgorithm();
			bool hasMic = !micAlg.Equals("");
			decoder.uJ(true);
			// The decoder gets the numeric id of the chosen MIC algorithm, or 0 when micAlgorithm
			// gives none.
			decoder.D(hasMic?micAlgorithmId(micAlg) : 0);
			decoder.o(certificate);
			decoder.a(rolloverCert);
			applySignerCerts();
			decoder.M(decodeQuotedPrintable);
			decoder.V(decodeTempDirectory.Length > 0?decodeTempDirectory : incomingDirectory);
			decoder.uo(normalizeMic);
			decoder.ua(filenameSource);
			// The decoder gets the log writer only with "payload" logging, so the decoded content
			// is written to the log only in that case.
			decoder.H(ci(SyncAs2ReceiverEngine.xyu)?xzg : null);
			decoder.Y(acceptAnyHashAlgorithm);
			decoder.u(requiredSignatureAlgorithms);
			decoder.uV(processChunkedEncoding);
			ewr error = null;
			string encryptedHeaders, compressedHeaders, signedHeaders;
			Bha headerList;
			string innerContentType;
			try
			{
				decoder.w(Nk(), this.t);
				if (this.L)
				{
					decoder.lg();
				}
				isCertExchange = decoder.P().IndexOf("application/ediint-cert-exchange+xml", System.StringComparison.Ordinal) >= 0;
				if (!isCertExchange)
				{
					payloadFileName = fileName = decoder.t();
					ediData.w(decoder.F());
					ediData.g(decoder.E());
					ediData.V(decoder.w());
					ediData.M(payloadFileName);
					ediData.j(fileName);
					// Applies alternate charset names. Example: with
					// "iso-8859-1:windows-1252;utf8:utf-8" and payload charset ISO-8859-1, the
					// entry starting "iso-8859-1:" sets the charset to "windows-1252". Entries are
					// separated by ';'.
					if (!ewa.lP(alternateCharsetNames) && !ewa.lP(ediData.Od()))
					{
						string charsetNames = alternateCharsetNames.ToLower(System.Globalization.CultureInfo.InvariantCulture);
						string charset = ediData.Od().ToLower(System.Globalization.CultureInfo.InvariantCulture);
						if (charsetNames.Contains(charset))
						{
							string[] entries = ewa.q(charsetNames, ";", true);
							for (int index = 0; index < entries.Length; index++)
							{
								if (entries[index].StartsWith(charset + ":", System.StringComparison.Ordinal))
								{
									ediData.C(ewa.UM(entries[index], charset.Length + 1));
									break;
								}
							}
						}
					}
				}
			}
			catch (ewr ex)
			{
				string message;
				int code;
				// When the stream is the logging wrapper, the rest of the body is read and thrown
				// away so the request log holds the whole request despite the failure.
				if (this.t is BNK)
				{
					try
					{
						byte[] buffer = new byte[262144];
						while (this.t.TJ(buffer) > 0)
						{
						}
					}
					catch (Exception)
					{
					}
				}
				try
				{
					decoder.lg();
				}
				catch (Exception)
				{
				}
				// Partial output written to disk is removed with Bhq.ph when a decode directory is
				// in use.
				if ((decodeTempDirectory.Length > 0 || incomingDirectory.Length > 0) && decoder.t().Length > 0)
				{
					new Bhq(decoder.t()).ph();
				}
				message = ex.P();
				code = ex.E();
				// eai is a decryption failure and always sets bit 1; only the missing-data case
				// (code 447) can be suppressed by errorProcessingFlags bit 1.
				if (ex is eai)
				{
					if (code == 447)
					{
						processingStatus |= 1;
						if ((errorProcessingFlags & 1) == 0)
						{
							error = new ewr(ex, 712, "Unable to decrypt data: Missing data (check content-length).");
						}
					}
					else
					{
						processingStatus |= 1;
						error = new ewr(ex, 712, message);
					}
				}
				else if (ex is eaN)
				{
					processingStatus |= 2;
					error = new ewr(ex, 712, message);
				}
				else if (ex is eaK)
				{
					if (code == 10201)
					{
						processingStatus |= 8;
						if ((errorProcessingFlags & 8) == 0)
						{
							error = new ewr(ex, 731, "Unable to authenticate signature: " + message);
						}
					}
					else if (code == 447)
					{
						processingStatus |= 4;
						if ((errorProcessingFlags & 4) == 0)
						{
							error = new ewr(ex, 732, "Unable to verify content integrity: Missing data (check content-length).");
						}
					}
					else if (code == 304)
					{
						processingStatus |= 2048;
						if ((errorProcessingFlags & 2048) == 0)
						{
							error = new ewr(ex, 304, "Unable to write incoming file: " + message);
						}
					}
					else
					{
						processingStatus |= 4;
						if ((errorProcessingFlags & 4) == 0)
						{
							error = new ewr(ex, 732, "Unable to verify content integrity: " + message);
						}
					}
				}
				else if (ex is eoC)
				{
					error = ex;
				}
				else
				{
					processingStatus |= 128;
					error = new ewr(ex);
				}
			}
			// These steps run even after a decode error, so encryption, compression and signature
			// details reach the status, the logs and the InSitu report.
			encryptedHeaders = decoder.o();
			if (encryptedHeaders.Length > 0)
			{
				encryptionAlgorithm = decoder.S();
				encryptionPaddingScheme = decoder.u();
				encryptionType = "application/pkcs7-mime";
			}
			compressedHeaders = decoder.g();
			if (compressedHeaders.Length > 0)
			{
				xyy = 1;
			}
			signedHeaders = decoder.M();
			if (signedHeaders.Length > 0)
			{
				cW = decoder.i();
				cQ = decoder.z();
				int signedIndex = signedHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", System.StringComparison.Ordinal);
				if (signedIndex > 0)
				{
					signatureType = extractValue(signedHeaders, signedIndex, "protocol=\"", "\"");
					// With no signer certificate configured, the decoder's signer is accepted when
					// AcceptAnySignerCert is on or a configured CA certificate trusts it.
					// Otherwise bit 128 is set and error 731 is raised unless an earlier error is
					// already pending.
					if (signerCert == null && secondarySignerCert == null && acceptAnySignerCert)
					{
						signerCert = decoder.B();
					}
					else if (signerCert == null && secondarySignerCert == null && !acceptAnySignerCert)
					{
						if (isTrustedBySignerCA(decoder.B()))
						{
							signerCert = decoder.B();
						}
						else
						{
							processingStatus |= 128;
							if (error == null)
							{
								string signerMessage = "Unable to authenticate signature: a signature was found in the request and SignerCert was not specified.";
								error = new ewr(731, signerMessage);
							}
						}
					}
				}
			}
			if (error != null)
			{
				throw error;
			}
			// Reached only without an error: keeps the MIC and flags multipart/related content. A
			// disposition-notification body adds a warning, and certificate exchange content is
			// handled.
			receivedMic = decoder.n();
			headerList = new Bha();
			eLh.n(headerList, decoder.P());
			innerContentType = SyncSmimeEngine.M(headerList, "Content-Type");
			if (!(innerContentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/related", System.StringComparison.Ordinal) == - 1))
			{
				isMultipartRelated = true;
			}
			if (!(innerContentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("disposition-notification", System.StringComparison.Ordinal) == - 1))
			{
				warnings += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
			}
			if (isCertExchange)
			{
				processCertExchange(decoder.F(), decoder.P());
			}
		}
		/// <summary>
		/// Loads each stored CA path as a certificate and returns true on the first one egw.EE
		/// accepts for the signer. Entries that fail to load or compare are skipped; a null signer
		/// returns false.
		/// </summary>
		private bool isTrustedBySignerCA(etP cert)
		{
			if (signerCACerts == null || cert == null)
			{
				return false;
			}
			else
			{
				for (int index = 0; index < signerCACerts.Count; index++)
				{
					string caCertPath = (string)signerCACerts[index];
					etP caCert = new etP(7, caCertPath, "", "*");
					try
					{
						if (egw.EE(cert.vh(), caCert.vh()))
						{
							return true;
						}
					}
					catch (Exception)
					{
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Case-insensitive mapping to decoder ids: sha1 1, md5 2, sha-224 3, sha-256 4, sha-384 5,
		/// sha-512 6, anything else 0. These numbers differ from the xyw codes micAlgorithm reads.
		/// </summary>
		private int micAlgorithmId(string algorithm)
		{
			if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1"))
			{
				return 1;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5"))
			{
				return 2;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256"))
			{
				return 4;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384"))
			{
				return 5;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512"))
			{
				return 6;
			}
			else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224"))
			{
				return 3;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// Makes sure a request stream and headers exist, reading from the HTTP context when no
		/// stream is set (no request throws 704). Without headers, bytes are read from the stream
		/// until an empty line. Example: "A: b\r\n\r\n" stops after the second CRLF. End of stream
		/// or more than 5000 buffered bytes throws 702. The body stays unread in t.
		/// </summary>
		protected internal void Tq()
		{
			if (this.t == null)
			{
				fy();
			}
			if (this.t == null)
			{
				throw new ewr(704, "No request present.");
			}
			if (yak.Count == 0)
			{
				edB buffer = new edB();
				try
				{
					bool lineEnded = false;
					while (true)
					{
						int ch = this.t.vW();
						if (ch == - 1 || buffer.j() > 5000)
						{
							throw new ewr(702, "Invalid headers: no message headers.");
						}
						buffer.Th(ch);
						if (ch == 13)
						{
							ch = this.t.vW();
							buffer.Th(ch);
							if (ch == 10)
							{
								if (lineEnded)
								{
									break;
								}
								lineEnded = true;
								continue;
							}
						}
						// Any byte other than a CR followed by LF ends the blank-line check, so
						// only two CRLF pairs in a row end the header block.
						lineEnded = false;
					}
				}
				catch (IOException ex)
				{
					string message = "Cannot read request stream: " + ewr.n(ex);
					throw new ewr(703, message);
				}
				hE(buffer.P());
			}
			// If the headers came from hb or hi without a Message-Id being extracted, fields are
			// derived again.
			if (ewa.lP(xze))
			{
				Ta();
			}
		}
		/// <summary>
		/// Removes a "-duplicate-N" marker added by uniquePath together with its digits. Example:
		/// "order-duplicate-3.edi" becomes "order.edi". Names without the marker are returned
		/// unchanged.
		/// </summary>
		private string stripDuplicateSuffix(string name)
		{
			int marker = name.IndexOf("-duplicate-", System.StringComparison.Ordinal);
			if (!(marker < 0))
			{
				int digitsStart = marker + "-duplicate-".Length;
				int digitCount = 0;
				while (digitsStart + digitCount < name.Length && char.IsDigit(name[digitsStart + digitCount]))
					digitCount++;
				return ewa.Bl(name, 0, marker) + ewa.UM(name, digitsStart + digitCount);
			}
			else
				return name;
		}
		/// <summary>
		/// Builds a target path in directory for name, adding "-duplicate-N" before the extension
		/// when a file already exists. Directory parts are stripped, and empty names or names made
		/// only of dots and spaces use defaultName. The extension starts at the first dot. Example:
		/// existing "in/a.b.edi" gives "in/a-duplicate-1.b.edi". If the uniqueness check throws,
		/// the plain path is returned.
		/// </summary>
		public static string R(string directory, string name, string defaultName)
		{
			string basePath = "";
			string extension = "";
			name = baseFileName(name);
			if (ewa.lP(name))
			{
				name = defaultName;
			}
			int dot = name.IndexOf(".", System.StringComparison.Ordinal);
			if (dot > - 1)
			{
				basePath = System.IO.Path.Combine(directory, ewa.Bl(name, 0, dot));
				extension = ewa.UM(name, dot);
			}
			else
			{
				basePath = System.IO.Path.Combine(directory, name);
				extension = "";
			}
			string path = basePath + extension;
			try
			{
				path = uniquePath(basePath, extension);
			}
			catch (Exception)
			{
			}
			return path;
		}
		/// <summary>
		/// Keeps only the text after the last '/', '\\' or ':'. Null stays null, and a result made
		/// only of dots and spaces becomes "".
		/// </summary>
		private static string baseFileName(string name)
		{
			if (name == null)
			{
				return name;
			}
			int cut = name.LastIndexOfAny(new char[]{'/', '\\', ':'});
			if (cut >= 0)
			{
				name = name.Substring(cut + 1);
			}
			return name.Trim(new char[]{'.', ' '}).Length == 0 ? "" : name;
		}
		/// <summary>
		/// Tries suffixes 1, 2, 3 and so on until Bhq.pp reports the candidate path as free.
		/// Callers hold fileLock while choosing and writing, so two receivers do not pick the same
		/// name.
		/// </summary>
		private static string uniquePath(string basePath, string extension)
		{
			string path = basePath + extension;
			Bhq file = new Bhq(path);
			for (int counter = 1; file.pp() && !(counter > int.MaxValue); counter++)
			{
				path = basePath + "-duplicate-" + counter.ToString() + extension;
				file = new Bhq(path);
			}
			return path;
		}
		/// <summary>
		/// Checks, in order: the required AS2-To (773, no status bit), then required signature,
		/// encryption, PSS and OAEP (each sets bit 64 and throws 773). It then saves every
		/// attachment into incomingDirectory under a unique name. Single attachment failures are
		/// only counted, and a count that falls short of the attachment total throws 774.
		/// </summary>
		private void validateMessage()
		{
			if (!requiredAs2To.Equals("") && !x.Equals(requiredAs2To))
			{
				string partnerMessage = "Post to unkown trading partner " + x + ". Post was from " + xzc + ".";
				throw new ewr(773, partnerMessage);
			}
			if (requireSign && this.NB().Equals(""))
			{
				processingStatus |= 64;
				string signMessage = "A signature was expected and not provided.";
				throw new ewr(773, signMessage);
			}
			if (requireEncrypt && this.ax().Equals(""))
			{
				processingStatus |= 64;
				string encryptMessage = "Encryption was expected, and an unencrypted message was received.";
				throw new ewr(773, encryptMessage);
			}
			if (requirePss && !"RSASSA-PSS".Equals(cQ))
			{
				processingStatus |= 64;
				string pssMessage = "RSASSA-PSS signature scheme was expected, and an " + (ewa.lP(cQ)?"unsigned" : cQ + " scheme") + " message was received.";
				throw new ewr(773, pssMessage);
			}
			if (requireOaep && !"RSAES-OAEP".Equals(encryptionPaddingScheme))
			{
				processingStatus |= 64;
				string oaepMessage = "RSAES-OAEP encryption padding scheme was expected, and an " + (ewa.lP(encryptionPaddingScheme)?"unencrypted" : encryptionPaddingScheme + " scheme") + " message was received.";
				throw new ewr(773, oaepMessage);
			}
			if (!incomingDirectory.Equals(""))
			{
				int saved = 0;
				try
				{
					Bha attachments = mimeParser.fd();
					for (int index = 0; index < attachments.Count; index++)
					{
						exv attachment = (exv)attachments[index];
						string tempPath = attachment.cj();
						string name = attachment.UO();
						try
						{
							lock (fileLock)
							{
								string targetPath = R(incomingDirectory, name, "_attachment.dat");
								Bhq source = new Bhq(tempPath);
								Bhq target = new Bhq(targetPath);
								attachment.vQ(target.pJ());
								ewz.i(source, target);
							}
							saved++;
						}
						catch (Exception)
						{
						}
					}
				}
				catch (Exception ex)
				{
					string writeMessage = "Unable to write the incoming data to the directory specified in partner profile:" + ewr.n(ex);
					throw new ewr(ex, 774, writeMessage);
				}
				if (!(saved == mimeParser.fd().Count))
				{
					string countMessage = "Unable to write incoming data.";
					throw new ewr(774, countMessage);
				}
				// After the attachments are saved, the ".mime" copy that xa pointed fileName at is
				// passed to Bhq.ph.
				if (processMimeHeaders && isMultipartRelated && ediData.C() == null)
				{
					new Bhq(fileName).ph();
				}
			}
		}
		/// <summary>
		/// The "self" profile sets this receiver's certificate and required AS2-To. A partner
		/// profile sets the signer and SSL server certificates (each falling back to Bd), or with
		/// InSitu accepts any server certificate. It also sets the log directory under "Received"
		/// and the incoming directory. The require flags can only be switched on here.
		/// </summary>
		private void applyProfile(BwP profile)
		{
			if (profile.j().Equals("self"))
			{
				if (profile.Bd() != null)
				{
					j(profile.Bd());
				}
				if (profile.Bm() != null)
				{
					requiredAs2To = profile.Bm();
				}
			}
			else
			{
				if (!ewa.lP(inSituRequestDir))
				{
					acceptAnyServerCert = true;
				}
				else
				{
					if (profile.BP() != null)
					{
						hc(profile.BP());
					}
					else if (profile.Bd() != null)
					{
						hc(profile.Bd());
					}
					if (profile.BK() != null)
					{
						xQ(profile.BK());
					}
					else if (profile.Bd() != null)
					{
						xQ(profile.Bd());
					}
				}
				if (profile.BA() != null)
				{
					try
					{
						// The log directory is the profile's directory plus "Received", created
						// when missing and used only when Bhq.pp and Bhq.hl both report true
						// afterwards.
						Bhq logDir = new Bhq(profile.BA(), "Received");
						if (!logDir.pp())
						{
							logDir.hT();
						}
						if (logDir.pp() && logDir.hl())
						{
							z(logDir.hI());
						}
					}
					catch (IOException)
					{
						string message = "Uanble to access the log directory " + profile.BA() + Bhq.hQ() + "Received.";
						throw new ewr(701, message);
					}
				}
				if (profile.Br())
				{
					requireEncrypt = true;
				}
				if (profile.Be())
				{
					requireSign = true;
				}
				if (profile.g() != null)
				{
					incomingDirectory = profile.g();
				}
			}
		}
		/// <summary>
		/// Handles a restart probe: reads the headers and starts the log, then answers with the
		/// size of the stored restart file for the ETag, or 0 when none exists. Without an ETag
		/// nothing is sent.
		/// </summary>
		public void TB()
		{
			Tq();
			beginLog();
			string eTag = this.getETag();
			if (eTag.Length > 0)
			{
				// The ETag keeps only letters, digits, '_' and '-' in the restart file name, so it
				// cannot name a path outside restartDirectory.
				Bhq restartFile = new Bhq(System.IO.Path.Combine(restartDirectory, sanitizeFileName(eTag, false)));
				long length = 0L;
				if (restartFile.pp())
				{
					length = restartFile.pZ();
				}
				sendRestartResponse(length);
			}
		}
		/// <summary>
		/// ETag value without one leading "&lt;" and one trailing "&gt;".
		/// </summary>
		private string getETag()
		{
			string eTag = SyncAs2SenderEngine.Sw(this.getHeader("Etag"));
			if (eTag.StartsWith("<", System.StringComparison.Ordinal))
			{
				eTag = ewa.UM(eTag, 1);
			}
			if (eTag.EndsWith(">", System.StringComparison.Ordinal))
			{
				eTag = ewa.Bl(eTag, 0, eTag.Length - 1);
			}
			return eTag;
		}
		/// <summary>
		/// Replaces the stream of the MIME part at index in the parsed attachment list; the index
		/// must be valid.
		/// </summary>
		public void D(int index, BSi stream)
		{
			Bdx part = (Bdx)WM()[index];
			part.L(stream);
		}
		/// <summary>
		/// Parses and decodes one request. Results from any earlier message are cleared first. The
		/// request may come from RequestFile, an ETag restart file or the HTTP context. After the
		/// signature and MIC requests are checked, the body is decoded or read and
		/// multipart/related content is split. On success the message is validated and recorded for
		/// duplicate detection.
		/// </summary>
		public void xa()
		{
			signWithSecondary = false;
			encryptionType = "";
			signatureType = "";
			xyy = 0;
			mdnMessageId = null;
			requestType = 0;
			// cW is kept when the CryptoAPI is in use, so a configured sender signature algorithm
			// survives between messages.
			if (!useCryptoApi)
			{
				cW = "";
			}
			cQ = "";
			bool closeRequest = false;
			bool logRequest;
			string headers;
			ewr error;
			if (!ewa.lP(l))
			{
				try
				{
					this.t = new BSS(l);
					closeRequest = true;
				}
				catch (IOException openRequestEx)
				{
					throw new ewr(751, ewr.n(openRequestEx));
				}
			}
			Tq();
			// 0 replaces the "nothing processed" 32768 once the headers are in, so later failures
			// can OR in their own bits.
			processingStatus = 0;
			beginLog();
			logRequest = true;
			headers = Nk();
			// ETag restart: only without a request file, with a restart directory and an ETag
			// header. Content-Range "bytes 100-199/500" gives rangeStart 100, and the body is
			// written into the restart file from that offset. The restart file then becomes the
			// request.
			if (ewa.lP(l) && restartDirectory.Length > 0 && hasHeader("etag"))
			{
				string eTag = this.getETag();
				string contentRange = this.getHeader("Content-Range");
				long rangeStart = 0L;
				long rangeEnd = 0L;
				long totalLength = 0L;
				Bhq restartFile;
				BSu restartStream;
				if (contentRange.Length > 0)
				{
					int startIndex = contentRange.IndexOf("bytes", System.StringComparison.Ordinal) + "bytes".Length;
					int dashIndex = contentRange.LastIndexOf("-", System.StringComparison.Ordinal);
					int slashIndex = contentRange.IndexOf("/", System.StringComparison.Ordinal);
					rangeStart = ewa.BK(ewa.Bl(contentRange, startIndex, dashIndex).Trim());
					rangeEnd = ewa.BK(ewa.Bl(contentRange, dashIndex + 1, slashIndex).Trim());
					totalLength = ewa.BK(ewa.UM(contentRange, slashIndex + 1).Trim());
				}
				restartFile = new Bhq(System.IO.Path.Combine(restartDirectory, sanitizeFileName(eTag, false)));
				restartStream = null;
				try
				{
					try
					{
						Bhq restartDir = new Bhq(restartDirectory);
						if (!restartDir.pp())
						{
							restartDir.hT();
						}
						// Request logging is applied here, before the body is copied, and
						// logRequest is cleared so the later logging step does not wrap the stream
						// again.
						if (ci(xyt))
						{
							this.wrapRequestLogger(closeRequest);
						}
						logRequest = false;
						int count;
						byte[] buffer;
						try
						{
							restartStream = new BSu(restartFile, "rw");
							if (contentRange.Length > 0 && rangeStart > 0L)
							{
								restartStream.H(rangeStart);
							}
						}
						catch (IOException openEx)
						{
							string openMessage = "Unable to open restart log file " + restartFile.pJ() + ": " + ewr.n(openEx);
							throw new ewr(775, openMessage);
						}
						count = 0;
						buffer = new byte[65536];
						while ((count = this.t.Af(buffer, 0, buffer.Length)) > 0)
						{
							restartStream.o(buffer, 0, count);
						}
					}
					catch (IOException writeEx)
					{
						string writeMessage = "Unable to write log file " + restartFile.pJ() + ": " + ewr.n(writeEx);
						throw new ewr(701, writeMessage);
					}
				}
				finally
				{
					// The stream is closed when this method opened it or when it is the logging
					// wrapper; a failure to close throws 304.
					if (closeRequest || this.t is BNK)
					{
						try
						{
							this.t.vQ();
						}
						catch (Exception)
						{
							throw new ewr(304, "Logging file failed to close.");
						}
					}
					if (restartStream != null)
					{
						try
						{
							restartStream.k();
						}
						catch (Exception)
						{
						}
					}
				}
				l = restartFile.he();
				try
				{
					this.t = new BSS(l);
					closeRequest = true;
				}
				catch (IOException reopenEx)
				{
					throw new ewr(751, ewr.n(reopenEx));
				}
			}
			else
			{
				// Duplicate check before parsing: a marker for this Message-Id means the message
				// was seen before. The stored MIC is loaded, an MDN warning is set and parsing
				// stops, so the receipt can still be built.
				if (detectDuplicates)
				{
					if (this.checkDuplicate(false) == 1)
					{
						cz("duplicate-document");
						if (ci(SyncAs2ReceiverEngine.m))
							xzg.n(".log", "Duplicate document detected.\r\n");
						return;
					}
				}
			}
			error = null;
			try
			{
				try
				{
					// InSitu: the directories are handed to the helper and a matching plan is
					// looked up. When one is found, the request is captured to a file, and a
					// signer certificate named by the plan replaces the configured one.
					if (ybf != null)
					{
						ybf.M(inSituRequestDir);
						ybf.D(inSituPayloadDir);
						ybf.F(inSituStatusDir);
						ybf.t(inSituArchiveDir);
						ybf.B(inSituLogDir);
						ybf.Y(inSituMyId);
						ybe = this.fv();
						if (ybe != null)
						{
							startInSituCapture(closeRequest);
							if (ybe.V != null && ybe.V != "")
							{
								signerCert = new etP(System.IO.Path.Combine(inSituRequestDir, ybe.V));
							}
						}
					}
					string lowerContentType;
					// A signed receipt protocol other than pkcs7-signature sets bit 16 and throws
					// 733 unless bit 16 is suppressed.
					if (!ewa.lP(cc) && cc.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", System.StringComparison.Ordinal) == - 1)
					{
						processingStatus |= 16;
						if ((errorProcessingFlags & 16) == 0)
						{
							string protocolMessage = "Unsupported signature protocol " + cc + " requested.";
							throw new ewr(733, protocolMessage);
						}
					}
					// The requested micalg must mention at least one known hash name, with or
					// without the hyphen. Otherwise bit 32 is set and 734 is thrown unless
					// suppressed.
					if (!ewa.lP(cb) && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha1", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-1", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("md5", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-256", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha256", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-384", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha384", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-512", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha512", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-224", System.StringComparison.Ordinal) == - 1 && cb.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha224", System.StringComparison.Ordinal) == - 1)
					{
						processingStatus |= 32;
						if ((errorProcessingFlags & 32) == 0)
						{
							string micMessage = "Unsupported MIC algorithm(s) requested.";
							throw new ewr(734, micMessage);
						}
					}
					lowerContentType = contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (logRequest && ci(xyt))
					{
						this.wrapRequestLogger(closeRequest);
					}
					if (lowerContentType.StartsWith("multipart/encrypted", System.StringComparison.Ordinal))
					{
						string unknownMessage = "The AS2 message was encrypted with an unknown protocol.";
						throw new ewr(711, unknownMessage);
					}
					// S/MIME decoding runs for multipart/signed or application/pkcs7-mime content,
					// or whenever encryption or a signature is required, so an unprotected message
					// then fails in the decoder.
					if (!(!lowerContentType.StartsWith("multipart/signed", System.StringComparison.Ordinal) && !lowerContentType.StartsWith("application/pkcs7-mime", System.StringComparison.Ordinal) && !requireEncrypt) || requireSign)
					{
						this.decodeMessage(ediData.C());
						headers = decoder.P();
					}
					else
					{
						if (!(lowerContentType.IndexOf("multipart/related", System.StringComparison.Ordinal) == - 1))
						{
							isMultipartRelated = true;
						}
						isCertExchange = lowerContentType.IndexOf("application/ediint-cert-exchange+xml", System.StringComparison.Ordinal) >= 0;
						// A plain multipart/related certificate exchange is read into memory and
						// handled as CEM. Other plain bodies are hashed and stored through
						// readPlainPayload.
						if (isMultipartRelated && isCertExchange)
						{
							byte[] certExchangeData = readCertExchangePayload(this.t);
							processCertExchange(certExchangeData, Nk());
						}
						else
						{
							if (!(lowerContentType.IndexOf("disposition-notification", System.StringComparison.Ordinal) == - 1))
							{
								warnings += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
							}
							this.readPlainPayload();
						}
					}
					yal = ewY.h;
					if (!isCertExchange)
					{
						mimeParser.L();
						// With ProcessMIMEHeaders on, multipart/related content and no output
						// stream, the payload is split into parts. A file payload is first copied
						// to fileName + ".mime" and fileName points there. The first part becomes
						// the EDI payload and the remaining parts stay as attachments.
						if (processMimeHeaders && isMultipartRelated && ediData.C() == null)
						{
							mimeParser.o(headers);
							Bha parts;
							if (payloadFileName.Length > 0)
							{
								Bhq mimeSource = new Bhq(fileName);
								Bhq mimeFile = new Bhq(fileName + ".mime");
								ewz.i(mimeSource, mimeFile);
								fileName = mimeFile.he();
								mimeParser.Y(ewa.By(fileName));
								mimeParser.t();
							}
							else
							{
								mimeParser.Y(ediData.L());
								mimeParser.u();
							}
							parts = mimeParser.fd();
							if (parts.Count > 0)
							{
								Bdx firstPart = (Bdx)parts[0];
								parts.RemoveAt(0);
								ediData.g(firstPart.F());
								payloadFileName = System.IO.Path.Combine(incomingDirectory, baseFileName(firstPart.UO()));
								ediData.P(payloadFileName);
								ediData.M(payloadFileName);
								// The first part's data goes to the output stream when one is set,
								// to a unique file in incomingDirectory when a directory is set,
								// or else stays in ediData in memory with its charset.
								if (ediData.C() != null)
								{
									firstPart.gd(ediData.C());
								}
								else if (incomingDirectory.Length > 0)
								{
									try
									{
										string tempPath = firstPart.cj();
										string partName = firstPart.UO();
										try
										{
											lock (fileLock)
											{
												string targetPath = R(incomingDirectory, partName, "edi.data");
												Bhq source = new Bhq(tempPath);
												Bhq target = new Bhq(targetPath);
												ediData.P(targetPath);
												if (!ewz.i(source, target))
													throw new System.IO.IOException("Cannot write " + targetPath + ".");
											}
										}
										catch (Exception)
										{
											processingStatus |= 2048;
											throw;
										}
									}
									catch (Exception saveEx)
									{
										string saveMessage = "Unable to write the incoming data to the directory specified in partner profile:" + ewr.n(saveEx);
										throw new ewr(saveEx, 774, saveMessage);
									}
								}
								else
								{
									ediData.w(firstPart.ca());
									ediData.C(firstPart.Od());
								}
							}
						}
						else
						{
							// A payload decoded into a separate temp directory is copied into
							// incomingDirectory under a unique name, without any earlier
							// "-duplicate-N" suffix. fileName is then taken from the
							// Content-Disposition filename.
							if (decodeTempDirectory.Length > 0 && !decodeTempDirectory.Equals(incomingDirectory))
							{
								lock (fileLock)
								{
									Bhq decodedFile = new Bhq(fileName);
									if (!ewa.lP(fileName))
									{
										string baseName = stripDuplicateSuffix(decodedFile.pJ());
										Bhq target = new Bhq(R(incomingDirectory, baseName, "edi.data"));
										ediData.P(target.he());
										ewz.i(decodedFile, target);
									}
								}
							}
							fileName = this.fileNameFromDisposition(ewv.V(ewa.S(headers, "content-disposition")));
							payloadFileName = fileName;
						}
					}
				}
				catch (ewr parseEx)
				{
					logError(ewr.n(parseEx));
					error = parseEx;
				}
			}
			finally
			{
				// Runs whether parsing failed or not: the InSitu parse report, closing a stream
				// this method owns, and the log summary. A close failure becomes 304 only when an
				// error is already pending.
				if (ybe != null)
				{
					writeInSituParseReport(error);
				}
				else
				{
					debugInfo += "[AS2Receiver] Finished with ParseRequest. ";
				}
				if (closeRequest || this.t is BNK)
				{
					try
					{
						this.t.vQ();
					}
					catch (Exception)
					{
						if (error != null)
						{
							throw new ewr(304, "Logging file failed to close.");
						}
					}
				}
				logSummary();
			}
			if (error != null)
			{
				throw error;
			}
			// Certificate exchange messages skip validation and duplicate recording. Validation is
			// also skipped while an InSitu id is set.
			if (!isCertExchange)
			{
				if (inSituMyId.Equals(""))
				{
					validateMessage();
				}
				if (detectDuplicates)
					this.checkDuplicate(true);
			}
		}
		/// <summary>
		/// Looks up the duplicate marker named after the encoded Message-Id in
		/// DetectDuplicatesFolder, or else the log directory. It returns 1 when a marker exists and
		/// loads the stored MIC from it. With store it returns 0 after creating a marker and
		/// writing the MIC, if there is one. Any failure, or no marker without store, returns 2. An
		/// unreadable marker is passed to Bhq.ph.
		/// </summary>
		private int checkDuplicate(bool store)
		{
			try
			{
				string folder = this.ar().Trim();
				if (!ewa.lP(detectDuplicatesFolder))
					folder = detectDuplicatesFolder;
				if (folder.EndsWith("\\", System.StringComparison.Ordinal) || folder.EndsWith("/", System.StringComparison.Ordinal))
					folder = ewa.Bl(folder, 0, folder.Length - 1);
				BSL pathBuilder = new BSL();
				pathBuilder.fx(folder + Bhq.hQ());
				if (II(pathBuilder, "MessageId"))
				{
					Bhq markerFile = new Bhq(pathBuilder.n());
					if (markerFile.pp())
					{
						BSi input = null;
						try
						{
							input = new BSS(markerFile);
							byte[] buffer = new byte[256];
							edB data = new edB();
							int read = input.Af(buffer, 0, buffer.Length);
							while (read > 0)
							{
								data.Ap(buffer, 0, read);
								read = input.Af(buffer, 0, buffer.Length);
							}
							receivedMic = data.V();
							input.vQ();
							input = null;
						}
						catch (Exception)
						{
							if (input != null)
								input.vQ();
							markerFile.ph();
							return 2;
						}
						return 1;
					}
					if (store && markerFile.hK())
					{
						BSi output = null;
						try
						{
							if (receivedMic != null && receivedMic.Length != 0)
							{
								output = new BSC(markerFile);
								output.vK(receivedMic);
								output.Uv();
								output.vQ();
								output = null;
							}
						}
						catch (Exception)
						{
							if (output != null)
								output.vQ();
							markerFile.ph();
							return 2;
						}
						return 0;
					}
				}
			}
			catch (Exception)
			{
			}
			return 2;
		}
		/// <summary>
		/// Pads the header text to end with a blank line (for example "A: b\r\n" gets one more
		/// CRLF). The headers go either to a separate .headers log or at the start of the .req log
		/// written by the BNK wrapper.
		/// </summary>
		private void wrapRequestLogger(bool closeInner)
		{
			string headers = Nk();
			while (!headers.EndsWith("\r\n\r\n", System.StringComparison.Ordinal))
				headers += "\r\n";
			if (logHeadersSeparately)
				xzg.n(".headers", headers);
			this.t = new BNK(this.t, xzg, ".req", logHeadersSeparately?null : headers, closeInner);
		}
		/// <summary>
		/// Skips the disposition type before the first ';' and returns the filename parameter.
		/// Example: "attachment; filename=po.edi" gives "po.edi".
		/// </summary>
		private string fileNameFromDisposition(string disposition)
		{
			int semicolon = disposition.IndexOf(";", System.StringComparison.Ordinal);
			if (semicolon > 0)
			{
				disposition = ewa.UM(disposition, semicolon + 1);
			}
			Bha parameters = exP.B(disposition);
			return exP.g(parameters, "filename");
		}
		/// <summary>
		/// Streams the plain body through a hasher into an eoS writer that stores the payload,
		/// hashing with micAlgorithm or sha1 when none is chosen. The digest becomes receivedMic
		/// and the writer's outputs fill ediData. Error 304 sets bit 2048, other errors set bit 128
		/// when no bit is set yet, and every error is rethrown wrapped.
		/// </summary>
		private void readPlainPayload()
		{
			try
			{
				BSi payloadLog = null;
				if (ci(xyu))
					payloadLog = new eaJ(null, xzg, ".dat");
				eoS writer = new eoS(decodeTempDirectory.Length > 0?decodeTempDirectory : incomingDirectory, Nk(), false, payloadLog, ediData.C(), this);
				BLg hasher = null;
				string micAlg = micAlgorithm();
				if (ewa.lP(micAlg))
					micAlg = "sha1";
				try
				{
					hasher = new BLg(micAlg, writer);
					int read = 0;
					byte[] buffer = new byte[4096];
					while ((read = this.t.TJ(buffer)) > 0)
					{
						hasher.WQ(buffer, 0, read);
					}
					hasher.vQ();
				}
				catch (Exception micEx)
				{
					string micMessage = "Cannot calculate MIC: " + ewr.n(micEx);
					throw new ewr(micEx, 751, micMessage);
				}
				receivedMic = ewa.C(hasher.X(), false);
				fileName = writer.g();
				payloadFileName = fileName;
				ediData.w(writer.B());
				ediData.g(writer.M());
				ediData.V(writer.w());
				ediData.M(payloadFileName);
				ediData.j(fileName);
			}
			catch (Exception ex)
			{
				if (ex is ewr && ((ewr)ex).E() == 304)
				{
					processingStatus |= 2048;
				}
				else if (processingStatus == 0)
				{
					processingStatus |= 128;
				}
				throw new ewr(ex, ewr.n(ex));
			}
		}
		/// <summary>
		/// Reads a plain certificate exchange body through a SHA1 hasher into an in-memory writer.
		/// It sets receivedMic and returns the stored bytes for processCertExchange.
		/// </summary>
		private byte[] readCertExchangePayload(BSi input)
		{
			BSi payloadLog = null;
			if (ci(xyu))
				payloadLog = new eaJ(null, xzg, ".dat");
			eoS writer = new eoS("", Nk(), false, payloadLog, null, this);
			BLg hasher = null;
			try
			{
				hasher = new BLg("SHA1", writer);
				int read = 0;
				byte[] buffer = new byte[4096];
				while ((read = input.TJ(buffer)) > 0)
				{
					hasher.WQ(buffer, 0, read);
				}
				hasher.vQ();
			}
			catch (Exception ex)
			{
				string message = "Cannot calculate MIC: " + ewr.n(ex);
				throw new ewr(ex, 751, message);
			}
			receivedMic = ewa.C(hasher.X(), false);
			return writer.B();
		}
		/// <summary>
		/// Parses the CEM body into parts. The first part with the cert-exchange XML type sets the
		/// message kind. Each certs-only pkcs7-mime part is stored, optionally also as a .cer file
		/// in cemCertDir. Kind 1 raises the CEM request event, kind 2 the CEM response event, both
		/// with the sender's AS2-From.
		/// </summary>
		private void processCertExchange(byte[] data, string headers)
		{
			mimeParser.L();
			mimeParser.o(headers);
			mimeParser.Y(data);
			mimeParser.u();
			Bha parts = mimeParser.fd();
			int cemType = 0;
			for (int index = 0; index < parts.Count; index++)
			{
				Bdx part = (Bdx)parts[index];
				string partType = part.F();
				if (!(partType.IndexOf("application/ediint-cert-exchange+xml", System.StringComparison.Ordinal) < 0))
				{
					cemType = certExchange.n(ewa.Bq(part.ca()));
					break;
				}
			}
			for (int certIndex = 0; certIndex < parts.Count; certIndex++)
			{
				Bdx certPart = (Bdx)parts[certIndex];
				string certPartType = certPart.F();
				if (certPartType.IndexOf("application/pkcs7-mime", System.StringComparison.Ordinal) >= 0 && !(certPart.M().IndexOf("certs-only", System.StringComparison.Ordinal) < 0))
				{
					string certFile = "";
					if (cemCertDir.Length > 0)
					{
						// The name stops at the first dot and keeps only safe characters. Example:
						// request id "R1" and part id "c.1" give "R1_c.cer". An existing file
						// without OverwriteCEMCerts, or a failed create, is reported as error 306
						// and the certificate is stored without a file.
						string certFileName = sanitizeFileName(certExchange.S() + "_" + certPart.a(), true) + ".cer";
						certFile = System.IO.Path.Combine(cemCertDir, certFileName);
						try
						{
							Bhq file = new Bhq(certFile);
							try
							{
								certFile = file.he();
							}
							catch (Exception)
							{
							}
							if (file.pp())
							{
								if (!overwriteCemCerts)
								{
									FireError(306, "Failed to create local certificate file \"" + certFile + "\": It already exists.");
									certFile = "";
								}
							}
							else if (!file.hK())
							{
								FireError(306, "Failed to create local certificate file \"" + certFile + "\".");
								certFile = "";
							}
						}
						catch (IOException fileEx)
						{
							FireError(306, "Failed to create local certificate file \"" + certFile + "\": " + ewr.n(fileEx));
							certFile = "";
						}
					}
					try
					{
						certExchange.S(certPart.a(), certPart.ca(), certFile);
					}
					catch (ewr storeEx)
					{
						if (certFile.Length > 0)
						{
							try
							{
								new Bhq(certFile).ph();
							}
							catch (Exception)
							{
							}
						}
						throw storeEx;
					}
				}
			}
			if (cemType == 1)
			{
				requestType = 1;
				this.M(certExchange.S(), xzc);
			}
			else if (cemType == 2)
			{
				requestType = 2;
				this.w(certExchange.S(), xzc);
			}
		}
		/// <summary>
		/// Writes the user-supplied value for name when one is defined (first exact match) and
		/// marks that index used, so mdnReport does not append it again.
		/// </summary>
		private bool appendMdnHeader(string name, BSL output, bool[] used)
		{
			int index = mdnHeaderNames.IndexOf(name);
			if (!(index == - 1))
			{
				output.fx(name + ": " + (string)mdnHeaderValues[index] + "\r\n");
				used[index] = true;
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Keeps letters, digits, '_' and '-'. With stopAtDot it stops at the first '.'. Example:
		/// "&lt;ab.c@d&gt;" gives "ab" with stopAtDot and "abcd" without.
		/// </summary>
		private static string sanitizeFileName(string name, bool stopAtDot)
		{
			string result = "";
			for (int index = 0; index < name.Length; index++)
			{
				char ch = name[index];
				if (ch == '.' & stopAtDot)
				{
					break;
				}
				bool allowed = ch == '_' || ch == '-' || char.IsLetterOrDigit(ch);
				if (allowed)
				{
					result += ch.ToString();
				}
			}
			return result;
		}
		/// <summary>
		/// Chooses the MDN MIC algorithm. xyw codes 2, 3, 5, 6, 7 and 8 force sha1, md5, sha-256,
		/// sha-384, sha-512 and sha-224, and 4 forces none. Otherwise the sender's micalg request
		/// decides. If nothing was requested, 1 falls back to sha1, 9 to sha-256, and anything else
		/// to "".
		/// </summary>
		private string micAlgorithm()
		{
			string requested = null;
			if (!cb.Equals(""))
			{
				requested = SyncAs2SenderEngine.E(cb, null);
			}
			if (xyw == 3)
			{
				return "md5";
			}
			else if (xyw == 2)
			{
				return "sha1";
			}
			else if (xyw == 5)
			{
				return "sha-256";
			}
			else if (xyw == 6)
			{
				return "sha-384";
			}
			else if (xyw == 7)
			{
				return "sha-512";
			}
			else if (xyw == 8)
			{
				return "sha-224";
			}
			else if (xyw == 4)
			{
				return "";
			}
			else if (requested != null)
			{
				return requested;
			}
			else if (xyw == 1)
			{
				return "sha1";
			}
			else if (xyw == 9)
			{
				return "sha-256";
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Code 1 always signs the receipt and code 2 never does. Otherwise the receipt is signed
		/// only when the requested protocol mentions pkcs7-signature.
		/// </summary>
		private string receiptSignatureProtocol()
		{
			int requestedPkcs7 = 0;
			if (!(cc.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", System.StringComparison.Ordinal) == - 1))
			{
				requestedPkcs7 = 1;
			}
			if (xyx == 1)
			{
				return "pkcs7-signature";
			}
			else if (xyx == 2)
			{
				return "";
			}
			else if (requestedPkcs7 == 1)
			{
				return "pkcs7-signature";
			}
			else
			{
				return "";
			}
		}
		/// <summary>
		/// Human-readable MDN text from the status with reported-away bits removed. Example: status
		/// 9 with errorReportingFlags 8 leaves 1, so the failure text lists only decryption. The
		/// success text uses the virtual fl and fN, and the failure text the raw AS2 fields. Bits
		/// 64, 256, 512 and 1024 only add the failure heading.
		/// </summary>
		private string mdnText()
		{
			long status = processingStatus & ~errorReportingFlags;
			string text = "";
			if (status == 0L)
			{
				text = "The incoming message from " + fl() + " to " + this.fN() + " with Id " + xze + " was received successfully. This is not a guarantee that the message has been processed by the receiving translator.\r\n";
				if (!mdnWarning.Equals(""))
				{
					text = text + "\r\nA warning has occurred: " + mdnWarning;
				}
				return text;
			}
			else if (status == 32768L)
			{
				return "No EDI data has been processed.";
			}
			else
			{
				text = "The incoming message from " + xzc + " to " + x + " with Id " + xze + " was NOT processed successfully. The following error(s) have occurred:\r\n";
				if ((status & 16L) != 0L)
				{
					text += "\r\nAn unsupported signature protocol was requested.";
				}
				if ((status & 32L) != 0L)
				{
					text += "\r\nUnsupported MIC algorithms were requested.";
				}
				if ((status & 1L) != 0L)
				{
					text += "\r\nThe message could not be decrypted.";
				}
				if ((status & 8L) != 0L)
				{
					text += "\r\nThe sender could not be authenticated.";
				}
				if ((status & 4L) != 0L)
				{
					text += "\r\nThe message integrity check failed.";
				}
				if ((status & 2L) != 0L)
				{
					text += "\r\nThe message could not be decompressed.";
				}
				if ((status & 2048L) != 0L)
				{
					text += "\r\nUnable to write incoming file.";
				}
				if ((status & 128L) != 0L)
				{
					text += "\r\nUnexpected processing error.";
				}
				text += "\r\n";
				return text;
			}
		}
		/// <summary>
		/// Builds the Disposition value: the action prefix from o, then the first matching status
		/// bit in a fixed priority. Example: status 9 (bits 1 and 8) reports decryption-failed
		/// only. A status of 32768 alone matches no bit and ends as unexpected-processing-error.
		/// Values of o outside 0 to 2 add no prefix.
		/// </summary>
		private string dispositionText()
		{
			string disposition = "";
			if (o == 0)
			{
				disposition += "automatic-action/MDN-sent-automatically; ";
			}
			else if (o == 1)
			{
				disposition += "manual-action/MDN-sent-automatically; ";
			}
			else if (o == 2)
			{
				disposition += "manual-action/MDN-sent-manually; ";
			}
			long status = processingStatus & ~errorReportingFlags;
			if (status == 0L && ewa.lP(mdnWarning))
			{
				return disposition + "processed";
			}
			else if (status == 0L)
			{
				return disposition + "processed/Warning: " + mdnWarning;
			}
			else if ((status & 16L) != 0L)
			{
				return disposition + "failed/Failure: unsupported format";
			}
			else if ((status & 32L) != 0L)
			{
				return disposition + "failed/Failure: unsupported MIC-algorithms";
			}
			else if ((status & 1L) != 0L)
			{
				return disposition + "processed/Error: decryption-failed";
			}
			else if ((status & 8L) != 0L)
			{
				return disposition + "processed/Error: authentication-failed";
			}
			else if ((status & 4L) != 0L)
			{
				return disposition + "processed/Error: integrity-check-failed";
			}
			else if ((status & 2L) != 0L)
			{
				return disposition + "processed/Error: decompression-failed";
			}
			else if ((status & 64L) != 0L)
			{
				return disposition + "processed/Error: insufficient-message-security";
			}
			else if ((status & 128L) != 0L)
			{
				return disposition + "processed/Error: unexpected-processing-error";
			}
			else if ((status & 256L) != 0L)
			{
				return disposition + "failed/Failure: Duplicate-filename-encountered, payload rejected";
			}
			else if ((status & 512L) != 0L)
			{
				return disposition + "failed/Failure: Illegal filename, payload rejected";
			}
			else if ((status & 1024L) != 0L)
			{
				return disposition + "failed/Failure: Filename for payload not provided, payload rejected";
			}
			else if ((status & 2048L) != 0L)
			{
				return disposition + "failed/Failure: Unable to write incoming file";
			}
			else
			{
				return disposition + "processed/Error: unexpected-processing-error";
			}
		}
		/// <summary>
		/// Empty when no MIC algorithm is chosen or no MIC is known; aq already ends the value with
		/// CRLF.
		/// </summary>
		private string receivedMicHeader()
		{
			string algorithm = micAlgorithm();
			if (algorithm.Equals(""))
			{
				return "";
			}
			else
			{
				string mic = this.aq();
				return ewa.lP(mic)?"" : "Received-Content-MIC: " + mic;
			}
		}
		protected internal virtual string fl()
		{
			return xzc;
		}
		protected internal virtual string fN()
		{
			return x;
		}
		/// <summary>
		/// Builds the machine-readable MDN report. Each standard field uses the user-supplied
		/// header when present, and generated values otherwise. Recipients come from fN, the
		/// Message-ID from the request and the Disposition from mdnDisposition or dispositionText.
		/// User headers not used so far are appended at the end.
		/// </summary>
		private string mdnReport()
		{
			BSL report = new BSL();
			bool[] used = new bool[mdnHeaderNames.Count];
			for (int index = 0; index < used.Length; index++)
			{
				used[index] = false;
			}
			if (!this.appendMdnHeader("Reporting-UA", report, used))
			{
				if (reportingUA != null)
				{
					if (!reportingUA.Equals(""))
					{
						report.fx("Reporting-UA: " + reportingUA + "\r\n");
					}
				}
			}
			this.appendMdnHeader("Reporting-UA", report, used);
			this.appendMdnHeader("MDN-Gateway", report, used);
			if (!this.appendMdnHeader("Original-Recipient", report, used))
			{
				report.fx("Original-Recipient: rfc822;" + SyncAs2SenderEngine.SN(this.fN()) + "\r\n");
			}
			if (!this.appendMdnHeader("Final-Recipient", report, used))
			{
				report.fx("Final-Recipient: rfc822;" + SyncAs2SenderEngine.SN(this.fN()) + "\r\n");
			}
			if (!this.appendMdnHeader("Original-Message-ID", report, used))
			{
				report.fx("Original-Message-ID: " + xze + "\r\n");
			}
			if (!this.appendMdnHeader("Disposition", report, used))
			{
				report.fx("Disposition: " + (ewa.lP(mdnDisposition)?dispositionText() : mdnDisposition) + "\r\n");
			}
			if (!this.appendMdnHeader("Received-Content-MIC", report, used))
			{
				report.fx(this.receivedMicHeader());
			}
			for (int headerIndex = 0; headerIndex < used.Length; headerIndex++)
			{
				if (!used[headerIndex])
				{
					report.fx(mdnHeaderNames[headerIndex]?.ToString() + ": " + mdnHeaderValues[headerIndex]?.ToString() + "\r\n");
				}
			}
			return report.n();
		}
		/// <summary>
		/// AS2 headers for the receipt with the directions swapped: the receipt's AS2-From is the
		/// request's AS2-To and its AS2-To is the request's AS2-From. A Message-ID is generated
		/// from "@" plus the partner id when none is set, and an existing one is normalized again
		/// through n.
		/// </summary>
		private string mdnHeaders()
		{
			string headers = "";
			if (yao != null && yao.Length > 0)
			{
				headers = headers + yao + ": " + SyncAs2SenderEngine.SN(x) + "\r\n";
				headers = headers + bc + ": " + SyncAs2SenderEngine.SN(xzc) + "\r\n";
				headers = headers + bb + ": " + xzb + "\r\n";
				headers = headers + bA + ": " + ediintFeatures + "\r\n";
				headers = headers + "Subject: " + smtpSubject + "\r\n";
				headers += "Content-Description: MIME Message\r\n";
				if (mdnMessageId == null)
				{
					this.n("@" + xzc);
				}
				else
				{
					this.n(mdnMessageId);
				}
				headers = headers + "Message-ID: " + this.M() + "\r\n";
			}
			return headers;
		}
		/// <summary>
		/// Builds the receipt into xzh. A report starting with "@" is used as given without the
		/// "@"; otherwise the generated report comes first and any report text is appended. Empty
		/// text becomes mdnText. The two parts form a multipart/report, signed with PKCS#7 when the
		/// protocol asks for it and a certificate exists. When signing is wanted without any
		/// certificate, 741 is thrown after xzh already holds the unsigned receipt.
		/// </summary>
		public virtual void C(string headers, string report, string text)
		{
			exY mime;
			string contentTypeHeader, protocol;
			byte[] body;
			string mic;
			if (report != null && report.StartsWith("@", System.StringComparison.Ordinal))
			{
				report = ewa.UM(report, 1);
			}
			else
			{
				string generated = this.mdnReport();
				if (report != null && report.Length > 0)
				{
					generated += report;
				}
				report = generated;
			}
			if (text == null || text.Length == 0)
			{
				text = this.mdnText();
			}
			if (headers == null)
			{
				headers = "";
			}
			mime = new exY(null, vdz);
			mime.P(true);
			mime.fd().Add(new exv("Content-Type: text/plain", ewa.BU(text)));
			mime.fd().Add(new exv("Content-Type: message/disposition-notification", ewa.BU(report)));
			mime.S("MDNBoundary");
			mime.g();
			contentTypeHeader = "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"" + mime.ff() + "\"\r\n";
			protocol = this.receiptSignatureProtocol();
			body = ewY.h;
			if (ewa.UT(protocol, "pkcs7-signature") && (certificate != null || altCertificate != null))
			{
				SyncSmimeEngine signer = new SyncSmimeEngine(null, vdz);
				if (useCryptoApi)
				{
					signer.TO("UseCryptoAPI=true");
				}
				signer.tH(usePss);
				// Normal signing uses the alternate certificate when set, otherwise the primary,
				// with the matching rollover certificate passed to signer.o. SignWithSecondary
				// signs with the rollover certificate instead, preferring the alternate rollover.
				if (!signWithSecondary)
				{
					if (altCertificate == null)
						signer.H(certificate);
					else
						signer.H(altCertificate);
					if (altRolloverCert == null)
						signer.o(rolloverCert);
					else
						signer.o(altRolloverCert);
				}
				else
				{
					signer.H(altRolloverCert == null ? rolloverCert : altRolloverCert);
				}
				signer.tM(mime.fO());
				signer.i(contentTypeHeader);
				signer.tt(micAlgorithm().ToUpper(System.Globalization.CultureInfo.InvariantCulture));
				signer.k(wrapDigestInfo);
				signer.j();
				contentTypeHeader = signer.R();
				body = signer.yP();
			}
			else
			{
				body = mime.fO();
			}
			// Header order: AS2 and Message-ID headers, then Content-Type (the signer's when
			// signed), then the caller's extra headers.
			headers = this.mdnHeaders() + contentTypeHeader + headers;
			mic = "";
			if (receivedMic != null && receivedMic.Length != 0)
			{
				mic = ewa.Br(receivedMic);
			}
			xzh = new Bgo(SyncAs2SenderEngine.SY(headers), body, report, text, mic);
			protocol = this.receiptSignatureProtocol();
			if (ewa.UT(protocol, "pkcs7-signature") && (certificate == null && altCertificate == null))
			{
				string certMessage = "The control has been configured to create a signed receipt, but a cert was not specified, or was not found.";
				throw new ewr(741, certMessage);
			}
		}
		/// <summary>
		/// Runs parse and receipt building so a receipt is built even after a parse error. Both
		/// kinds of failure go to TT, with non-ewr receipt errors wrapped as 801; i() runs last.
		/// </summary>
		public virtual void fJ()
		{
			try
			{
				this.xa();
			}
			catch (ewr parseEx)
			{
				TT(parseEx);
			}
			try
			{
				C("", "", "");
			}
			catch (Exception receiptEx)
			{
				if (receiptEx is ewr)
				{
					TT(receiptEx);
				}
				else
				{
					TT(new ewr(801, ewr.n(receiptEx)));
				}
			}
			this.i();
		}
		/// <summary>
		/// HTTP client for asynchronous MDNs, set to HTTP/1.1 and given a fixed user agent string.
		/// </summary>
		private static etf createHttpClient(SyncAs2ReceiverEngine receiver, object config)
		{
			etf client = new etf(receiver, config);
			client.GI("1.1");
			client.GB("IPWorks EDI AS2Receiver Component - www.nsoftware.example");
			return client;
		}
		protected internal virtual BhJ fv()
		{
			return this.R(xzc, x);
		}
		internal BhJ R(string from, string to)
		{
			return bl(from, to, true, ybf, ref debugInfo);
		}
		/// <summary>
		/// Scans inSitu.k() for XML plans and loads each through HH. It picks the most recently
		/// written plan whose sender and recipient appear as substrings of from and to; incoming
		/// swaps which plan field counts as the sender. The chosen file is copied to inSitu.q() and
		/// deleted from the scan directory, so it is used once. It returns null when nothing
		/// matches, and per-file errors are only logged.
		/// </summary>
		internal static BhJ bl(string from, string to, bool incoming, Bhe inSitu, ref string log)
		{
			log = log + "[AS2Receiver, InSitu] Looking for InSitu File from " + from + ".\r\n";
			System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(inSitu.k());
			System.IO.FileInfo[] files = directory.GetFiles("*.xml");
			long latest = 0L;
			int latestIndex = - 1;
			BhJ result = null;
			for (int index = 0; index < files.Length; index++)
			{
				System.IO.FileInfo file = files[index];
				try
				{
					log = log + "[AS2Receiver, InSitu] Examining file in directory : " + file.FullName + "\r\n";
					BhJ candidate = inSitu.HH(file.FullName);
					string sender = incoming?candidate.d : candidate.f;
					string recipient = incoming?candidate.f : candidate.d;
					log = log + "[AS2Receiver, InSitu] Looking for " + from + "; this file from " + sender + " to " + recipient + ".\r\n";
					if (from.IndexOf(sender, System.StringComparison.Ordinal) > - 1 && to.IndexOf(recipient, System.StringComparison.Ordinal) > - 1)
					{
						log = log + "[AS2Receiver, InSitu] Timestamp is " + file.LastWriteTime.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo) + ".\r\n";
						long ticks = file.LastWriteTime.Ticks;
						if (ticks > latest)
						{
							latest = ticks;
							latestIndex = index;
							result = candidate;
						}
					}
				}
				catch (Exception ex)
				{
					log = log + "[AS2Receiver, InSitu] An InSitu error has occured. " + ex.Message + "\r\n\r\nDebug info: \r\n" + inSitu.zcn;
				}
			}
			if (latestIndex == - 1)
			{
				return null;
			}
			else
			{
				System.IO.FileInfo chosen = files[latestIndex];
				log = log + "[AS2Receiver, InSitu] Returning the file " + chosen.FullName + ".\r\n";
				System.IO.File.Copy(chosen.FullName, inSitu.q() + chosen.Name, true);
				System.IO.File.Delete(chosen.FullName);
				return result;
			}
		}
		private void writeText(string path, string text)
		{
			this.writeBytes(path, ewa.BU(text));
		}
		private void writeBytes(string path, byte[] data)
		{
			// FileMode.Create replaces any existing file with data.
			System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
			stream.Write(data, 0, data.Length);
			stream.Close();
		}
		/// <summary>
		/// A missing step is never written. A step whose v is BKa.x is written only when the stage
		/// failed; every other step is always written.
		/// </summary>
		private bool shouldWrite(BKv step, bool succeeded)
		{
			if (step == null)
			{
				return false;
			}
			else if (succeeded && step.v == BKa.x)
			{
				return false;
			}
			else
				return true;
		}
		/// <summary>
		/// Creates a .uld capture file named after the plan step in the request directory. It
		/// writes the headers and the two separator bytes, then wraps t in BNh so the remaining
		/// body is copied into the file as it is read.
		/// </summary>
		private void startInSituCapture(bool closeInner)
		{
			string requestDir = ybf.R();
			BhP plan = ybe.I;
			string path = requestDir + plan.k.zcb + ".uld";
			System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Create);
			byte[] headerBytes = ewa.BU(Nk());
			stream.Write(headerBytes, 0, headerBytes.Length);
			stream.Write(ewY.U, 0, 2);
			this.t = new BNh(this.t, (BSi)stream, closeInner);
		}
		/// <summary>
		/// Writes InSitu status files after parsing. These are a received marker, the payload (from
		/// memory via a .wip file that is then renamed, or moved from incomingDirectory),
		/// attachments and pass/fail .sts files. Decryption, verification and decompression files
		/// are written only when that layer was present, carrying message on failure. The filename
		/// checks compare the expected names with those received.
		/// </summary>
		private void writeInSituParseReport(ewr error)
		{
			string message = "";
			if (error != null)
			{
				message = error.P();
				inSituReceiveError = message;
			}
			debugInfo = debugInfo + "[AS2Receiver, InSitu] After-parse report. Message: " + message + "\r\n";
			BhP plan = ybe.I;
			if (plan != null)
			{
				string dir = ybf.R();
				bool succeeded;
				if (shouldWrite(plan.W, true))
				{
					string receivedPath = dir + plan.W.zcb + ".sts";
					writeText(receivedPath, "");
				}
				succeeded = error == null;
				if (shouldWrite((BKr)plan.s[0], succeeded))
				{
					string payloadPath = dir + ((BKr) plan.s[0]).zcb + ".uld";
					string workPath = dir + ((BKr) plan.s[0]).zcb + ".wip";
					if (ediData != null)
					{
						byte[] payload = ediData.L();
						if (payload != null && payload.Length != 0)
						{
							this.writeBytes(workPath, ediData.L());
							File.Move(workPath, payloadPath);
						}
						else if (ediData.H().Length > 0)
						{
							System.IO.File.Move(System.IO.Path.Combine(incomingDirectory, ediData.H()), payloadPath);
						}
					}
				}
				// Attachments are moved only when the parsed attachment count equals the plan's
				// step count minus the payload step, so each step index maps to attachment index -
				// 1.
				if (plan.s.Count > 1 && mimeParser.fd().B() == plan.s.Count - 1)
				{
					for (int index = 1; index < plan.s.Count; index++)
					{
						BKr attachmentStep = (BKr)plan.s[index];
						if (shouldWrite(attachmentStep, succeeded))
						{
							string attachmentPath = dir + attachmentStep.zcb + ".uld";
							File.Move(((Bdx)mimeParser.fd().n(index - 1)).cj(), attachmentPath);
						}
					}
				}
				if (shouldWrite(plan.E, succeeded))
				{
					if (!encryptionType.Equals(""))
					{
						bool decrypted = (processingStatus & 1) == 0;
						string decryptPath = dir + plan.E.zcb + (decrypted?"_P" : "_N") + ".sts";
						writeText(decryptPath, decrypted?"" : message);
					}
				}
				if (shouldWrite(plan.O, succeeded))
				{
					if (!signatureType.Equals(""))
					{
						// Verification passes only when neither the integrity bit (4) nor the
						// authentication bit (8) is set, since 12 covers both.
						bool verified = (processingStatus & 12) == 0;
						string verifyPath = dir + plan.O.zcb + (verified?"_P" : "_N") + ".sts";
						writeText(verifyPath, verified?"" : message);
					}
				}
				if (shouldWrite(plan.y, succeeded))
				{
					if (xyy != 0)
					{
						bool decompressed = (processingStatus & 2) == 0;
						string decompressPath = dir + plan.y.zcb + (decompressed?"_P" : "_N") + ".sts";
						writeText(decompressPath, decompressed?"" : message);
					}
				}
				for (int nameIndex = 0; nameIndex < plan.c.Count; nameIndex++)
				{
					BKv nameStep = (BKv) plan.c[nameIndex];
					if (shouldWrite(nameStep, succeeded))
					{
						string expected = (string) ybe.zch[nameIndex];
						string received;
						if (nameIndex == 0)
						{
							received = payloadFileName.ToString().Trim(new char[]{'"', ' '});
						}
						else
						{
							received = ((Bdx) mimeParser.fd().n(nameIndex - 1)).UO().Trim(new char[]{'"', ' '});
						}
						bool matched = expected.Equals(received);
						string namePath = dir + nameStep.zcb + (matched?"_P" : "_N") + ".sts";
						writeText(namePath, matched?"" : "Expected " + expected + "; received " + received);
					}
				}
			}
		}
		/// <summary>
		/// Compares the plan's expectations with what arrived: encryption, signature, compression,
		/// MDN request and signed-MDN request; for AS2 plans also sync or async delivery and https
		/// for async. When the plan has filename steps, each expected name is compared too. Every
		/// mismatch is appended to inSituReceiveError and makes the result false.
		/// </summary>
		private bool inSituExpectationsMet()
		{
			bool matched = true;
			if (!(ybe.zce == !encryptionType.Equals("")))
			{
				matched = false;
				inSituReceiveError = inSituReceiveError + "\r\nEncryption mismatch. Expected: " + ybe.zce.ToString() + "; Received: " + (!encryptionType.Equals("")).ToString();
			}
			if (!(ybe.zcd == !signatureType.Equals("")))
			{
				matched = false;
				inSituReceiveError = inSituReceiveError + "\r\nSignature mismatch. Expected: " + ybe.zcd.ToString() + "; Received: " + (!signatureType.Equals("")).ToString();
			}
			if (!(ybe.J == xyy.Equals(1)))
			{
				matched = false;
				inSituReceiveError = inSituReceiveError + "\r\nCompression mismatch. Expected: " + ybe.J.ToString() + "; Received: " + xyy.Equals(1).ToString();
			}
			if (!(ybe.g == !xzf.Equals("")))
			{
				matched = false;
				inSituReceiveError = inSituReceiveError + "\r\nMDN request mismatch. Expected: " + ybe.g.ToString() + "; Received: " + (!xzf.Equals("")).ToString();
			}
			if (!(ybe.L == !cc.Equals("")))
			{
				matched = false;
				inSituReceiveError = inSituReceiveError + "\r\nMDN signature request mismatch. Expected: " + ybe.L.ToString() + "; Received: " + (!cc.Equals("")).ToString();
			}
			if (ybe.w == "AS2")
			{
				if (!(ybe.U == Z.Equals("")))
				{
					matched = false;
					inSituReceiveError = inSituReceiveError + "\r\nMDN sync request mismatch. Expected: " + ybe.U.ToString() + "; Received: " + Z.Equals("").ToString();
				}
				if (!ybe.U)
				{
					if (!(ybe.zcg == !(Z.ToLower().IndexOf("https", System.StringComparison.Ordinal) == -1)))
					{
						matched = false;
						inSituReceiveError = inSituReceiveError + "\r\nMDN async SSL request mismatch. Expected: " + ybe.zcg.ToString() + "; Received: " + Z;
					}
				}
			}
			if (ybe.I != null && ybe.I.c.Count > 0)
			{
				for (int index = 0; index < ybe.zch.Count; index++)
				{
					string expected = (string) ybe.zch[index];
					string received;
					if (index == 0)
					{
						received = payloadFileName.ToString().Trim(new char[]{'"', ' '});
					}
					else
					{
						received = ((Bdx) mimeParser.fd().n(index - 1)).UO().Trim(new char[]{'"', ' '});
					}
					if (!expected.Equals(received))
					{
						matched = false;
						inSituReceiveError = inSituReceiveError + "\r\nExpected " + expected + "; received " + received;
					}
				}
			}
			return matched;
		}
		/// <summary>
		/// Writes InSitu files after the MDN step. sent is true when fe had no error, and received
		/// is true when the status is 0 and the expectations match. It writes the MDN status, a
		/// receipt copy with its headers, body copies, and an overall _P or _N file carrying the
		/// failure reasons. Steps marked BKa.x are written only when there was an error.
		/// </summary>
		protected void nn(ewr error)
		{
			bool sent = error == null;
			string message = sent ? "" : error.P();
			bool received = processingStatus == 0;
			if (received)
			{
				received = this.inSituExpectationsMet();
			}
			string dir = ybf.R();
			BKz mdnPlan = ybe.G;
			BKv resultStep = ybe.P;
			if (mdnPlan != null)
			{
				if (mdnPlan.v != null)
				{
					if (mdnPlan.v.v != BKa.x || error != null)
					{
						string statusPath = dir + mdnPlan.v.zcb + (sent?"_P" : "_N") + ".sts";
						writeText(statusPath, sent?"" : message);
					}
				}
				if (mdnPlan.zcc != null)
				{
					if (mdnPlan.zcc.v != BKa.x || error != null)
					{
						string receiptPath = dir + mdnPlan.zcc.zcb + ".uld";
						System.IO.FileStream receiptStream = new System.IO.FileStream(receiptPath, System.IO.FileMode.Create);
						byte[] bytes = ewa.BU(xzh.j() + "\r\n");
						receiptStream.Write(bytes, 0, bytes.Length);
						bytes = xzh.w();
						receiptStream.Write(bytes, 0, bytes.Length);
						receiptStream.Close();
					}
				}
				if (mdnPlan.P != null)
				{
					for (int index = 0; index < mdnPlan.P.Count; index++)
					{
						BKr bodyStep = (BKr) mdnPlan.P[index];
						if (bodyStep.v != BKa.x || error != null)
						{
							string bodyPath = dir + bodyStep.zcb + ".uld";
							this.writeBytes(bodyPath, xzh.w());
						}
					}
				}
			}
			if (resultStep != null)
			{
				bool ok = sent & received;
				string report = "";
				if (!ok)
				{
					if (!received)
					{
						report = report + "Receive failed: " + inSituReceiveError + "\r\n";
					}
					if (!sent)
					{
						report = report + "Send MDN failed: " + message + "\r\n";
					}
				}
				string resultPath = dir + resultStep.zcb + (ok?"_P" : "_N") + ".sts";
				writeText(resultPath, ok?"" : report);
			}
		}
		/// <summary>
		/// Shared by all receiver instances so choosing a unique name and copying into the incoming
		/// directory happen as one step across concurrent requests.
		/// </summary>
		private static object fileLock = new object();
		/// <summary>
		/// Log option words tested by ci: "all" enables everything, "status" the .log output,
		/// "errors" the .err output, "request" the request capture, "payload" the decoded data and
		/// "mdn" the receipt log.
		/// </summary>
		protected internal static string N = "all";
		protected internal static string m = "status";
		protected internal static string T = "errors";
		protected internal static string xyt = "request";
		protected internal static string xyu = "payload";
		protected internal static string U = "mdn";
		/// <summary>
		/// Value sent in the EDIINT-Features header of every receipt that carries AS2 headers.
		/// </summary>
		private static string ediintFeatures = "CEM, multiple-attachments";
	}
}
