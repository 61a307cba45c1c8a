/*
 * Declares the callbacks that the sync OFTP server engine raises on its owner. Every method except
 * FireConnectionRequest carries the connectionId of its session, so a handler can tell sessions
 * apart.
 */
namespace alviVia
{
    /// <summary>
    /// The owner of the sync OFTP server engine (BtN): gets the events of every session, each with
    /// its connection id (the sync twin of the async JgL).
    /// </summary>
    internal interface Bih
    {
        /// <summary>
        /// accept, serverVersion, errorCode and errorDescription are arrays so that a handler can
        /// write its answer into their elements. The engine holds the same arrays and sees those
        /// values once the call returns.
        /// </summary>
        void FireAcceptConnection(string connectionId, string clientSSIDCode, string clientPassword, int clientVersion, int[] serverVersion, bool[] accept, int[] errorCode, string[] errorDescription);
        void FireAcceptFile(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] fileName, bool[] overwrite, int[] errorCode, string[] errorDescription);
        /// <summary>
        /// Takes the peer's address and port instead of a connection id. accept lets the handler
        /// answer by writing into its element.
        /// </summary>
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireConnected(string connectionId, int statusCode, string description);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireError(string connectionId, int errorCode, string description);
        void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse);
        void FirePITrail(string connectionId, int direction, byte[] data, int commandId, string commandDescription);
        void FireLog(string connectionId, int logLevel, string message, string logType);
        /// <summary>
        /// Unlike the client interface BiK, the server side has FireReadyToSend and a
        /// FireConnected/FireDisconnected pair keyed by session, and it has no TLS callbacks.
        /// </summary>
        void FireReadyToSend(string connectionId);
        void FireStartTransfer(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator);
        void FireTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text);
        void FireCertificateReceived(string connectionId, string certificateFileName, int certificateExchangeType);
        void FireEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction);
    }
}
