using System;
using System.Globalization;

namespace alviVia
{
    /// <summary>
    /// The events the sync GISB receiver component hears from its engine Bgh.
    /// </summary>
    internal interface BiM
    {
        void FireError(int errorCode, string description);
        void FireLog(string logType, byte[] logMessage);
    }

    /// <summary>
    /// The engine of the sync GISB receiver (twin of the async GisbReceiverEngine, with the members
    /// the Gisbreceiver component calls): it takes a GISB post (its headers and body, set or read
    /// from the HTTP context Bhg), parses the multipart/form-data fields (from, to, version,
    /// input-format, input-data, the receipt requests), undoes the OpenPGP layers of the input
    /// data with BtK (decrypt multipart/encrypted, verify multipart/signed, with the keys of
    /// PublicKeyringData and SecretKeyringData), keeps the EDI data (BgN), and builds the receipt:
    /// a plain HTML one, or a multipart/report, signed when pgp-signature was asked for. Errors
    /// set the GISB request status (EEDM...) that the receipt carries. Logs go through Bdq.
    /// </summary>
    internal sealed class Bgh : egJ, Bdo, BPN
    {
        private string fromCode = "";
        private string toCode = "";
        private string version = "";
        private string serverId = "";
        private string errorText = "";
        private string receiptDispositionTo = "";
        private string receiptSecurity = "";
        private string receiptReportType = "";
        private string requestStatus = "";
        private string transactionId = "";
        private Bha formFields = new Bha();
        private byte[] inputData = new byte[0];
        private byte[] responseBody = new byte[0];
        private string responseHeaders = "";
        private bool headersChanged = true;
        private string inputDataHeaders = "";
        private string requestedReceiptSecurity = "";
        private BgN ediData = new BgN();
        private string requestHeaders = "";
        private byte[] requestBody = new byte[0];
        private byte[] publicKeyring = new byte[0];
        private byte[] secretKeyring = new byte[0];
        private readonly Bha pgpParamNames = new Bha();
        private readonly Bha pgpParamValues = new Bha();
        private readonly Bdq logger;
        private readonly BiM owner;
        private Bhg httpContext = Bhg.S();
        private string timeCFormat = "yyyyMMddHHmmss";
        private string timeCQualifier = "";
        private string logOptions = "status,errors";
        private bool contentTypeInPayload;
        private bool requireEncryption;
        private bool requireSignature;
        private bool wasEncrypted;
        private bool wasSigned;

        public Bgh(object owner, object context) : base(context)
        {
            this.owner = owner as BiM;
            logger = new Bdq(this);
        }

        // ----- settings the component reads and writes -----

        public Bha ov() { return formFields; }
        public string o() { return fromCode; }
        public string w() { return toCode; }
        public string S() { return errorText; }
        public BgN B() { return ediData; }
        public string n() { return version; }
        public string R() { return logger.R(); }
        public void B(string directory) { logger.n(directory); }
        public string Y() { return logger.Y(); }
        public byte[] oa() { return publicKeyring; }
        public void u(byte[] value) { publicKeyring = value ?? new byte[0]; }
        public string E() { return receiptSecurity; }
        public void D(string value) { receiptSecurity = value ?? ""; }
        public string om() { return receiptReportType; }
        public byte[] j() { return requestBody ?? new byte[0]; }
        public void z(byte[] value) { headersChanged = true; requestBody = value; }
        public string oo() { return requestHeaders; }
        public void GM(string value) { headersChanged = true; requestHeaders = value ?? ""; }
        public string ow() { return requestStatus; }
        public void Gw(string value) { requestStatus = value ?? ""; }
        public byte[] k() { return responseBody; }
        public string u() { return responseHeaders; }
        public byte[] P() { return secretKeyring; }
        public void V(byte[] value) { secretKeyring = value ?? new byte[0]; }
        public string L() { return serverId; }
        public void k(string value) { serverId = value ?? ""; }
        public string ox() { return transactionId; }
        public void GB(string value) { transactionId = value ?? ""; }

        /// <summary>The HTTP context the request is read from and the response sent to.</summary>
        public void Gk(object context)
        {
            if (context != null) httpContext = new Bhg(context);
        }

