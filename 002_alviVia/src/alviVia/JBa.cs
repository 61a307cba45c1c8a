/*
 * Adapts a Jhr writer to the JaJ stream interface. Single-byte, synchronous and asynchronous
 * writes all go straight to the writer with the final flag false, and the cancellation token is
 * ignored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
    internal sealed class JBa : JaJ {
        private Jhr writer;
        private bool ownsWriter = false;
        public JBa(Jhr writer, bool ownsWriter) {
            this.writer = writer;
            this.ownsWriter = ownsWriter;
        }
        public override void Wr(int value) {
            O(new byte[] { (byte)value }, 0, 1);
        }
        public override void O(byte[] buffer, int offset, int count) {
            writer.Y(buffer, offset, count, false);
        }
        public override async Task N(byte[] buffer, int offset, int count, CancellationToken cancellationToken) {
            await writer.R(buffer, offset, count, false);
        }
        public override void QN() {
            try {
                try {
                    // Closing writes zero bytes with the final flag true, and any failure becomes
                    // a Jqo. gd still runs when ownsWriter is set, even if that write threw.
                    writer.Y(JY.bil, 0, 0, true);
                }
                catch (Exception exception) {
                    throw new Jqo(exception);
                }
            }
            finally {
                if (ownsWriter) {
                    writer.gd();
                }
            }
        }
    }
}
