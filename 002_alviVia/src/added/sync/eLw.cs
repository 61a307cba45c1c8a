using System;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engine's data encoder: encodes plain data (w / j) to text in a format (M) and
    /// decodes encoded text (H / Y) back (tG: 1 decode, 2 encode), in memory (Ux, Ur) or stream to
    /// stream (o source, C output; UG encodes, Ud decodes). Formats: 1 base64, 2 quoted-printable,
    /// 3 URL encoding (letters, digits and "-_.*" as they are, the rest as %XX), 8 hex, 14 base64url. Base64 is cut into lines of B characters
    /// (76 by default) unless td(true) asks for one line.
    /// </summary>
    internal sealed class eLw
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private int format;
        private int lineLength = 76;
        private bool singleLine;
        private byte[] plain = new byte[0];
        private byte[] encoded = new byte[0];
        private BSi source;
        private BSi output;

        /// <summary>An encoder for an owner (which receives no calls from it) in a context.</summary>
        public eLw(object owner, object context)
        {
        }

        /// <summary>Sets the format (see the class notes).</summary>
        public void M(int value) { format = value; }

        /// <summary>Sets the length of a base64 line (0: no breaks).</summary>
        public void B(int value) { lineLength = value; }

        /// <summary>Whether the encoded text is one line, whatever B says.</summary>
        public void td(bool value) { singleLine = value; }

        /// <summary>Sets the plain data to encode.</summary>
        public void w(byte[] data) { plain = data ?? new byte[0]; }

        /// <summary>Sets the plain data to encode: count bytes of data from offset.</summary>
        public void j(byte[] data, int offset, int count) { plain = ewa.B(data, offset, count); }

        /// <summary>Sets the encoded text to decode.</summary>
        public void H(byte[] data) { encoded = data ?? new byte[0]; }

        /// <summary>Sets the encoded text to decode: count bytes of data from offset.</summary>
        public void Y(byte[] data, int offset, int count) { encoded = ewa.B(data, offset, count); }

        /// <summary>The encoded text.</summary>
        public byte[] Ux() { return encoded; }

        /// <summary>The plain data.</summary>
        public byte[] Ur() { return plain; }

        /// <summary>Sets the stream UG / Ud read from.</summary>
        public void o(BSi stream) { source = stream; }

        /// <summary>Sets the stream UG / Ud write to.</summary>
        public void C(BSi stream) { output = stream; }

        /// <summary>Runs the coder in memory: 1 decodes (H → Ur), 2 encodes (w → Ux).</summary>
        public void tG(int direction)
        {
            if (direction == 1) plain = Decode(encoded);
            else if (direction == 2) encoded = Encode(plain);
            else throw new ewr(501, "Unknown coding direction " + direction + ".");
        }

        /// <summary>Encodes what the source stream holds into the output stream (with no source, w → Ux in memory).</summary>
        public void UG()
        {
            if (source == null)
            {
                tG(2);
                return;
            }
            byte[] result = Encode(ReadAll(source));
            output.WQ(result, 0, result.Length);
            output.Uv();
        }

        /// <summary>Decodes what the source stream holds into the output stream (with no source, H → Ur in memory).</summary>
        public void Ud()
        {
            if (source == null)
            {
                tG(1);
                return;
            }
            byte[] result = Decode(ReadAll(source));
            output.WQ(result, 0, result.Length);
            output.Uv();
        }

        private static byte[] ReadAll(BSi stream)
        {
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[8192];
            int count;
            while ((count = stream.Af(buffer, 0, buffer.Length)) > 0) all.Write(buffer, 0, count);
            return all.ToArray();
        }

        private byte[] Encode(byte[] data)
        {
            switch (format)
            {
                case 1:
                    string text = Convert.ToBase64String(data);
                    int width = singleLine || lineLength <= 0 ? int.MaxValue : lineLength;
                    StringBuilder lines = new StringBuilder();
                    for (int at = 0; at < text.Length; at += width)
                    {
                        if (at > 0) lines.Append("\r\n");
                        lines.Append(text, at, Math.Min(width, text.Length - at));
                    }
                    return Latin1.GetBytes(lines.ToString());
                case 2:
                    return exv.Encode(data, 1);
                case 3:
                    StringBuilder url = new StringBuilder();
                    foreach (byte b in data)
                    {
                        if ((b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.' || b == '*')
                            url.Append((char)b);
                        else url.Append('%').Append(b.ToString("X2"));
                    }
                    return Latin1.GetBytes(url.ToString());
                case 8:
                    return ewa.j(8, data, true);
                case 14:
                    return Latin1.GetBytes(Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
                default:
                    throw new ewr(500, "Unsupported encoding format " + format + ".");
            }
        }

        private byte[] Decode(byte[] data)
        {
            switch (format)
            {
                case 1:
                    return exv.Decode(data, 2);
                case 2:
                    return exv.Decode(data, 1);
                case 3:
                    MemoryStream plainBytes = new MemoryStream();
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (data[i] == '%' && i + 2 < data.Length && Uri.IsHexDigit((char)data[i + 1]) && Uri.IsHexDigit((char)data[i + 2]))
                        {
                            plainBytes.WriteByte(Convert.ToByte(Latin1.GetString(data, i + 1, 2), 16));
                            i += 2;
                        }
                        else plainBytes.WriteByte(data[i] == '+' ? (byte)' ' : data[i]);
                    }
                    return plainBytes.ToArray();
                case 8:
                    return ewa.w(8, data);
                case 14:
                    string text = Latin1.GetString(data).Trim().Replace('-', '+').Replace('_', '/');
                    return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
                default:
                    throw new ewr(500, "Unsupported encoding format " + format + ".");
            }
        }
    }
}
