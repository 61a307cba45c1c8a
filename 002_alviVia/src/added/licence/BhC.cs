using System;

namespace alviVia {
	/// <summary>Node id of this machine, answered by the components' "NodeID" setting (twin of the async family's wB).</summary>
	internal static class BhC {
		public static string F() {
			return Environment.MachineName;
		}
	}
}
