namespace alviVia
{
	/// <summary>
	/// Defined class for object counts test expressions.
	/// </summary>	
	internal sealed class JtY  : Jqr{
		/// <summary>
		/// The type of element to test. Possible values are "loop", "segment" or "element".
		/// </summary>
		public string E="";
		/// <summary>
		/// The occurence count of a occurences of a test element that are permitted.
		/// </summary>
		public int k=0;
		/// <summary>
		/// The occurence count maximum of the test element that is allowed by the test expression.
		/// </summary>
		public int g=0;
		/// <summary>
		/// The offset of the test element in the the enclosing segment/loop/, or -1 if that is null.
		/// </summary>
		public int p=0;
		/// <summary>
		/// The tag identifying the test element type.
		/// </summary>
		public int b=0;
		/// <summary>
		/// The element type. Possible values are "simpleElement" or "enumeratedElement".
		/// </summary>
		public string r="";
		/// <summary>
		/// Constructor.
		/// </summary>
		public JtY() {

		}

	}
}
