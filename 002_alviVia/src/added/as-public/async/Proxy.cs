using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// Proxy settings as the HTTP components hand them out and take them in: a wrapper over the engine's object
	/// (alviVia.uK), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Proxy {
		private alviVia.uK obj = null;

		internal Proxy(alviVia.uK obj) {
			this.obj = obj;
		}

		internal alviVia.uK Unwrap() {
			return obj;
		}
	}
}
