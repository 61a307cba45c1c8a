using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace alviVia {
	/// <summary>
	/// SHAKE256 as a HashAlgorithm of the async EC engine dr (Ed448): g sets the output length in
	/// bits, which Initialize keeps. BouncyCastle's digest does the work.
	/// </summary>
	internal sealed class Lz : HashAlgorithm {
		private readonly ShakeDigest digest = new ShakeDigest(256);

		public Lz() {
			HashSizeValue = 512;
		}

		/// <summary>The output length in bits.</summary>
		public void g(int bits) {
			HashSizeValue = bits;
		}

		public override void Initialize() {
			digest.Reset();
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize) {
			digest.BlockUpdate(array, ibStart, cbSize);
		}

		protected override byte[] HashFinal() {
			byte[] output = new byte[HashSizeValue / 8];
			digest.OutputFinal(output, 0, output.Length);
			return output;
		}
	}
}
