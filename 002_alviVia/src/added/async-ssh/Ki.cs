namespace alviVia {
	/// <summary>SSH names of the ECDSA curves (the curve codes of dv).</summary>
	internal static class Ki {
		/// <summary>"nistp256", "nistp384" or "nistp521" for curve 0, 1 or 2.</summary>
		public static string F(int curve) {
			switch (curve) {
				case 0: return "nistp256";
				case 1: return "nistp384";
				case 2: return "nistp521";
				default: throw new Jqo(1010, "Unsupported ECDSA curve: " + curve + ".");
			}
		}
	}
}
