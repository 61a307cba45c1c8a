using System;
using System.Collections;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// One body part of a MIME message (see exY) in the sync engine: its headers, and its data,
    /// held in memory, read from a stream (gb) or from a file (gk). Content-Type (i / F),
    /// Content-Transfer-Encoding (u: 0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary, -1
    /// none written), Content-ID (S / a), Content-Disposition (R / S()) and the file name and name
    /// parameters have their own members; any other header (Content-Description, -Location, ...)
    /// is kept in order in n(). A parsed part keeps its body as it came and decodes it on demand (ca).
    /// </summary>
    internal class exv : ede
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        protected exY owner;
        /// <summary>Whether the data is held in memory (false when it lives in the file vuh / cj names).</summary>
        protected bool vul = true;
        /// <summary>The file name of the part (the filename parameter of Content-Disposition).</summary>
        protected string vuh = "";
        /// <summary>The Content-Location of the part.</summary>
        protected string vui = "";

        private string contentType = "";
        private string name = "";
        private string contentId = "";
        private string disposition = "";
        private int encoding = -1;
        private Bha others = new Bha();
        private byte[] data;
        private byte[] raw;
        private string rawEncoding = "";
        private BSi input;
        private BSi output;
        private string dataFile = "";

        public exv()
        {
        }

        /// <summary>A part made by a message while it parses (see exY.UT).</summary>
        public exv(bool inMemory, exY owner)
        {
            this.owner = owner;
        }

        /// <summary>A part with the given header text, transfer encoding and data.</summary>
        /// <summary>
        /// A part with the given header text, transfer encoding and data. When the header text
        /// names a Content-Transfer-Encoding, the data is taken as already in it and written as it is.
        /// </summary>
        public exv(string headers, int encoding, byte[] data)
        {
            SetHeaders(headers);
            if (rawEncoding.Length > 0) SetRaw(data ?? new byte[0]);
            else
            {
                this.encoding = encoding;
                this.data = data ?? new byte[0];
            }
        }

        /// <summary>A part with the given header text and data, written as it is.</summary>
        public exv(string headers, byte[] data) : this(headers, -1, data)
        {
        }

        /// <summary>A part whose data is read from a stream when the message is written.</summary>
        public exv(BSi data)
        {
            input = data;
        }

        // ---- headers ----

        /// <summary>Sets the Content-Type (with any parameters).</summary>
        public void i(string value)
        {
            contentType = value ?? "";
        }

        /// <summary>The media type of Content-Type, without parameters.</summary>
        public string F()
        {
            int semicolon = contentType.IndexOf(';');
            return (semicolon < 0 ? contentType : contentType.Substring(0, semicolon)).Trim();
        }

        /// <summary>Sets the transfer encoding code (see the class notes).</summary>
        public void u(int code)
        {
            encoding = code;
        }

        /// <summary>The transfer encoding code.</summary>
        public int z()
        {
            return encoding;
        }

        /// <summary>The Content-Type with its parameters (Btr takes a part's boundary and start from it).</summary>
        public string M()
        {
            return contentType;
        }

        /// <summary>The transfer encoding code the data is written in: for data read from a file (gk), the file's (gJ) when none is set.</summary>
        private int WrittenEncoding()
        {
            return encoding == -1 && rawEncoding.Length == 0 && !vul ? EncodingCode(gJ(dataFile)[1]) : encoding;
        }

        /// <summary>The Content-Transfer-Encoding value ("" when none is written).</summary>
        private string TransferEncoding()
        {
            switch (WrittenEncoding())
            {
                case 0: return "7bit";
                case 1: return "quoted-printable";
                case 2: return "base64";
                case 3: return "8bit";
                case 4: return "binary";
                default: return rawEncoding;
            }
        }

        /// <summary>Sets the Content-ID.</summary>
        public void S(string value)
        {
            contentId = value ?? "";
        }

        /// <summary>The Content-ID.</summary>
        public string a()
        {
            return contentId;
        }

        /// <summary>Sets the Content-Description ("" removes it).</summary>
        public void a(string value)
        {
            SetOther("Content-Description", value);
        }

        /// <summary>Sets the Content-Location ("" removes it).</summary>
        public void n(string value)
        {
            vui = value ?? "";
            SetOther("Content-Location", vui);
        }

        /// <summary>Sets the Content-Disposition (such as "attachment" or "inline").</summary>
        public void R(string value)
        {
            disposition = value ?? "";
        }

        /// <summary>The Content-Disposition.</summary>
        public string S()
        {
            return disposition;
        }

        /// <summary>Sets the file name (the filename parameter of Content-Disposition).</summary>
        public virtual void vQ(string fileName)
        {
            vuh = fileName ?? "";
        }

        /// <summary>The file name.</summary>
        public virtual string UO()
        {
            return vuh;
        }

        /// <summary>Sets the name (the name parameter of Content-Type).</summary>
        public virtual void OI(string value)
        {
            name = value ?? "";
        }

        /// <summary>The name.</summary>
        public string ci()
        {
            return name;
        }

        /// <summary>The headers other than Content-Type, -Transfer-Encoding, -ID and -Disposition, as etz in order.</summary>
        public Bha n()
        {
            return others;
        }

        /// <summary>The part's header text, each header on its own CRLF-ended line.</summary>
        public string cS()
        {
            return HeaderText(true);
        }

        /// <summary>The Content-Type as set, with its parameters.</summary>
        internal string HeaderContentType()
        {
            return contentType;
        }

        internal string HeaderText(bool fold)
        {
            StringBuilder text = new StringBuilder();
            string type = contentType.Length == 0 && !vul ? gJ(dataFile)[0] : contentType;
            if (name.Length > 0 && exP.g(exP.B(type), "name") == null) type += "; name=\"" + name + "\"";
            if (type.Length > 0) Line(text, "Content-Type", type, fold);
            if (TransferEncoding().Length > 0) Line(text, "Content-Transfer-Encoding", TransferEncoding(), fold);
            if (contentId.Length > 0) Line(text, "Content-ID", contentId, fold);
            string disp = disposition;
            if (vuh.Length > 0 && disp.Length > 0 && exP.g(exP.B(disp), "filename") == null) disp += "; filename=\"" + Path.GetFileName(vuh) + "\"";
            if (disp.Length > 0) Line(text, "Content-Disposition", disp, fold);
            foreach (etz header in others) Line(text, header.j(), header.Y(), fold);
            return text.ToString();
        }

        private static void Line(StringBuilder text, string headerName, string value, bool fold)
        {
            string line = headerName.Length > 0 ? headerName + ": " + value : value;
            if (fold && line.Length > 76)
                line = line.Replace("; ", ";\r\n\t");
            text.Append(line).Append("\r\n");
        }

        private void SetOther(string headerName, string value)
        {
            etz header = eLh.E(others, headerName);
            if (string.IsNullOrEmpty(value))
            {
                if (header != null) others.Remove(header);
            }
            else if (header != null) header.P(value);
            else others.Add(new etz(headerName, value));
        }

        /// <summary>Takes the part's headers from header text: the known ones to their members, the rest to n().</summary>
        internal void SetHeaders(string headers)
        {
            Bha list = new Bha();
            eLh.n(list, headers ?? "");
            others = new Bha();
            foreach (etz header in list)
            {
                string key = header.j().ToLowerInvariant();
                if (key == "content-type")
                {
                    contentType = header.Y();
                    string value = exP.g(exP.B(contentType), "name");
                    if (value != null) name = value;
                }
                else if (key == "content-transfer-encoding")
                {
                    rawEncoding = header.Y().Trim();
                    encoding = EncodingCode(rawEncoding);
                }
                else if (key == "content-id") contentId = header.Y();
                else if (key == "content-disposition")
                {
                    disposition = header.Y();
                    string value = exP.g(exP.B(disposition), "filename");
                    if (value != null) vuh = value;
                }
                else
                {
                    if (key == "content-location") vui = header.Y();
                    others.Add(header);
                }
            }
        }

        private static int EncodingCode(string value)
        {
            switch (value.ToLowerInvariant())
            {
                case "7bit": return 0;
                case "quoted-printable": return 1;
                case "base64": return 2;
                case "8bit": return 3;
                case "binary": return 4;
                default: return -1;
            }
        }

        // ---- data ----

        /// <summary>Sets the data.</summary>
        public void gg(byte[] value)
        {
            data = value ?? new byte[0];
            raw = null;
            vul = true;
        }

        /// <summary>Sets the data to length bytes of value from offset.</summary>
        public void Y(byte[] value, int offset, int length)
        {
            byte[] copy = new byte[length];
            Array.Copy(value, offset, copy, 0, length);
            gg(copy);
        }

        /// <summary>Sets the stream the data is read from when the message is written.</summary>
        public void gb(BSi stream)
        {
            input = stream;
        }

        /// <summary>The stream the data is read from.</summary>
        public BSi hh()
        {
            return input;
        }

        /// <summary>Sets the stream decoded data is written to (see exY.t).</summary>
        public void gd(BSi stream)
        {
            output = stream;
        }

        /// <summary>The stream decoded data is written to.</summary>
        public BSi hn()
        {
            return output;
        }

        /// <summary>Sets the file the data is read from; its name becomes the part's file name when none is set, and its type and transfer encoding (gJ) are written when none are set.</summary>
        public void gk(string path)
        {
            dataFile = path ?? "";
            vul = dataFile.Length == 0;
            if (vuh.Length == 0) vuh = dataFile;
        }

        /// <summary>Sets the file the data is read from (as gk).</summary>
        public void L(string path)
        {
            gk(path);
        }

        /// <summary>Reads the data from a file now; with useName the file's name becomes the part's file name.</summary>
        public void R(string path, bool useName)
        {
            gg(File.ReadAllBytes(path));
            if (useName) vuh = Path.GetFileName(path);
        }

        /// <summary>
        /// The file that holds the data: the one set with gk, or else a new temporary file the
        /// decoded data is written to.
        /// </summary>
        public string cj()
        {
            if (dataFile.Length == 0)
            {
                Bhq file = Bhq.o("mime", ".dat");
                File.WriteAllBytes(file.hI(), ca());
                dataFile = file.hI();
            }
            return dataFile;
        }

        /// <summary>The data, decoded from its transfer encoding when the part was parsed.</summary>
        public byte[] ca()
        {
            if (data == null)
            {
                if (raw != null) data = Decode(raw, encoding);
                else if (input != null) data = ReadAll(input);
                else if (dataFile.Length > 0) data = File.ReadAllBytes(dataFile);
                else data = new byte[0];
            }
            return data;
        }

        /// <summary>Keeps the body of a parsed part as it came; ca() decodes it.</summary>
        internal void SetRaw(byte[] body)
        {
            raw = body;
            data = null;
        }

        /// <summary>The body as written into a message: the data in the part's transfer encoding.</summary>
        internal byte[] Encoded()
        {
            if (raw != null && data == null) return raw;
            return Encode(ca(), WrittenEncoding());
        }

        private static byte[] ReadAll(BSi stream)
        {
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[8192];
            int count;
            while ((count = stream.Af(buffer, 0, buffer.Length)) > 0) all.Write(buffer, 0, count);
            return all.ToArray();
        }

        internal static byte[] Encode(byte[] value, int code)
        {
            if (code == 2) return Latin1.GetBytes(Convert.ToBase64String(value, Base64FormattingOptions.InsertLineBreaks));
            if (code != 1) return value;
            StringBuilder text = new StringBuilder();
            int lineLength = 0;
            for (int i = 0; i < value.Length; i++)
            {
                byte b = value[i];
                if (b == 13 && i + 1 < value.Length && value[i + 1] == 10)
                {
                    text.Append("\r\n");
                    lineLength = 0;
                    i++;
                    continue;
                }
                bool lineEnd = i + 1 == value.Length || value[i + 1] == 13;
                string piece = (b >= 33 && b <= 126 && b != 61) || ((b == 32 || b == 9) && !lineEnd)
                    ? ((char)b).ToString() : "=" + b.ToString("X2");
                if (lineLength + piece.Length > 75)
                {
                    text.Append("=\r\n");
                    lineLength = 0;
                }
                text.Append(piece);
                lineLength += piece.Length;
            }
            return Latin1.GetBytes(text.ToString());
        }

        internal static byte[] Decode(byte[] value, int code)
        {
            if (code == 2)
            {
                StringBuilder base64 = new StringBuilder();
                foreach (byte b in value) if (!char.IsWhiteSpace((char)b)) base64.Append((char)b);
                return Convert.FromBase64String(base64.ToString());
            }
            if (code != 1) return value;
            MemoryStream plain = new MemoryStream();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] != '=')
                {
                    plain.WriteByte(value[i]);
                    continue;
                }
                if (i + 2 < value.Length && value[i + 1] == 13 && value[i + 2] == 10) { i += 2; continue; }
                if (i + 1 < value.Length && value[i + 1] == 10) { i += 1; continue; }
                if (i + 2 < value.Length && Uri.IsHexDigit((char)value[i + 1]) && Uri.IsHexDigit((char)value[i + 2]))
                {
                    plain.WriteByte((byte)Convert.ToInt32(Latin1.GetString(value, i + 1, 2), 16));
                    i += 2;
                }
                else plain.WriteByte(value[i]);
            }
            return plain.ToArray();
        }

        /// <summary>The media type and transfer encoding for a file, from its extension: {type, encoding}.</summary>
        public static string[] gJ(string fileName)
        {
            string extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
            switch (extension)
            {
                case ".txt": case ".edi": case ".x12": case ".edifact": return new[] { "text/plain", "7bit" };
                case ".htm": case ".html": return new[] { "text/html", "quoted-printable" };
                case ".xml": return new[] { "application/xml", "7bit" };
                case ".css": return new[] { "text/css", "quoted-printable" };
                case ".csv": return new[] { "text/csv", "7bit" };
                case ".json": return new[] { "application/json", "7bit" };
                case ".gif": return new[] { "image/gif", "base64" };
                case ".jpg": case ".jpeg": return new[] { "image/jpeg", "base64" };
                case ".png": return new[] { "image/png", "base64" };
                case ".bmp": return new[] { "image/bmp", "base64" };
                case ".pdf": return new[] { "application/pdf", "base64" };
                case ".zip": return new[] { "application/zip", "base64" };
                case ".p7m": return new[] { "application/pkcs7-mime", "base64" };
                case ".p7s": return new[] { "application/pkcs7-signature", "base64" };
                default: return new[] { "application/octet-stream", "base64" };
            }
        }

        /// <summary>The charset named in the Content-Type (null when none is).</summary>
        public override string Od()
        {
            return exP.g(exP.B(contentType), "charset");
        }

        public override object Clone()
        {
            exv copy = (exv)MemberwiseClone();
            copy.others = new Bha();
            foreach (etz header in others) copy.others.Add(new etz(header.j(), header.Y()));
            return copy;
        }
    }
}
