/*
 * Runs an AS2-style sender over a SyncFtpSession, with AS3 header names set in fU. xI copies RB
 * and the WS() input into a local ".as3" file, reporting progress if asked to, and sends it with
 * LL. It logs on before or after writing that file depending on logonAfterProcessing. xK retrieves
 * a ".as3-mdn" file into memory and passes its bytes to bS. Most other members forward to the
 * session, and the Fire* callbacks forward to the BLS caller. vm rebuilds the session with the
 * constructor's settings.
 */
#region Using Directives
using System;
using alviVia;

#endregion

namespace alviVia
{
	internal sealed class SyncAs3SenderEngine : SyncAs2SenderEngine, eiq, eNw
	{
		private SyncFtpSession ftpClient = null;
		/// <summary>
		/// Set only if the constructor receives a BLS. While it is null, every Fire* callback and
		/// Iy does nothing.
		/// </summary>
		private BLS caller = null;
		private bool acceptDataDisabled = false;
		/// <summary>
		/// When true, xI looks up the input size and raises StartTransfer, Transfer and EndTransfer
		/// events with direction 0. TO reads and writes it as "True"/"False".
		/// </summary>
		private bool calculateProcessingPercentDone = false;
		/// <summary>
		/// Decides whether xI calls E before building the local file (false) or only after the file
		/// is written (true).
		/// </summary>
		private bool logonAfterProcessing = false;

		#region Constructors and Destructors

		/// <summary>
		/// Y sets version "1.0". The session then gets By(2) and Of(3), and vff goes to it through
		/// the Tr override. Any exception there is swallowed. The caller is captured last.
		/// </summary>
		public SyncAs3SenderEngine(object oWhere, object aSynchronizationContext) : base(new Bwt(), aSynchronizationContext)
		{
			this.Y("1.0");
			ftpClient = new SyncFtpSession(this, aSynchronizationContext);
			try {
				ftpClient.By(2);
				ftpClient.Of(3);
				Tr(vff);
			} catch (Exception) {}
			
			if (oWhere is BLS)
				caller = (BLS)oWhere;
		}
		#endregion

		#region Protected Methods

		protected internal override string TO(ewq aInfo)
		{
			// Reads return text when aInfo.Or() is true. Writes take aInfo's value and fall
			// through to return an empty string.
			if (aInfo.S("LogFilename"))
			{
				if (aInfo.Or())
					return ac();
				else
					OY(aInfo.Of());
			}
			else if (aInfo.S("CalculateProcessingPercentDone"))
			{
				// This key and LogonAfterProcessing live in this class's fields, not in the
				// session.
				if (aInfo.Or())
					return calculateProcessingPercentDone ? "True" : "False";
				else
					calculateProcessingPercentDone = aInfo.Op();
			}
			else if (aInfo.S("LogonAfterProcessing"))
			{
				if (aInfo.Or())
					return logonAfterProcessing ? "True" : "False";
				else
					logonAfterProcessing = aInfo.Op();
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
				return base.TO(aInfo);
			}
			else if (aInfo.S("LogDebug"))
			{
				return base.TO(aInfo);
			}
			else
			{
				// Every key not matched above goes to the FTP session.
				return ftpClient.TO(aInfo);
			}

			return "";
		}
		
		/// <summary>
		/// The header-name fields are assigned before base.fU runs, so base.fU works with the AS3
		/// names.
		/// </summary>
		protected internal override void fU() 
		{
			zFd = "AS3-From";
			RY = "AS3-To";
			RR = "AS3-Version";
			base.fU();
		}

		#endregion //Protected Methods
		#region Public Methods
		/// <summary>
		/// An empty name raises 901. If vJ() is false, C is called first, with no regard for
		/// logonAfterProcessing.
		/// </summary>
		public void xK(string aRequestFilename)
		{
			if (aRequestFilename.Equals(""))
				throw new ewr(901, "You must specify a filename.");

			ftpClient.Bq(aRequestFilename);

			if (ftpClient.vJ() == false)
				ftpClient.C();

			// If ybt.S() is false, L runs only when ybt.n() is also false. If ybt.S() is true, w
			// runs instead.
			if (ybt.S() == false) 
			{
				if (ybt.n() == false) 
				{
					ybt.L();
				}
			}
			else
			{
				ybt.w();
			}

			string sMdnFilename = ybt.a(".as3-mdn");
			ftpClient.Oc(sMdnFilename);
			ftpClient.M();
			byte[] bFile = null;
			BSS FileStream = null;
			try 
			{
				Bhq oFile = new Bhq(sMdnFilename);

				FileStream = new BSS(oFile);
				// The buffer is sized by pZ() and filled with a single Af call. Its bytes go to bS
				// inside a Bgo with an empty string and false.
				bFile = new byte[oFile.pZ()];
				FileStream.Af(bFile, 0, bFile.Length);

				// The local file is deleted only when ybt.n() is false.
				if (ybt.n() == false) 
				{
					new Bhq(sMdnFilename).ph();
				}
			}
			catch(System.IO.IOException) 
			{
				throw new ewr(902, "Could not read temporary file.");
			}
			finally
			{
				try
				{
					if (FileStream != null) 
						FileStream.vQ();
				}
				catch(System.IO.IOException)
				{}
			}

			bS(new Bgo("", bFile, false));
		}

