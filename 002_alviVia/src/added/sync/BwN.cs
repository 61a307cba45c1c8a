namespace alviVia
{
    /// <summary>
    /// An error the sync Cargo-IMP engine (BwK) records while it reads or validates a message: where
    /// it was found (line, offset on the line, position in the message) and what is wrong. The
    /// validator (Bwa) and the translator (Bwo) hand these out as their error lists, and the public
    /// CargoError wraps one.
    /// </summary>
    internal sealed class BwN
    {
        public readonly int I;
        public readonly int U;
        public readonly int b;
        public readonly string yfr;

        public BwN(int line, int offset, int position, string message)
        {
            I = line;
            U = offset;
            b = position;
            yfr = message ?? "";
        }
    }
}
