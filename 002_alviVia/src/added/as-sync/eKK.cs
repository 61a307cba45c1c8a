using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>The parameters of AES-GCM content encryption (RFC 5084): the nonce k (and the tag length).</summary>
    internal sealed class eKK : edL
    {
        public edL k = new edL();

        public eKK(Asn1Encodable parameters) : base(parameters)
        {
            Org.BouncyCastle.Asn1.Cms.GcmParameters gcm = Org.BouncyCastle.Asn1.Cms.GcmParameters.GetInstance(parameters);
            k.v = gcm.GetNonce();
        }
    }
}
