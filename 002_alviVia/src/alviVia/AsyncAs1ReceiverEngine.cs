/*
 * Receives a message over POP and can send the response back over SMTP, layered on the receiver
 * engine base class. GO connects to the POP server, selects the newest message and retrieves it.
 * Iv then reads that message and copies the two addresses into grq and grr. IU calls B to load the
 * response headers and body into the SMTP client, and then sends them. Both clients share the
 * host, port and credential fields set through U. Events from both clients go to the owner, or are
 * dropped when there is none.
 */
using System;
using System.Threading.Tasks;
using alviVia;

namespace alviVia
{
	internal sealed class AsyncAs1ReceiverEngine : AsyncAs2ReceiverEngine, @or, ae, aJ
	{
		private uN popClient = null;
		private qJ smtpClient = null;
		/// <summary>
		/// Assigned only when the component passed in is a Jdw, so every Fire method checks it for
		/// null first.
		/// </summary>
		private Jdw owner;
      /// <summary>
      /// Fallback host used for POP when y is empty and for SMTP when P is empty.
      /// </summary>
      public string W = "";
      public string grq = "";
      public string grr = "";
      public string y = "";
      public string P = "";
      public string grs = "";
      public string c = "";
      /// <summary>
      /// Default ports: 110 for POP (grt) and 25 for SMTP (Q). Ix restores them, and U can change
      /// them under "POPPort" and "SMTPPort".
      /// </summary>
      public int grt = 110;
      public int Q = 25;

      public AsyncAs1ReceiverEngine(object component, object context) : base(new JJM(), context)
		{
			if (component is Jdw)
			{
				owner = (Jdw)component;
			}
			popClient = new uN(this, context);
			smtpClient = new qJ(this, context);
			// A Jqo thrown by bc(3) is swallowed, so construction still completes and each client
			// keeps whatever mode it had before.
			try
			{
				popClient.bc(3);
				smtpClient.bc(3);
			}
			catch (Jqo)
			{
			}
         // Ix repeats these four assignments, so keep the two places in step.
         OW = "";
         OE = "";
         OO = "";
         gut = true;
		}

		/// <summary>
		/// Any other kind of component leaves the current owner unchanged.
		/// </summary>
		public override void IO(object component)
		{
			if (component is Jdw)
			{
				owner = (Jdw)component;
			}
			base.IO(component);
		}

		/// <summary>
		/// Expects a message to be selected first, as GO does. The two values copied into grq and
		/// grr here become the response addresses in B.
		/// </summary>
		public override async Task Iv()
		{
			await popClient.i();
			gur = new JaB(popClient.Ru());
			xq(popClient.Rp());
			grq = popClient.RH();
			grr = popClient.Ra();
		}

		public async Task M()
		{
			await popClient.M();
		}

		/// <summary>
		/// The host is P or, if P is empty, W. The user and password are passed on only when
		/// non-empty, so empty fields leave the client's own values in place. bK gets
		/// popClient.AQ() through Ir.
		/// </summary>
		private void ConfigureSmtp()
		{
			if (!P.Equals(""))
			{
				smtpClient.om(P);
			}
			else
			{
				smtpClient.om(W);
			}
			smtpClient.ow(Q);
			if (!grs.Equals(""))
			{
				smtpClient.oa(grs);
			}
			if (!c.Equals(""))
			{
            smtpClient.oo(c);
         }
         smtpClient.bK(Ir());
      }

      /// <summary>
      /// The failure is held rather than thrown at once, so Gm still runs when gxe is set before
      /// the error is rethrown. When B returns false, nothing is sent and no error is raised.
      /// </summary>
      public override async Task IU()
		{
			Jqo failure = null;
			try
			{
				if (B())
				{
               ConfigureSmtp();
               await smtpClient.KI();
            }
			}
			catch (Jqo ex)
			{
				failure = ex;
			}
			if (gxe != null)
			{
				Gm(failure);
			}
			if (failure != null)
			{
				throw failure;
			}
		}

      public async Task S(string value)
		{
         if (B())
         {
            await smtpClient.w(value);
			}
		}

      /// <summary>
      /// Does not call B, so it sets none of the response headers itself.
      /// </summary>
      public async Task C(string value)
		{
			ConfigureSmtp();
         await smtpClient.o(value);
		}

