namespace alviVia
{
    /// <summary>
    /// What the sync POP client (eLL) reports to its owner (the Pop component, or the AS1 engines
    /// SyncAs1ReceiverEngine and SyncAs1SenderEngine): the SMTP client's events (eNd), each header of a retrieved message and each
    /// entry of a message list.
    /// </summary>
    internal interface eNM : eNd
    {
        void FireHeader(string field, string value);
        void FireMessageList(int messageNumber, string messageUID, int messageSize);
    }
}
