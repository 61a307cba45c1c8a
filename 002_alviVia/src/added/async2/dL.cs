using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// Crypto factory of the async engine (static): F gives a hash by name ("SHA1", "sha256",
	/// "SHA-512", "md5" ...; ox names them), L the value of a hash whose final block has been
	/// transformed, j the random number generator. The .NET classes do the work.
	/// </summary>
	internal static class dL {
		/// <summary>A new hash of the named algorithm.</summary>
		public static HashAlgorithm F(string algorithm) {
			return ox.Create(algorithm);
		}

		/// <summary>The value of a finished hash (after TransformFinalBlock).</summary>
		public static byte[] L(HashAlgorithm hash) {
			return hash.Hash;
		}

		/// <summary>The cryptographic random number generator.</summary>
		public static RandomNumberGenerator j() {
			return RandomNumberGenerator.Create();
		}
	}
}
