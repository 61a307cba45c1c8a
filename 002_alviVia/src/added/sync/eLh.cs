using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Message (MIME / HTTP) header text of the sync engine: parses a header block into a list of
    /// etz ("Name: value" lines, folded lines joined, up to the first empty line) and writes such a
    /// list back as text. The static members work on a Bha of etz; an instance parses text set with
    /// L and gives the headers by index.
    /// </summary>
    internal sealed class eLh
    {
        private string text = "";
        private readonly Bha headers = new Bha();

        /// <summary>Sets the header text C() parses.</summary>
        public void L(string headerText)
        {
            text = headerText ?? "";
        }

        /// <summary>Parses the text set with L.</summary>
        public void C()
        {
            n(headers, text);
        }

        /// <summary>The number of headers parsed.</summary>
        public int S()
        {
            return headers.Count;
        }

        /// <summary>The name of header index.</summary>
        public string H(int index)
        {
            return ((etz)headers[index]).j();
        }

        /// <summary>The value of header index.</summary>
        public string M(int index)
        {
            return ((etz)headers[index]).Y();
        }

        /// <summary>Replaces the list's contents with the headers in text; a line without a colon becomes a nameless header.</summary>
        public static void n(Bha list, string headerText)
        {
            n(list, headerText, null);
        }

        /// <summary>
        /// Replaces the list's contents with the headers in text. With errors given, a line that is
        /// neither "Name: value" nor a folded continuation stops the parse and errors[0] tells why.
        /// </summary>
        public static void n(Bha list, string headerText, string[] errors)
        {
            list.Clear();
            if (string.IsNullOrEmpty(headerText)) return;
            string[] lines = headerText.Replace("\r\n", "\n").Split('\n');
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0) break;
                if ((line[0] == ' ' || line[0] == '\t') && list.Count > 0)
                {
                    etz last = (etz)list[list.Count - 1];
                    last.P(last.Y() + " " + line.Trim());
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    if (errors != null)
                    {
                        errors[0] = "Invalid header line: " + line;
                        return;
                    }
                    list.Add(new etz("", line.Trim()));
                    continue;
                }
                list.Add(new etz(w(line), E(line)));
            }
        }

        /// <summary>The list as header text: "Name: value" and CRLF for each, " value" for a nameless one.</summary>
        public static string C(Bha list)
        {
            StringBuilder result = new StringBuilder();
            foreach (etz header in list)
            {
                if (header.j().Length > 0) result.Append(header.j()).Append(':');
                result.Append(' ').Append(header.Y()).Append("\r\n");
            }
            return result.ToString();
        }

        /// <summary>The first header with this name (case-blind), or null.</summary>
        public static etz E(Bha list, string name)
        {
            foreach (etz header in list)
            {
                if (string.Equals(header.j(), name, StringComparison.OrdinalIgnoreCase)) return header;
            }
            return null;
        }

        /// <summary>The value of the first header with this name (case-blind), "" when there is none.</summary>
        public static string S(Bha list, string name)
        {
            etz header = E(list, name);
            return header == null ? "" : header.Y();
        }

        /// <summary>Whether a header with this name is in the list (case-blind).</summary>
        public static bool i(Bha list, string name)
        {
            return E(list, name) != null;
        }

        /// <summary>The name part of a header line (before the first colon), trimmed; "" when there is no colon.</summary>
        public static string w(string line)
        {
            int colon = line.IndexOf(':');
            return colon < 0 ? "" : line.Substring(0, colon).Trim();
        }

        /// <summary>The value part of a header line (after the first colon), trimmed; the whole line when there is no colon.</summary>
        public static string E(string line)
        {
            int colon = line.IndexOf(':');
            return (colon < 0 ? line : line.Substring(colon + 1)).Trim();
        }

        /// <summary>A header value unfolded and trimmed, with enclosing double quotes taken off ("" for null).</summary>
        public static string t(string value)
        {
            if (value == null) return "";
            string plain = value.Replace("\r\n", "").Replace("\n", "").Trim();
            if (plain.Length >= 2 && plain[0] == '"' && plain[plain.Length - 1] == '"')
                plain = plain.Substring(1, plain.Length - 2).Replace("\\\"", "\"");
            return plain;
        }
    }
}
