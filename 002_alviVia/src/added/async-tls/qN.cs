using System;

namespace alviVia {
	/// <summary>
	/// A TLS session that can be resumed: TLS 1.2 its session id and master secret, TLS 1.3 the
	/// ticket of a NewSessionTicket and the pre-shared key derived for it (with the ticket's age
	/// offset and the time it came). A client hands one back to the session (aB.WK) to resume;
	/// a server keeps them in its session cache under the hex of the id.
	/// </summary>
	internal sealed class qN {
		public readonly byte[] Id;
		public readonly qB Suite;
		public readonly short Version;
		public readonly uint AgeAdd;
		public readonly DateTime Received = DateTime.UtcNow;
		private readonly byte[] secret;

		public qN(byte[] id, byte[] secret, qB suite, short version, uint ageAdd) {
			Id = id;
			this.secret = secret;
			Suite = suite;
			Version = version;
			AgeAdd = ageAdd;
		}

		/// <summary>The master secret (TLS 1.2) or pre-shared key (TLS 1.3).</summary>
		public byte[] o() {
			return secret;
		}

		/// <summary>Whether id is this session's id.</summary>
		public bool u(byte[] id) {
			return JqY.Qr(Id, id);
		}

		/// <summary>The key under which a session cache keeps the session.</summary>
		public static string Key(byte[] id) {
			return BitConverter.ToString(id ?? new byte[0]);
		}
	}
}
