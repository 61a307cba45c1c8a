/*
 * Extends ae with connect, disconnect, header, cookie, error and directional transfer events.
 * FireRedirect passes a location and a bool[] accept that the handler can set as its answer.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JgN : ae
{
void FireConnected(int statusCode, string description);
void FireDisconnected(int statusCode, string description);
void FireEndTransfer(int direction);
void FireError(int errorCode, string description);
void FireHeader(string field, string value);
void FireRedirect(string location, bool[] accept);
void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
void FireStartTransfer(int direction);
void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
}
}
