using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One attachment as the HTML mailer's FileAttachmentList hands it out: a wrapper over the
	/// engine's attachment part (alviVia.Kz), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class FileAttachment : ICloneable {
		private alviVia.Kz obj = null;

		internal FileAttachment(alviVia.Kz obj) {
			this.obj = obj;
		}

		internal alviVia.Kz Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's attachment.
		/// </summary>
		public object Clone() {
			return new FileAttachment((alviVia.Kz)obj.Clone());
		}
	}
}
