using System;

namespace alviVia {
	/// <summary>
	/// The value format of an element of an async Cargo schema (JJS.s; twin of the sync BwC, same
	/// grammar). "a", "n", "m", "t" are letters, digits, both, and both with '-', '.', ' '; then
	/// "[min...max]", "[...max]" or "[n]"; "n[...5]p" is a decimal (digits and one '.', at least
	/// one character); a run of one letter ("nnn") is a fixed length; a mix such as "an(n)(a)" is
	/// matched character by character, the bracketed ones optional; all upper case is a constant.
	/// "A|B" lists alternatives (v). JJx peeks J characters and keeps what P accepts; JJS.t asks k.
	/// </summary>
	internal sealed class JJN {
		/// <summary>The alternative formats after the first (JJN items), or null.</summary>
		public Joi v = null;

		/// <summary>The maximum length of a value (how many characters JJx peeks).</summary>
		public int J = 0;

		private char type = '\0';
		private int minimum = 0;
		private string constant = "";
		private string pattern = "";

		private JJN() {
		}

		/// <summary>Parses a format string; a malformed one throws 1000.</summary>
		public static JJN E(string format) {
			string original = format;
			JJN result = new JJN();
			if (format.Contains("|")) {
				string[] alternatives = format.Split('|');
				result.v = new Joi();
				for (int i = 1; i < alternatives.Length; i++) {
					result.v.Add(E(alternatives[i]));
				}
				format = alternatives[0];
			}
			if (format.Length == 0) throw Invalid(original);
			if (IsConstant(format)) {
				result.type = 'c';
				result.constant = format;
				result.minimum = format.Length;
				result.J = format.Length;
				return result;
			}
			result.type = format[0];
			if ("anmt".IndexOf(result.type) < 0) throw Invalid(original);
			format = format.Substring(1);
			if (format.EndsWith("]p", StringComparison.Ordinal) && result.type == 'n') {
				result.type = 'p';
				format = format.Substring(0, format.Length - 1);
			}
			if (format.StartsWith("[", StringComparison.Ordinal) && format.EndsWith("]", StringComparison.Ordinal)) {
				string range = format.Substring(1, format.Length - 2);
				try {
					if (range.StartsWith("...", StringComparison.Ordinal)) {
						result.minimum = result.type == 'p' ? 1 : 0;
						result.J = int.Parse(range.Substring(3));
					} else if (range.Contains("...")) {
						string[] bounds = range.Split(new string[] { "..." }, StringSplitOptions.None);
						if (bounds.Length != 2) throw Invalid(original);
						result.minimum = int.Parse(bounds[0]);
						result.J = int.Parse(bounds[1]);
					} else {
						result.minimum = int.Parse(range);
						result.J = result.minimum;
					}
				} catch (FormatException) {
					throw Invalid(original);
				} catch (OverflowException) {
					throw Invalid(original);
				}
				return result;
			}
			string types = "";
			string mixed = result.type + format;
			for (int i = 0; i < mixed.Length; i++) {
				char ch = mixed[i];
				if ("anmt".IndexOf(ch) >= 0) {
					if (result.minimum != 0) throw Invalid(original);
					types += ch;
				} else if (ch == '(') {
					// "(x)" groups close the format: each is optional, so the minimum ends before them.
					if (result.minimum == 0) result.minimum = i;
					if (i + 2 >= mixed.Length || mixed[i + 2] != ')' || "anmt".IndexOf(mixed[i + 1]) < 0) throw Invalid(original);
					types += mixed[i + 1];
					i += 2;
				} else {
					throw Invalid(original);
				}
			}
			if (result.minimum == 0) result.minimum = types.Length;
			result.J = types.Length;
			if (types.Trim(result.type).Length == 0 && types.Length == mixed.Length) return result;
			result.type = 'x';
			result.pattern = types;
			return result;
		}

		/// <summary>
		/// The longest start of value whose characters fit the format, when its length lies between
		/// the minimum and J; otherwise "". A constant must match whole.
		/// </summary>
		public string P(string value) {
			if (type == 'c') return value.Equals(constant) ? value : "";
			int length = 0;
			int dots = 0;
			while (length < value.Length && length < J) {
				char ch = value[length];
				if (type == 'p') {
					if (ch == '.') {
						if (++dots > 1) return "";
					} else if (!Fits('n', ch)) break;
				} else if (!Fits(type == 'x' ? pattern[length] : type, ch)) {
					break;
				}
				length++;
			}
			return length >= minimum && length <= J ? value.Substring(0, length) : "";
		}

		/// <summary>True when the format accepts an empty value (minimum 0 and no constant alternative).</summary>
		public bool k() {
			if (v != null) {
				foreach (JJN alternative in v) {
					if (alternative.type == 'c') return false;
				}
			}
			return minimum == 0;
		}

		private static bool Fits(char kind, char ch) {
			bool letter = (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
			bool digit = ch >= '0' && ch <= '9';
			switch (kind) {
				case 'a': return letter;
				case 'n': return digit;
				case 'm': return letter || digit;
				case 't': return letter || digit || ch == '-' || ch == '.' || ch == ' ';
			}
			return false;
		}

		private static bool IsConstant(string format) {
			foreach (char ch in format) {
				if (ch < 'A' || ch > 'Z') return false;
			}
			return true;
		}

		private static Jqo Invalid(string format) {
			return new Jqo(1000, "Invalid format string \"" + format + "\".");
		}
	}
}
