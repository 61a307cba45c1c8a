/*
 * Segment-use record that adds to BKN a prefix, a usage letter, a mask, an ordinal, a maximum use
 * (default 1) and an option flag.
 */
namespace alviVia {
	

	internal sealed class BKL
		: global::alviVia.BKN
	{
		private int prefix;
		private int mask;
		private int ordinal;
		private char usage;
		private int maxUse;
		private bool option;
		public BKL()
		{
			maxUse = 1;
			mask = 0;
			ordinal = 0;
			option = false;
		}
		public int P()
		{
			return prefix;
		}
		/// <summary>
		/// The char is kept as its code, so '.' reads back from P as 46.
		/// </summary>
		public void M(char value)
		{
			prefix = value;
		}
		public char u()
		{
			return usage;
		}
		public void w(char value)
		{
			usage = value;
		}
		public int n()
		{
			return mask;
		}
		public void B(int value)
		{
			mask = value;
		}
		public int o()
		{
			return ordinal;
		}
		public void D(int value)
		{
			ordinal = value;
		}
		public int X()
		{
			return maxUse;
		}
		public void k(int value)
		{
			maxUse = value;
		}
		public void i(bool value)
		{
			option = value;
		}
	}
}
