/*
 * Extends JiP with FireError, the text callback lQ, and bG. bG passes bytes transferred, two ints
 * and a settable bool[] cancel.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JiM : JiP
{
void FireError(int errorCode, string description);
void lQ(string text);
void bG(long bytesTransferred, int first, int second, bool[] cancel);
}
}
