/*
 * Decodes quoted-printable bytes incrementally. Each P call joins the held-back tail with the new
 * chunk, turns =XX escapes into bytes, removes =CRLF and =LF soft breaks, and keeps any = lacking
 * two following bytes for the next call.
 */
using System.IO;

namespace alviVia
{
    /// <summary>Decodes quoted-printable content chunk by chunk (P), keeping an escape split between chunks for the next one.</summary>
    internal sealed class eag
    {
        /// <summary>
        /// Unfinished escape from the previous call: at most two bytes, the = and one follower.
        /// </summary>
        private byte[] pending = new byte[0];

        public byte[] P(byte[] data, int offset, int length)
        {
            byte[] input = new byte[pending.Length + length];
            System.Buffer.BlockCopy(pending, 0, input, 0, pending.Length);
            System.Buffer.BlockCopy(data, offset, input, pending.Length, length);
            MemoryStream output = new MemoryStream(input.Length);
            int i = 0;
            while (i < input.Length)
            {
                byte b = input[i];
                if (b != (byte)'=')
                {
                    output.WriteByte(b);
                    i++;
                    continue;
                }
                // With "=4" at the end of a chunk the loop stops here; a next chunk starting with
                // "1" completes =41, which is written as 0x41.
                if (i + 2 >= input.Length) break;
                if (input[i + 1] == '\r' && input[i + 2] == '\n') { i += 3; continue; }
                if (input[i + 1] == '\n') { i += 2; continue; }
                int hi = Hex(input[i + 1]), lo = Hex(input[i + 2]);
                // An = not followed by two hex digits is written literally, and only the = itself
                // is skipped.
                if (hi < 0 || lo < 0) output.WriteByte(b);
                else output.WriteByte((byte)(hi * 16 + lo));
                i += hi < 0 || lo < 0 ? 1 : 3;
            }
            pending = new byte[input.Length - i];
            System.Buffer.BlockCopy(input, i, pending, 0, pending.Length);
            return output.ToArray();
        }

        private static int Hex(byte c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            return -1;
        }
    }
}
