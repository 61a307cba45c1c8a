using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>An OCTET STRING of the async CMS structures (its bytes in s).</summary>
    internal sealed class Nx : NJ
    {
        public Nx()
        {
        }

        public Nx(byte[] content)
        {
            s = content ?? new byte[0];
        }

        internal override void Write(Ber w)
        {
            w.Tlv(0x04, s);
        }

        internal override void Read(Asn1Encodable value)
        {
            s = Asn1OctetString.GetInstance(value).GetOctets();
        }
    }
}
