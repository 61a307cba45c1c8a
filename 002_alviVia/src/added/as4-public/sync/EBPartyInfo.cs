using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// The party information of an ebMS message (alviVia.Bdd) as the components hand it out and take it in: a wrapper over the engine's object, which it shares
	/// with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBPartyInfo {
		private alviVia.Bdd obj = null;

		internal EBPartyInfo(alviVia.Bdd obj) {
			this.obj = obj;
		}

		internal alviVia.Bdd Unwrap() {
			return obj;
		}
	}
}
