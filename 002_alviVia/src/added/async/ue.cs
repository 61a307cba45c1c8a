using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// One MIME part: its header lines (a list of hw, the source of truth for the Content-*
	/// values) and its decoded content, held as bytes, a stream or a file. The transfer encoding
	/// (0 7bit, 1 quoted-printable, 2 base64, 3 8bit, 4 binary; -1 none named, the content is
	/// written as it is) is applied when the part is written (Cr) and undone when a part is read
	/// (Cr parses into these objects).
	/// </summary>
	internal class ue : Jqr {
		private readonly Joi headers = new Joi();
		private int encoding = -1;
		private byte[] data;
		private JaJ source;
		private string contentFile = "";
		private string fileName = "";
		private string partName = "";
		private bool raw;
		/// <summary>Whether the content is held in memory (or a stream) rather than in a file (g).</summary>
		protected internal bool few = true;
		/// <summary>Path a derived part recorded for its content.</summary>
		protected internal string fes = "";

		public ue() {
		}

		/// <summary>A part whose content is read from a stream.</summary>
		public ue(JaJ content) {
			source = content;
		}

		/// <summary>A part made while a message is parsed; with undecoded set, its content is kept in its transfer encoding until Cr.C decodes it.</summary>
		public ue(bool undecoded, Cr message) {
			raw = undecoded;
		}

		/// <summary>A part from header lines and content.</summary>
		public ue(string headerText, byte[] content) : this(headerText, -1, content) {
		}

		/// <summary>A part from header lines, a transfer encoding (see the class; -1 takes the one the lines name) and content.</summary>
		public ue(string headerText, int transferEncoding, byte[] content) {
			Ya.S(headers, headerText);
			if (transferEncoding >= 0) {
				D(transferEncoding);
			} else {
				encoding = Encoding(Get("Content-Transfer-Encoding"));
			}
			data = content;
		}

		// ----- headers -----

		private string Get(string name) {
			return Ya.i(Ya.w(headers, name));
		}

		/// <summary>Sets a header; an empty value removes it.</summary>
		private void Set(string name, string value) {
			hw header = Ya.Y(headers, name);
			if (value == null || value.Length == 0) {
				if (header != null) {
					headers.Remove(header);
				}
			} else if (header != null) {
				header.C(value);
			} else {
				headers.Add(new hw(name, value));
			}
		}

		/// <summary>The header lines (hw).</summary>
		public Joi Y() {
			return headers;
		}

		/// <summary>Takes the header lines of a list; with replace, the present ones go first. With encodedWords, =?charset?B/Q?...?= words in the values are decoded.</summary>
		public void X(Joi list, bool replace, bool encodedWords) {
			if (replace) {
				headers.Clear();
			}
			foreach (hw header in list) {
				Set(header.n(), encodedWords ? DecodeWords(header.i()) : header.i());
			}
			string cte = Get("Content-Transfer-Encoding");
			if (cte.Length > 0) {
				encoding = Encoding(cte);
			}
		}

		/// <summary>The header lines as text, CRLF between them.</summary>
		public string X() {
			return Ya.j(headers);
		}

		/// <summary>The header lines as text.</summary>
		public string a() {
			return X();
		}

		/// <summary>Content-Type.</summary>
		public void w(string value) {
			Set("Content-Type", value);
		}

		/// <summary>Content-Type.</summary>
		public string B() {
			return Get("Content-Type");
		}

		/// <summary>Charset parameter of the Content-Type (an empty value leaves it as it is).</summary>
		public void q(string charset) {
			if (charset == null || charset.Length == 0) {
				return;
			}
			string type = B();
			int semicolon = type.IndexOf(';');
			w((semicolon < 0 ? type : type.Substring(0, semicolon)) + "; charset=\"" + charset + "\"");
		}

		/// <summary>The charset parameter of the Content-Type.</summary>
		public override string Kp() {
			return hd.n(hd.B(B()), "charset");
		}

		/// <summary>Content-Disposition.</summary>
		public void H(string value) {
			Set("Content-Disposition", value);
		}

		/// <summary>Content-Disposition.</summary>
		public string F() {
			return Get("Content-Disposition");
		}

		/// <summary>The disposition type (attachment, inline ...), without parameters.</summary>
		public string D() {
			string value = F();
			int semicolon = value.IndexOf(';');
			return (semicolon < 0 ? value : value.Substring(0, semicolon)).Trim();
		}

		/// <summary>Content-ID.</summary>
		public void o(string value) {
			Set("Content-ID", value);
		}

		/// <summary>Content-ID.</summary>
		public string t() {
			return Get("Content-ID");
		}

		/// <summary>Content-Location.</summary>
		public void V(string value) {
			Set("Content-Location", value);
		}

		/// <summary>Content-Description.</summary>
		public void k(string value) {
			Set("Content-Description", value);
		}

		/// <summary>Transfer encoding (see the class); it is named in the Content-Transfer-Encoding header.</summary>
		public void D(int value) {
			encoding = value;
			Set("Content-Transfer-Encoding", EncodingName(value));
		}

		/// <summary>Transfer encoding (see the class).</summary>
		public int L() {
			return encoding;
		}

		/// <summary>Part name: the name parameter of the Content-Type.</summary>
		public void QT(string name) {
			partName = name ?? "";
		}

		/// <summary>Part name: the one set, else the name parameter of the Content-Type or Content-Disposition.</summary>
		public string u() {
			if (partName.Length > 0) {
				return partName;
			}
			string name = hd.n(hd.B(B()), "name");
			return name.Length > 0 ? name : hd.n(hd.B(F()), "name");
		}

		/// <summary>File name of the content.</summary>
		public virtual void KO(string name) {
			fileName = name ?? "";
		}

		/// <summary>File name: the one set, else the filename parameter of the Content-Disposition, else the part name.</summary>
		public virtual string KJ() {
			if (fileName.Length > 0) {
				return fileName;
			}
			string name = hd.n(hd.B(F()), "filename");
			return name.Length > 0 ? name : u();
		}

		/// <summary>The header lines as they are written: those set, with the part name and file name added as parameters.</summary>
		internal string HeaderText() {
			Joi written = new Joi();
			foreach (hw header in headers) {
				string value = header.i();
				if (header.n().Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && partName.Length > 0 && value.IndexOf("name=", StringComparison.OrdinalIgnoreCase) < 0) {
					value += "; name=\"" + partName + "\"";
				} else if (header.n().Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase) && fileName.Length > 0 && value.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) < 0) {
					value += "; filename=\"" + Path.GetFileName(fileName) + "\"";
				}
				written.Add(new hw(header.n(), value));
			}
			return Ya.j(written);
		}

		// ----- content -----

		/// <summary>Content as bytes.</summary>
		public void z(byte[] content) {
			data = content;
			source = null;
			contentFile = "";
			few = true;
		}

		/// <summary>Content as count bytes of content from offset.</summary>
		public void w(byte[] content, int offset, int count) {
			byte[] copy = new byte[count];
			Buffer.BlockCopy(content, offset, copy, 0, count);
			z(copy);
		}

		/// <summary>Content read from a stream when it is needed.</summary>
		public void Ft(JaJ stream) {
			data = null;
			source = stream;
			contentFile = "";
			few = true;
		}

		/// <summary>Content read from a file when it is needed; the file name becomes the part's.</summary>
		public void i(string path) {
			data = null;
			source = null;
			contentFile = path ?? "";
			few = contentFile.Length == 0;
			if (fileName.Length == 0) {
				fileName = Path.GetFileName(contentFile);
			}
		}

		/// <summary>
		/// Reads the content of a file now; with useName the file's name becomes the part's. The
		/// sync twin is exv.R(string, bool).
		/// </summary>
		public void S(string path, bool useName) {
			z(File.ReadAllBytes(path));
			if (useName) fileName = Path.GetFileName(path);
		}

		/// <summary>Reads the content of a stream now.</summary>
		public async Task FH(JaJ stream) {
			MemoryStream copy = new MemoryStream();
			byte[] chunk = new byte[4096];
			int count;
			while ((count = await stream.WG(chunk)) > 0) {
				copy.Write(chunk, 0, count);
			}
			z(copy.ToArray());
		}

		/// <summary>The decoded content.</summary>
		public byte[] E() {
			if (data == null) {
				if (source != null) {
					MemoryStream copy = new MemoryStream();
					byte[] chunk = new byte[4096];
					int count;
					while ((count = source.Wd(chunk)) > 0) {
						copy.Write(chunk, 0, count);
					}
					data = copy.ToArray();
					source = null;
				} else if (contentFile.Length > 0 && File.Exists(contentFile)) {
					data = File.ReadAllBytes(contentFile);
				} else {
					data = new byte[0];
				}
			}
			return data;
		}

		/// <summary>A stream reading the content.</summary>
		public JaJ HD() {
			if (source != null && data == null && contentFile.Length == 0) {
				return source;
			}
			return new JaJ(new MemoryStream(E(), false));
		}

		/// <summary>A stream that becomes the content: what is written to it replaces the content.</summary>
		public JaJ Hp() {
			return new JaJ(new ContentWriter(this));
		}

		/// <summary>The file holding the content ("" while it is held in memory).</summary>
		public string g() {
			return contentFile;
		}

		/// <summary>Writes the content to a temporary file and returns its path.</summary>
		public async Task<string> R() {
			if (contentFile.Length == 0 || !File.Exists(contentFile)) {
				string path = Path.Combine(Path.GetTempPath(), "mime" + Guid.NewGuid().ToString("N") + ".tmp");
				byte[] content = E();
				using (FileStream file = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None, 4096, true)) {
					await file.WriteAsync(content, 0, content.Length);
				}
				contentFile = path;
				few = false;
			}
			return contentFile;
		}

		/// <summary>
		/// Content type and transfer encoding suited to a file, by its extension: text types go as
		/// 8bit, others as base64. Null for an extension not known.
		/// </summary>
		public static string[] Fb(string file) {
			string type;
			switch (Path.GetExtension(file ?? "").ToLowerInvariant()) {
				case ".txt": type = "text/plain"; break;
				case ".htm": case ".html": type = "text/html"; break;
				case ".xml": type = "application/xml"; break;
				case ".css": type = "text/css"; break;
				case ".csv": type = "text/csv"; break;
				case ".edi": case ".x12": type = "application/edi-x12"; break;
				case ".edifact": type = "application/edifact"; break;
				case ".json": type = "application/json"; break;
				case ".pdf": type = "application/pdf"; break;
				case ".zip": type = "application/zip"; break;
				case ".gz": type = "application/gzip"; break;
				case ".gif": type = "image/gif"; break;
				case ".jpg": case ".jpeg": type = "image/jpeg"; break;
				case ".png": type = "image/png"; break;
				case ".bmp": type = "image/bmp"; break;
				case ".p7m": type = "application/pkcs7-mime"; break;
				case ".p7s": type = "application/pkcs7-signature"; break;
				case ".cer": case ".crt": type = "application/pkix-cert"; break;
				default: return null;
			}
			bool text = type.StartsWith("text/", StringComparison.Ordinal) || type.EndsWith("xml", StringComparison.Ordinal)
				|| type.EndsWith("json", StringComparison.Ordinal) || type.StartsWith("application/edi", StringComparison.Ordinal);
			return new string[] { type, text ? "8bit" : "base64" };
		}

		// ----- transfer encodings -----

		internal static string EncodingName(int value) {
			switch (value) {
				case 0: return "7bit";
				case 1: return "quoted-printable";
				case 2: return "base64";
				case 3: return "8bit";
				case 4: return "binary";
			}
			return "";
		}

		internal static int Encoding(string name) {
			switch ((name ?? "").Trim().ToLowerInvariant()) {
				case "7bit": return 0;
				case "quoted-printable": return 1;
				case "base64": return 2;
				case "8bit": return 3;
				case "binary": return 4;
			}
			return -1;
		}

		/// <summary>The content in its transfer encoding, as written in a message.</summary>
		internal byte[] Encoded() {
			byte[] content = E();
			if (encoding == 2) {
				string text = Convert.ToBase64String(content, Base64FormattingOptions.InsertLineBreaks);
				return System.Text.Encoding.ASCII.GetBytes(text);
			}
			if (encoding == 1) {
				return QuotedPrintable(content);
			}
			return content;
		}

		/// <summary>Takes content in its transfer encoding (as read from a message) and keeps it decoded.</summary>
		internal void Decode(byte[] content) {
			if (raw) {
				z(content);
				return;
			}
			if (encoding == 2) {
				string text = System.Text.Encoding.ASCII.GetString(content);
				StringBuilder clean = new StringBuilder(text.Length);
				foreach (char c in text) {
					if (char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '=') {
						clean.Append(c);
					}
				}
				z(Convert.FromBase64String(clean.ToString()));
			} else if (encoding == 1) {
				z(FromQuotedPrintable(content));
			} else {
				z(content);
			}
		}

		/// <summary>Decodes content kept in its transfer encoding.</summary>
		internal void DecodeRaw() {
			if (raw) {
				raw = false;
				Decode(E());
			}
		}

		private static byte[] QuotedPrintable(byte[] content) {
			StringBuilder text = new StringBuilder();
			int line = 0;
			for (int n = 0; n < content.Length; n++) {
				byte b = content[n];
				string piece;
				if (b == 13 && n + 1 < content.Length && content[n + 1] == 10) {
					text.Append("\r\n");
					n++;
					line = 0;
					continue;
				}
				bool trailingBlank = (b == 32 || b == 9) && (n + 1 == content.Length || content[n + 1] == 13);
				if ((b >= 33 && b <= 126 && b != 61) || ((b == 32 || b == 9) && !trailingBlank)) {
					piece = ((char)b).ToString();
				} else {
					piece = "=" + b.ToString("X2");
				}
				if (line + piece.Length > 75) {
					text.Append("=\r\n");
					line = 0;
				}
				text.Append(piece);
				line += piece.Length;
			}
			return System.Text.Encoding.ASCII.GetBytes(text.ToString());
		}

		private static byte[] FromQuotedPrintable(byte[] raw) {
			MemoryStream result = new MemoryStream();
			for (int n = 0; n < raw.Length; n++) {
				if (raw[n] == '=' && n + 1 < raw.Length && (raw[n + 1] == 13 || raw[n + 1] == 10)) {
					n += raw[n + 1] == 13 && n + 2 < raw.Length && raw[n + 2] == 10 ? 2 : 1;
				} else if (raw[n] == '=' && n + 2 < raw.Length && Uri.IsHexDigit((char)raw[n + 1]) && Uri.IsHexDigit((char)raw[n + 2])) {
					result.WriteByte(Convert.ToByte(((char)raw[n + 1]).ToString() + (char)raw[n + 2], 16));
					n += 2;
				} else {
					result.WriteByte(raw[n]);
				}
			}
			return result.ToArray();
		}

		/// <summary>Decodes RFC 2047 encoded words (=?charset?B?...?= and =?charset?Q?...?=).</summary>
		private static string DecodeWords(string value) {
			if (value == null || value.IndexOf("=?", StringComparison.Ordinal) < 0) {
				return value;
			}
			return System.Text.RegularExpressions.Regex.Replace(value, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m => {
				try {
					System.Text.Encoding charset = System.Text.Encoding.GetEncoding(m.Groups[1].Value);
					if (m.Groups[2].Value.ToUpperInvariant() == "B") {
						return charset.GetString(Convert.FromBase64String(m.Groups[3].Value));
					}
					byte[] bytes = FromQuotedPrintable(System.Text.Encoding.ASCII.GetBytes(m.Groups[3].Value.Replace('_', ' ')));
					return charset.GetString(bytes);
				} catch (ArgumentException) {
					return m.Value;
				} catch (FormatException) {
					return m.Value;
				}
			});
		}

		/// <summary>Stream whose bytes become the part's content when it is flushed or closed.</summary>
		private sealed class ContentWriter : MemoryStream {
			private readonly ue part;

			internal ContentWriter(ue part) {
				this.part = part;
			}

			public override void Flush() {
				part.z(ToArray());
			}

			protected override void Dispose(bool disposing) {
				if (disposing) {
					part.z(ToArray());
				}
				base.Dispose(disposing);
			}
		}
	}
}
