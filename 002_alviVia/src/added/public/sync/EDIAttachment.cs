using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// EDIAttachment as the components hand it out and take it in: a wrapper over the engine's object (alviVia.Bdx), which it
	/// shares with the engine rather than copies.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class EDIAttachment : ICloneable {
		private alviVia.Bdx obj = null;

		internal EDIAttachment(alviVia.Bdx obj) {
			this.obj = obj;
		}

		internal alviVia.Bdx Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's object.
		/// </summary>
		public object Clone() {
			return new EDIAttachment((alviVia.Bdx)obj.Clone());
		}
	}
}
