using System;
using System.Security.Cryptography;

namespace alviVia
{
    /// <summary>
    /// Crypto factory of the engine: ciphers and hashes by name, random bytes, RSA key-parameter
    /// normalisation and RSA key-transport decryption, all handed on to the .NET class library.
    /// </summary>
    internal static class JzP
    {
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        /// <summary>A symmetric cipher by name: 3des, des, rc2, rc4, aes, aes-gcm (case and dashes ignored).</summary>
        public static SymmetricAlgorithm a(string name)
        {
            switch (Normalise(name))
            {
                case "3des": case "tripledes": case "desede": return TripleDES.Create();
                case "des": return DES.Create();
                case "rc2": return RC2.Create();
                case "rc4": case "arcfour": return new Rc4();
                case "aes": case "rijndael": return Aes.Create();
                case "aesgcm": return new Jrg();
            }
            throw new ewr(10194, "Unsupported encryption algorithm: " + name);
        }

        /// <summary>A public-key cipher by name: "ElGamal" (ePg).</summary>
        public static object cn(string name)
        {
            if (Normalise(name) == "elgamal") return new ePg();
            throw new ewr(109, "Unsupported public-key algorithm: " + name);
        }

        /// <summary>A hash by name: md5, sha1, sha256, sha384, sha512, ripemd160 (also as "SHA-256" or a URI ending in #name).</summary>
        public static HashAlgorithm F(string name)
        {
            string n = Normalise(name);
            int hash = n.LastIndexOf('#');
            if (hash >= 0) n = n.Substring(hash + 1);
            switch (n)
            {
                case "md5": return MD5.Create();
                case "sha": case "sha1": return SHA1.Create();
                case "sha256": return SHA256.Create();
                case "sha384": return SHA384.Create();
                case "sha512": return SHA512.Create();
                case "ripemd160": return new RIPEMD160Managed();
            }
            HashAlgorithm other = name == null ? null : HashAlgorithm.Create(name);
            if (other == null) throw new ewr(751, "Unsupported hash algorithm: " + name);
            return other;
        }

        /// <summary>The value of a finished hash.</summary>
        public static byte[] j(HashAlgorithm hash)
        {
            return hash.Hash;
        }

        /// <summary>Fills the buffer with random bytes.</summary>
        public static void cE(byte[] buffer)
        {
            lock (random) random.GetBytes(buffer);
        }

        /// <summary>The unsigned big-endian bytes of a big integer (its sign byte dropped).</summary>
        public static byte[] cj(JaY value)
        {
            byte[] bytes = value.i();
            if (bytes.Length > 1 && bytes[0] == 0)
            {
                byte[] unsigned = new byte[bytes.Length - 1];
                Array.Copy(bytes, 1, unsigned, 0, unsigned.Length);
                return unsigned;
            }
            return bytes;
        }

        /// <summary>A new buffer of the given length filled with random bytes.</summary>
        public static byte[] ci(int length)
        {
            byte[] buffer = new byte[length];
            cE(buffer);
            return buffer;
        }

        /// <summary>A cryptographic random number generator.</summary>
        public static RandomNumberGenerator k()
        {
            return RandomNumberGenerator.Create();
        }

        /// <summary>Sets the padding of a cipher.</summary>
        public static void k(SymmetricAlgorithm cipher, PaddingMode padding)
        {
            cipher.Padding = padding;
        }

        /// <summary>
        /// Brings imported RSA parameters to the lengths the .NET RSA classes take: modulus and
        /// exponent without leading zeros, D as long as the modulus, the CRT values half as long.
        /// </summary>
        public static void cz(ref RSAParameters p)
        {
            p.Modulus = Strip(p.Modulus);
            p.Exponent = Strip(p.Exponent);
            if (p.Modulus == null) return;
            if (p.D != null && p.P != null && p.Q != null && (p.DP == null || p.DQ == null || p.InverseQ == null))
            {
                // A key held as D, P and Q only (an OpenPGP secret key): the CRT values follow from them.
                Org.BouncyCastle.Math.BigInteger d = new Org.BouncyCastle.Math.BigInteger(1, p.D);
                Org.BouncyCastle.Math.BigInteger prime1 = new Org.BouncyCastle.Math.BigInteger(1, p.P);
                Org.BouncyCastle.Math.BigInteger prime2 = new Org.BouncyCastle.Math.BigInteger(1, p.Q);
                p.DP = d.Mod(prime1.Subtract(Org.BouncyCastle.Math.BigInteger.One)).ToByteArrayUnsigned();
                p.DQ = d.Mod(prime2.Subtract(Org.BouncyCastle.Math.BigInteger.One)).ToByteArrayUnsigned();
                p.InverseQ = prime2.ModInverse(prime1).ToByteArrayUnsigned();
            }
            int len = p.Modulus.Length, half = (len + 1) / 2;
            p.D = Fit(p.D, len);
            p.P = Fit(p.P, half);
            p.Q = Fit(p.Q, half);
            p.DP = Fit(p.DP, half);
            p.DQ = Fit(p.DQ, half);
            p.InverseQ = Fit(p.InverseQ, half);
        }

        /// <summary>
        /// Brings imported DSA parameters to the lengths the .NET DSA classes take: G and Y as long
        /// as P, X as long as Q.
        /// </summary>
        public static void cM(ref DSAParameters p)
        {
            p.P = Strip(p.P);
            p.Q = Strip(p.Q);
            if (p.P != null)
            {
                p.G = Fit(p.G, p.P.Length);
                p.Y = Fit(p.Y, p.P.Length);
            }
            if (p.Q != null) p.X = Fit(p.X, p.Q.Length);
        }

