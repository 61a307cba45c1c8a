using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engine's streaming JSON parser. Text is pushed in pieces (RG), split anywhere;
    /// the document is reported to an eNJ owner as XML-like events: an element per object
    /// member (named by its key), an element named "" per array item, the text of each scalar
    /// (strings unescaped, numbers and literals as written), all inside a root element "json"
    /// when w(true). With B(true) the same tree is kept (exK nodes) and can be read by path
    /// ("/json/a/b": RR gives the node, RY selects it, Ey gives its text). A syntax error throws
    /// when H(true), else it goes to the owner's FireError and the rest of the text is ignored.
    /// </summary>
    internal sealed class exh
    {
        private readonly eNJ owner;
        private bool buildDom;
        private bool strict;
        private bool wrap;
        private bool keepQuotes;

        // Parser state.
        private readonly Stack<char> containers = new Stack<char>();   // '{' or '['
        private readonly Stack<string> names = new Stack<string>();    // open element names
        private readonly StringBuilder token = new StringBuilder();
        private bool started, finished, failed, inString, escaped, expectKey, afterColon, afterValue, afterComma;
        private string pendingKey;
        private int unicode = -1;
        private readonly StringBuilder hex = new StringBuilder();

        // The tree.
        private readonly exK document = new exK("", null);
        private exK current;
        private exK selected;

        public exh(eNJ owner, object context)
        {
            this.owner = owner;
        }

        /// <summary>Whether the tree is kept for reading by path.</summary>
        public void B(bool value) { buildDom = value; }

        /// <summary>Whether a syntax error throws (true) or goes to the owner's FireError.</summary>
        public void H(bool value) { strict = value; }

        /// <summary>Whether the document sits inside a root element named "json".</summary>
        public void w(bool value) { wrap = value; }

        /// <summary>Whether string values keep their quotes and escapes as written.</summary>
        public void a(bool value) { keepQuotes = value; }

        // ---- reading the tree ----

        /// <summary>The node at a path such as "/json/a/b" (each step the first child of that name); null when there is none.</summary>
        public exK RR(string path)
        {
            exK node = null;
            foreach (string step in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                exK candidate = (node ?? document).R();
                while (candidate != null && candidate.B() != step) candidate = candidate.V();
                if (candidate == null) return null;
                node = candidate;
            }
            return node;
        }

        /// <summary>Selects the node at a path for Ey; whether there is one.</summary>
        public bool RY(string path)
        {
            selected = RR(path);
            return selected != null;
        }

        /// <summary>The text of the node RY selected ("" when none is).</summary>
        public string Ey()
        {
            return selected == null ? "" : selected.GG();
        }

        // ---- parsing ----

        /// <summary>Parses the next piece of the document.</summary>
        public void RG(string text)
        {
            if (failed || text == null) return;
            try
            {
                foreach (char c in text) Next(c);
            }
            catch (FormatException ex)
            {
                failed = true;
                if (strict) throw new ewr(ex, 201, "Invalid JSON: " + ex.Message);
                if (owner != null) owner.FireError(201, "Invalid JSON: " + ex.Message);
            }
        }

        private void Next(char c)
        {
            if (inString)
            {
                String(c);
                return;
            }
            if (token.Length > 0 && (char.IsWhiteSpace(c) || c == ',' || c == '}' || c == ']'))
                Scalar(token.ToString());
            if (char.IsWhiteSpace(c)) return;
            if (finished) throw new FormatException("text after the end of the document");
            switch (c)
            {
                case '{':
                case '[':
                    BeginValue();
                    containers.Push(c);
                    if (c == '{') expectKey = true;
                    afterValue = afterComma = false;
                    break;
                case '}':
                case ']':
                    if (containers.Count == 0 || containers.Peek() != (c == '}' ? '{' : '[') || afterComma) throw new FormatException("unexpected '" + c + "'");
                    containers.Pop();
                    expectKey = false;
                    EndValue();
                    break;
                case ':':
                    if (pendingKey == null || afterColon) throw new FormatException("unexpected ':'");
                    afterColon = true;
                    break;
                case ',':
                    if (containers.Count == 0 || !afterValue) throw new FormatException("unexpected ','");
                    if (containers.Peek() == '{') expectKey = true;
                    afterValue = false;
                    afterComma = true;
                    break;
                case '"':
                    inString = true;
                    token.Length = 0;
                    if (keepQuotes && !expectKey) token.Append('"');
                    break;
                default:
                    if (expectKey) throw new FormatException("a member name is expected");
                    token.Append(c);
                    break;
            }
        }

        private void String(char c)
        {
            if (unicode >= 0)
            {
                hex.Append(c);
                if (keepQuotes && !expectKey) token.Append(c);
                if (hex.Length == 4)
                {
                    if (!(keepQuotes && !expectKey)) token.Append((char)int.Parse(hex.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    hex.Length = 0;
                    unicode = -1;
                }
                return;
            }
            if (escaped)
            {
                escaped = false;
                if (keepQuotes && !expectKey)
                {
                    token.Append(c);
                    if (c == 'u') unicode = 0;
                    return;
                }
                switch (c)
                {
                    case 'n': token.Append('\n'); break;
                    case 'r': token.Append('\r'); break;
                    case 't': token.Append('\t'); break;
                    case 'b': token.Append('\b'); break;
                    case 'f': token.Append('\f'); break;
                    case 'u': unicode = 0; break;
                    default: token.Append(c); break;
                }
                return;
            }
            if (c == '\\')
            {
                escaped = true;
                if (keepQuotes && !expectKey) token.Append(c);
                return;
            }
            if (c != '"')
            {
                token.Append(c);
                return;
            }
            inString = false;
            string value = token.ToString();
            token.Length = 0;
            if (expectKey)
            {
                pendingKey = value;
                expectKey = false;
                afterColon = false;
                return;
            }
            if (keepQuotes) value += "\"";
            BeginValue();
            Text(value);
            EndValue();
        }

        private void Scalar(string text)
        {
            token.Length = 0;
            if (!(text == "true" || text == "false" || text == "null"
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)))
                throw new FormatException("unexpected '" + text + "'");
            BeginValue();
            Text(text);
            EndValue();
        }

        /// <summary>Opens the element that holds the next value: the root, an object member or an array item.</summary>
        private void BeginValue()
        {
            if (finished) throw new FormatException("text after the end of the document");
            if (!started)
            {
                started = true;
                if (owner != null) owner.UN();
                if (wrap) Open("json");
                names.Push(wrap ? "json" : null);
                return;
            }
            if (containers.Count == 0) throw new FormatException("a value outside the document");
            if (afterValue) throw new FormatException("',' is missing between two values");
            afterComma = false;
            if (containers.Peek() == '{')
            {
                if (pendingKey == null || !afterColon) throw new FormatException("a member name is expected");
                Open(pendingKey);
                names.Push(pendingKey);
                pendingKey = null;
                afterColon = false;
            }
            else
            {
                Open("");
                names.Push("");
            }
        }

        /// <summary>Closes the element of the value just completed.</summary>
        private void EndValue()
        {
            string name = names.Pop();
            if (name != null) Close(name);
            afterValue = true;
            if (names.Count == 0)
            {
                finished = true;
                if (owner != null) owner.Um();
            }
        }

        private void Open(string name)
        {
            if (owner != null) owner.vA(name);
            if (!buildDom) return;
            current = new exK(name, current ?? document);
        }

        private void Text(string value)
        {
            if (owner != null) owner.vs(value);
            if (buildDom && current != null) current.Value = value;
        }

        private void Close(string name)
        {
            if (owner != null) owner.vc(name);
            if (buildDom && current != null) current = current.Parent;
        }
    }
}
