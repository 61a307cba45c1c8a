/*
 * Builds and reads RosettaNet business messages in one of two forms, chosen by rnifVersion.
 * Version 1 builds and parses a multipart/related HTTP body, with optional S/MIME encryption of
 * the payload and signing of the whole message. Version 0 packs the preamble, service header and
 * content into a length-prefixed byte container with an optional signature. Three header objects
 * hold the field values; most public methods forward to them, and some setters write one value
 * into two headers. Sending means setting fields, calling Fj, then reading Yr and Yk. Receiving
 * version 1 means loading data with FF and Ft, then calling tc and then FY; version 0 needs only
 * FF and FY.
 */
namespace alviVia
{
using System;

	internal sealed class SyncRnifPackager : egJ
	{
	
		private Bth preambleHeader = null; // The preamble header of an RNIF message
		private BdB deliveryHeader = null; // The delivery header of an RNIF message
		private Btz serviceHeader = null; // The service header of an RNIF message
		private SyncSmimeEngine smime = null; // Signing and encryption of RNIF messages
		private exY httpMessage = null; // The HTTP message body
		private ResponseBody responseBody = null; // The parsed HTTP response
		private ResponseBody currentBody = null; // The response body being read
		/// <summary>
		/// Starts as ewY.h; after each signing or verification it is replaced by smime.lj(), and
		/// a() substitutes ewY.h if that result is null.
		/// </summary>
		private byte[] signature = ewY.h;
		/// <summary>
		/// The constructor calls Fo, which runs w(0), so a new instance actually starts at 0 unless
		/// Fo throws.
		/// </summary>
		private int encryptionType = 2;
		private string serviceContent = "";
		private string attachmentDirectory = "";
		private string baseDirectory = "";
		private bool bracketContentIds = false;
		private bool prependMessageWithCRLF = false;
		private int rnifVersion = 1;
		/// <summary>
		/// Used only when rnifVersion is 0: rnifPack writes it and rnifUnpack reads it, while
		/// version 1 keeps its bytes in httpMessage.
		/// </summary>
		private byte[] packedMessage = ewY.h;
		/// <summary>
		/// When true, rnifReceive accepts a multipart/signed part even if the value from
		/// httpMessage.fv() does not mention multipart/signed.
		/// </summary>
		private bool relaxedContentTypeCheck = true;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		/// <summary>
		/// Holds the raw service header text found by rnifReadResponse; it is cleared by Fo and at
		/// the start of each read.
		/// </summary>
		private string receivedServiceHeader = "";
	
		#region Object Managment
	
		/// <summary>
		/// Every helper gets the same arg. The S/MIME engine is set up with tw(true) and a
		/// "sha-256" hash before Fo runs. Any exception from Fo is swallowed, so a failed reset
		/// leaves the field initializer values in place.
		/// </summary>
		public SyncRnifPackager(object arg) : base(arg)
		{
			serviceHeader = new Btz(arg);
			deliveryHeader = new BdB(arg);
			preambleHeader = new Bth(arg);
		
	        smime = new SyncSmimeEngine(null, arg);
			smime.tw(true);
			smime.tt("sha-256");
	
			httpMessage = new exY(null, arg);
			httpMessage.P(true);
		
			responseBody = new ResponseBody(arg);
			responseBody.P(true);
		
			try {
				Fo();
			}
			catch (System.Exception) {
			}
		}
	
		#endregion
		#region Public Properties
	
		public Bha S()
		{
			return serviceHeader.ix();
		}
	
		public string j()
		{
			return serviceContent;
		}
	
		public int Y()
		{
			return encryptionType;
		}
	
		public bool F()
		{
			return bracketContentIds;
		}
	
		public void F(bool b)
        {
            bracketContentIds = b;
        }
	
		public bool o()
		{
			return preambleHeader.w();
		}
	
		public void t(bool rc)
        {
            preambleHeader.E(rc);
			serviceHeader.fm(rc);
			deliveryHeader.g(rc);
        }
	
		/// <summary>
		/// H stores the value before checking it, so after H rejects a value, every method that
		/// reads the version throws 3004 until a valid one is set.
		/// </summary>
		private int RNIFVersion()
		{
			// Throws an Exception if version is not valid.
			validateRNIFVersion();
			return rnifVersion;
		}
	
		/// <summary>
		/// The headers are updated only after validation passes, so a rejected version never
		/// reaches them.
		/// </summary>
		public void H(int v)
        {
            rnifVersion = v;
			
			validateRNIFVersion();
	        preambleHeader.j(v);
			serviceHeader.j(v);
			deliveryHeader.j(v);
        }
	
