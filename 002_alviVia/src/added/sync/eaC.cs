namespace alviVia
{
    /// <summary>
    /// A debug log sink of the sync engine: whether logging is on, its level, text entries, and
    /// raw data dumps by channel name.
    /// </summary>
    internal interface eaC
    {
        /// <summary>Whether logging is on.</summary>
        bool rO();

        /// <summary>The logging level.</summary>
        int rv();

        /// <summary>Logs a text entry at a priority, under a level name.</summary>
        void Wf(int priority, string level, string message);

        /// <summary>Dumps data under a channel name as a ".dat" entry.</summary>
        void WA(string channel, byte[] data, int offset, int length);

        /// <summary>Dumps data under a channel name.</summary>
        void WW(string channel, byte[] data, int offset, int length);
    }
}
