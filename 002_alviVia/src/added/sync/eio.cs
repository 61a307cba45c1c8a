namespace alviVia
{
    /// <summary>
    /// The owner of the sync HTML mail engine (etS), which reports the mail transfer to it through
    /// these callbacks.
    /// </summary>
    internal interface eio
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }
}
