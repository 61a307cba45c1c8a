using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engine's byte buffer (a growable byte array): appends, edits in place, searches,
    /// and text in and out. Text goes through the charset set with Td, else one char per byte
    /// (ISO-8859-1); TJ always writes one byte per char.
    /// </summary>
    internal sealed class edB
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private byte[] data;
        private int length;
        private Encoding charset = Latin1;

        public edB() : this(32)
        {
        }

        public edB(int capacity)
        {
            data = new byte[Math.Max(capacity, 1)];
        }

        public edB(byte[] bytes) : this(bytes, 0, bytes.Length)
        {
        }

        public edB(byte[] bytes, int offset, int count) : this(count)
        {
            Af(bytes, offset, count);
        }

        private void Ensure(int size)
        {
            if (size > data.Length)
            {
                byte[] grown = new byte[Math.Max(size, data.Length * 2)];
                Buffer.BlockCopy(data, 0, grown, 0, length);
                data = grown;
            }
        }

        // ---- content ----

        /// <summary>The number of bytes held.</summary>
        public int j()
        {
            return length;
        }

        /// <summary>A copy of the bytes held.</summary>
        public byte[] V()
        {
            byte[] copy = new byte[length];
            Buffer.BlockCopy(data, 0, copy, 0, length);
            return copy;
        }

        /// <summary>The internal array itself (valid up to j()); writes to it change the content.</summary>
        public byte[] F()
        {
            return data;
        }

        /// <summary>The byte at index.</summary>
        public byte OK(int index)
        {
            return data[index];
        }

        /// <summary>A copy of the bytes from offset to the end.</summary>
        public byte[] OI(int offset)
        {
            return D(offset, length);
        }

        /// <summary>A copy of the bytes from start up to (not including) end.</summary>
        public byte[] D(int start, int end)
        {
            byte[] part = new byte[end - start];
            Buffer.BlockCopy(data, start, part, 0, part.Length);
            return part;
        }

        /// <summary>Sets the charset of the text read with t() and written with Tx().</summary>
        public void Td(string charsetName)
        {
            charset = string.IsNullOrEmpty(charsetName) ? Latin1 : Encoding.GetEncoding(charsetName);
        }

        /// <summary>The content as text in the buffer's charset.</summary>
        public string t()
        {
            return charset.GetString(data, 0, length);
        }

        /// <summary>The content as text in the buffer's charset.</summary>
        public string P()
        {
            return t();
        }

        /// <summary>The bytes from start up to (not including) end as text in the buffer's charset.</summary>
        public string P(int start, int end)
        {
            return charset.GetString(data, start, end - start);
        }

        // ---- set and clear ----

        /// <summary>Empties the buffer.</summary>
        public void B()
        {
            length = 0;
        }

        /// <summary>Empties the buffer.</summary>
        public void o()
        {
            length = 0;
        }

        /// <summary>Cuts the content to its first size bytes.</summary>
        public void Oc(int size)
        {
            if (size < length) length = Math.Max(size, 0);
        }

        /// <summary>Sets the content to bytes.</summary>
        public void Tr(byte[] bytes)
        {
            length = 0;
            Tp(bytes);
        }

        /// <summary>Sets the content to text in the buffer's charset.</summary>
        public void Tx(string text)
        {
            Tr(charset.GetBytes(text ?? ""));
        }

        /// <summary>Removes count bytes from start.</summary>
        public void g(int start, int count)
        {
            count = Math.Min(count, length - start);
            if (count <= 0) return;
            Buffer.BlockCopy(data, start + count, data, start, length - start - count);
            length -= count;
        }

        // ---- append ----

        /// <summary>Appends all of bytes.</summary>
        public edB Tp(byte[] bytes)
        {
            if (bytes != null) Af(bytes, 0, bytes.Length);
            return this;
        }

        /// <summary>Appends count bytes of bytes from offset.</summary>
        public void Af(byte[] bytes, int offset, int count)
        {
            if (count <= 0) return;
            Ensure(length + count);
            Buffer.BlockCopy(bytes, offset, data, length, count);
            length += count;
        }

        /// <summary>Appends the bytes of bytes from start up to (not including) end.</summary>
        public void Ap(byte[] bytes, int start, int end)
        {
            Af(bytes, start, end - start);
        }

        /// <summary>Appends one byte.</summary>
        public void Os(byte value)
        {
            Ensure(length + 1);
            data[length++] = value;
        }

        /// <summary>Appends one byte (the low 8 bits of value).</summary>
        public void Th(int value)
        {
            Os((byte)value);
        }

        /// <summary>Appends text, one byte per char.</summary>
        public void TJ(string text)
        {
            Tp(Latin1.GetBytes(text ?? ""));
        }

        /// <summary>Appends value big-endian in size bytes.</summary>
        public void S(int value, int size)
        {
            for (int shift = (size - 1) * 8; shift >= 0; shift -= 8) Os((byte)(value >> shift));
        }

        // ---- search ----

        /// <summary>Whether the content starts with prefix.</summary>
        public bool OA(byte[] prefix)
        {
            return StartsAt(data, length, 0, prefix);
        }

        /// <summary>The position of pattern in the content, or -1.</summary>
        public int OW(byte[] pattern)
        {
            return IndexOf(data, length, pattern);
        }

        /// <summary>Whether data starts with prefix.</summary>
        public static bool a(byte[] bytes, byte[] prefix)
        {
            return StartsAt(bytes, bytes.Length, 0, prefix);
        }

        /// <summary>Whether data ends with suffix.</summary>
        public static bool E(byte[] bytes, byte[] suffix)
        {
            return bytes.Length >= suffix.Length && StartsAt(bytes, bytes.Length, bytes.Length - suffix.Length, suffix);
        }

        /// <summary>Whether two arrays hold the same bytes.</summary>
        public static bool M(byte[] a, byte[] b)
        {
            return a != null && b != null && a.Length == b.Length && StartsAt(a, a.Length, 0, b);
        }

        /// <summary>The position of pattern in bytes, or -1.</summary>
        public static int H(byte[] bytes, byte[] pattern)
        {
            return IndexOf(bytes, bytes.Length, pattern);
        }

        private static bool StartsAt(byte[] bytes, int count, int at, byte[] pattern)
        {
            if (at < 0 || at + pattern.Length > count) return false;
            for (int i = 0; i < pattern.Length; i++)
                if (bytes[at + i] != pattern[i]) return false;
            return true;
        }

        private static int IndexOf(byte[] bytes, int count, byte[] pattern)
        {
            for (int at = 0; at + pattern.Length <= count; at++)
                if (StartsAt(bytes, count, at, pattern)) return at;
            return -1;
        }
    }
}
