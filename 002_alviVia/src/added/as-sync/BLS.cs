namespace alviVia
{
    /// <summary>
    /// The owner of the sync AS3 sender engine (SyncAs3SenderEngine): the component that owns it, which
    /// gets the engine's connection, directory listing, transfer, log and TLS events.
    /// </summary>
    internal interface BLS
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FireEndTransfer(int direction);
        void FireLog(string logType, byte[] logMessage);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
