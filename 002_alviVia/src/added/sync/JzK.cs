using System;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;

namespace alviVia
{
    /// <summary>
    /// An elliptic-curve key of the sync engine (OpenPGP ECDSA, ECDH and EdDSA keys). uzs is the
    /// curve code of BBJ.DE: 0 P-256, 1 P-384, 2 P-521, 3 Ed25519, 5 Curve25519, 10 secp256k1,
    /// 14/16/17 brainpoolP256r1/P384r1/P512r1. On the two 25519 curves W is the raw 32-byte public
    /// point and uzr the raw private key (Curve25519 little-endian); on the others H is the private
    /// scalar (big-endian) and the public point is set and read encoded (o, Y).
    /// </summary>
    internal partial class JzK
    {
        public int uzs;
        public byte[] W;
        public byte[] H;
        public byte[] uzr;
        private ECPoint point;

        /// <summary>Curve25519 (ECDH), whose points are raw.</summary>
        public bool L()
        {
            return uzs == 5;
        }

        /// <summary>Ed25519 (EdDSA), whose points are raw and which signs the whole digest.</summary>
        public bool fv()
        {
            return uzs == 3;
        }

        /// <summary>A curve whose point is stored raw (0x40-prefixed in a packet).</summary>
        public bool fO()
        {
            return fv() || L();
        }

        /// <summary>The length in bytes of one coordinate (and of r and s in a signature).</summary>
        public int S()
        {
            if (fO()) return 32;
            return (Domain().Curve.FieldSize + 7) / 8;
        }

        /// <summary>Sets the public point from its encoding (04 x y, or compressed 02/03 x).</summary>
        public void o(byte[] encoded)
        {
            point = Domain().Curve.DecodePoint(encoded);
        }

        /// <summary>The public point encoded, compressed or not; derived from H when only that is set.</summary>
        public byte[] Y(bool compressed)
        {
            return Q().GetEncoded(compressed);
        }

        internal ECPoint Q()
        {
            if (point == null && H != null)
                point = Domain().G.Multiply(new Org.BouncyCastle.Math.BigInteger(1, H)).Normalize();
            if (point == null) throw new ewr(144, "The ECC key has no public point.");
            return point;
        }

        internal void SetPoint(ECPoint value)
        {
            point = value.Normalize();
        }

        /// <summary>The domain parameters of a Weierstrass curve.</summary>
        internal ECDomainParameters Domain()
        {
            string name;
            switch (uzs)
            {
                case 0: name = "secp256r1"; break;
                case 1: name = "secp384r1"; break;
                case 2: name = "secp521r1"; break;
                case 10: name = "secp256k1"; break;
                case 14: name = "brainpoolP256r1"; break;
                case 16: name = "brainpoolP384r1"; break;
                case 17: name = "brainpoolP512r1"; break;
                default: throw new ewr(144, "Unknown ecc algorithm: " + uzs + ".");
            }
            X9ECParameters x9 = ECNamedCurveTable.GetByName(name);
            return new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H, x9.GetSeed());
        }
    }
}
