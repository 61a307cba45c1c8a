using System;
using System.Text;
using System.Text.RegularExpressions;

namespace alviVia
{
    /// <summary>
    /// Header text of the sync MIME engines: V decodes RFC 2047 encoded words ("=?utf-8?B?...?="),
    /// w folds a long header line. An instance is the target the header parser fills.
    /// </summary>
    internal sealed class ewv
    {
        private static readonly Regex EncodedWord = new Regex(@"=\?([^?]+)\?([BbQq])\?([^?]*)\?=(\s+(?==\?))?");

        private readonly bool strict;

        /// <summary>A parse target; strict rejects header lines that do not follow the syntax.</summary>
        public ewv(bool strict)
        {
            this.strict = strict;
        }

        /// <summary>The text with its encoded words decoded (white space between two encoded words dropped); null stays null.</summary>
        public static string V(string text)
        {
            if (text == null || text.IndexOf("=?", StringComparison.Ordinal) < 0) return text;
            return EncodedWord.Replace(text, match =>
            {
                try
                {
                    Encoding charset = Encoding.GetEncoding(match.Groups[1].Value.Split('*')[0]);
                    string payload = match.Groups[3].Value;
                    byte[] bytes = char.ToUpperInvariant(match.Groups[2].Value[0]) == 'B'
                        ? Convert.FromBase64String(payload)
                        : Q(payload);
                    return charset.GetString(bytes);
                }
                catch (ArgumentException)
                {
                    return match.Value;
                }
                catch (FormatException)
                {
                    return match.Value;
                }
            });
        }

        private static byte[] Q(string payload)
        {
            System.IO.MemoryStream bytes = new System.IO.MemoryStream();
            for (int i = 0; i < payload.Length; i++)
            {
                char c = payload[i];
                if (c == '_') bytes.WriteByte(32);
                else if (c == '=' && i + 2 < payload.Length)
                {
                    bytes.WriteByte(Convert.ToByte(payload.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.WriteByte((byte)c);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// prefix and value as one header line, folded before white space so no line is longer than
        /// maxLength where that can be done; continuation lines start with indent (a tab when it is empty).
        /// </summary>
        public static string w(string prefix, string value, int maxLength, string indent)
        {
            string line = prefix + value;
            if (line.Length <= maxLength) return line;
            string lead = string.IsNullOrEmpty(indent) ? "\t" : indent;
            StringBuilder folded = new StringBuilder();
            while (line.Length > maxLength)
            {
                int cut = line.LastIndexOf(' ', maxLength);
                if (cut <= 0) cut = line.IndexOf(' ', maxLength);
                if (cut <= 0) break;
                folded.Append(line.Substring(0, cut).TrimEnd()).Append("\r\n");
                line = lead + line.Substring(cut + 1).TrimStart();
            }
            return folded.Append(line).ToString();
        }
    }
}
