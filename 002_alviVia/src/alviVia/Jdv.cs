/*
 * Callbacks for interchange, functional group, transaction and loop boundaries, each with a start
 * and an end. FireSegment reports each segment with its loop name. Warnings, errors and schema
 * resolution by transaction code and standard version each have their own method.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdv
{
void FireError(int errorCode, string description);
void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition);
void FireResolveSchema(string transactionCode, string standardVersion);
void FireStartInterchange(string tag, string controlNumber, string fullSegment);
void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment);
/// <summary>
/// Only the transaction start carries an extra code beyond the tag, control number and full segment
/// text.
/// </summary>
void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment);
void FireStartLoop(string name);
void FireEndLoop();
void FireEndTransaction(string tag, string controlNumber, int segmentCount, string fullSegment);
void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment);
void FireEndInterchange(string tag, string controlNumber, string fullSegment);
void FireSegment(string tag, string name, string loopName, string fullSegment);
}
}
