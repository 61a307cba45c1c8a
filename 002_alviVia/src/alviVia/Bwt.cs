/*
 * Empty implementation of eNw: both SSL callbacks discard their arguments.
 */
namespace alviVia
{
    internal sealed class Bwt : eNw
	{
        public void FireSSLStatus(string a) { }

        public void FireSSLServerAuthentication(byte[] a, string b, string c, string d, bool[] f) { }
    }
}
