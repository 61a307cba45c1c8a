namespace alviVia
{
    /// <summary>
    /// The owner of the sync RosettaNet sender engine (SyncRnifSenderEngine): the public RNIF sender component, which gets the
    /// engine's connection, redirect, cookie, transfer and TLS events.
    /// </summary>
    internal interface BiC
    {
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireError(int errorCode, string description);
    }
}
