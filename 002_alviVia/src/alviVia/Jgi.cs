/*
 * Contract with a single FireError that carries an error code and description.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jgi
{
void FireError(int errorCode, string description);
}
}
