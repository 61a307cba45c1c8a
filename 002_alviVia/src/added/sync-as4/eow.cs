using System.Security.Cryptography.X509Certificates;

namespace alviVia
{
    /// <summary>
    /// Checks a certificate's chain against trusted CA certificates (j): P gives 0 when the chain is
    /// built and reaches one of them (or, with none given, a root the system trusts), else an error
    /// code (1227). Revocation is not checked.
    /// </summary>
    internal sealed class eow
    {
        private Bha authorities = new Bha();

        public void j(Bha value)
        {
            authorities = value ?? new Bha();
        }

        public int P(etP cert)
        {
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            if (authorities.Count > 0) chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            foreach (etP authority in authorities) chain.ChainPolicy.ExtraStore.Add(new X509Certificate2(authority.vh()));
            if (!chain.Build(new X509Certificate2(cert.vh()))) return 1227;
            if (authorities.Count == 0) return 0;
            foreach (X509ChainElement element in chain.ChainElements)
                foreach (etP authority in authorities)
                    if (element.Certificate.Thumbprint == new X509Certificate2(authority.vh()).Thumbprint) return 0;
            return 1227;
        }
    }
}
