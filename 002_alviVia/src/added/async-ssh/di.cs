namespace alviVia {
	/// <summary>The crypto provider the SSH transport uses: the FIPS one (dN) while UseFIPSCompliantAPI is set, else the platform's.</summary>
	internal static class di {
		private static readonly object platform = new object();
		private static readonly dN fips = new dN();

		public static object P() {
			return JY.biq ? fips : platform;
		}
	}
}
