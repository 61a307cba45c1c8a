using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
/// <summary>
/// JfN plus a code with several values.
/// </summary>
internal interface JYw : JfN
{
void a(int code, string[] values);
}
}
