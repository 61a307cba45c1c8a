using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

using alviVia;

namespace alviVia
{
    #region AS4ServerI

    /// <summary>
    /// Server-side AS4 engine. Reads a request from RequestFile, a supplied stream, or the current
    /// HTTP context. Writes responses to a file, to the string properties, or to HTTP.
    /// </summary>
    internal sealed class AS4ServerI : IPWorksEDISecureBlackbox
    {
        private AS4Server server = null;

        public AS4ServerI(object obj, Object refTable) : base("AS4Server", obj, refTable)
        {
            if (obj is alviVia.AS4Server) server = (AS4Server) obj;
        }

        /// <summary>
        ///  Gets headers and posted request from AS4 Client.
        /// </summary>
        public void GetRequest()
        {
            // When entryState is 1 or higher the request has already been read, so repeated calls
            // do nothing.
            if (entryState >= 1)
                return;

            CheckValid();
            Log(1, "Reading request.");

            // A RequestFile takes priority over any stream set earlier with SetRequestStream.
            usingInFileBuffer = false;
            if (!EwaUtils.IsNullOrEmpty(requestFile))
            {
                try
                {
                    inputStream = new FileDataStream(requestFile);
                    usingInFileBuffer = true;
                }
                catch (System.IO.IOException ex)
                {
                    throw new EwtInternalException(751, EwtInternalException.GetMessage(ex));
                }
            }

            // Falls back to the HTTP request body only when neither a file nor SetRequestStream
            // supplied a stream.
            if (inputStream == null)
            {
                Log(2, "Getting request stream from HTTP context.");
				// A context given through SetHttpContext wins over the ambient current context.
				HttpContextWrapper hctx = sv;
				if (hctx == null)
				    hctx = HttpContextWrapper.Current;

				if (hctx == null)
					throw new EwtInternalException(704, "There is not a current HTTP Context.");

				HttpRequestWrapper session = hctx.GetRequest();
				if (session == null)
					throw new EwtInternalException(704, "There is no valid HTTP session from which to read a request.");
				Log (1, "IP: " + session.GetUserHostAddress());
				try
				{
                    inputStream = (DataStream) session.GetInputStream();
				}
				catch (Exception ex)
				{
					throw new EwtInternalException(ex, 703, EwtInternalException.GetMessage(ex));
				}
			}

			// Headers that were loaded already are kept. From a file they are the leading lines up
			// to the first empty line; otherwise they are copied from the HTTP request.
			if (!(headers.Count > 0))
			{
				if (usingInFileBuffer == true)
				{
					var sb = new StringBuilder();
					try
					{
						do
						{
							String s = ReadLine(inputStream);
							if (s.Length > 0)
							{
								sb.Append(s);
							    sb.Append("\r\n");
							}
							else
								break;
						} while (inputStream.Available() > 0);
					}
					catch (Exception ex)
					{
						throw new EwtInternalException(ex);
					}
					LoadRequestHeaders(sb.ToString());
				}
				else
				{
					try
					{
						Log(2, "Reading request headers from HTTP context.");
						var context = sv;
						if (context == null)
							context = HttpContextWrapper.Current;
						if (context == null)
							throw new EwtInternalException(704, "There is not a current HTTP Context.");
						var request = context.GetRequest();
						NameValueCollection requestHeaders = request.GetHeaders();
						foreach (string name in requestHeaders.AllKeys)
						{
							var value = requestHeaders.Get(name);
							headers.Add(new EdiXmlConfigHeader(name, value));
						}
					}
					catch (Exception ex)
					{
						throw new EwtInternalException(ex, 703, EwtInternalException.GetMessage(ex));
					}
				}
			}

            ProcessIncomingAS4Message();

            Log(1, "Finished reading request.");
        }

