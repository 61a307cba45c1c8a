using System;
using System.Text;

using alviVia;

namespace alviVia
{
	#region AS4ClientI

	/// <summary>
	/// Client-side AS4 engine. Builds user messages, receipts and resends, then posts them to the
	/// URL or writes them to the PostToFile path. When a URL is used, it reads the reply and
	/// processes it.
	/// </summary>
	internal sealed class AS4ClientI : IPWorksEDISecureBlackbox
	{
		private AS4Client client = null;
		private string postToFile = null;
		private bool includeHeaders = true;
		private string messageHeaders = null;
		private string m_responseFile = null;
		private string m_responseHeaders = null;

        /// <summary>
        ///  Initializes a new instance of AS4ClientI.
        /// </summary>
        public AS4ClientI (Object obj, Object refTable) : base ("AS4Client", obj, refTable)
		{
			// Stays null when the owner is not an AS4Client; the Fire* overrides then skip
			// forwarding.
			if (obj is AS4Client) client = (AS4Client)obj;
		}

		/// <summary>
		///  Creates and returns a default AS4Messaging
		/// </summary>
		protected internal override AS4Messaging DefaultConfig (XmlSettings.IXmlSettings config, XmlSettings.IXmlNode cfgNode, int index, int count)
		{
            // Keeps the returned messaging in the field, so later calls see the same object the
            // base created.
            messaging = base.DefaultConfig (config, cfgNode, index, count);
            return messaging;
		}

		/// <summary>
		///  Posts an AS4 request to an AS4 Server
		/// </summary>
		public void PostRequest()
		{
			CheckValid();

			if (EwaUtils.IsNullOrEmpty(GetURL()))
			{
				Log(0, "URL is required.");
				throw new EwtInternalException(1211, "URL is required.");
			}

			// The status line, messaging state and entryState are cleared before the new message
			// is built. Otherwise a reply left from an earlier exchange could be processed again.
			responseStatusLine = "";
			messaging.Reset();
			entryState = 0;

			UserMessage userMsg = doRequestChecks(requestConversationId, "", "", false, true);
			try
			{
				makeUserMessage(userMsg);

				// Once everything is setup, display message contents in the Log
				try
				{
					// Only a failure while logging the envelope is turned into error 1206. Errors
					// from makeUserMessage pass out unchanged as 1212.
					LogUserMessage(userMsg.GetEnvelope());
				}
				catch (Exception)
				{
					Log(0, "Could not build user message.");
					throw new EwtInternalException(1206, "Could not build user message.");
				}

			}
			finally
			{
				// Disposed even when building or posting throws. The reply is read from the
				// response buffers, not from this message.
				if(userMsg != null)
					userMsg.Dispose();
			}

			// When writing to a file, nothing was sent, so there is no reply to parse and no
			// completion event is raised.
			if (postsToFile())
				return;

			inputStream = new ByteArrayDataStream(GetResponseBody());
			LoadHeaders(GetResponseHeaders());
			ProcessIncomingAS4Message();
			// Receipts are processed only when ProcessIncomingAS4Message has set entryState to 1.
			if (entryState == 1)
				ProcessReceipts();
			OnMessageCompleted(GetRequestMessageId());
			OnExchangeFinished(defaultMessaging);
		}

		/// <summary>
		///  Sends an AS4 Receipt.
		/// </summary>
		public void SendReceipt()
		{
			CheckValid();

			// Only the shared default messaging is reset. A messaging object chosen by the caller
			// keeps its receipt and user message ids, and those ids are used just below.
			if (ReferenceEquals(messaging, defaultMessaging))
				messaging.Reset();

			UserMessage userMsg = doRequestChecks("", messaging.GetReceiptId(), messaging.GetUserMessageId(), true, false);
			try
			{
				makeUserMessage(userMsg);
			}
			finally
			{
				if(userMsg != null)
					userMsg.Dispose();
			}

			// Reset after posting, so the reply handling below starts from state 0.
			entryState = 0;

			if (postsToFile())
				return;

			inputStream = new ByteArrayDataStream(GetResponseBody());
			LoadHeaders(GetResponseHeaders());
			doneSendingAS4Receipt();
		}

