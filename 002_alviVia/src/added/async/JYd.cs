namespace alviVia {
	/// <summary>
	/// A whole number as an object (JuK, the archive base, builds entry attributes with it): k parses
	/// the decimal text of one, Y gives the value back.
	/// </summary>
	internal sealed class JYd {
		private readonly int value;

		public JYd(int value) {
			this.value = value;
		}

		public static int k(string text) {
			return int.Parse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}

		public int Y() {
			return value;
		}
	}
}
