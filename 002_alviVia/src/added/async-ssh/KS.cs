namespace alviVia {
	/// <summary>An EdDSA private key (No.oL()): the curve (3 Ed25519, 4 Ed448) and the raw private key.</summary>
	internal class KS : Bd, BM {
		private readonly int curve;
		private readonly byte[] key;

		public KS(int curve, byte[] key) {
			this.curve = curve;
			this.key = key;
		}

		public int I() { return curve; }
		public byte[] dbs() { return key; }
	}
}
