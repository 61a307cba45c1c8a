namespace alviVia
{
    /// <summary>
    /// What the sync IMAP client (exJ) reports to the Imap component (twin of the async oC):
    /// connection steps, errors, the protocol trail, TLS, transfers, headers, mailbox lists and
    /// rights, message info and parts, and what the server says while idling (a handler may stop the idle).
    /// </summary>
    internal interface eiv
    {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
        void FireEndTransfer(int direction);
        void FireHeader(string field, string value);
        void FireIdleInfo(string message, bool[] cancel);
        void FireMailboxACL(string mailbox, string user, string rights);
        void FireMailboxList(string mailbox, string separator, string flags);
        void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
        void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
    }
}
