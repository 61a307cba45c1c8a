using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The IMAP4rev1 replies (RFC 3501) as both IMAP clients (the sync exJ and the async Sa) read
    /// them. Text is one char per byte (ISO-8859-1), so message bytes pass unchanged. A reply line
    /// that announces a literal ({n}) is completed by the n bytes that follow (Literal, Inline);
    /// Parse makes a reply into its items: atoms and quoted strings as string, NIL as null,
    /// parenthesized lists as List&lt;object&gt;. Mailbox reads a LIST/LSUB line, Info and Parts a
    /// FETCH reply (ENVELOPE, BODYSTRUCTURE), Decode a part's transfer encoding.
    /// </summary>
    internal static class Se
    {
        internal static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>The size of the literal a reply line ends with ({n}), or -1.</summary>
        public static int Literal(string line)
        {
            if (!line.EndsWith("}", StringComparison.Ordinal)) return -1;
            int open = line.LastIndexOf('{');
            int size;
            if (open < 0 || !int.TryParse(line.Substring(open + 1, line.Length - open - 2), NumberStyles.None, CultureInfo.InvariantCulture, out size)) return -1;
            return size;
        }

        /// <summary>The reply line with its literal marker replaced by the literal's data, quoted, and the rest of the line.</summary>
        public static string Inline(string line, string data, string rest)
        {
            return line.Substring(0, line.LastIndexOf('{')) + Quote(data) + rest;
        }

        /// <summary>A quoted string of IMAP (\ and " escaped).</summary>
        public static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>The items of a reply (or of text from position on, up to a closing parenthesis).</summary>
        public static List<object> Parse(string text)
        {
            int position = 0;
            return Items(text, ref position);
        }

        private static List<object> Items(string text, ref int position)
        {
            List<object> items = new List<object>();
            while (position < text.Length)
            {
                char c = text[position];
                if (c == ' ')
                {
                    position++;
                }
                else if (c == ')')
                {
                    position++;
                    return items;
                }
                else if (c == '(')
                {
                    position++;
                    items.Add(Items(text, ref position));
                }
                else if (c == '"')
                {
                    StringBuilder value = new StringBuilder();
                    position++;
                    while (position < text.Length && text[position] != '"')
                    {
                        if (text[position] == '\\' && position + 1 < text.Length) position++;
                        value.Append(text[position++]);
                    }
                    position++;
                    items.Add(value.ToString());
                }
                else
                {
                    int start = position, depth = 0;
                    while (position < text.Length)
                    {
                        char d = text[position];
                        if (d == '[') depth++;
                        else if (d == ']') depth--;
                        else if (depth == 0 && (d == ' ' || d == '(' || d == ')')) break;
                        position++;
                    }
                    string atom = text.Substring(start, position - start);
                    items.Add(atom.Equals("NIL", StringComparison.OrdinalIgnoreCase) ? null : atom);
                }
            }
            return items;
        }

        /// <summary>The text of an item (a list as its items joined by spaces, NIL as "").</summary>
        public static string Text(object item)
        {
            List<object> list = item as List<object>;
            if (list == null) return (string)item ?? "";
            StringBuilder text = new StringBuilder();
            foreach (object part in list)
            {
                if (text.Length > 0) text.Append(' ');
                text.Append(Text(part));
            }
            return text.ToString();
        }

        /// <summary>The entry of a "* LIST (flags) delimiter name" or "* LSUB ..." line.</summary>
        public static Sm Mailbox(string line)
        {
            List<object> items = Parse(line);
            if (items.Count < 5) return null;
            return new Sm(Text(items[4]), Text(items[3]), Text(items[2]));
        }

        /// <summary>The value that follows name in a FETCH reply's list (null when it is not there).</summary>
        public static object Item(List<object> fetch, string name)
        {
            for (int i = 0; i + 1 < fetch.Count; i += 2)
            {
                string key = fetch[i] as string;
                if (key != null && key.Equals(name, StringComparison.OrdinalIgnoreCase)) return fetch[i + 1];
            }
            return null;
        }

        /// <summary>A list of envelope addresses (name adl mailbox host) as a header writes them.</summary>
        public static string Addresses(object item)
        {
            List<object> list = item as List<object>;
            if (list == null) return "";
            StringBuilder text = new StringBuilder();
            foreach (object entry in list)
            {
                List<object> address = entry as List<object>;
                if (address == null || address.Count < 4) continue;
                string mail = Text(address[2]) + (address[3] != null ? "@" + Text(address[3]) : "");
                string name = Words(Text(address[0]));
                if (text.Length > 0) text.Append(", ");
                text.Append(name.Length > 0 ? "\"" + name + "\" <" + mail + ">" : mail);
            }
            return text.ToString();
        }

        /// <summary>Text with its RFC 2047 encoded words (=?charset?B|Q?...?=) decoded.</summary>
        public static string Words(string text)
        {
            if (text.IndexOf("=?", StringComparison.Ordinal) < 0) return text;
            StringBuilder result = new StringBuilder();
            int position = 0;
            while (position < text.Length)
            {
                int start = text.IndexOf("=?", position, StringComparison.Ordinal);
                int q1 = start < 0 ? -1 : text.IndexOf('?', start + 2);
                int q2 = q1 < 0 ? -1 : text.IndexOf('?', q1 + 1);
                int end = q2 < 0 ? -1 : text.IndexOf("?=", q2 + 1, StringComparison.Ordinal);
                if (end < 0)
                {
                    result.Append(text, position, text.Length - position);
                    break;
                }
                result.Append(text, position, start - position);
                try
                {
                    Encoding charset = Encoding.GetEncoding(text.Substring(start + 2, q1 - start - 2));
                    string word = text.Substring(q2 + 1, end - q2 - 1);
                    byte[] bytes = char.ToUpperInvariant(text[q1 + 1]) == 'B'
                        ? Convert.FromBase64String(word)
                        : Decode(Latin1.GetBytes(word.Replace('_', ' ')), "quoted-printable");
                    result.Append(charset.GetString(bytes));
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException)
                {
                    result.Append(text, start, end + 2 - start);
                }
                position = end + 2;
            }
            return result.ToString();
        }

        /// <summary>
        /// The parts of a BODYSTRUCTURE, numbered as FETCH BODY[n] names them (a message that is not
        /// multipart is part "1"); a multipart's own entry comes first, named by its number ("" at the top).
        /// </summary>
        public static void Parts(object structure, string number, List<Sp> parts)
        {
            List<object> body = structure as List<object>;
            if (body == null || body.Count == 0) return;
            if (body[0] is List<object>)
            {
                int count = 0;
                while (count < body.Count && body[count] is List<object>) count++;
                string subtype = count < body.Count ? Text(body[count]).ToLowerInvariant() : "mixed";
                parts.Add(new Sp(number, 0, "multipart/" + subtype, "", "", Parameters(count + 1 < body.Count ? body[count + 1] : null), subtype, "", ""));
                for (int i = 0; i < count; i++) Parts(body[i], number.Length > 0 ? number + "." + (i + 1) : (i + 1).ToString(CultureInfo.InvariantCulture), parts);
                return;
            }
            if (number.Length == 0) number = "1";
            string type = (Text(body[0]) + "/" + (body.Count > 1 ? Text(body[1]) : "")).ToLowerInvariant();
            string parameters = Parameters(body.Count > 2 ? body[2] : null);
            long size;
            long.TryParse(body.Count > 6 ? Text(body[6]) : "0", NumberStyles.None, CultureInfo.InvariantCulture, out size);
            int extension = type.StartsWith("text/", StringComparison.Ordinal) ? 8 : type == "message/rfc822" ? 10 : 7;
            List<object> disposition = body.Count > extension + 1 ? body[extension + 1] as List<object> : null;
            string dispositionText = disposition != null && disposition.Count > 0 ? Text(disposition[0]) : "";
            string dispositionParameters = disposition != null && disposition.Count > 1 ? Parameters(disposition[1]) : "";
            string filename = Parameter(dispositionParameters, "filename");
            if (filename.Length == 0) filename = Parameter(parameters, "name");
            if (dispositionParameters.Length > 0) dispositionText += "; " + dispositionParameters;
            parts.Add(new Sp(number, size, type, Words(filename), Text(body.Count > 5 ? body[5] : null), parameters, "", Text(body.Count > 3 ? body[3] : null), dispositionText));
        }

        private static string Parameters(object item)
        {
            List<object> list = item as List<object>;
            if (list == null) return "";
            StringBuilder text = new StringBuilder();
            for (int i = 0; i + 1 < list.Count; i += 2)
            {
                if (text.Length > 0) text.Append("; ");
                text.Append(Text(list[i]).ToLowerInvariant()).Append("=\"").Append(Text(list[i + 1])).Append('"');
            }
            return text.ToString();
        }

        private static string Parameter(string parameters, string name)
        {
            foreach (string parameter in parameters.Split(';'))
            {
                int equals = parameter.IndexOf('=');
                if (equals > 0 && parameter.Substring(0, equals).Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                    return parameter.Substring(equals + 1).Trim().Trim('"');
            }
            return "";
        }

        /// <summary>A part's content with its transfer encoding (base64, quoted-printable) undone; others are returned as they are.</summary>
        public static byte[] Decode(byte[] data, string encoding)
        {
            string name = (encoding ?? "").Trim().ToLowerInvariant();
            if (name == "base64")
            {
                StringBuilder clean = new StringBuilder(data.Length);
                foreach (byte b in data)
                {
                    char c = (char)b;
                    if (char.IsLetterOrDigit(c) || c == '+' || c == '/' || c == '=') clean.Append(c);
                }
                return Convert.FromBase64String(clean.ToString());
            }
            if (name != "quoted-printable") return data;
            MemoryStream result = new MemoryStream(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != '=')
                {
                    result.WriteByte(data[i]);
                    continue;
                }
                if (i + 1 < data.Length && (data[i + 1] == '\r' || data[i + 1] == '\n'))
                {
                    i += i + 2 < data.Length && data[i + 1] == '\r' && data[i + 2] == '\n' ? 2 : 1;
                    continue;
                }
                int value;
                if (i + 2 < data.Length && int.TryParse(Latin1.GetString(data, i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    result.WriteByte((byte)value);
                    i += 2;
                }
                else
                {
                    result.WriteByte(data[i]);
                }
            }
            return result.ToArray();
        }
    }
}
