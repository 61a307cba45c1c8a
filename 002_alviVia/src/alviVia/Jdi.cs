/*
 * Extends ae with connection-status, directory-listing, protocol-trail, byte-log and error events.
 * Transfer start, progress and end each carry a direction, and progress adds bytes, percent done
 * and the data.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdi : ae
{
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
void FireEndTransfer(int direction);
void FireError(int errorCode, string description);
void FirePITrail(int direction, string message);
void FireStartTransfer(int direction);
void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
void FireLog(string logType, byte[] message);
}
}
