/*
 * Produces one gzip member from the bytes written to it. The first write or close emits the
 * 10-byte header and the optional zero-terminated name, then starts a raw deflater that writes
 * into the nested Output stream. Each write also updates a CRC-32 and a byte count over the
 * uncompressed input. Closing finishes the deflate data, appends the 8-byte trailer and closes
 * Output, which closes the sink only if asked to. The name, the encoding and the level must be set
 * before the first write, because the header and the deflater are built once at that point.
 */
using System.IO;
using System.Text;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia
{
    /// <summary>
    /// Writes what it is given as one gzip member (RFC 1952) into a sink; twin of the async Jfi. The
    /// header carries the name (R) in the given encoding; S sets the level (0 to 9); vQ writes the
    /// CRC-32 and size trailer and closes the sink when n(true) asked it to. The tar component eru
    /// and the AS4 message Bwx write through it; an ezd owner gets every compressed byte too.
    /// BouncyCastle's ZOutputStream does the deflating.
    /// </summary>
    internal sealed class ezJ : BSi
    {
        /// <summary>
        /// Lookup table for the byte-at-a-time CRC-32; it is built once and shared by every
        /// instance.
        /// </summary>
        private static readonly uint[] table = MakeTable();
        private readonly Output output;
        private readonly string encoding;
        private string name = "";
        private int level = JZlib.Z_DEFAULT_COMPRESSION;
        private ZOutputStream deflater;
        /// <summary>
        /// The CRC starts at all ones and is inverted again at close, as CRC-32 requires.
        /// </summary>
        private uint crc = 0xFFFFFFFF;
        /// <summary>
        /// Counts uncompressed bytes; the trailer keeps only the low 32 bits.
        /// </summary>
        private long size;
        private bool finished;

        public ezJ(BSi sink) : this(sink, "", null)
        {
        }

        public ezJ(BSi sink, string encoding, object owner)
        {
            this.output = new Output(sink, owner as ezd);
            this.encoding = encoding;
        }

        public void R(string value)
        {
            name = value ?? "";
        }

        public void S(int value)
        {
            level = value;
        }

        public void n(bool closeSink)
        {
            output.CloseSink = closeSink;
        }

        private static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                // Each entry is the CRC of one byte value after eight shift steps with the
                // reflected polynomial 0xEDB88320.
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        private ZOutputStream Deflater()
        {
            // Once the deflater exists, later calls to R or S have no effect on the output.
            if (deflater != null) return deflater;
            // When ewa.lP accepts the encoding string, the name is encoded as ISO-8859-1;
            // otherwise the named encoding is used.
            byte[] nameBytes = name.Length == 0 ? new byte[0]
                : ewa.lP(encoding) ? Encoding.GetEncoding("ISO-8859-1").GetBytes(name) : Encoding.GetEncoding(encoding).GetBytes(name);
            // Magic bytes, method 8 (deflate), the FNAME flag only when a name follows, a zero
            // modification time, extra flags 0 and OS 255 (unknown).
            byte[] header = { 0x1f, 0x8b, 8, (byte)(nameBytes.Length > 0 ? 8 : 0), 0, 0, 0, 0, 0, 255 };
            output.Write(header, 0, header.Length);
            if (nameBytes.Length > 0)
            {
                output.Write(nameBytes, 0, nameBytes.Length);
                output.WriteByte(0);
            }
            // nowrap is true because the gzip framing is written here, so zlib must not add its
            // own header.
            deflater = new ZOutputStream(output, level, true);
            return deflater;
        }

        public override void WQ(byte[] data, int offset, int length)
        {
            Deflater().Write(data, offset, length);
            uint c = crc;
            for (int i = offset; i < offset + length; i++) c = table[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            crc = c;
            size += length;
        }

        public override void vK(int value)
        {
            WQ(new byte[] { (byte)value }, 0, 1);
        }

        public override void vQ()
        {
            // A repeated close returns at once, so the trailer is never written twice.
            if (finished) return;
            finished = true;
            // Calling Deflater() here still writes the header for empty input; the trailer is then
            // CRC 0 and size 0.
            Deflater().Finish();
            uint sum = crc ^ 0xFFFFFFFF;
            // Little-endian: a size of 0x100000005 is stored as 5, 0, 0, 0.
            byte[] trailer = { (byte)sum, (byte)(sum >> 8), (byte)(sum >> 16), (byte)(sum >> 24), (byte)size, (byte)(size >> 8), (byte)(size >> 16), (byte)(size >> 24) };
            output.Write(trailer, 0, trailer.Length);
            output.Close();
        }

        /// <summary>Where the compressed bytes go: the sink (if any) and the ezd owner (if any).</summary>
        internal sealed class Output : Stream
        {
            private readonly BSi sink;
            private readonly ezd owner;
            /// <summary>
            /// False by default, so the sink stays open unless n(true) was called.
            /// </summary>
            internal bool CloseSink;

            internal Output(BSi sink, ezd owner)
            {
                this.sink = sink;
                this.owner = owner;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (count == 0) return;
                if (sink != null) sink.WQ(buffer, offset, count);
                if (owner != null)
                {
                    // The owner gets a fresh array of exactly count bytes instead of the caller's
                    // buffer.
                    byte[] copy = new byte[count];
                    System.Array.Copy(buffer, offset, copy, 0, count);
                    owner.Wh(copy, 0, count);
                }
            }

            public override void Flush()
            {
                if (sink != null) sink.Uv();
            }

            public override void Close()
            {
                if (CloseSink && sink != null) sink.vQ();
                base.Close();
            }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            /// <summary>
            /// The stream is write-only, so length, position, read and seek all throw.
            /// </summary>
            public override long Length { get { throw new System.NotSupportedException(); } }
            public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
            public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
            public override void SetLength(long value) { throw new System.NotSupportedException(); }
        }
    }
}
