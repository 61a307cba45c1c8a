using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// RNIFAttachment as the components hand it out and take it in: a wrapper over the engine's object (alviVia.JMh), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class RNIFAttachment : ICloneable {
		private alviVia.JMh obj = null;

		internal RNIFAttachment(alviVia.JMh obj) {
			this.obj = obj;
		}

		internal alviVia.JMh Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new RNIFAttachment((alviVia.JMh)obj.Clone());
		}
	}
}
