/*
 * Sends one RosettaNet-style request through the etf base and, for version 2.0, loads the reply.
 * Request settings go to the request SyncRnifPackager; a separate response packager holds the
 * checks applied to the reply, and custom headers are kept in two parallel lists. mk drives a
 * send: it chooses the signing certificate and adds version-specific headers or a content type. It
 * then packs the request and hands headers and body to the base. Finally it either writes
 * everything to postToFile or calls base.w and loads hy() and hF() into the response packager.
 * Base callbacks are forwarded to a BiC owner when one was supplied.
 */
using System;

namespace alviVia {
    using System;
	using Thread = System.Threading.Thread;

	internal sealed class SyncRnifSenderEngine: etf {  // class SyncRnifSenderEngine
		/// <summary>
		/// Codes 0 and 1 are the only values that t and w accept.
		/// </summary>
		const int RnifVersion11 = 0;
		const int RnifVersion20 = 1;
		const int ResponseSynchronous = 0;

		int responseType = ResponseSynchronous;
		int rnifVersion = RnifVersion20;
		BiC owner = null;
		/// <summary>
		/// Parallel lists: index i of headerNames pairs with index i of headerValues, and n(name,
		/// value) keeps them aligned.
		/// </summary>
		Bha headerNames = new Bha(),
			headerValues = new Bha();
		SyncRnifPackager request = null;
		SyncRnifPackager response = null;
		/// <summary>
		/// certificate and signerCert must pass Uv() when non-null. A non-null responseCert is
		/// given to the response packager's n in place of R().
		/// </summary>
		etP certificate = null,
			signerCert = null,
			responseCert = null;
		/// <summary>
		/// When true, mk gives the request signerCert; otherwise it gives certificate.
		/// </summary>
		bool useSignerCert = true;
		/// <summary>
		/// Null after vm. When ewa.lP reports false for it, mk writes the request to this path
		/// instead of calling base.w.
		/// </summary>
		string postToFile = null;
		bool includeHeaders = true;

		/// <summary>
		/// The base is built first. vm then clears request state, and any ewr it throws is
		/// swallowed so construction continues. events is used only when it is a BiC.
		/// </summary>
		public SyncRnifSenderEngine(Object events, Object context):base(events, context) 
		{ // constructor
			this.request = new SyncRnifPackager(context);
			response = new SyncRnifPackager(context);

			try {
				this.vm();
			}
			catch(ewr) {}

			if(events is BiC) {
                owner = (BiC) events;
            }

        } // SyncRnifSenderEngine

		public Bha a()
		{
			return this.request.S();
		}

		public string o()
		{
			return this.request.j();
		}

		public int w()
		{
			return this.request.Y();
		}

		public int n()
		{
			return responseType;
		}

		public int S()
		{ // getRNIFVersion
			return rnifVersion;
		}

		public string B()
		{
			return this.request.L();
		}

		public etP Y()
		{
			return certificate;
		}

		public etP R()
		{
			return this.request.D();
		}

		public etP k()
		{
			return responseCert;
		}

		public etP u()
		{
			return signerCert;
		}

		public string E()
		{
			return eaL.o(this.request.C());
		}

		public string L()
		{
			return this.request.q();
		}

		public string i()
		{
			return this.request.w();
		}

		public string C()
		{
			return this.request.X();
		}

		public string D()
		{
			return this.request.z();
		}

		public string j()
		{
			return this.request.jS();
		}

		public string P()
		{
			return this.request.jj();
		}

		public string oa()
		{
			return this.request.jT();
		}

		public string oo()
		{
			return this.request.ji();
		}

		public string om()
		{
			return this.request.jN();
		}

		public string ow()
		{
			return this.request.jE();
		}

		public bool ox()
		{
			return this.request.jL();
		}

		public string ov()
		{
			return this.request.jU();
		}

		public string on()
		{
			return this.request.jC();
		}

