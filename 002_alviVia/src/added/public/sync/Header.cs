using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One message header as the components' HeaderList hands it out: a wrapper over the engine's header
	/// (alviVia.etz, a name and its value), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Header : ICloneable {
		private alviVia.etz obj = null;

		internal Header(alviVia.etz obj) {
			this.obj = obj;
		}

		internal alviVia.etz Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a new engine header with the same name and value.
		/// </summary>
		public object Clone() {
			return new Header(new alviVia.etz(obj.j(), obj.Y()));
		}
	}
}
