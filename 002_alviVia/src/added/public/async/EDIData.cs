using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// EDIData as the components hand it out and take it in: a wrapper over the engine's object (alviVia.Jex), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EDIData {
		private alviVia.Jex obj = null;

		internal EDIData(alviVia.Jex obj) {
			this.obj = obj;
		}

		internal alviVia.Jex Unwrap() {
			return obj;
		}
	}
}
