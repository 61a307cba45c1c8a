/*
 * v takes a code and description, while c takes bytes transferred and percent done.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JLz
{
void v(int code, string description);
void c(long bytesTransferred, int percentDone);
}
}
