using System;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;

namespace alviVia
{
    /// <summary>
    /// An elliptic-curve key of the async engine (OpenPGP ECDSA, ECDH and EdDSA keys, the EC engine
    /// dr's and the EC key slot Jxq's; twin of the sync JzK). I is the curve code: 0 P-256, 1 P-384,
    /// 2 P-521, 3 Ed25519, 4 Ed448, 5 Curve25519, 6 Curve448, 10 secp256k1, 14/16/17
    /// brainpoolP256r1/P384r1/P512r1. On the Weierstrass curves U is the private scalar (big-endian)
    /// and A, dbq the public point's x and y; on the raw curves (3 to 6) dbs is the raw private key
    /// and dbr the raw public key. The curve tables come from BouncyCastle.
    /// </summary>
    internal partial class dv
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
            if (nO()) return US(I);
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

        /// <summary>
        /// The key as a CNG key blob (the form w reads): the ECDH magic when forKeyAgreement, else the
        /// ECDSA one; with includePrivate and a private scalar, the private blob (x, y, d), else the
        /// public one (x, y). P-256, P-384 and P-521 only.
        /// </summary>
        public byte[] r(bool includePrivate, bool forKeyAgreement)
        {
            if (I < 0 || I > 2) throw new Jqo(144, "Unsupported CNG key curve: " + Ub(I) + ".");
            bool isPrivate = includePrivate && U != null && U.Length != 0;
            int size = C();
            ECPoint q = Q();
            byte[] blob = new byte[8 + size * (isPrivate ? 3 : 2)];
            int magic = ((I * 2 + (isPrivate ? 1 : 0) + '1') << 24) | (forKeyAgreement ? 0x4B4345 : 0x534345);
            Buffer.BlockCopy(BitConverter.GetBytes(magic), 0, blob, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(size), 0, blob, 4, 4);
            Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(q.AffineXCoord.ToBigInteger(), blob, 8, size);
            Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(q.AffineYCoord.ToBigInteger(), blob, 8 + size, size);
            if (isPrivate) Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(new Org.BouncyCastle.Math.BigInteger(1, U), blob, 8 + 2 * size, size);
            return blob;
        }

        /// <summary>Ed25519.</summary>
        public bool nU()
        {
            return I == 3;
        }

        /// <summary>Ed448.</summary>
        public bool nn()
        {
            return I == 4;
        }

        /// <summary>X448 (ECDH on Curve448): raw points.</summary>
        public bool ne()
        {
            return I == 6;
        }

        /// <summary>An Edwards curve (Ed25519, Ed448: EdDSA only).</summary>
        public bool np()
        {
            return I == 3 || I == 4;
        }

        /// <summary>A Montgomery curve (Curve25519, Curve448: ECDH on raw points only).</summary>
        public bool nS()
        {
            return I == 5 || I == 6;
        }

        /// <summary>A curve whose keys are raw bytes (dbs, dbr) rather than a scalar and a point.</summary>
        public bool nO()
        {
            return np() || nS();
        }

        /// <summary>Whether the key holds its public part.</summary>
        public bool M()
        {
            return nO() ? Has(dbr) : Has(A) && Has(dbq);
        }

        /// <summary>Whether the key holds its private part.</summary>
        public bool t()
        {
            return nO() ? Has(dbs) : Has(U);
        }

        private static bool Has(byte[] value)
        {
            return value != null && value.Length != 0;
        }

        /// <summary>Takes the curve and key of source (copies); the private part only with includePrivate.</summary>
        public void E(dv source, bool includePrivate)
        {
            I = source.I;
            A = Copy(source.A);
            dbq = Copy(source.dbq);
            dbr = Copy(source.dbr);
            U = includePrivate ? Copy(source.U) : null;
            dbs = includePrivate ? Copy(source.dbs) : null;
        }

        private static byte[] Copy(byte[] value)
        {
            return value == null ? null : (byte[])value.Clone();
        }

        /// <summary>Drops the key (the private bytes are zeroed first); the curve stays.</summary>
        public void n()
        {
            if (U != null) Array.Clear(U, 0, U.Length);
            if (dbs != null) Array.Clear(dbs, 0, dbs.Length);
            U = null;
            A = null;
            dbq = null;
            dbs = null;
            dbr = null;
        }

        /// <summary>The private key: the raw private key on the raw curves, else the scalar.</summary>
        public byte[] S()
        {
            return nO() ? dbs : U;
        }

        /// <summary>The public key: the raw key on the raw curves, else the point encoded (04 x y, or 02/03 x compressed).</summary>
        public byte[] S(bool compressed)
        {
            if (nO())
            {
                if (!Has(dbr)) throw new Jqo(144, "The ECC key has no public point.");
                return dbr;
            }
            return Q().GetEncoded(compressed);
        }

