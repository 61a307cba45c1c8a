/*
 * Wraps a byte source so that every line break comes out as CR LF: a lone CR or a lone LF becomes
 * CR LF, and an existing CR LF stays a single pair. vW returns one byte at a time and remembers
 * the break it just emitted in pendingBreak.
 */
namespace alviVia {
    internal sealed class Btu : BSi {
        private BSi source = null;
        private int pendingBreak = -1;
        private bool skipLineFeed = false;

        internal Btu(BSi source) {
            this.source = source;
        }
        public override int vW() {
            if (this.pendingBreak != -1) {
                if (this.pendingBreak == 13) {
                    this.skipLineFeed = true;
                }
                this.pendingBreak = -1;
                return 10;
            }
            int value = source.vW();
            if (this.skipLineFeed) {
                this.skipLineFeed = false;
                // Trace for "a\r\nb": the source CR returns 13, the next call returns 10 and sets
                // skipLineFeed, and this call drops the source LF and moves on to b.
                if (value == 10) {
                    return vW();
                }
            }
            if (value == 13 || value == 10) {
                this.pendingBreak = value;
                return 13;
            }
            return value;
        }
        /// <summary>
        /// Stops at count, at the end of the buffer, or when vW returns -1, and returns the number
        /// of bytes written.
        /// </summary>
        public override int Af(byte[] buffer,
                                                 int offset,
                                                 int count) {
            int position = offset;
            for (int index = 0; index < count && position < buffer.Length; index++,
            position++) {
                int value = vW();
                if (value == -1) {
                    break;
                }
                buffer[position] = (byte)value;
            }
            return position -
                   offset;
        }
    }
}
