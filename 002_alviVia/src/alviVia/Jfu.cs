/*
 * Extends JfC and adds NG, which accepts another JfC as its target.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jfu : JfC
{
void NG(JfC target);
}
}
