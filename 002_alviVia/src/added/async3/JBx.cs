namespace alviVia
{
	/// <summary>A name and value pair (a form field of a GISB request).</summary>
	internal sealed class JBx
	{
		private readonly string name;
		private readonly string value;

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

		/// <summary>The value.</summary>
		public string V()
		{
			return this.value;
		}
	}
}
