/*
 * Disposable contract in which many methods take a name and return an ot, bytes, a string, a No
 * array, a bool or a Bd. The two s overloads differ only by a trailing extra string. bG and bs
 * exchange an IntPtr, and the interface also extends IDisposable.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface aw : System.IDisposable
{
void s(string name, int first, int second, int third, No key, ot store, Joi options, string password, int mode, string subject, string extra);
void ch(AsyncCertManagerEngine item);
void cp(string name);
ot cG(string name);
ot I(string name, byte[] data);
ot I(string name, string value);
byte[] cZ(string name);
No[] cd(string name);
/// <summary>
/// bG returns an IntPtr and bs accepts one; bd returns an int.
/// </summary>
IntPtr bG();
int bd();
string cr(string name);
bool cf(string name);
string cJ(string name);
Bd cx(string name);
string y(string name, byte[] data);
Bw e(string name, byte[] data);
void I(byte[] data, string name, string value, int mode);
void s(string name, int first, int second, int third, No key, ot store, Joi options, string password, int mode, string subject);
void y(int mode, byte[] data, string name);
void br();
void bs(IntPtr handle);
string Q(byte[] data, int offset, int count, int mode, string name);
System.Collections.Hashtable bx();
}
}
