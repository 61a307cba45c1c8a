/*
 * Holds one qualifier: an id plus parallel lists of values and their descriptions, filled pairwise
 * by BNt.ParseQualifier. B() builds a value-to-description Hashtable on its first call and returns
 * that same table afterwards.
 */
using ver220016Libaef;

namespace alviVia
{
	internal sealed class BNx : ede
	{
		private string id = "";
		private Bha values = new Bha();
		private Bha descriptions = new Bha();
		private System.Collections.Hashtable map = null;
		public BNx()
		{
		}

		public string Y()
		{
			return id;
		}

		public void fd(string value)
		{
			id = value;
		}

		public void fG(string value)
		{
			descriptions.Add(value);
		}

		public void fr(string value)
		{
			values.Add(value);
		}

		public int R()
		{
			return values.Count;
		}

		public Bha X()
		{
			return values;
		}

		public System.Collections.Hashtable B()
		{
			// Because the table is cached, values added with fr or fG after the first B() call
			// never appear in it.
			if (map != null)
			{
				return map;
			}
			System.Collections.Hashtable result = new System.Collections.Hashtable();
			int size = R();
			for (int n = 0; n < size; n++)
			{
				ewz.Y(result, values[n], descriptions[n]);
			}
			map = result;
			return map;
		}
	}
}
