namespace alviVia {
	/// <summary>A certificate request (PKCS#10) as DER; L gives it.</summary>
	internal sealed class JPe : NJ {
		private readonly byte[] der;

		public JPe(byte[] der) {
			this.der = der;
		}

		internal override void Write(Ber w) {
			w.Raw(der);
		}
	}
}
