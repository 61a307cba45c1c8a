using System;

namespace alviVia {
	/// <summary>
	/// A resource the async HTML mailer (ht) embeds: where it comes from (P: its file or, for an
	/// image given as data, its content id) and its content type (n).
	/// </summary>
	internal class hx : ICloneable {
		protected internal string gsz = "";
		protected internal string gsy = "";

		/// <summary>The file the resource is read from (for one given as data, its content id).</summary>
		public string P() {
			return gsz;
		}

		/// <summary>The content type.</summary>
		public string n() {
			return gsy;
		}

		public object Clone() {
			return MemberwiseClone();
		}
	}
}
