namespace alviVia {
	/// <summary>
	/// OpenPGP public-subkey packet (tag 14): the body of a public-key packet (JNa) under its own
	/// tag. Twin of the sync family's PublicSubkeyPacket.
	/// </summary>
	internal sealed class JNv : JNa {
		public JNv() {
			j(14);
		}
	}
}
