/*
 * Sends a RosettaNet message over the inherited HTTP transport and, when the version value is 1,
 * parses the reply into a second packager. Most public members forward to the request packager, so
 * most message state lives there. The engine itself keeps the response type, the version, three
 * certificates, the file-output options and a list of custom headers. wf runs a fixed order: pick
 * the signing certificate, add version headers or set a content type, let the request packager
 * build, join the custom and packager headers, set the body, reset the response, then post or
 * write to a file. U(Jqu) routes named settings to the request packager, the response packager or
 * the base class.
 */
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// RosettaNet RNIF client: holds a request and a response AsyncRnifPackager, sets RNIF headers, sends over
	/// the inherited HTTP transport and parses the reply. Events go to the owner only when the
	/// component is a JgN.
	/// </summary>
	internal sealed class AsyncRnifSenderEngine : hi
	{
		/// <summary>
		/// 0 selects "sync" and 1 selects "async". B(int) allows only these two values. The value
		/// drives both the x-RN-Response-Type header and which parse calls wf makes on the reply.
		/// </summary>
		private int responseType = 0;

		/// <summary>
		/// Holds 0 or 1, as checked in V(int), and defaults to 1. With 1, wf adds the x-RN-Version
		/// headers and parses the reply. With 0, wf sets an agent content type instead and leaves
		/// the reply unparsed.
		/// </summary>
		private int rnifVersion = 1;

		/// <summary>
		/// Set only when the constructor's component is a JgN. Every event override below does
		/// nothing while this is null.
		/// </summary>
		private JgN owner = null;

		/// <summary>
		/// The version headers that wf adds stay in this list afterwards. A later switch to version
		/// 0 therefore relies on BuildHeaders to drop them.
		/// </summary>
		private Joi headerNames = new Joi();

		private Joi headerValues = new Joi();

		private AsyncRnifPackager request = null;

		private AsyncRnifPackager response = null;

		/// <summary>
		/// If not null, this must have a private key, as enforced by H. wf uses it to sign the
		/// request when useSignerCert is false, and always passes it to the response packager
		/// through BB.
		/// </summary>
		private No certificate = null;

		/// <summary>
		/// Also requires a private key. While useSignerCert is true (the default), wf chooses this
		/// over certificate for the request.
		/// </summary>
		private No signerCert = null;

		/// <summary>
		/// When null, wf falls back to the request packager's certificate returned by R().
		/// </summary>
		private No responseVerifyCert = null;

		private bool useSignerCert = true;

		/// <summary>
		/// When IsPostingToFile is true, wf writes the request here instead of sending it. Both U()
		/// and bf() reset it to null.
		/// </summary>
		private string postToFile = null;

		private bool includeHeaders = true;

		public AsyncRnifSenderEngine(object component, object context) : base(component, context)
		{
			// Both packagers must exist before bf runs, because bf resets the request packager. A
			// Jqo thrown by that reset is swallowed so construction still completes.
			request = new AsyncRnifPackager(context);
			response = new AsyncRnifPackager(context);
			try
			{
				bf();
			}
			catch (Jqo)
			{
			}
			if (component is JgN)
			{
				owner = (JgN)component;
			}
		}

		/// <summary>
		/// The getters down to wn read straight from the request packager, except D, k, n, V and u,
		/// which return this engine's own fields.
		/// </summary>
		public Joi M()
		{
			return request.o();
		}

		public string w()
		{
			return request.B();
		}

		public int B()
		{
			return request.n();
		}

		public int D()
		{
			return responseType;
		}

		public int k()
		{
			return rnifVersion;
		}

		public string i()
		{
			return request.F();
		}

		public No n()
		{
			return certificate;
		}

		public No R()
		{
			return request.H();
		}

		public No V()
		{
			return responseVerifyCert;
		}

		public No u()
		{
			return signerCert;
		}

		/// <summary>
		/// Passes the packager's value through JSL.j rather than returning it unchanged.
		/// </summary>
		public string z()
		{
			return JSL.j(request.Qn());
		}

		public string GM()
		{
			return request.QM();
		}

		public string GG()
		{
			return request.QX();
		}

		public string Gw()
		{
			return request.Qw();
		}

		public string GB()
		{
			return request.QF();
		}

		public string GD()
		{
			return request.QH();
		}

		public string Gk()
		{
			return request.eG();
		}

		public string Gy()
		{
			return request.er();
		}

		public string Gi()
		{
			return request.eB();
		}

		public string GO()
		{
			return request.eU();
		}

		public string Ge()
		{
			return request.et();
		}

		public bool GJ()
		{
			return request.eV();
		}

		public string GQ()
		{
			return request.eM();
		}

		public string Gn()
		{
			return request.eJ();
		}

		public bool GT()
		{
			return request.ey();
		}

		public string Gf()
		{
			return request.ep();
		}

		public string Gh()
		{
			return request.eX();
		}

		public string Gs()
		{
			return request.eI();
		}

		public bool Gp()
		{
			return request.ew();
		}

		public string GR()
		{
			return request.eA();
		}

		public string Gl()
		{
			return request.eF();
		}

		public string GV()
		{
			return request.eH();
		}

		public string Gu()
		{
			return request.eZ();
		}

		public bool GA()
		{
			return request.dG();
		}

		public string Gx()
		{
			return request.dQ();
		}

		public string Gc()
		{
			return request.de();
		}

		public string Gz()
		{
			return request.dd();
		}

		public string wM()
		{
			return request.dK();
		}

		public string wG()
		{
			return request.dl();
		}

		public string ww()
		{
			return request.ds();
		}

		public int wB()
		{
			return request.@do();
		}

		public string wD()
		{
			return request.dr();
		}

		public string wk()
		{
			return request.dB();
		}

		public string wy()
		{
			return request.dc();
		}

		public string wi()
		{
			return request.dn();
		}

		public Joi wO()
		{
			return request.dt();
		}

		public bool we()
		{
			return request.dV();
		}

		public string wJ()
		{
			return request.dM();
		}

		public string wQ()
		{
			return request.dy();
		}

		public string wn()
		{
			return request.dp();
		}

		/// <summary>
		/// The setters down to BH forward to the request packager, except B, V, H, M and S, which
		/// validate and store engine fields.
		/// </summary>
		public void t(string value)
		{
			request.t(value);
		}

		public void i(int value)
		{
			request.q(value);
		}

		public void B(int value)
		{
			// Accepts only 0 and 1. For example, 2 fails the check !(2 < 2), and -1 fails value <
			// 0.
			if (value < 0 || !(value < 2))
			{
				throw new Jqo(3004, "Invalid response type value.");
			}
			responseType = value;
		}

		public void V(int value)
		{
			if (value < 0 || !(value < 2))
			{
				throw new Jqo(3004, "Invalid RNIF version value.");
			}
			// The value is stored only after validation, so a rejected value leaves both this
			// field and the packager unchanged. The packager also receives it so it builds for the
			// same version.
			rnifVersion = value;
			request.V(value);
		}

		public void F(string value)
		{
			request.g(value);
		}

		public void H(No value)
		{
			// null is allowed and clears the certificate. A certificate whose Yb() is false raises
			// error 10223 and keeps the previous value.
			if (value != null && !value.Yb())
			{
				throw new Jqo(10223, "Certificate must have a private key.");
			}
			certificate = value;
		}

		public void D(No value)
		{
			request.BA(value);
		}

		public void M(No value)
		{
			responseVerifyCert = value;
		}

		public void S(No value)
		{
			if (value != null && !value.Yb())
			{
				throw new Jqo(10223, "SignerCert must have a private key.");
			}
			signerCert = value;
		}

		public void a(string value)
		{
			// The string is converted by Jwq.i before the packager receives it.
			request.Bo(Jwq.i(value));
		}

		public void k(string value)
		{
			request.BV(value);
		}

		public void w(string value)
		{
			request.Bj(value);
		}

		public void j(string value)
		{
			request.BN(value);
		}

		public void u(string value)
		{
			request.BF(value);
		}

		public void z(string value)
		{
			request.Bd(value);
		}

		public void it(string value)
		{
			request.BP(value);
		}

		public void ii(string value)
		{
			request.Bs(value);
		}

		public void iB(string value)
		{
			request.Be(value);
		}

		public void ic(string value)
		{
			request.Br(value);
		}

		public void iV(string value)
		{
			request.Bq(value);
		}

		public void iF(bool value)
		{
			request.Bg(value);
		}

		public void iH(string value)
		{
			request.BU(value);
		}

		public void iN(string value)
		{
			request.lA(value);
		}

		public void iD(bool value)
		{
			request.By(value);
		}

		public void iM(string value)
		{
			request.Bh(value);
		}

		public void ie(string value)
		{
			request.Bx(value);
		}

		public void il(string value)
		{
			request.BZ(value);
		}

		public void iS(bool value)
		{
			request.lB(value);
		}

		public void ia(string value)
		{
			request.ll(value);
		}

		public void iy(string value)
		{
			request.lo(value);
		}

		public void iO(string value)
		{
			request.lV(value);
		}

		public void ir(string value)
		{
			request.lj(value);
		}

		public void ip(bool value)
		{
			request.lN(value);
		}

		public void ix(string value)
		{
			request.lF(value);
		}

		public void iG(string value)
		{
			request.lc(value);
		}

		public void ik(string value)
		{
			request.lm(value);
		}

		public void iw(string value)
		{
			request.ld(value);
		}

		public void ij(string value)
		{
			request.lP(value);
		}

		public void iQ(string value)
		{
			request.lK(value);
		}

		public void iu(int value)
		{
			request.lt(value);
		}

		public void iz(string value)
		{
			request.lI(value);
		}

		public void Bt(string value)
		{
			request.ls(value);
		}

		public void Bi(string value)
		{
			request.le(value);
		}

		public void BB(string value)
		{
			request.lW(value);
		}

		public void Bc(bool value)
		{
			request.lq(value);
		}

		public void BV(string value)
		{
			request.lg(value);
		}

		public void BF(string value)
		{
			request.lU(value);
		}

		public void BH(string value)
		{
			request.ly(value);
		}

		protected internal override async Task<string> U(Jqu setting)
		{
			// Each branch matches one setting name. When mx() is true the branch returns the
			// current value; otherwise it stores the value read by mh, mJ, mZ or mp and returns
			// "". MessageDigest and HTTPStatusLine answer only when mx() is true; otherwise they
			// fall through to later checks and finally to base.U.
			if (setting.mQ("MessageDigest") && setting.mx())
			{
				return JqY.UQ(request.QV());
			}
			if (setting.mQ("PrependMessageWithCRLF"))
			{
				// This setting is handled entirely by the request packager, whatever mx() returns.
				return await request.U(setting);
			}
			if (setting.mQ("HTTPStatusLine") && setting.mx())
			{
				return sF();
			}
			if (setting.mQ("ContentIdWithBrackets"))
			{
				if (setting.mx())
				{
					return request.t().ToString() ?? "";
				}
				// The value is written to both packagers, so the outgoing and the parsed message
				// use the same setting.
				request.B(setting.mh());
				response.B(setting.mh());
				return "";
			}
			if (setting.mQ("IncludePrologueAndDTD"))
			{
				if (setting.mx())
				{
					return request.V().ToString() ?? "";
				}
				request.o(setting.mh());
				return "";
			}
			if (setting.mQ("FreeFormTextAttribute"))
			{
				if (setting.mx())
				{
					return request.dA() ?? "";
				}
				request.oA(setting.mJ());
				return "";
			}
			if (setting.mQ("RequestHeaders"))
			{
				if (setting.mx())
				{
					return request.dw();
				}
				// RequestHeaders and RequestBody can only be read. A write is ignored and returns
				// "".
				return "";
			}
			if (setting.mQ("RequestBody"))
			{
				if (setting.mx())
				{
					return JqY.UQ(request.dX());
				}
				return "";
			}
			if (setting.mQ("AuthScheme"))
			{
				if (setting.mx())
				{
					return sq().ToString() ?? "";
				}
				pm(setting.mZ());
				return "";
			}
			if (setting.mQ("Password"))
			{
				if (setting.mx())
				{
					return sm();
				}
				pq(setting.mJ());
				return "";
			}
			if (setting.mQ("User"))
			{
				if (setting.mx())
				{
					return sb();
				}
				pJ(setting.mJ());
				return "";
			}
			if (setting.mQ("ApplyBase64Encoding"))
			{
				if (setting.mx())
				{
					return request.Qt().ToString() ?? "";
				}
				request.P(setting.mh());
				return "";
			}
			if (setting.mQ("GlobalProcessCode"))
			{
				if (setting.mx())
				{
					return request.dU();
				}
				request.lr(setting.mJ());
				return "";
			}
			if (setting.mQ("FromPartnerClassificationCode"))
			{
				if (setting.mx())
				{
					return request.en();
				}
				request.BW(setting.mJ());
				return "";
			}
			if (setting.mQ("ToPartnerClassificationCode"))
			{
				if (setting.mx())
				{
					return request.eQ();
				}
				request.BK(setting.mJ());
				return "";
			}
			if (setting.mQ("TimeToAcknowledgeAcceptance"))
			{
				if (setting.mx())
				{
					return request.eK();
				}
				request.lh(setting.mJ());
				return "";
			}
			if (setting.mQ("TimeToAcknowledgeReceipt"))
			{
				if (setting.mx())
				{
					return request.el();
				}
				request.lx(setting.mJ());
				return "";
			}
			if (setting.mQ("TimeToPerform"))
			{
				if (setting.mx())
				{
					return request.eo();
				}
				request.lZ(setting.mJ());
				return "";
			}
			if (setting.mQ("TransactionCode"))
			{
				if (setting.mx())
				{
					return request.ee();
				}
				request.Bt(setting.mJ());
				return "";
			}
			if (setting.mQ("TransactionId"))
			{
				if (setting.mx())
				{
					return request.ed();
				}
				request.BI(setting.mJ());
				return "";
			}
			if (setting.mQ("AllowDifferentContentType"))
			{
				if (setting.mx())
				{
					return response.dF().ToString() ?? "";
				}
				// AllowDifferentContentType, RequireEncryption and RequireSignature are stored on
				// the response packager, which wf fills from the reply.
				response.oB(setting.mh());
				return "";
			}
			if (setting.mQ("UseSignerCert"))
			{
				if (setting.mx())
				{
					return useSignerCert.ToString() ?? "";
				}
				// Only wf reads this, when choosing which certificate signs the request.
				useSignerCert = setting.mh();
				return "";
			}
			if (setting.mQ("RequireEncryption"))
			{
				if (setting.mx())
				{
					return response.X().ToString() ?? "";
				}
				response.j(setting.mh());
				return "";
			}
			if (setting.mQ("RequireSignature"))
			{
				if (setting.mx())
				{
					return response.w().ToString() ?? "";
				}
				response.F(setting.mh());
				return "";
			}
			if (setting.mQ("PostToFile"))
			{
				if (setting.mx())
				{
					return postToFile;
				}
				postToFile = setting.mp();
				return "";
			}
			if (setting.mQ("IncludeHeaders"))
			{
				if (setting.mx())
				{
					// Returns the literals "True" or "False", not bool.ToString().
					return includeHeaders ? "True" : "False";
				}
				includeHeaders = setting.mh();
				return "";
			}
			return await base.U(setting);
		}

		public async Task P(string name, string value)
		{
			// Adds the pair if the name is new, or else overwrites the value at the same index, so
			// a name never appears twice. For example, P("A","1") followed by P("A","2") leaves
			// one entry, "A" with "2".
			int index = headerNames.IndexOf(name);
			if (index == -1)
			{
				headerNames.Add(name);
				headerValues.Add(value);
			}
			else
			{
				headerValues.k(value, index);
			}
		}

		/// <summary>
		/// headerNames and headerValues are parallel lists kept the same length by P. Each pair
		/// becomes "Name: value\r\n", leaving out the 2.0 version headers for RNIF 1.1. A null
		/// entry turns into an empty string.
		/// </summary>
		private string BuildHeaders()
		{
			JaP builder = new JaP();
			for (int i = 0; i < headerNames.Count; i++)
			{
				// Filters at build time rather than removing entries, since earlier wf calls may
				// have stored these names.
				if (rnifVersion == 0 && ("x-RN-Version".Equals(headerNames[i]) || "x-RN-Response-Type".Equals(headerNames[i])))
				{
					continue;
				}
				// Each pair is appended to builder.
				builder.mQ(headerNames[i]?.ToString() + ": " + headerValues[i]?.ToString() + "\r\n");
			}
			return builder.V();
		}

		public async Task wf()
		{
			// The certificate is chosen by useSignerCert without a null check, so a null choice is
			// passed on as null.
			request.BB(useSignerCert ? signerCert : certificate);
			if (rnifVersion != 0)
			{
				await P("x-RN-Version", "RosettaNet/V02.00");
				await P("x-RN-Response-Type", responseType == 0 ? "sync" : "async");
			}
			else
			{
				gZ("application/x-rosettanet-agent; version=1.0");
			}
			// The request must be built before dw() and dX() are read on the next lines.
			await request.KV();
			// Custom headers come before the packager's own headers.
			pi(BuildHeaders() + request.dw());
			gL(request.dX());
			// Clears reply state from any earlier call before this send.
			await response.KF();
			if (IsPostingToFile())
			{
				// Posting to a file serializes the request via gJ("POST") and writes it to
				// postToFile, honoring includeHeaders. It returns before any network send or reply
				// parsing.
				byte[] data = await gJ("POST");
				await Jwq.n(data, includeHeaders, null, sn(), postToFile);
				return;
			}
			await base.o(sh());
			if (rnifVersion == 1)
			{
				// The response packager receives the transport's co() and cn() values, which wh
				// and ws also expose, together with the engine certificate.
				response.Bm(co());
				response.Bc(cn());
				response.BB(certificate);
				if (responseVerifyCert != null)
				{
					response.Bl(responseVerifyCert);
				}
				else
				{
					response.Bl(R());
				}
				try
				{
					// Sync replies get oV(true) followed by KM(). Async replies get only
					// oV(false). Any Jqo is rethrown with the prefix "Unable to parse response: ".
					if (responseType == 0)
					{
						await response.oV(true);
						await response.KM();
					}
					else
					{
						await response.oV(false);
					}
				}
				catch (Jqo ex)
				{
					throw new Jqo(ex, "Unable to parse response: " + ex.S());
				}
			}
		}

		public string wh()
		{
			return co();
		}

		public byte[] ws()
		{
			return cn();
		}

		/// <summary>
		/// This async reset uses KF on the request packager, while bf uses Kw. Neither clears the
		/// custom header list or the certificates, so those carry over to the next wf call.
		/// </summary>
		public override async Task U()
		{
			await request.KF();
			postToFile = null;
			includeHeaders = true;
		}

		public override void bf()
		{
			request.Kw();
			postToFile = null;
			includeHeaders = true;
		}

		private bool IsPostingToFile()
		{
			// wf checks this to choose between writing to postToFile and sending over the network.
			return !JqY.bL(postToFile);
		}

		/// <summary>
		/// The overrides from here to the end forward transport events to the owner, and drop them
		/// when there is no owner.
		/// </summary>
		public override async Task A(int statusCode, string description)
		{
			if (owner != null)
			{
				owner.FireConnected(statusCode, description);
			}
		}

		public override async Task W(int statusCode, string description)
		{
			if (owner != null)
			{
				owner.FireDisconnected(statusCode, description);
			}
		}

		public override void cW(string location, bool[] accept)
		{
			if (owner != null)
			{
				owner.FireRedirect(location, accept);
			}
		}

		public override void b(string name, string value, string expires, string domain, string path, bool secure)
		{
			// Cookies are also forwarded only while the inherited field biu is null.
			if (owner != null && biu == null)
			{
				owner.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (owner != null)
			{
				owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		public override void FireSSLStatus(string message)
		{
			if (owner != null)
			{
				owner.FireSSLStatus(message);
			}
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (owner != null)
			{
				owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public override void FireError(int errorCode, string description)
		{
			if (owner != null)
			{
				owner.FireError(errorCode, description);
			}
		}
	}
}
