/*
 * Extends ae with connection-status, header, protocol-trail, signer-certificate, byte-log and
 * error events. Start, progress and end transfer events carry no direction, and progress is a byte
 * count alone.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdw : ae
{
void FireConnectionStatus(string connectionEvent, int statusCode, string description);
void FireEndTransfer();
void FireError(int errorCode, string description);
void FireHeader(string field, string value);
void FirePITrail(int direction, string message);
void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
void FireStartTransfer();
void FireTransfer(long bytesTransferred);
void FireLog(string logType, byte[] message);
}
}
