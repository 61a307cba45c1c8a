using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// One parameter of a MIME header value (name=value, as in "charset=utf-8" of a Content-Type),
    /// and the parser that splits a header value at its semicolons (outside quotes) into them.
    /// Quoted values lose their quotes and backslash escapes; a piece without '=' is a parameter
    /// with that name and an empty value (the media type itself, for instance).
    /// </summary>
    internal sealed class exP
    {
        private readonly string name;
        private readonly string value;

        private exP(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>The parameters of a header value, in order.</summary>
        public static Bha B(string headerValue)
        {
            Bha result = new Bha();
            if (headerValue == null) return result;
            StringBuilder piece = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= headerValue.Length; i++)
            {
                char c = i < headerValue.Length ? headerValue[i] : ';';
                if (i < headerValue.Length && quoted && c == '\\' && i + 1 < headerValue.Length)
                {
                    piece.Append(c).Append(headerValue[++i]);
                    continue;
                }
                if (c == '"' && i < headerValue.Length) quoted = !quoted;
                if (c != ';' || quoted)
                {
                    piece.Append(c);
                    continue;
                }
                string text = piece.ToString().Trim();
                piece.Length = 0;
                if (text.Length == 0) continue;
                int eq = text.IndexOf('=');
                if (eq < 0) result.Add(new exP(text, ""));
                else result.Add(new exP(text.Substring(0, eq).Trim(), Unquote(text.Substring(eq + 1).Trim())));
            }
            return result;
        }

        /// <summary>The value of the parameter with this name (case-blind) in the list; null when there is none.</summary>
        public static string g(Bha parameters, string parameterName)
        {
            foreach (exP parameter in parameters)
            {
                if (parameter.P(parameterName)) return parameter.value;
            }
            return null;
        }

        /// <summary>Whether the parameter has this name (case-blind).</summary>
        public bool P(string parameterName)
        {
            return string.Equals(name, parameterName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The parameter's value.</summary>
        public string S()
        {
            return value;
        }

        private static string Unquote(string text)
        {
            if (text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"') return text;
            StringBuilder plain = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length - 1) i++;
                plain.Append(text[i]);
            }
            return plain.ToString();
        }
    }
}
