using System;
using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// xe members of the SSH transport: w hashes whole data, and the UMAC calls of the transport's MAC setup (z, S, JJ, vI). The
	/// engine offers no UMAC (JCi), so z refuses it and the other UMAC calls are not reached.
	/// </summary>
	internal partial class xe {
		/// <summary>Feeds all of data to the hash; final computes the digest.</summary>
		public void w(byte[] data, bool final) {
			x(data, 0, data.Length, final);
		}

		/// <summary>UMAC with a key and a tag size in bits: not offered by the engine.</summary>
		public void z(byte[] key, int bits) {
			throw new CryptographicException("UMAC-" + bits + " is not supported.");
		}

		public void S(byte[] data, int offset, int count) {
			throw new CryptographicException("UMAC is not supported.");
		}

		public void JJ(byte[] nonce) {
			throw new CryptographicException("UMAC is not supported.");
		}

		public byte[] vI() {
			throw new CryptographicException("UMAC is not supported.");
		}
	}
}
