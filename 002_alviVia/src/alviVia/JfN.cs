/*
 * AQ takes a buffer, name, position and count. QQ, cy and QK answer through a bool[] result, and
 * Nd takes one int.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JfN
{
void AQ(byte[] buffer, string name, long position, int count);
void QQ(string[] values, bool[] result);
void cy(string name, int first, int second, string value, bool[] result);
void QK(int value, bool[] result);
void Nd(int value);
}
}
