using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// The receipt of an ebMS message (alviVia.JeM) as the components hand it out and take it in: a wrapper over the engine's object, which it shares
	/// with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBReceipt {
		private alviVia.JeM obj = null;

		internal EBReceipt(alviVia.JeM obj) {
			this.obj = obj;
		}

		internal alviVia.JeM Unwrap() {
			return obj;
		}
	}
}
