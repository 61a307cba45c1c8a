namespace alviVia {
	/// <summary>
	/// One open element of a document passing through the async XML pipe's AsyncXmlFilterProcessor (twin of the sync
	/// BBh): its name as written, its namespace declarations and its other attributes (in the
	/// order written), its number in the document and whether one of AsyncXmlFilterProcessor's XPaths matched it (the
	/// apex of the part passed on). JLe and JLP match XPath steps against it.
	/// </summary>
	internal sealed class Jxr {
		private string name = "";
		private readonly Joe namespaceNames = new Joe();
		private readonly Joe namespaceValues = new Joe();
		private readonly Joe attributeNames = new Joe();
		private readonly Joe attributeValues = new Joe();
		private bool filterRoot;
		private int id;

		public void setName(string value) { name = value ?? ""; }

		/// <summary>The element name as written (prefix:local or local).</summary>
		public string S() { return name; }

		public void setFilterRoot(bool value) { filterRoot = value; }

		/// <summary>Whether one of AsyncXmlFilterProcessor's XPaths matched the element.</summary>
		public bool g() { return filterRoot; }

		public void setId(int value) { id = value; }
		public int getId() { return id; }

		/// <summary>Declares a namespace (replacing an earlier value of that name).</summary>
		public void setNamespace(string prefix, string uri) { Set(namespaceNames, namespaceValues, prefix, uri); }

		/// <summary>Sets an attribute (replacing an earlier value of that name).</summary>
		public void setAttribute(string attribute, string value) { Set(attributeNames, attributeValues, attribute, value); }

		/// <summary>Puts the attribute's value into value; false (value unchanged) when absent.</summary>
		public bool getAttributeValue(string attribute, JoP value) { return Get(attributeNames, attributeValues, attribute, value); }

		/// <summary>Puts the namespace declared under prefix into value; false (value unchanged) when absent.</summary>
		public bool getNamespace(string prefix, JoP value) { return Get(namespaceNames, namespaceValues, prefix, value); }

		/// <summary>Adds the names of the declared namespaces (those not in names yet, when unique).</summary>
		public void getNamespacePrefixes(Joe names, bool unique) { Copy(namespaceNames, names, unique); }

		/// <summary>The names of the declared namespaces.</summary>
		public void getNamespaceNames(Joe names) { Copy(namespaceNames, names, false); }

		/// <summary>The names of the other attributes.</summary>
		public void getAttributeNames(Joe names) { Copy(attributeNames, names, false); }

		private static void Set(Joe names, Joe values, string key, string value) {
			int index = names.mN(key);
			if (index >= 0) {
				values.Qy(index, value ?? "");
				return;
			}
			names.mI(key);
			values.mI(value ?? "");
		}

		/// <summary>Looks a name up as written, else by its local part (the name after the colon).</summary>
		private static bool Get(Joe names, Joe values, string key, JoP value) {
			int index = names.mN(key);
			for (int i = 0; index < 0 && i < names.t() && key.IndexOf(':') < 0; i++) {
				if (names.mQ(i).EndsWith(":" + key)) index = i;
			}
			if (index < 0) return false;
			value.M(values.mQ(index));
			return true;
		}

		private static void Copy(Joe from, Joe to, bool unique) {
			for (int i = 0; i < from.t(); i++)
				if (!unique || to.mN(from.mQ(i)) < 0) to.mI(from.mQ(i));
		}
	}
}