		public bool oS()
		{
			return this.request.jD();
		}

		public string oT()
		{
			return this.request.jP();
		}

		public string oB()
		{
			return this.request.jr();
		}

		public string oQ()
		{
			return this.request.jk();
		}

		public bool oG()
		{
			return this.request.jV();
		}

		public string oY()
		{
			return this.request.ja();
		}

		public string oR()
		{
			return this.request.jq();
		}

		public string ok()
		{
			return this.request.jw();
		}

		public string ou()
		{
			return this.request.jX();
		}

		public bool of()
		{
			return this.request.jz();
		}

		public string oE()
		{
			return this.request.YS();
		}

		public string oL()
		{
			return this.request.Yj();
		}

		public string oi()
		{
			return this.request.YY();
		}

		public string oC()
		{
			return this.request.YF();
		}

		public string oD()
		{
			return this.request.Yo();
		}

		public string oj()
		{
			return this.request.Yb();
		}

		public int oP()
		{
			return this.request.Ym();
		}

		public string oh()
		{
			return this.request.Yh();
		}

		public string oZ()
		{
			return this.request.YT();
		}

		public string ma()
		{
			return this.request.Yi();
		}

		public string mo()
		{
			return this.request.Yg();
		}

		public Bha mw()
		{
			return this.request.YE();
		}

		public bool mn()
		{
			return this.request.YL();
		}

        public string mS()
        {
            return this.request.YU();
        }

        public string mB()
        {
            return this.request.YD();
        }

		public string mY()
		{
			return this.request.YP();
		}

		public void j(string value)
		{
			 this.request.o(value);
		}

		public void Y(int value)
		{
			 this.request.w(value);
		}

		/// <summary>
		/// Accepts only 0 (sync) or 1; anything else throws 3004. mk reads it when building the
		/// x-RN-Response-Type header.
		/// </summary>
		public void w(int value)
		{
			 if(value < 0 || value >= 2) {
				throw new ewr(3004, "Invalid response type value.");
			}
			responseType = value;
		}

		/// <summary>
		/// Same 0 to 1 range as w, but it also passes the value to the request packager so both
		/// hold the same version.
		/// </summary>
		public void t(int value)
		{ // setRNIFVersion
			if(value < 0 || value >= 2) {
				throw new ewr(3004, "Invalid RNIF version value.");
			}
			rnifVersion = value;
			this.request.H(value);
		}

		public void u(string value)
		{
			 this.request.V(value);
		}

		/// <summary>
		/// A null value is accepted; a non-null one that fails Uv() throws 10223 and leaves
		/// certificate unchanged.
		/// </summary>
		public void H(etP value)
		{
			if(value != null && !(value.Uv())) {
				throw new ewr(10223, "Certificate must have a private key.");
			}

			certificate = value;
		}

		public void i(etP value)
		{
			 this.request.D(value);
		}

		public void k(etP value)
		{
			responseCert = value;
		}

		public void P(etP value)
		{
			if(value != null && !(value.Uv())) {
				throw new ewr(10223, "SignerCert must have a private key.");
			}
			signerCert = value;
		}

		/// <summary>
		/// Runs the string through BLw.C before handing it to the request.
		/// </summary>
		public void n(string value)
		{
			 this.request.X(BLw.C(value));
		}

		public void C(string value)
		{
			 this.request.q(value);
		}

		public void dj(string value)
		{
			 this.request.i(value);
		}

		public void dY(string value)
		{
			 this.request.z(value);
		}

		public void dw(string value)
		{
			 this.request.FU(value);
		}

		public void dt(string value)
		{
			 this.request.FH(value);
		}

		public void du(string value)
		{
			 this.request.Fm(value);
		}

		public void dH(string value)
		{
			 this.request.Fg(value);
		}

		public void di(string value)
		{
			 this.request.Fp(value);
		}

		public void dk(string value)
		{
			 this.request.Fo(value);
		}

