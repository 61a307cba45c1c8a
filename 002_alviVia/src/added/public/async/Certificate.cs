using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// A certificate as the async components hand it out and take it in: a wrapper over the async engine's
	/// certificate (alviVia.No), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Certificate {
		private alviVia.No obj = null;

		internal Certificate(alviVia.No obj) {
			this.obj = obj;
		}

		internal alviVia.No Unwrap() {
			return obj;
		}
	}
}
