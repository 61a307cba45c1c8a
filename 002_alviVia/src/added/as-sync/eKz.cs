namespace alviVia
{
    /// <summary>CMS enveloped data: the recipients t (eKo items) and the encrypted content's type, algorithm and parameters h.</summary>
    internal class eKz
    {
        public edL.Set t = new edL.Set();
        public Content h = new Content();

        internal sealed class Content
        {
            public edL.Oid I;
            public edL.Alg wbo;
        }
    }
}
