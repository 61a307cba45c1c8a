/*
 * Passes every byte written to an inner BSi stream and feeds the same bytes into a HashAlgorithm,
 * so the digest covers exactly what was written. Bytes reach the inner stream before the hash sees
 * them, so a hash failure shows up as IOException after the data has gone out. The hash is
 * finalized once, by whichever of X or vQ runs first, and the flag is set even if finalizing
 * throws.
 */
using System.Security.Cryptography;
using System.IO;
using nsoftware.IPWorksEDI;

namespace alviVia {
	internal sealed class BLg : BSi {
		private HashAlgorithm hashAlgorithm = null;
		private BSi innerStream = null;
		private bool finalized = false;

		internal BLg(string algorithmName, BSi output) : this(JzP.F(algorithmName), output) {}

		internal BLg(HashAlgorithm algorithm, BSi output) {
			hashAlgorithm = algorithm;
			innerStream = output;
		}

		public override void vK(int value) {
			WQ(new byte[] {(byte) value}, 0, 1);
		}

		public override void vK(byte[] buffer) {
			WQ(buffer, 0, buffer.Length);
		}

		public override void WQ(byte[] buffer, int offset, int count) {
			innerStream.WQ(buffer, offset, count);
			try {
				hashAlgorithm.TransformBlock(buffer, offset, count, buffer, offset);
			} catch (CryptographicException) {
				throw new IOException("Could not compute hash.");
			}
		}

		private void FinalizeHash() {
			try {
				hashAlgorithm.TransformFinalBlock(ewo.j, 0, 0);
			} catch (CryptographicException) {
				throw new ewr(751, "Could not compute hash.");
			} finally {
				this.finalized = true;
			}
		}

		public byte[] X() {
			if (!this.finalized) {
				FinalizeHash();
			}
			return JzP.j(hashAlgorithm);
		}

		public override void Uv() {
			innerStream.Uv();
		}

		public override void vQ() {
			Uv();
			innerStream.vQ();
			if (!this.finalized) {
				FinalizeHash();
			}
		}
	}
}
