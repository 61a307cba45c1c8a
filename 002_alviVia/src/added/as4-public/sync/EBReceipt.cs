using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// The receipt of an ebMS message (alviVia.Bdt) as the components hand it out and take it in: a wrapper over the engine's object, which it shares
	/// with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBReceipt {
		private alviVia.Bdt obj = null;

		internal EBReceipt(alviVia.Bdt obj) {
			this.obj = obj;
		}

		internal alviVia.Bdt Unwrap() {
			return obj;
		}
	}
}
