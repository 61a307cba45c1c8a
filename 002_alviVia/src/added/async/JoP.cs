using System;
using System.Globalization;
using System.Text;

namespace alviVia {
	/// <summary>
	/// Growable byte string of the async engine (twin of the sync family's edM). It holds bytes;
	/// text goes in and out one char per byte (ISO-8859-1), so binary data survives a round trip
	/// through F() and M().
	/// </summary>
	internal sealed class JoP {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		private byte[] data = new byte[16];
		private int length;

		public JoP() {
		}

		private void Ensure(int size) {
			if (size > data.Length) {
				byte[] grown = new byte[Math.Max(size, data.Length * 2)];
				Buffer.BlockCopy(data, 0, grown, 0, length);
				data = grown;
			}
		}

		private void Append(byte[] bytes, int offset, int count) {
			if (bytes == null || count <= 0) return;
			Ensure(length + count);
			Buffer.BlockCopy(bytes, offset, data, length, count);
			length += count;
		}

		private void Set(byte[] bytes, int offset, int count) {
			length = 0;
			Append(bytes, offset, count);
		}

		private static byte[] Bytes(string text) {
			return text == null ? new byte[0] : Latin1.GetBytes(text);
		}

		// ----- content as a whole -----

		/// <summary>Length in bytes.</summary>
		public int L() {
			return length;
		}

		/// <summary>Empties the buffer.</summary>
		public void H() {
			length = 0;
		}

		/// <summary>The content as text.</summary>
		public string F() {
			return Latin1.GetString(data, 0, length);
		}

		public override string ToString() {
			return F();
		}

		/// <summary>A copy of the content, exactly L() bytes long.</summary>
		public byte[] t() {
			byte[] copy = new byte[length];
			Buffer.BlockCopy(data, 0, copy, 0, length);
			return copy;
		}

		/// <summary>The bytes from offset to the end.</summary>
		public byte[] wI(int offset) {
			byte[] copy = new byte[length - offset];
			Buffer.BlockCopy(data, offset, copy, 0, copy.Length);
			return copy;
		}

		/// <summary>The text from offset to the end.</summary>
		public string wT(int offset) {
			return Latin1.GetString(data, offset, length - offset);
		}

		/// <summary>The byte at index, as a character (JLr.B and Jiu.Ya take a char).</summary>
		public char wM(int index) {
			return (char)data[index];
		}

		/// <summary>Sets the byte at index.</summary>
		public void X(int index, int value) {
			data[index] = (byte)value;
		}

		/// <summary>Sets the byte at index.</summary>
		public void w(int index, byte value) {
			data[index] = value;
		}

		// ----- set -----

		/// <summary>Sets the content to text.</summary>
		public void M(string text) {
			byte[] bytes = Bytes(text);
			Set(bytes, 0, bytes.Length);
		}

		/// <summary>Sets the content to the first count bytes of bytes.</summary>
		public void V(byte[] bytes, int count) {
			Set(bytes, 0, count);
		}

		/// <summary>Sets the content to the first count chars of text.</summary>
		public void t(string text, int count) {
			byte[] bytes = Bytes(text);
			Set(bytes, 0, Math.Min(count, bytes.Length));
		}

		/// <summary>Sets the content to the first count chars of text.</summary>
		public void o(string text, int count) {
			t(text, count);
		}

		/// <summary>Sets the content to a copy of other's.</summary>
		public void wb(JoP other) {
			Set(other.data, 0, other.length);
		}

		/// <summary>Sets the content to a printf-style format ("%s", "%d", "%02X") filled with args.</summary>
		public void M(string format, object[] args) {
			H();
			n(format, args);
		}

		// ----- append -----

		/// <summary>Appends text.</summary>
		public void j(string text) {
			byte[] bytes = Bytes(text);
			Append(bytes, 0, bytes.Length);
		}

		/// <summary>Appends count bytes of bytes from offset.</summary>
		public void j(byte[] bytes, int offset, int count) {
			Append(bytes, offset, count);
		}

		/// <summary>Appends the first count bytes of bytes.</summary>
		public void B(byte[] bytes, int count) {
			Append(bytes, 0, count);
		}

		/// <summary>Sets the content to bytes (the callers set a value with it, as the sync twin's B does).</summary>
		public void E(byte[] bytes) {
			length = 0;
			if (bytes != null) Append(bytes, 0, bytes.Length);
		}

		/// <summary>Appends text.</summary>
		public void E(string text) {
			j(text);
		}

		/// <summary>Appends all of bytes.</summary>
		public void w(byte[] bytes) {
			if (bytes != null) Append(bytes, 0, bytes.Length);
		}

		/// <summary>Appends one byte.</summary>
		public void S(byte value) {
			Ensure(length + 1);
			data[length++] = value;
		}

		/// <summary>Appends one char.</summary>
		public void q(char value) {
			S((byte)value);
		}

