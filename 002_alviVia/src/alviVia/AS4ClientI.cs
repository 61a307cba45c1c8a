/*
 * Runs the client side of an AS4 exchange on top of Bwx. PostRequest, SendReceipt and ReSend each
 * build a message with Y and pass it to makeUserMessage, which serializes its headers and body and
 * then either sends them or writes them with BLw.P to the PostToFile path. After sending, each
 * method wraps the value of hF() in a BSK stored in yee and runs a short chain of follow-up calls.
 * TO exposes the settings as named keys, and its ResponseFile key loads a stored reply from disk
 * and runs it through the same completion path as SendReceipt. The callback overrides forward
 * events to an IMessageSenderEvents object when the constructor received one.
 */
using System;
using System.Text;

using alviVia;

namespace alviVia
{
	#region AS4ClientI

	internal sealed class AS4ClientI : Bwx
	{
		private IMessageSenderEvents client = null;
		/// <summary>
		/// postsToFile() is driven by this value; while it reports true, makeUserMessage hands this
		/// path to BLw.P instead of calling Y(PostData), and each public send method returns before
		/// yee is assigned.
		/// </summary>
		private string postToFile = null;
		/// <summary>
		/// Used only in file mode, as the includeHeaders argument to BLw.P; the IncludeHeaders key
		/// reads it back as "True" or "False".
		/// </summary>
		private bool includeHeaders = true;
		/// <summary>
		/// Replaced by E("POST") on every makeUserMessage call, so the MessageHeaders key returns
		/// the headers of the most recent message built.
		/// </summary>
		private string messageHeaders = null;
		/// <summary>
		/// The ResponseFile key uses these two fields together: headers already stored in
		/// m_responseHeaders are used as they are, and only an empty or null value makes the file's
		/// leading lines be read as headers.
		/// </summary>
		private string m_responseFile = null;
		private string m_responseHeaders = null;

        /// <summary>
        ///  Initializes a new instance of AS4ClientI.
        /// </summary>
        public AS4ClientI (Object obj, Object refTable) : base ("AS4Client", obj, refTable)
		{
			// client stays null for any obj that does not implement IMessageSenderEvents, and
			// every forwarding override below then skips the client call.
			if (obj is IMessageSenderEvents) client = (IMessageSenderEvents)obj;
		}

		/// <summary>
		///  Creates and returns a default AS4Messaging
		/// </summary>
		protected internal override Bdt WO (eix config, eig cfgNode, int index, int count)
		{
            // The result is kept in ydu, which PostRequest, SendReceipt and ReSend later read
            // through E(), i() and n().
            ydu = base.WO (config, cfgNode, index, count);
            return ydu;
		}

		/// <summary>
		///  Posts an AS4 request to an AS4 Server
		/// </summary>
		public void PostRequest()
		{
			SN();

			// The check runs before any state is reset, so a missing URL leaves YQ, ydu and yeo as
			// they were; cj() is read again at the end of makeUserMessage.
			if (ewa.lP(cj()))
			{
				H(0, "URL is required.");
				throw new ewr(1211, "URL is required.");
			}

			// The status line, messaging state and yeo are cleared before the new message
			// is built. Otherwise a reply left from an earlier exchange could be processed again.
			YQ = "";
			ydu.E();
			yeo = 0;

			// PostRequest passes ydk with two empty strings and (false, true); SendReceipt passes
			// ydu.i() and ydu.n() with (true, false), and ReSend uses the same values with (false,
			// false).
			BxM userMsg = Y(ydk, "", "", false, true);
			try
			{
				// A failure here arrives already wrapped as code 1212 and is not caught by the
				// inner try below; the finally still calls L() on userMsg.
				makeUserMessage(userMsg);

				// Once everything is setup, display message contents in the Log
				try
				{
					Pe(userMsg.i());
				}
				catch (Exception)
				{
					H(0, "Could not build user message.");
					throw new ewr(1206, "Could not build user message.");
				}

			}
			finally
			{
				if(userMsg != null)
					userMsg.L();
			}

			// In file mode the message is only written out, so no reply is read and yeo keeps the
			// 0 set above.
			if (postsToFile())
				return;

			yee = new BSK(hF());
			Ga(hy());
			xB();
			// Receipts are processed only when ProcessIncomingAS4Message has set yeo to 1.
			if (yeo == 1)
				Sa();
			Gw(aI());
			Gt(s);
		}

