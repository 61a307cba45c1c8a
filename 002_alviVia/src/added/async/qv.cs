namespace alviVia {
	/// <summary>
	/// An XML attribute as the parsers hand it on: local name, prefix, namespace URI and value.
	/// </summary>
	internal sealed class qv {
		private readonly string name;
		private readonly string prefix;
		private readonly string ns;
		private readonly string value;

		public qv(string name, string prefix, string ns, string value) {
			this.name = name ?? "";
			this.prefix = prefix ?? "";
			this.ns = ns ?? "";
			this.value = value ?? "";
		}

		/// <summary>Local name.</summary>
		public string j() {
			return name;
		}

		/// <summary>Prefix ("" when none).</summary>
		public string getPrefix() {
			return prefix;
		}

		/// <summary>Value.</summary>
		public string n() {
			return value;
		}

		/// <summary>Namespace URI.</summary>
		public string w() {
			return ns;
		}

		/// <summary>Whether the attribute is the one named, by local name or as prefix:name.</summary>
		public bool H(string attributeName) {
			return name.Equals(attributeName) || (prefix.Length > 0 && (prefix + ":" + name).Equals(attributeName));
		}
	}
}
