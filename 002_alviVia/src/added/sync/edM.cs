using System;
using System.Globalization;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engine's growable byte string (twin of the async JoP). It holds bytes; text goes in
    /// and out one char per byte (ISO-8859-1), so binary data survives a round trip through j() and E().
    /// </summary>
    internal sealed class edM
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private byte[] data = new byte[16];
        private int length;

        private void Ensure(int size)
        {
            if (size > data.Length)
            {
                byte[] grown = new byte[Math.Max(size, data.Length * 2)];
                Buffer.BlockCopy(data, 0, grown, 0, length);
                data = grown;
            }
        }

        private void Append(byte[] bytes, int offset, int count)
        {
            if (bytes == null || count <= 0) return;
            Ensure(length + count);
            Buffer.BlockCopy(bytes, offset, data, length, count);
            length += count;
        }

        private void Set(byte[] bytes, int offset, int count)
        {
            length = 0;
            Append(bytes, offset, count);
        }

        private static byte[] Bytes(string text)
        {
            return text == null ? new byte[0] : Latin1.GetBytes(text);
        }

        // ---- content as a whole ----

        /// <summary>Length in bytes.</summary>
        public int n()
        {
            return length;
        }

        /// <summary>Empties the buffer.</summary>
        public void k()
        {
            length = 0;
        }

        /// <summary>The content as text.</summary>
        public string j()
        {
            return Latin1.GetString(data, 0, length);
        }

        public override string ToString()
        {
            return j();
        }

        /// <summary>A copy of the content, exactly n() bytes long.</summary>
        public byte[] Y()
        {
            byte[] copy = new byte[length];
            Buffer.BlockCopy(data, 0, copy, 0, length);
            return copy;
        }

        /// <summary>The bytes from offset to the end.</summary>
        public byte[] aO(int offset)
        {
            byte[] copy = new byte[length - offset];
            Buffer.BlockCopy(data, offset, copy, 0, copy.Length);
            return copy;
        }

        /// <summary>The text from offset to the end.</summary>
        public string ay(int offset)
        {
            return Latin1.GetString(data, offset, length - offset);
        }

        /// <summary>The char (byte) at index.</summary>
        public char aI(int index)
        {
            return (char)data[index];
        }

        /// <summary>Sets the char (byte) at index.</summary>
        public void D(int index, char value)
        {
            data[index] = (byte)value;
        }

        /// <summary>The text held, read as a decimal integer; 0 when it is not one.</summary>
        public int V()
        {
            int value;
            return int.TryParse(j().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        // ---- set ----

        /// <summary>Sets the content to text.</summary>
        public void E(string text)
        {
            byte[] bytes = Bytes(text);
            Set(bytes, 0, bytes.Length);
        }

        /// <summary>Sets the content to bytes.</summary>
        public void B(byte[] bytes)
        {
            Set(bytes, 0, bytes == null ? 0 : bytes.Length);
        }

        /// <summary>Sets the content to the first count bytes of bytes.</summary>
        public void F(byte[] bytes, int count)
        {
            Set(bytes, 0, count);
        }

        /// <summary>Sets the content to the first count chars of text.</summary>
        public void V(string text, int count)
        {
            byte[] bytes = Bytes(text);
            Set(bytes, 0, Math.Min(count, bytes.Length));
        }

        /// <summary>Sets the content to a copy of other's.</summary>
        public void ag(edM other)
        {
            Set(other.data, 0, other.length);
        }

        // ---- append ----

        /// <summary>Appends text.</summary>
        public void M(string text)
        {
            byte[] bytes = Bytes(text);
            Append(bytes, 0, bytes.Length);
        }

        /// <summary>Appends the first count chars of text.</summary>
        public void t(string text, int count)
        {
            byte[] bytes = Bytes(text);
            Append(bytes, 0, Math.Max(0, Math.Min(count, bytes.Length)));
        }

        /// <summary>Appends all of bytes.</summary>
        public void a(byte[] bytes)
        {
            if (bytes != null) Append(bytes, 0, bytes.Length);
        }

        /// <summary>Appends the first count bytes of bytes.</summary>
        public void i(byte[] bytes, int count)
        {
            Append(bytes, 0, count);
        }

        /// <summary>Appends one byte (the low 8 bits of value).</summary>
        public void aa(int value)
        {
            Ensure(length + 1);
            data[length++] = (byte)value;
        }

        /// <summary>Appends one char.</summary>
        public void aM(char value)
        {
            aa(value);
        }

        /// <summary>Appends a number in decimal.</summary>
        public void S(int value)
        {
            M(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Appends a number in decimal.</summary>
        public void g(long value)
        {
            M(value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Appends bytes as upper-case hex digits.</summary>
        public void aE(byte[] bytes)
        {
            if (bytes == null) return;
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes) hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            M(hex.ToString());
        }

        /// <summary>Appends the base64 form of the first count bytes of bytes.</summary>
        public void z(byte[] bytes, int count)
        {
            M(Convert.ToBase64String(bytes, 0, count));
        }

        /// <summary>Appends a printf-style format ("%s", "%d", "%x", "%02X", "%%") filled with args.</summary>
        public void B(string format, params object[] args)
        {
            StringBuilder text = new StringBuilder();
            int next = 0;
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c != '%' || i + 1 >= format.Length) { text.Append(c); continue; }
                int start = i++;
                bool zero = false;
                if (format[i] == '0') { zero = true; i++; }
                int width = 0;
                while (i < format.Length && char.IsDigit(format[i])) width = width * 10 + (format[i++] - '0');
                if (i >= format.Length) { text.Append(format, start, i - start); break; }
                char kind = format[i];
                if (kind == '%') { text.Append('%'); continue; }
                object arg = args != null && next < args.Length ? args[next++] : null;
                string value;
                switch (kind)
                {
                    case 'd': value = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); break;
                    case 'x': value = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture); break;
                    case 'X': value = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("X", CultureInfo.InvariantCulture); break;
                    case 's': value = Convert.ToString(arg, CultureInfo.InvariantCulture); break;
                    default: text.Append(format, start, i - start + 1); continue;
                }
                text.Append(value.PadLeft(width, zero ? '0' : ' '));
            }
            M(text.ToString());
        }

        // ---- edit in place ----

        /// <summary>Sets the length: cuts the tail, or pads with zero bytes.</summary>
        public void al(int size)
        {
            Ensure(size);
            if (size > length) Array.Clear(data, length, size - length);
            length = size;
        }

        /// <summary>Drops the first count bytes, keeping the rest.</summary>
        public void aN(int count)
        {
            if (count >= length) { length = 0; return; }
            Buffer.BlockCopy(data, count, data, 0, length - count);
            length -= count;
        }

        /// <summary>Drops the first count bytes, keeping the rest.</summary>
        public void ac(int count)
        {
            aN(count);
        }

        /// <summary>Keeps the part from start up to (not including) end.</summary>
        public void S(int start, int end)
        {
            Buffer.BlockCopy(data, start, data, 0, end - start);
            length = end - start;
        }

        /// <summary>Trims white space at both ends.</summary>
        public void u()
        {
            int end = length;
            while (end > 0 && IsSpace(data[end - 1])) end--;
            int start = 0;
            while (start < end && IsSpace(data[start])) start++;
            S(start, end);
        }

        private static bool IsSpace(byte b)
        {
            return b == ' ' || b == '\t' || b == '\r' || b == '\n' || b == '\f' || b == '\v';
        }

        /// <summary>Upper-cases the text.</summary>
        public void P()
        {
            E(j().ToUpper(CultureInfo.InvariantCulture));
        }

        /// <summary>Lower-cases the text.</summary>
        public void C()
        {
            E(j().ToLower(CultureInfo.InvariantCulture));
        }

        /// <summary>Replaces every occurrence of oldText with newText.</summary>
        public void w(string oldText, string newText)
        {
            if (string.IsNullOrEmpty(oldText)) return;
            E(j().Replace(oldText, newText ?? ""));
        }

        /// <summary>Decodes the base64 text held into its bytes; characters outside base64 are skipped.</summary>
        public void S()
        {
            StringBuilder clean = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                char c = (char)data[i];
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=') clean.Append(c);
            }
            B(Convert.FromBase64String(clean.ToString()));
        }

        /// <summary>Replaces the bytes held by their upper-case hex digits.</summary>
        public void dj()
        {
            byte[] bytes = Y();
            k();
            aE(bytes);
        }

        // ---- compare and search ----

        /// <summary>Equal to text.</summary>
        public bool aW(string text)
        {
            return string.Equals(j(), text, StringComparison.Ordinal);
        }

        /// <summary>Equal to text, ignoring case.</summary>
        public bool aT(string text)
        {
            return string.Equals(j(), text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Starts with text.</summary>
        public bool aS(string text)
        {
            return j().StartsWith(text, StringComparison.Ordinal);
        }

        /// <summary>Ends with text.</summary>
        public bool ax(string text)
        {
            return j().EndsWith(text, StringComparison.Ordinal);
        }

        /// <summary>Contains text.</summary>
        public bool ad(string text)
        {
            return j().IndexOf(text, StringComparison.Ordinal) >= 0;
        }

        /// <summary>Position of text, or -1.</summary>
        public int ak(string text)
        {
            return j().IndexOf(text, StringComparison.Ordinal);
        }

        /// <summary>Position of text at or after start, or -1.</summary>
        public int k(string text, int start)
        {
            if (start > length) return -1;
            return j().IndexOf(text, start, StringComparison.Ordinal);
        }

        /// <summary>Position of a char, or -1.</summary>
        public int ar(char c)
        {
            return j().IndexOf(c);
        }

        /// <summary>Holds exactly these bytes.</summary>
        public bool ap(byte[] bytes)
        {
            return bytes != null && bytes.Length == length && a(bytes, length);
        }

        /// <summary>The first count bytes equal those of bytes (and there are that many).</summary>
        public bool a(byte[] bytes, int count)
        {
            if (bytes == null || count > length || count > bytes.Length) return false;
            for (int i = 0; i < count; i++)
                if (data[i] != bytes[i]) return false;
            return true;
        }

        /// <summary>Ordinal comparison of two texts: negative, 0 or positive.</summary>
        public static int it(string a, string b)
        {
            return string.CompareOrdinal(a, b);
        }
    }
}
