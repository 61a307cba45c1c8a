namespace alviVia
{
    /// <summary>
    /// A key transport recipient of enveloped data (CMS KeyTransRecipientInfo): the version d, the recipient's
    /// certificate named by issuer and serial number (k) or by subject key identifier (j.v; empty when k is
    /// used), the key encryption algorithm s and the encrypted content key B.
    /// </summary>
    internal sealed class eKo
    {
        public edL.Int d = new edL.Int();
        public eKi k = new eKi();
        public edL j = new edL();
        public edL.Alg s;
        public edL B = new edL();
    }
}
