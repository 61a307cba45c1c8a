/*
 * Event contract for nested start and end callbacks. Interchange, functional group, transaction
 * and loop each get a start and an end callback, and FireSegment reports each segment with its
 * loop name. FireWarning and FireError report problems. FireResolveSchema passes a transaction
 * code and standard version.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jda
{
void FireError(int errorCode, string description);
/// <summary>
/// A warning locates the problem by segment number and tag, then by element position. Technical,
/// segment and element error codes are given separately.
/// </summary>
void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition);
void FireResolveSchema(string transactionCode, string standardVersion);
void FireStartInterchange(string tag, string controlNumber, string fullSegment);
void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment);
void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment);
void FireStartLoop(string name);
void FireEndLoop();
/// <summary>
/// The end callbacks carry counts: the transaction end gets a segment count and the group end gets
/// a count.
/// </summary>
void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment);
void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment);
void FireEndInterchange(string tag, string controlNumber, string fullSegment);
void FireSegment(string tag, string name, string loopName, string fullSegment);
}
}
