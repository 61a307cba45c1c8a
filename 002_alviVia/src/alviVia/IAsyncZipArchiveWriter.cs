/*
 * Writer contract in which several void methods sit beside Task-returning methods of the same
 * shape: NJ and Np take a JqP item, me and ml take nothing, and so do mN and mm.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface IAsyncZipArchiveWriter
{
void Nh(int value);
void Nx(bool flag);
void NJ(JqP item);
System.Threading.Tasks.Task Np(JqP item);
void me();
System.Threading.Tasks.Task ml();
void Nf(bool flag);
/// <summary>
/// Takes count bytes of buffer starting at offset; Al has the same parameters but returns a Task.
/// </summary>
void O(byte[] buffer, int offset, int count);
System.Threading.Tasks.Task Al(byte[] buffer, int offset, int count);
void Wr(int value);
void mN();
System.Threading.Tasks.Task mm();
void QN();
void NZ(string text);
void ms(long value);
}
}
