using System;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;

namespace alviVia
{
    /// <summary>
    /// An elliptic-curve key of the async engine (OpenPGP ECDSA, ECDH and EdDSA keys; twin of the sync
    /// JzK). I is the curve code: 0 P-256, 1 P-384, 2 P-521, 3 Ed25519, 5 Curve25519, 10 secp256k1,
    /// 14/16/17 brainpoolP256r1/P384r1/P512r1. On the Weierstrass curves U is the private scalar
    /// (big-endian) and A, dbq the public point's x and y; on the two 25519 curves dbs is the raw
    /// private key and dbr the raw 32-byte public key. The curve tables come from BouncyCastle.
    /// </summary>
    internal class dv
    {
        public int I;
        public byte[] U;
        public byte[] A;
        public byte[] dbq;
        public byte[] dbs;
        public byte[] dbr;

        /// <summary>Ed25519 (EdDSA): raw points, and the whole digest is signed.</summary>
        public bool nA()
        {
            return I == 3;
        }

        /// <summary>Curve25519 (ECDH): raw points.</summary>
        public bool z()
        {
            return I == 5;
        }

        /// <summary>The length in bytes of one coordinate (and of r and s in a signature).</summary>
        public int C()
        {
            if (nA() || z()) return 32;
            return (Domain().Curve.FieldSize + 7) / 8;
        }

        /// <summary>
        /// Takes a key from a CNG key blob (BCRYPT_ECCKEY_BLOB: a little-endian magic and coordinate
        /// length, then x, y and, in a private blob, d). The ECDSA and ECDH magics of P-256, P-384
        /// and P-521 are read.
        /// </summary>
        public void w(byte[] blob)
        {
            if (blob == null || blob.Length < 8) throw new Jqo(144, "Invalid CNG key blob.");
            int magic = BitConverter.ToInt32(blob, 0), size = BitConverter.ToInt32(blob, 4);
            // "ECS1".."ECS6" (ECDSA) and "ECK1".."ECK6" (ECDH): odd public, even private, 1/2 P-256, 3/4 P-384, 5/6 P-521
            int kind = (magic >> 24) - '1';
            if (((magic & 0xFFFFFF) != 0x534345 && (magic & 0xFFFFFF) != 0x4B4345) || kind < 0 || kind > 5)
                throw new Jqo(144, "Unsupported CNG key blob.");
            bool isPrivate = kind % 2 == 1;
            if (size <= 0 || blob.Length < 8 + size * (isPrivate ? 3 : 2)) throw new Jqo(144, "Invalid CNG key blob.");
            I = kind / 2;
            A = Part(blob, 8, size);
            dbq = Part(blob, 8 + size, size);
            U = isPrivate ? Part(blob, 8 + 2 * size, size) : null;
            dbs = null;
            dbr = null;
        }

        private static byte[] Part(byte[] data, int offset, int length)
        {
            byte[] part = new byte[length];
            Buffer.BlockCopy(data, offset, part, 0, length);
            return part;
        }

        /// <summary>
        /// Checks the key before it is loaded. On the Weierstrass curves a public point must lie on
        /// the curve (in its prime-order subgroup) and a private scalar in 1..n-1; the raw curves
        /// need keys of their length. With strict, a key holding both parts must have them match.
        /// </summary>
        public void L(bool strict)
        {
            if (I >= 3 && I <= 6)
            {
                int size = US(I);
                if (dbr != null && dbr.Length != size) throw new System.Security.Cryptography.CryptographicException("Invalid ECC public key.");
                if (dbs != null && dbs.Length != (I == 4 ? Org.BouncyCastle.Math.EC.Rfc8032.Ed448.SecretKeySize : size)) throw new System.Security.Cryptography.CryptographicException("Invalid ECC private key.");
                if (!strict || dbr == null || dbs == null) return;
                byte[] derived = new byte[size];
                switch (I)
                {
                    case 3: Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.GeneratePublicKey(dbs, 0, derived, 0); break;
                    case 4: Org.BouncyCastle.Math.EC.Rfc8032.Ed448.GeneratePublicKey(dbs, 0, derived, 0); break;
                    case 5: Org.BouncyCastle.Math.EC.Rfc7748.X25519.ScalarMultBase(dbs, 0, derived, 0); break;
                    default: Org.BouncyCastle.Math.EC.Rfc7748.X448.ScalarMultBase(dbs, 0, derived, 0); break;
                }
                if (!Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(derived, dbr)) throw new System.Security.Cryptography.CryptographicException("The ECC private key does not match the public key.");
                return;
            }
            if (U == null && (A == null || dbq == null)) return;
            ECDomainParameters domain = Domain();
            ECPoint given = null;
            if (A != null && dbq != null)
            {
                try
                {
                    given = domain.Curve.CreatePoint(new Org.BouncyCastle.Math.BigInteger(1, A), new Org.BouncyCastle.Math.BigInteger(1, dbq));
                }
                catch (ArgumentException ex)
                {
                    throw new System.Security.Cryptography.CryptographicException("Invalid ECC public key.", ex);
                }
                if (given.IsInfinity || !given.IsValid()) throw new System.Security.Cryptography.CryptographicException("The ECC public key is not a point of the curve.");
            }
            if (U == null) return;
            Org.BouncyCastle.Math.BigInteger d = new Org.BouncyCastle.Math.BigInteger(1, U);
            if (d.SignValue <= 0 || d.CompareTo(domain.N) >= 0) throw new System.Security.Cryptography.CryptographicException("Invalid ECC private key.");
            if (strict && given != null && !domain.G.Multiply(d).Normalize().Equals(given))
                throw new System.Security.Cryptography.CryptographicException("The ECC private key does not match the public key.");
        }

