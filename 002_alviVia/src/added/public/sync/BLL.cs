namespace alviVia
{
    /// <summary>
    /// The owner of the sync AS1 sender engine (SyncAs1SenderEngine): the public AS1 sender component, which gets the engine's
    /// connection, header, transfer and TLS events.
    /// </summary>
    internal interface BLL
    {
        void FireError(int errorCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireHeader(string field, string value);
        void FirePITrail(int direction, string message);
        void FireStartTransfer();
        void FireTransfer(long bytesTransferred);
        void FireEndTransfer();
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
