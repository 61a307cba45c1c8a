/*
 * Extends JuP with callbacks that take a code and description. j adds a connection event, k adds a
 * name, path and one value, and f adds a name, path and a value array. E reports bytes
 * transferred, percent done and a data buffer.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JCa : JuP
{
void s(int code, string description);
void j(string connectionEvent, int statusCode, string description);
void c(int code, string description);
void k(int code, string description, string name, string path, string value);
void f(int code, string description, string name, string path, string[] values);
void E(int code, string description, string name, string path, long bytesTransferred, int percentDone, byte[] data);
void e(int code, string description, string name, string path);
}
}
