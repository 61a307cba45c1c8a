/*
 * Computes message digests chosen by a case-insensitive name, either step by step through an
 * instance or in one call through the static helpers. An instance holds one HashAlgorithm from
 * Create: j resets it, Y and cK feed it bytes, and w finishes the digest, returns it and resets,
 * so one object can digest several messages in turn. The nested Sha224 derives from HashAlgorithm,
 * so it works with the same TransformBlock and ComputeHash calls as the library classes.
 */
using System;
using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// Message digest by name ("md5", "sha1", "sha-224", "sha-256", "sha-384", "sha-512"; the
	/// names without the dash are accepted too). j starts a digest, Y and cK feed it and w returns
	/// the result. The .NET hash classes do the work; SHA-224, which .NET Framework lacks, is
	/// SHA-256 with its own initial values, cut to 28 bytes.
	/// </summary>
	internal sealed class ox {
		/// <summary>
		/// Every instance method goes through this one algorithm; if Create throws in the
		/// constructor, no object is made.
		/// </summary>
		private HashAlgorithm hash;

		public ox(string algorithm) {
			hash = Create(algorithm);
		}

		/// <summary>Starts a new digest.</summary>
		public void j() {
			hash.Initialize();
		}

		public void Y(byte[] data) {
			cK(data, 0, data.Length);
		}

		/// <summary>
		/// The output buffer is null because only the running state matters here; the digest comes
		/// out at w.
		/// </summary>
		public void cK(byte[] data, int offset, int count) {
			hash.TransformBlock(data, offset, count, null, 0);
		}

		/// <summary>Ends the digest and returns it; the object is ready for a new one.</summary>
		public byte[] w() {
			// The empty final block only closes the digest, since all the data came through cK.
			hash.TransformFinalBlock(new byte[0], 0, 0);
			byte[] result = hash.Hash;
			// Resetting after reading Hash lets the next message start without a call to j.
			hash.Initialize();
			return result;
		}

		/// <summary>SHA-1 of data.</summary>
		public static byte[] B(byte[] data) {
			using (SHA1 sha1 = SHA1.Create()) {
				return sha1.ComputeHash(data);
			}
		}

		/// <summary>Digest of data with the named algorithm.</summary>
		public static byte[] Y(string algorithm, byte[] data) {
			using (HashAlgorithm h = Create(algorithm)) {
				return h.ComputeHash(data);
			}
		}

		internal static HashAlgorithm Create(string algorithm) {
			// A null name becomes the empty string, which falls through to the exception; case is
			// ignored, so "SHA-256" and "sha256" pick the same class.
			switch ((algorithm ?? "").ToLowerInvariant()) {
				case "md5": return MD5.Create();
				case "sha1": case "sha-1": return SHA1.Create();
				case "sha-224": case "sha224": return new Sha224();
				case "sha-256": case "sha256": return SHA256.Create();
				case "sha-384": case "sha384": return SHA384.Create();
				case "sha-512": case "sha512": return SHA512.Create();
			}
			throw new CryptographicException("Unsupported hash algorithm: " + algorithm);
		}

		/// <summary>SHA-224 (FIPS 180-4): the SHA-256 rounds from other initial values.</summary>
		private sealed class Sha224 : HashAlgorithm {
			private static readonly uint[] K = {
				0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5, 0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
				0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3, 0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
				0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc, 0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
				0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7, 0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
				0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13, 0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
				0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3, 0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
				0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5, 0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
				0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208, 0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2 };
			private readonly uint[] state = new uint[8];
			private readonly byte[] block = new byte[64];
			private readonly uint[] w = new uint[64];
			/// <summary>
			/// filled counts the bytes waiting in block (0 to 63 between calls); length counts
			/// every byte fed since Initialize.
			/// </summary>
			private int filled;
			private long length;

			public Sha224() {
				HashSizeValue = 224;
				Initialize();
			}

			public override void Initialize() {
				uint[] iv = { 0xc1059ed8, 0x367cd507, 0x3070dd17, 0xf70e5939, 0xffc00b31, 0x68581511, 0x64f98fa7, 0xbefa4fa4 };
				Array.Copy(iv, state, 8);
				filled = 0;
				length = 0;
			}

			protected override void HashCore(byte[] data, int offset, int count) {
				length += count;
				while (count > 0) {
					int n = Math.Min(64 - filled, count);
					Buffer.BlockCopy(data, offset, block, filled, n);
					filled += n;
					offset += n;
					count -= n;
					// A full 64-byte block is compressed at once, so block never holds more than
					// one block.
					if (filled == 64) {
						Compress();
						filled = 0;
					}
				}
			}

			protected override byte[] HashFinal() {
				// The bit count is taken before padding because the HashCore call below adds the
				// pad to length as well.
				long bits = length * 8;
				// The pad is one 0x80 byte, then zeros, then the 8-byte big-endian bit count,
				// sized so that filled plus pad ends on a block edge: filled 10 gives 54 bytes
				// (one block), and filled 60 gives 68 bytes (128 in all, two blocks).
				byte[] pad = new byte[(filled < 56 ? 56 : 120) - filled + 8];
				pad[0] = 0x80;
				for (int i = 0; i < 8; i++) {
					pad[pad.Length - 1 - i] = (byte)(bits >> (8 * i));
				}
				HashCore(pad, 0, pad.Length);
				byte[] result = new byte[28];
				// Only the first seven of the eight state words are written, big-endian, which
				// gives 28 bytes.
				for (int i = 0; i < 7; i++) {
					result[4 * i] = (byte)(state[i] >> 24);
					result[4 * i + 1] = (byte)(state[i] >> 16);
					result[4 * i + 2] = (byte)(state[i] >> 8);
					result[4 * i + 3] = (byte)state[i];
				}
				return result;
			}

			/// <summary>
			/// Rotates right; every n used here is between 2 and 25, so the left shift by 32 - n
			/// stays in range.
			/// </summary>
			private static uint R(uint x, int n) {
				return (x >> n) | (x << (32 - n));
			}

			private void Compress() {
				for (int i = 0; i < 16; i++) {
					// The block's 64 bytes become the first 16 schedule words, read big-endian.
					w[i] = (uint)(block[4 * i] << 24 | block[4 * i + 1] << 16 | block[4 * i + 2] << 8 | block[4 * i + 3]);
				}
				// The rest of the 64-word schedule is built from earlier words; uint addition
				// wraps modulo 2^32, as the algorithm needs.
				for (int i = 16; i < 64; i++) {
					uint s0 = R(w[i - 15], 7) ^ R(w[i - 15], 18) ^ (w[i - 15] >> 3);
					uint s1 = R(w[i - 2], 17) ^ R(w[i - 2], 19) ^ (w[i - 2] >> 10);
					w[i] = w[i - 16] + s0 + w[i - 7] + s1;
				}
				uint a = state[0], b = state[1], c = state[2], d = state[3], e = state[4], f = state[5], g = state[6], h = state[7];
				for (int i = 0; i < 64; i++) {
					uint t1 = h + (R(e, 6) ^ R(e, 11) ^ R(e, 25)) + ((e & f) ^ (~e & g)) + K[i] + w[i];
					uint t2 = (R(a, 2) ^ R(a, 13) ^ R(a, 22)) + ((a & b) ^ (a & c) ^ (b & c));
					h = g; g = f; f = e; e = d + t1; d = c; c = b; b = a; a = t1 + t2;
				}
				// The round results are added into the chaining state, which carries them to the
				// next block or to HashFinal.
				state[0] += a; state[1] += b; state[2] += c; state[3] += d;
				state[4] += e; state[5] += f; state[6] += g; state[7] += h;
			}
		}
	}
}
