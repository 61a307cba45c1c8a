using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;

namespace alviVia
{
    /// <summary>The parameters of RSAES-OAEP key transport (RFC 4055): the hash s, the mask generation A (its hash j) and the label source c.</summary>
    internal sealed class eKh : edL
    {
        public Alg s;
        public Mgf A;
        public Alg c;

        internal sealed class Mgf
        {
            public Alg j;
        }

        public eKh(Asn1Encodable parameters) : base(parameters)
        {
            RsaesOaepParameters oaep = RsaesOaepParameters.GetInstance(parameters);
            s = new Alg(oaep.HashAlgorithm);
            A = new Mgf();
            A.j = new Alg(Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier.GetInstance(oaep.MaskGenAlgorithm.Parameters));
            c = new Alg(oaep.PSourceAlgorithm);
        }
    }
}
