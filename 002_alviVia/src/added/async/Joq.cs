using System.Collections;

namespace alviVia
{
	/// <summary>List helper of the engine: the top of a list used as a stack.</summary>
	internal static class Joq
	{
		/// <summary>The last element of the list (the most recently pushed one).</summary>
		public static object M(IList list)
		{
			return list[list.Count - 1];
		}
	}
}
