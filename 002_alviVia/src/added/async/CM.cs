using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// JSON writer and reader of the engine. Writing: objects, arrays, names and properties are
	/// added one call at a time (the Task forms do the same) and the text collects in a buffer that
	/// X() hands out and B() writes to the output stream; commas and, with PrettyPrint, line breaks
	/// and indentation are put in by the writer. Property types: 0 object, 1 array, 2 string
	/// (quoted and escaped), 3 number, 4 boolean, 5 null, 6 raw text. Reading: q() parses the input
	/// file or data into a tree (Ct/Cg) in which a(path) selects a node.
	/// </summary>
	internal sealed class CM
	{
		private sealed class Level
		{
			public bool IsArray;
			public int Count;
		}

		private readonly StringBuilder text = new StringBuilder();
		private readonly Stack<Level> levels = new Stack<Level>();
		private bool named;
		private bool prettyPrint;
		private JaJ output;

		private int stringOptions;
		private bool buildDom = true;
		private string inputFile = "";
		private string inputData = "";
		private Ct document;
		private Cg selected;

		public CM(object owner, object context)
		{
		}

		// ----- settings -----

		/// <summary>
		/// A setting ("Name" reads it, "Name=value" sets it): PrettyPrint, StringProcessingOptions
		/// (non-zero: string values unquoted and unescaped). Other names give "".
		/// </summary>
		public Task<string> U(string setting)
		{
			Jqu entry = new Jqu(setting);
			if (entry.mQ("PrettyPrint"))
			{
				if (entry.mx()) return Task.FromResult(prettyPrint ? "True" : "False");
				prettyPrint = entry.mh();
			}
			else if (entry.mQ("StringProcessingOptions"))
			{
				if (entry.mx()) return Task.FromResult(stringOptions.ToString());
				stringOptions = entry.mZ();
			}
			return Task.FromResult("");
		}

		// ----- writing -----

		/// <summary>Starts a new document: the buffer and the open objects and arrays are dropped.</summary>
		public void g()
		{
			text.Length = 0;
			levels.Clear();
			named = false;
		}

		/// <summary>The text written so far; with clear, the buffer is emptied (the open objects stay open).</summary>
		public string X(bool clear)
		{
			string result = text.ToString();
			if (clear) text.Length = 0;
			return result;
		}

		/// <summary>Starts an object.</summary>
		public void aa() { Open(false); }

		/// <summary>Ends the current object.</summary>
		public void aW() { Close(false); }

		/// <summary>Starts an array.</summary>
		public void ax() { Open(true); }

		/// <summary>Ends the current array.</summary>
		public void ap() { Close(true); }

		/// <summary>Writes the name of the next member of the current object.</summary>
		public void P(string name)
		{
			Separate();
			text.Append(Quote(name)).Append(prettyPrint ? ": " : ":");
			named = true;
		}

		/// <summary>Writes a member (in an array: an item; the name is not written) of the given type.</summary>
		public void a(string name, string value, int type)
		{
			if (levels.Count > 0 && !levels.Peek().IsArray) P(name);
			else Separate();
			named = false;
			switch (type)
			{
				case 0: text.Append(string.IsNullOrEmpty(value) ? "{}" : value); break;
				case 1: text.Append(string.IsNullOrEmpty(value) ? "[]" : value); break;
				case 2: text.Append(Quote(value ?? "")); break;
				case 5: text.Append("null"); break;
				default: text.Append(value ?? ""); break;
			}
		}

		public Task aM() { aa(); return Done(); }
		public Task aN() { aW(); return Done(); }
		public Task aT() { ax(); return Done(); }
		public Task aS() { ap(); return Done(); }
		public Task u(string name) { P(name); return Done(); }
		public Task P(string name, string value, int type) { a(name, value, type); return Done(); }

		/// <summary>Sets the stream B() writes the text to.</summary>
		public Task S(JaJ stream)
		{
			output = stream;
			return Done();
		}

		/// <summary>Writes the buffered text (UTF-8) to the output stream and flushes it.</summary>
		public async Task B()
		{
			if (output == null || text.Length == 0) return;
			byte[] data = new UTF8Encoding(false).GetBytes(X(true));
			await output.Al(data, 0, data.Length);
			await output.t();
		}

		private static Task Done()
		{
			return Task.FromResult(0);
		}

		private void Open(bool array)
		{
			Separate();
			named = false;
			text.Append(array ? '[' : '{');
			levels.Push(new Level { IsArray = array });
		}

		private void Close(bool array)
		{
			if (levels.Count == 0 || levels.Peek().IsArray != array)
				throw new Jqo(202, array ? "No array to end." : "No object to end.");
			Level level = levels.Pop();
			if (prettyPrint && level.Count > 0) NewLine();
			text.Append(array ? ']' : '}');
			named = false;
		}

		// the comma and line break before a member or item (none right after a name)
		private void Separate()
		{
			if (named || levels.Count == 0) return;
			Level level = levels.Peek();
			if (level.Count++ > 0) text.Append(',');
			if (prettyPrint) NewLine();
		}

		private void NewLine()
		{
			text.Append('\n').Append(' ', 2 * levels.Count);
		}

		private static string Quote(string value)
		{
			StringBuilder s = new StringBuilder(value.Length + 2).Append('"');
			foreach (char c in value)
			{
				switch (c)
				{
					case '"': s.Append("\\\""); break;
					case '\\': s.Append("\\\\"); break;
					case '\b': s.Append("\\b"); break;
					case '\f': s.Append("\\f"); break;
					case '\n': s.Append("\\n"); break;
					case '\r': s.Append("\\r"); break;
					case '\t': s.Append("\\t"); break;
					default:
						if (c < 0x20) s.Append("\\u").Append(((int)c).ToString("x4"));
						else s.Append(c);
						break;
				}
			}
			return s.Append('"').ToString();
		}

		// ----- reading -----

		/// <summary>Sets the file q() reads.</summary>
		public void B(string path)
		{
			inputFile = path ?? "";
		}

		/// <summary>Sets the text q() reads (when no file is set).</summary>
		public void R(string data)
		{
			inputData = data ?? "";
		}

		/// <summary>Whether q() keeps the document as a tree for a(path).</summary>
		public void Y(bool value)
		{
			buildDom = value;
		}

		/// <summary>Parses the input file or text.</summary>
		public async Task q()
		{
			document = new Ct(null, this);
			document.w(buildDom);
			document.L(stringOptions != 0);
			selected = null;
			if (inputFile.Length > 0)
			{
				try
				{
					using (StreamReader reader = new StreamReader(inputFile, Encoding.UTF8))
						await document.Ur(await reader.ReadToEndAsync());
				}
				catch (IOException ex)
				{
					throw new Jqo(ex, 1000, "Could not read file: " + ex.Message);
				}
			}
			else
			{
				await document.Ur(inputData);
			}
		}

		/// <summary>Selects the node at the path ("/json/..."); a path that does not exist fails.</summary>
		public void a(string path)
		{
			Cg node = document == null ? null : document.UK(path);
			if (node == null) throw new Jqo(202, "XPath not found: " + path);
			selected = node;
		}

		/// <summary>The selected node.</summary>
		public Cg a()
		{
			return selected;
		}
	}
}
