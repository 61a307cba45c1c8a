/*
 * Path-based operations contract in which most methods report their outcome through an int[]
 * result rather than a return value. JCe attributes accompany several of these calls. Y hands back
 * a string through its handle array, and both b and L take a string handle.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface JCv
{
void I(string path, int code, string[] names, string[] values, int[] result);
void U(string path, bool flag, int mode, JCe attributes, int[] result);
void j(string path, bool flag, JCe attributes, int[] result);
void x(string path, JCe attributes, int[] result);
void k(string path, int[] result);
void r(string path, string[] values, int[] result);
void w(string path, string[] values, JCe attributes, int[] result);
void Y(string path, int flags, int mode, JCe attributes, string[] handle, int[] result);
void g(string path, int[] result);
/// <summary>
/// b is overloaded: this form takes a handle, offset, count and buffer and returns an int besides
/// filling result; the other form takes a Kf item and a flag.
/// </summary>
int b(string handle, long offset, int count, byte[] buffer, int[] result);
/// <summary>
/// L is the only Task-returning member of this contract.
/// </summary>
System.Threading.Tasks.Task L(string handle, byte[] buffer, long offset, int[] result);
void d(string path, string newPath, int flags, int[] result);
void p(string path, int[] result);
void b(Kf item, bool flag);
}
}
