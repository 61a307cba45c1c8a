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
