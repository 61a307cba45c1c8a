/*
 * Extends ae with synchronous and Task-returning callbacks. cQ and cK take a code and description
 * and return Tasks, and J gives connection status. KW, Kb and KA take bytes transferred, and f
 * takes a position with a buffer slice.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface aP : ae
{
System.Threading.Tasks.Task cQ(int code, string description);
void J(string connectionEvent, int statusCode, string description);
System.Threading.Tasks.Task cK(int code, string description);
void cI(int code, string description);
void p(int code, string description, string text);
void KW(long bytesTransferred);
void Kb(long bytesTransferred);
System.Threading.Tasks.Task f(long position, byte[] buffer, int offset, int count);
void KA(long bytesTransferred);
}
}
