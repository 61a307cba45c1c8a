/*
 * Each call to E skips non-alphabet bytes and collects symbol values in quad, writing up to three
 * bytes per full group. quad and count persist between calls, so pieces must be passed in order to
 * one instance.
 */
namespace alviVia
{
    /// <summary>Decodes base64 in pieces (E); a group of four symbols split between pieces is finished with the next (the twin of the sync eoz).</summary>
    internal sealed class Jhz
    {
        private static readonly sbyte[] table = new sbyte[128];
        private readonly sbyte[] quad = new sbyte[4];
        private int count;

        static Jhz()
        {
            for (int i = 0; i < table.Length; i++) table[i] = -1;
            string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
            for (int i = 0; i < alphabet.Length; i++) table[alphabet[i]] = (sbyte)i;
            // 99 marks padding; it lies outside the 0–63 symbol range, so a padded group writes
            // one or two bytes instead of three.
            table['='] = 99;
        }

        public byte[] E(byte[] data, int offset, int length)
        {
            Jqz result = new Jqz();
            for (int position = offset; position < offset + length; position++)
            {
                byte c = data[position];
                // Line breaks, spaces and bytes of 128 or more are skipped without advancing
                // count.
                if (c >= table.Length || table[c] < 0) continue;
                quad[count++] = table[c];
                if (count < 4) continue;
                count = 0;
                result.o((byte)(quad[0] << 2 | quad[1] >> 4));
                // Example: "QQ==" gives 16,16,99,99, so one byte, 16<<2 | 16>>4 = 65.
                if (quad[2] == 99) continue;
                result.o((byte)(quad[1] << 4 | quad[2] >> 2));
                if (quad[3] == 99) continue;
                result.o((byte)(quad[2] << 6 | quad[3]));
            }
            return result.H();
        }
    }
}
