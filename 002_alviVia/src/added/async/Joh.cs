namespace alviVia {
	/// <summary>
	/// Splits text into tokens at any of the delimiter chars; runs of delimiters give no empty
	/// tokens. With returnDelimiters set, each delimiter char is a token of its own.
	/// </summary>
	internal sealed class Joh {
		private readonly string text;
		private readonly string delimiters;
		private readonly bool returnDelimiters;
		private int position;

		public Joh(string text, string delimiters) : this(text, delimiters, false) {
		}

		public Joh(string text, string delimiters, bool returnDelimiters) {
			this.text = text ?? "";
			this.delimiters = delimiters;
			this.returnDelimiters = returnDelimiters;
		}

		private bool IsDelimiter(int at) {
			return delimiters.IndexOf(text[at]) >= 0;
		}

		private void SkipDelimiters() {
			if (returnDelimiters) return;
			while (position < text.Length && IsDelimiter(position)) position++;
		}

		/// <summary>Another token follows.</summary>
		public bool i() {
			SkipDelimiters();
			return position < text.Length;
		}

		/// <summary>The next token (null when none is left).</summary>
		public string E() {
			SkipDelimiters();
			if (position >= text.Length) return null;
			int start = position;
			if (returnDelimiters && IsDelimiter(position)) {
				position++;
			} else {
				while (position < text.Length && !IsDelimiter(position)) position++;
			}
			return text.Substring(start, position - start);
		}
	}
}
