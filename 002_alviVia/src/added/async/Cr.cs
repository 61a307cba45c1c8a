using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// A multipart MIME entity. Built: the parts in nV are written between boundary lines (nU, or
	/// nn asynchronously), nO gives the body and nJ the headers that go with it. Parsed: np gives
	/// the headers (their Content-Type names the boundary), nA the body, z (or Y, or H for a body
	/// that names a file) splits it into parts made by Kf, decoded by their transfer encoding (a
	/// body that is not multipart becomes one part with the entity's headers).
	/// </summary>
	internal class Cr {
		private readonly Joi parts = new Joi();
		private readonly Joi parsedHeaders = new Joi();
		private string headerText = "";
		private byte[] body = new byte[0];
		private string boundary = "";
		private string contentType = "multipart/mixed";
		private string typeParameters = "";
		private bool prependCrlf = true;
		private bool unquotedBoundary;
		private bool mimeVersion;
		private bool unfoldedHeaders;
		private int maxParts;
		private string charset = "";

		/// <summary>The owner and context are those of the component that uses the entity.</summary>
		public Cr(object owner, object context) {
		}

		/// <summary>Makes a part while parsing; derived entities make their own kind.</summary>
		protected internal virtual ue Kf() {
			return new ue(false, this);
		}

		// ----- settings -----

		/// <summary>The parts.</summary>
		public Joi nV() {
			return parts;
		}

		/// <summary>Part index.</summary>
		public ue nO(int index) {
			return (ue)parts[index];
		}

		/// <summary>Whether the body starts with a CRLF before the first boundary (default true).</summary>
		public void nI(bool value) {
			prependCrlf = value;
		}

		/// <summary>Whether the boundary parameter is written without quotes.</summary>
		public void ng(bool value) {
			unquotedBoundary = value;
		}

		/// <summary>Whether the headers written start with MIME-Version: 1.0.</summary>
		public void nf(bool value) {
			mimeVersion = value;
		}

		/// <summary>Whether long header values are written on one line instead of being folded.</summary>
		public void n(bool value) {
			unfoldedHeaders = value;
		}

		/// <summary>The boundary to write.</summary>
		public void ne(string value) {
			boundary = value ?? "";
		}

		/// <summary>The boundary (made when the entity is written, or read from the headers).</summary>
		public string np() {
			return boundary;
		}

		/// <summary>The multipart content type to write (multipart/mixed by default).</summary>
		public void nn(string value) {
			contentType = value ?? "";
		}

		/// <summary>A parameter added to the Content-Type written, such as report-type=....</summary>
		public void nU(string parameter) {
			if (parameter != null && parameter.Length > 0) {
				typeParameters += "; " + parameter;
			}
		}

		/// <summary>The charset named in the Content-Type of text parts that name none.</summary>
		public void v(string value) {
			charset = value ?? "";
		}

		/// <summary>Most parts read when parsing (0: no limit).</summary>
		public int C() {
			return maxParts;
		}

		/// <summary>Most parts read when parsing (0: no limit).</summary>
		public void t(int value) {
			maxParts = value;
		}

		/// <summary>Takes a setting "name=value"; MaxParts is the one known. Returns "".</summary>
		public async Task<string> U(string setting) {
			int equals = setting.IndexOf('=');
			string name = equals < 0 ? setting : setting.Substring(0, equals);
			if (name.Trim().Equals("MaxParts", StringComparison.OrdinalIgnoreCase)) {
				t(int.Parse(setting.Substring(equals + 1).Trim()));
			} else {
				throw new Jqo(-1, "Unknown setting: " + name + ".");
			}
			return await Task.FromResult("");
		}

		// ----- per-part setters -----

		private ue Part(int index) {
			while (parts.Count <= index) {
				parts.Add(new ue());
			}
			return (ue)parts[index];
		}

		/// <summary>Content of part index.</summary>
		public void S(int index, byte[] content) {
			Part(index).z(content);
		}

		/// <summary>Content type of part index (its parameters from n are kept).</summary>
		public void L(int index, string type) {
			ue part = Part(index);
			string current = part.B();
			int semicolon = current.IndexOf(';');
			part.w(semicolon < 0 ? type : type + current.Substring(semicolon));
		}

		/// <summary>Content-Type parameters of part index, such as charset="utf-8".</summary>
		public void n(int index, string parameters) {
			ue part = Part(index);
			string current = part.B();
			int semicolon = current.IndexOf(';');
			part.w((semicolon < 0 ? current : current.Substring(0, semicolon)) + "; " + parameters);
		}

		/// <summary>Transfer encoding of part index.</summary>
		public void X(int index, int encoding) {
			Part(index).D(encoding);
		}

		/// <summary>Header lines of part index, replacing the ones it has.</summary>
		public void F(int index, string headerLines) {
			Joi list = new Joi();
			Ya.S(list, headerLines);
			Part(index).X(list, true, false);
		}

		/// <summary>Content of part index from a file, whose name becomes the part's; its type and transfer encoding suit the file unless set.</summary>
		public void q(int index, string file) {
			ue part = Part(index);
			part.i(file);
			string[] detected = ue.Fb(file);
			if (part.B().Length == 0) {
				part.w(detected == null ? "application/octet-stream" : detected[0]);
			}
			if (part.L() == -1) {
				part.D(ue.Encoding(detected == null ? "base64" : detected[1]));
			}
		}

		/// <summary>Content-ID of part index.</summary>
		public void w(int index, string id) {
			Part(index).o(id);
		}

		/// <summary>Content-Disposition of part index.</summary>
		public void k(int index, string disposition) {
			Part(index).H(disposition);
		}

		// ----- writing -----

		/// <summary>Writes the parts (see nO and nJ).</summary>
		public void nU() {
			Encode();
		}

		/// <summary>Writes the parts (see nO and nJ).</summary>
		public async Task nn() {
			Encode();
			await Task.FromResult(0);
		}

		/// <summary>Writes the parts and sends the body to output.</summary>
		public async Task Y(JaJ output) {
			Encode();
			await output.Al(body, 0, body.Length);
		}

		private void Encode() {
			if (boundary.Length == 0) {
				boundary = "boundary" + Guid.NewGuid().ToString("N");
			}
			MemoryStream result = new MemoryStream();
			if (prependCrlf) {
				Write(result, "\r\n");
			}
			foreach (ue part in parts) {
				string partType = part.B();
				if (charset.Length > 0 && partType.StartsWith("text/", StringComparison.OrdinalIgnoreCase)
					&& part.Kp().Length == 0) {
					part.w(partType + "; charset=\"" + charset + "\"");
				}
				Write(result, "--" + boundary + "\r\n");
				string lines = part.HeaderText();
				if (lines.Length > 0) {
					Write(result, Fold(lines) + "\r\n");
				}
				Write(result, "\r\n");
				byte[] content = part.Encoded();
				result.Write(content, 0, content.Length);
				Write(result, "\r\n");
			}
			Write(result, "--" + boundary + "--\r\n");
			body = result.ToArray();
			string quote = unquotedBoundary ? "" : "\"";
			string type = "Content-Type: " + contentType + "; boundary=" + quote + boundary + quote + typeParameters;
			headerText = (mimeVersion ? "MIME-Version: 1.0\r\n" : "") + Fold(type);
		}

		/// <summary>Folds header lines longer than 76 characters at "; " (unless n(true) asked for one line each).</summary>
		private string Fold(string lines) {
			if (unfoldedHeaders) {
				return lines;
			}
			StringBuilder result = new StringBuilder();
			foreach (string line in lines.Split(new[] { "\r\n" }, StringSplitOptions.None)) {
				if (result.Length > 0) {
					result.Append("\r\n");
				}
				if (line.Length <= 76 || line.IndexOf("; ", StringComparison.Ordinal) < 0) {
					result.Append(line);
				} else {
					result.Append(line.Replace("; ", ";\r\n\t"));
				}
			}
			return result.ToString();
		}

		private static void Write(Stream stream, string text) {
			byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>The body: written by nU/nn, or given by nA.</summary>
		public byte[] nO() {
			return body;
		}

		/// <summary>The headers: set by np, or those written with the body.</summary>
		public string nJ() {
			return headerText;
		}

		/// <summary>The headers as text.</summary>
		public string nf() {
			return headerText;
		}

		/// <summary>The media type named by the Content-Type of the headers, without its parameters.</summary>
		public string ng() {
			Joi list = new Joi();
			Ya.S(list, headerText);
			string type = Ya.i(Ya.w(list, "Content-Type"));
			int semicolon = type.IndexOf(';');
			return (semicolon < 0 ? type : type.Substring(0, semicolon)).Trim();
		}

		/// <summary>The headers read (hw).</summary>
		public Joi nM() {
			return parsedHeaders;
		}

		// ----- reading -----

		/// <summary>Starts over: no parts, headers or body.</summary>
		public async Task nA() {
			L();
			await Task.FromResult(0);
		}

		/// <summary>The headers of the entity to parse.</summary>
		public void np(string headers) {
			headerText = headers ?? "";
		}

		/// <summary>The headers of the entity to parse, as a list of hw.</summary>
		public void nS(Joi headers) {
			np(Ya.j(headers));
		}

		/// <summary>The body to parse.</summary>
		public void nA(byte[] value) {
			body = value ?? new byte[0];
		}

		/// <summary>Splits the body into parts.</summary>
		public void z() {
			Parse(body);
		}

		/// <summary>Splits the body into parts.</summary>
		public async Task Y() {
			Parse(body);
			await Task.FromResult(0);
		}

		/// <summary>Splits into parts the content of the file whose path the body holds.</summary>
		public async Task H() {
			string path = Encoding.UTF8.GetString(body);
			byte[] content;
			using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true)) {
				content = new byte[file.Length];
				int read = 0;
				while (read < content.Length) {
					int count = await file.ReadAsync(content, read, content.Length - read);
					if (count <= 0) {
						break;
					}
					read += count;
				}
			}
			Parse(content);
		}

		/// <summary>Decodes part index, when it was read undecoded (a part made with the raw flag).</summary>
		public void C(int index) {
			nO(index).DecodeRaw();
		}

		private void Parse(byte[] content) {
			parts.Clear();
			parsedHeaders.Clear();
			if (string.IsNullOrEmpty(headerText)) {
				// a whole message given as the body: its header block comes off the front
				int end = -1;
				for (int i = 0; i + 3 < content.Length && end < 0; i++) {
					if (content[i] == 13 && content[i + 1] == 10 && content[i + 2] == 13 && content[i + 3] == 10) end = i;
				}
				if (end > 0 && Jhr.w(JqY.S(content, 0, end), true)) {
					headerText = Encoding.GetEncoding("iso-8859-1").GetString(content, 0, end + 2);
					content = JqY.S(content, end + 4, content.Length - end - 4);
					body = content;
				}
			}
			Ya.S(parsedHeaders, headerText);
			string type = Ya.i(Ya.w(parsedHeaders, "Content-Type"));
			string named = hd.n(hd.B(type), "boundary");
			if (!type.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || named.Length == 0) {
				// A body that is not multipart is one part with the entity's headers.
				ue single = Kf();
				single.X(parsedHeaders, true, false);
				single.Decode(content);
				parts.Add(single);
				return;
			}
			boundary = named;
			byte[] delimiter = Encoding.GetEncoding("iso-8859-1").GetBytes("--" + boundary);
			if (Find(content, delimiter, 0) < 0) {
				throw new Jqo(3005, "The MIME boundary was not found in the message body.");
			}
			int position = Find(content, delimiter, 0);
			while (position >= 0) {
				int lineEnd = position + delimiter.Length;
				if (lineEnd + 1 < content.Length && content[lineEnd] == '-' && content[lineEnd + 1] == '-') {
					break;
				}
				int start = SkipLine(content, lineEnd);
				int next = Find(content, delimiter, start);
				if (next < 0) {
					next = content.Length;
				}
				int end = next;
				if (end >= 2 && end - 2 >= start && content[end - 2] == 13 && content[end - 1] == 10) {
					end -= 2;
				} else if (end >= 1 && end - 1 >= start && content[end - 1] == 10) {
					end -= 1;
				}
				AddPart(content, start, end);
				if (maxParts > 0 && parts.Count >= maxParts) {
					break;
				}
				position = next < content.Length ? next : -1;
			}
		}

		/// <summary>A part from start to end: header lines up to the first empty line, then the content.</summary>
		private void AddPart(byte[] content, int start, int end) {
			int headerEnd = end;
			int bodyStart = end;
			if (start < end && (content[start] == 13 || content[start] == 10)) {
				headerEnd = start;
				bodyStart = Math.Min(SkipLine(content, start), end);
			} else {
				for (int i = start; i < end; i++) {
					if (content[i] != 10) {
						continue;
					}
					int j = i + 1;
					if (j < end && content[j] == 13) {
						j++;
					}
					if (j < end && content[j] == 10) {
						headerEnd = i + 1;
						bodyStart = j + 1;
						break;
					}
				}
			}
			Joi list = new Joi();
			Ya.S(list, Encoding.GetEncoding("iso-8859-1").GetString(content, start, headerEnd - start));
			ue part = Kf();
			part.X(list, true, false);
			byte[] raw = new byte[Math.Max(0, end - bodyStart)];
			Buffer.BlockCopy(content, bodyStart, raw, 0, raw.Length);
			part.Decode(raw);
			parts.Add(part);
		}

		private static int SkipLine(byte[] content, int index) {
			while (index < content.Length && content[index] != 10) {
				index++;
			}
			return Math.Min(index + 1, content.Length);
		}

		private static int Find(byte[] content, byte[] pattern, int from) {
			for (int i = from; i <= content.Length - pattern.Length; i++) {
				if ((i == 0 || content[i - 1] == 10) && Matches(content, pattern, i)) {
					return i;
				}
			}
			return -1;
		}

		private static bool Matches(byte[] content, byte[] pattern, int at) {
			for (int j = 0; j < pattern.Length; j++) {
				if (content[at + j] != pattern[j]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>Releases the parts, the body and the headers.</summary>
		public void L() {
			parts.Clear();
			parsedHeaders.Clear();
			body = new byte[0];
			headerText = "";
		}
	}
}