		public void dP(string value)
		{
			 this.request.Fw(value);
		}

		public void dn(bool value)
		{
			 this.request.FV(value);
		}

		public void dC(string value)
		{
			 this.request.FD(value);
		}

		public void Yj(string value)
		{
			 this.request.FX(value);
		}

		public void Yd(bool value)
		{
			 this.request.FA(value);
		}

		public void YY(string value)
		{
			 this.request.Fs(value);
		}

		public void Yr(string value)
		{
			 this.request.Fk(value);
		}

		public void Yw(string value)
		{
			 this.request.Fn(value);
		}

		public void Ys(bool value)
		{
			 this.request.FJ(value);
		}

		public void Yt(string value)
		{
			 this.request.Fq(value);
		}

		public void Yu(string value)
		{
			 this.request.Fy(value);
		}

		public void Yv(string value)
		{
			 this.request.Fc(value);
		}

		public void YA(string value)
		{
			 this.request.Fi(value);
		}

		public void Yf(bool value)
		{
			 this.request.Fz(value);
		}

		public void Ye(string value)
		{
			 this.request.tU(value);
		}

		public void YG(string value)
		{
			 this.request.tF(value);
		}

		public void Yx(string value)
		{
			 this.request.tt(value);
		}

		public void YH(string value)
		{
			 this.request.tH(value);
		}

		public void YO(string value)
		{
			 this.request.tm(value);
		}

		public void YQ(string value)
		{
			 this.request.tb(value);
		}

		public void Yi(int value)
		{
			 this.request.tr(value);
		}

		public void Yk(string value)
		{
			 this.request.tL(value);
		}

		public void YP(string value)
		{
			 this.request.tg(value);
		}

		public void Yn(string value)
		{
			 this.request.tp(value);
		}

		public void YC(string value)
		{
			 this.request.tE(value);
		}

		public void Yl(bool value)
		{
			 this.request.tw(value);
		}

		public void Yb(string value)
		{
			 this.request.tV(value);
		}

		public void Ym(string value)
		{
			 this.request.tD(value);
		}

		public void YZ(string value)
		{
			 this.request.tA(value);
		}

