using System;
using System.Globalization;
using System.Security.Cryptography;

namespace alviVia {
	/// <summary>
	/// Crypto factory of the async engine (static): F gives a hash by name ("SHA1", "sha256",
	/// "SHA-512", "md5" ...; ox names them), L the value of a hash whose final block has been
	/// transformed (or sets an HMAC key), E a hash's size in bits, q an HMAC by name ("HMACSHA256",
	/// "hmacsha1" ...; tP), n a block cipher by name ("aes", "aes128-cbc", "aes-gcm", "3des", "des",
	/// "rc2") with its mode (C), padding (Y), key size (d / D) and block size (o; j / w of a
	/// transform), j the random number generator, rx / rr / g random bytes; F with five arguments
	/// derives a key from an ECDH secret, US / UO write and read a DER ECDSA signature. The .NET
	/// classes do the work (BouncyCastle for HMAC and DER).
	/// </summary>
	internal static partial class dL {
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
					return new Ecdh();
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

		/// <summary>A new HMAC (tP) of the named algorithm ("HMACSHA1", "hmacsha256", "HMACMD5", "HMACSHA224" ...).</summary>
		public static KeyedHashAlgorithm q(string algorithm) {
			try {
				return new tP(algorithm.ToUpper(CultureInfo.InvariantCulture));
			}
			catch (Exception) {
				throw new Jqo(702, "Could not create MAC algorithm: " + algorithm + ".");
			}
		}

		/// <summary>The HMAC (q) of data under key, e.g. k("hmacsha1", password, block) for PBKDF2 (Pbkdf2).</summary>
		public static byte[] k(string algorithm, byte[] key, byte[] data) {
			KeyedHashAlgorithm mac = q(algorithm);
			L(mac, key);
			return mac.ComputeHash(data);
		}

		private static readonly string[] KdfHashes = { "SHA1", "SHA224", "SHA256", "SHA384", "SHA512", "RIPEMD160" };

		/// <summary>
		/// A shared secret z put through a key derivation method: 0-5 the hash of prepend || z ||
		/// append, 6-11 its HMAC keyed with hmacKey (z when that is empty), with SHA1, SHA224, SHA256,
		/// SHA384, SHA512 and RIPEMD160 in that order.
		/// </summary>
		public static byte[] F(int method, byte[] prepend, byte[] z, byte[] append, byte[] hmacKey) {
			if (method < 0 || method > 11) throw new Jqo(101, "Invalid key derivation method: " + method + ".");
			string name = KdfHashes[method % 6];
			HashAlgorithm hash;
			if (method >= 6) hash = q("HMAC" + name);
			else if (name == "RIPEMD160") hash = RIPEMD160.Create();
			else hash = F(name);
			if (method >= 6) ((tP)hash).H(hmacKey == null || hmacKey.Length == 0 ? z : hmacKey);
			foreach (byte[] part in new[] { prepend, z }) {
				if (part != null) hash.TransformBlock(part, 0, part.Length, null, 0);
			}
			hash.TransformFinalBlock(append ?? new byte[0], 0, append == null ? 0 : append.Length);
			return L(hash);
		}

