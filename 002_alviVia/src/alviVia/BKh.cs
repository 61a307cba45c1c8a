/*
 * Tokenizes one string with a cursor that every read moves forward, while Y peeks by restoring the
 * cursor afterwards. S yields words and single separator characters, and k(char) and g(skip) read
 * raw spans. The check helpers report problems through i, which throws with the constructor's line
 * number and the cursor as the column. At the end of the text, reads return an empty string and C
 * returns '\0'.
 */
namespace alviVia {
	internal sealed class BKh
		: ede
	{
		private int pos;
		private int line;
		private string text = "";
		public BKh()
		{
			pos = 0;
			line = 0;
		}
		public BKh(string source)
		{
			text = source;
			pos = 0;
			line = 0;
		}
		public BKh(string source, int lineNumber)
		{
			text = source;
			pos = 0;
			line = lineNumber;
		}
		/// <summary>
		/// Skips characters R accepts, then collects until R or q accepts one. A q character
		/// becomes its own token only when nothing came before it; otherwise it is left for the
		/// next call.
		/// </summary>
		public string S()
		{
			string token = "";
			if (M())
			{
				return "";
			}
			w();
			while (true)
			{
				if (M())
				{
					break;
				}
				char ch = text[pos];
				if (q(ch))
				{
					if (token.Length == 0)
					{
						pos++;
						token += ch;
					}
					break;
				}
				if (R(ch))
				{
					break;
				}
				token += ch;
				pos++;
			}
			return token;
		}
		public char C()
		{
			if (M())
			{
				return '\0';
			}
			return text[pos];
		}
		public string Y()
		{
			int saved = pos;
			string token = S();
			pos = saved;
			return token;
		}
		/// <summary>
		/// Consumes the delimiter without returning it. If there is no delimiter, the rest of the
		/// text comes back.
		/// </summary>
		public string k(char delimiter)
		{
			string result = "";
			if (M())
			{
				return "";
			}
			while (true)
			{
				if (M())
				{
					break;
				}
				char ch = text[pos++];
				if (ch == delimiter)
				{
					break;
				}
				result += ch;
			}
			return result;
		}
		/// <summary>
		/// Moves past skip characters without checking them, then collects while BLw.np holds,
		/// leaving the cursor on the first character that fails.
		/// </summary>
		public string g(int skip)
		{
			string result = "";
			if (M())
			{
				return "";
			}
			pos += skip;
			while (true)
			{
				if (M())
				{
					break;
				}
				char ch = text[pos++];
				if (!BLw.np(ch))
				{
					pos--;
					break;
				}
				result += ch;
			}
			return result;
		}
		public void w()
		{
			while (!M())
			{
				if (!R(text[pos]))
				{
					return;
				}
				pos++;
			}
		}
		public bool M()
		{
			return pos >= text.Length;
		}
		public bool R(char ch)
		{
			return BLw.Y(ch);
		}
		public bool q(char ch)
		{
			return !(BLw.nS(ch) || BLw.np(ch));
		}
		public bool k(string token, string expected)
		{
			if (BLw.n(token))
			{
				return false;
			}
			return ewa.UT(token, expected);
		}
		public bool C(string token)
		{
			if (BLw.n(token))
			{
				return false;
			}
			if (token.Length > 1)
			{
				return false;
			}
			return this.q(token[0]);
		}
		public bool o(string token)
		{
			if (BLw.n(token))
			{
				return false;
			}
			if (token.Length > 1)
			{
				return true;
			}
			return !q(token[0]);
		}
		public void P(string token, string what)
		{
			if (BLw.n(token))
			{
				S(what);
			}
		}
		/// <summary>
		/// Because i always throws, a token that BLw.n flags reports a premature end rather than a
		/// mismatch.
		/// </summary>
		public void a(string token, string expected)
		{
			if (BLw.n(token))
			{
				S(expected);
			}
			if (!ewa.UT(token, expected))
			{
				D(expected, token);
			}
		}
		public void D(string expected, string found)
		{
			i("" + "Expected '" + expected + "' but found '" + found + "'.");
		}
		public void S(string what)
		{
			i("" + "Premature end of line/file while parsing " + what);
		}
		public void i(string message)
		{
			throw BLw.nU(message + " Line " + line + ", Column " + pos + ".");
		}
	}
}
