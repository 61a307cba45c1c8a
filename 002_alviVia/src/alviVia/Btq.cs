namespace alviVia
{
using System;

	internal sealed class Btq : egJ
	{
	
		private Bth preambleHeader = null; // The preamble header of an RNIF message
		private BdB deliveryHeader = null; // The delivery header of an RNIF message
		private Btz serviceHeader = null; // The service header of an RNIF message
		private eax smime = null; // Signing and encryption of RNIF messages
		private exY httpMessage = null; // The HTTP message body
		private ResponseBody responseBody = null; // The parsed HTTP response
		private ResponseBody currentBody = null; // The response body being read
		private byte[] signature = ewY.h;
		private int encryptionType = 2;
		private string serviceContent = "";
		private string attachmentDirectory = "";
		private string baseDirectory = "";
		private bool bracketContentIds = false;
		private bool prependMessageWithCRLF = false;
		private int rnifVersion = 1;
		private byte[] packedMessage = ewY.h;
		private bool relaxedContentTypeCheck = true;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private string receivedServiceHeader = "";
	
		#region Object Managment
	
		public Btq(object arg) : base(arg)
		{
			serviceHeader = new Btz(arg);
			deliveryHeader = new BdB(arg);
			preambleHeader = new Bth(arg);
		
	        smime = new eax(null, arg);
			smime.tw(true);
			smime.tt("sha-256");
	
			httpMessage = new exY(null, arg);
			httpMessage.P(true);
		
			responseBody = new ResponseBody(arg);
			responseBody.P(true);
		
			// Exceptions from the initial reset are swallowed so that construction always
			// completes.
			try {
				Fo();
			}
			catch (System.Exception) {
			}
		}
	
		#endregion
		#region Public Properties
	
		/// <summary>Attachments.</summary>
		public Bha S()
		{
			return serviceHeader.ix();
		}
	
		/// <summary>ServiceContent.</summary>
		public string j()
		{
			return serviceContent;
		}
	
		/// <summary>EncryptionType.</summary>
		public int Y()
		{
			return encryptionType;
		}
	
		/// <summary>ContentIdWithBrackets setting.</summary>
		public bool F()
		{
			return bracketContentIds;
		}
	
		/// <summary>Sets ContentIdWithBrackets setting.</summary>
		public void F(bool b)
        {
            bracketContentIds = b;
        }
	
		/// <summary>IncludePrologueAndDTD setting (XML declaration in the headers).</summary>
		public bool o()
		{
			return preambleHeader.w();
		}
	
		/// <summary>Sets IncludePrologueAndDTD setting (XML declaration in the headers).</summary>
		public void t(bool rc)
        {
            preambleHeader.E(rc);
			serviceHeader.fm(rc);
			deliveryHeader.g(rc);
        }
	
		private int RNIFVersion()
		{
			// Throws an Exception if version is not valid.
			validateRNIFVersion();
			return rnifVersion;
		}
	
		/// <summary>Sets RNIFVersion (0 for 1.1, 1 for 2.0).</summary>
		public void H(int v)
        {
            rnifVersion = v;
			
			validateRNIFVersion();
	        preambleHeader.j(v);
			serviceHeader.j(v);
			deliveryHeader.j(v);
        }
	
		/// <summary>RequireEncryption setting.</summary>
		public bool g()
		{
			return requireEncryption;
		}
	
		/// <summary>Sets RequireEncryption setting.</summary>
		public void L(bool bReq)
        {
            requireEncryption = bReq;
        }
	
		/// <summary>RequireSignature setting.</summary>
		public bool E()
		{
			return requireSignature;
		}
	
		/// <summary>Sets RequireSignature setting.</summary>
		public void g(bool bReq)
		{
			requireSignature = bReq;
		}
	
		/// <summary>EncryptionAlgorithm.</summary>
		public string L()
		{
			return smime.u();
		}
	
		/// <summary>RecipientCert.</summary>
		public etP D()
		{
			if (smime.z().Count == 0) {
				return null;
			}
			else {
				return (etP)smime.z()[0];
			}
		}
	
		/// <summary>the certificate that signs (and decrypts).</summary>
		public etP k()
		{
			return smime.w();
		}
	
		/// <summary>the certificate that verifies the partner's signature.</summary>
		public etP P()
		{
			return smime.t();
		}
	
		/// <summary>SignatureAlgorithm.</summary>
		public string C()
		{
			return smime.ln();
		}
	
		/// <summary>ApplyBase64Encoding setting.</summary>
		public bool V()
		{
			return smime.lg();
		}
	
		/// <summary>Sets ApplyBase64Encoding setting.</summary>
		public void E(bool cs)
        {
            smime.tx(cs);
        }
	
		/// <summary>MessageDigest setting: the signature of the last message built or read.</summary>
		public byte[] a()
		{
			return signature != null ? signature : ewY.h;
		}
	
		/// <summary>PreambleHeaderXML.</summary>
		public string q()
		{
			return ((BtY)preambleHeader).n();
		}
	
		/// <summary>StandardName.</summary>
		public string w()
		{
			return preambleHeader.n();
		}
	
		/// <summary>StandardVersion.</summary>
		public string X()
		{
			return preambleHeader.C();
		}
	
		/// <summary>DeliveryHeaderXML.</summary>
		public string z()
		{
			return deliveryHeader.n();
		}
	
		/// <summary>MessageDateTime.</summary>
		public string jS()
		{
			if (RNIFVersion() == 1) {
				return deliveryHeader.Y();
			}
			else if (RNIFVersion() == 0) {
				return preambleHeader.M();
			}
			else return "";
		}
	
		/// <summary>MessageReceiverId.</summary>
		public string jj()
		{
			if (RNIFVersion() == 1) {
				return deliveryHeader.w();
			}
			else if (RNIFVersion() == 0) {
				return serviceHeader.iw();
			}
			else return "";
		}
	
		/// <summary>ToPartnerClassificationCode setting.</summary>
		public string jY()
		{
			return serviceHeader.ij();
		}
	
		/// <summary>TransactionCode setting.</summary>
		public string jF()
		{
			return serviceHeader.iQ();
		}
	
		/// <summary>TransactionId setting.</summary>
		public string jo()
		{
			return serviceHeader.iu();
		}
	
		/// <summary>TimeToAcknowledgeAcceptance setting.</summary>
		public string jb()
		{
			return serviceHeader.iz();
		}
	
		/// <summary>TimeToAcknowledgeReceipt setting.</summary>
		public string jm()
		{
			return serviceHeader.Bt();
		}
	
		/// <summary>TimeToPerform setting.</summary>
		public string jh()
		{
			return serviceHeader.Bi();
		}
	
		/// <summary>MessageReceiverLocation.</summary>
		public string jT()
		{
			return deliveryHeader.t();
		}
	
		/// <summary>MessageSenderId.</summary>
		public string ji()
		{
			if (RNIFVersion() == 1) {
				return deliveryHeader.u();
			}
			else if (RNIFVersion() == 0) {
				return serviceHeader.iG();
			}
			else return "";
		}
	
		/// <summary>FromPartnerClassificationCode setting.</summary>
		public string jg()
		{
			return serviceHeader.ik();
		}
	
		/// <summary>MessageSenderLocation.</summary>
		public string jN()
		{
			return deliveryHeader.H();
		}
	
		/// <summary>MessageTrackingId.</summary>
		public string jE()
		{
			if (RNIFVersion() == 1) {
				return deliveryHeader.i();
			}
			else if (RNIFVersion() == 0) {
				return serviceHeader.V();
			}
			else return "";
		}
	
		/// <summary>SecureTransportRequired.</summary>
		public bool jL()
		{
			return deliveryHeader.k();
		}
	
		/// <summary>ServiceHeaderXML.</summary>
		public string jU()
		{
			return serviceHeader.n();
		}
	
		/// <summary>ActionMessage.</summary>
		public bool jD()
		{
			return serviceHeader.it();
		}
	
		/// <summary>ActionCode.</summary>
		public string jP()
		{
			return serviceHeader.ii();
		}
	
		/// <summary>ActionMessageStandardName.</summary>
		public string jr()
		{
			return serviceHeader.iB();
		}
	
		/// <summary>ActionMessageStandardVersion.</summary>
		public string jk()
		{
			return serviceHeader.ic();
		}
	
		/// <summary>BusinessActivity.</summary>
		public string jC()
		{
			return serviceHeader.F();
		}
	
		/// <summary>SignalMessage.</summary>
		public bool jV()
		{
			return serviceHeader.iV();
		}
	
		/// <summary>SignalCode.</summary>
		public string ja()
		{
			return serviceHeader.iF();
		}
	
		/// <summary>SignalVersion.</summary>
		public string jq()
		{
			return serviceHeader.iH();
		}
	
		/// <summary>FromRole.</summary>
		public string jw()
		{
			return serviceHeader.D();
		}
	
		/// <summary>FromService.</summary>
		public string jX()
		{
			return serviceHeader.M();
		}
	
		/// <summary>ReplyMessage.</summary>
		public bool jz()
		{
			return serviceHeader.S();
		}
	
		/// <summary>OriginalActionCode.</summary>
		public string YS()
		{
			return serviceHeader.a();
		}
	
		/// <summary>OriginalMessageStandardName.</summary>
		public string Yj()
		{
			return serviceHeader.k();
		}
	
		/// <summary>OriginalMessageStandardVersion.</summary>
		public string YY()
		{
			return serviceHeader.w();
		}
	
		/// <summary>OriginalMessageTrackingId.</summary>
		public string YF()
		{
			return serviceHeader.j();
		}
	
		/// <summary>ToRole.</summary>
		public string Yo()
		{
			return serviceHeader.u();
		}
	
		/// <summary>ToService.</summary>
		public string Yb()
		{
			return serviceHeader.z();
		}
	
		/// <summary>GlobalUsageCode.</summary>
		public int Ym()
		{
			if (RNIFVersion() == 1) {
				return serviceHeader.iN();
			}
			else if (RNIFVersion() == 0) {
				return preambleHeader.j();
			}
			else return -1;
		}
	
		/// <summary>PartnerPIPBindingId.</summary>
		public string Yh()
		{
			return serviceHeader.iD();
		}
	
		/// <summary>PIPCode.</summary>
		public string YT()
		{
			return serviceHeader.iM();
		}
	
		/// <summary>PIPInstanceId.</summary>
		public string Yi()
		{
			return serviceHeader.ie();
		}
	
		/// <summary>PIPVersion.</summary>
		public string Yg()
		{
			return serviceHeader.il();
		}
	
		/// <summary>GlobalProcessCode setting.</summary>
		public string YN()
		{
			return serviceHeader.iS();
		}
	
		/// <summary>QOSSpecifications.</summary>
		public Bha YE()
		{
			return serviceHeader.ia();
		}
	
		/// <summary>PartnerKnown.</summary>
		public bool YL()
		{
			return serviceHeader.iy();
		}
	
		/// <summary>PartnerId.</summary>
		public string YU()
		{
			return serviceHeader.iO();
		}
	
		/// <summary>PartnerLocation.</summary>
		public string YD()
		{
			return serviceHeader.ir();
		}
	
		/// <summary>PartnerURL.</summary>
		public string YP()
		{
			return serviceHeader.ip();
		}
	
		/// <summary>Sets ServiceContent.</summary>
		public void o(string s)
		{
			serviceContent = s;
		}
	
		/// <summary>Sets EncryptionType.</summary>
		public void w(int t)
		{
			// Only the values 0, 1 and 2 are accepted; rnifSend branches on exactly these.
			if (t < 0 || t > 2) {
				throw new ewr(3004, "Invalid encryption type value.");
			}
			encryptionType = t;
		}
	
		/// <summary>Sets EncryptionAlgorithm.</summary>
		public void V(string s)
		{
			smime.q(s);
		}
	
		/// <summary>Sets RecipientCert.</summary>
		public void D(etP c)
		{
			// The list is always cleared first, so it holds at most one certificate.
			smime.z().Clear();
			if (c != null) {
				smime.z().Add((object)c);
			}
		}
	
		/// <summary>Sets the certificate that signs (and decrypts); it must hold a private key.</summary>
		public void k(etP c)
		{
			// A signing certificate must carry a private key. Passing null clears it and disables
			// signing.
			if (c != null && !c.Uv()) {
				throw new ewr(10223, "Certificate must have a private key.");
			}
			smime.H(c);
		}
	
		/// <summary>Sets the certificate that verifies the partner's signature.</summary>
		public void n(etP c)
		{
			smime.M(c);
		}
	
		/// <summary>Sets SignatureAlgorithm.</summary>
		public void X(string a)
		{
			smime.tt(a);
		}
	
		/// <summary>Sets PreambleHeaderXML.</summary>
		public void q(string s)
		{
			if (!ewa.lP(s)) preambleHeader.S(s, true);
		}
	
		/// <summary>Sets StandardName.</summary>
		public void i(string s)
		{
			preambleHeader.X(s);
		}
	
		/// <summary>Sets StandardVersion.</summary>
		public void z(string s)
		{
			preambleHeader.w(s);
		}
	
		/// <summary>Sets DeliveryHeaderXML.</summary>
		public void FU(string s)
		{
			if (!ewa.lP(s)) deliveryHeader.S(s, true);
		}
	
		/// <summary>the HTTP body of the message built, or the packed 1.1 object.</summary>
		public byte[] Yr()
		{
			if (RNIFVersion() == 0) {
				return packedMessage;
			}
			else {
				return httpMessage.fO();
			}
		}
	
		/// <summary>Sets the HTTP body of a message to read, or the packed 1.1 object.</summary>
		public void FF(byte[] data)
		{
			if (RNIFVersion() == 0) {
				packedMessage = data;
			}
			else {
				httpMessage.Y(data);
			}
		}
	
		/// <summary>the HTTP headers of the message built (2.0 only).</summary>
		public string Yk()
		{
			if (RNIFVersion() == 1) {
				return httpMessage.fh();
			}
			else return "";
		}
	
		/// <summary>Sets the HTTP headers of a message to read (2.0 only).</summary>
		public void Ft(string s)
		{
			if (RNIFVersion() == 1) {
				httpMessage.o(s);
			}
		}
	
		/// <summary>Sets MessageDateTime.</summary>
		public void FH(string s)
		{
			deliveryHeader.P(s);
			preambleHeader.o(s);
		}
	
		/// <summary>Sets MessageReceiverId.</summary>
		public void Fm(string s)
		{
			deliveryHeader.j(s);
			serviceHeader.JI(s);
		}
	
		/// <summary>Sets ToPartnerClassificationCode setting.</summary>
		public void Fb(string s)
		{
			serviceHeader.Jy(s);
		}
	
		/// <summary>Sets TransactionCode setting.</summary>
		public void Fr(string s)
		{
			serviceHeader.Je(s);
		}
	
		/// <summary>Sets TransactionId setting.</summary>
		public void FL(string s)
		{
			serviceHeader.Jl(s);
		}
	
		/// <summary>Sets MessageReceiverLocation.</summary>
		public void Fg(string s)
		{
			deliveryHeader.R(s);
		}
	
		/// <summary>Sets MessageSenderId.</summary>
		public void Fp(string s)
		{
			deliveryHeader.n(s);
			serviceHeader.JQ(s);
		}
	
		/// <summary>Sets FromPartnerClassificationCode setting.</summary>
		public void FE(string s)
		{
			serviceHeader.JK(s);
		}
	
		/// <summary>Sets MessageSenderLocation.</summary>
		public void Fo(string s)
		{
			deliveryHeader.C(s);
		}
	
		/// <summary>Sets MessageTrackingId.</summary>
		public void Fw(string s)
		{
			deliveryHeader.a(s);
			serviceHeader.fs(s);
		}
	
		/// <summary>Sets SecureTransportRequired.</summary>
		public void FV(bool b)
		{
			deliveryHeader.B(b);
		}
	
		/// <summary>Sets ServiceHeaderXML.</summary>
		public void FD(string s)
		{
			if (!ewa.lP(s)) serviceHeader.S(s, true);
		}
	
		/// <summary>Sets ActionMessage.</summary>
		public void FA(bool b)
		{
			serviceHeader.fT(b);
		}
	
		/// <summary>Sets ActionCode.</summary>
		public void Fs(string s)
		{
			serviceHeader.fO(s);
		}
	
		/// <summary>Sets ActionMessageStandardName.</summary>
		public void Fk(string s)
		{
			serviceHeader.fv(s);
		}
	
		/// <summary>Sets ActionMessageStandardVersion.</summary>
		public void Fn(string s)
		{
			serviceHeader.fU(s);
		}
	
		/// <summary>Sets BusinessActivity.</summary>
		public void FX(string s)
		{
			serviceHeader.fc(s);
		}
	
		/// <summary>Sets SignalMessage.</summary>
		public void FJ(bool b)
		{
			serviceHeader.fd(b);
		}
	
		/// <summary>Sets SignalCode.</summary>
		public void Fq(string s)
		{
			serviceHeader.fG(s);
		}
	
		/// <summary>Sets SignalVersion.</summary>
		public void Fy(string s)
		{
			serviceHeader.fr(s);
		}
	
		/// <summary>Sets FromRole.</summary>
		public void Fc(string s)
		{
			serviceHeader.fA(s);
		}
	
		/// <summary>Sets FromService.</summary>
		public void Fi(string s)
		{
			serviceHeader.fW(s);
		}
	
		/// <summary>Sets ReplyMessage.</summary>
		public void Fz(bool b)
		{
			serviceHeader.fQ(b);
		}
	
		/// <summary>Sets OriginalActionCode.</summary>
		public void tU(string s)
		{
			serviceHeader.fK(s);
		}
	
		/// <summary>Sets OriginalMessageStandardName.</summary>
		public void tF(string s)
		{
			serviceHeader.fI(s);
		}
	
		/// <summary>Sets OriginalMessageStandardVersion.</summary>
		public void tt(string s)
		{
			serviceHeader.fy(s);
		}
	
		/// <summary>Sets OriginalMessageTrackingId.</summary>
		public void tH(string s)
		{
			serviceHeader.fe(s);
		}
	
		/// <summary>Sets ToRole.</summary>
		public void tm(string s)
		{
			serviceHeader.fl(s);
		}
	
		/// <summary>Sets ToService.</summary>
		public void tb(string s)
		{
			serviceHeader.fN(s);
		}
	
		/// <summary>Sets GlobalUsageCode.</summary>
		public void tr(int v)
		{
			serviceHeader.fx(v);
			preambleHeader.V(v);
		}
	
		/// <summary>Sets PartnerPIPBindingId.</summary>
		public void tL(string s)
		{
			serviceHeader.ff(s);
		}
	
		/// <summary>Sets PIPCode.</summary>
		public void tg(string s)
		{
			serviceHeader.fJ(s);
		}
	
		/// <summary>Sets PIPInstanceId.</summary>
		public void tp(string s)
		{
			serviceHeader.fp(s);
		}
	
		/// <summary>Sets PIPVersion.</summary>
		public void tE(string s)
		{
			serviceHeader.fh(s);
		}
	
		/// <summary>Sets GlobalProcessCode setting.</summary>
		public void to(string s)
		{
			serviceHeader.fZ(s);
		}
	
		/// <summary>Sets PartnerKnown.</summary>
		public void tw(bool b)
		{
			serviceHeader.Js(b);
		}
	
		/// <summary>Sets PartnerId.</summary>
		public void tV(string s)
		{
			serviceHeader.Jb(s);
		}
	
		/// <summary>Sets PartnerLocation.</summary>
		public void tD(string s)
		{
			serviceHeader.JA(s);
		}
	
		/// <summary>Sets PartnerURL.</summary>
		public void tA(string s)
		{
			serviceHeader.JW(s);
		}
	
		/// <summary>Sets TimeToAcknowledgeAcceptance setting.</summary>
		public void ts(string s)
		{
			serviceHeader.JN(s);
		}
	
		/// <summary>Sets TimeToAcknowledgeReceipt setting.</summary>
		public void tk(string s)
		{
			serviceHeader.Jm(s);
		}
	
		/// <summary>Sets TimeToPerform setting.</summary>
		public void tn(string s)
		{
			serviceHeader.JT(s);
		}
	
		/// <summary>FreeFormTextAttribute setting (xml:lang of free-form text).</summary>
		public string YC()
		{
			return serviceHeader.H();
		}
	
		/// <summary>Sets FreeFormTextAttribute setting (xml:lang of free-form text).</summary>
		public void tX(string s)
		{
			deliveryHeader.w(s);
			serviceHeader.fb(s);
		}
	
		/// <summary>AllowDifferentContentType setting.</summary>
		public bool YV()
		{
			return relaxedContentTypeCheck;
		}
	
		/// <summary>Sets AllowDifferentContentType setting.</summary>
		public void tJ(bool b)
		{
			relaxedContentTypeCheck = b;
		}
	
		/// <summary>ParsedServiceHeader setting: the service header text of the message read.</summary>
		public string Ya()
		{
			return receivedServiceHeader;
		}
		#endregion
	
		#region Private Methods
	
	    private string nextID(string prefix) {
	        // Content IDs use the low five digits of the value returned by Bhu.Y, so two IDs made
	        // in the same message can repeat.
	        string childCID = ewa.Bx((int)(Bhu.Y() % 100000L));
	
	        if (bracketContentIds) {
	            return "<" + prefix + ".IPWorksRNIF." + childCID + ".cid>";
	        }
	        else {
	            return prefix + ".IPWorksRNIF." + childCID + ".cid";
	        }
	    }
	
	    // Throws EIPWorksEDI if validation fails.
		private void validateRNIFVersion()
		{
			// Only versions 0 (binary container) and 1 (HTTP multipart MIME) are supported. Every
			// version-dependent accessor throws through this check.
			if (rnifVersion < 0 || (rnifVersion > 1)) {
				throw new ewr(3004, "Invalid RNIF version value.");
			}
		}
	
	    private void rnifSend() {
	        exY sysMsg = new exY(null, vdz);
	        string headersCID = nextID("service-headers");
	        string contentCID = nextID("service-content");
	
			// Give unnamed attachments a content ID.
			Bha attachments = serviceHeader.ix();
	        for (int i = 0; i < attachments.Count; i++) {
	            Btf attachment = (Btf)attachments[i];
	            string e = attachment.j();
	            if (ewa.lP(e)) {
	                e = nextID("service-attachment");
		            attachment.B(e);
	            }
	        }
	        
	        exv p1 = new exv("Content-Type: application/XML\r\nContent-Location: RN-Preamble\r\nContent-Description: RosettaNet-Preamble-Header\r\nContent-ID: "
				+ nextID("preamble"), 3, preambleHeader.S());
	
	        exv p2 = new exv("Content-Type: application/XML\r\nContent-Location: RN-Delivery-Header\r\nContent-Description: RosettaNet-Delivery-Header"
	            + "\r\nContent-ID: " + nextID("delivery-header"), 3, deliveryHeader.S());
	
	        exv p4 = new exv("Content-Type: application/XML\r\nContent-Location: RN-Service-Header\r\nContent-Description: RosettaNet-Service-Header\r\nContent-ID: "
				+ headersCID, 3, ((BtY)serviceHeader).S());
	
	        exv p6 = new exv("Content-Type: application/XML; charset=utf-8\r\nContent-Location: RN-Service-Content\r\nContent-Description: RosettaNet-Service-Content"
	            + "\r\nContent-ID: " + contentCID, 3,
	            ewa.Bh(serviceContent));
	
	        sysMsg.fd().Add((object)p1);
	        sysMsg.fd().Add((object)p2);
	
	        string serviceHeaderID = "";
	        string serviceKind = "";
	
	        exY domain = sysMsg;
	        // With encryptionType 0 the service header and content go straight into the message.
	        // Otherwise they are first gathered into a separate container that is then encrypted
	        // as one part.
	        if (encryptionType != 0) {
	            // the payload goes into its own container.
	            domain = new exY(null, vdz);
	        }
	
	        // The MIME start parameter names the first part of the encrypted container. With type
	        // 2 that is the service header; with type 1 it points at the content ID, although the
	        // service header part is still added first.
	        if (encryptionType == 2) {
	            serviceHeaderID = headersCID;
	            serviceKind = "Content-Description: This is the payload container.\r\n";
	            domain.fd().Add((object)p4);
	        }
	        else {
	            serviceHeaderID = contentCID;
	            serviceKind = "Content-Description: This is the payload.\r\n";
	            domain.fd().Add((object)p4);
	        }
	        domain.fd().Add((object)p6);
	
	        // all the attachments.
	        for (int i = 0; i < attachments.Count; i++) {
	            Btf attachment = (Btf)attachments[i];
	            if (bracketContentIds) {
	                attachment.S("<" + attachment.j() + ">");
	            }
	            else {
	                attachment.S(attachment.j());
	            }
	            // An attachment with no data loaded but a file name set is read from that file
	            // before being added.
	            if (attachment.w().Length == 0 && attachment.UO().Length > 0) {
	                attachment.R(attachment.UO(), true);
	            }
	            domain.fd().Add((object)attachment);
	        }
	
	        // The payload container needs its boundary set and must be finalized before its bytes
	        // are encrypted, because the boundary in msgHead must match.
	        if (encryptionType != 0) {
	            domain.S("boundary-IPWRNIF-Payload");
	            domain.g();
	
	            string msgHead = "Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/XML\";\r\n\tboundary=\"boundary-IPWRNIF-Payload\";\r\n\tstart=\""
	                + serviceHeaderID
	                + "\"";
	            
	            BSK inFile = new BSK(domain.fO());
				BSN outFile = new BSN();

				smime.n(msgHead);
	            smime.t((BSi)inFile);
	            smime.w((BSi)outFile);
	            smime.E(false, false, true, 0);
	
	            // add the mime part to the sysMsg.
	            exv p = new exv(smime.R() + serviceKind, 3, outFile.B());
	            sysMsg.fd().Add((object)p);
	        }
	        
	        sysMsg.S("boundary-IPWRNIF-Msg");
	        sysMsg.g();
	
			// HTTP Stuff
	        httpMessage.L();
	        httpMessage.S("boundary-IPWRNIF-HTTP-Body");
	        httpMessage.C("multipart/related");
	
	        // Signing wraps the whole message, including any encrypted payload, so encryption
	        // always happens before signing.
	        if (k() != null) {
	            smime.B(true);
	            
	            BSK inFile = new BSK(sysMsg.fO());
	            BSN outFile = new BSN();

	            smime.n("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
	            smime.t((BSi)inFile);
	            smime.w((BSi)outFile);
	            smime.E(false, true, false, 0);
	
	            // The signature is captured right after signing so that a() reports the
	            // value for the message just built.
	            signature = smime.lj();
	
				httpMessage.fd().Add((object)new exv(smime.R()
					+ "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, outFile.B()));
				httpMessage.o("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
			}
	        else {
				httpMessage.fd().Add((object)new exv("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\t"
					+ "boundary=\"boundary-IPWRNIF-Msg\"\r\nContent-Description: This is the RosettaNet Business Message.\r\n", 3, sysMsg.fO()));
				httpMessage.o("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
			}
	        
			httpMessage.Jd(prependMessageWithCRLF);
			
	        // Finalize the content.
	        httpMessage.g();
	    }
	
	    private void rnifReceive(bool httpOK) {
	        httpMessage.u();
	
	        // check mime-type is 'multipart/related'.
	        string ct = httpMessage.fe();
	        // The outer content type is checked only for a successful HTTP response. Error
	        // responses may carry other types and are still parsed.
	        if (httpOK && !ewa.UT(ct, "multipart/related")) {
				throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	        }
	
	        string bt = httpMessage.fv();
	
	        // Exactly one top-level part is accepted; it is either the signed wrapper or the
	        // business message itself.
	        if (httpMessage.fd().Count > 1) {
				throw new ewr(3005, "Too many parts in MIME entity.");
	        }
	        string ct1 = httpMessage.JP(0).F();
	
	        if (ewa.UT(ct1, "multipart/signed")) {
	            if (!relaxedContentTypeCheck && bt.IndexOf("multipart/signed", System.StringComparison.Ordinal) < 0) {
					throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	            }
	
	            smime.i(httpMessage.JP(0).cS());
	
	            BSK inFile = new BSK(httpMessage.JP(0).ca());
	            BSN outFile = new BSN();
	
	            smime.t((BSi)inFile);
	            smime.w((BSi)outFile);
	            
	            // The signed wrapper is unwrapped in place, so the part read below is the signed
	            // content rather than the signature envelope.
	            httpMessage.o(httpMessage.JP(0).cS());
	            httpMessage.Y(httpMessage.JP(0).ca());
	            httpMessage.u();
	        }
	
	        responseBody.o(httpMessage.JP(0).cS());
	        responseBody.Y(httpMessage.JP(0).ca());
	        responseBody.u();
	
	        ct = responseBody.fe();
	        
	        if (httpOK == true) {
	            // Only evaluate expected content-type when a valid response is received.
	            
	            if (!ewa.UT(ct, "multipart/related")) {
					throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	            }
	
	            // The preamble and delivery headers are always parts 0 and 1 of the business
	            // message. The service header or payload begins at part 2.
	            preambleHeader.S(ewa.Bg(responseBody.JP(0).ca()), false);
	            deliveryHeader.S(ewa.Bg(responseBody.JP(1).ca()), false);
	        }
		}
	
	    private void rnifReadResponse() {
	
	        // Part 2 is the first part after the preamble and delivery headers.
	        int fieldIndex = 2;
	
	        currentBody = responseBody;
	
	        receivedServiceHeader = "";
	
	        string ct1 = currentBody.JP(fieldIndex).F();
	
	        // Get the outter MIME content type.
	        string outterContentType = httpMessage.fe();
	
	        // Verification runs only when the outer type is multipart/signed. With
	        // requireSignature set, an unsigned message is rejected instead.
	        if (ewa.UT(outterContentType, "multipart/signed")) {
	            smime.H(false, true, false, requireSignature);
	        }
	        else if (requireSignature) {
				throw new ewr(1240, "A signature was expected and not provided.");
	        }
	
	        // storing the signature.
	        signature = smime.lj();
	
			// True if the service header was received unencrypted.
			bool plainHeaderReceived = false;
	        // An unencrypted service header comes before the encrypted payload. Its presence
	        // changes where the header is read after decryption.
	        if (ewa.UT(ct1, "application/XML")) {
	            if (requireEncryption) {
					throw new ewr(1240, "Encryption was expected, and an unencrypted message was received.");
	            }
	            
	            receivedServiceHeader = ewa.Bg(currentBody.JP(fieldIndex++).ca());
	            
	            ct1 = currentBody.JP(fieldIndex).F();
	
	            plainHeaderReceived = true;
	        }
	
	        if (ewa.UT(ct1, "application/pkcs7-mime")) {
	            smime.i(responseBody.JP(fieldIndex).cS());
	
	            BSK inFile = new BSK(responseBody.JP(fieldIndex).ca());
	            BSN outFile = new BSN();
	
	            smime.t((BSi)inFile);
	            smime.w((BSi)outFile);
	            smime.H(true, false, requireEncryption, false);
	
	            // The decrypted payload replaces the response body.
	            currentBody = new ResponseBody(vdz);
	            currentBody.q(smime.R());
				currentBody.Y(outFile.B());
	            currentBody.u();
	
	            // Part indexes restart at zero inside the decrypted payload.
	            fieldIndex = 0;
	
	            // The decrypted payload begins with the service header only when no plain header
	            // was seen before it.
	            if (!plainHeaderReceived) {
	                receivedServiceHeader = ewa.Bg(currentBody.JP(fieldIndex++).ca());
	
	                ct1 = currentBody.JP(fieldIndex).F();
	            }
	            else {
	                ct1 = currentBody.JP(fieldIndex).F();
	            }
	
	            if (!ewa.UT(ct1, "application/XML")) {
					throw new ewr(3003, "Cannot find service header. The expected content type is: application/XML  but was: " + ct1);
	            }
	        }
	
	        if (!ewa.UT(ct1, "application/XML")) {
				throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	        }
	
	        o(ewa.Bg(currentBody.JP(fieldIndex++).ca()));
	
	        // The attachment context passed to the service header is always cleared afterwards,
	        // even when parsing throws.
	        try {
	            serviceHeader.E(currentBody, fieldIndex, System.IO.Path.Combine(baseDirectory, attachmentDirectory));
	
	            serviceHeader.S(receivedServiceHeader, false);
	        }
	        finally {
	            serviceHeader.E(null, 0, "");
	        }
	    }
	
	    // format a Non-MIME message into RNIF objects.
	    private void rnifUnpack() {
	
	        // Read the version number.
	        if (!(packedMessage != null && packedMessage.Length >= 4) || (ewa.Up(packedMessage, 0) != 65792)) {
				throw new ewr(3009, "Invalid version number.");
	        }
	
	        // Read header length
	        if (packedMessage.Length < 8) {
				throw new ewr(3010, "Unable get content length: Bad RosettaNet Object format.");
	        }
	        
	        int headerLength = ewa.Up(packedMessage, 4);
	        // The header occupies bytes 8 to 8 + headerLength. A 100-byte header therefore needs
	        // at least 108 bytes in the buffer.
	        if (packedMessage.Length < (headerLength + 8)) {
				throw new ewr(3010, "Invalid content length: Bad RosettaNet Object format.");
	        }
	
	        // read the first part
	        string s = vdu.C(packedMessage, 8, headerLength);
	
	        // The first blank line ends the MIME headers. Everything after it is the multipart
	        // body that holds the preamble, service header and content in that order.
	        int iXMLEnd = s.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);
	        if (iXMLEnd < 0) {
				throw new ewr(3005, "Cannot find mime header: Invalid MIME.");
	        }
	
	        // read the mime part
	        exY partMsg = new exY(null, vdz);
	        partMsg.o(ewa.Bl(s, 0, iXMLEnd));
	        
	        // +4 to skip CRLF CRLF.
	        partMsg.Y(ewa.UF(ewa.UM(s, iXMLEnd + 4), vdu.V()));
	        partMsg.u();
	
	        preambleHeader.S(vdu.C(partMsg.JP(0).ca()), false);
	        serviceHeader.S(vdu.C(partMsg.JP(1).ca()), false);
	        o(vdu.C(partMsg.JP(2).ca()));
	
	        // Read the signature length
	        if (packedMessage.Length < headerLength + 12) {
				throw new ewr(3010, "Unable get signature length: Bad RosettaNet Object format.");
	        }
	        int signatureLength = ewa.Up(packedMessage, headerLength + 8);
	        if (packedMessage.Length < signatureLength + headerLength + 12) {
				throw new ewr(3010, "Invalid signature length: Bad RosettaNet Object format.");
	        }
	
	        // Pull off the signature, if any.
	        if (signatureLength > 0) {
	            // The counter-signature covers exactly the header block at offset 8, the same
	            // bytes rnifPack signs.
	            smime.P(ewa.B(packedMessage, 8, headerLength), ewa.B(packedMessage, headerLength + 12, signatureLength));
	            signature = smime.lj();
	        }
	    }
	
	    // Package an RNIF message for transfer in a connectionless environment.
	    private void rnifPack() {
	        edB container = new edB();
	        exY partMsg = new exY(null, vdz);
	        
	        exv p1 = new exv("Content-Type: Application/XML; RNSubType=\"preamble-header\""
	            + "\r\nContent-Description: Preamble of business message", 3, preambleHeader.S());
	
	        exv p2 = new exv("Content-Type: Application/XML; RNSubType=\"service-header\"\r\nContent-Description: Service headr of business message", 3, ((BtY)serviceHeader).S());
	
	        exv p3 = new exv("Content-Type: Application/XML; RNSubType=\"service-content\"\r\nContent-Description: Service content of business message", 3, ewa.Bh(serviceContent));
	
	        partMsg.fd().Add((object)p1);
	        partMsg.fd().Add((object)p2);
	        partMsg.fd().Add((object)p3);
	        
	        partMsg.o("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\t"
				+ "type=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
	        partMsg.S("boundary-IPWRNIF-Msg");
	        partMsg.g();
	
	        // The layout mirrors rnifUnpack: version, header length, MIME headers plus body, then
	        // signature length and signature. Reordering these writes breaks the reader.
	        container.S(65792, 4);
	        // The length is computed from header and body separately, matching the two writes that
	        // follow. For example, 120 header bytes plus 880 body bytes are written as 1000.
	        container.S(partMsg.fh().Length + partMsg.fO().Length, 4);
	        container.TJ(partMsg.fh());
	        container.Tp(partMsg.fO());
	
	        // calculate counter signature if required.
	        if (k() != null) {
	            // The signature is taken over the same header-plus-body bytes written to the
	            // container, so the receiver can check it against the header block it extracts.
	            edB signedData = new edB();
	            signedData.TJ(partMsg.fh());
	            signedData.Tp(partMsg.fO());
	
	            byte[] counterSig = smime.tC(signedData.V());
	
	            container.S(counterSig.Length, 4);
	            container.Tp(counterSig);
	        }
	        else {
	            // A zero length is still written so the reader always finds the 4-byte signature
	            // length field.
	            container.S(0, 4);
	        }
	        packedMessage = container.V();
	    }
	
		protected internal override string TO(ewq argument)
		{
			// Only this option is handled here; all other options are passed on to the base class.
			if (argument.S("PrependMessageWithCRLF")) {
				if (argument.Or()) {
					return prependMessageWithCRLF.ToString();
				}
				prependMessageWithCRLF = argument.Op();
			}
			else {
				return base.TO(argument);
			}
			return "";
		}

		public void Fj()
		{
			if (RNIFVersion() == 0) {
				rnifPack();
			}
			else if (RNIFVersion() == 1) {
				rnifSend();
			}
		}

		public void tc(bool httpOK)
		{
			if (RNIFVersion() == 0) {
				// do nothing.
			}
			else if (RNIFVersion() == 1) {
				rnifReceive(httpOK);
			}
		}

		public void FY()
		{
			if (RNIFVersion() == 0) {
				rnifUnpack();
			}
			else if (RNIFVersion() == 1) {
				rnifReadResponse();
			}
		}

		/// <summary>Sets AttachmentOutputPath setting.</summary>
		public void ti(string s)
		{
			if (s != null && (s.EndsWith("/", System.StringComparison.Ordinal) || s.EndsWith("\\", System.StringComparison.Ordinal))) {
				attachmentDirectory = s;
			}
			else {
				// A missing trailing separator gets a backslash appended. A null argument becomes
				// a lone backslash because null concatenates as empty.
				attachmentDirectory = s + "\\";
			}
		}

		/// <summary>AttachmentOutputPath setting.</summary>
		public string FF()
		{
			return attachmentDirectory;
		}
        
		/// <summary>Sets the base directory AttachmentOutputPath is taken relative to.</summary>
		public void tz(string s)
		{
			if (s != null && (s.EndsWith("/", System.StringComparison.Ordinal) || s.EndsWith("\\", System.StringComparison.Ordinal))) {
				baseDirectory = s;
			}
			else {
				baseDirectory = s + "\\";
			}
		}
	
		public void Fo()
		{
			// Resetting clears the encryption type, certificates, headers and attachments. The
			// RNIF version and directory settings are left unchanged.
			w(0);
			
			httpMessage.S();
			responseBody.S();
			
			smime.E();
			k((etP)null);
			n(null);
			D((etP)null);
			
			preambleHeader.dc();
			deliveryHeader.dc();
			
			serviceHeader.dc();
			serviceHeader.ix().Clear();
			
			receivedServiceHeader = "";
		}
		#endregion
	}
	
	
	internal sealed class ResponseBody : exY
	{
	   
	    public ResponseBody(object arg) : base(null, arg) {
	    }
	    
		/// <summary>
		/// Parts of a parsed response are created as Btf objects, so the service header can treat
		/// them as attachments.
		/// </summary>
		protected internal override exv UT()
		{
			return new Btf(false, (exY)this);
		}
	
	}
}
