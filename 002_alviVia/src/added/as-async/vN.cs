namespace alviVia
{
    /// <summary>One S/MIME capability: the algorithm I and its parameter R (left out with R.V(false)).</summary>
    internal sealed class vN : NJ
    {
        public Ng I = new Ng();
        public NJ R = new NJ();

        internal override void Write(Ber w)
        {
            w.Constructed(0x30, false, I, R);
        }
    }
}
