/*
 * Declares three parameterless methods, bA, bW and bQ, each returning L.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Bu
{
L bA();
L bW();
L bQ();
}
}
