using System;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// A MIME message of the sync engine, built from parts (fd: a list of exv) or parsed into
    /// them. To write: add parts, set the content type (C, default multipart/mixed) and, if
    /// wanted, the boundary (S) or the whole header text (o); g() then makes the body (fO) and
    /// the header text (fh). To read: set the header text (o) and body (Y), and u() splits the
    /// body into parts (a single part when the message is not multipart). Parts made while
    /// parsing come from UT(), which a derived message overrides to make its own part class.
    /// </summary>
    internal class exY : ewY
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly Random Random = new Random();

        private Bha parts = new Bha();
        private string headers = "";
        private byte[] body = new byte[0];
        private string boundary = "";
        private string contentType = "";
        private string charset = "";
        private bool leadingCrlf = true;
        private bool unquotedBoundary;
        private bool noFolding;
        private bool mimeVersion;
        private int maxParts;

        /// <summary>A message for an owner (which receives no calls from it) in a context.</summary>
        public exY(eau owner, object context) : base(context)
        {
        }

        /// <summary>Makes a part for the parser; derived messages make their own kind.</summary>
        protected internal virtual exv UT()
        {
            return new exv(false, this);
        }

        /// <summary>The parts.</summary>
        public Bha fd()
        {
            return parts;
        }

        /// <summary>Part index.</summary>
        public exv JP(int index)
        {
            return (exv)parts[index];
        }

        /// <summary>Forgets parts, header text, body and boundary.</summary>
        public void L()
        {
            parts.Clear();
            headers = "";
            body = new byte[0];
            boundary = "";
            contentType = "";
        }

        /// <summary>Forgets parts, header text, body and boundary (as L).</summary>
        public void S()
        {
            L();
        }

        // ---- settings ----

        /// <summary>Sets the boundary (one is made up when none is set).</summary>
        public void S(string value)
        {
            boundary = value ?? "";
        }

        /// <summary>The boundary.</summary>
        public string ff()
        {
            return boundary;
        }

        /// <summary>Sets the media type written by g() (default multipart/mixed).</summary>
        public void C(string value)
        {
            contentType = value ?? "";
        }

        /// <summary>Sets the message header text (what u() parses, and what g() writes when set).</summary>
        public void o(string value)
        {
            headers = value ?? "";
        }

        /// <summary>Sets the message header text (as o).</summary>
        public void q(string value)
        {
            o(value);
        }

        /// <summary>Sets the message body u() parses.</summary>
        public void Y(byte[] value)
        {
            body = value ?? new byte[0];
        }

        /// <summary>Whether the body starts with a CRLF before the first boundary (default true).</summary>
        public void Jd(bool value)
        {
            leadingCrlf = value;
        }

        /// <summary>Whether the boundary is written without quotes.</summary>
        public void a(bool value)
        {
            unquotedBoundary = value;
        }

        /// <summary>Whether long header lines are left unfolded.</summary>
        public void P(bool value)
        {
            noFolding = value;
        }

        /// <summary>Whether g() writes a MIME-Version header.</summary>
        public void z(bool value)
        {
            mimeVersion = value;
        }

        /// <summary>Sets the charset of text parts whose Content-Type names none.</summary>
        public void Tm(string value)
        {
            charset = value ?? "";
        }

        protected internal override string TO(ewq setting)
        {
            if (setting.S("MaxParts"))
            {
                if (setting.Or()) return maxParts.ToString();
                maxParts = setting.Oh();
                return "";
            }
            return base.TO(setting);
        }

        // ---- parts by index ----

        private exv Part(int index)
        {
            while (parts.Count <= index) parts.Add(new exv());
            return (exv)parts[index];
        }

        /// <summary>Sets the data of part index.</summary>
        public void E(int index, byte[] data) { Part(index).gg(data); }

        /// <summary>Sets the media type of part index, keeping any parameters already set.</summary>
        public void w(int index, string type)
        {
            exv part = Part(index);
            string current = part.HeaderContentType();
            int semicolon = current.IndexOf(';');
            part.i(type + (semicolon < 0 ? "" : current.Substring(semicolon)));
        }

        /// <summary>Adds parameters (such as charset="utf-8") to the Content-Type of part index.</summary>
        public void L(int index, string parameters)
        {
            exv part = Part(index);
            string type = part.HeaderContentType();
            part.i((type.Length == 0 ? "text/plain" : type) + "; " + parameters);
        }

        /// <summary>Sets the transfer encoding code of part index.</summary>
        public void k(int index, int code) { Part(index).u(code); }

        /// <summary>Sets the file part index's data is read from; the part's media type and transfer encoding suit the file unless set.</summary>
        public void M(int index, string path)
        {
            exv part = Part(index);
            part.gk(path);
            string type = System.Web.MimeMapping.GetMimeMapping(path ?? "");
            if (part.HeaderContentType().Length == 0) part.i(type);
            if (part.z() == -1) part.u(type.StartsWith("text/", System.StringComparison.Ordinal) ? 3 : 2);
        }

        /// <summary>Sets the Content-ID of part index.</summary>
        public void j(int index, string id) { Part(index).S(id); }

        /// <summary>Sets the Content-Disposition of part index.</summary>
        public void n(int index, string value) { Part(index).R(value); }

        /// <summary>Takes the headers of part index from header text (a nested multipart's, for instance).</summary>
        public void q(int index, string headerText) { Part(index).SetHeaders(headerText); }

        /// <summary>Decodes part index now, writing its data to the part's output stream when it has one.</summary>
        public void t(int index)
        {
            exv part = JP(index);
            byte[] data = part.ca();
            if (part.hn() != null)
            {
                part.hn().WQ(data, 0, data.Length);
                part.hn().Uv();
            }
        }

        // ---- writing ----

        /// <summary>Writes the parts: the body (fO) and the header text (fh).</summary>
        public void g()
        {
            if (boundary.Length == 0)
                boundary = "boundary" + Random.Next(0x10000000).ToString("x7") + DateTime.UtcNow.Ticks.ToString("x");
            MemoryStream output = new MemoryStream();
            if (leadingCrlf) Write(output, "\r\n");
            foreach (exv part in parts)
            {
                Write(output, "--" + boundary + "\r\n");
                string partHeaders = part.HeaderText(!noFolding);
                if (charset.Length > 0 && part.F().StartsWith("text/", StringComparison.OrdinalIgnoreCase)
                    && exP.g(exP.B(part.HeaderContentType()), "charset") == null)
                    partHeaders = partHeaders.Replace("Content-Type: " + part.HeaderContentType(), "Content-Type: " + part.HeaderContentType() + "; charset=\"" + charset + "\"");
                Write(output, partHeaders + "\r\n");
                byte[] data = part.Encoded();
                output.Write(data, 0, data.Length);
                Write(output, "\r\n");
            }
            Write(output, "--" + boundary + "--\r\n");
            body = output.ToArray();
            if (headers.Length == 0)
            {
                string quote = unquotedBoundary ? "" : "\"";
                string line = "Content-Type: " + (contentType.Length > 0 ? contentType : "multipart/mixed") + "; boundary=" + quote + boundary + quote;
                if (!noFolding && line.Length > 76) line = line.Replace("; ", ";\r\n\t");
                headers = (mimeVersion ? "MIME-Version: 1.0\r\n" : "") + line + "\r\n";
            }
        }

        /// <summary>Writes the message body to a stream (after g()).</summary>
        public void L(BSi stream)
        {
            g();
            stream.WQ(body, 0, body.Length);
            stream.Uv();
        }

        /// <summary>The body.</summary>
        public byte[] fO()
        {
            return body;
        }

        /// <summary>The header text.</summary>
        public string fh()
        {
            return headers;
        }

        /// <summary>The headers, as etz.</summary>
        public Bha fX()
        {
            Bha list = new Bha();
            eLh.n(list, headers);
            return list;
        }

        /// <summary>The full Content-Type value of the message.</summary>
        public string fv()
        {
            Bha list = fX();
            return eLh.S(list, "Content-Type");
        }

        /// <summary>The media type of the message, without parameters.</summary>
        public string fe()
        {
            string type = fv();
            int semicolon = type.IndexOf(';');
            return (semicolon < 0 ? type : type.Substring(0, semicolon)).Trim();
        }

        // ---- reading ----

        /// <summary>Parses the message whose body is in the file that the text set with Y names (UTF-8).</summary>
        public void t()
        {
            body = File.ReadAllBytes(Encoding.UTF8.GetString(body));
            u();
        }

        /// <summary>
        /// Splits the body into parts at the boundary the Content-Type names; a body that is not
        /// multipart becomes one part with the message's headers.
        /// </summary>
        /// <summary>The most parts read (0: no limit).</summary>
        public int M()
        {
            return maxParts;
        }

        public void g(int value)
        {
            maxParts = value;
        }

        public void u()
        {
            parts.Clear();
            if (string.IsNullOrEmpty(headers))
            {
                // a whole message given as the body: its header block comes off the front
                int end = edB.H(body, ewY.c);
                if (end > 0 && eor.F(ewa.B(body, 0, end), true))
                {
                    headers = Latin1.GetString(body, 0, end + 2);
                    body = ewa.B(body, end + 4, body.Length - end - 4);
                }
            }
            string type = fv();
            string named = exP.g(exP.B(type), "boundary");
            if (!fe().StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(named))
            {
                exv single = UT();
                single.SetHeaders(headers);
                single.SetRaw(body);
                parts.Add(single);
                return;
            }
            boundary = named;
            byte[] mark = Latin1.GetBytes("--" + boundary);
            int at = Find(body, mark, 0);
            if (at < 0) throw new ewr(3005, "The MIME boundary was not found in the message body.");
            while (true)
            {
                int lineEnd = Find(body, new byte[] { 10 }, at + mark.Length);
                if (at + mark.Length + 1 < body.Length && body[at + mark.Length] == '-' && body[at + mark.Length + 1] == '-') break;
                if (lineEnd < 0) break;
                int start = lineEnd + 1;
                int next = Find(body, mark, start);
                if (next < 0) next = body.Length;
                int end = next;
                if (end > start && body[end - 1] == 10) end--;
                if (end > start && body[end - 1] == 13) end--;
                AddPart(start, Math.Max(start, end));
                if (next >= body.Length || (maxParts > 0 && parts.Count >= maxParts)) break;
                at = next;
            }
        }

        private void AddPart(int start, int end)
        {
            int split = -1, skip = 0;
            for (int i = start; i < end && split < 0; i++)
            {
                if (body[i] != 10) continue;
                if (i + 1 < end && body[i + 1] == 10) { split = i; skip = 2; }
                else if (i + 2 < end && body[i + 1] == 13 && body[i + 2] == 10) { split = i; skip = 3; }
            }
            exv part = UT();
            if (start < end && (body[start] == 13 || body[start] == 10))
            {
                // No headers: the blank line comes first.
                int bodyStart = start + (body[start] == 13 ? 2 : 1);
                part.SetHeaders("");
                part.SetRaw(Slice(Math.Min(bodyStart, end), end));
            }
            else if (split < 0)
            {
                part.SetHeaders(Latin1.GetString(body, start, end - start));
                part.SetRaw(new byte[0]);
            }
            else
            {
                part.SetHeaders(Latin1.GetString(body, start, split - start));
                part.SetRaw(Slice(Math.Min(split + skip, end), end));
            }
            parts.Add(part);
        }

        private byte[] Slice(int start, int end)
        {
            byte[] slice = new byte[end - start];
            Array.Copy(body, start, slice, 0, slice.Length);
            return slice;
        }

        private static int Find(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(from, 0); i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k]) k++;
                if (k == pattern.Length) return i;
            }
            return -1;
        }

        private static void Write(MemoryStream output, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }
    }
}
