using System;
using System.ComponentModel;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One embedded image as the HTML mailer's HTMLImageList hands it out: a wrapper over the
	/// engine's image (alviVia.hg), shared with the engine rather than copied.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class HTMLImage : ICloneable {
		private alviVia.hg obj = null;

		internal HTMLImage(alviVia.hg obj) {
			this.obj = obj;
		}

		internal alviVia.hg Unwrap() {
			return obj;
		}

		/// <summary>
		/// A copy over a clone of the engine's image.
		/// </summary>
		public object Clone() {
			return new HTMLImage((alviVia.hg)obj.Clone());
		}
	}
}
