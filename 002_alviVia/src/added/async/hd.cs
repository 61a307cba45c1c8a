using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// One parameter of a MIME header value, such as charset=utf-8 in a Content-Type. B splits a
	/// header value into its parameters.
	/// </summary>
	internal sealed class hd {
		private readonly string name;
		private readonly string value;

		private hd(string name, string value) {
			this.name = name;
			this.value = value;
		}

		/// <summary>Whether the parameter has this name (case does not matter).</summary>
		public bool P(string parameterName) {
			return string.Equals(name, parameterName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The value, without quotes.</summary>
		public string D() {
			return value;
		}

		/// <summary>
		/// The name=value parameters of a header value, separated by ';'. A value may be quoted
		/// (a ';' inside quotes does not separate, a backslash escapes the next character); a part
		/// without '=' (such as the media type itself) is a parameter with an empty value.
		/// </summary>
		public static Joi B(string headerValue) {
			Joi result = new Joi();
			if (headerValue == null) {
				return result;
			}
			StringBuilder part = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i <= headerValue.Length; i++) {
				char c = i < headerValue.Length ? headerValue[i] : ';';
				if (quoted && c == '\\' && i + 1 < headerValue.Length) {
					part.Append(c).Append(headerValue[++i]);
				} else if (c == '"') {
					quoted = !quoted;
					part.Append(c);
				} else if (c == ';' && (!quoted || i == headerValue.Length)) {
					Add(result, part.ToString());
					part.Length = 0;
					quoted = false;
				} else {
					part.Append(c);
				}
			}
			return result;
		}

		/// <summary>The value of the named parameter in a list from B, or "".</summary>
		public static string n(Joi parameters, string parameterName) {
			for (int i = 0; i < parameters.Count; i++) {
				hd parameter = (hd)parameters[i];
				if (parameter.P(parameterName)) {
					return parameter.value;
				}
			}
			return "";
		}

		private static void Add(Joi list, string text) {
			int equals = text.IndexOf('=');
			string key = (equals < 0 ? text : text.Substring(0, equals)).Trim();
			string raw = equals < 0 ? "" : text.Substring(equals + 1).Trim();
			if (raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"') {
				StringBuilder unquoted = new StringBuilder();
				for (int i = 1; i < raw.Length - 1; i++) {
					if (raw[i] == '\\' && i + 1 < raw.Length - 1) {
						i++;
					}
					unquoted.Append(raw[i]);
				}
				raw = unquoted.ToString();
			}
			if (key.Length > 0) {
				list.Add(new hd(key, raw));
			}
		}
	}
}
