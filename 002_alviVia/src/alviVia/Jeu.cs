/*
 * bs takes a JaP item and a name and returns a bool; bc takes a name with byte data.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jeu
{
bool bs(JaP item, string name);
void bc(string name, byte[] data);
}
}
