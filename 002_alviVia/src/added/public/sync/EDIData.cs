using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// EDIData as the components hand it out and take it in: a wrapper over the engine's object (alviVia.BdK), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EDIData {
		private alviVia.BdK obj = null;

		internal EDIData(alviVia.BdK obj) {
			this.obj = obj;
		}

		internal alviVia.BdK Unwrap() {
			return obj;
		}
	}
}