		/// <summary>
		/// An empty name raises 903. Every ewr raised below, including 904 mapped from an
		/// IOException, is recorded and then rethrown.
		/// </summary>
		public void xI(string aRemotefile)
		{
			if (aRemotefile.Equals(""))
				throw new ewr(903, "You must specify the remote filename.");
			
			BSi InputStream = null;
			try 
			{
				// RB is padded with CRLF until it ends in a blank line. For example, "A: b"
				// becomes "A: b\r\n\r\n" and "" becomes "\r\n\r\n". A value already ending in
				// \r\n\r\n is unchanged.
				InputStream = WS();
				while(!RB.EndsWith("\r\n\r\n",StringComparison.Ordinal)) RB+="\r\n";
                
				// -1 means the size is unknown, and it stays -1 when progress is off or a lookup
				// throws an IOException.
				long iSize = -1;
				if (calculateProcessingPercentDone == true)
				{
					try
					{
						// The size comes from the file named by b.H() when b.R() is null and that
						// name is non-empty. Otherwise it comes from the stream's vA().
						if (base.b.R() == null && base.b.H() != null && base.b.H().Length > 0)
							iSize = (new Bhq(base.b.H())).pZ();
						else
							iSize = InputStream.vA();
					}
					catch (System.IO.IOException)
					{
						iSize = -1;
					}
				}
                
				// Without logonAfterProcessing, logon happens before any data is processed.
				if ((ftpClient.vJ() == false) && (logonAfterProcessing != true))
					this.E();

				string sfilename = ybt.a(".as3");

				try 
				{
					// The file begins with RB's bytes, followed by the input copied in 65536-byte
					// chunks.
					BSC OutputStream = new BSC(sfilename);
					OutputStream.vK(ewa.BU(RB));
					byte[] buffer = new byte[65536];
					int cnt = 0;
					long totalbytes = 0;

					if (calculateProcessingPercentDone == true)
						FireStartTransfer(0);

					while((cnt = InputStream.Af(buffer,0,buffer.Length)) > 0)
					{
						if (calculateProcessingPercentDone == true)
						{
							totalbytes += cnt;

							// With iSize 200000, the first chunk gives 65536*100/200000 = 32. The
							// value is capped at 100, and stays -1 when iSize is not positive.
							int iPercentDone = -1;
							if (iSize > 0)
							{
								iPercentDone = (int)((totalbytes * 100) / iSize);
								if (iPercentDone > 100)
									iPercentDone = 100;
							}
							FireTransfer(0, totalbytes, iPercentDone, ewa.BU("Processing Message"));
						}
						OutputStream.WQ(buffer,0,cnt);
					}
                    
					OutputStream.vQ();
					
					if (calculateProcessingPercentDone == true)
						FireEndTransfer(0);
                    
					if(ybh == null)
						ybh = this.r.Y();
					
					// InputStream is nulled after closing so the finally block does not close it
					// again.
					InputStream.vQ();
					InputStream = null;
				}
				catch(System.IO.IOException)
				{
					throw new ewr(904, "Could not write temporary file.");
				}
				// With logonAfterProcessing, logon is deferred until the file is complete.
				if ((ftpClient.vJ() == false) && (logonAfterProcessing == true))
					this.E();

				// The session gets the local file via Oc and the remote name via Bq before LL. The
				// local file is then deleted only when ybt.n() is false.
				ftpClient.Oc(sfilename);
				ftpClient.Bq(aRemotefile);
                
				ftpClient.LL();
                
				if (ybt.n() == false)
					new Bhq(sfilename).ph();
			}
			catch (ewr e) 
			{
				// The message is appended to ycf and, depending on the US flags H and I, written
				// through ybt with ".log" and ".err" suffixes.
				ycf = ycf + "[AS3Sender] ERROR: " + e.P() + "\r\n";
				if (US(SyncAs2SenderEngine.H))
					ybt.n(".log", "\r\n\r\nFAILURE: " + e.P());
				if (US(SyncAs2SenderEngine.I))
					ybt.n(".err", "FAILURE: " + e.P());

				throw e;
			}
			finally
			{
				if (InputStream != null)
				{
					try
					{
						InputStream.vQ();
					}
					catch(System.IO.IOException)
					{}
				}
			}
		}

		public void xy(string aValue)
		{
			this.Y(aValue);
		}

		public string M()
		{
			return base.S();
		}

