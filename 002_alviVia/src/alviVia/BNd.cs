/*
 * Holds one element definition from a schema dictionary: id, name, description, data type,
 * required flag, repeat and count values, length bounds, qualifiers, child component elements and
 * syntax rules. BNt fills it while walking JSON element nodes, and callers read it back through
 * the paired getters. Before any setter runs, minLength is 0, maxLength is -1, repeat and count
 * are 1, and the element is not required. Attaching a component clears the data type, so an
 * element with components carries no data type of its own.
 */
using System;
using ver220016Libaef;

namespace alviVia
{
	internal sealed class BNd : ede
	{
		private bool required;
		private int repeat;
		private int minLength;
		private int maxLength;
		private int count;
		private string id = "";
		private string name = "";
		private string desc = "";
		private string dataType = "";
		private Bha qualifiers = new Bha();
		private Bha components = new Bha();
		private Bha syntax = new Bha();
		public BNd()
		{
			minLength = 0;
			// maxLength stays -1 unless a length or maxlength entry is parsed.
			maxLength = -1;
			required = false;
			repeat = 1;
			count = 1;
		}

		public string g()
		{
			return dataType;
		}

		public void X(string value)
		{
			dataType = value;
		}

		public string V()
		{
			return id;
		}

		public void w(string value)
		{
			id = value;
		}

		public string X()
		{
			return name;
		}

		public void n(string value)
		{
			name = value;
		}

		public string R()
		{
			return desc;
		}

		public void C(string value)
		{
			desc = value;
		}

		public bool q()
		{
			return required;
		}

		public void j(string s)
		{
			// The text is trimmed and passed through BLw.S before comparison; only 1/yes/true or
			// 0/no/false are accepted, and any other value raises error 202 and leaves required
			// unchanged.
			string val = BLw.S(s.Trim());
			if (val.Equals("1") || val.Equals("yes") || val.Equals("true"))
			{
				required = true;
			}
			else if (val.Equals("0") || val.Equals("no") || val.Equals("false"))
			{
				required = false;
			}
			else
			{
				throw new ewr(202, "Error parsing boolean value.");
			}
		}

		public int n()
		{
			return repeat;
		}

		public void M(int value)
		{
			repeat = value;
		}

		public int L()
		{
			return minLength;
		}

		public void S(int value)
		{
			minLength = value;
		}

		public int S()
		{
			return maxLength;
		}

		public void t(int value)
		{
			maxLength = value;
		}

		public int a()
		{
			return count;
		}

		public void u(int value)
		{
			count = value;
		}

		public bool Y()
		{
			return components.Count > 0;
		}

		public int i()
		{
			return components.Count;
		}

		public BNd g(int x)
		{
			// An out-of-range index returns null rather than throwing; fX below behaves the same
			// way for qualifiers.
			if (x < 0 || x >= components.Count)
			{
				return null;
			}
			else
			{
				return (BNd)components[x];
			}
		}

		public void L(BNd x)
		{
			components.Add(x);
			// Any datatype entry parsed earlier is discarded once a component is attached.
			dataType = "";
		}

		public void ff(BNx x)
		{
			qualifiers.Add(x);
		}

		public int t()
		{
			return qualifiers.Count;
		}

		public BNx fX(int x)
		{
			if (x < 0 || x >= qualifiers.Count)
			{
				return null;
			}
			else
			{
				return (BNx)qualifiers[x];
			}
		}

		public void fh(Bha x)
		{
			syntax = x;
		}

		public Bha gh()
		{
			return syntax;
		}
	}
}
