namespace alviVia {
	/// <summary>Triple DES of the sync cipher base BMg (its algorithm 8), beside BBg (AES) and BBt (DES).</summary>
	internal sealed class BBK : BMg {
		public BBK(System.Object p, System.Object ab) : base(p, ab, 8) {
		}
	}
}
