using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One message header as the components' HeaderList hands it out: a wrapper over the engine's name/value
	/// pair (alviVia.hw, which the engines add to their header lists), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Header : ICloneable {
		private alviVia.hw obj = null;

		internal Header(alviVia.hw obj) {
			this.obj = obj;
		}

		internal alviVia.hw Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's pair.
		/// </summary>
		public object Clone() {
			return new Header((alviVia.hw)obj.Clone());
		}
	}
}
