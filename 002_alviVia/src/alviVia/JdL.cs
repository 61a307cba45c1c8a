/*
 * Extends ae with connection-status, directory-listing, transfer, signer-certificate, byte-log and
 * error events. FirePITrail passes a message together with a direction. Transfer start, progress
 * and end each carry a direction, and progress adds bytes transferred, percent done and the data.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JdL : ae
{
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
void FireEndTransfer(int direction);
void FireError(int errorCode, string description);
void FirePITrail(int direction, string message);
void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
void FireStartTransfer(int direction);
void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
void FireLog(string logType, byte[] message);
}
}
