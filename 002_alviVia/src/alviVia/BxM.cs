/*
 * Reads and writes WS-Security SOAP messages, either as a bare envelope or as the root part of a
 * multipart/related MIME stream with attachment parts. Inbound, fu takes the HTTP headers (start
 * id and boundary), D reads the root part, and LoadSoapContent parses it into soapReader, locating
 * the header payload, the body, the Security element and the UsernameToken. ox then checks the
 * UsernameToken, decrypts EncryptedData with the EncryptedKeys listed in the Security element, and
 * verifies each Signature. Outbound, the caller sets content, certificates and options, vC
 * produces the Content-Type, and ou or of calls BuildMessage, which builds the envelope, computes
 * digests, signs and encrypts, then calls itself to write the final envelope. All of these steps
 * share soapContent, the parallel token and key lists and the parts list; L resets most of that
 * state between messages, and errors are logged and thrown as ewr through Fail.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BBY = alviVia.XmlHelperBase;
namespace alviVia {
	/// <summary>
	/// One instance holds the state of one message at a time: the parsed envelope, the MIME parts
	/// and the lists gathered while verifying or building. Call L before reusing it for the next
	/// message.
	/// </summary>
	internal sealed class BxM : ewY {

		/// <summary>
		/// These URIs are compared exactly with namespaces and attribute values read from incoming
		/// messages, and the same values are written into outgoing ones, so changing any of them
		/// changes both parsing and output.
		/// </summary>
		private const string XmlDsigNs = "http://www.w3.org/2000/09/xmldsig#";
		private const string XmlDsig11Ns = "http://www.w3.org/2009/xmldsig11#";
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

		/// <summary>
		/// The certificate used to verify the incoming signature.
		/// </summary>
		private etP signerCert;
		/// <summary>
		/// The own certificate, used to decrypt the incoming keys.
		/// </summary>
		private etP certificate;
		/// <summary>
		/// The certificate used to sign the outgoing message.
		/// </summary>
		private etP signingCert;
		private int messageState;
		/// <summary>
		/// Thresholds used by the Log methods: debug output needs 2 or more, info needs 1 or more
		/// and errors need 0 or more, so the default of 1 logs info and errors only. Several blocks
		/// also test logLevel directly before building costly debug strings.
		/// </summary>
		private int logLevel = 1;
		/// <summary>
		/// Raw header block of the part about to be read. It starts as the empty ewY.h; fu fills it
		/// from the HTTP headers, and D reads it from the stream when it is still empty.
		/// ReadNextPartHeaders overwrites it for each later part.
		/// </summary>
		private byte[] partHeaders = ewY.h;
		private edB soapContent = new edB();
		private string charset = "UTF-8";
		private Btr rootPart = null;
		/// <summary>
		/// Attachment parts, read from the stream or queued for sending. The root part is kept
		/// separately in rootPart and is never added here by fZ.
		/// </summary>
		private Bha parts = new Bha();
		private BSi inputStream = null;
		/// <summary>
		/// Created by D over the input stream and then reused by Y, fZ and ReadNextPartHeaders, so
		/// parts can only be read in stream order.
		/// </summary>
		private exo multipartReader = null;
		private BSi outputStream = null;
		private edM httpHeaders = new edM();
		/// <summary>
		/// Content id of the root part. Incoming, it comes from the start parameter of the
		/// Content-Type header; outgoing, vC generates it and ou and of wrap it in angle brackets
		/// for the root part.
		/// </summary>
		private edM startId = new edM();
		/// <summary>
		/// MIME boundary. When it is empty after fu, D treats the whole stream as one SOAP
		/// document.
		/// </summary>
		private edM boundary = new edM();
		private edB soapHeaderContent = new edB();
		private edM soapHeaderId = new edM();
		private bool encryptSoapHeader = false;
		private bool signSoapHeaderPayload = true;
		private bool transformHeaderPayload = false;
		private edB soapBodyContent = new edB();
		private string signingBodyChildId = "";
		private bool encryptSoapBodyPayload = true;
		private bool transformBodyPayload = false;
		/// <summary>
		/// XPaths set by LoadSoapContent; an empty value means no usable Security element or
		/// UsernameToken was found, and ox then skips that step.
		/// </summary>
		private edM securityPath = new edM();
		private edM usernameTokenPath = new edM();
		/// <summary>
		/// Three parallel lists built by ox, one entry per EncryptedKey in the Security element.
		/// decryptedKeys starts with a null entry for each key and DecryptData fills an entry the
		/// first time that key is needed.
		/// </summary>
		private Bha encryptedKeyIds = new Bha();
		private Bha encryptedKeyPaths = new Bha();
		private Bha decryptedKeys = new Bha();
		/// <summary>
		/// Parallel lists filled from the DebugSymmetricKey property, holding key ids and keys used
		/// instead of a certificate while debugging.
		/// </summary>
		private Bha debugKeyIds = new Bha();
		private Bha debugKeys = new Bha();
		/// <summary>
		/// Parallel lists describing BinarySecurityTokens, always the same length. ox fills them
		/// from the incoming header so FindReferencedCertificate can resolve references;
		/// BuildMessage clears them and AddSecurityToken appends the outgoing tokens.
		/// </summary>
		private Bha tokenIds = new Bha();
		private Bha tokenValueTypes = new Bha();
		private Bha tokenValues = new Bha();
		private eix soapReader = null;
		private eiK soapWriter = null;
		/// <summary>
		/// Actor or role value that selects which Security element is processed. LoadSoapContent
		/// may set it itself from the first Security element that carries a role attribute and has
		/// no UsernameToken.
		/// </summary>
		private edM securityActor = new edM();

		/// <summary>
		/// 1 for SOAP 1.1, 2 for SOAP 1.2.
		/// </summary>
		private int soapVersion = 2;
		private string soapPrefix = "soapenv";
		private string wssePrefix = "wsse";
		private string wsuPrefix = "wsu";
		private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
		private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		private string keyAgreementMethod = "";
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private string kdfAlgorithmId = "";
		private string kdfPartyUInfo = "";
		private string kdfPartyVInfo = "";
		private string kdfDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string keyEncryptionDigestMethod = "SHA256";
		private string keyEncryptionMgfMethod = "SHA1";
		private string keyEncryptionOaepParams = "";

		/// <summary>
		/// The default digest and signature methods.
		/// </summary>
		private string digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

		private edM workDirectory = new edM();
		private bool messageDecrypted = false;
		private bool signatureVerified = false;
		private string userName = "";
		private string password = "";
		private string actor = "";
		private bool useUsernameToken = false;
		/// <summary>
		/// 0 makes WriteUsernameToken send a PasswordDigest with Created and, optionally, a Nonce;
		/// any other value sends the password as PasswordText.
		/// </summary>
		private int passwordType = 0;
		private bool usePasswordNonce = true;
		private edM scratchBuffer = new edM();
		private string inclusiveNamespaces = "";
		/// <summary>
		/// 1 adds an X509v3 BinarySecurityToken, 3 adds an X509PKIPathv1 token, and any other value
		/// adds no token; the value is also passed to BxP.v when the KeyInfo is built.
		/// encryptionTokenFormat below works the same way for the recipient certificate.
		/// </summary>
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool normalizeIssuerSubject = false;
		/// <summary>
		/// Raw XML of additional Security children. After ox it holds the incoming ones that are
		/// not Signature, BinarySecurityToken, EncryptedKey or EncryptedData; BuildMessage signs
		/// these and writes them into the outgoing Security element.
		/// </summary>
		private Bha securityElements = new Bha();
		/// <summary>
		/// Passed to rootPart.FF by ou and of when the outgoing root part is created.
		/// </summary>
		private int rootPartEncoding = 4;

		/// <summary>
		/// The CA certificates to verify the incoming signing cert.
		/// </summary>
		private Bha signerCACerts = new Bha();
		private bool verifySignerCertChain = false;
		/// <summary>
		/// A value of 0 or less means BuildMessage adds no Timestamp; signTimestamp decides whether
		/// an added Timestamp is also signed.
		/// </summary>
		private int timestampTtl = 0;
		private bool signTimestamp = false;
		/// <summary>
		/// XPath that ox requires to be present after decryption; when it is missing, ox decrypts
		/// the EncryptedData under its parent and throws if it still cannot be found.
		/// </summary>
		private string requiredElement = "";
		/// <summary>
		/// When true, the Body gets no wsu:Id if the message is unsigned or if a body child is
		/// signed instead of the Body.
		/// </summary>
		private bool excludeBodyIdForUnsignedMsg = false;
		private bool enableSendingSoap = false;

		/// <summary>
		/// True to skip the empty lines.
		/// </summary>
		private bool skipHeadingEmptyLines = false;
		private bool tokenReferenceFlag = false;
		private bool attachmentFlag = true;
		/// <summary>
		/// When false, GetSigningCertificate falls back to the own certificate if no signing
		/// certificate was set.
		/// </summary>
		private bool requireSigningCert = true;
		/// <summary>
		/// Only the first entry is used when encrypting outgoing content.
		/// </summary>
		private Bha recipientCerts = new Bha();
		private Bdq logFile = null;
		/// <summary>
		/// Matched by vj as a case-insensitive substring, so "all" anywhere in it enables every
		/// module.
		/// </summary>
		private string logModules = "all";
		private Bif eventHandler = null;

		/// <summary>
		/// eventHandler is set only when owner is a Bif; otherwise every Fire method is a no-op and
		/// incoming signer and recipient details are not reported.
		/// </summary>
		public BxM(object owner, object context) : base(context) {
			if (owner is Bif) {
				this.eventHandler = (Bif)owner;
			}
			this.soapReader = new eix(owner, context);
			this.soapWriter = new eiK(owner, context);
			this.soapWriter.g("");
			this.soapWriter.j("");
		}
		public void X(bool v) {
			this.tokenReferenceFlag = v;
		}
		public void w(bool v) {
			this.attachmentFlag = v;
		}
		public void n(bool v) {
			this.enableSendingSoap = v;
		}
		public void C(string v) {
			this.requiredElement = v;
		}
		public void j(bool v) {
			this.verifySignerCertChain = v;
		}
		/// <summary>
		/// Copies the entries into this instance's own list, so later changes to source do not
		/// affect it.
		/// </summary>
		public void M(Bha source) {
			this.signerCACerts.Clear();
			this.signerCACerts.AddRange(source);
		}
		public int a() {
			return this.rootPartEncoding;
		}
		public void S(int v) {
			this.rootPartEncoding = v;
		}
		public int o() {
			return this.securityElements.Count;
		}
		public void t(int v) {
			this.securityElements.j(v);
		}
		/// <summary>
		/// Out-of-range indexes return an empty string rather than throwing.
		/// </summary>
		public string u(int index) {
			if (index >= 0 && index < this.securityElements.Count) {
				return (string)this.securityElements[index];
			}
			return "";
		}
		/// <summary>
		/// An out-of-range index is ignored without error.
		/// </summary>
		public void Y(int index, string v) {
			if (index >= 0 && index < this.securityElements.Count) {
				this.securityElements.o(v, index);
			}
		}
		public bool w() {
			return this.normalizeIssuerSubject;
		}
		public void g(bool v) {
			this.normalizeIssuerSubject = v;
		}
		public void L(bool v) {
			this.buildInclusiveNamespaces = v;
		}
		public int n() {
			return this.signingTokenFormat;
		}
		public void fI(int v) {
			this.signingTokenFormat = v;
		}
		public int S() {
			return this.encryptionTokenFormat;
		}
		public void ff(int v) {
			this.encryptionTokenFormat = v;
		}
		public etP B() {
			return this.certificate;
		}
		public void fe(etP v) {
			this.certificate = v;
		}
		public etP Y() {
			return this.signerCert;
		}
		public void fv(etP v) {
			this.signerCert = v;
		}
		/// <summary>
		/// Keeps the caller's list object itself, unlike M, so later changes by the caller are seen
		/// by BuildMessage.
		/// </summary>
		public void fO(Bha v) {
			this.recipientCerts = v;
		}
		public void fX(string v) {
			if (v.StartsWith("http://", System.StringComparison.Ordinal)) {
				this.encryptionAlgorithm = v;
			} else {
				string tmp = v.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				tmp = ewa.o(tmp);

				if (tmp.Equals("AESCBC128") || tmp.Equals("AES") || tmp.Equals("2.16.840.1.101.3.4.1.2")) {
					tmp = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
				} else if (tmp.Equals("AESCBC192") || tmp.Equals("2.16.840.1.101.3.4.1.22")) {
					tmp = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
				} else if (tmp.Equals("AESCBC256") || tmp.Equals("2.16.840.1.101.3.4.1.42")) {
					tmp = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
				} else if (tmp.Equals("3DES")) {
					tmp = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
				} else if (tmp.Equals("DES")) {
					tmp = "http://www.w3.org/2001/04/xmlenc#des-cbc";
				} else if (tmp.Equals("AESGCM128") || tmp.Equals("AES128GCM")
				           || tmp.Equals("2.16.840.1.101.3.4.1.6")) {
					tmp = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
				} else if (tmp.Equals("AESGCM192") || tmp.Equals("AES192GCM")
				           || tmp.Equals("2.16.840.1.101.3.4.1.26")) {
					tmp = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
				} else if (tmp.Equals("AESGCM256") || tmp.Equals("AES256GCM")
				           || tmp.Equals("2.16.840.1.101.3.4.1.46")) {
					tmp = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
				} else {
					tmp = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
				}
				this.encryptionAlgorithm = tmp;
			}
		}
		public void fh(string v) {
			this.keyEncryptionDigestMethod = v;
		}
		public void fr(string v) {
			this.keyEncryptionOaepParams = v;
		}
		public void fQ(string v) {
			this.keyEncryptionMgfMethod = v;
		}
		public bool R() {
			return this.requireSigningCert;
		}
		public void fd(bool v) {
			this.requireSigningCert = v;
		}
		/// <summary>
		/// Only the RSA and AES key-wrap URIs listed are accepted. Fail throws, so a rejected value
		/// is never stored and the previous algorithm stays in force.
		/// </summary>
		public void fK(string v) {
			if (!ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#rsa-1_5") && !ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") && !ewa.UT(v, "http://www.w3.org/2009/xmlenc11#rsa-oaep")
			    && !ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#kw-aes128") && !ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#kw-aes256") && !ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#kw-aes192")) {
				this.Fail(1235, "Invalid KeyEncryptionAlgorithm: " + v);
			}
			this.keyEncryptionAlgorithm = v;
		}
		public string k() {
			return this.keyAgreementMethod;
		}
		public void fb(string v) {
			if (!ewa.lP(v) && !ewa.UT(v, "") && !ewa.UT(v, "") && !ewa.UT(v, "")) {
				this.Fail(1248, "Invalid KeyAgreementAlgorithm: " + v);
			}
			this.keyAgreementMethod = v;
		}
		/// <summary>
		/// An empty value or one of the two listed URIs is accepted; Fail throws for anything else
		/// before assignment. DeriveKey applies its own check on this value later.
		/// </summary>
		public void fp(string v) {
			if (!ewa.lP(v) && !ewa.UT(v, "http://www.w3.org/2009/xmlenc11#ConcatKDF") && !ewa.UT(v, "http://www.w3.org/2009/xmlenc11#pbkdf2")) {
				this.Fail(1235, "Invalid KeyDerivationMethod: " + v);
			}
			this.keyDerivationMethod = v;
		}
		/// <summary>
		/// The accepted digest URIs end up in the DigestMethod written inside ConcatKDFParams and
		/// are mapped by DeriveKey; Fail throws before assignment for any other non-empty value.
		/// </summary>
		public void fw(string v) {
			if (!ewa.lP(v) && !ewa.UT(v, "http://www.w3.org/2000/09/xmldsig#sha1") && !ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#sha256")
			    && !ewa.UT(v, "http://www.w3.org/2001/04/xmldsig-more#sha384") && !ewa.UT(v, "http://www.w3.org/2001/04/xmlenc#sha512")) {
				this.Fail(1235, "Invalid KeyDerivationMethod: " + v);
			}
			this.kdfDigestMethod = v;
		}
		public void fn(int v) {
			this.timestampTtl = v;
		}
		public void fC(bool v) {
			this.signTimestamp = v;
		}
		public void fj(BSi v) {
			this.inputStream = v;
		}
		public void fM(BSi v) {
			this.outputStream = v;
		}

		/// <summary>
		/// Dispatches named properties. In each branch, when property.Or() is true the current
		/// value is returned as a string; otherwise the incoming value is stored and an empty
		/// string is returned. Names not matched here go to the base class.
		/// </summary>
		protected internal override string TO(ewq property) {
			if (property.S("SOAPPrefix")) {
				if (property.Or()) {
					return this.oT() ?? "";
				}
				this.eS(property.OJ());
			} else if (property.S("SignerCACert")) {
				if (property.Or()) {
					return "";
				}
				string value = property.Of();
				// A value starting with "+" is appended to the CA list without the "+", so "+abc"
				// adds "abc"; any other value replaces the whole list with that single entry.
				if (value.StartsWith("+", System.StringComparison.Ordinal)) {
					this.signerCACerts.Add(ewa.UM(value, 1));
				} else {
					this.signerCACerts.Clear();
					this.signerCACerts.Add(value);
				}
			} else if (property.S("DebugSymmetricKey")) {
				if (property.Or()) {
					return "";
				}
				string value = property.Of();
				// The value has the form "keyId|key", the same form DecryptData logs at debug
				// level, so a logged line can be fed back here; for example "k1|0011" records id
				// "k1" with key "0011". Repeated settings accumulate until L clears them.
				int ind = value.IndexOf("|", System.StringComparison.Ordinal);
				string keyId = ewa.Bl(value, 0, ind);
				string key = ewa.UM(value, ind + 1);
				this.debugKeyIds.Add(keyId);
				this.debugKeys.Add(key);
			} else if (property.S("TransformSoapHeaderPayload")) {
				if (property.Or()) {
					return this.transformHeaderPayload.ToString();
				}
				this.transformHeaderPayload = property.Op();
			} else if (property.S("TransformSoapBodyPayload")) {
				if (property.Or()) {
					return this.transformBodyPayload.ToString();
				}
				this.transformBodyPayload = property.Op();
			} else if (property.S("SignSoapHeaderPayload")) {
				if (property.Or()) {
					return this.signSoapHeaderPayload.ToString();
				}
				this.signSoapHeaderPayload = property.Op();
			} else if (property.S("EncryptSoapBodyPayload")) {
				if (property.Or()) {
					return this.encryptSoapBodyPayload.ToString();
				}
				this.encryptSoapBodyPayload = property.Op();
			} else if (property.S("NormalizeIssuerSubject")) {
				if (property.Or()) {
					return this.w().ToString();
				}
				this.g(property.Op());
			} else if (property.S("RootSoapContent")) {
				if (property.Or()) {
					return this.i() ?? "";
				}
			} else if (property.S("rootSoapEncoding")) {
				if (property.Or()) {
					return this.charset ?? "";
				}
			} else if (property.S("requiredElement")) {
				if (property.Or()) {
					return this.requiredElement ?? "";
				}
				this.requiredElement = property.OJ();
			} else if (property.S("SigningSecurityTokenFormat")) {
				if (property.Or()) {
					return this.n().ToString();
				}
				this.fI(property.Oh());
			} else if (property.S("EncryptionSecurityTokenFormat")) {
				if (property.Or()) {
					return this.S().ToString();
				}
				this.ff(property.Oh());
			} else if (property.S("SoapVer")) {
				if (property.Or()) {
					return this.oB().ToString();
				}
				this.et(property.Oh());
			} else if (property.S("UsePasswordNonce")) {
				if (property.Or()) {
					return this.oP().ToString();
				}
				this.Ow(property.Op());
			} else if (property.S("SigningSoapBodyPayloadChildId")) {
				if (property.Or()) {
					return this.signingBodyChildId ?? "";
				}
				this.signingBodyChildId = property.OJ();
			} else if (property.S("signTTL")) {
				if (property.Or()) {
					return this.signTimestamp.ToString();
				}
				this.signTimestamp = property.Op();
			} else if (property.S("buildInclusiveNamespaces")) {
				if (property.Or()) {
					return this.buildInclusiveNamespaces.ToString();
				}
				this.buildInclusiveNamespaces = property.Op();
			} else if (property.S("ExcludeBodyIdForUnsignedMsg")) {
				if (property.Or()) {
					return this.excludeBodyIdForUnsignedMsg.ToString();
				}
				this.excludeBodyIdForUnsignedMsg = property.Op();
			} else if (property.S("EnableSendingSoap")) {
				if (property.Or()) {
					return this.enableSendingSoap.ToString();
				}
				this.enableSendingSoap = property.Op();
			} else if (property.S("SkipHeadingEmptyLines")) {
				if (property.Or()) {
					return this.skipHeadingEmptyLines.ToString();
				}
				this.skipHeadingEmptyLines = property.Op();
			} else {
				return base.TO(property);
			}
			return "";
		}

		public Bha u() {
			return this.parts;
		}

		public string E() {
			return this.boundary.j();
		}

		public void fS(string v) {
			this.logModules = v;
		}

		/// <summary>
		/// Releases the root and attachment parts through uf and clears the parsing and building
		/// state and several options. Certificates, algorithm choices, the work directory,
		/// requiredElement, the recipient list and the CA list keep their values across messages.
		/// </summary>
		public void L() {
			this.messageState = 0;
			for (int index = 0; index < this.parts.Count; index++) {
				((Btr)this.parts[index]).uf();
			}
			this.parts.Clear();
			if (this.rootPart != null) {
				this.rootPart.uf();
				this.rootPart = null;
			}
			this.partHeaders = ewY.h;
			this.soapContent.B();
			this.charset = "UTF-8";
			this.inputStream = null;
			this.multipartReader = null;
			this.outputStream = null;
			this.httpHeaders.k();
			this.startId.k();
			this.boundary.k();
			this.soapHeaderContent.B();
			this.soapHeaderId.k();
			this.encryptSoapHeader = false;
			this.signSoapHeaderPayload = true;
			this.soapBodyContent.B();
			this.encryptSoapBodyPayload = true;
			this.securityPath.k();
			this.usernameTokenPath.k();
			this.encryptedKeyIds.Clear();
			this.encryptedKeyPaths.Clear();
			this.decryptedKeys.Clear();
			this.tokenIds.Clear();
			this.tokenValueTypes.Clear();
			this.tokenValues.Clear();
			this.soapReader.dc();
			this.logLevel = 1;
			this.logModules = "all";
			this.messageDecrypted = false;
			this.signatureVerified = false;
			this.userName = "";
			this.actor = "";
			this.inclusiveNamespaces = "";
			this.useUsernameToken = false;
			this.usePasswordNonce = true;
			this.wssePrefix = "wsse";
			this.wsuPrefix = "wsu";
			this.scratchBuffer.k();
			this.signingTokenFormat = 0;
			this.encryptionTokenFormat = 0;
			this.eS("soapenv");
			this.buildInclusiveNamespaces = true;
			this.debugKeyIds.Clear();
			this.debugKeys.Clear();
			this.transformHeaderPayload = false;
			this.transformBodyPayload = false;
			this.excludeBodyIdForUnsignedMsg = false;
			this.timestampTtl = 0;
			this.signTimestamp = false;
		}

		public string i() {
			return this.soapContent.t();
		}
		public Bha C() {
			return this.parts;
		}
		public void fy(Bdq v) {
			this.logFile = v;
		}
		/// <summary>
		/// Hands the current partHeaders bytes to BxP.Bl to be applied to part.
		/// </summary>
		private bool ReadPartHeaders(Btr part) {
			return BxP.Bl(part, this.partHeaders, vdu);
		}

		/// <summary>
		/// The headers are run through a temporary part so the Content-Type parameters can be read
		/// the same way as MIME part headers; the temporary part is released in the finally block
		/// even when parsing throws.
		/// </summary>
		public void fu(string v) {
			this.httpHeaders.E(v);
			this.partHeaders = this.httpHeaders.Y();

			Btr headerPart = null;
			try {
				try {
					headerPart = new Btr();
					headerPart.j(this.workDirectory.j());
				} catch (System.IO.IOException e) {
					this.FailWith(1224, e);
				}
				this.ReadPartHeaders(headerPart);
				edM headers = new edM();
				headerPart.Fj(headers);
				Bha hmHeaders = exP.B(headers.j());
				for (int i = 0; i < hmHeaders.Count; i++) {
					exP param = (exP)hmHeaders[i];
					// The start parameter identifies the root part and the boundary parameter
					// splits the stream; other parameters are ignored.
					if (param.P("start")) {
						this.startId.E(eLh.t(param.S()));
						// A start value enclosed in '<' and '>' is trimmed by these calls, which
						// keeps startId in the unbracketed form that vC generates and ou wraps in
						// brackets.
						if (this.startId.aS("<") && this.startId.ax(">")) {
							this.startId.aN(1);
							this.startId.al(this.startId.n() - 1);
						}
					} else if (param.P("boundary")) {
						this.boundary.E(param.S());
					}
				}
			} finally {
				if (headerPart != null) {
					headerPart.uf();
				}
			}
		}
		/// <summary>
		/// Reads the incoming root SOAP document. fu should run first when HTTP headers are
		/// available, because it supplies partHeaders, startId and boundary; without them the first
		/// header block is read from the stream itself.
		/// </summary>
		public void D() {
			BSi input = this.inputStream;
			// With "Incoming" logging enabled, the raw stream is wrapped so everything read is
			// also written to the ".in" log.
			if (this.vj("Incoming")) {
				input = new eov(input, this.logFile, ".in", this.httpHeaders.j());
			}
			this.multipartReader = new exo(input, ewY.c);
			exo reader = this.multipartReader;
			// No HTTP headers were given, so the first block of the stream becomes partHeaders,
			// followed by the two-byte line break ewY.U.
			if (this.partHeaders.Length == 0) {
				edB tmpBytes = new edB();
				tmpBytes.Tr(reader.H());
				// Each match removes two leading bytes, so blank lines before the first header are
				// skipped when this option is on.
				if (this.skipHeadingEmptyLines) {
					while (tmpBytes.OA(ewY.U)) {
						tmpBytes.g(0, 2);
					}
				}
				tmpBytes.Tp(ewY.U);
				this.partHeaders = tmpBytes.V();
			}
			this.soapContent.Td(this.charset);
			// A first byte of '<' means the stream starts directly with XML, so the header bytes
			// themselves are the start of the SOAP document.
			if (this.partHeaders[0] == '<') {
				this.soapContent.Tr(this.partHeaders);
			} else if (this.boundary.n() == 0) {
				reader.k(false);
				reader.g(ewY.h);
				byte[] buffer = new byte[1024];
				while (true) {
					int count;
					try {
						count = reader.TJ(buffer);
						if (!(count > 0)) {
							break;
						}
						this.soapContent.Ap(buffer, 0, count);
					} catch (System.IO.IOException e) {
						this.FailWith(1224, e);
					}
				}
				this.LogInfo("Read Only one part:");
				this.LogInfo(this.soapContent.t());
			} else {
				reader.k(true);
				reader.g(ewa.BU("--" + this.boundary.j()));
				reader.q(vdu);
				this.rootPart = this.fZ(this.startId.j());
				if (this.rootPart == null) {
					this.Fail(1225, "Cannot find body part.");
				}

				// When fZ stopped before reading the root part's body, Y reads it now so the whole
				// document can be copied into soapContent.
				if (!this.rootPart.u()) {
					try {
						Y(this.rootPart, this.multipartReader, this.boundary);
					} catch (System.IO.IOException e) {
						this.FailWith(1224, e);
					}
				}
				try {
					this.rootPart.FG(this.soapContent);
				} catch (System.IO.IOException e) {
					this.FailWith(1224, e);
				}
			}
			this.LoadSoapContent();
			if (this.vj("IncomingMessage")) {
				this.logFile.i(".ieb", this.soapContent.V());
			}
		}
		/// <summary>
		/// Reparses soapContent from scratch; DecryptElementTree and DecryptElements call it after
		/// every replacement, so all XPaths and offsets in soapReader refer to the latest text. It
		/// also refreshes the header and body content and the Security and UsernameToken paths.
		/// </summary>
		private void LoadSoapContent() {
			this.soapReader.dc();
			this.soapReader.Gl(true);
			try {
				if (!(this.logLevel < 2)) {
					this.LogDebug("Loading root soap:" + this.soapContent.t());
				}
				this.soapReader.Gu(this.soapContent.t());
			} catch (System.Exception e) {
				this.FailWith(1226, e);
			}
			this.soapReader.Gz("/Envelope");
			// The envelope's own prefix becomes soapPrefix, and the namespace declared for that
			// prefix sets the version: the SOAP 1.1 URI gives 1 and any other URI gives 2. With an
			// empty prefix the version stays as it was.
			this.eS(this.soapReader.hU());
			if (!ewa.lP(this.soapPrefix)) {
				for (int index = 0; index < this.soapReader.hv().Count; index++) {
					eit ns = (eit)this.soapReader.hv()[index];
					if (ns.R().Equals(this.soapPrefix)) {
						if (ns.Y().Equals(Soap11Ns)) {
							this.soapVersion = 1;
						} else {
							this.soapVersion = 2;
						}
						break;
					}
				}
			}
			if (this.soapReader.Gx("/Envelope/Header")) {
				this.soapReader.Gz("/Envelope/Header");
				// SOAP 1.1 names the targeting attribute "actor" and SOAP 1.2 names it "role"; the
				// same choice is made when writing in BuildMessage.
				string role = (this.soapVersion == 1 ? "actor" : "role");
				this.securityPath.k();
				this.usernameTokenPath.k();
				// A UsernameToken inside the Security element whose role equals actor is
				// preferred; otherwise the first Security/UsernameToken in the header is used.
				if (this.actor.Length > 0) {
					string xpath = "/Envelope/Header/Security[@" + role + "=\"" + this.actor + "\"]";
					if (this.soapReader.Gx(xpath + "/UsernameToken")) {
						this.usernameTokenPath.E(xpath);
					}
				}

				if (!(this.usernameTokenPath.n() > 0)) {
					string xpath = "/Envelope/Header/Security/UsernameToken";
					if (this.soapReader.Gx(xpath)) {
						eig tokenNode = this.soapReader.Gc(xpath).fv();
						this.usernameTokenPath.E(tokenNode.fI());
					}
				}

				bool foundSecurity = false;
				// With a known securityActor only the Security element carrying that role is
				// taken; if none matches, securityPath stays empty.
				if (this.securityActor.n() > 0) {
					string xpath = "/Envelope/Header/Security[@" + role + "=\"" +
					               this.securityActor.j() + "\"]";
					if (this.soapReader.Gx(xpath)) {
						this.securityPath.E(xpath);
					}
				} else {
					string xpath = "/Envelope/Header";
					this.soapReader.Gz(xpath);
					Bha childNodes = this.soapReader.cz();
					int securityIndex = 0;
					// Security elements that hold a UsernameToken are counted but never chosen.
					// The first one without a role attribute becomes the default and is addressed
					// by its 1-based position; for example header children
					// Security(UsernameToken), Payload, Security give
					// "/Envelope/Header/Security[2]".
					bool foundDefaultSecurity = false;
					for (int index = 0; index < childNodes.Count; index++) {
						eig child = (eig)childNodes[index];
						if (child.X("Security")) {
							foundSecurity = true;
							securityIndex++;
							if (!foundDefaultSecurity) {
								bool hasUsernameToken = (child.F("UsernameToken") != null);
								if (!hasUsernameToken) {
									string securityRole = null;
									for (int attr = 0; attr < child.U.Count; attr++) {
										eiB attribute = (eiB)child.U[attr];
										if (attribute.w(role)) {
											securityRole = attribute.u();
											this.securityActor.E(securityRole);
											break;
										}
									}
									if (ewa.lP(securityRole)) {
										foundDefaultSecurity = true;
										xpath = xpath + "/Security[" + securityIndex.ToString() + "]";
										this.securityPath.E(xpath);
									} else if (!(this.usernameTokenPath.n() > 0)) {
										xpath = "/Envelope/Header/Security[@" + role + "=\"" +
										        this.securityActor.j() + "\"]";
										if (this.soapReader.Gx(xpath)) {
											this.securityPath.E(xpath);
										}
									}
								}
							}
						} else {
							// Any non-Security header child becomes the header payload, stored
							// through eX, which also picks up its Id; with transformHeaderPayload
							// it is first canonicalized with exclusive C14N and reparsed.
							// soapHeaderId is then overwritten with the child's wsu:Id.
							if (this.transformHeaderPayload) {
								string transformed = BxP.n(this.soapContent.t(),
								                           this.soapReader.hS(), ExcC14nNs,
								                           "", true);
								eix headerReader = new eix(null, new object());
								headerReader.Gl(true);
								headerReader.Gu(transformed);
								headerReader.Gz("/Header/");
								this.eX(headerReader.hW());
							} else {
								this.eX(this.soapReader.Y(child.X(), child.w()));
							}
							this.soapHeaderId.E(BxP.q(child, "Id", WsuNs));
						}
						// Scanning stops once a default Security element is chosen and header
						// content exists, so later header children are not examined.
						if (foundDefaultSecurity && this.soapHeaderContent.j() > 0) {
							break;
						}
					}
				}
				// Security elements were present but none yielded a usable path and there is no
				// UsernameToken, so processing stops with 1201.
				if (foundSecurity &&
				    this.usernameTokenPath.n() <= 0 &&
				    !(this.securityPath.n() > 0)) {
					this.Fail(1201, "Cannot find valid Securty node or UsernameToken.");
				}
			}
			// The body content is taken from the reparsed text, optionally canonicalized first, so
			// after each decryption it reflects the decrypted body.
			if (this.soapReader.Gx("/Envelope/Body")) {
				this.soapReader.Gz("/Envelope/Body");
				if (this.transformBodyPayload) {
					string transformed = BxP.n(this.soapContent.t(), this.soapReader.hS(),
					                           ExcC14nNs, "", true);
					eix bodyReader = new eix(null, new object());
					bodyReader.Gl(true);
					bodyReader.Gu(transformed);
					bodyReader.Gz("/Body/");
					this.ew(bodyReader.hW());
				} else {
					this.ew(this.soapReader.hW());
				}
			}
		}
		/// <summary>
		/// Copies one part body from the reader into part until the next "--" plus boundary
		/// delimiter. A CR LF at the end of a chunk is held back and written only when more data
		/// follows, so the line break before the delimiter is not part of the body. For example
		/// chunks "abc\r\n" then "def" yield "abc\r\ndef", while "abc\r\n" alone yields "abc".
		/// </summary>
		public static bool Y(Btr part, exo reader, edM boundary) {
			reader.k(false);
			reader.g(ewY.c);
			reader.k(true);
			reader.g(ewa.BU("--" + boundary.j()));
			byte[] buff = new byte[4096];
			byte[] lastbuf = null;
			while (true) {
				int count = reader.TJ(buff);
				if (!(count > 0)) {
					break;
				}
				if (lastbuf != null) {
					part.S(lastbuf, 0, lastbuf.Length);
					lastbuf = null;
				}
				if (count > 1 && buff[count - 2] == 13 &&
				    buff[count - 1] == 10) {
					lastbuf = ewY.U;
					count -= 2;
				} else if (count == buff.Length &&
				           buff[count - 1] == 13) {
					byte[] next = new byte[1];
					int read = reader.Af(next, 0, next.Length);
					if (read > 0) {
						int ch = next[0] & 255;
						if (ch == 10) {
							lastbuf = ewY.U;
							count--;
						} else {
							byte[] newbuff = new byte[count + 1];
							Bhu.k(buff, 0, newbuff, 0, count);
							newbuff[count] = (byte)(ch & 255);
							part.S(newbuff, 0, count + 1);
							continue;
						}
					}
				}
				part.S(buff, 0, count);
			}
			// The part is finished through E(true) and V() once the reader reports no more data;
			// the method always returns true and reports read problems only by throwing.
			part.E(true);
			part.V();
			return true;
		}
		private bool AllowMissingDelimiter() {
			return false;
		}

		/// <summary>
		/// The explicit signing certificate wins; if none is set and requireSigningCert is false,
		/// the own decryption certificate signs instead. A null result makes BuildMessage produce
		/// an unsigned message.
		/// </summary>
		private etP GetSigningCertificate() {
			etP cert = this.oG();
			if (cert == null && !this.R()) {
				cert = this.B();
			}
			return cert;
		}
		/// <summary>
		/// Reads the header block of the next MIME part into partHeaders and returns whether there
		/// is one; fZ stops its scan when this returns false.
		/// </summary>
		private bool ReadNextPartHeaders() {
			exo reader = this.multipartReader;
			reader.k(false);
			reader.g(ewY.c);
			byte[] bytes = reader.H();
			if (bytes.Length == 0 && this.AllowMissingDelimiter()) {
				bytes = reader.H();
				if (bytes.Length != 0 && !edB.a(bytes, ewa.BU("--"))) {
					if (!edB.a(bytes, ewY.U)) {
						edB newbytes = new edB(ewY.U);
						newbytes.Tp(bytes);
						bytes = newbytes.V();
					}
				}
			}
			// A block matched against "--" is taken as the tail of the closing delimiter, so no
			// further part exists.
			if (edB.a(bytes, ewa.BU("--"))) {
				return false;
			} else {
				// The block starts with the line break left after the delimiter; it is rebuilt
				// without those two leading bytes and with a line break appended. Any other shape
				// leaves partHeaders empty and returns false.
				if (edB.a(bytes, ewY.U)) {
					edB newbytes = new edB();
					newbytes.Af(bytes, 2, bytes.Length - 2);
					newbytes.Tp(ewY.U);
					this.partHeaders = newbytes.V();
				} else {
					this.partHeaders = ewY.h;
				}
				return this.partHeaders.Length != 0;
			}
		}
		/// <summary>
		/// Checks one Signature: first the SignatureValue over the canonicalized SignedInfo at
		/// path2Sign, then the digest of every Reference. Any mismatch throws, so ox sets
		/// signatureVerified only after all references passed.
		/// </summary>
		private void VerifySignature(eig signNode, string path2Sign) {
			eig canonNode = BxP.P(signNode, "CanonicalizationMethod", XmlDsigNs);
			string canonAlgo = BxP.F(canonNode, "Algorithm");
			string signAlgo = BxP.t(signNode, "SignatureMethod", XmlDsigNs, "Algorithm");
			string signVal = BxP.t(signNode, "SignatureValue", XmlDsigNs);
			string ns = BxP.t(canonNode, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
			eig kinfo = BxP.P(signNode, "KeyInfo", XmlDsigNs);
			// autoload is true only when no signer certificate was set beforehand; FireSignerInfo
			// may then fill it from a referenced BinarySecurityToken, and only such a loaded
			// certificate gets its chain checked.
			bool autoload = (this.Y() == null);
			this.FireSignerInfo(kinfo);
			string newsrc = this.TransformSignedInfo(canonAlgo, ns, path2Sign, "", null);
			// Any exception here, including the ewr thrown by VerifySignerChain, is rethrown by
			// FailWith with code 1227 and the original message.
			try {
				BxP.P(newsrc, this.Y(), signAlgo, signVal);
				if (autoload && this.Y() != null) {
					this.VerifySignerChain();
				}
			} catch (System.Exception e) {
				this.FailWith(1227, e);
			}
			eig root = this.soapReader.Gc("/Envelope");
			Bha refs = BxP.F(signNode, "Reference", XmlDsigNs);
			for (int index = 0; index < refs.Count; index++) {
				eig reference = (eig)refs[index];
				string uri = BxP.F(reference, "URI");
				this.LogDebug("Verify ref uri=" + uri);
				string digestAlgo = BxP.t(reference, "DigestMethod", XmlDsigNs, "Algorithm");
				string digestVal = BxP.t(reference, "DigestValue", XmlDsigNs);
				string tf = BxP.t(reference, "Transform", XmlDsigNs, "Algorithm");
				string plist = BxP.t(reference, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
				Btr part = null;
				string newDigest = "";
				edM newDigestTmp = new edM();
				bool digestOK;
				// "#id" references are digested from the current soapContent, after decryption, by
				// locating the element with that Id or id.
				if (uri.StartsWith("#", System.StringComparison.Ordinal)) {
					string tmp = ewa.UM(uri, 1);
					newDigest = this.ComputeReferenceDigest(this.soapContent.t(), tmp, tf,
					                                        plist, digestAlgo, root.u(), root.t());
				} else if (uri.StartsWith("cid:", System.StringComparison.Ordinal)) {
					string tmp = ewa.UM(uri, 4);
					part = this.fZ(tmp);
					if (part == null) {
						this.Fail(1225, "Cannot find part with id: " + tmp + " to verify.");
					} else {
						string algo = ewa.UM(digestAlgo, digestAlgo.IndexOf('#') + 1);
						part.u(algo);
						part.o(tf);
						edM digest = new edM();
						try {
							part.i(digest, false, newDigestTmp, !this.attachmentFlag);
						} catch (System.IO.IOException e) {
							this.FailWith(1224, e);
						}
						newDigest = ewa.g(digest.Y());
					}
				} else {
					this.Fail(1228, "Unknown reference: " + uri);
				}
				// Line breaks are removed from both values so base64 text wrapped over several
				// lines still compares equal.
				digestVal = digestVal.Replace("\n", "");
				digestVal = digestVal.Replace("\r", "");
				newDigest = newDigest.Replace("\n", "");
				newDigest = newDigest.Replace("\r", "");

				this.LogDebug("Verify ref DigestValue=" + digestVal);
				this.LogDebug("Verify ref ActualDigest=" + newDigest);
				digestOK = digestVal.Equals(newDigest);
				// For attachments, a second digest computed without canonicalization is tried
				// before failing.
				if (!digestOK) {
					if (newDigestTmp.n() > 0) {
						this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
						digestOK = digestVal.Equals(ewa.g(newDigestTmp.Y()));
					}
				}
				// Before failing, the attachment's transform, headers and transformed content are
				// logged to help locate the difference.
				if (!digestOK) {
					if (part != null) {
						this.LogError("Attachment Uri:" + uri);
						this.LogError("Attachment transform:" + part.Y());
						edM tmp = new edM();
						part.V(tmp);
						this.LogError("Attachment transformed headers:" + tmp.j());
						this.LogError("Attachment transformed content:");
						try {
							edB content = new edB();
							BxJ context = new BxJ(this.workDirectory.j(), "");
							this.LogErrorStream(part.S(false, context, content, false));
						} catch (System.IO.IOException e) {
							this.LogError("Not able to read transformed content." + ewr.n(e));
						}
					}
					this.Fail(1229, "Digest verification failed for: " + uri +
					          ", Expected: " + digestVal +
					          ", but was: " + newDigest);
				}
			}
		}
		/// <summary>
		/// Each signerCACerts entry is loaded as a certificate with etP(7, value, "", "*"). The
		/// chain is validated when verifySignerCertChain is set or at least one CA was given; a
		/// non-zero result from the validator is thrown as ewr with that result as its code.
		/// </summary>
		private void VerifySignerChain() {
			Bha caList = new Bha();
			for (int index = 0; index < this.signerCACerts.Count; index++) {
				string ca = (string)this.signerCACerts[index];
				etP caCert = new etP(7, ca, "", "*");
				caList.Add(caCert);
			}
			if (this.verifySignerCertChain || caList.Count > 0) {
				eow validator = new eow();
				validator.j(caList);
				int code = validator.P(this.Y());
				if (code != 0) {
					throw new ewr(code,
					              "The signature value is ok, but the signer cert chain is not trusted. Code: " +
					              code.ToString());
				}
			}
		}

		/// <summary>
		/// Decrypts one EncryptedData element. Inline CipherValue content is returned as text to
		/// replace the element; for a CipherReference the attachment part is decrypted in place and
		/// an empty string is returned, which removes the element from the envelope.
		/// </summary>
		private string DecryptData(eig item) {
			string refid = BxP.F(item, "Id");
			string mime = BxP.F(item, "MimeType");
			string mytype = BxP.F(item, "Type");
			string alg = BxP.t(item, "EncryptionMethod", XmlEncNs, "Algorithm");
			string keyid = "";
			eig keyInfo = BxP.P(item, "KeyInfo", XmlDsigNs);
			if (keyInfo != null) {
				keyid = BxP.t(keyInfo, "Reference", WsseNs, "URI");
				if (ewa.lP(keyid)) {
					keyid = BxP.t(keyInfo, "Reference", Wsse11Ns, "URI");
				}
				if (ewa.lP(keyid)) {
					this.Fail(1230, "Could not find key id for: " + refid);
				}
				// The KeyInfo reference must be a local "#id"; the '#' is dropped before comparing
				// with the EncryptedKey ids collected by ox.
				if (!keyid.StartsWith("#", System.StringComparison.Ordinal)) {
					this.Fail(1230, "Invalid key reference id: " + keyid);
				}
				keyid = ewa.UM(keyid, 1);
			}
			// If the encrypted data specifies its key, that key is used;
			// otherwise the first key found is used.
			edw keyBytes = new edw();
			int ind = -1;
			// With a key id only the matching EncryptedKey is decrypted and the loop stops there.
			// Without one, every key not yet decrypted is decrypted in turn, because ind only
			// moves when ids match, and after the loop the first key is picked.
			for (int i = 0; i < this.encryptedKeyIds.Count; i++) {
				if (ewa.lP(keyid) || this.encryptedKeyIds[i].Equals(keyid)) {
					if (this.encryptedKeyIds[i].Equals(keyid)) {
						ind = i;
					}
					keyBytes = (edw)this.decryptedKeys[i];
					if (keyBytes == null) {
						this.LogDebug("Decrypting Key: " + keyid);
						Bxe encryptedKey = this.ReadEncryptedKey(this.soapReader, this.encryptedKeyPaths[i].ToString());
						this.FireRecipientInfo(i, alg);
						if (this.B() == null) {
							// With no own certificate, decryption continues only at debug level
							// with debug keys present; otherwise it fails with 1238.
							if (this.logLevel >= 2 && this.debugKeys.Count > 0) {
								this.LogDebug(
									"It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
							} else {
								this.Fail(1238, "Cannot decrypt key. No certificate is specified.");
							}
						}
						keyBytes = new edw();
						try {
							this.LogDebug("doDecryptKey now");
							if (this.B() == null &&
							    this.logLevel >= 2 &&
							    this.debugKeys.Count > 0) {
								this.LogDebug(
									"It seems that we are debugging, Certificate is null, try use debug symmetric key");
								// A single debug key is used whatever its id; with several, the
								// one whose id equals keyid is used, and if none matches keyBytes
								// stays empty.
								if (this.debugKeys.Count == 1) {
									this.LogDebug(
										"There is only one debug symmetric key, just use it: " +
										this.debugKeys[0]);
									if (this.debugKeyIds.Count == 1) {
										this.LogDebug(
											"There is only one debug symmetric key, its key id is: " +
											this.debugKeyIds[0]);
									}
									keyBytes.S(ewa.Bs(this.debugKeys[0].ToString()));
								} else {
									this.LogDebug("Try to find debug symmetric key, by key id: " + keyid);
									for (int j = 0; j < this.debugKeyIds.Count; j++) {
										string curKeyId = this.debugKeyIds[j].ToString();
										if (ewa.UT(curKeyId, keyid)) {
											string sk = this.debugKeys[j].ToString();
											this.LogDebug("OK, found debug symmetric key: " + sk);
											keyBytes.S(ewa.Bs(sk));
											break;
										}
									}
								}
							}
							// Only when no debug key filled keyBytes is the EncryptedKey decrypted
							// with the own certificate.
							if (keyBytes.Of() == 0) {
								this.DecryptKey(encryptedKey, this.B(), alg, keyBytes);
							}
							// The logged "DebugSymmetricKey=id|key" line has the format TO parses,
							// so a logged key can be supplied again later.
							if (!(this.logLevel < 2)) {
								this.LogDebug("decrypted symmetric key:" + ewa.Bt(keyBytes.Or()));
								this.LogDebug("DebugSymmetricKey=" + keyid + "|" + ewa.Bt(keyBytes.Or()));
							}
							this.decryptedKeys.o(keyBytes, i);
						} catch (ewr e) {
							eig encryptedKeyNode = this.soapReader.Gc(this.encryptedKeyPaths[i].ToString());
							string issName = BxP.t(encryptedKeyNode, "X509IssuerName", XmlDsigNs);
							string sn = BxP.t(encryptedKeyNode, "X509SerialNumber", XmlDsigNs);
							string ce = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
							if (!ewa.lP(issName)) {
								etP cert = this.B();
								if (!issName.Equals(cert.Um())) {
									ce += " The required certificate's issuer is: '" +
									      issName +
									      "' but the specified certificate's issuer is '" +
									      cert.Um() +
									      "'.";
								}
								if (!sn.Equals(cert.UZ())) {
									string serial = cert.UZ();
									string newSN = BdP.hb(serial);
									ce += " The required certificate's serial number is: '" +
									      sn +
									      "' but the specified certificate's serial number is '" +
									      newSN +
									      "' (Hex:'" +
									      serial +
									      "').";
								}
							}
							ce += " Inner Exception: " + e.P();
							this.Fail(1238, ce);
						}
					}
					if (ind >= 0) {
						break;
					}
				}
			}

			// Without a key id the first decrypted key is used; otherwise the key is missing.
			if (ind < 0) {
				if (ewa.lP(keyid) && this.decryptedKeys.Count > 0) {
					ind = 0;
					keyBytes = (edw)this.decryptedKeys[0];
				} else {
					this.Fail(1230, "Cannot find key for id: " + keyid);
				}
			}

			eig dataNode = BxP.P(item, "CipherData", XmlEncNs);
			eig refNode = BxP.P(dataNode, "CipherReference", XmlEncNs);
			string dataValue = BxP.t(dataNode, "CipherValue", XmlEncNs);
			// The element must carry either a CipherReference or a non-empty CipherValue, and only
			// "cid:" references to attachment parts are handled.
			if (refNode == null && ewa.lP(dataValue)) {
				this.Fail(1231, "No CipherReference or CipherValue node found in: " + refid);
			}
			if (refNode != null) {
				string uri = BxP.F(refNode, "URI");
				if (!uri.StartsWith("cid:", System.StringComparison.Ordinal)) {
					this.Fail(1232, "Only cid references are supported.");
				}
				string tmp = ewa.UM(uri, 4);
				if (ewa.lP(tmp)) {
					this.Fail(1226, "Bad format, the cid is empty.");
				}
				string tf = BxP.t(refNode, "Transform", XmlDsigNs, "Algorithm");
				Btr part = this.fZ(tmp);
				if (part == null) {
					this.Fail(1225, "Cannot find part with id: " + tmp);
				}
				try {
					// The part is decrypted with the content key, alg and boundary, taking its
					// type from the Type attribute; a MimeType attribute then replaces the part's
					// content type.
					part.FX(true);
					part.S(mytype);
					part.C(keyBytes, alg, this.boundary);
				} catch (System.IO.IOException e) {
					this.FailWith(1236, e);
				}
				if (!ewa.lP(mime)) {
					part.M(mime);
				}
				return "";
			}
			// Inline data is decrypted with the content key and turned into text using the message
			// charset.
			return ewa.Uv(BxP.V(dataValue, alg, keyBytes), this.charset);
		}

		/// <summary>
		/// When the EncryptedKey's d field names a key-wrap algorithm, only ECDH-ES agreement is
		/// supported and goes through DecryptAgreedKey; otherwise the cipher value, digest, MGF and
		/// OAEP parameters gathered by ReadEncryptedKey go to BxP.P with the own certificate.
		/// </summary>
		private void DecryptKey(Bxe encryptedKey, etP cert, string algorithm, edw outputKeyBytes) {
			if (!ewa.lP(encryptedKey.d) && IsAesKeyWrap(encryptedKey.d)) {
				if (ewa.UT(encryptedKey.s, "http://www.w3.org/2009/xmlenc11#ECDH-ES")) {
					this.DecryptAgreedKey(encryptedKey, cert, algorithm, outputKeyBytes);
				} else {
					this.Fail(1248, "Not supported for KeyAgreementMethod: " + encryptedKey.s);
				}
			} else {
				BxP.P(encryptedKey.j, encryptedKey.Y, cert, encryptedKey.r, encryptedKey.w, outputKeyBytes);
			}
		}
		/// <summary>
		/// Rebuilds the sender's public key from encryptedKey.A, checks it is on the curve named in
		/// the message, derives the key-encryption key from the own private key and that point
		/// through DeriveKey, and unwraps the content key with it; without key wrap the derived
		/// bytes are the content key.
		/// </summary>
		private void DecryptAgreedKey(Bxe encryptedKey, etP cert, string algorithm, edw outputKeyBytes) {
			byte[] decodePara = ewa.t(encryptedKey.A);
			egz publicKeyInfo = new egz();
			egw.Er(publicKeyInfo, ewa.Br(ewa.UU(decodePara, "EC PUBLIC KEY")));
			JzK key = publicKeyInfo.b;
			// The curve URI is lower-cased and a leading "urn:oid:" removed before comparing with
			// the key's curve, so "urn:oid:1.2.3" is compared as "1.2.3".
			string curveoid = encryptedKey.v.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (curveoid.StartsWith("urn:oid:", System.StringComparison.Ordinal)) {
				curveoid = ewa.UM(curveoid, 8);
			}
			if (!ewa.UT(curveoid, key.u())) {
				this.Fail(1238, "curve oid not matching");
			}
			BBL senderPoint = new BBL();
			senderPoint.Y(key, false);
			BBL privateKey = new BBL();
			JzK ownKey = (JzK)egw.R(cert);
			privateKey.Y(ownKey, true);
			byte[] derivedMasterKeyBytes = this.DeriveKey(privateKey, senderPoint, encryptedKey.d,
			                                              algorithm, encryptedKey.t, encryptedKey.u);
			edM keyEncryptionKeyBytes = new edM();
			if (IsAesKeyWrap(encryptedKey.d)) {
				JrP keyWrap = new JrP();
				byte[] cipherBytes = ewa.t(encryptedKey.j);
				try {
					keyEncryptionKeyBytes.B(keyWrap.i(derivedMasterKeyBytes, cipherBytes, 0, cipherBytes.Length));
				} catch (System.Exception) {
					// Any unwrap exception becomes error 712, so a wrong derived key or damaged
					// cipher value is reported the same way.
					this.Fail(712, "Error decrypting: Failed to unwrap AES key.");
				}
			} else {
				keyEncryptionKeyBytes.B(derivedMasterKeyBytes);
			}
			outputKeyBytes.E(keyEncryptionKeyBytes);
		}

		/// <summary>
		/// Collects what DecryptKey needs from the EncryptedKey at path. The key-wrap form is
		/// reparsed by BxB, while the RSA form takes OAEPparams, the MGF algorithm and DigestMethod
		/// from EncryptionMethod.
		/// </summary>
		private Bxe ReadEncryptedKey(eix reader, string path) {
			reader.Gz(path);
			eig encKeyNode = reader.hj();
			eig encMethodNode = BxP.P(encKeyNode, "EncryptionMethod", XmlEncNs);
			string encryptSrcAlgo = BxP.F(encMethodNode, "Algorithm");
			this.LogDebug("Algorithm: " + encryptSrcAlgo);
			Bxe keyInfo = new Bxe();
			if (IsAesKeyWrap(encryptSrcAlgo)) {
				string keyString = reader.hp();
				BxB parser = new BxB(null, new object());
				parser.Gl(true);
				parser.Gu(keyString);
				keyInfo = parser.j;
			} else {
				string oaep = BxP.t(encMethodNode, "OAEPparams", XmlEncNs);
				edM oaepParams = new edM();
				if (!ewa.lP(oaep)) {
					this.LogDebug("OAEPparaams: " + oaep);
					oaepParams.E(oaep);
					oaepParams.S();
					oaepParams.dj();
				}
				keyInfo.w = oaepParams.j();
				// Get RSA-OAEP MGF Digest Algo; it's optional;
				string rsaOAEPMGFDigest = BxP.t(encMethodNode, "MGF", XmlEnc11Ns, "Algorithm");
				// For both RSA-OAEP URIs a missing MGF defaults to the mgf1sha1 URI.
				if (encryptSrcAlgo.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") ||
				    encryptSrcAlgo.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep")) {
					if (ewa.lP(rsaOAEPMGFDigest)) {
						rsaOAEPMGFDigest = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
					}
					this.LogDebug("MGF:" + rsaOAEPMGFDigest);
				}
				keyInfo.r = rsaOAEPMGFDigest;
				string keyDigestAlgo = BxP.t(encMethodNode, "DigestMethod", XmlDsigNs, "Algorithm");
				this.LogDebug("DigestMethod: " + keyDigestAlgo);
				keyInfo.Y = keyDigestAlgo;
			}

			// The CipherValue read here is stored in j for both forms, replacing any value BxB
			// set.
			eig keyHolderNode = BxP.P(encKeyNode, "CipherValue", XmlEncNs);
			string keyValue = BxP.t(keyHolderNode, "CipherValue", XmlEncNs);
			this.LogDebug("CipherValue: " + keyValue);
			keyInfo.j = keyValue;
			return keyInfo;
		}

		/// <summary>
		/// Validates the incoming UsernameToken and throws when it is missing, lacks a Password,
		/// has an unsupported Nonce encoding or is rejected.
		/// </summary>
		private void VerifyUsernameToken() {
			if (!(this.usernameTokenPath.n() > 0)) {
				return;
			}
			string nsvalue = WsseNs;
			// The token is looked up in the WSS 1.0 namespace first and then in 1.1; the namespace
			// found is used for all of its children.
			eig tokenNode = BxP.P(this.soapReader.Gc(this.usernameTokenPath.j()), "UsernameToken", nsvalue);
			if (tokenNode == null) {
				nsvalue = Wsse11Ns;
				tokenNode = BxP.P(this.soapReader.Gc(this.usernameTokenPath.j()), "UsernameToken", nsvalue);
			}
			if (tokenNode == null) {
				this.Fail(1201, "UsernameToken not found.");
			}
			string user = BxP.t(tokenNode, "Username", nsvalue);
			eig passwordNode = BxP.P(tokenNode, "Password", nsvalue);
			if (passwordNode == null) {
				this.Fail(1201, "Password node not found.");
			}

			// A missing or empty Nonce leaves nonce as the empty array, and the digest is then
			// computed from Created and the password only.
			eig nonceNode = BxP.P(tokenNode, "Nonce", nsvalue);
			byte[] nonce = ewY.h;
			if (nonceNode != null) {
				string nonceVal = BxP.t(tokenNode, "Nonce", nsvalue);
				if (!ewa.lP(nonceVal)) {
					string encodingType = BxP.F(nonceNode, "EncodingType");
					if (ewa.UT(encodingType, "")) {
						nonce = ewa.t(nonceVal);
					} else {
						this.Fail(1201, "Not supported nonce encoding type:" + encodingType);
					}
				}
			}

			string passwordTypeValue = BxP.F(passwordNode, "Type");
			string passwordVal = BxP.t(tokenNode, "Password", nsvalue);
			string[] passwords = new string[] {
				passwordVal
			};
			bool[] accepted = new bool[1];
			// The handler receives the password in a one-element array and a one-element accepted
			// flag, and may change either; without a handler accepted stays false.
			this.FireUserAuth(user, passwords, passwordTypeValue, accepted);
			string reason = "UsernameToken not accepted.";
			// In this branch the handler's verdict is replaced: the digest is recomputed from
			// passwords[0], so a handler must place the clear-text password there, and the result
			// is compared with the received value.
			if (ewa.UT(passwordTypeValue, "")) {
				string created = BxP.t(tokenNode, "Created", WsuNs);
				edM digest = new edM();
				try {
					ComputePasswordDigest(nonce, created, passwords[0], digest);
				} catch (System.Security.Cryptography.CryptographicException) {
					this.Fail(1237, "Cannot calculate password digest.");
				}
				accepted[0] = digest.ToString().Equals(passwordVal);
				reason = "Password digest does not match, probably the password is incorrect.";
			}
			if (!accepted[0]) {
				this.Fail(1242, reason);
			}
		}

		/// <summary>
		/// Recursively decrypts every EncryptedData below itemXpath, depth first. Each decryption
		/// rewrites soapContent and reparses it, so the child scan restarts until a full pass finds
		/// nothing. Returns the inner content of itemXpath when anything was decrypted, otherwise
		/// an empty string.
		/// </summary>
		private string DecryptElementTree(string itemXpath) {
			if (!this.soapReader.Gx(itemXpath)) {
				return "";
			}
			bool decrypted = false;
			bool done = false;
			do {
				done = false;
				this.soapReader.Gz(itemXpath);
				for (int index = 0; index < this.soapReader.hT(); index++) {
					eig element = (eig)this.soapReader.cz()[index];
					if (element.X("EncryptedData")) {
						if (!(this.logLevel < 2)) {
							this.LogDebug("Found:" + element.fI());
						}
						int start = element.X();
						int end = element.w();
						if (!(this.logLevel < 2)) {
							this.LogDebug("Before decrypt:" + element.fI() + ":" +
							              this.soapReader.Y(start, end));
						}
						string plain = this.DecryptData(element);
						if (!(this.logLevel < 2)) {
							this.LogDebug("After decrypt:" + element.fI() + ":" + plain);
						}
						string totalRequest = this.soapContent.t();
						// string.Replace swaps every occurrence of the element's exact text in the
						// document for the decrypted text.
						totalRequest = totalRequest.Replace(this.soapReader.Y(start, end), plain);
						this.soapContent.Tx(totalRequest);
						this.messageDecrypted = true;
						this.LoadSoapContent();
						done = true;
						decrypted = true;
						break;
					}
					// After a descendant changed, the document was reparsed inside the recursive
					// call, so the scan at this level is restarted as well.
					string childResult = this.DecryptElementTree(element.fI());
					if (!ewa.lP(childResult)) {
						this.messageDecrypted = true;
						done = true;
						decrypted = true;
						break;
					}
					this.soapReader.Gz(itemXpath);
				}
			} while (done);
			if (decrypted) {
				this.soapReader.Gz(itemXpath);
				return this.soapReader.hp();
			}
			return "";
		}
		/// <summary>
		/// Decrypts all elements matching the XPath one at a time; each pass removes the matched
		/// element from the text and reparses, which is what lets the loop end.
		/// </summary>
		private void DecryptElements(string itemXpath) {
			while (true) {
				if (!this.soapReader.Gx(itemXpath)) {
					break;
				}
				eig element = this.soapReader.Gc(itemXpath);
				this.LogDebug("Decrypt " + element.fI());
				string plain = this.DecryptData(element);
				string totalRequest = this.soapContent.t();
				totalRequest = totalRequest.Replace(this.soapReader.Y(element.X(), element.w()), plain);
				this.soapContent.Tx(totalRequest);
				this.messageDecrypted = true;
				this.LoadSoapContent();
			}
		}

		/// <summary>
		/// Processes an incoming message after D. Order matters: the UsernameToken is checked,
		/// tokens and EncryptedKeys are collected, encrypted content is decrypted, and only then
		/// are Signatures verified, so digests are computed over the decrypted text. Without a
		/// Security path it stops after the UsernameToken.
		/// </summary>
		public void ox() {
			if (this.usernameTokenPath.n() > 0) {
				this.VerifyUsernameToken();
			}
			if (!(this.securityPath.n() > 0)) {
				return;
			}
			this.tokenIds.Clear();
			this.tokenValueTypes.Clear();
			this.tokenValues.Clear();
			// Collect all BinarySecurityTokens.
			Bha keyElements = BxP.F(this.soapReader.Gc(this.securityPath.j()), "BinarySecurityToken", WsseNs);
			for (int index = 0; index < keyElements.Count; index++) {
				eig token = (eig)keyElements[index];
				this.tokenIds.Add(BxP.q(token, "Id", WsuNs));
				this.tokenValueTypes.Add(BxP.F(token, "ValueType"));
				this.tokenValues.Add(token.fr());
			}
			this.encryptedKeyIds.Clear();
			this.decryptedKeys.Clear();
			this.encryptedKeyPaths.Clear();
			// Collect all EncryptedKeys; they are decrypted on demand.
			Bha encryptedKeyElements = BxP.F(this.soapReader.Gc(this.securityPath.j()), "EncryptedKey", XmlEncNs);
			for (int encIndex = 0; encIndex < encryptedKeyElements.Count; encIndex++) {
				eig keyNode = (eig)encryptedKeyElements[encIndex];
				string path = this.securityPath.j() + "/EncryptedKey[" + (encIndex + 1).ToString() + "]";
				this.encryptedKeyPaths.Add(path);
				this.encryptedKeyIds.Add(BxP.F(keyNode, "Id"));
				this.decryptedKeys.Add(null);
			}

			if (!ewa.lP(this.requiredElement)) {
				if (!this.soapReader.Gx(this.requiredElement)) {
					this.LogDebug("The " + this.requiredElement + "is not found, let's try decrypt it");
					string parentPath = this.requiredElement;
					int slash = parentPath.LastIndexOf("/", System.StringComparison.Ordinal);
					// Trailing slashes are removed before taking the parent, so
					// "/Envelope/Body/Order/" yields parent "/Envelope/Body", and EncryptedData
					// there is decrypted to reveal the required element.
					while (slash == parentPath.Length - 1) {
						parentPath = ewa.Bl(parentPath, 0, slash);
						slash = parentPath.LastIndexOf("/", System.StringComparison.Ordinal);
					}
					string parent = "";
					if (slash >= 0) {
						parent = ewa.Bl(parentPath, 0, slash);
					}
					if (!ewa.lP(parent)) {
						this.DecryptElements(parent + "/EncryptedData");
						if (!this.soapReader.Gx(this.requiredElement)) {
							this.LogDebug("Cannot decrypt for " + this.requiredElement + " node");
							throw new ewr(1201, "There is no " + this.requiredElement + " element.");
						}
					}
				}
				string decryptedHeader = this.DecryptElementTree(this.requiredElement);
				if (!(this.logLevel < 2)) {
					this.LogDebug("decryptedHeader:" + decryptedHeader);
				}
			}

			// Top-level, body-level and Security-level EncryptedData are decrypted in this order,
			// each loop reparsing after every element.
			this.DecryptElements("/Envelope/EncryptedData");
			this.DecryptElements("/Envelope/Body/EncryptedData");
			this.DecryptElements(this.securityPath.j() + "/EncryptedData");
			if (!(this.logLevel < 2)) {
				this.logFile.i(".decrypted", this.soapContent.V());
			}
			// Check the message integrity.
			this.soapReader.Gz(this.securityPath.j());
			this.securityElements.Clear();
			int cindex = 0;
			// Signatures are numbered 1, 2, ... among Signature siblings only, matching the XPath
			// position used to find each SignedInfo.
			for (int childIndex = 0; childIndex < this.soapReader.hT(); childIndex++) {
				eig item = (eig)this.soapReader.cz()[childIndex];
				if (item.X("Signature")) {
					cindex++;
					string path2Sign = this.securityPath.j() + "/Signature[" + cindex.ToString() + "]";
					this.VerifySignature(item, path2Sign);
					this.signatureVerified = true;
				} else if (!item.X("BinarySecurityToken") && !item.X("EncryptedKey") && !item.X("EncryptedData")) {
					this.securityElements.Add(this.soapReader.Y(item.X(), item.w()));
				}
			}
		}
		/// <summary>
		/// Looks up a part by id among the root part, the parts already read and then new parts
		/// read from the stream. Each earlier part's body must be read fully before the next header
		/// can be reached, which is why unfinished parts are completed here.
		/// </summary>
		public Btr fZ(string id) {
			if (this.rootPart != null && this.rootPart.R(id)) {
				return this.rootPart;
			}
			for (int index = 0; index < this.parts.Count; index++) {
				Btr b = (Btr)this.parts[index];
				if (b.R(id)) {
					return b;
				}
				if (!b.u()) {
					try {
						Y(b, this.multipartReader, this.boundary);
					} catch (System.IO.IOException e) {
						this.FailWith(1224, e);
					}
				}
			}
			// Parts are read from the stream until one matches id or ReadNextPartHeaders reports
			// the end, in which case null is returned.
			while (true) {
				Btr p = null;
				try {
					p = new Btr();
					p.j(this.workDirectory.j());
				} catch (System.IO.IOException e) {
					this.FailWith(1224, e);
				}
				if (!this.ReadNextPartHeaders() || !this.ReadPartHeaders(p)) {
					break;
				}
				try {
					Y(p, this.multipartReader, this.boundary);
				} catch (System.IO.IOException e) {
					this.FailWith(1224, e);
				}
				// The part matching startId is kept out of parts when no root part exists yet,
				// because D stores it as rootPart.
				if (this.rootPart != null || !p.R(this.startId.j())) {
					this.parts.Add(p);
				}
				if (p.R(id)) {
					return p;
				}
			}
			return null;
		}
		public string ov() {
			return this.soapHeaderContent.t();
		}
		/// <summary>
		/// Stores the header payload and sets soapHeaderId from the root element's Id, ID or id
		/// attribute, checked in that order; an empty value leaves soapHeaderId unchanged.
		/// </summary>
		public void eX(string v) {
			this.soapHeaderContent.Td(this.charset);
			this.soapHeaderContent.Tx(v);
			if (!ewa.lP(v)) {
				eix tmp = new eix(null, new object());
				tmp.Gl(true);
				tmp.Gu(v);
				string id = BxP.F(tmp.Gc("/"), "Id");
				if (ewa.lP(id)) {
					id = BxP.F(tmp.Gc("/"), "ID");
				}
				if (ewa.lP(id)) {
					id = BxP.F(tmp.Gc("/"), "id");
				}
				this.eM(id);
			}
		}
		public byte[] on() {
			return this.soapBodyContent.V();
		}
		public void ew(string v) {
			this.soapBodyContent.Td(this.charset);
			this.soapBodyContent.Tx(v);
		}
		public void en(byte[] s) {
			this.soapBodyContent.Td(this.charset);
			this.soapBodyContent.Tr(s);
		}
		public void eC(edM m) {
			m.ag(this.securityPath);
		}
		public void ej(string v) {
			this.workDirectory.E(v);
		}
		public string oS() {
			return this.soapHeaderId.j();
		}
		public void eM(string v) {
			this.soapHeaderId.E(v);
		}
		public string oT() {
			return this.soapPrefix;
		}
		public void eS(string v) {
			this.soapPrefix = v;
		}
		public int oB() {
			return this.soapVersion;
		}
		public void et(int v) {
			this.soapVersion = v;
		}
		/// <summary>
		/// A URI is stored as given; other names are mapped through BBY.M, whose result is stored
		/// even when it is empty.
		/// </summary>
		public void eu(string v) {
			if (v.StartsWith("http://", System.StringComparison.Ordinal)) {
				this.digestAlgorithm = v;
			} else {
				edM digestUri = new edM();
				BBY dig = new BBY(null, new object());
				dig.M(v, digestUri);
				this.digestAlgorithm = digestUri.j();
			}
		}
		public string oQ() {
			return this.signatureAlgorithm;
		}
		/// <summary>
		/// Short names are lower-cased and mapped to RSA names before the URI lookup, for example
		/// "SHA-256" becomes "sha-256", then "RSA-SHA256", then the mapper's URI. Names that match
		/// no branch go to the mapper in lower case, and an empty result throws 601.
		/// </summary>
		public void eg(string v) {
			string algorithm = v;
			if (algorithm.StartsWith("http://", System.StringComparison.Ordinal)) {
				this.signatureAlgorithm = algorithm;
			} else {
				algorithm = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (algorithm.Equals("")) {
					algorithm = "";
				} else if (algorithm.Equals("sha1") || algorithm.Equals("sha-1") || algorithm.Equals("1.3.14.3.2.26")) {
					algorithm = "RSA-SHA1";
				} else if (algorithm.Equals("md5") || algorithm.Equals("1.2.840.113549.2.5")) {
					algorithm = "RSA-MD5";
				} else if (algorithm.Equals("sha-256") || algorithm.Equals("sha256") || algorithm.Equals("2.16.840.1.101.3.4.2.1")) {
					algorithm = "RSA-SHA256";
				} else if (algorithm.Equals("sha-384") || algorithm.Equals("sha384") || algorithm.Equals("2.16.840.1.101.3.4.2.2")) {
					algorithm = "RSA-SHA384";
				} else if (algorithm.Equals("sha-512") || algorithm.Equals("sha512") || algorithm.Equals("2.16.840.1.101.3.4.2.3")) {
					algorithm = "RSA-SHA512";
				} else if (algorithm.Equals("sha-224") || algorithm.Equals("sha224") || algorithm.Equals("2.16.840.1.101.3.4.2.4")) {
					algorithm = "RSA-SHA224";
				}
				edM algorithmUri = new edM();
				BBY mapper = new BBY(null, new object());
				mapper.w(algorithm, algorithmUri);
				if (algorithmUri.n() == 0) {
					// Not able to determine the output algorithm.
					throw new ewr(601, "Unsupported signature algorithm.");
				}
				this.signatureAlgorithm = algorithmUri.j();
			}
		}
		public etP oG() {
			return this.signingCert;
		}
		public void eL(etP v) {
			this.signingCert = v;
		}
		public bool oY() {
			return this.encryptSoapHeader;
		}
		public bool oR() {
			return this.encryptSoapBodyPayload;
		}

		/// <summary>
		/// Locates the element with Id equal to refId, or id when that finds nothing, transforms it
		/// with the given canonicalization and prefix list, and digests it with the algorithm named
		/// after '#' in digestMethod. A cryptographic failure throws 1237.
		/// </summary>
		private string ComputeReferenceDigest(string document, string refId, string transform, string prefixes,
		                                      string digestMethod, string rootPrefix, string rootNamespace) {
			this.LogDebug("RefDigest, rid=" + refId);
			this.LogDebug("RefDigest, transform=" + transform);
			this.LogDebug("RefDigest, pref=" + prefixes);
			string tmpDoc = BxP.E(document, "@Id=" + refId, transform, prefixes);
			if (ewa.lP(tmpDoc)) {
				tmpDoc = BxP.E(document, "@id=" + refId, transform, prefixes);
			}
			this.LogDebug("RefDigest, transformedref=" + tmpDoc);
			string digest = null;
			try {
				digest = BxP.V(ewa.UF(tmpDoc, this.charset),
				               ewa.UM(digestMethod, digestMethod.IndexOf('#') + 1));
			} catch (System.Security.Cryptography.CryptographicException e) {
				this.FailWith(1237, e);
			}
			this.LogDebug("RefDigest, hash=" + digest);
			return digest;
		}

		/// <summary>
		/// Canonicalizes the SignedInfo under signaturePath in soapContent. With an empty
		/// signMethod the canonical text itself is returned for verification; otherwise it is
		/// signed with cert, and failures throw 1233.
		/// </summary>
		private string TransformSignedInfo(string transform, string prefixes, string signaturePath, string signMethod, etP cert) {
			this.LogDebug("TransformSignature, transform=" + transform);
			this.LogDebug("TransformSignature, pref=" + prefixes);
			string transformed = null;
			this.LogDebug("TransformSignature, path2Signature=" + signaturePath);
			this.LogDebug("TransformSignature, signMethod=" + signMethod);
			transformed = BxP.E(this.soapContent.t(), signaturePath + "/SignedInfo", transform, prefixes);
			this.LogDebug("TransformSignature, tranformedSig=" + transformed);
			if (ewa.lP(signMethod)) {
				return transformed;
			} else {
				try {
					return BxP.o(transformed, cert, signMethod);
				} catch (System.Exception e) {
					this.FailWith(1233, e);
					return "";
				}
			}
		}

		/// <summary>
		/// Digest input is the nonce bytes, then Created, then the password, hashed with SHA1; the
		/// same order is used when building and checking a token.
		/// </summary>
		private static void ComputePasswordDigest(byte[] nonce, string created, string secret, edM result) {
			edM digestInput = new edM();
			digestInput.a(nonce);
			digestInput.a(ewa.Bh(created));
			digestInput.a(ewa.Bh(secret));
			result.E(BxP.V(digestInput.Y(), "SHA1"));
		}

		private void WriteUsernameToken(edM output) {
			output.M(BxP.S("<{0}:UsernameToken {1}:Id=\"{2}\">", this.wssePrefix, this.wsuPrefix, BxP.g()));
			if (!ewa.lP(this.oC())) {
				output.M(BxP.BB("<{0}:Username>{1}</{0}:Username>", this.wssePrefix, this.oC()));
			}
			string passwordValue = this.oD();
			string typeUri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";
			// For a digest password, 16 bytes from JzP.ci form the Nonce when usePasswordNonce is
			// set, and the Created value is written first because the digest covers it.
			if (this.passwordType == 0) {
				typeUri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
				byte[] nonce = ewY.h;
				if (this.usePasswordNonce) {
					nonce = JzP.ci(16);
					string base64Nonce = ewa.g(nonce);
					output.M(BxP.S("<{0}:Nonce EncodingType=\"{1}\">{2}</{0}:Nonce>",
					               this.wssePrefix, Base64BinaryEncoding, base64Nonce));
				}
				string created = BxP.L();
				output.M(BxP.BB("<{0}:Created>{1}</{0}:Created>", this.wsuPrefix, created));
				try {
					edM digest = new edM();
					ComputePasswordDigest(nonce, created, passwordValue, digest);
					passwordValue = digest.j();
				} catch (System.Security.Cryptography.CryptographicException e) {
					this.FailWith(1237, e);
				}
			}
			output.M(BxP.S("<{0}:Password Type=\"{1}\">{2}</{0}:Password>", this.wssePrefix, typeUri, passwordValue));
			output.M(BxP.P("</{0}:UsernameToken>", this.wssePrefix));
		}

		/// <summary>
		/// Writes the envelope and is called twice per message. The first call, with no bodyId,
		/// writes the plain envelope, computes every digest on it, builds the signature, encryption
		/// and token XML, and calls itself with that Security XML and the same header and body ids.
		/// The second call writes the final envelope and fills in the SignatureValue.
		/// </summary>
		private void BuildMessage(string securityHeader, string encryptedHeader, string encryptedBody,
		                          string headerId, string bodyId) {
			BxJ output = new BxJ(this.workDirectory.j(), "");
			this.soapWriter.w(output.M());
			this.soapWriter.w("1.0", true, false);
			if (ewa.lP(this.soapPrefix)) {
				this.eS("soapenv");
			}
			// mustUnderstand is "1" for SOAP 1.1 and "true" otherwise.
			string mustUnderstand = "true";
			if (this.soapVersion == 1) {
				mustUnderstand = "1";
			}
			string securityBegin = BxP.x("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\" >",
			                             WsseNs, WsuNs, this.soapPrefix, this.wssePrefix, this.wsuPrefix, mustUnderstand);
			// Only the UsernameToken section uses the Security element carrying actor; signature
			// and encryption content always go into securityBeginPlain without a role.
			if (!ewa.lP(this.actor)) {
				securityBegin = BxP.x("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\" {2}:" +
				                      (this.soapVersion == 1 ? "actor" : "role") + "=\"" + this.actor + "\">",
				                      WsseNs, WsuNs, this.soapPrefix, this.wssePrefix, this.wsuPrefix, mustUnderstand);
			}
			string securityBeginPlain = BxP.x("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\">",
			                                  WsseNs, WsuNs, this.soapPrefix, this.wssePrefix, this.wsuPrefix, mustUnderstand);
			string securityEnd = "</" + this.wssePrefix + ":Security>";
			string envelopeNs = this.soapVersion == 2 ? Soap12Ns : Soap11Ns;

			this.soapWriter.B(this.soapPrefix + ":Envelope", envelopeNs);
			this.soapWriter.Y("xmlns:xsd", "", "http://www.w3.org/1999/XMLSchema");
			this.soapWriter.Y("xmlns:xsi", "", "http://www.w3.org/1999/XMLSchema-instance");
			this.soapWriter.Y("xmlns:ds", "", XmlDsigNs);
			this.soapWriter.Y("xmlns:xenc", "", XmlEncNs);

			this.soapWriter.B(this.soapPrefix + ":Header", envelopeNs);
			// A missing header id is generated here and passed on to the second call, so the id
			// the digests refer to stays the same.
			if (ewa.lP(headerId)) {
				headerId = BxP.g();
			}
			this.soapWriter.Y(this.wsuPrefix + ":Id", WsuNs, headerId);
			if (!ewa.lP(securityHeader)) {
				this.soapWriter.o(securityHeader);
			}
			if (!ewa.lP(encryptedHeader)) {
				this.soapWriter.o(encryptedHeader);
			} else if (this.soapHeaderContent.j() > 0) {
				this.soapWriter.o(BxP.g(this.soapHeaderContent.t(), "/", true));
			}
			this.soapWriter.n();
			// </soapenv:Header>
			this.soapWriter.B(this.soapPrefix + ":Body", envelopeNs);
			// A null bodyId marks the first call; the generated id is passed to the second call,
			// so the body keeps the same wsu:Id that was digested.
			bool firstPass = false;
			if (ewa.lP(bodyId)) {
				bodyId = BxP.g();
				firstPass = true;
			}
			etP firstCert = this.GetSigningCertificate();
			bool hasBodyChildId = !ewa.lP(this.signingBodyChildId);
			bool writeBodyId = true;
			if (this.excludeBodyIdForUnsignedMsg && (hasBodyChildId || firstCert == null)) {
				writeBodyId = false;
			}
			if (writeBodyId) {
				this.soapWriter.Y(this.wsuPrefix + ":Id", WsuNs, bodyId);
			}
			if (!ewa.lP(encryptedBody)) {
				this.soapWriter.o(encryptedBody);
			} else if (this.soapBodyContent.j() > 0) {
				this.soapWriter.o(BxP.g(this.soapBodyContent.t(), "/", true));
			}
			this.soapWriter.n();
			this.soapWriter.n();
			// </soapenv:Envelope>
			this.soapWriter.j();
			// The written envelope replaces soapContent, which is what the digests and the final
			// message are read from.
			this.soapContent.B();
			this.soapContent.Td(this.charset);
			output.R(this.soapContent);
			output.E();

			// Second call: the text is reparsed, and if a Signature is present its SignedInfo is
			// canonicalized and signed, and the result is spliced in.
			if (!firstPass) {
				this.soapReader.dc();
				this.soapReader.Gl(true);
				this.soapReader.vd(this.soapContent.t());
				this.LogDebug("WSSE Header:");
				this.LogDebug(securityHeader);
				string signaturePath = "/Envelope/Header/Security/Signature";
				if (this.soapReader.Gx(signaturePath)) {
					string prefixes = this.inclusiveNamespaces;
					if (!ewa.lP(this.inclusiveNamespaces)) {
						prefixes += " ";
					}
					// The prefix list is any inclusiveNamespaces plus the SOAP prefix and "xsd
					// xsi", for example "ns1 soapenv xsd xsi", or empty when
					// buildInclusiveNamespaces is false.
					prefixes = prefixes + this.soapPrefix + " xsd xsi";
					if (!this.buildInclusiveNamespaces) {
						prefixes = "";
					}
					string signatureValue = this.TransformSignedInfo(ExcC14nNs, prefixes, signaturePath,
					                                                 this.signatureAlgorithm, firstCert);
					// Now set the SignatureValue.
					eig signValueNode = this.soapReader.Gc(signaturePath + "/SignatureValue");
					edB signedContent = new edB();
					signedContent.Td(this.charset);
					// The new text is the document up to signValueNode.C(), then the computed
					// value, then the document from signValueNode.n() onward, and it is reparsed
					// so later reads see it.
					signedContent.Tx(this.soapReader.Y(0, signValueNode.C()));
					signedContent.TJ(signatureValue);
					string content = this.soapContent.t();
					signedContent.TJ(this.soapReader.Y(signValueNode.n(), content.Length));
					this.soapContent = signedContent;
					this.soapReader.dc();
					this.soapReader.Gl(true);
					this.soapReader.vd(this.soapContent.t());
				}
				this.LogInfo("Root Soap:");
				this.LogInfo(this.soapContent.t());
				if (this.vj("OutgoingMessage")) {
					this.logFile.i(".oeb", this.soapContent.V());
				}
				return;
			}

			this.LogDebug("Raw soap content:");
			this.LogDebug(this.soapContent.t());
			this.tokenIds.Clear();
			this.tokenValueTypes.Clear();
			this.tokenValues.Clear();

			string timestamp = "";
			string timestampId = "";
			// The Timestamp is created in the first call but written only in the second, so its
			// digest is computed on a copy of the envelope with the Timestamp's Security element
			// placed under the Header.
			if (this.timestampTtl > 0) {
				timestampId = BxP.g();
				timestamp = BxP.BA(this.timestampTtl, this.wsuPrefix, timestampId);
			}

			string signature = null;
			Bha references = new Bha();
			int signingTokenIndex = -1;
			if (firstCert != null) {
				string transform = ExcC14nNs;
				if (!ewa.lP(timestamp) && this.signTimestamp) {
					string prefixes = "xsd xsi";
					if (!this.buildInclusiveNamespaces) {
						prefixes = "";
					}
					string securityWithTimestamp = securityBeginPlain + timestamp + securityEnd;
					string document = BxP.B(this.soapContent.P(), "/Envelope/Header", securityWithTimestamp);
					string digest = this.ComputeReferenceDigest(document, timestampId, transform, prefixes,
					                                            this.digestAlgorithm, this.soapPrefix, envelopeNs);
					references.Add(BxP.i("#" + timestampId, transform, prefixes, this.digestAlgorithm, digest));
				}
				// The header payload is referenced through soapHeaderId, which eX took from the
				// payload's own Id.
				if (this.signSoapHeaderPayload && this.soapHeaderContent.j() > 0) {
					string prefixes = "xsd xsi";
					if (!this.buildInclusiveNamespaces) {
						prefixes = "";
					}
					string soapHeaderRefId = this.oS();
					string digest = this.ComputeReferenceDigest(this.soapContent.t(), soapHeaderRefId, transform, prefixes,
					                                            this.digestAlgorithm, this.soapPrefix, envelopeNs);
					references.Add(BxP.i("#" + soapHeaderRefId, transform, prefixes, this.digestAlgorithm, digest));
				}
				string bodyPrefixes = this.inclusiveNamespaces;
				if (!ewa.lP(this.inclusiveNamespaces)) {
					bodyPrefixes += " ";
				}
				bodyPrefixes += "xsd xsi";
				if (!this.buildInclusiveNamespaces) {
					bodyPrefixes = "";
				}
				// The body reference points at signingBodyChildId when one is set, otherwise at
				// the Body's own wsu:Id; with a signing certificate it is always added, so
				// references is non-empty exactly when a signature is made.
				string bodyRefId = this.signingBodyChildId;
				if (!hasBodyChildId) {
					bodyRefId = bodyId;
				}
				string bodyDigest = this.ComputeReferenceDigest(this.soapContent.t(), bodyRefId, transform, bodyPrefixes,
				                                                this.digestAlgorithm, this.soapPrefix, envelopeNs);
				references.Add(BxP.i("#" + bodyRefId, transform, bodyPrefixes, this.digestAlgorithm, bodyDigest));
				// Attachments to sign.
				for (int index = 0; index < this.parts.Count; index++) {
					Btr p = (Btr)this.parts[index];
					// Parts flagged by uu() are digested and referenced as "cid:" plus their
					// content id, then marked with Fh(true); without a signing certificate all
					// parts get Fh(false).
					if (p.uu()) {
						edM contentId = new edM();
						p.k(contentId);
						p.u(ewa.UM(this.digestAlgorithm,
						           this.digestAlgorithm.IndexOf("#", System.StringComparison.Ordinal) + 1));
						edM contents = new edM();
						try {
							p.j(this.workDirectory.j());
							p.i(contents, true, null, !this.attachmentFlag);
						} catch (System.IO.IOException e) {
							this.FailWith(1224, e);
						}
						references.Add(BxP.i("cid:" + contentId.j(), p.Y(), "", this.digestAlgorithm,
						                     ewa.g(contents.Y())));
						p.Fh(true);
					}
				}
				// Other security header elements to sign.
				for (int index = 0; index < this.securityElements.Count; index++) {
					string element = (string)this.securityElements[index];
					if (ewa.lP(element)) {
						continue;
					}
					eix elementReader = new eix(null, vdz);
					elementReader.Gl(true);
					elementReader.Gu(element);
					string elementId = BxP.F(elementReader.Gc("/"), "Id");
					// A security element without an Id gets a generated wsu:Id, and the updated
					// XML replaces the stored entry so the written element matches the digest.
					if (ewa.lP(elementId)) {
						elementId = BxP.g();
						element = BxP.D(element, "/", "Id", WsuNs, "wsu", elementId);
						this.securityElements.o(element, index);
					}
					string prefixes = "xsd xsi";
					if (!this.buildInclusiveNamespaces) {
						prefixes = "";
					}
					string digest = this.ComputeReferenceDigest(element, elementId, transform, prefixes,
					                                            this.digestAlgorithm, this.soapPrefix, envelopeNs);
					references.Add(BxP.i("#" + elementId, transform, prefixes, this.digestAlgorithm, digest));
				}
			} else {
				for (int index = 0; index < this.parts.Count; index++) {
					Btr p = (Btr)this.parts[index];
					p.Fh(false);
				}
			}

			if (references.Count > 0) {
				string keyInfoId = BxP.g();
				string tokenReferenceId = "STR-" + BxP.g();
				string tokenId = "";
				// Format 1 or 3 adds a BinarySecurityToken for the signer, and its index is kept
				// so the token is written just before the Signature; other formats add no token.
				if (this.n() == 1) {
					tokenId = BxP.g();
					this.AddSecurityToken(tokenId, X509v3Type, firstCert);
					signingTokenIndex = this.tokenIds.Count - 1;
				} else if (this.n() == 3) {
					tokenId = BxP.g();
					this.AddSecurityToken(tokenId, X509PkiPathType, firstCert);
					signingTokenIndex = this.tokenIds.Count - 1;
				}
				string keyInfo = BxP.v(this.n(), keyInfoId, tokenReferenceId, this.wssePrefix, this.wsuPrefix,
				                       firstCert, "#" + tokenId, this.normalizeIssuerSubject, this.tokenReferenceFlag);
				string signedInfoId = BxP.g();
				string prefixes = this.inclusiveNamespaces;
				if (!ewa.lP(this.inclusiveNamespaces)) {
					prefixes += " ";
				}
				prefixes = prefixes + this.soapPrefix + " xsd xsi";
				if (!this.buildInclusiveNamespaces) {
					prefixes = "";
				}
				signature = BxP.a(signedInfoId, ExcC14nNs, prefixes, this.signatureAlgorithm, references, "", keyInfo);
			}

			Bha encryptedAttachments = new Bha();
			Bha encryptedKeys = new Bha();
			Bha encryptedKeyTokenIndexes = new Bha();
			string encryptedHeaderData = null;
			string encryptedBodyData = null;
			// Only the first recipient certificate is used. One content key encrypts the header,
			// the body and every part flagged by uW(), and a single EncryptedKey lists all of
			// them.
			if (this.recipientCerts != null && this.recipientCerts.Count > 0) {
				bool encryptedAny = false;
				etP recipientCert = (etP)this.recipientCerts[0];
				edw contentKey = new edw();
				edw wrappedKey = new edw();
				BBL ephemeralKey = new BBL();
				try {
					this.GenerateKey(contentKey, recipientCert, wrappedKey, ephemeralKey);
					if (!(this.logLevel < 2)) {
						this.LogDebug("Generated symmetric key:" + ewa.Bt(contentKey.Or()));
					}
				} catch (System.Exception e) {
					this.FailWith(1235, e);
				}
				// The header is encrypted only when oY() is true, the body when
				// encryptSoapBodyPayload is set, and each only when its content is non-empty.
				if (this.oY() && this.soapHeaderContent.j() > 0) {
					encryptedHeaderData = BxP.j(ewa.UF(BxP.g(this.soapHeaderContent.t(), "/", true), this.charset),
					                            this.encryptionAlgorithm, contentKey);
					encryptedAny = true;
				}
				if (this.oR() && this.soapBodyContent.j() > 0) {
					encryptedBodyData = BxP.j(ewa.UF(BxP.g(this.soapBodyContent.t(), "/", true), this.charset),
					                          this.encryptionAlgorithm, contentKey);
					encryptedAny = true;
				}
				for (int index = 0; index < this.parts.Count; index++) {
					Btr p = (Btr)this.parts[index];
					if (p.uW()) {
						try {
							p.S(contentKey, this.encryptionAlgorithm);
						} catch (System.IO.IOException e) {
							this.FailWith(1224, e);
						}
						encryptedAny = true;
					}
				}
				if (encryptedAny) {
					string encryptedKeyId = BxP.g();
					List<string> dataReferences = new List<string>();
					if (!ewa.lP(encryptedHeaderData)) {
						string dataId = BxP.g();
						encryptedHeaderData = BxP.E(dataId, this.encryptionAlgorithm, "#" + encryptedKeyId,
						                            encryptedHeaderData, this.wssePrefix);
						dataReferences.Add("#" + dataId);
					}
					if (!ewa.lP(encryptedBodyData)) {
						string dataId = BxP.g();
						encryptedBodyData = BxP.E(dataId, this.encryptionAlgorithm, "#" + encryptedKeyId,
						                          encryptedBodyData, this.wssePrefix);
						dataReferences.Add("#" + dataId);
					}
					for (int index = 0; index < this.parts.Count; index++) {
						Btr p = (Btr)this.parts[index];
						if (p.uW()) {
							edM contentId = new edM();
							p.k(contentId);
							string dataId = BxP.g();
							edM contentType = new edM();
							p.a(contentType);
							string encryptedData = BxP.N(dataId, this.encryptionAlgorithm, "#" + encryptedKeyId,
							                             contentType.j(), "cid:" + contentId.j(),
							                             "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Ciphertext-Transform",
							                             this.wssePrefix);
							// After its EncryptedData entry is built with the original content
							// type, the part is relabelled as application/octet-stream.
							p.M("application/octet-stream");
							encryptedAttachments.Add(encryptedData);
							dataReferences.Add("#" + dataId);
						}
					}
					edM keyDigestMethod = new edM();
					string cipherKey = "";
					// With key wrap, the content key was already wrapped during GenerateKey;
					// otherwise it is RSA-encrypted to the recipient with the mapped digest, the
					// MGF and the OAEP parameters.
					if (IsAesKeyWrap(this.keyEncryptionAlgorithm)) {
						cipherKey = ewa.Bq(ewa.C(wrappedKey.Or(), false));
					} else {
						BMe digestMapper = new BMe();
						digestMapper.M(this.keyEncryptionDigestMethod, keyDigestMethod);
						if (keyDigestMethod.n() == 0) {
							keyDigestMethod.E("");
						}
						cipherKey = BxP.a(contentKey, this.keyEncryptionAlgorithm, keyDigestMethod.j(),
						                  this.keyEncryptionMgfMethod, recipientCert, this.keyEncryptionOaepParams);
					}
					string tokenReferenceId = "STR-" + BxP.g();
					string tokenId = "";
					// Format 1 or 3 adds a recipient BinarySecurityToken, and its index is
					// recorded so it is written just before the EncryptedKey.
					if (this.S() == 1) {
						tokenId = BxP.g();
						this.AddSecurityToken(tokenId, X509v3Type, recipientCert);
						encryptedKeyTokenIndexes.Add(this.tokenIds.Count - 1);
					} else if (this.S() == 3) {
						tokenId = BxP.g();
						this.AddSecurityToken(tokenId, X509PkiPathType, recipientCert);
						encryptedKeyTokenIndexes.Add(this.tokenIds.Count - 1);
					}
					string keyInfoId = BxP.g();
					if (IsAesKeyWrap(this.keyEncryptionAlgorithm)) {
						string encryptedKey = this.BuildAgreementEncryptedKey(encryptedKeyId, cipherKey, dataReferences,
						                                                      ephemeralKey, recipientCert);
						encryptedKeys.Add(encryptedKey);
					} else {
						string keyInfo = BxP.v(this.S(), keyInfoId, tokenReferenceId, this.wssePrefix, this.wsuPrefix,
						                       recipientCert, "#" + tokenId, this.normalizeIssuerSubject, this.tokenReferenceFlag);
						string encryptedKey = BxP.M(encryptedKeyId, this.keyEncryptionAlgorithm, keyDigestMethod.j(),
						                            this.keyEncryptionMgfMethod, cipherKey, dataReferences,
						                            this.keyEncryptionOaepParams, keyInfo);
						encryptedKeys.Add(encryptedKey);
					}
				}
			}

			edM usernameSection = new edM();
			// A UsernameToken is written when enabled or when a user name is set; an empty
			// password fails with 1241.
			if (this.oj() || !ewa.lP(this.oC())) {
				if (ewa.lP(this.oD())) {
					this.Fail(1241, "Password is empty.");
				}
				edM usernameToken = new edM();
				this.WriteUsernameToken(usernameToken);
				if (usernameToken.n() > 0) {
					usernameSection.M(securityBegin);
					usernameSection.M(usernameToken.j());
					usernameSection.M(securityEnd);
				}
			}
			edM security = new edM();
			bool hasSecurityContent = false;
			// Order inside the Security element: Timestamp, extra security elements, then each
			// token with its EncryptedKey, then encrypted attachment entries, then the signing
			// token and Signature.
			security.M(securityBeginPlain);
			if (!ewa.lP(timestamp)) {
				security.M(timestamp);
				hasSecurityContent = true;
			}
			for (int index = 0; index < this.securityElements.Count; index++) {
				string element = (string)this.securityElements[index];
				if (!ewa.lP(element)) {
					security.M(element);
					hasSecurityContent = true;
				}
			}
			if (encryptedKeys.Count > 0) {
				for (int index = 0; index < encryptedKeys.Count; index++) {
					if (encryptedKeyTokenIndexes.Count > 0) {
						int tokenIndex = 0;
						if (index < encryptedKeyTokenIndexes.Count) {
							tokenIndex = (int)encryptedKeyTokenIndexes[index];
						}
						if (tokenIndex >= 0 && tokenIndex < this.tokenIds.Count) {
							security.M(BxP.j((string)this.tokenIds[tokenIndex], this.wssePrefix, this.wsuPrefix,
							                 Base64BinaryEncoding, (string)this.tokenValueTypes[tokenIndex],
							                 (string)this.tokenValues[tokenIndex]));
						}
					}
					security.M(encryptedKeys[index].ToString());
					hasSecurityContent = true;
				}
			}
			if (encryptedAttachments.Count > 0) {
				for (int index = 0; index < encryptedAttachments.Count; index++) {
					security.M(encryptedAttachments[index].ToString());
					hasSecurityContent = true;
				}
			}
			if (!ewa.lP(signature)) {
				if (signingTokenIndex >= 0 && signingTokenIndex < this.tokenIds.Count) {
					security.M(BxP.j((string)this.tokenIds[signingTokenIndex], this.wssePrefix, this.wsuPrefix,
					                 Base64BinaryEncoding, (string)this.tokenValueTypes[signingTokenIndex],
					                 (string)this.tokenValues[signingTokenIndex]));
				}
				security.M(signature);
				hasSecurityContent = true;
			}
			security.M(securityEnd);
			// When only the opening and closing tags were written, security.k() is applied before
			// the UsernameToken section is appended.
			if (!hasSecurityContent) {
				security.k();
			}
			// The UsernameToken sits in its own Security element after the main one.
			security.M(usernameSection.j());
			this.BuildMessage(security.ToString(), encryptedHeaderData, encryptedBodyData, headerId, bodyId);
		}

		/// <summary>
		/// With a key agreement method set, the content key comes from ECDH agreement; otherwise
		/// BxP.j generates a key for the content algorithm.
		/// </summary>
		private void GenerateKey(edw contentKey, etP recipientCert, edw wrappedKey, BBL ephemeralKey) {
			if (!ewa.lP(this.keyAgreementMethod)) {
				this.GenerateAgreedKey(contentKey, recipientCert, wrappedKey, ephemeralKey);
			} else {
				BxP.j(this.encryptionAlgorithm, contentKey);
			}
		}
		private static int GetAesKeySize(string algorithm) {
			if (ewa.UT(algorithm, "")) {
				return 16;
			} else if (ewa.UT(algorithm, "")) {
				return 32;
			} else if (ewa.UT(algorithm, "")) {
				return 24;
			}
			return 0;
		}
		/// <summary>
		/// With key wrap the derived key must fit the wrap algorithm; otherwise it is used directly
		/// as the content key, so it takes the content algorithm's key length.
		/// </summary>
		private static int GetKeyLength(string keyWrapAlgorithm, string contentAlgorithm) {
			if (IsAesKeyWrap(keyWrapAlgorithm)) {
				return GetAesKeySize(keyWrapAlgorithm);
			}
			return BxP.g(contentAlgorithm);
		}
		/// <summary>
		/// Creates an ephemeral key on the recipient's curve and derives a shared key from it and
		/// the recipient's public point. With key wrap a separate content key is made and wrapped
		/// with the derived key; otherwise the derived bytes are the content key. ephemeralKey is
		/// returned so its public part can be written into the EncryptedKey.
		/// </summary>
		private void GenerateAgreedKey(edw contentKey, etP recipientCert, edw wrappedKey, BBL ephemeralKey) {
			BBL recipientPoint = new BBL();
			JzK recipientKey = BBx.gi(recipientCert);
			recipientPoint.Y(recipientKey, false);
			BBx generator = new BBx(null, new object());
			generator.gS(recipientKey.uzs);
			BBL generatedKey = generator.j();
			ephemeralKey.Y(generatedKey);
			byte[] derivedKey = this.DeriveKey(generatedKey, recipientPoint, this.keyEncryptionAlgorithm,
			                                   this.encryptionAlgorithm, this.keyDerivationMethod, this.kdfDigestMethod);
			edM keyBytes = new edM();
			if (IsAesKeyWrap(this.keyEncryptionAlgorithm)) {
				edM keyEncryptionKey = new edM();
				BMB.n(keyBytes, BxP.g(this.encryptionAlgorithm));
				keyEncryptionKey.B(derivedKey);
				JrP keyWrap = new JrP();
				try {
					byte[] wrapped = keyWrap.n(keyEncryptionKey.Y(), keyBytes.Y(), 0, keyBytes.n());
					wrappedKey.S(wrapped);
				} catch (System.Exception) {
					this.Fail(1235, "Error encrypting: Failed to wrap AES key");
				}
			} else {
				keyBytes.B(derivedKey);
			}
			contentKey.E(keyBytes);
		}
		/// <summary>
		/// Configures the KDF with a digest mapped from digestMethod, one zero byte for each of the
		/// three calls a, n and w, the key length in bits, and the two keys, then returns the
		/// derived bytes. An unsupported derivation method throws 1249.
		/// </summary>
		private byte[] DeriveKey(BBL privateKey, BBL publicKey, string keyWrapAlgorithm, string contentAlgorithm,
		                         string derivationMethod, string digestMethod) {
			BBx kdf = new BBx(null, new object());
			if (ewa.UT(derivationMethod, "")) {
				kdf.q(13);
				if (!ewa.lP(digestMethod)) {
					BBY digestMapper = new BBY();
					edM digestName = new edM();
					digestMapper.L(digestMethod, digestName);
					kdf.C(digestName.ToString());
				}
			} else {
				this.Fail(1249, "Not supported KeyDerivationMethod: " + derivationMethod);
			}
			edM zeroByte = new edM();
			zeroByte.al(1);
			zeroByte.D(0, '\0');
			kdf.a(zeroByte.Y());
			kdf.n(zeroByte.Y());
			kdf.w(zeroByte.Y());
			int keyLength = GetKeyLength(keyWrapAlgorithm, contentAlgorithm);
			// The length is written as 4 big-endian bytes of bits, for example a 16-byte key gives
			// 128 bits, bytes 00 00 00 80.
			byte[] keyDataLength = new byte[4];
			int bits = keyLength * 8;
			keyDataLength[0] = (byte)(bits >> 24 & 255);
			keyDataLength[1] = (byte)(bits >> 16 & 255);
			keyDataLength[2] = (byte)(bits >> 8 & 255);
			keyDataLength[3] = (byte)(bits & 255);
			kdf.gk(keyDataLength);
			kdf.gp(null);
			kdf.gC(privateKey);
			kdf.gm(publicKey);
			kdf.L();
			return kdf.P();
		}
		private static bool IsAesKeyWrap(string algorithm) {
			return ewa.UT(algorithm, "") || ewa.UT(algorithm, "") || ewa.UT(algorithm, "");
		}
		/// <summary>
		/// Builds the EncryptedKey for key agreement: EncryptionMethod, KeyInfo with
		/// AgreementMethod, the wrapped key as CipherValue, and a ReferenceList when data
		/// references exist.
		/// </summary>
		private string BuildAgreementEncryptedKey(string encryptedKeyId, string cipherKey, List<string> dataReferences,
		                                          BBL ephemeralKey, etP recipientCert) {
			eiK writer = new eiK(null, new object());
			writer.j("");
			writer.g("");
			string xenc = "xenc";
			writer.B(xenc + ":EncryptedKey", XmlEncNs);
			writer.Y("Id", "", encryptedKeyId);
			this.WriteEncryptionMethod(writer, xenc);
			this.WriteKeyInfo(writer, xenc, ephemeralKey, recipientCert);
			writer.B(xenc + ":CipherData", XmlEncNs);
			writer.B(xenc + ":CipherValue", XmlEncNs);
			writer.t(cipherKey);
			writer.n();
			writer.n();
			if (dataReferences.Count > 0) {
				writer.B(xenc + ":ReferenceList", XmlEncNs);
				for (int index = 0; index < dataReferences.Count; index++) {
					writer.B(xenc + ":DataReference", XmlEncNs);
					writer.Y("URI", "", dataReferences[index]);
					writer.n();
				}
				writer.n();
			}
			writer.n();
			// </EncryptedKey>
			writer.i();
			return ewa.Bg(writer.V());
		}

		private void WriteEncryptionMethod(eiK writer, string xenc) {
			writer.B(xenc + ":EncryptionMethod", XmlEncNs);
			writer.Y("Algorithm", "", this.keyEncryptionAlgorithm);
			writer.n();
		}

		private void WriteKeyInfo(eiK writer, string xenc, BBL ephemeralKey, etP recipientCert) {
			string ds = "ds";
			writer.B(ds + ":KeyInfo", XmlDsigNs);
			this.WriteAgreementMethod(writer, xenc, ds, ephemeralKey, recipientCert);
			writer.n();
		}

		/// <summary>
		/// Writes AgreementMethod with KeyDerivationMethod, optional ConcatKDFParams carrying the
		/// KDF settings and digest, then the originator's ephemeral public key and the recipient's
		/// issuer and serial.
		/// </summary>
		private void WriteAgreementMethod(eiK writer, string xenc, string ds, BBL ephemeralKey, etP recipientCert) {
			writer.B(xenc + ":AgreementMethod", XmlEncNs);
			writer.Y("Algorithm", "", this.keyAgreementMethod);
			string xenc11 = "xenc11";
			writer.B(xenc11 + ":KeyDerivationMethod", XmlEnc11Ns);
			writer.Y("Algorithm", "", this.keyDerivationMethod);
			if (ewa.UT(this.keyDerivationMethod, "")) {
				writer.B(xenc11 + ":ConcatKDFParams", XmlEnc11Ns);
				writer.Y("AlgorithmID", "", this.kdfAlgorithmId);
				writer.Y("PartyUInfo", "", this.kdfPartyUInfo);
				writer.Y("PartyVInfo", "", this.kdfPartyVInfo);
				writer.B(ds + ":DigestMethod", XmlDsigNs);
				writer.Y("Algorithm", "", this.kdfDigestMethod);
				writer.n();
				writer.n();
			}
			// </KeyDerivationMethod>
			writer.n();
			this.WriteOriginatorKeyInfo(writer, xenc, ds, ephemeralKey);
			this.WriteRecipientKeyInfo(writer, xenc, ds, recipientCert);
			// </AgreementMethod>
			writer.n();
		}

		/// <summary>
		/// Only an EC key value can be written; the DH path throws 1248, as does any other
		/// agreement method.
		/// </summary>
		private void WriteOriginatorKeyInfo(eiK writer, string xenc, string ds, BBL ephemeralKey) {
			writer.B(xenc + ":OriginatorKeyInfo", XmlEncNs);
			writer.B(ds + ":KeyValue", XmlDsigNs);
			if (ewa.UT(this.keyAgreementMethod, "")) {
				this.WriteECKeyValue(writer, xenc, ds, ephemeralKey);
			} else if (ewa.UT(this.keyAgreementMethod, "")) {
				this.WriteDHKeyValue(writer, xenc, ds);
			} else {
				throw new ewr(1248, "Not supported keyAgreementMethod: " + this.keyAgreementMethod);
			}
			writer.n();
			writer.n();
		}

		private void WriteDHKeyValue(eiK writer, string xenc, string ds) {
			throw new ewr(1248, "Not implemented for DH key agreement method.");
		}
		/// <summary>
		/// The curve is written as "urn:oid:" plus the curve id, matching the prefix
		/// DecryptAgreedKey removes when reading.
		/// </summary>
		private void WriteECKeyValue(eiK writer, string xenc, string ds, BBL ephemeralKey) {
			string dsig11 = "dsig11";
			writer.B(dsig11 + ":ECKeyValue", XmlDsig11Ns);
			writer.B(dsig11 + ":NamedCurve", XmlDsig11Ns);
			JzK ephemeralCurve = new JzK();
			ephemeralKey.R(ref ephemeralCurve, false);
			string curveUri = "urn:oid:" + ephemeralCurve.u();
			writer.Y("URI", "", curveUri);
			// </NamedCurve>
			writer.n();
			writer.B(dsig11 + ":PublicKey", XmlDsig11Ns);
			writer.t(ewa.g(egw.GM(ewa.By(ephemeralKey.S()))));
			// </PublicKey>
			writer.n();
			// </ECKeyValue>
			writer.n();
		}
		private void WriteRecipientKeyInfo(eiK writer, string xenc, string ds, etP recipientCert) {
			writer.B(xenc + ":RecipientKeyInfo", XmlEncNs);
			this.WriteX509Data(writer, xenc, ds, recipientCert);
			writer.n();
		}
		private void WriteX509Data(eiK writer, string xenc, string ds, etP cert) {
			writer.B(ds + ":X509Data", XmlDsigNs);
			writer.B(ds + ":X509IssuerSerial", XmlDsigNs);
			writer.B(ds + ":X509IssuerName", XmlDsigNs);
			// normalizeIssuerSubject chooses between cert.UT() and cert.Um() for the issuer name;
			// the serial goes through BdP.hb, as in the decryption diagnostics.
			writer.t(this.normalizeIssuerSubject ? cert.UT() : cert.Um());
			writer.n();
			writer.B(ds + ":X509SerialNumber", XmlDsigNs);
			writer.t(BdP.hb(cert.UZ()));
			writer.n();
			writer.n();
			writer.n();
		}

		/// <summary>
		/// Appends to the three parallel token lists together so their indexes stay aligned. A
		/// PKIPath token stores the encoded path from egw.wA instead of the single certificate.
		/// </summary>
		private void AddSecurityToken(string tokenId, string valueType, etP cert) {
			this.tokenIds.Add(tokenId);
			this.tokenValueTypes.Add(valueType);
			byte[] decodedCert = cert.vh();
			if (valueType.Equals(X509PkiPathType)) {
				decodedCert = egw.wA(cert);
			}
			this.tokenValues.Add(ewa.Bq(ewa.C(decodedCert, false)));
		}

		/// <summary>
		/// Multipart output gets a new startId on every call and a boundary generated only if none
		/// exists, and the header text is kept in httpHeaders for logging. Call this before ou or
		/// of, since they use startId and boundary.
		/// </summary>
		public void vC(edM headers) {
			if (this.IsMultipart()) {
				this.startId.E(BxP.g());
				if (this.boundary.n() == 0) {
					this.boundary.E("NSMIMEBoundary_" + BxP.g());
				}
				headers.M("Content-Type: multipart/related; boundary=\"");
				headers.M(this.boundary.j());
				headers.M("\"; type=\"application/soap+xml\"; start=\"<");
				headers.M(this.startId.j());
				headers.M(">\"");
				this.httpHeaders.ag(headers);
			} else {
				headers.E("Content-Type: application/soap+xml; charset=UTF-8");
			}
		}
		/// <summary>
		/// Plain SOAP is sent only when sending SOAP is enabled and there are no attachment parts.
		/// </summary>
		private bool IsMultipart() {
			return this.parts.Count > 0 || !this.enableSendingSoap;
		}
		/// <summary>
		/// Builds the root part and the message, then writes to outputStream: a plain envelope, or
		/// the MIME layout of delimiter, line break, root part, line break, then each attachment
		/// the same way, and finally delimiter, "--" and a line break.
		/// </summary>
		public void ou() {
			this.rootPart = new Btr();
			this.rootPart.j(this.workDirectory.j());
			this.rootPart.D("<" + this.startId.j() + ">");
			this.rootPart.M("application/soap+xml; charset=UTF-8");
			this.rootPart.FF(this.a());
			this.BuildMessage(null, null, null, null, null);
			this.rootPart.FD(this.soapContent.V());
			string delimiter = "--" + this.boundary.j();
			BSi output = this.outputStream;
			if (this.vj("Outgoing")) {
				output = new Bxd(output, this.logFile, ".out", this.httpHeaders.j());
			}
			if (!this.IsMultipart()) {
				output.vK(this.soapContent.V());
			} else {
				output.vK(ewa.BU(delimiter));
				output.vK(ewY.U);
				this.rootPart.j(this.workDirectory.j());
				this.rootPart.Fq(output);
				output.vK(ewY.U);
				for (int index = 0; index < this.parts.Count; index++) {
					Btr part = (Btr)this.parts[index];
					output.vK(ewa.BU(delimiter));
					output.vK(ewY.U);
					part.j(this.workDirectory.j());
					part.Fq(output);
					output.vK(ewY.U);
				}
				output.vK(ewa.BU(delimiter));
				output.vK(ewa.BU("--"));
				output.vK(ewY.U);
			}
		}
		/// <summary>
		/// Prepares the root part and the message like ou, but returns a Bxw stream over this
		/// instance instead of writing, wrapped for ".out" logging when enabled.
		/// </summary>
		public BSi of() {
			this.rootPart = new Btr();
			this.rootPart.j(this.workDirectory.j());
			this.rootPart.D("<" + this.startId.j() + ">");
			this.rootPart.M("application/soap+xml; charset=UTF-8");
			this.rootPart.FF(this.a());
			this.BuildMessage(null, null, null, null, null);
			this.rootPart.FD(this.soapContent.V());
			if (this.vj("Outgoing")) {
				return new eov(new Bxw(this), this.logFile, ".out", this.httpHeaders.j());
			}
			return new Bxw(this);
		}
		/// <summary>
		/// A module is enabled when logModules contains "all" or the module name,
		/// case-insensitively; since this is a substring test, "IncomingMessage" also enables
		/// "Incoming". Without a log file everything is disabled.
		/// </summary>
		public bool vj(string module) {
			if (this.logFile == null) {
				return false;
			}
			string name = module.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string modules = this.logModules.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string all = "all";
			return modules.IndexOf(all, System.StringComparison.Ordinal) != -1 ||
			       modules.IndexOf(name, System.StringComparison.Ordinal) != -1;
		}
		public void vM(string v) {
			this.inclusiveNamespaces = v;
		}
		public void vS(int v) {
			this.logLevel = v;
		}
		public bool oE() {
			return this.signatureVerified;
		}
		public bool oL() {
			return this.messageDecrypted;
		}
		public Btr oi() {
			return this.rootPart;
		}
		public string oC() {
			return this.userName;
		}
		public void vt(string v) {
			this.userName = v;
		}
		public string oD() {
			return this.password;
		}
		public void vu(string v) {
			this.password = v;
		}
		public void vg(string v) {
			this.actor = v;
		}
		public bool oj() {
			return this.useUsernameToken;
		}
		public void vL(bool v) {
			this.useUsernameToken = v;
		}
		public void OX(int v) {
			this.passwordType = v;
		}
		public bool oP() {
			return this.usePasswordNonce;
		}
		public void Ow(bool v) {
			this.usePasswordNonce = v;
		}
		/// <summary>
		/// Each level writes to the ".log" file when the "log" module is enabled and always
		/// forwards to the event handler.
		/// </summary>
		private void LogDebug(string message) {
			if (this.logLevel < 2) {
				return;
			}
			if (this.vj("log")) {
				this.logFile.n(".log", "[DEBUG]" + message + "\r\n");
			}
			this.FireLog("DEBUG", message);
		}
		private void LogInfo(string message) {
			if (this.logLevel < 1) {
				return;
			}
			if (this.vj("log")) {
				this.logFile.n(".log", "[INFO]" + message + "\r\n");
			}
			this.FireLog("INFO", message);
		}
		private void LogError(string message) {
			if (this.logLevel < 0) {
				return;
			}
			if (this.vj("log")) {
				this.logFile.n(".log", "[ERROR]" + message + "\r\n");
			}
			this.FireLog("ERROR", message);
		}
		private void LogErrorStream(BSi stream) {
			if (this.logLevel < 0) {
				return;
			}
			string content = "";
			if (stream != null) {
				byte[] buffer = new byte[3072];
				do {
					int count = stream.TJ(buffer);
					if (!(count > 0)) {
						break;
					}
					content += ewa.g(buffer);
				} while (stream.vA() > 0);
			}
			if (this.vj("log")) {
				this.logFile.n(".log", "[ERROR]\r\n" + content + "\r\n");
			}
			this.FireLog("ERROR", content);
		}
		/// <summary>
		/// Logs the message as an error and throws ewr, so code after a call to Fail runs only when
		/// no failure occurred.
		/// </summary>
		private void Fail(int code, string message) {
			this.LogError(message);
			throw new ewr(code, message);
		}
		/// <summary>
		/// Only the exception's message survives, under the given code; its type and stack are not
		/// kept.
		/// </summary>
		private void FailWith(int code, System.Exception e) {
			this.Fail(code, e.Message);
		}
		/// <summary>
		/// Reports an error without throwing: it logs "Error[code]: message" at info level and
		/// raises the error event.
		/// </summary>
		public void P(int code, string message) {
			edM text = new edM();
			text.E("Error[");
			text.S(code);
			text.M("]: ");
			text.M(message);
			this.LogInfo(text.j());
			FireError(code, message);
		}
		/// <summary>
		/// Reads a KeyIdentifier, trying the WSS 1.1 namespace before 1.0. Only Base64Binary
		/// encoding is accepted, and the decoded bytes are converted by BMB.B into the returned
		/// string; no token reference gives an empty string.
		/// </summary>
		private string GetKeyIdentifier(eig tokenReference) {
			string result = "";
			if (tokenReference == null) {
				return result;
			}
			eig keyIdentifier = BxP.P(tokenReference, "KeyIdentifier", Wsse11Ns);
			if (keyIdentifier == null) {
				keyIdentifier = BxP.P(tokenReference, "KeyIdentifier", WsseNs);
			}
			if (keyIdentifier != null) {
				string value = keyIdentifier.fr();
				string encodingType = BxP.F(keyIdentifier, "EncodingType");
				if (!encodingType.Equals(Base64BinaryEncoding)) {
					this.Fail(1244, "KeyIdentifier encoding type not supported:" + encodingType);
				}
				edM hex = new edM();
				byte[] bytes = ewa.t(value);
				BMB.B(bytes, bytes.Length, hex);
				return hex.j();
			}
			return result;
		}
		/// <summary>
		/// Resolves a "#id" Reference in KeyInfo to a certificate from the BinarySecurityTokens
		/// collected by ox. The reference and token types must agree and be X509v3 or PKIPath; any
		/// mismatch throws 1238, and a KeyInfo without a Reference returns null.
		/// </summary>
		private etP FindReferencedCertificate(eig keyInfo) {
			eig reference = BxP.P(keyInfo, "Reference", WsseNs);
			if (reference == null) {
				return null;
			}
			string uri = BxP.F(reference, "URI");
			string valueType = BxP.F(reference, "ValueType");
			if (!uri.StartsWith("#", System.StringComparison.Ordinal)) {
				this.Fail(1238, "The key reference URI is not supported: " + uri);
			}
			if (!ewa.lP(valueType) && !X509v3Type.Equals(valueType) && !X509PkiPathType.Equals(valueType)) {
				this.Fail(1238, "The key reference type is not supported: " + valueType);
			}
			string tokenValue = null;
			string tokenType = "";
			string id = ewa.UM(uri, 1);
			for (int index = 0; index < this.tokenIds.Count; index++) {
				if (this.tokenIds[index].Equals(id)) {
					tokenValue = (string)this.tokenValues[index];
					tokenType = (string)this.tokenValueTypes[index];
					break;
				}
			}
			if (ewa.lP(tokenValue)) {
				this.Fail(1238, "Cannot find the binary token for id: " + id);
			}
			if (!ewa.lP(tokenType) && !X509v3Type.Equals(tokenType) && !X509PkiPathType.Equals(tokenType)) {
				this.Fail(1238, "The key reference type is not supported: " + tokenType);
			}
			if (!ewa.lP(valueType) && !valueType.Equals(tokenType)) {
				this.Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
			}
			if (ewa.lP(valueType) && ewa.lP(tokenType)) {
				this.Fail(1238, "The key reference type is not specified.");
			}
			byte[] certBytes = ewa.t(tokenValue);
			// The constructor is chosen by the Reference's ValueType: PKIPath builds the
			// certificate from the path with egw.wu, anything else uses the bytes directly.
			if (X509PkiPathType.Equals(valueType)) {
				return new etP(7, egw.wu(certBytes), "", "*");
			}
			return new etP(certBytes);
		}
		/// <summary>
		/// Tells the handler which recipient certificate the EncryptedKey names, preferring a
		/// referenced token's issuer and serial over the X509IssuerName and X509SerialNumber in
		/// KeyInfo.
		/// </summary>
		private void FireRecipientInfo(int keyIndex, string algorithm) {
			eig keyNode = this.soapReader.Gc(this.encryptedKeyPaths[keyIndex].ToString());
			eig keyInfo = BxP.P(keyNode, "KeyInfo", XmlDsigNs);
			this.LogDebug("Recipient Key info:");
			if (keyInfo != null) {
				this.LogDebug(this.soapReader.Y(keyInfo.X(), keyInfo.w()));
			}
			etP cert = this.FindReferencedCertificate(keyInfo);
			if (this.eventHandler != null) {
				string issuer = BxP.t(keyInfo, "X509IssuerName", XmlDsigNs);
				string serial = BxP.t(keyInfo, "X509SerialNumber", XmlDsigNs);
				if (cert != null) {
					issuer = cert.Um();
					serial = cert.UZ();
				}
				this.eventHandler.Wv(issuer, serial, this.GetKeyIdentifier(keyInfo), algorithm);
			}
		}
		/// <summary>
		/// Reports the signer's issuer, serial, key identifier and certificate bytes, taken from a
		/// referenced token when one exists.
		/// </summary>
		private void FireSignerInfo(eig keyInfo) {
			this.LogDebug("Signer Key info:");
			if (keyInfo != null) {
				this.LogDebug(this.soapReader.Y(keyInfo.X(), keyInfo.w()));
			}
			etP cert = this.FindReferencedCertificate(keyInfo);
			if (this.eventHandler != null) {
				string issuer = BxP.t(keyInfo, "X509IssuerName", XmlDsigNs);
				string serial = BxP.t(keyInfo, "X509SerialNumber", XmlDsigNs);
				byte[] certBytes = ewY.h;
				if (cert != null) {
					issuer = cert.Um();
					serial = cert.UZ();
					certBytes = cert.vx();
				}
				this.eventHandler.WU(issuer, serial, this.GetKeyIdentifier(keyInfo), certBytes);
			}
			// If signerCert is still null after the event, the token's certificate is used;
			// VerifySignature counts this as an automatic load and then checks the chain.
			if (this.Y() == null) {
				this.fv(cert);
			}
		}
		private void FireUserAuth(string user, string[] passwords, string type, bool[] accepted) {
			if (this.eventHandler != null) {
				this.eventHandler.Wd(user, passwords, type, accepted);
			}
		}
		private void FireLog(string level, string message) {
			if (this.eventHandler != null) {
				this.eventHandler.Iy(level, message);
			}
		}
	}
}
