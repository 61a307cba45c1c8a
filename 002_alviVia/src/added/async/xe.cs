using System;
using System.IO;
using System.Security.Cryptography;

namespace alviVia
{
    /// <summary>
    /// The async engine's crypto provider (twin of the sync eJf). One object does one job, chosen by
    /// how it is set up: a symmetric cipher (s: name, key, IV, decrypting, mode, padding, platform
    /// flag, "Name=value," overrides; P encrypts and S decrypts, chunk by chunk until the final call;
    /// L, Y and E do AES-GCM), a hash (M picks it by name, x feeds it, P gives the digest, z copies
    /// it), an RSA key (M or B: n signs, i verifies, w encrypts, g decrypts; PKCS#1 v1.5; f / S sign and
    /// verify with PSS too, j / d encrypt and decrypt with OAEP too), a DSA key (S:
    /// f signs, D verifies; r||s) or an EC key (Y or p: q / o / R sign, V / u verify for ECDSA / Ed25519; w / n EdDSA with
    /// context or prehash; Y / l derive an ECDH secret).
    /// The statics answer what a cipher name allows (Jd block size, Jw default key size, Gw/GM valid
    /// sizes), make keys (L RSA, C DSA, a EC), give random bytes (JP) and derive keys with PBKDF2 (n).
    /// Block transforms, RSA, DSA and hashes are handed on to .NET (AES, Rijndael, DES, TripleDES,
    /// RC2; CAST5, Blowfish, Twofish and IDEA to BouncyCastle's engines); the chaining modes (CBC, ECB, OFB, full-block CFB as OpenPGP uses it, CTR), the
    /// paddings, RC4 and GCM are done here on top of them; the EC parts go to BouncyCastle.
    /// </summary>
    internal partial class xe
    {
        // ---- what a name allows ----

        private static string Norm(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant().Replace("-", "").Replace("_", "");
            switch (n)
            {
                case "tripledes": case "3des": case "des3": case "desede": return "3des";
                case "aes": case "aes128": case "aes192": case "aes256": return "aes";
                case "aesgcm": return "aesgcm";
                default: return n;
            }
        }

        private static SymmetricAlgorithm Create(string name, bool platform)
        {
            switch (Norm(name))
            {
                case "aes":
                case "aesgcm":
                    return platform ? (SymmetricAlgorithm)new AesCryptoServiceProvider() : new AesManaged();
                case "rijndael": return new RijndaelManaged();
                case "des": return new DESCryptoServiceProvider();
                case "3des": return new TripleDESCryptoServiceProvider();
                case "rc2": return new RC2CryptoServiceProvider();
                case "cast5": return new EngineAlgorithm(() => new Org.BouncyCastle.Crypto.Engines.Cast5Engine(), 64, 128, 40, 128, 8);
                case "blowfish": return new EngineAlgorithm(() => new Org.BouncyCastle.Crypto.Engines.BlowfishEngine(), 64, 128, 32, 448, 8);
                case "twofish": return new EngineAlgorithm(() => new Org.BouncyCastle.Crypto.Engines.TwofishEngine(), 128, 256, 128, 256, 64);
                case "idea": return new EngineAlgorithm(() => new Org.BouncyCastle.Crypto.Engines.IdeaEngine(), 64, 128, 128, 128, 0);
                default: return null;
            }
        }

        /// <summary>
        /// An OpenPGP block cipher that .NET lacks (CAST5, the default of secret-key packets,
        /// Blowfish, Twofish, IDEA) as a SymmetricAlgorithm whose block transform is BouncyCastle's
        /// engine; the modes are done here as for the others.
        /// </summary>
        private sealed class EngineAlgorithm : SymmetricAlgorithm
        {
            private readonly Func<Org.BouncyCastle.Crypto.IBlockCipher> engine;

            public EngineAlgorithm(Func<Org.BouncyCastle.Crypto.IBlockCipher> engine, int blockBits, int keyBits, int minKey, int maxKey, int step)
            {
                this.engine = engine;
                LegalBlockSizesValue = new[] { new KeySizes(blockBits, blockBits, 0) };
                LegalKeySizesValue = new[] { new KeySizes(minKey, maxKey, step) };
                BlockSizeValue = blockBits;
                KeySizeValue = keyBits;
            }

