using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// The party information of an ebMS message (alviVia.Jee) as the components hand it out and take it in: a wrapper over the engine's object, which it shares
	/// with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBPartyInfo {
		private alviVia.Jee obj = null;

		internal EBPartyInfo(alviVia.Jee obj) {
			this.obj = obj;
		}

		internal alviVia.Jee Unwrap() {
			return obj;
		}
	}
}
