/*
 * Receives one inbound RosettaNet-style message over HTTP, hands it to a SyncRnifPackager and can
 * send back a reply. The request is read into the BxC field, either by gn or through the body and
 * header setters. gR then resolves the RNIF version and response mode from headers or
 * ExpectedVersion and gives headers and body to the packager, and gQ runs the packager's FY step
 * and records the message digest. Most public members forward to that one packager, so gR, gQ, the
 * getters, the setters and gI all share its state; gI packs its output and writes it either to
 * responseFile or through the HTTP environment.
 */
using System;

namespace alviVia {
    using System;
	using Thread = System.Threading.Thread;
	using System.IO;
	using System.Globalization;
	using System.Reflection;

	internal sealed class SyncRnifReceiverEngine: egJ
	{  // class SyncRnifReceiverEngine

		/// <summary>
		/// Internal version codes are 0 for 1.1 and 1 for 2.0. ExpectedVersion uses a different
		/// scheme: 1 and 2 select these codes and 0 means detect from the request headers.
		/// </summary>
		const int RnifVersion11 = 0;
		const int RnifVersion20 = 1;
		/// <summary>
		/// Set from x-RN-Response-Type only for 2.0 requests; for 1.1 it keeps its prior value,
		/// which starts as synchronous.
		/// </summary>
		const int ResponseSynchronous = 0;
		const int ResponseAsynchronous = 1;

		int responseType = ResponseSynchronous;
		int rnifVersion = RnifVersion20;
		/// <summary>
		/// Passed as the first value to the response object in gI; changed only through the
		/// HTTPStatusCode property and defaults to 200.
		/// </summary>
		int httpStatusCode = 200;
		BxC http = null;
        /// <summary>
        /// Starts as ewY.h and is replaced by packager.a() in gQ, so MessageDigest reports the
        /// initial value until gQ has run.
        /// </summary>
        byte[] messageDigest = ewY.h;

		//events object
        BiS owner = null;
		SyncRnifPackager packager = null;
		/// <summary>
		/// Passed to http.C in gn when the request is read.
		/// </summary>
		bool normalizeCRLF = false;
		/// <summary>
		/// With 0, gR detects the version from request headers; 1 forces 1.1, 2 forces 2.0, and any
		/// other value makes gR throw 3004.
		/// </summary>
		int expectedVersion = 0;
		/// <summary>
		/// When ewa.lP reports false for this value, gI hands the packed reply to BLw.k instead of
		/// the HTTP environment; gV sets it back to empty.
		/// </summary>
		string responseFile = "";
		/// <summary>
		/// Chooses in gI between response.pv() and environment.pG().pQ() after the reply is
		/// written; gV resets it to false.
		/// </summary>
		bool useResponseEnd = false;

		 /// <summary>
		 /// Default environment; YY replaces it and rebinds http only when given a non-null object.
		 /// </summary>
		 Bhg httpEnvironment = Bhg.S();

		/// <summary>
		/// The BxC is bound to the current environment before any read. events is kept only when it
		/// is a BiS; otherwise FireError does nothing.
		/// </summary>
		public SyncRnifReceiverEngine(Object events, Object context):base(context) 
		{ // constructor
			this.http = new BxC();
			this.http.S(httpEnvironment);
			packager = new SyncRnifPackager(context);
			if(events is BiS) {
                owner = (BiS) events;
            }


        } // SyncRnifReceiverEngine

		/// <summary>
		/// The accessors from here to jX forward to the same packager that gR fills and gI packs,
		/// so what they return depends on which of those has run.
		/// </summary>
		public Bha w()
		{ // getAttachment
			return packager.S();
		}

		public string g()
		{
			return packager.j();
		}

		public int P()
		{
			return packager.Y();
		}

		public int j()
		{
			return responseType;
		}

		/// <summary>
		/// Holds 0 for 1.1 or 1 for 2.0 as resolved by gR, and 1 before any request has been
		/// parsed.
		/// </summary>
		public int M()
		{ // getRNIFVersion
			return rnifVersion;
		}

		public string R()
		{
			return packager.L();
		}

		public etP n()
		{
			return packager.k();
		}

		public string V()
		{
			return eaL.o(packager.C());
		}

		public etP C()
		{
			return packager.P();
		}

		public etP a()
		{
			return packager.D();
		}

		public string B()
		{
			return packager.q();
		}