            public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) { return new EngineTransform(engine(), key, true); }
            public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) { return new EngineTransform(engine(), key, false); }
            public override void GenerateKey() { KeyValue = JP(KeySizeValue / 8); }
            public override void GenerateIV() { IVValue = new byte[BlockSizeValue / 8]; }
        }

        private sealed class EngineTransform : ICryptoTransform
        {
            private readonly Org.BouncyCastle.Crypto.IBlockCipher cipher;

            public EngineTransform(Org.BouncyCastle.Crypto.IBlockCipher cipher, byte[] key, bool encrypt)
            {
                this.cipher = cipher;
                cipher.Init(encrypt, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
            }

            public int InputBlockSize { get { return cipher.GetBlockSize(); } }
            public int OutputBlockSize { get { return cipher.GetBlockSize(); } }
            public bool CanTransformMultipleBlocks { get { return true; } }
            public bool CanReuseTransform { get { return true; } }

            public int TransformBlock(byte[] input, int offset, int count, byte[] output, int outputOffset)
            {
                for (int done = 0; done < count; done += cipher.GetBlockSize())
                    cipher.ProcessBlock(input, offset + done, output, outputOffset + done);
                return count;
            }

            public byte[] TransformFinalBlock(byte[] input, int offset, int count)
            {
                byte[] output = new byte[count];
                TransformBlock(input, offset, count, output, 0);
                return output;
            }

            public void Dispose() { }
        }

        private static SymmetricAlgorithm Known(string name)
        {
            SymmetricAlgorithm algorithm = Create(name, false);
            if (algorithm == null && Norm(name) != "rc4") throw new Jqo(101, "Unsupported algorithm: " + name + ".");
            return algorithm;
        }

        /// <summary>The algorithm's block size in bits (8 for the stream cipher RC4).</summary>
        public static int Jd(string name)
        {
            using (SymmetricAlgorithm algorithm = Known(name))
                return algorithm == null ? 8 : algorithm.BlockSize;
        }

        /// <summary>The algorithm's default key size in bits.</summary>
        public static int Jw(string name)
        {
            switch (Norm(name))
            {
                case "aes": case "aesgcm": case "rijndael": return 256;
                case "des": return 64;
                case "3des": return 192;
                case "rc2": case "rc4": return 128;
                default: throw new Jqo(101, "Unsupported algorithm: " + name + ".");
            }
        }

        /// <summary>Whether the key size (bits) is valid for the algorithm.</summary>
        public static bool Gw(string name, int keySize)
        {
            using (SymmetricAlgorithm algorithm = Known(name))
                return algorithm == null ? keySize >= 40 && keySize <= 2048 && keySize % 8 == 0 : algorithm.ValidKeySize(keySize);
        }

        /// <summary>Whether the block size (bits) is valid for the algorithm.</summary>
        public static bool GM(string name, int blockSize)
        {
            using (SymmetricAlgorithm algorithm = Known(name))
            {
                if (algorithm == null) return blockSize == 8;
                foreach (KeySizes sizes in algorithm.LegalBlockSizes)
                {
                    for (int size = sizes.MinSize; size <= sizes.MaxSize; size += Math.Max(sizes.SkipSize, 1))
                    {
                        if (size == blockSize) return true;
                        if (sizes.SkipSize == 0) break;
                    }
                }
                return false;
            }
        }

        private static readonly RandomNumberGenerator Random = RandomNumberGenerator.Create();

        /// <summary>count cryptographically random bytes.</summary>
        public static byte[] JP(int count)
        {
            byte[] bytes = new byte[Math.Max(count, 0)];
            Random.GetBytes(bytes);
            return bytes;
        }

        /// <summary>PBKDF2 (RFC 2898) with the HMAC the name gives ("HMAC-SHA256", "HMACSHA1", ...): length bytes.</summary>
        public static byte[] n(string hmacName, byte[] password, byte[] salt, int iterations, int length)
        {
            string hash = Norm(hmacName).Replace("hmac", "");
            HashAlgorithmName hashName;
            switch (hash)
            {
                case "": case "sha1": hashName = HashAlgorithmName.SHA1; break;
                case "sha256": hashName = HashAlgorithmName.SHA256; break;
                case "sha384": hashName = HashAlgorithmName.SHA384; break;
                case "sha512": hashName = HashAlgorithmName.SHA512; break;
                case "md5": hashName = HashAlgorithmName.MD5; break;
                default: throw new Jqo(101, "Unsupported key derivation algorithm: " + hmacName + ".");
            }
            // Rfc2898DeriveBytes wants a salt of at least 8 bytes; an empty salt is zero-padded alike for every run.
            byte[] s = salt == null || salt.Length == 0 ? new byte[8] : salt;
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password ?? new byte[0], s, Math.Max(iterations, 1), hashName))
                return kdf.GetBytes(length);
        }

        // ---- symmetric cipher ----

        private string cipherName;
        private ICryptoTransform block;     // the raw block encryption (ECB, no padding)
        private ICryptoTransform unblock;   // the raw block decryption (ECB, no padding)
        private int blockBytes;
        private CipherMode mode;
        private PaddingMode padding;
        private byte[] register;            // CBC/CFB/OFB feedback, CTR counter
        private byte[] keystream;           // OFB/CTR/CFB pending key stream, RC4 state
        private int keystreamUsed;
        private readonly MemoryStream pending = new MemoryStream();
        private byte[] rc4;
        private int rc4i, rc4j;

        /// <summary>
        /// Sets up the cipher. decrypting says which way the object will mostly go (P encrypts and S
        /// decrypts whatever it says); flags 1 asks for the platform AES; overrides may set
        /// "BlockSize=n," for Rijndael.
        /// </summary>
        public void s(string name, byte[] key, byte[] iv, bool decrypting, CipherMode cipherMode, PaddingMode paddingMode, int flags, string overrides)
        {
            cipherName = Norm(name);
            mode = cipherMode;
            padding = paddingMode;
            pending.SetLength(0);
            keystream = null;
            keystreamUsed = 0;
            if (cipherName == "rc4")
            {
                InitRc4(key);
                blockBytes = 1;
                return;
            }
            if (overrides != null && overrides.IndexOf("AESXTS", StringComparison.OrdinalIgnoreCase) >= 0)
                throw new Jqo(101, "The XTS cipher mode is not supported.");
            SymmetricAlgorithm algorithm = Create(name, flags == 1);
            if (algorithm == null) throw new Jqo(101, "Unsupported algorithm: " + name + ".");
            int blockSize = Override(overrides, "BlockSize");
            if (blockSize > 0) algorithm.BlockSize = blockSize;
            if ((int)cipherMode == 5) throw new Jqo(101, "The CTS cipher mode is not supported.");
            if ((int)cipherMode < 0 || (int)cipherMode > 5) throw new Jqo(101, "Invalid CipherMode.");
            blockBytes = algorithm.BlockSize / 8;
            algorithm.Mode = CipherMode.ECB;
            algorithm.Padding = PaddingMode.None;
            algorithm.Key = key;
            algorithm.IV = new byte[blockBytes];
            block = algorithm.CreateEncryptor();
            unblock = algorithm.CreateDecryptor();
            register = new byte[blockBytes];
            if (iv != null) Array.Copy(iv, register, Math.Min(iv.Length, blockBytes));
        }

        private static int Override(string overrides, string name)
        {
            if (string.IsNullOrEmpty(overrides)) return 0;
            foreach (string part in overrides.Split(','))
            {
                int eq = part.IndexOf('=');
                int value;
                if (eq > 0 && part.Substring(0, eq).Trim().Equals(name, StringComparison.OrdinalIgnoreCase) && int.TryParse(part.Substring(eq + 1).Trim(), out value))
                    return value;
            }
            return 0;
        }

        /// <summary>Encrypts length bytes; until the final call only whole blocks come out.</summary>
        public byte[] P(byte[] data, int offset, int length, bool final)
        {
            return Process(data, offset, length, final, true);
        }

        /// <summary>Decrypts length bytes; until the final call only whole blocks come out.</summary>
        public byte[] S(byte[] data, int offset, int length, bool final)
        {
            return Process(data, offset, length, final, false);
        }

        private bool Stream()
        {
            return cipherName == "rc4" || mode == CipherMode.CFB || mode == CipherMode.OFB || (int)mode == 0;
        }

        private byte[] Process(byte[] data, int offset, int length, bool final, bool encrypt)
        {
            if (cipherName == null) throw new Jqo(101, "The cipher is not set up.");
            if (Stream())
            {
                byte[] output = new byte[length];
                for (int i = 0; i < length; i++) output[i] = StreamByte(data[offset + i], encrypt);
                return output;
            }
            pending.Write(data, offset, length);
            byte[] all = pending.ToArray();
            int usable = all.Length - all.Length % blockBytes;
            // Decrypting with padding keeps the last whole block back until the final call removes the padding.
            if (!final && !encrypt && padding != PaddingMode.None && usable == all.Length && usable > 0) usable -= blockBytes;
            byte[] work;
            if (final)
            {
                if (encrypt) work = Pad(all);
                else
                {
                    if (all.Length % blockBytes != 0) throw new Jqo(105, "The data to decrypt is not a whole number of blocks.");
                    work = all;
                }
                pending.SetLength(0);
            }
            else
            {
                work = new byte[usable];
                Array.Copy(all, work, usable);
                pending.SetLength(0);
                pending.Write(all, usable, all.Length - usable);
            }
            byte[] result = new byte[work.Length];
            for (int at = 0; at < work.Length; at += blockBytes) Block(work, at, result, encrypt);
            return final && !encrypt ? Unpad(result) : result;
        }

        private void Block(byte[] input, int at, byte[] output, bool encrypt)
        {
            byte[] one = new byte[blockBytes];
            Array.Copy(input, at, one, 0, blockBytes);
            if (mode == CipherMode.CBC)
            {
                if (encrypt)
                {
                    for (int i = 0; i < blockBytes; i++) one[i] ^= register[i];
                    byte[] c = Transform(block, one);
                    Array.Copy(c, 0, output, at, blockBytes);
                    register = c;
                }
                else
                {
                    byte[] p = Transform(unblock, one);
                    for (int i = 0; i < blockBytes; i++) output[at + i] = (byte)(p[i] ^ register[i]);
                    register = one;
                }
            }
            else
            {
                Array.Copy(Transform(encrypt ? block : unblock, one), 0, output, at, blockBytes);
            }
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] input)
        {
            byte[] output = new byte[input.Length];
            transform.TransformBlock(input, 0, input.Length, output, 0);
            return output;
        }

        /// <summary>One byte through a stream mode: RC4, OFB, CTR or full-block CFB.</summary>
        private byte StreamByte(byte input, bool encrypt)
        {
            if (cipherName == "rc4")
            {
                rc4i = (rc4i + 1) & 0xFF;
                rc4j = (rc4j + rc4[rc4i]) & 0xFF;
                byte t = rc4[rc4i]; rc4[rc4i] = rc4[rc4j]; rc4[rc4j] = t;
                return (byte)(input ^ rc4[(rc4[rc4i] + rc4[rc4j]) & 0xFF]);
            }
            if (keystream == null || keystreamUsed == blockBytes)
            {
                keystream = Transform(block, register);
                keystreamUsed = 0;
                if (mode == CipherMode.OFB) register = (byte[])keystream.Clone();
                else if ((int)mode == 0)
                {
                    for (int i = blockBytes - 1; i >= 0; i--) if (++register[i] != 0) break;
                }
            }
            byte output = (byte)(input ^ keystream[keystreamUsed]);
            if (mode == CipherMode.CFB) register[keystreamUsed] = encrypt ? output : input;
            keystreamUsed++;
            return output;
        }

        private void InitRc4(byte[] key)
        {
            rc4 = new byte[256];
            for (int i = 0; i < 256; i++) rc4[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + rc4[i] + key[i % key.Length]) & 0xFF;
                byte t = rc4[i]; rc4[i] = rc4[j]; rc4[j] = t;
            }
            rc4i = rc4j = 0;
        }

        private byte[] Pad(byte[] data)
        {
            int fill = blockBytes - data.Length % blockBytes;
            if (padding == PaddingMode.None)
            {
                if (data.Length % blockBytes != 0) throw new Jqo(105, "The data is not a whole number of blocks and no padding is set.");
                return data;
            }
            if (padding == PaddingMode.Zeros && fill == blockBytes) return data;
            byte[] padded = new byte[data.Length + fill];
            Array.Copy(data, padded, data.Length);
            if (padding == PaddingMode.PKCS7) for (int i = data.Length; i < padded.Length; i++) padded[i] = (byte)fill;
            else if (padding == PaddingMode.ANSIX923) padded[padded.Length - 1] = (byte)fill;
            else if (padding == PaddingMode.ISO10126)
            {
                byte[] random = JP(fill);
                Array.Copy(random, 0, padded, data.Length, fill);
                padded[padded.Length - 1] = (byte)fill;
            }
            return padded;
        }

        private byte[] Unpad(byte[] data)
        {
            if (padding == PaddingMode.None || padding == PaddingMode.Zeros || data.Length == 0) return data;
            int fill = data[data.Length - 1];
            if (fill < 1 || fill > blockBytes || fill > data.Length) throw new Jqo(105, "Padding is invalid and cannot be removed.");
            if (padding == PaddingMode.PKCS7)
                for (int i = data.Length - fill; i < data.Length; i++) if (data[i] != fill) throw new Jqo(105, "Padding is invalid and cannot be removed.");
            byte[] result = new byte[data.Length - fill];
            Array.Copy(data, result, result.Length);
            return result;
        }

        // ---- AES-GCM (NIST SP 800-38D) ----

        private byte[] gcmIv, gcmAad = new byte[0];
        private int gcmTagBytes = 16;

        /// <summary>Sets the GCM nonce, the tag length in bytes (0: no tag) and the additional authenticated data.</summary>
        public void L(byte[] iv, int tagBytes, byte[] aad)
        {
            gcmIv = iv ?? new byte[0];
            gcmTagBytes = tagBytes;
            gcmAad = aad ?? new byte[0];
            pending.SetLength(0);
        }

        /// <summary>GCM encryption: the data is gathered; the final call gives the ciphertext and then the tag.</summary>
        public byte[] Y(byte[] data, int offset, int length, bool final)
        {
            pending.Write(data, offset, length);
            if (!final) return new byte[0];
            byte[] plain = pending.ToArray();
            pending.SetLength(0);
            byte[] cipher = Gctr(plain);
            byte[] tag = Tag(cipher);
            byte[] result = new byte[cipher.Length + gcmTagBytes];
            Array.Copy(cipher, result, cipher.Length);
            Array.Copy(tag, 0, result, cipher.Length, gcmTagBytes);
            return result;
        }

        /// <summary>GCM decryption: the data (ending with the tag) is gathered; the final call checks the tag and gives the plaintext.</summary>
        public byte[] E(byte[] data, int offset, int length, bool final)
        {
            pending.Write(data, offset, length);
            if (!final) return new byte[0];
            byte[] all = pending.ToArray();
            pending.SetLength(0);
            if (all.Length < gcmTagBytes) throw new Jqo(128, "No AuthTag found!");
            byte[] cipher = new byte[all.Length - gcmTagBytes];
            Array.Copy(all, cipher, cipher.Length);
            byte[] tag = Tag(cipher);
            int diff = 0;
            for (int i = 0; i < gcmTagBytes; i++) diff |= tag[i] ^ all[cipher.Length + i];
            if (diff != 0) throw new Jqo(129, "The authentication tag does not match: the data or the key is wrong.");
            return Gctr(cipher);
        }

        private byte[] H()
        {
            return Transform(block, new byte[16]);
        }

        private byte[] J0()
        {
            if (gcmIv.Length == 12)
            {
                byte[] j = new byte[16];
                Array.Copy(gcmIv, j, 12);
                j[15] = 1;
                return j;
            }
            return Ghash(H(), new byte[0], gcmIv);
        }

        private byte[] Gctr(byte[] input)
        {
            byte[] counter = J0();
            byte[] output = new byte[input.Length];
            for (int at = 0; at < input.Length; at += 16)
            {
                for (int i = 15; i >= 12; i--) if (++counter[i] != 0) break;
                byte[] stream = Transform(block, counter);
                for (int i = 0; i < 16 && at + i < input.Length; i++) output[at + i] = (byte)(input[at + i] ^ stream[i]);
            }
            return output;
        }

        private byte[] Tag(byte[] cipher)
        {
            byte[] s = Ghash(H(), gcmAad, cipher);
            byte[] e = Transform(block, J0());
            for (int i = 0; i < 16; i++) s[i] ^= e[i];
            return s;
        }

        /// <summary>GHASH over A and C, each zero-padded to 16 bytes, then their bit lengths.</summary>
        private static byte[] Ghash(byte[] h, byte[] a, byte[] c)
        {
            byte[] y = new byte[16];
            foreach (byte[] part in new[] { a, c })
            {
                for (int at = 0; at < part.Length; at += 16)
                {
                    for (int i = 0; i < 16 && at + i < part.Length; i++) y[i] ^= part[at + i];
                    y = Multiply(y, h);
                }
            }
            byte[] lengths = new byte[16];
            long aBits = (long)a.Length * 8, cBits = (long)c.Length * 8;
            for (int i = 0; i < 8; i++)
            {
                lengths[7 - i] = (byte)(aBits >> (8 * i));
                lengths[15 - i] = (byte)(cBits >> (8 * i));
            }
            for (int i = 0; i < 16; i++) y[i] ^= lengths[i];
            return Multiply(y, h);
        }

        private static byte[] Multiply(byte[] x, byte[] y)
        {
            byte[] z = new byte[16];
            byte[] v = (byte[])y.Clone();
            for (int i = 0; i < 128; i++)
            {
                if ((x[i / 8] & (0x80 >> (i % 8))) != 0) for (int k = 0; k < 16; k++) z[k] ^= v[k];
                bool lsb = (v[15] & 1) != 0;
                for (int k = 15; k > 0; k--) v[k] = (byte)((v[k] >> 1) | (v[k - 1] << 7));
                v[0] >>= 1;
                if (lsb) v[0] ^= 0xE1;
            }
            return z;
        }

        // ---- RSA and DSA (handed on to .NET) ----

        private RSACryptoServiceProvider rsa;
        private DSACryptoServiceProvider dsa;

        /// <summary>A new RSA key pair of the given size (bits), private parts included.</summary>
        public static RSAParameters L(int bits)
        {
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(bits))
                return key.ExportParameters(true);
        }

        /// <summary>A new DSA key pair of the given size (bits), private parts included.</summary>
        public static DSAParameters C(int bits)
        {
            using (DSACryptoServiceProvider key = new DSACryptoServiceProvider(bits))
                return key.ExportParameters(true);
        }

        /// <summary>Takes an RSA key (public, or with the private exponent; the CRT values missing beside P and Q are derived).</summary>
        public void M(RSAParameters parameters)
        {
            // .NET takes the private values only at their full lengths (D as long as the modulus, the rest half
            // of it); a key read from packets gives them without leading zero bytes, and may lack DP, DQ, InverseQ.
            if (parameters.D != null && parameters.P != null && parameters.Q != null)
            {
                Org.BouncyCastle.Math.BigInteger d = new Org.BouncyCastle.Math.BigInteger(1, parameters.D);
                Org.BouncyCastle.Math.BigInteger p = new Org.BouncyCastle.Math.BigInteger(1, parameters.P);
                Org.BouncyCastle.Math.BigInteger q = new Org.BouncyCastle.Math.BigInteger(1, parameters.Q);
                int half = (parameters.Modulus.Length + 1) / 2;
                parameters.P = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(half, p);
                parameters.Q = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(half, q);
                parameters.DP = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(half, d.Mod(p.Subtract(Org.BouncyCastle.Math.BigInteger.One)));
                parameters.DQ = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(half, d.Mod(q.Subtract(Org.BouncyCastle.Math.BigInteger.One)));
                parameters.InverseQ = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(half, q.ModInverse(p));
                parameters.D = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(parameters.Modulus.Length, d);
            }
            rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(parameters);
        }

        /// <summary>Takes a DSA key (public, or with the private value X).</summary>
        public void S(DSAParameters parameters)
        {
            dsa = new DSACryptoServiceProvider();
            dsa.ImportParameters(parameters);
        }

        private static string HashOid(string hashName)
        {
            string n = Norm(hashName);
            if (n == "sha224") return "2.16.840.1.101.3.4.2.4";
            string oid = CryptoConfig.MapNameToOID(n == "sha" ? "SHA1" : n.ToUpperInvariant());
            if (oid == null) throw new Jqo(101, "Unsupported hash algorithm: " + hashName + ".");
            return oid;
        }

        /// <summary>RSA PKCS#1 v1.5 signature of a hash made with hashName.</summary>
        public byte[] n(byte[] hash, string hashName)
        {
            return rsa.SignHash(hash, HashOid(hashName));
        }

        /// <summary>Whether signature is the RSA PKCS#1 v1.5 signature of the hash made with hashName.</summary>
        public bool i(byte[] signature, byte[] hash, string hashName)
        {
            return rsa.VerifyHash(hash, HashOid(hashName), signature);
        }

        /// <summary>RSA PKCS#1 v1.5 encryption.</summary>
        public byte[] w(byte[] data)
        {
            return rsa.Encrypt(data, false);
        }

        /// <summary>RSA PKCS#1 v1.5 decryption.</summary>
        public byte[] g(byte[] data)
        {
            return rsa.Decrypt(data, false);
        }

        /// <summary>DSA signature (r || s) of a hash; the hash name only names what made it.</summary>
        public byte[] f(byte[] hash, string hashName)
        {
            return dsa.CreateSignature(hash);
        }

        /// <summary>Whether signature (r || s) is the DSA signature of the hash.</summary>
        public bool D(byte[] signature, byte[] hash, string hashName)
        {
            return dsa.VerifySignature(hash, signature);
        }

        /// <summary>
        /// Takes the RSA key of a certificate through its platform handle (Windows), holding the
        /// certificate's own key object, for a key that is not exported as parameters.
        /// </summary>
        public void B(IntPtr handle)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(handle);
            RSACryptoServiceProvider key = (certificate.HasPrivateKey ? certificate.PrivateKey : certificate.PublicKey.Key) as RSACryptoServiceProvider;
            if (key == null) throw new Jqo(144, "The certificate has no RSA key.");
            rsa = key;
        }

        /// <summary>Takes the EC key of a certificate through its platform handle (Windows).</summary>
        public void u(IntPtr handle)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(handle);
            ECDsa key = System.Security.Cryptography.X509Certificates.ECDsaCertificateExtensions.GetECDsaPrivateKey(certificate);
            if (key == null) throw new Jqo(144, "The certificate has no EC key.");
            ECParameters p = key.ExportParameters(true);
            dv result = new dv();
            string curve = p.Curve.Oid.FriendlyName ?? p.Curve.Oid.Value;
            result.I = curve == "nistP384" || curve == "1.3.132.0.34" ? 1 : curve == "nistP521" || curve == "1.3.132.0.35" ? 2 : 0;
            result.A = p.Q.X;
            result.dbq = p.Q.Y;
            result.U = p.D;
            ecKey = result;
        }

        /// <summary>Drops every key the object holds (RSA, DSA, EC).</summary>
        public void D()
        {
            rsa = null;
            dsa = null;
            ecKey = null;
        }

        /// <summary>The BouncyCastle digest of a hash name (MD5, SHA1, SHA224 ... SHA512, RIPEMD160); empty falls back to fallback.</summary>
        private static Org.BouncyCastle.Crypto.IDigest Digest(string hashName, string fallback)
        {
            string n = Norm(string.IsNullOrEmpty(hashName) ? fallback : hashName);
            switch (n)
            {
                case "md5": return new Org.BouncyCastle.Crypto.Digests.MD5Digest();
                case "": case "sha": case "sha1": return new Org.BouncyCastle.Crypto.Digests.Sha1Digest();
                case "sha224": return new Org.BouncyCastle.Crypto.Digests.Sha224Digest();
                case "sha256": return new Org.BouncyCastle.Crypto.Digests.Sha256Digest();
                case "sha384": return new Org.BouncyCastle.Crypto.Digests.Sha384Digest();
                case "sha512": return new Org.BouncyCastle.Crypto.Digests.Sha512Digest();
                case "ripemd160": return new Org.BouncyCastle.Crypto.Digests.RipeMD160Digest();
                default: throw new Jqo(101, "Unsupported hash algorithm: " + hashName + ".");
            }
        }

        private Org.BouncyCastle.Crypto.AsymmetricKeyParameter RsaKey(bool priv)
        {
            if (rsa == null) throw new Jqo(144, "No RSA key is set.");
            RSAParameters p = rsa.ExportParameters(priv);
            return priv ? (Org.BouncyCastle.Crypto.AsymmetricKeyParameter)Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(p).Private : Org.BouncyCastle.Security.DotNetUtilities.GetRsaPublicKey(p);
        }

        private byte[] Oaep(byte[] data, bool encrypt, byte[] label, string hashName, string mgf1Hash)
        {
            Org.BouncyCastle.Crypto.Encodings.OaepEncoding oaep = new Org.BouncyCastle.Crypto.Encodings.OaepEncoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine(),
                Digest(hashName, "sha1"), Digest(mgf1Hash, hashName), label == null || label.Length == 0 ? null : label);
            oaep.Init(encrypt, RsaKey(!encrypt));
            return oaep.ProcessBlock(data, 0, data.Length);
        }

        /// <summary>RSA decryption: OAEP (label, hash, MGF1 hash; empty MGF1 hash follows hashName) or PKCS#1 v1.5.</summary>
        public byte[] d(byte[] data, bool oaep, byte[] label, string hashName, string mgf1Hash)
        {
            return oaep ? Oaep(data, false, label, hashName, mgf1Hash) : g(data);
        }

        /// <summary>RSA encryption: OAEP (label, hash, MGF1 hash; empty MGF1 hash follows hashName) or PKCS#1 v1.5.</summary>
        public byte[] j(byte[] data, bool oaep, byte[] label, string hashName, string mgf1Hash)
        {
            return oaep ? Oaep(data, true, label, hashName, mgf1Hash) : w(data);
        }

        private Org.BouncyCastle.Crypto.Signers.PssSigner Pss(bool sign, string hashName, string mgf1Hash, int saltLength)
        {
            Org.BouncyCastle.Crypto.IDigest content = Digest(hashName, "sha1");
            Org.BouncyCastle.Crypto.Signers.PssSigner pss = Org.BouncyCastle.Crypto.Signers.PssSigner.CreateRawSigner(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine(),
                content, Digest(mgf1Hash, hashName), saltLength < 0 ? content.GetDigestSize() : saltLength, Org.BouncyCastle.Crypto.Signers.PssSigner.TrailerImplicit);
            pss.Init(sign, RsaKey(sign));
            return pss;
        }

        /// <summary>RSA signature of a hash made with hashName: PSS (MGF1 hash, salt length; -1 is the hash length) or PKCS#1 v1.5.</summary>
        public byte[] f(byte[] hash, string hashName, bool pss, string mgf1Hash, int saltLength)
        {
            if (!pss) return n(hash, hashName);
            Org.BouncyCastle.Crypto.Signers.PssSigner signer = Pss(true, hashName, mgf1Hash, saltLength);
            signer.BlockUpdate(hash, 0, hash.Length);
            return signer.GenerateSignature();
        }

        /// <summary>
        /// Whether signature is the RSA signature of the hash: PSS, or PKCS#1 v1.5, where
        /// checkDigestInfo false also takes a block that holds the bare hash or a DigestInfo of another form.
        /// </summary>
        public bool S(byte[] signature, byte[] hash, string hashName, bool pss, string mgf1Hash, int saltLength, bool checkDigestInfo)
        {
            if (pss)
            {
                Org.BouncyCastle.Crypto.Signers.PssSigner verifier = Pss(false, hashName, mgf1Hash, saltLength);
                verifier.BlockUpdate(hash, 0, hash.Length);
                return verifier.VerifySignature(signature);
            }
            if (checkDigestInfo) return i(signature, hash, hashName);
            Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding pkcs1 = new Org.BouncyCastle.Crypto.Encodings.Pkcs1Encoding(new Org.BouncyCastle.Crypto.Engines.RsaBlindedEngine());
            pkcs1.Init(false, RsaKey(false));
            byte[] block;
            try { block = pkcs1.ProcessBlock(signature, 0, signature.Length); }
            catch (Org.BouncyCastle.Crypto.InvalidCipherTextException) { return false; }
            if (block.Length < hash.Length) return false;
            int diff = 0;
            for (int k = 0; k < hash.Length; k++) diff |= block[block.Length - hash.Length + k] ^ hash[k];
            return diff == 0;
        }

        // ---- elliptic curves (BouncyCastle; .NET Framework under Mono has none) ----

        private dv ecKey;

        /// <summary>Takes an EC key.</summary>
        public void Y(dv key)
        {
            ecKey = key;
        }

        /// <summary>ECDSA: signs a digest; r || s, each dv.C() bytes.</summary>
        public byte[] q(byte[] digest)
        {
            Org.BouncyCastle.Crypto.Signers.ECDsaSigner signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
            signer.Init(true, new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(1, ecKey.U), ecKey.Domain()));
            Org.BouncyCastle.Math.BigInteger[] rs = signer.GenerateSignature(digest);
            int size = ecKey.C();
            byte[] result = new byte[size * 2];
            byte[] r = rs[0].ToByteArrayUnsigned(), s = rs[1].ToByteArrayUnsigned();
            Buffer.BlockCopy(r, 0, result, size - r.Length, r.Length);
            Buffer.BlockCopy(s, 0, result, size * 2 - s.Length, s.Length);
            return result;
        }

        /// <summary>ECDSA: whether signature (r || s) signs the digest.</summary>
        public bool V(byte[] digest, byte[] signature)
        {
            Org.BouncyCastle.Crypto.Signers.ECDsaSigner verifier = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
            verifier.Init(false, new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(ecKey.Q(), ecKey.Domain()));
            int half = signature.Length / 2;
            return verifier.VerifySignature(digest, new Org.BouncyCastle.Math.BigInteger(1, signature, 0, half), new Org.BouncyCastle.Math.BigInteger(1, signature, half, signature.Length - half));
        }

        /// <summary>Ed25519: signs the whole digest as the message; 64 bytes.</summary>
        public byte[] o(byte[] digest)
        {
            byte[] signature = new byte[Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.SignatureSize];
            Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.Sign(ecKey.dbs, 0, digest, 0, digest.Length, signature, 0);
            return signature;
        }

        /// <summary>Ed25519: whether the 64-byte signature signs the digest.</summary>
        public bool u(byte[] digest, byte[] signature)
        {
            if (signature.Length != Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.SignatureSize || ecKey.dbr == null || ecKey.dbr.Length != Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.PublicKeySize) return false;
            return Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.Verify(signature, 0, ecKey.dbr, 0, digest, 0, digest.Length);
        }

        /// <summary>A new key pair on the curve.</summary>
        public static dv a(int curve)
        {
            dv key = new dv();
            key.I = curve;
            if (key.z())
            {
                key.dbs = JP(Org.BouncyCastle.Math.EC.Rfc7748.X25519.ScalarSize);
                key.dbr = new byte[Org.BouncyCastle.Math.EC.Rfc7748.X25519.PointSize];
                Org.BouncyCastle.Math.EC.Rfc7748.X25519.ScalarMultBase(key.dbs, 0, key.dbr, 0);
            }
            else if (key.nA())
            {
                key.dbs = JP(Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.SecretKeySize);
                key.dbr = new byte[Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.PublicKeySize];
                Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.GeneratePublicKey(key.dbs, 0, key.dbr, 0);
            }
            else
            {
                Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator generator = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
                generator.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(key.Domain(), new Org.BouncyCastle.Security.SecureRandom()));
                Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
                int size = key.C();
                key.U = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, ((Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters)pair.Private).D);
                Org.BouncyCastle.Math.EC.ECPoint q = ((Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)pair.Public).Q.Normalize();
                key.A = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, q.AffineXCoord.ToBigInteger());
                key.dbq = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, q.AffineYCoord.ToBigInteger());
            }
            return key;
        }

        /// <summary>The EC key the object holds.</summary>
        public dv vn()
        {
            return ecKey;
        }

        /// <summary>Takes an EC key; the CNG flag asks for the Windows key store, which is not here, so the key is held as is.</summary>
        public void p(dv key, int cng)
        {
            Y(key);
        }

        /// <summary>A new key pair on the curve (the CNG flag as in p).</summary>
        public static dv x(int curve, int cng)
        {
            return a(curve);
        }

        /// <summary>ECDSA signature of a digest: format 0 is r || s, any other DER SEQUENCE { r, s }.</summary>
        public byte[] R(byte[] digest, int format)
        {
            byte[] raw = q(digest);
            if (format == 0) return raw;
            int half = raw.Length / 2;
            return new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, raw, 0, half)),
                new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, raw, half, half))).GetDerEncoded();
        }

        private void CheckEd25519()
        {
            if (ecKey == null || !ecKey.nA()) throw new Jqo(144, "The key is not an EdDSA (Ed25519) key.");
        }

        /// <summary>
        /// EdDSA signature (64 bytes): prehashed takes data as the SHA-512 digest (Ed25519ph);
        /// otherwise an empty context gives plain Ed25519 and any other Ed25519ctx.
        /// </summary>
        public byte[] w(byte[] data, bool prehashed, byte[] context)
        {
            CheckEd25519();
            if (ecKey.dbs == null) throw new Jqo(144, "Cannot sign without a private key.");
            byte[] signature = new byte[Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.SignatureSize];
            byte[] ctx = context ?? new byte[0];
            if (prehashed) Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.SignPrehash(ecKey.dbs, 0, ctx, data, 0, signature, 0);
            else if (ctx.Length == 0) Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.Sign(ecKey.dbs, 0, data, 0, data.Length, signature, 0);
            else Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.Sign(ecKey.dbs, 0, ctx, data, 0, data.Length, signature, 0);
            return signature;
        }

        /// <summary>Whether signature is the EdDSA signature of data, chosen as in w; a missing or wrong-sized key or signature is false.</summary>
        public bool n(byte[] data, byte[] signature, bool prehashed, byte[] context)
        {
            CheckEd25519();
            if (signature == null || signature.Length != Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.SignatureSize || ecKey.dbr == null || ecKey.dbr.Length != Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.PublicKeySize) return false;
            byte[] ctx = context ?? new byte[0];
            if (prehashed) return data.Length == 64 && Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.VerifyPrehash(signature, 0, ecKey.dbr, 0, ctx, data, 0);
            if (ctx.Length == 0) return Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.Verify(signature, 0, ecKey.dbr, 0, data, 0, data.Length);
            return Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.Verify(signature, 0, ecKey.dbr, 0, ctx, data, 0, data.Length);
        }

        /// <summary>The raw ECDH shared secret of the held private key and the peer's public key (the x coordinate; X25519 on Curve25519).</summary>
        private byte[] Agree(dv peer)
        {
            if (ecKey == null) throw new Jqo(144, "No ECC key is set.");
            if (peer == null || peer.I != ecKey.I) throw new Jqo(144, "The peer key is not on the same curve.");
            if (ecKey.z())
            {
                byte[] z = new byte[Org.BouncyCastle.Math.EC.Rfc7748.X25519.PointSize];
                if (ecKey.dbs == null || peer.dbr == null || !Org.BouncyCastle.Math.EC.Rfc7748.X25519.CalculateAgreement(ecKey.dbs, 0, peer.dbr, 0, z, 0))
                    throw new CryptographicException("Invalid Curve25519 key.");
                return z;
            }
            if (ecKey.nA()) throw new Jqo(144, "An EdDSA key cannot agree a secret.");
            if (ecKey.U == null) throw new CryptographicException("Cannot derive a secret without a private key.");
            Org.BouncyCastle.Crypto.Agreement.ECDHBasicAgreement agreement = new Org.BouncyCastle.Crypto.Agreement.ECDHBasicAgreement();
            agreement.Init(new Org.BouncyCastle.Crypto.Parameters.ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(1, ecKey.U), ecKey.Domain()));
            return Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(ecKey.C(),
                agreement.CalculateAgreement(new Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters(peer.Q(), peer.Domain())));
        }

        private static byte[] Finish(Org.BouncyCastle.Crypto.IDigest digest, params byte[][] parts)
        {
            foreach (byte[] part in parts) if (part != null) digest.BlockUpdate(part, 0, part.Length);
            byte[] result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }

        private static readonly string[] KdfHashes = { "sha1", "sha224", "sha256", "sha384", "sha512", "ripemd160" };

        /// <summary>
        /// ECDH with the peer's public key, then the key derivation method: 0-5 hash
        /// (prepend || Z || append) and 6-11 HMAC of the same with hmacKey (Z when it is empty), each
        /// with SHA1, SHA224, SHA256, SHA384, SHA512, RIPEMD160 in that order (the order of the
        /// engine's hash and MAC ids); 12 the TLS 1.2 PRF (label, 64-byte seed; 48 bytes); 99 the raw Z.
        /// </summary>
        public byte[] Y(dv peer, int method, byte[] prepend, byte[] append, byte[] hmacKey)
        {
            if (method == 12)
            {
                if (prepend == null || append == null || prepend.Length == 0 || append.Length == 0) throw new CryptographicException("TLSSeed and TLSLabel must be set.");
                if (append.Length != 64) throw new CryptographicException("TLSSeed must be 64 bytes long.");
            }
            byte[] z = Agree(peer);
            if (method == 99) return z;
            if (method == 12) return TlsPrf(z, prepend, append, 48);
            if (method < 0 || method > 11) throw new Jqo(101, "Invalid key derivation method: " + method + ".");
            Org.BouncyCastle.Crypto.IDigest digest = Digest(KdfHashes[method % 6], null);
            if (method < 6) return Finish(digest, prepend, z, append);
            Org.BouncyCastle.Crypto.Macs.HMac hmac = new Org.BouncyCastle.Crypto.Macs.HMac(digest);
            hmac.Init(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(hmacKey == null || hmacKey.Length == 0 ? z : hmacKey));
            foreach (byte[] part in new[] { prepend, z, append }) if (part != null) hmac.BlockUpdate(part, 0, part.Length);
            byte[] result = new byte[hmac.GetMacSize()];
            hmac.DoFinal(result, 0);
            return result;
        }

        /// <summary>The TLS 1.2 PRF (RFC 5246, P_SHA256) of secret, label || seed: length bytes.</summary>
        private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
        {
            byte[] labelSeed = new byte[label.Length + seed.Length];
            Buffer.BlockCopy(label, 0, labelSeed, 0, label.Length);
            Buffer.BlockCopy(seed, 0, labelSeed, label.Length, seed.Length);
            byte[] output = new byte[length];
            using (HMACSHA256 hmac = new HMACSHA256(secret))
            {
                byte[] a = labelSeed;
                for (int at = 0; at < length; )
                {
                    a = hmac.ComputeHash(a);
                    byte[] chunk = hmac.ComputeHash(Concat(a, labelSeed));
                    int take = Math.Min(chunk.Length, length - at);
                    Buffer.BlockCopy(chunk, 0, output, at, take);
                    at += take;
                }
            }
            return output;
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            byte[] both = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, both, 0, first.Length);
            Buffer.BlockCopy(second, 0, both, first.Length, second.Length);
            return both;
        }

        /// <summary>
        /// ECDH with the peer's public key, then the one-step (concatenation) KDF of NIST SP 800-56A:
        /// one round, hash(00000001 || Z || AlgorithmID || PartyUInfo || PartyVInfo || SuppPubInfo || SuppPrivInfo).
        /// </summary>
        public byte[] l(dv peer, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
        {
            if (algorithmId == null || algorithmId.Length == 0) throw new CryptographicException("AlgorithmID must be specified.");
            if (partyUInfo == null || partyUInfo.Length == 0) throw new CryptographicException("PartyUInfo must be specified.");
            if (partyVInfo == null || partyVInfo.Length == 0) throw new CryptographicException("PartyVInfo must be specified.");
            byte[] z = Agree(peer);
            return Finish(Digest(hashName, null), new byte[] { 0, 0, 0, 1 }, z, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
        }

        // ---- hash ----

        private string hashName;
        private readonly MemoryStream hashed = new MemoryStream();
        private byte[] digest;

        /// <summary>Picks the hash by name (MD5, SHA1, RIPEMD160, SHA224, SHA256, SHA384, SHA512; the digests of ox); fips 1 refuses MD5 and RIPEMD160.</summary>
        public void M(string name, int fips)
        {
            string n = Norm(name);
            if (fips == 1 && (n == "md5" || n == "ripemd160")) throw new Jqo(126, name + " is not a FIPS compliant algorithm.");
            using (HashAlgorithm check = CreateHash(n)) if (check == null) throw new Jqo(101, "Unsupported hash algorithm: " + name + ".");
            hashName = n;
            hashed.SetLength(0);
            digest = null;
        }

        /// <summary>Picks the hash by name, as M does without the FIPS check.</summary>
        public void P(string name)
        {
            M(name, 0);
        }

        private static HashAlgorithm CreateHash(string n)
        {
            switch (n)
            {
                case "ripemd160": return new RIPEMD160Managed();
                case "sha": return ox.Create("sha1");
                case "md5": case "sha1": case "sha224": case "sha256": case "sha384": case "sha512": return ox.Create(n);
                default: return null;
            }
        }

        /// <summary>Feeds length bytes to the hash; the final call computes the digest.</summary>
        public void x(byte[] data, int offset, int length, bool final)
        {
            if (hashName == null) throw new Jqo(101, "The hash is not set up.");
            hashed.Write(data, offset, length);
            if (!final) return;
            byte[] all = hashed.ToArray();
            hashed.SetLength(0);
            using (HashAlgorithm hash = CreateHash(hashName)) digest = hash.ComputeHash(all);
        }

        /// <summary>The digest of the last final call.</summary>
        public byte[] P()
        {
            if (digest == null) throw new Jqo(101, "The hash is not computed yet.");
            return digest;
        }

        /// <summary>A copy of the hash with what was fed so far, to be finished apart.</summary>
        public xe z()
        {
            xe copy = new xe();
            copy.hashName = hashName;
            byte[] fed = hashed.ToArray();
            copy.hashed.Write(fed, 0, fed.Length);
            copy.digest = digest;
            return copy;
        }
    }
}
