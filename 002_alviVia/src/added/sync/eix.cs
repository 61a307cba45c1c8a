using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engine's XML parser. Input is fed as text (whole or in pieces); each element raises
    /// start (Ar), text (vG) and end (Ax) events, which derived parsers handle, and, while the tree is
    /// kept (Gl), builds an eig tree whose elements carry the offsets of their markup and content in
    /// the input. The tree is read through a cursor set by a path ("/a/b", "/a[2]", "/[1]",
    /// "/a[@name='v']"; leading and trailing slashes are ignored, a path without a leading slash is
    /// relative to the cursor).
    /// </summary>
    internal class eix : ewY, IDisposable
    {
        /// <summary>The element at the cursor, or the element the current event is about.</summary>
        public eig f;
        /// <summary>The document (root) element.</summary>
        public eig vzp;
        /// <summary>The attributes (eiB) of the element at the cursor or of the current event.</summary>
        public Bha m = new Bha();

        // The engine that owns the parse (BLM, etS, BwP): every token goes on to it.
        private eNx owner;
        private bool buildTree = true, keepWhitespace = true, checkCharacters = true, namespaces = true, entities = true, html;
        private string input = "", token = "";
        private int position;
        private string path = "";
        private readonly List<eig> open = new List<eig>();
        private readonly List<StringBuilder> texts = new List<StringBuilder>();
        private readonly List<Dictionary<string, string>> scopes = new List<Dictionary<string, string>>();

        public eix(object owner, object context) : base(context)
        {
            this.owner = owner as eNx;
        }

        // ---- settings ----

        /// <summary>Whether the element tree is kept (on by default); events are raised either way.</summary>
        public void Gl(bool value) { buildTree = value; }
        /// <summary>Whether characters XML does not allow are rejected (on by default).</summary>
        public void GV(bool value) { checkCharacters = value; }
        /// <summary>Whether whitespace-only text is reported and kept (on by default).</summary>
        public void D(bool value) { keepWhitespace = value; }
        /// <summary>Whether names are reported as written (off by default); on, no prefix is resolved to a namespace.</summary>
        public void Gn(bool value) { namespaces = !value; }
        /// <summary>Whether entity and character references are replaced (on by default).</summary>
        public void k(bool value) { entities = value; }
        /// <summary>The charset of files and streams read (UTF-8, or the byte order mark's, when none is set).</summary>
        public void B(string charset) { vdu.g(charset); }
        /// <summary>Sets the document element (for writing with GQ).</summary>
        public void B(eig root) { vzp = root; f = root; }

        /// <summary>Clears the input and the tree, and restores the default settings.</summary>
        public virtual void ds()
        {
            dc();
            buildTree = keepWhitespace = checkCharacters = namespaces = entities = true;
        }

        /// <summary>Clears the input and the tree.</summary>
        public virtual void dc()
        {
            t();
        }

        /// <summary>Starts the input again: clears the parse state and the tree (the settings stay).</summary>
        public void t()
        {
            input = token = "";
            position = 0;
            path = "";
            open.Clear();
            texts.Clear();
            scopes.Clear();
            vzp = f = null;
            m = new Bha();
        }

        public void Dispose()
        {
            dc();
            owner = null;
        }

        // ---- input ----

        /// <summary>Parses a piece of input; the document may continue in later pieces.</summary>
        public virtual void vd(string text)
        {
            input += text;
            Parse(false);
        }

        /// <summary>Parses a piece of input given as characters.</summary>
        public void M(char[] buffer, int offset, int count)
        {
            input += new string(buffer, offset, count);
            Parse(false);
        }

        /// <summary>Ends the input: pending text is reported; strict, an unclosed element is an error.</summary>
        public void GA(bool strict)
        {
            Parse(true);
            if (strict && open.Count > 0) throw new ewr(1000, "XML error: element " + open[open.Count - 1].S() + " is not closed.");
        }

        /// <summary>Ends the input (GA, strict); the stream processors override it.</summary>
        public virtual void UZ()
        {
            GA(true);
        }

        /// <summary>Parses a whole document given as text.</summary>
        public void Gu(string text)
        {
            vd(text);
            GA(true);
        }

        /// <summary>Parses a whole document given as text (same as Gu).</summary>
        public void GO(string text)
        {
            Gu(text);
        }

        /// <summary>Parses a whole document read from a file.</summary>
        public void Gi(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName)) Gu(Read(stream));
        }

        /// <summary>Parses a whole document read from a stream.</summary>
        public void Gy(BSi stream)
        {
            Gu(Read(stream));
        }

        /// <summary>Parses a whole document read from a stream (same as Gy).</summary>
        public void Ge(BSi stream)
        {
            Gy(stream);
        }

        private string Read(Stream stream)
        {
            Encoding encoding = string.IsNullOrEmpty(H()) ? Encoding.UTF8 : Encoding.GetEncoding(H());
            return new StreamReader(stream, encoding, true).ReadToEnd();
        }

        // ---- events ----

        // By default each event goes on to the owner when it is an eNx; derived parsers override them.

        /// <summary>An element starts; f and m are the element and its attributes.</summary>
        public virtual void Ar(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (owner != null) owner.AU(namespaceUri, localName, qualifiedName, isEmpty);
        }
        /// <summary>An element ends; f is the element, hd() its text.</summary>
        public virtual void Ax(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (owner != null) owner.Ad(namespaceUri, localName, qualifiedName, isEmpty);
        }
        /// <summary>Text inside the current element.</summary>
        public virtual void vG(string text)
        {
            if (owner != null) owner.Oe(text);
        }

        /// <summary>The XML declaration (the text between "&lt;?" and "?&gt;").</summary>
        public virtual void vr(string text) { if (owner != null) owner.Ol(text); }
        /// <summary>A processing instruction (the text between "&lt;?" and "?&gt;").</summary>
        public virtual void vf(string text) { if (owner != null) owner.Om(text); }
        /// <summary>A comment (the text between "&lt;!--" and "--&gt;").</summary>
        public virtual void vJ(string text) { if (owner != null) owner.OT(text); }
        /// <summary>A marked section: ("CDATA", data), or an HTML conditional ("if ...", "").</summary>
        public virtual void KQ(string name, string data) { if (owner != null) owner.Qr(name, data); }
        /// <summary>A DOCTYPE: the root name and the declaration as written between "&lt;!" and "&gt;".</summary>
        public virtual void KA(string name, string text) { if (owner != null) owner.Qd(name, text); }
        /// <summary>Any other "&lt;!...&gt;" declaration (the text between "&lt;!" and "&gt;").</summary>
        public virtual void vp(string text) { if (owner != null) owner.OO(text); }
        /// <summary>White space only text that is not kept.</summary>
        public virtual void vx(string text) { if (owner != null) owner.ON(text); }
        /// <summary>A named entity reference: what is put into value replaces it.</summary>
        public virtual void KW(string name, BSL value)
        {
            if (owner == null) return;
            string[] replacement = new string[1];
            owner.QG(name, replacement);
            if (replacement[0] != null) value.fx(replacement[0]);
        }
        /// <summary>Whether c is XML white space (space, tab, CR, LF).</summary>
        public static bool wG(char c) { return c == ' ' || c == '\t' || c == '\r' || c == '\n'; }
        /// <summary>The current token as written.</summary>
        public string cn() { return token; }

        // ---- the tree and the cursor ----

        /// <summary>Moves the cursor to the element at the path; an error when there is none.</summary>
        public void Gz(string xpath)
        {
            if (!wM(xpath)) throw new ewr(1000, "XPath not found: " + xpath);
        }

        /// <summary>Moves the cursor to the element at the path, if there is one.</summary>
        public bool wM(string xpath)
        {
            eig node = Find(xpath);
            if (node == null) return false;
            f = node;
            m = node.U;
            path = xpath != null && xpath.StartsWith("/", StringComparison.Ordinal) ? xpath : path.TrimEnd('/') + "/" + xpath;
            return true;
        }

        /// <summary>Whether an element is at the path (the cursor does not move).</summary>
        public bool Gx(string xpath) { return Find(xpath) != null; }
        /// <summary>The element at the path, or null (the cursor does not move).</summary>
        public eig Gc(string xpath) { return Find(xpath); }
        /// <summary>The path the cursor was last set by.</summary>
        public string hS() { return path; }
        public eig hj() { return f; }
        public string hG() { return f == null ? "" : f.S(); }
        public string hU() { return f == null ? "" : f.u(); }
        public string hd() { return f == null ? "" : f.fr(); }
        public Bha cM() { return m; }
        public int hT() { return f == null ? 0 : f.fO(); }

        public Bha cz()
        {
            Bha children = new Bha();
            for (int index = 0; index < hT(); index++) children.Add(f.w(index));
            return children;
        }

        /// <summary>The value of the current element's attribute, or "" when it is absent.</summary>
        public string GD(string name)
        {
            foreach (eiB attribute in m)
                if (attribute.w(name)) return attribute.u();
            return "";
        }

        /// <summary>The value of the current element's attribute, or "" (same as GD).</summary>
        public string Gw(string name) { return GD(name); }

        /// <summary>The namespaces (eit) declared on the current element and the elements around it.</summary>
        public Bha hv()
        {
            Bha declared = new Bha();
            for (eig node = f; node != null; node = node.fv())
                foreach (eiB attribute in node.U)
                {
                    string name = attribute.X();
                    if (name == "xmlns") declared.Add(new eit("", attribute.u()));
                    else if (name.StartsWith("xmlns:", StringComparison.Ordinal)) declared.Add(new eit(name.Substring(6), attribute.u()));
                }
            return declared;
        }

        /// <summary>A piece of the input, from start to end.</summary>
        public string Y(int start, int end) { return input.Substring(start, end - start); }
        /// <summary>The markup of the current element's content.</summary>
        public string hW() { return f == null ? "" : Y(f.C(), f.n()); }
        /// <summary>The markup of the current element, tags included.</summary>
        public string hp() { return f == null ? "" : Y(f.X(), f.w()); }

        /// <summary>Copies the text of the element at the path into target (unchanged when there is none).</summary>
        public void k(string xpath, edM target)
        {
            eig node = Find(xpath);
            if (node != null) target.E(node.fr());
        }

        /// <summary>Copies an attribute of the element at the path into target (unchanged when there is none).</summary>
        public void a(string xpath, string attribute, edM target)
        {
            eig node = Find(xpath);
            string value = node == null ? null : node.P(attribute);
            if (value != null) target.E(value);
        }

        /// <summary>Releases the current element's subtree from the tree.</summary>
        public void GB(bool release)
        {
            if (release && f != null && f != vzp) f.fh();
        }

        /// <summary>Writes the document to a file as XML.</summary>
        public void GQ(string fileName)
        {
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
            if (vzp != null) Write(vzp, "", xml);
            File.WriteAllText(fileName, xml.ToString(), new UTF8Encoding(false));
        }

        private static void Write(eig node, string indent, StringBuilder xml)
        {
            xml.Append(indent).Append('<').Append(node.S());
            foreach (eiB attribute in node.U) xml.Append(' ').Append(attribute.X()).Append("=\"").Append(Escape(attribute.u(), true)).Append('"');
            if (node.fO() == 0 && node.fr().Length == 0)
            {
                xml.Append("/>\r\n");
                return;
            }
            xml.Append('>').Append(Escape(node.fr(), false));
            if (node.fO() > 0)
            {
                xml.Append("\r\n");
                for (int index = 0; index < node.fO(); index++) Write(node.w(index), indent + "  ", xml);
                xml.Append(indent);
            }
            xml.Append("</").Append(node.S()).Append(">\r\n");
        }

        private static string Escape(string text, bool attribute)
        {
            text = text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            return attribute ? text.Replace("\"", "&quot;") : text;
        }

        private eig Find(string xpath)
        {
            if (xpath == null) return null;
            eig node = null; // null stands for the document, whose only child is the root
            bool relative = !xpath.StartsWith("/", StringComparison.Ordinal);
            if (relative) node = f;
            foreach (string step in xpath.Split('/'))
            {
                if (step.Length == 0 || step == ".") continue;
                if (step == "..") { node = node == null ? null : node.fv(); continue; }
                string name = step, predicate = null;
                int bracket = step.IndexOf('[');
                if (bracket >= 0)
                {
                    name = step.Substring(0, bracket);
                    predicate = step.Substring(bracket + 1).TrimEnd(']');
                }
                List<eig> candidates = new List<eig>();
                if (node == null)
                {
                    if (vzp != null) candidates.Add(vzp);
                }
                else for (int index = 0; index < node.fO(); index++) candidates.Add(node.w(index));
                if (name.Length > 0 && name != "*") candidates = candidates.FindAll(child => child.X(name));
                if (predicate != null && predicate.StartsWith("@", StringComparison.Ordinal))
                {
                    int equals = predicate.IndexOf('=');
                    string attribute = equals < 0 ? predicate.Substring(1) : predicate.Substring(1, equals - 1).Trim();
                    string value = equals < 0 ? null : predicate.Substring(equals + 1).Trim().Trim('"', '\'');
                    candidates = candidates.FindAll(child => child.P(attribute) != null && (value == null || child.P(attribute) == value));
                    predicate = null;
                }
                int number = 1;
                if (predicate != null && !int.TryParse(predicate, out number)) number = predicate == "last()" ? candidates.Count : 0;
                if (number < 1 || number > candidates.Count) return null;
                node = candidates[number - 1];
            }
            return node;
        }

        // ---- the tokenizer ----

        private void Parse(bool final)
        {
            while (position < input.Length)
            {
                if (input[position] != '<')
                {
                    int next = IndexOf("<", position);
                    if (next < 0 && !final) return;
                    int end = next < 0 ? input.Length : next;
                    token = input.Substring(position, end - position);
                    Characters(Decode(token));
                    position = end;
                    continue;
                }
                if (StartsWith("<?"))
                {
                    int start = position;
                    if (!Skip("?>")) return;
                    string text = input.Substring(start + 2, position - start - 4);
                    token = input.Substring(start, position - start);
                    if (text.StartsWith("xml", StringComparison.Ordinal) && (text.Length == 3 || char.IsWhiteSpace(text[3]))) vr(text);
                    else vf(text);
                }
                else if (StartsWith("<!--"))
                {
                    int start = position;
                    if (!Skip("-->")) return;
                    token = input.Substring(start, position - start);
                    vJ(input.Substring(start + 4, position - start - 7));
                }
                else if (StartsWith("<![CDATA["))
                {
                    int end = IndexOf("]]>", position);
                    if (end < 0) return;
                    token = input.Substring(position, end + 3 - position);
                    Characters(input.Substring(position + 9, end - position - 9), true);
                    position = end + 3;
                }
                else if (StartsWith("<!"))
                {
                    int end = DeclarationEnd();
                    if (end < 0) return;
                    string text = input.Substring(position + 2, end - position - 3);
                    token = input.Substring(position, end - position);
                    position = end;
                    if (text.StartsWith("[", StringComparison.Ordinal)) KQ(text.Trim('[', ']', ' ', '\t', '\r', '\n'), "");
                    else if (text.StartsWith("DOCTYPE", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] words = text.Substring(7).Split(new char[] { ' ', '\t', '\r', '\n', '[' }, StringSplitOptions.RemoveEmptyEntries);
                        KA(words.Length > 0 ? words[0] : "", text);
                    }
                    else vp(text);
                }
                else
                {
                    int end = TagEnd();
                    if (end < 0)
                    {
                        if (final) throw new ewr(1000, "XML error: unterminated tag at offset " + position + ".");
                        return;
                    }
                    token = input.Substring(position, end - position);
                    if (input[position + 1] == '/') EndTag(input.Substring(position + 2, end - position - 3).Trim(), position, end);
                    else StartTag(position, end);
                    position = end;
                }
            }
        }

        private bool StartsWith(string text)
        {
            return position + text.Length <= input.Length && string.CompareOrdinal(input, position, text, 0, text.Length) == 0;
        }

        private int IndexOf(string text, int from)
        {
            return input.IndexOf(text, from, StringComparison.Ordinal);
        }

        private bool Skip(string terminator)
        {
            int end = IndexOf(terminator, position);
            if (end < 0) return false;
            position = end + terminator.Length;
            return true;
        }

        private int DeclarationEnd()
        {
            int depth = 0;
            for (int index = position + 2; index < input.Length; index++)
            {
                char c = input[index];
                if (c == '[') depth++;
                else if (c == ']') depth--;
                else if (c == '>' && depth <= 0) return index + 1;
            }
            return -1;
        }

        /// <summary>The offset after the '>' that ends the tag at position (quoted '>' skipped), or -1.</summary>
        private int TagEnd()
        {
            char quote = '\0';
            for (int index = position + 1; index < input.Length; index++)
            {
                char c = input[index];
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '"' || c == '\'') quote = c;
                else if (c == '>') return index + 1;
            }
            return -1;
        }

        private void StartTag(int start, int end)
        {
            bool empty = input[end - 2] == '/';
            string tag = input.Substring(start + 1, end - start - (empty ? 3 : 2));
            int index = 0;
            while (index < tag.Length && !char.IsWhiteSpace(tag[index])) index++;
            string qualifiedName = tag.Substring(0, index);
            if (qualifiedName.Length == 0) throw new ewr(1000, "XML error: element without a name at offset " + start + ".");
            List<string[]> raw = new List<string[]>();
            Dictionary<string, string> scope = new Dictionary<string, string>();
            while (true)
            {
                while (index < tag.Length && char.IsWhiteSpace(tag[index])) index++;
                if (index >= tag.Length) break;
                int equals = tag.IndexOf('=', index);
                if (equals < 0) throw new ewr(1000, "XML error: attribute without a value in " + qualifiedName + ".");
                string name = tag.Substring(index, equals - index).Trim();
                int open = equals + 1;
                while (open < tag.Length && char.IsWhiteSpace(tag[open])) open++;
                if (open >= tag.Length || (tag[open] != '"' && tag[open] != '\'')) throw new ewr(1000, "XML error: unquoted attribute " + name + " in " + qualifiedName + ".");
                int close = tag.IndexOf(tag[open], open + 1);
                if (close < 0) throw new ewr(1000, "XML error: unterminated attribute " + name + " in " + qualifiedName + ".");
                string value = Decode(tag.Substring(open + 1, close - open - 1));
                raw.Add(new[] { name, value });
                if (name == "xmlns") scope[""] = value;
                else if (name.StartsWith("xmlns:", StringComparison.Ordinal)) scope[name.Substring(6)] = value;
                index = close + 1;
            }
            scopes.Add(scope);
            Bha attributes = new Bha();
            foreach (string[] attribute in raw)
            {
                string prefix = namespaces ? Prefix(attribute[0]) : "";
                string uri = namespaces && prefix.Length > 0 && prefix != "xmlns" ? Namespace(prefix) : "";
                attributes.Add(new eiB(attribute[0], prefix, uri, attribute[1]));
            }
            string elementPrefix = namespaces ? Prefix(qualifiedName) : "";
            string localName = namespaces ? qualifiedName.Substring(elementPrefix.Length == 0 ? 0 : elementPrefix.Length + 1) : qualifiedName;
            string namespaceUri = namespaces ? Namespace(elementPrefix) : "";
            eig node = new eig(null, elementPrefix, localName, namespaceUri, qualifiedName, attributes, null, start, end);
            node.SetContent(end, end);
            if (buildTree)
            {
                if (open.Count > 0) open[open.Count - 1].q(node);
                else if (vzp == null) vzp = node;
                else throw new ewr(1000, "XML error: a second document element, " + qualifiedName + ".");
            }
            open.Add(node);
            texts.Add(new StringBuilder());
            f = node;
            m = attributes;
            Ar(namespaceUri, localName, qualifiedName, empty);
            if (empty)
            {
                token = "";
                Close(node, end, end, true);
            }
        }

        /// <summary>Setting HTMLComments: HTML input, whose end tags close the elements left open inside them (as empty) and are dropped when nothing open matches.</summary>
        protected internal override string TO(ewq setting)
        {
            if (!setting.S("HTMLComments")) return base.TO(setting);
            if (setting.Or()) return html.ToString();
            html = setting.Op();
            return "";
        }

        private void EndTag(string qualifiedName, int start, int end)
        {
            if (html && open.Exists(element => element.S() == qualifiedName))
                while (open[open.Count - 1].S() != qualifiedName) Close(open[open.Count - 1], start, start, true);
            else if (html) return;
            if (open.Count == 0 || open[open.Count - 1].S() != qualifiedName)
                throw new ewr(1000, "XML error: end tag " + qualifiedName + " does not match " + (open.Count == 0 ? "any element" : open[open.Count - 1].S()) + ".");
            Close(open[open.Count - 1], start, end, false);
        }

        private void Close(eig node, int contentEnd, int end, bool empty)
        {
            int level = open.Count - 1;
            node.k = texts[level].ToString();
            node.SetContent(node.C(), contentEnd);
            node.B = end;
            open.RemoveAt(level);
            texts.RemoveAt(level);
            f = node;
            m = node.U;
            Ax(node.t(), node.L(), node.S(), empty);
            scopes.RemoveAt(level);
        }

        private void Characters(string text)
        {
            Characters(text, false);
        }

        /// <summary>Text of the current element; a CDATA section reaches the owner as a marked section, not as text.</summary>
        private void Characters(string text, bool cdata)
        {
            if (text.Length == 0) return;
            if (!keepWhitespace && text.Trim().Length == 0)
            {
                vx(text);
                return;
            }
            if (open.Count == 0)
            {
                if (text.Trim().Trim('\uFEFF').Length > 0) throw new ewr(1000, "XML error: text outside the document element.");
                return;
            }
            if (checkCharacters)
                foreach (char c in text)
                    if (c < 0x20 && c != '\t' && c != '\n' && c != '\r') throw new ewr(1000, "XML error: invalid character (code " + (int)c + ").");
            texts[texts.Count - 1].Append(text);
            f = open[open.Count - 1];
            if (cdata) KQ("CDATA", text);
            else vG(text);
        }

        private static string Prefix(string qualifiedName)
        {
            int colon = qualifiedName.IndexOf(':');
            return colon < 0 ? "" : qualifiedName.Substring(0, colon);
        }

        private string Namespace(string prefix)
        {
            if (prefix == "xml") return "http://www.w3.org/XML/1998/namespace";
            for (int level = scopes.Count - 1; level >= 0; level--)
            {
                string uri;
                if (scopes[level].TryGetValue(prefix, out uri)) return uri;
            }
            return "";
        }

        /// <summary>Replaces the entities (the owner's replacement first, then the predefined ones) and character references.</summary>
        private string Decode(string text)
        {
            if (!entities || text.IndexOf('&') < 0) return text;
            StringBuilder result = new StringBuilder(text.Length);
            for (int index = 0; index < text.Length; index++)
            {
                int semicolon = text[index] == '&' ? text.IndexOf(';', index) : -1;
                if (semicolon < 0) { result.Append(text[index]); continue; }
                string name = text.Substring(index + 1, semicolon - index - 1);
                BSL replacement = new BSL();
                if (name.Length > 0 && name[0] != '#') KW(name, replacement);
                if (replacement.X() > 0) result.Append(replacement.n());
                else if (name == "lt") result.Append('<');
                else if (name == "gt") result.Append('>');
                else if (name == "amp") result.Append('&');
                else if (name == "quot") result.Append('"');
                else if (name == "apos") result.Append('\'');
                else if (name.StartsWith("#x", StringComparison.Ordinal)) result.Append(char.ConvertFromUtf32(Convert.ToInt32(name.Substring(2), 16)));
                else if (name.StartsWith("#", StringComparison.Ordinal)) result.Append(char.ConvertFromUtf32(int.Parse(name.Substring(1))));
                else { result.Append('&'); continue; }
                index = semicolon;
            }
            return result.ToString();
        }
    }
}
