namespace alviVia
{
    /// <summary>The NULL value of the async CMS structures (the content of a detached signature, left out).</summary>
    internal sealed class NM : NJ
    {
        internal override void Write(Ber w)
        {
            w.Tlv(0x05, new byte[0]);
        }
    }
}
