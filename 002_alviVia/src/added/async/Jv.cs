using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Stream digesting of the async engine (static): P runs everything a stream still holds
	/// through a hash and finishes it, so its value (dL.L) is the digest of that data.
	/// </summary>
	internal static class Jv {
		/// <summary>Hashes the rest of stream with hash and finishes the hash.</summary>
		public static async Task P(HashAlgorithm hash, JaJ stream) {
			byte[] buffer = new byte[4096];
			int count;
			while ((count = await stream.WG(buffer)) > 0) {
				hash.TransformBlock(buffer, 0, count, null, 0);
			}
			hash.TransformFinalBlock(buffer, 0, 0);
		}
	}
}
