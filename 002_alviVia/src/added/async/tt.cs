using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia {
	/// <summary>
	/// An AES-GCM transform of wu that streams whole blocks: encrypting, e gives the tag after the
	/// final block; decrypting, l takes the expected tag before it, and the final block fails when
	/// the tag differs. Decryption runs the counter mode with one encrypting GCM and takes the tag
	/// of the ciphertext from a second one fed the plaintext, so each block comes out at once.
	/// BouncyCastle's GCM does the work.
	/// </summary>
	internal partial class tt : ICryptoTransform {
		private readonly bool encrypting;
		private GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
		private GcmBlockCipher check;
		private byte[] tag;
		private readonly byte[] key;

		public tt(bool encrypting, byte[] key, byte[] iv, int tagBits) : this(encrypting, key, iv, tagBits, null) {
		}

		public tt(bool encrypting, byte[] key, byte[] iv, int tagBits, byte[] aad) {
			this.encrypting = encrypting;
			this.key = key;
			AeadParameters parameters = new AeadParameters(new KeyParameter(key), tagBits, iv, aad);
			cipher.Init(true, parameters);
			if (!encrypting) {
				check = new GcmBlockCipher(new AesEngine());
				check.Init(true, parameters);
			}
		}

		/// <summary>The tag, once the final block is encrypted.</summary>
		public byte[] e() {
			return tag;
		}

		/// <summary>Starts again with the nonce, the additional authenticated data and the tag (of tagBits bits) the decrypted data must have.</summary>
		public void A(byte[] nonce, byte[] associatedData, byte[] expected, int tagBits) {
			AeadParameters parameters = new AeadParameters(new KeyParameter(key), tagBits, nonce, associatedData);
			// new ciphers: one GCM may not be set up twice to encrypt with the same key and nonce
			cipher = new GcmBlockCipher(new AesEngine());
			cipher.Init(true, parameters);
			if (check != null) {
				check = new GcmBlockCipher(new AesEngine());
				check.Init(true, parameters);
			}
			tag = expected;
		}

		/// <summary>The tag the decrypted data must have.</summary>
		public void l(byte[] expected) {
			tag = expected;
		}

		public int InputBlockSize {
			get { return 16; }
		}

		public int OutputBlockSize {
			get { return 16; }
		}

		public bool CanTransformMultipleBlocks {
			get { return true; }
		}

		public bool CanReuseTransform {
			get { return false; }
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
			int count = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			if (!encrypting) check.ProcessBytes(outputBuffer, outputOffset, count, new byte[count], 0);
			return count;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
			if (chacha != null) return ChaChaFinal(inputBuffer, inputOffset, inputCount);
			byte[] output = new byte[cipher.GetOutputSize(inputCount)];
			int count = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, output, 0);
			count += cipher.DoFinal(output, count);
			// the encrypting GCM appends its tag
			int length = count - cipher.GetMac().Length;
			byte[] result = new byte[length];
			Array.Copy(output, result, length);
			if (encrypting) {
				tag = cipher.GetMac();
				return result;
			}
			byte[] final = new byte[check.GetOutputSize(length)];
			check.DoFinal(final, check.ProcessBytes(result, 0, length, final, 0));
			if (tag == null || !Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(check.GetMac(), tag))
				throw new CryptographicException("The GCM tag does not match.");
			return result;
		}

		public void Dispose() {
		}
	}
}
