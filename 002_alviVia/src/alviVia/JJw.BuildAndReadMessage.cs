/*
 * Builds the ebMS 3.0 Messaging SOAP header and reads an incoming message.
 * BuildMessagingHeaderAsync writes the Messaging element with a fresh wsu:Id and a SOAP 1.2
 * mustUnderstand flag, and copies this object's settings into a new JwP. It can then add a user
 * message, a signal, a pull request and a trailing block for the hiy entries. It stores the
 * finished header XML and the id on that JwP. ReadMessageAsync sets up hjt from this object's
 * state, reads through it, then calls BB, mapping failures to error code 1201.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
	internal abstract partial class JJw : hi, Jeu, Jgh
	{
		internal async Task<JwP> BuildMessagingHeaderAsync(string userMessageContext, string signalTag, string signalXml, bool addPullRequest, bool addUserMessage)
		{
			og writer;
			string headerXml;
			writer = new og(this, this.biz);
			writer.X("");
			writer.V("");
			await writer.Y("" + this.y + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			string messagingId = JMa.n();
			// The id generated here is written as the wsu:Id attribute and, at the end, stored on
			// the returned message, so both carry the same value.
			await writer.a("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", messagingId);
			if (JqY.bL(this.hij))
			{
				this.Ol("soapenv");
			}
			string soapNamespace;
			// The version number and the SOAP 1.2 envelope namespace are fixed together, so the
			// mustUnderstand attribute and the message's version setting always agree.
			int soapVersion = 2;
			soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
			await writer.a(this.hij + ":mustUnderstand", soapNamespace, "true");
			JwP message;
			message = new JwP(this, this.biz);
			message.pS(this.y);
			message.pu("ebms");
			message.gx(this.hjg);
			message.ga(this.GB());
			message.pi(this.cG());
			message.pp(this.tf);
			message.pd(this.hij);
			message.pR(soapVersion);
			message.pC(this.GT());
			message.pq(this.we());
			message.L(this.Gl());
			message.gk(this.wJ());
			message.gp(this.GO());
			message.gq(this.wR());
			message.gC(this.wl());
			message.gm(this.wV());
			message.ge(this.wu());
			message.gb(this.Ge());
			message.pJ(this.wp());
			message.gR(this.GJ());
			message.gd(this.GQ());
			message.w(this.Gw());
			message.F(this.GG());
			message.n(this.GM());
			message.u(this.u());
			message.gJ(this.ws());
			// The hjd collection is copied only when Gn() is not null and hjd has at least one
			// entry.
			if ((this.Gn() != null) && (this.hjd.Count > 0))
			{
				message.gg(this.hjd);
			}
			// pT receives the negated result of the Bx() check, and pa receives the value itself.
			message.pT(!JqY.bL(this.Bx()));
			message.pa(this.Bx());
			message.px(this.Bu());
			message.pn(this.BA());
			message.pF(this.Bc());
			message.i(this.R());
			{
				int index;
				index = 0;
				// One value is copied per index from 0 to R()-1, so a count of zero or less copies
				// nothing.
				while (index < this.R())
				{
					message.F(index, this.H(index));
					index++;
				}
			}
			message.S(this.M());
			message.gy(this.hke);
			message.go(this.hkf);
			message.R(this.hkg);
			message.k(this.hki);
			message.g(this.Z);
			this.BM();
			if (addUserMessage)
			{
				try
				{
					await this.w(writer, message, userMessageContext);
				}
				catch (Exception ex)
				{
					// Any failure while writing the user message is logged at level 0 and rethrown
					// as error 1206, with the original exception inside.
					string error = "Could not build user message: " + Jqo.B(ex);
					this.j(0, error);
					throw new Jqo(ex, 1206, error);
				}
			}
			string pullRequestXml;
			if (!JqY.bL(signalXml))
			{
				// tt and tx are set just before the signal is written, so they belong to this
				// signal block.
				this.tt = this.Bi();
				this.tx = this.BO();
				await this.M(writer, signalXml, this.tt, this.tx, signalTag, false);
			}
			if (addPullRequest)
			{
				og pullWriter;
				// The pull request is written by a separate writer into its own output, and its
				// text is then added to the main header like a signal block.
				pullWriter = new og(null, new object());
				pullWriter.V("");
				pullWriter.X("");
				Jae pullOutput;
				pullOutput = new Jae();
				await pullWriter.n(pullOutput);
				await pullWriter.Y("" + this.y + ":PullRequest", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				// Each PullRequest attribute or child element is written only when its source
				// field passes the check, so unset fields leave nothing in the XML.
				if (!JqY.bL(this.ty))
				{
					await pullWriter.a("mpc", "", this.ty);
				}
				if (!JqY.bL(this.hiq))
				{
					await pullWriter.Y("" + this.y + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					await pullWriter.L(this.hiq);
					await pullWriter.cn();
				}
				if (!JqY.bL(this.hir))
				{
					await pullWriter.Y("" + this.y + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					await pullWriter.L(this.hir);
					await pullWriter.cn();
				}
				if (!JqY.bL(this.his))
				{
					await pullWriter.Y("" + this.y + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					await pullWriter.L(this.his);
					await pullWriter.cn();
				}
				if (!JqY.bL(this.hit))
				{
					await pullWriter.Y("" + this.y + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					if (!JqY.bL(this.hiu))
					{
						await pullWriter.a("type", "", this.hiu);
					}
					await pullWriter.L(this.hit);
					await pullWriter.cn();
				}
				if (!JqY.bL(this.tv))
				{
					await pullWriter.Y("" + this.y + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					await pullWriter.L(this.tv);
					await pullWriter.cn();
				}
				await pullWriter.cn();
				await pullWriter.M();
				await pullWriter.F();
				this.hio = this.Bi();
				this.hip = this.BO();
				pullRequestXml = JqY.UQ(pullOutput.i());
				await this.M(writer, pullRequestXml, this.hio, this.hip, "", false);
				pullWriter = null;
				pullOutput = null;
				pullRequestXml = null;
			}
			this.Bn();
			if (this.hiy.Count > 0)
			{
				string commonValue;
				this.tw = this.Bi();
				this.tG = this.BO();
				// commonValue keeps the first entry's value only if every later entry has that
				// same non-empty value, otherwise it becomes "". For example, "A","A","A" gives
				// "A" and "A","B" gives "". A single entry keeps its value unchanged.
				commonValue = ((JeJ)(this.hiy[0])).L();
				{
					int index;
					string itemValue;
					index = 1;
					while (index < this.hiy.Count)
					{
						itemValue = ((JeJ)(this.hiy[index])).L();
						if (JqY.bL(itemValue) || !(itemValue.Equals(commonValue)))
						{
							commonValue = "";
							break;
						}
						index++;
					}
				}
				await this.M(writer, "", this.tw, this.tG, commonValue, true);
				commonValue = null;
			}
			await writer.F();
			headerXml = JqY.Uv(writer.j());
			message.gL(headerXml);
			message.pb(messagingId);
			return message;
		}

		internal async Task ReadMessageAsync()
		{
			this.hjt.Et();
			this.hjt.pp(this.tf);
			this.hjt.pu("ebms");
			this.hjt.ga(this.GB());
			this.hjt.pi(this.cG());
			if (this.hkj.Count > 0)
			{
				for (int index = 0; index < this.hkj.Count; index++)
				{
					string header = this.hkj[index].ToString();
					await this.hjt.U(header);
				}
			}
			this.hjt.gT(this.wn());
			this.hjt.gv(this.hji);
			this.j(2, "Csoapsa: Starting to read message.");
			try
			{
				await this.hjt.EV();
			}
			catch (Exception ex)
			{
				// A failed read closes hji and clears it, ignoring any error from the close, but
				// only when hjb is set.
				if (this.hjb && this.hji != null)
				{
					try
					{
						this.hji.QN();
					}
					catch (Exception)
					{
					}
					this.hji = null;
					this.hjb = false;
				}
				bool isError = true;
				// When hik is 2, a read failure is never an error. When hik is 1, it is an error
				// only if ES() is non-empty and the KQ check against "200 OK" fails. Any other
				// value of hik makes it an error.
				if (this.hik == 2)
				{
					isError = false;
				}
				else if (this.hik == 1)
				{
					isError = this.hjt.ES().Length > 0 && !JqY.KQ(this.hjt.ES(), "200 OK");
				}
				if (isError)
				{
					this.j(0, "Invalid eb message (Unexpected data). " + Jqo.B(ex));
					this.la(1201);
					throw new Jqo(ex, 1201, "Invalid eb message (Unexpected data). " + Jqo.B(ex));
				}
			}
			try
			{
				await this.BB();
				this.NFd = 1;
			}
			catch (Jqo error)
			{
				if (error.n() == 1201)
				{
					this.NFd = 1;
					this.I = error;
				}
				else
				{
					if (error.n() == 1246 || error.n() == 1247)
					{
						throw new Jqo(error, 1201, error.S());
					}
					throw error;
				}
			}
		}
	}
}
