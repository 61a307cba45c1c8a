namespace alviVia {
	/// <summary>
	/// A namespace declaration of the async engine's XML trees (an xmlns or xmlns:prefix attribute):
	/// the prefix ("" for the default namespace) and the namespace URI it stands for.
	/// </summary>
	internal sealed class oe {
		private readonly string prefix;
		private readonly string uri;

		public oe(string prefix, string uri) {
			this.prefix = prefix ?? "";
			this.uri = uri ?? "";
		}

		/// <summary>The namespace URI.</summary>
		public string S() {
			return uri;
		}

		/// <summary>The declaration is for this namespace URI.</summary>
		public bool S(string namespaceUri) {
			return uri.Equals(namespaceUri);
		}

		/// <summary>The prefix ("" for the default namespace).</summary>
		public string i() {
			return prefix;
		}
	}
}
