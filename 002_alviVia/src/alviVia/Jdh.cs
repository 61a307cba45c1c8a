/*
 * Two callbacks: FireError, and FireResolveSchema, which receives a transaction code and standard
 * version.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdh
{
void FireError(int errorCode, string description);
void FireResolveSchema(string transactionCode, string standardVersion);
}
}
