using System;

namespace alviVia {
	/// <summary>Node id of this machine, answered by the components' "NodeID" setting (twin of the sync family's BhC).</summary>
	internal static class wB {
		public static string a() {
			return Environment.MachineName;
		}
	}
}
