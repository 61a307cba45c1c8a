using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// The charset codec of an async engine's text (the type of JY's bit field): text to bytes and
	/// back in one named charset, and the MIME header words (RFC 2047) and SMTP data block built
	/// from it.
	/// </summary>
	internal sealed class Jqq {
		private readonly string fallback;
		private string name;
		private bool named;
		private Encoding encoding;

		/// <param name="utf8">The charset used until one is set: UTF-8 (true) or ISO-8859-1, one byte per char (false).</param>
		public Jqq(bool utf8) {
			fallback = utf8 ? "utf-8" : "iso-8859-1";
			name = fallback;
			encoding = Encoding.GetEncoding(name);
		}

		/// <summary>The charset name.</summary>
		public string mf() {
			return name;
		}

		/// <summary>The charset name set with w ("" while none is, and the one given at construction is used).</summary>
		public string mJ() {
			return named ? name : "";
		}

		/// <summary>Sets the charset by name ("" for the one given at construction).</summary>
		public void w(string charset) {
			string wanted = string.IsNullOrEmpty(charset) ? fallback : charset.Trim();
			try {
				encoding = Encoding.GetEncoding(wanted);
			} catch (ArgumentException) {
				throw new Jqo(0, "Unsupported charset: " + wanted);
			}
			name = wanted;
			named = !string.IsNullOrEmpty(charset);
		}

		/// <summary>text as bytes.</summary>
		public byte[] k(string text) {
			return encoding.GetBytes(text ?? "");
		}

		/// <summary>The text data stands for.</summary>
		public string i(byte[] data) {
			return data == null ? "" : encoding.GetString(data);
		}

		/// <summary>The text count bytes of data from offset stand for.</summary>
		public string P(byte[] data, int offset, int count) {
			return encoding.GetString(data, offset, count);
		}

		/// <summary>A header value with its encoded words (RFC 2047) decoded; plain parts are read in this charset's sense.</summary>
		public string u(string value) {
			return H(value);
		}

		/// <summary>A header value with its encoded words ("=?charset?B|Q?text?=") decoded.</summary>
		public static string H(string value) {
			if (string.IsNullOrEmpty(value)) return value ?? "";
			StringBuilder result = new StringBuilder();
			int index = 0;
			bool lastWasWord = false;
			while (index < value.Length) {
				int start = value.IndexOf("=?", index, StringComparison.Ordinal);
				string decoded = null;
				int end = -1;
				if (start >= 0) {
					int q1 = value.IndexOf('?', start + 2);
					int q2 = q1 < 0 ? -1 : value.IndexOf('?', q1 + 1);
					end = q2 < 0 ? -1 : value.IndexOf("?=", q2 + 1, StringComparison.Ordinal);
					if (end > 0 && q2 == q1 + 2) decoded = Word(value.Substring(start + 2, q1 - start - 2), value[q1 + 1], value.Substring(q2 + 1, end - q2 - 1));
				}
				if (decoded == null) {
					if (start < 0) { result.Append(value, index, value.Length - index); break; }
					result.Append(value, index, start + 2 - index);
					index = start + 2;
					lastWasWord = false;
					continue;
				}
				string between = value.Substring(index, start - index);
				// White space between two encoded words is not part of the text.
				if (!(lastWasWord && between.Trim().Length == 0)) result.Append(between);
				result.Append(decoded);
				index = end + 2;
				lastWasWord = true;
			}
			return result.ToString();
		}

		private static string Word(string charset, char kind, string text) {
			int star = charset.IndexOf('*');
			if (star >= 0) charset = charset.Substring(0, star);
			Encoding encoding;
			try {
				encoding = Encoding.GetEncoding(charset);
			} catch (ArgumentException) {
				return null;
			}
			byte[] bytes;
			if (kind == 'B' || kind == 'b') {
				try {
					bytes = Convert.FromBase64String(text);
				} catch (FormatException) {
					return null;
				}
			} else if (kind == 'Q' || kind == 'q') {
				var data = new System.IO.MemoryStream();
				for (int i = 0; i < text.Length; i++) {
					char c = text[i];
					if (c == '_') data.WriteByte(32);
					else if (c == '=' && i + 2 < text.Length && Uri.IsHexDigit(text[i + 1]) && Uri.IsHexDigit(text[i + 2])) {
						data.WriteByte((byte)Convert.ToInt32(text.Substring(i + 1, 2), 16));
						i += 2;
					} else data.WriteByte((byte)c);
				}
				bytes = data.ToArray();
			} else return null;
			return encoding.GetString(bytes);
		}

		/// <summary>The header line prefix + value, its value encoded (RFC 2047) in this charset when it needs to be, folded at maxLength (see X).</summary>
		public string k(string prefix, string value, int maxLength) {
			return X(prefix, value, maxLength, mJ());
		}

		/// <summary>The header line as it is, folded at white space at maxLength chars (see X).</summary>
		public string P(string line, int maxLength) {
			return Fold(line ?? "", maxLength);
		}

		/// <summary>
		/// The header line prefix + value: a value with chars beyond ASCII goes as encoded words
		/// (base64 in charset, UTF-8 when ""), and the line is folded at white space so that no
		/// line passes maxLength chars where it can be helped.
		/// </summary>
		public static string X(string prefix, string value, int maxLength, string charset) {
			value = value ?? "";
			bool ascii = true;
			foreach (char c in value) if (c > 126 || (c < 32 && c != '\t')) { ascii = false; break; }
			if (!ascii) {
				string cs = string.IsNullOrEmpty(charset) ? "UTF-8" : charset;
				value = "=?" + cs + "?B?" + Convert.ToBase64String(Encoding.GetEncoding(cs).GetBytes(value)) + "?=";
			}
			return Fold(prefix + value, maxLength);
		}

		/// <summary>line folded at white space (CRLF before the space) so that no line passes maxLength chars where it can be helped.</summary>
		private static string Fold(string line, int maxLength) {
			if (line.Length <= maxLength) return line;
			StringBuilder folded = new StringBuilder();
			int lineStart = 0;
			while (line.Length - lineStart > maxLength) {
				int cut = line.LastIndexOf(' ', lineStart + maxLength, maxLength);
				if (cut <= lineStart) cut = line.IndexOf(' ', lineStart + maxLength);
				if (cut < 0) break;
				folded.Append(line, lineStart, cut - lineStart).Append("\r\n");
				lineStart = cut;
			}
			folded.Append(line, lineStart, line.Length - lineStart);
			return folded.ToString();
		}

		/// <summary>
		/// The message body in data made safe for an SMTP DATA block: a '.' that begins a line is
		/// doubled (RFC 5321, 4.5.2), so the server does not read it as the end of the data.
		/// </summary>
		public static Jqz n(Jqz data) {
			byte[] body = data.H();
			Jqz result = new Jqz();
			var output = new System.IO.MemoryStream(body.Length + 16);
			bool lineStart = true;
			foreach (byte b in body) {
				if (lineStart && b == (byte)'.') output.WriteByte((byte)'.');
				output.WriteByte(b);
				lineStart = b == 10;
			}
			return result.S(output.ToArray());
		}
	}
}
