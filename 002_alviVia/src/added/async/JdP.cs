namespace alviVia {
	/// <summary>
	/// Read position in an EDI document: the reader moves Y to the next line at each newline and
	/// counts the characters of the current line in R.
	/// </summary>
	internal sealed class JdP {
		/// <summary>Line, counted from 0.</summary>
		public int Y;
		/// <summary>Characters read on the current line.</summary>
		public int R;
	}
}
