/*
 * Combines Bd, BM and Br and adds bN, which returns an L.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface MP : Bd, BM, Br
{
L bN();
}
}
