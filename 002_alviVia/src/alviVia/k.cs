/*
 * Buffers written bytes and hands them to a JiN target in batches through target.lJ. Jio collects
 * data in pending and flushes once pending.L() reaches 131072, and Jiq wraps a Jio as a JaJ
 * writer. Reading, seeking and setting length throw Jqo 508.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
namespace alviVia
{
    internal sealed class Jiq : JaJ
    {
        public Jiq(JiN target)
            : base(new Jio(target))
        {
        }
    }
    internal sealed class Jio : Stream
    {
        private JiN target = null;
        private JoP pending = new JoP();
        internal Jio(JiN target)
        {
            this.target = target;
        }
        /// <summary>
        /// The int is cast to byte, so only its low 8 bits are kept.
        /// </summary>
        public async Task E(int value)
        {
            pending.S((byte)value);
            if (pending.L() >= 131072)
                await FlushAsync();
        }
        public override void Write(byte[] source, int offset, int length)
        {
            pending.B(JqY.S(source, offset, length), length);
            if (pending.L() >= 131072)
                Flush();
        }
        public async override Task WriteAsync(byte[] source, int offset, int length, CancellationToken cancellationToken)
        {
            pending.B(JqY.S(source, offset, length), length);
            if (pending.L() >= 131072)
                await FlushAsync(cancellationToken);
        }
        /// <summary>
        /// Sends everything pending in one call to target.lJ, then clears it. With writes of 100000
        /// and then 40000 bytes, the second write crosses 131072 and a single 140000-byte batch
        /// goes out.
        /// </summary>
        public override void Flush()
        {
            if (pending.L() > 0)
            {
                target.lJ(pending);
                pending.H();
            }
        }
        public async override Task FlushAsync(CancellationToken cancellationToken)
        {
            if (pending.L() > 0)
            {
                target.lJ(pending);
                pending.H();
            }
        }
        /// <summary>
        /// After flushing, target.lJ is called once more with pending cleared, so the last batch
        /// the target sees is empty.
        /// </summary>
        public override void Close()
        {
            Flush();
            pending.H();
            target.lJ(pending);
        }
        public override int Read(byte[] destination, int offset, int length)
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
        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return 0; } }
        public override long Position { get { return 0; } set { } }
    }
} // alviVia
