/*
 * Extends Jdh with FireOutput, which delivers a byte array.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdu : Jdh
{
void FireOutput(byte[] data);
}
}
