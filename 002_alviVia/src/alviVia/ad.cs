using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
/// <summary>
/// Text and name/value callbacks; overloads differ only in their parameters.
/// </summary>
internal interface ad
{
void j(string text);
void F(string text);
void I(string name, string value, string path, bool flag);
void w(string text);
void I(int code, string description);
void U(string name, string[] values);
void I(string text);
void q(string text);
void X(string text);
void b(string name, string value);
void U(string name, string value, string path, bool flag);
void O(string name, string value);
void h(string text);
}
}