        /// <summary>
        /// Decrypts an RSA-wrapped key with a private key (RSAParameters): PKCS#1 v1.5, or OAEP with
        /// the given hash (SHA-1 when none). The mask hash must equal the OAEP hash, and a label is
        /// not supported by the .NET RSA classes.
        /// </summary>
        public static byte[] p(object privateKey, byte[] data, bool oaep, byte[] label, string oaepHash, string mgfHash)
        {
            RSAParameters parameters = (RSAParameters)privateKey;
            cz(ref parameters);
            HashAlgorithmName h = HashAlgorithmName.SHA1;
            if (oaep)
            {
                if (label != null && label.Length > 0)
                    throw new ewr(10194, "RSA-OAEP with a label is not supported.");
                h = HashName(oaepHash);
                if (!string.IsNullOrEmpty(mgfHash) && HashName(mgfHash) != h)
                    throw new ewr(10194, "RSA-OAEP with a mask hash other than the OAEP hash is not supported.");
            }
            // the CryptoAPI provider knows PKCS#1 v1.5 and OAEP with SHA-1; CNG the other OAEP hashes
            using (RSA rsa = oaep && h != HashAlgorithmName.SHA1 ? (RSA)new RSACng() : new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(parameters);
                if (!oaep) return rsa.Decrypt(data, RSAEncryptionPadding.Pkcs1);
                return rsa.Decrypt(data, h == HashAlgorithmName.SHA1 ? RSAEncryptionPadding.OaepSHA1 : RSAEncryptionPadding.CreateOaep(h));
            }
        }

        private static HashAlgorithmName HashName(string name)
        {
            switch (Normalise(name))
            {
                case "": case "sha": case "sha1": return HashAlgorithmName.SHA1;
                case "sha256": return HashAlgorithmName.SHA256;
                case "sha384": return HashAlgorithmName.SHA384;
                case "sha512": return HashAlgorithmName.SHA512;
                case "md5": return HashAlgorithmName.MD5;
            }
            throw new ewr(10194, "Unsupported OAEP hash algorithm: " + name);
        }

        private static string Normalise(string name)
        {
            return (name ?? "").Trim().ToLowerInvariant().Replace("-", "").Replace("_", "");
        }

        private static byte[] Strip(byte[] v)
        {
            if (v == null) return null;
            int i = 0;
            while (i < v.Length - 1 && v[i] == 0) i++;
            if (i == 0) return v;
            byte[] r = new byte[v.Length - i];
            Buffer.BlockCopy(v, i, r, 0, r.Length);
            return r;
        }

        // a big-endian integer at exactly the given length: leading zeros dropped or added
        private static byte[] Fit(byte[] v, int length)
        {
            if (v == null) return null;
            v = Strip(v);
            if (v.Length >= length) return v;
            byte[] r = new byte[length];
            Buffer.BlockCopy(v, 0, r, length - v.Length, v.Length);
            return r;
        }

        /// <summary>The RC4 stream cipher (S/MIME content algorithm 1.2.840.113549.3.4), which .NET lacks.</summary>
        private sealed class Rc4 : SymmetricAlgorithm
        {
            public Rc4()
            {
                LegalKeySizesValue = new[] { new KeySizes(40, 2048, 8) };
                LegalBlockSizesValue = new[] { new KeySizes(8, 8, 0) };
                KeySizeValue = 128;
                BlockSizeValue = 8;
                FeedbackSizeValue = 8;
                PaddingValue = PaddingMode.None;
                ModeValue = CipherMode.ECB;
            }

            public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) { return new Transform(rgbKey); }
            public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) { return new Transform(rgbKey); }
            public override void GenerateKey() { KeyValue = ci(KeySizeValue / 8); }
            public override void GenerateIV() { IVValue = new byte[0]; }

            private sealed class Transform : ICryptoTransform
            {
                private readonly byte[] s = new byte[256];
                private int x, y;

                public Transform(byte[] key)
                {
                    for (int i = 0; i < 256; i++) s[i] = (byte)i;
                    for (int i = 0, k = 0; i < 256; i++)
                    {
                        k = (k + s[i] + key[i % key.Length]) & 255;
                        byte t = s[i]; s[i] = s[k]; s[k] = t;
                    }
                }

                public int InputBlockSize { get { return 1; } }
                public int OutputBlockSize { get { return 1; } }
                public bool CanTransformMultipleBlocks { get { return true; } }
                public bool CanReuseTransform { get { return false; } }

                public int TransformBlock(byte[] input, int inputOffset, int count, byte[] output, int outputOffset)
                {
                    for (int i = 0; i < count; i++)
                    {
                        x = (x + 1) & 255;
                        y = (y + s[x]) & 255;
                        byte t = s[x]; s[x] = s[y]; s[y] = t;
                        output[outputOffset + i] = (byte)(input[inputOffset + i] ^ s[(s[x] + s[y]) & 255]);
                    }
                    return count;
                }

                public byte[] TransformFinalBlock(byte[] input, int inputOffset, int count)
                {
                    byte[] output = new byte[count];
                    TransformBlock(input, inputOffset, count, output, 0);
                    return output;
                }

                public void Dispose() { }
            }
        }
    }
}
