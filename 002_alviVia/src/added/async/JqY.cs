using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace alviVia {
	/// <summary>
	/// Static string and byte helpers of the async engine (twin of the sync family's ewa).
	/// Text and bytes convert one char per byte (ISO-8859-1), as in JoP, except Up/Uv, which use
	/// UTF-8; KN/Ke/F take a named charset. Substrings take (begin, end) as in UO, or (begin).
	/// Numbers are read and written big-endian (network order).
	/// </summary>
	internal static partial class JqY {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		// ----- strings -----

		/// <summary>Null or empty.</summary>
		public static bool bL(string value) {
			return string.IsNullOrEmpty(value);
		}

		/// <summary>Equal, ignoring case (two nulls are equal).</summary>
		public static bool KQ(string a, string b) {
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Ordinal comparison: negative, 0 or positive.</summary>
		public static int KK(string a, string b) {
			return string.CompareOrdinal(a, b);
		}

		/// <summary>The chars from begin up to, not including, end.</summary>
		public static string UO(string value, int begin, int end) {
			return value.Substring(begin, end - begin);
		}

		/// <summary>The chars from begin to the end.</summary>
		public static string KW(string value, int begin) {
			return value.Substring(begin);
		}

		/// <summary>The text, "" for null.</summary>
		public static string C(string value) {
			return value ?? "";
		}

		/// <summary>value with every occurrence of remove taken out.</summary>
		public static string Uo(string value, string remove) {
			return value == null ? null : value.Replace(remove, "");
		}

		/// <summary>The value of the named header in a block of "Name: value" lines ("" if absent); folded lines are joined.</summary>
		public static string QI(string headers, string name) {
			if (headers == null) return "";
			string[] lines = headers.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++) {
				int colon = lines[i].IndexOf(':');
				if (colon <= 0 || !KQ(lines[i].Substring(0, colon).Trim(), name)) continue;
				StringBuilder value = new StringBuilder(lines[i].Substring(colon + 1).Trim());
				while (i + 1 < lines.Length && lines[i + 1].Length > 0 && (lines[i + 1][0] == ' ' || lines[i + 1][0] == '\t'))
					value.Append(' ').Append(lines[++i].Trim());
				return value.ToString();
			}
			return "";
		}

		/// <summary>Trims the given chars from both ends.</summary>
		public static string Qx(string value, char[] chars) {
			return value == null ? null : value.Trim(chars);
		}

		/// <summary>Splits at every one of the delimiter chars; with dropEmpty set, empty parts are left out.</summary>
		public static string[] F(string value, string delimiters, bool dropEmpty) {
			return value.Split(delimiters.ToCharArray(), dropEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}

		/// <summary>Splits at every occurrence of separator.</summary>
		public static string[] Qp(string value, string separator) {
			return value.Split(new string[] { separator }, StringSplitOptions.None);
		}

		/// <summary>Splits at every occurrence of c.</summary>
		public static string[] Qo(string value, char c) {
			return value.Split(c);
		}

		/// <summary>Splits at each separator; empty parts are kept when keepEmpty, and parts are trimmed when trim.</summary>
		public static string[] k(string value, string separator, bool keepEmpty, bool trim) {
			string[] parts = value.Split(new string[] { separator }, StringSplitOptions.None);
			System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>(parts.Length);
			foreach (string part in parts) {
				string item = trim ? part.Trim() : part;
				if (!keepEmpty && item.Length == 0) continue;
				result.Add(item);
			}
			return result.ToArray();
		}

		/// <summary>Joins the items with separator.</summary>
		public static string Kv(string[] items, string separator) {
			return items == null ? "" : string.Join(separator, items);
		}

		/// <summary>Joins the items with separator.</summary>
		public static string QJ(string separator, string[] items) {
			return Kv(items, separator);
		}

		/// <summary>Joins count items from start with separator.</summary>
		public static string E(string separator, string[] items, int start, int count) {
			return string.Join(separator, items, start, count);
		}

		/// <summary>The list holds value (ordinal).</summary>
		public static bool QZ(string[] items, string value) {
			return items != null && Array.IndexOf(items, value) >= 0;
		}

		/// <summary>A decimal integer.</summary>
		public static long Ud(string value) {
			return long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		/// <summary>An integer in the given radix (2, 8, 10 or 16).</summary>
		public static long Ks(string value, int radix) {
			return Convert.ToInt64(value.Trim(), radix);
		}

		/// <summary>The char at index of the text built in text.</summary>
		public static char Kb(JaP text, int index) {
			return text.V()[index];
		}

		/// <summary>The number written in hex.</summary>
		public static long bS(string hex) {
			return Convert.ToInt64(hex.Trim(), 16);
		}

		/// <summary>The value of a two-digit hex pair.</summary>
		public static int UZ(string pair) {
			return Convert.ToInt32(pair, 16);
		}

		/// <summary>value as count bytes of hex digits; upper-case digits when upper.</summary>
		public static string UU(int value, int count, bool upper) {
			return UQ(o(8, KT(value, count), 0, count, upper));
		}

		/// <summary>A number in lower-case hex.</summary>
		public static string UG(int value) {
			return value.ToString("x", CultureInfo.InvariantCulture);
		}

		/// <summary>A new random identifier (a GUID in its dashed form).</summary>
		public static string w() {
			return Guid.NewGuid().ToString();
		}

		/// <summary>The current time in seconds since 1970-01-01 UTC.</summary>
		public static long j() {
			return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		// ----- text and bytes -----

		/// <summary>The engine's single-byte encoding (ISO-8859-1): one byte per char, both ways.</summary>
		public static Encoding F() {
			return Latin1;
		}

		/// <summary>Text to bytes, one byte per char.</summary>
		public static byte[] Ux(string value) {
			return value == null ? null : Latin1.GetBytes(value);
		}

		/// <summary>Text to bytes, one byte per char.</summary>
		public static byte[] UF(string value) {
			return Ux(value);
		}

		/// <summary>A decimal integer (int).</summary>
		public static int US(string value) {
			return int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		/// <summary>Bytes to text, one char per byte.</summary>
		public static string z(byte[] value) {
			return UQ(value);
		}

		/// <summary>Text to UTF-8 bytes.</summary>
		public static byte[] Up(string value) {
			return value == null ? null : Encoding.UTF8.GetBytes(value);
		}

		/// <summary>Bytes to text, one char per byte.</summary>
		public static string UQ(byte[] value) {
			return value == null ? null : Latin1.GetString(value);
		}

		/// <summary>Bytes to text, one char per byte.</summary>
		public static string Uj(byte[] value) {
			return UQ(value);
		}

		/// <summary>UTF-8 bytes to text.</summary>
		public static string Uv(byte[] value) {
			return value == null ? null : Encoding.UTF8.GetString(value);
		}

		/// <summary>count bytes from offset to text, one char per byte.</summary>
		public static string UC(byte[] value, int offset, int count) {
			return Latin1.GetString(value, offset, count);
		}

		/// <summary>count bytes from offset to text, one char per byte.</summary>
		public static string US(byte[] value, int offset, int count) {
			return UC(value, offset, count);
		}

		/// <summary>count bytes from offset to text, one char per byte.</summary>
		public static string UY(byte[] value, int offset, int count) {
			return UC(value, offset, count);
		}

		/// <summary>Text to bytes in the named charset.</summary>
		public static byte[] KN(string value, string charset) {
			return Encoding.GetEncoding(charset).GetBytes(value);
		}

		/// <summary>Bytes to text in the named charset.</summary>
		public static string Ke(byte[] value, string charset) {
			return Encoding.GetEncoding(charset).GetString(value);
		}

		/// <summary>count bytes from offset to text in the named charset.</summary>
		public static string F(byte[] value, int offset, int count, string charset) {
			return Encoding.GetEncoding(charset).GetString(value, offset, count);
		}

		/// <summary>The bytes hold a control char other than tab, CR or LF (binary rather than text).</summary>
		public static bool Ue(byte[] value) {
			if (value == null) return false;
			foreach (byte b in value) {
				if (b < 32 && b != 9 && b != 10 && b != 13) return true;
			}
			return false;
		}

		// ----- byte arrays -----

		/// <summary>A copy of count bytes from offset.</summary>
		public static byte[] S(byte[] value, int offset, int count) {
			byte[] copy = new byte[count];
			Buffer.BlockCopy(value, offset, copy, 0, count);
			return copy;
		}

		/// <summary>A copy (null stays null).</summary>
		public static byte[] w(byte[] value) {
			return value == null ? null : (byte[])value.Clone();
		}

		/// <summary>a followed by b.</summary>
		public static byte[] KU(byte[] a, byte[] b) {
			byte[] joined = new byte[a.Length + b.Length];
			Buffer.BlockCopy(a, 0, joined, 0, a.Length);
			Buffer.BlockCopy(b, 0, joined, a.Length, b.Length);
			return joined;
		}

		/// <summary>Copies source into target at offset.</summary>
		public static void B(byte[] target, int offset, byte[] source) {
			Buffer.BlockCopy(source, 0, target, offset, source.Length);
		}

		/// <summary>Reverses the bytes in place (byte order; the sync twin is ewa.lt).</summary>
		public static void bj(byte[] value) {
			if (value != null) Array.Reverse(value);
		}

		/// <summary>Same length and bytes (two nulls are equal).</summary>
		public static bool Qr(byte[] a, byte[] b) {
			if (a == null || b == null) return a == b;
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) {
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		/// <summary>Same length and bytes.</summary>
		public static bool QG(byte[] a, byte[] b) {
			return Qr(a, b);
		}

		// ----- numbers in bytes (big-endian) -----

		/// <summary>The bytes that base64 text (as bytes) stands for (white space ignored).</summary>
		public static byte[] L(byte[] base64) {
			return Convert.FromBase64String(F().GetString(base64));
		}

		/// <summary>The count bytes at offset as an unsigned big-endian number.</summary>
		public static int L(byte[] value, int offset, int count) {
			int result = 0;
			for (int i = 0; i < count; i++) result = (result << 8) | value[offset + i];
			return result;
		}

		/// <summary>The count bytes at offset as an unsigned big-endian number.</summary>
		public static int M(byte[] value, int offset, int count) {
			return L(value, offset, count);
		}

		/// <summary>The 4 bytes at offset as a big-endian number.</summary>
		public static int Km(byte[] value, int offset) {
			return L(value, offset, 4);
		}

		/// <summary>value as count big-endian bytes.</summary>
		public static byte[] KT(long value, int count) {
			byte[] result = new byte[count];
			xO(value, result, 0, count);
			return result;
		}

		/// <summary>A length as one octet (the dom2 / dom4 prefix of an EdDSA context).</summary>
		public static byte[] UC(int value) {
			return new byte[] { (byte)value };
		}

		/// <summary>value as count big-endian bytes.</summary>
		public static byte[] QO(int value, int count) {
			return KT(value, count);
		}

		/// <summary>value as 4 big-endian bytes.</summary>
		public static byte[] b(int value) {
			return KT(value, 4);
		}

		/// <summary>value as 4 big-endian bytes.</summary>
		public static byte[] bw(int value) {
			return KT(value, 4);
		}

		/// <summary>The low 32 bits of value as 4 big-endian bytes.</summary>
		public static byte[] bM(long value) {
			return KT(value & 0xFFFFFFFFL, 4);
		}

		/// <summary>Writes value as count big-endian bytes into target at offset.</summary>
		public static void xO(long value, byte[] target, int offset, int count) {
			for (int i = count - 1; i >= 0; i--) {
				target[offset + i] = (byte)value;
				value >>= 8;
			}
		}

		/// <summary>value rounded up to a multiple of block.</summary>
		public static int Qf(int value, int block) {
			return (value + block - 1) / block * block;
		}

		// ----- encodings -----

		/// <summary>Lower-case hex of the bytes.</summary>
		public static string Uh(byte[] value) {
			if (value == null) return null;
			StringBuilder text = new StringBuilder(value.Length * 2);
			foreach (byte c in value) text.Append(c.ToString("x2", CultureInfo.InvariantCulture));
			return text.ToString();
		}

		/// <summary>Upper-case hex of the bytes.</summary>
		public static string UI(byte[] value) {
			return value == null ? null : Uh(value).ToUpperInvariant();
		}

		/// <summary>Hex text (either case, spaces and colons ignored) to bytes.</summary>
		public static byte[] UM(string hex) {
			StringBuilder digits = new StringBuilder(hex.Length);
			foreach (char c in hex) {
				if (Uri.IsHexDigit(c)) digits.Append(c);
			}
			if (digits.Length % 2 != 0) digits.Insert(0, '0');
			byte[] result = new byte[digits.Length / 2];
			for (int i = 0; i < result.Length; i++) {
				result[i] = byte.Parse(digits.ToString(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
			return result;
		}

		/// <summary>Base64 of the bytes, as bytes; wrap breaks lines every 76 chars.</summary>
		public static byte[] Qy(byte[] value, bool wrap) {
			return Ux(Convert.ToBase64String(value, wrap ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
		}

		/// <summary>Base64 of the bytes, as bytes, on one line (JLt's digest value).</summary>
		public static byte[] F(byte[] value) {
			return Qy(value, false);
		}

		/// <summary>Base64 of count bytes from offset, as bytes; wrap breaks lines every 76 chars.</summary>
		public static byte[] S(byte[] value, int offset, int count, bool wrap) {
			return Ux(Convert.ToBase64String(value, offset, count, wrap ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
		}

		/// <summary>DER bytes wrapped as PEM text (bytes) under the given label.</summary>
		public static byte[] QU(byte[] der, string label) {
			return Ux("-----BEGIN " + label + "-----\r\n"
				+ Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks)
				+ "\r\n-----END " + label + "-----\r\n");
		}

		/// <summary>Base64 text to bytes (white space ignored).</summary>
		public static byte[] j(string base64) {
			return Convert.FromBase64String(base64);
		}

		/// <summary>Encodes data by format: 1 = base64, 6 = MD5, 7 = SHA-1, 15 = SHA-256 digest, 8 = hex (lower case).</summary>
		public static byte[] QT(int format, byte[] data) {
			switch (format) {
				case 1: return Qy(data, false);
				case 6: using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
				case 7: using (SHA1 sha1 = SHA1.Create()) return sha1.ComputeHash(data);
				case 15: using (SHA256 sha256 = SHA256.Create()) return sha256.ComputeHash(data);
			}
			return o(format, data, 0, data.Length, false);
		}

		/// <summary>Encodes data by format (8 = hex); upper-case digits when upper.</summary>
		public static byte[] w(int format, byte[] data, bool upper) {
			return o(format, data, 0, data.Length, upper);
		}

		/// <summary>Encodes count bytes of data from offset by format (8 = hex); upper-case digits when upper.</summary>
		public static byte[] o(int format, byte[] data, int offset, int count, bool upper) {
			if (format != 8) throw new Jqo(2, "Unsupported encoding format: " + format);
			string digits = upper ? "0123456789ABCDEF" : "0123456789abcdef";
			byte[] hex = new byte[count * 2];
			for (int i = 0; i < count; i++) {
				hex[2 * i] = (byte)digits[data[offset + i] >> 4];
				hex[2 * i + 1] = (byte)digits[data[offset + i] & 15];
			}
			return hex;
		}

		/// <summary>Decodes data by format (the inverse of QT): 1 = base64, 8 = hex (an odd last digit is dropped).</summary>
		public static byte[] Ql(int format, byte[] data) {
			if (format == 1) return j(UQ(data));
			return i(format, data, 0, data.Length);
		}

		/// <summary>Decodes count bytes of data from offset by format (8 = hex; an odd last digit is dropped).</summary>
		public static byte[] i(int format, byte[] data, int offset, int count) {
			if (format != 8) throw new Jqo(2, "Unsupported encoding format: " + format);
			byte[] bytes = new byte[count / 2];
			for (int n = 0; n < bytes.Length; n++) {
				int hi = HexValue(data[offset + 2 * n]), lo = HexValue(data[offset + 2 * n + 1]);
				if (hi < 0 || lo < 0) throw new Jqo(2, "Invalid hex digit.");
				bytes[n] = (byte)(hi << 4 | lo);
			}
			return bytes;
		}

		private static int HexValue(byte c) {
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			return -1;
		}

		/// <summary>Decodes text by format: 3 = URL (%XX and '+'), 8 = hex.</summary>
		public static string Qe(int format, string value) {
			if (format == 3) return Uri.UnescapeDataString(value.Replace('+', ' '));
			return UQ(Ql(format, Ux(value)));
		}
	}
}
