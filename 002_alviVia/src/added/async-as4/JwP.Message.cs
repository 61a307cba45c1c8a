/*
 * Reads, checks, builds and writes an AS4 SOAP message with MIME attachments. Reading runs gT
 * (start id and boundary from the HTTP headers), then EV (the root part), then LoadSoapContent,
 * which locates the Security and UsernameToken paths and the header and body content. EX then
 * checks the username token, decrypts each EncryptedData and verifies each Signature. Building
 * runs Oy or OP through PrepareRoot, whose BuildMessage makes two passes before SignEnvelope fills
 * in the signature value. soapContent, the loaded oB, the parallel token and key lists and the
 * parts are shared by both sides, and Et clears them between messages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The AS4 message's work, ported from the sync twin BxM (its member in the comment beside each):
	/// reading a message (the MIME parts and the SOAP envelope), verifying its signature and
	/// decrypting it, and building, signing, encrypting and writing one. The XML security work goes
	/// through JMa (canonical XML, digests, RSA signatures, XML encryption) and the parts (JMq).
	/// </summary>
	internal sealed partial class JwP {
		/// <summary>
		/// Namespace and type URIs, matched exactly when reading and written as they are when
		/// building. For example, a Nonce or KeyIdentifier EncodingType must equal
		/// Base64BinaryEncoding character for character.
		/// </summary>
		private const string XmlDsigNs = "http://www.w3.org/2000/09/xmldsig#";
		private const string XmlEncNs = "http://www.w3.org/2001/04/xmlenc#";
		private const string XmlEnc11Ns = "http://www.w3.org/2009/xmlenc11#";
		private const string ExcC14nNs = "http://www.w3.org/2001/10/xml-exc-c14n#";
		private const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		private const string Wsse11Ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
		private const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		private const string Soap11Ns = "http://schemas.xmlsoap.org/soap/envelope/";
		private const string Soap12Ns = "http://www.w3.org/2003/05/soap-envelope";
		private const string X509v3Type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
		private const string X509PkiPathType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
		private const string Base64BinaryEncoding = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
		private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";

		// The algorithms JJw hands (its ly, lr and lU setters).
		private static readonly string[] KeyEncryptionAlgorithms = {
			"http://www.w3.org/2001/04/xmlenc#rsa-1_5", "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p",
			"http://www.w3.org/2009/xmlenc11#rsa-oaep", "http://www.w3.org/2001/04/xmlenc#kw-aes128",
			"http://www.w3.org/2001/04/xmlenc#kw-aes256", "http://www.w3.org/2001/04/xmlenc#kw-aes192" };
		/// <summary>
		/// Accepted by gC. Once recipient certificates are set, BuildMessage still calls Fail on
		/// any key agreement method for which JqY.bL does not hold.
		/// </summary>
		private static readonly string[] KeyAgreementMethods = {
			"http://www.w3.org/2009/xmlenc11#ECDH-ES", "http://www.w3.org/2001/04/xmlenc#dh",
			"http://www.w3.org/2009/xmlenc11#dh-es" };
		/// <summary>
		/// Accepted by gm, as is a value for which JqY.bL holds; any other value makes Fail throw
		/// before the field changes.
		/// </summary>
		private static readonly string[] KeyDerivationMethods = {
			"http://www.w3.org/2009/xmlenc11#ConcatKDF", "http://www.w3.org/2009/xmlenc11#pbkdf2" };

		/// <summary>
		/// May be null. Every direct call on it in this file (cI, cQ, cK, bc) is guarded by a null
		/// check; otherwise it is only passed on to oB and og.
		/// </summary>
		private Jgh events;
		/// <summary>
		/// Encoding used for every conversion between soapContent or the body text and bytes, on
		/// both reading and writing. Within this file only Et sets it, back to UTF-8.
		/// </summary>
		private string charset = "UTF-8";
		/// <summary>
		/// The whole envelope text. EV fills it from the root part, ReplaceDecrypted rewrites it
		/// after each decryption, and each BuildMessage pass and SignEnvelope replace it when
		/// building.
		/// </summary>
		private string soapContent = "";
		/// <summary>
		/// Header and body content kept apart from the envelope. LoadSoapContent sets them on
		/// reading, and BuildMessage writes them back into a new envelope, the body only when no
		/// encrypted body replaces it.
		/// </summary>
		private string soapHeaderContent = "";
		private string soapBodyContent = "";
		/// <summary>
		/// Headers of the part being read, as bytes. gT sets them from the HTTP headers; when they
		/// are still empty, EV takes them from the first line of the input.
		/// </summary>
		private byte[] partHeaders = Jqf.k;
		/// <summary>
		/// gT stores the HTTP headers read and po those to send; the Incoming and outgoing log
		/// streams write them before the body.
		/// </summary>
		private string httpHeaders = "";
		/// <summary>
		/// Content-ID of the root part without angle brackets. gT takes it from the start
		/// parameter, and po replaces it with a new JMa.n() value for a multipart message.
		/// </summary>
		private string startId = "";
		/// <summary>
		/// Set by EV and kept so that gw can read further parts later, on demand; while it is null,
		/// gw searches only the parts already read.
		/// </summary>
		private uP multipartReader = null;
		/// <summary>
		/// Paths found by LoadSoapContent, built as strings like "/Envelope/Header/Security[2]". An
		/// empty path makes EX skip that step.
		/// </summary>
		private string securityPath = "";
		private string usernameTokenPath = "";
		/// <summary>
		/// When set, LoadSoapContent takes only the Security whose actor or role attribute equals
		/// it. LoadSoapContent can also set it itself, and Et leaves it as it is.
		/// </summary>
		private string securityActor = "";
		/// <summary>
		/// Defaults. gp, gq, gm, ge and pJ change them, and Et does not reset them.
		/// </summary>
		private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
		private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private string kdfDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
		/// <summary>
		/// Id of a body child to sign instead of the whole body. When it is set, BuildMessage
		/// references that child, and with excludeBodyIdForUnsignedMsg the body's own Id is left
		/// out.
		/// </summary>
		private string signingBodyChildId = "";
		private bool signSoapHeaderPayload = true;
		private bool encryptSoapBodyPayload = true;
		private bool transformHeaderPayload = false;
		private bool transformBodyPayload = false;
		private bool excludeBodyIdForUnsignedMsg = false;
		/// <summary>
		/// Makes EV drop leading CR and LF characters before the first line it reads is used as the
		/// part headers.
		/// </summary>
		private bool skipHeadingEmptyLines = false;
		/// <summary>
		/// Results of EX, read through Oc and Oj. ReplaceDecrypted and each verified Signature set
		/// them to true; only Et clears them.
		/// </summary>
		private bool messageDecrypted = false;
		private bool signatureVerified = false;
		/// <summary>
		/// The oB loaded with soapContent. Reader creates one lazily, and LoadSoapContent replaces
		/// it on every reload, so nodes must be looked up again after any decryption.
		/// </summary>
		private oB soapReader;
		/// <summary>
		/// Parallel lists indexed by the EncryptedKey's position in the Security header: its path
		/// (1-based inside the string), its Id, and its key. The key stays null until DecryptKey
		/// runs for that slot.
		/// </summary>
		private readonly List<string> encryptedKeyIds = new List<string>();
		private readonly List<string> encryptedKeyPaths = new List<string>();
		private readonly List<JoJ> decryptedKeys = new List<JoJ>();
		/// <summary>
		/// Parallel lists filled by the DebugSymmetricKey setting, one entry per write. DecryptKey
		/// uses them only when no certificate is set and logLevel is 2 or more.
		/// </summary>
		private readonly List<string> debugKeyIds = new List<string>();
		private readonly List<string> debugKeys = new List<string>();
		/// <summary>
		/// Parallel lists of BinarySecurityToken Id, ValueType and value. EX fills them from the
		/// message read so FindReferencedCertificate can resolve references. BuildMessage refills
		/// them through AddSecurityToken so Token can write the elements.
		/// </summary>
		private readonly List<string> tokenIds = new List<string>();
		private readonly List<string> tokenValueTypes = new List<string>();
		private readonly List<string> tokenValues = new List<string>();

		/// <summary>
		/// Returns the current oB, creating an empty one when none is loaded; after EV, this is the
		/// one LoadSoapContent loaded.
		/// </summary>
		private oB Reader() {
			if (soapReader == null) soapReader = new oB(events, biz);
			return soapReader;
		}

		// ---- settings ----

		/// <summary>The encryption algorithm, as a URI or a name (fX).</summary>
		public void gp(string v) {
			if (v.StartsWith("http://", StringComparison.Ordinal)) {
				encryptionAlgorithm = v;
				return;
			}
			// Names are matched after upper-casing and removing '-' and '_'. For example
			// "aes-256_gcm" becomes "AES256GCM" and maps to aes256-gcm, and "aes" maps to
			// aes128-cbc. Any name not listed falls back to tripledes-cbc without an error.
			string name = v.ToUpperInvariant().Replace("-", "").Replace("_", "");
			if (name == "AESCBC128" || name == "AES" || name == "2.16.840.1.101.3.4.1.2") name = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
			else if (name == "AESCBC192" || name == "2.16.840.1.101.3.4.1.22") name = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
			else if (name == "AESCBC256" || name == "2.16.840.1.101.3.4.1.42") name = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
			else if (name == "3DES") name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
			else if (name == "DES") name = "http://www.w3.org/2001/04/xmlenc#des-cbc";
			else if (name == "AESGCM128" || name == "AES128GCM" || name == "2.16.840.1.101.3.4.1.6") name = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
			else if (name == "AESGCM192" || name == "AES192GCM" || name == "2.16.840.1.101.3.4.1.26") name = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
			else if (name == "AESGCM256" || name == "AES256GCM" || name == "2.16.840.1.101.3.4.1.46") name = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
			else name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
			encryptionAlgorithm = name;
		}

		/// <summary>The key encryption algorithm (fK).</summary>
		public void gq(string v) {
			// Fail throws, so an unlisted value never reaches the field; the match is exact,
			// including case.
			if (Array.IndexOf(KeyEncryptionAlgorithms, v) < 0) Fail(1235, "Invalid KeyEncryptionAlgorithm: " + v);
			keyEncryptionAlgorithm = v;
		}

		/// <summary>The key agreement method, or "" (fb).</summary>
		public void gC(string v) {
			// A value for which JqY.bL holds skips the list check; any other value must be one of
			// KeyAgreementMethods, or Fail throws.
			if (!JqY.bL(v) && Array.IndexOf(KeyAgreementMethods, v) < 0) Fail(1248, "Invalid KeyAgreementAlgorithm: " + v);
			keyAgreementMethod = v;
		}

		/// <summary>The key derivation method (fp).</summary>
		public void gm(string v) {
			if (!JqY.bL(v) && Array.IndexOf(KeyDerivationMethods, v) < 0) Fail(1235, "Invalid KeyDerivationMethod: " + v);
			keyDerivationMethod = v;
		}

		/// <summary>The digest method of the key derivation (fw).</summary>
		public void ge(string v) {
			kdfDigestMethod = v;
		}

		/// <summary>The digest algorithm, as a URI or a name (eu).</summary>
		public void pJ(string v) {
			if (v.StartsWith("http://", StringComparison.Ordinal)) {
				digestAlgorithm = v;
				return;
			}
			// Names go through JLB.j, which writes a URI into the JoP; whatever it gives is
			// stored, with no check here.
			JoP uri = new JoP();
			new JLB(null, new object()).j(v, uri);
			digestAlgorithm = uri.F();
		}

		/// <summary>The signature algorithm, as a URI or a name (eg).</summary>
		public void pq(string v) {
			if (v.StartsWith("http://", StringComparison.Ordinal)) {
				signatureAlgorithm = v;
				return;
			}
			// Names are lower-cased and mapped to RSA-* names, so "SHA-256" and "sha256" both give
			// "RSA-SHA256". A name not in the list, such as "RSA-SHA256" itself, goes on to JLB.M
			// lower-cased.
			string name = v.ToLowerInvariant();
			if (name == "sha1" || name == "sha-1" || name == "1.3.14.3.2.26") name = "RSA-SHA1";
			else if (name == "md5" || name == "1.2.840.113549.2.5") name = "RSA-MD5";
			else if (name == "sha-256" || name == "sha256" || name == "2.16.840.1.101.3.4.2.1") name = "RSA-SHA256";
			else if (name == "sha-384" || name == "sha384" || name == "2.16.840.1.101.3.4.2.2") name = "RSA-SHA384";
			else if (name == "sha-512" || name == "sha512" || name == "2.16.840.1.101.3.4.2.3") name = "RSA-SHA512";
			else if (name == "sha-224" || name == "sha224" || name == "2.16.840.1.101.3.4.2.4") name = "RSA-SHA224";
			JoP uri = new JoP();
			new JLB(null, new object()).M(name, uri);
			// When JLB.M leaves the JoP empty, the setter throws 601 and signatureAlgorithm keeps
			// its previous value.
			if (uri.L() == 0) throw new Jqo(601, "Unsupported signature algorithm.");
			signatureAlgorithm = uri.F();
		}

		/// <summary>
		/// Handles the settings named here. Each branch returns the current value when setting.mx()
		/// holds and otherwise stores the new one, returning "". Names not listed go to the base
		/// class.
		/// </summary>
		protected internal override async Task<string> U(Jqu setting) {
			if (setting.mQ("SOAPPrefix")) {
				if (setting.mx()) return soapPrefix;
				soapPrefix = setting.mp();
			} else if (setting.mQ("SignerCACert")) {
				if (setting.mx()) return "";
				string value = setting.mp();
				// A value starting with '+' is appended without the '+'; any other value clears
				// the list first. So "A" then "+B" leaves [A, B], while "B" alone leaves [B].
				// Reading this setting always gives "".
				if (!value.StartsWith("+", StringComparison.Ordinal)) signerCACerts.Clear();
				signerCACerts.Add(value.StartsWith("+", StringComparison.Ordinal) ? value.Substring(1) : value);
			} else if (setting.mQ("DebugSymmetricKey")) {
				if (setting.mx()) return "";
				string value = setting.mp();
				// "k1|abcd" stores id "k1" and key "abcd". Without a '|', IndexOf gives -1, so the
				// id is "" and the whole value becomes the key.
				int separator = value.IndexOf('|');
				debugKeyIds.Add(separator < 0 ? "" : value.Substring(0, separator));
				debugKeys.Add(value.Substring(separator + 1));
			} else if (setting.mQ("TransformSoapHeaderPayload")) {
				if (setting.mx()) return transformHeaderPayload.ToString();
				transformHeaderPayload = setting.mh();
			} else if (setting.mQ("TransformSoapBodyPayload")) {
				if (setting.mx()) return transformBodyPayload.ToString();
				transformBodyPayload = setting.mh();
			} else if (setting.mQ("SignSoapHeaderPayload")) {
				if (setting.mx()) return signSoapHeaderPayload.ToString();
				signSoapHeaderPayload = setting.mh();
			} else if (setting.mQ("EncryptSoapBodyPayload")) {
				if (setting.mx()) return encryptSoapBodyPayload.ToString();
				encryptSoapBodyPayload = setting.mh();
			} else if (setting.mQ("NormalizeIssuerSubject")) {
				if (setting.mx()) return normalizeIssuerSubject.ToString();
				normalizeIssuerSubject = setting.mh();
			} else if (setting.mQ("RootSoapContent")) {
				// RootSoapContent and rootSoapEncoding can only be read; a write falls through and
				// changes nothing.
				if (setting.mx()) return soapContent;
			} else if (setting.mQ("rootSoapEncoding")) {
				if (setting.mx()) return charset;
			} else if (setting.mQ("requiredElement")) {
				if (setting.mx()) return requiredElement;
				requiredElement = setting.mp();
			} else if (setting.mQ("SigningSecurityTokenFormat")) {
				if (setting.mx()) return signingTokenFormat.ToString();
				signingTokenFormat = setting.mZ();
			} else if (setting.mQ("EncryptionSecurityTokenFormat")) {
				if (setting.mx()) return encryptionTokenFormat.ToString();
				encryptionTokenFormat = setting.mZ();
			} else if (setting.mQ("SoapVer")) {
				if (setting.mx()) return soapVersion.ToString();
				soapVersion = setting.mZ();
			} else if (setting.mQ("UsePasswordNonce")) {
				if (setting.mx()) return usePasswordNonce.ToString();
				usePasswordNonce = setting.mh();
			} else if (setting.mQ("SigningSoapBodyPayloadChildId")) {
				if (setting.mx()) return signingBodyChildId;
				signingBodyChildId = setting.mp();
			} else if (setting.mQ("signTTL")) {
				if (setting.mx()) return signTimestamp.ToString();
				signTimestamp = setting.mh();
			} else if (setting.mQ("buildInclusiveNamespaces")) {
				if (setting.mx()) return buildInclusiveNamespaces.ToString();
				buildInclusiveNamespaces = setting.mh();
			} else if (setting.mQ("ExcludeBodyIdForUnsignedMsg")) {
				if (setting.mx()) return excludeBodyIdForUnsignedMsg.ToString();
				excludeBodyIdForUnsignedMsg = setting.mh();
			} else if (setting.mQ("EnableSendingSoap")) {
				if (setting.mx()) return enableSendingSoap.ToString();
				enableSendingSoap = setting.mh();
			} else if (setting.mQ("SkipHeadingEmptyLines")) {
				if (setting.mx()) return skipHeadingEmptyLines.ToString();
				skipHeadingEmptyLines = setting.mh();
			} else {
				return await base.U(setting);
			}
			return "";
		}

		// ---- the message ----

		/// <summary>Starts a new message (L).</summary>
		public void Et() {
			foreach (JMq part in parts) part.ef();
			parts.Clear();
			if (rootPart != null) {
				rootPart.ef();
				rootPart = null;
			}
			partHeaders = Jqf.k;
			soapContent = soapHeaderContent = soapBodyContent = "";
			charset = "UTF-8";
			inputStream = outputStream = null;
			multipartReader = null;
			httpHeaders = startId = securityPath = usernameTokenPath = "";
			boundary.H();
			soapHeaderId.H();
			signSoapHeaderPayload = encryptSoapBodyPayload = true;
			encryptedKeyIds.Clear();
			encryptedKeyPaths.Clear();
			decryptedKeys.Clear();
			tokenIds.Clear();
			tokenValueTypes.Clear();
			tokenValues.Clear();
			// Dropping the reader makes the next Reader() call start from an empty oB.
			soapReader = null;
			// At logLevel 1, LogInfo and LogError get through and LogDebug (level 2) is dropped.
			logLevel = 1;
			logModules = "all";
			messageDecrypted = signatureVerified = false;
			userName = actor = inclusiveNamespaces = "";
			useUsernameToken = false;
			usePasswordNonce = true;
			signingTokenFormat = encryptionTokenFormat = 0;
			soapPrefix = "soapenv";
			buildInclusiveNamespaces = true;
			debugKeyIds.Clear();
			debugKeys.Clear();
			transformHeaderPayload = transformBodyPayload = excludeBodyIdForUnsignedMsg = false;
			timestampTtl = 0;
			signTimestamp = false;
		}

		/// <summary>The SOAP envelope (i).</summary>
		public string ES() {
			return soapContent;
		}

		/// <summary>The SOAP header's content (ov).</summary>
		public string Ef() {
			return soapHeaderContent;
		}

		/// <summary>Sets the SOAP header's content; the Id of its first element becomes the header's id (eX).</summary>
		public void gL(string v) {
			// Stores the text and takes its root element's Id as soapHeaderId. A null value is
			// stored as "", and an empty value leaves soapHeaderId unchanged.
			soapHeaderContent = v ?? "";
			if (JqY.bL(v)) return;
			oB header = new oB(null, new object());
			header.ik(true);
			header.iQ(v);
			oJ root = header.Bt("/");
			// Falls back to header.gjp when the lookup of "/" gives null.
			if (root == null && header.gjp != null) root = header.gjp;
			// Attribute names are tried as Id, then ID, then id; the first value for which JqY.bL
			// does not hold is used.
			string id = JMa.V(root, "Id");
			if (JqY.bL(id)) id = JMa.V(root, "ID");
			if (JqY.bL(id)) id = JMa.V(root, "id");
			soapHeaderId.M(id);
		}

		/// <summary>The SOAP body's content as bytes (on).</summary>
		public byte[] EL() {
			// Uses the same charset as pk(byte[]), so bytes from EL passed back to pk give the
			// same text.
			return Encoding.GetEncoding(charset).GetBytes(soapBodyContent);
		}

		/// <summary>Sets the SOAP body's content (ew, en).</summary>
		public void pk(string v) {
			soapBodyContent = v ?? "";
		}

		public void pk(byte[] v) {
			soapBodyContent = Encoding.GetEncoding(charset).GetString(v);
		}

		/// <summary>The path of the Security header found (eC).</summary>
		public void pg(JoP target) {
			target.M(securityPath);
		}

		/// <summary>The attachment parts (u, C).</summary>
		public Joi EM() {
			return parts;
		}

		/// <summary>Whether a signature was verified, and whether something was decrypted (oE, oL).</summary>
		public bool Oj() {
			return signatureVerified;
		}

		public bool Oc() {
			return messageDecrypted;
		}

		/// <summary>The HTTP headers of the message read: its start part and boundary (fu).</summary>
		public void gT(string v) {
			// Takes start and boundary from the Content-Type parameters of the HTTP headers. For
			// example, multipart/related; boundary="b1"; start="<root@x>" gives boundary b1 and
			// startId root@x. It must run before EV for a multipart message, because EV reads
			// parts only when a boundary is set.
			httpHeaders = v ?? "";
			partHeaders = JqY.Ux(httpHeaders);
			JMq headerPart = new JMq();
			try {
				// The headers are loaded into a temporary JMq only to read its Content-Type; the
				// finally block calls ef() on it on every path.
				headerPart.E(workDirectory.F());
				JMa.t(headerPart, partHeaders, new Jqq(false));
				JoP contentType = new JoP();
				headerPart.V(contentType);
				// Parameters without '=' (like the media type itself) are skipped. Names are
				// compared with JqY.KQ, and values lose surrounding spaces and quotes.
				foreach (string parameter in contentType.F().Split(';')) {
					int equals = parameter.IndexOf('=');
					if (equals < 0) continue;
					string name = parameter.Substring(0, equals).Trim();
					string value = parameter.Substring(equals + 1).Trim().Trim('"');
					if (JqY.KQ(name, "start")) {
						startId = value;
						// The value loses its angle brackets only when it both starts with '<' and
						// ends with '>'.
						if (startId.StartsWith("<", StringComparison.Ordinal) && startId.EndsWith(">", StringComparison.Ordinal)) {
							startId = startId.Substring(1, startId.Length - 2);
						}
					} else if (JqY.KQ(name, "boundary")) {
						boundary.M(value);
					}
				}
			} finally {
				headerPart.ef();
			}
		}

		/// <summary>The HTTP headers of the message to send (vC).</summary>
		public void po(JoP headers) {
			// Writes the Content-Type for sending. A multipart message gets a new startId on every
			// call and keeps any boundary already set; otherwise the boundary is NSMIMEBoundary_
			// plus a JMa.n() value.
			if (IsMultipart()) {
				startId = JMa.n();
				if (boundary.L() == 0) boundary.M("NSMIMEBoundary_" + JMa.n());
				headers.M("Content-Type: multipart/related; boundary=\"" + boundary.F() + "\"; type=\"application/soap+xml\"; start=\"<" + startId + ">\"");
				httpHeaders = headers.F();
			} else {
				headers.M("Content-Type: application/soap+xml; charset=UTF-8");
			}
		}

		/// <summary>
		/// The message is multipart when it has attachments, or when sending a bare SOAP envelope
		/// is turned off, even with no attachments.
		/// </summary>
		private bool IsMultipart() {
			return parts.Count > 0 || !enableSendingSoap;
		}

		// ---- reading ----

		/// <summary>Reads the message from the input stream: its parts and the SOAP envelope (D).</summary>
		public async Task EV() {
			// Reads the message in one of three shapes, chosen from partHeaders and boundary: bare
			// XML, a single part, or multipart with the root found by startId. It then loads the
			// envelope.
			JaJ input = inputStream;
			// With the Incoming log on, every byte read through input is also written to the log.
			if (pv("Incoming")) input = new JaJ(new Incoming(input, logFile, httpHeaders));
			multipartReader = new uP(input, JY.g);
			uP reader = multipartReader;
			// With no headers given, the first line of the input is read and used as the part
			// headers.
			if (partHeaders.Length == 0) {
				reader.k(false);
				await reader.R(JY.g);
				byte[] first = await reader.C() ?? Jqf.k;
				string text = JqY.Uh(first);
				if (skipHeadingEmptyLines) text = text.TrimStart('\r', '\n');
				// The first line plus "\r\n" becomes partHeaders, so a first line starting with
				// '<' selects the bare-XML branch below.
				partHeaders = JqY.Ux(text + "\r\n");
			}
			// Bare XML: what was taken as headers is really the start of the envelope, so it is
			// kept and the rest of the input is appended.
			if (partHeaders.Length > 0 && partHeaders[0] == '<') {
				soapContent = Encoding.GetEncoding(charset).GetString(partHeaders);
				Jqz rest = new Jqz();
				await JMa.i(input, rest);
				soapContent += Encoding.GetEncoding(charset).GetString(rest.H());
			} else if (boundary.L() == 0) {
				reader.k(false);
				await reader.R(Jqf.k);
				byte[] body = await reader.C() ?? Jqf.k;
				soapContent = Encoding.GetEncoding(charset).GetString(body);
				LogInfo("Read Only one part:");
				LogInfo(soapContent);
			} else {
				reader.k(true);
				await reader.R(JqY.Ux("--" + boundary.F()));
				// The bytes before the first delimiter are read and dropped.
				await reader.C();
				// gw reads parts until one has Content-ID startId. Because rootPart is still null
				// at that point, that part is returned without being added to parts.
				rootPart = await gw(startId);
				if (rootPart == null) Fail(1225, "Cannot find body part.");
				Jqz content = new Jqz();
				await rootPart.EH(content);
				soapContent = Encoding.GetEncoding(charset).GetString(content.H());
			}
			// LoadSoapContent also runs after every decryption, from ReplaceDecrypted.
			await LoadSoapContent();
			if (pv("IncomingMessage")) logFile.w(".ieb", Encoding.GetEncoding(charset).GetBytes(soapContent));
		}

		/// <summary>
		/// Loads soapContent into a new oB that becomes soapReader. From it, it sets soapVersion,
		/// the Security and UsernameToken paths, and the header and body content. A load failure
		/// becomes Fail 1226.
		/// </summary>
		private async Task LoadSoapContent() {
			oB reader = new oB(events, biz);
			reader.ik(true);
			soapReader = reader;
			try {
				if (logLevel >= 2) LogDebug("Loading root soap:" + soapContent);
				await reader.ij(soapContent);
			} catch (Exception ex) {
				Fail(1226, ex.Message);
			}
			reader.Bi("/Envelope");
			soapPrefix = reader.yx();
			if (!JqY.bL(soapPrefix)) {
				for (int index = 0; index < reader.yy(); index++) {
					oe ns = reader.iy(index);
					if (ns.i() == soapPrefix) {
						// The namespace bound to the envelope's prefix decides the version: the
						// SOAP 1.1 URI gives 1, any other gives 2. With no prefix, soapVersion is
						// left as it was.
						soapVersion = ns.S(Soap11Ns) ? 1 : 2;
						break;
					}
				}
			}
			if (reader.iz("/Envelope/Header")) {
				reader.Bi("/Envelope/Header");
				// SOAP 1.1 names the target of a Security header with an actor attribute; 1.2 uses
				// role.
				string role = soapVersion == 1 ? "actor" : "role";
				securityPath = "";
				usernameTokenPath = "";
				// A UsernameToken under the Security for actor is preferred; otherwise the first
				// UsernameToken under any Security is taken.
				if (actor.Length > 0) {
					string xpath = "/Envelope/Header/Security[@" + role + "='" + actor + "']";
					if (reader.iz(xpath + "/UsernameToken")) usernameTokenPath = xpath;
				}
				if (usernameTokenPath.Length == 0) {
					oJ token = reader.Bt("/Envelope/Header/Security/UsernameToken");
					if (token != null) usernameTokenPath = token.ff().i();
				}
				bool foundSecurity = false;
				// With securityActor set, only the Security carrying that attribute value counts;
				// otherwise the header's children are scanned one by one.
				if (securityActor.Length > 0) {
					string xpath = "/Envelope/Header/Security[@" + role + "='" + securityActor + "']";
					if (reader.iz(xpath)) securityPath = xpath;
				} else {
					string xpath = "/Envelope/Header";
					reader.Bi(xpath);
					Joi children = reader.yK();
					int securityIndex = 0;
					bool foundDefaultSecurity = false;
					// The scan counts Security children to build a 1-based index. The first one
					// with no UsernameToken and no role attribute becomes the default
					// securityPath. Every other child replaces the header content, so the last one
					// read before the loop stops wins.
					for (int index = 0; index < children.Count; index++) {
						oJ child = (oJ)children[index];
						if (child.F("Security")) {
							foundSecurity = true;
							securityIndex++;
							// A Security with a role attribute copies that value into
							// securityActor. Since Et does not clear it, it stays set for later
							// messages.
							if (!foundDefaultSecurity && child.BB("UsernameToken") == null) {
								string securityRole = null;
								foreach (qv attribute in child.gir) {
									if (attribute.H(role)) {
										securityRole = attribute.n();
										securityActor = securityRole;
										break;
									}
								}
								if (JqY.bL(securityRole)) {
									foundDefaultSecurity = true;
									securityPath = xpath + "/Security[" + securityIndex + "]";
								} else if (usernameTokenPath.Length == 0) {
									string rolePath = "/Envelope/Header/Security[@" + role + "='" + securityActor + "']";
									if (reader.iz(rolePath)) securityPath = rolePath;
								}
							}
						} else {
							// With transformHeaderPayload, the child is taken in canonical form
							// (exclusive c14n through JMa.h and JMa.n) rather than as its raw text
							// from the envelope.
							if (transformHeaderPayload) {
								gL(JMa.n(JMa.h(soapContent, child.i(), ExcC14nNs, "", true), "/", false));
							} else {
								gL(reader.D(child.k(), child.P()));
							}
							// The child's wsu:Id replaces the id gL just took from it.
							soapHeaderId.M(JMa.i(child, "Id", WsuNs));
						}
						// The scan stops once both a default Security and some header content have
						// been found.
						if (foundDefaultSecurity && soapHeaderContent.Length > 0) break;
					}
				}
				// If any Security is present but neither a Security path nor a UsernameToken path
				// was found, the message is rejected.
				if (foundSecurity && usernameTokenPath.Length == 0 && securityPath.Length == 0) {
					Fail(1201, "Cannot find valid Securty node or UsernameToken.");
				}
			}
			if (reader.iz("/Envelope/Body")) {
				reader.Bi("/Envelope/Body");
				// The body gets the same choice: the canonical form of /Envelope/Body, or its
				// content as loaded.
				if (transformBodyPayload) {
					pk(JMa.n(JMa.h(soapContent, "/Envelope/Body", ExcC14nNs, "", true), "/", false));
				} else {
					pk(reader.yd());
				}
			}
		}

		/// <summary>The part with the Content-ID, reading on through the input as far as needed (fZ).</summary>
		public async Task<JMq> gw(string id) {
			// Checks the root part and the parts already read before reading further. Each part is
			// read only once and cached in parts, so references can be resolved in any order.
			if (rootPart != null && rootPart.g(id)) return rootPart;
			foreach (JMq part in parts) {
				if (part.g(id)) return part;
			}
			while (multipartReader != null) {
				JMq part = new JMq();
				part.E(workDirectory.F());
				if (!await ReadNextPartHeaders() || !JMa.t(part, partHeaders, new Jqq(false))) break;
				await M(part, multipartReader, boundary);
				// A part is kept in parts unless it is the start part read before the root is set;
				// that part is returned to EV as the root.
				if (rootPart != null || !part.g(startId)) parts.Add(part);
				if (part.g(id)) return part;
			}
			return null;
		}

		/// <summary>
		/// Reads the rest of the delimiter line and the next part's headers, then moves the reader
		/// to the next delimiter. Returns false at the closing delimiter, at the end of the input,
		/// or when no headers were read.
		/// </summary>
		private async Task<bool> ReadNextPartHeaders() {
			uP reader = multipartReader;
			reader.k(false);
			await reader.R(JY.g);
			byte[] bytes = await reader.C();
			// In MIME, the closing delimiter is the boundary followed by "--", so that mark after
			// the boundary ends the parts.
			if (bytes == null || Jqz.g(bytes, JqY.Ux("--"))) return false;
			// When Jqz.g holds for bytes and JY.bin, the bytes from index 2 on, plus JY.bin,
			// become partHeaders. Any other bytes leave partHeaders empty, and the method returns
			// false.
			if (Jqz.g(bytes, JY.bin)) {
				Jqz headers = new Jqz();
				headers.k(bytes, 2, bytes.Length);
				headers.R(JY.bin);
				partHeaders = headers.H();
			} else {
				partHeaders = Jqf.k;
			}
			reader.k(true);
			await reader.R(JqY.Ux("--" + boundary.F()));
			return partHeaders.Length != 0;
		}

		// ---- verifying and decrypting ----

		/// <summary>Checks the username token, decrypts what is encrypted and verifies the signatures (ox).</summary>
		public async Task EX() {
			// The username token is checked even when the message has no Security header with
			// other content.
			if (usernameTokenPath.Length > 0) VerifyUsernameToken();
			// Without a Security path nothing is decrypted or verified, and both result flags stay
			// false.
			if (securityPath.Length == 0) return;
			tokenIds.Clear();
			tokenValueTypes.Clear();
			tokenValues.Clear();
			// Tokens are collected first because FireSignerInfo and FireRecipientInfo resolve key
			// references through these lists.
			foreach (oJ token in JMa.V(Reader().Bt(securityPath), "BinarySecurityToken", WsseNs)) {
				tokenIds.Add(JMa.i(token, "Id", WsuNs));
				tokenValueTypes.Add(JMa.V(token, "ValueType"));
				tokenValues.Add(token.fT());
			}
			encryptedKeyIds.Clear();
			decryptedKeys.Clear();
			encryptedKeyPaths.Clear();
			// One slot is made per EncryptedKey, with its key left null; DecryptData fills a slot
			// the first time a data element needs it.
			Joi keyNodes = JMa.V(Reader().Bt(securityPath), "EncryptedKey", XmlEncNs);
			for (int index = 0; index < keyNodes.Count; index++) {
				encryptedKeyPaths.Add(securityPath + "/EncryptedKey[" + (index + 1) + "]");
				encryptedKeyIds.Add(JMa.V((oJ)keyNodes[index], "Id"));
				decryptedKeys.Add(null);
			}
			// When requiredElement is set, it must exist after decryption. For example, a missing
			// "/Envelope/Header/Messaging" leads to decrypting "/Envelope/Header/EncryptedData",
			// then to a 1201 error if the element is still missing.
			if (!JqY.bL(requiredElement)) {
				if (!Reader().iz(requiredElement)) {
					LogDebug("The " + requiredElement + "is not found, let's try decrypt it");
					// A trailing '/' is ignored. A path with no parent left skips this decryption,
					// and DecryptElementTree then returns "" without an error.
					string parent = requiredElement.TrimEnd('/');
					int slash = parent.LastIndexOf('/');
					parent = slash >= 0 ? parent.Substring(0, slash) : "";
					if (!JqY.bL(parent)) {
						await DecryptElements(parent + "/EncryptedData");
						if (!Reader().iz(requiredElement)) {
							LogDebug("Cannot decrypt for " + requiredElement + " node");
							throw new Jqo(1201, "There is no " + requiredElement + " element.");
						}
					}
				}
				// Decrypts any EncryptedData nested anywhere below the required element.
				string decryptedHeader = await DecryptElementTree(requiredElement);
				if (logLevel >= 2) LogDebug("decryptedHeader:" + decryptedHeader);
			}
			// EncryptedData directly under the envelope, the body and the Security header are
			// decrypted in that order, before any signature is checked, so digests are computed
			// over the decrypted text.
			await DecryptElements("/Envelope/EncryptedData");
			await DecryptElements("/Envelope/Body/EncryptedData");
			await DecryptElements(securityPath + "/EncryptedData");
			if (logLevel >= 2 && logFile != null) logFile.w(".decrypted", Encoding.GetEncoding(charset).GetBytes(soapContent));
			Reader().Bi(securityPath);
			securityElements.Clear();
			int signatureIndex = 0;
			// Walks a copy of the Security header's children. Each Signature is verified in
			// document order, with a 1-based index in its path. Any child that is not a Signature,
			// BinarySecurityToken, EncryptedKey or EncryptedData is kept as text in
			// securityElements, which BuildMessage later writes and signs.
			foreach (oJ item in new List<object>(Reader().yK().ToArray())) {
				if (item.F("Signature")) {
					signatureIndex++;
					await VerifySignature(item, securityPath + "/Signature[" + signatureIndex + "]");
					signatureVerified = true;
				} else if (!item.F("BinarySecurityToken") && !item.F("EncryptedKey") && !item.F("EncryptedData")) {
					securityElements.Add(Reader().D(item.k(), item.P()));
				}
			}
		}

		/// <summary>
		/// Verifies the SignedInfo signature first, then each Reference digest; any mismatch or
		/// error ends in Fail and an exception.
		/// </summary>
		private async Task VerifySignature(oJ signature, string signaturePath) {
			oJ canonicalization = JMa.S(signature, "CanonicalizationMethod", XmlDsigNs);
			string canonicalMethod = JMa.V(canonicalization, "Algorithm");
			string signatureMethod = JMa.j(signature, "SignatureMethod", XmlDsigNs, "Algorithm");
			string signatureValue = JMa.j(signature, "SignatureValue", XmlDsigNs);
			string prefixes = JMa.j(canonicalization, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
			oJ keyInfo = JMa.S(signature, "KeyInfo", XmlDsigNs);
			// Only a signer certificate found here (through FireSignerInfo, from a
			// BinarySecurityToken) gets the chain check; a certificate set beforehand is used as
			// it is.
			bool autoload = signerCert == null;
			FireSignerInfo(keyInfo);
			// An empty signMethod makes TransformSignedInfo return the canonical SignedInfo text
			// without signing it.
			string signedInfo = TransformSignedInfo(canonicalMethod, prefixes, signaturePath, "", null);
			try {
				await JMa.i(signedInfo, signerCert, signatureMethod, signatureValue);
				if (autoload && signerCert != null) VerifySignerChain();
			} catch (Exception ex) {
				Fail(1227, ex.Message);
			}
			oJ root = Reader().Bt("/Envelope");
			// Each Reference is checked by its URI. "#id" digests that element of soapContent;
			// "cid:id" digests the attachment with that Content-ID, read on demand through gw. Any
			// other form fails with 1228.
			foreach (oJ reference in JMa.V(signature, "Reference", XmlDsigNs)) {
				string uri = JMa.V(reference, "URI");
				LogDebug("Verify ref uri=" + uri);
				string digestMethod = JMa.j(reference, "DigestMethod", XmlDsigNs, "Algorithm");
				string digestValue = JMa.j(reference, "DigestValue", XmlDsigNs);
				string transform = JMa.j(reference, "Transform", XmlDsigNs, "Algorithm");
				string prefixList = JMa.j(reference, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
				JMq part = null;
				string digest = "";
				JoP plainDigest = new JoP();
				if (uri.StartsWith("#", StringComparison.Ordinal)) {
					digest = ComputeReferenceDigest(soapContent, uri.Substring(1), transform, prefixList, digestMethod);
				} else if (uri.StartsWith("cid:", StringComparison.Ordinal)) {
					part = await gw(uri.Substring(4));
					if (part == null) {
						Fail(1225, "Cannot find part with id: " + uri.Substring(4) + " to verify.");
					} else {
						part.L(digestMethod.Substring(digestMethod.IndexOf('#') + 1));
						part.n(transform);
						JoP partDigest = new JoP();
						await part.w(partDigest, false, plainDigest, !attachmentFlag);
						digest = JqY.Uj(JqY.F(partDigest.t()));
					}
				} else {
					Fail(1228, "Unknown reference: " + uri);
				}
				// Line breaks are removed from both values, so a DigestValue wrapped over several
				// lines still matches.
				digestValue = digestValue.Replace("\n", "").Replace("\r", "");
				digest = digest.Replace("\n", "").Replace("\r", "");
				LogDebug("Verify ref DigestValue=" + digestValue);
				LogDebug("Verify ref ActualDigest=" + digest);
				bool matches = digestValue.Equals(digest);
				// Only an attachment can produce a second digest without canonicalization; for "#"
				// references plainDigest stays empty and no second attempt is made.
				if (!matches && plainDigest.L() > 0) {
					LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
					matches = digestValue.Equals(JqY.Uj(JqY.F(plainDigest.t())));
				}
				if (!matches) {
					if (part != null) LogError("Attachment Uri:" + uri);
					Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + digestValue + ", but was: " + digest);
				}
			}
		}

		/// <summary>Checks the signer's certificate against the CA certificates set (VerifySignerChain).</summary>
		private void VerifySignerChain() {
			// No check is made unless verifySignerCertChain is set or CA certificates were given.
			if (!verifySignerCertChain && signerCACerts.Count == 0) return;
			System.Security.Cryptography.X509Certificates.X509Chain chain = new System.Security.Cryptography.X509Certificates.X509Chain();
			chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
			// Revocation is not checked and an unknown root is allowed. The given CA certificates
			// go into ExtraStore so they can appear in the chain.
			chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllowUnknownCertificateAuthority;
			List<byte[]> authorities = new List<byte[]>();
			foreach (object ca in signerCACerts) {
				byte[] encoded = new No(7, ca.ToString(), "", "*").YU();
				authorities.Add(encoded);
				chain.ChainPolicy.ExtraStore.Add(new System.Security.Cryptography.X509Certificates.X509Certificate2(encoded));
			}
			bool trusted = chain.Build(new System.Security.Cryptography.X509Certificates.X509Certificate2(signerCert.YU()));
			// With CA certificates given, a built chain counts only if one of its elements has
			// exactly the raw bytes of one of them. With none given, the result of chain.Build
			// alone decides.
			if (trusted && authorities.Count > 0) {
				trusted = false;
				foreach (System.Security.Cryptography.X509Certificates.X509ChainElement element in chain.ChainElements) {
					foreach (byte[] authority in authorities) {
						if (Convert.ToBase64String(element.Certificate.RawData) == Convert.ToBase64String(authority)) trusted = true;
					}
				}
			}
			if (!trusted) throw new Jqo(1227, "The signature value is ok, but the signer cert chain is not trusted.");
		}

		private string ComputeReferenceDigest(string document, string refId, string transform, string prefixes, string digestMethod) {
			LogDebug("RefDigest, rid=" + refId);
			// The element is looked up by an Id attribute, then by a lower-case id attribute if
			// that gives nothing, and is then transformed with the given canonicalization and
			// prefix list.
			string transformed = JMa.n(document, "@Id=" + refId, transform, prefixes);
			if (JqY.bL(transformed)) transformed = JMa.n(document, "@id=" + refId, transform, prefixes);
			LogDebug("RefDigest, transformedref=" + transformed);
			string digest = null;
			try {
				// The text is encoded with charset and digested with the name after '#' in
				// digestMethod; a CryptographicException becomes Fail 1237.
				digest = JMa.a(Encoding.GetEncoding(charset).GetBytes(transformed), digestMethod.Substring(digestMethod.IndexOf('#') + 1));
			} catch (System.Security.Cryptography.CryptographicException ex) {
				Fail(1237, ex.Message);
			}
			LogDebug("RefDigest, hash=" + digest);
			return digest;
		}

		private string TransformSignedInfo(string transform, string prefixes, string signaturePath, string signMethod, No cert) {
			// Used both to verify and to sign. With signMethod empty it returns the canonical
			// SignedInfo; otherwise it returns the signature value from JMa.P with cert. Signing
			// errors become Fail 1233.
			string transformed = JMa.n(soapContent, signaturePath + "/SignedInfo", transform, prefixes);
			LogDebug("TransformSignature, tranformedSig=" + transformed);
			if (JqY.bL(signMethod)) return transformed;
			try {
				return JMa.P(transformed, cert, signMethod);
			} catch (Exception ex) {
				Fail(1233, ex.Message);
				return "";
			}
		}

		/// <summary>
		/// Decrypts one EncryptedData after finding its key among the EncryptedKey slots. For an
		/// attachment it decrypts the part in place and returns "". Otherwise it returns the text
		/// decrypted from CipherValue, which ReplaceDecrypted puts in place of the element.
		/// </summary>
		private async Task<string> DecryptData(oJ item) {
			string refId = JMa.V(item, "Id");
			string mime = JMa.V(item, "MimeType");
			string type = JMa.V(item, "Type");
			string algorithm = JMa.j(item, "EncryptionMethod", XmlEncNs, "Algorithm");
			string keyId = "";
			oJ keyInfo = JMa.S(item, "KeyInfo", XmlDsigNs);
			if (keyInfo != null) {
				// The key is named by a wsse Reference URI in either WSS namespace and must be a
				// local "#id"; the '#' is dropped before matching EncryptedKey Ids.
				keyId = JMa.j(keyInfo, "Reference", WsseNs, "URI");
				if (JqY.bL(keyId)) keyId = JMa.j(keyInfo, "Reference", Wsse11Ns, "URI");
				if (JqY.bL(keyId)) Fail(1230, "Could not find key id for: " + refId);
				if (!keyId.StartsWith("#", StringComparison.Ordinal)) Fail(1230, "Invalid key reference id: " + keyId);
				keyId = keyId.Substring(1);
			}
			JoJ key = null;
			int found = -1;
			// With a key id, only the slot with that Id is used, and its key is decrypted once and
			// cached. With no KeyInfo the id is "": slots are decrypted in turn until one has an
			// Id equal to "". If none has, the first slot's key is taken below.
			for (int i = 0; i < encryptedKeyIds.Count; i++) {
				if (!JqY.bL(keyId) && encryptedKeyIds[i] != keyId) continue;
				if (encryptedKeyIds[i] == keyId) found = i;
				key = decryptedKeys[i];
				if (key == null) {
					key = DecryptKey(i, keyId, algorithm);
					decryptedKeys[i] = key;
				}
				if (found >= 0) break;
			}
			// No match for a given id, or no decrypted first slot, leads to Fail 1230.
			if (found < 0) {
				if (JqY.bL(keyId) && decryptedKeys.Count > 0 && decryptedKeys[0] != null) key = decryptedKeys[0];
				else Fail(1230, "Cannot find key for id: " + keyId);
			}
			oJ cipherData = JMa.S(item, "CipherData", XmlEncNs);
			oJ cipherReference = JMa.S(cipherData, "CipherReference", XmlEncNs);
			string cipherValue = JMa.j(cipherData, "CipherValue", XmlEncNs);
			if (cipherReference == null && JqY.bL(cipherValue)) Fail(1231, "No CipherReference or CipherValue node found in: " + refId);
			// A CipherReference must be a "cid:" reference to an attachment. The part is decrypted
			// in place, and the element is replaced by "", so it disappears from soapContent.
			if (cipherReference != null) {
				string uri = JMa.V(cipherReference, "URI");
				if (!uri.StartsWith("cid:", StringComparison.Ordinal)) Fail(1232, "Only cid references are supported.");
				string contentId = uri.Substring(4);
				if (JqY.bL(contentId)) Fail(1226, "Bad format, the cid is empty.");
				JMq part = await gw(contentId);
				if (part == null) Fail(1225, "Cannot find part with id: " + contentId);
				try {
					part.Et(true);
					part.EW(type);
					await part.V(key, algorithm, boundary);
				} catch (Exception ex) {
					Fail(1236, ex.Message);
				}
				// When the MimeType attribute is present, it is passed to the decrypted part
				// through part.H.
				if (!JqY.bL(mime)) part.H(mime);
				return "";
			}
			// Inline CipherValue: the decrypted bytes are read as text in charset.
			return Encoding.GetEncoding(charset).GetString(JMa.a(cipherValue, algorithm, key));
		}

		/// <summary>Decrypts the key of the EncryptedKey at index with the own certificate (or a debug key).</summary>
		private JoJ DecryptKey(int index, string keyId, string algorithm) {
			LogDebug("Decrypting Key: " + keyId);
			oJ keyNode = Reader().Bt(encryptedKeyPaths[index]);
			FireRecipientInfo(index, algorithm);
			JoJ key = new JoJ();
			// Debug keys are tried only with no certificate and logLevel 2 or more. A single debug
			// key is used for any id; otherwise the one whose id matches by JqY.KQ. If none
			// matches, the certificate path below is taken and fails with 1238.
			if (certificate == null && logLevel >= 2 && debugKeys.Count > 0) {
				for (int i = 0; i < debugKeys.Count && key.F() == 0; i++) {
					if (debugKeys.Count == 1 || JqY.KQ(debugKeyIds[i], keyId)) key.M(JqY.j(debugKeys[i]));
				}
				if (key.F() > 0) return key;
			}
			if (certificate == null) Fail(1238, "Cannot decrypt key. No certificate is specified.");
			oJ method = JMa.S(keyNode, "EncryptionMethod", XmlEncNs);
			string keyAlgorithm = JMa.V(method, "Algorithm");
			// Indexes 3 to 5 of KeyEncryptionAlgorithms are the kw-aes algorithms, which are
			// rejected here; an algorithm not in the list gives -1 and goes on.
			if (Array.IndexOf(KeyEncryptionAlgorithms, keyAlgorithm) >= 3) Fail(1248, "Not supported for KeyAgreementMethod: " + keyAlgorithm);
			string oaep = JMa.j(method, "OAEPparams", XmlEncNs);
			string mgf = JMa.j(method, "MGF", XmlEnc11Ns, "Algorithm");
			// With no MGF element, mgf1sha1 is assumed when JLB.D holds for the key algorithm.
			if (JqY.bL(mgf) && JLB.D(keyAlgorithm)) mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
			string keyDigest = JMa.j(method, "DigestMethod", XmlDsigNs, "Algorithm");
			string cipherValue = JMa.j(JMa.S(keyNode, "CipherData", XmlEncNs), "CipherValue", XmlEncNs);
			try {
				JMa.G(cipherValue, keyDigest, certificate, mgf, oaep, key);
			} catch (Exception ex) {
				// On failure, the message compares the issuer and serial number named in the
				// EncryptedKey with those of the certificate set, to show any mismatch.
				string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
				string issuer = JMa.j(keyNode, "X509IssuerName", XmlDsigNs);
				string serial = JMa.j(keyNode, "X509SerialNumber", XmlDsigNs);
				if (!JqY.bL(issuer) && issuer != certificate.YQ()) {
					message += " The required certificate's issuer is: '" + issuer + "' but the specified certificate's issuer is '" + certificate.YQ() + "'.";
				}
				if (!JqY.bL(serial) && serial != JJa.gn(certificate.oc())) {
					message += " The required certificate's serial number is: '" + serial + "' but the specified certificate's serial number is '" + JJa.gn(certificate.oc()) + "' (Hex:'" + certificate.oc() + "').";
				}
				Fail(1238, message + " Inner Exception: " + ex.Message);
			}
			if (logLevel >= 2) LogDebug("DebugSymmetricKey=" + keyId + "|" + JqY.UI(key.i()));
			return key;
		}

		/// <summary>
		/// Checks the UsernameToken at usernameTokenPath, trying the 1.0 WSS namespace and then
		/// 1.1. A missing token or Password leads to Fail 1201.
		/// </summary>
		private void VerifyUsernameToken() {
			string ns = WsseNs;
			oJ token = JMa.S(Reader().Bt(usernameTokenPath), "UsernameToken", ns);
			if (token == null) {
				ns = Wsse11Ns;
				token = JMa.S(Reader().Bt(usernameTokenPath), "UsernameToken", ns);
			}
			if (token == null) Fail(1201, "UsernameToken not found.");
			string user = JMa.j(token, "Username", ns);
			oJ passwordNode = JMa.S(token, "Password", ns);
			if (passwordNode == null) Fail(1201, "Password node not found.");
			byte[] nonce = Jqf.k;
			oJ nonceNode = JMa.S(token, "Nonce", ns);
			// A non-empty Nonce must use Base64BinaryEncoding exactly; an empty or absent Nonce
			// leaves nonce empty for the digest.
			if (nonceNode != null && !JqY.bL(nonceNode.fT())) {
				string encodingType = JMa.V(nonceNode, "EncodingType");
				if (encodingType != Base64BinaryEncoding) Fail(1201, "Not supported nonce encoding type:" + encodingType);
				nonce = JqY.j(nonceNode.fT());
			}
			string type = JMa.V(passwordNode, "Type");
			string[] passwords = { passwordNode.fT() };
			bool[] accepted = new bool[1];
			// The events handler gets the user name, a one-element password array it may change,
			// and the accept flag. With no handler the flag stays false.
			if (events != null) events.cI(user, passwords, type, accepted);
			string reason = "UsernameToken not accepted.";
			// For a password digest, the handler's flag is overridden: the digest of nonce,
			// Created and passwords[0] (as the handler left it) must equal the Password text. For
			// any other password type, only the handler's flag counts.
			if (type == PasswordDigestType) {
				string created = JMa.j(token, "Created", WsuNs);
				accepted[0] = PasswordDigest(nonce, created, passwords[0]) == passwordNode.fT();
				reason = "Password digest does not match, probably the password is incorrect.";
			}
			if (!accepted[0]) Fail(1242, reason);
		}

		/// <summary>
		/// Decrypts every EncryptedData below path, depth first. Returns the element's text when
		/// anything was decrypted, otherwise "".
		/// </summary>
		private async Task<string> DecryptElementTree(string path) {
			if (!Reader().iz(path)) return "";
			bool decrypted = false;
			bool again;
			do {
				again = false;
				// Each decryption reloads the envelope, so the children of path are looked up
				// again from scratch after every change, until a full pass decrypts nothing.
				foreach (oJ element in new List<object>(Reader().Bt(path).fO().ToArray())) {
					if (element.F("EncryptedData")) {
						await ReplaceDecrypted(element);
						again = decrypted = true;
						break;
					}
					if (!JqY.bL(await DecryptElementTree(element.i()))) {
						again = decrypted = true;
						break;
					}
				}
			} while (again);
			if (!decrypted) return "";
			oJ result = Reader().Bt(path);
			return Reader().D(result.k(), result.P());
		}

		private async Task DecryptElements(string path) {
			// Repeats while the path still matches; each round decrypts the first match and
			// reloads, so several EncryptedData siblings are all handled.
			while (Reader().iz(path)) {
				oJ element = Reader().Bt(path);
				LogDebug("Decrypt " + element.i());
				await ReplaceDecrypted(element);
			}
		}

		private async Task ReplaceDecrypted(oJ element) {
			string plain = await DecryptData(element);
			// Every occurrence of the element's exact text in soapContent is replaced with the
			// plain text, then the envelope is reloaded so the next lookup sees the change.
			soapContent = soapContent.Replace(Reader().D(element.k(), element.P()), plain);
			messageDecrypted = true;
			await LoadSoapContent();
		}

		// ---- building ----

		/// <summary>Builds, signs and encrypts the message and writes it to the output stream (ou).</summary>
		public async Task Oy() {
			// PrepareRoot builds the envelope and the root part. For a multipart message po should
			// have run first, since it sets the startId and boundary used here.
			await PrepareRoot();
			string delimiter = "--" + boundary.F();
			JaJ output = outputStream;
			if (pv("Outgoing")) output = new JaJ(new Jwe(output, logFile, ".out", httpHeaders));
			// A message that is not multipart consists of the envelope bytes alone.
			if (!IsMultipart()) {
				output.Wr(Encoding.GetEncoding(charset).GetBytes(soapContent));
				return;
			}
			// Multipart layout: a delimiter line, the root part and JY.bin, then the same for each
			// attachment, and finally a closing delimiter ending in "--".
			output.Wr(JqY.Ux(delimiter + "\r\n"));
			await rootPart.ED(output);
			output.Wr(JY.bin);
			foreach (JMq part in parts) {
				output.Wr(JqY.Ux(delimiter + "\r\n"));
				part.E(workDirectory.F());
				await part.ED(output);
				output.Wr(JY.bin);
			}
			output.Wr(JqY.Ux(delimiter + "--\r\n"));
		}

		/// <summary>Builds, signs and encrypts the message and hands it out as a stream (of).</summary>
		public async Task<JaJ> OP() {
			// Builds the same way as Oy, but returns a stream over a JwJ made with this object
			// instead of writing; both branches return the same stream.
			await PrepareRoot();
			JaJ stream = new JaJ(new JwJ(this));
			if (pv("Outgoing")) return stream;
			return stream;
		}

		private async Task PrepareRoot() {
			// Creates a new root part each time, with Content-ID "<startId>", a SOAP 1.2 content
			// type and rootPartEncoding. Its content is the envelope BuildMessage leaves in
			// soapContent.
			rootPart = new JMq();
			rootPart.E(workDirectory.F());
			rootPart.M("<" + startId + ">");
			rootPart.H("application/soap+xml; charset=UTF-8");
			rootPart.Ey(rootPartEncoding);
			await BuildMessage(null, null, null, null, null);
			await rootPart.EV(Encoding.GetEncoding(charset).GetBytes(soapContent));
		}

		/// <summary>
		/// Runs in two passes. Called with all arguments null, bodyId is empty, so this is pass
		/// one. It writes an unsigned envelope with new header and body ids, derives the timestamp,
		/// signature and encryption from it, and calls itself with those and the same two ids. Pass
		/// two writes the final envelope and SignEnvelope signs it, so pass one's digests match
		/// pass two's ids and content.
		/// </summary>
		private async Task BuildMessage(string securityHeader, string encryptedHeader, string encryptedBody, string headerId, string bodyId) {
			og writer = new og(events, biz);
			if (JqY.bL(soapPrefix)) soapPrefix = "soapenv";
			// mustUnderstand is "1" for SOAP 1.1 and "true" otherwise.
			string mustUnderstand = soapVersion == 1 ? "1" : "true";
			string securityBegin = JMa.f("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\">",
				WsseNs, WsuNs, soapPrefix, "wsse", "wsu", mustUnderstand);
			// securityBegin carries the actor or role attribute and is used only for the
			// UsernameToken's Security; securityBeginPlain opens the main Security header.
			if (!JqY.bL(actor)) {
				securityBegin = JMa.f("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\" {2}:" + (soapVersion == 1 ? "actor" : "role") + "=\"" + actor + "\">",
					WsseNs, WsuNs, soapPrefix, "wsse", "wsu", mustUnderstand);
			}
			string securityBeginPlain = JMa.f("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\">",
				WsseNs, WsuNs, soapPrefix, "wsse", "wsu", mustUnderstand);
			string securityEnd = "</wsse:Security>";
			string envelopeNs = soapVersion == 2 ? Soap12Ns : Soap11Ns;

			await writer.a("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			await writer.Y(soapPrefix + ":Envelope", envelopeNs);
			await writer.a("xmlns:xsd", "", "http://www.w3.org/1999/XMLSchema");
			await writer.a("xmlns:xsi", "", "http://www.w3.org/1999/XMLSchema-instance");
			await writer.a("xmlns:ds", "", XmlDsigNs);
			await writer.a("xmlns:xenc", "", XmlEncNs);
			await writer.Y(soapPrefix + ":Header", envelopeNs);
			// The header id is new in pass one and is passed on, so pass two writes the same id.
			if (JqY.bL(headerId)) headerId = JMa.n();
			await writer.a("wsu:Id", WsuNs, headerId);
			if (!JqY.bL(securityHeader)) await writer.a(securityHeader);
			if (!JqY.bL(encryptedHeader)) await writer.a(encryptedHeader);
			else if (soapHeaderContent.Length > 0) await writer.a(soapHeaderContent);
			await writer.cn();
			await writer.Y(soapPrefix + ":Body", envelopeNs);
			bool firstPass = false;
			if (JqY.bL(bodyId)) {
				bodyId = JMa.n();
				firstPass = true;
			}
			// Without signingCert, the encryption certificate signs as well, unless
			// requireSigningCert is set; a null result means no signature is made.
			No signingCertificate = signingCert;
			if (signingCertificate == null && !requireSigningCert) signingCertificate = certificate;
			bool hasBodyChildId = !JqY.bL(signingBodyChildId);
			// The body gets its wsu:Id unless excludeBodyIdForUnsignedMsg is set. Even then the Id
			// is kept when the body itself is signed, that is, with a signing certificate and no
			// signingBodyChildId.
			if (!excludeBodyIdForUnsignedMsg || (!hasBodyChildId && signingCertificate != null)) {
				await writer.a("wsu:Id", WsuNs, bodyId);
			}
			if (!JqY.bL(encryptedBody)) await writer.a(encryptedBody);
			else if (soapBodyContent.Length > 0) await writer.a(soapBodyContent);
			await writer.F();
			// The writer's bytes are read as UTF-8 whatever charset holds, matching the encoding
			// named in the XML declaration.
			soapContent = Encoding.UTF8.GetString(writer.j());

			// Pass two: the envelope is complete apart from the signature value.
			if (!firstPass) {
				await SignEnvelope(signingCertificate);
				LogInfo("Root Soap:");
				LogInfo(soapContent);
				if (pv("OutgoingMessage")) logFile.w(".oeb", Encoding.GetEncoding(charset).GetBytes(soapContent));
				return;
			}
			LogDebug("Raw soap content:");
			LogDebug(soapContent);
			tokenIds.Clear();
			tokenValueTypes.Clear();
			tokenValues.Clear();

			string timestamp = "", timestampId = "";
			if (timestampTtl > 0) {
				timestampId = JMa.n();
				timestamp = JMa.M(timestampTtl, "wsu", timestampId);
			}
			string signature = null;
			int signingTokenIndex = -1;
			if (signingCertificate != null) {
				Joi references = new Joi();
				string xsdXsi = buildInclusiveNamespaces ? "xsd xsi" : "";
				// The timestamp is signed only with signTimestamp. Its digest is taken over a copy
				// made by JMa.k, with a Security holding only the timestamp at /Envelope/Header,
				// because pass one has no Security yet.
				if (!JqY.bL(timestamp) && signTimestamp) {
					string document = JMa.k(soapContent, "/Envelope/Header", securityBeginPlain + timestamp + securityEnd);
					references.Add(JMa.n("#" + timestampId, ExcC14nNs, xsdXsi, digestAlgorithm,
						ComputeReferenceDigest(document, timestampId, ExcC14nNs, xsdXsi, digestAlgorithm)));
				}
				// The header content is referenced by soapHeaderId, the id gL or LoadSoapContent
				// took from it.
				if (signSoapHeaderPayload && soapHeaderContent.Length > 0) {
					string headerRefId = soapHeaderId.F();
					references.Add(JMa.n("#" + headerRefId, ExcC14nNs, xsdXsi, digestAlgorithm,
						ComputeReferenceDigest(soapContent, headerRefId, ExcC14nNs, xsdXsi, digestAlgorithm)));
				}
				// With inclusiveNamespaces "eb", the body prefix list is "eb xsd xsi", and the
				// SignedInfo list below is "eb soapenv xsd xsi" with the default prefix. With
				// buildInclusiveNamespaces off, both lists are "".
				string bodyPrefixes = buildInclusiveNamespaces ? (JqY.bL(inclusiveNamespaces) ? "" : inclusiveNamespaces + " ") + "xsd xsi" : "";
				string bodyRefId = hasBodyChildId ? signingBodyChildId : bodyId;
				references.Add(JMa.n("#" + bodyRefId, ExcC14nNs, bodyPrefixes, digestAlgorithm,
					ComputeReferenceDigest(soapContent, bodyRefId, ExcC14nNs, bodyPrefixes, digestAlgorithm)));
				// Each attachment with part.eG() set is digested and referenced as "cid:" plus its
				// Content-ID, using its own transform from part.eQ(); part.ES(true) is then called
				// on it.
				foreach (JMq part in parts) {
					if (!part.eG()) continue;
					JoP contentId = new JoP();
					part.S(contentId);
					part.L(digestAlgorithm.Substring(digestAlgorithm.IndexOf('#') + 1));
					JoP digest = new JoP();
					part.E(workDirectory.F());
					await part.w(digest, true, null, !attachmentFlag);
					references.Add(JMa.n("cid:" + contentId.F(), part.eQ(), "", digestAlgorithm, JqY.Uj(JqY.F(digest.t()))));
					part.ES(true);
				}
				// Elements kept from a read message are signed too. One without an Id gets a
				// wsu:Id added, and the changed text is stored back so pass two writes the element
				// with that Id.
				for (int index = 0; index < securityElements.Count; index++) {
					string element = (string)securityElements[index];
					if (JqY.bL(element)) continue;
					oB elementReader = new oB(null, biz);
					elementReader.ik(true);
					elementReader.iQ(element);
					string elementId = JMa.V(elementReader.gjp, "Id");
					if (JqY.bL(elementId)) {
						elementId = JMa.n();
						element = JMa.B(element, "/", "Id", WsuNs, "wsu", elementId);
						securityElements[index] = element;
					}
					references.Add(JMa.n("#" + elementId, ExcC14nNs, xsdXsi, digestAlgorithm,
						ComputeReferenceDigest(element, elementId, ExcC14nNs, xsdXsi, digestAlgorithm)));
				}
				string tokenId = "";
				// Token formats 1 and 3 add a BinarySecurityToken (X509v3 or PKIPath) that the
				// KeyInfo points to. Other formats add none and pass "#" as the reference.
				if (signingTokenFormat == 1 || signingTokenFormat == 3) {
					tokenId = JMa.n();
					AddSecurityToken(tokenId, signingTokenFormat == 1 ? X509v3Type : X509PkiPathType, signingCertificate);
					signingTokenIndex = tokenIds.Count - 1;
				}
				string keyInfo = JMa.d(signingTokenFormat, JMa.n(), "STR-" + JMa.n(), "wsse", "wsu", signingCertificate, "#" + tokenId,
					normalizeIssuerSubject, tokenReferenceFlag);
				string signedInfoPrefixes = buildInclusiveNamespaces ? (JqY.bL(inclusiveNamespaces) ? "" : inclusiveNamespaces + " ") + soapPrefix + " xsd xsi" : "";
				// SignEnvelope later writes the SignatureValue, computed over the SignedInfo as it
				// appears in pass two.
				signature = JMa.O(JMa.n(), ExcC14nNs, signedInfoPrefixes, signatureAlgorithm, references, "", keyInfo);
			} else {
				// Without a signing certificate, ES(false) is called on every part.
				foreach (JMq part in parts) part.ES(false);
			}

			List<string> encryptedAttachments = new List<string>();
			List<string> encryptedKeys = new List<string>();
			List<int> encryptedKeyTokens = new List<int>();
			string encryptedHeaderData = null, encryptedBodyData = null;
			// Encryption uses only the first recipient certificate. One new content key encrypts
			// the body and every attachment with part.ed() set.
			if (recipientCerts != null && recipientCerts.Count > 0) {
				No recipient = (No)recipientCerts[0];
				JoJ contentKey = new JoJ();
				try {
					// Any key agreement method for which JqY.bL does not hold stops encryption
					// with Fail; key generation errors become Fail 1235.
					if (!JqY.bL(keyAgreementMethod)) Fail(1248, "Not supported keyAgreementMethod: " + keyAgreementMethod);
					JMa.D(encryptionAlgorithm, contentKey);
					if (logLevel >= 2) LogDebug("Generated symmetric key:" + JqY.UI(contentKey.i()));
				} catch (Exception ex) {
					Fail(1235, ex.Message);
				}
				bool encryptedAny = false;
				// The body is encrypted only when encryptSoapBodyPayload is set and the body is
				// non-empty. The SOAP header is not encrypted here, as encryptedHeaderData stays
				// null.
				if (encryptSoapBodyPayload && soapBodyContent.Length > 0) {
					encryptedBodyData = JMa.D(Encoding.GetEncoding(charset).GetBytes(soapBodyContent), encryptionAlgorithm, contentKey);
					encryptedAny = true;
				}
				foreach (JMq part in parts) {
					if (!part.ed()) continue;
					await part.g(contentKey, encryptionAlgorithm);
					encryptedAny = true;
				}
				// One EncryptedKey holds the content key encrypted for the recipient. It lists a
				// DataReference for each EncryptedData made: the body's, plus one per encrypted
				// attachment.
				if (encryptedAny) {
					string encryptedKeyId = JMa.n();
					List<string> dataReferences = new List<string>();
					if (!JqY.bL(encryptedBodyData)) {
						string dataId = JMa.n();
						encryptedBodyData = JMa.i(dataId, encryptionAlgorithm, "#" + encryptedKeyId, encryptedBodyData, "wsse");
						dataReferences.Add("#" + dataId);
					}
					foreach (JMq part in parts) {
						if (!part.ed()) continue;
						JoP contentId = new JoP();
						part.S(contentId);
						JoP contentType = new JoP();
						part.V(contentType);
						string dataId = JMa.n();
						// An attachment's EncryptedData keeps the original content type and points
						// to the part by cid with the SwA ciphertext transform, while the part
						// itself is relabelled application/octet-stream.
						encryptedAttachments.Add(JMa.R(dataId, encryptionAlgorithm, "#" + encryptedKeyId, contentType.F(), "cid:" + contentId.F(),
							"http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Ciphertext-Transform", "wsse"));
						part.H("application/octet-stream");
						dataReferences.Add("#" + dataId);
					}
					// keyEncryptionDigestMethod is mapped to a URI by JLB.j, as pJ does for the
					// digest algorithm.
					JoP keyDigestMethod = new JoP();
					new JLB(null, new object()).j(keyEncryptionDigestMethod, keyDigestMethod);
					string cipherKey = JMa.w(contentKey, keyEncryptionAlgorithm, keyDigestMethod.F(), keyEncryptionMgfMethod, recipient, keyEncryptionOaepParams);
					string tokenId = "";
					// Formats 1 and 3 add a token for the recipient certificate; its index is kept
					// so the token is written just before its EncryptedKey.
					if (encryptionTokenFormat == 1 || encryptionTokenFormat == 3) {
						tokenId = JMa.n();
						AddSecurityToken(tokenId, encryptionTokenFormat == 1 ? X509v3Type : X509PkiPathType, recipient);
						encryptedKeyTokens.Add(tokenIds.Count - 1);
					}
					string keyInfo = JMa.d(encryptionTokenFormat, JMa.n(), "STR-" + JMa.n(), "wsse", "wsu", recipient, "#" + tokenId,
						normalizeIssuerSubject, tokenReferenceFlag);
					encryptedKeys.Add(JMa.Y(encryptedKeyId, keyEncryptionAlgorithm, keyDigestMethod.F(), keyEncryptionMgfMethod, cipherKey,
						dataReferences, keyEncryptionOaepParams, keyInfo));
				}
			}

			// A UsernameToken goes in its own Security element, opened with securityBegin (actor
			// or role) and appended after the main one; an empty password stops with Fail 1241.
			StringBuilder usernameSection = new StringBuilder();
			if (useUsernameToken || !JqY.bL(userName)) {
				if (JqY.bL(password)) Fail(1241, "Password is empty.");
				usernameSection.Append(securityBegin).Append(UsernameToken()).Append(securityEnd);
			}
			// Order inside the main Security: timestamp, kept elements, each EncryptedKey after
			// its token, attachment EncryptedData, then the signing token and the Signature.
			StringBuilder security = new StringBuilder(securityBeginPlain);
			bool hasSecurityContent = timestamp.Length > 0;
			security.Append(timestamp);
			foreach (object element in securityElements) {
				security.Append(element);
				hasSecurityContent |= !JqY.bL((string)element);
			}
			for (int index = 0; index < encryptedKeys.Count; index++) {
				if (index < encryptedKeyTokens.Count) security.Append(Token(encryptedKeyTokens[index]));
				security.Append(encryptedKeys[index]);
				hasSecurityContent = true;
			}
			foreach (string attachment in encryptedAttachments) {
				security.Append(attachment);
				hasSecurityContent = true;
			}
			if (!JqY.bL(signature)) {
				if (signingTokenIndex >= 0) security.Append(Token(signingTokenIndex));
				security.Append(signature);
				hasSecurityContent = true;
			}
			security.Append(securityEnd);
			// A Security with nothing in it is dropped, leaving only the username section, if
			// there is one.
			if (!hasSecurityContent) security.Length = 0;
			security.Append(usernameSection);
			await BuildMessage(security.ToString(), encryptedHeaderData, encryptedBodyData, headerId, bodyId);
		}

		/// <summary>Puts the SignatureValue of the Signature the second pass wrote (the SignedInfo signed).</summary>
		private async Task SignEnvelope(No signingCertificate) {
			oB reader = new oB(events, biz);
			reader.ik(true);
			await reader.ij(soapContent);
			string signaturePath = "/Envelope/Header/Security/Signature";
			oJ signatureValue = reader.Bt(signaturePath + "/SignatureValue");
			if (signatureValue == null) return;
			// Must give the same prefix list as the SignedInfo built in pass one, or the signed
			// canonical text would differ from what a verifier computes.
			string prefixes = buildInclusiveNamespaces ? (JqY.bL(inclusiveNamespaces) ? "" : inclusiveNamespaces + " ") + soapPrefix + " xsd xsi" : "";
			string value = TransformSignedInfo(ExcC14nNs, prefixes, signaturePath, signatureAlgorithm, signingCertificate);
			// The SignatureValue content, between the node's two offsets, is replaced with the
			// computed value; the rest of soapContent stays as written.
			soapContent = reader.D(0, signatureValue.u()) + value + reader.D(signatureValue.H(), soapContent.Length);
		}

		/// <summary>
		/// Writes the BinarySecurityToken at index from the three parallel token lists.
		/// </summary>
		private string Token(int index) {
			return JMa.y(tokenIds[index], "wsse", "wsu", Base64BinaryEncoding, tokenValueTypes[index], tokenValues[index]);
		}

		/// <summary>
		/// Records a token for cert. An X509v3 value is the certificate's encoding; a PKIPath value
		/// is a PKCS#7 export of a collection holding only that certificate. Both are stored as
		/// text through JqY.UI.
		/// </summary>
		private void AddSecurityToken(string tokenId, string valueType, No cert) {
			tokenIds.Add(tokenId);
			tokenValueTypes.Add(valueType);
			byte[] encoded = cert.YU();
			if (valueType == X509PkiPathType) {
				System.Security.Cryptography.X509Certificates.X509Certificate2Collection path = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
				path.Add(new System.Security.Cryptography.X509Certificates.X509Certificate2(encoded));
				encoded = path.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs7);
			}
			tokenValues.Add(JqY.UI(encoded));
		}

		/// <summary>
		/// Builds the UsernameToken element. passwordType 0 sends a digest with a Created time and,
		/// with usePasswordNonce, a 16-byte nonce from dL.rx. Any other type sends the password as
		/// PasswordText.
		/// </summary>
		private string UsernameToken() {
			StringBuilder token = new StringBuilder(JMa.a("<{0}:UsernameToken {1}:Id=\"{2}\">", "wsse", "wsu", JMa.n()));
			if (!JqY.bL(userName)) token.Append(JMa.L("<{0}:Username>{1}</{0}:Username>", "wsse", userName));
			string value = password;
			string type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";
			if (passwordType == 0) {
				type = PasswordDigestType;
				byte[] nonce = Jqf.k;
				// With usePasswordNonce off, no Nonce is written and the digest covers only
				// Created and the password; this is also what VerifyUsernameToken computes for a
				// token without a Nonce.
				if (usePasswordNonce) {
					nonce = dL.rx(16);
					token.Append(JMa.a("<{0}:Nonce EncodingType=\"{1}\">{2}</{0}:Nonce>", "wsse", Base64BinaryEncoding, JqY.UI(nonce)));
				}
				string created = JMa.i();
				token.Append(JMa.L("<{0}:Created>{1}</{0}:Created>", "wsu", created));
				value = PasswordDigest(nonce, created, value);
			}
			token.Append(JMa.a("<{0}:Password Type=\"{1}\">{2}</{0}:Password>", "wsse", type, value));
			token.Append(JMa.S("</{0}:UsernameToken>", "wsse"));
			return token.ToString();
		}

		/// <summary>
		/// SHA1 through JMa.a over the nonce, then the Created text, then the secret, in that
		/// order. Building and checking both use this method, so both sides agree.
		/// </summary>
		private static string PasswordDigest(byte[] nonce, string created, string secret) {
			Jqz input = new Jqz();
			input.R(nonce);
			input.R(JqY.Ux(created));
			input.R(JqY.Ux(secret));
			return JMa.a(input.H(), "SHA1");
		}

		/// <summary>The input read through while what is read is logged (".in"), after the headers (the reading twin of Jwe, as eov is of Bxd).</summary>
		private sealed class Incoming : System.IO.Stream {
			private readonly System.IO.Stream inner;
			private readonly JSC log;

			public Incoming(JaJ inner, JSC log, string headers) {
				this.inner = inner;
				this.log = log;
				if (string.IsNullOrEmpty(headers)) return;
				// The headers are logged ending in one blank line: "A: b\r\n" becomes "A:
				// b\r\n\r\n". Empty headers are not logged.
				byte[] text = JqY.Ux(headers.EndsWith("\r\n\r\n", StringComparison.Ordinal) ? headers : headers.TrimEnd('\r', '\n') + "\r\n\r\n");
				log.cy(".in", text, 0, text.Length);
			}

			/// <summary>
			/// Only bytes actually read are logged, so reaching the end of the input logs nothing.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count) {
				int read = inner.Read(buffer, offset, count);
				if (read > 0) log.cy(".in", buffer, offset, read);
				return read;
			}

			public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken token) {
				int read = await inner.ReadAsync(buffer, offset, count, token);
				if (read > 0) log.cy(".in", buffer, offset, read);
				return read;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override void Flush() { }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, System.IO.SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}

		// ---- events and the log ----

		private void FireRecipientInfo(int keyIndex, string algorithm) {
			oJ keyInfo = JMa.S(Reader().Bt(encryptedKeyPaths[keyIndex]), "KeyInfo", XmlDsigNs);
			if (keyInfo == null) return;
			No cert = FindReferencedCertificate(keyInfo);
			if (events == null) return;
			string issuer = cert != null ? cert.YQ() : JMa.j(keyInfo, "X509IssuerName", XmlDsigNs);
			string serial = cert != null ? cert.oc() : JMa.j(keyInfo, "X509SerialNumber", XmlDsigNs);
			events.cQ(issuer, serial, KeyIdentifier(keyInfo), algorithm);
		}

		/// <summary>
		/// Raises signer info and, when no signer certificate is set, takes the certificate the
		/// KeyInfo references; this is how VerifySignature gets a certificate from the message.
		/// </summary>
		private void FireSignerInfo(oJ keyInfo) {
			if (keyInfo == null) return;
			No cert = FindReferencedCertificate(keyInfo);
			string issuer = cert != null ? cert.YQ() : JMa.j(keyInfo, "X509IssuerName", XmlDsigNs);
			string serial = cert != null ? cert.oc() : JMa.j(keyInfo, "X509SerialNumber", XmlDsigNs);
			if (events != null) events.cK(issuer, serial, KeyIdentifier(keyInfo), cert != null ? cert.YU() : Jqf.k);
			if (signerCert == null) signerCert = cert;
		}

		/// <summary>
		/// Reads a KeyIdentifier, trying the WSS 1.1 namespace first. Its EncodingType must be
		/// Base64Binary, and the bytes JqY.j gives are returned as hex with no separators; for
		/// example, bytes 0A FF give "0AFF".
		/// </summary>
		private string KeyIdentifier(oJ tokenReference) {
			oJ identifier = JMa.S(tokenReference, "KeyIdentifier", Wsse11Ns) ?? JMa.S(tokenReference, "KeyIdentifier", WsseNs);
			if (identifier == null) return "";
			string encodingType = JMa.V(identifier, "EncodingType");
			if (encodingType != Base64BinaryEncoding) Fail(1244, "KeyIdentifier encoding type not supported:" + encodingType);
			return BitConverter.ToString(JqY.j(identifier.fT())).Replace("-", "");
		}

		/// <summary>
		/// Resolves a wsse Reference to a BinarySecurityToken read in EX. The URI must be "#id"
		/// naming a collected token, and the Reference and token value types must agree and be
		/// X509v3 or PKIPath. A missing Reference gives null.
		/// </summary>
		private No FindReferencedCertificate(oJ keyInfo) {
			oJ reference = JMa.S(keyInfo, "Reference", WsseNs);
			if (reference == null) return null;
			string uri = JMa.V(reference, "URI");
			string valueType = JMa.V(reference, "ValueType");
			if (!uri.StartsWith("#", StringComparison.Ordinal)) Fail(1238, "The key reference URI is not supported: " + uri);
			if (!JqY.bL(valueType) && valueType != X509v3Type && valueType != X509PkiPathType) Fail(1238, "The key reference type is not supported: " + valueType);
			int index = tokenIds.IndexOf(uri.Substring(1));
			if (index < 0) Fail(1238, "Cannot find the binary token for id: " + uri.Substring(1));
			string tokenType = tokenValueTypes[index];
			if (!JqY.bL(tokenType) && tokenType != X509v3Type && tokenType != X509PkiPathType) Fail(1238, "The key reference type is not supported: " + tokenType);
			if (!JqY.bL(valueType) && valueType != tokenType) Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
			// At least one of the two types must be given. An empty Reference type with an X509v3
			// token is accepted; both empty fails.
			if (JqY.bL(valueType) && JqY.bL(tokenType)) Fail(1238, "The key reference type is not specified.");
			byte[] encoded = JqY.j(tokenValues[index]);
			// When the Reference names PKIPath, the value is imported as a collection and its last
			// certificate is used.
			if (X509PkiPathType == valueType) {
				System.Security.Cryptography.X509Certificates.X509Certificate2Collection path = new System.Security.Cryptography.X509Certificates.X509Certificate2Collection();
				path.Import(encoded);
				encoded = path[path.Count - 1].RawData;
			}
			return new No(encoded);
		}

		/// <summary>
		/// Writes to the ".log" file when pv("log") holds, and to the events handler. Levels are 0
		/// error, 1 info and 2 debug; anything above logLevel is dropped.
		/// </summary>
		private void Log(int level, string name, string message) {
			if (logLevel < level) return;
			if (pv("log")) logFile.M(".log", "[" + name + "]" + message + "\r\n");
			if (events != null) events.bc(name, message);
		}

		private void LogDebug(string message) { Log(2, "DEBUG", message); }
		private void LogInfo(string message) { Log(1, "INFO", message); }
		private void LogError(string message) { Log(0, "ERROR", message); }

		/// <summary>
		/// Always throws after logging, so code after a Fail call runs only when the condition that
		/// guards it was false.
		/// </summary>
		private void Fail(int code, string message) {
			LogError(message);
			throw new Jqo(code, message);
		}
	}
}
