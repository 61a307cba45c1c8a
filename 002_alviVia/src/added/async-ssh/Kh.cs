namespace alviVia {
	/// <summary>An EdDSA public key (No.oj()): the curve (3 Ed25519, 4 Ed448, dv codes) and the raw key.</summary>
	internal class Kh : Bw, BM {
		private readonly int curve;
		private readonly byte[] key;

		public Kh(int curve, byte[] key) {
			this.curve = curve;
			this.key = key;
		}

		public int I() { return curve; }
		public byte[] dbr() { return key; }

		public override bool Equals(object other) {
			Kh that = other as Kh;
			return that != null && that.curve == curve && JqY.Qr(that.key, key);
		}

		public override int GetHashCode() {
			return curve;
		}
	}
}
