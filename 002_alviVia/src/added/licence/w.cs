using System;
using System.ComponentModel;
using System.Text;

namespace alviVia {
	/// <summary>
	/// The licence object the asynchronous licence providers hand to LicenseManager (twin of the sync
	/// family's JaN): the saved key's bytes (default encoding, NUL-terminated), or null when there was none.
	/// Holding it grants nothing: the components' RTKCheck (M.k) decides.
	/// </summary>
	internal class w : License {
		private byte[] key;

		public w(byte[] key) {
			this.key = key;
		}

		/// <summary>The key text without its terminating NUL; null when the licence carries no key.</summary>
		public override string LicenseKey {
			get { return key == null ? null : Encoding.Default.GetString(key).TrimEnd('\0'); }
		}

		public override void Dispose() {
			key = null;
		}
	}
}
