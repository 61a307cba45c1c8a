namespace alviVia
{
    /// <summary>
    /// The sync AS3 (EDI over FTP) sending and receiving engines, as the owner of their FTP client
    /// (SyncFtpSession), which reports to them through these callbacks.
    /// </summary>
    internal interface eiq
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FireStartTransfer(int direction);
        void FireEndTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FirePITrail(int direction, string message);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
