namespace alviVia {
	/// <summary>
	/// Md members of the SSH engines: bvw, whether incoming events are handled while an operation
	/// waits (a sets it; a disconnect that waits for the server relies on it), and R, which starts
	/// such a wait with no earlier error recorded.
	/// </summary>
	internal partial class Md {
		protected internal bool bvw;

		/// <summary>Sets whether incoming events are handled while an operation waits.</summary>
		public void a(bool value) {
			bvw = value;
		}

		/// <summary>Starts a wait for incoming events: an error an earlier one recorded no longer counts.</summary>
		public void R() {
			biu = null;
		}
	}
}