		/// <summary>
		///  Sends an AS4 Receipt.
		/// </summary>
		public void SendReceipt()
		{
			SN();

			if (ReferenceEquals(ydu, s))
				ydu.E();

			BxM userMsg = Y("", ydu.i(), ydu.n(), true, false);
			try
			{
				makeUserMessage(userMsg);
			}
			finally
			{
				if(userMsg != null)
					userMsg.L();
			}

			// yeo is reset after the message is built, unlike PostRequest; doneSendingAS4Receipt
			// calls Sa without checking yeo.
			yeo = 0;

			if (postsToFile())
				return;

			yee = new BSK(hF());
			Ga(hy());
			doneSendingAS4Receipt();
		}

		/// <summary>
		/// Shared by SendReceipt and the ResponseFile key of TO; it differs from the tail of
		/// PostRequest in calling Sa unconditionally and passing Sf() to Gw rather than aI().
		/// </summary>
		private void doneSendingAS4Receipt()
		{
			xB();
			Sa();
			Gw(Sf());
		}

		/// <summary>
		///  Resends the last message.
		/// </summary>
		public void ReSend()
		{
			SN();

			if (ydu == null)
			{
				throw new ewr(705, "There is no receipt to send.");
			}

			// The arguments are the same as in SendReceipt except that the fourth is false.
			BxM userMsg = Y("", ydu.i(), ydu.n(), false, false);
			try
			{
				makeUserMessage(userMsg);
			}
			finally
			{
				if(userMsg != null)
					userMsg.L();
			}

			yeo = 0;

			if (postsToFile())
				return;

			yee = new BSK(hF());
			Ga(hy());
			xB();
			if (yeo == 1)
				Sa();
			Gw(YY);
		}

		private bool postsToFile()
		{
			return !ewa.lP(postToFile);
		}

		/// <summary>
		/// The request body comes from userMessage.of() when hi() is true; otherwise it is
		/// assembled in a BxJ, whose E() is called in the finally only when that branch created it.
		/// Any exception, including an ewr thrown inside, is rethrown as a new ewr with code 1212
		/// and the text "Unable to post request: " followed by the original message.
		/// </summary>
		private void makeUserMessage(BxM userMessage)
		{
			edM dest = new edM();
			BxJ headers = null;
			try
			{
				userMessage.vC(dest);

				Gu(dest.j());
				messageHeaders = E("POST");
				userMessage.fu(messageHeaders);
				BSi PostData = null;

				if (hi())
				{
					PostData = userMessage.of();
				}
				else
				{
					headers = new BxJ(Yh, "");
					userMessage.fM(headers.M());
					userMessage.ou();
					headers.n();
					PostData = headers.z();
				}

				if (postsToFile() == false)
					Y(PostData);
				else
					BLw.P(z("POST"), includeHeaders, PostData, hv(), postToFile);

				// ff receives the message's i() value only when o is 1.
				if (o == 1)
					ff(userMessage.i());

				if (!postsToFile())
					w(cj());
			}
			catch (Exception ex)
			{
				string errMessage = "Unable to post request: " + ewr.n(ex);
				H(0, errMessage);
				H(0, hy());
				// Before the rethrow, the error text, hy(), and hF() converted by ewa.Br are each
				// passed to H.
				byte[] responseBodyBytes = hF();
				H(0, ewa.Br(responseBodyBytes));
				throw new ewr(1212, errMessage);
			}
			finally
			{
				if (headers != null)
					headers.E();
			}
		}

