using System.IO;
using System.IO.Compression;
using Org.BouncyCastle.Utilities.Bzip2;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia
{
    /// <summary>
    /// Reads the raw deflate data (RFC 1951; OpenPGP compression algorithm 1, ZIP) of another
    /// stream decompressed (twin of the async JYP). The compressed-data packet BPq reads through
    /// it; System.IO.Compression does the work.
    /// </summary>
    internal sealed class ezS : BSi
    {
        public ezS(BSi source) : base(new DeflateStream((Stream)source, CompressionMode.Decompress))
        {
        }
    }

    /// <summary>
    /// Reads the zlib data (RFC 1950; OpenPGP compression algorithm 2, ZLIB) of another stream
    /// decompressed. The compressed-data packet BPq reads through it; BouncyCastle's ZInputStream
    /// does the work.
    /// </summary>
    internal sealed class BPw : BSi
    {
        public BPw(BSi source) : base(new ZInputStream((Stream)source))
        {
        }
    }

    /// <summary>
    /// The bzip2 decoder (OpenPGP compression algorithm 3) that BPq hands to the decoding reader
    /// ezC (twin of the async Jfa): t opens a stream of the decompressed data over the compressed
    /// one. BouncyCastle's CBZip2InputStream does the work.
    /// </summary>
    internal sealed class ezi
    {
        public Stream t(Stream compressed)
        {
            return new CBZip2InputStream(compressed);
        }
    }

    /// <summary>
    /// Reads another stream through a decoder (ezi, bzip2; twin of the async JYJ): the compressed
    /// bytes are fetched in blocks of bufferSize; limit, when above 0, caps the decoded bytes handed
    /// out; with leaveOpen false, vQ closes the source too. R reads the next block of decoded data
    /// ahead into the buffer that reads take from.
    /// </summary>
    internal sealed class ezC : BSi
    {
        private readonly BSi source;
        private readonly bool leaveOpen;
        private readonly long limit;
        private long done;
        private readonly byte[] ahead;
        private int aheadStart, aheadEnd;
        private bool ended;

        public ezC(BSi source, ezi decoder, int bufferSize, int limit, bool leaveOpen)
            : base(decoder.t(new BufferedStream((Stream)source, bufferSize)))
        {
            this.source = source;
            this.limit = limit;
            this.leaveOpen = leaveOpen;
            ahead = new byte[bufferSize];
        }

        public void R()
        {
            if (ended || aheadStart < aheadEnd) return;
            int read = k.Read(ahead, 0, ahead.Length);
            aheadStart = 0;
            aheadEnd = read > 0 ? read : 0;
            if (read <= 0) ended = true;
        }

        public override int Af(byte[] data, int offset, int length)
        {
            if (limit > 0)
            {
                if (done >= limit) return -1;
                length = (int)System.Math.Min(length, limit - done);
            }
            if (length == 0) return 0;
            R();
            if (aheadStart >= aheadEnd) return -1;
            int count = System.Math.Min(length, aheadEnd - aheadStart);
            System.Array.Copy(ahead, aheadStart, data, offset, count);
            aheadStart += count;
            done += count;
            return count;
        }

        public override int vW()
        {
            byte[] one = new byte[1];
            return Af(one, 0, 1) == 1 ? one[0] : -1;
        }

        public override void vQ()
        {
            if (!leaveOpen) source.vQ();
        }
    }

    /// <summary>The bit reader of the sync decompression classes: D tells whether it needs more input, E reads bits.</summary>
    internal interface ezh
    {
        bool D();
        int E(int bits);
    }
}
