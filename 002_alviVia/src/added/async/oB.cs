using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async engine's XML parser. Text goes in whole (iQ, ij, files, streams) or in chunks
	/// (Ib, Ic, B, X, then IN, Il or iu to end the document); each markup token is handled as soon
	/// as it is complete. Every token reaches a virtual callback (p start tag, h or, in the async
	/// paths, Z end tag, IA text, IQ white space, II comment, IK processing instruction, IW XML
	/// declaration, cU CDATA or conditional section, cO DOCTYPE, Iy other "&lt;!" directive, cv
	/// entity reference); by default they go on to the owner when it is an ag, and derived parsers
	/// override them. During a callback gjo holds the attributes of the latest start tag, Ih() the
	/// token as written and yp() the element concerned. With the tree on (ik, the default) the
	/// elements (oJ) are kept under gjp with their source offsets (D gives the source back), and
	/// paths select gjq: "/a/b" from the root, "b/c", "..", "." from the current element,
	/// "[2]" for the second child, "name[2]" for the second of that name, "name[@attr='v']".
	/// Names in paths match the name as written or the local name.
	/// </summary>
	internal class oB : JY {
		private const string XmlNamespace = "http://www.w3.org/XML/1998/namespace";

		/// <summary>The attributes (qv) of the latest start tag.</summary>
		public Joi gjo = new Joi();

		/// <summary>The root element of the document tree, or null.</summary>
		public oJ gjp;

		/// <summary>The current element: the one a path selected, or the one a callback is about.</summary>
		public oJ gjq;

		private readonly ag owner;

		// options (IT and Im set them back to these)
		private bool buildTree, validate, keepWhitespace, namespaces, resolveEntities, htmlComments, validateLessThan;

		// parse state (IO clears it)
		private string pending = "";
		private int pos, pendingOffset;
		private StringBuilder source = new StringBuilder();
		private readonly List<Frame> open = new List<Frame>();
		private string token = "";

		private sealed class Frame {
			public oJ element;
			public string uri, local, prefix, qname;
			public int start, innerStart;
			public readonly List<oe> declarations = new List<oe>();
		}

		private enum Kind { Text, Start, Empty, End, Comment, CData, Conditional, Doctype, Directive, Instruction, Declaration }

		private sealed class Token {
			public Kind kind;
			public int start, end;
			public string raw;
		}

		public oB(object owner, object context) : base(context) {
			this.owner = owner as ag;
			Defaults();
		}

		private void Defaults() {
			buildTree = true;
			validate = true;
			keepWhitespace = false;
			namespaces = true;
			resolveEntities = true;
			htmlComments = false;
			validateLessThan = true;
		}

		// ----- options -----

		/// <summary>Whether the document tree is built (default true).</summary>
		public void ik(bool value) {
			buildTree = value;
		}

		/// <summary>
		/// Whether the document must be well formed (default true): an end tag that does not close
		/// the open element, or an element left open at the end, is an error. Otherwise the open
		/// elements up to the matching one are closed (reported as empty) and stray end tags are
		/// dropped.
		/// </summary>
		public void iw(bool value) {
			validate = value;
		}

		/// <summary>
		/// Whether white space only text is kept as text (IA, element text). By default it goes to
		/// IQ and stays out of the tree.
		/// </summary>
		public void V(bool value) {
			keepWhitespace = value;
		}

		/// <summary>
		/// Whether the callbacks get the name as written and "" for the URI; otherwise (the default)
		/// they get the namespace URI and the local name. The stream stages (JLM) set it, as their
		/// sync twin sets eix.Gn, so the canonicalizer (AsyncXmlCanonicalizer) writes the names as written.
		/// </summary>
		public void ia(bool value) {
			namespaces = !value;
		}

		/// <summary>
		/// Whether entity and character references in text and attribute values are replaced
		/// (default true). Named ones go to cv first; what it leaves empty falls back to the five
		/// XML entities, and unknown ones stay as written.
		/// </summary>
		public void F(bool value) {
			resolveEntities = value;
		}

		/// <summary>
		/// Settings: HTMLComments (HTML input: conditional comments such as "&lt;![if ...]&gt;" go to cU,
		/// "--" inside comments is allowed, and end tags close as they do without iw) and ValidateLessThanSign (a '&lt;' that starts no markup
		/// is an error; when false it is text).
		/// </summary>
		protected internal override async Task<string> U(Jqu setting) {
			if (setting.mQ("HTMLComments")) {
				if (setting.mx()) return htmlComments.ToString();
				htmlComments = setting.mh();
				return "";
			}
			if (setting.mQ("ValidateLessThanSign")) {
				if (setting.mx()) return validateLessThan.ToString();
				validateLessThan = setting.mh();
				return "";
			}
			return await base.U(setting);
		}

		// ----- resets -----

		/// <summary>Clears the document, the tree and the parse state; the options stay.</summary>
		public virtual void IO() {
			Clear();
		}

		/// <summary>Resets the options and clears the document.</summary>
		public virtual void IT() {
			Defaults();
			Clear();
		}

		/// <summary>Resets the options and clears the document.</summary>
		public virtual async Task Im() {
			Defaults();
			Clear();
			await Task.FromResult(0);
		}

		private void Clear() {
			pending = "";
			pos = pendingOffset = 0;
			source = new StringBuilder();
			open.Clear();
			gjo = new Joi();
			gjp = null;
			gjq = null;
			token = "";
		}

		/// <summary>Drops the document and the tree, and releases the engine.</summary>
		public void Dispose() {
			Clear();
			m(true);
		}

		// ----- input -----

		/// <summary>Parses the next chunk of the document.</summary>
		public virtual void Ib(string text) {
			Feed(text ?? "");
			while (Step(false)) { }
		}

		/// <summary>Parses the next chunk of the document.</summary>
		public virtual async Task Ic(string text) {
			Feed(text ?? "");
			while (await StepAsync(false)) { }
		}

		/// <summary>Parses the next chunk of the document.</summary>
		public void B(char[] buffer, int offset, int count) {
			Feed(new string(buffer, offset, count));
			while (Step(false)) { }
		}

		/// <summary>Parses the next chunk of the document.</summary>
		public async Task X(char[] buffer, int offset, int count) {
			Feed(new string(buffer, offset, count));
			while (await StepAsync(false)) { }
		}

		/// <summary>Ends the document: parses what is left and checks that every element is closed (when validating).</summary>
		public virtual void IN() {
			iu(validate);
		}

		/// <summary>Ends the document: parses what is left and checks that every element is closed (when validating).</summary>
		public virtual async Task Il() {
			while (await StepAsync(true)) { }
			await CloseAllAsync(validate);
		}

		/// <summary>
		/// Ends the document: parses what is left; elements still open are an error when check is
		/// true, otherwise they are closed (reported as empty).
		/// </summary>
		public void iu(bool check) {
			while (Step(true)) { }
			CloseAll(check);
		}

		/// <summary>Parses a whole document given as text.</summary>
		public void iQ(string text) {
			Ib(text);
			IN();
		}

		/// <summary>Parses a whole document given as text.</summary>
		public async Task ij(string text) {
			await Ic(text);
			await Il();
		}

		/// <summary>Parses a file.</summary>
		public void iH(string path) {
			byte[] data;
			try {
				data = File.ReadAllBytes(path);
			} catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
				throw new Jqo(ex, 303, "Could not parse XML file: " + Jqo.B(ex));
			}
			iQ(ReadText(data));
		}

		/// <summary>Parses a file.</summary>
		public async Task iF(string path) {
			byte[] data;
			try {
				data = await ReadAllAsync(File.OpenRead(path));
			} catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
				throw new Jqo(ex, 303, "Could not parse XML file: " + Jqo.B(ex));
			}
			await ij(ReadText(data));
		}

		/// <summary>Parses the rest of a stream.</summary>
		public void iV(JaJ stream) {
			MemoryStream data = new MemoryStream();
			((Stream)stream).CopyTo(data);
			iQ(ReadText(data.ToArray()));
		}

		/// <summary>Parses the rest of a stream.</summary>
		public async Task ic(JaJ stream) {
			await ij(ReadText(await ReadAllAsync((Stream)stream, false)));
		}

		/// <summary>Loads a file as a document tree (whatever ik says).</summary>
		public async Task iN(string path) {
			buildTree = true;
			await iF(path);
		}

		/// <summary>Loads the rest of a stream as a document tree (whatever ik says).</summary>
		public void iM(JaJ stream) {
			buildTree = true;
			iV(stream);
		}

		/// <summary>Loads the rest of a stream as a document tree (whatever ik says).</summary>
		public async Task iD(JaJ stream) {
			buildTree = true;
			await ic(stream);
		}

		/// <summary>Makes element the document tree (for a tree built in code).</summary>
		public void B(oJ element) {
			Clear();
			gjp = element;
			gjq = element;
		}

		/// <summary>Writes the document tree to a file as UTF-8 XML.</summary>
		public async Task iS(string path) {
			StringBuilder text = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			if (gjp != null) Write(gjp, text, 0);
			byte[] data = new UTF8Encoding(false).GetBytes(text.ToString());
			using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write)) {
				await file.WriteAsync(data, 0, data.Length);
			}
		}

		private static async Task<byte[]> ReadAllAsync(Stream stream, bool close = true) {
			try {
				MemoryStream data = new MemoryStream();
				await stream.CopyToAsync(data);
				return data.ToArray();
			} finally {
				if (close) stream.Dispose();
			}
		}

		private string ReadText(byte[] data) {
			Encoding encoding = null;
			if (j().Length > 0) {
				// the charset set on the engine (R) wins; else a byte order mark or the XML declaration decides, else UTF-8
				encoding = Encoding.GetEncoding(j());
			} else {
				int head = Math.Min(data.Length, 200);
				string start = Encoding.ASCII.GetString(data, 0, head);
				int at = start.StartsWith("<?xml", StringComparison.Ordinal) ? start.IndexOf("encoding", StringComparison.Ordinal) : -1;
				int end = start.IndexOf("?>", StringComparison.Ordinal);
				if (at > 0 && (end < 0 || at < end)) {
					int quote = start.IndexOfAny(new char[] { '"', '\'' }, at);
					int close = quote < 0 ? -1 : start.IndexOf(start[quote], quote + 1);
					if (close > quote) {
						try {
							encoding = Encoding.GetEncoding(start.Substring(quote + 1, close - quote - 1));
						} catch (ArgumentException) {
						}
					}
				}
			}
			using (StreamReader reader = new StreamReader(new MemoryStream(data), encoding ?? Encoding.UTF8, true)) {
				return reader.ReadToEnd();
			}
		}

		// ----- callbacks -----

		/// <summary>A start tag (isEmpty for "&lt;a/&gt;").</summary>
		public virtual void p(string uri, string name, string qname, bool isEmpty) {
			if (owner != null) owner.G(uri, name, qname, isEmpty);
		}

		/// <summary>An end tag (isEmpty for an empty element or one closed implicitly).</summary>
		public virtual void h(string uri, string name, string qname, bool isEmpty) {
			if (owner != null) owner.r(uri, name, qname, isEmpty);
		}

		/// <summary>An end tag met by the async parse paths; by default as h.</summary>
		public virtual async Task Z(string uri, string name, string qname, bool isEmpty) {
			h(uri, name, qname, isEmpty);
			await Task.FromResult(0);
		}

		/// <summary>Text.</summary>
		public virtual void IA(string text) {
			if (owner != null) owner.Qx(text);
		}

		/// <summary>White space only text (when it is not kept, see V).</summary>
		public virtual void IQ(string text) {
			if (owner != null) owner.QJ(text);
		}

		/// <summary>A comment (the text between "&lt;!--" and "--&gt;").</summary>
		public virtual void II(string text) {
			if (owner != null) owner.Qh(text);
		}

		/// <summary>A processing instruction (the text between "&lt;?" and "?&gt;").</summary>
		public virtual void IK(string text) {
			if (owner != null) owner.Qp(text);
		}

		/// <summary>The XML declaration (the text between "&lt;?" and "?&gt;").</summary>
		public virtual void IW(string text) {
			if (owner != null) owner.Qf(text);
		}

		/// <summary>A CDATA section ("CDATA", data) or an HTML conditional ("if ...", "").</summary>
		public virtual void cU(string name, string data) {
			if (owner != null) owner.cc(name, data);
		}

		/// <summary>A DOCTYPE: the root name and the declaration as written between "&lt;!" and "&gt;".</summary>
		public virtual void cO(string name, string text) {
			if (owner != null) owner.Z(name, text);
		}

		/// <summary>Any other "&lt;!...&gt;" directive (the text between "&lt;!" and "&gt;").</summary>
		public virtual void Iy(string text) {
			if (owner != null) owner.QZ(text);
		}

		/// <summary>A named entity reference: what is put into value replaces it.</summary>
		public virtual void cv(string name, JaP value) {
			if (owner == null) return;
			string[] replacement = new string[1];
			owner.cs(name, replacement);
			if (replacement[0] != null) value.mQ(replacement[0]);
		}

		/// <summary>The current token as written.</summary>
		protected internal string Ih() {
			return token;
		}

		// ----- log text of the XML stages (the encryption stages XOP and XOP1 call them) -----

		/// <summary>
		/// Log text: each {i} in format takes args[i]; an argument with no place in format is
		/// appended ("Cipher value: " + value).
		/// </summary>
		public string ff(string format, object[] args) {
			StringBuilder text = new StringBuilder(format ?? "");
			for (int i = 0; args != null && i < args.Length; i++) {
				string place = "{" + i + "}";
				string value = args[i] == null ? "" : args[i].ToString();
				if (text.ToString().Contains(place)) text.Replace(place, value);
				else text.Append(value);
			}
			return text.ToString();
		}

		/// <summary>Log text with two or more arguments, as ff(string, object[]).</summary>
		public string g(string format, object[] args) {
			return ff(format, args);
		}

		/// <summary>Compares two XPaths (or names) ignoring case: 0 when equal (JY.f).</summary>
		public int f(string a, string b) {
			return JY.f(a, b);
		}

		// ----- tokens -----

		private void Feed(string text) {
			if (text.Length == 0) return;
			pending = pending.Substring(pos) + text;
			pos = 0;
			if (buildTree) source.Append(text);
		}

		private bool Step(bool final) {
			Token next = Next(final);
			if (next == null) return false;
			if (next.kind == Kind.End) {
				List<Frame> frames = Closing(next);
				for (int i = 0; i < frames.Count; i++) {
					bool matched = i == frames.Count - 1;
					Frame closed = BeginClose(frames[i], next, matched);
					h(Uri(closed), Name(closed), closed.qname, !matched);
					open.RemoveAt(open.Count - 1);
				}
			} else if (Handle(next)) {
				Frame closed = BeginClose(open[open.Count - 1], next, true);
				h(Uri(closed), Name(closed), closed.qname, true);
				open.RemoveAt(open.Count - 1);
			}
			return true;
		}

		private async Task<bool> StepAsync(bool final) {
			Token next = Next(final);
			if (next == null) return false;
			if (next.kind == Kind.End) {
				List<Frame> frames = Closing(next);
				for (int i = 0; i < frames.Count; i++) {
					bool matched = i == frames.Count - 1;
					Frame closed = BeginClose(frames[i], next, matched);
					await Z(Uri(closed), Name(closed), closed.qname, !matched);
					open.RemoveAt(open.Count - 1);
				}
			} else if (Handle(next)) {
				Frame closed = BeginClose(open[open.Count - 1], next, true);
				await Z(Uri(closed), Name(closed), closed.qname, true);
				open.RemoveAt(open.Count - 1);
			}
			return true;
		}

		private void CloseAll(bool check) {
			if (open.Count > 0 && check) throw Error("The element \"" + open[open.Count - 1].qname + "\" is not closed.");
			while (open.Count > 0) {
				Frame closed = BeginClose(open[open.Count - 1], null, false);
				h(Uri(closed), Name(closed), closed.qname, true);
				open.RemoveAt(open.Count - 1);
			}
		}

		private async Task CloseAllAsync(bool check) {
			if (open.Count > 0 && check) throw Error("The element \"" + open[open.Count - 1].qname + "\" is not closed.");
			while (open.Count > 0) {
				Frame closed = BeginClose(open[open.Count - 1], null, false);
				await Z(Uri(closed), Name(closed), closed.qname, true);
				open.RemoveAt(open.Count - 1);
			}
		}

		private static Jqo Error(string message) {
			return new Jqo(101, "Invalid XML: " + message);
		}

		private int Left {
			get { return pending.Length - pos; }
		}

		private char Ch(int index) {
			return pending[pos + index];
		}

		/// <summary>The next complete token, or null when more text is needed (or none is left).</summary>
		private Token Next(bool final) {
			if (Left == 0) return null;
			int length = Left;
			int end;
			Kind kind;
			bool wait = false;
			if (Ch(0) != '<' || !StartsMarkup(1, final, out wait)) {
				if (wait) return null;
				// text runs to the next '<' that starts markup
				int at = 1;
				while (true) {
					while (at < length && Ch(at) != '<') at++;
					if (at >= length) {
						if (!final) return null;
						break;
					}
					if (StartsMarkup(at + 1, final, out wait)) break;
					if (wait) return null;
					at++;
				}
				return Take(Kind.Text, at);
			}
			if (At(1, "!--")) {
				kind = Kind.Comment;
				end = FindEnd("-->", 4);
			} else if (At(1, "![CDATA[")) {
				kind = Kind.CData;
				end = FindEnd("]]>", 9);
			} else if (At(1, "![") && htmlComments) {
				kind = Kind.Conditional;
				end = FindEnd("]>", 3);
			} else if (At(1, "!DOCTYPE")) {
				kind = Kind.Doctype;
				end = FindClose(2, true, true);
			} else if (At(1, "!") && (length > 8 || final)) {
				kind = Kind.Directive;
				end = FindClose(2, false, true);
			} else if (At(1, "?")) {
				kind = Kind.Instruction;
				end = FindEnd("?>", 2);
			} else if (At(1, "/")) {
				kind = Kind.End;
				end = FindClose(2, false, false);
			} else if (Ch(1) == '!') {
				return Incomplete(final);
			} else {
				kind = Kind.Start;
				end = FindClose(1, true, false);
			}
			if (end < 0) return Incomplete(final);
			Token result = Take(kind, end);
			if (kind == Kind.Start && result.raw.EndsWith("/>", StringComparison.Ordinal)) result.kind = Kind.Empty;
			if (kind == Kind.Instruction && (result.raw.StartsWith("<?xml ", StringComparison.Ordinal) || result.raw == "<?xml?>")) result.kind = Kind.Declaration;
			return result;
		}

		private Token Incomplete(bool final) {
			if (!final) return null;
			throw Error("The document ends inside markup: " + pending.Substring(pos, Math.Min(Left, 40)));
		}

		/// <summary>Whether the '&lt;' before index starts markup; wait when the text ends there.</summary>
		private bool StartsMarkup(int index, bool final, out bool wait) {
			wait = false;
			if (index >= Left) {
				wait = !final;
				if (final && validateLessThan) throw Error("'<' at the end of the document.");
				return false;
			}
			char c = Ch(index);
			if (char.IsLetter(c) || c == '_' || c == ':' || c == '/' || c == '!' || c == '?') return true;
			if (validateLessThan) throw Error("'<' followed by '" + c + "' at offset " + (pendingOffset + index - 1) + ".");
			return false;
		}

		private bool At(int index, string text) {
			if (index + text.Length > Left) return false;
			for (int i = 0; i < text.Length; i++) {
				if (Ch(index + i) != text[i]) return false;
			}
			return true;
		}

		/// <summary>The index just after the first terminator at or after from, or -1.</summary>
		private int FindEnd(string terminator, int from) {
			for (int i = from; i + terminator.Length <= Left; i++) {
				if (At(i, terminator)) return i + terminator.Length;
			}
			return -1;
		}

		/// <summary>The index just after the '&gt;' that ends a tag (quoted text and, with brackets, [...] skipped), or -1.</summary>
		private int FindClose(int from, bool quoted, bool brackets) {
			char quote = '\0';
			int depth = 0;
			for (int i = from; i < Left; i++) {
				char c = Ch(i);
				if (quote != '\0') {
					if (c == quote) quote = '\0';
				} else if (quoted && (c == '"' || c == '\'')) {
					quote = c;
				} else if (c == '[' && brackets) {
					depth++;
				} else if (c == ']' && brackets) {
					depth--;
				} else if (c == '>' && depth <= 0) {
					return i + 1;
				}
			}
			return -1;
		}

		private Token Take(Kind kind, int end) {
			Token result = new Token();
			result.kind = kind;
			result.start = pendingOffset;
			result.end = pendingOffset + end;
			result.raw = pending.Substring(pos, end);
			pos += end;
			pendingOffset += end;
			return result;
		}

		/// <summary>Handles every token but an end tag; true for an empty element, which must be closed next.</summary>
		private bool Handle(Token next) {
			token = next.raw;
			string raw = next.raw;
			switch (next.kind) {
			case Kind.Text:
				Text(raw);
				return false;
			case Kind.Comment:
				string comment = raw.Substring(4, raw.Length - 7);
				if (validate && !htmlComments && comment.Contains("--")) throw Error("\"--\" inside a comment.");
				II(comment);
				return false;
			case Kind.CData:
				string data = raw.Substring(9, raw.Length - 12);
				if (buildTree && open.Count > 0 && open[open.Count - 1].element != null) open[open.Count - 1].element.giu += data;
				cU("CDATA", data);
				return false;
			case Kind.Conditional:
				cU(raw.Substring(3, raw.Length - 5).Trim(), "");
				return false;
			case Kind.Doctype:
				string declaration = raw.Substring(2, raw.Length - 3);
				string[] words = declaration.Substring(7).Trim().Split(new char[] { ' ', '\t', '\r', '\n', '[', '>' }, StringSplitOptions.RemoveEmptyEntries);
				cO(words.Length > 0 ? words[0] : "", declaration);
				return false;
			case Kind.Directive:
				Iy(raw.Substring(2, raw.Length - 3));
				return false;
			case Kind.Instruction:
				IK(raw.Substring(2, raw.Length - 4));
				return false;
			case Kind.Declaration:
				IW(raw.Substring(2, raw.Length - 4));
				return false;
			default:
				Start(next);
				return next.kind == Kind.Empty;
			}
		}

		private void Text(string raw) {
			string text = resolveEntities ? Decode(raw) : raw;
			if (!keepWhitespace && text.Trim().Trim('\uFEFF').Length == 0) {
				IQ(text);
				return;
			}
			if (open.Count > 0) {
				Frame frame = open[open.Count - 1];
				if (frame.element != null) frame.element.giu += text;
				gjq = frame.element;
			}
			IA(text);
		}

		private void Start(Token next) {
			string raw = next.raw;
			int end = raw.Length - (next.kind == Kind.Empty ? 2 : 1);
			int at = 1;
			while (at < end && !IsSpace(raw[at])) at++;
			Frame frame = new Frame();
			frame.qname = raw.Substring(1, at - 1);
			frame.start = next.start;
			frame.innerStart = next.end;
			// attributes: name="value", name='value', name=value or a bare name
			List<string[]> attributes = new List<string[]>();
			while (at < end) {
				while (at < end && IsSpace(raw[at])) at++;
				if (at >= end) break;
				int nameStart = at;
				while (at < end && !IsSpace(raw[at]) && raw[at] != '=') at++;
				string name = raw.Substring(nameStart, at - nameStart);
				while (at < end && IsSpace(raw[at])) at++;
				string value = "";
				if (at < end && raw[at] == '=') {
					at++;
					while (at < end && IsSpace(raw[at])) at++;
					if (at < end && (raw[at] == '"' || raw[at] == '\'')) {
						int close = raw.IndexOf(raw[at], at + 1);
						if (close < 0 || close > end) close = end;
						value = raw.Substring(at + 1, close - at - 1);
						at = close + 1;
					} else {
						int valueStart = at;
						while (at < end && !IsSpace(raw[at])) at++;
						value = raw.Substring(valueStart, at - valueStart);
					}
				}
				if (name.Length > 0) attributes.Add(new string[] { name, resolveEntities ? Decode(value) : value });
			}
			foreach (string[] attribute in attributes) {
				if (attribute[0] == "xmlns") frame.declarations.Add(new oe("", attribute[1]));
				else if (attribute[0].StartsWith("xmlns:", StringComparison.Ordinal)) frame.declarations.Add(new oe(attribute[0].Substring(6), attribute[1]));
			}
			open.Add(frame);
			Split(frame.qname, out frame.prefix, out frame.local);
			frame.uri = Lookup(frame.prefix);
			Joi list = new Joi();
			foreach (string[] attribute in attributes) {
				string prefix, local;
				Split(attribute[0], out prefix, out local);
				list.Add(new qv(local, prefix, prefix.Length == 0 || prefix == "xmlns" ? "" : Lookup(prefix), attribute[1]));
			}
			gjo = list;
			if (buildTree) {
				oJ parent = open.Count > 1 ? open[open.Count - 2].element : null;
				oJ element = new oJ(null, frame.uri, frame.local, frame.prefix, frame.qname, new Joi(list), new Joi(), next.start, next.end);
				foreach (oe declaration in frame.declarations) element.namespaces.Add(declaration);
				element.innerStart = element.innerEnd = next.end;
				if (parent != null) parent.q(element);
				else if (open.Count == 1) gjp = element;
				frame.element = element;
			}
			gjq = frame.element;
			p(Uri(frame), Name(frame), frame.qname, next.kind == Kind.Empty);
		}

		/// <summary>The open elements an end tag closes, innermost first.</summary>
		private List<Frame> Closing(Token next) {
			token = next.raw;
			string name = next.raw.Substring(2, next.raw.Length - 3).Trim();
			List<Frame> result = new List<Frame>();
			int match = open.Count - 1;
			while (match >= 0 && !open[match].qname.Equals(name)) match--;
			if (match == open.Count - 1 && match >= 0) {
				result.Add(open[match]);
			} else if (validate && !htmlComments) {
				throw Error(open.Count == 0 ? "End tag \"" + name + "\" without a start tag." : "End tag \"" + name + "\" does not close \"" + open[open.Count - 1].qname + "\".");
			} else if (match >= 0) {
				for (int i = open.Count - 1; i >= match; i--) result.Add(open[i]);
			}
			return result;
		}

		/// <summary>
		/// Sets the end offsets of the element a frame holds and makes it current. matched: closed
		/// by its own end tag (or an empty tag); otherwise closed implicitly where next starts (null:
		/// at the end of the input).
		/// </summary>
		private Frame BeginClose(Frame frame, Token next, bool matched) {
			oJ element = frame.element;
			// only an end tag of its own is written for the element; an empty tag went with the start
			token = matched && next != null && next.kind == Kind.End ? next.raw : "";
			if (element != null) {
				if (next != null && next.kind == Kind.Empty) {
					element.innerStart = element.innerEnd = element.giw = next.end;
				} else if (matched) {
					element.innerEnd = next.start;
					element.giw = next.end;
				} else {
					element.innerEnd = element.giw = next != null ? next.start : pendingOffset;
				}
			}
			gjq = element;
			return frame;
		}

		private string Uri(Frame frame) {
			return namespaces ? frame.uri : "";
		}

		private string Name(Frame frame) {
			return namespaces ? frame.local : frame.qname;
		}

		private static void Split(string qname, out string prefix, out string local) {
			int colon = qname.IndexOf(':');
			prefix = colon > 0 ? qname.Substring(0, colon) : "";
			local = colon > 0 ? qname.Substring(colon + 1) : qname;
		}

		/// <summary>The namespace URI bound to prefix in the open elements ("" when none is).</summary>
		private string Lookup(string prefix) {
			if (prefix == "xml") return XmlNamespace;
			for (int i = open.Count - 1; i >= 0; i--) {
				foreach (oe declaration in open[i].declarations) {
					if (declaration.i().Equals(prefix)) return declaration.S();
				}
			}
			return "";
		}

		/// <summary>Whether c is XML white space (space, tab, CR, LF).</summary>
		protected internal static bool IsSpace(char c) {
			return c == ' ' || c == '\t' || c == '\r' || c == '\n';
		}

		/// <summary>Replaces entity and character references.</summary>
		private string Decode(string text) {
			int amp = text.IndexOf('&');
			if (amp < 0) return text;
			StringBuilder result = new StringBuilder(text.Length);
			int at = 0;
			while (amp >= 0) {
				result.Append(text, at, amp - at);
				int semicolon = text.IndexOf(';', amp + 1);
				string name = semicolon > amp + 1 && semicolon - amp <= 33 ? text.Substring(amp + 1, semicolon - amp - 1) : null;
				string value = name == null ? null : Entity(name);
				if (value == null) {
					result.Append('&');
					at = amp + 1;
				} else {
					result.Append(value);
					at = semicolon + 1;
				}
				amp = text.IndexOf('&', at);
			}
			result.Append(text, at, text.Length - at);
			return result.ToString();
		}

		private string Entity(string name) {
			if (name[0] == '#') {
				try {
					int code = name.Length > 1 && (name[1] == 'x' || name[1] == 'X')
						? Convert.ToInt32(name.Substring(2), 16) : int.Parse(name.Substring(1), System.Globalization.CultureInfo.InvariantCulture);
					return char.ConvertFromUtf32(code);
				} catch (Exception) {
					return null;
				}
			}
			foreach (char c in name) {
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '-' && c != '.') return null;
			}
			JaP value = new JaP();
			cv(name, value);
			if (value.B() > 0) return value.V();
			switch (name) {
			case "lt": return "<";
			case "gt": return ">";
			case "amp": return "&";
			case "quot": return "\"";
			case "apos": return "'";
			}
			return null;
		}

		// ----- the document tree -----

		/// <summary>The text of the source from start to end (offsets as in oJ).</summary>
		public string D(int start, int end) {
			return source.ToString(start, end - start);
		}

		/// <summary>The current element.</summary>
		public oJ yp() {
			return gjq;
		}

		/// <summary>Takes the current element out of the tree (true), or only its children (false).</summary>
		public void z(bool element) {
			if (gjq == null) return;
			if (!element) {
				gjq.fO().Clear();
			} else if (gjq.ff() != null) {
				gjq.ff().fO().Remove(gjq);
			} else if (object.ReferenceEquals(gjq, gjp)) {
				gjp = null;
			}
		}

		/// <summary>Makes the element at path current; an error when there is none.</summary>
		public void Bi(string path) {
			oJ element = Find(path);
			if (element == null) throw new Jqo(207, "Invalid XPath: " + path);
			gjq = element;
		}

		/// <summary>Makes the element at path current when there is one.</summary>
		public bool BB(string path) {
			oJ element = Find(path);
			if (element == null) return false;
			gjq = element;
			return true;
		}

		/// <summary>Whether an element is at path.</summary>
		public bool iz(string path) {
			return Find(path) != null;
		}

		/// <summary>The element at path, or null.</summary>
		public oJ Bt(string path) {
			return Find(path);
		}

		/// <summary>Puts the text of the element at path into result, when there is one.</summary>
		public void t(string path, JoP result) {
			oJ element = Find(path);
			if (element != null) result.M(element.fT());
		}

		/// <summary>Puts the value of the attribute of the element at path into result, when there are both.</summary>
		public void a(string path, string attribute, JoP result) {
			oJ element = Find(path);
			string value = element == null ? null : element.B(attribute);
			if (value != null) result.M(value);
		}

		/// <summary>The name (as written) of the current element.</summary>
		public string yG() {
			return Current().L();
		}

		/// <summary>The prefix of the current element.</summary>
		public string yx() {
			oJ element = Current();
			string name = element.L();
			int colon = name.IndexOf(':');
			return colon > 0 ? name.Substring(0, colon) : "";
		}

		/// <summary>The text of the current element.</summary>
		public string yf() {
			return Current().fT();
		}

		/// <summary>The child elements of the current element.</summary>
		public Joi yK() {
			return Current().fO();
		}

		/// <summary>The number of child elements of the current element.</summary>
		public int yr() {
			return Current().fJ();
		}

		/// <summary>The attributes (qv) of the current element.</summary>
		public Joi yQ() {
			return Current().B();
		}

		/// <summary>The value of an attribute of the current element ("" when it has none).</summary>
		public string u(string name) {
			return P(name, true);
		}

		/// <summary>The value of an attribute of the current element; when it has none, "" if optional, else an error.</summary>
		public string P(string name, bool optional) {
			string value = Current().B(name);
			if (value != null) return value;
			if (optional) return "";
			throw new Jqo(207, "The element \"" + gjq.L() + "\" has no attribute \"" + name + "\".");
		}

		/// <summary>The value of an attribute of the latest start tag ("" when it has none).</summary>
		public string it(string name) {
			foreach (qv attribute in gjo) {
				if (attribute.H(name)) return attribute.n();
			}
			return "";
		}

		/// <summary>The current element as XML, its tags included.</summary>
		public string yU() {
			oJ element = Current();
			if (element.P() > element.k() && element.P() <= source.Length) return D(element.k(), element.P());
			StringBuilder text = new StringBuilder();
			Write(element, text, -1);
			return text.ToString();
		}

		/// <summary>The content of the current element as XML, its tags left out.</summary>
		public string yd() {
			oJ element = Current();
			if (element.P() > element.k() && element.P() <= source.Length) return D(element.u(), element.H());
			StringBuilder text = new StringBuilder(Escape(element.fT(), false));
			foreach (oJ child in element.fO()) Write(child, text, -1);
			return text.ToString();
		}

		/// <summary>The number of namespaces declared in scope at the current element.</summary>
		public int yy() {
			return InScope().Count;
		}

		/// <summary>A namespace declared in scope at the current element, innermost first.</summary>
		public oe iy(int index) {
			return (oe)InScope()[index];
		}

		private Joi InScope() {
			Joi result = new Joi();
			List<string> seen = new List<string>();
			for (oJ element = Current(); element != null; element = element.ff()) {
				foreach (oe declaration in element.E()) {
					if (seen.Contains(declaration.i())) continue;
					seen.Add(declaration.i());
					result.Add(declaration);
				}
			}
			return result;
		}

		private oJ Current() {
			if (gjq == null) throw new Jqo(207, "No current element: no document is loaded.");
			return gjq;
		}

		/// <summary>The element at path (see the class summary), or null.</summary>
		private oJ Find(string path) {
			if (path == null) return null;
			path = path.Trim();
			bool absolute = path.StartsWith("/", StringComparison.Ordinal);
			// null with document true stands for the document, whose only child is the root
			oJ context = absolute ? null : gjq;
			bool document = absolute || gjq == null;
			string[] steps = path.Split('/');
			foreach (string raw in steps) {
				string step = raw.Trim();
				if (step.Length == 0 || step == ".") continue;
				if (step == "..") {
					if (document) return null;
					context = context.ff();
					document = context == null;
					continue;
				}
				string name = step, predicate = null;
				int open = step.IndexOf('[');
				if (open >= 0) {
					int close = step.LastIndexOf(']');
					if (close < open) return null;
					name = step.Substring(0, open).Trim();
					predicate = step.Substring(open + 1, close - open - 1).Trim();
				}
				Joi children = new Joi();
				if (!document) children = context.fO();
				else if (gjp != null) children.Add(gjp);
				oJ found = null;
				int wanted = 1, seen = 0;
				bool last = predicate == "last()";
				string attribute = null, value = null;
				if (predicate != null && !last) {
					if (predicate.StartsWith("@", StringComparison.Ordinal)) {
						int equals = predicate.IndexOf('=');
						if (equals < 0) return null;
						attribute = predicate.Substring(1, equals - 1).Trim();
						value = predicate.Substring(equals + 1).Trim().Trim('\'', '"');
					} else if (!int.TryParse(predicate, out wanted) || wanted < 1) {
						return null;
					}
				}
				foreach (oJ child in children) {
					if (name.Length > 0 && name != "*" && !child.L().Equals(name) && !child.C().Equals(name)) continue;
					if (attribute != null && !value.Equals(child.B(attribute))) continue;
					seen++;
					if (last || seen == wanted) {
						found = child;
						if (!last) break;
					}
				}
				if (found == null) return null;
				context = found;
				document = false;
			}
			return document ? gjp : context;
		}

		/// <summary>Writes an element as XML; level -1 writes it on one line, otherwise indented.</summary>
		private static void Write(oJ element, StringBuilder text, int level) {
			if (level > 0) text.Append(' ', level * 2);
			text.Append('<').Append(element.L());
			foreach (qv attribute in element.B()) {
				text.Append(' ').Append(Written(element, attribute)).Append("=\"").Append(Escape(attribute.n(), true)).Append('"');
			}
			if (element.fJ() == 0 && element.fT().Length == 0) {
				text.Append("/>");
			} else if (element.fJ() == 0 || level < 0 || element.fT().Trim().Length > 0) {
				text.Append('>').Append(Escape(element.fT(), false));
				foreach (oJ child in element.fO()) Write(child, text, -1);
				text.Append("</").Append(element.L()).Append('>');
			} else {
				text.Append(">\r\n");
				foreach (oJ child in element.fO()) Write(child, text, level + 1);
				if (level > 0) text.Append(' ', level * 2);
				text.Append("</").Append(element.L()).Append('>');
			}
			if (level >= 0) text.Append("\r\n");
		}

		/// <summary>An attribute's name as written: the prefix comes back from the declarations in scope.</summary>
		private static string Written(oJ element, qv attribute) {
			foreach (string prefix in new string[] { "xmlns", "xml" }) {
				if (attribute.H(prefix + ":" + attribute.j())) return prefix + ":" + attribute.j();
			}
			if (attribute.w().Length > 0) {
				for (oJ scope = element; scope != null; scope = scope.ff()) {
					foreach (oe declaration in scope.E()) {
						if (declaration.S(attribute.w()) && declaration.i().Length > 0) return declaration.i() + ":" + attribute.j();
					}
				}
			}
			return attribute.j();
		}

		private static string Escape(string text, bool attribute) {
			StringBuilder result = new StringBuilder(text.Length);
			foreach (char c in text) {
				if (c == '<') result.Append("&lt;");
				else if (c == '>') result.Append("&gt;");
				else if (c == '&') result.Append("&amp;");
				else if (c == '"' && attribute) result.Append("&quot;");
				else result.Append(c);
			}
			return result.ToString();
		}
	}
}
