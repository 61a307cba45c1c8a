using System.Text.RegularExpressions;

namespace alviVia
{
    /// <summary>The result of matching an edP against a whole text: whether it matched (R) and its groups (E).</summary>
    internal sealed class edJ
    {
        private readonly Match match;

        internal edJ(Match match)
        {
            this.match = match;
        }

        /// <summary>Whether the whole text matched the pattern.</summary>
        public bool R()
        {
            return match.Success;
        }

        /// <summary>The text of group index (0: the whole match); null when the group took no part.</summary>
        public string E(int group)
        {
            Group found = match.Groups[group];
            return found.Success ? found.Value : null;
        }
    }
}
