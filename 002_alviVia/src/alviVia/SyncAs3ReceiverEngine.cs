/*
 * Runs an AS2-style receiver over a SyncFtpSession, which the constructor creates and fT rebuilds,
 * and uses AS3 header names. Most public members forward to that session, and the Fire* callbacks
 * forward to the BLh caller. The o method passes a request name and a local ".as3" name to the
 * session, calls M, and then parses H() through the inherited Tq. The V method writes a ".as3-mdn"
 * file built from xzh and sends it with LL. TO handles some config keys itself, hands four to the
 * base engine and passes all others to the session.
 */
#region Using Directives
using System;

using alviVia;

#endregion

namespace alviVia
{
	internal sealed class SyncAs3ReceiverEngine : SyncAs2ReceiverEngine, eiq, eNw 
	{
		/// <summary>
		/// fT replaces this object. Settings applied through the forwarding setters belong to the
		/// old session, so they do not survive a fT reset.
		/// </summary>
		internal SyncFtpSession ftpClient = null;
		private bool acceptDataDisabled = false;
		/// <summary>
		/// Set by o only when it ran w and L on xzg. ff reports it and fJ clears it.
		/// </summary>
		private bool opened = false;
		/// <summary>
		/// Set only when the object given to the constructor or xA is a BLh. While it is null,
		/// every Fire* callback and Iy is dropped silently.
		/// </summary>
		private BLh caller = null;

		#region Constructors and Destructors

		public SyncAs3ReceiverEngine(object oWhere, object aSynchronizationContext) : base(new Bwt(), aSynchronizationContext)
		{
			if (oWhere is BLh)
				caller = (BLh)oWhere;

			ftpClient = new SyncFtpSession(this, aSynchronizationContext);
			// An ewr from BU(true) or By(2) is swallowed, so construction still succeeds with the
			// session's own settings.
			try {
				ftpClient.BU(true);
				ftpClient.By(2);
			} catch (ewr) {
			}
			// Adding our prefix to the headers
			yao = "AS3-From";
			bc = "AS3-To";
			bb = "AS3-Version";
		}
		#endregion

		/// <summary>
		/// The caller is re-captured before base.xA, so any callback raised during the base call
		/// already reaches the new BLh. A non-BLh argument keeps the previous caller.
		/// </summary>
		public override void xA(object oWhere)
		{
			if (oWhere is BLh)
				caller = (BLh)oWhere;
			base.xA(oWhere);
		}

		#region Protected Methods
		protected internal override bool ff()
		{
			return opened;
		}

		public override void xW(string aProxyTarget)
		{
			ftpClient.Oh(aProxyTarget);
		}

		public override string fm()
		{
			return ftpClient.UI();
		}

		#endregion

		#region Public Methods

		public void B(string aValue)
		{
			xzf = aValue;
		}
		
		/// <summary>
		/// An empty name raises 1001 before the session is used. Otherwise the session receives the
		/// name via Bq and the local name via Oc, then M runs. H()'s data, wrapped in a BSS, is
		/// consumed by Tq through base.t, and yak is cleared afterwards.
		/// </summary>
		public void o(string aRequestFilename)
		{
			if (aRequestFilename.Equals("")) 
				throw new ewr(1001, "You must set the request filename first.");

			ftpClient.Bq(aRequestFilename);
			// w and L run, and opened is set, only when xzg.S() is false.
			if (!xzg.S()) 
			{
				xzg.w();
				xzg.L();
				opened = true;
			}

			string sFilename = xzg.a(".as3");
			ftpClient.Oc(sFilename);
			ftpClient.M();
			try {
				l = ftpClient.H();
				base.t = new BSS(ftpClient.H());
				Tq();
				yak.Clear();
			} catch (System.IO.IOException) {
				throw new ewr(305, "Could not read file.");
			} finally {
				if (base.t != null) {
					try {
						base.t.vQ();
						base.t = null;
					} catch (Exception) {
						throw new ewr(304, "Request file stream failed to close.");
					}
				}
			}
		}

		public override void fJ()
		{
			base.fJ();
			opened = false;
		}

