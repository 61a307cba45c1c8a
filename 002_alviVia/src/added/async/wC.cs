namespace alviVia {
	/// <summary>The two halves r (d) and s (w) of an ECDSA signature, big-endian (dr, dL.UO).</summary>
	internal sealed class wC {
		public byte[] d;
		public byte[] w;
	}
}
