/*
 * Declares the callbacks that the sync OFTP client engine raises on its owning component, one
 * method per event. The file events (start, transfer, end, end response and accept) each repeat
 * the virtual file name, date, destination and originator, so a handler can tell which transfer is
 * meant.
 */
namespace alviVia
{
    /// <summary>
    /// The owner of the sync OFTP client engine (SyncOftpClientEngine): the public OFTP client component, which gets the engine's
    /// file acceptance, transfer, end response, certificate, protocol trail, log and TLS events.
    /// </summary>
    internal interface BiK
    {
        void FireEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction);
        void FireError(int errorCode, string description);
        /// <summary>
        /// Array parameters such as sendEndResponse let a handler answer the engine. Arrays are
        /// passed by reference, so a value written into an element is seen by the caller after the
        /// call returns.
        /// </summary>
        void FireEndTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse);
        /// <summary>
        /// localFile is an array here but a plain string in FireTransfer and FireEndTransfer, so a
        /// handler can write a path into its element.
        /// </summary>
        void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator);
        void FireTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text);
        void FireCertificateReceived(string certificateFileName, int certificateExchangeType);
        void FireAcceptFile(string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription);
        void FirePITrail(int direction, byte[] data, int commandId, string commandDescription);
        void FireLog(int logLevel, string message, string logType);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    }
}
