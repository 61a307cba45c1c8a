/*
 * Buffers a BSi source in 4 KB reads, lets callers push bytes back in front of the unread data
 * with k, and can rewrite bare LF bytes as CRLF while filling.
 */
using System.IO;
using nsoftware.IPWorksEDI;

namespace alviVia
{
    internal sealed class eoY : BSi
    {
        public eoY(BSi s) { source = s; }
        public eoY(BSi s, bool normalize) : this(s) { normalizeLineEndings = normalize; }
        public override int vA() { int available = count - position + source.vA(); return available > 0 ? available : 0; }
        /// <summary>
        /// Refills until length bytes are copied; returns -1 only if the data ends before any byte,
        /// otherwise the partial count.
        /// </summary>
        public override int Af(byte[] data, int offset, int length) {int read = 0; while (read < length) { if (!(position < count)) { Fill(); if (count == 0) { return read == 0 ? -1 : read; } } int chunk = length - read; if (count - position < chunk) chunk = count - position; Bhu.k(buffer, position, data, offset, chunk); position += chunk; offset += chunk; read += chunk; } return read;}
        /// <summary>
        /// Unlike Af, end of data throws instead of returning -1.
        /// </summary>
        public override int vW() { if (!(position < count)) { Fill(); if (count == 0) throw new System.IO.IOException("No more data."); } return buffer[position++] & 255;}
        public override int TJ(byte[] data) {return Af(data, 0, data.Length); }
        public override void vQ() { source.vQ(); }
        /// <summary>
        /// Pushed bytes go before the unread ones: 10 pushed with 30 unread gives a 4096-byte
        /// array, count 40, position 0.
        /// </summary>
        public void k(byte[] data) { int total = data.Length + count - position; byte[] merged = new byte[total > 4096 ? total : 4096]; Bhu.k(data, 0, merged, 0, data.Length); Bhu.k(buffer, position, merged, data.Length, count - position); buffer = merged; position = 0; count = total; }
        /// <summary>
        /// Reads at most 4095 bytes so that a chunk ending in CR can take one more byte, keeping a
        /// CR LF pair together instead of leaving LF as a bare byte at index 0 of the next chunk. A
        /// normalized chunk over 4096 bytes replaces the buffer array.
        /// </summary>
        private void Fill() { if(normalizeLineEndings) { this.count = this.position = 0; this.count = source.Af(buffer, position, 4095); if (this.count < 0) this.count = 0; if(this.count > 0) { if(buffer[this.count-1] == 13) { if(source.Af(buffer, this.count, 1) == 1) this.count++; } edB normalized = new edB(this.count); int start = 0; for(int idx=0;idx<this.count;idx++) { if(buffer[idx] == 10 && (idx==0 || (idx>0 && !(buffer[idx-1]==13)))) { normalized.Ap(buffer, start,idx); normalized.TJ("\r\n"); start = idx+1; } } if(start<this.count) { normalized.Ap(buffer, start, this.count); } if(normalized.j()>4096) { buffer = normalized.V(); } else { Bhu.k(normalized.V(), 0, buffer, 0, normalized.j()); } this.count = normalized.j(); } } else { this.count = this.position = 0; this.count = source.Af(buffer, position, 4096); if (this.count < 0) this.count = 0; } }
        private byte[] buffer = new byte[4096];
        private int position = 0, count = 0;
        private bool normalizeLineEndings = false;
        private BSi source = null;
    }
}
