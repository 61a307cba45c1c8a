namespace alviVia
{
    /// <summary>The owner of a sync MLLP client engine (SyncMllpClientEngine): receives its connection, transfer, acknowledgement and log events.</summary>
    internal interface BiL
    {
        void FireConnected(int statusCode, string description);

        void FireConnectionStatus(string connectionEvent, int statusCode, string description);

        void FireError(int errorCode, string description);

        void FireDisconnected(int statusCode, string description);

        void FireLog(int logLevel, string message, string logType);

        void FireAckIn(bool accepted);

        void FireAckOut(bool[] accept);

        void FireStartTransfer();

        void FireTransfer(long bytesTransferred, byte[] text);

        void FireEndTransfer();
    }
}
