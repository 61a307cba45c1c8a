using System.Collections;

namespace alviVia {
	internal static partial class Jq {
		/// <summary>An enumerator over a collection (a table's values).</summary>
		public static IEnumerator p(ICollection values) {
			return values.GetEnumerator();
		}
	}
}
