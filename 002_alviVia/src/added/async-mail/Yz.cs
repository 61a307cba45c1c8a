using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// The SASL XOAUTH2 mechanism: the client's message "user=U ^A auth=Bearer TOKEN ^A ^A" (the
	/// password is the OAuth access token), as text (format 0) or base64 (format 1).
	/// </summary>
	internal sealed class Yz {
		private int format;

		/// <summary>Sets the format of the message: 0 text, 1 base64.</summary>
		public void j(int value) {
			format = value;
		}

		/// <summary>The client's message; an authorization identity, when given, is the user it names.</summary>
		public string cQ(string user, string token, string authorizationIdentity) {
			string who = string.IsNullOrEmpty(authorizationIdentity) ? user : authorizationIdentity;
			string message = "user=" + (who ?? "") + "\u0001auth=Bearer " + (token ?? "") + "\u0001\u0001";
			return format == 1 ? Convert.ToBase64String(Encoding.UTF8.GetBytes(message)) : message;
		}
	}
}
