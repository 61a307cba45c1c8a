/*
 * Extends JuP with callbacks that take a code and description, plain text, or a name with byte
 * data. The a and o overloads that carry a bool[] cancel let a handler write a value back through
 * the shared array.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JCz : JuP
{
void v(int code, string description);
void a(string connectionEvent, int statusCode, string description);
void t(int code, string description);
void x(int code, string description);
void A(string text);
void w(string name, byte[] data);
void a(string name, string value, byte[] data, bool[] cancel);
void B(string text);
void o(string name, string value, byte[] data, bool[] cancel);
/// <summary>
/// This o overload matches the one above but has no cancel, so the argument count alone selects
/// between them.
/// </summary>
void o(string name, string value, byte[] data);
void l(string text);
void o(string text);
}
}
