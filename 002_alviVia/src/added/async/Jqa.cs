using System.Text.RegularExpressions;

namespace alviVia
{
	/// <summary>
	/// A compiled regular expression of the engine, handed on to System.Text.RegularExpressions.
	/// Flags: 1 ignore case, 2 multi-line (^ and $ at line ends), 4 single-line ('.' matches a newline).
	/// </summary>
	internal sealed class Jqa
	{
		private readonly Regex regex;

		public Jqa(string pattern) : this(pattern, 0)
		{
		}

		public Jqa(string pattern, int flags)
		{
			RegexOptions options = RegexOptions.CultureInvariant;
			if ((flags & 1) != 0) options |= RegexOptions.IgnoreCase;
			if ((flags & 2) != 0) options |= RegexOptions.Multiline;
			if ((flags & 4) != 0) options |= RegexOptions.Singleline;
			this.regex = new Regex(pattern, options);
		}

		/// <summary>Whether the pattern is found in the input.</summary>
		public bool E(string input)
		{
			return input != null && this.regex.IsMatch(input);
		}

		/// <summary>The first match of the pattern in the input.</summary>
		public Jqv P(string input)
		{
			return new Jqv(this.regex.Match(input ?? ""));
		}

		/// <summary>The input with every match of the pattern replaced.</summary>
		public static string F(string input, string pattern, string replacement)
		{
			return Regex.Replace(input, pattern, replacement);
		}
	}
}
