using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math.EC.Rfc7748;
using Org.BouncyCastle.Math.EC.Rfc8032;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia
{
    /// <summary>
    /// Crypto provider of the sync engine. One object does one job, chosen by how it is set up:
    /// a running hash (n / R, then M and z), a symmetric cipher (R with key and IV, then D to
    /// decrypt and B to encrypt, or g then k / i for AES-GCM and ChaCha20-Poly1305), an RSA key
    /// (t: i decrypts, F encrypts, L signs, u verifies; PKCS#1 v1.5), a DSA key (u: H signs,
    /// o verifies; r||s) or an EC key (H: k / o sign, nn / nU verify, O derives an ECDH key).
    /// RSA, DSA, AES, DES, TripleDES and RC2 go to the .NET classes; what .NET Framework lacks
    /// (the EC parts, the other PGP ciphers, GCM, copying a running hash, SHA-224) goes to
    /// BouncyCastle.
    /// </summary>
    internal partial class eJf
    {
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        // ---- hashes ----
        private IDigest digest;
        private byte[] digestValue;

        /// <summary>Starts a hash by name (MD5, SHA1, SHA224 ... SHA512, RIPEMD160); the flag asks for a FIPS provider.</summary>
        public void n(string name, int fips)
        {
            R(name);
        }

        /// <summary>Starts a hash by name.</summary>
        public void R(string name)
        {
            digest = Digest(name);
            digestValue = null;
        }

        /// <summary>Adds data to the hash; with last set the hash is finished and z gives it.</summary>
        public void M(byte[] data, int offset, int length, bool last)
        {
            if (digestValue != null) digestValue = null;
            digest.BlockUpdate(data, offset, length);
            if (last) Finish();
        }

        /// <summary>The value of the hash (finished here if M was not told it was the last data).</summary>
        public byte[] z()
        {
            if (digestValue == null) Finish();
            return digestValue;
        }

        /// <summary>A copy of this hash in its current state.</summary>
        public eJf GM()
        {
            eJf copy = new eJf();
            copy.digest = (IDigest)((Org.BouncyCastle.Utilities.IMemoable)digest).Copy();
            copy.digestValue = digestValue;
            return copy;
        }

        private void Finish()
        {
            digestValue = new byte[digest.GetDigestSize()];
            digest.DoFinal(digestValue, 0);
        }

        private static string Normalise(string name)
        {
            return (name ?? "").Trim().ToLowerInvariant().Replace("-", "").Replace("_", "");
        }

        private static IDigest Digest(string name)
        {
            switch (Normalise(name))
            {
                case "md5": return new MD5Digest();
                case "sha": case "sha1": return new Sha1Digest();
                case "sha224": return new Sha224Digest();
                case "sha256": return new Sha256Digest();
                case "sha384": return new Sha384Digest();
                case "sha512": return new Sha512Digest();
                case "ripemd160": return new RipeMD160Digest();
                case "shake256": return new ShakeDigest(256);
            }
            throw new CryptographicException("Unsupported hash algorithm: " + name + ".");
        }

        // ---- symmetric ciphers ----
        private string cipherName;
        private byte[] key, iv;
        private CipherMode mode;
        private PaddingMode padding;
        private int feedback;
        private SymmetricAlgorithm dotnet;
        private ICryptoTransform ecb;
        private IBlockCipher engine;
        private Worker encryptor, decryptor;
        private byte[] aeadNonce, aeadData;
        private int aeadTag;

        /// <summary>
        /// Sets up a cipher: name (aes, rijndael, des, 3des/tripledes, rc2, blowfish, twofish, cast5,
        /// idea, tea, xtea, rc4, chacha20, salsa20), key, IV, mode (CBC, ECB, OFB, CFB, CTS; 6 is
        /// CTR) and padding. The direction flag and provider flag do not matter here: D decrypts
        /// and B encrypts. settings holds "FeedbackSize=n," (bits) and "BlockSize=n,".
        /// </summary>
        public void R(string name, byte[] key, byte[] iv, bool direction, CipherMode mode, PaddingMode padding, int provider, string settings)
        {
            cipherName = Normalise(name);
            this.key = key;
            this.iv = iv ?? new byte[0];
            this.mode = mode;
            this.padding = padding;
            encryptor = decryptor = null;
            aeadNonce = null;
            int blockBits = Setting(settings, "BlockSize");
            if (blockBits <= 0) blockBits = RL(cipherName);
            int fb = Setting(settings, "FeedbackSize");
            feedback = fb > 0 ? fb / 8 : blockBits / 8;
            dotnet = null;
            ecb = null;
            engine = null;
            if (IsStream(cipherName)) return;
            switch (cipherName)
            {
                case "aes": dotnet = Aes.Create(); break;
                case "rijndael": dotnet = new RijndaelManaged(); dotnet.BlockSize = blockBits; break;
                case "des": dotnet = DES.Create(); break;
                case "3des": case "tripledes": case "desede": dotnet = TripleDES.Create(); break;
                case "rc2": dotnet = RC2.Create(); dotnet.KeySize = key.Length * 8; break;
                default: engine = Engine(cipherName); break;
            }
            if (dotnet != null)
            {
                dotnet.Key = key;
                dotnet.Mode = CipherMode.ECB;
                dotnet.Padding = PaddingMode.None;
            }
            else
            {
                engine.Init(true, new KeyParameter(key));
            }
        }

        /// <summary>Decrypts length bytes; last ends the message (padding removed).</summary>
        public byte[] D(byte[] data, int offset, int length, bool last)
        {
            if (decryptor == null) decryptor = NewWorker(false);
            return decryptor.Run(data, offset, length, last);
        }

        /// <summary>Encrypts length bytes; last ends the message (padding added).</summary>
        public byte[] B(byte[] data, int offset, int length, bool last)
        {
            if (encryptor == null) encryptor = NewWorker(true);
            return encryptor.Run(data, offset, length, last);
        }

        /// <summary>Sets up the authenticated mode (after R): nonce, tag length in bytes, associated data.</summary>
        public void g(byte[] nonce, int tagBytes, byte[] associatedData)
        {
            aeadNonce = nonce;
            aeadTag = tagBytes > 0 ? tagBytes : 16;
            aeadData = associatedData ?? new byte[0];
            encryptor = decryptor = null;
        }

        /// <summary>Authenticated encryption; the last call appends the tag.</summary>
        public byte[] k(byte[] data, int offset, int length, bool last)
        {
            if (encryptor == null) encryptor = new AeadWorker(Aead(true));
            return encryptor.Run(data, offset, length, last);
        }

        /// <summary>Authenticated decryption; the last call checks the tag at the end of the data.</summary>
        public byte[] i(byte[] data, int offset, int length, bool last)
        {
            if (decryptor == null) decryptor = new AeadWorker(Aead(false));
            return decryptor.Run(data, offset, length, last);
        }

        private IAeadCipher Aead(bool encrypt)
        {
            if (aeadNonce == null) throw new CryptographicException("The authenticated mode is not set up.");
            IAeadCipher c = cipherName == "chacha20" ? (IAeadCipher)new ChaCha20Poly1305() : new GcmBlockCipher(new AesEngine());
            c.Init(encrypt, new AeadParameters(new KeyParameter(key), aeadTag * 8, aeadNonce, aeadData));
            return c;
        }

        private Worker NewWorker(bool encrypt)
        {
            if (IsStream(cipherName)) return new StreamWorker(StreamCipher(encrypt));
            if ((int)mode == 6) return new FeedbackWorker(this, encrypt, 6);
            switch (mode)
            {
                case CipherMode.CFB: case CipherMode.OFB:
                    return new FeedbackWorker(this, encrypt, (int)mode);
                case CipherMode.CBC: case CipherMode.ECB: case CipherMode.CTS:
                    if (dotnet != null)
                    {
                        SymmetricAlgorithm a = cipherName == "rijndael" ? new RijndaelManaged() : (SymmetricAlgorithm)Activator.CreateInstance(dotnet.GetType());
                        a.BlockSize = dotnet.BlockSize;
                        a.KeySize = key.Length * 8;
                        a.Mode = mode;
                        a.Padding = padding;
                        byte[] v = iv;
                        if (mode != CipherMode.ECB && v.Length != a.BlockSize / 8) Array.Resize(ref v, a.BlockSize / 8);
                        return new TransformWorker(encrypt ? a.CreateEncryptor(key, mode == CipherMode.ECB ? null : v) : a.CreateDecryptor(key, mode == CipherMode.ECB ? null : v));
                    }
                    if (mode == CipherMode.CTS) break;
                    IBlockCipher e = Engine(cipherName);
                    IBlockCipherMode m = mode == CipherMode.CBC ? (IBlockCipherMode)new CbcBlockCipher(e) : new EcbBlockCipher(e);
                    BufferedBlockCipher b = BcPadding() == null ? new BufferedBlockCipher(m) : new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(m, BcPadding());
                    ICipherParameters p = new KeyParameter(key);
                    if (mode == CipherMode.CBC) p = new ParametersWithIV(p, iv, 0, e.GetBlockSize());
                    b.Init(encrypt, p);
                    return new BufferedWorker(b);
            }
            throw new CryptographicException("Unsupported cipher mode: " + mode + ".");
        }

        private Org.BouncyCastle.Crypto.Paddings.IBlockCipherPadding BcPadding()
        {
            switch (padding)
            {
                case PaddingMode.PKCS7: return new Org.BouncyCastle.Crypto.Paddings.Pkcs7Padding();
                case PaddingMode.Zeros: return new Org.BouncyCastle.Crypto.Paddings.ZeroBytePadding();
                case PaddingMode.ANSIX923: return new Org.BouncyCastle.Crypto.Paddings.X923Padding();
                case PaddingMode.ISO10126: return new Org.BouncyCastle.Crypto.Paddings.ISO10126d2Padding();
            }
            return null;
        }

        // one block through the raw cipher (encrypt direction), for the feedback and counter modes
        private byte[] EncryptBlock(byte[] block)
        {
            byte[] output = new byte[block.Length];
            if (dotnet != null)
            {
                if (ecb == null) ecb = dotnet.CreateEncryptor();
                ecb.TransformBlock(block, 0, block.Length, output, 0);
            }
            else
            {
                engine.ProcessBlock(block, 0, output, 0);
            }
            return output;
        }

        private int BlockBytes()
        {
            return dotnet != null ? dotnet.BlockSize / 8 : engine.GetBlockSize();
        }

        private static bool IsStream(string name)
        {
            return name == "rc4" || name == "arcfour" || name == "chacha20" || name == "salsa20";
        }

        private IStreamCipher StreamCipher(bool encrypt)
        {
            IStreamCipher c;
            ICipherParameters p = new KeyParameter(key);
            switch (cipherName)
            {
                case "chacha20": c = iv.Length == 12 ? (IStreamCipher)new ChaCha7539Engine() : new ChaChaEngine(); p = new ParametersWithIV(p, iv); break;
                case "salsa20": c = new Salsa20Engine(); p = new ParametersWithIV(p, iv); break;
                default: c = new RC4Engine(); break;
            }
            c.Init(encrypt, p);
            return c;
        }

        private static IBlockCipher Engine(string name)
        {
            switch (name)
            {
                case "aes": case "rijndael": case "aesgcm": return new AesEngine();
                case "des": return new DesEngine();
                case "3des": case "tripledes": case "desede": return new DesEdeEngine();
                case "rc2": return new RC2Engine();
                case "blowfish": return new BlowfishEngine();
                case "twofish": return new TwofishEngine();
                case "cast5": return new Cast5Engine();
                case "idea": return new IdeaEngine();
                case "tea": return new TeaEngine();
                case "xtea": return new XteaEngine();
                case "camellia": return new CamelliaEngine();
            }
            throw new CryptographicException("Unsupported encryption algorithm: " + name + ".");
        }

        private static int Setting(string settings, string name)
        {
            foreach (string part in (settings ?? "").Split(','))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && string.Equals(part.Substring(0, eq).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    int v;
                    if (int.TryParse(part.Substring(eq + 1).Trim(), out v)) return v;
                }
            }
            return 0;
        }

        private abstract class Worker
        {
            public abstract byte[] Run(byte[] data, int offset, int length, bool last);
        }

        // a .NET transform; data that does not fill a block waits for the next call
        private sealed class TransformWorker : Worker
        {
            private readonly ICryptoTransform t;
            private byte[] pending = new byte[0];
            public TransformWorker(ICryptoTransform t) { this.t = t; }
            public override byte[] Run(byte[] data, int offset, int length, bool last)
            {
                byte[] all = new byte[pending.Length + length];
                Buffer.BlockCopy(pending, 0, all, 0, pending.Length);
                Buffer.BlockCopy(data, offset, all, pending.Length, length);
                if (last)
                {
                    pending = new byte[0];
                    return t.TransformFinalBlock(all, 0, all.Length);
                }
                int whole = all.Length - all.Length % t.InputBlockSize;
                byte[] output = new byte[whole + t.OutputBlockSize];
                int n = whole > 0 ? t.TransformBlock(all, 0, whole, output, 0) : 0;
                pending = new byte[all.Length - whole];
                Buffer.BlockCopy(all, whole, pending, 0, pending.Length);
                Array.Resize(ref output, n);
                return output;
            }
        }

        private sealed class BufferedWorker : Worker
        {
            private readonly BufferedBlockCipher c;
            public BufferedWorker(BufferedBlockCipher c) { this.c = c; }
            public override byte[] Run(byte[] data, int offset, int length, bool last)
            {
                try
                {
                    return last ? c.DoFinal(data, offset, length) : c.ProcessBytes(data, offset, length) ?? new byte[0];
                }
                catch (CryptoException ex) { throw new CryptographicException(ex.Message, ex); }
            }
        }

        private sealed class StreamWorker : Worker
        {
            private readonly IStreamCipher c;
            public StreamWorker(IStreamCipher c) { this.c = c; }
            public override byte[] Run(byte[] data, int offset, int length, bool last)
            {
                byte[] output = new byte[length];
                c.ProcessBytes(data, offset, length, output, 0);
                return output;
            }
        }

        private sealed class AeadWorker : Worker
        {
            private readonly IAeadCipher c;
            public AeadWorker(IAeadCipher c) { this.c = c; }
            public override byte[] Run(byte[] data, int offset, int length, bool last)
            {
                byte[] output = new byte[last ? c.GetOutputSize(length) : c.GetUpdateOutputSize(length)];
                try
                {
                    int n = c.ProcessBytes(data, offset, length, output, 0);
                    if (last) n += c.DoFinal(output, n);
                    Array.Resize(ref output, n);
                    return output;
                }
                catch (InvalidCipherTextException ex) { throw new CryptographicException(ex.Message, ex); }
            }
        }

        // CFB and OFB with the feedback size of the settings (full block by default, as OpenPGP
        // uses), and CTR (mode 6); no padding, so any length goes through and the state runs on
        // from call to call
        private sealed class FeedbackWorker : Worker
        {
            private readonly eJf owner;
            private readonly bool encrypt;
            private readonly int kind;
            private readonly int segment;
            private byte[] register, stream, fed;
            private int used;

            public FeedbackWorker(eJf owner, bool encrypt, int kind)
            {
                this.owner = owner;
                this.encrypt = encrypt;
                this.kind = kind;
                int bs = owner.BlockBytes();
                segment = kind == (int)CipherMode.CFB ? Math.Min(Math.Max(owner.feedback, 1), bs) : bs;
                register = new byte[bs];
                Buffer.BlockCopy(owner.iv, 0, register, 0, Math.Min(bs, owner.iv.Length));
                fed = new byte[segment];
                used = segment;
            }

            public override byte[] Run(byte[] data, int offset, int length, bool last)
            {
                byte[] output = new byte[length];
                for (int n = 0; n < length; n++)
                {
                    if (used == segment) Next();
                    byte input = data[offset + n];
                    byte result = (byte)(input ^ stream[used]);
                    fed[used] = encrypt ? result : input;
                    output[n] = result;
                    used++;
                }
                return output;
            }

            private void Next()
            {
                if (stream != null)
                {
                    if (kind == (int)CipherMode.CFB)
                    {
                        // the register moves on by the segment, which takes in the ciphertext
                        Buffer.BlockCopy(register, segment, register, 0, register.Length - segment);
                        Buffer.BlockCopy(fed, 0, register, register.Length - segment, segment);
                    }
                    else if (kind == (int)CipherMode.OFB)
                    {
                        register = stream;
                    }
                    else
                    {
                        for (int i = register.Length - 1; i >= 0 && ++register[i] == 0; i--) { }
                    }
                }
                stream = owner.EncryptBlock(register);
                used = 0;
            }
        }

        // ---- random numbers and cipher facts ----

        /// <summary>length random bytes.</summary>
        public static byte[] X(int length)
        {
            byte[] buffer = new byte[length];
            lock (random) random.GetBytes(buffer);
            return buffer;
        }

        /// <summary>The block size of a cipher in bits (8 for the stream ciphers).</summary>
        public static int RL(string name)
        {
            switch (Normalise(name))
            {
                case "aes": case "rijndael": case "twofish": case "camellia": return 128;
                case "des": case "3des": case "tripledes": case "desede": case "rc2": case "blowfish":
                case "cast5": case "idea": case "tea": case "xtea": case "xxtea": return 64;
            }
            return 8;
        }

        /// <summary>The default key size of a cipher in bits.</summary>
        public static int RR(string name)
        {
            switch (Normalise(name))
            {
                case "aes": case "rijndael": case "twofish": case "chacha20": case "salsa20": return 256;
                case "3des": case "tripledes": case "desede": return 192;
                case "des": return 64;
            }
            return 128;
        }

        /// <summary>Whether a key size (bits) fits the cipher.</summary>
        public static bool nf(string name, int bits)
        {
            switch (Normalise(name))
            {
                case "aes": case "rijndael": case "twofish": case "camellia": return bits == 128 || bits == 192 || bits == 256;
                case "des": return bits == 64;
                case "3des": case "tripledes": case "desede": return bits == 128 || bits == 192;
                case "rc2": return bits >= 40 && bits <= 1024 && bits % 8 == 0;
                case "rc4": return bits >= 40 && bits <= 2048 && bits % 8 == 0;
                case "blowfish": return bits >= 32 && bits <= 448 && bits % 8 == 0;
                case "cast5": return bits >= 40 && bits <= 128 && bits % 8 == 0;
                case "chacha20": return bits == 256;
                case "salsa20": return bits == 128 || bits == 256;
            }
            return bits == RR(name);
        }

        /// <summary>Whether a block size (bits) fits the cipher: Rijndael takes 128, 192 and 256.</summary>
        public static bool np(string name, int bits)
        {
            if (Normalise(name) == "rijndael") return bits == 128 || bits == 192 || bits == 256;
            return bits == RL(name);
        }

        /// <summary>PBKDF2 (RFC 8018) with the HMAC named (HMACSHA256, HMAC-SHA1, ...): length bytes.</summary>
        public static byte[] S(string hmacName, byte[] password, byte[] salt, int iterations, int length)
        {
            string hash = Normalise(hmacName);
            if (hash.StartsWith("hmac")) hash = hash.Substring(4);
            Pkcs5S2ParametersGenerator generator = new Pkcs5S2ParametersGenerator(Digest(hash));
            generator.Init(password, salt ?? new byte[0], iterations);
            return ((KeyParameter)generator.GenerateDerivedMacParameters(length * 8)).GetKey();
        }

        // ---- RSA (PKCS#1 v1.5) ----
        private RSAParameters rsaKey;

        /// <summary>Takes an RSA key (public, or private with D).</summary>
        public void t(RSAParameters key)
        {
            JzP.cz(ref key);
            rsaKey = key;
        }

        private RSACryptoServiceProvider Rsa()
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaKey);
            return rsa;
        }

        /// <summary>Decrypts with the private key.</summary>
        public byte[] i(byte[] data)
        {
            using (RSACryptoServiceProvider rsa = Rsa()) return rsa.Decrypt(data, false);
        }

        /// <summary>Encrypts with the public key.</summary>
        public byte[] F(byte[] data)
        {
            using (RSACryptoServiceProvider rsa = Rsa()) return rsa.Encrypt(data, false);
        }

        private RSA platformKey;

        /// <summary>Takes the private key of a certificate held by the platform (its handle).</summary>
        public void L(IntPtr certificateHandle)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificateHandle);
            platformKey = cert.PrivateKey as RSA;
            if (platformKey == null) throw new ewr(10192, "Unable to decrypt data (No private keys)");
        }

        /// <summary>Decrypts a key with the platform key taken by L(IntPtr): PKCS#1 v1.5, or OAEP with the hash.</summary>
        public byte[] P(byte[] data, bool oaep, byte[] label, string oaepHash, string mgfHash)
        {
            if (!oaep) return platformKey.Decrypt(data, RSAEncryptionPadding.Pkcs1);
            switch ((oaepHash ?? "").ToLowerInvariant().Replace("-", ""))
            {
                case "": case "sha1": return platformKey.Decrypt(data, RSAEncryptionPadding.OaepSHA1);
                case "sha256": return platformKey.Decrypt(data, RSAEncryptionPadding.OaepSHA256);
                case "sha384": return platformKey.Decrypt(data, RSAEncryptionPadding.OaepSHA384);
                case "sha512": return platformKey.Decrypt(data, RSAEncryptionPadding.OaepSHA512);
                default: throw new ewr(10194, "Unsupported OAEP hash algorithm: " + oaepHash);
            }
        }

        /// <summary>Signs a digest made with the named hash.</summary>
        public byte[] L(byte[] digest, string hashName)
        {
            using (RSACryptoServiceProvider rsa = Rsa()) return rsa.SignHash(digest, Oid(hashName));
        }

        /// <summary>Verifies a signature of a digest made with the named hash.</summary>
        public bool u(byte[] signature, byte[] digest, string hashName)
        {
            using (RSACryptoServiceProvider rsa = Rsa()) return rsa.VerifyHash(digest, Oid(hashName), signature);
        }

        private static string Oid(string hashName)
        {
            string n = Normalise(hashName);
            string oid = CryptoConfig.MapNameToOID(n == "sha" ? "sha1" : n);
            if (oid == null) throw new CryptographicException("Unsupported hash algorithm: " + hashName + ".");
            return oid;
        }

        // ---- DSA (signature r||s, each as long as Q) ----
        private DSAParameters dsaKey;

        /// <summary>Takes a DSA key (public, or private with X).</summary>
        public void u(DSAParameters key)
        {
            JzP.cM(ref key);
            dsaKey = key;
        }

        /// <summary>Signs a digest (as long as Q); the hash name is not needed by DSA.</summary>
        public byte[] H(byte[] digest, string hashName)
        {
            if (dsaKey.Q.Length == 20)
            {
                using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider())
                {
                    dsa.ImportParameters(dsaKey);
                    return dsa.CreateSignature(digest);
                }
            }
            // DSA with a longer Q (FIPS 186-3), which the .NET Framework provider lacks
            DsaSigner signer = new DsaSigner();
            signer.Init(true, DsaPrivate());
            BigInteger[] rs = signer.GenerateSignature(digest);
            return Join(rs[0], rs[1], dsaKey.Q.Length);
        }

        /// <summary>Verifies an r||s signature of a digest.</summary>
        public bool o(byte[] signature, byte[] digest, string hashName)
        {
            if (dsaKey.Q.Length == 20)
            {
                using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider())
                {
                    dsa.ImportParameters(dsaKey);
                    return dsa.VerifySignature(digest, signature);
                }
            }
            DsaSigner verifier = new DsaSigner();
            verifier.Init(false, new DsaPublicKeyParameters(new BigInteger(1, dsaKey.Y), DsaDomain()));
            int half = signature.Length / 2;
            return verifier.VerifySignature(digest, new BigInteger(1, signature, 0, half), new BigInteger(1, signature, half, signature.Length - half));
        }

        private DsaParameters DsaDomain()
        {
            return new DsaParameters(new BigInteger(1, dsaKey.P), new BigInteger(1, dsaKey.Q), new BigInteger(1, dsaKey.G));
        }

        private DsaPrivateKeyParameters DsaPrivate()
        {
            return new DsaPrivateKeyParameters(new BigInteger(1, dsaKey.X), DsaDomain());
        }

        private static byte[] Join(BigInteger r, BigInteger s, int size)
        {
            byte[] result = new byte[size * 2];
            byte[] rb = r.ToByteArrayUnsigned(), sb = s.ToByteArrayUnsigned();
            Buffer.BlockCopy(rb, 0, result, size - rb.Length, rb.Length);
            Buffer.BlockCopy(sb, 0, result, size * 2 - sb.Length, sb.Length);
            return result;
        }

        // ---- elliptic curves ----
        private JzK ecKey;

        /// <summary>Takes an EC key.</summary>
        public void H(JzK key)
        {
            ecKey = key;
        }

        /// <summary>ECDSA: signs a digest; r||s, each JzK.S() bytes.</summary>
        public byte[] k(byte[] digest)
        {
            ECDsaSigner signer = new ECDsaSigner();
            signer.Init(true, new ECPrivateKeyParameters(new BigInteger(1, ecKey.H), ecKey.Domain()));
            BigInteger[] rs = signer.GenerateSignature(digest);
            return Join(rs[0], rs[1], ecKey.S());
        }

        /// <summary>ECDSA: verifies an r||s signature of a digest.</summary>
        public bool nn(byte[] digest, byte[] signature)
        {
            ECDsaSigner verifier = new ECDsaSigner();
            verifier.Init(false, new ECPublicKeyParameters(ecKey.Q(), ecKey.Domain()));
            int half = signature.Length / 2;
            return verifier.VerifySignature(digest, new BigInteger(1, signature, 0, half), new BigInteger(1, signature, half, signature.Length - half));
        }

        /// <summary>Ed25519: signs the whole digest as the message; 64 bytes.</summary>
        public byte[] o(byte[] digest)
        {
            byte[] signature = new byte[Ed25519.SignatureSize];
            // the seed comes from an OpenPGP integer, whose leading zero bytes are dropped
            byte[] seed = new byte[Ed25519.SecretKeySize];
            Buffer.BlockCopy(ecKey.uzr, 0, seed, seed.Length - ecKey.uzr.Length, ecKey.uzr.Length);
            Ed25519.Sign(seed, 0, digest, 0, digest.Length, signature, 0);
            return signature;
        }

        /// <summary>Ed25519: verifies a 64-byte signature of the digest.</summary>
        public bool nU(byte[] digest, byte[] signature)
        {
            if (signature.Length != Ed25519.SignatureSize || ecKey.W == null || ecKey.W.Length != Ed25519.PublicKeySize) return false;
            return Ed25519.Verify(signature, 0, ecKey.W, 0, digest, 0, digest.Length);
        }

        /// <summary>
        /// ECDH with this (private) key and the peer's public key, then the one-step KDF of
        /// NIST SP 800-56A that OpenPGP uses (RFC 6637): hash(00000001 || Z || the other info
        /// parts in order).
        /// </summary>
        public byte[] O(JzK peer, string hashName, byte[] info1, byte[] info2, byte[] info3, byte[] info4, byte[] info5)
        {
            byte[] z = SharedSecret(peer);
            IDigest d = Digest(hashName);
            d.BlockUpdate(new byte[] { 0, 0, 0, 1 }, 0, 4);
            d.BlockUpdate(z, 0, z.Length);
            foreach (byte[] part in new[] { info1, info2, info3, info4, info5 })
                if (part != null) d.BlockUpdate(part, 0, part.Length);
            byte[] result = new byte[d.GetDigestSize()];
            d.DoFinal(result, 0);
            return result;
        }

        private byte[] SharedSecret(JzK peer)
        {
            if (ecKey.L())
            {
                byte[] z = new byte[X25519.PointSize];
                // little-endian; the high zero bytes an OpenPGP integer drops come back at the end
                byte[] scalar = ecKey.uzr;
                if (scalar.Length < X25519.ScalarSize) Array.Resize(ref scalar, X25519.ScalarSize);
                if (!X25519.CalculateAgreement(scalar, 0, peer.W, 0, z, 0))
                    throw new CryptographicException("Invalid Curve25519 point.");
                return z;
            }
            ECDHBasicAgreement agreement = new ECDHBasicAgreement();
            agreement.Init(new ECPrivateKeyParameters(new BigInteger(1, ecKey.H), ecKey.Domain()));
            return Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(ecKey.S(),
                agreement.CalculateAgreement(new ECPublicKeyParameters(peer.Q(), peer.Domain())));
        }

        /// <summary>A new key pair on the curve (an ECDH ephemeral key, for one).</summary>
        public static JzK a(int curve)
        {
            JzK key = new JzK();
            key.uzs = curve;
            if (key.L())
            {
                key.uzr = X(X25519.ScalarSize);
                key.W = new byte[X25519.PointSize];
                X25519.ScalarMultBase(key.uzr, 0, key.W, 0);
            }
            else if (key.fv())
            {
                key.uzr = X(Ed25519.SecretKeySize);
                key.W = new byte[Ed25519.PublicKeySize];
                Ed25519.GeneratePublicKey(key.uzr, 0, key.W, 0);
            }
            else
            {
                ECKeyPairGenerator generator = new ECKeyPairGenerator();
                generator.Init(new ECKeyGenerationParameters(key.Domain(), new Org.BouncyCastle.Security.SecureRandom()));
                AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
                key.H = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(key.S(), ((ECPrivateKeyParameters)pair.Private).D);
                key.SetPoint(((ECPublicKeyParameters)pair.Public).Q);
            }
            return key;
        }
    }
}
