/*
 * Holds the same callbacks as the translator's owner interface BiJ: errors, located warnings, a
 * schema request by transaction code and standard version, start and end events for interchanges,
 * functional groups, transactions and loops, and segment events carrying tag, name, loop name and
 * the full segment text.
 */
namespace alviVia
{
    /// <summary>The owner of a sync EDI reader (Bgw): receives its parse events.</summary>
    internal interface BiP
    {
        void FireError(int errorCode, string description);
        /// <summary>
        /// A warning carries a technical error code besides the segment and element error codes.
        /// </summary>
        void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition);
        void FireResolveSchema(string transactionCode, string standardVersion);
        void FireStartInterchange(string tag, string controlNumber, string fullSegment);
        void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment);
        void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment);
        void FireStartLoop(string name);
        void FireEndLoop();
        void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment);
        void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment);
        void FireEndInterchange(string tag, string controlNumber, string fullSegment);
        void FireSegment(string tag, string name, string loopName, string fullSegment);
    }
}
