/*
 * FireError plus cb and cA, which share name, value and path arguments but carry text and bytes
 * respectively.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JSf
{
void FireError(int errorCode, string description);
void cb(string name, string value, string path, string text);
void cA(string name, string value, string path, byte[] data);
}
}