		/// <summary>
		/// Returns false when gvp is empty, meaning no response is wanted. Otherwise it fills the
		/// SMTP headers and body and returns true. The log labels grr as From and grq as To.
		/// </summary>
		public bool B()
		{
			if (!gvq.S() && !gvq.j())
			{
				gvq.E();
            gvq.cE();
			}
			if (gvp.Equals(""))
			{
				if (xx(AsyncAs2ReceiverEngine.H))
					gvq.M(".log", "No response was requested. Finished!");
				return false;
			}
			try
			{
            smtpClient.ox(grr);
            smtpClient.ov(grq);
            smtpClient.oG("Message Disposition Notification for " + Yk());
            smtpClient.oZ("*");
				smtpClient.oY(gvr.o());
				smtpClient.ok(gvr.B());
				if (xx(AsyncAs2ReceiverEngine.H))
				{
					gvq.M(".log", "---BEGIN RESPONSE---\r\n");
					gvq.M(".log", "From: " + grr + "\r\n");
					gvq.M(".log", "To: " + grq + "\r\n");
               gvq.M(".log", "Subject: Message Disposition Notification for " + Yk() + "\r\n");
					gvq.M(".log", "<Note: this is not the complete list of SMTP headers.>");
					gvq.M(".log", "\r\n\r\n");
					gvq.w(".log", gvr.B());
					gvq.M(".log", "\r\n---END RESPONSE---\r\n");
				}
				return true;
			}
			catch (Jqo ex)
			{
				// The failure is written to ".log" and ".err" according to their own level checks
				// and then rethrown, so IU still sees it.
				if (xx(AsyncAs2ReceiverEngine.H))
					gvq.M(".log", "\r\n\r\nFAILURE: " + ex.S());
				if (xx(AsyncAs2ReceiverEngine.gvb))
					gvq.M(".err", "FAILURE: " + ex.S());
				throw ex;
			}
		}

		protected internal override string Id()
		{
			return grq;
		}

		protected internal override string IG()
		{
			return grr;
		}

		public void FireError(int code, string description)
		{
			if (owner != null)
			{
				owner.FireError(code, description);
			}
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (owner != null)
			{
				owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}

      /// <summary>
      /// Every branch either returns the current value as a string, when mx() is true, or stores
      /// the new value and returns "". Names not matched here go to the base class.
      /// </summary>
      protected internal override async Task<string> U(Jqu setting)
		{
			if (setting.mQ("AcceptAnyServerCert") || setting.mQ("AcceptAnySSLServerCert"))
			{
				// Reading returns the POP client's value, but writing sets it on both clients.
				if (setting.mx())
				{
					return popClient.tt().ToString() ?? "";
				}
				popClient.Dr(setting.mh());
            smtpClient.Dr(setting.mh());
			}
			else if (setting.mQ("SMTPPort"))
			{
				if (setting.mx())
				{
					return Q.ToString() ?? "";
				}
				// The new port takes effect the next time GO or ConfigureSmtp runs.
				Q = setting.mZ();
			}
			else if (setting.mQ("POPPort"))
			{
				if (setting.mx())
				{
					return grt.ToString() ?? "";
				}
				grt = setting.mZ();
			}
			else if (setting.mQ("SMTPServer"))
			{
				if (setting.mx())
				{
					return P ?? "";
				}
				P = setting.mp();
			}
			else if (setting.mQ("POPServer"))
			{
				if (setting.mx())
				{
					return y ?? "";
				}
				y = setting.mp();
			}
			else if (setting.mQ("SMTPUser"))
			{
				if (setting.mx())
				{
					return grs ?? "";
				}
				grs = setting.mp();
			}
			else if (setting.mQ("SMTPPassword"))
			{
				if (setting.mx())
				{
					return c ?? "";
				}
				c = setting.mp();
			}
			else if (setting.mQ("SMTPAuthMechanism"))
			{
				if (setting.mx())
				{
					return smtpClient.n().ToString() ?? "";
				}
				smtpClient.KQ(setting.mZ());
			}
			else if (setting.mQ("SMTPSSLStartMode"))
			{
				if (setting.mx())
				{
					return smtpClient.bp().ToString() ?? "";
				}
				smtpClient.bc(setting.mZ());
			}
			else if (setting.mQ("DetachedSignature"))
			{
				if (setting.mx())
				{
					return gux.ToString() ?? "";
				}
				gux = setting.mh();
			}
			else if (setting.mQ("SMTPUseIPv6"))
			{
				if (setting.mx())
				{
					return smtpClient.FH().ToString() ?? "";
				}
				smtpClient.QI(setting.mh());
			}
			else if (setting.mQ("POPUseIPv6"))
			{
				if (setting.mx())
				{
					return popClient.FH().ToString() ?? "";
				}
				popClient.QI(setting.mh());
			}
			else
			{
				return await base.U(setting);
			}
			return "";
		}

		/// <summary>
		/// The value stored here is what Ir returns, and ConfigureSmtp passes it on to the SMTP
		/// client.
		/// </summary>
		public override void Iv(string value)
		{
			popClient.bK(value);
		}

		public override string Ir()
		{
			return popClient.AQ();
		}

		public void Y(string value)
		{
			grq = value;
		}

		public string D()
		{
			return grq;
		}

		public void w(string value)
		{
			grr = value;
		}

		public string k()
		{
			return grr;
		}

		/// <summary>
		/// These accessors read straight from the POP client, so they reflect whatever it last
		/// retrieved.
		/// </summary>
		public string i()
		{
			return popClient.Rd();
		}

		public int n()
		{
			return popClient.Ri();
		}

		public string R()
		{
			return popClient.Rk();
		}

		public string V()
		{
			return popClient.RH();
		}

		public string u()
		{
			return popClient.Re();
		}

		public void M(int index)
		{
			popClient.Is(index);
		}

		public int z()
		{
			return popClient.Rn();
		}

		public string GM()
		{
			return popClient.Ro();
		}

		public async Task<int> GG()
		{
			return await popClient.Ry();
		}

		public string Gw()
		{
			return popClient.RB();
		}

		public string GB()
		{
			return popClient.Rc();
		}

		public string GD()
		{
			return popClient.Ra();
		}

      public async Task<string> Gk()
		{
         return await popClient.RF();
		}

      public void L(string value)
		{
         popClient.Kh(value);
		}

		public string Gy()
		{
         return popClient.RL();
		}

      public void j(string value)
		{
         popClient.KZ(value);
		}

		public string Gi()
		{
         return popClient.Rt();
		}

      /// <summary>
      /// Uses y or, if empty, W as the host. Example: with 3 messages, Ri gives 3, Is(3) selects
      /// the last one and M retrieves it. With 0 messages, nothing is selected or retrieved.
      /// </summary>
      public async Task GO()
		{
         popClient.KJ(!y.Equals("") ? y : W);
         popClient.Kp(grt);
         await popClient.AA();
         int messageCount = popClient.Ri();
         if (messageCount > 0)
         {
            popClient.Is(messageCount);
            await popClient.M();
         }
		}

		/// <summary>
		/// The base reset runs first. Then the fields return to their defaults and both clients are
		/// rebuilt with biz, so settings applied through U to the old clients are lost.
		/// </summary>
		public override async Task Ix()
		{
			await base.Ix();
			W = "";
			grq = "";
			grr = "";
			y = "";
			P = "";
			grs = "";
			c = "";
			grt = 110;
			Q = 25;
			popClient = new uN(this, biz);
			smtpClient = new qJ(this, biz);
			try
			{
				popClient.bc(3);
				smtpClient.bc(3);
			}
			catch (Jqo)
			{
			}
         OW = "";
         OE = "";
         OO = "";
         gut = true;
		}

		public async Task Ge()
		{
			await popClient.AW();
		}

		public bool GJ()
		{
         return popClient.Ay();
		}

      public async Task F(bool value)
		{
         await popClient.r(value);
		}

		public async Task GQ()
		{
			await popClient.F();
		}

		public string Gn()
		{
			return W;
		}

		public void UI(string value)
		{
			W = value;
		}

      /// <summary>
      /// The null checks let this run even while the clients are still unset.
      /// </summary>
      public override void O(bool value)
		{
			base.O(value);
         if (popClient != null)
         {
            popClient.O(value);
         }
         if (smtpClient != null)
         {
            smtpClient.O(value);
			}
		}

		public void FireHeader(string field, string value)
		{
			if (owner != null)
			{
            owner.FireHeader(field, value);
			}
		}

		public void E(int code, string text)
		{
		}

		public void FirePITrail(int direction, string message)
		{
			if (owner != null)
			{
				owner.FirePITrail(direction, message);
			}
		}

		public void FireMessageList(int messageNumber, string messageUid, int messageSize)
		{
		}

		public void FireExpand(string address)
		{
		}

		public void GT()
		{
			if (owner != null)
			{
				owner.FireStartTransfer();
			}
		}

		/// <summary>
		/// Only the byte count reaches the owner; direction and percentage are dropped.
		/// </summary>
		public void k(int direction, long bytesTransferred, int percentDone)
		{
			if (owner != null)
			{
				owner.FireTransfer(bytesTransferred);
			}
		}

      public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool isText)
		{
			if (owner != null)
			{
				owner.FireTransfer(bytesTransferred);
			}
		}

