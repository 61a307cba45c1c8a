using System.Text.RegularExpressions;

namespace alviVia
{
    /// <summary>
    /// A compiled regular expression of the sync engine (a .NET Regex does the work). Flags as the
    /// engine writes them: 2 ignore case, 4 allow white space and comments, 8 multi-line, 32 dot
    /// matches newline. j tells whether the pattern occurs in a text; w makes a matcher (edJ) for
    /// whole-text matching and its groups.
    /// </summary>
    internal sealed class edP
    {
        private readonly Regex anywhere;
        private readonly Regex whole;

        public edP(string pattern) : this(pattern, 0)
        {
        }

        public edP(string pattern, int flags)
        {
            RegexOptions options = RegexOptions.CultureInvariant;
            if ((flags & 2) != 0) options |= RegexOptions.IgnoreCase;
            if ((flags & 4) != 0) options |= RegexOptions.IgnorePatternWhitespace;
            if ((flags & 8) != 0) options |= RegexOptions.Multiline;
            if ((flags & 32) != 0) options |= RegexOptions.Singleline;
            anywhere = new Regex(pattern, options);
            whole = new Regex(@"\A(?:" + pattern + @")\z", options);
        }

        /// <summary>Whether the pattern occurs anywhere in text.</summary>
        public bool j(string text)
        {
            return anywhere.IsMatch(text ?? "");
        }

        /// <summary>A matcher of the pattern against the whole of text.</summary>
        public edJ w(string text)
        {
            return new edJ(whole.Match(text ?? ""));
        }
    }
}
