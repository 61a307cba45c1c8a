namespace alviVia
{
    /// <summary>
    /// The parameters of an ElGamal key (OpenPGP algorithm 16; twin of the sync ePx), as big-endian
    /// integers: P the prime, G the generator, Y the public value, D the private exponent X.
    /// </summary>
    internal class gY
    {
        public byte[] P;
        public byte[] G;
        public byte[] Y;
        public byte[] D;
    }
}
