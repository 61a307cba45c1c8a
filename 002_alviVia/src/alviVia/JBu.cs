/*
 * Parses a raw MIME message, optionally undoing its Content-Encoding first, into headers, body
 * text, a message/disposition-notification part, and the Received-Content-MIC and
 * Original-Message-ID values read from that part. When the top-level headers mention
 * multipart/signed, the protocol parameter is kept and the part searches run inside the first part
 * instead. A second constructor takes these values ready-made and only splits the header block
 * into a list. Callers walk that list by setting an index with F(int) and reading entries through
 * QB and Qn.
 */
using System;
using System.Globalization;

namespace alviVia
{
    internal sealed class JBu : Jqr
    {
        public JBu()
        {
        }

        /// <summary>
        /// Decodes by default; the internal overload lets a caller skip the Content-Encoding step.
        /// </summary>
        public JBu(string headers, byte[] content)
            : this(headers, content, true)
        {
        }

        internal JBu(string headers, byte[] content, bool decode)
        {
            // Decoding is tried only when the headers are non-empty and contain Content-Encoding;
            // if the decoder reports failure, headers and content stay as passed.
            if (decode && !JqY.bL(headers))
            {
                Joi headerList = new Joi();
                Ya.S(headerList, headers);
                hw header = Ya.Y(headerList, "Content-Encoding");
                if (header != null)
                {
                    Jae decoded = new Jae();
                    if (AsyncAs2SenderEngine.a(content, header.i(), decoded))
                    {
                        content = decoded.i();
                        // The encoding header is removed and Content-Length is set to the decoded
                        // byte count, so a body of 300 bytes after decoding gets "300" and the
                        // rebuilt header text matches the new body.
                        headerList.C(header);
                        header = Ya.Y(headerList, "Content-Length");
                        if (header != null)
                        {
                            header.C(content.Length.ToString() ?? "");
                        }
                        headers = Ya.j(headerList);
                    }
                }
            }
            this.headers = headers;
            this.content = content;
            // The MIME parser's header text and header list replace the raw values, so later steps
            // see the parsed form.
            Cr mime = new Cr(null, new object());
            mime.np(this.headers);
            mime.nA(this.content);
            mime.z();
            this.headers = mime.nJ();
            this.headerList.Clear();
            this.headerList.AddRange(mime.nM());
            // Invariant lower-casing makes the multipart/signed test case-insensitive, and it
            // matches anywhere in the header text.
            this.isSigned = this.headers.ToLower(CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) != -1;
            if (this.isSigned)
            {
                this.signatureProtocol = "";
                Joi signedHeaders = new Joi();
                Ya.S(signedHeaders, this.headers);
                string contentType = AsyncSmimeEngine.B(signedHeaders, "Content-Type");
                contentType = JqY.KW(contentType, contentType.IndexOf(";", StringComparison.Ordinal) + 1);
                Joi parameters = hd.B(contentType);
                // Scans every parameter, so if protocol appears more than once the last value
                // wins.
                for (int index = 0; index < parameters.Count; index++)
                {
                    hd parameter = (hd)parameters[index];
                    if (parameter.P("protocol"))
                    {
                        this.signatureProtocol = parameter.D();
                    }
                }
                // Reloads the parser with the first part's headers and body, so the part searches
                // below look inside the signed content rather than the outer multipart/signed
                // layer.
                ue firstPart = mime.nO(0);
                mime.np(firstPart.a());
                mime.nA(firstPart.E());
                mime.z();
            }
            // Each part goes through C(index) before any part is inspected by the searches below.
            for (int index = 0; index < mime.nV().Count; index++)
            {
                mime.C(index);
            }
            // Only the first part whose content type starts with "text/" supplies text; later
            // matches are ignored.
            for (int index = 0; index < mime.nV().Count; index++)
            {
                if (mime.nO(index).B().ToLower(CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal))
                {
                    this.text = JqY.UQ(mime.nO(index).E());
                    break;
                }
            }
            // The first message/disposition-notification part fills disposition; with none,
            // disposition keeps its initial empty value.
            for (int index = 0; index < mime.nV().Count; index++)
            {
                if (mime.nO(index).B().ToLower(CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
                {
                    this.disposition = JqY.UQ(mime.nO(index).E());
                    break;
                }
            }
            // The disposition body is itself parsed as header lines so the MIC and original
            // message id can be read from it.
            Joi dispositionHeaders = new Joi();
            Ya.S(dispositionHeaders, this.disposition);
            this.receivedMic = AsyncSmimeEngine.B(dispositionHeaders, "Received-Content-MIC");
            string messageId = AsyncSmimeEngine.B(dispositionHeaders, "Original-Message-ID");
            int start = 0;
            int end = messageId.Length;
            // Trims angle brackets: for "<abc>", which has length 5, start becomes 1 and end
            // becomes 4.
            if (messageId.StartsWith("<", StringComparison.Ordinal))
            {
                start++;
            }
            if (messageId.StartsWith("<", StringComparison.Ordinal))
            {
                end--;
            }
            this.originalMessageId = JqY.UO(messageId, start, end);
        }

        /// <summary>
        /// Builds from already-parsed values without decoding or MIME parsing; originalMessageId,
        /// isSigned and signatureProtocol keep their defaults.
        /// </summary>
        public JBu(string headers, byte[] content, string disposition, string text, string receivedMic)
        {
            this.headers = headers;
            this.content = content;
            this.disposition = disposition;
            this.text = text;
            this.receivedMic = receivedMic;
            this.ParseHeaders();
        }

        public string o()
        {
            return this.headers;
        }

        public void S(string value)
        {
            this.headers = value;
        }

        public byte[] B()
        {
            return this.content;
        }

        public void j(byte[] value)
        {
            this.content = value;
        }

        public void t(byte[] buffer, int offset, int count)
        {
            this.content = JqY.S(buffer, offset, count);
        }

        public string n()
        {
            return this.disposition;
        }

        public string t()
        {
            return this.text;
        }

        public string V()
        {
            return this.originalMessageId;
        }

        public string M()
        {
            return this.receivedMic;
        }

        public bool X()
        {
            return this.isSigned;
        }

        public string w()
        {
            return this.signatureProtocol;
        }

        public void Y(string value)
        {
            this.tag = value;
        }

        public string F()
        {
            return this.tag;
        }

        /// <summary>
        /// Valid cursor values for F(int) run from zero to this count minus one.
        /// </summary>
        public int H()
        {
            return this.headerList.Count;
        }

        public int Qo()
        {
            return this.headerIndex;
        }

        public void F(int value)
        {
            this.headerIndex = value;
        }

        /// <summary>
        /// A cursor that is negative or past the end yields an empty string instead of throwing.
        /// </summary>
        public string QB()
        {
            if (this.headerIndex >= 0 && this.headerIndex < this.headerList.Count)
            {
                return ((hw)this.headerList[this.headerIndex]).n();
            }
            return "";
        }

        public string Qn()
        {
            if (this.headerIndex >= 0 && this.headerIndex < this.headerList.Count)
            {
                // Returns i() of the entry, the same accessor the decoding step reads a header's
                // value through.
                return ((hw)this.headerList[this.headerIndex]).i();
            }
            return "";
        }

        /// <summary>
        /// Empty header text leaves the list cleared; otherwise the text is split into entries.
        /// </summary>
        private void ParseHeaders()
        {
            this.headerList.Clear();
            if (JqY.bL(this.headers))
            {
                return;
            }
            Ya.S(this.headerList, this.headers);
            return;
        }

        private string disposition = "";

        private string text = "";

        private string receivedMic = "";

        private string originalMessageId = "";

        private string headers = "";

        private byte[] content = Jqf.k;

        private string tag = "";

        private bool isSigned = false;

        private string signatureProtocol = "";

        /// <summary>
        /// Entries behind H, QB and Qn; each constructor rebuilds the list from its header text.
        /// </summary>
        private Joi headerList = new Joi();

        /// <summary>
        /// Cursor into headerList set through F(int); it is bounds-checked only when read.
        /// </summary>
        private int headerIndex = 0;
    }
}
