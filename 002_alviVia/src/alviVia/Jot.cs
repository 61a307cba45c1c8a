/*
 * cT takes a Jox item and a name and returns a bool.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jot
{
bool cT(Jox item, string name);
}
}
