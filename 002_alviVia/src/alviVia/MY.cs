/*
 * Large contract mixing property-style accessors and operations. Most parameterless methods return
 * a bool, int, long, string, byte array or object. Many single-argument void methods take a value
 * of one such type. The Task-returning members work with an aB connection, Jqo packets or buffer
 * slices, so callers can await them.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface MY
{
System.Threading.Tasks.Task bv(int value);
object AT();
void bU(object value);
string AO();
void bd(string value);
int Av();
void bG(int value);
string AU();
/// <summary>
/// br takes a string and returns a Task, whereas bd takes a string and returns nothing.
/// </summary>
System.Threading.Tasks.Task br(string value);
int Ad();
void bx(int value);
bool AG();
bool Ar();
void bf(bool value);
bool Ax();
void bJ(bool value);
long Af();
void bp(long value);
bool AJ();
void bh(bool value);
bool Ap();
void bZ(bool value);
bool Ah();
void As(bool value);
int AZ();
void Ac(int value);
bool Ws();
void Ab(bool value);
int Wc();
void AA(int value);
bool Wb();
void AW(bool value);
bool WA();
void AQ(bool value);
int WW();
void AK(int value);
bool WQ();
void AI(bool value);
bool WK();
void Ay(bool value);
bool WI();
void Ae(bool value);
int Wy();
void Al(int value);
int We();
void AN(int value);
int Wl();
void Am(int value);
int WN();
/// <summary>
/// AT is overloaded across unrelated types: the parameterless form returns an object, and this form
/// takes an int. AO, Av, Ad and AU reuse names the same way.
/// </summary>
void AT(int value);
byte[] Wm();
void AO(byte[] value);
int WT();
void Av(int value);
bool WO();
void AU(bool value);
bool Wv();
void Ad(bool value);
bool WU();
void AG(bool value);
bool Wd();
void Ar(bool value);
bool WG();
void Ax(bool value);
System.Threading.Tasks.Task Wr();
System.Threading.Tasks.Task Af(bool value);
System.Threading.Tasks.Task T(bool flag, bool force);
void AJ(byte[] data);
System.Threading.Tasks.Task e(byte[] buffer, int offset, int count);
/// <summary>
/// y takes the same buffer slice as e plus an int flags argument.
/// </summary>
System.Threading.Tasks.Task y(byte[] buffer, int offset, int count, int flags);
int Wx();
System.Threading.Tasks.Task Ap(byte[] data);
System.Threading.Tasks.Task Wf();
System.Threading.Tasks.Task Ah(aB connection);
/// <summary>
/// WJ returns an aB instance, while Ah accepts one and returns a Task.
/// </summary>
aB WJ();
System.Threading.Tasks.Task Wp();
System.Threading.Tasks.Task AZ(Jqo packet);
System.Threading.Tasks.Task Ws(Jqo packet);
System.Threading.Tasks.Task O(byte[] data, bool flag);
/// <summary>
/// d is the only member taking a Jqo packet that returns no Task; AZ and Ws both return Tasks.
/// </summary>
void d(Jqo packet);
System.Threading.Tasks.Task Wh();
System.Threading.Tasks.Task v(int type, byte[] data);
}
}
