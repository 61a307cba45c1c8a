namespace alviVia
{
    /// <summary>
    /// One signer of signed data (CMS SignerInfo) as the async engine writes it: the version s (1: named by issuer
    /// and serial number, got; 3: by subject key identifier, A), the digest algorithm I, the signed attributes P
    /// ([0], when present; their DER with the SET tag is what is signed), the signature algorithm k and the
    /// signature x.
    /// </summary>
    internal sealed class rY : NJ
    {
        public Nw s = new Nw();
        public vt got = new vt();
        public Nx A = new Nx();
        public rC I = new rC();
        public Set P = new Set();
        public rC k = new rC();
        public Nx x = new Nx();

        public rY()
        {
            P.tag = 0xA0;
            P.V(false);
        }

        internal override void Write(Ber w)
        {
            NJ id = got;
            if (s.e == 3)
            {
                Ber keyId = new Ber();
                keyId.Tlv(0x80, A.s);
                id = new Raw(keyId.Bytes());
            }
            w.Constructed(0x30, false, s, id, I, P, k, x);
        }

        private sealed class Raw : NJ
        {
            private readonly byte[] der;

            public Raw(byte[] der)
            {
                this.der = der;
            }

            internal override void Write(Ber w)
            {
                w.Raw(der);
            }
        }
    }
}
