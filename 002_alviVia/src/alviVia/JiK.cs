/*
 * lO and lv return ints and lU returns a Task of int. Wf and WJ each take a buffer and a count, Wf
 * returning an int and WJ a Task of int.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface JiK
{
int lO();
int lv();
System.Threading.Tasks.Task<int> lU();
int Wf(byte[] buffer, int count);
System.Threading.Tasks.Task<int> WJ(byte[] buffer, int count);
}
}
