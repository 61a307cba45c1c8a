using System;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// One HTTP cookie as the engines keep it in their cookie list (HTTPCookieList): set by a server's Set-Cookie
	/// header or added by the caller, and sent back in the Cookie header of later requests whose host and path
	/// match its domain and path.
	/// </summary>
	public sealed class HTTPCookie {
		internal string name, value, expires = "", domain = "", path = "";
		internal bool secure;

		public HTTPCookie(string name, string value) {
			this.name = name ?? "";
			this.value = value ?? "";
		}

		/// <summary>Whether the cookie goes with a request to the host and path.</summary>
		internal bool Matches(string host, string requestPath) {
			string d = domain.TrimStart('.');
			if (d.Length > 0 && !string.Equals(host, d, StringComparison.OrdinalIgnoreCase) && !host.EndsWith("." + d, StringComparison.OrdinalIgnoreCase)) return false;
			return path.Length == 0 || requestPath.StartsWith(path, StringComparison.Ordinal);
		}

		/// <summary>The cookie as the Cookie header sends it: name=value.</summary>
		public override string ToString() {
			return name + "=" + value;
		}
	}
}
