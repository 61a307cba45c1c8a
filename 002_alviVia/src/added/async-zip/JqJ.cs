/*
 * Reads a zip archive from a path, a byte array or a caller's stream, opening the underlying
 * Stream lazily through Source and reusing it until E drops it. X must run first: it finds the
 * end-of-central-directory record (and any Zip64 locator), then fills I, nfg, U and directory,
 * which ci and Rewrite depend on. ci seeks an entry's local header and stacks Region (byte range
 * plus decryption), a decompressor, Crc and Checked. Rewrite copies the raw bytes of kept entries
 * into a temporary file through Jqx, has the owner make updated entries anew, then replaces the
 * original file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia
{
	/// <summary>
	/// A zip archive read by the zip component AsyncZipEngine, from a file, bytes or a stream: X (M) reads the
	/// central directory into the entries I (nfg of them) and the archive comment U; ci opens an
	/// entry's data, decrypted with the password n (traditional or WinZip AES; a missing or wrong one
	/// is error 105) and decompressed (stored, deflate, bzip2, PPMd); closing it checks the CRC (error
	/// 127). R and F rewrite the archive file without some entries or with some entries made anew.
	/// .NET's DeflateStream, BouncyCastle's bzip2 and SharpCompress's PPMd do the decompressing.
	/// </summary>
	internal class JqJ
	{
		/// <summary>
		/// Each public constructor sets one of these three; Source tries path, then bytes, then
		/// input.
		/// </summary>
		private readonly string path;
		private readonly byte[] bytes;
		private readonly JaJ input;
		protected internal readonly string encoding;
		private readonly bool ignoreVersion;
		private Stream source;
		/// <summary>
		/// An empty password means none; ci refuses any encrypted entry with error 105 while it is
		/// empty.
		/// </summary>
		private byte[] password = new byte[0];
		private bool platform;
		/// <summary>
		/// Offset of the central directory, set by X; Rewrite uses it as the end of the last
		/// entry's raw span.
		/// </summary>
		protected internal long directory;
		public JqP[] I = new JqP[0];
		public int nfg;
		public string U = "";

		public JqJ(string path, string encoding, JfN owner, bool ignoreVersion) : this(encoding, ignoreVersion)
		{
			this.path = path;
		}

		public JqJ(byte[] data, string encoding, JfN owner, bool ignoreVersion) : this(encoding, ignoreVersion)
		{
			bytes = data;
		}

		public JqJ(JaJ stream, string encoding, JfN owner, bool ignoreVersion) : this(encoding, ignoreVersion)
		{
			input = stream;
		}

		private JqJ(string encoding, bool ignoreVersion)
		{
			this.encoding = encoding ?? "";
			this.ignoreVersion = ignoreVersion;
		}

		/// <summary>
		/// A seekable caller stream is used in place; any other is read to its end into memory,
		/// because X and ci need random access by position.
		/// </summary>
		private Stream Source()
		{
			if (source != null) return source;
			if (path != null) source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			else if (bytes != null) source = new MemoryStream(bytes, false);
			else if (input.a != null && input.a.CanSeek) source = input.a;
			else
			{
				MemoryStream copy = new MemoryStream();
				byte[] buffer = new byte[65536];
				int read;
				while ((read = input.T(buffer, 0, buffer.Length)) > 0) copy.Write(buffer, 0, read);
				source = copy;
			}
			return source;
		}

		/// <summary>Whether the archive is open.</summary>
		public bool z()
		{
			return source != null;
		}

		/// <summary>Opens the archive to read entries.</summary>
		public void S()
		{
			Source();
		}

		public Task F()
		{
			Source();
			return Task.FromResult(0);
		}

		/// <summary>Releases the archive file (a caller's stream stays open).</summary>
		public void E()
		{
			// Only streams opened here from a path or bytes are disposed; for a caller's stream
			// the reference is just dropped.
			if (source != null && (path != null || bytes != null)) source.Dispose();
			source = null;
		}

		public virtual void q()
		{
			E();
		}

		public void i(bool value)
		{
			platform = value;
		}

		/// <summary>The password for the entries that follow.</summary>
		public void n(byte[] value)
		{
			password = value ?? new byte[0];
		}

		public JqP M(int index)
		{
			return I[index];
		}

		public Task M()
		{
			X();
			return Task.FromResult(0);
		}

		/// <summary>
		/// Loops because Stream.Read may return fewer bytes than asked; a short archive ends in
		/// error 1.
		/// </summary>
		private static byte[] ReadAt(Stream stream, long position, int count)
		{
			byte[] data = new byte[count];
			stream.Position = position;
			int done = 0, read;
			while (done < count && (read = stream.Read(data, done, count - done)) > 0) done += read;
			if (done < count) throw new Jqo(1, "Unexpected end of the zip archive.");
			return data;
		}

		private static int U16(byte[] data, int at) { return data[at] | data[at + 1] << 8; }
		/// <summary>
		/// The cast to uint keeps bit 31 from sign-extending, so FF FF FF FF gives 4294967295
		/// rather than -1.
		/// </summary>
		private static long U32(byte[] data, int at) { return (uint)(data[at] | data[at + 1] << 8 | data[at + 2] << 16 | data[at + 3] << 24); }
		private static long U64(byte[] data, int at) { return U32(data, at) | U32(data, at + 4) << 32; }

		/// <summary>
		/// General-purpose flag bit 11 (0x800) marks UTF-8 text; otherwise the configured encoding,
		/// or JqY.UC when none was given.
		/// </summary>
		private string Text(byte[] data, int at, int count, int flags)
		{
			if ((flags & 0x800) != 0) return Encoding.UTF8.GetString(data, at, count);
			return encoding.Length == 0 ? JqY.UC(data, at, count) : JqY.F(data, at, count, encoding);
		}

		/// <summary>Reads the central directory.</summary>
		public void X()
		{
			Stream stream = Source();
			long length = stream.Length;
			// The end record is 22 bytes plus a comment of at most 65535, so it starts within the
			// last 65557 bytes; a smaller file is read whole.
			int tail = (int)Math.Min(length, 65557);
			byte[] end = ReadAt(stream, length - tail, tail);
			// Scans backwards from the last place a 22-byte record fits; for a 1000-byte archive
			// without a comment, at starts at 978 and matches there.
			int at = tail - 22;
			while (at >= 0 && U32(end, at) != 0x06054b50) at--;
			if (at < 0) throw new Jqo(1, "Not a zip archive.");
			// End record layout: total entries at 10, directory offset at 16, comment length at
			// 20.
			long count = U16(end, at + 10);
			directory = U32(end, at + 16);
			// The comment length is clipped to the bytes left in the tail, so a truncated comment
			// cannot run past the buffer.
			U = Text(end, at + 22, Math.Min(U16(end, at + 20), tail - at - 22), 0);
			// The 20-byte Zip64 locator sits just before the end record; its field at 8 points to
			// the Zip64 end record, whose offsets 32 and 48 replace the entry count and directory
			// offset.
			long locator = length - tail + at - 20;
			if (locator >= 0 && U32(ReadAt(stream, locator, 4), 0) == 0x07064b50)
			{
				byte[] record = ReadAt(stream, U64(ReadAt(stream, locator + 8, 8), 0), 56);
				count = U64(record, 32);
				directory = U64(record, 48);
			}
			List<JqP> entries = new List<JqP>();
			long position = directory;
			for (long n = 0; n < count; n++)
			{
				// Each central header is 46 fixed bytes followed by name, extra field and comment,
				// which together set the step to the next header.
				byte[] head = ReadAt(stream, position, 46);
				if (U32(head, 0) != 0x02014b50) throw new Jqo(1, "Invalid zip central directory.");
				int flags = U16(head, 8), nameLength = U16(head, 28), extraLength = U16(head, 30), commentLength = U16(head, 32);
				// A version needed above 63 (6.3) is refused unless ignoreVersion.
				if (U16(head, 6) > 63 && !ignoreVersion) throw new Jqo(1, "Unsupported zip version " + U16(head, 6) + ".");
				byte[] rest = ReadAt(stream, position + 46, nameLength + extraLength + commentLength);
				JqP entry = new JqP(Text(rest, 0, nameLength, flags));
				entry.flags = flags;
				// Standard central header offsets: method at 10, DOS time and date at 12, CRC at
				// 16, compressed size at 20, uncompressed size at 24, internal attributes at 36,
				// external at 38, local header offset at 42.
				entry.Y(U16(head, 10));
				entry.gi((int)U32(head, 12));
				entry.L(U32(head, 16));
				entry.UI(U32(head, 20));
				entry.F(U32(head, 24));
				entry.Uh((U16(head, 36) & 1) != 0);
				// Keeps only the low byte of the external attributes and adds 16 when the name
				// ends with "/".
				entry.Ud((int)U32(head, 38) & 0xFF | (entry.g().EndsWith("/", StringComparison.Ordinal) ? 16 : 0));
				entry.Ur(U32(head, 42));
				// Flag bit 0 marks encryption, bit 3 a trailing data descriptor.
				entry.UU((flags & 1) != 0);
				entry.j((flags & 8) != 0);
				entry.UM(Text(rest, nameLength + extraLength, commentLength, flags));
				// Must follow the size and offset setters, since Extra replaces only the values
				// that read as 0xFFFFFFFF.
				Extra(entry, rest, nameLength, extraLength);
				entries.Add(entry);
				position += 46 + rest.Length;
			}
			I = entries.ToArray();
			nfg = I.Length;
		}

		/// <summary>Takes the Zip64 sizes and offset and the AES settings from the extra field; keeps the rest of it.</summary>
		private static void Extra(JqP entry, byte[] data, int at, int count)
		{
			MemoryStream kept = new MemoryStream();
			// Walks id/size blocks; a final fragment shorter than 4 bytes is ignored.
			for (int end = at + count; at + 4 <= end; )
			{
				int id = U16(data, at), size = U16(data, at + 2), field = at + 4;
				// A Zip64 block holds only the 64-bit values whose 32-bit fields are 0xFFFFFFFF,
				// in the order uncompressed, compressed, offset, so field advances only past those
				// present; the block itself is not kept in extra.
				if (id == 1)
				{
					entry.S(true);
					if (entry.a() == 0xFFFFFFFFL) { entry.F(U64(data, field)); field += 8; }
					if (entry.u() == 0xFFFFFFFFL) { entry.UI(U64(data, field)); field += 8; }
					if (entry.gC() == 0xFFFFFFFFL) entry.Ur(U64(data, field));
				}
				else
				{
					// The 0x9901 AES block carries the strength at its offset 4 and the real
					// compression method at 5, which replaces the method read from the central
					// header.
					if (id == 0x9901 && size >= 7)
					{
						entry.UO(data[field + 4]);
						entry.Y(U16(data, field + 5));
					}
					// Math.Min clips a block whose declared size runs past the extra field's end.
					kept.Write(data, at, Math.Min(4 + size, end - at));
				}
				at += 4 + size;
			}
			entry.extra = kept.ToArray();
		}

		/// <summary>The entry's data, decrypted and decompressed; closing it checks the CRC.</summary>
		public JaJ ci(int index)
		{
			JqP entry = I[index];
			Stream stream = Source();
			// The local header's name and extra lengths (at 26 and 28) may differ from the central
			// ones, so the data start is taken from the local header.
			byte[] local = ReadAt(stream, entry.gC(), 30);
			if (U32(local, 0) != 0x04034b50) throw new Jqo(1, "Invalid zip local header.");
			long start = entry.gC() + 30 + U16(local, 26) + U16(local, 28);
			Region data = new Region(stream, start, entry.u());
			bool aes = entry.F();
			if (entry.n())
			{
				if (password.Length == 0) throw new Jqo(105, "A password is required for " + entry.g() + ".");
				// AES checks the two-byte password verifier; traditional encryption checks the
				// last of its 12 header bytes against a byte of the time field when i() holds,
				// else the top byte of the CRC.
				if (aes) data.Aes(password, entry.gp());
				else data.Traditional(password, entry.i() ? entry.gi() >> 8 : (int)(entry.S() >> 24));
			}
			Stream output;
			switch (entry.R())
			{
				case 0: output = data; break;
				case 8: output = new DeflateStream(data, CompressionMode.Decompress); break;
				case 12: output = new CBZip2InputStream(data); break;
				case 98: output = Jfx.Decoder(data); break;
				default: throw new Jqo(1, "Unsupported compression method " + entry.R() + ".");
			}
			// An AES entry stored with a CRC of 0 skips the CRC check; Region's HMAC stands in for
			// it.
			return new Checked(new Crc(output), entry.S(), !(aes && entry.S() == 0));
		}

		/// <summary>Rewrites the archive file without the flagged entries.</summary>
		public Task R(bool[] remove, AsyncZipEngine owner)
		{
			return Rewrite(remove, null, null, owner);
		}

		/// <summary>Rewrites the archive file with the flagged entries made anew from their files.</summary>
		public Task F(bool[] update, Joi files, AsyncZipEngine owner)
		{
			return Rewrite(null, update, files, owner);
		}

		private async Task Rewrite(bool[] remove, bool[] update, Joi files, AsyncZipEngine owner)
		{
			if (path == null) throw new Jqo(122, "Only archive files can be rewritten.");
			Stream stream = Source();
			// A randomly named file beside the original, so partial output never replaces it; the
			// finally block deletes it unless writing finished.
			string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
			Jqx writer = new Jqx(new Jag(temp, "rw"), owner.o(), encoding);
			writer.NZ(U);
			// An entry's raw span runs from its local header to the nearest later local header,
			// else to the directory; headers at 0, 120 and 400 with the directory at 900 give
			// spans 0–120, 120–400 and 400–900.
			long[] starts = new long[I.Length], ends = new long[I.Length];
			for (int index = 0; index < I.Length; index++)
			{
				starts[index] = I[index].gC();
				ends[index] = directory;
				foreach (JqP other in I)
					if (other.gC() > starts[index] && other.gC() < ends[index]) ends[index] = other.gC();
			}
			// 65534 or more entries no longer fit the 16-bit counts, so Zip64 is forced.
			bool zip64 = I.Length >= 65534;
			bool done = false;
			try
			{
				for (int index = 0; index < I.Length; index++)
				{
					JqP entry = I[index];
					if (remove != null && remove[index]) continue;
					if (update != null && update[index])
					{
						Juf file = Find(files, entry.g());
						if (file != null && file.Ol().Length > 0)
						{
							JqP made = await owner.J(entry.g(), file.Ol(), entry.gm(), entry.gy(), null, new Jox(file.Ol()).t(), writer, file.OR(), file.OQ() ?? "", file.S(), file.Y(), true, file.OS());
							// Returning here leaves done false, so the temporary file is deleted
							// and the original stays.
							if (made == null) return;
							zip64 |= made.k();
							continue;
						}
					}
					// A copied entry's local header offset becomes where it lands in the new file;
					// nhw then advances by the span's length.
					entry.Ur(writer.zip.nhw);
					await Copy(stream, starts[index], ends[index], writer.output);
					writer.zip.nhw += ends[index] - starts[index];
					writer.zip.S(new[] { entry });
					// Zip64 is needed once an offset passes the 32-bit range.
					zip64 |= entry.k() || writer.zip.nhw > 0xFFFFFFFEL;
				}
				writer.Nx(zip64);
				await writer.mm();
				done = true;
			}
			finally
			{
				writer.QN();
				if (!done) File.Delete(temp);
			}
			// The read handle shares no delete access, so it is closed before the original file is
			// deleted and replaced.
			q();
			File.Delete(path);
			File.Move(temp, path);
		}

		private static Juf Find(Joi files, string name)
		{
			foreach (Juf file in files) if (file.V() == name) return file;
			return null;
		}

		private static async Task Copy(Stream stream, long from, long to, JqK output)
		{
			byte[] buffer = new byte[65536];
			for (long at = from; at < to; )
			{
				// The position is set again each round because the shared source stream may have
				// been moved by other reads.
				stream.Position = at;
				int read = await stream.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, to - at));
				if (read <= 0) throw new Jqo(1, "Unexpected end of the zip archive.");
				await output.Am(buffer, 0, read);
				at += read;
			}
		}

		/// <summary>The stored bytes of an entry, decrypted when it is encrypted.</summary>
		private sealed class Region : Stream
		{
			private readonly Stream source;
			private long position;
			private long end;
			private JYz keys;
			private Jqg.Ctr ctr;
			private HMACSHA1 mac;

			public Region(Stream source, long start, long length)
			{
				this.source = source;
				position = start;
				end = start + length;
			}

			public void Traditional(byte[] password, int check)
			{
				// The 12 header bytes are decrypted through the keys, which leaves them ready for
				// the data that follows.
				keys = new JYz(password);
				byte[] header = ReadAt(source, position, 12);
				position += 12;
				for (int i = 0; i < 12; i++)
				{
					header[i] ^= keys.o();
					keys.j(header[i]);
				}
				if (header[11] != (byte)check) throw new Jqo(105, "The password is incorrect.");
			}

			public void Aes(byte[] password, int strength)
			{
				// Strength 1, 2 or 3 gives salts of 8, 12 or 16 bytes and keys of 16, 24 or 32;
				// for 3 the derived bytes are a 32-byte cipher key, a 32-byte MAC key and the
				// verifier at 64 and 65.
				int saltLength = 4 + 4 * strength, keyLength = 8 + 8 * strength;
				byte[] salt = ReadAt(source, position, saltLength + 2);
				byte[] derived = Jqg.Keys(password, Jqg.Part(salt, 0, saltLength), strength);
				if (derived[2 * keyLength] != salt[saltLength] || derived[2 * keyLength + 1] != salt[saltLength + 1])
					throw new Jqo(105, "The password is incorrect.");
				ctr = new Jqg.Ctr(Jqg.Part(derived, 0, keyLength));
				mac = new HMACSHA1(Jqg.Part(derived, keyLength, keyLength));
				position += saltLength + 2;
				// The last 10 bytes of the entry are the authentication code, not data.
				end -= 10;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				count = (int)Math.Min(count, end - position);
				if (count <= 0)
				{
					// At the end the HMAC is finished and compared with the 10 trailing bytes; mac
					// is then cleared so later reads at the end do not check again.
					if (mac != null)
					{
						mac.TransformFinalBlock(new byte[0], 0, 0);
						byte[] code = ReadAt(source, end, 10);
						for (int i = 0; i < 10; i++)
							if (code[i] != mac.Hash[i]) throw new Jqo(127, "The authentication code is incorrect.");
						mac = null;
					}
					return 0;
				}
				// Region keeps its own position, since ReadAt and other readers move the shared
				// source.
				source.Position = position;
				int read = source.Read(buffer, offset, count);
				position += read;
				if (mac != null)
				{
					// The HMAC covers the ciphertext, so it must run before CTR decrypts the
					// buffer in place.
					mac.TransformBlock(buffer, offset, read, null, 0);
					ctr.Apply(buffer, offset, read);
				}
				if (keys != null)
				{
					// Each byte is decrypted with the next key-stream byte, and the keys then
					// advance with the plain byte.
					for (int i = offset; i < offset + read; i++)
					{
						buffer[i] ^= keys.o();
						keys.j(buffer[i]);
					}
				}
				return read;
			}

			public override void Flush() { }
			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}

		/// <summary>The CRC-32 of what is read through it, and whether the end was reached.</summary>
		private sealed class Crc : Stream
		{
			private readonly Stream inner;
			internal readonly Yq crc = new Yq();
			internal bool ended;

			public Crc(Stream inner)
			{
				this.inner = inner;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int read = inner.Read(buffer, offset, count);
				if (read > 0) crc.cW(buffer, offset, read);
				else if (count > 0) ended = true;
				return read;
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing) inner.Dispose();
				base.Dispose(disposing);
			}

			public override void Flush() { }
			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}

		/// <summary>An entry's data as the engine reads it; closing it after the end checks the CRC.</summary>
		private sealed class Checked : JaJ
		{
			private readonly Crc crc;
			private readonly long expected;
			private readonly bool check;

			public Checked(Crc crc, long expected, bool check) : base(crc)
			{
				this.crc = crc;
				this.expected = expected;
				this.check = check;
			}

			public override void QN()
			{
				base.QN();
				// The CRC is compared only when the data was read to its end; closing early skips
				// the check.
				if (check && crc.ended && crc.crc.IA() != expected) throw new Jqo(127, "The CRC checksum is incorrect.");
			}
		}
	}
}
