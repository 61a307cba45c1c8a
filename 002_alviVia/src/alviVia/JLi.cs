/*
 * Two-method contract: WG takes a code and description, and lA takes one int.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JLi
{
void WG(int code, string description);
void lA(int value);
}
}
