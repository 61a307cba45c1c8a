// Stand-in for Kajabity.Tools.Java.JavaProperties (not served): a property table that Store
// writes as a Java .properties stream (ISO-8859-1, '#' comment lines, key=value lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Kajabity.Tools.Java
{
    public class JavaProperties : Dictionary<string, string>
    {
        /// <summary>Sets the property and returns its previous value, or null.</summary>
        public string SetProperty(string key, string value)
        {
            string previous;
            TryGetValue(key, out previous);
            this[key] = value;
            return previous;
        }

        /// <summary>Writes the comments, the date and every property; the stream is left open.</summary>
        public void Store(Stream stream, string comments)
        {
            var writer = new StreamWriter(stream, Encoding.GetEncoding("ISO-8859-1"));
            if (comments != null)
            {
                writer.WriteLine("#" + comments);
            }
            writer.WriteLine("#" + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            foreach (KeyValuePair<string, string> property in this)
            {
                writer.WriteLine(Escape(property.Key, true) + "=" + Escape(property.Value, false));
            }
            writer.Flush();
        }

        private static string Escape(string text, bool isKey)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '\\': sb.Append(@"\\"); break;
                    case '\t': sb.Append(@"\t"); break;
                    case '\n': sb.Append(@"\n"); break;
                    case '\r': sb.Append(@"\r"); break;
                    case '\f': sb.Append(@"\f"); break;
                    case '=': case ':': case '#': case '!': sb.Append('\\').Append(c); break;
                    case ' ':
                        // A space in a key, or leading a value, would be read as a separator.
                        sb.Append(isKey || i == 0 ? @"\ " : " ");
                        break;
                    default:
                        if (c < 0x20 || c > 0x7e)
                        {
                            sb.Append(@"\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
