using System.Collections.Generic;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The code lists of the async Cargo schemas (twin of the sync Bwq): codes.json beside the
	/// schema files, { "LIST": { "CODE": "description", ... }, ... }. JJi loads it; JJx checks a
	/// "codes#LIST" rule with i and keeps the code's description (S) on the value.
	/// </summary>
	internal sealed class JJC {
		private readonly Dictionary<string, Dictionary<string, string>> lists = new Dictionary<string, Dictionary<string, string>>();

		private JJC() {
		}

		/// <summary>Loads a codes file.</summary>
		public static async Task<JJC> n(string path) {
			CM reader = new CM(null, null);
			await reader.U("StringProcessingOptions=3");
			reader.B(path);
			reader.Y(true);
			await reader.q();
			reader.a("/json");
			JJC codes = new JJC();
			for (Cg list = reader.a().t(); list != null; list = list.X()) {
				Dictionary<string, string> entries = new Dictionary<string, string>();
				for (Cg code = list.t(); code != null; code = code.X()) {
					entries[code.H()] = code.JJ();
				}
				codes.lists[list.H()] = entries;
			}
			return codes;
		}

		/// <summary>value is a code of the list (an unknown list has none).</summary>
		public bool i(string list, string value) {
			Dictionary<string, string> entries;
			return lists.TryGetValue(list, out entries) && entries.ContainsKey(value);
		}

		/// <summary>The description of the code in the list, or "".</summary>
		public string S(string list, string value) {
			Dictionary<string, string> entries;
			string description;
			if (lists.TryGetValue(list, out entries) && entries.TryGetValue(value, out description)) return description;
			return "";
		}
	}
}
