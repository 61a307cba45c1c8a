/*
 * Builds an outgoing message and sends it through msgConn, and reads incoming messages through
 * sendConn. msgConn is given the SMTP server, port and login, with sMailServer or else mailServer.
 * sendConn is given the POP server and port, with popServer or else mailServer. t() first calls
 * u(), which streams the message from Lb() into msgBytes and loads sender, recipient, subject,
 * Message-Id, headers and body into msgConn; only then does it apply the SMTP settings and send.
 * Events from both connections go on to the owner when it is a Jdd, and U(Jqu) reads or writes
 * settings by key name, including an InSitu test run.
 */
namespace alviVia
{
	#region Using directives

	using System;
	using System.IO;
	using System.Text;
	using System.Threading.Tasks;
	using System.Xml.Schema;

	#endregion

	internal sealed class AsyncAs1SenderEngine : AsyncAs2SenderEngine, aJ, ae, @or
	{
		#region Constructors 
		/// <summary>
		/// Only a Jdd owner is kept; with any other owner, every Fire method below has no target
		/// and drops its event. Both connections are made with mode 3 here, because the bc override
		/// below skips them while they are still null during the base constructor.
		/// </summary>
		public AsyncAs1SenderEngine(object owner, object config)
			: base(new JJM(), config)
		{
			sendConn = new uN(this, config);
			msgConn = new alviVia.qJ(this, config);

			try
			{
				sendConn.bc(3);
				msgConn.bc(3);
			}
			catch (Exception)
			{
			}

			if (owner is Jdd)
			{
				this.owner = (Jdd)owner;
			}
		}

		#endregion

		#region Variables 
		private uN sendConn = null;
		private alviVia.qJ msgConn = null;
		private string generatedMessageId = "";
		private Jdd owner = null;

		/// <summary>
		/// Holds the full message body that u() assembles; t() copies it into hcc, and U() sets it
		/// back to JY.bil.
		/// </summary>
		private byte[] msgBytes = JY.bil;
		private String insituEmail = "";
		private String insituMailServer = "";
		private String insituCert = "";
		private String insituCertPassword = "";
		private String insituCertSubject = "";
		/// <summary>
		/// Used when sMailServer is empty (for msgConn) and when popServer is empty (for sendConn).
		/// </summary>
		public string mailServer = "";
		public string from = "";
		public string to = "";
		public string popServer = "";
		public string sMailServer = "";
		public string sUser = "";
		public string sPassword = "";
		/// <summary>
		/// Port given to sendConn in AA(); 110 by default and again after U().
		/// </summary>
		public int msgPort = 110;
		/// <summary>
		/// Port given to msgConn by ApplySmtpSettings; 25 by default and again after U().
		/// </summary>
		public int sMailPort = 25;
		#endregion
		#region Other variable related methods

		protected internal override void Ip()
		{
			this.Z = "";
			aM = "";
			aa = "";
			base.Ip();
		}

		/// <summary>
		/// After sendConn.i() completes, the from and to fields are overwritten with sendConn's
		/// Ra() and RH(), so a later send uses those addresses.
		/// </summary>
		public async Task j()
		{
			await sendConn.i();

			YW(new JBu(sendConn.Re(), sendConn.Ru(), false));

			this.from = sendConn.Ra();
			this.to = sendConn.RH();

			return;
		}

		protected internal override String Ih()
		{
			return from;
		}

		protected internal override String IZ()
		{
			return to;
		}

		public void Y()
		{
			bool hasSender = wk() != null;
			bool mustHaveRecipient = wc().Count > 0 && !X().Equals("");
			bool calcMIC = base.n() == 1;
			bool requestMDN = (!base.x.Equals("") && !(z().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) == -1));
		}

