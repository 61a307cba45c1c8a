using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One entry as the Imap component's MessagePartList hands it out: a wrapper over the
	/// engine's entry (alviVia.Sp), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MessagePart : ICloneable {
		private alviVia.Sp obj = null;

		internal MessagePart(alviVia.Sp obj) {
			this.obj = obj;
		}

		internal alviVia.Sp Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's entry.
		/// </summary>
		public object Clone() {
			return new MessagePart((alviVia.Sp)obj.Clone());
		}
	}
}
