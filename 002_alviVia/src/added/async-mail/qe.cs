using System;

namespace alviVia {
	/// <summary>The queue files of the SMTP engine (ProcessQueue): names that end in ".queued".</summary>
	internal sealed class qe : Jot {
		public bool cT(Jox item, string name) {
			return name != null && name.EndsWith(".queued", StringComparison.OrdinalIgnoreCase);
		}
	}
}
