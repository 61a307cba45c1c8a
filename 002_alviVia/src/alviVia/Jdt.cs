/*
 * Extends ae with data-info, error, recipient and signer certificate, and byte-log events.
 * FireCEMRequest and FireCEMResponse each pass a name-value pair. FireEDIDataInfo lets a handler
 * set a process flag through its bool[].
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdt : ae
{
void FireEDIDataInfo(string name, string type, bool[] process);
void FireError(int errorCode, string description);
void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded);
void FireCEMRequest(string name, string value);
void FireCEMResponse(string name, string value);
void FireLog(string logType, byte[] message);
}
}
