using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// Message ids for the sync mail engines (the sync twin of Nu): a random-looking local part
    /// made from the sender object and the time, and the domain part taken from an address.
    /// </summary>
    internal sealed class egP
    {
        /// <summary>A local part for a message id: 32 hex digits (MD5) of source's hash code mixed with the time.</summary>
        public static string S(object source)
        {
            // Mixes a time value with two hash codes so calls in close succession still differ.
            long seed = DateTime.UtcNow.Ticks + (source == null ? 0 : source.GetHashCode()) + new object().GetHashCode();
            string text = (source == null ? 0 : source.GetHashCode()).ToString(CultureInfo.InvariantCulture) + seed.ToString(CultureInfo.InvariantCulture);
            byte[] digest;
            using (MD5 md5 = MD5.Create())
                digest = md5.ComputeHash(Encoding.GetEncoding(28591).GetBytes(text));
            StringBuilder hex = new StringBuilder(digest.Length * 2);
            foreach (byte b in digest)
                hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            return hex.ToString();
        }

        /// <summary>
        /// id with a domain part added when it has none: the part from the "@" of domain, which
        /// may be an address ("Name &lt;a@b&gt;" is narrowed to what the brackets hold) or a bare
        /// domain ("example.org" gives "@example.org").
        /// </summary>
        public static string X(string id, string domain)
        {
            if (domain.IndexOf("<", StringComparison.Ordinal) > 0)
            {
                int start = domain.IndexOf("<", StringComparison.Ordinal) + 1;
                int end = domain.IndexOf(">", start, StringComparison.Ordinal);
                domain = end > start ? domain.Substring(start, end - start) : domain.Substring(start);
            }
            if (id.IndexOf("@", StringComparison.Ordinal) < 0)
            {
                int at = domain.IndexOf("@", StringComparison.Ordinal);
                domain = at > 0 ? domain.Substring(at) : "@" + domain;
                if (id.IndexOf(domain, StringComparison.Ordinal) < 0)
                    id += domain;
            }
            return id;
        }
    }
}
