/*
 * Extends ae with connect, disconnect, connection-status, error, leveled log and transfer events.
 * FireAckIn reports an accepted flag, and FireAckOut takes a bool[] accept that the handler can
 * set.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jgd : ae
{
void FireConnected(int statusCode, string description);
void FireDisconnected(int statusCode, string description);
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
void FireError(int errorCode, string description);
void FireLog(int logLevel, string message, string logType);
void FireAckIn(bool accepted);
void FireAckOut(bool[] accept);
void FireEndTransfer();
void FireStartTransfer();
void FireTransfer(long bytesTransferred, byte[] text);
}
}