        /// <summary>
        /// Acknowledges the request; calling Finished() more than once is ignored.
        /// </summary>
        public void Finished()
        {
            // entryState 4 marks the acknowledgement as sent, so only the first call writes a
            // response.
            if (entryState >= 4)
            {
                Log(2, "Request was already acknowledged, no Ack will be sent.");
                return;
            }

            // With receipt type 0 nothing is sent here and the state is not advanced. The response
            // comes from SendResponse.
            if (receiptType == 0)
                return;

            switch (receiptType)
            {
                case 2:
                    Log(1, "200 OK returned to client (no receipt requested).");
                    break;
                case 1:
                    Log(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
                    break;
            }

            try
            {
                SendHTTPHeaders();
            }
            finally
            {
                // Set even when sending headers fails, so a retry does not write a second
                // acknowledgement. The receiver's activity is updated either way.
                entryState = 4;
                httpPostReceiver.Activity();
            }

        }

        /// <summary>
        ///  Reads the request if that has not been done yet and completes the exchange.
        /// </summary>
        public void ProcessRequest()
        {
            // States below 2 mean the request has not been read and processed, so it is done here
            // before the exchange is finished.
            if (entryState < 2)
                GetRequestAndProcessIncomingAS4Response();
            OnExchangeFinished(defaultMessaging);
        }

        public void SetRequestStream(DataStream strm)
        {
            inputStream = strm;
        }

        public HeaderList GetHeaderEnumerator()
        {
            return headers;
        }

        #region Data Members

        bool usePrintWriter = true;
        String responseToFile = "";
        bool responseToString = false;
        String responseHStr = "";
        String responseBStr = "";
        String requestFile = "";
        bool useSOAPEnv = false;
        private bool useResponseEnd = false;
        /// <summary>
        /// Captured when the object is created, so the request thread's context is kept.
        /// SetHttpContext replaces it.
        /// </summary>
        private HttpContextWrapper sv = HttpContextWrapper.Current;
        #endregion

        protected internal override string SetPropConfigFromString(ConfigSetting config)
        {
            if (config.Is("UsePrintWriter"))
            {
                if (config.IsQuery())
                    return (usePrintWriter.ToString() ?? "");
                usePrintWriter = config.GetBool();
            }
            else if (config.Is("responseToFile"))
            {
                if (config.IsQuery())
                    return (responseToFile ?? "");
                responseToFile = config.GetString();
            }
            else if (config.Is("responseToString"))
            {
                if (config.IsQuery())
                    return (responseToString.ToString() ?? "");
                responseToString = config.GetBool();
                // Turning string output on also switches the output mode to 2. Turning it off does
                // not reset the mode.
                if (responseToString)
                    SetOutputMode(2);
            }
            else if (config.Is("responseHeaders"))
            {
                if (config.IsQuery())
                    return (responseHStr ?? "");
                responseHStr = config.GetString();
            }
            else if (config.Is("responseBody"))
            {
                if (config.IsQuery())
                    return (responseBStr ?? "");
                responseBStr = config.GetString();
            }
            else if (config.Is("RequestFile"))
            {
                if (config.IsQuery())
                    return (requestFile ?? "");
                requestFile = config.GetString();
            }
            else if (config.Is("updateOriginalSoapMessage"))
            {
                if (config.IsQuery())
                    return (useSOAPEnv.ToString() ?? "");
                useSOAPEnv = config.GetBool();
            }
            else if (config.Is("UseResponseEnd"))
            {
                if (config.IsQuery())
                    return (useResponseEnd.ToString () ?? "");
                useResponseEnd = config.GetBool();
            }
            else
            {
                return base.SetPropConfigFromString(config);
            }

            return "";
        }

        private void ProcessIncomingRequestAndGenerateAS4Response()
        {
            responseStatusLine = "";
            // Must be read before entryState is cleared on the next line. A value of 2 means an
            // incoming request was already processed.
            bool wasProcessed = entryState == 2;
            entryState = 0;
            bool hasMessages = false;

            if (pendingMessages != null)
            {
                for (int i = 0; i < pendingMessages.Count; i++)
                {
                    PendingMessage pending = (PendingMessage)pendingMessages[i];
                    if (pending.IsAvailable())
                    {
                        hasMessages = true;
                        break;
                    }
                }
            }

            // Reports EBMS:0006 (empty partition channel) only when the request was processed, no
            // pending message is available, and error flag bit 1 is set.
            if (wasProcessed && !hasMessages && (GetErrorFlags() & 1) == 1)
            {
                EbmsError error = new EbmsError("EBMS:0006", 0, "The MPC " + MpcName + " is empty!", "EmptyMessagePartitionChannel");
                error.SetRefToMessageId(GetRefToMessageId());
                errors.Add(error);
            }

            string receiptId = "";
            string userMessageId = "";
            // Receipt and user message ids are taken only for receipt type 0 with a non-empty
            // messaging. Otherwise the response is built with empty ids.
            if (receiptType == 0 && messaging != null && !messaging.IsEmpty())
            {
                receiptId = messaging.GetReceiptId();
                userMessageId = messaging.GetUserMessageId();
            }

            // Pending message content is included only when at least one pending message is
            // available.
            UserMessage response = doRequestChecks(responseConversationId, receiptId, userMessageId, false, hasMessages);
            MimeWriter body = null;
            try
            {
                HeaderBuilder responseHeaders = new HeaderBuilder();
                response.FillHeaders(responseHeaders);
                body = new MimeWriter(Settings, "");
                response.WriteTo(body.GetStream());
                response.Finish();
                // The MIME body is finished and closed before it is written out, so its length and
                // stream are complete.
                body.Close();
                if (receiptType == 1)
                    LogResponse_GetMSHDetails(response.GetEnvelope());
                WriteResultSetToApp(responseHeaders.ToString(), body);
                if (useSOAPEnv)
                    LogUserMessage(response.GetEnvelope());
            }
            catch (Exception ex)
            {
                string errMessage = "Could not send response: " + EwtInternalException.GetMessage(ex);
                Log(0, errMessage);
                throw new EwtInternalException(1206, errMessage);
            }
            finally
            {
                // Response and body are disposed on every path. Any failure is reported as 1206.
                if (response != null)
                    response.Dispose();
                if (body != null)
                    body.Dispose();
            }
        }

        protected internal override void startAsyncReceiveProcess()
        {
            base.startAsyncReceiveProcess();
            // Clears the ids from the previous exchange so a new async receive starts with none.
            receivedMessageId = "";
            receivedRefToMessageId = "";
        }

        /// <summary>
        /// Log and certificate events reach the base and the owning server. Errors and token
        /// authentication go to the server only.
        /// </summary>
        public override void FireLog(string type, string message)			{ base.FireLog(type, message); if (server != null) server.FireLog(type, message); }
        public override void FireRecipientInfo(string subjectDN, string issuerDN, string serialNumber, string thumbprintSHA1)			{ if (server != null) server.FireRecipientInfo(subjectDN, issuerDN, serialNumber, thumbprintSHA1); base.FireRecipientInfo(subjectDN, issuerDN, serialNumber, thumbprintSHA1); }
        public override void FireSignerCertInfo(string subjectDN, string issuerDN, string serialNumber, byte[] certBytes)		{ if (server != null) server.FireSignerCertInfo(subjectDN, issuerDN, serialNumber, certBytes); base.FireSignerCertInfo(subjectDN, issuerDN, serialNumber, certBytes); }
        public override void FireError(int errorCode, string description)				{ if (server != null) server.FireError(errorCode, description); }
        public override void FireTokenAuthentication(string requestHandler, string[] realms, string correctRealm, bool[] returnValue){ if (server != null) server.FireTokenAuthentication(requestHandler, realms, correctRealm, returnValue); }

        public void SetHttpContext(object context)
        {
            // A null context is ignored, keeping the context captured earlier.
            if (context != null)
                sv = new HttpContextWrapper(context);
        }

        public string GetResult()
        {
            return GetResultText();
        }

        public void LoadRequestHeaders(string headerText)
        {
            LoadHeaders(headerText);
        }

        public void SendResponse()
        {
            try
            {
                ProcessIncomingRequestAndGenerateAS4Response();
            }
            finally
            {
                // The receiver's activity is updated even when building or sending the response
                // fails.
                httpPostReceiver.Activity();
            }
        }

        /// <summary>
        ///  Sends the response headers and body to a file, to the string properties or over HTTP.
        /// </summary>
        protected internal void WriteResultSetToApp(string headerText, MimeWriter body)
        {
            EwtInternalException rux = null;

            // Output order of precedence: a file path wins over string output, which wins over
            // HTTP.
            bool doFileOutput = !EwaUtils.IsNullOrEmpty(responseToFile);
            if (doFileOutput)
            {
                ByteBuffer sb = new ByteBuffer();
                try
                {
                    body.CopyTo(sb);
                    PostFileWriter.WriteResponse(headerText, sb.ToArray(), responseToFile);
                }
                catch (Exception x)
                {
                    throw new EwtInternalException(x);
                }
            }
            else if (responseToString)
            {
                responseHStr = headerText;
                ByteBuffer sb = new ByteBuffer();
                try
                {
                    body.CopyTo(sb);
                    // In string mode the headers and body are kept for the caller to query through
                    // responseHeaders and responseBody.
                    responseBStr = EwaUtils.BytesToString(sb.ToArray());
                }
                catch (Exception x)
                {
                    throw new EwtInternalException(x);
                }
            }
            else
            {
                HttpContextWrapper hctx = sv;
                if (hctx == null)
                    hctx = HttpContextWrapper.Current;

                if (hctx == null)
                    throw new EwtInternalException(721, "There is no HTTP environment in which to send a response.");

                HttpResponseWrapper session = hctx.GetResponse();
                if (session == null)
                    throw new EwtInternalException(721, "There is no HTTP session in which to send a response.");

                // Send headers and response
                try
                {
                    var ehp = new EdiHeaderParser();
                    ehp.Parse(headerText);
                    // Parsed headers are copied to the response one by one. Content-Length is then
                    // set from the body length measured after closing.
                    ehp.FillIn();

                    // Send in response headers
                    for (var i = 0; i < ehp.GetCount(); i++)
                    {
                        var hName = ehp.GetName(i);
                        var hValue = ehp.GetValue(i);
                        session.AddHeader(hName, hValue);
                    }
                    session.AddHeader("Content-Length", body.GetLength().ToString() ?? "");

                    // Send in response
                    var dissBody = (Stream) body.GetInputStream();
                    var buff = new byte[4096];
                    try
                    {
                        while (true)
                        {
                            int k = dissBody.Read(buff, 0, buff.Length);
                            if (k <= 0) break;
                            // Output mode 2 writes text chunks. Any other mode writes raw bytes to
                            // the output stream. Chunks are at most 4096 bytes.
                            if (GetOutputMode() == 2)
                                session.Write(EwaUtils.RangeToString(buff, 0, k));
                            else
                                session.GetOutputStream().Write(buff, 0, k);
                        }
                    }
                    finally
                    {
                        if (dissBody != null)
                            dissBody.Close();
                    }

                    // The body is flushed before the response is ended or the output flushed.
                    // Errors while closing are only logged, because the body has already been
                    // sent.
                    session.Flush();

                    try
                    {
                        if (useResponseEnd)
                        {
                            session.End();
                        }
                        else
                        {
                            if (hctx.GetOutput() != null)
                                hctx.GetOutput().Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(0, "Error in closing response: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Log(0, EwtInternalException.GetMessage(ex));
                    // Internal exceptions are rethrown as they are. Any other exception is wrapped
                    // as 771. The throw happens after the try, so the error is logged first.
                    rux = ex as EwtInternalException ?? new EwtInternalException(ex, 771, "Cannot send response: " + EwtInternalException.GetMessage(ex));
                }

                if (rux != null)
                    throw rux;
            }
        }

        protected internal void SendHTTPHeaders()
        {
            // The acknowledgement body is the literal text "200 OK", so its Content-Length is 6.
            var respStatusLine = "200 OK";

            if (true == !EwaUtils.IsNullOrEmpty(responseToFile))
            {
                byte[] respBytes = EwaUtils.ConvertUTF8StringToByteArray(respStatusLine);
                PostFileWriter.WriteResponse("", respBytes, responseToFile);
            }
            else if (responseToString)
            {
                responseHStr = "Content-Length: " + (respStatusLine).Length;
                responseBStr = respStatusLine;
            }
            else
            {
                HttpContextWrapper context = sv;
                if (context == null)
                    context = HttpContextWrapper.Current;
                if (context == null)
                    throw new EwtInternalException(721, "There is no HTTP environment in which to send a response.");
                HttpResponseWrapper sess = context.GetResponse();
                if (sess == null)
                    throw new EwtInternalException(721, "There is no HTTP session in which to send a response.");

                try
                {
                    sess.SetStatusCode(200);

                    // When sendEmptyResponse is set, only status 200 with Content-Length 0 is
                    // sent, with no body text.
                    if (!sendEmptyResponse)
                    {
                        sess.AddHeader("Content-Length", respStatusLine.Length + "");
                        sess.Write(respStatusLine);
                    }
                    else
                    {
                        sess.AddHeader("Content-Length", "0");
                    }

                    sess.Flush();

                    try
                    {
                        if (useResponseEnd)
                            sess.End();
                        else
                        {
                            if (context.GetOutput() != null)
                                context.GetOutput().Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(0, "Error in closing response: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    throw new EwtInternalException(771, EwtInternalException.GetMessage(ex));
                }
            }
        }

        public void GetRequestAndProcessIncomingAS4Response()
        {
            // GetRequest returns early when the request was already read. Receipts are processed
            // in both cases.
            GetRequest();

            ProcessReceipts();
        }
    }
    #endregion

    /// <summary>
    /// Holds one logged error entry. ToString prints the message level, then the log level, then
    /// the description. Copy returns a field-by-field duplicate.
    /// </summary>
    internal sealed class LogActionDetail
    {
        public int msgLevel;
        public int logLevel;
        public int errorCode;
        public String description;

        public LogActionDetail(int level, int logLevel, int code, String desc)
        {
            this.msgLevel = level;
            this.logLevel = logLevel;
            this.errorCode = code;
            this.description = desc;
        }

        public String GetDescription()
        {
            return description;
        }

        public int GetLogLevel()
        {
            return logLevel;
        }

        public int GetMessageLevel()
        {
            return msgLevel;
        }

        public int GetErrorCode()
        {
            return errorCode;
        }

        public override String ToString()
        {
            return "[ERROR] (" + msgLevel.ToString() + ", " + logLevel.ToString() + ") " + description;
        }
        
        public LogActionDetail Copy()
        {
            return new LogActionDetail(msgLevel, logLevel, errorCode, description);
        }
    }
}
