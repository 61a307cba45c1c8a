/*
 * Turns a compact field-format string into a matcher, then trims candidate text against it. E
 * parses the format once. An all-capital format becomes a literal ('c'). Otherwise a leading
 * a/n/m/t letter is read, followed by a bracketed length range, a run of the same letter, or a
 * mixed letter sequence with optional '(x)' groups (kind 'x'). Text after '|' becomes recursive
 * alternatives in W. X keeps the matching leading part of a value and returns it only when its
 * length lies in I..U, and k reports whether the field may be empty.
 */
using System;

namespace alviVia
{
	internal sealed class BwC
	{
		/// <summary>
		/// Kind of matcher: 'c' literal, a/n/m/t one character class, 'p' digits with at most one
		/// dot, 'x' one class per position held in p.
		/// </summary>
		public char s = '\0';
		public int I = 0;
		public int U = 0;
		public string yfn = "";
		public string g = "";
		public string p = "";
		public Bha W = null;

		private BwC()
		{
		}

		public static BwC E(string format)
		{
			string original = format;
			BwC result = new BwC();
			result.yfn = format;
			// Element 0 of the pieces stays as this matcher's own format, and every later piece is
			// parsed recursively into W, so an alternative may carry its own range or classes.
			if (format.Contains("|"))
			{
				string[] alternatives = ewa.M(original, "|", true, false);
				result.W = new Bha();
				for (int i = 1; i < alternatives.Length; i++)
				{
					result.W.Add(E(alternatives[i]));
				}
				format = alternatives[0];
			}
			result.g = format;
			// A literal accepts only itself, so both bounds equal its length; an empty format also
			// passes IsConstant and gets bounds 0..0.
			if (IsConstant(format))
			{
				result.s = 'c';
				result.I = format.Length;
				result.U = format.Length;
				return result;
			}
			result.s = format[0];
			// Any other leading character rejects the whole format with ewr 1000 quoting the
			// original text.
			if (result.s != 'a' && result.s != 'n' && result.s != 'm' && result.s != 't')
			{
				throw new ewr(1000, "Invalid format string \"" + original + "\".");
			}
			format = ewa.UM(format, 1);
			if (format.EndsWith("]p", StringComparison.Ordinal) && result.s == 'n')
			{
				result.s = 'p';
				format = ewa.Bl(format, 0, format.Length - 1);
			}
			if (format.StartsWith("[", StringComparison.Ordinal) && format.EndsWith("]", StringComparison.Ordinal))
			{
				string range = ewa.Bl(format, 1, format.Length - 1);
				try
				{
					// For a range starting with '...', the minimum is 0, or 1 for kind 'p' so that
					// an empty number never passes. Any parse failure, including a non-number, is
					// rethrown as ewr 1000.
					if (range.StartsWith("...", StringComparison.Ordinal))
					{
						result.I = 0;
						result.U = int.Parse(ewa.UM(range, 3));
						if (result.s == 'p')
							result.I = 1;
					}
					else if (range.Contains("..."))
					{
						string[] bounds = ewa.M(range, "...", true, false);
						if (bounds.Length != 2)
						{
							throw new ewr(1000, "Invalid format string \"" + original + "\".");
						}
						result.I = int.Parse(bounds[0]);
						result.U = int.Parse(bounds[1]);
					}
					else
					{
						result.I = int.Parse(range);
						result.U = result.I;
					}
				}
				catch (Exception)
				{
					throw new ewr(1000, "Invalid format string \"" + original + "\".");
				}
			}
			else
			{
				bool uniform = true;
				for (int i = 0; i < format.Length; i++)
				{
					if (format[i] != result.s)
					{
						uniform = false;
					}
				}
				if (uniform)
				{
					result.I = format.Length + 1;
					result.U = result.I;
				}
				else
				{
					format = result.s + format;
					string types = "";
					result.I = format.Length;
					for (int i = 0; i < format.Length; i++)
					{
						char ch = format[i];
						if (ch == 'a' || ch == 'n' || ch == 'm' || ch == 't')
						{
							types += ch;
						}
						else if (ch == '(')
						{
							if ((format.Length - i) % 3 != 0)
								throw new ewr(1000, "Invalid format string \"" + format + "\".");
							for (int j = i; j < format.Length; j += 3)
							{
								char open = format[j];
								char type = format[j + 1];
								char close = format[j + 2];
								if (open != '(' || close != ')' || (type != 'a' && type != 'n' && type != 'm' && type != 't'))
								{
									throw new ewr(1000, "Invalid format string \"" + format + "\".");
								}
								types += type;
							}
							result.I = i;
							break;
						}
						else
						{
							throw new ewr(1000, "Invalid format string \"" + format + "\".");
						}
					}
					result.s = 'x';
					result.U = types.Length;
					result.p = types;
				}
			}
			return result;
		}

		/// <summary>
		/// A literal is returned only on exact equality and skips the length check. The other kinds
		/// stop at the first character outside their class; for 'x' that means position by position
		/// against p, and anything past p's length. E.g. with p 'annn', 'B12Z' stops at index 3.
		/// The result must still fit I..U or an empty string is returned.
		/// </summary>
		public string X(string value)
		{
			char type = s;
			if (type == 'c')
			{
				return value.Equals(g) ? value : "";
			}
			else if (type == 'a' || type == 'n' || type == 'm' || type == 't')
			{
				for (int i = 0; i < value.Length; i++)
				{
					char ch = value[i];
					if (!IsOfType(type, ch))
					{
						value = ewa.Bl(value, 0, i);
						break;
					}
				}
			}
			else if (type == 'p')
			{
				// A second dot inside the numeric run rejects the whole value at once rather than
				// ending the match there.
				int dots = 0;
				for (int i = 0; i < value.Length; i++)
				{
					char ch = value[i];
					if (IsOfType('n', ch))
					{
					}
					else if (ch == '.')
					{
						dots++;
						if (dots > 1)
							return "";
					}
					else
					{
						value = ewa.Bl(value, 0, i);
						break;
					}
				}
			}
			else if (type == 'x')
			{
				for (int i = 0; i < value.Length; i++)
				{
					char ch = value[i];
					if (i >= p.Length || !IsOfType(p[i], ch))
					{
						value = ewa.Bl(value, 0, i);
						break;
					}
				}
			}
			else
			{
				return "";
			}
			if (value.Length >= I && value.Length <= U)
			{
				return value;
			}
			return "";
		}

		/// <summary>
		/// True when the field may match nothing: minimum length 0 and no literal alternative; a
		/// literal alternative always gives false.
		/// </summary>
		public bool k()
		{
			if (W != null)
			{
				for (int i = 0; i < W.Count; i++)
				{
					BwC alternative = (BwC)W[i];
					if (alternative.s == 'c')
					{
						return false;
					}
				}
			}
			return I == 0;
		}

		/// <summary>
		/// ASCII-only classes; 't' adds '-', '.' and space to letters and digits, and an unknown
		/// class letter matches nothing.
		/// </summary>
		private bool IsOfType(char type, char ch)
		{
			switch (type)
			{
				case 'a':
					return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z');
				case 'n':
					return ch >= '0' && ch <= '9';
				case 'm':
					return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9');
				case 't':
					return (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || ch == '-' || ch == '.' || ch == ' ';
			}
			return false;
		}

		/// <summary>
		/// True only when every character is 'A'–'Z', which includes the empty string.
		/// </summary>
		private static bool IsConstant(string format)
		{
			for (int i = 0; i < format.Length; i++)
			{
				char ch = format[i];
				if (ch < 'A' || ch > 'Z')
					return false;
			}
			return true;
		}
	}
}
