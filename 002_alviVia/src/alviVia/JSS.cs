/*
 * Buffer contract in which bx, bJ, bh and As each sit beside a Task-returning method with
 * identical parameters: bf, bp, bZ and Ac in turn. Every one of these eight takes a buffer slice
 * given by offset and count, plus a final flag. Nc takes only text.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface JSS
{
void bx(byte[] buffer, int offset, int count, bool final);
System.Threading.Tasks.Task bf(byte[] buffer, int offset, int count, bool final);
void bJ(byte[] buffer, int offset, int count, bool final);
System.Threading.Tasks.Task bp(byte[] buffer, int offset, int count, bool final);
void bh(byte[] buffer, int offset, int count, bool final);
System.Threading.Tasks.Task bZ(byte[] buffer, int offset, int count, bool final);
void As(byte[] buffer, int offset, int count, bool final);
System.Threading.Tasks.Task Ac(byte[] buffer, int offset, int count, bool final);
void Nc(string text);
}
}
