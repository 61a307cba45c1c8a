/*
 * Extends ae with connection-status, protocol-trail, header, transfer, byte-log and error events.
 * Transfer progress here is a byte count only, with no direction or percent.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdd : ae
{
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
void FirePITrail(int direction, string message);
void FireHeader(string field, string value);
void FireStartTransfer();
void FireTransfer(long bytesTransferred);
void FireEndTransfer();
void FireError(int errorCode, string description);
void FireLog(string logType, byte[] message);
}
}
