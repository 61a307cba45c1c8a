using System;
using CryptographicException = System.Security.Cryptography.CryptographicException;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math.EC;

namespace alviVia
{
    /// <summary>
    /// What the sync elliptic-curve component (BBx, its key holder BBL, and the AS4 message's key
    /// agreement) asks of a key: copies, the parts it holds, a check, the CNG key blob it is loaded
    /// from and saved to, and the curve's name, size and object identifier (twin of the async dv).
    /// </summary>
    internal partial class JzK
    {
        private static readonly string[] CurveNames =
        {
            "secp256r1", "secp384r1", "secp521r1", "Ed25519", "Ed448", "Curve25519", "Curve448",
            null, null, null, "secp256k1", null, null, null, "brainpoolP256r1", null, "brainpoolP384r1", "brainpoolP512r1",
        };

        /// <summary>The name of a curve code; "" for an unknown code.</summary>
        public static string w(int curve)
        {
            return curve >= 0 && curve < CurveNames.Length && CurveNames[curve] != null ? CurveNames[curve] : "";
        }

        /// <summary>The key size of a curve code in bytes; 0 for an unknown code.</summary>
        public static int n(int curve)
        {
            if (curve == 3 || curve == 5) return 32;
            if (w(curve).Length == 0 || curve == 4 || curve == 6) return 0;
            JzK key = new JzK();
            key.uzs = curve;
            return key.S();
        }

        /// <summary>The object identifier of the key's curve ("" for an unknown one).</summary>
        public string u()
        {
            if (w(uzs).Length == 0) return "";
            Org.BouncyCastle.Asn1.DerObjectIdentifier oid = ECNamedCurveTable.GetOid(w(uzs));
            return oid == null ? "" : oid.Id;
        }

        /// <summary>A key stored as raw bytes (the 25519 curves).</summary>
        public bool fQ()
        {
            return fO();
        }

        /// <summary>Whether the key holds its public part.</summary>
        public bool C()
        {
            return fO() ? W != null && W.Length > 0 : point != null;
        }

        /// <summary>Whether the key holds its private part.</summary>
        public bool j()
        {
            return fO() ? uzr != null && uzr.Length > 0 : H != null && H.Length > 0;
        }

        /// <summary>Takes the curve and key of source (copies); the private part only with includePrivate.</summary>
        public void g(JzK source, bool includePrivate)
        {
            uzs = source.uzs;
            W = source.W == null ? null : (byte[])source.W.Clone();
            point = source.point;
            H = includePrivate && source.H != null ? (byte[])source.H.Clone() : null;
            uzr = includePrivate && source.uzr != null ? (byte[])source.uzr.Clone() : null;
            if (point == null && !fO() && source.H != null && !includePrivate) point = source.Q();
        }

        /// <summary>Drops the key (the private bytes are zeroed first); the curve stays.</summary>
        public void X()
        {
            if (H != null) Array.Clear(H, 0, H.Length);
            if (uzr != null) Array.Clear(uzr, 0, uzr.Length);
            H = uzr = W = null;
            point = null;
        }

        /// <summary>
        /// Takes a key from a CNG key blob (BCRYPT_ECCKEY_BLOB: a little-endian magic and coordinate
        /// length, then x, y and, in a private blob, d) of P-256, P-384 or P-521.
        /// </summary>
        public void F(byte[] blob)
        {
            if (blob == null || blob.Length < 8) throw new ewr(144, "Invalid CNG key blob.");
            int magic = BitConverter.ToInt32(blob, 0), size = BitConverter.ToInt32(blob, 4);
            int kind = (magic >> 24) - '1';
            if (((magic & 0xFFFFFF) != 0x534345 && (magic & 0xFFFFFF) != 0x4B4345) || kind < 0 || kind > 5)
                throw new ewr(144, "Unsupported CNG key blob.");
            bool isPrivate = kind % 2 == 1;
            if (size <= 0 || blob.Length < 8 + size * (isPrivate ? 3 : 2)) throw new ewr(144, "Invalid CNG key blob.");
            X();
            uzs = kind / 2;
            byte[] encoded = new byte[1 + 2 * size];
            encoded[0] = 4;
            Buffer.BlockCopy(blob, 8, encoded, 1, 2 * size);
            o(encoded);
            if (isPrivate)
            {
                H = new byte[size];
                Buffer.BlockCopy(blob, 8 + 2 * size, H, 0, size);
            }
        }

        /// <summary>
        /// The key as a CNG key blob (the form F reads): the ECDH magic when forKeyAgreement, else the
        /// ECDSA one; with includePrivate and a private scalar, the private blob. P-256, P-384, P-521.
        /// </summary>
        public byte[] V(bool includePrivate, bool forKeyAgreement)
        {
            if (uzs < 0 || uzs > 2) throw new ewr(144, "Unsupported CNG key curve: " + w(uzs) + ".");
            bool isPrivate = includePrivate && H != null && H.Length != 0;
            int size = S();
            ECPoint q = Q();
            byte[] blob = new byte[8 + size * (isPrivate ? 3 : 2)];
            int magic = ((uzs * 2 + (isPrivate ? 1 : 0) + '1') << 24) | (forKeyAgreement ? 0x4B4345 : 0x534345);
            Buffer.BlockCopy(BitConverter.GetBytes(magic), 0, blob, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(size), 0, blob, 4, 4);
            Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(q.AffineXCoord.ToBigInteger(), blob, 8, size);
            Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(q.AffineYCoord.ToBigInteger(), blob, 8 + size, size);
            if (isPrivate) Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(new Org.BouncyCastle.Math.BigInteger(1, H), blob, 8 + 2 * size, size);
            return blob;
        }

        /// <summary>
        /// Checks the key before it is loaded: a public point on the curve, a private scalar in
        /// 1..n-1, raw keys of their length; with strict, both parts must match. A bad key throws.
        /// </summary>
        public bool R(bool strict)
        {
            if (fO())
            {
                if (W == null && uzr == null) return false;
                if (W != null && W.Length != 32) throw new CryptographicException("Invalid ECC public key.");
                return true;
            }
            if (H == null && point == null) return false;
            ECDomainParameters domain = Domain();
            if (point != null && (point.IsInfinity || !point.IsValid())) throw new CryptographicException("The ECC public key is not a point of the curve.");
            if (H == null) return true;
            Org.BouncyCastle.Math.BigInteger d = new Org.BouncyCastle.Math.BigInteger(1, H);
            if (d.SignValue <= 0 || d.CompareTo(domain.N) >= 0) throw new CryptographicException("Invalid ECC private key.");
            if (strict && point != null && !domain.G.Multiply(d).Normalize().Equals(point))
                throw new CryptographicException("The ECC private key does not match the public key.");
            return true;
        }
    }
}
