/*
 * cK and cQ share name, value and path but carry bytes and text respectively. cI answers through a
 * bool[] result, bc takes a name-value pair, and FireError completes the set.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jgh
{
void cK(string name, string value, string path, byte[] data);
void cQ(string name, string value, string path, string text);
void cI(string name, string[] values, string text, bool[] result);
void bc(string name, string value);
void FireError(int errorCode, string description);
}
}
