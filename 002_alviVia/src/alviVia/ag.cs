/*
 * Six callbacks take a single text argument. The rest take name-value pairs, a name with a string
 * array, or a name, value, path and flag; FireError is also included.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface ag
{
void Qx(string text);
void Qh(string text);
void r(string name, string value, string path, bool flag);
void Qf(string text);
void FireError(int errorCode, string description);
void cs(string name, string[] values);
void QJ(string text);
void QZ(string text);
void Qp(string text);
void cc(string name, string value);
void G(string name, string value, string path, bool flag);
void Z(string name, string value);
}
}
