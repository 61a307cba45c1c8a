namespace alviVia
{
    /// <summary>What the CMS parser (ehB) hands the content octets of the structure it reads to, as they are found.</summary>
    internal interface eiY
    {
        void We(byte[] data, int offset, int length);
    }
}
