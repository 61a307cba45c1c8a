namespace alviVia {
	/// <summary>
	/// The namespace declarations an element renders in exclusive canonical XML (AsyncXmlCanonicalizer; twin of the
	/// sync BBS): the element's number, the declaration names it still has to render, and the
	/// element itself, whose declared values answer for them.
	/// </summary>
	internal sealed class MD_NamespaceScope {
		private int id;
		private Jxr level;
		private readonly Joe prefixes = new Joe();

		public void setId(int value) { id = value; }
		public int getId() { return id; }
		public void setLevel(Jxr value) { level = value; }

		/// <summary>Adds a declaration name (once).</summary>
		public void addPrefix(string prefix) {
			if (prefixes.mN(prefix) < 0) prefixes.mI(prefix);
		}

		public bool containsPrefix(string prefix) { return prefixes.mN(prefix) >= 0; }

		public void removePrefix(string prefix) {
			int index = prefixes.mN(prefix);
			if (index < 0) return;
			Joe rest = new Joe();
			for (int i = 0; i < prefixes.t(); i++)
				if (i != index) rest.mI(prefixes.mQ(i));
			prefixes.w();
			for (int i = 0; i < rest.t(); i++) prefixes.mI(rest.mQ(i));
		}

		public int count() { return prefixes.t(); }

		/// <summary>The names to render (names is cleared first).</summary>
		public void getPrefixes(Joe names) {
			names.w();
			for (int i = 0; i < prefixes.t(); i++) names.mI(prefixes.mQ(i));
		}

		/// <summary>The value the element declares for prefix, into value (unchanged when none).</summary>
		public void getNamespace(string prefix, JoP value) {
			if (level != null) level.getNamespace(prefix, value);
		}
	}
}
