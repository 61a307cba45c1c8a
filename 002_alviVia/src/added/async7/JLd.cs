using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace alviVia {
	/// <summary>
	/// The canonicalization stage of the async XML-signature pipe (JLg): JLM parses the input and
	/// passes every token on; this stage keeps the document as written and, when it ends, writes
	/// the canonical form of the element at the XPath set with o (the whole document when it is
	/// empty or "/"; "@Id=x" the element whose Id is x, nothing when there is none) through fr, so the pipe hands it to the next stage or collects it. Method (B):
	/// 0 C14N, 1 C14N with comments, 2 exclusive C14N, 3 exclusive with comments, 4 and 5 C14N 1.1
	/// (done by the C14N 1.0 transform of System.Security, which differs only for xml:id/xml:base).
	/// </summary>
	internal class JLd : JLw {
		private readonly StringBuilder document = new StringBuilder();
		private string xpath = "";
		private int method;
		private bool preserveWhitespace;
		private bool normalizeLineEndings = true;
		private string inclusivePrefixes = "";
		private bool enveloped;

		public JLd(object context, object parent) : base(context, parent) {
		}

		/// <summary>The XPath of the element to canonicalize ("" or "/": the whole document).</summary>
		public void o(string value) {
			xpath = value ?? "";
		}

		/// <summary>The canonicalization method (0-5, see the class).</summary>
		public void B(int value) {
			method = value;
		}

		/// <summary>Whether white space only text is kept (otherwise it is dropped before canonicalizing).</summary>
		public void j(bool value) {
			preserveWhitespace = value;
		}

		/// <summary>Whether CR LF and CR are read as LF (otherwise a CR stays and is written as &amp;#xD;).</summary>
		public new void F(bool value) {
			normalizeLineEndings = value;
		}

		/// <summary>The InclusiveNamespaces PrefixList of the exclusive methods (space-separated).</summary>
		public void V(string value) {
			inclusivePrefixes = value ?? "";
		}

		/// <summary>Whether ds:Signature elements are left out (the enveloped-signature transform).</summary>
		public void P(bool value) {
			enveloped = value;
		}

		/// <summary>Every token is kept instead of being written; the document is written when it ends.</summary>
		protected internal override void Wd(int eventType, string data) {
			document.Append(data);
		}

		protected internal override void eh() {
			IN();
			WriteCanonical();
			base.eh();
		}

		protected internal override async Task eZ() {
			await Il();
			WriteCanonical();
			await base.eZ();
		}

		private void WriteCanonical() {
			string text = document.ToString();
			document.Length = 0;
			if (text.Trim().Length == 0) return;
			fr(Canonicalize(text));
		}

		private string Canonicalize(string text) {
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = preserveWhitespace;
			try {
				if (normalizeLineEndings) {
					doc.LoadXml(text.Replace("\r\n", "\n").Replace('\r', '\n'));
				} else {
					XmlTextReader reader = new XmlTextReader(new StringReader(text));
					reader.Normalization = false;
					reader.WhitespaceHandling = preserveWhitespace ? WhitespaceHandling.All : WhitespaceHandling.Significant;
					doc.Load(reader);
				}
			} catch (XmlException ex) {
				throw new Jqo(101, "Invalid XML: " + ex.Message);
			}
			if (enveloped) {
				XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
				for (int i = signatures.Count - 1; i >= 0; i--) signatures[i].ParentNode.RemoveChild(signatures[i]);
			}
			XmlDocument input = doc;
			if (xpath.Length > 0 && xpath != "/") {
				XmlElement selected = Select(doc);
				if (selected == null) return "";
				input = Subset(selected);
			}
			Transform transform;
			switch (method) {
				case 2: transform = new XmlDsigExcC14NTransform(false, inclusivePrefixes); break;
				case 3: transform = new XmlDsigExcC14NTransform(true, inclusivePrefixes); break;
				case 1: case 5: transform = new XmlDsigC14NTransform(true); break;
				default: transform = new XmlDsigC14NTransform(false); break;
			}
			transform.LoadInput(input);
			using (Stream output = (Stream)transform.GetOutput(typeof(Stream)))
			using (StreamReader reader = new StreamReader(output, new UTF8Encoding(false))) {
				return reader.ReadToEnd();
			}
		}

		/// <summary>The element at the XPath, found in this parser's own tree and taken by position from doc.</summary>
		private XmlElement Select(XmlDocument doc) {
			oJ found;
			if (xpath.StartsWith("@")) {
				// "@name=value": the first element with that attribute value (none: nothing to write)
				int equals = xpath.IndexOf('=');
				found = equals < 0 ? null : Marked(gjp, xpath.Substring(1, equals - 1), xpath.Substring(equals + 1).Trim('\'', '"'));
				if (found == null) return null;
			} else {
				found = Bt(xpath);
			}
			if (found == null) throw new Jqo(207, "Invalid XPath: " + xpath);
			List<int> steps = new List<int>();
			for (oJ node = found; node.ff() != null; node = node.ff()) steps.Insert(0, node.ff().fO().IndexOf(node));
			XmlElement element = doc.DocumentElement;
			foreach (int step in steps) {
				int index = -1;
				foreach (XmlNode child in element.ChildNodes) {
					if (child is XmlElement && ++index == step) {
						element = (XmlElement)child;
						break;
					}
				}
			}
			return element;
		}

		private static oJ Marked(oJ element, string name, string value) {
			if (element == null) return null;
			foreach (qv attribute in element.gir) {
				if (attribute.H(name) && attribute.n() == value) return element;
			}
			foreach (oJ child in element.fO()) {
				oJ found = Marked(child, name, value);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// A document of the element alone, with the namespaces (and, for the inclusive methods, the
		/// xml: attributes) in scope from its ancestors declared on it, as a document subset is
		/// canonicalized.
		/// </summary>
		private XmlDocument Subset(XmlElement element) {
			XmlDocument subset = new XmlDocument();
			subset.PreserveWhitespace = true;
			XmlElement apex = (XmlElement)subset.ImportNode(element, true);
			subset.AppendChild(apex);
			bool inclusive = method != 2 && method != 3;
			for (XmlNode ancestor = element.ParentNode; ancestor is XmlElement; ancestor = ancestor.ParentNode) {
				foreach (XmlAttribute attribute in ancestor.Attributes) {
					bool ns = attribute.NamespaceURI == "http://www.w3.org/2000/xmlns/";
					bool xml = inclusive && attribute.Prefix == "xml";
					if ((ns || xml) && !apex.HasAttribute(attribute.Name)) apex.SetAttributeNode((XmlAttribute)subset.ImportNode(attribute, true));
				}
			}
			return subset;
		}
	}
}
