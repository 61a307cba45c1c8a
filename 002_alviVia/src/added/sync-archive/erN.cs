namespace alviVia
{
    /// <summary>
    /// One entry of a sync archive component (erg, the tar component's erf); twin of the async Juf:
    /// xr/E the file on disk, xd/M the name in the archive, xG/w the size and C the packed size (-1
    /// while unknown), xv/L the DOS attribute bits, xZ the stream the data comes from instead of a
    /// file (nothing hands an entry one, so it is null), xU/H the modification time (ticks), xh/D the
    /// symlink and xf/t the hardlink target, xp/X the tar mode field.
    /// </summary>
    internal class erN
    {
        private string fileName = "";
        private string entryName = "";
        private long size = -1L;
        private long packedSize = -1L;
        private int attributes;
        private BSi stream;
        private long modified;
        private string symlink = "";
        private string hardlink = "";
        private byte[] mode;

        public erN()
        {
        }

        /// <summary>
        /// Writes mode (its octal digits, e.g. "644") into the 8-byte tar mode field: zeros before
        /// it, a NUL after.
        /// </summary>
        public static void n(byte[] mode, byte[] field)
        {
            for (int i = 0; i < field.Length - 1; i++) field[i] = 48;
            System.Array.Copy(mode, 0, field, field.Length - 1 - mode.Length, mode.Length);
            field[field.Length - 1] = 0;
        }

        public string xr() { return fileName; }

        public void E(string value) { fileName = value ?? ""; }

        public string xd() { return entryName; }

        public void M(string value) { entryName = value ?? ""; }

        public long xG() { return size; }

        public void w(long value) { size = value; }

        public void C(long value) { packedSize = value; }

        /// <summary>
        /// The bytes the entry stands for, for progress totals: its size once known, else the length
        /// of its file (0 for a directory or a missing file).
        /// </summary>
        public long xx()
        {
            if (size >= 0) return size;
            if (fileName.Length == 0) return 0L;
            return new Bhq(fileName).pZ();
        }

        public int xv() { return attributes; }

        public void L(int value) { attributes = value; }

        public BSi xZ() { return stream; }

        public long xU() { return modified; }

        public void H(long ticks) { modified = ticks; }

        public string xh() { return symlink; }

        public void D(string value) { symlink = value ?? ""; }

        public string xf() { return hardlink; }

        public void t(string value) { hardlink = value ?? ""; }

        public byte[] xp() { return mode; }

        public void X(byte[] value) { mode = value; }
    }
}
