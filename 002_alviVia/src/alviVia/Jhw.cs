/*
 * P, s and c each take a single text argument, and W takes a name with a JhL item.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jhw
{
void P(string text);
void s(string text);
void c(string text);
void W(string name, JhL item);
}
}
