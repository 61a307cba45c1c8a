/*
 * Each void method here has a Task-returning counterpart with the same parameters. ld and lG come
 * in forms with and without a flag, lr and lx take an int, and Wp and Wh take a buffer and a
 * count.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface Jih
{
void ld(bool flag);
System.Threading.Tasks.Task lG(bool flag);
void ld();
System.Threading.Tasks.Task lG();
void lr(int value);
System.Threading.Tasks.Task lx(int value);
void Wp(byte[] buffer, int count);
System.Threading.Tasks.Task Wh(byte[] buffer, int count);
}
}
