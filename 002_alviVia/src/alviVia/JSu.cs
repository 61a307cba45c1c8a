/*
 * Extends JSf with f, which takes a name, a value and three bool flags.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JSu : JSf
{
void f(string name, string value, bool first, bool second, bool third);
}
}