        /// <summary>Takes the public key from its encoding (as S(bool) writes it).</summary>
        public void C(byte[] encoded)
        {
            if (nO())
            {
                dbr = Copy(encoded);
                return;
            }
            ECPoint point;
            try
            {
                point = Domain().Curve.DecodePoint(encoded).Normalize();
            }
            catch (ArgumentException ex)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid ECC public key.", ex);
            }
            int size = C();
            A = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, point.AffineXCoord.ToBigInteger());
            dbq = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, point.AffineYCoord.ToBigInteger());
        }

        /// <summary>Checks a peer's key before an agreement with this one: same curve, a public part, valid.</summary>
        public void M(dv peer)
        {
            if (peer == null || peer.I != I) throw new System.Security.Cryptography.CryptographicException("The peer key is not on the same curve.");
            if (!peer.M()) throw new System.Security.Cryptography.CryptographicException("The peer key has no public key.");
            peer.L(false);
        }

        /// <summary>The Weierstrass parameters of the curve (big-endian); null on the raw curves.</summary>
        public gh V()
        {
            if (nO()) return null;
            ECDomainParameters domain = Domain();
            ECPoint g = domain.G.Normalize();
            int size = C();
            gh curve = new gh();
            curve.dcz = gh.PrimeField;
            curve.dct = domain.Curve.Field.Characteristic.ToByteArrayUnsigned();
            curve.O = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, domain.Curve.A.ToBigInteger());
            curve.y = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, domain.Curve.B.ToBigInteger());
            curve.dcu = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, g.AffineXCoord.ToBigInteger());
            curve.c = Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(size, g.AffineYCoord.ToBigInteger());
            curve.dcv = domain.N.ToByteArrayUnsigned();
            curve.dcx = domain.H.IntValue;
            curve.Q = domain.Curve.FieldSize;
            return curve;
        }

        /// <summary>A new key pair on the curve (xe.a makes those of the curves other than Ed448 and Curve448).</summary>
        public static dv UY(int curve)
        {
            if (curve != 4 && curve != 6) return xe.a(curve);
            dv key = new dv();
            key.I = curve;
            Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
            if (curve == 4)
            {
                key.dbs = new byte[Org.BouncyCastle.Math.EC.Rfc8032.Ed448.SecretKeySize];
                key.dbr = new byte[Org.BouncyCastle.Math.EC.Rfc8032.Ed448.PublicKeySize];
                Org.BouncyCastle.Math.EC.Rfc8032.Ed448.GeneratePrivateKey(random, key.dbs);
                Org.BouncyCastle.Math.EC.Rfc8032.Ed448.GeneratePublicKey(key.dbs, 0, key.dbr, 0);
            }
            else
            {
                key.dbs = new byte[Org.BouncyCastle.Math.EC.Rfc7748.X448.ScalarSize];
                key.dbr = new byte[Org.BouncyCastle.Math.EC.Rfc7748.X448.PointSize];
                Org.BouncyCastle.Math.EC.Rfc7748.X448.GeneratePrivateKey(random, key.dbs);
                Org.BouncyCastle.Math.EC.Rfc7748.X448.ScalarMultBase(key.dbs, 0, key.dbr, 0);
            }
            return key;
        }

        /// <summary>The OtherInfo of the one-step KDF (NIST SP 800-56A): the fields in order, absent ones left out.</summary>
        public static byte[] k(byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
        {
            System.IO.MemoryStream other = new System.IO.MemoryStream();
            foreach (byte[] part in new[] { algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo })
                if (part != null) other.Write(part, 0, part.Length);
            return other.ToArray();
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
        /// A bad key throws; true when the key holds a part that passed, false when it holds none.
        /// </summary>
        public bool L(bool strict)
        {
            if (nO())
            {
                if (dbr == null && dbs == null) return false;
                int size = US(I);
                if (dbr != null && dbr.Length != size) throw new System.Security.Cryptography.CryptographicException("Invalid ECC public key.");
                if (dbs != null && dbs.Length != (I == 4 ? Org.BouncyCastle.Math.EC.Rfc8032.Ed448.SecretKeySize : size)) throw new System.Security.Cryptography.CryptographicException("Invalid ECC private key.");
                if (!strict || dbr == null || dbs == null) return true;
                byte[] derived = new byte[size];
                switch (I)
                {
                    case 3: Org.BouncyCastle.Math.EC.Rfc8032.Ed25519.GeneratePublicKey(dbs, 0, derived, 0); break;
                    case 4: Org.BouncyCastle.Math.EC.Rfc8032.Ed448.GeneratePublicKey(dbs, 0, derived, 0); break;
                    case 5: Org.BouncyCastle.Math.EC.Rfc7748.X25519.ScalarMultBase(dbs, 0, derived, 0); break;
                    default: Org.BouncyCastle.Math.EC.Rfc7748.X448.ScalarMultBase(dbs, 0, derived, 0); break;
                }
                if (!Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(derived, dbr)) throw new System.Security.Cryptography.CryptographicException("The ECC private key does not match the public key.");
                return true;
            }
            if (U == null && (A == null || dbq == null)) return false;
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
            if (U == null) return true;
            Org.BouncyCastle.Math.BigInteger d = new Org.BouncyCastle.Math.BigInteger(1, U);
            if (d.SignValue <= 0 || d.CompareTo(domain.N) >= 0) throw new System.Security.Cryptography.CryptographicException("Invalid ECC private key.");
            if (strict && given != null && !domain.G.Multiply(d).Normalize().Equals(given))
                throw new System.Security.Cryptography.CryptographicException("The ECC private key does not match the public key.");
            return true;
        }

        private static readonly string[] CurveNames =
        {
            "secp256r1", "secp384r1", "secp521r1", "Ed25519", "Ed448", "Curve25519", "Curve448",
            null, null, null, "secp256k1", null, null, null, "BrainpoolP256r1", null, "BrainpoolP384r1", "BrainpoolP512r1",
        };

        /// <summary>The object identifier of the key's curve ("" for an unknown one).</summary>
        public string H()
        {
            string name = Ub(I);
            if (name.Length == 0) return "";
            Org.BouncyCastle.Asn1.DerObjectIdentifier oid = ECNamedCurveTable.GetOid(name);
            return oid == null ? "" : oid.Id;
        }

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
