/*
 * SSL status and server-authentication callbacks; the latter passes certificate details and a
 * settable bool[] accept. Many contracts here extend it.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface ae
{
void FireSSLStatus(string message);
void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
}
}
