using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One ebMS error as the components' EBErrorList hands it out: a wrapper over the engine's object (alviVia.Bdw), shared with
	/// the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBError : ICloneable {
		private alviVia.Bdw obj = null;

		internal EBError(alviVia.Bdw obj) {
			this.obj = obj;
		}

		internal alviVia.Bdw Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EBError((alviVia.Bdw)obj.Clone());
		}
	}
}
