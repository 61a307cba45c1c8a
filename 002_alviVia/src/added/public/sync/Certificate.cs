using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// A certificate as the components hand it out and take it in: a wrapper over the engine's certificate
	/// (alviVia.etP), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Certificate {
		private alviVia.etP obj = null;

		internal Certificate(alviVia.etP obj) {
			this.obj = obj;
		}

		internal alviVia.etP Unwrap() {
			return obj;
		}
	}
}
