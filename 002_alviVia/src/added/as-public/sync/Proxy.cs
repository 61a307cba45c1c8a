using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// Proxy settings as the HTTP components hand them out and take them in: a wrapper over the engine's object
	/// (alviVia.eLi), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Proxy {
		private alviVia.eLi obj = null;

		internal Proxy(alviVia.eLi obj) {
			this.obj = obj;
		}

		internal alviVia.eLi Unwrap() {
			return obj;
		}
	}
}
