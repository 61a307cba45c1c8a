using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// Stand-in for the async engine's PKCS#11 security-key (smart card / token) module, a device not
	/// rebuilt here. The SSH client reaches it for keys of store type 20 (cstSecurityKey), the
	/// certificate manager only where PKCS#11 is offered (Windows). No module is loaded: opening a
	/// token or a key fails with error 702, the slot list is empty, and a signature is never made.
	/// </summary>
	internal class Mh {
		private string library = "";
		private bool open;

		public Mh(object owner, object context) {
		}

		/// <summary>The PKCS#11 library path (PKCS11DllPath).</summary>
		public string t() {
			return library;
		}

		public void o(string path) {
			library = path ?? "";
		}

		/// <summary>Whether a slot event (a token inserted or removed) is pending: none without a module.</summary>
		public bool w() {
			return false;
		}

		/// <summary>Reads the slots again.</summary>
		public void S() {
		}

		/// <summary>The slots of the module.</summary>
		public List<MC> F() {
			return new List<MC>();
		}

		/// <summary>Opens the token of a store (its description) with the PIN.</summary>
		public void d(string store, string pin) {
			throw Unavailable();
		}

		/// <summary>The certificates on the open token.</summary>
		public Joi H() {
			return new Joi();
		}

		/// <summary>Opens the key of a certificate on its token.</summary>
		public void k(No key) {
			throw Unavailable();
		}

		/// <summary>Sets the signing mechanism.</summary>
		public void E(int mechanism) {
		}

		/// <summary>Data (or a digest) to sign.</summary>
		public void g(byte[] data) {
			throw Unavailable();
		}

		/// <summary>Signs what was given.</summary>
		public void k() {
			throw Unavailable();
		}

		/// <summary>The signature made.</summary>
		public byte[] i() {
			throw Unavailable();
		}

		/// <summary>Whether a token session is open.</summary>
		public bool B() {
			return open;
		}

		/// <summary>Closes the token session.</summary>
		public void M() {
			open = false;
		}

		/// <summary>Releases the module.</summary>
		public void D() {
			open = false;
		}

		private Jqo Unavailable() {
			return new Jqo(702, "No PKCS#11 module is available" + (library.Length > 0 ? " (" + library + ")." : "."));
		}
	}
}
