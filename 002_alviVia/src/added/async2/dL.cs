using System;
using System.Globalization;
using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// Crypto factory of the async engine (static): F gives a hash by name ("SHA1", "sha256",
	/// "SHA-512", "md5" ...; ox names them), L the value of a hash whose final block has been
	/// transformed (or sets an HMAC key), E a hash's size in bits, q an HMAC by name ("HMACSHA256",
	/// "hmacsha1" ...), n a block cipher by name ("aes", "aes128-cbc", "3des", "des", "rc2") with
	/// its mode (C), padding (Y), key size (d / D) and block size (o; j / w of a transform), j the
	/// random number generator, rx / rr / g random bytes. The .NET classes do the work.
	/// </summary>
	internal static class dL {
		/// <summary>A new hash of the named algorithm.</summary>
		public static HashAlgorithm F(string algorithm) {
			return ox.Create(algorithm);
		}

		/// <summary>The value of a finished hash (after TransformFinalBlock).</summary>
		public static byte[] L(HashAlgorithm hash) {
			return hash.Hash;
		}

		/// <summary>Sets the key of an HMAC.</summary>
		public static void L(KeyedHashAlgorithm mac, byte[] key) {
			mac.Key = key;
		}

		/// <summary>The size of a hash's value, in bits.</summary>
		public static int E(HashAlgorithm hash) {
			return hash.HashSize;
		}

		/// <summary>An asymmetric algorithm by name: ElGamal (gu) or ECDH.</summary>
		public static AsymmetricAlgorithm t(string algorithm) {
			switch ((algorithm ?? "").ToLowerInvariant()) {
				case "elgamal":
					return new gu();
				case "ecdh":
					return ECDiffieHellman.Create();
			}
			throw new Jqo(702, "Could not create asymmetric algorithm: " + algorithm + ".");
		}

		/// <summary>The unsigned big-endian bytes of a big integer (its sign byte dropped).</summary>
		public static byte[] rG(L value) {
			byte[] bytes = value.V();
			if (bytes.Length > 1 && bytes[0] == 0) {
				byte[] unsigned = new byte[bytes.Length - 1];
				Array.Copy(bytes, 1, unsigned, 0, unsigned.Length);
				return unsigned;
			}
			return bytes;
		}

		/// <summary>
		/// Brings RSA key parameters to the lengths the .NET RSA classes take (modulus and exponent
		/// without leading zeros, D as long as the modulus, the CRT values half as long); JzP.cz does it.
		/// </summary>
		public static void rD(ref RSAParameters parameters) {
			JzP.cz(ref parameters);
		}

		/// <summary>Brings DSA key parameters to the lengths the .NET DSA classes take (JzP.cM).</summary>
		public static void ry(ref DSAParameters parameters) {
			JzP.cM(ref parameters);
		}

		/// <summary>A new HMAC of the named algorithm ("HMACSHA1", "hmacsha256", "HMACMD5" ...).</summary>
		public static KeyedHashAlgorithm q(string algorithm) {
			KeyedHashAlgorithm mac = null;
			try {
				mac = KeyedHashAlgorithm.Create(algorithm.ToUpper(CultureInfo.InvariantCulture));
			}
			catch (Exception) {
			}
			if (mac == null) {
				throw new Jqo(702, "Could not create MAC algorithm: " + algorithm + ".");
			}
			return mac;
		}

		/// <summary>
		/// A new block cipher of the named algorithm: AES (also "aes128-cbc" and the like), triple
		/// DES, DES or RC2.
		/// </summary>
		public static SymmetricAlgorithm n(string algorithm) {
			string name = algorithm.ToLower(CultureInfo.InvariantCulture);
			if (name.StartsWith("aes", StringComparison.Ordinal) && name.IndexOf("gcm", StringComparison.Ordinal) < 0 || name.StartsWith("rijndael", StringComparison.Ordinal)) {
				return Aes.Create();
			}
			if (name.StartsWith("3des", StringComparison.Ordinal) || name.StartsWith("tripledes", StringComparison.Ordinal) || name.StartsWith("des-ede3", StringComparison.Ordinal)) {
				return TripleDES.Create();
			}
			if (name.StartsWith("des", StringComparison.Ordinal)) {
				return DES.Create();
			}
			if (name.StartsWith("rc2", StringComparison.Ordinal)) {
				return RC2.Create();
			}
			throw new Jqo(702, "Could not create symmetric algorithm: " + algorithm + ".");
		}

		/// <summary>Sets the cipher mode of a block cipher.</summary>
		public static void C(SymmetricAlgorithm algorithm, CipherMode mode) {
			algorithm.Mode = mode;
		}

		/// <summary>Sets the padding of a block cipher.</summary>
		public static void Y(SymmetricAlgorithm algorithm, PaddingMode padding) {
			algorithm.Padding = padding;
		}

		/// <summary>Sets the key size of a block cipher, in bits.</summary>
		public static void d(SymmetricAlgorithm algorithm, int bits) {
			algorithm.KeySize = bits;
		}

		/// <summary>The key size of a block cipher, in bits.</summary>
		public static int D(SymmetricAlgorithm algorithm) {
			return algorithm.KeySize;
		}

		/// <summary>The block size of a block cipher, in bits.</summary>
		public static int o(SymmetricAlgorithm algorithm) {
			return algorithm.BlockSize;
		}

		/// <summary>The block size of a cipher transform, in bytes.</summary>
		public static int j(ICryptoTransform transform) {
			return transform.InputBlockSize;
		}

		/// <summary>The block size of a cipher transform, in bytes.</summary>
		public static int w(ICryptoTransform transform) {
			return transform.InputBlockSize;
		}

		/// <summary>The cryptographic random number generator.</summary>
		public static RandomNumberGenerator j() {
			return RandomNumberGenerator.Create();
		}

		/// <summary>count cryptographically random bytes.</summary>
		public static byte[] rx(int count) {
			byte[] data = new byte[count];
			rr(data);
			return data;
		}

		/// <summary>Fills count bytes of data from offset with cryptographically random bytes.</summary>
		public static void g(byte[] data, int offset, int count) {
			byte[] random = rx(count);
			Buffer.BlockCopy(random, 0, data, offset, count);
		}

		/// <summary>Fills data with cryptographically random bytes.</summary>
		public static void rr(byte[] data) {
			using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
				random.GetBytes(data);
			}
		}
	}
}
