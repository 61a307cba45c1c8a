using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>The parameters of AES-GCM content encryption (RFC 5084): the nonce W.</summary>
    internal sealed class vL : NJ
    {
        public Nx W = new Nx();

        internal override void Read(Asn1Encodable value)
        {
            base.Read(value);
            W.s = Org.BouncyCastle.Asn1.Cms.GcmParameters.GetInstance(value).GetNonce();
        }
    }
}
