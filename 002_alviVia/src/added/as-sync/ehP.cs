namespace alviVia
{
    /// <summary>CMS authenticated enveloped data (AES-GCM): as enveloped data, with the authenticated attributes a (header and contents) and the tag e.</summary>
    internal sealed class ehP : eKz
    {
        public edL.Tagged a = new edL.Tagged(null, new byte[0]);
        public edL e = new edL();
    }
}
