namespace alviVia
{
    /// <summary>
    /// The owner of the sync AS2 receiver engine (SyncAs2ReceiverEngine): the public AS2 receiver component, which gets the
    /// engine's CEM, EDI data, recipient and signer, log and TLS events.
    /// </summary>
    internal interface BLN
    {
        void FireError(int errorCode, string description);
        void FireCEMRequest(string requestId, string as2From);
        void FireCEMResponse(string requestId, string as2From);
        void FireEDIDataInfo(string name, string dataType, bool[] duplicate);
        void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
        void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
        void FireSSLStatus(string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireLog(string logType, byte[] logMessage);
    }
}
