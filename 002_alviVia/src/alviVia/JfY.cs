/*
 * One method, QA, taking a long position and an int count.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JfY
{
void QA(long position, int count);
}
}
