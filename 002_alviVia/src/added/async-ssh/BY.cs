namespace alviVia {
	/// <summary>
	/// A DSA key (No.oL(), and as Bq its No.oj()): the domain (p bA, q bW, g bQ; Bu, through bK), the
	/// public value by and, in a private key, the private value bI (null in a public key).
	/// </summary>
	internal class BY : Bd, Bq, Bu {
		private readonly L p, q, g, y, x;

		public BY(L p, L q, L g, L y, L x) {
			this.p = p;
			this.q = q;
			this.g = g;
			this.y = y;
			this.x = x;
		}

		public L bA() { return p; }
		public L bW() { return q; }
		public L bQ() { return g; }
		public L by() { return y; }
		public L bI() { return x; }
		public Bu bK() { return this; }

		/// <summary>Two DSA public keys are equal when their domain and public value are.</summary>
		public override bool Equals(object other) {
			BY key = other as BY;
			return key != null && p.D(key.p) == 0 && q.D(key.q) == 0 && g.D(key.g) == 0 && y.D(key.y) == 0;
		}

		public override int GetHashCode() {
			return y.GetHashCode();
		}
	}
}
