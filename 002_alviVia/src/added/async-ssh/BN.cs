namespace alviVia {
	/// <summary>An RSA private key with its CRT values: public exponent cp, primes ch and cZ, exponents bs and bc, coefficient bb.</summary>
	internal class BN : Bi {
		private readonly L publicExponent, p, q, dp, dq, inverseQ;

		public BN(L modulus, L publicExponent, L privateExponent, L p, L q, L dp, L dq, L inverseQ) : base(modulus, privateExponent) {
			this.publicExponent = publicExponent;
			this.p = p;
			this.q = q;
			this.dp = dp;
			this.dq = dq;
			this.inverseQ = inverseQ;
		}

		public L cp() { return publicExponent; }
		public L ch() { return p; }
		public L cZ() { return q; }
		public L bs() { return dp; }
		public L bc() { return dq; }
		public L bb() { return inverseQ; }
	}
}
