/*
 * Callback contract: most members take a Bgd item, xx and xJ take text, JT takes nothing, and
 * FireResolveSchema passes a BLe source with a name.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Biu
{
void xO(Bgd item);
void xv(Bgd item);
void xU(Bgd item);
void xd(Bgd item);
void xG(Bgd item);
void xr(Bgd item);
void xx(string text);
void JT();
void xf(Bgd item);
void xJ(string text);
void xp(Bgd item);
void FireResolveSchema(BLe source, string name);
}
}
