namespace alviVia
{
    /// <summary>
    /// One signer of CMS signed data: the signer's certificate as the signed data carries it (v, DER in v.P());
    /// r, a certificate reached through another certificate choice, stays null.
    /// </summary>
    internal sealed class ehu
    {
        public edL v;
        public Choice r;

        internal sealed class Choice
        {
            public Holder v;
        }

        internal sealed class Holder
        {
            public edL Y;
        }
    }
}
