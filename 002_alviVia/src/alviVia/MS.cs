/*
 * y takes a code and description, and n takes a code with several strings and a flag. Q takes two
 * ints, and b takes byte arrays with strings and ints.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface MS
{
void y(int code, string description);
void n(int code, string description, string name, bool flag, string value, string path, string text);
void Q(int first, int second);
void b(byte[] data, string name, byte[] extra, string value, int first, int second);
}
}
