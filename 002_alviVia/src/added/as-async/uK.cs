using System;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The proxy settings of the async HTTP client (hi), shared with the public Proxy wrapper: the proxy server
    /// (q, "" for none), its credentials for Basic authentication (S gives the Proxy-Authorization
    /// value), and its SSL type (the public ProxySSLTypes: 0 automatic, 1 always, 2 never, 3 tunnel), which
    /// t resolves for a request. L tells whether a host is on the list of hosts the proxy is bypassed for.
    /// </summary>
    internal sealed class uK
    {
        private string server = "";
        private string user = "";
        private string password = "";
        private int port;
        private bool autoDetect;
        private int authScheme;
        private int sslType;

        /// <summary>The proxy server ("" when none is used).</summary>
        public string q()
        {
            return server;
        }

        /// <summary>Whether the system's proxy settings are used instead.</summary>
        public bool E()
        {
            return autoDetect;
        }

        /// <summary>The port of the proxy server (0 while none is set).</summary>
        public int n()
        {
            return port;
        }

        /// <summary>The user and password the proxy is logged in with.</summary>
        public string X()
        {
            return user;
        }

        public string Y()
        {
            return password;
        }

        /// <summary>The SSL type for a request: automatic is a tunnel (3) for https and plain (2) for http.</summary>
        public int t(bool https)
        {
            if (sslType != 0) return sslType;
            return https ? 3 : 2;
        }

        /// <summary>The value of the Proxy-Authorization header ("" when no user is set or the scheme is not Basic).</summary>
        public string S()
        {
            if (user.Length == 0 || authScheme != 0) return "";
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }

        /// <summary>
        /// Whether the host is bypassed: the list holds host names or addresses separated by commas, semicolons
        /// or blanks, each optionally with a port (host:port) and with "*" as a wildcard.
        /// </summary>
        public static bool L(string bypassList, string host, int port, string scheme)
        {
            if (string.IsNullOrEmpty(bypassList) || string.IsNullOrEmpty(host)) return false;
            foreach (string entry in bypassList.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string pattern = entry.Trim();
                int schemeEnd = pattern.IndexOf("://", StringComparison.Ordinal);
                if (schemeEnd >= 0)
                {
                    if (!string.Equals(pattern.Substring(0, schemeEnd), scheme, StringComparison.OrdinalIgnoreCase)) continue;
                    pattern = pattern.Substring(schemeEnd + 3);
                }
                int colon = pattern.LastIndexOf(':');
                if (colon > 0 && pattern.IndexOf(']') < colon)
                {
                    int wanted;
                    if (int.TryParse(pattern.Substring(colon + 1), out wanted) && wanted != port) continue;
                    pattern = pattern.Substring(0, colon);
                }
                if (Like(host, pattern)) return true;
            }
            return false;
        }

        private static bool Like(string text, string pattern)
        {
            string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(text, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
