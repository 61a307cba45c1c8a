/*
 * Works with RSAParameters from System.Security.Cryptography. mT takes parameters, TA returns
 * them, and mO takes a key size and returns parameters. cl, cN and cm take byte data and return
 * bytes. e takes data, a signature and a hash algorithm name and returns a bool.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface eJB
{
void mT(System.Security.Cryptography.RSAParameters parameters);
void TW();
System.Security.Cryptography.RSAParameters TA();
System.Security.Cryptography.RSAParameters mO(int keySize);
byte[] cl(byte[] data, bool flag, byte[] extra, string name, string value);
byte[] cN(byte[] data, bool flag, byte[] extra, string name, string value);
byte[] cm(byte[] data, string hashAlgorithm, bool flag, string name, int mode);
bool e(byte[] data, byte[] signature, string hashAlgorithm, bool flag, string name, int mode, bool strict);
}
}
