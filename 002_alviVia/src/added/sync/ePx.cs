namespace alviVia
{
    /// <summary>
    /// The parameters of an ElGamal key (OpenPGP algorithm 16), as big-endian integers: t the prime
    /// P, i the generator G, B the public value Y, c the private exponent X.
    /// </summary>
    internal class ePx
    {
        public byte[] t;
        public byte[] i;
        public byte[] B;
        public byte[] c;
    }
}
