using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// CEMDetail as the components hand it out and take it in: a wrapper over the engine's object (alviVia.JJa), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CEMDetail : ICloneable {
		private alviVia.JJa obj = null;

		internal CEMDetail(alviVia.JJa obj) {
			this.obj = obj;
		}

		internal alviVia.JJa Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new CEMDetail((alviVia.JJa)obj.Clone());
		}
	}
}
