using System.IO;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia
{
    /// <summary>
    /// The sync engine's compressing output stream. Given a sink it writes raw deflate (RFC 1951;
    /// OpenPGP compression algorithm 1, ZIP) into it, S setting the level before the first write,
    /// and vQ finishing the data and closing the sink (BouncyCastle's ZOutputStream does the work).
    /// Subclasses built without a sink (the bzip2 writer ere) set R (the output), t (the runner that
    /// feeds their codec) and M (close the output at the end) themselves; vQ then finishes their
    /// codec between the hooks xb and xA.
    /// </summary>
    internal class erz : BSi
    {
        protected internal BPB R;
        protected internal err t;
        protected internal bool M;
        private readonly BSi sink;
        private readonly bool zlibHeader;
        private int level = JZlib.Z_DEFAULT_COMPRESSION;
        private ZOutputStream deflater;
        private bool finished;

        public erz()
        {
        }

        public erz(BSi sink) : this(sink, false)
        {
        }

        protected erz(BSi sink, bool zlibHeader)
        {
            this.sink = sink;
            this.zlibHeader = zlibHeader;
            M = true;
        }

        /// <summary>Whether vQ closes the output too.</summary>
        public void n(bool value)
        {
            M = value;
        }

        public void S(int value)
        {
            level = value;
        }

        private ZOutputStream Deflater()
        {
            if (deflater == null) deflater = new ZOutputStream((Stream)sink, level, !zlibHeader);
            return deflater;
        }

        public override void WQ(byte[] data, int offset, int length)
        {
            if (sink != null) Deflater().Write(data, offset, length);
            else t.g(data, offset, length);
        }

        public override void vK(int value)
        {
            WQ(new byte[] { (byte)value }, 0, 1);
        }

        protected internal virtual void xb()
        {
        }

        protected internal virtual void xA()
        {
        }

        public override void vQ()
        {
            if (finished) return;
            finished = true;
            if (sink != null)
            {
                Deflater().Finish();
                if (M) sink.vQ();
                return;
            }
            xb();
            t.F();
            xA();
            if (M) R.vQ();
        }
    }

    /// <summary>
    /// Writes what it is given zlib-compressed (RFC 1950; OpenPGP compression algorithm 2, ZLIB)
    /// into a sink (twin of the async JqC); S sets the level before the first write, vQ finishes the
    /// data and closes the sink.
    /// </summary>
    internal sealed class BPg : erz
    {
        public BPg(BSi sink) : base(sink, true)
        {
        }
    }

    /// <summary>
    /// Where a codec-driven compressor (erz subclass) writes: the stream, and the ezd handler (when
    /// one is given) that hears every byte written.
    /// </summary>
    internal sealed class BPB : BSi
    {
        private readonly BSi stream;
        private readonly ezd handler;

        public BPB(BSi stream, ezd handler)
        {
            this.stream = stream;
            this.handler = handler;
        }

        public override void WQ(byte[] data, int offset, int length)
        {
            if (length == 0) return;
            if (stream != null) stream.WQ(data, offset, length);
            if (handler != null) handler.Wh(data, offset, length);
        }

        public override void vK(int value)
        {
            WQ(new byte[] { (byte)value }, 0, 1);
        }

        public override void Uv()
        {
            if (stream != null) stream.Uv();
        }

        public override void vQ()
        {
            if (stream != null) stream.vQ();
        }
    }

    /// <summary>
    /// Feeds a codec (ero) for a compressor stream: g hands it input and moves what it produces to
    /// the output, M writes bytes the codec hands back through its listener, F finishes the codec.
    /// </summary>
    internal sealed class err
    {
        private readonly BPB output;
        private readonly ero codec;
        private readonly byte[] buffer = new byte[4096];

        public err(BPB output, ero codec)
        {
            this.output = output;
            this.codec = codec;
        }

        public void g(byte[] data, int offset, int length)
        {
            codec.H(data, offset, length);
            codec.WZ(buffer, 0, buffer.Length);
            Drain();
        }

        public void M(byte[] data, int length)
        {
            output.WQ(data, 0, length);
        }

        public void F()
        {
            codec.D();
            codec.WZ(buffer, 0, buffer.Length);
            Drain();
        }

        private void Drain()
        {
            int count;
            while ((count = codec.g(buffer, 0, buffer.Length)) > 0) output.WQ(buffer, 0, count);
        }
    }

    /// <summary>
    /// The bzip2 encoder the bzip2 codec era runs (twin of the async Jui): n takes one byte, t
    /// finishes the data; the compressed bytes go to the owner (ezd), block size 1 to 9 (in 100 kB)
    /// from the level. BouncyCastle's CBZip2OutputStream does the work.
    /// </summary>
    internal sealed class erw
    {
        private readonly Org.BouncyCastle.Utilities.Bzip2.CBZip2OutputStream compressor;
        private bool finished;

        public erw(BSi output, int level, object owner, int bufferSize)
        {
            compressor = new Org.BouncyCastle.Utilities.Bzip2.CBZip2OutputStream(new ezJ.Output(output, owner as ezd), level < 1 ? 1 : level > 9 ? 9 : level);
        }

        public void n(int value)
        {
            compressor.WriteByte((byte)value);
        }

        public void t()
        {
            if (finished) return;
            finished = true;
            compressor.Finish();
        }
    }

    /// <summary>A codec of the sync compression classes (the bzip2 codec era is one).</summary>
    internal interface ezg
    {
    }

    /// <summary>A running checksum of the sync compression classes (the Adler-32 erP is one).</summary>
    internal interface eif
    {
    }
}
