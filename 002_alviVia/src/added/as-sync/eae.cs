/*
 * Wraps a byte source and returns only the chunk data of a chunked body, one byte per vW call.
 * Along the way it consumes size lines, the line break after each chunk and the trailer.
 */
using System;
using System.Text;

namespace alviVia
{
    /// <summary>Reads a body sent with Transfer-Encoding: chunked and gives the data without the chunk framing.</summary>
    internal sealed class eae : BSi
    {
        private readonly BSi input;
        /// <summary>
        /// Bytes still to return from the current chunk; zero means a size line must be read next.
        /// </summary>
        private long left;
        private bool done;

        public eae(BSi input)
        {
            this.input = input;
        }

        public override int vW()
        {
            if (done) return -1;
            if (left == 0)
            {
                if (!NextChunk()) return -1;
            }
            int b = input.vW();
            if (b < 0) throw new ewr(1120, "The chunked body ended early.");
            // After a chunk's last byte, the line break that closes the chunk is consumed.
            if (--left == 0) Line();
            return b;
        }

        private bool NextChunk()
        {
            string size = Line();
            int semicolon = size.IndexOf(';');
            if (semicolon >= 0) size = size.Substring(0, semicolon);
            // Extensions after ';' are dropped and the size is read as hex, so "1a;x=y" gives 26.
            left = Convert.ToInt64(size.Trim(), 16);
            if (left > 0) return true;
            while (Line().Length > 0) { }
            done = true;
            return false;
        }

        private string Line()
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = input.vW()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return line.ToString();
        }
    }
}
