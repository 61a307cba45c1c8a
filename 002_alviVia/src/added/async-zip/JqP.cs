using System;

namespace alviVia
{
	/// <summary>
	/// One entry of a zip archive (the zip component AsyncZipEngine, its writer AsyncZipWriter and reader JqJ): name,
	/// comment, time (milliseconds since 1970), DOS attributes, method (0 stored, 8 deflate, 12
	/// bzip2, 98 PPMd), sizes (u packed, a unpacked), CRC-32, the offset of its local header, and
	/// its encryption: the password (in the archive's encoding), traditional zip encryption or
	/// WinZip AES (gp: strength 1, 2 or 3 for 128, 192 or 256 bits; the header method is then 99).
	/// </summary>
	internal sealed class JqP
	{
		private readonly string name;
		private string comment = "";
		private long time;
		private int attributes;
		private bool text;
		private int method = 8;
		private int version = 20;
		private long packed;
		private long size;
		private long crc;
		private long offset;
		private bool zip64;
		private bool encrypted;
		private string encoding = "";
		private string password = "";
		private bool uniqueKeys;
		private byte[] salt;
		private int strength;
		private bool timeCheck;
		private int level = 4;
		private byte[] hash;
		internal int flags = -1;
		internal byte[] extra = new byte[0];
		private int descriptor;

		public JqP(string name)
		{
			this.name = name ?? "";
			time = Jod.S();
		}

		public string g() { return name; }

		public string gy() { return comment; }
		public void UM(string value) { comment = value ?? ""; }

		/// <summary>The time, milliseconds since 1970.</summary>
		public long ga() { return time; }
		public void Uv(long value) { time = value; }

		/// <summary>The time in MS-DOS form (date in the high 16 bits, local time, 2-second steps).</summary>
		public int gi()
		{
			DateTime local = new DateTime(Jog.i(time), DateTimeKind.Utc).ToLocalTime();
			if (local.Year < 1980) local = new DateTime(1980, 1, 1);
			return (local.Year - 1980) << 25 | local.Month << 21 | local.Day << 16 | local.Hour << 11 | local.Minute << 5 | local.Second / 2;
		}

		/// <summary>Sets the time from its MS-DOS form (local time).</summary>
		internal void gi(int dos)
		{
			try
			{
				DateTime local = new DateTime((dos >> 25 & 127) + 1980, Math.Max(1, dos >> 21 & 15), Math.Max(1, dos >> 16 & 31),
					dos >> 11 & 31, dos >> 5 & 63, (dos & 31) * 2, DateTimeKind.Local);
				time = Jog.n(local.ToUniversalTime().Ticks);
			}
			catch (ArgumentException)
			{
				time = 0;
			}
		}

		public int gm() { return attributes; }
		public void Ud(int value) { attributes = value; }

		/// <summary>Marked as text (the internal attribute).</summary>
		public bool ge() { return text; }
		public void Uh(bool value) { text = value; }

		/// <summary>The compression method of the data.</summary>
		public int R() { return method; }
		public void Y(int value) { method = value; }

		/// <summary>The method the headers name: 99 for AES, else the data's.</summary>
		public int C() { return F() ? 99 : method; }

		/// <summary>The version needed to extract: what the method, Zip64 and AES ask for, at least the set one.</summary>
		public int go()
		{
			int needed = version;
			if (method == 12) needed = Math.Max(needed, 46);
			if (method == 98) needed = Math.Max(needed, 63);
			if (zip64) needed = Math.Max(needed, 45);
			if (F()) needed = Math.Max(needed, 51);
			return needed;
		}
		public void UT(int value) { version = value; }

		/// <summary>The packed size (as stored, encryption included).</summary>
		public long u() { return packed; }
		public void UI(long value) { packed = value; }

		/// <summary>The unpacked size.</summary>
		public long a() { return size; }
		public void F(long value) { size = value; }

		public long S() { return crc; }
		public void L(long value) { crc = value & 0xFFFFFFFFL; }

		/// <summary>The offset of the local header in the archive.</summary>
		public long gC() { return offset; }
		public void Ur(long value) { offset = value; }

		/// <summary>The extra field of the headers.</summary>
		public byte[] gq() { return extra; }

		public bool k() { return zip64; }
		public void S(bool value) { zip64 = value; }

		public bool n() { return encrypted; }
		public void UU(bool value) { encrypted = value; }

		/// <summary>The encoding of names, comments and the password ("": one byte a char).</summary>
		public void UN(string value) { encoding = value ?? ""; }
		public void Uw(string value) { password = value ?? ""; }

		/// <summary>The password as bytes in the archive's encoding.</summary>
		public byte[] gR()
		{
			if (password.Length == 0) return new byte[0];
			return encoding.Length == 0 ? JqY.Ux(password) : JqY.KN(password, encoding);
		}

		/// <summary>AES: a key of its own (a new salt) for this entry rather than the archive's shared one.</summary>
		public bool gb() { return uniqueKeys; }
		public void UC(bool value) { uniqueKeys = value; }

		/// <summary>The AES salt to use (null: a random one).</summary>
		public byte[] gd() { return salt; }
		public void UY(byte[] value) { salt = value; }

		/// <summary>The AES strength (1, 2, 3; 0 for traditional encryption).</summary>
		public int gp() { return strength; }
		public void UO(int value) { strength = value; }
		public bool gk() { return strength > 0; }

		/// <summary>Encrypted with AES.</summary>
		public bool F() { return encrypted && strength > 0; }

		/// <summary>Encrypted the traditional way.</summary>
		public bool L() { return encrypted && strength == 0; }

		/// <summary>The password check byte is the time's, not the CRC's (the data descriptor follows the data).</summary>
		public bool i() { return timeCheck; }
		public void j(bool value) { timeCheck = value; }

		/// <summary>The compression level (0 to 6).</summary>
		public int q() { return level; }
		public void w(int value) { level = value; }

		/// <summary>The hash of the data (hex), "" when none was made.</summary>
		public string o() { return hash == null ? "" : JqY.Uj(JqY.QT(8, hash)); }
		public void M(byte[] value) { hash = value; }

		/// <summary>The general purpose flags read from the archive (-1 for a new entry).</summary>
		public int gJ() { return flags; }

		/// <summary>The size of the data descriptor after the data (0: none).</summary>
		public void UL(int value) { descriptor = value; }

		/// <summary>Puts the AES extra field (AE-2, the strength and the data's method) in the extra field.</summary>
		public void gS()
		{
			byte[] field = { 0x01, 0x99, 7, 0, 2, 0, (byte)'A', (byte)'E', (byte)strength, (byte)method, (byte)(method >> 8) };
			byte[] joined = new byte[extra.Length + field.Length];
			Array.Copy(extra, joined, extra.Length);
			Array.Copy(field, 0, joined, extra.Length, field.Length);
			extra = joined;
		}
	}
}