		/// <summary>
		/// Runs just before each SMTP action, so settings changed after u() still take effect. For
		/// example, with sMailServer "" and mailServer "m", om("m") is called. The user name and
		/// password are passed only when they are non-empty, so any earlier values on msgConn stay
		/// in place.
		/// </summary>
		private void ApplySmtpSettings()
		{
			if (!sMailServer.Equals(""))
			{
				msgConn.om(sMailServer);
			}
			else
			{
				msgConn.om(mailServer);
			}

			msgConn.ow(sMailPort);

			if (!sUser.Equals(""))
			{
				msgConn.oa(sUser);
			}

			if (!sPassword.Equals(""))
			{
				msgConn.oo(sPassword);
			}
		}

		public async Task t()
		{
			await u();

			// Settings are applied after u(), so they reflect the field values at send time.
			ApplySmtpSettings();

			// When hce is set, hcc captures the aT header line followed by the exact bytes sent.
			if (hce != null)
			{
				hcc = new Jqz();
				hcc.R(Encoding.ASCII.GetBytes(aT + "\r\n"));
				hcc.R(msgBytes);
			}

			hcd = new Jqz();

			Jqo sendError = null;

			try
			{
				await msgConn.KI();
			}
			catch (Jqo error)
			{
				sendError = error;
			}
			finally
			{
				if (hce != null)
				{
					// This runs on success and on failure, so hce always receives boz.P, and also
					// boz.e when that is present.
					S("", hce.boz.P, false);

					if (hce.boz.e != null)
					{
						S("", hce.boz.e, false);
					}
				}

				if (sendError != null)
				{
					if (hce != null)
					{
						var errorText = sendError.S();
						S(errorText, hce.P, false);
					}
					throw sendError;
				}
			}
		}

		/// <summary>
		/// Rebuilds the message with u() before running the command, whereas IG only applies the
		/// SMTP settings and does not rebuild.
		/// </summary>
		public async Task Id(string command)
		{
			await u();

			await msgConn.w(command);
		}

		public async Task IG(string command)
		{
			ApplySmtpSettings();

			await msgConn.o(command);
		}

