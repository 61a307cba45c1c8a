/*
 * Runs the receiving side of an AS4 exchange on Bwx. g opens the request stream from the
 * RequestFile path, from a stream passed to Y, or from the current HTTP session, and then fills
 * yeg with headers read from the file or copied from the HTTP request; a and X chain g with later
 * processing. L builds the reply through ProcessIncomingRequestAndGenerateAS4Response and
 * WriteResultSetToApp, which sends it to the responseToFile path, to the responseHeaders and
 * responseBody strings, or over HTTP, checked in that order. V instead sends a fixed 200 OK
 * through SendHTTPHeaders and sets yeo to 4 so that repeated calls to V return at once.
 * LogActionDetail is a separate plain record of two levels, an error code and a description.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

using alviVia;

namespace alviVia
{
    #region AS4ServerI

    internal sealed class AS4ServerI : Bwx
    {
        private BLu server = null;

        public AS4ServerI(object obj, Object refTable) : base("AS4Server", obj, refTable)
        {
            // server stays null unless obj is a BLu, and the forwarding overrides then only run
            // their base calls, if any.
            if (obj is BLu) server = (BLu) obj;
        }

        /// <summary>
        ///  Gets headers and posted request from AS4 Client.
        /// </summary>
        public void g()
        {
            // Any yeo of 1 or more, including the 4 set by V, makes g return without reading
            // anything.
            if (yeo >= 1)
                return;

            SN();
            H(1, "Reading request.");

            // ydv records whether the stream came from RequestFile, which later decides whether
            // headers are read from that stream or from the HTTP request.
            ydv = false;
            if (!ewa.lP(requestFile))
            {
                try
                {
                    // An IOException while opening the file becomes code 751, and other exceptions
                    // pass through unchanged.
                    yee = new BSS(requestFile);
                    ydv = true;
                }
                catch (System.IO.IOException ex)
                {
                    throw new ewr(751, ewr.n(ex));
                }
            }

            // yee may already hold a stream set through Y(BSi) or left from earlier, and in that
            // case the HTTP context is not consulted at all.
            if (yee == null)
            {
                H(2, "Getting request stream from HTTP context.");
				// sv is used first, with Bhg.S() as a fallback; if both are null, error 704 is
				// thrown.
				Bhg hctx = sv;
				if (hctx == null)
				    hctx = Bhg.S();

				if (hctx == null)
					throw new ewr(704, "There is not a current HTTP Context.");

				BhM session = hctx.pU();
				if (session == null)
					throw new ewr(704, "There is no valid HTTP session from which to read a request.");
				H (1, "IP: " + session.py());
				try
				{
                    // A failure here, including the cast to BSi, is rewrapped as code 703.
                    yee = (BSi) session.pl();
				}
				catch (Exception ex)
				{
					throw new ewr(ex, 703, ewr.n(ex));
				}
			}

			// Headers are gathered only while yeg is empty, so entries already present are kept
			// and nothing is added.
			if (!(yeg.Count > 0))
			{
				if (ydv == true)
				{
					// Strings from fV are joined with CRLF until an empty one or until yee.vA() is
					// no longer positive, and the result goes to X(string), which passes it to Ga.
					// For example, "Content-Type: x" followed by "" gives "Content-Type: x\r\n".
					var sb = new StringBuilder();
					try
					{
						do
						{
							String s = fV(yee);
							if (s.Length > 0)
							{
								sb.Append(s);
							    sb.Append("\r\n");
							}
							else
								break;
						} while (yee.vA() > 0);
					}
					catch (Exception ex)
					{
						throw new ewr(ex);
					}
					X(sb.ToString());
				}
				else
				{
					try
					{
						H(2, "Reading request headers from HTTP context.");
						var context = sv;
						if (context == null)
							context = Bhg.S();
						if (context == null)
							throw new ewr(704, "There is not a current HTTP Context.");
						var request = context.pU();
						NameValueCollection requestHeaders = request.pe();
						foreach (string name in requestHeaders.AllKeys)
						{
							// NameValueCollection.Get returns all values of a key joined by
							// commas, so a header sent twice as "a" and "b" becomes one etz
							// holding "a,b".
							var value = requestHeaders.Get(name);
							yeg.Add(new etz(name, value));
						}
					}
					catch (Exception ex)
					{
						throw new ewr(ex, 703, ewr.n(ex));
					}
				}
			}

            xB();

            H(1, "Finished reading request.");
        }

        /// <summary>
        /// Acknowledges the request; calling Finished() more than once is ignored.
        /// </summary>
        public void V()
        {
            // V's own finally sets yeo to 4, so only the first call can send the acknowledgement.
            if (yeo >= 4)
            {
                H(2, "Request was already acknowledged, no Ack will be sent.");
                return;
            }

            // When o is 0, nothing is sent and yeo is left unchanged. The switch only writes
            // messages for 1 and 2, and any other non-zero value still sends.
            if (o == 0)
                return;

            switch (o)
            {
                case 2:
                    H(1, "200 OK returned to client (no receipt requested).");
                    break;
                case 1:
                    H(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
                    break;
            }

            try
            {
                SendHTTPHeaders();
            }
            finally
            {
                // yeo is set and yec.w() runs even when SendHTTPHeaders throws, so a failed
                // acknowledgement is not attempted again by V.
                yeo = 4;
                yec.w();
            }

        }

        /// <summary>
        ///  Reads the request if that has not been done yet and completes the exchange.
        /// </summary>
        public void X()
        {
            // The request is read and passed to Sa only while yeo is below 2; Gt(s) runs in every
            // case.
            if (yeo < 2)
                a();
            Gt(s);
        }

        public void Y(BSi strm)
        {
            yee = strm;
        }

        /// <summary>
        /// Returns the yeg instance itself, so the caller sees headers that g adds later.
        /// </summary>
        public Bha R()
        {
            return yeg;
        }

        #region Data Members

        /// <summary>
        /// Only stored and returned through the UsePrintWriter key in this class.
        /// </summary>
        bool usePrintWriter = true;
        /// <summary>
        /// A non-empty value, as judged by ewa.lP, takes priority over responseToString in both
        /// WriteResultSetToApp and SendHTTPHeaders.
        /// </summary>
        String responseToFile = "";
        bool responseToString = false;
        String responseHStr = "";
        String responseBStr = "";
        String requestFile = "";
        bool useSOAPEnv = false;
        private bool useResponseEnd = false;
        /// <summary>
        /// Taken from Bhg.S() when the object is created; S(object) can replace it, and every later
        /// use falls back to Bhg.S() only if it is null.
        /// </summary>
        private Bhg sv = Bhg.S();
        #endregion

        /// <summary>
        /// Reads of boolean keys return bool.ToString(), that is "True" or "False". Writes return
        /// "", and unknown keys go to base.TO.
        /// </summary>
        protected internal override string TO(ewq config)
        {
            if (config.S("UsePrintWriter"))
            {
                if (config.Or())
                    return (usePrintWriter.ToString() ?? "");
                usePrintWriter = config.Op();
            }
            else if (config.S("responseToFile"))
            {
                if (config.Or())
                    return (responseToFile ?? "");
                responseToFile = config.OJ();
            }
            else if (config.S("responseToString"))
            {
                if (config.Or())
                    return (responseToString.ToString() ?? "");
                responseToString = config.Op();
                // k(2) is called only when the value is switched on; switching it off does not
                // undo that call.
                if (responseToString)
                    k(2);
            }
            else if (config.S("responseHeaders"))
            {
                if (config.Or())
                    return (responseHStr ?? "");
                responseHStr = config.OJ();
            }
            else if (config.S("responseBody"))
            {
                if (config.Or())
                    return (responseBStr ?? "");
                responseBStr = config.OJ();
            }
            else if (config.S("RequestFile"))
            {
                if (config.Or())
                    return (requestFile ?? "");
                requestFile = config.OJ();
            }
            else if (config.S("updateOriginalSoapMessage"))
            {
                if (config.Or())
                    return (useSOAPEnv.ToString() ?? "");
                useSOAPEnv = config.Op();
            }
            else if (config.S("UseResponseEnd"))
            {
                if (config.Or())
                    return (useResponseEnd.ToString () ?? "");
                useResponseEnd = config.Op();
            }
            else
            {
                return base.TO(config);
            }

            return "";
        }

        private void ProcessIncomingRequestAndGenerateAS4Response()
        {
            YQ = "";
            // Whether yeo was exactly 2 is captured before yeo is reset to 0, because the reset
            // would otherwise hide it.
            bool wasProcessed = yeo == 2;
            yeo = 0;
            bool hasMessages = false;

            if (yds != null)
            {
                // hasMessages becomes true at the first BdM in yds whose lj() returns true; a null
                // yds leaves it false.
                for (int i = 0; i < yds.Count; i++)
                {
                    BdM pending = (BdM)yds[i];
                    if (pending.lj())
                    {
                        hasMessages = true;
                        break;
                    }
                }
            }

            // For example, yeo of 2, no pending message in yds, and TM() returning 3 (3 & 1 == 1)
            // add an EBMS:0006 error naming the MPC in YP to ydt.
            if (wasProcessed && !hasMessages && (TM() & 1) == 1)
            {
                Bdw error = new Bdw("EBMS:0006", 0, "The MPC " + YP + " is empty!", "EmptyMessagePartitionChannel");
                error.C(Sf());
                ydt.Add(error);
            }

            string receiptId = "";
            string userMessageId = "";
            // The receipt and user message ids are copied from ydu only when o is 0, ydu is not
            // null and ydu.S() is false; otherwise both stay empty strings.
            if (o == 0 && ydu != null && !ydu.S())
            {
                receiptId = ydu.i();
                userMessageId = ydu.n();
            }

            BxM response = Y(ydj, receiptId, userMessageId, false, hasMessages);
            BxJ body = null;
            try
            {
                edM responseHeaders = new edM();
                response.vC(responseHeaders);
                body = new BxJ(Yh, "");
                response.fM(body.M());
                response.ou();
                body.n();
                if (o == 1)
                    ff(response.i());
                // The headers built by vC are rendered to text and the body in the BxJ is sent,
                // and Pe runs afterwards only when updateOriginalSoapMessage is on.
                WriteResultSetToApp(responseHeaders.ToString(), body);
                if (useSOAPEnv)
                    Pe(response.i());
            }
            catch (Exception ex)
            {
                string errMessage = "Could not send response: " + ewr.n(ex);
                H(0, errMessage);
                throw new ewr(1206, errMessage);
            }
            finally
            {
                if (response != null)
                    response.L();
                if (body != null)
                    body.E();
            }
        }

        protected internal override void fp()
        {
            base.fp();
            // ydm and ydn are set to empty strings after the base method has run.
            ydm = "";
            ydn = "";
        }

        public override void Iy(string type, string message)			{ base.Iy(type, message); if (server != null) server.FireLog(type, message); }
        public override void Wv(string subjectDN, string issuerDN, string serialNumber, string thumbprintSHA1)			{ if (server != null) server.FireRecipientInfo(subjectDN, issuerDN, serialNumber, thumbprintSHA1); base.Wv(subjectDN, issuerDN, serialNumber, thumbprintSHA1); }
        public override void WU(string subjectDN, string issuerDN, string serialNumber, byte[] certBytes)		{ if (server != null) server.FireSignerCertInfo(subjectDN, issuerDN, serialNumber, certBytes); base.WU(subjectDN, issuerDN, serialNumber, certBytes); }
        public override void FireError(int errorCode, string description)				{ if (server != null) server.FireError(errorCode, description); }
        public override void Wd(string requestHandler, string[] realms, string correctRealm, bool[] returnValue){ if (server != null) server.FireTokenAuthentication(requestHandler, realms, correctRealm, returnValue); }

        public void S(object context)
        {
            // A null context is ignored, so the current sv stays in place.
            if (context != null)
                sv = new Bhg(context);
        }

        public string n()
        {
            return WB();
        }

        public void X(string headerText)
        {
            Ga(headerText);
        }

        public void L()
        {
            try
            {
                ProcessIncomingRequestAndGenerateAS4Response();
            }
            finally
            {
                // yec.w() runs whether or not building the response fails, as it also does in V.
                yec.w();
            }
        }

        /// <summary>
        ///  Sends the response headers and body to a file, to the string properties or over HTTP.
        /// </summary>
        protected internal void WriteResultSetToApp(string headerText, BxJ body)
        {
            ewr rux = null;

            bool doFileOutput = !ewa.lP(responseToFile);
            if (doFileOutput)
            {
                // In file mode, the body is copied into an edB and written together with the
                // header text to responseToFile through BLw.k.
                edB sb = new edB();
                try
                {
                    body.R(sb);
                    BLw.k(headerText, sb.V(), responseToFile);
                }
                catch (Exception x)
                {
                    throw new ewr(x);
                }
            }
            else if (responseToString)
            {
                // In string mode nothing is sent: the header text and the body, converted by
                // ewa.Br, are kept for the responseHeaders and responseBody keys.
                responseHStr = headerText;
                edB sb = new edB();
                try
                {
                    body.R(sb);
                    responseBStr = ewa.Br(sb.V());
                }
                catch (Exception x)
                {
                    throw new ewr(x);
                }
            }
            else
            {
                Bhg hctx = sv;
                if (hctx == null)
                    hctx = Bhg.S();

                if (hctx == null)
                    throw new ewr(721, "There is no HTTP environment in which to send a response.");

                Bhd session = hctx.pd();
                if (session == null)
                    throw new ewr(721, "There is no HTTP session in which to send a response.");

                // Send headers and response
                try
                {
                    // The header text is parsed by eLh and each parsed name and value pair is set
                    // on the session, followed by Content-Length taken from body.X().
                    var ehp = new eLh();
                    ehp.L(headerText);
                    ehp.C();

                    // Send in response headers
                    for (var i = 0; i < ehp.S(); i++)
                    {
                        var hName = ehp.H(i);
                        var hValue = ehp.M(i);
                        session.IT(hName, hValue);
                    }
                    session.IT("Content-Length", body.X().ToString() ?? "");

                    // Send in response
                    var dissBody = body.z();
                    // The body is copied in chunks of up to 4096 bytes until Af returns 0 or less;
                    // a 10000-byte body read in full chunks goes out as 4096, 4096 and 1808 bytes.
                    // When M() is 2, each chunk is converted by ewa.BV and passed to fr, and
                    // otherwise it is written to the stream from pm().
                    var buff = new byte[4096];
                    try
                    {
                        while (true)
                        {
                            int k = dissBody.Af(buff, 0, buff.Length);
                            if (k <= 0) break;
                            if (M() == 2)
                                session.fr(ewa.BV(buff, 0, k));
                            else
                                session.pm().Write(buff, 0, k);
                        }
                    }
                    finally
                    {
                        if (dissBody != null)
                            dissBody.vQ();
                    }

                    session.pT();

                    try
                    {
                        // Errors in this closing step are only passed to H and are not rethrown,
                        // so a response that was already written still counts as sent.
                        if (useResponseEnd)
                        {
                            session.pv();
                        }
                        else
                        {
                            if (hctx.pG() != null)
                                hctx.pG().pQ();
                        }
                    }
                    catch (Exception ex)
                    {
                        H(0, "Error in closing response: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    H(0, ewr.n(ex));
                    // An ewr is kept as it is, and any other exception becomes code 771; it is
                    // thrown after the try so that H has already received the message.
                    rux = ex as ewr ?? new ewr(ex, 771, "Cannot send response: " + ewr.n(ex));
                }

                if (rux != null)
                    throw rux;
            }
        }

        protected internal void SendHTTPHeaders()
        {
            var respStatusLine = "200 OK";

            // The acknowledgement body is always "200 OK". File mode writes its bytes with an
            // empty header string, and string mode stores "Content-Length: 6" and "200 OK".
            if (true == !ewa.lP(responseToFile))
            {
                byte[] respBytes = ewa.By(respStatusLine);
                BLw.k("", respBytes, responseToFile);
            }
            else if (responseToString)
            {
                responseHStr = "Content-Length: " + (respStatusLine).Length;
                responseBStr = respStatusLine;
            }
            else
            {
                Bhg context = sv;
                if (context == null)
                    context = Bhg.S();
                if (context == null)
                    throw new ewr(721, "There is no HTTP environment in which to send a response.");
                Bhd sess = context.pd();
                if (sess == null)
                    throw new ewr(721, "There is no HTTP session in which to send a response.");

                try
                {
                    // The status is set to 200. When yei is true, only "Content-Length: 0" is sent
                    // with no body; otherwise the six-character status text is sent as the body.
                    sess.fd(200);

                    if (!yei)
                    {
                        sess.IT("Content-Length", respStatusLine.Length + "");
                        sess.fr(respStatusLine);
                    }
                    else
                    {
                        sess.IT("Content-Length", "0");
                    }

                    sess.pT();

                    try
                    {
                        if (useResponseEnd)
                            sess.pv();
                        else
                        {
                            if (context.pG() != null)
                                context.pG().pQ();
                        }
                    }
                    catch (Exception ex)
                    {
                        H(0, "Error in closing response: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from closing are already handled inside, and any other failure here
                    // becomes code 771.
                    throw new ewr(771, ewr.n(ex));
                }
            }
        }

        public void a()
        {
            // g runs first so that Sa sees the stream and headers it loaded. If g returns early
            // because yeo is already 1 or more, Sa still runs.
            g();

            Sa();
        }
    }
    #endregion

    /// <summary>
    /// A plain value holder with public fields, so the getters add nothing beyond reading them.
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
            // The "[ERROR]" prefix is fixed whatever the levels are, and errorCode is left out;
            // levels 1 and 2 with description "x" give "[ERROR] (1, 2) x".
            return "[ERROR] (" + msgLevel.ToString() + ", " + logLevel.ToString() + ") " + description;
        }
        
        public LogActionDetail Copy()
        {
            // Builds a new instance from the same four field values.
            return new LogActionDetail(msgLevel, logLevel, errorCode, description);
        }
    }
}
