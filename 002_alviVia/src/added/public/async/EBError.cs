using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One ebMS error as the components' EBErrorList hands it out: a wrapper over the engine's object (alviVia.JeJ), shared with
	/// the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBError : ICloneable {
		private alviVia.JeJ obj = null;

		internal EBError(alviVia.JeJ obj) {
			this.obj = obj;
		}

		internal alviVia.JeJ Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EBError((alviVia.JeJ)obj.Clone());
		}
	}
}
