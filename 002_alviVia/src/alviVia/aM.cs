/*
 * SSL events keyed by connectionId. Client authentication has a settable accept, and status is
 * passed as text. For connection requests a handler can fill certificate store type, store,
 * password and subject through arrays.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface aM
{
void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
void FireSSLStatus(string connectionId, string message);
void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject);
}
}
