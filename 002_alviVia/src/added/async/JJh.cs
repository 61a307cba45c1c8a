using System;
using System.Globalization;

namespace alviVia {
	/// <summary>
	/// The validator rule of an element of an async Cargo schema (JJS.R; twin of the sync Bwf, same
	/// grammar), checked by JJx.Validate and read by the writer JJq: "codes#LIST" (v), "follows#A|B"
	/// (hsa), "leads#A|B" (t), "req#NAME=VALUE" (x), "req#NAME!=VALUE" (w), "lo-hi" as integers (hrz)
	/// or, with a '.', as decimals (hry). hsb keeps the text.
	/// </summary>
	internal sealed class JJh {
		public string hsb = null;
		public string v = null;
		public string[] hsa = null;
		public string[] t = null;
		public string[] x = null;
		public string[] w = null;
		public long[] hrz = null;
		public double[] hry = null;

		private JJh() {
		}

		/// <summary>Parses a rule; text that is no rule gives null.</summary>
		public static JJh F(string text) {
			JJh rule = new JJh();
			rule.hsb = text;
			if (text.StartsWith("codes#", StringComparison.Ordinal)) {
				rule.v = text.Substring("codes#".Length).Trim();
				return rule.v.Length == 0 ? null : rule;
			}
			if (text.StartsWith("follows#", StringComparison.Ordinal)) {
				rule.hsa = Names(text.Substring("follows#".Length));
				return rule.hsa.Length == 0 ? null : rule;
			}
			if (text.StartsWith("leads#", StringComparison.Ordinal)) {
				rule.t = Names(text.Substring("leads#".Length));
				return rule.t.Length == 0 ? null : rule;
			}
			if (text.StartsWith("req#", StringComparison.Ordinal)) {
				string rest = text.Substring("req#".Length);
				bool not = rest.Contains("!=");
				string[] pair = rest.Split(new string[] { not ? "!=" : "=" }, StringSplitOptions.None);
				if (pair.Length != 2) return null;
				if (not) rule.w = pair;
				else rule.x = pair;
				return rule;
			}
			string[] bounds = text.Split('-');
			if (bounds.Length != 2) return null;
			try {
				if (bounds[0].Contains(".") || bounds[1].Contains(".")) {
					rule.hry = new double[] { double.Parse(bounds[0], CultureInfo.InvariantCulture), double.Parse(bounds[1], CultureInfo.InvariantCulture) };
				} else {
					rule.hrz = new long[] { long.Parse(bounds[0]), long.Parse(bounds[1]) };
				}
			} catch (FormatException) {
				return null;
			} catch (OverflowException) {
				return null;
			}
			return rule;
		}

		/// <summary>The name starts with one of the follows names.</summary>
		public bool S(string name) {
			return StartsWithAny(name, hsa);
		}

		/// <summary>The name starts with one of the leads names.</summary>
		public bool g(string name) {
			return StartsWithAny(name, t);
		}

		/// <summary>
		/// Where a backward search for a leading element stops: at a name that sorts before the first
		/// leads name (always, when there is none).
		/// </summary>
		public bool M(string name) {
			if (t == null || t.Length == 0) return true;
			return Compare(name, t[0]) < 0;
		}

		/// <summary>
		/// Schema order of two element names: part by part at the dots, parts of digits as numbers,
		/// other parts ordinally; a name that is the start of the other sorts first.
		/// </summary>
		private static int Compare(string first, string second) {
			string[] a = first.Split('.');
			string[] b = second.Split('.');
			for (int i = 0; i < a.Length && i < b.Length; i++) {
				long left, right;
				int result = long.TryParse(a[i], NumberStyles.None, CultureInfo.InvariantCulture, out left)
					&& long.TryParse(b[i], NumberStyles.None, CultureInfo.InvariantCulture, out right)
					? left.CompareTo(right) : string.CompareOrdinal(a[i], b[i]);
				if (result != 0) return result;
			}
			return a.Length.CompareTo(b.Length);
		}

		private static string[] Names(string text) {
			return text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		}

		private static bool StartsWithAny(string name, string[] names) {
			if (names == null) return false;
			foreach (string start in names) {
				if (name.StartsWith(start, StringComparison.Ordinal)) return true;
			}
			return false;
		}
	}
}
