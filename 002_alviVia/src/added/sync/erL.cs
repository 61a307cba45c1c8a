using System;
using System.IO;
using System.IO.Compression;

namespace alviVia
{
    /// <summary>
    /// The sync engine's ZLIB (RFC 1950) codec, used chunk by chunk: AS2/AS3 compressed content
    /// (eoq: V feeds compressed input, j drains what it inflates to) and FTP "MODE Z" transfers
    /// (etL: B encodes an outgoing chunk, o decodes an incoming one). Inflating is handed on to
    /// DeflateStream, which reads the fed input as it arrives; a ZLIB header is skipped, raw
    /// deflate data is taken as it is. .NET's DeflateStream cannot flush in the middle of a
    /// stream, so each outgoing chunk is written as ZLIB-framed non-final stored deflate blocks,
    /// which any inflater reads; B(int) sets the level named in the ZLIB header.
    /// </summary>
    internal class erL
    {
        private int level = 6;
        private bool headerSent;
        private InputPipe input;
        private DeflateStream inflater;
        private byte[] header = new byte[0];
        private bool headerDone;

        public erL()
        {
        }

        /// <summary>Sets the compression level (0-9).</summary>
        public void B(int compressionLevel)
        {
            level = Math.Max(0, Math.Min(9, compressionLevel));
        }

        /// <summary>Encodes a chunk for sending: the ZLIB header before the first chunk, then the data as stored deflate blocks.</summary>
        public byte[] B(byte[] data, int offset, int length)
        {
            MemoryStream output = new MemoryStream(length + 16);
            if (!headerSent)
            {
                int flevel = level < 2 ? 0 : level < 6 ? 1 : level == 6 ? 2 : 3;
                int cmfFlg = (0x78 << 8) | (flevel << 6);
                cmfFlg += 31 - cmfFlg % 31;
                output.WriteByte((byte)(cmfFlg >> 8));
                output.WriteByte((byte)cmfFlg);
                headerSent = true;
            }
            while (length > 0)
            {
                int block = Math.Min(length, 65535);
                output.WriteByte(0);
                output.WriteByte((byte)block);
                output.WriteByte((byte)(block >> 8));
                output.WriteByte((byte)~block);
                output.WriteByte((byte)(~block >> 8));
                output.Write(data, offset, block);
                offset += block;
                length -= block;
            }
            return output.ToArray();
        }

        /// <summary>Decodes a received chunk: returns all the data it inflates to so far.</summary>
        public byte[] o(byte[] data, int offset, int length)
        {
            V(data, offset, length);
            MemoryStream output = new MemoryStream();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = j(chunk, 0, chunk.Length)) > 0) output.Write(chunk, 0, count);
            return output.ToArray();
        }

        /// <summary>Feeds compressed input to the inflater.</summary>
        public void V(byte[] data, int offset, int length)
        {
            if (input == null)
            {
                input = new InputPipe();
                inflater = new DeflateStream(input, CompressionMode.Decompress);
            }
            if (!headerDone)
            {
                // The two ZLIB header bytes (and a preset dictionary id) may come split over calls.
                byte[] joined = new byte[header.Length + length];
                Array.Copy(header, joined, header.Length);
                Array.Copy(data, offset, joined, header.Length, length);
                if (joined.Length < 2) { header = joined; return; }
                bool zlib = (joined[0] & 0x0F) == 8 && ((joined[0] << 8) | joined[1]) % 31 == 0;
                int skip = zlib ? ((joined[1] & 0x20) != 0 ? 6 : 2) : 0;
                if (joined.Length < skip) { header = joined; return; }
                headerDone = true;
                header = new byte[0];
                data = joined;
                offset = skip;
                length = joined.Length - skip;
            }
            input.Add(data, offset, length);
        }

        /// <summary>Reads inflated data into the buffer; returns the count, 0 when the input fed so far gives no more.</summary>
        public int j(byte[] buffer, int offset, int count)
        {
            if (inflater == null) return 0;
            try
            {
                return inflater.Read(buffer, offset, count);
            }
            catch (InvalidDataException ex)
            {
                throw new ewr(ex, 447, "Invalid compressed data: " + ex.Message);
            }
        }

        /// <summary>Ends the stream and makes the codec ready for a new one.</summary>
        public void S()
        {
            if (inflater != null) inflater.Dispose();
            inflater = null;
            input = null;
            header = new byte[0];
            headerDone = false;
            headerSent = false;
        }

        /// <summary>The compressed input fed so far, read by the inflater as it comes (0 when all is read).</summary>
        private sealed class InputPipe : Stream
        {
            private readonly MemoryStream data = new MemoryStream();
            private long position;

            public void Add(byte[] bytes, int offset, int count)
            {
                if (position == data.Length) { data.SetLength(0); position = 0; }
                data.Position = data.Length;
                data.Write(bytes, offset, count);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                data.Position = position;
                int read = data.Read(buffer, offset, count);
                position += read;
                return read;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
