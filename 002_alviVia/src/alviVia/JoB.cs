/*
 * Returns a string array from GetDescriptiveProps and a bool from GetShouldSerialize.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JoB
{
string[] GetDescriptiveProps();
bool GetShouldSerialize();
}
}
