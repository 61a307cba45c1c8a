namespace alviVia
{
    /// <summary>Inflates deflate data (the body of a gzip Content-Encoding): E feeds it, P takes what it inflates to, E() tells whether the last P gave anything.</summary>
    internal sealed class ezL
    {
        private readonly erL inflater = new erL();
        private int last = 1;

        public void E(byte[] data, int offset, int length)
        {
            inflater.V(data, offset, length);
        }

        public int P(byte[] buffer, int offset, int length)
        {
            last = inflater.j(buffer, offset, length);
            if (last < 0) last = 0;
            return last;
        }

        public int E()
        {
            return last;
        }
    }
}
