using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// GISBData as the components hand it out and take it in: a wrapper over the engine's object (alviVia.JBt), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GISBData {
		private alviVia.JBt obj = null;

		internal GISBData(alviVia.JBt obj) {
			this.obj = obj;
		}

		internal alviVia.JBt Unwrap() {
			return obj;
		}
	}
}
