namespace alviVia {
	/// <summary>The HTTP client's log line for its helpers (the Kerberos client's KerberosLogger): written when the log level reaches level.</summary>
	internal partial class hi {
		public void cs(int level, string message, string logType) {
			if (cG() >= level) K(level, message, logType);
		}
	}
}
