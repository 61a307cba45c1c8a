using System.IO;
using System.IO.Compression;
using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia
{
    /// <summary>
    /// The gzip step of the tar component eru (twin of the async JuY, with the members eru uses):
    /// rm gives the compressed input (else the archive file is read), w checks that it is gzip data,
    /// a(name) names the file the data goes to and a() decompresses it there, reporting progress to
    /// the listener (an ezt).
    /// </summary>
    internal sealed class erK : erx
    {
        private string fileName = "";

        public erK(object listener, object owner) : base(owner)
        {
            if (listener is ezt) l = (ezt)listener;
        }

        public void rm(BSi input)
        {
            if (t()) o(125, "Component is busy.");
            xmq = input;
        }

        /// <summary>Checks that the input holds gzip data (its two magic bytes).</summary>
        public void w()
        {
            Stream input = Input();
            int first = input.ReadByte(), second = input.ReadByte();
            input.Position = 0;
            if (first != 0x1f || second != 0x8b) o(119, "The archive is not a gzip file.");
        }

        public void a(string name)
        {
            if (I == 2) o(125, "Component is busy.");
            fileName = L(name);
        }

        public void a()
        {
            s = false;
            try
            {
                xmv = 0;
                xmw = 0;
                I = 3;
                Y(fileName, fileName, new BSi(new GZipStream(Input(), CompressionMode.Decompress)), Bhq.o("gz", ".tmp").hs(), 0, false, null);
            }
            finally
            {
                I = 0;
            }
        }

        private Stream buffered;

        // The input as a seekable stream (w looks at its start before a reads it).
        private Stream Input()
        {
            if (buffered != null) return buffered;
            if (xmq == null && G.Equals("")) o(119, "A valid archive stream or filename must be specified.");
            MemoryStream copy = new MemoryStream();
            ((Stream)(xmq ?? new BSS(G))).CopyTo(copy);
            copy.Position = 0;
            buffered = copy;
            return buffered;
        }

        protected internal override void xT()
        {
            buffered = null;
        }
    }

    /// <summary>
    /// The bzip2 step of the tar component eru (twin of the async Juh, with the members eru uses):
    /// rm gives the compressed input, xU checks that it is bzip2 data, L names the file the data
    /// goes to and xO decompresses it there (the abort of the base stays reachable through erx).
    /// </summary>
    internal sealed class ert : erx
    {
        private string fileName = "";
        private Stream buffered;

        public ert(object listener, object owner) : base(owner)
        {
            if (listener is ezB) l = (ezB)listener;
        }

        public void rm(BSi input)
        {
            if (t()) o(125, "Component is busy.");
            xmq = input;
        }

        /// <summary>Checks that the input holds bzip2 data ("BZh").</summary>
        public void xU()
        {
            Stream input = Input();
            int b = input.ReadByte(), z = input.ReadByte(), h = input.ReadByte();
            input.Position = 0;
            if (b != 'B' || z != 'Z' || h != 'h') o(119, "The archive is not a bzip2 file.");
        }

        public void L(string name)
        {
            if (I == 2) o(125, "Component is busy.");
            fileName = base.L(name);
        }

        public new void xO()
        {
            s = false;
            try
            {
                xmv = 0;
                xmw = 0;
                I = 3;
                Y(fileName, fileName, new BSi(new CBZip2InputStream(Input())), Bhq.o("bz", ".tmp").hs(), 0, false, null);
            }
            finally
            {
                I = 0;
            }
        }

        private Stream Input()
        {
            if (buffered != null) return buffered;
            if (xmq == null && G.Equals("")) o(119, "A valid archive stream or filename must be specified.");
            MemoryStream copy = new MemoryStream();
            ((Stream)(xmq ?? new BSS(G))).CopyTo(copy);
            copy.Position = 0;
            buffered = copy;
            return buffered;
        }

        protected internal override void xT()
        {
            buffered = null;
        }
    }
}
