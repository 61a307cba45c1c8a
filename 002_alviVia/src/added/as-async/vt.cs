using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>The issuer and serial number that name a certificate in CMS: the issuer's name v (DER in v.P) and the serial number W (bytes in W.s).</summary>
    internal sealed class vt : NJ
    {
        public Name v = new Name();
        public Serial W = new Serial();

        internal override void Write(Ber w)
        {
            w.Constructed(0x30, false, v, W);
        }

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            v.Read(sequence[0]);
            W.Read(sequence[1]);
        }
    }
}
