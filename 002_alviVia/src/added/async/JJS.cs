using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// A node of an async Cargo schema (twin of the sync BwY): the message at the root, its lines,
	/// their elements and components, linked as a tree (b parent, l first child, v next sibling).
	/// JJi loads it with n(path) from a JSON file whose one top-level member names the message and
	/// holds the root node; a node has "name", "description", "tag", "format", "validator",
	/// "repeat", "optional" and "elements" (the children, in order). JJx parses by it, JJq writes
	/// by it, JJu finds names in it (layout: /work/CARGO.md).
	/// </summary>
	internal sealed class JJS {
		/// <summary>The name (the message tag at the root, "AWB", "AWB.1", "AWB.1.2" below).</summary>
		public string U = "";

		/// <summary>The description.</summary>
		public string hsc = "";

		/// <summary>The literal text the node stands for ("" when it has a format or children).</summary>
		public string hsd = "";

		/// <summary>The format of the value, or null.</summary>
		public JJN s = null;

		/// <summary>The validator rule, or null.</summary>
		public JJh R = null;

		/// <summary>The repeat of the range this node ends, or null.</summary>
		public JJU I = null;

		/// <summary>The parent, the first child and the next sibling.</summary>
		public JJS b = null, l = null, v = null;

		private bool optional = false;

		private JJS() {
		}

		/// <summary>Loads a schema file (JSON; see the class summary).</summary>
		public static async Task<JJS> n(string path) {
			CM reader = new CM(null, null);
			await reader.U("StringProcessingOptions=3");
			reader.B(path);
			reader.Y(true);
			await reader.q();
			reader.a("/json");
			Cg top = reader.a().t() ?? reader.a();
			return Build(top, top.H(), null);
		}

		private static JJS Build(Cg node, string name, JJS parent) {
			JJS schema = new JJS();
			schema.U = name;
			schema.b = parent;
			schema.hsc = Text(node, "description");
			schema.hsd = Text(node, "tag");
			if (Text(node, "format").Length > 0) schema.s = JJN.E(Text(node, "format"));
			if (Text(node, "validator").Length > 0) schema.R = JJh.F(Text(node, "validator"));
			schema.optional = Text(node, "optional") == "true";
			Cg elements = node.ci("elements");
			JJS last = null;
			for (int i = 0; elements != null && i < elements.D(); i++) {
				Cg item = elements.cE(i);
				JJS child = Build(item, Text(item, "name"), schema);
				if (last == null) schema.l = child;
				else last.v = child;
				last = child;
				if (Text(item, "repeat").Length > 0) child.I = JJU.n(Text(item, "repeat"));
			}
			// A repeat names the first node of its range: a sibling at or before the node.
			for (JJS child = schema.l; child != null; child = child.v) {
				if (child.I == null) continue;
				child.I.a = schema.i(child.I.start);
				if (child.I.a == null || (child.I.a != child && !child.F(child.I.a))) throw JJU.Invalid(child.I.text);
			}
			return schema;
		}

		private static string Text(Cg node, string key) {
			Cg member = node.ci(key);
			return member == null ? "" : member.JJ();
		}

		/// <summary>The node may be absent: marked optional, or its format accepts an empty value.</summary>
		public bool t() {
			return optional || (s != null && s.k());
		}

		/// <summary>The node has children.</summary>
		public bool w() {
			return l != null;
		}

		/// <summary>The depth: 0 at the root, 1 for a line, 2 for an element, 3 for a component.</summary>
		public int H() {
			int depth = 0;
			for (JJS node = b; node != null; node = node.b) depth++;
			return depth;
		}

		/// <summary>The first node below this one with the name (depth first, in schema order), or null.</summary>
		public JJS H(string name) {
			for (JJS child = l; child != null; child = child.v) {
				if (child.U == name) return child;
				JJS found = child.H(name);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>The child with the name, or null.</summary>
		public JJS i(string name) {
			for (JJS child = l; child != null; child = child.v) {
				if (child.U == name) return child;
			}
			return null;
		}

		/// <summary>node is an ancestor of this one.</summary>
		public bool B(JJS node) {
			for (JJS parent = b; parent != null; parent = parent.b) {
				if (parent == node) return true;
			}
			return false;
		}

		/// <summary>node has the same parent as this one.</summary>
		public bool V(JJS node) {
			return b == node.b;
		}

		/// <summary>This node comes after node in the chain of its siblings.</summary>
		public bool F(JJS node) {
			for (JJS next = node.v; next != null; next = next.v) {
				if (next == this) return true;
			}
			return false;
		}
	}
}
