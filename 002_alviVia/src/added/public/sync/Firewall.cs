using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// Firewall as the components hand it out and take it in: a wrapper over the engine's object (alviVia.etK), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Firewall {
		private alviVia.etK obj = null;

		internal Firewall(alviVia.etK obj) {
			this.obj = obj;
		}

		internal alviVia.etK Unwrap() {
			return obj;
		}
	}
}
