/*
 * Single-method contract taking a buffer slice given by offset and count.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JfC
{
void AQ(byte[] buffer, int offset, int count);
}
}