		/// <summary>
		/// An empty resource raises 903. The reply file holds ewa.BU(xzh.j()), then ewY.U, then
		/// xzh.w(), in that order.
		/// </summary>
		public void V(string aResource)
		{
			if (aResource.Equals("")) 
				throw new ewr(903, "You must specify a remote file.");

			// w and L run only when xzg.n() and xzg.S() are both false.
			if ((!xzg.n()) && (!xzg.S()))
			{
				xzg.w();
				xzg.L();
			}

			TM();

			string sMdnFilename = "";
			BSC oMdnFile = null;
			try{
				sMdnFilename = xzg.a(".as3-mdn");
				oMdnFile = new BSC(sMdnFilename);
				byte[] bWR = ewa.BU(xzh.j());
				oMdnFile.WQ(bWR,0,bWR.Length);
				oMdnFile.WQ(ewY.U,0,ewY.U.Length);
				bWR = xzh.w();
				oMdnFile.WQ(bWR,0,bWR.Length);
			}
			catch(System.IO.IOException){
				throw new ewr(304, "Could not write file.");
			}
			finally 
			{
				try
				{
					if (oMdnFile != null) 
						oMdnFile.vQ();
				}
				catch(System.IO.IOException)
				{}
			}
			// Both checks run after the file is written. A throw here leaves the file on disk,
			// because the delete below comes only after LL and only when xzg.n() is false.
			if ((aI() == null) || (aI().Equals("")))
				throw new ewr(1002, "A response was not requested or MDNTo was not specified.");

			// No connection is opened here. It must already exist.
			if (!ftpClient.vJ())
				throw new ewr(0, "You must connect before.");

			ftpClient.Oc(sMdnFilename);
			ftpClient.Bq(aResource);
			ftpClient.LL();
			if (!xzg.n()) 
				new Bhq(sMdnFilename).ph();
		}

		public string k() 
		{
			return base.k();
		}

		public string P() 
		{
			return g();
		}

