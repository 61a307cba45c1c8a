using System;

namespace alviVia {
	/// <summary>
	/// The repeat of a range of nodes of an async Cargo schema (JJS.I; twin of the sync Bwu, same
	/// grammar), set on the last node of the range: "START[min...max]", "START[...max]",
	/// "START[n]" or "START" (no upper bound). a is the first node of the range (the sibling named
	/// START, resolved by JJS), Q the most times the range may occur. JJx and JJq read both.
	/// </summary>
	internal sealed class JJU {
		/// <summary>The first node of the repeated range.</summary>
		public JJS a = null;

		/// <summary>The most occurrences, the first included (int.MaxValue: no bound).</summary>
		public int Q = int.MaxValue;

		/// <summary>The name of the first node (START), until JJS resolves it into a.</summary>
		internal string start = "";

		/// <summary>The repeat string as written.</summary>
		internal string text = "";

		private JJU() {
		}

		/// <summary>Parses a repeat string; a malformed one throws 1000.</summary>
		public static JJU n(string text) {
			JJU repeat = new JJU();
			repeat.text = text;
			repeat.start = text.Trim();
			int open = text.IndexOf('[');
			if (open >= 0 && text.EndsWith("]", StringComparison.Ordinal)) {
				string range = text.Substring(open + 1, text.Length - open - 2);
				try {
					if (range.StartsWith("...", StringComparison.Ordinal)) {
						repeat.Q = int.Parse(range.Substring(3));
					} else if (range.Contains("...")) {
						string[] bounds = range.Split(new string[] { "..." }, StringSplitOptions.None);
						if (bounds.Length != 2) throw Invalid(text);
						int.Parse(bounds[0]);
						repeat.Q = int.Parse(bounds[1]);
					} else {
						repeat.Q = int.Parse(range);
					}
				} catch (FormatException) {
					throw Invalid(text);
				} catch (OverflowException) {
					throw Invalid(text);
				}
				repeat.start = text.Substring(0, open).Trim();
			}
			return repeat;
		}

		internal static Jqo Invalid(string text) {
			return new Jqo(1000, "Invalid repeat string \"" + text + "\".");
		}
	}
}
