/*
 * Callbacks for nested start and end steps of interchanges, functional groups, transactions and
 * loops, with FireSegment for each segment and FireResolveSchema for a transaction code and
 * standard version. FireError and FireValidationError report problems. There is no warning
 * callback.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdr
{
void FireError(int errorCode, string description);
void FireResolveSchema(string transactionCode, string standardVersion);
void FireStartInterchange(string tag, string controlNumber, string fullSegment);
void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment);
void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment);
void FireStartLoop(string name);
void FireEndLoop();
void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment);
void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment);
void FireEndInterchange(string tag, string controlNumber, string fullSegment);
void FireSegment(string tag, string name, string loopName, string fullSegment);
/// <summary>
/// A validation error points to the fault by segment number and tag, element and component
/// position, and repetition. Technical, segment and element error codes are given separately.
/// </summary>
void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int componentPosition, int repetition);
}
}
