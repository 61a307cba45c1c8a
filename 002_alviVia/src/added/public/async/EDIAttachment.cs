using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// EDIAttachment as the components hand it out and take it in: a wrapper over the engine's object (alviVia.Jew), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EDIAttachment : ICloneable {
		private alviVia.Jew obj = null;

		internal EDIAttachment(alviVia.Jew obj) {
			this.obj = obj;
		}

		internal alviVia.Jew Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EDIAttachment((alviVia.Jew)obj.Clone());
		}
	}
}