		public void j(string aValue) 
		{
			this.i(aValue);
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (caller != null) 
			{
				caller.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

		public override void FireError(int errorCode, string description)
		{
			if (caller != null) 
			{
				caller.FireError(errorCode, description);
			}
		}

		public string a()
		{
			return base.a();
		}
		
		public string D()
		{
			return base.S();
		}

		public void F(string aValue)
		{
			ftpClient.lB(aValue);
		}

		/// <summary>
		/// Bq receives aRemoteFile before the query, so Lo runs against that name. t, BB and Bl use
		/// the same order.
		/// </summary>
		public long P(string aRemoteFile)
		{
			ftpClient.Bq(aRemoteFile);
			return ftpClient.Lo();
		}

		public string t(string aRemoteFile)
		{
			ftpClient.Bq(aRemoteFile);
			return ftpClient.Lh();
		}
        
		public string V()
		{
			return ftpClient.D();
		}
				
		public string S()
		{
			return ftpClient.Lq();
		}
		
		public void q(string aValue)
		{
			ftpClient.Br(aValue);
		}

		public void g(string aValue)
		{
			ftpClient.g(aValue);
		}

		/// <summary>
		/// Mirrors the constructor, using the inherited vdz as the context. This gives a reset
		/// engine a fresh session with BU(true), By(2) and the AS3 header names.
		/// </summary>
		public override void fT()
		{
			base.fT();
			ftpClient = new SyncFtpSession(this, vdz);
			try {
				ftpClient.BU(true);
				ftpClient.By(2);
			} catch (ewr) {
			}
			yao = "AS3-From";
			bc = "AS3-To";
			bb = "AS3-Version";
		}

		/// <summary>
		/// Returns without touching the session while acceptDataDisabled is true. Otherwise it
		/// calls F.
		/// </summary>
		public void j()
		{
			if (acceptDataDisabled)
			{
				return;
			}
			else
			{
				ftpClient.F();
			}
		}
		
		public void BA(string aValue)
		{
			ftpClient.BB(aValue);
		}
		
		public void BB(string aDirectory)
		{
			ftpClient.Bq(aDirectory);
			ftpClient.a();
		}
		
		public void Bl(string aRemoteFile)
		{
			ftpClient.Bq(aRemoteFile);
			ftpClient.i();
		}
		
		public void i()
		{
			ftpClient.C();
		}		

		public void n()
		{
			ftpClient.u();
		}

		protected internal override string TO(ewq aInfo)
		{
			// Each branch reads when aInfo.Or() is true and returns the value as text. Otherwise
			// it applies aInfo's value and falls through to return an empty string. SignatureType
			// and EncryptionType have no write path, so a write to them does nothing.
			if (aInfo.S("SignatureType"))
			{
				if (aInfo.Or())
					return this.NB();
			}
			else if (aInfo.S("EncryptionType"))
			{
				if (aInfo.Or())
					return this.ax();
			}
			else if (aInfo.S("UseIPv6"))
			{
				if (aInfo.Or())
					return ftpClient.EO().ToString();
				else
					ftpClient.ng(aInfo.Op());
			}
			else if (aInfo.S("LogFilename"))
			{
				if (aInfo.Or())
					return Wk();
				else
					hW(aInfo.Of());
			}
			else if (aInfo.S("Timeout"))
			{
				if (aInfo.Or())
					return ftpClient.B().ToString();
				else
					ftpClient.Tr(aInfo.Oh());
			}
			else if (aInfo.S("MaskSensitive"))
			{
				if (aInfo.Or())
					return ftpClient.Ej().ToString();
				else
					ftpClient.nO(aInfo.Op());
			}
			else if (aInfo.S("LogOptions"))
			{
				// LogOptions, LogDebug, RequireEncrypt and RequireSign are left to the base
				// engine.
				return base.TO(aInfo);
			}
			else if (aInfo.S("LogDebug"))
			{
				return base.TO(aInfo);
			}
			else if (aInfo.S("RequireEncrypt"))
			{
				return base.TO(aInfo);
			}
			else if (aInfo.S("RequireSign"))
			{
				return base.TO(aInfo);
			}
			else
			{
				// Every other key goes to the FTP session.
				return ftpClient.TO(aInfo);
			}

			return "";
		}

		internal override void vs()
		{
			ftpClient.vs();
		}

		public bool M()
		{
			return ftpClient.vJ();
		}

		public void Bo(bool value)
		{
			ftpClient.OW(value);
		}

		public string L()
		{
			return ftpClient.Lj();
		}
		
		public void BV(string aValue)
		{
			ftpClient.Bs(aValue);
		}
		
		public string t()
		{
			return ftpClient.Lr();
		}
		
		public void Bj(string aValue)
		{
			ftpClient.Be(aValue);
		}

		public string w()
		{
			return ftpClient.Ue();
		}

		public void BN(string aValue)
		{
			ftpClient.Os(aValue);
		}
		
		public int X()
		{
			return ftpClient.Ok();
		}

		public void BF(int aValue)
		{
			ftpClient.Ur(aValue);
		}

		public int q()
		{
			return ftpClient.B();
		}

		public void Bc(int value)
		{
			ftpClient.Tr(value);
		}

		public void FireDirList(string aDirEntry, string aDirInfo, bool aIsDir, long aSize, string aDateTime)
		{
			if (caller != null)
			{
				caller.FireDirList(aDirEntry, aDirInfo, aIsDir, aSize, aDateTime);
			}
		}

		public void FireEndTransfer(int aDirection)
		{
			if (caller != null)
			{
				caller.FireEndTransfer(aDirection);
			}
		}

		/// <summary>
		/// The log arrives at the caller as FireLog.
		/// </summary>
		public override void Iy(string aLogType, byte[] aLogMessage)
		{
			if (caller != null)
			{
				caller.FireLog(aLogType, aLogMessage);
			}
		}

		public void FirePITrail(int aDirection, string aMessage)
		{
			if (caller != null)
			{
				caller.FirePITrail(aDirection, aMessage);
			}
		}

		public void FireStartTransfer(int aDirection)
		{
			if (caller != null)
			{
				caller.FireStartTransfer(aDirection);
			}
		}

		public void FireTransfer(int aDirection, long aByteSCopied, int aPercentDone, byte[] aText)
		{
			if (caller != null)
			{
				caller.FireTransfer(aDirection, aByteSCopied, aPercentDone, aText);
			}
		}

		public void FireSSLStatus(string aMessage)
		{
			if (caller != null)
			{
				caller.FireSSLStatus(aMessage);
			}
		}
        
		public void FireSSLServerAuthentication(byte[] aCertEncoded, string aCertSubject, string aCertIssuer, string aStatus, bool[] aAccept)
		{
			if (caller != null)
			{
				caller.FireSSLServerAuthentication(aCertEncoded, aCertSubject, aCertIssuer, aStatus, aAccept);
			}
		}

		/// <summary>
		/// Bm and Bd skip the call when ftpClient is null. B and the accessors after it dereference
		/// ftpClient directly.
		/// </summary>
		public void Bm(etK aValue)
		{
			if (ftpClient != null)
				ftpClient.UV(aValue);
		}

		public etK B()
		{
			return ftpClient.OM();
		}

		public void Bd(bool aUseIPv6)
		{
			if (ftpClient != null)
				ftpClient.BU(aUseIPv6);
		}

		public bool Pk()
		{
			return ftpClient.Lt();
		}

		public void BP(etP aCertEncoded)
		{
			ftpClient.OJ(aCertEncoded);
		}

		public etP PP()
		{
			return ftpClient.UW();
		}

		public void BK(etP aCertEncoded)
		{
			ftpClient.Op(aCertEncoded);
		}

		public etP PG()
		{
			return ftpClient.UK();
		}

		public int Pf()
		{
			return ftpClient.UA();
		}

		public void Bt(int value)
		{
			ftpClient.Of(value);
		}

		#endregion //Public Methods
	}
}
