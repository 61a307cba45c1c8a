using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace alviVia
{
    /// <summary>
    /// The async engine's ZLIB (RFC 1950) compressor for CMS compressed data (JhK): g takes a piece of the input
    /// and gives what is compressed so far, n() finishes and gives the rest (with the Adler-32 trailer), Y
    /// compresses a whole buffer. .NET's DeflateStream cannot flush mid-stream, so the compressed data comes out
    /// at the end.
    /// </summary>
    internal sealed class JqS
    {
        private MemoryStream compressed = new MemoryStream();
        private DeflateStream deflater;
        private uint a = 1, b;
        private bool started;

        public byte[] g(byte[] data, int offset, int length)
        {
            Start();
            deflater.Write(data, offset, length);
            for (int i = offset; i < offset + length; i++)
            {
                a = (a + data[i]) % 65521;
                b = (b + a) % 65521;
            }
            return Take();
        }

        public Task<byte[]> L(byte[] data, int offset, int length)
        {
            return Task.FromResult(g(data, offset, length));
        }

        public byte[] Y(byte[] data)
        {
            return g(data, 0, data.Length);
        }

        public Task<byte[]> w(byte[] data)
        {
            return Task.FromResult(Y(data));
        }

        /// <summary>Finishes the stream: the last compressed bytes and the checksum.</summary>
        public byte[] n()
        {
            Start();
            deflater.Dispose();
            uint adler = (b << 16) | a;
            compressed.WriteByte((byte)(adler >> 24));
            compressed.WriteByte((byte)(adler >> 16));
            compressed.WriteByte((byte)(adler >> 8));
            compressed.WriteByte((byte)adler);
            byte[] rest = Take();
            started = false;
            a = 1;
            b = 0;
            return rest;
        }

        public Task<byte[]> i()
        {
            return Task.FromResult(n());
        }

        private void Start()
        {
            if (started) return;
            started = true;
            compressed = new MemoryStream();
            compressed.WriteByte(0x78);
            compressed.WriteByte(0x9C);
            deflater = new DeflateStream(compressed, CompressionLevel.Optimal, true);
        }

        private byte[] Take()
        {
            byte[] bytes = compressed.ToArray();
            compressed.SetLength(0);
            return bytes;
        }
    }
}
