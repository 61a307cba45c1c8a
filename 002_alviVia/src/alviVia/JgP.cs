/*
 * Minimal reporting contract: FireError takes a code and description, and FireLog takes a log type
 * and bytes.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface JgP
{
void FireError(int errorCode, string description);
void FireLog(string logType, byte[] message);
}
}
