using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace alviVia {
	/// <summary>
	/// XML writer and reader of the async Cargo translator (JJu). Writing: elements, attributes and
	/// text go one call at a time through a .NET XmlWriter to the output stream set with US; g ends
	/// the document. Reading: w parses the input file (Y) or text (C) with the engine's parser (oB)
	/// into an element tree whose root P returns.
	/// </summary>
	internal sealed class qa {
		private readonly object context;
		private JaJ output;
		private XmlWriter writer;
		private string inputFile = "";
		private string inputData = "";
		private bool buildTree = true;
		private oB parser;

		public qa(object owner, object context) {
			this.context = context;
		}

		// ----- writing -----

		/// <summary>Sets the stream the document is written to.</summary>
		public Task US(JaJ stream) {
			output = stream;
			writer = null;
			return Task.FromResult(0);
		}

		/// <summary>Starts an element (namespace "" for none).</summary>
		public Task M(string name, string ns) {
			if (ns.Length == 0) Writer().WriteStartElement(name);
			else Writer().WriteStartElement(name, ns);
			return Task.FromResult(0);
		}

		/// <summary>Writes an attribute of the element just started (namespace "" for none).</summary>
		public Task R(string name, string ns, string value) {
			if (ns.Length == 0) Writer().WriteAttributeString(name, value);
			else Writer().WriteAttributeString(name, ns, value);
			return Task.FromResult(0);
		}

		/// <summary>Writes text (escaped as XML needs).</summary>
		public Task j(string text) {
			Writer().WriteString(text);
			return Task.FromResult(0);
		}

		/// <summary>Ends the element last started.</summary>
		public Task t() {
			Writer().WriteEndElement();
			return Task.FromResult(0);
		}

		/// <summary>Ends the document and flushes it to the output stream.</summary>
		public async Task g() {
			Writer().WriteEndDocument();
			writer.Flush();
			await output.t();
		}

		private XmlWriter Writer() {
			if (writer == null) {
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = new UTF8Encoding(false);
				settings.Indent = true;
				settings.CloseOutput = false;
				writer = XmlWriter.Create((Stream)output, settings);
			}
			return writer;
		}

		// ----- reading -----

		/// <summary>Sets the file w reads.</summary>
		public void Y(string path) {
			inputFile = path ?? "";
		}

		/// <summary>Sets the text w reads (when no file is set).</summary>
		public void C(string data) {
			inputData = data ?? "";
		}

		/// <summary>Whether w keeps the element tree (P).</summary>
		public void S(bool value) {
			buildTree = value;
		}

		/// <summary>Parses the input file or text.</summary>
		public async Task w() {
			parser = new oB(null, context);
			parser.ik(buildTree);
			if (inputFile.Length > 0) await parser.iF(inputFile);
			else await parser.ij(inputData);
		}

		/// <summary>The root element of the document read, or null.</summary>
		public oJ P() {
			return parser == null ? null : parser.gjp;
		}
	}
}
