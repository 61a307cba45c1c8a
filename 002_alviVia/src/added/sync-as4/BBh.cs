namespace alviVia {
	/// <summary>
	/// One open element of a document passing through XmlFilterProcessor: its name, its namespace
	/// declarations and its other attributes (in the order written), its number in the document and
	/// whether a filter matched it (the apex of the part passed on).
	/// </summary>
	internal sealed class BBh {
		private string name = "";
		private readonly edd namespaceNames = new edd();
		private readonly edd namespaceValues = new edd();
		private readonly edd attributeNames = new edd();
		private readonly edd attributeValues = new edd();
		private bool filterRoot;
		private int id;

		public void a(string value) { name = value ?? ""; }
		public string o() { return name; }
		public void o(bool value) { filterRoot = value; }
		public bool V() { return filterRoot; }
		public void w(int value) { id = value; }
		public int F() { return id; }

		/// <summary>Declares a namespace (replacing an earlier value of that name).</summary>
		public void a(string prefix, string uri) { Set(namespaceNames, namespaceValues, prefix, uri); }

		/// <summary>Sets an attribute (replacing an earlier value of that name).</summary>
		public void o(string attribute, string value) { Set(attributeNames, attributeValues, attribute, value); }

		/// <summary>Copies the attribute's value into value; false (value unchanged) when absent.</summary>
		public bool n(string attribute, edM value) { return Get(attributeNames, attributeValues, attribute, value); }

		/// <summary>Copies the namespace declared under prefix into value; false (value unchanged) when absent.</summary>
		public bool w(string prefix, edM value) { return Get(namespaceNames, namespaceValues, prefix, value); }

		/// <summary>The names of the declared namespaces.</summary>
		public void n(edd names) { Copy(namespaceNames, names, false); }

		/// <summary>The names of the other attributes.</summary>
		public void B(edd names) { Copy(attributeNames, names, false); }

		/// <summary>Adds the names of the declared namespaces (those not in names yet, when unique).</summary>
		public void B(edd names, bool unique) { Copy(namespaceNames, names, unique); }

		private static void Set(edd names, edd values, string key, string value) {
			int index = names.Tp(key);
			if (index >= 0) {
				values.B(index, value ?? "");
				return;
			}
			names.Tr(key);
			values.Tr(value ?? "");
		}

		/// <summary>Looks a name up as written, else by its local part (the name after the colon).</summary>
		private static bool Get(edd names, edd values, string key, edM value) {
			int index = names.Tp(key);
			for (int i = 0; index < 0 && i < names.S() && key.IndexOf(':') < 0; i++) {
				string name = names.Td(i);
				if (name.EndsWith(":" + key)) index = i;
			}
			if (index < 0) return false;
			value.E(values.Td(index));
			return true;
		}

		private static void Copy(edd from, edd to, bool unique) {
			for (int i = 0; i < from.S(); i++)
				if (!unique || to.Tp(from.Td(i)) < 0) to.Tr(from.Td(i));
		}
	}
}
