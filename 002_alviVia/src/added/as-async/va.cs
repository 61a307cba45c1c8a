using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>CMS enveloped data as read: the key transport recipients n (vf items; other kinds are skipped) and the encrypted content U.</summary>
    internal class va : NJ
    {
        public Set n = new Set();
        public EncContent U = new EncContent();

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            int at = 1;
            if (sequence[at] is Asn1TaggedObject) at++;
            Recipients(Asn1Set.GetInstance(sequence[at++]));
            U.Read(sequence[at]);
        }

        protected void Recipients(Asn1Set infos)
        {
            Set recipients = new Set();
            foreach (Asn1Encodable info in infos)
            {
                if (info is Asn1TaggedObject) continue;
                vf recipient = new vf();
                recipient.Read(info);
                recipients.j(recipient);
            }
            n = recipients;
        }
    }
}
