using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia {
	/// <summary>tt as the transform of SSH's ChaCha20-Poly1305 (dB): the whole packet body in one final block, the tag after it (e) or checked before it (l).</summary>
	internal partial class tt {
		private ChaChaEngine chacha;
		private byte[] polyKey;
		private byte[] additional;
		private bool sealing;

		private tt() {
		}

		/// <summary>A ChaCha20-Poly1305 transform with the 64-byte-or-32-byte key's first half, the 8-byte nonce, the additional data and (decrypting) the tag.</summary>
		internal static tt ChaCha(bool encrypting, byte[] key, byte[] nonce, byte[] aad, byte[] expected) {
			tt transform = new tt();
			transform.sealing = encrypting;
			transform.additional = aad ?? new byte[0];
			transform.tag = expected;
			ChaChaEngine engine = new ChaChaEngine();
			engine.Init(true, new ParametersWithIV(new KeyParameter(key, 0, 32), Nonce(nonce)));
			byte[] block = new byte[64];
			engine.ProcessBytes(new byte[64], 0, 64, block, 0);
			transform.polyKey = JqY.S(block, 0, 32);
			transform.chacha = engine;
			return transform;
		}

		/// <summary>The 8-byte nonce of a packet sequence number given as 4 bytes (the upper half zero).</summary>
		internal static byte[] Nonce(byte[] nonce) {
			if (nonce.Length >= 8) return nonce;
			byte[] wide = new byte[8];
			System.Buffer.BlockCopy(nonce, 0, wide, 8 - nonce.Length, nonce.Length);
			return wide;
		}

		private byte[] Mac(byte[] data, int offset, int count) {
			Poly1305 mac = new Poly1305();
			mac.Init(new KeyParameter(polyKey));
			mac.BlockUpdate(additional, 0, additional.Length);
			mac.BlockUpdate(data, offset, count);
			byte[] result = new byte[16];
			mac.DoFinal(result, 0);
			return result;
		}

		private byte[] ChaChaFinal(byte[] input, int offset, int count) {
			byte[] output = new byte[count];
			if (!sealing && (tag == null || !Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(Mac(input, offset, count), tag)))
				throw new CryptographicException("The Poly1305 tag does not match.");
			chacha.ProcessBytes(input, offset, count, output, 0);
			if (sealing) tag = Mac(output, 0, count);
			return output;
		}
	}
}
