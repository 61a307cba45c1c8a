namespace alviVia {
	/// <summary>
	/// JoJ.V(int), which JLB.fQ (alviVia.3.cs) calls and JoJ (src/added/async/JoJ.cs, another
	/// folder's class) lacks: appends one byte to the buffer. Kept here as an extension so that
	/// folder stays untouched; it can move into JoJ as an instance method.
	/// </summary>
	internal static class JoJByte {
		public static void V(this JoJ list, int value) {
			list.Qy(new byte[] { (byte)value }, 1);
		}
	}
}
