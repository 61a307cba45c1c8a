namespace alviVia {
	/// <summary>
	/// One entry of an archive of the async archive components (JuK and the tar component Jur, whose
	/// Juz derives from it): Ol/C the file on disk, V/t the name in the archive, w/k the size and z the
	/// packed size (-1 while unknown), B/L the DOS attribute bits, OK the stream the data comes from
	/// instead of a file (nothing in the program hands an entry one, so it is null: the data comes
	/// from the file), M/a the modification time (ticks), Oh/On the symlink and Oi/OO the hardlink
	/// target, Ox/Op the tar mode field.
	/// </summary>
	internal class Juf {
		private string fileName = "";
		private string entryName = "";
		private long size = -1L;
		private long packedSize = -1L;
		private int attributes;
		private JaJ stream;
		private long modified;
		private string symlink = "";
		private string hardlink = "";
		private byte[] mode;

		public Juf() {
		}

		/// <summary>
		/// Writes mode (its octal digits, e.g. "644") into the 8-byte tar mode field: zeros before
		/// it, a NUL after ("0000644" and NUL), as the tar header Juv keeps it.
		/// </summary>
		public static void M(byte[] mode, byte[] field) {
			for (int i = 0; i < field.Length - 1; i++) field[i] = 48;
			System.Array.Copy(mode, 0, field, field.Length - 1 - mode.Length, mode.Length);
			field[field.Length - 1] = 0;
		}

		public string Ol() {
			return fileName;
		}

		public void C(string value) {
			fileName = value ?? "";
		}

		public string V() {
			return entryName;
		}

		public void t(string value) {
			entryName = value ?? "";
		}

		public long w() {
			return size;
		}

		public void k(long value) {
			size = value;
		}

		public void z(long value) {
			packedSize = value;
		}

		/// <summary>
		/// The bytes the entry stands for, for progress totals: its size once known, else the length
		/// of its file (0 for a directory or a missing file).
		/// </summary>
		public long OO() {
			if (size >= 0) return size;
			if (fileName.Length == 0) return 0L;
			Jox file = new Jox(fileName);
			return file.j() && !file.fh() ? file.S() : 0L;
		}

		public int B() {
			return attributes;
		}

		public void L(int value) {
			attributes = value;
		}

		public JaJ OK() {
			return stream;
		}

		public long M() {
			return modified;
		}

		public void a(long ticks) {
			modified = ticks;
		}

		public string Oh() {
			return symlink;
		}

		public void On(string value) {
			symlink = value ?? "";
		}

		public string Oi() {
			return hardlink;
		}

		public void OO(string value) {
			hardlink = value ?? "";
		}

		public byte[] Ox() {
			return mode;
		}

		public void Op(byte[] value) {
			mode = value;
		}
	}
}
