using System.Text.RegularExpressions;

namespace alviVia
{
	/// <summary>The result of matching a Jqa pattern.</summary>
	internal sealed class Jqv
	{
		private readonly Match match;

		public Jqv(Match match)
		{
			this.match = match;
		}

		/// <summary>Whether the pattern was found.</summary>
		public bool j()
		{
			return this.match.Success;
		}

		/// <summary>The text of a group (0 the whole match); "" for a group that took no part.</summary>
		public string n(int group)
		{
			return this.match.Groups[group].Value;
		}
	}
}
