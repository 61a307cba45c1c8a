using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// The SASL PLAIN mechanism (RFC 4616): the client's message "authzid NUL user NUL password",
	/// as text (format 0) or base64 (format 1, as AUTH PLAIN sends it).
	/// </summary>
	internal sealed class Yr {
		private int format;

		/// <summary>Sets the format of the message: 0 text, 1 base64.</summary>
		public void j(int value) {
			format = value;
		}

		/// <summary>The client's message.</summary>
		public string cQ(string user, string password, string authorizationIdentity) {
			string message = (authorizationIdentity ?? "") + "\0" + (user ?? "") + "\0" + (password ?? "");
			return format == 1 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(message)) : message;
		}
	}
}
