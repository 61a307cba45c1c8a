namespace alviVia
{
    /// <summary>The owner of a sync S/MIME decoder (eor, eoo): told of errors and of each recipient info the message names.</summary>
    internal interface eaf
    {
        void FireError(int code, string description);

        void WQ(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
    }
}
