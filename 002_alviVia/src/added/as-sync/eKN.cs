using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>The parameters of RC2-CBC content encryption (RFC 3370): read from their DER (w), the IV b and the effective key size B().</summary>
    internal sealed class eKN
    {
        public edL b = new edL();
        private int version = 58;

        public void w(byte[] encoded)
        {
            Asn1Object parameters = Asn1Object.FromByteArray(encoded);
            Asn1Sequence sequence = parameters as Asn1Sequence;
            if (sequence == null)
            {
                b.v = Asn1OctetString.GetInstance(parameters).GetOctets();
                return;
            }
            if (sequence.Count > 1)
            {
                version = DerInteger.GetInstance(sequence[0]).IntValueExact;
                b.v = Asn1OctetString.GetInstance(sequence[1]).GetOctets();
            }
            else b.v = Asn1OctetString.GetInstance(sequence[0]).GetOctets();
        }

        /// <summary>The effective key size in bits that the parameter version stands for (160 40, 120 64, 58 128).</summary>
        public int B()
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