		public bool g()
		{
			return requireEncryption;
		}
	
		public void L(bool bReq)
        {
            requireEncryption = bReq;
        }
	
		public bool E()
		{
			return requireSignature;
		}
	
		public void g(bool bReq)
		{
			requireSignature = bReq;
		}
	
		public string L()
		{
			return smime.u();
		}
	
		/// <summary>
		/// Returns the first recipient certificate, or null when the list is empty; the setter D
		/// keeps that list at zero or one entries.
		/// </summary>
		public etP D()
		{
			if (smime.z().Count == 0) {
				return null;
			}
			else {
				return (etP)smime.z()[0];
			}
		}
	
		public etP k()
		{
			return smime.w();
		}
	
		public etP P()
		{
			return smime.t();
		}
	
		public string C()
		{
			return smime.ln();
		}
	
		public bool V()
		{
			return smime.lg();
		}
	
		public void E(bool cs)
        {
            smime.tx(cs);
        }
	
		public byte[] a()
		{
			return signature != null ? signature : ewY.h;
		}
	
		public string q()
		{
			return ((BtY)preambleHeader).n();
		}
	
		public string w()
		{
			return preambleHeader.n();
		}
	
		public string X()
		{
			return preambleHeader.C();
		}
	
		public string z()
		{
			return deliveryHeader.n();
		}
	
		/// <summary>
		/// The source of the value depends on the version: the delivery header for version 1, the
		/// preamble header for version 0.
		/// </summary>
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
	
		public string jY()
		{
			return serviceHeader.ij();
		}
	
		public string jF()
		{
			return serviceHeader.iQ();
		}
	
		public string jo()
		{
			return serviceHeader.iu();
		}
	
		public string jb()
		{
			return serviceHeader.iz();
		}
	
		public string jm()
		{
			return serviceHeader.Bt();
		}
	
		public string jh()
		{
			return serviceHeader.Bi();
		}
	
		public string jT()
		{
			return deliveryHeader.t();
		}
	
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
	
		public string jg()
		{
			return serviceHeader.ik();
		}
	
		public string jN()
		{
			return deliveryHeader.H();
		}
	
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
	
		public bool jL()
		{
			return deliveryHeader.k();
		}
	
		public string jU()
		{
			return serviceHeader.n();
		}
	
		public bool jD()
		{
			return serviceHeader.it();
		}
	
		public string jP()
		{
			return serviceHeader.ii();
		}
	
		public string jr()
		{
			return serviceHeader.iB();
		}
	
		public string jk()
		{
			return serviceHeader.ic();
		}
	
		public string jC()
		{
			return serviceHeader.F();
		}
	
		public bool jV()
		{
			return serviceHeader.iV();
		}
	
		public string ja()
		{
			return serviceHeader.iF();
		}
	
		public string jq()
		{
			return serviceHeader.iH();
		}
	
		public string jw()
		{
			return serviceHeader.D();
		}
	
		public string jX()
		{
			return serviceHeader.M();
		}
	
		public bool jz()
		{
			return serviceHeader.S();
		}
	
		public string YS()
		{
			return serviceHeader.a();
		}
	
		public string Yj()
		{
			return serviceHeader.k();
		}
	
		public string YY()
		{
			return serviceHeader.w();
		}
	
		public string YF()
		{
			return serviceHeader.j();
		}
	
		public string Yo()
		{
			return serviceHeader.u();
		}
	
		public string Yb()
		{
			return serviceHeader.z();
		}
	
		/// <summary>
		/// For version 1 the value comes from the service header, for version 0 from the preamble
		/// header; tr writes it to both so either path sees it.
		/// </summary>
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
	
		public string Yh()
		{
			return serviceHeader.iD();
		}
	
		public string YT()
		{
			return serviceHeader.iM();
		}
	
		public string Yi()
		{
			return serviceHeader.ie();
		}
	
		public string Yg()
		{
			return serviceHeader.il();
		}
	
		public string YN()
		{
			return serviceHeader.iS();
		}
	
		public Bha YE()
		{
			return serviceHeader.ia();
		}
	
		public bool YL()
		{
			return serviceHeader.iy();
		}
	
		public string YU()
		{
			return serviceHeader.iO();
		}
	
		public string YD()
		{
			return serviceHeader.ir();
		}
	