		public string k()
		{
			return packager.w();
		}

		public string S()
		{
			return packager.X();
		}

		public string z()
		{
			return packager.z();
		}

		public string wd()
		{
			return packager.jS();
		}

		public string ww()
		{
			return packager.jj();
		}

		public string wg()
		{
			return packager.jT();
		}

		public string wO()
		{
			return packager.ji();
		}

		public string wP()
		{
			return packager.jN();
		}

		public string wj()
		{
			return packager.jE();
		}

		public bool wM()
		{
			return packager.jL();
		}

		public string wU()
		{
			return packager.jC();
		}

		public string we()
		{
			return packager.jU();
		}

		public bool wx()
		{
			return packager.jD();
		}

		public string wT()
		{
			return packager.jP();
		}

		public string wf()
		{
			return packager.jr();
		}

		public string wR()
		{
			return packager.jk();
		}

		public bool wQ()
		{
			return packager.jV();
		}

		public string wn()
		{
			return packager.ja();
		}

		public string wV()
		{
			return packager.jq();
		}

		public string wI()
		{
			return packager.jw();
		}

		public string wC()
		{
			return packager.jX();
		}

		public bool wa()
		{
			return packager.jz();
		}

		public string wy()
		{
			return packager.YS();
		}

		public string wB()
		{
			return packager.Yj();
		}

		public string wh()
		{
			return packager.YY();
		}

		public string wk()
		{
			return packager.YF();
		}

		public string wl()
		{
			return packager.Yo();
		}

		public string wS()
		{
			return packager.Yb();
		}

		public int wz()
		{
			return packager.Ym();
		}

		public string gd()
		{
			return packager.Yh();
		}

		public string gw()
		{
			return packager.YT();
		}

		public string gg()
		{
			return packager.Yi();
		}

		public string gO()
		{
			return packager.Yg();
		}

		public Bha gP()
		{
			return packager.YE();
		}

		public bool gj()
		{
			return packager.YL();
		}

        public string gM()
        {
            return packager.YU();
        }

        public string gU()
        {
            return packager.YD();
        }

		public string ge()
		{
			return packager.YP();
		}

		public void S(string value)
		{
			 packager.o(value);
		}

		public void j(int value)
		{
			 packager.w(value);
		}

		public void Y(string value)
		{
			 packager.V(value);
		}

		public void F(etP value)
		{
			 packager.n(value);
		}

		public void o(etP value)
		{
			 packager.k(value);
		}

		public void i(etP value)
		{
			 packager.D(value);
		}

		public void g(string value)
		{
			 packager.q(value);
		}

		public void E(string value)
		{
			 packager.i(value);
		}

		public void L(string value)
		{
			 packager.z(value);
		}

		public void D(string value)
		{
			 packager.FU(value);
		}

		public void P(string value)
		{
			 packager.FH(value);
		}

		public void k(string value)
		{
			 packager.Fm(value);
		}

		public void C(string value)
		{
			 packager.Fg(value);
		}

		public void V(string value)
		{
			 packager.Fp(value);
		}

		public void a(string value)
		{
			 packager.Fo(value);
		}

		public void q(string value)
		{
			 packager.Fw(value);
		}

		public void w(bool value)
		{
			 packager.FV(value);
		}

		public void X(string value)
		{
			 packager.FD(value);
		}

		public void z(string value)
		{
			 packager.FX(value);
		}

		public void jS(bool value)
		{
			 packager.FA(value);
		}

		public void jj(string value)
		{
			 packager.Fs(value);
		}

		public void jY(string value)
		{
			 packager.Fk(value);
		}

		public void jF(string value)
		{
			 packager.Fn(value);
		}

		public void jo(bool value)
		{
			 packager.FJ(value);
		}

		public void jb(string value)
		{
			 packager.Fq(value);
		}

		public void jm(string value)
		{
			 packager.Fy(value);
		}

		public void jh(string value)
		{
			 packager.Fc(value);
		}

		public void jT(string value)
		{
			 packager.Fi(value);
		}

		public void ji(bool value)
		{
			 packager.Fz(value);
		}

		public void jg(string value)
		{
			 packager.tU(value);
		}

		public void jN(string value)
		{
			 packager.tF(value);
		}

		public void jE(string value)
		{
			 packager.tt(value);
		}

		public void jL(string value)
		{
			 packager.tH(value);
		}

		public void jU(string value)
		{
			 packager.tm(value);
		}

