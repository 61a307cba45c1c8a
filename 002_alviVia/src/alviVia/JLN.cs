/*
 * Declares parameterless int, long, bool and string queries alongside single-value setters. l, bJ
 * and bp report their outcomes through a bool[] result instead of a return value.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JLN
{
int lQ();
void Wx(string name, int value);
long lK();
void ly(long value);
int lI();
void le(int value);
/// <summary>
/// Names are reused across kinds: ly is both this int query and a setter taking a long, and lK, lI
/// and le likewise pair a query with a setter of another type.
/// </summary>
int ly();
void ll(int value);
void l(long position, int first, int second, int third, int fourth, bool[] result);
void bJ(int first, int second, bool[] result);
void bp(long position, int count, bool[] result);
bool lc();
bool lb();
void lK(bool value);
bool lA();
bool lW();
void lI(bool value);
void lN(string value);
string le();
void lm(string value);
}
}
