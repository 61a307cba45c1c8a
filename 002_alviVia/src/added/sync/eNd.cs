namespace alviVia
{
    /// <summary>
    /// The sync mail engines (AS1 over SMTP and POP), as the owner of their mail clients (eLY),
    /// which report to them through these callbacks. eot marks the end of a transfer.
    /// </summary>
    internal interface eNd
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eot);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
