using System;

namespace alviVia
{
    /// <summary>Algorithm names of the S/MIME engines: signature and hash names in one form for comparing (Y), hash OIDs (C), key transport OIDs (w) and content cipher key sizes (L).</summary>
    internal static class eKP
    {
        /// <summary>A hash or signature algorithm name or OID in one form (lower case, no dashes), so "SHA-256", "sha256" and its OID compare equal.</summary>
        public static string Y(string algorithm)
        {
            if (ewa.lP(algorithm)) throw new ewr(10194, "No algorithm name.");
            string name = eaL.o(eaL.a(algorithm.Trim().ToUpperInvariant()));
            name = name.ToLowerInvariant().Replace("-", "").Replace("_", "");
            if (name == "sha") name = "sha1";
            int with = name.IndexOf("with", StringComparison.Ordinal);
            return with > 0 ? name.Substring(0, with) : name;
        }

        /// <summary>The name of a hash algorithm OID (sha1, sha256, ...); the OID itself when it is none.</summary>
        public static string C(string oid)
        {
            string name = eaL.o(oid);
            return name == oid ? oid : name.ToLowerInvariant();
        }

        /// <summary>The name of a key transport algorithm OID.</summary>
        public static string w(string oid)
        {
            switch (oid)
            {
                case "1.2.840.113549.1.1.1": return "RSA";
                case "1.2.840.113549.1.1.7": return "RSA-OAEP";
                default: return oid;
            }
        }

        /// <summary>The key size in bits of a content cipher OID; -1 when it is not known.</summary>
        public static int L(string oid)
        {
            switch (oid)
            {
                case "1.2.840.113549.3.7": return 192;
                case "1.3.14.3.2.7": return 64;
                case "1.2.840.113549.3.2": return 128;
                case "2.16.840.1.101.3.4.1.2": case "2.16.840.1.101.3.4.1.6": return 128;
                case "2.16.840.1.101.3.4.1.22": case "2.16.840.1.101.3.4.1.26": return 192;
                case "2.16.840.1.101.3.4.1.42": case "2.16.840.1.101.3.4.1.46": return 256;
                default: return -1;
            }
        }
    }
}
