namespace alviVia {
	/// <summary>An RSA public key (a certificate's or an SSH key's No.oj()): modulus cx and public exponent cf.</summary>
	internal class BL : Bw, BM {
		private readonly L modulus;
		private readonly L exponent;

		public BL(L modulus, L exponent) {
			this.modulus = modulus;
			this.exponent = exponent;
		}

		public L cx() {
			return modulus;
		}

		public L cf() {
			return exponent;
		}

		/// <summary>Two RSA public keys are equal when modulus and exponent are.</summary>
		public override bool Equals(object other) {
			BL key = other as BL;
			return key != null && modulus.D(key.modulus) == 0 && exponent.D(key.exponent) == 0;
		}

		public override int GetHashCode() {
			return modulus.GetHashCode();
		}
	}
}
