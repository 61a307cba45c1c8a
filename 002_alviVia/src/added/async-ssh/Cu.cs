namespace alviVia {
	/// <summary>
	/// Stand-in for the async engines' Kerberos (GSSAPI) client, a sign-in service that is not
	/// rebuilt here (twin of the sync stand-in eYr): it only carries the two log hooks its subclass
	/// (KerberosLogger) relays to an HTTP client's log, a log line (level, message, type) and a step
	/// of the exchange (direction, description). No Kerberos exchange takes place.
	/// </summary>
	internal class Cu {
		/// <summary>A client for the owner engine, under the engine's lock object (kept by no stand-in state).</summary>
		public Cu(object owner, object context) {
		}

		/// <summary>A log line of the exchange.</summary>
		public virtual void f(int level, string message, string logType) {
		}

		/// <summary>A step of the exchange (direction 0 out, 1 in).</summary>
		public virtual void cb(int direction, string description) {
		}
	}
}
