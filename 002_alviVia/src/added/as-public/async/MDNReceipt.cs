using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// An MDN receipt as the AS1, AS2 and AS3 components hand it out and take it in: a wrapper over the engine's
	/// receipt (alviVia.JBu), which it shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MDNReceipt {
		private alviVia.JBu obj = null;

		internal MDNReceipt(alviVia.JBu obj) {
			this.obj = obj;
		}

		internal alviVia.JBu Unwrap() {
			return obj;
		}
	}
}