		/// <summary>
		/// Returns every field to its default and replaces both connections with new ones set to
		/// mode 3, as the constructor does.
		/// </summary>
		public override async Task U()
		{
			await base.U();

			generatedMessageId = "";
			msgBytes = JY.bil;
			mailServer = "";
			from = "";
			to = "";
			popServer = "";
			sMailServer = "";
			sUser = "";
			sPassword = "";
			msgPort = 110;
			sMailPort = 25;
			sendConn = new uN(this, biz);
			msgConn = new alviVia.qJ(this, biz);

			try
			{
				sendConn.bc(3);
				msgConn.bc(3);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Must run before msgConn sends, because it is what fills msgConn with the addresses, the
		/// Message-Id, the headers and the body. Only Jqo errors are logged here; any other
		/// exception passes on without touching h or the logs.
		/// </summary>
		public async Task u()
		{
			try
			{
				Y();
				hbk = true;

				Jae buffer = new Jae();
				JaJ source = await Lb();

				try
				{
					int count = 0;
					byte[] chunk = new byte[4096];
					// Reads in 4096-byte chunks until k returns 0 or less, and appends each chunk
					// to buffer.
					while ((count = await source.k(chunk, 0, chunk.Length)) > 0)
					{
						await buffer.Al(chunk, 0, count);
					}
					chunk = null;
				}
				catch (IOException ioError)
				{
					// An IOException from reading becomes a Jqo with code -1, so callers have a
					// single error type to handle.
					throw new Jqo(-1, "Error creating message: " + Jqo.B(ioError));
				}
				finally
				{
					// s is filled from hbp.w() whether or not the read succeeded, but only if it
					// was still null.
					if (s == null)
					{
						s = hbp.w();
					}

					try
					{
						// Errors raised while closing the source are ignored so that they cannot
						// hide the result of the read.
						source.QN();
					}
					catch (IOException)
					{
					}
				}

				msgBytes = buffer.i();
				msgConn.ox(from);
				msgConn.ov(to);
				msgConn.oG(wX());

				string messageId = "";
				// "*" means a Message-Id is generated from this engine and the sender. It is
				// stored so that ys() can report it after the send.
				if (hbd.Equals("*"))
				{
					messageId = Nu.J(Nu.n(this), from);
					generatedMessageId = messageId;
				}
				else
				{
					messageId = hbd;
				}
				msgConn.oZ(messageId);

				string headers = "";
				// Content-Type is added only when haq is empty and sJ() is not. For example, sJ()
				// "x" and aT "A: b\r\n" give "Content-Type: x\r\nA: b\r\n".
				if (haq.Equals("") && !sJ().Equals(""))
				{
					headers = "Content-Type: " + sJ() + "\r\n";
				}
				headers += aT;
				msgConn.oY(headers);
				msgConn.ok(msgBytes);

				if (n(AsyncAs2SenderEngine.J))
				{
					hax.M(".log", "---BEGIN REQUEST---\r\n");
					hax.M(".log", "From: " + from + "\r\n");
					hax.M(".log", "To: " + to + "\r\n");
					hax.M(".log", "Subject: " + wX() + "\r\n");
					hax.M(".log", "Message-Id: <" + msgConn.DQ() + ">\r\n");
					hax.M(".log", "<Note: this is not the complete list of SMTP headers.>");
					hax.M(".log", "\r\n\r\n");
					hax.w(".log", msgBytes);
					hax.M(".log", "\r\n---END REQUEST---\r\n");
				}
			}
			catch (Jqo error)
			{
				// The error text is added to the debug log h and, when the flags allow, to the
				// .log and .err outputs before it is thrown again.
				h = h + "[AS1Sender] ERROR: " + error.S() + "\r\n";
				if (n(AsyncAs2SenderEngine.J))
				{
					hax.M(".log", "\r\n\r\nFAILURE: " + error.S());
				}
				if (n(AsyncAs2SenderEngine.g))
				{
					hax.M(".err", "FAILURE: " + error.S());
				}
				throw error;
			}
		}

		#region Firing events methods 
		public override void FireError(int ErrorCode, string Description)
		{
			if (owner != null)
			{
				owner.FireError(ErrorCode, Description);
			}
		}

		public void FireConnectionStatus(string ConnectionEvent, int StatusCode, string Description)
		{
			if (owner != null)
			{
				owner.FireConnectionStatus(ConnectionEvent, StatusCode, Description);
			}
		}

		public override void Ks(String value)
		{
			this.from = value;
		}
		public override string KT()
		{
			return from;
		}

		public void Ir(String value)
		{
			to = value;
		}

		public string H()
		{
			return to;
		}

		/// <summary>
		/// For most keys, mx() true means a read that returns the current value as a string, and
		/// false means a write that returns "". The InSitu-* keys ignore mx(), so they always
		/// write. Keys not matched here go on to the base class.
		/// </summary>
		protected internal override async Task<String> U(Jqu config)
		{
			if (config.mQ("AcceptAnyServerCert") || config.mQ("AcceptAnySSLServerCert"))
			{
				// A read reports sendConn's value alone, while a write applies the same value to
				// both connections.
				if (config.mx())
				{
					return (sendConn.tt()).ToString() ?? "";
				}
				else
				{
					sendConn.Dr(config.mh());
					msgConn.Dr(config.mh());

					return "";
				}
			}
			else if (config.mQ("SMTPPort"))
			{
				if (config.mx())
				{
					return sMailPort.ToString() ?? "";
				}
				else
				{
					sMailPort = config.mZ();

					return "";
				}
			}
			else if (config.mQ("POPPort"))
			{
				if (config.mx())
				{
					return msgPort.ToString() ?? "";
				}
				else
				{
					msgPort = config.mZ();

					return "";
				}
			}
			else if (config.mQ("SMTPServer"))
			{
				if (config.mx())
				{
					return sMailServer ?? "";
				}
				else
				{
					sMailServer = config.mp();

					return "";
				}
			}
			else if (config.mQ("POPServer"))
			{
				if (config.mx())
				{
					return popServer ?? "";
				}
				else
				{
					popServer = config.mp();

					return "";
				}
			}
			else if (config.mQ("SMTPUser"))
			{
				if (config.mx())
				{
					return sUser ?? "";
				}
				else
				{
					sUser = config.mp();

					return "";
				}
			}
			else if (config.mQ("SMTPPassword"))
			{
				if (config.mx())
				{
					return sPassword ?? "";
				}
				else
				{
					sPassword = config.mp();

					return "";
				}
			}
			else if (config.mQ("SMTPAuthMechanism"))
			{
				if (config.mx())
				{
					return (msgConn.n()).ToString() ?? "";
				}
				else
				{
					msgConn.KQ(config.mZ());

					return "";
				}
			}
			else if (config.mQ("SMTPSSLStartMode"))
			{
				if (config.mx())
				{
					return (msgConn.bp()).ToString() ?? "";
				}
				else
				{
					msgConn.bc(config.mZ());

					return "";
				}
			}
			else if (config.mQ("DetachedSignature"))
			{
				if (config.mx())
				{
					return (ham).ToString() ?? "";
				}
				else
				{
					ham = config.mh();

					return "";
				}
			}
			else if (config.mQ("InSitu-Email"))
			{
				// These InSitu values are read only when InSitu-File is handled, so they must be
				// set before that key.
				insituEmail = config.mp();

				return "";
			}
			else if (config.mQ("InSitu-MailServer"))
			{
				insituMailServer = config.mp();

				return "";
			}
			else if (config.mQ("InSitu-Cert"))
			{
				insituCert = config.mp();

				return "";
			}
			else if (config.mQ("InSitu-CertSubject"))
			{
				insituCertSubject = config.mp();

				return "";
			}
			else if (config.mQ("InSitu-CertPassword"))
			{
				insituCertPassword = config.mp();

				return "";
			}
			else if (config.mQ("InSitu-File"))
			{
				// Builds a new eL from the current engine fields and the InSitu values, then has
				// it parse the given file; its parse log is added to h.
				hcf = new eL();
				hcf.P(aU);
				hcf.B(aq);
				hcf.M(af);
				hcf.w(al);
				hcf.g(aO);
				hcf.t(aI);
				hcf.L(ay);
				hcf.i(insituEmail);
				hcf.S(insituMailServer);
				hcf.C(insituCert);
				hcf.Y(insituCertPassword);
				hcf.u(insituCertSubject);
				hcf.JB(config.mp());

				h += "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + hcf.bpj;

				return "";
			}
			else if (config.mQ("InSitu-Start"))
			{
				h += "[AS1Sender, InSitu] Starting InSitu test.";
				// InSitu-Start needs InSitu-File to have run first; otherwise it throws a Jqo with
				// code 0.
				if (hcf == null)
				{
					throw new Jqo(0, "InSituInfo is null.");
				}
				else
				{
					return dn();
				}
			}
			else
			{
				return await base.U(config);
			}
		}

		public string i()
		{
			return sendConn.Rd();
		}

		public int k()
		{
			return sendConn.Ri();
		}

		public string P()
		{
			return sendConn.Rk();
		}

		public string n()
		{
			return sendConn.RH();
		}

		public string C()
		{
			return sendConn.Re();
		}

		public void Ix(int messageNumber)
		{
			sendConn.Is(messageNumber);
		}

		public async Task dj()
		{
			await sendConn.M();
		}

		public int dd()
		{
			return sendConn.Rn();
		}

		public String dY()
		{
			return sendConn.Ro();
		}

		public async Task<int> dr()
		{
			return await sendConn.Ry();
		}

		public async Task<int> dw()
		{
			return await sendConn.Ry();
		}

		public String ds()
		{
			return sendConn.RB();
		}

		public String dt()
		{
			return sendConn.Rc();
		}

		public String du()
		{
			return sendConn.Ra();
		}

		public async Task<string> dv()
		{
			return await sendConn.RF();
		}

		public async Task<string> dA()
		{
			return await sendConn.RF();
		}

		/// <summary>
		/// Runs in two phases, and each one turns failures into a returned string instead of
		/// throwing. Setup errors return " ERROR: " plus the debug log h. Send errors return the
		/// U("debuginfo") text and the message. Success returns "OK".
		/// </summary>
		public string dn()
		{
			try
			{
				ex testCase = hcf.t();
				if (testCase == null)
				{
					throw new Exception("No test case!");
				}
				Jex request = base.k();
				// The first entry of testCase.Y, with the hcf.O prefix, is the main content. Any
				// further entries are added as attachments.
				request.B(hcf.O + (string)testCase.Y[0]);

				request.w((string)testCase.H[0]);
				if (testCase.Y.Count > 1)
				{
					for (int index = 1; index < testCase.Y.Count; index++)
					{
						Jew attachment = new Jew(hcf.O + (string)testCase.Y[index]);
						wT().Add(attachment);
					}
				}

				Ks(hcf.y);
				Ir(testCase.y);
				R(hcf.x);
				h += "[InSitu.cs] Performing test. AS1From: " + KT() + "; AS1To = " + H() + "\r\n";

				Ih(hcf.H);

				if (testCase.c)
				{
					o(1);
				}

				if (testCase.h)
				{
					No signingCert = new No(2, hcf.bpe, hcf.bpg, hcf.bpf);
					YU(signingCert);
				}

				if (!testCase.n)
				{
					L("");
				}
				else
				{
					// Replaces the whole hbp.B() list with a single No loaded from hcf.J joined
					// with testCase.box.
					hbp.B().Clear();
					hbp.B().Add(new No(Path.Combine(hcf.J, testCase.box)));
				}

				if (testCase.b)
				{
					Yp(KT());

					if (!testCase.i)
					{
						YY("");
					}
					else
					{
						Yo(new No(Path.Combine(hcf.J, testCase.p)));
					}
				}
				h += "[InSitu.cs] Set all InSitu configuration.";
				pc(testCase);
				pR(hcf);
			}
			catch (Exception setupError)
			{
				return " ERROR: " + setupError.Message + "; \r\nDebug Info: " + h;
			}
			try
			{
				// t() is run to completion through Jor.B here, so dn itself stays synchronous.
				Jor.B(t());
				h += "[InSitu.cs] InSitu test was successful.";
				return "OK";
			}
			catch (Exception testError)
			{
				return "[InSitu.cs] ERROR in InSitu: " + U("debuginfo") + " - " + testError.Message;

			}
		}

		/// <summary>
		/// Returns the generated id only when hbd is still "*" and u() has already produced one;
		/// before the first send it returns "*" itself.
		/// </summary>
		public override string ys()
		{
			if (hbd.Equals("*") && generatedMessageId.Length > 0)
			{
				return generatedMessageId;
			}
			else
				return hbd;
		}

		public void If(string value)
		{
			sendConn.Kh(value);
		}

		public string df()
		{
			return sendConn.RL();
		}

		public void IJ(string value)
		{
			sendConn.KZ(value);
		}

		public string de()
		{
			return sendConn.Rt();
		}

		/// <summary>
		/// Sets the server, preferring popServer over mailServer, and the port on sendConn before
		/// calling its AA(). When Ri() reports a count above zero, the message numbered with that
		/// count is selected and M() is called on it; for example, a count of 3 gives Is(3).
		/// </summary>
		public override async Task AA()
		{
			if (!popServer.Equals(""))
			{
				sendConn.KJ(popServer);
			}
			else
			{
				sendConn.KJ(mailServer);
			}

			sendConn.Kp(msgPort);

			await sendConn.AA();

			int messageCount = sendConn.Ri();

			if (messageCount > 0)
			{
				sendConn.Is(messageCount);
				await sendConn.M();
			}
		}

		public async Task dG()
		{
			await sendConn.AW();
		}

		public bool dx()
		{
			return sendConn.Ay();
		}

		public async Task Ip(bool value)
		{
			await sendConn.r(value);
		}

		public async Task dH()
		{
			await sendConn.F();
		}

		public String dO()
		{
			return this.mailServer;
		}

		public void Ih(String value)
		{
			this.mailServer = value;
		}

		/// <summary>
		/// The null checks let this run before the connections exist, as well as after.
		/// </summary>
		public override void O(Boolean value)
		{
			base.O(value);

			if (sendConn != null)
			{
				sendConn.O(value);
			}
			if (msgConn != null)
			{
				msgConn.O(value);
			}
		}

		public void FireHeader(string field, string value)
		{
			if (owner != null)
			{
				owner.FireHeader(field, value);
			}
		}

		public void n(int code, string text)
		{

		}

		public void FireMessageList(int messageNumber, string messageId, int messageSize)
		{

		}

		public void FireExpand(String address)
		{

		}

		public void FirePITrail(int direction, string message)
		{
			if (owner != null)
			{
				owner.FirePITrail(direction, message);
			}
		}

		public void dQ()
		{
			if (owner != null)
			{
				owner.FireStartTransfer();
			}
		}

		/// <summary>
		/// Both FireTransfer overloads pass only bytesTransferred on to the owner.
		/// </summary>
		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (owner != null)
			{
				owner.FireTransfer(bytesTransferred);
			}
		}

		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, Boolean endOfLine)
		{
			if (owner != null)
			{
				owner.FireTransfer(bytesTransferred);
			}
		}

