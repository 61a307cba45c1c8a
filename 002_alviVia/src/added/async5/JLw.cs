using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// An XML writer stage of the async XML-signature/encryption chain (JLg pipes, JLx, JLh, JLo,
	/// JLq): JLM parses the input and passes every node on through cs/Wd; this stage keeps the
	/// open elements (Jxr) as a stack and marks those that match the XPaths set with w(string)
	/// (comma-separated), so a derived stage can ask, while a node passes, which element it is
	/// in (S), how deep (a), and which XPath that element matched (M).
	/// </summary>
	internal class JLw : JLM {
		private readonly List<Jxr> open = new List<Jxr>();
		private readonly List<JLe> paths = new List<JLe>();
		private int matchMode;

		public JLw(object context, object parent) : base(context, parent) {
		}

		/// <summary>Sets the XPaths (comma-separated) whose elements are marked as matched.</summary>
		public void w(string xpaths) {
			paths.Clear();
			Joe list = new Joe();
			S(xpaths ?? "", ",", list);
			for (int i = 0; i < list.t(); i++) {
				JLe path = new JLe();
				if (path.M(list.mQ(i)) != 0)
					throw new Jqo(602, ff("Invalid XPath \"{0}\".", list.mQ(i)));
				paths.Add(path);
			}
		}

		/// <summary>
		/// How matches are marked: 0 none, 1 on a matched element's start tag only, 2 for the whole
		/// element (start tag, content and end tag).
		/// </summary>
		public void g(int mode) {
			matchMode = mode;
		}

		/// <summary>The innermost open element, or null outside the root.</summary>
		public new Jxr S() {
			return open.Count > 0 ? open[open.Count - 1] : null;
		}

		/// <summary>The XPath that the innermost open element matched ("" when none).</summary>
		public new string M() {
			Jxr node = S();
			return node != null && node.g() ? node.xpath : "";
		}

		/// <summary>The number of open elements (1 inside the root, 0 outside it).</summary>
		public new int a() {
			return open.Count;
		}

		/// <summary>
		/// Whether a name (prefix:local as written, or local) is the local name given in the namespace
		/// given: the namespace is that of the innermost open element of that name.
		/// </summary>
		public bool S(string name, string localName, string ns) {
			if (name == null) return false;
			int colon = name.IndexOf(':');
			if (name.Substring(colon + 1) != localName) return false;
			for (int i = open.Count - 1; i >= 0; i--) {
				string written = open[i].S();
				if (written == name || (colon < 0 && written.Substring(written.IndexOf(':') + 1) == name))
					return open[i].uri == (ns ?? "");
			}
			return false;
		}

		/// <summary>
		/// Log text: each {i} in format takes args[i]; an argument with no place in format is
		/// appended ("Cipher value: " + value).
		/// </summary>
		public string ff(string format, object[] args) {
			return Format(format, args);
		}

		/// <summary>Log text with two or more arguments, as ff(string, object[]).</summary>
		public string g(string format, object[] args) {
			return Format(format, args);
		}

		/// <summary>Compares two XPaths (or names) ignoring case: 0 when equal (JY.f).</summary>
		public new int f(string a, string b) {
			return JY.f(a, b);
		}

		private static string Format(string format, object[] args) {
			System.Text.StringBuilder text = new System.Text.StringBuilder(format ?? "");
			for (int i = 0; args != null && i < args.Length; i++) {
				string place = "{" + i + "}";
				string value = args[i] == null ? "" : args[i].ToString();
				if (text.ToString().Contains(place)) text.Replace(place, value);
				else text.Append(value);
			}
			return text.ToString();
		}

		/// <summary>
		/// Keeps the element stack around each node: a start tag (1) pushes and matches its element
		/// before it is passed on, an end tag (2) pops it after, so during both S() is that element.
		/// </summary>
		protected internal override void Z(int eventType, string tagpath, string tagname, string prefix, string localName) {
			if (eventType == 1) Open(localName, tagname);
			try {
				base.Z(eventType, tagpath, tagname, prefix, localName);
			} finally {
				if (eventType == 1 && matchMode == 1 && open.Count > 0) open[open.Count - 1].matched = false;
				if (eventType == 2 && open.Count > 0) open.RemoveAt(open.Count - 1);
			}
		}

		private void Open(string qname, string uri) {
			Joi attributes = new Joi();
			attributes.AddRange(gjo);
			Jxr parent = S();
			if (parent == null) open.Clear();
			Jxr node = new Jxr(qname, uri, attributes);
			open.Add(node);
			if (matchMode == 0) return;
			foreach (JLe path in paths) {
				path.E(parent, node);
				if (path.w(node) && !node.matched) {
					node.matched = true;
					node.xpath = path.n();
				}
			}
		}
	}
}
