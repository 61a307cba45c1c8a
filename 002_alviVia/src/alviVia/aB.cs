/*
 * N takes a buffer slice and returns an int. m and e return Tasks for a slice, with e adding
 * flags. QA and QW return objects and QQ returns a Hashtable. Many W-prefixed void methods each
 * take a single value.
 */
using System.Collections;
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface aB
{
bool QI();
int N(byte[] buffer, int offset, int count);
System.Threading.Tasks.Task m(byte[] buffer, int offset, int count);
System.Threading.Tasks.Task e(byte[] buffer, int offset, int count, int flags);
object QA();
object QW();
System.Collections.Hashtable QQ();
System.Threading.Tasks.Task Wv(oz item);
void WN(string value);
void Wl(string value);
void WQ(bool value);
void WW(No value);
void WK(object value);
void Wy(int value);
void WI(qK value);
void Wm(bool value);
void WT(bool value);
void We(string value);
void WU(object value);
/// <summary>
/// QK and Wv return Tasks; Wv takes an oz item.
/// </summary>
System.Threading.Tasks.Task QK();
void WO(bool value);
}
}