		public void di()
		{
			if (owner != null)
			{
				owner.FireEndTransfer();
			}
		}

		public override void FireSSLStatus(String message)
		{
			if (owner != null)
			{
				owner.FireSSLStatus(message);
			}
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, Boolean[] accept)
		{
			if (owner != null)
			{
				owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		/// <summary>
		/// The same firewall goes to both connections. dk() reads it back from sendConn, and from
		/// msgConn only when sendConn is null.
		/// </summary>
		public void IZ(hP firewall)
		{
			if (sendConn != null)
			{
				sendConn.DK(firewall);
			}
			if (msgConn != null)
			{
				msgConn.DK(firewall);
			}
		}

		public hP dk()
		{
			if (sendConn != null)
			{
				return sendConn.tE();
			}
			else if (msgConn != null)
			{
				return msgConn.tE();
			}

			return null;
		}

		/// <summary>
		/// The certificate goes to both connections, but dP() reads it back from sendConn only.
		/// </summary>
		public void ys(No cert)
		{
			sendConn.bb(cert);
			msgConn.bb(cert);
		}

		public No dP()
		{
			return sendConn.bZ();
		}

		public override void bA(No cert)
		{
			msgConn.bA(cert);
			sendConn.bA(cert);
		}

		public override No As()
		{
			return sendConn.As();
		}

		public override No Ab()
		{
			return sendConn.Ab();
		}

		/// <summary>
		/// Falls back to the base value while sendConn is null, as it is during the base
		/// constructor.
		/// </summary>
		public override int bp()
		{
			if (sendConn == null) return base.bp();
			return sendConn.bp();
		}

		public override void bc(int mode)
		{
			// The base class's constructor sets its mode before this class has made its
			// connections; they are given their mode when they are made.
			if (sendConn != null) sendConn.bc(mode);
			if (msgConn != null) msgConn.bc(mode);
		}

		/// <summary>
		/// Passes sendConn's RH() and Ra() values, through n() and du(), to o.
		/// </summary>
		protected internal override ex yc()
		{
			return o(n(), du());
		}
		#endregion
		#endregion
	}
}
