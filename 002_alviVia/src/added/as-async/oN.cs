namespace alviVia
{
    /// <summary>What the async CMS reader (rP) hands the content octets of the structure it reads to, as they are found.</summary>
    internal interface oN
    {
        System.Threading.Tasks.Task cK(byte[] data, int offset, int count);
    }
}
