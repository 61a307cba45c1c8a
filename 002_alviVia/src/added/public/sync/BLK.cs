namespace alviVia
{
    /// <summary>
    /// The owner of the sync AS2 sender engine (SyncAs2SenderEngine): the public AS2 sender component, which gets the engine's
    /// connection, header, transfer, log and signer events.
    /// </summary>
    internal interface BLK
    {
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireStartTransfer(int direction);
        void FireEndTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireLog(string logType, byte[] logMessage);
        void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
    }
}
