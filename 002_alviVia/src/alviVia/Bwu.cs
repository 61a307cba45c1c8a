/*
 * Parses a repeat spec: a name, optionally followed by a bracketed count range with v as minimum
 * and c as maximum. '...N' leaves v at 0, 'A...B' sets both, and a single number sets both alike.
 * Without brackets the whole trimmed text is the name, c is int.MaxValue and v stays 0. Malformed
 * ranges throw ewr 1000.
 */
using System;

namespace alviVia
{
	internal sealed class Bwu
	{
		public int v = 0;
		public int c = 1;
		public string yfo = "";
		public string yfp = "";
		public BwY M = null;

		private Bwu()
		{
		}

		public static Bwu n(string text)
		{
			Bwu result = new Bwu();
			result.yfp = text;
			// The bracket must end the text; the first '[' separates the name from the range.
			if (text.Contains("[") && text.EndsWith("]", StringComparison.Ordinal))
			{
				int open = text.IndexOf("[", StringComparison.Ordinal);
				string range = ewa.Bl(text, open + 1, text.Length - 1);
				try
				{
					if (range.StartsWith("...", StringComparison.Ordinal))
					{
						result.v = 0;
						result.c = int.Parse(ewa.UM(range, 3));
					}
					else if (range.Contains("..."))
					{
						string[] bounds = ewa.M(range, "...", true, false);
						if (bounds.Length != 2)
						{
							throw new ewr(1000, "Invalid repeat string \"" + text + "\".");
						}
						result.v = int.Parse(bounds[0]);
						result.c = int.Parse(bounds[1]);
					}
					else
					{
						result.v = int.Parse(range);
						result.c = result.v;
					}
				}
				catch (Exception)
				{
					throw new ewr(1000, "Invalid repeat string \"" + text + "\".");
				}
				result.yfo = ewa.Bl(text, 0, open).Trim();
			}
			else
			{
				result.c = int.MaxValue;
				result.yfo = text.Trim();
			}
			return result;
		}
	}
}
