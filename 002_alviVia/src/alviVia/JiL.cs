/*
 * FireError plus name-based callbacks taking a value array, text or an int, and yO, which takes
 * text. cG passes bytes transferred, two ints and a bool[] cancel that the handler may set.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JiL
{
void FireError(int errorCode, string description);
void cJ(string name, string value, string[] values);
void bI(string name, string value);
void cp(string name, string value, string text);
void by(string name, int value);
void yO(string text);
void cG(long bytesTransferred, int first, int second, bool[] cancel);
}
}
