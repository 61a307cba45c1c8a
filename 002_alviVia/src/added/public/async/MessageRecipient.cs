using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One recipient of a message as the mail components' MessageRecipientList hands it out: a wrapper over the
	/// engine's recipient (alviVia.Cv), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MessageRecipient : ICloneable {
		private alviVia.Cv obj = null;

		internal MessageRecipient(alviVia.Cv obj) {
			this.obj = obj;
		}

		internal alviVia.Cv Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's recipient.
		/// </summary>
		public object Clone() {
			return new MessageRecipient((alviVia.Cv)obj.Clone());
		}
	}
}
