using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>CMS authenticated enveloped data (AES-GCM) as read: as enveloped data, with the authenticated attributes y (header and contents) and the tag gom.</summary>
    internal sealed class vv : va
    {
        public Auth y = new Auth();
        public Nx gom = new Nx();

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            int at = 1;
            if (sequence[at] is Asn1TaggedObject) at++;
            Recipients(Asn1Set.GetInstance(sequence[at++]));
            U.Read(sequence[at++]);
            Asn1TaggedObject attributes = sequence[at] as Asn1TaggedObject;
            if (attributes != null && attributes.TagNo == 1)
            {
                y.Read(attributes);
                at++;
            }
            gom.Read(sequence[at]);
        }
    }
}
