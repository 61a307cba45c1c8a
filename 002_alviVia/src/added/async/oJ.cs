using System;

namespace alviVia {
	/// <summary>
	/// An XML element of the async engine's document trees: names, attributes (qv), text, the
	/// child elements in order, the namespaces it declares (oe), and the offsets of the element
	/// and of its content in the source text (0 for elements built in code). Paths are local names
	/// joined by '/'. The parser (oB) fills the offsets and the declarations.
	/// </summary>
	internal sealed class oJ {
		private oJ parent;
		private readonly string namespaceUri;
		private readonly string localName;
		private readonly string prefix;
		private readonly string qualifiedName;
		private readonly Joi children;

		/// <summary>The attributes (qv items).</summary>
		public Joi gir;

		/// <summary>The element's text.</summary>
		public string giu = "";

		/// <summary>Start offset of the element in the source text.</summary>
		public int giv;

		/// <summary>End offset of the element in the source text.</summary>
		public int giw;

		/// <summary>Offsets of the content in the source text: after the start tag, and at the end tag.</summary>
		internal int innerStart, innerEnd;

		/// <summary>The namespace declarations on the element (oe items).</summary>
		internal readonly Joi namespaces = new Joi();

		public oJ(oJ parent, string namespaceUri, string localName, string prefix, string qualifiedName, Joi attributes, Joi children, int start, int end) {
			this.parent = parent;
			this.namespaceUri = namespaceUri ?? "";
			this.localName = localName ?? "";
			this.prefix = prefix ?? "";
			this.qualifiedName = qualifiedName ?? this.localName;
			this.gir = attributes ?? new Joi();
			this.children = children ?? new Joi();
			this.giv = start;
			this.giw = end;
		}

		// ----- names -----

		/// <summary>The name as written (prefix:local).</summary>
		public string L() {
			return qualifiedName;
		}

		/// <summary>The name as written (prefix:local).</summary>
		public string w() {
			return qualifiedName;
		}

		/// <summary>The local name.</summary>
		public string C() {
			return localName;
		}

		/// <summary>The namespace URI.</summary>
		public string a() {
			return namespaceUri;
		}

		/// <summary>The namespace declarations on the element (oe items).</summary>
		public Joi E() {
			return namespaces;
		}

		/// <summary>The element has this local name.</summary>
		public bool F(string name) {
			return localName.Equals(name);
		}

		// ----- content -----

		/// <summary>The element's text.</summary>
		public string fT() {
			return giu;
		}

		/// <summary>The attributes (qv items).</summary>
		public Joi B() {
			return gir;
		}

		/// <summary>The value of the named attribute (by local name or prefix:name), or null.</summary>
		public string B(string name) {
			foreach (qv attribute in gir) {
				if (attribute.H(name)) return attribute.n();
			}
			return null;
		}

		/// <summary>Start offset of the element in the source text.</summary>
		public int k() {
			return giv;
		}

		/// <summary>End offset of the element in the source text.</summary>
		public int P() {
			return giw;
		}

		/// <summary>Offset of the content in the source text: just after the start tag.</summary>
		public int u() {
			return innerStart;
		}

		/// <summary>Offset of the end of the content in the source text: where the end tag starts.</summary>
		public int H() {
			return innerEnd;
		}

		// ----- tree -----

		/// <summary>The parent element, or null at the root.</summary>
		public oJ ff() {
			return parent;
		}

		/// <summary>The child elements.</summary>
		public Joi fO() {
			return children;
		}

		/// <summary>Number of child elements.</summary>
		public int fJ() {
			return children.Count;
		}

		/// <summary>The child element at index, or null when there is none.</summary>
		public oJ Bl(int index) {
			return index >= 0 && index < children.Count ? (oJ)children[index] : null;
		}

		/// <summary>The first child element, or null.</summary>
		public oJ z() {
			return children.Count > 0 ? (oJ)children[0] : null;
		}

		/// <summary>The next element under the same parent, or null.</summary>
		public oJ fk() {
			if (parent == null) return null;
			int index = parent.children.IndexOf(this);
			return index >= 0 && index + 1 < parent.children.Count ? (oJ)parent.children[index + 1] : null;
		}

		/// <summary>Adds child as the last child element (a null child is not added).</summary>
		public void q(oJ child) {
			if (child == null) return;
			child.parent = this;
			children.Add(child);
		}

		/// <summary>The first child element with this local name, or null.</summary>
		public oJ BB(string name) {
			foreach (oJ child in children) {
				if (child.F(name)) return child;
			}
			return null;
		}

		/// <summary>
		/// The absolute path of the element: local names from the root, each with its position
		/// ("name[2]") where siblings share its name.
		/// </summary>
		public string i() {
			string path = "";
			for (oJ element = this; element != null; element = element.parent) {
				string step = element.localName;
				if (element.parent != null) {
					int same = 0, position = 0;
					foreach (oJ sibling in element.parent.children) {
						if (sibling.localName.Equals(element.localName)) same++;
						if (object.ReferenceEquals(sibling, element)) position = same;
					}
					if (same > 1) step += "[" + position + "]";
				}
				path = "/" + step + path;
			}
			return path;
		}

		/// <summary>Releases the element: takes it out of its parent and drops its content.</summary>
		public void fP() {
			if (parent != null) parent.children.Remove(this);
			parent = null;
			foreach (oJ child in children) child.parent = null;
			children.Clear();
			gir.Clear();
			namespaces.Clear();
			giu = "";
		}

		/// <summary>The element at a relative path of local names ("a/b/c"), or null.</summary>
		public oJ V(string path) {
			return j(new Joh(path, "/"));
		}

		/// <summary>The element reached by following the path tokens from here, or null.</summary>
		public oJ j(Joh path) {
			oJ current = this;
			while (current != null && path.i()) {
				current = current.BB(path.E());
			}
			return current;
		}
	}
}
