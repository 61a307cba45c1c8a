/*
 * Contains FireError, name-value callbacks for partners and properties, and a partner-directory
 * callback that passes a name with a path array.
 */
using System.Net.Sockets;
using alviVia;
using alviVia.JoC;
using alviVia.JoF;
using alviVia.JqO;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal interface Jdg
{
void FireError(int errorCode, string description);
void FirePartner(string name, string value);
void FireProperty(string name, string value);
void FirePartnerDirectory(string name, string[] path);
}
}
