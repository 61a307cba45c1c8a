namespace alviVia
{
    /// <summary>A namespace declaration: prefix ("" for the default namespace) and URI.</summary>
    internal sealed class eit
    {
        private readonly string prefix;
        private readonly string uri;

        public eit(string prefix, string uri)
        {
            this.prefix = prefix;
            this.uri = uri;
        }

        public string R() { return prefix; }
        public string Y() { return uri; }
    }
}
