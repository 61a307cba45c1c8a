using System.Collections.Generic;
using System.Globalization;

namespace alviVia
{
	/// <summary>
	/// S/MIME algorithm names of the engine and their object identifiers: content-encryption
	/// algorithms (3DES, DES, RC2CBC40/64/128, AESCBC128/192/256, AESGCM128/192/256, RC4) and
	/// hash algorithms (MD5, SHA1, SHA224/256/384/512). A value that is neither passes unchanged.
	/// </summary>
	internal static class JSL
	{
		private static readonly Dictionary<string, string> oids = new Dictionary<string, string>();
		private static readonly Dictionary<string, string> names = new Dictionary<string, string>();

		static JSL()
		{
			// the first name of each identifier is the one j() gives back
			Add("1.2.840.113549.3.7", "3DES", "DESEDE", "TRIPLEDES", "DESEDE3CBC");
			Add("1.3.14.3.2.7", "DES", "DESCBC");
			Add("1.2.840.113549.3.2", "RC2CBC128", "RC2CBC40", "RC2CBC64", "RC2", "RC2CBC");
			Add("1.2.840.113549.3.4", "RC4", "ARCFOUR");
			Add("2.16.840.1.101.3.4.1.2", "AESCBC128", "AES", "AES128", "AESCBC");
			Add("2.16.840.1.101.3.4.1.22", "AESCBC192", "AES192");
			Add("2.16.840.1.101.3.4.1.42", "AESCBC256", "AES256");
			Add("2.16.840.1.101.3.4.1.6", "AESGCM128", "AESGCM");
			Add("2.16.840.1.101.3.4.1.26", "AESGCM192");
			Add("2.16.840.1.101.3.4.1.46", "AESGCM256");
			Add("1.2.840.113549.2.5", "MD5");
			Add("1.3.14.3.2.26", "SHA1", "SHA");
			Add("2.16.840.1.101.3.4.2.4", "SHA224");
			Add("2.16.840.1.101.3.4.2.1", "SHA256");
			Add("2.16.840.1.101.3.4.2.2", "SHA384");
			Add("2.16.840.1.101.3.4.2.3", "SHA512");
		}

		private static void Add(string oid, params string[] aliases)
		{
			names[oid] = aliases[0];
			foreach (string alias in aliases) oids[alias] = oid;
		}

		private static string Key(string name)
		{
			return name.Trim().ToUpper(CultureInfo.InvariantCulture).Replace("-", "").Replace("_", "").Replace(" ", "");
		}

		/// <summary>The object identifier of an algorithm name (an identifier or unknown name is returned as given).</summary>
		public static string n(string name)
		{
			if (name == null) return null;
			string oid;
			return oids.TryGetValue(Key(name), out oid) ? oid : name;
		}

		/// <summary>The algorithm name of an object identifier (a name or unknown identifier is returned as given).</summary>
		public static string j(string oid)
		{
			if (oid == null) return null;
			string name;
			return names.TryGetValue(oid.Trim(), out name) ? name : oid;
		}
	}
}
