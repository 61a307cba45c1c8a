using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// A byte buffer of the sync engine's crypto code (keys, digests, pending input): set, append,
    /// compare, consume from the front. Text goes in one byte per char.
    /// </summary>
    internal sealed class edw
    {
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

        /// <summary>The number of bytes held.</summary>
        public int Of()
        {
            return length;
        }

        /// <summary>A copy of the bytes held.</summary>
        public byte[] Or()
        {
            byte[] copy = new byte[length];
            Buffer.BlockCopy(data, 0, copy, 0, length);
            return copy;
        }

        /// <summary>Empties the buffer.</summary>
        public void Ox()
        {
            length = 0;
        }

        /// <summary>Drops the first count bytes (the XML ciphers' consumed input, XmlHelperBase.Jy).</summary>
        public void R(int count)
        {
            C(count);
        }

        /// <summary>Drops the first count bytes (consumed input).</summary>
        public void C(int count)
        {
            if (count >= length) { length = 0; return; }
            Buffer.BlockCopy(data, count, data, 0, length - count);
            length -= count;
        }

        /// <summary>Sets the content to the first count bytes of bytes.</summary>
        public void Y(byte[] bytes, int count)
        {
            length = 0;
            C(bytes, count);
        }

        /// <summary>Sets the content to bytes.</summary>
        public void S(byte[] bytes)
        {
            Y(bytes, bytes == null ? 0 : bytes.Length);
        }

        /// <summary>Sets the content to a copy of other's.</summary>
        public void u(edw other)
        {
            Y(other.data, other.length);
        }

        /// <summary>Sets the content to the bytes of a byte string.</summary>
        public void E(edM other)
        {
            S(other.Y());
        }

        /// <summary>Appends the first count bytes of bytes.</summary>
        public void C(byte[] bytes, int count)
        {
            if (bytes == null || count <= 0) return;
            Ensure(length + count);
            Buffer.BlockCopy(bytes, 0, data, length, count);
            length += count;
        }

        /// <summary>Appends all of bytes.</summary>
        public void o(byte[] bytes)
        {
            C(bytes, bytes == null ? 0 : bytes.Length);
        }

        /// <summary>Appends text, one byte per char.</summary>
        public void a(string text)
        {
            o(Encoding.GetEncoding(28591).GetBytes(text ?? ""));
        }

        /// <summary>Holds exactly the first count bytes of bytes.</summary>
        public bool w(byte[] bytes, int count)
        {
            if (bytes == null || count != length || count > bytes.Length) return false;
            for (int i = 0; i < count; i++)
                if (data[i] != bytes[i]) return false;
            return true;
        }
    }
}
