namespace alviVia
{
    /// <summary>The owner of a sync EDI writer (Bgi): receives its output, errors and warnings.</summary>
    internal interface BiB
    {
        void FireError(int errorCode, string description);
        void FireOutput(byte[] outputData);
        void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition);
    }
}
