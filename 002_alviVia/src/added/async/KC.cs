namespace alviVia
{
    /// <summary>
    /// A key of the async engine as the certificate helper Na encodes it (Na.gK): dkh is the key type,
    /// 3 an elliptic-curve key on a Weierstrass curve, held in W, and 4 a key on a raw curve (Ed25519,
    /// Ed448, X25519, X448), held in dki. The EC key slot Jxq fills it to write its key.
    /// </summary>
    internal partial class KC
    {
        public int dkh;
        public dv W = new dv();
        public dv dki = new dv();
    }
}
