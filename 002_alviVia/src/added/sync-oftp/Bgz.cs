namespace alviVia {
	internal sealed partial class Bgz {
		/// <summary>Whether the SSID password is masked ('*') in the protocol trail and the log.</summary>
		public bool Ej() {
			return true;
		}

		/// <summary>Opens the connection to the server (an error an event handler raised is thrown by ((ewY)this).i()).</summary>
		private new void i() {
			OW(true);
		}
	}
}
