/*
 * Receives a RosettaNet-style HTTP request and sends its reply, passing almost every property
 * through to an AsyncRnifPackager (message) while a JwN (transport) holds the raw request bytes
 * and headers. The caller first loads the request, either by pushing bytes through Oj/OE and
 * headers through OO/Oy, or by letting NQ read it through transport. NA then fixes the protocol
 * version and response type from configuration or headers and hands headers and body to the
 * packager. NW and NI run only after that: NW stores the packager's digest, and NI builds the
 * reply and writes it to a file or to the HTTP environment. Named settings are read and written
 * through U.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using nsoftware.Async;
using alviVia.Jce;

namespace alviVia{
#pragma warning disable
    /// <summary>
    /// Errors raised through FireError go to the owning Jgi, if the constructor was given one.
    /// </summary>
    internal sealed class AsyncRnifReceiverEngine : Md{ 
		/// <summary>
		/// Set by NA from x-RN-Response-Type, only when version is 1: "sync" gives 0 and "async"
		/// gives 1.
		/// </summary>
		private int responseType = 0;
        /// <summary>
        /// 0 stands for RosettaNet/V01.01 and 1 for V02.00, as NA assigns them. It starts at 1, and
        /// NK does not reset it.
        /// </summary>
        private int version = 1;
        /// <summary>
        /// Sent as the reply status by NI. Callers can change it through the "HTTPStatusCode"
        /// setting.
        /// </summary>
        private int httpStatusCode = 200;

		private JwN transport;
		/// <summary>
		/// Stays at its initial value until NW copies message.QV() into it. Read back through the
		/// "MessageDigest" setting.
		/// </summary>
		private byte[] messageDigest = JY.bil;
	
		
		private Jgi owner = null;
		private AsyncRnifPackager message = null;
		
		
		/// <summary>
		/// Handed to transport.o by NQ when it reads the request.
		/// </summary>
		private bool normalizeCRLF = false;
		
		/// <summary>
		/// 0 means the version comes from request headers. 1 forces version 0 and 2 forces version
		/// 1. NA rejects any other value with code 3004.
		/// </summary>
		private int expectedVersion = 0;
		
		/// <summary>
		/// When NI finds this set, the reply goes to this path instead of the HTTP response. NK
		/// clears it.
		/// </summary>
		private string responseFile = "";
		/// <summary>
		/// Chooses how NI finishes the HTTP reply: wResponse.cy() when true, otherwise
		/// req.cN().h().
		/// </summary>
		private bool useResponseEnd = false;
		
		private eS environment = eS.j();
		
        /// <summary>
        /// The owner is kept only when x is a Jgi; any other object leaves owner null, so FireError
        /// reports nothing.
        /// </summary>
        public AsyncRnifReceiverEngine(object x, object ab)
            :base(ab){
            transport = new JwN();
			transport.B(environment);
			message = new AsyncRnifPackager(ab);
            if (x is Jgi){
                owner = (Jgi)x;
            }
        }
		
		
		
		/// <summary>
		/// This accessor and the ones that follow return the packager's state unchanged. Only el
		/// converts its value, through JSL.j.
		/// </summary>
		public Joi eA() {
			return message.o();
			
		}
		
		public string eZ() {
			return message.eM();
			
		}
		
		public string ey() {			
			return message.F();
		}
		
		public string ex() {
			return message.eB();
			
		}
		
		public string eW() {
			return message.B();
			
		}
		
		public string ev() {
			return message.Qw();
			
		}
		
		public string eT() {
			return message.QM();
			
		}
		
		public string eU() {			
			return message.QF();
		}
		
		public string eh() {			
			return message.eJ();
		}
		
		public int eK() {
			return responseType;
		}
		
		public int eI() {
			return this.version;
		}
		
		public string eJ() {
			return message.et();
		}
		
		public string eG() {
			return message.eG();
		}
		
		public string er() {			
			return message.er();
		}
		
		public string ef() {
			return message.eU();
			
		}
		
		public string ed() {
			return message.QH();
			
		}
		
		public No ee() {
			return message.QB();
			
		}
		
		public No em() {
			return message.H();
			
		}
		
		public No eN() {
			return message.Qo();
			
		}
		
		public string eO() {			
			return message.QX();
		}
		
		public bool ep() {			
			return message.eV();
		}
		
		public int eQ() {			
			return message.n();
		}
		
		public string el() {
			return JSL.j(message.Qn());
		}
		
		
		public bool ls() {
			return message.ey();
			
		}
		
		public string lc() {
			return message.ep();
			
		}
		
		public string lb() {
			return message.eX();
			
		}
		
		public string lA() {
			return message.eI();
			
		}
		
		public bool lW() {
			return message.ew();
			
		}
		
		public string lQ() {
			return message.eA();
			
		}
		
		public string lK() {
			return message.eF();
			
		}
		
		public string lI() {
			return message.eH();
			
		}
		
		public string ly() {
			return message.eZ();
			
		}
		
		public bool le() {
			return message.dG();
			
		}
		
		public string ll() {
			return message.dQ();
			
		}
		
		public string lN() {
			return message.de();
			
		}
		
		public string lm() {
			return message.dd();
			
		}
		
		public string lT() {
			return message.dK();
			
		}
		
		public string lO() {
			return message.dl();
			
		}
		
		public string lv() {
			return message.ds();
			
		}
		
		public int lU() {
			return message.@do();
			
		}
		
		public string ld() {
			return message.dr();
			
		}
		
		public string lG() {
			return message.dB();
			
		}
		
		public string lr() {
			return message.dc();
			
		}
		
		public string lx() {
			return message.dn();
			
		}
		
		public Joi lf() {
			return message.dt();
			
		}
		
		public bool lJ() {
			return message.dV();
			
		}
		
		public string lp() {
			return message.dM();
			
		}
		
		public string lh() {
			return message.dy();
			
		}
		
		public string lZ() {
			return message.dp();
			
		}
		
		/// <summary>
		/// Setters from here to OW write straight into the packager. Their values only matter if
		/// they are set before NA, NW or NI reads them.
		/// </summary>
		public void E(string x) {
			message.t(x);
		}
		
		public void P(int x) {
			message.q(x);
		}
		
		public void j(string x) {
			message.g(x);
		}
		
		public void D(No x) {
			message.Bl(x);
		}
		
		public void t(No x) {
			message.BB(x);
		}
		
		public void S(No x) {
			message.BA(x);
		}
		
		public void M(string x) {
			message.BV(x);
		}
		
		public void V(string x) {
			message.Bj(x);
		}
		
		public void H(string x) {
			message.BN(x);
		}
		
		public void k(string x) {
			message.BF(x);
		}
		
		public void i(string x) {
			message.Bd(x);
		}
		
		public void g(string x) {
			message.BP(x);
		}
		
		public void B(string x) {
			message.Bs(x);
		}
		
		public void X(string x) {
			message.Be(x);
		}
		
		public void L(string x) {
			message.Br(x);
		}
		
		public void n(string x) {
			message.Bq(x);
		}
		
		public void q(bool x) {
			message.Bg(x);
		}
		
		public void EW(string x) {
			message.BU(x);
		}
		
		public void EE(string x) {
			message.lA(x);
		}
		
		public void EO(bool x) {
			message.By(x);
		}
		
		public void Ey(string x) {
			message.Bh(x);
		}
		
		public void EP(string x) {
			message.Bx(x);
		}
		
		public void Ej(string x) {
			message.BZ(x);
		}
		
		public void Ec(bool x) {
			message.lB(x);
		}
		
		public void ED(string x) {
			message.ll(x);
		}
		
		public void Et(string x) {
			message.lo(x);
		}
		
		public void ES(string x) {
			message.lV(x);
		}
		

		public void EM(string x) {
			message.lj(x);
		}
		
		public void EV(bool x) {
			message.lN(x);
		}
		
		public void EH(string x) {
			message.lF(x);
		}
		
		public void EU(string x) {
			message.lc(x);
		}
		
		public void Ek(string x) {
			message.lm(x);
		}
		
		public void Ei(string x) {
			message.ld(x);
		}
		
		public void Eg(string x) {
			message.lP(x);
		}
		
		public void EB(string x) {
			message.lK(x);
		}
		
		public void EX(int x) {
			message.lt(x);
		}
		
		public void Ef(string x) {
			message.lI(x);
		}

		public void EL(string x) {
			message.ls(x);
		}
		
		public void EA(string x) {
			message.le(x);
		}
		
		public void En(string x) {
			message.lW(x);
		}
		
		public void Er(bool x) {
			message.lq(x);
		}
		
		public void Eq(string x) {
			message.lg(x);
		}
		
		public void EZ(string x) {
			message.lU(x);
		}
		
		public void OW(string x) {
			message.ly(x);
		}
		
		/// <summary>
		/// Replaces the raw request body held by transport. Oj uses this to store what it reads
		/// from a stream.
		/// </summary>
		public void OE(byte[] x) {
			transport.V(x);
		}
		
		/// <summary>
		/// Throws code 3001 unless transport.n() reports that a request has been read.
		/// </summary>
		public byte[] Ns() {
            if(!transport.n()) {
                throw new Jqo(3001, "Must read HTTP request first.");
            }
            return transport.u();
        }
		
		public void OO(Joi x) {
			transport.j(x);
		}
		
		public Joi Nc() {			
			return transport.L();
		}
		
		/// <summary>
		/// Parses the header text x into a fresh Joi with Ya.S and installs it as the transport
		/// headers. Nb turns them back into text with Ya.j.
		/// </summary>
		public void Oy(string x) {            
            Joi headers = new Joi();
            Ya.S(headers, x);
            OO(headers);
        }
		
		public string Nb(){
            return Ya.j(Nc());
        }
		
		/// <summary>
		/// A null x keeps the current environment. Otherwise a new eS is built around x and rebound
		/// to transport, so NI replies through it.
		/// </summary>
		public void OP(object x){
            if (x != null){
                environment = new eS(x);
                transport.B(environment);
            }
        }
		
		/// <summary>
		/// Each branch matches one setting name with x.mQ. When x.mx() is true the branch returns
		/// the current value; otherwise it stores the value taken from x. A matched setter falls
		/// through and returns "". "MessageDigest" and "AttachmentFilename" are matched only when
		/// x.mx() is true, so a write to either goes on to base.U.
		/// </summary>
		protected internal override async Task<string> U(Jqu x) {		
			if (x.mQ("AttachmentOutputPath")){
				if (x.mx()) return message.KX();
				else message.oj(x.mJ());
			} else if (x.mQ("MessageDigest") && x.mx()){
				return JqY.UQ(messageDigest);
			} else if (x.mQ("SignatureAlgorithm")){
				if (x.mx()) return el();
				else message.Bo(x.mJ());
			} else if (x.mQ("NormalizeCRLF")){
				if (x.mx()) return normalizeCRLF.ToString();
				else normalizeCRLF = x.mh();
			} else if (x.mQ("ContentIdWithBrackets")){
				if (x.mx()) return message.t().ToString();
				else message.B(x.mh());
			} else if (x.mQ("IncludePrologueAndDTD")){
				if (x.mx()) return message.V().ToString();
				else message.o(x.mh());
			} else if (x.mQ("TransferredHeaders")){
				// Read-only setting: a write to it is accepted and ignored.
				if (x.mx()) return transport.g().ToString();
			} else if (x.mQ("TransferredData")){
				if (x.mx()){
					byte[] bytesInternal = await transport.t();
					return JqY.UQ(bytesInternal);
				}
			} else if (x.mQ("HTTPStatusCode")){
				if (x.mx()) return httpStatusCode.ToString();
				else httpStatusCode = x.mZ();
			} else if (x.mQ("GlobalProcessCode")){
				if (x.mx()) return message.dU();
				else message.lr(x.mJ());
			} else if (x.mQ("FromPartnerClassificationCode")){
				if (x.mx()) return message.en();
				else message.BW(x.mJ());
			} else if (x.mQ("ToPartnerClassificationCode")){
				if (x.mx()) return message.eQ();
				else message.BK(x.mJ());
			} else if (x.mQ("TransactionCode")){
				if (x.mx()) return message.ee();
				else message.Bt(x.mJ());
			} else if (x.mQ("TransactionId")){
				if (x.mx()) return message.ed();
				else message.BI(x.mJ());
			} else if (x.mQ("ExpectedVersion")){
				if (x.mx()) return expectedVersion.ToString();
				else expectedVersion = x.mZ();
			} else if (x.mQ("AllowDifferentContentType")){
				if (x.mx()) return message.dF().ToString();
				else message.oB(x.mh());
			} else if (x.mQ("RequireEncryption")){
				if (x.mx()) return message.X().ToString();
				else message.j(x.mh());
			} else if (x.mQ("RequireSignature")){
				if (x.mx()) return message.w().ToString();
				else message.F(x.mh());
			} else if (x.mQ("responseToFile")){
				if (x.mx()) return responseFile ?? "";
				else responseFile = x.mp();
			} else if (x.mQ("ParsedServiceHeader")){
				// Returns "" both on a read with no parsed header and on any write.
				if (x.mx()) return message.dH() ?? "";
				return "";
			} else if (x.mQ("AttachmentFilename") && x.mx()){
				// x.mG() selects the attachment index. A null entry gives "" rather than an
				// exception.
				JMh rNAttachment = (JMh)message.o()[x.mG()];
				return rNAttachment == null ? "" : rNAttachment.w();
			} else if (x.mQ("UseResponseEnd")){
				if (x.mx()) return useResponseEnd.ToString();
				else useResponseEnd = x.mh();
			} else {
				return await base.U(x);
			}
			return "";
        }
		
		/// <summary>
		/// Casts the attachment at index x to JMh and passes ab to its M method.
		/// </summary>
		public async Task g(int x, JaJ ab){
			JMh attachment = (JMh)eA()[x];
			await attachment.M(ab);
		}
		
		/// <summary>
		/// Copies the stream in 4096-byte chunks into a Jqz buffer until k returns 0. For example,
		/// 10000 bytes read as 4096, 4096 and 1808 give one 10000-byte array for OE. Only an
		/// IOException is wrapped, as code 751.
		/// </summary>
		public async Task Oj(JaJ x){
			Jqz call = new Jqz();
			byte[] dataInternal = new byte[4096];
			int numBytes = 0;
			
			try{
				while((numBytes = await x.k(dataInternal, 0, dataInternal.Length)) > 0){
					call.k(dataInternal, 0, numBytes);
				}
				OE(call.H());
				call = null;
				dataInternal = null;
			}catch (IOException e){
				throw new Jqo(751, Jqo.B(e));
			}
		}
		
		/// <summary>
		/// Must run after the request is loaded. The packager is cleared with KF before the new
		/// transport data is applied, so nothing from an earlier message remains in it.
		/// </summary>
		public async Task NA(){		
			if(!transport.n()) {
                throw new Jqo(3001, "Must read HTTP request first.");
            }
			
			await message.KF();
            message.oN(transport.S());
						
			JMN httpHeaders = transport.g();
            // An ExpectedVersion setting overrides the header. For example, a value of 2 sets
            // version to 1 without ever reading x-RN-Version.
            if (expectedVersion != 0){
                if (expectedVersion == 1){
                    version = 0;
                } else if (expectedVersion == 2){
                    version = 1;
                } else {
	                throw new Jqo(3004, "Unknown ExpectedVersion config value.");
                }
            }
            else{
            	string rnVersion = httpHeaders.g("x-RN-Version");
	            // Without x-RN-Version, a Content-type containing application/x-rosettanet-agent
	            // in any letter case still counts as version 0. Any other Content-type, or none,
	            // throws code 3003.
	            if (rnVersion == null || rnVersion.Equals("")) {             	
                     bool vExceptionReq = true;
                     string txt = httpHeaders.g("Content-type");
                     if(txt != null && txt.Length > 0)
                    {
                      txt = txt.ToLower(System.Globalization.CultureInfo.InvariantCulture);              
                      if (!(txt.IndexOf("application/x-rosettanet-agent", StringComparison.Ordinal) < 0))
                      {
                          version = 0;
                          vExceptionReq = false;
                      }
                    }
                    
                    if (vExceptionReq)
                        throw new Jqo(3003, "Missing x-RN-Version header in HTTP request.");
	            } else if (rnVersion.Equals("RosettaNet/V01.01")) {
	                version = 0;
	            } else if (rnVersion.Equals("RosettaNet/V02.00")) {            
	                version = 1;
	            } else {
	                throw new Jqo(3004, "Unknown x-RN-Version header value.");
	            }
            }

            // The version must reach the packager before the headers and body do, because oV(true)
            // then processes them.
            message.V(version);

            // Only version 1 requires x-RN-Response-Type. For version 0, responseType keeps
            // whatever value it had before.
            if (version == 1) {
                string responseTypeHeader = httpHeaders.g("x-RN-Response-Type");
                if (responseTypeHeader == null || responseTypeHeader.Equals("")) {
                    throw new Jqo(3003, "Missing x-RN-Response-Type header in HTTP request.");
                }

                if (responseTypeHeader.Equals("sync")) {
                    responseType = 0;
                } else if (responseTypeHeader.Equals("async")) {
                    responseType = 1;
                } else {
                    throw new Jqo(3004, "Unknown x-RN-Response-Type header value.");
                }
            }
			
			// The packager receives the header text first, then the body bytes from transport.t(),
			// and parses everything with oV(true).
			message.Bm(transport.g().ToString());
			
			AsyncRnifPackager httpEntities = message;					
			byte[] bytesInternal = await transport.t();
			httpEntities.Bc(bytesInternal);
			httpEntities = null;
			bytesInternal = null;
            await message.oV(true);
		}
		
		/// <summary>
		/// Also throws code 3001 before any request is read. messageDigest is updated only once KM
		/// completes.
		/// </summary>
		public async Task NW(){
			if(!transport.n()) {
                throw new Jqo(3001, "Must read HTTP request first.");
            }

            ((JY)message).a().w(bit.mf());
            await message.KM();
            messageDigest = message.QV();
		}
		
		/// <summary>
		/// Reads the request through transport, using the normalizeCRLF setting, and parses it at
		/// once with NA.
		/// </summary>
		public async Task NQ(){
            await transport.o(normalizeCRLF);
            await NA();
		}
		
		/// <summary>
		/// Looks up the request header named x. The method contains no await, so it completes
		/// synchronously.
		/// </summary>
		public async Task<string> Oc(String x){
			return transport.g().g(x);
		}
			
		/// <summary>
		/// Clears the packager and the file and ending options. httpStatusCode, expectedVersion,
		/// normalizeCRLF and version keep their values.
		/// </summary>
		public async Task NK(){
			await message.KF();
			responseFile = "";
			useResponseEnd = false;
		}
		
		/// <summary>
		/// Throws code 702 when version is 0, so it only works after NA has found a V02.00 request
		/// or ExpectedVersion is 2. KV builds the reply before either way of sending it.
		/// </summary>
		public async Task NI(){		
			if (version == 0){
                throw new Jqo(702, "This method is unavailable for version 1.1.");
            }
			await message.KV();
			
            // When JqY.bL returns false for responseFile, Jwq.j writes the reply headers and bytes
            // to that path, and the HTTP environment is not touched.
            if (!JqY.bL(responseFile)) {
                Jwq.j(message.dw(), message.dX(), responseFile);                
            } else {
                eS req = environment;

                if (req == null) {
                    string msg = "There is no HTTP environment in which to send a response.";
                    throw new Jqo(721, msg);
                }

                eh wResponse = req.cl();

				// The status goes out first, before any header or body is written to wResponse.
				wResponse.cI(httpStatusCode);

				// The packager's reply header text is parsed into Ya and copied to the response
				// one index at a time.
				Ya httpHeaders = new Ya();
				httpHeaders.P(message.dw());
				httpHeaders.g();

                for (int i = 0; i < httpHeaders.k(); i++) {
                    wResponse.K(httpHeaders.a(i), httpHeaders.D(i));
                }

                byte[] dBytes = message.dX();
                // Content-Length is taken from the length of the body byte array, and the body is
                // written right after it.
                wResponse.K("Content-Length", dBytes.Length.ToString());
                wResponse.cy(dBytes);

                wResponse.cK();
                if (useResponseEnd) {
                    wResponse.cy();
                } else {
                    req.cN().h();
                }

                wResponse = null;
                httpHeaders = null;
                dBytes = null;
            }
        }
        /// <summary>
        /// When owner is null the error is dropped, and nothing is raised here.
        /// </summary>
        public override void FireError(int errorCode, string message){
            if (owner != null){
                owner.FireError(errorCode, message);
            }
        }
    }
#pragma warning restore
}
