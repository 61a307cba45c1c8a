namespace alviVia {
	/// <summary>An already encoded ASN.1 value (F sets its DER), written as it is.</summary>
	internal sealed class Ne : NJ {
		private byte[] der = new byte[0];

		public void F(byte[] value) {
			der = value ?? new byte[0];
		}

		internal override void Write(Ber w) {
			w.Raw(der);
		}
	}
}
