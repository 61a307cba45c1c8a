/*
 * Single connection-status callback bh that takes an event name, status code and description.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JiP
{
void bh(string connectionEvent, int statusCode, string description);
}
}
