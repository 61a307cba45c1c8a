/*
 * Extends ae with connect and disconnect status, headers, cookies, directional transfer progress,
 * byte logs, errors and signer certificate details. Cookie events pass name, value, expiry,
 * domain, path and a secure flag as separate arguments.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdx : ae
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
void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
}
}