		public string YP()
		{
			return serviceHeader.ip();
		}
	
		public void o(string s)
		{
			serviceContent = s;
		}
	
		/// <summary>
		/// Only 0, 1 and 2 are accepted. In rnifSend, 0 leaves the payload unencrypted, 1 encrypts
		/// the content and attachments with the service header outside, and 2 also encrypts the
		/// service header.
		/// </summary>
		public void w(int t)
		{
			if (t < 0 || t > 2) {
				throw new ewr(3004, "Invalid encryption type value.");
			}
			encryptionType = t;
		}
	
		public void V(string s)
		{
			smime.q(s);
		}
	
		public void D(etP c)
		{
			smime.z().Clear();
			if (c != null) {
				smime.z().Add(c);
			}
		}
	
		/// <summary>
		/// A certificate without a private key is rejected with 10223. Null is accepted and clears
		/// the signing certificate; a non-null value makes rnifSend and rnifPack sign.
		/// </summary>
		public void k(etP c)
		{
			if (c != null && !c.Uv()) {
				throw new ewr(10223, "Certificate must have a private key.");
			}
			smime.H(c);
		}
	
		public void n(etP c)
		{
			smime.M(c);
		}
	
		public void X(string a)
		{
			smime.tt(a);
		}
	
		/// <summary>
		/// Values for which ewa.lP is true are ignored, leaving the parsed preamble unchanged.
		/// </summary>
		public void q(string s)
		{
			if (!ewa.lP(s)) preambleHeader.S(s, true);
		}
	
		public void i(string s)
		{
			preambleHeader.X(s);
		}
	
		public void z(string s)
		{
			preambleHeader.w(s);
		}
	
		public void FU(string s)
		{
			if (!ewa.lP(s)) deliveryHeader.S(s, true);
		}
	
		/// <summary>
		/// Version 0 returns the packed container; version 1 returns the HTTP body held by
		/// httpMessage.
		/// </summary>
		public byte[] Yr()
		{
			if (RNIFVersion() == 0) {
				return packedMessage;
			}
			else {
				return httpMessage.fO();
			}
		}
	
		/// <summary>
		/// Sets whichever store Yr reads for the current version, so FF must be called after the
		/// version is set.
		/// </summary>
		public void FF(byte[] data)
		{
			if (RNIFVersion() == 0) {
				packedMessage = data;
			}
			else {
				httpMessage.Y(data);
			}
		}
	
		/// <summary>
		/// HTTP headers exist only for version 1; version 0 always gets an empty string, and Ft
		/// ignores its value.
		/// </summary>
		public string Yk()
		{
			if (RNIFVersion() == 1) {
				return httpMessage.fh();
			}
			else return "";
		}
	
		public void Ft(string s)
		{
			if (RNIFVersion() == 1) {
				httpMessage.o(s);
			}
		}
	
		/// <summary>
		/// One value is written to both the delivery and the preamble header.
		/// </summary>
		public void FH(string s)
		{
			deliveryHeader.P(s);
			preambleHeader.o(s);
		}
	
		public void Fm(string s)
		{
			deliveryHeader.j(s);
			serviceHeader.JI(s);
		}
	
		public void Fb(string s)
		{
			serviceHeader.Jy(s);
		}
	
		public void Fr(string s)
		{
			serviceHeader.Je(s);
		}
	
		public void FL(string s)
		{
			serviceHeader.Jl(s);
		}
	
		public void Fg(string s)
		{
			deliveryHeader.R(s);
		}
	
		public void Fp(string s)
		{
			deliveryHeader.n(s);
			serviceHeader.JQ(s);
		}
	
		public void FE(string s)
		{
			serviceHeader.JK(s);
		}
	
		public void Fo(string s)
		{
			deliveryHeader.C(s);
		}
	
		public void Fw(string s)
		{
			deliveryHeader.a(s);
			serviceHeader.fs(s);
		}
	
		public void FV(bool b)
		{
			deliveryHeader.B(b);
		}
	
		public void FD(string s)
		{
			if (!ewa.lP(s)) serviceHeader.S(s, true);
		}
	
		public void FA(bool b)
		{
			serviceHeader.fT(b);
		}
	
		public void Fs(string s)
		{
			serviceHeader.fO(s);
		}
	
		public void Fk(string s)
		{
			serviceHeader.fv(s);
		}
	
		public void Fn(string s)
		{
			serviceHeader.fU(s);
		}
	
		public void FX(string s)
		{
			serviceHeader.fc(s);
		}
	
