using System.Globalization;

namespace alviVia
{
	/// <summary>
	/// File-name pattern matching of the engine: '*' any run of characters, '?' one character,
	/// '[abc]', '[a-z]' and '[!a-z]' (or '[^a-z]') one character of a set, '\' makes the next
	/// character literal.
	/// </summary>
	internal static class JoM
	{
		/// <summary>Whether the name matches the pattern, case-sensitively.</summary>
		public static bool n(string name, string pattern)
		{
			return Match(name, 0, pattern, 0);
		}

		/// <summary>Whether the name matches the pattern, ignoring case when asked to.</summary>
		public static bool B(string name, string pattern, bool ignoreCase)
		{
			if (ignoreCase)
			{
				name = name.ToUpper(CultureInfo.InvariantCulture);
				pattern = pattern.ToUpper(CultureInfo.InvariantCulture);
			}
			return Match(name, 0, pattern, 0);
		}

		private static bool Match(string s, int i, string p, int j)
		{
			while (j < p.Length)
			{
				char c = p[j];
				if (c == '*')
				{
					while (j < p.Length && p[j] == '*') j++;
					if (j == p.Length) return true;
					for (int k = i; k <= s.Length; k++)
						if (Match(s, k, p, j)) return true;
					return false;
				}
				if (i >= s.Length) return false;
				if (c == '?')
				{
					i++; j++;
					continue;
				}
				if (c == '[')
				{
					int end = p.IndexOf(']', j + 2);
					if (end > 0)
					{
						if (!InSet(s[i], p, j + 1, end)) return false;
						i++; j = end + 1;
						continue;
					}
				}
				if (c == '\\' && j + 1 < p.Length) c = p[++j];
				if (s[i] != c) return false;
				i++; j++;
			}
			return i == s.Length;
		}

		// the set between p[from] and p[end] (exclusive), with an optional leading '!' or '^'
		private static bool InSet(char ch, string p, int from, int end)
		{
			bool negate = p[from] == '!' || p[from] == '^';
			if (negate) from++;
			bool found = false;
			for (int k = from; k < end; k++)
			{
				if (k + 2 < end && p[k + 1] == '-')
				{
					if (ch >= p[k] && ch <= p[k + 2]) found = true;
					k += 2;
				}
				else if (p[k] == ch) found = true;
			}
			return found != negate;
		}
	}
}
