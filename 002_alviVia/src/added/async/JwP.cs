using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async engine's AS4 (SOAP with attachments) message (twin of the sync family's BxM):
	/// its root part (OD, the SOAP envelope), the attachment parts (Ec) and the MIME boundary
	/// between them (ED); JwJ streams them out. M reads the body of one part from a multipart
	/// reader. Written so far: the members 0ias.cs and JMq.cs call, and the settings JJw sets
	/// (ported from BxM; the sync name of each is in the comment beside it); the message's work is in
	/// src/added/async-as4/JwP.Message.cs.
	/// </summary>
	internal sealed partial class JwP : JY {
		private JMq rootPart = null;
		private readonly Joi parts = new Joi();
		private readonly JoP boundary = new JoP();
		// The settings of the message, as the sync twin BxM keeps them (its member in brackets).
		private JeC logFile = null;
		private string logModules = "all";
		private int logLevel = 1;
		private string inclusiveNamespaces = "";
		private string actor = "";
		private readonly JoP workDirectory = new JoP();
		private string soapPrefix = "soapenv";
		private int soapVersion = 2;
		private No signingCert;
		private No certificate;
		private No signerCert;
		private string keyEncryptionDigestMethod = "SHA256";
		private string keyEncryptionMgfMethod = "SHA1";
		private string keyEncryptionOaepParams = "";
		private string keyAgreementMethod = "";
		private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool normalizeIssuerSubject = false;
		private bool requireSigningCert = true;
		private Joi recipientCerts = new Joi();
		private bool useUsernameToken = false;
		private string userName = "";
		private string password = "";
		private int passwordType = 0;
		private bool usePasswordNonce = true;
		private readonly Joi securityElements = new Joi();
		private int rootPartEncoding = 4;
		private int timestampTtl = 0;
		private bool signTimestamp = false;
		private bool enableSendingSoap = false;
		private bool tokenReferenceFlag = false;
		private bool attachmentFlag = true;
		private readonly Joi signerCACerts = new Joi();
		private bool verifySignerCertChain = false;
		private string requiredElement = "";
		private JaJ inputStream = null;
		private JaJ outputStream = null;
		private readonly JoP soapHeaderId = new JoP();

		public JwP(object owner, object context) : base(context) {
			events = owner as Jgh;
		}

		public void gx(JeC v) { logFile = v; }            // fy
		public void ga(string v) { logModules = v; }      // fS
		public void pi(int v) { logLevel = v; }           // vS
		public void pS(string v) { inclusiveNamespaces = v; } // vM
		public void pu(string v) { actor = v; }           // vg
		public void pp(string v) { workDirectory.M(v); }  // ej
		public string En() { return soapPrefix; }         // oT
		public void pd(string v) { soapPrefix = v; }      // eS
		public void pR(int v) { soapVersion = v; }        // et
		public void pC(No v) { signingCert = v; }         // eL
		public void L(No v) { certificate = v; }          // fe
		public No M() { return signerCert; }              // Y
		public void gk(No v) { signerCert = v; }          // fv
		public void gb(string v) { keyEncryptionDigestMethod = v; } // fh
		public void gR(string v) { keyEncryptionMgfMethod = v; }    // fQ
		public void gd(string v) { keyEncryptionOaepParams = v; }   // fr
		public string k() { return keyAgreementMethod; }  // k
		public string Eq() { return signatureAlgorithm; } // oQ
		public void F(int v) { signingTokenFormat = v; }  // fI
		public void w(int v) { encryptionTokenFormat = v; } // ff
		public void n(bool v) { buildInclusiveNamespaces = v; } // L(bool)
		public void u(bool v) { normalizeIssuerSubject = v; }   // g(bool)
		public void gJ(bool v) { requireSigningCert = v; } // fd
		public void gg(Joi v) { recipientCerts = v; }     // fO
		public void pT(bool v) { useUsernameToken = v; }  // vL
		public void pa(string v) { userName = v; }        // vt
		public void px(string v) { password = v; }        // vu
		public void pn(int v) { passwordType = v; }       // OX
		public void pF(bool v) { usePasswordNonce = v; }  // Ow
		public void S(int v) { rootPartEncoding = v; }    // S(int)
		public void gy(int v) { timestampTtl = v; }       // fn
		public void go(bool v) { signTimestamp = v; }     // fC
		public void R(bool v) { enableSendingSoap = v; }  // n(bool)
		public void k(bool v) { tokenReferenceFlag = v; } // X(bool)
		public void g(bool v) { attachmentFlag = v; }     // w(bool)
		public void gv(JaJ v) { inputStream = v; }        // fj
		public void gS(JaJ v) { outputStream = v; }       // fM
		public void pb(string v) { soapHeaderId.M(v); }   // eM: the wsu:Id of the Messaging header

		/// <summary>Number of security elements (t / o of BxM).</summary>
		public void i(int v) { securityElements.n(v); }
		public int P() { return securityElements.Count; }
		public void F(int index, string v) {             // Y(int, string)
			if (index >= 0 && index < securityElements.Count) securityElements.k(v, index);
		}
		public string a(int index) {                      // u(int)
			return index >= 0 && index < securityElements.Count ? (string)securityElements[index] : "";
		}

		/// <summary>The CA certificates the incoming signer's certificate is checked against (M of BxM).</summary>
		public void o(Joi v) {
			signerCACerts.Clear();
			signerCACerts.AddRange(v);
		}
		public void C(bool v) { verifySignerCertChain = v; } // j(bool)
		public void q(string v) { requiredElement = v; }     // C(string)

		/// <summary>Whether module is logged: only with a log file, and when LogModules names it or "all" (vj).</summary>
		public bool pv(string module) {
			if (logFile == null) {
				return false;
			}
			string modules = logModules.ToLowerInvariant();
			return modules.IndexOf("all", System.StringComparison.Ordinal) != -1
				|| modules.IndexOf(module.ToLowerInvariant(), System.StringComparison.Ordinal) != -1;
		}

		/// <summary>The root part.</summary>
		public JMq OD() {
			return rootPart;
		}

		/// <summary>The MIME boundary.</summary>
		public string ED() {
			return boundary.F();
		}

		/// <summary>The attachment parts (JMq).</summary>
		public Joi Ec() {
			return parts;
		}

		/// <summary>
		/// Reads the body of part from reader, up to the next "--" boundary line (or the end), into
		/// the part's encoded content, and decodes it; the line end before the boundary belongs to
		/// the boundary.
		/// </summary>
		public static async Task<bool> M(JMq part, uP reader, JoP boundary) {
			reader.k(true);
			await reader.R(JqY.Ux("--" + boundary.F()));
			byte[] body = await reader.C() ?? Jqf.k;
			int count = body.Length;
			if (count > 1 && body[count - 2] == 13 && body[count - 1] == 10) {
				count -= 2;
			}
			await part.o(body, 0, count);
			part.X(true);
			await part.em();
			return true;
		}
	}
}
