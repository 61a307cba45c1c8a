namespace alviVia
{
    /// <summary>What verifying a detached signature (eaM.a) found: the signer's certificate A, the digest algorithm M, the digest wxy, the capabilities a and the signature scheme N.</summary>
    internal sealed class eaw
    {
        public etP A;
        public string M = "";
        public byte[] wxy = new byte[0];
        public string a = "";
        public string N = "";
    }
}
