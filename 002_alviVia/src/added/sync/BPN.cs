namespace alviVia
{
    /// <summary>
    /// The owner of a sync OpenPGP engine (SyncGisbPgpEngine) and those that pass its events on: status text,
    /// key requests and matches, log lines and progress (with a flag the handler sets to cancel).
    /// </summary>
    internal interface BPN
    {
        void rh(string text);

        void Qb(string first, string second, string[] values);

        void IA(string keyUserId, string keyId);

        void QA(string keyUserId, string keyId, string extra);

        void IW(string text, int level);

        void WT(long bytesProcessed, int percentProcessed, int operation, bool[] cancel);
    }
}