		/// <summary>An ECDSA signature's r and s (big-endian) as DER: SEQUENCE { INTEGER r, INTEGER s }.</summary>
		public static byte[] US(byte[] r, byte[] s) {
			return new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, r)),
				new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, s))).GetDerEncoded();
		}

		/// <summary>
		/// Reads a DER ECDSA signature (as US writes it) into r (d) and s (w); false, with signature
		/// left alone, when it is not exactly that encoding (a raw r || s).
		/// </summary>
		public static bool UO(byte[] signature, wC result) {
			try {
				Org.BouncyCastle.Asn1.Asn1Sequence sequence = Org.BouncyCastle.Asn1.Asn1Sequence.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(signature));
				if (sequence.Count != 2) return false;
				Org.BouncyCastle.Math.BigInteger r = Org.BouncyCastle.Asn1.DerInteger.GetInstance(sequence[0]).Value;
				Org.BouncyCastle.Math.BigInteger s = Org.BouncyCastle.Asn1.DerInteger.GetInstance(sequence[1]).Value;
				if (r.SignValue < 0 || s.SignValue < 0 || !Org.BouncyCastle.Utilities.Arrays.AreEqual(sequence.GetDerEncoded(), signature)) return false;
				result.d = r.ToByteArrayUnsigned();
				result.w = s.ToByteArrayUnsigned();
				return true;
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// A new block cipher of the named algorithm: AES (also "aes128-cbc" and the like), AES-GCM
		/// (wu: "aes-gcm", "aes256-gcm" ...), triple DES, DES or RC2.
		/// </summary>
		public static SymmetricAlgorithm n(string algorithm) {
			string name = algorithm.ToLower(CultureInfo.InvariantCulture);
			if (name.StartsWith("aes", StringComparison.Ordinal) && name.IndexOf("gcm", StringComparison.Ordinal) >= 0) {
				return new wu();
			}
			if (name.StartsWith("aes", StringComparison.Ordinal) && name.IndexOf("gcm", StringComparison.Ordinal) < 0 || name.StartsWith("rijndael", StringComparison.Ordinal)) {
				return new Cipher(Aes.Create());
			}
			if (name.StartsWith("3des", StringComparison.Ordinal) || name.StartsWith("tripledes", StringComparison.Ordinal) || name.StartsWith("des-ede3", StringComparison.Ordinal)) {
				return new Cipher(TripleDES.Create());
			}
			if (name.StartsWith("des", StringComparison.Ordinal)) {
				return new Cipher(DES.Create());
			}
			if (name.StartsWith("chacha20", StringComparison.Ordinal)) {
				return new dB();
			}
			if (name.StartsWith("rc2", StringComparison.Ordinal)) {
				return new Cipher(RC2.Create());
			}
			throw new Jqo(702, "Could not create symmetric algorithm: " + algorithm + ".");
		}

		/// <summary>
		/// A .NET block cipher whose decryptor hands out every whole block it is given, as the
		/// engine's streaming callers (dr) count on; the .NET decryptor keeps the last block back
		/// while padding is on, so here it runs without padding and the final block is unpadded.
		/// </summary>
		private sealed class Cipher : SymmetricAlgorithm {
			private readonly SymmetricAlgorithm inner;

			public Cipher(SymmetricAlgorithm inner) {
				this.inner = inner;
				LegalBlockSizesValue = inner.LegalBlockSizes;
				LegalKeySizesValue = inner.LegalKeySizes;
				BlockSizeValue = inner.BlockSize;
				KeySizeValue = inner.KeySize;
				FeedbackSizeValue = inner.FeedbackSize;
				ModeValue = inner.Mode;
				PaddingValue = inner.Padding;
			}

			private SymmetricAlgorithm Inner(PaddingMode padding) {
				inner.BlockSize = BlockSize;
				inner.Mode = Mode;
				inner.Padding = padding;
				inner.FeedbackSize = FeedbackSize;
				return inner;
			}

			public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
				return Inner(Padding).CreateEncryptor(rgbKey, rgbIV);
			}

			public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
				ICryptoTransform transform = Inner(PaddingMode.None).CreateDecryptor(rgbKey, rgbIV);
				return Padding == PaddingMode.None || Padding == PaddingMode.Zeros ? transform : new Unpadding(transform, Padding == PaddingMode.PKCS7);
			}

			public override void GenerateKey() {
				KeyValue = rx(KeySizeValue / 8);
			}

			public override void GenerateIV() {
				IVValue = rx(BlockSizeValue / 8);
			}
		}

		/// <summary>A decryptor without padding whose final block loses the padding its last byte counts.</summary>
		private sealed class Unpadding : ICryptoTransform {
			private readonly ICryptoTransform inner;
			private readonly bool pkcs7;

			public Unpadding(ICryptoTransform inner, bool pkcs7) {
				this.inner = inner;
				this.pkcs7 = pkcs7;
			}

			public int InputBlockSize { get { return inner.InputBlockSize; } }
			public int OutputBlockSize { get { return inner.OutputBlockSize; } }
			public bool CanTransformMultipleBlocks { get { return inner.CanTransformMultipleBlocks; } }
			public bool CanReuseTransform { get { return false; } }

			public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
				return inner.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}

			public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
				byte[] block = inner.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
				int pad = block.Length == 0 ? 0 : block[block.Length - 1];
				bool bad = pad < 1 || pad > InputBlockSize || pad > block.Length;
				for (int i = 1; pkcs7 && !bad && i < pad; i++) bad = block[block.Length - 1 - i] != pad;
				if (bad) throw new CryptographicException("Padding is invalid and cannot be removed.");
				byte[] plain = new byte[block.Length - pad];
				Buffer.BlockCopy(block, 0, plain, 0, plain.Length);
				return plain;
			}

			public void Dispose() {
				inner.Dispose();
			}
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

		/// <summary>
		/// Signs a digest made with hashName: an EC key (dv) gives a DER ECDSA signature; an RSA key (RSAParameters)
		/// a PSS (MGF1 hash, salt length; -1 the hash length) or PKCS#1 v1.5 signature, of a DigestInfo unless
		/// wrapDigestInfo is false, then of the bare digest.
		/// </summary>
		public static byte[] v(object key, byte[] digest, string hashName, bool pss, string mgf1Hash, int saltLength, bool ec, bool wrapDigestInfo) {
			xe signer = new xe();
			if (ec) {
				signer.Y((dv)key);
				return signer.R(digest, 1);
			}
			RSAParameters parameters = (RSAParameters)key;
			if (pss || wrapDigestInfo) {
				signer.M(parameters);
				return signer.f(digest, hashName, pss, mgf1Hash, saltLength);
			}
			Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding raw = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine());
			raw.Init(true, Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(parameters).Private);
			return raw.ProcessBlock(digest, 0, digest.Length);
		}

		/// <summary>Decrypts a content key with an RSA private key (RSAParameters): OAEP (label, hash, MGF1 hash) or PKCS#1 v1.5.</summary>
		public static byte[] o(object privateKey, byte[] data, bool oaep, byte[] label, string hashName, string mgf1Hash) {
			if (!(privateKey is RSAParameters)) throw new Jqo(10194, "Only RSA key transport is supported.");
			xe rsa = new xe();
			rsa.M((RSAParameters)privateKey);
			return rsa.d(data, oaep, label, hashName, mgf1Hash);
		}
	}
}
