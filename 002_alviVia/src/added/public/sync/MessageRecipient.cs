using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One recipient of a message as the mail components' MessageRecipientList hands it out: a wrapper over the
	/// engine's recipient (alviVia.eLR), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MessageRecipient : ICloneable {
		private alviVia.eLR obj = null;

		internal MessageRecipient(alviVia.eLR obj) {
			this.obj = obj;
		}

		internal alviVia.eLR Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's recipient.
		/// </summary>
		public object Clone() {
			return new MessageRecipient((alviVia.eLR)obj.Clone());
		}
	}
}
