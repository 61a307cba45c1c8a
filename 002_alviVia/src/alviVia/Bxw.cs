/*
 * Read-only Stream that produces a multipart body one byte at a time from a BxM, since the length
 * is not known beforehand. n() walks a state machine: boundary line, CRLF, the current part's
 * bytes, CRLF, then the next part. Once no part remains it writes the closing '--' and a CRLF. The
 * first part comes from message.oi() and the rest from message.u() in order, and Read just pulls
 * n() until it returns -1.
 */
using alviVia;
using System;
using System.IO;

namespace alviVia {

    // An internal class to serialize the elements onto the wire.
    // We're using a Stream because we don't know the length beforehand.

    internal sealed class Bxw : Stream {
        private Btr currentPart = null;
        /// <summary>
        /// Starts at -1 because the first part is oi(); state 5 advances this to 0 for the first
        /// entry of u().
        /// </summary>
        private int partIndex = -1;
        /// <summary>
        /// Step of n(): 0 boundary, 1 and 2 CRLF or the closing '--', 3 part bytes, 4 and 5 CRLF
        /// after a part, 6 and 7 final CRLF, 8 end.
        /// </summary>
        private int state = 0;
        private BxM message = null;
        private String boundaryLine = null;
        private int boundaryPosition = 0;

        public Bxw(BxM multipartMessage) {
            message = multipartMessage;
            this.currentPart = message.oi();
            this.partIndex = -1;
            this.boundaryPosition = 0;
            this.boundaryLine = "--" + message.E();
        }

        /// <summary>
        /// Returns the next byte, or -1 at the end. With boundary b, oi() part X and one u() part
        /// Y, the output is --b CRLF X CRLF --b CRLF Y CRLF --b-- CRLF; with oi() null it is only
        /// --b-- CRLF.
        /// </summary>
        public int n() {
            int result = -1;
            switch (state) {
            case 0:
                if (this.boundaryPosition >= 0 && this.boundaryPosition < this.boundaryLine.Length) {
                    result = this.boundaryLine[this.boundaryPosition];
                    this.boundaryPosition++;
                } else {
                    // The position is rewound for the next boundary, and the call recurses so that
                    // it still returns a real byte.
                    this.boundaryPosition = 0;
                    state++;
                    result = n();
                }
                break;
            case 1:
                if (this.currentPart != null) {
                    result = 13;
                } else {
                    result = '-';
                }
                state++;
                break;
            case 2:
                if (this.currentPart != null) {
                    result = 10;
                    state++;
                } else {
                    result = '-';
                    state = 6;
                }
                break;
            case 3:
                // Part bytes pass through until the part's n() is negative; the recursion then
                // emits the CR of state 4 in the same call.
                result = this.currentPart.n();
                if (result < 0) {
                    state = 4;
                    result = n();
                }
                break;
            case 4:
                result = 13;
                state++;
                break;
            case 5:
                result = 10;
                state = 0;
                // Moves to the next entry of u(); past the last one currentPart becomes null,
                // which makes states 1 and 2 write the closing '--'.
                this.partIndex++;
                if (this.partIndex >= 0 && this.partIndex < message.u().Count) {
                    this.currentPart = (Btr)message.u()[this.partIndex];
                } else {
                    this.currentPart = null;
                }
                break;
            case 6:
                result = 13;
                state++;
                break;
            case 7:
                result = 10;
                state = 8;
                break;
            default:
                result = -1;
                break;
            }
            return result;
        }
        
        #region Stream implementation

        /// <summary>
        /// Fills up to count bytes and stops at the end of data, so it returns 0 once the whole
        /// body has been read.
        /// </summary>
        public override Int32 Read(Byte[] buffer, Int32 offset, Int32 count) {
            int bytesRead = 0;
            for (int j = offset; j < offset + count; j++) {
                int value = n();
                if (value < 0) {
                    break;
                }
                buffer[j] = (byte)value;
                bytesRead++;
            }
            return bytesRead;
        }

        public override Boolean CanRead {
            get { return true; }
        }

        public override Boolean CanSeek {
            get { return false; }
        }

        public override Boolean CanWrite {
            get { return false; }
        }

        public override void Flush() { /* no-op */ }

        /// <summary>
        /// With no length known ahead of time, Length and Position report 0 instead of throwing.
        /// </summary>
        public override Int64 Length {
            get { return 0; }
        }

        public override Int64 Position {
            get { return 0; }
            set { throw new NotSupportedException(); }
        }

        public override Int64 Seek(Int64 offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(Int64 value) {
            throw new NotSupportedException();
        }

        public override void Write(Byte[] buffer, Int32 offset, Int32 count) {
            throw new NotSupportedException();
        }

        #endregion
    }
}
