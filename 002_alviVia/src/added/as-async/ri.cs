/*
 * Builds RSASSA-PSS parameters from a hash OID, an MGF1 hash OID and a salt length, and writes
 * their DER unchanged into the enclosing encoding.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;

namespace alviVia
{
    /// <summary>The parameters of an RSASSA-PSS signature (RFC 4055): hash, mask generation hash and salt length (-1: the hash's length).</summary>
    internal sealed class ri : NJ
    {
        private readonly string hash, mgfHash;
        private readonly int salt;

        public ri(string hashOid, string mgfHashOid, int saltLength)
        {
            hash = hashOid;
            mgfHash = mgfHashOid;
            salt = saltLength;
        }

        internal override void Write(Ber w)
        {
            // A negative salt uses the digest size: a SHA-256 OID with -1 gives a salt length of
            // 32.
            int length = salt >= 0 ? salt : Org.BouncyCastle.Security.DigestUtilities.GetDigest(hash).GetDigestSize();
            // Both hashes carry explicit NULL parameters, and the trailer field is fixed at 1.
            RsassaPssParameters parameters = new RsassaPssParameters(
                new AlgorithmIdentifier(new DerObjectIdentifier(hash), DerNull.Instance),
                new AlgorithmIdentifier(PkcsObjectIdentifiers.IdMgf1, new AlgorithmIdentifier(new DerObjectIdentifier(mgfHash), DerNull.Instance)),
                new DerInteger(length), new DerInteger(1));
            w.Raw(parameters.GetDerEncoded());
        }
    }
}
