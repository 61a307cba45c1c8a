namespace alviVia
{
    /// <summary>
    ///    The class responsible for parsing interchanges, and producing new ones.
    /// </summary>
    /// <remarks>
    ///    <p>
    ///    The class responsible for parsing interchanges, and producing new ones. X12 refers to the
    ///    ASC X12 Standards for Electronic Data Interchange, the standard for EDI in North America.
    ///    </p>
    /// </remarks>
    sealed class BgN : BdK
    {
        public BgN()
            : base("", "X12", "edi.dat")
        {
        }

        public BgN(byte[] data, string schemaLocation)
            : base(data, schemaLocation, "edi.dat")
        {
        }

        public BgN(string fileName, string schemaLocation)
            : base(fileName, schemaLocation, "edi.dat")
        {
        }

    }

    /// <summary>
    /// A key and value pair. Both strings start empty rather than null, so the getters never return
    /// null unless a setter was given null.
    /// </summary>
    sealed class BgK : ede
    {
        private string m_strKey = "";

        private string m_strValue = "";

        public BgK()
        {
        }

        public BgK(string key, string value)
        {
            m_strKey = key;
            m_strValue = value;
        }

        public string t()
        {
            return m_strKey;
        }

        public string w()
        {
            return m_strValue;
        }

        public void a(string value)
        {
            m_strKey = value;
        }

        public void o(string value)
        {
            m_strValue = value;
        }

    }
}
