/*
 * Holds one element to encrypt: its type, comma-separated XPaths, id and MIME type. The default
 * constructor resets it through n to type 0, XPath "/", and empty id and MIME type. Clone builds a
 * new instance from the same four values.
 */
using System;

namespace alviVia
{
	internal sealed class JLv : ICloneable
	{
		private int type;
		private JoP xpaths = new JoP();
		private JoP id = new JoP();
		private JoP mimeType = new JoP();

		public JLv(string elementId, string elementXPaths, int elementType, string elementMimeType)
		{
			this.type = elementType;
			this.xpaths.M(elementXPaths);
			this.id.M(elementId);
			this.mimeType.M(elementMimeType);
		}

		public JLv()
		{
			this.n();
		}

		public void n()
		{
			this.type = 0;
			this.xpaths.M("/");
			this.id.H();
			this.mimeType.H();
		}

		public int S()
		{
			return this.type;
		}

		public string g()
		{
			return this.xpaths.F();
		}

		public string M()
		{
			return this.id.F();
		}

		public string t()
		{
			return this.mimeType.F();
		}

		public object Clone()
		{
			return new JLv(this.id.F(), this.xpaths.F(), this.type, this.mimeType.F());
		}
	}
}
