using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Streaming XML writer with namespace prefixes. Y opens an element named "prefix:name" in a
	/// namespace and a adds an attribute the same way; a prefix not yet bound in scope is declared
	/// on the element (xmlns:prefix, or xmlns for a name without prefix). L writes text, a with one
	/// argument writes an XML fragment as it is, cn closes the current element. The document is
	/// kept in memory (j gives it as UTF-8) and, when n gave an output stream, M sends what is new
	/// to it; F closes every element still open and sends the rest. X sets an indent and V a line
	/// break put before each tag (both empty by default: no layout).
	/// </summary>
	internal sealed class og {
		private readonly StringBuilder document = new StringBuilder();
		private readonly Stack<string> open = new Stack<string>();
		private readonly Stack<Dictionary<string, string>> scopes = new Stack<Dictionary<string, string>>();
		private readonly Stack<bool> hasChildren = new Stack<bool>();
		private bool startTagOpen;
		private string indent = "";
		private string lineBreak = "";
		private JaJ output;
		private int sent;

		/// <summary>The owner and context are those of the component that writes.</summary>
		public og(object owner, object context) {
		}

		/// <summary>Indent written once per level before each tag.</summary>
		public void X(string value) {
			indent = value ?? "";
		}

		/// <summary>Line break written before each tag.</summary>
		public void V(string value) {
			lineBreak = value ?? "";
		}

		/// <summary>Sends the document to this stream (at M and F).</summary>
		public async Task n(JaJ stream) {
			output = stream;
			await M();
		}

		/// <summary>Opens an element.</summary>
		public async Task Y(string name, string ns) {
			CloseStartTag();
			if (hasChildren.Count > 0) {
				hasChildren.Pop();
				hasChildren.Push(true);
			}
			Layout(open.Count);
			document.Append('<').Append(name);
			open.Push(name);
			scopes.Push(new Dictionary<string, string>());
			hasChildren.Push(false);
			startTagOpen = true;
			Declare(Prefix(name), ns, true);
			await Task.FromResult(0);
		}

		/// <summary>Adds an attribute to the element just opened.</summary>
		public async Task a(string name, string ns, string value) {
			if (!startTagOpen) {
				throw new Jqo(-1, "No open start tag for attribute " + name + ".");
			}
			string prefix = Prefix(name);
			if (prefix.Length > 0 && prefix != "xmlns" && prefix != "xml") {
				Declare(prefix, ns, false);
			}
			document.Append(' ').Append(name).Append("=\"").Append(Escape(value, true)).Append('"');
			await Task.FromResult(0);
		}

		/// <summary>Writes an XML fragment as it is.</summary>
		public async Task a(string xml) {
			CloseStartTag();
			if (hasChildren.Count > 0) {
				hasChildren.Pop();
				hasChildren.Push(true);
			}
			document.Append(xml);
			await Task.FromResult(0);
		}

		/// <summary>Writes an element that holds only text.</summary>
		public async Task M(string name, string ns, string value) {
			await Y(name, ns);
			await L(value);
			await cn();
		}

		/// <summary>Writes text.</summary>
		public async Task L(string text) {
			CloseStartTag();
			document.Append(Escape(text, false));
			await Task.FromResult(0);
		}

		/// <summary>Closes the current element.</summary>
		public async Task cn() {
			if (open.Count == 0) {
				throw new Jqo(-1, "No open element to close.");
			}
			string name = open.Pop();
			scopes.Pop();
			bool children = hasChildren.Pop();
			if (startTagOpen) {
				document.Append("/>");
				startTagOpen = false;
			} else {
				if (children) {
					Layout(open.Count);
				}
				document.Append("</").Append(name).Append('>');
			}
			await Task.FromResult(0);
		}

		/// <summary>Sends what was written since the last call to the output stream, if there is one.</summary>
		public async Task M() {
			if (output == null) {
				return;
			}
			if (document.Length > sent) {
				byte[] data = Encoding.UTF8.GetBytes(document.ToString(sent, document.Length - sent));
				sent = document.Length;
				await output.Al(data, 0, data.Length);
			}
		}

		/// <summary>Closes every open element and sends the rest.</summary>
		public async Task F() {
			while (open.Count > 0) {
				await cn();
			}
			await M();
		}

		/// <summary>The document written so far, as UTF-8.</summary>
		public byte[] j() {
			return Encoding.UTF8.GetBytes(document.ToString());
		}

		private void Layout(int depth) {
			if (lineBreak.Length == 0 && indent.Length == 0) {
				return;
			}
			if (document.Length > 0) {
				document.Append(lineBreak);
			}
			for (int i = 0; i < depth; i++) {
				document.Append(indent);
			}
		}

		private void CloseStartTag() {
			if (startTagOpen) {
				document.Append('>');
				startTagOpen = false;
			}
		}

		/// <summary>
		/// Declares prefix = ns on the open element unless that binding is already in scope. An
		/// element without prefix and namespace undeclares a default namespace in scope.
		/// </summary>
		private void Declare(string prefix, string ns, bool element) {
			if (ns == null) {
				return;
			}
			if (ns.Length == 0) {
				if (!element || prefix.Length > 0 || string.IsNullOrEmpty(Lookup(""))) {
					return;
				}
			} else if (!element && prefix.Length == 0) {
				return;
			}
			if (Lookup(prefix) == ns) {
				return;
			}
			scopes.Peek()[prefix] = ns;
			document.Append(prefix.Length > 0 ? " xmlns:" + prefix : " xmlns").Append("=\"").Append(Escape(ns, true)).Append('"');
		}

		private string Lookup(string prefix) {
			foreach (Dictionary<string, string> scope in scopes) {
				string ns;
				if (scope.TryGetValue(prefix, out ns)) {
					return ns;
				}
			}
			return null;
		}

		private static string Prefix(string name) {
			int colon = name.IndexOf(':');
			return colon > 0 ? name.Substring(0, colon) : "";
		}

		private static string Escape(string text, bool attribute) {
			if (text == null) {
				return "";
			}
			StringBuilder result = new StringBuilder(text.Length);
			foreach (char c in text) {
				switch (c) {
					case '&': result.Append("&amp;"); break;
					case '<': result.Append("&lt;"); break;
					case '>': result.Append("&gt;"); break;
					case '"': result.Append(attribute ? "&quot;" : "\""); break;
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}
	}
}
