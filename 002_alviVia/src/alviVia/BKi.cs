/*
 * Named set whose item list i hands out by reference, so callers fill it in place.
 */
namespace alviVia {
	sealed class BKi
		 : ede
	{

		public string A;
		public Bha s = new Bha();
		public BKi()
		{
			A = "";
		}
		public BKi(string name)
		{
			A = name;
		}
		public string R()
		{
			return A;
		}
		public Bha i()
		{
			return s;
		}
	}
}
