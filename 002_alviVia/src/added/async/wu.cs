using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// AES in GCM mode as a SymmetricAlgorithm of the async engine: the one the crypto factory dL.n
	/// is to hand out for "aes-gcm", and that the EC engine dr's ECIES sets up with e (key), Wf (IV,
	/// of any length) and R (tag size in bits). Its transforms are tt.
	/// </summary>
	internal partial class wu : SymmetricAlgorithm {
		private int tagBits = 128;

		public wu() {
			LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
			LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
			BlockSizeValue = 128;
			KeySizeValue = 256;
		}

		/// <summary>The tag size in bits.</summary>
		public void R(int bits) {
			tagBits = bits;
		}

		/// <summary>The key.</summary>
		public void e(byte[] key) {
			Key = key;
		}

		/// <summary>The IV (nonce).</summary>
		public void Wf(byte[] iv) {
			IVValue = (byte[])iv.Clone();
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			return new tt(true, rgbKey, rgbIV, tagBits, aad);
		}

		/// <summary>A decrypting transform of the key and nonce, the AAD and the expected tag set (Ji.t in FIPS mode, else wK.ee).</summary>
		public ICryptoTransform b(byte[] key, byte[] nonce, byte[] associatedData, byte[] expectedTag) {
			tt transform = JY.biq ? (tt)new Ji.t(key, nonce, tagBits) : new wK.ee(key, nonce, tagBits);
			if (associatedData != null || expectedTag != null) transform.A(nonce, associatedData, expectedTag, tagBits);
			return transform;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			tt transform = new tt(false, rgbKey, rgbIV, tagBits, aad);
			transform.l(expectedTag);
			return transform;
		}

		public override void GenerateKey() {
			KeyValue = dL.rx(KeySizeValue / 8);
		}

		public override void GenerateIV() {
			IVValue = dL.rx(12);
		}
	}
}
