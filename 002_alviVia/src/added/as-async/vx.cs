using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>The parameters of RC2-CBC content encryption (RFC 3370), read from their DER (F): the IV h and the effective key size a().</summary>
    internal sealed class vx
    {
        public Nx h = new Nx();
        private int version = 58;

        public void F(byte[] encoded)
        {
            Asn1Object parameters = Asn1Object.FromByteArray(encoded);
            Asn1Sequence sequence = parameters as Asn1Sequence;
            if (sequence == null)
            {
                h.s = Asn1OctetString.GetInstance(parameters).GetOctets();
                return;
            }
            if (sequence.Count > 1) version = DerInteger.GetInstance(sequence[0]).IntValueExact;
            h.s = Asn1OctetString.GetInstance(sequence[sequence.Count - 1]).GetOctets();
        }

        public int a()
        {
            switch (version)
            {
                case 160: return 40;
                case 120: return 64;
                case 58: return 128;
                default: return version >= 256 ? version : 32;
            }
        }
    }
}
