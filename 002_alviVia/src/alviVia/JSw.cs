/*
 * Holds a No, a byte array starting as JY.bil and four strings starting empty.
 */
namespace alviVia{
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;
internal sealed class JSw
{
	public No I=null;
	public byte[] kzx=JY.bil;
	public string k="";
	public string g="";
	public string p="";
	public string b="";
	public JSw() {
	}
}
}
