namespace alviVia
{
    /// <summary>
    /// The events the sync GISB receiver component hears from its engine SyncGisbReceiverEngine.
    /// </summary>
    internal interface BiM
    {
        void FireError(int errorCode, string description);
        void FireLog(string logType, byte[] logMessage);
    }
}
