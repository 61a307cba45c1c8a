using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Static string and byte helpers of the sync engine: Java-style substrings, case-blind
    /// comparison, text/byte conversions (single-byte Latin-1 for protocol text, UTF-8 for content,
    /// or a named charset), hex and base64, big-endian numbers, splitting and joining.
    /// </summary>
    internal static class ewa
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly Encoding Utf8 = new UTF8Encoding(false);
        private static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        /// <summary>The engine's single-byte encoding (ISO-8859-1): one byte per char, both ways.</summary>
        public static Encoding i()
        {
            return Latin1;
        }

        // ---- strings ----

        /// <summary>True for null or "".</summary>
        public static bool lP(string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>Case-blind equality; two nulls are equal.</summary>
        public static bool UT(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Ordinal comparison: negative, 0 or positive.</summary>
        public static int UL(string a, string b)
        {
            return string.CompareOrdinal(a, b);
        }

        /// <summary>The part of s from start up to (not including) end.</summary>
        public static string Bl(string s, int start, int end)
        {
            return s.Substring(start, end - start);
        }

        /// <summary>The part of s from start to its end.</summary>
        public static string UM(string s, int start)
        {
            return s.Substring(start);
        }

        /// <summary>The text, "" for null.</summary>
        public static string o(string s)
        {
            return s ?? "";
        }

        /// <summary>A new random identifier (a GUID in its dashed form).</summary>
        public static string q()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>Splits s at each sep; empty fields are kept when keepEmpty, and trimmed when trim.</summary>
        public static string[] M(string s, string sep, bool keepEmpty, bool trim)
        {
            List<string> parts = new List<string>();
            foreach (string part in s.Split(new string[] { sep }, StringSplitOptions.None))
            {
                string p = trim ? part.Trim() : part;
                if (keepEmpty || p.Length > 0) parts.Add(p);
            }
            return parts.ToArray();
        }

        /// <summary>Splits s at each sep, keeping empty fields; trimmed when trim.</summary>
        public static string[] q(string s, string sep, bool trim)
        {
            return M(s, sep, true, trim);
        }

        /// <summary>Splits s at each sep, as it stands.</summary>
        public static string[] Uw(string s, string sep)
        {
            return M(s, sep, true, false);
        }

        /// <summary>Joins the parts with sep between them.</summary>
        public static string bS(string[] parts, string sep)
        {
            return string.Join(sep, parts);
        }

        /// <summary>The value of the named header in a block of "Name: value" lines ("" if absent); folded lines are joined.</summary>
        public static string S(string headers, string name)
        {
            if (headers == null) return "";
            string[] lines = headers.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon <= 0 || !UT(lines[i].Substring(0, colon).Trim(), name)) continue;
                StringBuilder value = new StringBuilder(lines[i].Substring(colon + 1).Trim());
                while (i + 1 < lines.Length && lines[i + 1].Length > 0 && (lines[i + 1][0] == ' ' || lines[i + 1][0] == '\t'))
                    value.Append(' ').Append(lines[++i].Trim());
                return value.ToString();
            }
            return "";
        }

        /// <summary>Decodes text by format: 3 = URL escapes (%XX, read as UTF-8).</summary>
        public static string Y(int format, string s)
        {
            if (format == 3) return Uri.UnescapeDataString(s);
            throw new ewr(2, "Unsupported encoding format: " + format);
        }

        // ---- numbers ----

        /// <summary>The char of a text builder at index.</summary>
        public static char Ud(BSL text, int index)
        {
            return text[index];
        }

        /// <summary>The integer in s.</summary>
        public static int Bo(string s)
        {
            return int.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>The long integer in s.</summary>
        public static long BK(string s)
        {
            return long.Parse(s.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>The long integer in s written in the given radix (2, 8, 10 or 16).</summary>
        public static long UK(string s, int radix)
        {
            return Convert.ToInt64(s.Trim(), radix);
        }

        /// <summary>The hex number in s.</summary>
        public static long lB(string hex)
        {
            return long.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>The value of a two-digit hex pair.</summary>
        public static int BZ(string pair)
        {
            return int.Parse(pair, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>value in lower-case hex digits.</summary>
        public static string Bx(int value)
        {
            return value.ToString("x", CultureInfo.InvariantCulture);
        }

        /// <summary>The big-endian unsigned number in length bytes of data at offset.</summary>
        public static int F(byte[] data, int offset, int length)
        {
            return P(data, offset, length);
        }

        /// <summary>The big-endian number in length bytes of data at offset.</summary>
        public static int P(byte[] data, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++) value = (value << 8) | data[offset + i];
            return value;
        }

        /// <summary>The big-endian 32-bit number at offset.</summary>
        public static int Up(byte[] data, int offset)
        {
            return P(data, offset, 4);
        }

        /// <summary>Writes value big-endian into length bytes of data at offset.</summary>
        public static void cn(long value, byte[] data, int offset, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                data[offset + i] = (byte)value;
                value >>= 8;
            }
        }

        // ---- bytes ----

        /// <summary>A copy of data (null stays null).</summary>
        public static byte[] j(byte[] data)
        {
            return data == null ? null : (byte[])data.Clone();
        }

        /// <summary>A copy of length bytes of data from offset.</summary>
        public static byte[] B(byte[] data, int offset, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, offset, part, 0, length);
            return part;
        }

        /// <summary>Reverses data in place (byte order).</summary>
        public static void lt(byte[] data)
        {
            Array.Reverse(data);
        }

        /// <summary>Byte-for-byte equality; two nulls are equal.</summary>
        public static bool US(byte[] a, byte[] b)
        {
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }

        /// <summary>Byte-for-byte equality.</summary>
        public static bool UO(byte[] a, byte[] b)
        {
            return US(a, b);
        }

        // ---- text and bytes ----

        /// <summary>Text to bytes, one byte per char (ISO-8859-1); null stays null.</summary>
        public static byte[] BU(string s)
        {
            return s == null ? null : Latin1.GetBytes(s);
        }

        /// <summary>Bytes to text, one char per byte (ISO-8859-1); null stays null.</summary>
        public static string Bq(byte[] data)
        {
            return data == null ? null : Latin1.GetString(data);
        }

        /// <summary>length bytes from offset to text, one char per byte.</summary>
        public static string BV(byte[] data, int offset, int length)
        {
            return Latin1.GetString(data, offset, length);
        }

        /// <summary>length bytes from offset to text, one char per byte.</summary>
        public static string Bj(byte[] data, int offset, int length)
        {
            return Latin1.GetString(data, offset, length);
        }

        /// <summary>The bytes from start up to (not including) end to text, one char per byte.</summary>
        public static string Bo(byte[] data, int start, int end)
        {
            return Latin1.GetString(data, start, end - start);
        }

        /// <summary>Text to UTF-8 bytes; null stays null.</summary>
        public static byte[] By(string s)
        {
            return s == null ? null : Utf8.GetBytes(s);
        }

        /// <summary>Text to UTF-8 bytes; null stays null.</summary>
        public static byte[] Bh(string s)
        {
            return s == null ? null : Utf8.GetBytes(s);
        }

        /// <summary>
        /// UTF-8 bytes to text; null stays null. Bytes that are not UTF-8 (a certificate blob the AS2 profile
        /// manager saves) come back as their base64, the encoded text a certificate store is read back from.
        /// </summary>
        public static string Br(byte[] data)
        {
            if (data == null) return null;
            try { return StrictUtf8.GetString(data); }
            catch (DecoderFallbackException) { return Convert.ToBase64String(data); }
        }

        /// <summary>UTF-8 bytes to text; null stays null.</summary>
        public static string Bg(byte[] data)
        {
            return data == null ? null : Utf8.GetString(data);
        }

        /// <summary>Text to bytes in the named charset (UTF-8 when none is named).</summary>
        public static byte[] UF(string s, string charset)
        {
            return Charset(charset).GetBytes(s);
        }

        /// <summary>Bytes to text in the named charset (UTF-8 when none is named).</summary>
        public static string Uv(byte[] data, string charset)
        {
            return Charset(charset).GetString(data);
        }

        private static Encoding Charset(string charset)
        {
            return lP(charset) ? Utf8 : Encoding.GetEncoding(charset.Trim());
        }

        // ---- hex ----

        /// <summary>data as lower-case hex text.</summary>
        public static string Bt(byte[] data)
        {
            StringBuilder hex = new StringBuilder(data.Length * 2);
            foreach (byte b in data) hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            return hex.ToString();
        }

        /// <summary>The bytes that hex text stands for.</summary>
        public static byte[] Bs(string hex)
        {
            return w(8, Latin1.GetBytes(hex));
        }

        /// <summary>True when data is non-empty hex text of even length.</summary>
        public static bool Be(byte[] data)
        {
            if (data == null || data.Length == 0 || data.Length % 2 != 0) return false;
            foreach (byte b in data) if (HexValue(b) < 0) return false;
            return true;
        }

        private static int HexValue(int c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }

        // ---- encodings by format code: 8 = hex ----

        /// <summary>Encodes data by format (8 = hex, lower case).</summary>
        public static byte[] j(int format, byte[] data)
        {
            return C(format, data, 0, data.Length, false);
        }

        /// <summary>Encodes data by format (8 = hex); upper-case digits when upper.</summary>
        public static byte[] j(int format, byte[] data, bool upper)
        {
            return C(format, data, 0, data.Length, upper);
        }

        /// <summary>Encodes length bytes of data from offset by format (8 = hex); upper-case digits when upper.</summary>
        public static byte[] C(int format, byte[] data, int offset, int length, bool upper)
        {
            if (format != 8) throw new ewr(2, "Unsupported encoding format: " + format);
            string digits = upper ? "0123456789ABCDEF" : "0123456789abcdef";
            byte[] hex = new byte[length * 2];
            for (int i = 0; i < length; i++)
            {
                hex[2 * i] = (byte)digits[data[offset + i] >> 4];
                hex[2 * i + 1] = (byte)digits[data[offset + i] & 15];
            }
            return hex;
        }

        /// <summary>Decodes data by format (8 = hex; an odd last digit is dropped).</summary>
        public static byte[] w(int format, byte[] data)
        {
            if (format != 8) throw new ewr(2, "Unsupported encoding format: " + format);
            byte[] bytes = new byte[data.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int hi = HexValue(data[2 * i]), lo = HexValue(data[2 * i + 1]);
                if (hi < 0 || lo < 0) throw new ewr(2, "Invalid hex digit.");
                bytes[i] = (byte)(hi << 4 | lo);
            }
            return bytes;
        }

        // ---- base64 ----

        /// <summary>data as base64 text.</summary>
        public static string g(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>The bytes that base64 text stands for.</summary>
        public static byte[] t(string base64)
        {
            return Convert.FromBase64String(base64);
        }

        /// <summary>data as base64 bytes, in 76-character lines when lineBreaks.</summary>
        public static byte[] C(byte[] data, bool lineBreaks)
        {
            return n(data, 0, data.Length, lineBreaks);
        }

        /// <summary>length bytes of data from offset as base64 bytes, in 76-character lines when lineBreaks.</summary>
        public static byte[] n(byte[] data, int offset, int length, bool lineBreaks)
        {
            return Latin1.GetBytes(Convert.ToBase64String(data, offset, length,
                lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
        }

        /// <summary>The bytes that base64 bytes stand for (white space ignored).</summary>
        public static byte[] P(byte[] base64)
        {
            return Convert.FromBase64String(Latin1.GetString(base64));
        }

        /// <summary>DER bytes wrapped as PEM text (bytes) under the given label.</summary>
        public static byte[] UU(byte[] der, string label)
        {
            return Latin1.GetBytes("-----BEGIN " + label + "-----\r\n"
                + Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks)
                + "\r\n-----END " + label + "-----\r\n");
        }
    }
}
