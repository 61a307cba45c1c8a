using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async engine's data encoder (twin of the sync family's eLw). Formats (L): 1 base64
	/// (cut into lines of 76 characters unless rH(true) or rs(false) asks for one line), 3 URL
	/// encoding (letters, digits and "-_.*" as they are, the rest as %XX), 8 hex, 14 base64url.
	/// In memory it encodes plain data (X, or a range with F) to encoded text (Y) and decodes
	/// encoded text (w(data), or a range with n) to plain data (w()): rJ / rN run it (1 decode,
	/// 2 encode), E / B decode and V / M encode (sync / async). When a source stream is set (o,
	/// or V(source) in async code) those four run from it to the target stream (H, or C(target))
	/// instead. The first-commit piece uB.cs adds the yEnc decoder (i), which the members under
	/// "yEnc" serve: the input (v), the file name it reads (ffm), the checksum mode (fgc).
	/// </summary>
	internal sealed partial class uB : Md {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		private int format;
		private bool singleLine;
		private byte[] plain = new byte[0];
		private byte[] encoded = new byte[0];
		/// <summary>The stream to read from.</summary>
		private JaJ v;
		private JaJ target;
		/// <summary>The file name on the yEnc header line.</summary>
		private string ffm = "";
		/// <summary>The whole-file checksum of yEnc input: 0 not checked, 1 checked when given, else always.</summary>
		private int fgc = 1;

		/// <summary>An encoder for an owner (which receives no calls from it) in a context.</summary>
		public uB(object owner, object context) : base(context) {
		}

		/// <summary>Sets the format (see the class notes).</summary>
		public new void L(int value) {
			format = value;
		}

		/// <summary>Whether base64 is written as one line.</summary>
		public void rH(bool value) {
			singleLine = value;
		}

		/// <summary>Whether base64 is cut into lines.</summary>
		public void rs(bool value) {
			singleLine = !value;
		}

		/// <summary>Sets the plain data to encode.</summary>
		public void X(byte[] data) {
			plain = data ?? new byte[0];
		}

		/// <summary>Sets the plain data to encode: count bytes of data from offset.</summary>
		public void F(byte[] data, int offset, int count) {
			plain = JqY.S(data, offset, count);
		}

		/// <summary>The encoded text.</summary>
		public byte[] Y() {
			return encoded;
		}

		/// <summary>Sets the encoded text to decode.</summary>
		public void w(byte[] data) {
			encoded = data ?? new byte[0];
		}

		/// <summary>Sets the encoded text to decode: count bytes of data from offset.</summary>
		public void n(byte[] data, int offset, int count) {
			encoded = JqY.S(data, offset, count);
		}

		/// <summary>The plain data.</summary>
		public byte[] w() {
			return plain;
		}

		/// <summary>count bytes of data from offset as hex digits (upper case when upper).</summary>
		public static byte[] M(byte[] data, int offset, int count, bool upper) {
			return JqY.o(8, data, offset, count, upper);
		}

		/// <summary>Sets the stream to read from.</summary>
		public void o(JaJ stream) {
			v = stream;
		}

		/// <summary>Sets the stream to write to.</summary>
		public void H(JaJ stream) {
			target = stream;
		}

		/// <summary>Sets the stream to read from.</summary>
		public Task V(JaJ stream) {
			v = stream;
			return Task.FromResult(0);
		}

		/// <summary>Sets the stream to write to.</summary>
		public Task C(JaJ stream) {
			target = stream;
			return Task.FromResult(0);
		}

		/// <summary>Runs the coder: 1 decodes, 2 encodes.</summary>
		public void rJ(int direction) {
			if (direction == 1) E();
			else if (direction == 2) V();
			else throw new Jqo(501, "Unknown coding direction " + direction + ".");
		}

		/// <summary>Runs the coder: 1 decodes, 2 encodes.</summary>
		public Task rN(int direction) {
			if (direction == 1) return B();
			if (direction == 2) return M();
			throw new Jqo(501, "Unknown coding direction " + direction + ".");
		}

		/// <summary>Encodes the plain data, or what the source stream holds into the target.</summary>
		public new void V() {
			if (v == null) {
				encoded = Encode(plain);
				return;
			}
			byte[] result = Encode(ReadAll());
			target.O(result, 0, result.Length);
			target.QT();
		}

		/// <summary>Decodes the encoded text, or what the source stream holds into the target.</summary>
		public void E() {
			if (v == null) {
				plain = Decode(encoded);
				return;
			}
			byte[] result = Decode(ReadAll());
			target.O(result, 0, result.Length);
			target.QT();
		}

		/// <summary>Encodes the plain data, or what the source stream holds into the target.</summary>
		public new async Task M() {
			if (v == null) {
				encoded = Encode(plain);
				return;
			}
			byte[] result = Encode(await ReadAllAsync());
			await target.Al(result, 0, result.Length);
			await target.t();
		}

		/// <summary>Decodes the encoded text, or what the source stream holds into the target.</summary>
		public async Task B() {
			if (v == null) {
				plain = Decode(encoded);
				return;
			}
			byte[] result = Decode(await ReadAllAsync());
			await target.Al(result, 0, result.Length);
			await target.t();
		}

		private byte[] ReadAll() {
			MemoryStream all = new MemoryStream();
			byte[] buffer = new byte[8192];
			int count;
			while ((count = v.Wd(buffer)) > 0) all.Write(buffer, 0, count);
			return all.ToArray();
		}

		private async Task<byte[]> ReadAllAsync() {
			MemoryStream all = new MemoryStream();
			byte[] buffer = new byte[8192];
			int count;
			while ((count = await v.WG(buffer)) > 0) all.Write(buffer, 0, count);
			return all.ToArray();
		}

		private byte[] Encode(byte[] data) {
			switch (format) {
				case 1:
					string text = Convert.ToBase64String(data);
					if (singleLine) return Latin1.GetBytes(text);
					StringBuilder lines = new StringBuilder();
					for (int at = 0; at < text.Length; at += 76) {
						if (at > 0) lines.Append("\r\n");
						lines.Append(text, at, Math.Min(76, text.Length - at));
					}
					return Latin1.GetBytes(lines.ToString());
				case 3:
					StringBuilder url = new StringBuilder();
					foreach (byte b in data) {
						if ((b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.' || b == '*')
							url.Append((char)b);
						else url.Append('%').Append(b.ToString("X2"));
					}
					return Latin1.GetBytes(url.ToString());
				case 8:
					return JqY.o(8, data, 0, data.Length, false);
				case 14:
					return Latin1.GetBytes(Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
				default:
					throw new Jqo(500, "Unsupported encoding format " + format + ".");
			}
		}

		private byte[] Decode(byte[] data) {
			try {
				switch (format) {
					case 1:
						// Line breaks and other white space between the characters are skipped.
						return Convert.FromBase64String(Latin1.GetString(data));
					case 3:
						MemoryStream bytes = new MemoryStream();
						for (int i = 0; i < data.Length; i++) {
							if (data[i] == '%' && i + 2 < data.Length && Uri.IsHexDigit((char)data[i + 1]) && Uri.IsHexDigit((char)data[i + 2])) {
								bytes.WriteByte(Convert.ToByte(Latin1.GetString(data, i + 1, 2), 16));
								i += 2;
							}
							else bytes.WriteByte(data[i] == '+' ? (byte)' ' : data[i]);
						}
						return bytes.ToArray();
					case 8:
						return JqY.i(8, data, 0, data.Length);
					case 14:
						string text = Latin1.GetString(data).Trim().Replace('-', '+').Replace('_', '/');
						return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
					default:
						throw new Jqo(500, "Unsupported encoding format " + format + ".");
				}
			}
			catch (FormatException ex) {
				throw new Jqo(ex, 500, "Invalid encoded data.");
			}
		}

		// ----- yEnc -----

		/// <summary>One step of the event pump while input is read.</summary>
		private void OB() {
			D();
		}

		/// <summary>Throws unless line starts with keyword ("=ybegin ", "=ypart ").</summary>
		private void g(string line, string keyword) {
			if (line == null || !line.StartsWith(keyword, StringComparison.Ordinal)) {
				throw new Jqo(500, "Invalid yEnc data: " + keyword.Trim() + " line expected.");
			}
		}

		/// <summary>The value of the field key (such as " crc32=") on line; throws if the line has none.</summary>
		private string B(string line, string key) {
			int at = line == null ? -1 : line.IndexOf(key, StringComparison.Ordinal);
			if (at == -1) {
				throw new Jqo(500, "Invalid yEnc data: no" + key.TrimEnd('=') + " field.");
			}
			at += key.Length;
			int stop = line.IndexOf(' ', at);
			return stop == -1 ? line.Substring(at) : line.Substring(at, stop - at);
		}

		/// <summary>Throws unless the field key on line holds the checksum crc has counted.</summary>
		private void V(string line, string key, Yq crc) {
			string text = B(line, key);
			long expected;
			if (!long.TryParse(text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out expected) || expected != crc.IA()) {
				throw new Jqo(500, "yEnc checksum mismatch (" + key.Trim().TrimEnd('=') + ").");
			}
		}

		/// <summary>
		/// Decodes one yEnc data line of length bytes (each byte less 42, "=" escapes a byte that is
		/// also less 64) into the target and counts it in the checksums (total may be null).
		/// </summary>
		private async Task k(byte[] line, int length, Yq part, Yq total) {
			byte[] data = new byte[length];
			int count = 0;
			for (int i = 0; i < length; i++) {
				int b = line[i];
				if (b == '=' && i + 1 < length) {
					b = line[++i] - 64;
				}
				data[count++] = (byte)(b - 42);
			}
			part.cW(data, 0, count);
			if (total != null) {
				total.cW(data, 0, count);
			}
			await target.Al(data, 0, count);
		}
	}
}
