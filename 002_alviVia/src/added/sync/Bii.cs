namespace alviVia
{
    /// <summary>
    /// The owner of the sync MLLP server engine (SyncMllpServerEngine): the public MLLP server component, which
    /// gets the engine's events, each tagged with the connection's id.
    /// </summary>
    internal interface Bii
    {
        void FireConnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireStartTransfer(string connectionId);
        void FireEndTransfer(string connectionId);
        void FireTransfer(string connectionId, long bytesTransferred, byte[] data);
        void FireLog(string connectionId, int logLevel, string message, string logType);
        void FireError(string connectionId, int errorCode, string description);
        void FireAckIn(string connectionId, bool accepted);
        void FireAckOut(string connectionId, bool[] accept);
    }
}
