using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>A small INTEGER of the async CMS structures (e): versions and capability parameters.</summary>
    internal sealed class Nw : NJ
    {
        public int e;

        internal override void Write(Ber w)
        {
            w.Raw(new DerInteger(e).GetDerEncoded());
        }

        internal override void Read(Asn1Encodable value)
        {
            e = DerInteger.GetInstance(value).IntValueExact;
        }
    }
}
