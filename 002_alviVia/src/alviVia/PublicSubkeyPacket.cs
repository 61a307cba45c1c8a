using alviVia;

namespace alviVia {
	/// <summary>
	/// Same body as a public key; only the packet tag (14) differs.
	/// </summary>
	internal sealed class BJq : BJY {
		public BJq() {
			this.t(14); 
		}
	} // PublicSubkeyPacket
} // namespace alviVia
