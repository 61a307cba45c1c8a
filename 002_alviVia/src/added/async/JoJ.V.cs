namespace alviVia {
	/// <summary>
	/// JoJ.V(int), which JLB.fQ (alviVia.XmlPathAndSecurityBase.cs) calls and JoJ (src/added/async/JoJ.cs, another
	/// folder's class) lacks: drops the first count bytes (the XML ciphers' consumed input, as its
	/// sync twin edw.R does). Kept here as an extension so that folder stays untouched.
	/// </summary>
	internal static class JoJByte {
		public static void V(this JoJ list, int count) {
			list.wd(count);
		}
	}
}
