using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One ebMS message property as the components' EBPropertyList hands it out: a wrapper over the engine's object (alviVia.Bdg), shared with
	/// the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EBProperty : ICloneable {
		private alviVia.Bdg obj = null;

		internal EBProperty(alviVia.Bdg obj) {
			this.obj = obj;
		}

		internal alviVia.Bdg Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EBProperty((alviVia.Bdg)obj.Clone());
		}
	}
}
