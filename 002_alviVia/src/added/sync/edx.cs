using System.Collections.Generic;

namespace alviVia
{
    /// <summary>
    /// The sync engine's tokenizer: splits text at any of a set of delimiter chars and walks the
    /// tokens (B: another follows, E / i: the next one). Runs of delimiters give no empty tokens;
    /// with returnDelimiters each delimiter is a token of its own. With g(true) a delimiter inside
    /// [ ] or quotes stays in its token, so an XPath step such as a[@n='x/y'] is one token.
    /// </summary>
    internal sealed class edx
    {
        private string text = "";
        private string delimiters = "";
        private bool returnDelimiters;
        private bool grouped;
        private List<string> tokens;
        private int next;

        public edx()
        {
        }

        public edx(string text, string delimiters) : this(text, delimiters, false)
        {
        }

        public edx(string text, string delimiters, bool returnDelimiters)
        {
            this.returnDelimiters = returnDelimiters;
            E(text, delimiters);
        }

        /// <summary>Starts over on text with the given delimiter chars.</summary>
        public void E(string text, string delimiters)
        {
            this.text = text ?? "";
            this.delimiters = delimiters ?? "";
            tokens = null;
        }

        /// <summary>Keeps delimiters inside [ ] and quotes in their token (true), or splits at every delimiter.</summary>
        public void g(bool keepGroups)
        {
            grouped = keepGroups;
            tokens = null;
        }

        /// <summary>Whether another token follows.</summary>
        public bool B()
        {
            Split();
            return next < tokens.Count;
        }

        /// <summary>The next token (null when none is left).</summary>
        public string E()
        {
            return B() ? tokens[next++] : null;
        }

        /// <summary>The next token (null when none is left).</summary>
        public string i()
        {
            return E();
        }

        private void Split()
        {
            if (tokens != null) return;
            tokens = new List<string>();
            next = 0;
            int depth = 0, start = 0;
            char quote = '\0';
            for (int at = 0; at < text.Length; at++)
            {
                char c = text[at];
                if (grouped)
                {
                    if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
                    if (c == '\'' || c == '"') { quote = c; continue; }
                    if (c == '[') { depth++; continue; }
                    if (c == ']' && depth > 0) { depth--; continue; }
                    if (depth > 0) continue;
                }
                if (delimiters.IndexOf(c) < 0) continue;
                if (at > start) tokens.Add(text.Substring(start, at - start));
                if (returnDelimiters) tokens.Add(c.ToString());
                start = at + 1;
            }
            if (text.Length > start) tokens.Add(text.Substring(start));
        }
    }
}
