namespace alviVia {
	internal partial class Sz {
		/// <summary>The local file of a transfer (LocalFile).</summary>
		public new string g() {
			return i;
		}
	}
}
