using System.Collections.Generic;

namespace alviVia
{
    /// <summary>
    /// Algorithm names and their object identifiers for the sync S/MIME engines: a maps a name
    /// (case-blind, "-" and "_" ignored; "AES" is AES-128-CBC, "RC2" any RC2-CBC) to its OID, o an OID
    /// back to its usual name. Anything not in the table is given back unchanged, so an OID passes through.
    /// </summary>
    internal static class eaL
    {
        private static readonly Dictionary<string, string> ToOid = new Dictionary<string, string>
        {
            { "3DES", "1.2.840.113549.3.7" }, { "DESEDE", "1.2.840.113549.3.7" }, { "DESEDE3CBC", "1.2.840.113549.3.7" }, { "TRIPLEDES", "1.2.840.113549.3.7" },
            { "DES", "1.3.14.3.2.7" }, { "DESCBC", "1.3.14.3.2.7" },
            { "RC2", "1.2.840.113549.3.2" }, { "RC2CBC", "1.2.840.113549.3.2" }, { "RC2CBC40", "1.2.840.113549.3.2" },
            { "RC2CBC64", "1.2.840.113549.3.2" }, { "RC2CBC128", "1.2.840.113549.3.2" },
            { "AES", "2.16.840.1.101.3.4.1.2" }, { "AES128", "2.16.840.1.101.3.4.1.2" }, { "AESCBC128", "2.16.840.1.101.3.4.1.2" },
            { "AES192", "2.16.840.1.101.3.4.1.22" }, { "AESCBC192", "2.16.840.1.101.3.4.1.22" },
            { "AES256", "2.16.840.1.101.3.4.1.42" }, { "AESCBC256", "2.16.840.1.101.3.4.1.42" },
            { "AESGCM", "2.16.840.1.101.3.4.1.6" }, { "AESGCM128", "2.16.840.1.101.3.4.1.6" },
            { "AESGCM192", "2.16.840.1.101.3.4.1.26" }, { "AESGCM256", "2.16.840.1.101.3.4.1.46" },
            { "MD5", "1.2.840.113549.2.5" }, { "SHA1", "1.3.14.3.2.26" }, { "SHA", "1.3.14.3.2.26" },
            { "SHA224", "2.16.840.1.101.3.4.2.4" }, { "SHA256", "2.16.840.1.101.3.4.2.1" },
            { "SHA384", "2.16.840.1.101.3.4.2.2" }, { "SHA512", "2.16.840.1.101.3.4.2.3" },
        };

        private static readonly Dictionary<string, string> ToName = new Dictionary<string, string>
        {
            { "1.2.840.113549.3.7", "3DES" }, { "1.3.14.3.2.7", "DES" }, { "1.2.840.113549.3.2", "RC2CBC" },
            { "2.16.840.1.101.3.4.1.2", "AESCBC128" }, { "2.16.840.1.101.3.4.1.22", "AESCBC192" }, { "2.16.840.1.101.3.4.1.42", "AESCBC256" },
            { "2.16.840.1.101.3.4.1.6", "AESGCM128" }, { "2.16.840.1.101.3.4.1.26", "AESGCM192" }, { "2.16.840.1.101.3.4.1.46", "AESGCM256" },
            { "1.2.840.113549.2.5", "MD5" }, { "1.3.14.3.2.26", "SHA1" }, { "2.16.840.1.101.3.4.2.4", "SHA224" },
            { "2.16.840.1.101.3.4.2.1", "SHA256" }, { "2.16.840.1.101.3.4.2.2", "SHA384" }, { "2.16.840.1.101.3.4.2.3", "SHA512" },
        };

        /// <summary>The OID of an algorithm name; the text itself when it names none.</summary>
        public static string a(string name)
        {
            if (name == null) return "";
            string key = name.Trim().ToUpperInvariant().Replace("-", "").Replace("_", "");
            string oid;
            return ToOid.TryGetValue(key, out oid) ? oid : name;
        }

        /// <summary>The usual name of an algorithm OID; the text itself when it is not one.</summary>
        public static string o(string oid)
        {
            if (oid == null) return "";
            string name;
            return ToName.TryGetValue(oid.Trim(), out name) ? name : oid;
        }
    }
}
