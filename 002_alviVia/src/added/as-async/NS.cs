namespace alviVia
{
    /// <summary>An encoded CMS structure (Y) and where a streamed content goes in it (I; its length when nothing streams).</summary>
    internal sealed class NS
    {
        public byte[] Y;
        public int I;

        public NS(byte[] encoded, int split)
        {
            Y = encoded;
            I = split < 0 ? encoded.Length : split;
        }
    }
}