		/// <summary>
		///  Setting Configuration Properties from config string
		/// </summary>
		protected internal override string TO(ewq config)
		{
			// Each key branch returns the current value when config.Or() is true and otherwise
			// stores the new value and falls through to return ""; keys not listed here go to
			// base.TO.
			if (config.S("AuthScheme"))
			{
				if (config.Or())
					return (hU().ToString () ?? "");
				GG(config.Oh());
			}
			else if (config.S("User"))
			{
				if (config.Or())
					return (hG() ?? "");
				Rz(config.OJ());
			}
			else if (config.S("Password"))
			{
				if (config.Or())
					return (hT() ?? "");
				GY(config.OJ());
			}
			else if (config.S("PostToFile"))
			{
				if (config.Or())
					return postToFile;
				postToFile = config.OJ();
			}
			else if (config.S("IncludeHeaders"))
			{
				if (config.Or())
					return (includeHeaders ? "True" : "False");
				includeHeaders = config.Op();
			}
			else if (config.S("MessageHeaders") && config.Or())
			{
				return messageHeaders;
			}
			else if (config.S("ResponseHeaders"))
			{
				if (config.Or())
					return m_responseHeaders;
				m_responseHeaders = config.OJ();
			}
			else if (config.S("ResponseFile"))
			{
				if (config.Or())
					return m_responseFile;
				BSi fileReader = null;
				m_responseFile = config.OJ();
				try
				{
					fileReader = new BSS(m_responseFile);
					// Each non-empty string from fV is appended followed by CRLF, and the loop
					// stops at the first empty string or once fileReader.vA() is no longer
					// positive. For example, the strings "A: 1", "B: 2", "" give "A: 1\r\nB:
					// 2\r\n".
					if (m_responseHeaders == null || m_responseHeaders.Length == 0)
					{
						m_responseHeaders = "";
						do
						{
							String s = fV(fileReader);
							if (s.Length > 0)
							{
								m_responseHeaders = m_responseHeaders + s;
								m_responseHeaders = m_responseHeaders + "\r\n";
							}
							else
								break;
						} while (fileReader.vA() > 0);
					}
					Ga(m_responseHeaders);
					// The same reader is handed to yee and processed by doneSendingAS4Receipt
					// before the finally closes it, and an IOException raised while closing is
					// ignored.
					yee = fileReader;
					doneSendingAS4Receipt();
				}
				catch (Exception ex)
				{
					throw new ewr(ex);
				}
				finally
				{
					try
					{
						if (fileReader != null)
							fileReader.vQ();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
			else
			{
				return base.TO(config);
			}
			return "";
		}

		protected internal override void fp()
		{
			base.fp();
		}

        protected internal override void vp()
        {
            base.vp();
        }

        /// <summary>
        /// Iy calls the base first and then the client, Wv and WU call the client first and then
        /// the base, and the remaining overrides call only the client and never the base.
        /// </summary>
        public override void Iy(string type, string message)			{ base.Iy(type, message); if (client != null) client.FireLog(type, message); }
        public override void Wv(string subjectDN, string issuerDN, string serialNumber, string thumbprintSHA1)			{ if (client != null) client.FireRecipientInfo(subjectDN, issuerDN, serialNumber, thumbprintSHA1); base.Wv(subjectDN, issuerDN, serialNumber, thumbprintSHA1); }
        public override void WU(string subjectDN, string issuerDN, string serialNumber, byte[] certBytes)		{ if (client != null) client.FireSignerCertInfo(subjectDN, issuerDN, serialNumber, certBytes); base.WU(subjectDN, issuerDN, serialNumber, certBytes); }
        public override void QO(int statusCode, string description)			{ if (client != null) client.FireConnected(statusCode, description); }
        public override void QU(int statusCode, string description)		{ if (client != null) client.FireDisconnected(statusCode, description); }
        public override void FireEndTransfer(int direction)										{ if (client != null) client.FireEndTransfer(direction); }
        public override void FireError(int errorCode, string description)				{ if (client != null) client.FireError(errorCode, description); }
        public override void FireHeader(string field, string value)						{ if (client != null) client.FireHeader(field, value); }
        public override void FireSetCookie(string originURL, string name, string value, string path, string domain, bool secure)	{ if (client != null) client.FireSetCookie(originURL, name, value, path, domain, secure); }
        public override void FireStartTransfer(int direction)									{ if (client != null) client.FireStartTransfer(direction); }
        public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)		{ if (client != null) client.FireTransfer(direction, bytesTransferred, percentDone, text); }
        public override void Wd(string requestHandler, string[] realms, string correctRealm, bool[] returnValue){ if (client != null) client.FireTokenAuthentication(requestHandler, realms, correctRealm, returnValue); }
    }

    #endregion
}
