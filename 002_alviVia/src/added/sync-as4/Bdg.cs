namespace alviVia
{
	/// <summary>An ebMS message or part property: name, value and type (twin of the async JeB).</summary>
	internal sealed class Bdg : ede
	{
		private string name = "";
		private string value = "";
		private string type = "";

		public Bdg()
		{
		}

		public Bdg(string name, string value) : this(name, value, "")
		{
		}

		public Bdg(string name, string value, string type)
		{
			this.name = name;
			this.value = value;
			this.type = type;
		}

		public string B() { return name; }
		public void S(string v) { name = v; }
		public string V() { return value; }
		public void Y(string v) { value = v; }
		public string o() { return type; }

		public override string ToString()
		{
			return "{[" + type + "]" + name + "=" + value + "}";
		}
	}
}
