using System;
using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// The TLS 1.2 pseudo-random function of the async EC engine dr (static; RFC 5246, section 5):
	/// G expands a secret with a seed (label and seed) to length bytes by P_SHA256.
	/// </summary>
	internal static class iw {
		public static byte[] G(byte[] secret, byte[] seed, int length) {
			byte[] result = new byte[length];
			using (HMACSHA256 hmac = new HMACSHA256(secret)) {
				// A(0) = seed, A(i) = HMAC(A(i-1)); each block is HMAC(A(i) + seed)
				byte[] a = seed;
				for (int pos = 0; pos < length;) {
					a = hmac.ComputeHash(a);
					byte[] input = new byte[a.Length + seed.Length];
					Array.Copy(a, input, a.Length);
					Array.Copy(seed, 0, input, a.Length, seed.Length);
					byte[] block = hmac.ComputeHash(input);
					int count = Math.Min(block.Length, length - pos);
					Array.Copy(block, 0, result, pos, count);
					pos += count;
				}
			}
			return result;
		}
	}
}
