/*
 * AI takes buffer slices with a final flag, Tc returns bytes, and Tb returns another eJJ.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface eJJ
{
void mm(string name);
void AI(byte[] buffer, int offset, int count, bool final);
void Ts();
byte[] Tc();
eJJ Tb();
}
}
