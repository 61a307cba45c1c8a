/*
 * Extends eNw with event-style callbacks for one connection. FireConnected and FireDisconnected
 * carry a status code and description. Transfer start, progress and end each report a direction,
 * and progress adds bytes transferred, percent done and the data. Headers, cookies, errors and
 * byte-valued log entries each have their own method.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Biw : eNw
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
