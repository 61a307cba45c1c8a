namespace alviVia {
	/// <summary>
	/// One entry of an archive of the async archive components (JuK and the tar component Jur, whose
	/// Juz derives from it): Ol/C the file on disk, V/t the name in the archive, w/k the size and z the
	/// packed size (-1 while unknown), B/L the DOS attribute bits, OK the stream the data comes from
	/// instead of a file (nothing in the program hands an entry one, so it is null: the data comes
	/// from the file), M/a the modification time (ticks), Oh/On the symlink and Oi/OO the hardlink
	/// target, Ox/Op the tar mode field; for zip entries (JfB, of the zip component AsyncZipEngine): E/i the
	/// comment, OQ/Ob the password, Oe whether it is encrypted, OR/Or the AES strength and S/g AES keys
	/// of its own, V(long) the CRC, Y the compression level (-1: the component's), OS the AES salt,
	/// Oh(string) the hash of the data, OE the stream to extract to (null: a file), i/M(bool) whether
	/// it is in the archive, R/n whether its data is read (from its file or stream).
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
		private string comment = "";
		private string password = "";
		private bool encrypted;
		private int strength;
		private bool uniqueKeys;
		private long crc;
		protected int level = -1;
		protected byte[] salt;
		protected string hash = "";
		private JaJ output;
		private bool archived;
		private bool read = true;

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

		public string E() {
			return comment;
		}

		public void i(string value) {
			comment = value ?? "";
		}

		public string OQ() {
			return password;
		}

		public void Ob(string value) {
			password = value ?? "";
		}

		public void Oe(bool value) {
			encrypted = value;
		}

		public int OR() {
			return strength;
		}

		public void Or(int value) {
			strength = value;
		}

		public bool S() {
			return uniqueKeys;
		}

		public void g(bool value) {
			uniqueKeys = value;
		}

		public void V(long value) {
			crc = value;
		}

		public int Y() {
			return level;
		}

		public byte[] OS() {
			return salt;
		}

		public void Oh(string value) {
			hash = value ?? "";
		}

		public JaJ OE() {
			return output;
		}

		public bool i() {
			return archived;
		}

		public void M(bool value) {
			archived = value;
		}

		public bool R() {
			return read;
		}

		public void n(bool value) {
			read = value;
		}

		public virtual object Clone() {
			return MemberwiseClone();
		}
	}
}
