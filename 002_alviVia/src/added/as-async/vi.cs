using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;

namespace alviVia
{
    /// <summary>The parameters of RSAES-OAEP key transport (RFC 4055): the hash h, the mask generation W (its hash W.s) and the label source Y (the label in Y.R.s).</summary>
    internal sealed class vi : NJ
    {
        public rC h;
        public Mgf W;
        public rC Y;

        internal override void Read(Asn1Encodable value)
        {
            base.Read(value);
            RsaesOaepParameters oaep = RsaesOaepParameters.GetInstance(value);
            h = new rC();
            h.Read(oaep.HashAlgorithm);
            W = new Mgf();
            W.s.Read(Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier.GetInstance(oaep.MaskGenAlgorithm.Parameters));
            Y = new rC();
            Y.Read(oaep.PSourceAlgorithm);
        }
    }
}
