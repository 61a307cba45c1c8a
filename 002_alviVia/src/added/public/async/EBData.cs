using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One ebMS message part as the components' EBDataList hands it out: a wrapper over the engine's object (alviVia.JeP), shared with
	/// the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBData : ICloneable {
		private alviVia.JeP obj = null;

		internal EBData(alviVia.JeP obj) {
			this.obj = obj;
		}

		internal alviVia.JeP Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EBData((alviVia.JeP)obj.Clone());
		}
	}
}
