namespace alviVia
{
    /// <summary>The S/MIME capabilities a signer announces (SEQUENCE OF vN).</summary>
    internal sealed class vw : NJ.Set
    {
        public vw()
        {
            tag = 0x30;
            sequence = true;
        }
    }
}
