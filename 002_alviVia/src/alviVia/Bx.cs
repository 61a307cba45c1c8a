/*
 * Declares one parameterless method, cx, which returns an L.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Bx
{
L cx();
}
}
