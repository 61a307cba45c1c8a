/*
 * Extends JuP with a large set of overloaded callbacks. Most share leading id, code, name and path
 * arguments and differ by a trailing value, an extra string or a string array. A, b, c, s and W
 * are each declared more than once with different parameter lists, so each call binds by its
 * argument list alone.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JuJ : JuP
{
void I(int code, string description);
void Y(string connectionEvent, int statusCode, string description);
void f(int code, string description);
void s(string id, int code, string name, string path, string value);
void e(string name, byte[] data);
void v(string name, byte[] data);
/// <summary>
/// This A overload takes a name, path and value with a directory flag, size, time and symlink flag.
/// </summary>
void A(string name, string path, string value, bool isDir, long size, string time, bool isSymlink);
void c(string id, int code, string name, string path, string value);
void s(string id, int code, string name, string path, string value, string[] values);
/// <summary>
/// The A overload with position, count and data also passes a bool[] cancel that the handler can
/// write into.
/// </summary>
void A(string id, int code, string name, string path, string value, long position, int count, byte[] data, bool[] cancel);
/// <summary>
/// This b takes an int value instead of path and value strings.
/// </summary>
void b(string id, int code, string name, int value);
void c(string id, int code, string name, string path, string value, string extra);
void b(string id, int code, string name, string path, string value, string extra);
void A(string id, int code, string name, string path, string value, string extra);
void b(string id, int code, string name, string path, string value);
void A(string id, int code, string name, string path, string value);
void v(string id, int code, string name, string path);
void l(string id, int code, string name, string path);
void W(string id, int code, string name, string path, string value);
void W(string id, int code, string name, string path, string value, string extra);
void Q(string id, int code, string name, string path, string value);
}
}
