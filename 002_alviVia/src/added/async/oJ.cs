using System;

namespace alviVia {
	/// <summary>
	/// An XML element of the async engine's document trees: names, attributes (qv), text, the
	/// child elements in order, and the start and end offsets of the element in the source text
	/// (0 for elements built in code). Paths are local names joined by '/'.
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

		/// <summary>The child element at index.</summary>
		public oJ Bl(int index) {
			return (oJ)children[index];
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
