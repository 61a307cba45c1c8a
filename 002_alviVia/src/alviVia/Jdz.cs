/*
 * Contains FireError, FireWarning and FireOutput. A warning gives segment number, tag, technical
 * and segment error codes and element position, but no element error code.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdz
{
void FireError(int errorCode, string description);
void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, int elementPosition);
void FireOutput(byte[] data);
}
}
