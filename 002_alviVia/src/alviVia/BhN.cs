using System;

namespace alviVia
{
	///<summary>
	///Holds the raw HTTP context object.
	///</summary>
	internal class BhN
	{
		private Object context = null;

		public BhN(Object context)
		{
			this.context = context;
		}
	}
}
