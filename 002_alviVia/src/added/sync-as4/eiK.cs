using System.Collections.Generic;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Streaming XML writer of the sync engine with namespace prefixes (twin of the async og). B opens
    /// an element named "prefix:name" in a namespace and Y adds an attribute the same way; a prefix
    /// not yet bound in scope is declared on the element (xmlns:prefix, or xmlns for a name without
    /// prefix). t writes text, j(name, ns, text) an element holding only text, o an XML fragment as
    /// it is, n closes the current element and i every element still open. w(version, ...) writes
    /// the XML declaration. The document is kept in memory (V gives it as UTF-8) and, when w gave an
    /// output stream, j() sends what is new to it. g sets an indent and j(text) a line break put
    /// before each tag (both empty by default).
    /// </summary>
    internal sealed class eiK
    {
        private readonly StringBuilder document = new StringBuilder();
        private readonly Stack<string> open = new Stack<string>();
        private readonly Stack<Dictionary<string, string>> scopes = new Stack<Dictionary<string, string>>();
        private readonly Stack<bool> hasChildren = new Stack<bool>();
        private bool startTagOpen;
        private string indent = "";
        private string lineBreak = "";
        private BSi output;
        private int sent;

        public eiK(object owner, object context)
        {
        }

        public void g(string value) { indent = value ?? ""; }

        public void j(string value) { lineBreak = value ?? ""; }

        /// <summary>Sends the document to this stream (at j()).</summary>
        public void w(BSi stream) { output = stream; }

        /// <summary>Writes the XML declaration.</summary>
        public void w(string version, bool withEncoding, bool standalone)
        {
            document.Append("<?xml version=\"").Append(version).Append('"');
            if (withEncoding) document.Append(" encoding=\"UTF-8\"");
            if (standalone) document.Append(" standalone=\"yes\"");
            document.Append("?>");
        }

        /// <summary>Opens an element.</summary>
        public void B(string name, string ns)
        {
            CloseStartTag();
            if (hasChildren.Count > 0)
            {
                hasChildren.Pop();
                hasChildren.Push(true);
            }
            Layout(open.Count);
            document.Append('<').Append(name);
            open.Push(name);
            scopes.Push(new Dictionary<string, string>());
            hasChildren.Push(false);
            startTagOpen = true;
            Declare(Prefix(name), ns, true);
        }

        /// <summary>Adds an attribute to the element just opened.</summary>
        public void Y(string name, string ns, string value)
        {
            if (!startTagOpen) throw new ewr(-1, "No open start tag for attribute " + name + ".");
            string prefix = Prefix(name);
            if (prefix.Length > 0 && prefix != "xmlns" && prefix != "xml") Declare(prefix, ns, false);
            document.Append(' ').Append(name).Append("=\"").Append(Escape(value, true)).Append('"');
        }

        /// <summary>Writes an XML fragment as it is.</summary>
        public void o(string xml)
        {
            CloseStartTag();
            if (hasChildren.Count > 0)
            {
                hasChildren.Pop();
                hasChildren.Push(true);
            }
            document.Append(xml);
        }

        /// <summary>Writes an element that holds only text.</summary>
        public void j(string name, string ns, string value)
        {
            B(name, ns);
            t(value);
            n();
        }

        /// <summary>Writes text.</summary>
        public void t(string text)
        {
            CloseStartTag();
            document.Append(Escape(text, false));
        }

        /// <summary>Closes the current element.</summary>
        public void n()
        {
            if (open.Count == 0) throw new ewr(-1, "No open element to close.");
            string name = open.Pop();
            scopes.Pop();
            bool children = hasChildren.Pop();
            if (startTagOpen)
            {
                document.Append("/>");
                startTagOpen = false;
            }
            else
            {
                if (children) Layout(open.Count);
                document.Append("</").Append(name).Append('>');
            }
        }

        /// <summary>Sends what was written since the last call to the output stream, if there is one.</summary>
        public void i()
        {
            if (output == null || document.Length <= sent) return;
            output.vK(Encoding.UTF8.GetBytes(document.ToString(sent, document.Length - sent)));
            sent = document.Length;
        }

        /// <summary>Closes every element still open and sends the rest (the twin of og's F).</summary>
        public void j()
        {
            while (open.Count > 0) n();
            i();
        }

        /// <summary>The document written so far, as UTF-8.</summary>
        public byte[] V()
        {
            return Encoding.UTF8.GetBytes(document.ToString());
        }

        private void Layout(int depth)
        {
            if (lineBreak.Length == 0 && indent.Length == 0) return;
            if (document.Length > 0) document.Append(lineBreak);
            for (int i = 0; i < depth; i++) document.Append(indent);
        }

        private void CloseStartTag()
        {
            if (startTagOpen)
            {
                document.Append('>');
                startTagOpen = false;
            }
        }

        private void Declare(string prefix, string ns, bool element)
        {
            if (ns == null) return;
            if (ns.Length == 0)
            {
                if (!element || prefix.Length > 0 || string.IsNullOrEmpty(Lookup(""))) return;
            }
            else if (!element && prefix.Length == 0)
            {
                return;
            }
            if (Lookup(prefix) == ns) return;
            scopes.Peek()[prefix] = ns;
            document.Append(prefix.Length > 0 ? " xmlns:" + prefix : " xmlns").Append("=\"").Append(Escape(ns, true)).Append('"');
        }

        private string Lookup(string prefix)
        {
            foreach (Dictionary<string, string> scope in scopes)
            {
                string ns;
                if (scope.TryGetValue(prefix, out ns)) return ns;
            }
            return null;
        }

        private static string Prefix(string name)
        {
            int colon = name.IndexOf(':');
            return colon > 0 ? name.Substring(0, colon) : "";
        }

        private static string Escape(string text, bool attribute)
        {
            if (text == null) return "";
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': result.Append("&amp;"); break;
                    case '<': result.Append("&lt;"); break;
                    case '>': result.Append("&gt;"); break;
                    case '"': result.Append(attribute ? "&quot;" : "\""); break;
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }
    }
}
