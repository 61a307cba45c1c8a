namespace alviVia {
	/// <summary>
	/// One step of an XPath that JLe matches while a document streams through a AsyncXmlFilterProcessor writer:
	/// "name", "*", "prefix:name", "name[2]" (position), "[2]", "name[@attr]", "name[@attr='v']"
	/// and "@attr" / "@attr='v'" (attribute test only). Names match the name as written or the
	/// local name.
	/// </summary>
	internal sealed class JLP {
		string name;
		int position;
		bool hasPosition;
		string attributeName;
		string attributeValue;

		public JLP() {
			k();
		}

		/// <summary>Clears the step.</summary>
		public void k() {
			name = "";
			position = 0;
			hasPosition = false;
			attributeName = null;
			attributeValue = null;
		}

		/// <summary>Parses one step; 0 when it is well formed, else an error number.</summary>
		public int E(string step) {
			k();
			string text = (step ?? "").Trim();
			if (text.Length == 0) return 1;
			if (text[0] == '@') return ParseAttribute(text.Substring(1));
			int open = text.IndexOf('[');
			if (open < 0) {
				name = text;
				return 0;
			}
			if (!text.EndsWith("]")) return 1;
			name = text.Substring(0, open).Trim();
			string predicate = text.Substring(open + 1, text.Length - open - 2).Trim();
			if (predicate.Length == 0) return 1;
			if (predicate[0] == '@') return ParseAttribute(predicate.Substring(1));
			int value;
			if (!int.TryParse(predicate, out value) || value < 1) return 1;
			position = value;
			hasPosition = true;
			return 0;
		}

		int ParseAttribute(string text) {
			int equals = text.IndexOf('=');
			if (equals < 0) {
				attributeName = text.Trim();
			} else {
				attributeName = text.Substring(0, equals).Trim();
				string value = text.Substring(equals + 1).Trim();
				if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0])
					value = value.Substring(1, value.Length - 2);
				attributeValue = value;
			}
			return attributeName.Length == 0 ? 1 : 0;
		}

		/// <summary>The step's element name ("" when it has none).</summary>
		public string E() {
			return name;
		}

		/// <summary>Whether the step names an element.</summary>
		public bool u() {
			return name.Length > 0;
		}

		/// <summary>Whether the step has a position predicate.</summary>
		public bool P() {
			return hasPosition;
		}

		/// <summary>The position predicate (1-based).</summary>
		public int B() {
			return position;
		}

		/// <summary>Whether the step has an attribute test.</summary>
		public bool H() {
			return attributeName != null;
		}

		/// <summary>Whether the element passes the step's attribute test.</summary>
		public bool X(Jxr node) {
			if (attributeName == null) return true;
			JoP value = new JoP();
			if (!node.getAttributeValue(attributeName, value)) return false;
			return attributeValue == null || value.F() == attributeValue;
		}

		/// <summary>Whether the element's name matches the step's name.</summary>
		public bool w(Jxr node) {
			if (!u()) return true;
			if (name == "*") return true;
			string nodeName = node.S();
			if (nodeName == name) return true;
			int colon = nodeName.IndexOf(':');
			return colon >= 0 && name.IndexOf(':') < 0 && nodeName.Substring(colon + 1) == name;
		}
	}
}
