namespace alviVia
{
	/// <summary>A name and value pair (a form field of a GISB request), g / a the name, V / o the value.</summary>
	internal sealed class JBx : Jqr
	{
		private string name = "";
		private string value = "";

		public JBx()
		{
		}

		public JBx(string name, string value)
		{
			this.name = name ?? "";
			this.value = value ?? "";
		}

		/// <summary>The name.</summary>
		public string g()
		{
			return this.name;
		}

		public void a(string value)
		{
			this.name = value ?? "";
		}

		/// <summary>The value.</summary>
		public string V()
		{
			return this.value;
		}

		public void o(string value)
		{
			this.value = value ?? "";
		}
	}
}