		public void jD(string value)
		{
			 packager.tb(value);
		}

		public void jP(int value)
		{
			 packager.tr(value);
		}

		public void jr(string value)
		{
			 packager.tL(value);
		}

		public void jk(string value)
		{
			 packager.tg(value);
		}

		public void jC(string value)
		{
			 packager.tp(value);
		}

		public void jV(string value)
		{
			 packager.tE(value);
		}

		public void ja(bool value)
		{
			 packager.tw(value);
		}

		public void jq(string value)
		{
			 packager.tV(value);
		}

		public void jw(string value)
		{
			 packager.tD(value);
		}

		public void jX(string value)
		{
			 packager.tA(value);
		}

		/// <summary>
		/// Hands the bytes straight to the BxC; YF also routes stream input through here.
		/// </summary>
		public void jz(byte[] value)
		{ // setRequestBodyBytes
			this.http.Y(value);
		}

		/// <summary>
		/// Throws 3001 unless http.E() is true; gR and gQ use the same guard.
		/// </summary>
		public byte[] gx()
		{ // getRequestBodyBytes
			if(!(this.http.E())) {
                throw new ewr(3001, "Must read HTTP request first.");
            }


            return this.http.z();
		}

		public void YS(Bha value)
		{
			this.http.w(value);
		}

		public Bha gT()
		{
			return this.http.ci();
		}

		/// <summary>
		/// Parses the raw header text into a fresh Bha with eLh.n and installs it through YS; gf
		/// goes the other way, rendering gT() back to text with eLh.C.
		/// </summary>
		public void Yj(string value)
		{
			Bha headers = new Bha();
			eLh.n(headers, value);

            this.YS(headers);
		}

		public string gf()
		{
			return eLh.C(this.gT());
		}

		/// <summary>
		/// A null argument is ignored, so the previous environment stays bound.
		/// </summary>
		public void YY(Object environment)
		{
			if(environment != null) {
				httpEnvironment = new Bhg(environment);
				this.http.S(httpEnvironment);
			}
		}

		/// <summary>
		/// Branches are chosen by the name passed to property.S. In most branches, when
		/// property.Or() is true the current value is returned as text; otherwise a value taken
		/// from property is stored and the method returns an empty string. Names not listed go to
		/// base.TO.
		/// </summary>
		protected internal override string TO(ewq property)
		{
			if(property.S("AttachmentOutputPath")) {
				if(property.Or()) {
					return packager.FF();
				}
				 packager.ti(property.Of());
			} else if(property.S("MessageDigest") && property.Or()) {
				return ewa.Br(this.messageDigest);
			} else if(property.S("SignatureAlgorithm")) {
				if(property.Or()) {
					return this.V();
				}
				 packager.X(property.Of());
			} else if(property.S("NormalizeCRLF")) {
				if(property.Or()) {
					// Concatenating a bool with "" yields "True" or "False".
					return normalizeCRLF + "";
				}
				normalizeCRLF = property.Op();
			} else if(property.S("ContentIdWithBrackets")) {
				if(property.Or()) {
					return packager.F() + "";
				}
				 packager.F(property.Op());
			} else if(property.S("IncludePrologueAndDTD")) {
				if(property.Or()) {
					return packager.o() + "";
				}
				 packager.t(property.Op());
			} else if(property.S("TransferredHeaders")) {
				if(property.Or()) {
					return this.http.cn().ToString();
				}
			} else if(property.S("TransferredData")) {
				if(property.Or()) {
					return ewa.Br(this.http.M());
				}
			} else if(property.S("HTTPStatusCode")) {
				if(property.Or()) {
					return httpStatusCode + "";
				}
				// Stored without a range check and passed unchanged to the response in gI.
				httpStatusCode = property.Oh();
			} else if(property.S("GlobalProcessCode")) {
				if(property.Or()) {
					return packager.YN();
				}
				 packager.to(property.Of());
			} else if(property.S("FromPartnerClassificationCode")) {
				if(property.Or()) {
					return packager.jg();
				}
				 packager.FE(property.Of());
			} else if(property.S("ToPartnerClassificationCode")) {
				if(property.Or()) {
					return packager.jY();
				}
				 packager.Fb(property.Of());
			} else if(property.S("TransactionCode")) {
				if(property.Or()) {
					return packager.jF();
				}
				 packager.Fr(property.Of());
			} else if(property.S("TransactionId")) {
				if(property.Or()) {
					return packager.jo();
				}
				 packager.FL(property.Of());
			} else if(property.S("ExpectedVersion")) {
				if(property.Or()) {
					return expectedVersion + "";
				}
				// Stored unvalidated; only gR rejects values other than 0, 1 or 2, and it does so
				// at parse time.
				expectedVersion = property.Oh();
			} else if(property.S("AllowDifferentContentType")) {
				if(property.Or()) {
					return packager.YV() + "";
				}
				 packager.tJ(property.Op());
			} else if(property.S("RequireEncryption")) {
				if(property.Or()) {
					return packager.g() + "";
				}
				 packager.L(property.Op());
			} else if(property.S("RequireSignature")) {
				if(property.Or()) {
					return packager.E() + "";
				}
				 packager.g(property.Op());
			} else if(property.S("responseToFile")) {
				if(property.Or()) {
					return responseFile + "";
				}
				// Becomes the target path used by gI until gV clears it.
				responseFile = property.OJ();
			} else if(property.S("ParsedServiceHeader")) {
				if(property.Or()) {
					return packager.Ya() + "";
				}
			} else if(property.S("AttachmentFilename") && property.Or()) {
				Btf attachment = (Btf) packager.S()[property.Od()];
				return (attachment == null) ? "" : attachment.P();
			} else if(property.S("UseResponseEnd")) {
				if(property.Or()) {
					return useResponseEnd + "";
				}
				useResponseEnd = property.Op();
			} else {
				return base.TO(property);
			}

            return "";
		}