		/// <summary>
		/// Most names act on the request packager. AllowDifferentContentType, RequireEncryption and
		/// RequireSignature act on the response packager instead, and ContentIdWithBrackets sets
		/// both but reads from the request. PrependMessageWithCRLF is delegated whole to the
		/// request's own TO.
		/// </summary>
		protected internal override string TO(ewq property)
		{
			if(property.S("MessageDigest") && property.Or()) {
				return ewa.Br(this.request.a());
			} else if (property.S("PrependMessageWithCRLF")) {
				return this.request.TO(property);
			} else if(property.S("HTTPStatusLine") && property.Or()) {
				return this.ha();
			} else if(property.S("ContentIdWithBrackets")) {
				if(property.Or()) {
					return this.request.F() + "";
				}
				this.request.F(property.Op());
				response.F(property.Op());
			} else if(property.S("IncludePrologueAndDTD")) {
				if(property.Or()) {
					return this.request.o() + "";
				}
				this.request.t(property.Op());
			} else if(property.S("FreeFormTextAttribute")) {
				if(property.Or()) {
					return this.request.YC() + "";
				}
				this.request.tX(property.Of());
			} else if(property.S("RequestHeaders")) {
				// Read-only, like RequestBody: when Or() is false nothing is stored and an empty
				// string is returned.
				if(property.Or()) {
					return this.request.Yk();
				}
			} else if(property.S("RequestBody")) {
				if(property.Or()) {
					return ewa.Br(this.request.Yr());
				}
			} else if(property.S("AuthScheme")) {
				if(property.Or()) {
					return hU() + "";
				}
				GG(property.Oh());
			} else if(property.S("Password")) {
				if(property.Or()) {
					return this.hT();
				}
				GY(property.Of());
			} else if(property.S("User")) {
				if(property.Or()) {
					return hG();
				}
				Rz(property.Of());
			} else if(property.S("ApplyBase64Encoding")) {
				if(property.Or()) {
					return this.request.V() + "";
				}
				this.request.E(property.Op());
			} else if(property.S("GlobalProcessCode")) {
				if(property.Or()) {
					return this.request.YN();
				}
				this.request.to(property.Of());
			} else if(property.S("FromPartnerClassificationCode")) {
				if(property.Or()) {
					return this.request.jg();
				}
				this.request.FE(property.Of());
			} else if(property.S("ToPartnerClassificationCode")) {
				if(property.Or()) {
					return this.request.jY();
				}
				this.request.Fb(property.Of());
			} else if(property.S("TimeToAcknowledgeAcceptance")) {
				if(property.Or()) {
					return this.request.jb();
				}
				this.request.ts(property.Of());
			} else if(property.S("TimeToAcknowledgeReceipt")) {
				if(property.Or()) {
					return this.request.jm();
				}
				this.request.tk(property.Of());
			} else if(property.S("TimeToPerform")) {
				if(property.Or()) {
					return this.request.jh();
				}
				this.request.tn(property.Of());
			} else if(property.S("TransactionCode")) {
				if(property.Or()) {
					return this.request.jF();
				}
				this.request.Fr(property.Of());
			} else if(property.S("TransactionId")) {
				if(property.Or()) {
					return this.request.jo();
				}
				this.request.FL(property.Of());
			} else if(property.S("AllowDifferentContentType")) {
				if(property.Or()) {
					return response.YV() + "";
				}
				response.tJ(property.Op());
			} else if(property.S("UseSignerCert")) {
				if(property.Or()) {
					return useSignerCert + "";
				}
				useSignerCert = property.Op();
			} else if(property.S("RequireEncryption")) {
				if(property.Or()) {
					return response.g() + "";
				}
				response.L(property.Op());
			} else if(property.S("RequireSignature")) {
				if(property.Or()) {
					return response.E() + "";
				}
				response.g(property.Op());
			} else if(property.S("PostToFile")) {
				if(property.Or()) {
					// May return null after vm, unlike the other branches.
					return postToFile;
				}
				postToFile = property.OJ();
			} else if(property.S("IncludeHeaders")) {
				if(property.Or()) {
					return includeHeaders ? "True" : "False";
				}
				includeHeaders = property.Op();
			} else {
				return base.TO(property);
			}

            return "";
		}

		/// <summary>
		/// A new name is appended to both lists. A known name keeps its position and passes the new
		/// value with its existing index to headerValues.o, so repeated mk calls find the 2.0
		/// headers instead of appending them again.
		/// </summary>
		public void n(string name, string value)
		{ // setCustomRequestHeader
			int index = headerNames.IndexOf(name);

			if(index == -1) {
				headerNames.Add(name);
				headerValues.Add(value);
			} else {
				headerValues.o(value, index);
			}
		}

		/// <summary>
		/// Builds one "name: value\r\n" line per custom header, in the order they were added, leaving
		/// out the 2.0 version headers when another version is used. For
		/// example, a header x-A with value 1 gives "x-A: 1\r\n".
		/// </summary>
		string mR()
		{ // prepareHTTPCustomHeaders
			BSL builder = new BSL();

			for(int i = 0; i < headerNames.Count; i++) {
				// Entries named x-RN-Version or x-RN-Response-Type stay in the lists after a 2.0
				// send; this test keeps them off later requests for other versions.
				if(rnifVersion != RnifVersion20 && ("x-RN-Version".Equals(headerNames[i]) || "x-RN-Response-Type".Equals(headerNames[i]))) {
					continue;
				}
				builder.fx(headerNames[i] + ": " + headerValues[i] + "\r\n");
			}
            return builder.n();
		}

