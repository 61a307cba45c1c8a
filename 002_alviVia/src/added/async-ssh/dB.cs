using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// ChaCha20-Poly1305 as SSH uses it (chacha20-poly1305@openssh.com, set with C(true)): the nonce
	/// is the packet sequence number, the Poly1305 key the first 32 bytes of the key stream, the data
	/// encrypted from block 1 and the tag taken over the additional data (the encrypted length) and
	/// the ciphertext. Its transforms are tt.
	/// </summary>
	internal sealed class dB : wu {
		private bool ssh;

		public dB() {
			KeySizeValue = 256;
			LegalKeySizesValue = new[] { new KeySizes(256, 256, 0) };
		}

		/// <summary>Sets the SSH form of the construction.</summary>
		public void C(bool value) {
			ssh = value;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
			return tt.ChaCha(true, rgbKey, rgbIV, Aad(), null);
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
			return tt.ChaCha(false, rgbKey, rgbIV, Aad(), Tag());
		}
	}
}
