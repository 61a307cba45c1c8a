using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Math.EC.Rfc8032;

namespace alviVia
{
    /// <summary>
    /// The EC key handling the sync elliptic-curve component (BBx) asks of the crypto object: the
    /// key it holds, a new key pair, ECDSA signatures in either format, EdDSA with context or
    /// prehash, and the secret derivations other than the concatenation KDF (twin of the async xe).
    /// </summary>
    internal partial class eJf
    {
        /// <summary>The EC key held.</summary>
        public JzK Gk()
        {
            return ecKey ?? new JzK();
        }

        /// <summary>Drops the EC key held.</summary>
        public void V()
        {
            ecKey = null;
        }

        /// <summary>Takes an EC key; the CNG flag asks for the Windows key store, which is not here, so the key is held as is.</summary>
        public void z(JzK key, int cng)
        {
            H(key);
        }

        /// <summary>A new key pair on the curve (the CNG flag as in z).</summary>
        public static JzK nA(int curve, int cng)
        {
            return a(curve);
        }

        /// <summary>ECDSA signature of a digest: format 0 is r || s, any other DER SEQUENCE { r, s }.</summary>
        public byte[] ne(byte[] digest, int format)
        {
            byte[] raw = k(digest);
            if (format == 0) return raw;
            int half = raw.Length / 2;
            return new Org.BouncyCastle.Asn1.DerSequence(new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, raw, 0, half)),
                new Org.BouncyCastle.Asn1.DerInteger(new Org.BouncyCastle.Math.BigInteger(1, raw, half, half))).GetDerEncoded();
        }

        private void CheckEd25519()
        {
            if (ecKey == null || !ecKey.fv()) throw new ewr(144, "The key is not an EdDSA (Ed25519) key.");
        }

        /// <summary>EdDSA signature: prehashed takes data as the SHA-512 digest (Ed25519ph); otherwise Ed25519, or Ed25519ctx with a context.</summary>
        public byte[] X(byte[] data, bool prehashed, byte[] context)
        {
            CheckEd25519();
            if (ecKey.uzr == null) throw new ewr(144, "Cannot sign without a private key.");
            byte[] seed = new byte[Ed25519.SecretKeySize];
            Buffer.BlockCopy(ecKey.uzr, 0, seed, seed.Length - ecKey.uzr.Length, ecKey.uzr.Length);
            byte[] signature = new byte[Ed25519.SignatureSize];
            byte[] ctx = context ?? new byte[0];
            if (prehashed) Ed25519.SignPrehash(seed, 0, ctx, data, 0, signature, 0);
            else if (ctx.Length == 0) Ed25519.Sign(seed, 0, data, 0, data.Length, signature, 0);
            else Ed25519.Sign(seed, 0, ctx, data, 0, data.Length, signature, 0);
            return signature;
        }

        /// <summary>Whether signature is the EdDSA signature of data, chosen as in X.</summary>
        public bool w(byte[] data, byte[] signature, bool prehashed, byte[] context)
        {
            CheckEd25519();
            if (signature == null || signature.Length != Ed25519.SignatureSize || ecKey.W == null || ecKey.W.Length != Ed25519.PublicKeySize) return false;
            byte[] ctx = context ?? new byte[0];
            if (prehashed) return data.Length == 64 && Ed25519.VerifyPrehash(signature, 0, ecKey.W, 0, ctx, data, 0);
            if (ctx.Length == 0) return Ed25519.Verify(signature, 0, ecKey.W, 0, data, 0, data.Length);
            return Ed25519.Verify(signature, 0, ecKey.W, 0, ctx, data, 0, data.Length);
        }

        private static readonly string[] KdfHashes = { "SHA1", "SHA224", "SHA256", "SHA384", "SHA512", "RIPEMD160" };

        /// <summary>
        /// ECDH with the peer's public key, then the derivation method: 0-5 hash (prepend || Z ||
        /// append) and 6-11 HMAC of the same with hmacKey (Z when it is empty), each with SHA1, SHA224,
        /// SHA256, SHA384, SHA512, RIPEMD160 in that order; 12 the TLS 1.2 PRF (label, 64-byte seed;
        /// 48 bytes); 99 the raw Z.
        /// </summary>
        public byte[] D(JzK peer, int method, byte[] prepend, byte[] append, byte[] hmacKey)
        {
            if (method == 12 && (prepend == null || append == null || prepend.Length == 0 || append.Length != 64))
                throw new CryptographicException("TLSLabel must be set and TLSSeed must be 64 bytes long.");
            byte[] z = SharedSecret(peer);
            if (method == 99) return z;
            if (method == 12) return TlsPrf(z, prepend, append, 48);
            if (method < 0 || method > 11) throw new ewr(101, "Invalid key derivation method: " + method + ".");
            Org.BouncyCastle.Crypto.IDigest digest = Digest(KdfHashes[method % 6]);
            if (method >= 6)
            {
                Org.BouncyCastle.Crypto.Macs.HMac hmac = new Org.BouncyCastle.Crypto.Macs.HMac(digest);
                hmac.Init(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(hmacKey == null || hmacKey.Length == 0 ? z : hmacKey));
                foreach (byte[] part in new[] { prepend, z, append }) if (part != null) hmac.BlockUpdate(part, 0, part.Length);
                byte[] mac = new byte[hmac.GetMacSize()];
                hmac.DoFinal(mac, 0);
                return mac;
            }
            foreach (byte[] part in new[] { prepend, z, append }) if (part != null) digest.BlockUpdate(part, 0, part.Length);
            byte[] result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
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
                    byte[] input = new byte[a.Length + labelSeed.Length];
                    Buffer.BlockCopy(a, 0, input, 0, a.Length);
                    Buffer.BlockCopy(labelSeed, 0, input, a.Length, labelSeed.Length);
                    byte[] chunk = hmac.ComputeHash(input);
                    int take = Math.Min(chunk.Length, length - at);
                    Buffer.BlockCopy(chunk, 0, output, at, take);
                    at += take;
                }
            }
            return output;
        }
    }
}
