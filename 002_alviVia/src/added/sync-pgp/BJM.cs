namespace alviVia
{
    /// <summary>
    /// GnuPG keybox (pubring.kbx) of the sync OpenPGP code (twin of the async JNg), for BJd's keybox
    /// layout (a folder with pubring.kbx and private-keys-v1.d). A keybox is a row of blobs, each
    /// "length (4), type (1), version (1), ...": a first blob (type 1, magic "KBXf") and one OpenPGP
    /// blob (type 2) per key, whose header points at the key's transferable-key packets. R tells a
    /// keybox folder, k sets the monitor, g takes the file's bytes and S reads its keys (BJe,
    /// decoded by BJe.t).
    /// </summary>
    internal sealed class BJM
    {
        private BPu monitor;
        private byte[] data = new byte[0];

        public BJM()
        {
        }

        /// <summary>True when path is a folder holding a keybox (pubring.kbx).</summary>
        public static bool R(string path)
        {
            if (BBJ.Dm(path) || !System.IO.Directory.Exists(path)) return false;
            edM file = new edM();
            BBJ.M(path, "pubring.kbx", file);
            return System.IO.File.Exists(file.j());
        }

        /// <summary>Sets the monitor that hears of blobs that cannot be read.</summary>
        public void k(BPu value)
        {
            monitor = value;
        }

        /// <summary>Takes the bytes of a keybox file.</summary>
        public void g(byte[] value)
        {
            data = value ?? new byte[0];
        }

        /// <summary>
        /// The keys of the OpenPGP blobs, in file order. A blob that cannot be read is reported to
        /// the monitor (error 117) and skipped; a length that runs past the end stops the reading.
        /// </summary>
        public Bha S()
        {
            Bha keys = new Bha();
            edd errors = new edd();
            int offset = 0;
            while (offset + 6 <= data.Length)
            {
                int length = BBJ.k(data, offset, 4);
                if (length < 6 || length > data.Length - offset)
                {
                    errors.Tr("Invalid keybox blob length at offset " + offset);
                    break;
                }
                int type = data[offset + 4];
                if (type == 1)
                {
                    if (length < 12 || data[offset + 8] != 'K' || data[offset + 9] != 'B' || data[offset + 10] != 'X' || data[offset + 11] != 'f')
                        errors.Tr("The keybox header blob is not valid.");
                }
                else if (type == 2)
                {
                    int blockOffset = length >= 16 ? BBJ.k(data, offset + 8, 4) : 0;
                    int blockLength = length >= 16 ? BBJ.k(data, offset + 12, 4) : 0;
                    if (blockOffset < 16 || blockLength <= 0 || blockOffset + blockLength > length)
                        errors.Tr("Invalid OpenPGP keybox blob at offset " + offset);
                    else
                        BJe.t(ewa.B(data, offset + blockOffset, blockLength), blockLength, keys, false, errors);
                }
                offset += length;
            }
            for (int index = 0; monitor != null && index < errors.S(); index++)
                monitor.FireError(117, errors.Td(index));
            return keys;
        }
    }
}
