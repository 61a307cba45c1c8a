using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>CMS compressed data (RFC 3274): the compression algorithm gov (zlib) and the encapsulated, compressed content s.</summary>
    internal sealed class rz : NJ
    {
        public rC gov = new rC();
        public Encap s = new Encap();

        internal override bool Streams()
        {
            return AnyStreams(s);
        }

        internal override void Write(Ber w)
        {
            Nw version = new Nw();
            w.Constructed(0x30, Streams(), version, gov, s);
        }

        internal override void Read(Asn1Encodable value)
        {
            Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
            gov.Read(sequence[1]);
            s.Read(sequence[2]);
        }
    }
}
