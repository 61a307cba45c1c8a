/*
 * Mixes setters, buffer methods and parameterless calls. AN and Am take the same buffer slice, and
 * Am returns a Task. mT and mO also form a void and Task pair, and mW and md return bool.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface JqK
{
void mc(bool flag);
void AN(byte[] buffer, int offset, int count);
System.Threading.Tasks.Task Am(byte[] buffer, int offset, int count);
void mb(int value);
void mT();
System.Threading.Tasks.Task mO();
void mv();
void mA(string text);
bool mW(string text);
void mU();
bool md();
}
}
