using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>An object identifier of the async CMS structures (t, dotted).</summary>
    internal sealed class Ng : NJ
    {
        public string t = "";

        internal override void Write(Ber w)
        {
            w.Raw(new DerObjectIdentifier(t).GetDerEncoded());
        }

        internal override void Read(Asn1Encodable value)
        {
            t = DerObjectIdentifier.GetInstance(value).Id;
        }
    }
}