      public void Gf()
		{
			if (owner != null)
			{
				owner.FireEndTransfer();
			}
		}

		public void FireSSLStatus(string message)
		{
			if (owner != null)
			{
				owner.FireSSLStatus(message);
			}
		}

      public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (owner != null)
			{
            owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		/// <summary>
		/// Sets the value on both clients, but Gh reads it back from the POP client first.
		/// </summary>
		public void UU(hP value)
		{
			if (popClient != null)
			{
				popClient.DK(value);
			}
			if (smtpClient != null)
			{
				smtpClient.DK(value);
			}
		}

		public hP Gh()
		{
			if (popClient != null)
			{
				return popClient.tE();
			}
			else if (smtpClient != null)
			{
				return smtpClient.tE();
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Written to both clients; If and Gs read from the POP client only.
		/// </summary>
		public override void IU(No value)
		{
			popClient.bb(value);
			smtpClient.bb(value);
		}

		public override No If()
		{
			return popClient.bZ();
		}

		public No Gs()
		{
			return popClient.Ab();
		}

		public int Gp()
		{
			return popClient.bp();
		}

		/// <summary>
		/// Sets the mode on both clients, while Gp reports the POP client's mode.
		/// </summary>
		public void Ub(int mode)
		{
			popClient.bc(mode);
			smtpClient.bc(mode);
		}

		/// <summary>
		/// Passes grq (through D) and grr (through k) to the inherited B overload.
		/// </summary>
		protected internal override ex IJ()
		{
			return B(this.D(), k());
		}
	}
}
