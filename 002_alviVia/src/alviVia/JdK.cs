/*
 * Event contract for log messages, signer and recipient certificate details, errors and token
 * authentication. For token authentication the handler sets its decision in the shared bool[]
 * accept.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JdK
{
void FireLog(string logType, string message);
void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
void FireError(int errorCode, string description);
void FireTokenAuthentication(string method, string[] token, string description, bool[] accept);
}
}