		/// <summary>
		/// Order matters. The certificate and version headers are set before request.Fj packs the
		/// request. mR runs after the n calls so it includes the new headers. The custom headers
		/// are placed ahead of request.Yk() in Gu.
		/// </summary>
		public void mk()
		{
			this.request.k(useSignerCert ? signerCert : certificate);

			switch(rnifVersion) {
                case RnifVersion11:
				{
					// 1.1 passes a content type to RN instead of adding x-RN headers.
					this.RN("application/x-rosettanet-agent; version=1.0");
				}
					break;
                case RnifVersion20:
				{
					n("x-RN-Version", "RosettaNet/V02.00");
					n("x-RN-Response-Type", (responseType == ResponseSynchronous) ? "sync" : "async");
				}
					break;
			}
            
			this.request.Fj();
			Gu(mR() + this.request.Yk());
			Ro(this.request.Yr());

			// response.Fo runs on every send, including sends to a file, before any reply data is
			// loaded.
			response.Fo();

			if(this.mL()) {
				BLw.P(this.z("POST"), includeHeaders, null, this.hv(), postToFile);
			} else {
				base.w(this.cj());

				// Only 2.0 loads the reply. The response packager receives hy() and hF(), then
				// certificate (never signerCert), then responseCert or, if that is null, the
				// request's R().
				if(rnifVersion == RnifVersion20) {
					response.Ft(this.hy());
					response.FF(this.hF());
					response.k(certificate);

					if(responseCert != null) {
						response.n(responseCert);
					} else {
						response.n(this.R());
					}
					try {
						// Synchronous mode sets tc(true) and runs FY; asynchronous mode sets
						// tc(false) and skips FY. Any ewr is rewrapped with the "Unable to parse
						// response" prefix.
						if(responseType == ResponseSynchronous) {
							response.tc(true);
							response.FY();
						} else {
							response.tc(false);
						}
					} catch(ewr ex) {
						throw new ewr(ex, "Unable to parse response: " + ex.P());
					}
				}
			}
		}

		public string mu()
		{
			return this.hy();
		}

		public byte[] mE()
		{
			return this.hF();
		}

		/// <summary>
		/// Calls request.Fo and clears the send-target settings; custom headers, certificates and
		/// response settings survive.
		/// </summary>
		public override void vm()
		{ // reset
			this.request.Fo();
			postToFile = null;
			includeHeaders = true;
		}

		bool mL()
		{ // sendToFile
			return !(ewa.lP(postToFile));
		}

		public override void QO(int statusCode, string description)
		{
			if(owner != null) {
				owner.FireConnected(statusCode, description);
			}
		}

		public override void QU(int statusCode, string description)
		{
			if(owner != null) {
				owner.FireDisconnected(statusCode, description);
			}
		}

		public override void QJ(string location, bool[] accept)
		{
			if(owner != null) {
				owner.FireRedirect(location, accept);
			}
		}

		public override void d(string name, string value, string expires, string domain, string path, 
			bool secure)
		{
			// Skipped while vdv is non-null.
			if(owner != null && vdv == null) {
				owner.FireSetCookie(name, value, expires, domain, path, secure);
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if(owner != null) {
				owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

        ///<summary>
        ///Fires the SSLStatus event.
        ///</summary>
        public override void FireSSLStatus(string eventInfo) { if (owner != null) owner.FireSSLStatus(eventInfo); }

        ///<summary>
        ///Fires the SSLServerAuthentication event.
        ///</summary>
        public override void FireSSLServerAuthentication(
            byte[] CertEncoded, string CertSubject, string CertIssuer, string Status, bool[] Accept) {
            if (owner != null) owner.FireSSLServerAuthentication(CertEncoded, CertSubject, CertIssuer, Status, Accept); }


        ///<summary>
        ///Fires the Error event.
        ///</summary>
        public override void FireError(int code, string message) { if (owner != null) {
                owner.FireError(code, message);
            } }
    } // class SyncRnifSenderEngine
}
