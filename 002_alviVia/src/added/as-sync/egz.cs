namespace alviVia
{
    /// <summary>
    /// A key of the sync engine as the certificate helper egw reads and writes it (egw.Er, egw.EB): W is the key
    /// type, 3 an elliptic-curve key on a Weierstrass curve, held in b, and 4 a key on a raw curve (Ed25519,
    /// Curve25519), held in v.
    /// </summary>
    internal class egz
    {
        public int W;
        public JzK b = new JzK();
        public JzK v = new JzK();
    }
}
