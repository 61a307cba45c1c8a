using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// One recipient of a mail message in the sync engines (twin of the async Cv; the public
    /// MessageRecipient): display name, address (i), options and type (0 To, 1 Cc, 2 Bcc).
    /// R reads a header's address list into recipients of one type.
    /// </summary>
    internal sealed class eLR : ICloneable
    {
        private readonly string name;
        private readonly string address;
        private readonly string options;
        private readonly int type;

        public eLR(string name, string address, string options, int type)
        {
            this.name = name ?? "";
            this.address = address ?? "";
            this.options = options ?? "";
            this.type = type;
        }

        public string i() { return address; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>Adds the recipients of a comma-separated address list ("Name &lt;a@b&gt;, c@d") to list, as type.</summary>
        public static void R(Bha list, string addresses, int type)
        {
            StringBuilder entry = new StringBuilder();
            bool quoted = false, angled = false;
            foreach (char c in (addresses ?? "") + ",")
            {
                if (c == '"') quoted = !quoted;
                else if (c == '<' && !quoted) angled = true;
                else if (c == '>' && !quoted) angled = false;
                if (c != ',' || quoted || angled)
                {
                    entry.Append(c);
                    continue;
                }
                string text = entry.ToString().Trim();
                entry.Length = 0;
                if (text.Length == 0) continue;
                int open = text.LastIndexOf('<'), close = text.LastIndexOf('>');
                if (open >= 0 && close > open)
                    list.Add(new eLR(text.Substring(0, open).Trim().Trim('"'), text.Substring(open + 1, close - open - 1).Trim(), "", type));
                else
                    list.Add(new eLR("", text, "", type));
            }
        }
    }
}