        private static readonly string[] CurveNames =
        {
            "secp256r1", "secp384r1", "secp521r1", "Ed25519", "Ed448", "Curve25519", "Curve448",
            null, null, null, "secp256k1", null, null, null, "BrainpoolP256r1", null, "BrainpoolP384r1", "BrainpoolP512r1",
        };

        /// <summary>The name of a curve code; "" for an unknown code.</summary>
        public static string Ub(int curve)
        {
            return curve >= 0 && curve < CurveNames.Length && CurveNames[curve] != null ? CurveNames[curve] : "";
        }

        /// <summary>The curve code of a name (case ignored; also X25519, X448, P-256, P-384, P-521); -1 when unknown.</summary>
        public static int UO(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            switch (n)
            {
                case "x25519": return 5;
                case "x448": return 6;
                case "p-256": case "p256": case "prime256v1": return 0;
                case "p-384": case "p384": return 1;
                case "p-521": case "p521": return 2;
            }
            for (int i = 0; i < CurveNames.Length; i++)
                if (CurveNames[i] != null && CurveNames[i].ToLowerInvariant() == n) return i;
            return -1;
        }

        /// <summary>The key size of a curve code in bytes (of a coordinate, or of a raw public key); 0 for an unknown code.</summary>
        public static int US(int curve)
        {
            switch (curve)
            {
                case 3: return Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.PublicKeySize;
                case 4: return Org.BouncyCastle.Math.EC.Rfc8032.Ed448.PublicKeySize;
                case 5: return Org.BouncyCastle.Math.EC.Rfc7748.X25519.PointSize;
                case 6: return Org.BouncyCastle.Math.EC.Rfc7748.X448.PointSize;
            }
            if (Ub(curve).Length == 0) return 0;
            dv key = new dv();
            key.I = curve;
            return key.C();
        }

        /// <summary>The public point; derived from U when only that is set.</summary>
        internal ECPoint Q()
        {
            ECDomainParameters domain = Domain();
            if (A != null && dbq != null)
                return domain.Curve.CreatePoint(new Org.BouncyCastle.Math.BigInteger(1, A), new Org.BouncyCastle.Math.BigInteger(1, dbq));
            if (U != null) return domain.G.Multiply(new Org.BouncyCastle.Math.BigInteger(1, U)).Normalize();
            throw new Jqo(144, "The ECC key has no public point.");
        }

        /// <summary>The domain parameters of a Weierstrass curve.</summary>
        internal ECDomainParameters Domain()
        {
            string name;
            switch (I)
            {
                case 0: name = "secp256r1"; break;
                case 1: name = "secp384r1"; break;
                case 2: name = "secp521r1"; break;
                case 10: name = "secp256k1"; break;
                case 14: name = "brainpoolP256r1"; break;
                case 16: name = "brainpoolP384r1"; break;
                case 17: name = "brainpoolP512r1"; break;
                default: throw new Jqo(144, "Unknown ecc algorithm: " + I + ".");
            }
            X9ECParameters x9 = ECNamedCurveTable.GetByName(name);
            return new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H, x9.GetSeed());
        }
    }
}
