namespace alviVia {
	internal sealed partial class SyncOftpClientEngine {
		/// <summary>Whether the SSID password is masked ('*') in the protocol trail and the log.</summary>
		public bool Ej() {
			return true;
		}

		/// <summary>Opens the connection to the server (an error an event handler raised is thrown by ((ewY)this).i()).</summary>
		private new void i() {
			OW(true);
		}

		/// <summary>A TLS status message, handed to the owner (SSLStatus).</summary>
		public override void FireSSLStatus(string message) {
			if (owner != null) owner.FireSSLStatus(message);
		}

		/// <summary>The server's certificate, handed to the owner, whose accepting answer trusts it (SSLServerAuthentication).</summary>
		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (owner != null) owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}
	}
}
