/*
 * cy and ce each take a name and a buffer slice. yT and yO are parameterless queries, and cv
 * passes a code, description and name.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JSC
{
void cy(string name, byte[] buffer, int offset, int count);
bool yT();
void ce(string name, byte[] buffer, int offset, int count);
int yO();
void cv(int code, string description, string name);
}
}
