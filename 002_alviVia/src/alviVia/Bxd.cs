/*
 * Write-only Stream that forwards every write to a BSi and records the same bytes in an eaC log
 * under a debug id. The constructor logs an initial text first, so it appears in the log ahead of
 * the forwarded data. Reading, seeking and length queries throw NotSupportedException.
 */
using alviVia;
using System;
using System.IO;

namespace alviVia {
    internal sealed class Bxd : Stream {
        String debugId = "";
        eaC log;
        BSi lowLevelStream;

        public Bxd(BSi llStream, eaC log, String debugID,  String initialSend) {
            lowLevelStream = llStream;
            this.log = log;
            debugId = debugID;
            logInitialSend(initialSend);
        }

        /// <summary>
        /// Forwards before logging, so a range reaches the log only after WQ returns without
        /// throwing.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            lowLevelStream.WQ(buffer, offset, count);
            log.WA(debugId, buffer, offset, count);
        }

        #region Rest of Stream implementation
        public override Boolean CanRead {
            get { return false; }
        }

        public override Boolean CanSeek {
            get { return false; }
        }

        public override Boolean CanWrite {
            get { return true; }
        }

        /// <summary>
        /// Writes go straight to the BSi, so this class has no buffer of its own to flush.
        /// </summary>
        public override void Flush() { /* no-op */ }
        public override Int64 Length {
            get { throw new NotSupportedException(); }
        }

        public override Int64 Position {
            get { throw new NotSupportedException(); }

            set { throw new NotSupportedException(); }
        }

        public override Int32 Read(byte[] buffer, Int32 offset, Int32 count) {
            throw new NotSupportedException();
        }

        public override Int64 Seek(Int64 offset, SeekOrigin where) {
            throw new NotSupportedException();
        }

        public override void SetLength(Int64 value) {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Logs only when log is set and rO() is true, and skips null or empty text. The text is
        /// padded to end in a blank line: 'abc\r\n' gains one CRLF and 'abc' gains two, so the
        /// logged header block is closed before any body bytes follow it.
        /// </summary>
        private void logInitialSend(String initialSend) {
            String text = initialSend;
            if (log != null && log.rO()) {
                if (text == null || text.Length == 0) return;
                if (!text.EndsWith("\r\n\r\n", StringComparison.Ordinal)) { //check for ending CRLFs
                    //text should not be null, based on check above
                    if (text.EndsWith("\r\n", StringComparison.Ordinal)) {
                        text += "\r\n";
                    } else {
                        text += "\r\n\r\n";
                    }
                }
                byte[] msg = ewa.BU(text);
                log.WA(debugId, msg, 0, msg.Length);
            }
        }
        #endregion
    }
}
