/*
 * Combines Bf, Bw and BM and adds by, which returns an L.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Bq : Bf, Bw, BM
{
L by();
}
}
