using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// Firewall as the async components hand it out and take it in: a wrapper over the async engine's object
	/// (alviVia.hP), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Firewall {
		private alviVia.hP obj = null;

		internal Firewall(alviVia.hP obj) {
			this.obj = obj;
		}

		internal alviVia.hP Unwrap() {
			return obj;
		}
	}
}
