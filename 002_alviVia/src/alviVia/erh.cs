/*
 * Decodes Unix compress (.Z) streams with LZW, and reads and writes tar archives, optionally
 * wrapped in gzip or bzip2. erh.k pulls variable-width codes from an erS bit buffer and rebuilds
 * the byte strings they name. eru builds 512-byte tar headers in erC records, streams file data
 * padded to 512-byte blocks, and parses headers back into its file list. A compressed archive is
 * first decompressed into a temporary tar file, which is deleted on dispose. ero, era and erv
 * buffer bits LSB-first into bytes for an encoder, and erY and erq forward inner-component
 * progress to eru.
 */
using System;
using System.IO;

namespace alviVia {
	internal sealed class erh {
		/// <summary>
		/// Checks the two magic bytes 0x1f 0x9d and a flag byte, then decodes codes until input
		/// ends. Each decoded string goes to the listener and to output when they are non-null.
		/// totalSize is used only for the percentage and may be zero.
		/// </summary>
		public static void k(BSi input, BSi output, eze listener, long totalSize) {
			long bytesRead = 1;
			int value = input.vW();
			if (value < 0)
				throw (new ewr(102, "Unable to read magic number"));
			bytesRead += 1;
			// The magic number is big-endian: the first byte becomes the high byte.
			int magic = (value & 0xff) << 8;
			value = input.vW();
			if (value < 0)
				throw (new ewr(102, "Unable to read magic number"));
			magic += value & 0xff;
			if (magic != 0x1f9d)
				throw (new ewr(102, "Invalid input magic number."));
			bytesRead += 1;
			int header = input.vW();
			if (header < 0)
				throw (new ewr(102, "Unable to read header"));
			// Bit 0x80 selects block mode, where code 256 clears the table and the first free code
			// is 257. The low five bits give the widest code allowed.
			bool blockMode = (header & 0x80) > 0;
			int maxBits = header & 0x1f;
			if (maxBits > 16)
				throw (new ewr(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16."));
			if ((header & 32) > 0)
				throw (new ewr(102, "Header extension bit set"));
			if ((header & 64) > 0)
				throw (new ewr(102, "Header bit 6 set"));
			// Codes start 9 bits wide, so maxCode 0x1ff is the largest code for the current width.
			int bits = 9;
			int maxCode = 0x1ff;
			bool moreInput = true;
			byte[] previous = null;
			// The table holds one slot per possible code at the widest width, e.g. 65536 slots for
			// 16 bits.
			byte[][] table = new byte[1 << maxBits][];
			int nextCode = blockMode ? 257 : 256;
			erS buffer = new erS();
			byte[] entry;
			// Keeps going while more input may come or at least one whole code is still buffered.
			while (moreInput || (buffer.w() >= bits)) {
				// When the next free code no longer fits the width, the width grows by one. The
				// bit position first skips to the end of the current group of codes, as D does, so
				// the wider codes are read from the right place.
				if ((nextCode > maxCode) && (bits < maxBits)) {
					buffer.D(bits);
					buffer.M();
					bits++;
					// Example: 511 becomes (512*2)-1 = 1023, the largest 10-bit code.
					maxCode = (1 + maxCode) * 2 - 1;
				}
				// Reads more only when the position has reached the last boundary of whole code
				// groups in the buffer, so a code is never split across a refill.
				if (moreInput && buffer.E(bits)) {
					int read = buffer.P(input);
					bytesRead += (read > 0) ? read : 0;
					moreInput = read > 0;
				}
				if (!moreInput && (buffer.w() < bits))
					return;
				int code;
				code = buffer.j(bits);
				// A clear code resets the width, the table and the previous string, after skipping
				// to the end of the current code group.
				if (blockMode && code == 256) {
					buffer.D(bits);
					buffer.M();
					table = new byte[1 << maxBits][];
					nextCode = 257;
					bits = 9;
					maxCode = 0x1ff;
					previous = null;
				} else {
					entry = null;
					// Three cases: a known table code; a code not yet in the table, which can only
					// be the one being defined, so it is previous plus its own first byte; or a
					// literal byte below 256.
					if ((code > 255) && (table[code] != null) && (table[code].Length != 0))
						entry = table[code];
					else if ((previous != null) && (code > 255) && ((table[code] == null) || (table[code].Length == 0)))
						entry = Append(previous, previous[0]);
					else
						entry = new byte[] {(byte) code};
					if (listener != null) {
						int percent = 0;
						if (totalSize != 0)
							percent = (int) (100 * bytesRead / totalSize);
						listener.Wm(entry, "", bytesRead, percent);
					}
					if (output != null)
						output.vK(entry);
					// Each step after the first adds previous plus the first byte of the current
					// string. Adding stops once the table is full.
					if ((previous != null) && nextCode < table.Length)
						table[nextCode++] = Append(previous, entry[0]);
					previous = entry;
				}
			}
		}

		/// <summary>
		/// Returns a new array that is prefix with one byte added, leaving prefix unchanged.
		/// </summary>
		private static byte[] Append(byte[] prefix, byte last) {
			byte[] result = new byte[prefix.Length + 1];
			for (int i = 0; i < prefix.Length; i++)
				result[i] = prefix[i];
			result[prefix.Length] = last;
			return result;
		}
	}

	/// <summary>
	/// Holds compressed bytes and reads codes of any width LSB-first from a bit position into them.
	/// </summary>
	internal sealed class erS {
		/// <summary>
		/// 65536-byte store. l is the bit position of the next code and O is the number of valid
		/// bytes.
		/// </summary>
		internal byte[] v = new byte[32768 * 2];
		internal int l = 0;
		internal int O = 0;

		public erS() {
		}

		/// <summary>
		/// Drops the whole bytes already read and moves the rest to the front. The bit offset
		/// inside the current byte is kept.
		/// </summary>
		public void M() {
			int consumed = l / 8;
			O -= consumed;
			Bhu.k(v, consumed, v, 0, O);
			l %= 8;
		}

		/// <summary>
		/// True once the position reaches the last whole group of codes in the buffer. A group of
		/// `bits` bytes holds exactly eight codes. Example: bits 9 and O 100 give a limit of 99*8 =
		/// 792 bits.
		/// </summary>
		public bool E(int bits) {
			int limit = (O - (O % bits)) << 3;
			return l >= limit;
		}

		/// <summary>
		/// Compacts first so the read can use all space after the valid bytes, less one byte.
		/// </summary>
		public int P(BSi input) {
			M();
			int read = input.Af(v, O, v.Length - O - 1);
			if (read <= 0)
				return read;
			this.O += read;
			return read;
		}

		/// <summary>
		/// Number of unread bits: unread bytes from the current one on, times eight, minus the bits
		/// already used in it.
		/// </summary>
		public int w() {
			int bytes = O - (l / 8);
			return (bytes * 8) - (l % 8);
		}

		public int j(int bits) {
			int offset = l / 8;
			// Takes three bytes little-endian, shifts away the used bits and masks to the width.
			// 16 bits plus up to 7 bits of shift fit in 24.
			int code = ((v[offset] & 0xff) | ((v[offset + 1] & 0xff) << 8) | ((v[offset + 2] & 0xff) << 16)) >> (l % 8) & ~(-1 << bits);
			l += bits;
			return code;
		}

		/// <summary>
		/// Rounds the bit position up to a multiple of bits*8, the end of the current group of
		/// eight codes. Example: bits 9 and l 100 give 171 minus 27 = 144. When l is already on a
		/// boundary, such as 0, it stays put.
		/// </summary>
		public void D(int bits) {
			int blockBits = bits * 8;
			l = l - 1 + blockBits - ((l - 1 + blockBits) % blockBits);
		}
	}

	/// <summary>
	/// One tar entry. r is the name, d the data offset, w the size, g the modification time in
	/// seconds and O the stored checksum. xnl is the symlink target and b the hard-link target. xnm
	/// marks a directory and xnn a long-name record. t holds eight mode bytes.
	/// </summary>
	internal sealed class erC {
		public string r;
		public long d;
		public long w;
		public long g;
		public long O;
		public string xnl = "";
		public string b = "";
		public bool xnm = false;
		public bool xnn = false;
		public byte[] t;

		/// <summary>
		/// Starts with a default mode made of three ASCII digit bytes, formatted into t through
		/// erN.n.
		/// </summary>
		public erC() {
			t = new byte[8];
			byte[] mode = new byte[3];
			mode[0] = 54;
			mode[1] = 52;
			mode[2] = 52;
			j(mode);
		}

		internal void j(byte[] mode) {
			erN.n(mode, t);
		}

		/// <summary>
		/// Sets the lowest bit of each nonzero octal digit at positions 4 to 6, e.g. '6' becomes
		/// '7' and '4' becomes '5'. Zero digits stay zero. WriteEntry uses it for directories.
		/// </summary>
		internal void n() {
			if (t[4] - 48 > 0) t[4] = (byte) (48 + ((t[4] - 48) | 1));
			if (t[5] - 48 > 0) t[5] = (byte) (48 + ((t[5] - 48) | 1));
			if (t[6] - 48 > 0) t[6] = (byte) (48 + ((t[6] - 48) | 1));
		}
	}

	/// <summary>
	/// Tar component. Reading fills xnp with erC headers and rebuilds base.G. Writing walks base.G
	/// and writes each selected entry. G holds the path of the temporary decompressed tar. xno is
	/// the random-access reader over the open archive.
	/// </summary>
	internal class eru : erg, ezd, ezx, ezM {
		internal BPP xno;
		internal Bha xnp;
		private bool gzip = false;
		private bool bzip2 = false;
		private int blockSize = 9;
		private bool keepOpen = false;
		private bool setPermissions = false;
		private string invalidCharReplacement = "";
		internal string G = "";
		private string tempPath = "";
		private bool closed = false;
		private long lastModified = 0;

		private int symlinkAction;

		/// <summary>
		/// Number of zero bytes written after the last entry to end the archive.
		/// </summary>
		private int extraNullBytes = 1024;

		/// <summary>
		/// Temporary files created here. Te deletes them all.
		/// </summary>
		private System.Collections.ArrayList tempFiles = new System.Collections.ArrayList();

		internal ewr xnu = null;
		internal erK xnv = null;

		internal ert x = null;

		public eru(object listener, object owner) : base(owner) {
			if (listener is ezf)
				base.l = (ezf) listener;
			K = true;
			symlinkAction = 0;
		}

		/// <summary>
		/// Closes quietly, then deletes every temporary file made during decompression.
		/// </summary>
		public override void Te(bool disposing) {
			try {
				rl("");
			} catch (System.Exception) {
			}
			foreach (Bhq file in tempFiles)
				file.ph();
			tempFiles.Clear();
		}

		public void Wh(byte[] data, int offset, int count) {
			o(data, count, ((erx) this).G, xmv);
		}

		/// <summary>
		/// Reads bytes up to a zero byte and decodes them as a name. Reaching end of stream (-1)
		/// first is an error.
		/// </summary>
		private string ReadNullTerminated() {
			edB buffer = new edB();
			int value;
			while ((value = xno.X()) > 0) {
				buffer.Os((byte) (value & 0xff));
			}
			if (value == -1)
				throw new System.IO.IOException("Expected null character not found.");
			return DecodeName(buffer.V());
		}

		/// <summary>
		/// Reads an octal field of fixed length from start+offset. Spaces and NUL bytes are
		/// skipped, not treated as terminators, so " 0000644\0" reads as 420. Any other non-digit
		/// throws.
		/// </summary>
		private long ReadOctal(long start, long offset, int length) {
			long result = 0;
			long position = start + offset;
			xno.i(position);
			for (int i = 0; i < length; i++) {
				byte digit = (byte) xno.X();
				if ((digit >= 48) && (digit <= 55))
					result = result * 8 + (digit - 48);
				else {
					if ((digit != 32) && (digit != 0)) {
						throw new ewr(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + start.ToString() + ", off=" + offset.ToString());
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Converts by repeated division by 8. Example: 420 gives digits 4, 4, 6, so the result is
		/// "644".
		/// </summary>
		private string ToOctal(long value) {
			if (value == 0)
				return "0";
			string result = "";
			long quotient;
			while (value != 0) {
				quotient = value / 8;
				result = ((value - (quotient * 8))).ToString() + result;
				value = quotient;
			}
			return result;
		}

		/// <summary>
		/// The next header follows a 512-byte header plus the data rounded up to 512. Example:
		/// start 0 and size 100 give end 612, then 1024. Returns -1 when that offset is at or past
		/// the end of the archive.
		/// </summary>
		private long NextHeaderOffset(long start, long size) {
			long next;
			long end = start + 512 + size;
			long remainder = end % 512;
			if (remainder == 0)
				next = end;
			else
				next = end + (512 - remainder);
			if (!(next < xno.w()))
				return -1;
			else
				return next;
		}

		/// <summary>
		/// Spaces with '0' three bytes from the end and a NUL last. Used for the owner fields.
		/// </summary>
		private byte[] ZeroField(int length) {
			byte[] field = new byte[length];
			for (int i = 0; i < length; i++)
				field[i] = 0x20;
			field[length - 3] = 48;
			field[length - 1] = 0x00;
			return field;
		}

		/// <summary>
		/// Right-aligns the octal digits so the last byte stays a space. Example: 420 in 12 bytes
		/// gives eight spaces, "644", then a space.
		/// </summary>
		private byte[] OctalField(long value, int length) {
			byte[] field = new byte[length];
			string digits;
			for (int i = 0; i < length - 1; i++)
				field[i] = 0x20;
			field[length - 1] = 0x20;
			digits = ToOctal(value);
			if (digits.Length > length - 1)
				throw new System.IO.IOException("Value too large");
			Bhu.k(ewa.BU(digits), 0, field, length - 1 - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// Six digit positions, then NUL at index 6 and a space at index 7.
		/// </summary>
		private byte[] ChecksumField(long value) {
			byte[] field = new byte[8];
			string digits;
			for (int i = 0; i < 8; i++)
				field[i] = 0x20;
			field[6] = 0x00;
			digits = ToOctal(value);
			if (digits.Length > 6)
				throw new System.IO.IOException("Checksum too large");
			Bhu.k(ewa.BU(digits), 0, field, 6 - digits.Length, digits.Length);
			return field;
		}

		/// <summary>
		/// Sums every header byte and adds 256. The checksum field is still zero here, and tar
		/// counts it as eight spaces, 8*32 = 256.
		/// </summary>
		internal long D(byte[] header) {
			long sum = 0;
			for (int i = 0; i < header.Length; i++)
				sum += header[i];
			return sum + 256;
		}

		/// <summary>
		/// Base-256 form for values too big for 11 octal digits: byte 0x80, three zeros, then eight
		/// bytes big-endian. IsBinaryField and ReadBinaryField read this same layout.
		/// </summary>
		private byte[] BinaryField(long value) {
			byte[] field = new byte[12];
			field[0] = 128;
			field[1] = 0x00;
			field[2] = 0x00;
			field[3] = 0x00;
			for (int i = 0; i < 8; i++) {
				field[11 - i] = (byte) (value & 0xff);
				value >>= 8;
			}
			return field;
		}

		/// <summary>
		/// Uses the configured encoding xmo when it is set, otherwise the default conversion.
		/// DecodeName mirrors this.
		/// </summary>
		private byte[] EncodeName(string name) {
			return ewa.lP(xmo) ? ewa.BU(name) : ewa.UF(name, xmo);
		}

		/// <summary>
		/// Fills a zeroed 512-byte header: name at 0, mode at 100, owner fields at 108 and 116,
		/// size at 124, time at 136, checksum at 148, type at 156, link name at 157. Type is '2'
		/// for a symlink, '1' for a hard link, '5' for a directory, and left zero otherwise.
		/// </summary>
		private byte[] BuildHeader(erC entry) {
			byte[] header = new byte[512];
			byte[] name;
			long modified, checksum;
			for (int i = 0; i < 512; i++)
				header[i] = 0x00;
			name = EncodeName(entry.r);
			if (name.Length > 99) {
				o(103, "Compressed name of file is too long for tar header.");
			}
			Bhu.k(name, 0, header, 0, name.Length);
			Bhu.k(entry.t, 0, header, 100, 8);
			Bhu.k(ZeroField(8), 0, header, 108, 8);
			Bhu.k(ZeroField(8), 0, header, 116, 8);
			// 0x200000000 is 8^11, the first value needing 12 octal digits. Larger sizes and times
			// switch to the binary form.
			if (!(entry.w < 0x200000000L)) {
				byte[] size = BinaryField(entry.w);
				Bhu.k(size, 0, header, 124, 12);
			} else
				Bhu.k(OctalField(entry.w, 12), 0, header, 124, 12);
			// entry.g is in milliseconds, and tar stores seconds.
			modified = entry.g / 1000;
			if (!(modified < 0x200000000L)) {
				byte[] time = BinaryField(modified);
				Bhu.k(time, 0, header, 136, 12);
			} else
				Bhu.k(OctalField(modified, 12), 0, header, 136, 12);
			if (!entry.xnl.Equals("")) {
				header[156] = 50;
				byte[] link = EncodeName(entry.xnl);
				if (link.Length > 99) {
					o(103, "SymLink name of file is too long for tar header.");
				}
				Bhu.k(link, 0, header, 157, link.Length);
			} else if (!entry.b.Equals("")) {
				header[156] = 49;
				byte[] link = EncodeName(entry.b);
				if (link.Length > 99) {
					o(103, "HardLink name of file is too long for tar header.");
				}
				Bhu.k(link, 0, header, 157, link.Length);
			} else if (entry.xnm)
				header[156] = 53;
			// The checksum is computed only after every other field is written, because it covers
			// the whole header.
			checksum = D(header);
			Bhu.k(ChecksumField(checksum), 0, header, 148, 8);
			return header;
		}

		public override Bha xQ() {
			return base.G;
		}

		/// <summary>
		/// Compressed archives stay open. A plain file archive is closed, and its modification time
		/// is kept so xe can tell whether it changed.
		/// </summary>
		protected internal override void xl() {
			if (gzip || bzip2) keepOpen = true; else if (xmq == null) {
				xno.n();
				closed = true;
				lastModified = new Bhq(((erx) this).G).hs();
			}
		}

		/// <summary>
		/// Clears the closed flag when the archive is closed and not kept open. Otherwise closes
		/// the reader. Either way the saved time is forgotten, so the next open rereads.
		/// </summary>
		protected internal void w() {
			if (closed && !keepOpen) closed = false; else {
				xno.n();
				keepOpen = false;
			}
			lastModified = 0;
		}

		/// <summary>
		/// Reopens the archive. It is rescanned only when not listing (I != 1) and the file time
		/// differs from the one saved at close. A read failure closes the reader before rethrowing.
		/// </summary>
		protected internal override void xe() {
			closed = false;
			if (keepOpen) {
			} else if (!gzip && !bzip2 && xmq != null)
				xno.i(0);
			else {
				Bhq file = new Bhq((gzip || bzip2) ? G : ((erx) this).G);
				xno = new BPP(file, "r");
				if ((I != 1) && (lastModified != file.hs())) {
					try {
						ReadArchive();
					} catch (System.IO.IOException ex) {
						xno.n();
						throw ex;
					}
				}
			}
		}

		public bool H() {
			return bzip2;
		}

		public void V(bool value) {
			if (base.t())
				o(125, "Component is busy.");
			bzip2 = value;
		}

		public int o() {
			return blockSize;
		}

		public void H(int value) {
			if (base.t())
				o(125, "Component is busy.");
			blockSize = value;
		}

		public bool C() {
			return setPermissions;
		}

		/// <summary>
		/// Only false is accepted. True always throws.
		/// </summary>
		public void k(bool value) {
			if (value)
				throw new ewr(131, "Tar permissions not supported in .NET.");
			setPermissions = value;
		}

		public string M() {
			return invalidCharReplacement;
		}

		public void i(string value) {
			invalidCharReplacement = value;
		}

		/// <summary>
		/// Writes one entry from base.G to output and, when not compressing and m is set, passes
		/// the bytes to progress o. Link entries get a header with size 0 and the current time.
		/// Other entries go through the skip checks, then header, data and zero padding.
		/// </summary>
		private void WriteEntry(int index, BSi output) {
			erf file = (erf) base.G[index];
			string path = file.xr();
			erC entry = new erC();
			entry.r = this.t(file.xd());
			if (!file.xh().Equals("") || !file.xf().Equals("")) {
				entry.w = 0;
				entry.g = Bhu.Y();
				entry.xnl = file.xh();
				entry.b = file.xf();
				byte[] header = BuildHeader(entry);
				if (output != null) {
					output.vK(header);
				}
				if (!gzip && !bzip2 && m) {
					this.o(header, header.Length, ((erx) this).G, xmv);
				}
			} else {
				// The single-element array lets the checks and j(index, skip) change the skip
				// decision. A path outside the root always forces a skip.
				bool[] skip = new bool[] {a(path, index)};
				if (!aN(index)) {
					skip[0] = true;
					X("File has relative path outside the root folder.", 136, index, ((erN) base.G[index]).xd(), true);
				}
				j(index, skip);
				if (skip[0] == true) {
					return;
				}
				Bhq source = new Bhq(path);
				BSi stream = file.xZ();
				byte[] mode = file.xp();
				if (mode != null) {
					entry.t = mode;
				}
				// Directories get size 0, an adjusted mode and type '5', and no data is written
				// after the header.
				if (source.hl()) {
					entry.w = 0;
					entry.n();
					entry.xnm = true;
					entry.g = source.hs();
				} else if (stream != null) {
					entry.w = stream.vA();
					entry.g = Bhf.n(file.xU());
				} else {
					entry.w = source.pZ();
					entry.g = source.hs();
				}
				if (entry.g < 0) {
					entry.g = 0;
				}
				file.w(entry.w);
				file.C(entry.w);
				// The existence check comes after the size lookups but before any header is
				// written.
				if (stream == null && !source.pp()) {
					throw new ewr(111, "File not found: " + path);
				}
				byte[] headerBytes = BuildHeader(entry);
				if (output != null) {
					output.vK(headerBytes);
				}
				if (!gzip && !bzip2 && m) {
					o(headerBytes, headerBytes.Length, ((erx) this).G, xmv);
				}
				if (source.hl()) {
					return;
				}
				byte[] buffer = new byte[erx.f];
				int read = 0;
				if (stream == null) {
					stream = new BSS(path);
				}
				int padding = 0;
				// Reading stops at end of stream (-1) or when s is set.
				while ((read = stream.Af(buffer, 0, erx.f)) != -1 && !s) {
					xmv += read;
					if (!m) {
						o(null, 0, ((erx) this).G, xmv);
					} else if (!gzip && !bzip2) {
						o(buffer, read, ((erx) this).G, xmv);
					}
					if (output != null) {
						output.WQ(buffer, 0, read);
					}
					// Keeps the bytes still needed to reach a 512 boundary across reads. Example:
					// padding 0 and a read of 100 give 412. A later read of 412 gives 512, which
					// is reset to 0 below.
					padding = 512 - ((512 - padding + read) % 512);
					Tf(0);
				}
				stream.vQ();
				if (padding == 512)
					padding = 0;
				byte[] fill = new byte[padding];
				for (int i = 0; i < padding; i++)
					fill[i] = 0x00;
				if (output != null) {
					output.vK(fill);
				}
				if (!gzip && !bzip2 && m) {
					o(fill, padding, ((erx) this).G, xmv);
				}
				this.M(index);
			}
		}

		/// <summary>
		/// Picks the name stored inside gzip output: "a.tar.gz" becomes "a.tar", "a.tgz" becomes
		/// "a.tar", other names get ".temp.tar" appended, and an empty name gives "temp.tar".
		/// </summary>
		private string TempTarName(string name) {
			if (name.Equals(""))
				return "temp.tar";
			else {
				name = base.q(name);
				if (name.EndsWith(".tar.gz", System.StringComparison.Ordinal))
					return ewa.Bl(name, 0, name.Length - 3);
				else if (name.EndsWith(".tgz", System.StringComparison.Ordinal))
					return (ewa.Bl(name, 0, name.Length - 4)) + ".tar";
				else
					return name + ".temp.tar";
			}
		}

		public override void xI() {
			if (base.t()) {
				o(125, "Component is busy.");
			}
			BSi output = null;
			try {
				try {
					if (!this.xK())
						return;
					this.I = 2;
					BSi target;
					if (xmp != null)
						target = xmp;
					else
						target = (((erx) this).G.Equals("") ? null : new BSC(((erx) this).G));
					if (gzip) {
						output = new ezJ(target, xmo, m ? this : null);
						((ezJ) output).R(TempTarName(((erx) this).G));
						((ezJ) output).S(base.C());
						((ezJ) output).n(xmp == null || base.b);
					} else if (bzip2) {
						output = new ere(target, blockSize, m ? this : null);
						((ere) output).n(xmp == null || base.b);
					} else
						output = target;
					for (int i = 0; i < base.G.Count; i++)
						if (xmf[i] && !s)
							WriteEntry(i, output);
					// Ends the archive with extraNullBytes zero bytes.
					if (extraNullBytes > 0) {
						byte[] zeros = new byte[extraNullBytes];
						for (int i = 0; i < extraNullBytes; i++)
							zeros[i] = 0x00;
						if (output != null) {
							output.WQ(zeros, 0, extraNullBytes);
						}
						if (!gzip && !bzip2 && m)
							o(zeros, extraNullBytes, ((erx) this).B(), xmv);
					}
					// Output is closed only when it is owned here (compressed wrapper, own file)
					// or when base.b asks for it. A caller's stream is otherwise left open.
					if ((gzip || bzip2 || xmp == null || base.b) && output != null)
						output.vQ();
				} catch (System.Exception ex) {
					try {
						if ((gzip || bzip2 || xmp == null || base.b) && output != null)
							output.vQ();
					} catch (System.Exception ) {
					}
					k(ex);
				}
			} finally {
				I = 0;
			}
			if (s) {
				try {
					new Bhq(((erx) this).G).ph();
				} catch (System.Exception ) {
				}
				R();
			}
		}

		/// <summary>
		/// Progress from the inner gzip component. A failure from Tf is stored in xnu rather than
		/// thrown, and DecompressToTemp rethrows it.
		/// </summary>
		public void Kp(long bytes, int percent) {
			if (base.l != null)
				base.l.Wm(null, "", bytes, percent);
			try {
				Tf(0);
			} catch (ewr ex) {
				xnu = ex;
			}
		}

		public void Kh(long bytes, int percent) {
			if (base.l != null)
				base.l.Wm(null, "", bytes, percent);
			try {
				Tf(0);
			} catch (ewr ex) {
				xnu = ex;
			}
		}

		/// <summary>
		/// Uses tempPath when it is set, else the default temp location. Every file is recorded for
		/// deletion on dispose.
		/// </summary>
		private Bhq CreateTempFile(string prefix, string suffix) {
			Bhq file = null;
			if (ewa.lP(q())) {
				file = Bhq.o(prefix, suffix);
			} else {
				Bhq directory = new Bhq(q());
				file = Bhq.j(prefix, suffix, directory);
			}
			tempFiles.Add(file);
			return file;
		}

		protected internal override void xN() {
			base.G.Add(new erf());
		}

		/// <summary>
		/// Decompresses the input into a new temporary file and points G at it. The inner component
		/// is cleared afterwards so xO no longer reaches it. An error reported during progress is
		/// rethrown at the end.
		/// </summary>
		private void DecompressToTemp() {
			Bhq file = CreateTempFile("tmp", ".tmp");
			this.G = file.hI();
			xnu = null;
			BSi input = xmq;
			if (input == null) {
				input = new BSS(((erx) this).G);
			}
			if (gzip) {
				erq listener = new erq(this);
				xnv = new erK(listener, this);
				xnv.rm(input);
				xnv.w();
				xnv.a(G);
				xnv.a();
				xnv.rl("");
				xnv = null;
			} else if (bzip2) {
				erY listener = new erY(this);
				x = new ert(listener, this);
				x.rm(input);
				x.xU();
				x.L(G);
				x.xO();
				x.rl("");
				x = null;
			}
			if (xnu != null) {
				throw xnu;
			}
		}

		public void B(byte[] data) {
			if (base.t()) {
				o(125, "Component is busy.");
			}
			try {
				a();
				((erx) this).o();
				P(data);
				((erx) this).G = "";
			} catch (System.IO.IOException ex) {
				k(ex);
			}
		}

		/// <summary>
		/// Also forwards xO to an inner gzip or bzip2 component while one is running.
		/// </summary>
		public override void xO() {
			base.xO();
			if (xnv != null)
				xnv.xO();
			if (x != null)
				((erx) x).xO();
		}

		/// <summary>
		/// Scans headers from offset 0. An unreadable or empty header is reported, and the next
		/// 512-byte block is tried once before stopping. Long-name records ('L') supply the name of
		/// the following entry. The headers then rebuild base.G.
		/// </summary>
		private void ReadArchive() {
			long offset = 0;
			string longName = null;
			if (gzip || bzip2) {
				DecompressToTemp();
				if (s) {
					return;
				}
				xno = new BPP(G, "r");
			} else if (xmq != null) {
				xno = new BPP(xmq);
			} else {
				xno = new BPP(((erx) this).G, "r");
			}
			xnp = new Bha();
			// An empty archive skips the loop.
			if (xno.w() == 0) {
				offset = -1;
			}
			while (offset != -1) {
				erC entry = null;
				try {
					entry = ReadHeader(offset);
				} catch (ewr ex) {
					Y(ex.P(), ex.E(), xnp.Count, "");
				}
				if (entry == null && (offset = NextHeaderOffset(offset, 0)) != -1) {
					try {
						entry = ReadHeader(offset);
					} catch (ewr ex) {
						Y(ex.P(), ex.E(), xnp.Count, "");
					}
				}
				if (entry == null)
					break;
				// A long-name record is not listed. Its name replaces the name of the next real
				// entry and is then cleared.
				if (entry.xnn) {
					longName = entry.r;
				} else {
					if (!ewa.lP(longName)) {
						entry.r = longName;
						longName = null;
					}
					xnp.Add(entry);
				}
				offset = NextHeaderOffset(offset, entry.w);
			}
			base.G.Clear();
			for (int i = 0; i < xnp.Count; i++) {
				erC header = (erC) xnp[i];
				// Times are stored in seconds and multiplied by 1000 for the file entry.
				base.G.Add(new erf());
				((erf) base.G.n(i)).H(Bhf.i(header.g * 1000));
				((erf) base.G[i]).M(t(header.r));
				((erf) base.G[i]).E(L(header.r));
				((erf) base.G[i]).w(header.w);
				((erf) base.G[i]).C(((erf) base.G[i]).xG());
				((erf) base.G[i]).L(0);
				((erf) base.G[i]).X(header.t);
				((erf) base.G[i]).D(header.xnl);
				((erf) base.G[i]).t(header.b);
			}
		}

		/// <summary>
		/// True when the field starts with 0x80 followed by three zero bytes, the marker written by
		/// BinaryField.
		/// </summary>
		private bool IsBinaryField(long offset) {
			xno.i(offset);
			if ((byte) xno.X() == (byte) 0x80 && (byte) xno.X() == (byte) 0x00 && (byte) xno.X() == (byte) 0x00 && (byte) xno.X() == (byte) 0x00) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads eight bytes big-endian, matching BinaryField.
		/// </summary>
		private long ReadBinaryField(long offset) {
			xno.i(offset);
			long value = 0;
			for (int i = 0; i < 8; i++) {
				value <<= 8;
				value |= xno.X();
			}
			return value;
		}

		private string DecodeName(byte[] data) {
			return ewa.lP(xmo) ? ewa.Br(data) : ewa.Uv(data, xmo);
		}

		/// <summary>
		/// Returns the name unchanged when no replacement is set. Otherwise replaces '*' and each
		/// of \ / : ? " &lt; &gt; | with it.
		/// </summary>
		private string ReplaceInvalidChars(string name) {
			if (ewa.lP(M())) {
				return name;
			}
			name = name.Replace("*", M());
			string invalid = "\\/:?\"<>|";
			for (int i = 0; i < invalid.Length; i++) {
				name = name.Replace(invalid[i].ToString() ?? "", M());
			}
			return name;
		}

		/// <summary>
		/// Parses one 512-byte header at offset. An empty name, as in the zero blocks at the
		/// archive end, returns null.
		/// </summary>
		private erC ReadHeader(long offset) {
			xno.i(offset);
			erC entry = new erC();
			// Data starts right after the 512-byte header.
			entry.d = offset + 512;
			entry.r = ReplaceInvalidChars(ReadNullTerminated());
			if (entry.r.Equals(""))
				return null;
			else {
				if (IsBinaryField(offset + 124)) {
					entry.w = ReadBinaryField(offset + 124 + 4);
				} else {
					entry.w = ReadOctal(offset, 124, 12);
				}
				if (IsBinaryField(offset + 136)) {
					entry.g = ReadBinaryField(offset + 136 + 4);
				} else {
					entry.g = ReadOctal(offset, 136, 12);
				}
				entry.O = ReadOctal(offset, 148, 8);
				xno.i(offset + 156);
				byte type = xno.C();
				// For link types the name is read from byte 157 until a zero byte. The mode is
				// read only for other types.
				if (type == 0x32) {
					edB link = new edB();
					while ((type = xno.C()) > 0) {
						link.Th(type);
					}
					entry.xnl = DecodeName(link.V());
				} else if (type == 0x31) {
					edB link = new edB();
					while ((type = xno.C()) > 0) {
						link.Th(type);
					}
					entry.b = DecodeName(link.V());
				} else {
					entry.xnm = type == 0x35;
					entry.xnn = type == 0x4c;
					xno.i(offset + 100);
					if (xno.n(entry.t, 0, 8) < 8)
						throw (new ewr(103, "Unable to read Tar headers."));
					if (type == 0x4c) {
						// A long-name record must have a size of at least 1 that fits in the file
						// and in an int. The name is the data without its last byte.
						if (entry.w < 1 || entry.w - 1 > xno.w() - entry.d || entry.w - 1 > int.MaxValue)
							throw (new ewr(103, "Unable to read Tar headers."));
						xno.i(entry.d);
						byte[] name = new byte[(int) entry.w - 1 ];
						int read = xno.t(name);
						if (read > 0) {
							entry.r = DecodeName(name);
						}
					}
				}
				return entry;
			}
		}

		/// <summary>
		/// Lists the archive. A name or stream must be given, and the file must exist. A read
		/// failure clears the list before it is reported.
		/// </summary>
		public override void xy() {
			s = false;
			if (base.t()) {
				o(125, "Component is busy.");
			}
			if (xmq == null && ((erx) this).G.Equals("")) {
				o(119, "A valid archive filename must be specified.");
			}
			if (xmq == null && !new Bhq(((erx) this).G).pp()) {
				o(119, "Archive does not exist. Please specify a valid archive filename.");
			}
			try {
				if (xno != null) {
					w();
				}
				I = 1;
				s = false;
				ReadArchive();
				w();
			} catch (System.IO.IOException ex) {
				base.G.Clear();
				((erx) this).o();
				k(ex);
			}
		}

		/// <summary>
		/// Gets or sets a named setting: returns the current value as text when config.Or() is
		/// true, else applies the value from config and returns "". Unknown names go to the base
		/// class.
		/// </summary>
		protected internal override string TO(ewq config) {
			if (config.S("setfilepermissions")) {
				if (config.Or()) return C().ToString() ?? ""; else
				{
					k(config.Op());
					return "";
				}
			}
			else if (config.S("writetoprogressevent")) {
				if (config.Or()) return base.M().ToString() ?? ""; else
				{
					base.S(config.Op());
					return "";
				}
			}
			else if (config.S("extranullbytes")) {
				if (config.Or()) return extraNullBytes.ToString() ?? ""; else
				{
					extraNullBytes = config.Oh();
					return "";
				}
			}
			else if (config.S("UseBzip2Compression")) {
				if (config.Or()) return H().ToString() ?? ""; else
				{
					V(config.Op());
					return "";
				}
			}
			else if (config.S("BlockSize")) {
				if (config.Or()) return o().ToString() ?? ""; else
				{
					H(config.Oh());
					return "";
				}
			}
			else if (config.S("TempPath")) {
				if (config.Or()) {
					return q() ?? "";
				}
				else {
					EO(config.OJ());
					return "";
				}
			}
			else if (config.S("SymlinkAction")) {
				if (config.Or()) return n().ToString() ?? ""; else
				{
					Ey(config.Oh());
					return "";
				}
			} else if (config.S("CompressionLevel")) {
				if (config.Or()) {
					return base.C().ToString() ?? "";
				} else {
					this.D(config.Oh());
					return "";
				}
			} else if (config.S("InvalidCharReplacement")) {
				if (config.Or()) {
					return M() ?? "";
				} else {
					i(config.OJ());
					return "";
				}
			} else {
				return base.TO(config);
			}
		}

		private void ApplyPermissions(int index) {
			throw new ewr(131, "Tar permissions are not supported in .NET.");
		}

		/// <summary>
		/// Extracts one entry: creates directories, reports symlinks and hard links through X and
		/// Y, and streams regular files from their data offset with their stored size. The time is
		/// converted back to milliseconds.
		/// </summary>
		protected internal override void rN(int index) {
			erC entry = (erC) xnp[index];
			if (entry.xnm) {
				string path = base.v + ((erf) base.G[index]).xr();
				Bhq directory = new Bhq(path);
				directory.hT();
				if (!directory.hl())
					o(113, "Failed to create necessary directories.");
			} else if (entry.xnl.Length > 0) {
				X("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, entry.r, (symlinkAction == 0));
			} else if (entry.b.Length > 0) {
				Y("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, entry.r);
			} else {
				BSi data = new BPe(xno, entry.d, entry.w);
				k(((erf) base.G[index]).xr(), ((erf) base.G[index]).xd(), data, entry.g * 1000, index, null);
			}
			if (setPermissions)
				ApplyPermissions(index);
		}

		protected internal override void xT() {
			if (xno != null)
				w();
			xnp = null;
		}

		public string q() {
			return tempPath;
		}

		public void EO(string path) {
			tempPath = path;
		}

		public void Ey(int value) {
			symlinkAction = value;
		}

		public int n() {
			return symlinkAction;
		}
	}
	internal sealed class erf : erN {
		public erf() {
		}
	}

	/// <summary>
	/// Forwards bzip2 progress to the owner's Kh. Its other callbacks do nothing.
	/// </summary>
	internal sealed class erY : ezB, eze {
		internal ezM Y;

		public erY(ezM owner) {
			Y = owner;
		}

		public void Wm(byte[] data, string text, long bytes, int percent) {
			if (Y != null)
				Y.Kh(bytes, percent);
		}

		public void KZ(string[] names, bool[] flags) {
		}

		public void bI(string message, int code, int index, string name, bool[] skip) {
		}

		public void Is(int index, bool[] skip) {
		}

		public void rT(int index) {
		}
	}

	/// <summary>
	/// Forwards gzip progress to the owner's Kp. Its other callbacks do nothing.
	/// </summary>
	internal sealed class erq : ezt, eze {
		internal ezx I;

		public erq(ezx owner) {
			I = owner;
		}

		public void Wm(byte[] data, string text, long bytes, int percent) {
			if (I != null)
				I.Kp(bytes, percent);
		}

		public void KZ(string[] names, bool[] flags) {
		}

		public void bI(string message, int code, int index, string name, bool[] skip) {
		}

		public void Is(int index, bool[] skip) {
		}

		public void rT(int index) {
		}
	}

	/// <summary>
	/// Base for an encoder stream. P, U and A are the input array, read position and end. h buffers
	/// output bits, W counts bytes and S holds the stage.
	/// </summary>
	internal abstract class ero {
		internal byte[] k;
		internal int e;
		internal int n;
		internal byte[] P;
		internal int U;
		internal int A;
		internal long W;

		internal erv h;
		internal int S;
		public abstract int WZ(byte[] p0, int p1, int p2);
		internal static short d = -1;
		public virtual void xv() {
			S = 0;
			W = 0;
			h.L();
			e = 1;
			n = 1;
		}

		/// <summary>
		/// True when input is used up and no output is waiting.
		/// </summary>
		public bool Y() {
			return ((U == A && h.k()));
		}

		public bool H() {
			return ((S == 2 && h.k()));
		}

		public bool M() {
			return ((S == 0 && h.k()));
		}

		public int g(byte[] buffer, int offset, int count) {
			int read = h.k(buffer, offset, count);
			W += read;
			return read;
		}

		/// <summary>
		/// When bits are pending, writes an empty stored block first: three zero bits, byte
		/// alignment, length 0 and its complement 0xffff. This flushes output to a byte boundary
		/// before copying.
		/// </summary>
		public int L(byte[] buffer, int offset, int count) {
			if (h.B > 0) {
				h.n(0, 3);
				h.E();
				h.n(0, 16);
				h.n(0xffff, 16);
			}
			return h.k(buffer, offset, count);
		}

		public void H(byte[] input, int offset, int count) {
			P = input;
			U = offset;
			A = offset + count;
		}

		public void D() {
			S = 1;
		}

		public void F() {
			S = 3;
		}

		/// <summary>
		/// Next input byte 0 to 255, or -1 when input is used up.
		/// </summary>
		internal int t() {
			if (!Y()) {
				return P[U++] & 0xff;
			}
			return -1;
		}
	}

	/// <summary>
	/// Encoder stream driven by stage S. Stage 0 creates the encoder and moves to 3. Stage 3 feeds
	/// all pending input to it. Stage 1, set by D(), finishes the encoder and moves to 2.
	/// </summary>
	internal sealed class era : ero, ezg, ezd {
		private int level = 16;
		private erw encoder = null;
		private ezd next = null;

		public era(int level) {
			this.level = level;
			S = 0;
			h = new erv();
			xv();
		}

		/// <summary>
		/// Any failure is rethrown as error 104. The return value is always 0.
		/// </summary>
		public override int WZ(byte[] buffer, int offset, int count) {
			try {
				if (S == 1) {
					if (encoder == null)
						encoder = new erw(null, level, this, count);
					encoder.t();
					S = 2;
				} else if (S == 0 || S == 3) {
					if (S == 0) {
						S = 3;
						encoder = new erw(null, level, this, count > 0 ? count : 4096);
					}
					if (!Y()) {
						int value;
						while ((value = t()) != -1)
							encoder.n(value);
					}
				}
			} catch (System.Exception ) {
				throw (new ewr(104, "Error encoding data."));
			}
			return 0;
		}

		public void rO(ezd listener) {
			next = listener;
		}

		/// <summary>
		/// Passes encoded bytes on to the next listener, if any, and counts them in W.
		/// </summary>
		public void Wh(byte[] data, int offset, int count) {
			if (next != null) {
				try {
					next.Wh(data, offset, count);
				} catch (System.Exception ) {
					throw;
				}
			}
			W += count;
		}
	}

	/// <summary>
	/// Output buffer for LSB-first bits. M is the read position, G the write position, w holds
	/// pending bits and B counts them. D is kept 20 bytes below capacity so a flush never overruns.
	/// </summary>
	internal sealed class erv {
		protected internal byte[] v;

		internal int M;
		internal int G;
		internal int w;

		internal int B;

		internal int D;
		public erv() {
			v = new byte[33068];
			D = 33068 - 20;
		}

		public void L() {
			M = 0;
			G = 0;
			B = 0;
		}

		public void V() {
			// Doubles the buffer and keeps existing bytes.
			byte[] larger = new byte[v.Length * 2];
			Bhu.k(v, 0, larger, 0, v.Length);
			v = larger;
			D = v.Length - 20;
		}

		/// <summary>
		/// Pads pending bits to a byte boundary, writing one byte, or two when more than 8 bits
		/// wait.
		/// </summary>
		public void E() {
			if (G == v.Length)
				V();
			if (B > 0) {
				v[G++] = (byte) w;
			}
			if (B > 8) {
				v[G++] = (byte) (w >> 8);
			}
			w = 0;
			B = 0;
		}

		/// <summary>
		/// Adds value above the pending bits. Once 16 or more bits are held, the low 16 are written
		/// as two bytes, e.g. 10 pending bits plus 9 new bits write 16 and keep 3.
		/// </summary>
		public void n(int value, int bits) {
			w |= value << B;
			B += bits;
			if (B >= 16) {
				if (G > D)
					V();
				v[G++] = (byte) w;
				v[G++] = (byte) (w >> 8);
				w = w >> 16;
				B -= 16;
			}
		}

		public bool k() {
			return (G == 0);
		}

		/// <summary>
		/// First moves one whole pending byte into the buffer if there is one, then copies up to
		/// count unread bytes. Both positions reset to 0 once everything has been read.
		/// </summary>
		public int k(byte[] buffer, int offset, int count) {
			if (B >= 8) {
				v[G++] = (byte) w;
				w >>= 8;
				B -= 8;
			}
			count = System.Math.Min(count, G - M);
			Bhu.k(v, M, buffer, offset, count);
			M += count;
			if (M == G)
				M = G = 0;
			return count;
		}
	}
}
