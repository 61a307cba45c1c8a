/*
 * Extends aM with per-connection events keyed by connectionId: connect, disconnect, errors,
 * leveled logs, transfer start, progress and end, and acknowledgements in and out.
 * FireConnectionRequest alone has no connectionId; it takes an address, a port and a bool[]
 * accept.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jgg : aM
{
void FireConnected(string connectionId, int statusCode, string description);
void FireConnectionRequest(string address, int port, bool[] accept);
void FireDisconnected(string connectionId, int statusCode, string description);
void FireError(string connectionId, int errorCode, string description);
void FireEndTransfer(string connectionId);
void FireStartTransfer(string connectionId);
void FireTransfer(string connectionId, long bytesTransferred, byte[] text);
void FireLog(string connectionId, int logLevel, string message, string logType);
void FireAckIn(string connectionId, bool accepted);
void FireAckOut(string connectionId, bool[] accept);
}
}