		/// <summary>
		/// Shared by SendReceipt and the ResponseFile setting. The response is always treated as
		/// carrying receipts, and completion is reported against the RefToMessageId.
		/// </summary>
		private void doneSendingAS4Receipt()
		{
			ProcessIncomingAS4Message();
			ProcessReceipts();
			OnMessageCompleted(GetRefToMessageId());
		}

		/// <summary>
		///  Resends the last message.
		/// </summary>
		public void ReSend()
		{
			CheckValid();

			// Resend reuses the receipt and user message ids of the current messaging, so it
			// cannot run without one.
			if (messaging == null)
			{
				throw new EwtInternalException(705, "There is no receipt to send.");
			}

			UserMessage userMsg = doRequestChecks("", messaging.GetReceiptId(), messaging.GetUserMessageId(), false, false);
			try
			{
				makeUserMessage(userMsg);
			}
			finally
			{
				if(userMsg != null)
					userMsg.Dispose();
			}

			entryState = 0;

			if (postsToFile())
				return;

			inputStream = new ByteArrayDataStream(GetResponseBody());
			LoadHeaders(GetResponseHeaders());
			ProcessIncomingAS4Message();
			if (entryState == 1)
				ProcessReceipts();
			OnMessageCompleted(LastMessageId);
		}

		/// <summary>
		/// Any non-empty PostToFile value sends output to that file instead of the network.
		/// </summary>
		private bool postsToFile()
		{
			return !EwaUtils.IsNullOrEmpty(postToFile);
		}

		private void makeUserMessage(UserMessage userMessage)
		{
			HeaderBuilder dest = new HeaderBuilder();
			MimeWriter headers = null;
			try
			{
				userMessage.FillHeaders(dest);

				AS4ProcessingStarted(dest.GetContentType());
				messageHeaders = BuildRequestHeaders("POST");
				userMessage.SetMessageHeaders(messageHeaders);
				DataStream PostData = null;

				// Posts the bare SOAP envelope stream. Otherwise the full MIME package is written
				// and closed first, so its input stream holds the complete body.
				if (asyncHandlerUsesSOAPEnvelope())
				{
					PostData = userMessage.GetSoapStream();
				}
				else
				{
					headers = new MimeWriter(Settings, "");
					userMessage.WriteTo(headers.GetStream());
					userMessage.Finish();
					headers.Close();
					PostData = headers.GetInputStream();
				}

				// The body is handed to the HTTP layer or written to the file, never both.
				if (postsToFile() == false)
					SetHTTPResponse(PostData);
				else
					PostFileWriter.WritePost(BuildRequestLine("POST"), includeHeaders, PostData, GetMessageHeaders(), postToFile);

				// A receipt type of 1 logs the MSH details before the post is made.
				if (receiptType == 1)
					LogResponse_GetMSHDetails(userMessage.GetEnvelope());

				if (!postsToFile())
					PostToURL(GetURL());
			}
			catch (Exception ex)
			{
				// Every failure, including a rejected post, becomes error 1212. The response
				// headers and body received so far are logged first, to help diagnosis.
				string errMessage = "Unable to post request: " + EwtInternalException.GetMessage(ex);
				Log(0, errMessage);
				Log(0, GetResponseHeaders());
				byte[] responseBodyBytes = GetResponseBody();
				Log(0, EwaUtils.ToLogString(responseBodyBytes));
				throw new EwtInternalException(1212, errMessage);
			}
			finally
			{
				if (headers != null)
					headers.Dispose();
			}
		}

