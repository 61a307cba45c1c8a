/*
 * Two methods, lf and lJ, each taking a JoP item.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JiN
{
void lf(JoP item);
void lJ(JoP item);
}
}