		/// <summary>Appends a number in decimal.</summary>
		public void L(int value) {
			j(value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Appends a number in decimal.</summary>
		public void k(long value) {
			j(value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Appends bytes as upper-case hex digits.</summary>
		public void wG(byte[] bytes) {
			if (bytes == null) return;
			StringBuilder hex = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes) hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
			j(hex.ToString());
		}

		/// <summary>Appends the base64 form of the first count bytes of bytes.</summary>
		public void Qo(byte[] bytes, int count) {
			j(Convert.ToBase64String(bytes, 0, count));
		}

		/// <summary>Appends a printf-style format ("%s", "%d", "%x", "%02X", "%%") filled with args.</summary>
		public void n(string format, object[] args) {
			StringBuilder text = new StringBuilder();
			int next = 0;
			for (int i = 0; i < format.Length; i++) {
				char c = format[i];
				if (c != '%' || i + 1 >= format.Length) { text.Append(c); continue; }
				int start = i++;
				bool zero = false;
				if (format[i] == '0') { zero = true; i++; }
				int width = 0;
				while (i < format.Length && char.IsDigit(format[i])) width = width * 10 + (format[i++] - '0');
				if (i >= format.Length) { text.Append(format, start, i - start); break; }
				char kind = format[i];
				if (kind == '%') { text.Append('%'); continue; }
				object arg = args != null && next < args.Length ? args[next++] : null;
				string value;
				switch (kind) {
					case 'd': value = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture); break;
					case 'x': value = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x", CultureInfo.InvariantCulture); break;
					case 'X': value = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("X", CultureInfo.InvariantCulture); break;
					case 's': value = Convert.ToString(arg, CultureInfo.InvariantCulture); break;
					default: text.Append(format, start, i - start + 1); continue;
				}
				text.Append(value.PadLeft(width, zero ? '0' : ' '));
			}
			j(text.ToString());
		}

		// ----- edit in place -----

		/// <summary>Sets the length: cuts the tail, or pads with zero bytes.</summary>
		public void wv(int size) {
			Ensure(size);
			if (size > length) Array.Clear(data, length, size - length);
			length = size;
		}

		/// <summary>Drops the first count bytes.</summary>
		public void wp(int count) {
			if (count >= length) { length = 0; return; }
			Buffer.BlockCopy(data, count, data, 0, length - count);
			length -= count;
		}

		/// <summary>Keeps the text from start to the end.</summary>
		public void F(int start) {
			wp(start);
		}

		/// <summary>Keeps the part from start up to (not including) end.</summary>
		public void F(int start, int end) {
			Buffer.BlockCopy(data, start, data, 0, end - start);
			length = end - start;
		}

		/// <summary>Trims white space at both ends.</summary>
		public void E() {
			int end = length;
			while (end > 0 && IsSpace(data[end - 1])) end--;
			int start = 0;
			while (start < end && IsSpace(data[start])) start++;
			F(start, end);
		}

		/// <summary>Trims white space at both ends.</summary>
		public void g() {
			E();
		}

		private static bool IsSpace(byte b) {
			return b == ' ' || b == '\t' || b == '\r' || b == '\n' || b == '\f' || b == '\v';
		}

		/// <summary>Upper-cases the text.</summary>
		public void o() {
			M(F().ToUpper(CultureInfo.InvariantCulture));
		}

		/// <summary>Lower-cases the text.</summary>
		public void w() {
			M(F().ToLower(CultureInfo.InvariantCulture));
		}

		/// <summary>Replaces every occurrence of oldText with newText.</summary>
		public void Qe(string oldText, string newText) {
			M(F().Replace(oldText, newText ?? ""));
		}

		/// <summary>Decodes the base64 text held into its bytes; characters outside base64 are skipped.</summary>
		public void k() {
			StringBuilder clean = new StringBuilder(length);
			for (int i = 0; i < length; i++) {
				char c = (char)data[i];
				if (char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '=') clean.Append(c);
			}
			byte[] decoded = Convert.FromBase64String(clean.ToString());
			Set(decoded, 0, decoded.Length);
		}

		/// <summary>URL-decodes the text held ("%XX" escapes, read as UTF-8).</summary>
		public void n() {
			M(Uri.UnescapeDataString(F()));
		}

		/// <summary>The text held, read as a decimal integer; 0 when it is not one.</summary>
		public int V() {
			int value;
			return int.TryParse(F().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		// ----- compare and search -----

		/// <summary>Equal to text.</summary>
		public bool z(string text) {
			return string.Equals(F(), text, StringComparison.Ordinal);
		}

		/// <summary>Equal to text, ignoring case.</summary>
		public bool wj(string text) {
			return string.Equals(F(), text, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Starts with text.</summary>
		public bool wL(string text) {
			return F().StartsWith(text, StringComparison.Ordinal);
		}

		/// <summary>Contains text.</summary>
		public bool contains(string text) {
			return wc(text) >= 0;
		}

		/// <summary>Ends with text.</summary>
		public bool ww(string text) {
			return F().EndsWith(text, StringComparison.Ordinal);
		}

		/// <summary>Position of text, or -1.</summary>
		public int wc(string text) {
			return F().IndexOf(text, StringComparison.Ordinal);
		}

		/// <summary>Position of text at or after start, or -1.</summary>
		public int QG(string text, int start) {
			if (start > length) return -1;
			return F().IndexOf(text, start, StringComparison.Ordinal);
		}

		/// <summary>Position of a char, or -1.</summary>
		public int wn(char c) {
			return F().IndexOf(c);
		}

		/// <summary>Holds exactly these bytes.</summary>
		public bool wd(byte[] bytes) {
			return bytes != null && bytes.Length == length && H(bytes, length);
		}

		/// <summary>The first count bytes equal those of bytes (and there are that many).</summary>
		public bool H(byte[] bytes, int count) {
			if (bytes == null || count > length || count > bytes.Length) return false;
			for (int i = 0; i < count; i++) {
				if (data[i] != bytes[i]) return false;
			}
			return true;
		}
	}
}
