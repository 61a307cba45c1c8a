namespace alviVia {
	internal sealed partial class BtN {
		/// <summary>Whether the SSID password is masked ('*') in the protocol trail and the log.</summary>
		public bool Ej() {
			return true;
		}

		/// <summary>Whether a session closes the stream it sent a file from.</summary>
		public bool Ub() {
			return true;
		}
	}
}
