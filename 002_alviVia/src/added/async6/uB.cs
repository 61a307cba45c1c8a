using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async engine's data encoder (twin of the sync family's eLw), the part MIME bodies use:
	/// a format (L; 1 base64, cut into lines of 76 characters) and a stream to stream run from a
	/// source (o, or V(source) in async code) to a target (H, or C(target)): V() / M() encode,
	/// B() decodes. The first-commit piece uB.cs adds the yEnc decoder (i), which the members
	/// under "yEnc" serve: the input (v), the file name it reads (ffm), the checksum mode (fgc).
	/// </summary>
	internal sealed partial class uB : Md {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		private int format;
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

		/// <summary>Sets the format (1: base64).</summary>
		public new void L(int value) {
			format = value;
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

		/// <summary>Encodes what the source holds into the target.</summary>
		public new void V() {
			MemoryStream all = new MemoryStream();
			byte[] buffer = new byte[8192];
			int count;
			while ((count = v.Wd(buffer)) > 0) all.Write(buffer, 0, count);
			byte[] result = Encode(all.ToArray());
			target.O(result, 0, result.Length);
			target.QT();
		}

		/// <summary>Encodes what the source holds into the target.</summary>
		public new async Task M() {
			byte[] result = Encode(await ReadAll());
			await target.Al(result, 0, result.Length);
			await target.t();
		}

		/// <summary>Decodes what the source holds into the target.</summary>
		public async Task B() {
			byte[] result = Decode(await ReadAll());
			await target.Al(result, 0, result.Length);
			await target.t();
		}

		private async Task<byte[]> ReadAll() {
			MemoryStream all = new MemoryStream();
			byte[] buffer = new byte[8192];
			int count;
			while ((count = await v.WG(buffer)) > 0) all.Write(buffer, 0, count);
			return all.ToArray();
		}

		private byte[] Encode(byte[] data) {
			if (format != 1) throw new Jqo(500, "Unsupported encoding format " + format + ".");
			string text = Convert.ToBase64String(data);
			StringBuilder lines = new StringBuilder();
			for (int at = 0; at < text.Length; at += 76) {
				if (at > 0) lines.Append("\r\n");
				lines.Append(text, at, Math.Min(76, text.Length - at));
			}
			return Latin1.GetBytes(lines.ToString());
		}

		private byte[] Decode(byte[] data) {
			if (format != 1) throw new Jqo(500, "Unsupported encoding format " + format + ".");
			try {
				// Line breaks and other white space between the characters are skipped.
				return Convert.FromBase64String(Latin1.GetString(data));
			}
			catch (FormatException ex) {
				throw new Jqo(ex, 500, "Invalid base64 data.");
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
