/*
 * Single callback c that describes a fault by segment number and tag, element and component
 * position, repetition, and three error codes.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jgv
{
void c(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int componentPosition, int repetition);
}
}
