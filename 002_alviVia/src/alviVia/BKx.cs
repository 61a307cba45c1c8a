/*
 * Segment definition holding a name plus lists of element uses, delimiter rules and position
 * strings, each returned by reference. n and S append delimiters and position strings, and BKt
 * reads the position strings by one-based index.
 */
namespace alviVia {
	internal sealed class BKx
		: global::alviVia.ede
	{
		private string name = "";
		private global::alviVia.Bha elements = new global::alviVia.Bha();
		private global::alviVia.Bha delims = new global::alviVia.Bha();
		private global::alviVia.Bha positions = new global::alviVia.Bha();
		public BKx() {
		}
		public BKx(string name)
		{
			this.name = name;
		}
		public string t()
		{
			return name;
		}
		public global::alviVia.Bha i()
		{
			return elements;
		}
		public global::alviVia.Bha B()
		{
			return delims;
		}
		public global::alviVia.Bha V()
		{
			return positions;
		}
		public void n(global::alviVia.BKK delim)
		{
			delims.Add(delim);
		}
		public void S(string position)
		{
			positions.Add(position);
		}
	}
}