		public void n(int index, BSi stream)
		{ // setAttachmentAsStream
			// Casts the entry at index to Btf and passes it the stream.
			Btf attachment = (Btf) this.w()[index];
			attachment.n(stream);
		}

		/// <summary>
		/// Copies the stream into an edB buffer 4096 bytes at a time until Af returns zero or less,
		/// then stores the gathered bytes with jz. For example, a 10,000-byte stream that fills
		/// each read takes reads of 4096, 4096 and 1808 bytes. An IOException becomes ewr 751.
		/// </summary>
		public void YF(BSi stream)
		{ // setRequestBodyStream
			try {
				edB output = new edB();
                byte[] chunk = new byte[4096];

                int read = 0;
				while((read = stream.Af(chunk, 0, chunk.Length)) > 0) {
					output.Ap(chunk, 0, read);
				}
				this.jz(output.V());
			} catch(IOException ex) {
				throw new ewr(751, ewr.n(ex));
			}
		}

		/// <summary>
		/// Requires http.E() to be true, else 3001. packager.Fo and packager.tz run before any
		/// header check, so a later 3003 or 3004 throw happens after them but before the Ft, FF and
		/// tc steps at the end.
		/// </summary>
		public void gR()
		{ // readPackage
			if(!(this.http.E())) {
                throw new ewr(3001, "Must read HTTP request first.");
            }


            packager.Fo();
			packager.tz(this.http.F());
			
			BtC headers = 
				this.http.cn();

			// When x-RN-Version is present it decides the version. If it is absent or empty, a
			// Content-type containing application/x-rosettanet-agent after invariant lowercasing
			// means 1.1, and anything else throws 3003. For example,
			// "Application/X-RosettaNet-Agent; version=1.0" lowercases to a match and gives 1.1.
			if(expectedVersion == 0) {
				string version = headers.n("x-RN-Version");
				if(version == null || version.Equals("")) {
					bool missing = true;

                    string contentType = 
						headers.n("Content-type");
					if(contentType != null && (contentType.Length > 0)) {
						contentType = contentType.ToLower(CultureInfo.InvariantCulture);
						if(contentType.IndexOf("application/x-rosettanet-agent", 
							StringComparison.Ordinal) >= 0) {
							rnifVersion = RnifVersion11;
							missing = false;
						}
					}

					if(missing) {
						throw new ewr(3003, "Missing x-RN-Version header in HTTP request.");
					}
				} else {
					// Exact, case-sensitive comparison: "RosettaNet/V02.00" gives 2.0, while
					// "rosettanet/v02.00" throws 3004.
					if(version.Equals("RosettaNet/V01.01")) {
						rnifVersion = RnifVersion11;
					}
					else if(version.Equals("RosettaNet/V02.00")) {
						rnifVersion = RnifVersion20;
					}
					else {
						throw new ewr(3004, "Unknown x-RN-Version header value.");
					}
				}
			}
			else if(expectedVersion == 1) {
				rnifVersion = RnifVersion11;
			}
			else if(expectedVersion == 2) {
				rnifVersion = RnifVersion20;
			}
			else {
				throw new ewr(3004, "Unknown ExpectedVersion config value.");
			}

			// The resolved code, 0 or 1, goes to the packager before its headers and body are
			// stored.
			packager.H(rnifVersion);

			// Only 2.0 requests must carry x-RN-Response-Type, and it must be exactly sync or
			// async; other values throw 3004.
			if(rnifVersion == RnifVersion20) {
				string responseTypeHeader = headers.n("x-RN-Response-Type");
				
				if(responseTypeHeader == null || responseTypeHeader.Equals("")) {
					throw new ewr(3003, "Missing x-RN-Response-Type header in HTTP request.");
				}
            		
				if(responseTypeHeader.Equals("sync")) {
					responseType = ResponseSynchronous;
				}
				else if(responseTypeHeader.Equals("async")) {
					responseType = ResponseAsynchronous;
				}
				else {
					throw new ewr(3004, "Unknown x-RN-Response-Type header value.");
				}
			}
            
			packager.Ft(this.http.cn().ToString());
			packager.FF(this.http.M());
			// Marks that a parsed package is loaded. SyncRnifSenderEngine clears this flag for an async reply, so
			// it has to be set after the headers and body are stored.
			packager.tc(true);
		}

