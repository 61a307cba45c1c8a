/*
 * Base record holding a name, a position and a limit.
 */
namespace alviVia {
	internal class BKN
		: ede
	{
		private int position;
		private int limit;
		private string name = "";
		public BKN()
		{
			position = 0;
			limit = 0;
		}
		/// <summary>
		/// Sets the limit and always resets the position to zero.
		/// </summary>
		public void t(int value)
		{
			position = 0;
			limit = value;
		}
		public string S()
		{
			return name;
		}
		public void w(string value)
		{
			name = value;
		}
		public int j()
		{
			return position;
		}
		public void H(int value)
		{
			position = value;
		}
	}
}
