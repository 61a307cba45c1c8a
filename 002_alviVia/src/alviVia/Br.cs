/*
 * Single-method contract whose be returns a Me value to its caller.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Br
{
Me be();
}
}
