using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// The Diffie-Hellman steps of the FIPS path (AsyncSshTransport with UseFIPSCompliantAPI): the shared secret
	/// from the other end's value, this end's value and exponent and the group (I), and a hash over
	/// data that takes the secret between its two parts (h), so the secret is never kept.
	/// </summary>
	internal static class JP {
		/// <summary>The shared secret (unsigned big-endian) of other^exponent mod prime.</summary>
		public static byte[] I(L other, L own, L exponent, L prime, L generator) {
			if (other == null || exponent == null || prime == null) throw new Jqo(1038, "Diffie Hellman values are missing.");
			return dL.rG(other.c(exponent, prime));
		}

		/// <summary>The named hash of before, the shared secret (as format says) and after.</summary>
		public static byte[] h(L other, L own, L exponent, L prime, L generator, int format, string hashName, byte[] before, byte[] after) {
			byte[] secret = I(other, own, exponent, prime, generator);
			HashAlgorithm hash = dL.F(hashName);
			hash.TransformBlock(before, 0, before.Length, before, 0);
			hash.TransformBlock(secret, 0, secret.Length, secret, 0);
			if (after != null) hash.TransformBlock(after, 0, after.Length, after, 0);
			hash.TransformFinalBlock(new byte[0], 0, 0);
			return hash.Hash;
		}
	}
}