		/// <summary>
		/// Guarded by http.E() like gR. After packager.FY it stores packager.a() as messageDigest,
		/// which is what the MessageDigest property then returns.
		/// </summary>
		public void gQ()
		{
			if(!(this.http.E())) {
                throw new ewr(3001, "Must read HTTP request first.");
            }


            ((ewY) packager).S().g(vdu.V());
			packager.FY();
			messageDigest = packager.a();
		}

		public void gn()
		{ // receivePackage

			// Reads the request from the server environment, with CRLF normalization if set, for gR to parse.
			this.http.C(normalizeCRLF);
			
			this.gR();
		}

		/// <summary>
		/// Returns one named header from the BxC's current header set via BtC.n.
		/// </summary>
		public string Yo(string name)
		{
			return this.http.cn().n(name);
		}

		/// <summary>
		/// Calls packager.Fo, sets responseFile to empty and useResponseEnd to false;
		/// httpStatusCode and the other settings are kept.
		/// </summary>
		public void gV()
		{ // sendResponseReset
			packager.Fo();
			responseFile = "";
			useResponseEnd = false;
		}

		/// <summary>
		/// Throws 702 for 1.1 requests. packager.Fj runs before either branch, so Yk and Yr are
		/// read after it.
		/// </summary>
		public void gI()
		{ // sendResponse
			if(rnifVersion == RnifVersion11) {
				throw new ewr(702, "This method is unavailable for version 1.1.");
			}

			packager.Fj();

			// If not sending to a file make sure we've got the proper
			// proxy reference and send back through the HTTP channel.
			if(!(ewa.lP(responseFile))) {
				BLw.k(packager.Yk(), packager.Yr(), responseFile);
			} else {
                Bhg environment = httpEnvironment;
				if(environment == null) {
					string message = "There is no HTTP environment in which to send a response.";
					throw new ewr(721, message);
				}

				// The status code goes in first, then one call per header pair from eLh parsing
				// packager.Yk(), then Content-Length from the body size (a 512-byte body gives
				// "512"), then the body bytes.
				Bhd response = environment.pd();
				response.fd(httpStatusCode);

				eLh headerParser = new eLh();
				headerParser.L(packager.Yk());
				headerParser.C();

                int i;
				for(i = 0; i < headerParser.S(); i++) {
					response.IT(headerParser.H(i), headerParser.M(i));
				}
                byte[] body = 
						packager.Yr();
				response.IT("Content-Length", body.Length + "");
				response.fG(body);
				response.pT();

				if(useResponseEnd) {
					response.pv();
				}
				else {
					environment.pG().pQ();
				}
			}
		}

        ///<summary>
        ///Fires the Error event.
        ///</summary>
        public override void FireError(int code, string message) { if (owner != null) owner.FireError(code, message); }

    } // class SyncRnifReceiverEngine

} // namespace alviVia