		public void FJ(bool b)
		{
			serviceHeader.fd(b);
		}
	
		public void Fq(string s)
		{
			serviceHeader.fG(s);
		}
	
		public void Fy(string s)
		{
			serviceHeader.fr(s);
		}
	
		public void Fc(string s)
		{
			serviceHeader.fA(s);
		}
	
		public void Fi(string s)
		{
			serviceHeader.fW(s);
		}
	
		public void Fz(bool b)
		{
			serviceHeader.fQ(b);
		}
	
		public void tU(string s)
		{
			serviceHeader.fK(s);
		}
	
		public void tF(string s)
		{
			serviceHeader.fI(s);
		}
	
		public void tt(string s)
		{
			serviceHeader.fy(s);
		}
	
		public void tH(string s)
		{
			serviceHeader.fe(s);
		}
	
		public void tm(string s)
		{
			serviceHeader.fl(s);
		}
	
		public void tb(string s)
		{
			serviceHeader.fN(s);
		}
	
		/// <summary>
		/// The same integer goes to both headers, matching the two sources that Ym reads.
		/// </summary>
		public void tr(int v)
		{
			serviceHeader.fx(v);
			preambleHeader.V(v);
		}
	
		public void tL(string s)
		{
			serviceHeader.ff(s);
		}
	
		public void tg(string s)
		{
			serviceHeader.fJ(s);
		}
	
		public void tp(string s)
		{
			serviceHeader.fp(s);
		}
	
		public void tE(string s)
		{
			serviceHeader.fh(s);
		}
	
		public void to(string s)
		{
			serviceHeader.fZ(s);
		}
	
		public void tw(bool b)
		{
			serviceHeader.Js(b);
		}
	
		public void tV(string s)
		{
			serviceHeader.Jb(s);
		}
	
		public void tD(string s)
		{
			serviceHeader.JA(s);
		}
	
		public void tA(string s)
		{
			serviceHeader.JW(s);
		}
	
		public void ts(string s)
		{
			serviceHeader.JN(s);
		}
	
		public void tk(string s)
		{
			serviceHeader.Jm(s);
		}
	
		public void tn(string s)
		{
			serviceHeader.JT(s);
		}
	
		public string YC()
		{
			return serviceHeader.H();
		}
	
		public void tX(string s)
		{
			deliveryHeader.w(s);
			serviceHeader.fb(s);
		}
	
		public bool YV()
		{
			return relaxedContentTypeCheck;
		}
	
		public void tJ(bool b)
		{
			relaxedContentTypeCheck = b;
		}
	
		public string Ya()
		{
			return receivedServiceHeader;
		}
		#endregion
	
		#region Private Methods
	
	    /// <summary>
	    /// For example, if Bhu.Y() returns 1234567, the modulus gives 34567, which ewa.Bx formats.
	    /// The result is the prefix, a fixed token, those digits and ".cid", wrapped in angle
	    /// brackets when bracketContentIds is true.
	    /// </summary>
	    private string nextID(string prefix) {
	        // Content IDs use the low five digits of the value returned by Bhu.Y, so two IDs made
	        // in the same message differ only by their prefix.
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
			if (rnifVersion < 0 || (rnifVersion > 1)) {
				throw new ewr(3004, "Invalid RNIF version value.");
			}
		}
	
