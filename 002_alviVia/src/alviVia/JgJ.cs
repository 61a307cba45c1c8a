/*
 * Extends ae with connect, disconnect, header, cookie, error and byte-log events. Transfer start,
 * progress and end each carry a direction. Progress also adds bytes transferred, percent done and
 * the data.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JgJ : ae
{
void FireConnected(int statusCode, string description);
void FireDisconnected(int statusCode, string description);
void FireEndTransfer(int direction);
void FireError(int errorCode, string description);
void FireHeader(string field, string value);
void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
void FireStartTransfer(int direction);
void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
void FireLog(string logType, byte[] message);
}
}
