namespace alviVia
{
    /// <summary>
    /// The event sink of the sync engine's cipher component (BMg): W reports an error (code,
    /// description), E the progress (bytes processed, percent).
    /// </summary>
    internal interface BMd
    {
        void W(int code, string description);

        void E(long bytesProcessed, int percentProcessed);
    }
}
