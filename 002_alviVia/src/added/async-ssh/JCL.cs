namespace alviVia {
	/// <summary>
	/// Stand-in for the async engine's GSS-API (Kerberos / Negotiate) context, a sign-in service that
	/// is not rebuilt here (twin of the sync stand-in eYr). The SSH client reaches it only where
	/// integrated Windows authentication exists (JY.bip); asking it for credentials or a token fails
	/// with error 1032, and nothing is cached.
	/// </summary>
	internal class JCL {
		private static bool cacheCredentials;
		private static int cacheExpiration;
		private string mechanism = "Kerberos";

		/// <summary>Whether credentials are cached (KerberosCacheCredentials).</summary>
		public static bool o() {
			return cacheCredentials;
		}

		public static void E(bool value) {
			cacheCredentials = value;
		}

		/// <summary>How long cached credentials are kept, in seconds (KerberosCacheExpiration).</summary>
		public static int j() {
			return cacheExpiration;
		}

		public static void P(int seconds) {
			cacheExpiration = seconds;
		}

		/// <summary>Releases cached credentials (there are none).</summary>
		public static void V() {
		}

		/// <summary>Sets the mechanism ("Kerberos" or "Negotiate").</summary>
		public void j(string value) {
			mechanism = value ?? "Kerberos";
		}

		/// <summary>Whether the mechanism is Kerberos.</summary>
		public bool F() {
			return mechanism == "Kerberos";
		}

		/// <summary>The default realm: none is known here.</summary>
		public string t(string host) {
			return "";
		}

		/// <summary>Acquires credentials for a user with a password.</summary>
		public void n(string user, string domain, string password) {
			throw Unavailable();
		}

		/// <summary>Acquires credentials for the service principal.</summary>
		public void n(string principal, bool server) {
			throw Unavailable();
		}

		/// <summary>One step of the security context; true while more steps are needed.</summary>
		public bool a(string principal, bool delegation, bool mutual, byte[] serverToken, out byte[] clientToken) {
			clientToken = null;
			throw Unavailable();
		}

		/// <summary>The authenticated user's name.</summary>
		public string P() {
			return "";
		}

		/// <summary>The MIC over data.</summary>
		public byte[] D(byte[] data) {
			throw Unavailable();
		}

		/// <summary>Releases the context.</summary>
		public void B() {
		}

		private static Jqo Unavailable() {
			return new Jqo(1032, "GSS-API (Kerberos) authentication is not available.");
		}
	}
}