	    /// <summary>
	    /// Builds the version 1 message in order: the inner payload parts, an optional encrypted
	    /// container, the outer message, an optional signature, and finally httpMessage.
	    /// </summary>
	    private void rnifSend() {
	        exY sysMsg = new exY(null, vdz);
	        string headersCID = nextID("service-headers");
	        string contentCID = nextID("service-content");
	
			// Give unnamed attachments a content ID.
			Bha attachments = serviceHeader.ix();
	        // Attachments with no content ID get one built from their index. The ID is stored back
	        // on the attachment, and the loop further down reads it again.
	        for (int i = 0; i < attachments.Count; i++) {
	            Btf attachment = (Btf)attachments[i];
	            string e = attachment.j();
	            if (ewa.lP(e)) {
	                e = nextID("service-attachment-" + i);
		            attachment.B(e);
	            }
	        }
	        
	        // The preamble and delivery header parts are always the first two parts of the outer
	        // message, which rnifReceive relies on when it reads parts 0 and 1.
	        exv p1 = new exv("Content-Type: application/XML\r\nContent-Location: RN-Preamble\r\nContent-Description: RosettaNet-Preamble-Header\r\nContent-ID: "
				+ nextID("preamble"), 3, preambleHeader.S());
	
	        exv p2 = new exv("Content-Type: application/XML\r\nContent-Location: RN-Delivery-Header\r\nContent-Description: RosettaNet-Delivery-Header"
	            + "\r\nContent-ID: " + nextID("delivery-header"), 3, deliveryHeader.S());
	
	        exv p4 = new exv("Content-Type: application/XML\r\nContent-Location: RN-Service-Header\r\nContent-Description: RosettaNet-Service-Header\r\nContent-ID: "
				+ headersCID, 3, ((BtY)serviceHeader).S());
	
	        exv p6 = new exv("Content-Type: application/XML; charset=utf-8\r\nContent-Location: RN-Service-Content\r\nContent-Description: RosettaNet-Service-Content"
	            + "\r\nContent-ID: " + contentCID, 3,
	            ewa.Bh(serviceContent));
	
	        sysMsg.fd().Add(p1);
	        sysMsg.fd().Add(p2);
	
	        string serviceHeaderID = "";
	        string serviceKind = "";
	
	        exY domain = sysMsg;
	        // With encryptionType 0 the service header and content go straight into the message.
	        // Otherwise the content, and with type 2 the service header, are first gathered into a
	        // separate container that is then encrypted as one part.
	        if (encryptionType != 0) {
	            // the payload goes into its own container.
	            domain = new exY(null, vdz);
	        }
	
	        // The MIME start parameter names the first part of the encrypted container. With type
	        // 2 that is the service header; with type 1 it points at the content ID, and the
	        // service header part stays in the outer message before the encrypted payload.
	        if (encryptionType == 2) {
	            serviceHeaderID = headersCID;
	            serviceKind = "Content-Description: This is the payload container.\r\n";
	            domain.fd().Add(p4);
	        }
	        else {
	            serviceHeaderID = contentCID;
	            serviceKind = "Content-Description: This is the payload.\r\n";
	            sysMsg.fd().Add(p4);
	        }
	        domain.fd().Add(p6);
	
	        // all the attachments.
	        for (int i = 0; i < attachments.Count; i++) {
	            Btf attachment = (Btf)attachments[i];
	            // With bracketContentIds set, an ID not already starting with "<" is wrapped;
	            // otherwise the ID is used as stored.
	            if (bracketContentIds && !attachment.j().StartsWith("<", System.StringComparison.Ordinal)) {
	                attachment.S("<" + attachment.j() + ">");
	            }
	            else {
	                attachment.S(attachment.j());
	            }
	            if (attachment.w().Length == 0 && attachment.UO().Length > 0) {
	                attachment.R(attachment.UO(), true);
	            }
	            domain.fd().Add(attachment);
	        }
	
	        // The container must be finalized with its own boundary before fO() reads its bytes
	        // for encryption.
	        if (encryptionType != 0) {
	            domain.S("boundary-IPWRNIF-Payload");
	            domain.g();
	
	            // The start parameter uses serviceHeaderID, so it matches the first part placed in
	            // the container.
	            string msgHead = "Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/XML\";\r\n\tboundary=\"boundary-IPWRNIF-Payload\";\r\n\tstart=\""
	                + serviceHeaderID
	                + "\"";
	            
	            BSK inFile = new BSK(domain.fO());
				BSN outFile = new BSN();

				smime.n(msgHead);
	            smime.t(inFile);
	            smime.w(outFile);
	            smime.E(false, false, true, 0);
	
	            // add the mime part to the sysMsg.
	            exv p = new exv(smime.R() + serviceKind, 3, outFile.B());
	            // The headers from smime.R() after encryption, followed by the description, become
	            // the header block of this single encrypted part.
	            sysMsg.fd().Add(p);
	        }
	        
	        // The outer parts are now preamble, delivery header, then either service header,
	        // content and attachments (type 0), service header and encrypted part (type 1), or
	        // just the encrypted part (type 2).
	        sysMsg.S("boundary-IPWRNIF-Msg");
	        sysMsg.g();
	
			// HTTP Stuff
	        httpMessage.L();
	        httpMessage.S("boundary-IPWRNIF-HTTP-Body");
	        httpMessage.C("multipart/related");
	
	        // Signing happens only when a signing certificate is set; the whole outer message is
	        // signed, and the HTTP type parameter names multipart/signed instead of
	        // multipart/related.
	        if (k() != null) {
	            smime.B(true);
	            
	            BSK inFile = new BSK(sysMsg.fO());
	            BSN outFile = new BSN();

	            smime.n("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
	            smime.t(inFile);
	            smime.w(outFile);
	            smime.E(false, true, false, 0);
	
	            // The signature is captured right after signing so that a() reports the
	            // value for the message just built.
	            signature = smime.lj();
	
				httpMessage.fd().Add(new exv(smime.R()
					+ "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, outFile.B()));
				httpMessage.o("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
			}
	        else {
				httpMessage.fd().Add(new exv("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\t"
					+ "boundary=\"boundary-IPWRNIF-Msg\"\r\nContent-Description: This is the RosettaNet Business Message.\r\n", 3, sysMsg.fO()));
				httpMessage.o("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
			}
	        
			// The flag comes from the PrependMessageWithCRLF setting handled in TO and must be
			// applied before the final g() call.
			httpMessage.Jd(prependMessageWithCRLF);
			
	        // Finalize the content.
	        httpMessage.g();
	    }
	
	    /// <summary>
	    /// Splits the HTTP body loaded through FF and Ft. A signed body is unwrapped first; the
	    /// result is then parsed into responseBody, whose parts rnifReadResponse reads next.
	    /// </summary>
	    private void rnifReceive(bool httpOK) {
	        httpMessage.u();
	
	        // check mime-type is 'multipart/related'.
	        string ct = httpMessage.fe();
	        // When httpOK is false, the outer content type is not checked, so error responses can
	        // still be parsed.
	        if (httpOK && !ewa.UT(ct, "multipart/related")) {
				throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	        }
	
	        string bt = httpMessage.fv();
	
	        // The body must hold a single part: either the signed entity or the multipart/related
	        // message.
	        if (httpMessage.fd().Count > 1) {
				throw new ewr(3005, "Too many parts in MIME entity.");
	        }
	        string ct1 = httpMessage.JP(0).F();
	
	        if (ewa.UT(ct1, "multipart/signed")) {
	            if (!relaxedContentTypeCheck && bt.IndexOf("multipart/signed", System.StringComparison.Ordinal) < 0) {
					throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	            }
	
	            // The engine receives the signed part's headers and bytes here, and
	            // rnifReadResponse later verifies them.
	            smime.i(httpMessage.JP(0).cS());
	
	            BSK inFile = new BSK(httpMessage.JP(0).ca());
	            BSN outFile = new BSN();
	
	            smime.t(inFile);
	            smime.w(outFile);
	            
	            // httpMessage is replaced with the signed part and reparsed, so its content type
	            // becomes multipart/signed and its part 0 becomes the signed content.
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
	
	            // Parts 0 and 1 are taken as the preamble and delivery header, the order rnifSend
	            // writes them in.
	            preambleHeader.S(ewa.Bg(responseBody.JP(0).ca()), false);
	            deliveryHeader.S(ewa.Bg(responseBody.JP(1).ca()), false);
	        }
		}
	
	    /// <summary>
	    /// Part 2 onward holds the service header, content and attachments. For type 0: header at
	    /// 2, content at 3, attachments from 4. For type 1: header at 2, then a pkcs7 part that
	    /// decrypts to content at 0 and attachments from 1. For type 2: a pkcs7 part at 2 that
	    /// decrypts to header at 0, content at 1 and attachments from 2.
	    /// </summary>
	    private void rnifReadResponse() {
	
	        int fieldIndex = 2;
	
	        currentBody = responseBody;
	
	        receivedServiceHeader = "";
	
	        string ct1 = currentBody.JP(fieldIndex).F();
	
	        // Get the outter MIME content type.
	        string outterContentType = httpMessage.fe();
	
	        // This works because rnifReceive replaced httpMessage's headers with those of the
	        // signed part; the last argument passes requireSignature to the verification.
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
	        // A plain XML part at this position is the service header. It is rejected when
	        // encryption is required; otherwise the index moves past it.
	        if (ewa.UT(ct1, "application/XML")) {
	            if (requireEncryption) {
					throw new ewr(1240, "Encryption was expected, and an unencrypted message was received.");
	            }
	            
	            receivedServiceHeader = ewa.Bg(currentBody.JP(fieldIndex++).ca());
	            
	            ct1 = currentBody.JP(fieldIndex).F();
	
	            plainHeaderReceived = true;
	        }
	
	        // The decrypted bytes are parsed into a new ResponseBody, and the index restarts at 0
	        // inside it. The service header is read there only if none was found in plain form.
	        if (ewa.UT(ct1, "application/pkcs7-mime")) {
	            smime.i(responseBody.JP(fieldIndex).cS());
	
	            BSK inFile = new BSK(responseBody.JP(fieldIndex).ca());
	            BSN outFile = new BSN();
	
	            smime.t(inFile);
	            smime.w(outFile);
	            smime.H(true, false, requireEncryption, false);
	
	            // The decrypted payload replaces the response body.
	            currentBody = new ResponseBody(vdz);
	            currentBody.q(smime.R());
				currentBody.Y(outFile.B());
	            currentBody.u();
	
	            fieldIndex = 0;
	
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
	
	        // Whatever path was taken, the part at fieldIndex must be XML, because it is taken as
	        // the service content.
	        if (!ewa.UT(ct1, "application/XML")) {
				throw new ewr(3005, "Unable to parse response: Invalid MIME content type header.");
	        }
	
	        o(ewa.Bg(currentBody.JP(fieldIndex++).ca()));
	
	        try {
	            // Parts from fieldIndex onward are handed to the service header, with the
	            // attachment folder built from both directory settings; if attachmentDirectory is
	            // rooted, Path.Combine returns it alone.
	            serviceHeader.E(currentBody, fieldIndex, System.IO.Path.Combine(baseDirectory, attachmentDirectory));
	
	            serviceHeader.S(receivedServiceHeader, false);
	        }
	        finally {
	            // The reset runs even when parsing throws, so the service header keeps no
	            // reference to this response body.
	            serviceHeader.E(null, 0, "");
	        }
	    }
	
	    // format a Non-MIME message into RNIF objects.
	    private void rnifUnpack() {
	
	        // Read the version number.
	        if (!(packedMessage != null && packedMessage.Length >= 4) || (ewa.Up(packedMessage, 0) != 65792)) {
				// The layout is a 4-byte marker that must equal 65792, a 4-byte header length H, H
				// bytes of MIME text, a 4-byte signature length S, then S signature bytes.
				throw new ewr(3009, "Invalid version number.");
	        }
	
	        // Read header length
	        if (packedMessage.Length < 8) {
				throw new ewr(3010, "Unable get content length: Bad RosettaNet Object format.");
	        }
	        
	        int headerLength = ewa.Up(packedMessage, 4);
	        // For example, with H = 500 the data must hold at least 508 bytes here, and at least
	        // 512 + S bytes in total by the later checks.
	        if (packedMessage.Length < (headerLength + 8)) {
				throw new ewr(3010, "Invalid content length: Bad RosettaNet Object format.");
	        }
	
	        // read the first part
	        string s = vdu.C(packedMessage, 8, headerLength);
	
	        int iXMLEnd = s.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);
	        if (iXMLEnd < 0) {
				throw new ewr(3005, "Cannot find mime header: Invalid MIME.");
	        }
	
	        // read the mime part
	        exY partMsg = new exY(null, vdz);
	        // Text before the first blank line becomes the MIME headers; the rest, past the four
	        // CRLF characters, becomes the body.
	        partMsg.o(ewa.Bl(s, 0, iXMLEnd));
	        
	        // +4 to skip CRLF CRLF.
	        partMsg.Y(ewa.UF(ewa.UM(s, iXMLEnd + 4), vdu.V()));
	        partMsg.u();
	
	        // Parts 0, 1 and 2 are the preamble, service header and content, in the order rnifPack
	        // writes them.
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
	            // The signature covers the same H bytes read above and is checked by the engine,
	            // which also supplies the stored signature value.
	            smime.P(ewa.B(packedMessage, 8, headerLength), ewa.B(packedMessage, headerLength + 12, signatureLength));
	            signature = smime.lj();
	        }
	    }
	
	    // Package an RNIF message for transfer in a connectionless environment.
	    private void rnifPack() {
	        // Writes the layout that rnifUnpack reads: the marker, the length, the MIME header
	        // text and body, then the signature length and bytes. It has no delivery header and no
	        // attachments.
	        edB container = new edB();
	        exY partMsg = new exY(null, vdz);
	        
	        exv p1 = new exv("Content-Type: Application/XML; RNSubType=\"preamble-header\""
	            + "\r\nContent-Description: Preamble of business message", 3, preambleHeader.S());
	
	        exv p2 = new exv("Content-Type: Application/XML; RNSubType=\"service-header\"\r\nContent-Description: Service headr of business message", 3, ((BtY)serviceHeader).S());
	
	        exv p3 = new exv("Content-Type: Application/XML; RNSubType=\"service-content\"\r\nContent-Description: Service content of business message", 3, ewa.Bh(serviceContent));
	
	        partMsg.fd().Add(p1);
	        partMsg.fd().Add(p2);
	        partMsg.fd().Add(p3);
	        
	        partMsg.o("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\t"
				+ "type=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
	        partMsg.S("boundary-IPWRNIF-Msg");
	        partMsg.g();
	
	        container.S(65792, 4);
	        // The length written is the header text length plus the body length, covering the two
	        // blocks that follow.
	        container.S(partMsg.fh().Length + partMsg.fO().Length, 4);
	        container.TJ(partMsg.fh());
	        container.Tp(partMsg.fO());
	
	        // calculate counter signature if required.
	        if (k() != null) {
	            edB signedData = new edB();
	            signedData.TJ(partMsg.fh());
	            signedData.Tp(partMsg.fO());
	
	            // The signature covers exactly the header text and body just written to the
	            // container, which is the range rnifUnpack passes for checking.
	            byte[] counterSig = smime.tC(signedData.V());
	
	            container.S(counterSig.Length, 4);
	            container.Tp(counterSig);
	        }
	        else {
	            // A zero length with no bytes marks an unsigned container, which rnifUnpack skips.
	            container.S(0, 4);
	        }
	        packedMessage = container.V();
	    }
	
		/// <summary>
		/// Only PrependMessageWithCRLF is handled here: when Or() is true the current value is
		/// returned as text, otherwise the value from Op() is stored and "" is returned. Every
		/// other setting goes to the base class.
		/// </summary>
		protected internal override string TO(ewq argument)
		{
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

		/// <summary>
		/// Dispatches to packing for version 0 or to building the HTTP message for version 1.
		/// </summary>
		public void Fj()
		{
			if (RNIFVersion() == 0) {
				rnifPack();
			}
			else if (RNIFVersion() == 1) {
				rnifSend();
			}
		}

		/// <summary>
		/// Version 0 needs no split step, since rnifUnpack reads packedMessage directly.
		/// </summary>
		public void tc(bool httpOK)
		{
			if (RNIFVersion() == 0) {
				// do nothing.
			}
			else if (RNIFVersion() == 1) {
				rnifReceive(httpOK);
			}
		}

		/// <summary>
		/// For version 1 this must follow tc, because it reads the parts that tc parsed into
		/// responseBody.
		/// </summary>
		public void FY()
		{
			if (RNIFVersion() == 0) {
				rnifUnpack();
			}
			else if (RNIFVersion() == 1) {
				rnifReadResponse();
			}
		}

		/// <summary>
		/// A trailing separator is ensured, so "in" is stored as "in\\" while "in/" stays
		/// unchanged.
		/// </summary>
		public void ti(string s)
		{
			if (s != null && (s.EndsWith("/", System.StringComparison.Ordinal) || s.EndsWith("\\", System.StringComparison.Ordinal))) {
				attachmentDirectory = s;
			}
			else {
				attachmentDirectory = s + "\\";
			}
		}

		public string FF()
		{
			return attachmentDirectory;
		}
        
		public void tz(string s)
		{
			if (s != null && (s.EndsWith("/", System.StringComparison.Ordinal) || s.EndsWith("\\", System.StringComparison.Ordinal))) {
				baseDirectory = s;
			}
			else {
				baseDirectory = s + "\\";
			}
		}
	
		/// <summary>
		/// Clears per-message state: the encryption type becomes 0, the message bodies,
		/// certificates, header fields and attachment list are emptied, and the received header is
		/// cleared. The version, directories and require or bracket flags are kept.
		/// </summary>
		public void Fo()
		{
			w(0);
			
			httpMessage.S();
			responseBody.S();
			
			smime.E();
			k(null);
			n(null);
			D(null);
			
			preambleHeader.dc();
			deliveryHeader.dc();
			
			serviceHeader.dc();
			serviceHeader.ix().Clear();
			
			receivedServiceHeader = "";
		}
		#endregion
	}
	
	
	/// <summary>
	/// A message body whose factory creates Btf parts, the same type that attachment lists are cast
	/// to, so parsed parts can be used as attachments.
	/// </summary>
	internal sealed class ResponseBody : exY
	{
	   
	    public ResponseBody(object arg) : base(null, arg) {
	    }
	    
		protected internal override exv UT()
		{
			return new Btf(false, this);
		}
	
	}
}
