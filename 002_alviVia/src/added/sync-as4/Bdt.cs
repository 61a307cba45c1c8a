namespace alviVia
{
	/// <summary>An AS4 receipt: the message it refers to (its name) and its XML (twin of the async JeM).</summary>
	internal sealed class Bdt : ede
	{
		private string value = "";
		private string name = "";

		/// <summary>The receipt's XML.</summary>
		public string n() { return value; }
		public void S(string v) { value = v; }
		/// <summary>The id of the message the receipt refers to.</summary>
		public string i() { return name; }
		public void C(string v) { name = v; }

		public void E()
		{
			value = "";
			name = "";
		}

		/// <summary>Whether the receipt is empty.</summary>
		public bool S() { return ewa.lP(value) && ewa.lP(name); }
	}
}
