using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One ebMS message property as the components' EBPropertyList hands it out: a wrapper over the engine's object (alviVia.JeB), shared with
	/// the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBProperty : ICloneable {
		private alviVia.JeB obj = null;

		internal EBProperty(alviVia.JeB obj) {
			this.obj = obj;
		}

		internal alviVia.JeB Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EBProperty((alviVia.JeB)obj.Clone());
		}
	}
}
