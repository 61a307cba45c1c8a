using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Server side of a sync AS4 exchange (twin of the async JJg): reads the request from a file, a
    /// stream or the web context, forwards log, certificate and error events to the owning
    /// component (BLu), and writes the reply or a plain acknowledgement to a file, to the
    /// responseHeaders/responseBody settings or to the web context.
    /// </summary>
    internal sealed class Bwi : Bwx
    {
        private bool usePrintWriter = true;
        private string responseFile = "";
        private bool responseToString = false;
        private string responseHeaders = "";
        private string responseBody = "";
        private string requestFile = "";
        private bool updateOriginalSoapMessage = false;
        private bool useResponseEnd = false;
        private Bhg httpContext = Bhg.S();
        private BLu ownerComponent = null;

        public Bwi(object parent, object config) : base("AS4Server", parent, config)
        {
            if (parent is BLu) ownerComponent = (BLu)parent;
        }

        /// <summary>Reads the request: its headers and the message (ReadRequest).</summary>
        public void g()
        {
            if (yeo >= 1) return;
            SN();
            H(1, "Reading request.");
            ydv = false;
            if (!ewa.lP(requestFile))
            {
                try
                {
                    yee = new BSS(requestFile);
                    ydv = true;
                }
                catch (IOException ex)
                {
                    throw new ewr(751, ewr.n(ex));
                }
            }
            if (yee == null)
            {
                H(2, "Getting request stream from HTTP context.");
                BhM request = Request();
                H(1, "IP: " + request.py());
                try
                {
                    yee = (BSi)request.pl();
                }
                catch (Exception ex)
                {
                    throw new ewr(ex, 703, ewr.n(ex));
                }
            }
            if (yeg.Count <= 0)
            {
                if (ydv)
                {
                    StringBuilder headers = new StringBuilder();
                    try
                    {
                        do
                        {
                            string line = fV(yee);
                            if (line.Length == 0) break;
                            headers.Append(line).Append("\r\n");
                        }
                        while (yee.vA() > 0);
                    }
                    catch (Exception ex)
                    {
                        throw new ewr(ex);
                    }
                    X(headers.ToString());
                }
                else
                {
                    try
                    {
                        H(2, "Reading request headers from HTTP context.");
                        NameValueCollection headers = Request().pe();
                        foreach (string key in headers.AllKeys) yeg.Add(new etz(key, headers.Get(key)));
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

        private BhM Request()
        {
            Bhg context = httpContext ?? Bhg.S();
            if (context == null) throw new ewr(704, "There is not a current HTTP Context.");
            BhM request = context.pU();
            if (request == null) throw new ewr(704, "There is no valid HTTP session from which to read a request.");
            return request;
        }

        /// <summary>Sends a plain acknowledgement when one is due (SendAckResponse).</summary>
        public void V()
        {
            if (yeo >= 4)
            {
                H(2, "Request was already acknowledged, no Ack will be sent.");
                return;
            }
            if (o == 0) return;
            if (o == 2) H(1, "200 OK returned to client (no receipt requested).");
            else if (o == 1) H(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
            try
            {
                SendAck();
            }
            finally
            {
                yeo = 4;
                yec.w();
            }
        }

        /// <summary>Parses the request until it is read and then verifies the receipt it holds (VerifyReceipt).</summary>
        public void X()
        {
            while (yeo < 2) a();
            Gt(s);
        }

        /// <summary>The request is read from this stream (SetRequestStream).</summary>
        public void Y(BSi stream)
        {
            yee = stream;
        }

        /// <summary>The request headers (etz).</summary>
        public Bha R()
        {
            return yeg;
        }

        /// <summary>The request headers as text; setting them replaces them.</summary>
        public string n()
        {
            return WB();
        }

        public void X(string headers)
        {
            Ga(headers);
        }

        /// <summary>The HTTP context of a hosted server.</summary>
        public void S(object context)
        {
            if (context != null) httpContext = new Bhg(context);
        }

        /// <summary>Reads and parses the request (ParseRequest).</summary>
        public void a()
        {
            g();
            Sa();
        }

        /// <summary>Builds the response (a receipt, an error, a pulled message) and sends it (SendResponse).</summary>
        public void L()
        {
            try
            {
                SendResponseCore();
            }
            finally
            {
                yec.w();
            }
        }

        protected internal override string TO(ewq setting)
        {
            if (setting.S("UsePrintWriter"))
            {
                if (setting.Or()) return usePrintWriter.ToString();
                usePrintWriter = setting.Op();
            }
            else if (setting.S("responseToFile"))
            {
                if (setting.Or()) return responseFile;
                responseFile = setting.OJ();
            }
            else if (setting.S("responseToString"))
            {
                if (setting.Or()) return responseToString.ToString();
                responseToString = setting.Op();
                if (responseToString) k(2);
            }
            else if (setting.S("responseHeaders"))
            {
                if (setting.Or()) return responseHeaders;
                responseHeaders = setting.OJ();
            }
            else if (setting.S("responseBody"))
            {
                if (setting.Or()) return responseBody;
                responseBody = setting.OJ();
            }
            else if (setting.S("RequestFile"))
            {
                if (setting.Or()) return requestFile;
                requestFile = setting.OJ();
            }
            else if (setting.S("updateOriginalSoapMessage"))
            {
                if (setting.Or()) return updateOriginalSoapMessage.ToString();
                updateOriginalSoapMessage = setting.Op();
            }
            else if (setting.S("UseResponseEnd"))
            {
                if (setting.Or()) return useResponseEnd.ToString();
                useResponseEnd = setting.Op();
            }
            else
            {
                return base.TO(setting);
            }
            return "";
        }

        private void SendResponseCore()
        {
            YQ = "";
            bool wasEmpty = yeo == 2;
            yeo = 0;
            bool hasPending = false;
            for (int index = 0; yds != null && index < yds.Count; index++)
            {
                if (((BdM)yds[index]).lj())
                {
                    hasPending = true;
                    break;
                }
            }
            if (wasEmpty && !hasPending && (TM() & 1) == 1)
            {
                Bdw error = new Bdw("EBMS:0006", 0, "The MPC " + YP + " is empty!", "EmptyMessagePartitionChannel");
                error.C(Sf());
                ydt.Add(error);
            }
            string receiptRef = "", receipt = "";
            if (o == 0 && ydu != null && !ydu.S())
            {
                receiptRef = ydu.i();
                receipt = ydu.n();
            }
            BxM message = Y(ydj, receiptRef, receipt, false, hasPending);
            BxJ output = null;
            try
            {
                edM headers = new edM();
                message.vC(headers);
                output = new BxJ(Yh, "");
                message.fM(output.M());
                message.ou();
                output.n();
                if (o == 1) ff(message.i());
                Send(headers.j(), output);
                if (updateOriginalSoapMessage) Pe(message.i());
            }
            catch (Exception ex)
            {
                string text = "Could not send response: " + ewr.n(ex);
                H(0, text);
                throw new ewr(1206, text);
            }
            finally
            {
                message.L();
                if (output != null) output.E();
            }
        }

        private void Send(string headers, BxJ output)
        {
            edB body = new edB();
            output.R(body);
            if (!ewa.lP(responseFile))
            {
                WriteFile(headers, body.V());
                return;
            }
            if (responseToString)
            {
                responseHeaders = headers;
                responseBody = ewa.Br(body.V());
                return;
            }
            Bhg context = httpContext ?? Bhg.S();
            if (context == null) throw new ewr(721, "There is no HTTP environment in which to send a response.");
            Bhd response = context.pd();
            if (response == null) throw new ewr(721, "There is no HTTP session in which to send a response.");
            try
            {
                foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0) response.IT(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                }
                response.IT("Content-Length", body.j().ToString());
                if (M() == 2) response.fr(ewa.Br(body.V()));
                else response.pm().Write(body.V(), 0, body.j());
                response.pT();
                End(context, response);
            }
            catch (Exception ex)
            {
                H(0, ewr.n(ex));
                if (ex is ewr) throw;
                throw new ewr(ex, 771, "Cannot send response: " + ewr.n(ex));
            }
        }

        private void SendAck()
        {
            string status = "200 OK";
            if (!ewa.lP(responseFile))
            {
                WriteFile("", ewa.BU(status));
                return;
            }
            if (responseToString)
            {
                responseHeaders = "Content-Length: " + status.Length;
                responseBody = status;
                return;
            }
            Bhg context = httpContext ?? Bhg.S();
            if (context == null) throw new ewr(721, "There is no HTTP environment in which to send a response.");
            Bhd response = context.pd();
            if (response == null) throw new ewr(721, "There is no HTTP session in which to send a response.");
            try
            {
                response.fd(200);
                if (!yei)
                {
                    response.IT("Content-Length", status.Length.ToString());
                    response.fr(status);
                }
                else
                {
                    response.IT("Content-Length", "0");
                }
                response.pT();
                End(context, response);
            }
            catch (Exception ex)
            {
                throw new ewr(771, ewr.n(ex));
            }
        }

        private void End(Bhg context, Bhd response)
        {
            try
            {
                if (useResponseEnd) response.pv();
                else if (context.pG() != null) context.pG().pQ();
            }
            catch (Exception ex)
            {
                H(0, "Error in closing response: " + ex.Message);
            }
        }

        /// <summary>The response file: the headers (when any), its Content-Length, a blank line and the body.</summary>
        private void WriteFile(string headers, byte[] body)
        {
            try
            {
                using (FileStream file = new FileStream(responseFile, FileMode.Create, FileAccess.Write))
                {
                    byte[] head = ewa.BU((ewa.lP(headers) ? "" : headers + "\r\n") + "Content-Length: " + body.Length + "\r\n\r\n");
                    file.Write(head, 0, head.Length);
                    file.Write(body, 0, body.Length);
                }
            }
            catch (IOException ex)
            {
                throw new ewr(ex);
            }
        }

        protected internal override void fp()
        {
            base.fp();
            ydm = "";
            ydn = "";
        }

        public override void Iy(string level, string message)
        {
            base.Iy(level, message);
            if (ownerComponent != null) ownerComponent.FireLog(level, message);
        }

        public override void Wv(string issuer, string serialNumber, string subject, string encryptionAlgorithm)
        {
            if (ownerComponent != null) ownerComponent.FireRecipientInfo(issuer, serialNumber, subject, encryptionAlgorithm);
            base.Wv(issuer, serialNumber, subject, encryptionAlgorithm);
        }

        public override void WU(string issuer, string serialNumber, string subject, byte[] certEncoded)
        {
            if (ownerComponent != null) ownerComponent.FireSignerCertInfo(issuer, serialNumber, subject, certEncoded);
            base.WU(issuer, serialNumber, subject, certEncoded);
        }

        public override void FireError(int errorCode, string description)
        {
            if (ownerComponent != null) ownerComponent.FireError(errorCode, description);
        }

        public override void Wd(string user, string[] password, string passwordType, bool[] accept)
        {
            if (ownerComponent != null) ownerComponent.FireTokenAuthentication(user, password, passwordType, accept);
        }
    }
}
