/*
 * Splits a raw message into header text and body bytes at the first blank line (CR LF CR LF),
 * skipping leading whitespace; the constructor does all the work and fills d and v.
 */
using System;
namespace alviVia
{
    internal sealed class JJP
    {
        private bool IsWhitespace(byte value)
        {
            switch (value)
            {
                case 9:
                case 10:
                case 13:
                case 32:
                    return true;
                default:
                    return false;
            }
        }
        public string d = "";
        public byte[] v = null;
        public JJP(byte[] data)
        {
            int num = 0;
            while (num < data.Length && IsWhitespace(data[num]))
            {
                num++;
            }
            bool flag = false;
            int i = num;
            // Scans from the first non-whitespace byte; i stops on the CR that starts the
            // four-byte separator.
            while (!flag && i + 3 < data.Length)
            {
                if (data[i] == 13 && data[i + 2] == 13 && data[i + 1] == 10 && data[i + 3] == 10)
                {
                    flag = true;
                }
                if (!flag)
                {
                    i++;
                }
            }
            if (!flag)
            {
                // Also reached when data is empty or only whitespace.
                throw new ArgumentException("No blank line separates the header from the body.", "data");
            }
            d = JqY.US(data, num, i);
            // For example, the bytes "  A\r\n\r\nXY" give num 2 and i 3, so v gets 9 - 3 - 4 = 2
            // bytes, "XY".
            v = new byte[data.Length - i - 4];
            Array.Copy(data, i + 4, v, 0, v.Length);
        }
    }
}
