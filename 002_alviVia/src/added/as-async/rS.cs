namespace alviVia
{
    /// <summary>The certificates of signed data ([0] IMPLICIT SET OF rh).</summary>
    internal sealed class rS : NJ.Set
    {
        public rS()
        {
            tag = 0xA0;
        }
    }
}
