/*
 * Extends ae with a broad event set: log, signer and recipient certificate details, connect and
 * disconnect, headers, cookies, directional transfer progress, errors and token authentication.
 * FireLog here takes its message as a string rather than as bytes.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JdN : ae
{
void FireLog(string logType, string message);
void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
void FireConnected(int statusCode, string description);
void FireDisconnected(int statusCode, string description);
void FireEndTransfer(int direction);
void FireError(int errorCode, string description);
void FireHeader(string field, string value);
void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
void FireStartTransfer(int direction);
void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
/// <summary>
/// The token arrives in a string[] and the decision goes in a bool[]; because arrays are shared
/// references, a handler can replace the token and answer through them.
/// </summary>
void FireTokenAuthentication(string method, string[] token, string description, bool[] accept);
}
}
