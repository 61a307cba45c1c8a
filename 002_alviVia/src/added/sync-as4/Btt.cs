namespace alviVia
{
    /// <summary>A trust service of a trust list's provider (Btx): its name and the certificates of its digital identities.</summary>
    internal sealed class Btt
    {
        private string name = "";
        private readonly Bha certificates = new Bha();

        public void j(string value) { name = value; }
        public void Y(etP certificate) { certificates.Add(certificate); }
    }
}
