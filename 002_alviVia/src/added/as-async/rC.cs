using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>An algorithm identifier of the async CMS structures: the algorithm (I) and its parameters (R; NULL unless set, left out with R.V(false)).</summary>
    internal sealed class rC : NJ
    {
        public Ng I = new Ng();
        public NJ R = new NJ();

        internal override void Write(Ber w)
        {
            w.Constructed(0x30, false, I, R);
        }

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            I.Read(sequence[0]);
            Asn1Encodable parameters = sequence.Count > 1 ? sequence[1] : null;
            if (parameters == null || parameters is Asn1Null)
            {
                R = new NJ();
                // An absent parameter gives V(false) and an explicit NULL gives V(true), so
                // writing it again keeps the form that was read.
                R.V(parameters != null);
                return;
            }
            switch (I.t)
            {
                // The three AES-GCM identifiers get vL, RSAES-OAEP gets vi, and any other OID is
                // kept as a plain NJ.
                case "2.16.840.1.101.3.4.1.6": case "2.16.840.1.101.3.4.1.26": case "2.16.840.1.101.3.4.1.46":
                    R = new vL();
                    break;
                case "1.2.840.113549.1.1.7":
                    R = new vi();
                    break;
                default:
                    R = new NJ();
                    break;
            }
            R.Read(parameters);
        }
    }
}
