using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>
    /// A key transport recipient of enveloped data (CMS KeyTransRecipientInfo) as read: the version M, the
    /// recipient's certificate named by issuer and serial number (P) or by subject key identifier (x.s; empty
    /// when P is used), the key encryption algorithm X and the encrypted content key b.
    /// </summary>
    internal sealed class vf : NJ
    {
        public Nw M = new Nw();
        public vt P = new vt();
        public Nx x = new Nx();
        public rC X = new rC();
        public Nx b = new Nx();

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            M.Read(sequence[0]);
            Asn1TaggedObject keyId = sequence[1] as Asn1TaggedObject;
            if (keyId != null) x.s = Asn1OctetString.GetInstance(keyId, false).GetOctets();
            else P.Read(sequence[1]);
            X.Read(sequence[2]);
            b.Read(sequence[3]);
        }
    }
}
