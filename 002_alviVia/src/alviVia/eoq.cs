/*
 * Decompresses a compressed MIME part streamed in pieces. k removes PEM framing, decodes Base64
 * when the headers or the PEM data call for it, and feeds ehB. We gathers compressed content in a
 * 64 KB buffer and inflates it in batches. E flushes the rest, marks the end and checks that
 * parsing finished. Output goes to Wb or Ws, chosen once by the alternate flag.
 */
using System;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;

namespace alviVia
{
    internal sealed class eoq : eiY
    {
        /// <summary>
        /// Headers are lower-cased, so the Base64 check ignores case, but it needs exactly one
        /// space after the colon.
        /// </summary>
        internal eoq(eaS target, string headers, bool alternate) { this.output = target; this.alternateOutput = alternate; this.parser = new ehB(this); headers = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture); if (headers.Contains("content-transfer-encoding: base64")) { this.base64Decoder = new eoz(); } }
        /// <summary>
        /// The return value counts bytes of pending plus decoded input consumed by the parser;
        /// leftovers are kept for the next call. Error 447 becomes "Missing data", and any other
        /// failure is reported as a decompression failure.
        /// </summary>
        public int k(byte[] data, int offset, int length) { try { if (pemDetector.B(data, offset, length)) { data = pemDetector.rO(); offset = pemDetector.rv(); length = pemDetector.rU(); if (length == 0) return 0; if (this.base64Decoder == null && pemDetector.rd()) { this.base64Decoder = new eoz(); } } if (this.base64Decoder != null) { data = this.base64Decoder.a(data, offset, length); offset = 0; length = data.Length; } byte[] combined = new byte[this.pending.Length + length]; Bhu.k(this.pending, 0, combined, 0, this.pending.Length); Bhu.k(data, offset, combined, this.pending.Length, length); int consumed = this.parser.Qm(combined, 0); this.pending = new byte[combined.Length - consumed]; Bhu.k(combined, consumed, this.pending, 0, combined.Length - consumed); return consumed; } catch(Exception ex) { if ((ex is ewr) && ((ewr)ex).E() == 447) { throw new eaN(ex, 447, "Missing data."); } throw new eaN(ex, 10501, "Decompression failed."); } }
        /// <summary>
        /// Data is inflated only when the buffer would fill, and with last false; smaller pieces
        /// wait for the next call or E.
        /// </summary>
        public void We(byte[] data, int offset, int length) { if (!(this.bufferedCount + length < this.buffer.Length)) { byte[] combined = new byte[this.bufferedCount + length]; Bhu.k(this.buffer, 0, combined, 0, this.bufferedCount); Bhu.k(data, offset, combined, this.bufferedCount, length); Decompress(combined, 0, combined.Length, false); this.bufferedCount = 0; } else { Bhu.k(data, offset, this.buffer, this.bufferedCount, length); this.bufferedCount += length; } }
        /// <summary>
        /// Drains the inflater in 64 KB chunks. When last is set and nothing came out, an empty
        /// call still sends the end flag.
        /// </summary>
        private void Decompress(byte[] data, int offset, int length, bool last) { this.inflater.V(data, offset, length); int produced = 0; bool sent = false; byte[] chunk = new byte[65536]; while ((produced = this.inflater.j(chunk, 0, chunk.Length)) > 0) { sent = true; if (this.alternateOutput) { this.output.Wb(chunk, 0, produced, last); } else { this.output.Ws(chunk, 0, produced, last); } } if (last && !sent) { if (this.alternateOutput) { this.output.Wb(chunk, 0, 0, true); } else { this.output.Ws(chunk, 0, 0, true); } } }
        /// <summary>
        /// Some end-flagged write reaches output even with no buffered data. Parse completion is
        /// checked only after that write, and inflater.S runs last.
        /// </summary>
        public void E() { byte[] remaining = this.pemDetector.rG(); if (remaining != null) k(remaining, 0, remaining.Length); if (this.bufferedCount > 0) { this.Decompress(this.buffer, 0, this.bufferedCount, true); } else if (this.alternateOutput) { this.output.Wb(this.buffer, 0, 0, true); } else { this.output.Ws(this.buffer, 0, 0, true); } if (!this.parser.x) { throw new eaN(447, "No more data."); } this.inflater.S(); }

        private eaS output = null;
        private ehB parser = null;
        private byte[] pending = new byte[0];
        private int bufferedCount = 0;
        private byte[] buffer = new byte[65536];
        private erL inflater = new erL();
        private bool alternateOutput = false;
        private eoz base64Decoder = null;
        private eaP pemDetector = new eaP();
    }
}
