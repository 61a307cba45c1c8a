using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace alviVia {
	/// <summary>SHA-256 of the FIPS crypto provider (dN), on the served BouncyCastle digest.</summary>
	internal sealed class Lh : HashAlgorithm {
		private readonly Sha256Digest digest = new Sha256Digest();

		public Lh() {
			HashSizeValue = digest.GetDigestSize() * 8;
		}

		public override void Initialize() {
			digest.Reset();
		}

		protected override void HashCore(byte[] array, int offset, int count) {
			digest.BlockUpdate(array, offset, count);
		}

		protected override byte[] HashFinal() {
			byte[] result = new byte[digest.GetDigestSize()];
			digest.DoFinal(result, 0);
			return result;
		}
	}
}
