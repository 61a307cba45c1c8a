namespace alviVia
{
    /// <summary>An XML attribute of the sync engine's element tree (eig): name, prefix, namespace and value.</summary>
    internal sealed class eiB
    {
        private readonly string name;
        private readonly string prefix;
        private readonly string namespaceUri;
        private readonly string value;

        public eiB(string name, string prefix, string namespaceUri, string value)
        {
            this.name = name ?? "";
            this.prefix = prefix ?? "";
            this.namespaceUri = namespaceUri ?? "";
            this.value = value ?? "";
        }

        /// <summary>The attribute's name.</summary>
        public string X()
        {
            return name;
        }

        /// <summary>The attribute's namespace prefix.</summary>
        public string j()
        {
            return prefix;
        }

        /// <summary>The attribute's value.</summary>
        public string u()
        {
            return value;
        }

        /// <summary>Whether the attribute has this name (as written, or without its prefix).</summary>
        public bool w(string attributeName)
        {
            if (attributeName == null) return false;
            if (name == attributeName) return true;
            int colon = name.IndexOf(':');
            return colon >= 0 && name.Substring(colon + 1) == attributeName;
        }
    }
}
