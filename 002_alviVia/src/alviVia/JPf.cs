/*
 * A character scanner that splits a spec file into tokens and tracks line and column for error
 * messages. Words run until a separator or a punctuation character. Single-quoted text is one
 * token with the quotes removed. Punctuation characters are tokens of their own. The parsers pull
 * tokens through o, E and g, and each failure throws with the current position.
 */
using System.IO;

namespace alviVia
{
	sealed class JPf : Jqr
	{
		private int column;
		private System.IO.TextReader reader;
		private int line;
		private bool eof;
		/// <summary>
		/// '\0' means no lookahead is buffered, so Peek and Read treat a NUL in the input the same
		/// way.
		/// </summary>
		private char lookahead = '\0';

		public JPf() {
			// Starts at -1 so that the first character read is column 0.
			this.column = -1;
			line = 1;
			eof = false;
			lookahead = '\0';
		}

		public JPf(JaJ stream) {
			reader = new StreamReader(stream);
			this.column = -1;
			line = 1;
			eof = false;
			lookahead = '\0';
		}

		// called after the scanner is done
		public void B() {
			if (reader != null) {
				try {
					reader.Close();
				} catch (System.IO.IOException) {
					// done with it anyway
				}
				reader = null;
			}
		}

		// gets next token and checks that it is not null
		public string E(string expected) {
			string tok = o();
			S(tok, expected);
			return tok;
		}

		/// <summary>
		/// Returns null at end of input. Otherwise it skips separators, and an opening quote
		/// switches to reading a quoted string. IOException is rethrown wrapped in Jqo.
		/// </summary>
		public string o() {
			try {
				if (j()) {
					return null;
				}
				V();
				char look = this.Read();
				if (look == '\'') {
					return ReadQuoted();
				}
				return ReadWord(look);
			} catch ( System.IO.IOException e ) {
				throw new Jqo(e);
			}
		}

		public void V() {
			while (!j()) {
				char look = Peek();
				if (j()) return;
				if (!Jwq.n(look)) {
					return;
				}
				this.Read();
			}
		}

		/// <summary>
		/// True for any character that Jwq.dw and Jwq.ds both reject and that is not '.', so such a
		/// character ends a word and is a token by itself.
		/// </summary>
		public bool P(char c) {
			if (Jwq.dw(c) || Jwq.ds(c) || c == '.') {
				return false;
			} else
				return true;
		}

		public bool n(string tok, string match) {
			if (Jwq.j(tok)) {
				return false;
			}
			return JqY.KQ(tok, match);
		}

		public bool j() {
			return eof;
		}

		//utility

		public void S(string tok, string expected) {
			if (Jwq.j(tok)) {
				PrematureEnd(expected);
			}
		}

		public void g(string tok, string expected) {
			if (Jwq.j(tok)) {
				PrematureEnd(expected);
			}
			if (!JqY.KQ(tok, expected)) {
				this.Mismatch(expected, tok);
			}
		}

		/// <summary>
		/// Reads up to the next quote with no escape handling; reaching end of input first throws a
		/// premature-end error.
		/// </summary>
		private string ReadQuoted() {
			string val = "";
			while (true) {
				char look = this.Read();
				if (j()) {
					PrematureEnd("quoted string");
				}
				if (look == '\'') {
					break;
				}
				val += look.ToString();
			}
			return val;
		}

		private string ReadWord(char look) {
			// A starting character that counts as punctuation is returned alone; otherwise
			// characters are added until a separator, punctuation or end of input, and that last
			// character is left unread.
			string tok = look.ToString() ?? "";
			if (P(look)) return tok;
			while (true) {
				char c = Peek();
				if (j()) {
					break;
				}
				if (Jwq.n(c) || P(c)) {
					break;
				}
				tok += c.ToString();
				this.Read();
			}
			return tok;
		}

		private char Peek() {
			// The buffered character is returned again without being consumed. A newline is
			// counted when it is first peeked, so the Read that takes it from the buffer does not
			// count it a second time.
			if (lookahead != '\0') return lookahead;
			int ch = reader.Read();
			if (ch < 0) {
				eof = true;
				return '\0';
			}
			if (ch == 10) {
				line++;
				column = -1;
			}
			lookahead = (char)ch;
			return lookahead;
		}

		private char Read() {
			char look = lookahead;
			lookahead = '\0';
			if (look != '\0') {
				column++;
				return look;
			}
			else if (eof) return '\0';

			int n = reader.Read();
			if (n < 0) {
				eof = true;
				return '\0';
			}

			// After a newline the column is reset to -1 and then raised to 0, so the newline
			// itself is column 0 of the new line.
			if (n == 10) {
				line++;
				column = -1;
			}
			column++;
			return (char)n;
		}

		private void Mismatch(string expected, string found) {
			Fail("Expected '" + expected + "' but found '" + found + "'.");
		}

		private void PrematureEnd(string expected) {
			Fail("Premature end of file while parsing " + expected + ".");
		}

		private void Fail(string msg) {
			// Adds the current line and column to the message before it is thrown.
			msg = msg + " Line " + line + ", Column " + this.column + ".";
			throw Jwq.dY(msg);
		}
	}
}
