using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace alviVia
{
    /// <summary>A certificate in the async CMS structures: its DER (W; F reads it), and from it the issuer (Y.goq) and serial number (Y.gop) that name it.</summary>
    internal sealed class rt : NJ
    {
        public byte[] W = new byte[0];
        public Tbs Y = new Tbs();

        internal sealed class Tbs
        {
            public Name goq = new Name();
            public Serial gop = new Serial();
        }

        /// <summary>Reads a certificate from its DER.</summary>
        public void F(byte[] der)
        {
            W = der;
            X509CertificateStructure cert = X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(der));
            Y.goq.Read(cert.Issuer);
            Y.gop.Read(cert.SerialNumber);
        }

        public override byte[] L()
        {
            return W;
        }

        internal override void Write(Ber w)
        {
            w.Raw(W);
        }

        internal override void Read(Asn1Encodable value)
        {
            F(value.ToAsn1Object().GetDerEncoded());
        }
    }
}
