using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>
    /// CMS signed data of the async engine: the version B, the digest algorithms O, the encapsulated content A,
    /// the certificates P ([0], when present; read as rh items) and the signers e (rY items when written).
    /// </summary>
    internal sealed class ro : NJ
    {
        public Nw B = new Nw();
        public Set O = new Set();
        public Encap A = new Encap();
        public rS P = new rS();
        public Set e = new Set();

        internal override bool Streams()
        {
            return AnyStreams(A);
        }

        internal override void Write(Ber w)
        {
            w.Constructed(0x30, Streams(), B, O, A, P, e);
        }

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            B.Read(sequence[0]);
            O.Read(sequence[1], item => { rC alg = new rC(); alg.Read(item); return alg; });
            A.Read(sequence[2]);
            P.V(false);
            for (int i = 3; i < sequence.Count; i++)
            {
                Asn1TaggedObject tagged = sequence[i] as Asn1TaggedObject;
                if (tagged != null && tagged.TagNo == 0)
                {
                    P.V(true);
                    P.Read(Asn1Set.GetInstance(tagged, false), Certificate);
                }
                else if (tagged == null)
                {
                    e.Read(sequence[i], item => NJ.Open(item));
                }
            }
        }

        private static object Certificate(Asn1Encodable item)
        {
            rh choice = new rh();
            if (item.ToAsn1Object() is Asn1Sequence)
            {
                choice.t = new rt();
                choice.t.Read(item);
            }
            return choice;
        }
    }
}
