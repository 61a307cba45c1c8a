namespace alviVia
{
    /// <summary>An attribute of a signer (content type, signing time, message digest, capabilities): its type d and its values e.</summary>
    internal sealed class vJ : NJ
    {
        public Ng d = new Ng();
        public Set e = new Set();

        internal override void Write(Ber w)
        {
            w.Constructed(0x30, false, d, e);
        }
    }
}
