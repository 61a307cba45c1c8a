using System.Collections.Generic;
using System.Globalization;

namespace alviVia
{
	/// <summary>
	/// Object identifiers of the CMS (S/MIME) engine: the names of hash and key-transport
	/// algorithms, the key sizes of content-encryption algorithms and the hash a signature
	/// algorithm uses.
	/// </summary>
	internal static class av
	{
		private static readonly Dictionary<string, string> hashes = new Dictionary<string, string>
		{
			{ "1.2.840.113549.2.2", "MD2" }, { "1.2.840.113549.2.5", "MD5" }, { "1.3.14.3.2.26", "SHA1" },
			{ "2.16.840.1.101.3.4.2.4", "SHA224" }, { "2.16.840.1.101.3.4.2.1", "SHA256" },
			{ "2.16.840.1.101.3.4.2.2", "SHA384" }, { "2.16.840.1.101.3.4.2.3", "SHA512" },
			{ "1.3.36.3.2.1", "RIPEMD160" },
		};

		// signature algorithms and the hash each one signs with
		private static readonly Dictionary<string, string> signatures = new Dictionary<string, string>
		{
			{ "1.2.840.113549.1.1.2", "MD2" }, { "1.2.840.113549.1.1.4", "MD5" }, { "1.2.840.113549.1.1.5", "SHA1" },
			{ "1.2.840.113549.1.1.14", "SHA224" }, { "1.2.840.113549.1.1.11", "SHA256" },
			{ "1.2.840.113549.1.1.12", "SHA384" }, { "1.2.840.113549.1.1.13", "SHA512" },
			{ "1.2.840.10040.4.3", "SHA1" }, { "2.16.840.1.101.3.4.3.2", "SHA256" },
			{ "1.2.840.10045.4.1", "SHA1" }, { "1.2.840.10045.4.3.1", "SHA224" }, { "1.2.840.10045.4.3.2", "SHA256" },
			{ "1.2.840.10045.4.3.3", "SHA384" }, { "1.2.840.10045.4.3.4", "SHA512" },
		};

		private static readonly Dictionary<string, string> keyAlgorithms = new Dictionary<string, string>
		{
			{ "1.2.840.113549.1.1.1", "RSA" }, { "1.2.840.113549.1.1.7", "RSAES-OAEP" },
			{ "1.2.840.10040.4.1", "DSA" }, { "1.2.840.10045.2.1", "ECC" },
			{ "1.3.101.110", "X25519" }, { "1.3.101.111", "X448" }, { "1.3.101.112", "Ed25519" }, { "1.3.101.113", "Ed448" },
		};

		private static readonly Dictionary<string, int> keySizes = new Dictionary<string, int>
		{
			{ "1.2.840.113549.3.7", 192 }, { "1.3.14.3.2.7", 64 }, { "1.2.840.113549.3.2", 128 }, { "1.2.840.113549.3.4", 128 },
			{ "2.16.840.1.101.3.4.1.2", 128 }, { "2.16.840.1.101.3.4.1.22", 192 }, { "2.16.840.1.101.3.4.1.42", 256 },
			{ "2.16.840.1.101.3.4.1.6", 128 }, { "2.16.840.1.101.3.4.1.26", 192 }, { "2.16.840.1.101.3.4.1.46", 256 },
		};

		/// <summary>The name of a hash algorithm identifier ("SHA256"); an unknown one is returned as given.</summary>
		public static string i(string oid)
		{
			string name;
			return oid != null && hashes.TryGetValue(oid.Trim(), out name) ? name : oid;
		}

		/// <summary>The name of a public-key algorithm identifier ("RSA"); an unknown one is returned as given.</summary>
		public static string S(string oid)
		{
			string name;
			return oid != null && keyAlgorithms.TryGetValue(oid.Trim(), out name) ? name : oid;
		}

		/// <summary>The key size in bits of a content-encryption algorithm identifier, -1 when unknown.</summary>
		public static int a(string oid)
		{
			int size;
			return oid != null && keySizes.TryGetValue(oid.Trim(), out size) ? size : -1;
		}

		/// <summary>
		/// The hash a signature or hash algorithm stands for, by identifier or name, so that
		/// "sha-256", "SHA256", "2.16.840.1.101.3.4.2.1" and "sha256WithRSAEncryption" compare equal.
		/// </summary>
		public static string E(string algorithm)
		{
			if (algorithm == null) return null;
			string value = algorithm.Trim(), name;
			if (hashes.TryGetValue(value, out name) || signatures.TryGetValue(value, out name)) return name;
			value = value.ToUpper(CultureInfo.InvariantCulture).Replace("-", "").Replace("_", "").Replace(" ", "");
			int with = value.IndexOf("WITH");
			if (with > 0) value = value.Substring(0, with);
			if (value.StartsWith("RSA") || value.StartsWith("ECDSA") || value.StartsWith("DSA"))
			{
				string rest = value.Substring(value.StartsWith("ECDSA") ? 5 : 3);
				if (rest.Length > 0) value = rest;
			}
			return value == "SHA" ? "SHA1" : value;
		}
	}
}
