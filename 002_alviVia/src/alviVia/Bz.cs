/*
 * Joins Bw, BM and Br and adds bl, which returns an MJ.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Bz : Bw, BM, Br
{
MJ bl();
}
}