		public void xe(string aValue)
		{
			S(aValue);
		}

		public void xl(string aValue)
		{
			C(aValue);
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
			return base.M();
		}
        
		public string S()
		{
			return base.a();
		}

		public void xN(string aValue)
		{
			ftpClient.lB(aValue);
		}

		public void xm(string aValue)
		{
			ftpClient.lB(aValue);
		}

		public long xT(string aRemotefile)
		{
			ftpClient.Bq(aRemotefile);
			return ftpClient.Lo();
		}

		public string xO(string aRemotefile)
		{
			ftpClient.Bq(aRemotefile);
			return ftpClient.Lh();
		}

		public string k()
		{
			return ftpClient.D();
		}

		public string g()
		{
			return ftpClient.Lq();
		}

		public void xv(string aValue)
		{
			ftpClient.Br(aValue);
		}

		public void xU(string aValue)
		{
			ftpClient.g(aValue);
		}

		/// <summary>
		/// Rebuilds the session as the constructor does and clears acceptDataDisabled. caller,
		/// calculateProcessingPercentDone and logonAfterProcessing keep their values.
		/// </summary>
		public override void vm()
		{
			base.vm();
			this.Y("1.0");
			acceptDataDisabled = false;
			ftpClient = new SyncFtpSession(this, vdz);
			try {
				ftpClient.By(2);
				ftpClient.Of(3);
				Tr(vff);
			} catch (Exception) {}
		}

		public void q()
		{
			if (acceptDataDisabled == true) 
			{
				return;
			}
			else
			{
				ftpClient.F();
			}
		}

		public void xd(string aValue)
		{
			ftpClient.BB(aValue);
		}
		
		public void xG(string aDirectory)
		{
			ftpClient.Bq(aDirectory);
			ftpClient.a();
		}
		
		public void xr(string aRemoteFile)
		{
			ftpClient.Bq(aRemoteFile);
			ftpClient.i();
		}
		
		public void E()
		{
			ftpClient.C();
		}		

		public void B()
		{
			ftpClient.u();
		}

		public bool aM()
		{
			return ftpClient.vJ();
		}

		public void xx(bool value)
		{
			ftpClient.OW(value);
		}

		public string aa()
		{
			return ftpClient.Lj();
		}
		
		public void xf(string aValue)
		{
			ftpClient.Bs(aValue);
		}
		
		public string aN()
		{
			return ftpClient.Lr();
		}
		
		public void xJ(string aValue)
		{
			ftpClient.Be(aValue);
		}
		
		public override string Ue()
		{
			return ftpClient.Ue();
		}

		public override void Os(string aValue)
		{
			ftpClient.Os(aValue);
		}

		public int aW()
		{
			return ftpClient.Ok();
		}

		public void xp(int aValue)
		{
			ftpClient.Ur(aValue);
		}

		public int aT()
		{
			return ftpClient.B();
		}

		/// <summary>
		/// The null check allows calls while ftpClient is unset. The field is null until the
		/// constructor body assigns it, so this includes any time before then.
		/// </summary>
		public override void Tr(int aValue)
		{
			if (ftpClient != null) 
			{
				ftpClient.Tr(aValue);
			}
		}

		/// <summary>
		/// The value is applied to the base engine and, when one exists, to the session.
		/// </summary>
		public override void TN(bool aValue)
		{
			base.TN(aValue);
			if (ftpClient != null) 
			{
				ftpClient.TN(aValue);
			}
		}

		/// <summary>
		/// Forwards to the BLS caller. The other Fire* methods follow the same pattern.
		/// </summary>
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

		public override void Iy(string aLogType, byte[] aLogMessage)
		{
			if (caller != null)
				caller.FireLog(aLogType, aLogMessage);
		}

		public void xh(etK aValue)
		{
			if (ftpClient != null)
				ftpClient.UV(aValue);
		}

		/// <summary>
		/// Returns null instead of throwing when there is no session.
		/// </summary>
		public etK ax()
		{
			return (ftpClient != null) ? ftpClient.OM() : null;
		}

		public void xZ(bool value)
		{
			if (ftpClient != null)
				ftpClient.BU(value);
		}

		/// <summary>
		/// Unlike xh, ax and xZ, this accessor and those after it do not check ftpClient for null.
		/// </summary>
		public bool aS()
		{
			return ftpClient.Lt();
		}

		public void fs(etP aCertEncoded)
		{
			ftpClient.OJ(aCertEncoded);
		}

		public etP ap()
		{
			return ftpClient.UW();
		}

		public void fc(etP aCertEncoded)
		{
			ftpClient.Op(aCertEncoded);
		}

		public etP ak()
		{
			return ftpClient.UQ();
		}

		public int ar()
		{
			return ftpClient.UA();
		}

		public void fb(int value)
		{
			ftpClient.Of(value);
		}

		#endregion //Public Methods
	}
}
