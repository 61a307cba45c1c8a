namespace alviVia {
	/// <summary>An RSA private key (No.oL()): modulus cx and private exponent cJ; BN adds the public exponent and the CRT values.</summary>
	internal class Bi : Bd, BM {
		private readonly L modulus;
		private readonly L privateExponent;

		public Bi(L modulus, L privateExponent) {
			this.modulus = modulus;
			this.privateExponent = privateExponent;
		}

		public L cx() {
			return modulus;
		}

		public L cJ() {
			return privateExponent;
		}
	}
}
