using System.Text;

namespace alviVia {
	/// <summary>
	/// The recipient lists (of Cv) of the mail engines as header text: the addresses of one type
	/// joined (E), and set from a header's comma-separated list (X).
	/// </summary>
	internal static class qo {
		/// <summary>The recipients of type as a header lists them, separated by ", ".</summary>
		public static string E(Joi recipients, int type) {
			StringBuilder text = new StringBuilder();
			foreach (object item in recipients) {
				Cv recipient = item as Cv;
				if (recipient == null || recipient.V() != type) continue;
				if (text.Length > 0) text.Append(", ");
				text.Append(recipient.ToString());
			}
			return text.ToString();
		}

		/// <summary>Replaces the recipients of type with those of a comma-separated list ("Name &lt;a@b&gt;, c@d").</summary>
		public static void X(Joi recipients, string list, int type) {
			for (int i = recipients.Count - 1; i >= 0; i--) {
				Cv recipient = recipients[i] as Cv;
				if (recipient == null || recipient.V() == type) recipients.RemoveAt(i);
			}
			foreach (string entry in Split(list)) {
				string name = "";
				string address = entry;
				int open = entry.LastIndexOf('<');
				int close = entry.LastIndexOf('>');
				if (open >= 0 && close > open) {
					name = entry.Substring(0, open).Trim().Trim('"');
					address = entry.Substring(open + 1, close - open - 1).Trim();
				}
				recipients.Add(new Cv(name, address, "", type));
			}
		}

		/// <summary>The entries of an address list: split at commas outside quotes and angle brackets.</summary>
		internal static System.Collections.Generic.List<string> Split(string list) {
			var entries = new System.Collections.Generic.List<string>();
			StringBuilder entry = new StringBuilder();
			bool quoted = false, angled = false;
			foreach (char c in list ?? "") {
				if (c == '"') quoted = !quoted;
				else if (c == '<' && !quoted) angled = true;
				else if (c == '>' && !quoted) angled = false;
				if (c == ',' && !quoted && !angled) {
					if (entry.ToString().Trim().Length > 0) entries.Add(entry.ToString().Trim());
					entry.Length = 0;
				} else {
					entry.Append(c);
				}
			}
			if (entry.ToString().Trim().Length > 0) entries.Add(entry.ToString().Trim());
			return entries;
		}
	}
}
