using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// RNIFAttachment as the components hand it out and take it in: a wrapper over the engine's object (alviVia.Btf), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class RNIFAttachment : ICloneable {
		private alviVia.Btf obj = null;

		internal RNIFAttachment(alviVia.Btf obj) {
			this.obj = obj;
		}

		internal alviVia.Btf Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new RNIFAttachment((alviVia.Btf)obj.Clone());
		}
	}
}
