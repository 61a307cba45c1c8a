using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One entry as the Imap component's MailboxList hands it out: a wrapper over the
	/// engine's entry (alviVia.Sm), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Mailbox : ICloneable {
		private alviVia.Sm obj = null;

		internal Mailbox(alviVia.Sm obj) {
			this.obj = obj;
		}

		internal alviVia.Sm Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's entry.
		/// </summary>
		public object Clone() {
			return new Mailbox((alviVia.Sm)obj.Clone());
		}
	}
}
