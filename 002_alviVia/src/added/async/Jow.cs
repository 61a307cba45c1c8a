namespace alviVia {
	/// <summary>
	/// Reusable tokenizer: S sets the text and delimiter chars, then j/F (or o) walk the tokens.
	/// Runs of delimiters give no empty tokens (see Joh, which does the splitting).
	/// </summary>
	internal sealed class Jow {
		private Joh tokens = new Joh("", "");
		private string text = "";
		private string delimiters = "";
		private bool returnDelimiters;
		private System.Collections.Generic.Queue<string> groupedTokens;

		public Jow() {
		}

		public Jow(string text, string delimiters) {
			S(text, delimiters);
		}

		public Jow(string text, string delimiters, bool returnDelimiters) {
			S(text, delimiters);
			this.returnDelimiters = returnDelimiters;
			tokens = new Joh(text, delimiters, returnDelimiters);
		}

		/// <summary>Starts over on text with the given delimiter chars.</summary>
		public void S(string text, string delimiters) {
			this.text = text ?? "";
			this.delimiters = delimiters ?? "";
			groupedTokens = null;
			returnDelimiters = false;
			tokens = new Joh(text, delimiters);
		}

		/// <summary>
		/// With true, a delimiter inside [ ] or quotes stays in its token, so an XPath step such as
		/// a[@n='x/y'] is one token; false splits at every delimiter again. Starts over on the text.
		/// </summary>
		public void M(bool keepGroups) {
			if (!keepGroups) {
				groupedTokens = null;
				tokens = new Joh(text, delimiters, returnDelimiters);
				return;
			}
			groupedTokens = new System.Collections.Generic.Queue<string>();
			int depth = 0, start = 0;
			char quote = '\0';
			for (int at = 0; at < text.Length; at++) {
				char c = text[at];
				if (quote != '\0') { if (c == quote) quote = '\0'; continue; }
				if (c == '\'' || c == '"') { quote = c; continue; }
				if (c == '[') { depth++; continue; }
				if (c == ']' && depth > 0) { depth--; continue; }
				if (depth > 0 || delimiters.IndexOf(c) < 0) continue;
				if (at > start) groupedTokens.Enqueue(text.Substring(start, at - start));
				start = at + 1;
			}
			if (text.Length > start) groupedTokens.Enqueue(text.Substring(start));
		}

		/// <summary>Another token follows.</summary>
		public bool j() {
			return groupedTokens != null ? groupedTokens.Count > 0 : tokens.i();
		}

		/// <summary>The next token (null when none is left).</summary>
		public string F() {
			if (groupedTokens != null) return groupedTokens.Count > 0 ? groupedTokens.Dequeue() : null;
			return tokens.E();
		}

		/// <summary>The next token (null when none is left).</summary>
		public string o() {
			return F();
		}
	}
}
