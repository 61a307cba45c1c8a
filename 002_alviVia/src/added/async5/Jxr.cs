namespace alviVia {
	/// <summary>
	/// One open element of the document that a JLw writer is passing on: its name as written, its
	/// namespace, its attributes (qv) and whether it matched one of the writer's XPaths. JLw keeps
	/// the open elements as a stack; JLe and JLP match XPath steps against them.
	/// </summary>
	internal sealed class Jxr {
		internal readonly string name;
		internal readonly string uri;
		internal readonly Joi attributes;
		internal bool matched;
		internal string xpath = "";

		internal Jxr(string name, string uri, Joi attributes) {
			this.name = name ?? "";
			this.uri = uri ?? "";
			this.attributes = attributes;
		}

		/// <summary>The element name as written (prefix:local or local).</summary>
		public string S() {
			return name;
		}

		/// <summary>Whether the element matched one of the writer's XPaths.</summary>
		public bool g() {
			return matched;
		}

		/// <summary>The value of the attribute named (by local name or prefix:name), or null.</summary>
		internal string Attribute(string attributeName) {
			if (attributes == null) return null;
			foreach (qv attribute in attributes) {
				if (attribute.H(attributeName)) return attribute.n();
			}
			return null;
		}
	}
}
