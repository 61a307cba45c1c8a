namespace alviVia {
	/// <summary>
	/// The namespace declarations an element renders in exclusive canonical XML (SyncXmlCanonicalizer): the
	/// element's number, the declaration names it still has to render, and the element itself,
	/// whose declared values answer for them.
	/// </summary>
	internal sealed class BBS {
		private int id;
		private BBh level;
		private readonly edd prefixes = new edd();

		public void n(int value) { id = value; }
		public int w() { return id; }
		public void S(BBh value) { level = value; }

		/// <summary>Adds a declaration name (once).</summary>
		public void q(string prefix) {
			if (prefixes.Tp(prefix) < 0) prefixes.Tr(prefix);
		}

		public bool g(string prefix) { return prefixes.Tp(prefix) >= 0; }

		public void a(string prefix) {
			int index = prefixes.Tp(prefix);
			if (index < 0) return;
			edd rest = new edd();
			for (int i = 0; i < prefixes.S(); i++)
				if (i != index) rest.Tr(prefixes.Td(i));
			prefixes.C();
			for (int i = 0; i < rest.S(); i++) prefixes.Tr(rest.Td(i));
		}

		public int H() { return prefixes.S(); }

		/// <summary>The names to render (names is cleared first).</summary>
		public void E(edd names) {
			names.C();
			for (int i = 0; i < prefixes.S(); i++) names.Tr(prefixes.Td(i));
		}

		/// <summary>The value the element declares for prefix, into value (unchanged when none).</summary>
		public void IQ(string prefix, edM value) {
			if (level != null) level.w(prefix, value);
		}
	}
}