        /// <summary>A parameter for the OpenPGP wrapper (userid, passphrase, recipient-userid, ...).</summary>
        public void E(string name, string value)
        {
            pgpParamNames.Add(name);
            pgpParamValues.Add(value);
        }

        private bool IsLogEnabled(string option)
        {
            return logOptions.IndexOf("all", StringComparison.Ordinal) != -1 || logOptions.IndexOf(option, StringComparison.Ordinal) != -1;
        }

        private BtK Pgp()
        {
            BtK pgp = new BtK(this, vdz);
            pgp.D(publicKeyring);
            pgp.H(secretKeyring);
            for (int index = 0; index < pgpParamNames.Count; index++) pgp.t((string)pgpParamNames[index], (string)pgpParamValues[index]);
            return pgp;
        }

        // ----- the request -----

        /// <summary>Reads the request's headers and body from the HTTP context.</summary>
        public void oQ()
        {
            if (httpContext == null) throw new ewr(704, "There is not a current HTTP Context.");
            BhM request = httpContext.pU();
            if (request == null) throw new ewr(704, "There is no valid HTTP session from which to read a request.");
            try
            {
                edB body = new edB();
                BSi stream = (BSi)request.pl();
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream.Af(buffer, 0, buffer.Length)) > 0) body.Af(buffer, 0, count);
                requestBody = body.V();
                System.Collections.Specialized.NameValueCollection headers = request.pe();
                edM text = new edM();
                foreach (string key in headers.AllKeys) text.M(key + ": " + headers.Get(key) + "\r\n");
                requestHeaders = text.j();
                headersChanged = false;
            }
            catch (Exception ex)
            {
                throw new ewr(ex, 703, ewr.n(ex));
            }
        }

        private void EnsureRequest()
        {
            if (requestBody == null || requestBody.Length == 0) oQ();
            if (requestBody == null || requestBody.Length == 0) throw new ewr(704, "No request specified.");
        }

        private string RequestHeader(string name)
        {
            eLh headers = new eLh();
            headers.L(requestHeaders);
            headers.C();
            for (int index = 0; index < headers.S(); index++)
                if (string.Equals(headers.H(index), name, StringComparison.OrdinalIgnoreCase)) return headers.M(index);
            return "";
        }

        /// <summary>
        /// Only splits when no headers were given apart from the body; the headers are then parsed
        /// out of the front of the body.
        /// </summary>
        private void SplitRequest()
        {
            if (!requestHeaders.Equals("")) return;
            if (requestBody == null) throw new ewr(704, "No message to process.");
            edB body = new edB();
            body.Tp(requestBody);
            int end = body.OW(ewY.c);
            if (end < 0) throw new ewr(702, "Request does not contain headers, or the headers could not be parsed.");
            requestHeaders = ewa.Bq(body.D(0, end));
            requestBody = body.OI(end + 4);
        }

        /// <summary>Splits the request into its headers and body, and checks that it is a GISB post.</summary>
        public void oD()
        {
            EnsureRequest();
            if (headersChanged)
            {
                SplitRequest();
                if (RequestHeader("Content-Type").ToLower(CultureInfo.InvariantCulture).Equals("multipart/form-data"))
                    throw new ewr(703, "Post does not appear to be a valid GISB post.");
                headersChanged = false;
            }
        }

        private static string QuotedParameter(string name, string text)
        {
            int at = text.IndexOf(name + "=\"", StringComparison.Ordinal);
            if (at == -1) return "";
            int start = at + name.Length + 2;
            int end = text.IndexOf("\"", start, StringComparison.Ordinal);
            return end == -1 ? "" : text.Substring(start, end - start);
        }

        /// <summary>Parses the form fields of the post (the request is split first).</summary>
        public void oi()
        {
            oD();
            responseBody = null;
            responseHeaders = "";
            errorText = "";
            fromCode = "";
            toCode = "";
            inputData = null;
            receiptSecurity = "";
            formFields.Clear();
            version = "1.4";
            transactionId = NewTransactionId();
            wasSigned = false;
            wasEncrypted = false;

            exY form = new exY(null, vdz);
            form.o(requestHeaders);
            form.Y(requestBody);
            form.u();
            for (int index = 0; index < form.fd().Count; index++)
            {
                exv part = form.JP(index);
                string name = QuotedParameter("name", part.S()).ToLower(CultureInfo.InvariantCulture);
                byte[] bytes = part.ca();
                string text = ewa.Br(bytes);
                if (!name.Equals("input-data")) formFields.Add(new BgK(name, text));
                if (name.Equals("from")) fromCode = text;
                if (name.Equals("to")) toCode = text;
                if (name.Equals("input-format")) ediData.g(text);
                if (name.Equals("input-data"))
                {
                    inputData = bytes;
                    inputDataHeaders = part.cS();
                    ediData.j(part.UO());
                }
                if (name.Equals("version")) version = text;
                // Asking for a receipt lifts a missing or 1.4 version to 1.6.
                if (name.Equals("receipt-disposition-to"))
                {
                    if (version.Length == 0 || version.Equals("1.4")) version = "1.6";
                    receiptDispositionTo = text;
                }
                if (name.Equals("receipt-report-type"))
                {
                    if (version.Length == 0 || version.Equals("1.4")) version = "1.6";
                    receiptReportType = text;
                }
                if (name.Equals("receipt-security-selection")) requestedReceiptSecurity = text;
                CheckReceiptSecurity();
                if (name.Equals("receipt-delivery-option"))
                    throw new ewr(771, "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts");
            }
            ValidateRequiredFields();
        }

        private void ValidateRequiredFields()
        {
            if (fromCode.Equals(""))
            {
                requestStatus = "EEDM100: Missing \"from\" Common Code Identifier code";
                throw new ewr(651, "From field not specified in message.");
            }
            if (toCode.Equals(""))
            {
                requestStatus = "EEDM101: Missing \"to\" Common Code Identifier";
                throw new ewr(651, "To field not specified in message.");
            }
            if (ediData.M().Equals(""))
            {
                requestStatus = "EEDM102: Missing input format";
                throw new ewr(651, "Input format field not specified in message.");
            }
            if (inputData == null || inputData.Length == 0)
            {
                requestStatus = "EEDM103: Missing data file";
                throw new ewr(651, "Input data field not specified in message.");
            }
        }

        private void CheckReceiptSecurity()
        {
            if (requestedReceiptSecurity.Equals("")) return;
            if (requestedReceiptSecurity.ToLower(CultureInfo.InvariantCulture).IndexOf("pgp-signature", StringComparison.Ordinal) == -1)
            {
                requestStatus = "EEDM113: Invalid \"receipt-security-selection\"";
                throw new ewr(663, "Did not understand receipt-security-selection in request: " + requestedReceiptSecurity);
            }
            receiptSecurity = "pgp-signature";
        }

        // ----- the OpenPGP layers -----

        /// <summary>Unwraps the input data layer by layer (signed or encrypted) until a plain one.</summary>
        private void ProcessPgp()
        {
            ewr failure = null;
            BtK pgp = Pgp();
            pgp.g(inputDataHeaders);
            pgp.i(inputData);
            while (true)
            {
                string type = pgp.j().ToLower(CultureInfo.InvariantCulture);
                if (type.IndexOf("multipart/signed", StringComparison.Ordinal) != -1)
                {
                    bool good;
                    try
                    {
                        good = pgp.cz();
                    }
                    catch (ewr)
                    {
                        good = false;
                    }
                    if (!good)
                    {
                        requestStatus = "EEDM604: The signature could not be verified.";
                        failure = new ewr(732, "The signature could not be validated.");
                        break;
                    }
                    wasSigned = true;
                }
                else if (type.IndexOf("multipart/encrypted", StringComparison.Ordinal) != -1)
                {
                    try
                    {
                        pgp.cM();
                        wasEncrypted = true;
                    }
                    catch (ewr ex)
                    {
                        requestStatus = "EEDM699: Decryption Error";
                        failure = ex;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            if (failure == null && requireEncryption && !wasEncrypted)
            {
                requestStatus = "EEDM602: File Not Encrypted.";
                failure = new ewr(666, "The transmission was not encrypted.");
            }
            if (failure == null && requireSignature && !wasSigned)
            {
                requestStatus = "EEDM604: The transmission was not signed.";
                failure = new ewr(667, "The transmission was not signed.");
            }
            inputData = pgp.S();
            if (ediData.M().ToLower(CultureInfo.InvariantCulture).Equals("error")) errorText = ewa.Br(inputData);
            else ediData.w(inputData);
            if (failure != null) throw failure;
            requestStatus = "ok";
        }

        /// <summary>Parses the post (if not yet done) and undoes its OpenPGP layers; the EDI data is kept.</summary>
        public void mw()
        {
            ewr error = null;
            try
            {
                EnsureRequest();
                if (headersChanged || fromCode.Equals("")) oi();
                if (IsLogEnabled("status"))
                {
                    logger.n(".log", "\r\n---BEGIN REQUEST---\r\n" + requestHeaders + "\r\n");
                    logger.i(".log", requestBody);
                    logger.n(".log", "\r\n---END REQUEST---\r\n");
                }
                ProcessPgp();
                if (IsLogEnabled("payload")) logger.i(".dat", ediData.L() ?? new byte[0]);
            }
            catch (ewr ex)
            {
                if (IsLogEnabled("errors")) logger.n(".err", "\r\nERROR: " + ewr.n(ex) + "\r\n");
                error = ex;
            }
            if (error != null) throw error;
        }

        // ----- the receipt -----

        private string NewTransactionId()
        {
            Random random = new Random();
            string id = "" + (random.Next(0, 8) + 1);
            for (int index = 1; index < 15; index++) id += random.Next(0, 9);
            return id;
        }

        private string ReceiptText()
        {
            if (serverId.Equals("")) serverId = "Default Server";
            string text = "time-c=" + DateTime.UtcNow.ToString(timeCFormat, CultureInfo.InvariantCulture) + "*\r\n";
            if (!string.IsNullOrEmpty(timeCQualifier)) text += "time-c-qualifier=" + timeCQualifier + "*\r\n";
            text += "request-status=" + requestStatus + "*\r\n";
            text += "server-id=" + serverId + "*\r\n";
            text += "trans-id=" + transactionId + "*\r\n";
            return text;
        }

        /// <summary>
        /// Builds the receipt: plain HTML for 1.4 senders and requests without a report receipt,
        /// else a multipart/report (signed when pgp-signature was asked for).
        /// </summary>
        public void mo()
        {
            if (version.Equals("1.4") || receiptDispositionTo.Equals("") || !receiptReportType.Equals("gisb-acknowledgement-receipt"))
            {
                responseBody = ewa.BU("<html>\r\n" + ReceiptText() + "</html>\r\n");
                responseHeaders = "Content-Type: text/html\r\n";
            }
            else
            {
                exY report = new exY(null, vdz);
                string title = requestStatus.Length > 0 && requestStatus[0] == 'E' ? "Error" : requestStatus.Length > 0 && requestStatus[0] == 'W' ? "Warning" : "Success";
                report.fd().Add(new exv("Content-Type: text/html", 0, ewa.BU("<HTML><HEAD><TITLE>Acknowledgement Receipt " + title + "</TITLE></HEAD> <BODY><P>\r\n\r\n" + ReceiptText() + "\r\n</P> </BODY></HTML>\r\n")));
                report.fd().Add(new exv("Content-Type: text/plain", 0, ewa.BU(ReceiptText())));
                report.g();
                string headers = "Content-Type: multipart/report; report-type=gisb-acknowledgement-receipt; boundary=\"" + report.ff() + "\"\r\n";
                if (receiptSecurity.Equals("pgp-signature"))
                {
                    BtK pgp = Pgp();
                    pgp.i(report.fO());
                    pgp.g(headers);
                    pgp.Dj(true);
                    responseBody = pgp.S();
                    responseHeaders = pgp.j();
                }
                else
                {
                    responseBody = report.fO();
                    responseHeaders = headers;
                }
            }
            if (contentTypeInPayload)
            {
                // The Content-Type line moves into the body, and the response itself is text/plain.
                string type = "";
                foreach (string line in responseHeaders.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                    if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase)) type = line;
                if (type.Length > 0)
                {
                    edB body = new edB();
                    body.Tp(ewa.BU(type + "\r\n\r\n")).Tp(responseBody);
                    responseBody = body.V();
                    responseHeaders = responseHeaders.Replace(type, "Content-Type: text/plain");
                }
            }
            if (IsLogEnabled("receipt"))
            {
                logger.n(".receipt", responseHeaders + "\r\n");
                logger.i(".receipt", responseBody);
            }
        }

        /// <summary>Sends the receipt through the HTTP context.</summary>
        public void oG()
        {
            if (httpContext == null) throw new ewr(721, "There is no HTTP environment in which to send a response.");
            Bhd response = httpContext.pd();
            if (response == null) throw new ewr(721, "There is no HTTP session in which to send a response.");
            if (responseBody == null) throw new ewr(705, "There is no response to send.");
            eLh headers = new eLh();
            headers.L(responseHeaders);
            headers.C();
            for (int index = 0; index < headers.S(); index++) response.IT(headers.H(index), headers.M(index));
            response.IT("Content-Length", responseBody.Length.ToString());
            response.fG(responseBody);
            response.pT();
        }

        /// <summary>Puts every setting back to its default.</summary>
        public void ou()
        {
            fromCode = toCode = version = serverId = errorText = "";
            receiptDispositionTo = receiptSecurity = receiptReportType = requestStatus = transactionId = "";
            formFields = new Bha();
            inputData = new byte[0];
            responseBody = new byte[0];
            responseHeaders = "";
            headersChanged = true;
            inputDataHeaders = requestedReceiptSecurity = "";
            ediData = new BgN();
            requestHeaders = "";
            requestBody = new byte[0];
            pgpParamNames.Clear();
            pgpParamValues.Clear();
            timeCFormat = "yyyyMMddHHmmss";
            timeCQualifier = "";
            logOptions = "status,errors";
            wasSigned = wasEncrypted = false;
        }

        protected internal override string TO(ewq setting)
        {
            if (setting.S("TimeCFormat"))
            {
                if (setting.Or()) return timeCFormat;
                timeCFormat = setting.OJ();
            }
            else if (setting.S("TimeCQualifier"))
            {
                if (setting.Or()) return timeCQualifier;
                timeCQualifier = setting.OJ();
            }
            else if (setting.S("ContentTypeInPayload"))
            {
                if (setting.Or()) return contentTypeInPayload.ToString();
                contentTypeInPayload = setting.Op();
            }
            else if (setting.S("RequireEncryption"))
            {
                if (setting.Or()) return requireEncryption.ToString();
                requireEncryption = setting.Op();
            }
            else if (setting.S("RequireSignature"))
            {
                if (setting.Or()) return requireSignature.ToString();
                requireSignature = setting.Op();
            }
            else if (setting.S("LogOptions"))
            {
                if (setting.Or()) return logOptions;
                logOptions = setting.OJ().ToLower(CultureInfo.InvariantCulture);
            }
            else
            {
                return base.TO(setting);
            }
            return "";
        }

        // ----- callbacks -----

        public void Iy(string logType, byte[] data)
        {
            if (owner != null) owner.FireLog(logType, data);
        }

        public bool II(BSL output, string name)
        {
            if (ewa.UT(name, "TransactionId")) output.fx(transactionId);
            else return false;
            return true;
        }

        public void rh(string text)
        {
            if (IsLogEnabled("status")) logger.n(".log", text + ewY.s);
        }

        public void Qb(string first, string second, string[] values)
        {
        }

        /// <summary>The OpenPGP layer found the key of an encrypted layer.</summary>
        public void IA(string keyId, string algorithm)
        {
            wasEncrypted = true;
        }

        /// <summary>The OpenPGP layer found a signature.</summary>
        public void QA(string keyId, string hashAlgorithm, string algorithm)
        {
        }

        public void IW(string keyId, int status)
        {
        }

        public void WT(long bytes, int percent, int operation, bool[] cancel)
        {
        }

        public override void FireError(int code, string description)
        {
            if (owner != null) owner.FireError(code, description);
        }
    }
}
