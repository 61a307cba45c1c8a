/*
 * Decodes the chunked framing as bytes are read: Ql hands out data bytes while the current chunk's
 * counter lasts, reads the next size line when it reaches zero, and stops for good at the
 * zero-size chunk. T and l are built on Ql one byte at a time, so all framing handling lives in
 * Ql, NextChunk and Line.
 */
using System;
using System.Text;

namespace alviVia
{
    /// <summary>Reads a body sent with Transfer-Encoding: chunked and gives the data without the chunk framing (the twin of the sync eae).</summary>
    internal sealed class JSe : JaJ
    {
        private readonly JaJ input;
        private long left;
        private bool done;

        public JSe(JaJ input)
        {
            this.input = input;
        }

        public override int Ql()
        {
            if (done) return -1;
            // left is zero before the first chunk and after each chunk ends, which is when the
            // next size line has to be read.
            if (left == 0 && !NextChunk()) return -1;
            int b = input.Ql();
            if (b < 0) throw new Jqo(1120, "The chunked body ended early.");
            // After a chunk's last byte, the line break ending its data is consumed so the next
            // read starts at a size line.
            if (--left == 0) Line();
            return b;
        }

        public override int T(byte[] buffer, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                int b = Ql();
                if (b < 0) break;
                buffer[offset + read++] = (byte)b;
            }
            // -1 marks the end only when no byte was read; a partial read returns its count.
            return read > 0 ? read : -1;
        }

        public override System.Threading.Tasks.Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
        {
            // Runs synchronously and returns an already-completed task; the token is not checked.
            return System.Threading.Tasks.Task.FromResult(T(buffer, offset, count));
        }

        private bool NextChunk()
        {
            string size = Line();
            int semicolon = size.IndexOf(';');
            if (semicolon >= 0) size = size.Substring(0, semicolon);
            // Chunk extensions after ';' are dropped and the size is hex, so "1A;x=y" gives 26; a
            // size that is not hex makes Convert.ToInt64 throw FormatException.
            left = Convert.ToInt64(size.Trim(), 16);
            if (left > 0) return true;
            // After the zero-size chunk, trailer lines are read and discarded up to the empty line
            // or the end of input.
            while (Line().Length > 0) { }
            done = true;
            return false;
        }

        private string Line()
        {
            StringBuilder line = new StringBuilder();
            int b;
            // CRs are dropped and reading stops at LF or end of input, so both CRLF and a bare LF
            // end a line.
            while ((b = input.Ql()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return line.ToString();
        }
    }
}
