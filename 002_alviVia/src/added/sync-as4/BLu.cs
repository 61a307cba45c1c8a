namespace alviVia
{
    /// <summary>The events the sync AS4 server engine (AS4ServerI) raises on its component (twin of the async JdK).</summary>
    internal interface BLu
    {
        void FireLog(string logType, string message);
        void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
        void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
        void FireError(int errorCode, string description);
        void FireTokenAuthentication(string user, string[] password, string passwordType, bool[] accept);
    }
}
