using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// Delimited reader of the sync engine, used to take a MIME entity apart (twin of the async uP):
    /// it reads a stream up to a delimiter (g; a blank line ends a header block, "--" and the
    /// boundary end a body part). H gives the bytes before the next delimiter and steps over it; TJ
    /// reads them in pieces (0 at the delimiter, which it steps over); Af reads on regardless of
    /// it. With k(true) a delimiter counts only at the start of a line (as a MIME boundary must
    /// stand), so the line end before it stays with the data; the first such delimiter set also
    /// skips the preamble before the first boundary.
    /// </summary>
    internal sealed class exo
    {
        private readonly BSi input;
        private byte[] delimiter;
        private bool lineStart;
        private bool preambleSkipped;
        private byte[] buffer = new byte[8192];
        private int start, end;
        private bool atEnd, atLineStart = true, delimiterMet;
        private ewY.Codec codec;

        public exo(BSi input, byte[] delimiter)
        {
            this.input = input;
            this.delimiter = delimiter ?? ewY.h;
        }

        /// <summary>Whether a delimiter counts only at the start of a line.</summary>
        public void k(bool value)
        {
            lineStart = value;
        }

        /// <summary>Sets the delimiter (the first one set at line starts skips the preamble).</summary>
        public void g(byte[] value)
        {
            delimiter = value ?? ewY.h;
            delimiterMet = false;
            if (lineStart && !preambleSkipped && delimiter.Length > 0)
            {
                preambleSkipped = true;
                H();
            }
        }

        /// <summary>The charset of the headers read.</summary>
        public void q(ewY.Codec value)
        {
            codec = value;
        }

        /// <summary>The bytes up to the next delimiter, which is read past (empty at the end of the input).</summary>
        public byte[] H()
        {
            MemoryStream result = new MemoryStream();
            byte[] chunk = new byte[4096];
            delimiterMet = false;
            int count;
            while ((count = TJ(chunk)) > 0) result.Write(chunk, 0, count);
            return result.ToArray();
        }

        /// <summary>Reads data before the delimiter into buffer: the count, 0 once the delimiter is read past, -1 at the end.</summary>
        public int TJ(byte[] target)
        {
            if (delimiterMet)
            {
                delimiterMet = false;
                return 0;
            }
            int count = 0;
            while (count < target.Length)
            {
                Fill(delimiter.Length);
                if (start == end) break;
                if (delimiter.Length > 0 && (!lineStart || atLineStart) && end - start >= delimiter.Length && Matches())
                {
                    start += delimiter.Length;
                    atLineStart = delimiter[delimiter.Length - 1] == 10;
                    if (count > 0)
                    {
                        delimiterMet = true;
                        return count;
                    }
                    return 0;
                }
                if (delimiter.Length > 0 && end - start < delimiter.Length && !atEnd) continue;
                byte b = buffer[start++];
                target[count++] = b;
                atLineStart = b == 10;
            }
            return count > 0 ? count : (start == end && atEnd ? -1 : 0);
        }

        /// <summary>Reads up to length bytes whatever they are; the count, -1 at the end.</summary>
        public int Af(byte[] target, int offset, int length)
        {
            Fill(1);
            int count = Math.Min(length, end - start);
            if (count <= 0) return -1;
            Buffer.BlockCopy(buffer, start, target, offset, count);
            start += count;
            atLineStart = target[offset + count - 1] == 10;
            return count;
        }

        private bool Matches()
        {
            for (int i = 0; i < delimiter.Length; i++)
                if (buffer[start + i] != delimiter[i]) return false;
            return true;
        }

        /// <summary>Reads on until at least wanted + 1 bytes are buffered, or the input ends.</summary>
        private void Fill(int wanted)
        {
            while (!atEnd && end - start < wanted + 1)
            {
                if (start > 0)
                {
                    Buffer.BlockCopy(buffer, start, buffer, 0, end - start);
                    end -= start;
                    start = 0;
                }
                if (end == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
                int count = input.Af(buffer, end, buffer.Length - end);
                if (count <= 0) atEnd = true;
                else end += count;
            }
        }
    }
}
