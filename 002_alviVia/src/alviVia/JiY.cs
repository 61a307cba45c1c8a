/*
 * Presents bytes pulled from a JiN source as a read-only Stream. B() refills a 131072-byte buffer
 * from the pending JoP, and it asks source.lf to fill pending only when pending.L() reports
 * nothing left. t() returns one byte, while Read and ReadAsync copy runs out of the buffer and
 * refill it as it drains. A count of 0 after a refill means the source is exhausted. Writing,
 * seeking, setting length and flushing throw Jqo 508, and Length and Position report 0.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
namespace alviVia
{
    // -- Stream Classes --
    internal sealed class JiY : Stream
    {
        /// <summary>
        /// Holds at most 131072 bytes. position is the next unread index and count is the number of
        /// valid bytes, so position &gt;= count means the buffer is empty.
        /// </summary>
        private byte[] buffer;
        private JoP pending = new JoP();
        private int position;
        private int count;
        private JiN source = null;
        internal JiY(JiN source)
        {
            buffer = new byte[131072];
            position = 0;
            count = 0;
            this.source = source;
        }
        /// <summary>
        /// Returns the next byte as 0..255, or -1 once a refill leaves count at 0.
        /// </summary>
        public int t()
        {
            int value = -1;
            if (position >= count)
            {
                B();
                if (count == 0)
                    return value;
            }
            value = buffer[position++] & 255;
            return value;
        }
        public override int Read(byte[] destination, int offset, int length)
        {
            // The first byte comes through t(), so an exhausted source returns 0 before
            // destination is touched.
            int total = t();
            if (total == -1)
                return 0;
            destination[offset] = (byte)total;
            total = 1;
            length--;
            int chunk = 0;
            while (length > 0)
            {
                if (position >= count)
                {
                    B();
                    // A dry source ends the read early and returns the bytes already copied.
                    if (count == 0)
                        return total;
                }
                // Copies whichever is smaller, the rest of the request or the bytes left in
                // buffer. Reading 10 with position 4 and count 8: t() takes one byte, this copies
                // 3, and a refill supplies the other 6.
                chunk = length < (count - position) ? length : (count - position);
                Jiu.Y(buffer, position, destination, total + offset, chunk);
                length -= chunk;
                position += chunk;
                total += chunk;
            }
            return total;
        }
        public async override Task<int> ReadAsync(byte[] destination, int offset, int length, CancellationToken cancellationToken)
        {
            // Same steps as Read; nothing here is awaited.
            int total = t();
            if (total == -1)
                return 0;
            destination[offset] = (byte)total;
            total = 1;
            length--;
            int chunk = 0;
            while (length > 0)
            {
                if (position >= count)
                {
                    B();
                    if (count == 0)
                        return total;
                }
                chunk = length < (count - position) ? length : (count - position);
                Jiu.Y(buffer, position, destination, total + offset, chunk);
                length -= chunk;
                position += chunk;
                total += chunk;
            }
            return total;
        }
        public int i()
        {
            return 0;
        }
        public override void Flush()
        {
            throw new Jqo(508, "Not implemented");
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new Jqo(508, "Not implemented");
        }
        public override void SetLength(long value)
        {
            throw new Jqo(508, "Not implemented");
        }
        public override void Write(byte[] source, int offset, int length)
        {
            throw new Jqo(508, "Not implemented");
        }

        // -- Properties --
        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return i(); } }
        public override long Position { get { return 0; } set { } }
        internal void B()
        {
            // Zeroing first means a source that supplies nothing leaves count at 0, which t() and
            // Read treat as end of data.
            position = count = 0;
            if (pending.L() <= 0)
            {
                source.lf(pending);
            }
            if (pending.L() > 0)
            {
                count = pending.L();
                // Caps one refill at the buffer size. With 200000 bytes pending, 131072 are copied
                // and that count is passed to pending.wp.
                if (count >= 131072)
                    count = 131072;
                Jiu.Y(pending.t(), 0, buffer, 0, count);
                pending.wp(count);
            }
        }
    }
} // alviVia
