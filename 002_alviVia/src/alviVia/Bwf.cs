/*
 * Parses one validator rule text, filling only the field chosen by its prefix. 'codes#' gives a
 * code table name, 'follows#' and 'leads#' give name lists, and 'req#' gives a two-part pair in G
 * or, with '!=', in X. Otherwise text with '-' becomes a range, stored as doubles when either
 * bound contains '.', else as longs. F returns null for anything it cannot parse, and n, M and g
 * answer the follows and leads checks used during validation.
 */
using System;

namespace alviVia
{
	internal sealed class Bwf
	{
		public double[] e = null;
		public long[] h = null;
		public string A = null;
		public string[] Y = null;
		public string[] R = null;
		public string[] G = null;
		public string[] X = null;
		public string B = null;

		private Bwf()
		{
		}

		public static Bwf F(string text)
		{
			Bwf result = new Bwf();
			result.B = text;
			if (text.StartsWith("codes#", StringComparison.Ordinal))
			{
				result.A = ewa.UM(text, "codes#".Length).Trim();
				// An empty name after trimming makes the whole rule invalid.
				if (result.A.Length == 0)
					return null;
				return result;
			}
			else if (text.StartsWith("follows#", StringComparison.Ordinal))
			{
				string rest = ewa.UM(text, "follows#".Length);
				result.Y = ewa.M(rest, "|", true, false);
				if (result.Y.Length == 0)
					return null;
				return result;
			}
			else if (text.StartsWith("leads#", StringComparison.Ordinal))
			{
				string rest = ewa.UM(text, "leads#".Length);
				result.R = ewa.M(rest, "|", true, false);
				if (result.R.Length == 0)
					return null;
				return result;
			}
			else if (text.StartsWith("req#", StringComparison.Ordinal))
			{
				string rest = ewa.UM(text, "req#".Length);
				if (rest.Contains("!="))
				{
					string[] parts = ewa.M(rest, "!=", true, false);
					if (parts.Length == 2)
					{
						result.X = parts;
						return result;
					}
				}
				else
				{
					string[] parts = ewa.M(rest, "=", true, false);
					if (parts.Length == 2)
					{
						result.G = parts;
						return result;
					}
				}
				// A req rule whose pair does not have exactly two parts yields null.
				return null;
			}
			else if (text.Contains("-"))
			{
				string[] bounds = ewa.M(text, "-", true, false);
				if (bounds.Length != 2)
					return null;
				try
				{
					if (bounds[0].Contains(".") || bounds[1].Contains("."))
					{
						result.e = new double[] { double.Parse(bounds[0]), double.Parse(bounds[1]) };
					}
					else
					{
						result.h = new long[] { long.Parse(bounds[0]), long.Parse(bounds[1]) };
					}
					return result;
				}
				catch (Exception)
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Prefix match against Y: an entry 'AB' accepts the name 'ABC'.
		/// </summary>
		public bool n(string name)
		{
			if (Y != null)
			{
				for (int i = 0; i < Y.Length; i++)
				{
					if (name.StartsWith(Y[i], StringComparison.Ordinal))
						return true;
				}
			}
			return false;
		}

		public bool M(string name)
		{
			if (R != null)
			{
				for (int i = 0; i < R.Length; i++)
				{
					if (name.StartsWith(R[i], StringComparison.Ordinal))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stop test for the backward leads scan: true when there are no leads or BwY.j(name, R[0])
		/// is negative.
		/// </summary>
		public bool g(string name)
		{
			if (R == null || R.Length == 0)
				return true;
			if (BwY.j(name, R[0]) < 0)
				return true;
			else
				return false;
		}

		public override string ToString()
		{
			return B;
		}
	}
}
