using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// The sync engine's stream base, readable and writable in one type; reads return -1 at the
    /// end. It is the engine's DataStream (BufferBase.cs) under its obfuscated member names: each
    /// DataStream member hands on to its twin here, so a BSi serves either caller. Over a
    /// System.IO.Stream (k) the calls go to it; a derived stream overrides the byte-wise vW /
    /// vK(int), and the block calls fall back to them.
    /// </summary>
    internal class BSi : DataStream
    {
        public BSi() : base(null)
        {
        }

        public BSi(Stream stream) : base(stream)
        {
        }

        /// <summary>The underlying stream, if any.</summary>
        public Stream k
        {
            get { return stream; }
        }

        /// <summary>Reads one byte; -1 at the end.</summary>
        public virtual int vW()
        {
            return stream == null ? -1 : base.ReadByte();
        }

        /// <summary>Reads up to length bytes into data at offset; the count read, -1 at the end.</summary>
        public virtual int Af(byte[] data, int offset, int length)
        {
            if (length == 0) return 0;
            if (stream != null) return base.Read(data, offset, length);
            int read = 0;
            while (read < length)
            {
                int b = vW();
                if (b < 0) break;
                data[offset + read++] = (byte)b;
            }
            return read > 0 ? read : -1;
        }

        /// <summary>Reads into the whole of data; the count read, -1 at the end.</summary>
        public virtual int TJ(byte[] data)
        {
            return Af(data, 0, data.Length);
        }

        /// <summary>Skips up to count bytes; the count skipped.</summary>
        public virtual long vW(long count)
        {
            if (stream != null && stream.CanSeek)
            {
                long skip = Math.Max(0, Math.Min(count, stream.Length - stream.Position));
                stream.Position += skip;
                return skip;
            }
            long skipped = 0;
            while (skipped < count && vW() >= 0) skipped++;
            return skipped;
        }

        /// <summary>The bytes that can be read without blocking.</summary>
        public virtual int vA()
        {
            if (stream != null && stream.CanSeek) return (int)Math.Min(int.MaxValue, Math.Max(0, stream.Length - stream.Position));
            return 0;
        }

        /// <summary>Whether the stream can go back (mark/reset).</summary>
        public virtual bool UU()
        {
            return stream != null && stream.CanSeek;
        }

        /// <summary>Writes one byte (the low 8 bits of value).</summary>
        public virtual void vK(int value)
        {
            if (stream == null) throw new IOException("The stream cannot be written.");
            base.Write(value);
        }

        /// <summary>Writes the whole of data.</summary>
        public virtual void vK(byte[] data)
        {
            WQ(data, 0, data.Length);
        }

        /// <summary>Writes text as bytes in the engine's single-byte encoding.</summary>
        public virtual void vK(string text)
        {
            vK(ewa.BU(text));
        }

        public virtual void vK(long value)
        {
            vK((int)value);
        }

        public virtual void vK(char value)
        {
            vK((int)value);
        }

        /// <summary>Writes length bytes of data from offset.</summary>
        public virtual void WQ(byte[] data, int offset, int length)
        {
            if (stream != null)
            {
                base.Write(data, offset, length);
                return;
            }
            for (int i = 0; i < length; i++) vK(data[offset + i]);
        }

        /// <summary>Flushes written data.</summary>
        public virtual void Uv()
        {
            if (stream != null) base.Flush();
        }

        /// <summary>Closes the stream.</summary>
        public virtual void vQ()
        {
            base.Close();
        }

        // DataStream's names, handed on to the engine's.
        public override int ReadByte() { return vW(); }
        public override int Read(byte[] data) { return TJ(data); }
        public override int Read(byte[] data, int offset, int count) { return Af(data, offset, count); }
        public override long Skip(long count) { return vW(count); }
        public override int Available() { return vA(); }
        public override bool CanSeek() { return UU(); }
        public override void Write(int value) { vK(value); }
        public override void Write(long value) { vK(value); }
        public override void Write(char value) { vK(value); }
        public override void Write(string text) { vK(text); }
        public override void Write(byte[] data) { vK(data); }
        public override void Write(byte[] data, int offset, int count) { WQ(data, offset, count); }
        public override void Flush() { Uv(); }
        public override void Close() { vQ(); }

        /// <summary>A System.IO.Stream view of a BSi (reads and writes go through it).</summary>
        public static implicit operator Stream(BSi stream)
        {
            if (stream == null) return null;
            return stream.k != null && stream.GetType() == typeof(BSi) ? stream.k : new Adapter(stream);
        }

        /// <summary>A BSi over a System.IO.Stream (the BSi itself when the stream is a view of one).</summary>
        public static implicit operator BSi(Stream stream)
        {
            if (stream == null) return null;
            Adapter view = stream as Adapter;
            return view != null ? view.Source : new BSi(stream);
        }

        private sealed class Adapter : Stream
        {
            internal readonly BSi Source;

            internal Adapter(BSi source)
            {
                Source = source;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = Source.Af(buffer, offset, count);
                return n < 0 ? 0 : n;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                Source.WQ(buffer, offset, count);
            }

            public override void Flush()
            {
                Source.Uv();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing) Source.vQ();
                base.Dispose(disposing);
            }

            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
        }
    }
}
