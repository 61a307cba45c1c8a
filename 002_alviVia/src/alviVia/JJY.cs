/*
 * Holds one value written against a schema element: where it began (line, column, byte position),
 * its text and the element JJS it belongs to. JJq creates one for each value or default it writes,
 * reading the counters just before writing, and appends it to hqd.
 */
using a;
using System;
namespace alviVia
{
	internal sealed class JJY
	{
		public JJS v = null;
		public string r = "";
		public int htb = 0;
		public int R = 0;
		public int G = 0;
		public string O = "";
		public Joi d = null;
		public JJY e = null;

		public JJY(
			int line,
			int column,
			int position,
			string text,
			JJS element
			)
		{
			htb = line;
			R = column;
			G = position;
			this.r = text;
			this.v = element;
		}

		public string S()
		{
			return this.v.hsc;
		}

		/// <summary>
		/// The level comes from the element name U. A name without '.' gives 1. Otherwise it is
		/// split on '.' by JqY.k, so "A.B" gives 2 and "A.B.C" gives 3. Any other part count throws
		/// Jqo 1002.
		/// </summary>
		public int C()
		{
			string name = this.v.U;
			if (!name.Contains("."))
				return 1;
			string[] parts = JqY.k(name, ".", true, false);
			if (parts.Length == 2 || parts.Length == 3)
				return parts.Length;
			throw new Jqo(1002, "Failed get the level of the value for \"" + name + "\"");
		}

		public int Y()
		{
			return htb;
		}

		public string w()
		{
			return this.v.U;
		}

		public int M()
		{
			return R;
		}

		public int L()
		{
			return G;
		}

		public string j()
		{
			return this.r;
		}

		/// <summary>
		/// The copy keeps the position, the text and the element only; O, d and e keep their
		/// defaults.
		/// </summary>
		public JJY F()
		{
			return new JJY(htb, R, G, this.r, this.v);
		}

		public override string ToString()
		{
			if (this.v == null)
				return "";
			// A CRLF item is shown as "CRLF"; r itself keeps its text.
			string shown = this.r;
			if (this.r.Equals("\r\n"))
				shown = "CRLF";
			string text = "[" + this.v.U + "](" + htb + ", " + R + ") " + shown;
			if (O.Length > 0)
			{
				text = text + "(" + O + ")";
			}
			return text;
		}

		/// <summary>
		/// Gives null, rather than throwing, when d is unset or index is outside 0..Count-1.
		/// </summary>
		public JJY S(int index)
		{
			if (d != null && index >= 0 && index < d.Count)
				return (JJY)d[index];
			return null;
		}
	}
}
