namespace alviVia
{
    /// <summary>
    /// Receiver of EDI validation reports: code, message, segment index and tag, loop, error type,
    /// level, and element, component and repetition positions.
    /// </summary>
    internal interface BNJ
    {
        void I(int code, string message, int segmentIndex, string segmentTag, string loopCode, string errorType, string level, int elementPosition, int componentPosition, int repetition);
    }
}
