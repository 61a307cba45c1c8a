using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// GISBData as the components hand it out and take it in: a wrapper over the engine's object (alviVia.BgN), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GISBData {
		private alviVia.BgN obj = null;

		internal GISBData(alviVia.BgN obj) {
			this.obj = obj;
		}

		internal alviVia.BgN Unwrap() {
			return obj;
		}
	}
}
