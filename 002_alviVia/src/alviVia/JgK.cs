/*
 * Callback contract in which every member returns a Task, so each callback can be awaited. Most
 * members take a JBe item, yI and ye take text, and yp takes nothing. FireResolveSchema passes a
 * Jwz source and a name.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
using System.Threading.Tasks;
namespace alviVia {
internal interface JgK
{
System.Threading.Tasks.Task yc(JBe item);
System.Threading.Tasks.Task yb(JBe item);
System.Threading.Tasks.Task yA(JBe item);
System.Threading.Tasks.Task yW(JBe item);
System.Threading.Tasks.Task yQ(JBe item);
System.Threading.Tasks.Task yK(JBe item);
System.Threading.Tasks.Task yI(string text);
System.Threading.Tasks.Task yp();
System.Threading.Tasks.Task yy(JBe item);
System.Threading.Tasks.Task ye(string text);
System.Threading.Tasks.Task yl(JBe item);
System.Threading.Tasks.Task FireResolveSchema(Jwz source, string name);
}
}
