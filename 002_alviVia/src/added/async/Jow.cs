namespace alviVia {
	/// <summary>
	/// Reusable tokenizer: S sets the text and delimiter chars, then j/F (or o) walk the tokens.
	/// Runs of delimiters give no empty tokens (see Joh, which does the splitting).
	/// </summary>
	internal sealed class Jow {
		private Joh tokens = new Joh("", "");

		public Jow() {
		}

		public Jow(string text, string delimiters) {
			S(text, delimiters);
		}

		public Jow(string text, string delimiters, bool returnDelimiters) {
			tokens = new Joh(text, delimiters, returnDelimiters);
		}

		/// <summary>Starts over on text with the given delimiter chars.</summary>
		public void S(string text, string delimiters) {
			tokens = new Joh(text, delimiters);
		}

		/// <summary>Another token follows.</summary>
		public bool j() {
			return tokens.i();
		}

		/// <summary>The next token (null when none is left).</summary>
		public string F() {
			return tokens.E();
		}

		/// <summary>The next token (null when none is left).</summary>
		public string o() {
			return tokens.E();
		}
	}
}