		/// <summary>
		///  Setting Configuration Properties from config string
		/// </summary>
		protected internal override string SetPropConfigFromString(ConfigSetting config)
		{
			if (config.Is("AuthScheme"))
			{
				if (config.IsQuery())
					return (GetAuthScheme().ToString () ?? "");
				SetAuthScheme(config.GetInt());
			}
			else if (config.Is("User"))
			{
				if (config.IsQuery())
					return (GetUser () ?? "");
				SetUser(config.GetString());
			}
			else if (config.Is("Password"))
			{
				if (config.IsQuery())
					return (GetPassword () ?? "");
				SetPassword(config.GetString());
			}
			else if (config.Is("PostToFile"))
			{
				if (config.IsQuery())
					return postToFile;
				postToFile = config.GetString();
			}
			else if (config.Is("IncludeHeaders"))
			{
				if (config.IsQuery())
					return (includeHeaders ? "True" : "False");
				includeHeaders = config.GetBool();
			}
			else if (config.Is("MessageHeaders") && config.IsQuery())
			{
				return messageHeaders;
			}
			else if (config.Is("ResponseHeaders"))
			{
				if (config.IsQuery())
					return m_responseHeaders;
				m_responseHeaders = config.GetString();
			}
			else if (config.Is("ResponseFile"))
			{
				if (config.IsQuery())
					return m_responseFile;
				DataStream fileReader = null;
				m_responseFile = config.GetString();
				try
				{
					fileReader = new FileDataStream(m_responseFile);
					// When no headers were supplied, the file's leading lines are read as headers
					// up to the first empty line, each ending in CRLF. The rest of the stream is
					// then the body.
					if (m_responseHeaders == null || m_responseHeaders.Length == 0)
					{
						m_responseHeaders = "";
						do
						{
							String s = ReadLine(fileReader);
							if (s.Length > 0)
							{
								m_responseHeaders = m_responseHeaders + s;
								m_responseHeaders = m_responseHeaders + "\r\n";
							}
							else
								break;
						} while (fileReader.Available() > 0);
					}
					LoadHeaders(m_responseHeaders);
					inputStream = fileReader;
					// Setting ResponseFile immediately processes the file as a receipt reply. It
					// does not just store the path.
					doneSendingAS4Receipt();
				}
				catch (Exception ex)
				{
					throw new EwtInternalException(ex);
				}
				finally
				{
					// A failure to close the file is ignored so that it does not hide the result
					// of processing.
					try
					{
						if (fileReader != null)
							fileReader.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
			else
			{
				return base.SetPropConfigFromString(config);
			}
			return "";
		}

		protected internal override void startAsyncReceiveProcess()
		{
			base.startAsyncReceiveProcess();
		}

        protected internal override void stopAsyncReceiveProcess()
        {
            base.stopAsyncReceiveProcess();
        }

        /// <summary>
        /// Log and certificate events reach both the base and the owning client. The others are
        /// forwarded to the client only.
        /// </summary>
        public override void FireLog(string type, string message)			{ base.FireLog(type, message); if (client != null) client.FireLog(type, message); }
        public override void FireRecipientInfo(string subjectDN, string issuerDN, string serialNumber, string thumbprintSHA1)			{ if (client != null) client.FireRecipientInfo(subjectDN, issuerDN, serialNumber, thumbprintSHA1); base.FireRecipientInfo(subjectDN, issuerDN, serialNumber, thumbprintSHA1); }
        public override void FireSignerCertInfo(string subjectDN, string issuerDN, string serialNumber, byte[] certBytes)		{ if (client != null) client.FireSignerCertInfo(subjectDN, issuerDN, serialNumber, certBytes); base.FireSignerCertInfo(subjectDN, issuerDN, serialNumber, certBytes); }
        public override void FireConnected(int statusCode, string description)			{ if (client != null) client.FireConnected(statusCode, description); }
        public override void FireDisconnected(int statusCode, string description)		{ if (client != null) client.FireDisconnected(statusCode, description); }
        public override void FireEndTransfer(int direction)										{ if (client != null) client.FireEndTransfer(direction); }
        public override void FireError(int errorCode, string description)				{ if (client != null) client.FireError(errorCode, description); }
        public override void FireHeader(string field, string value)						{ if (client != null) client.FireHeader(field, value); }
        public override void FireSetCookie(string originURL, string name, string value, string path, string domain, bool secure)	{ if (client != null) client.FireSetCookie(originURL, name, value, path, domain, secure); }
        public override void FireStartTransfer(int direction)									{ if (client != null) client.FireStartTransfer(direction); }
        public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)		{ if (client != null) client.FireTransfer(direction, bytesTransferred, percentDone, text); }
        public override void FireTokenAuthentication(string requestHandler, string[] realms, string correctRealm, bool[] returnValue){ if (client != null) client.FireTokenAuthentication(requestHandler, realms, correctRealm, returnValue); }
    }

    #endregion
}
