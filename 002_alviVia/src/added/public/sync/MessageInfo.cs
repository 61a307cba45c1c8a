using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// One entry as the Imap component's MessageInfoList hands it out: a wrapper over the
	/// engine's entry (alviVia.Sn), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class MessageInfo : ICloneable {
		private alviVia.Sn obj = null;

		internal MessageInfo(alviVia.Sn obj) {
			this.obj = obj;
		}

		internal alviVia.Sn Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's entry.
		/// </summary>
		public object Clone() {
			return new MessageInfo((alviVia.Sn)obj.Clone());
		}
	}
}
