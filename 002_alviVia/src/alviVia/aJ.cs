/*
 * Extends ae with connection-status, protocol-trail and error events, plus transfer start,
 * progress and end, each with a direction. FireExpand reports a file name.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface aJ : ae
{
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
void FireExpand(string fileName);
void FirePITrail(int direction, string message);
void FireStartTransfer(int direction);
void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
void FireEndTransfer(int direction);
void FireError(int errorCode, string description);
}
}
