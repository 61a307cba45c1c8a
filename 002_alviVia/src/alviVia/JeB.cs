/*
 * Holds one named entry as three strings (name, value and type), each starting empty. JeP keeps
 * these in its header list W and reads or writes them by index.
 */
namespace alviVia
{
	internal sealed class JeB : Jqr
	{
		private string name = "";
		private string value = "";
		private string type = "";

		public JeB()
		{
		}
		
		public JeB(string name, string value)
			: this(name, value, "")
		{ }

		public JeB(string name, string value, string type)
		{
			this.name = name;
			this.value = value;
			this.type = type;
		}
	    
		public string ym()
		{
			return name;
		}
		
		public void M(string newName)
		{
			name = newName;
		}
	    
		public string yT()
		{
			return type;
		}
		
		public void w(string newType)
		{
			type = newType;
		}
	    
		public string yO()
		{
			return value;
		}
		
		public void B(string newValue)
		{
			value = newValue;
		}

		public override string ToString()
		{
			// Type comes first in brackets, so type "", name "A" and value "1" give {[]A=1}.
			return "{[" + type + "]" + name + "=" + value + "}";
		}
	    
	}
}
