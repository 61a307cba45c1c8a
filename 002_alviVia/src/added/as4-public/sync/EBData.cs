using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One ebMS message part as the components' EBDataList hands it out: a wrapper over the engine's object (alviVia.BdM), shared with
	/// the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBData : ICloneable {
		private alviVia.BdM obj = null;

		internal EBData(alviVia.BdM obj) {
			this.obj = obj;
		}

		internal alviVia.BdM Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EBData((alviVia.BdM)obj.Clone());
		}
	}
}
