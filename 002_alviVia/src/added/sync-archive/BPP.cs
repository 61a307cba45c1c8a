using System.IO;

namespace alviVia
{
    /// <summary>
    /// A random-access file of the sync engine (twin of the async JYr), read-only ("r") or
    /// read-write ("rw"), or the same over an engine stream: i seeks, w is the length, X and C read
    /// a byte (-1, or 0, at the end), n(buffer, offset, count) and t(buffer) read bytes (-1 at the
    /// end), n() closes it. The tar component eru reads its archive through it.
    /// </summary>
    internal sealed class BPP
    {
        private readonly Stream stream;
        private readonly bool owned = true;

        public BPP(string path, string mode)
        {
            bool write = mode != null && mode.IndexOf('w') >= 0;
            stream = write
                ? new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite)
                : new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public BPP(Bhq file, string mode) : this(file.he(), mode)
        {
        }

        /// <summary>
        /// Over an engine stream: the stream itself when it can seek, else a copy of what is left of
        /// it. The caller's stream stays open (n does not close it).
        /// </summary>
        public BPP(BSi source)
        {
            Stream inner = source.k;
            if (inner == null || !inner.CanSeek)
            {
                MemoryStream copy = new MemoryStream();
                ((Stream)source).CopyTo(copy);
                copy.Position = 0;
                inner = copy;
            }
            stream = inner;
            owned = false;
        }

        public int X()
        {
            return stream.ReadByte();
        }

        public byte C()
        {
            int value = stream.ReadByte();
            return value < 0 ? (byte)0 : (byte)value;
        }

        public int n(byte[] buffer, int offset, int count)
        {
            int read = stream.Read(buffer, offset, count);
            return read == 0 && count > 0 ? -1 : read;
        }

        public int t(byte[] buffer)
        {
            int done = 0;
            while (done < buffer.Length)
            {
                int read = stream.Read(buffer, done, buffer.Length - done);
                if (read <= 0) break;
                done += read;
            }
            return done == 0 && buffer.Length > 0 ? -1 : done;
        }

        public void i(long position)
        {
            stream.Position = position;
        }

        public long w()
        {
            return stream.Length;
        }

        public void n()
        {
            if (owned) stream.Close();
        }
    }

    /// <summary>
    /// Reads one entry's data out of a tar file (the tar component eru extracts through it; twin of
    /// the async JqM): length bytes from offset of the random-access file, then the end (-1).
    /// </summary>
    internal sealed class BPe : BSi
    {
        private readonly BPP file;
        private long position;
        private long left;

        public BPe(BPP file, long offset, long length)
        {
            this.file = file;
            position = offset;
            left = length;
        }

        public override int Af(byte[] data, int offset, int length)
        {
            if (length == 0) return 0;
            if (left <= 0) return -1;
            file.i(position);
            int read = file.n(data, offset, (int)System.Math.Min(length, left));
            if (read <= 0) return -1;
            position += read;
            left -= read;
            return read;
        }

        public override int vW()
        {
            byte[] one = new byte[1];
            return Af(one, 0, 1) == 1 ? one[0] : -1;
        }

        public override int vA()
        {
            return (int)System.Math.Min(int.MaxValue, left);
        }

        public override void vQ()
        {
        }
    }
}
