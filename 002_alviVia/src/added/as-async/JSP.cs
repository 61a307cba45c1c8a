using System;

namespace alviVia
{
    /// <summary>
    /// Finds CMS data armoured as PEM ("-----BEGIN CMS-----" ... "-----END CMS-----") in data that arrives in
    /// pieces (j): when it reports output, R()/i()/H() give the slice to use (the body between the markers, or the
    /// data as it is when there is no armour), D() tells whether the data is armoured, w() gives what is held back
    /// at the end (the twin of the sync eaP).
    /// </summary>
    internal sealed class JSP
    {
        private static readonly byte[] begin = JqY.Ux("-----BEGIN CMS-----");
        private static readonly byte[] end = JqY.Ux("-----END CMS-----");
        private bool lookingForBegin = true;
        private bool inBody;
        private byte[] output;
        private int outputOffset, outputLength;
        private Jqz buffer = new Jqz();

        public byte[] R() { return output; }
        public int i() { return outputOffset; }
        public int H() { return outputLength; }
        public bool D() { return inBody; }

        /// <summary>What was held back: the unfinished start of data that was never armoured; throws when an armour was not closed.</summary>
        public byte[] w()
        {
            if (inBody && !JqY.Qr(buffer.H(), end)) throw new Jqo(10000, "Invalid PEM data.");
            if (lookingForBegin && !inBody && buffer.D() > 0)
            {
                byte[] pending = buffer.H();
                buffer = new Jqz();
                lookingForBegin = false;
                return pending;
            }
            return null;
        }

        public bool j(byte[] data, int offset, int length)
        {
            bool hasOutput = false;
            if (lookingForBegin)
            {
                int needed = Math.Min(begin.Length - buffer.D(), length);
                buffer.k(data, offset, offset + needed);
                byte[] held = buffer.H();
                if (StartsWith(begin, held))
                {
                    if (held.Length < begin.Length)
                    {
                        output = new byte[0];
                        outputOffset = outputLength = 0;
                        return true;
                    }
                    inBody = true;
                    lookingForBegin = false;
                    buffer = new Jqz();
                    offset += needed;
                    length -= needed;
                    output = data;
                    outputOffset = offset;
                    outputLength = length;
                    hasOutput = true;
                }
                else
                {
                    lookingForBegin = false;
                    if (needed < length)
                    {
                        buffer.k(data, offset + needed, offset + length);
                        output = buffer.H();
                        outputOffset = 0;
                        outputLength = output.Length;
                        hasOutput = true;
                    }
                    else if (held.Length > 0)
                    {
                        output = held;
                        outputOffset = 0;
                        outputLength = held.Length;
                        hasOutput = true;
                    }
                    buffer = new Jqz();
                    return hasOutput;
                }
            }
            if (inBody)
            {
                if (buffer.D() > 0)
                {
                    buffer.k(data, offset, offset + length);
                    Trailing();
                    output = new byte[0];
                    outputOffset = outputLength = 0;
                    return true;
                }
                int start = Math.Max(offset, offset + length - (end.Length + 8));
                for (int position = start; position < offset + length; position++)
                {
                    if (data[position] != (byte)'-') continue;
                    buffer.k(data, position, offset + length);
                    Trailing();
                    output = data;
                    outputOffset = offset;
                    outputLength = position - offset;
                    return true;
                }
            }
            return hasOutput;
        }

        /// <summary>Only white space may follow the end marker; the marker alone is kept.</summary>
        private void Trailing()
        {
            byte[] held = buffer.H();
            if (held.Length <= end.Length) return;
            for (int i = end.Length; i < held.Length; i++)
                if (held[i] != ' ' && held[i] != '\t' && held[i] != '\r' && held[i] != '\n') throw new Jqo(10000, "Invalid PEM data.");
            buffer = new Jqz(held, 0, end.Length);
        }

        private static bool StartsWith(byte[] pattern, byte[] data)
        {
            for (int i = 0; i < data.Length && i < pattern.Length; i++) if (pattern[i] != data[i]) return false;
            return true;
        }
    }
}
