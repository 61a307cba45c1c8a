using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// JSON parser of the engine. Text is fed in pieces of any size (a token may be split between
	/// two pieces); the parser raises oq events on its owner as the document is read and, when
	/// asked to, builds a tree of Cg nodes under the root element "json" that paths such as
	/// "/json/Segments/ISA" or "/json/TransactionSet/[2]" select.
	/// Settings: w builds the tree; L gives string values unquoted and unescaped (otherwise as
	/// written, with quotes); UI reports the whitespace between tokens (KN); M makes a syntax
	/// error throw (otherwise it is reported to the owner's FireError and the rest of the
	/// document is ignored).
	/// </summary>
	internal sealed class Ct
	{
		private const string RootName = "json";

		private sealed class Frame
		{
			public bool IsArray;
			public string Name;
			public Cg Node;
			// object: 0 key or '}', 1 ':', 2 value, 3 ',' or '}'; array: 0 value or ']', 2 value, 3 ',' or ']'
			public int State;
		}

		private struct Event
		{
			public int Kind; // 0 start document, 1 start element, 2 text, 3 end element, 4 whitespace, 5 end document, 6 error
			public string Text;
			public int Code;
		}

		private readonly oq owner;
		private bool buildDom = false;
		private bool unquote = false;
		private bool reportWhitespace = false;
		private bool strict = true;

		private readonly Stack<Frame> stack = new Stack<Frame>();
		private readonly StringBuilder token = new StringBuilder();
		private readonly StringBuilder raw = new StringBuilder();
		private readonly StringBuilder whitespace = new StringBuilder();
		private int lex; // 0 between tokens, 1 string, 2 string escape, 3 literal
		private int unicodeLeft;
		private bool started, rootDone, failed;
		private string pendingKey;
		private Cg root, selected;

		public Ct(object owner, object context)
		{
			this.owner = owner as oq;
		}

		/// <summary>Whether the parsed document is kept as a tree for path lookups.</summary>
		public void w(bool value) { this.buildDom = value; }

		/// <summary>Whether string values are given unquoted and unescaped.</summary>
		public void L(bool value) { this.unquote = value; }

		/// <summary>Whether the whitespace between tokens is reported (KN).</summary>
		public void UI(bool value) { this.reportWhitespace = value; }

		/// <summary>Whether a syntax error throws rather than being reported to the owner.</summary>
		public void M(bool value) { this.strict = value; }

		/// <summary>Parses the next piece of the document, raising the owner's events.</summary>
		public void Ud(string text)
		{
			foreach (Event e in Feed(text))
			{
				if (owner == null) continue;
				switch (e.Kind)
				{
					case 0: owner.KG(); break;
					case 1: owner.Km(e.Text); break;
					case 2: owner.KI(e.Text); break;
					case 3: owner.Ke(e.Text); break;
					case 4: owner.KN(e.Text); break;
					case 5: owner.Kr(); break;
					case 6: owner.FireError(e.Code, e.Text); break;
				}
			}
		}

		/// <summary>Parses the next piece of the document, raising the owner's events (their Task forms where there are).</summary>
		public async Task Ur(string text)
		{
			foreach (Event e in Feed(text))
			{
				if (owner == null) continue;
				switch (e.Kind)
				{
					case 0: owner.KG(); break;
					case 1: owner.Km(e.Text); break;
					case 2: await owner.Ky(e.Text); break;
					case 3: await owner.Kl(e.Text); break;
					case 4: owner.KN(e.Text); break;
					case 5: await owner.Kx(); break;
					case 6: owner.FireError(e.Code, e.Text); break;
				}
			}
		}

		/// <summary>Selects the node at the path; whether there is one.</summary>
		public bool Ue(string path)
		{
			this.selected = Find(path);
			return this.selected != null;
		}

		/// <summary>The value of the selected node ("" when none is selected).</summary>
		public string Ur()
		{
			return this.selected == null ? "" : this.selected.JJ();
		}

		/// <summary>The node at the path, or null.</summary>
		public Cg UK(string path)
		{
			return Find(path);
		}

		// "/json/a/b", "/json/a[2]" (the second child named a) or "/json/a/[2]" (the second child)
		private Cg Find(string path)
		{
			if (root == null || path == null) return null;
			Cg node = null;
			foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = part;
				int index = 0;
				int open = part.IndexOf('[');
				if (open >= 0 && part.EndsWith("]"))
				{
					if (!int.TryParse(part.Substring(open + 1, part.Length - open - 2), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 1) return null;
					name = part.Substring(0, open);
				}
				if (node == null)
				{
					if (name != RootName || index > 1) return null;
					node = root;
					continue;
				}
				Cg found = null;
				int seen = 0;
				for (Cg child = node.t(); child != null; child = child.X())
				{
					if (name.Length > 0 && child.H() != name) continue;
					if (++seen == (index == 0 ? 1 : index))
					{
						found = child;
						break;
					}
				}
				if (found == null) return null;
				node = found;
			}
			return node;
		}

		private List<Event> Feed(string text)
		{
			List<Event> events = new List<Event>();
			if (text == null) return events;
			for (int i = 0; i < text.Length && !failed; i++)
			{
				char c = text[i];
				switch (lex)
				{
					case 1:
						raw.Append(c);
						if (c == '\\') lex = 2;
						else if (c == '"') { lex = 0; StringDone(events); }
						else token.Append(c);
						continue;
					case 2:
						raw.Append(c);
						if (unicodeLeft > 0)
						{
							token.Append(c);
							if (--unicodeLeft == 0)
							{
								string hex = token.ToString(token.Length - 4, 4);
								token.Length -= 4;
								int code;
								if (!int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) { Fail(events, "Invalid escape \\u" + hex + "."); continue; }
								token.Append((char)code);
								lex = 1;
							}
							continue;
						}
						switch (c)
						{
							case 'b': token.Append('\b'); break;
							case 'f': token.Append('\f'); break;
							case 'n': token.Append('\n'); break;
							case 'r': token.Append('\r'); break;
							case 't': token.Append('\t'); break;
							case 'u': unicodeLeft = 4; continue;
							default: token.Append(c); break;
						}
						lex = 1;
						continue;
					case 3:
						if (char.IsWhiteSpace(c) || c == ',' || c == '}' || c == ']' || c == ':')
						{
							lex = 0;
							LiteralDone(events);
							if (failed) continue;
							break;
						}
						token.Append(c);
						continue;
				}
				// between tokens
				if (char.IsWhiteSpace(c))
				{
					if (reportWhitespace && started) whitespace.Append(c);
					continue;
				}
				if (whitespace.Length > 0)
				{
					events.Add(new Event { Kind = 4, Text = whitespace.ToString() });
					whitespace.Length = 0;
				}
				if (rootDone)
				{
					// a further document follows the finished one
					rootDone = false;
					started = false;
				}
				if (!started)
				{
					started = true;
					root = null;
					selected = null;
					events.Add(new Event { Kind = 0 });
				}
				Frame top = stack.Count > 0 ? stack.Peek() : null;
				switch (c)
				{
					case '"':
						if (!ExpectKeyOrValue(top, events)) continue;
						token.Length = 0;
						raw.Length = 0;
						raw.Append(c);
						lex = 1;
						break;
					case '{':
					case '[':
						if (!ExpectValue(top, events)) continue;
						string name = ValueName(top);
						events.Add(new Event { Kind = 1, Text = name });
						Cg node = buildDom ? new Cg(name, top == null ? null : top.Node, c == '{' ? 0 : 1) : null;
						if (top == null && buildDom) root = node;
						stack.Push(new Frame { IsArray = c == '[', Name = name, Node = node, State = 0 });
						break;
					case '}':
					case ']':
						if (top == null || top.IsArray != (c == ']') || !(top.State == 0 || top.State == 3))
						{
							Fail(events, "Unexpected '" + c + "'.");
							continue;
						}
						stack.Pop();
						events.Add(new Event { Kind = 3, Text = top.Name });
						ValueDone(events);
						break;
					case ',':
						if (top == null || top.State != 3) { Fail(events, "Unexpected ','."); continue; }
						top.State = top.IsArray ? 2 : 4;
						break;
					case ':':
						if (top == null || top.IsArray || top.State != 1) { Fail(events, "Unexpected ':'."); continue; }
						top.State = 2;
						break;
					default:
						if (!ExpectValue(top, events)) continue;
						token.Length = 0;
						token.Append(c);
						lex = 3;
						break;
				}
			}
			return events;
		}

		// an object expects a key in states 0 and 4 (after a comma), a value in state 2
		private bool ExpectKeyOrValue(Frame top, List<Event> events)
		{
			if (top != null && !top.IsArray && (top.State == 0 || top.State == 4)) return true;
			return ExpectValue(top, events);
		}

		private bool ExpectValue(Frame top, List<Event> events)
		{
			bool ok = top == null ? !rootDone : top.IsArray ? top.State == 0 || top.State == 2 : top.State == 2;
			if (!ok) Fail(events, "Unexpected value.");
			return ok;
		}

		private string ValueName(Frame top)
		{
			if (top == null) return RootName;
			if (top.IsArray) return "";
			return pendingKey;
		}

		private void StringDone(List<Event> events)
		{
			Frame top = stack.Count > 0 ? stack.Peek() : null;
			if (top != null && !top.IsArray && (top.State == 0 || top.State == 4))
			{
				pendingKey = token.ToString();
				top.State = 1;
				return;
			}
			Primitive(top, unquote ? token.ToString() : raw.ToString(), 2, events);
		}

		private void LiteralDone(List<Event> events)
		{
			string text = token.ToString();
			double number;
			int type;
			if (text == "true" || text == "false") type = 4;
			else if (text == "null") type = 5;
			else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) type = 3;
			else
			{
				Fail(events, "Invalid value \"" + text + "\".");
				return;
			}
			Primitive(stack.Count > 0 ? stack.Peek() : null, text, type, events);
		}

		private void Primitive(Frame top, string text, int type, List<Event> events)
		{
			string name = ValueName(top);
			events.Add(new Event { Kind = 1, Text = name });
			if (buildDom)
			{
				Cg node = new Cg(name, top == null ? null : top.Node, type);
				node.value = text;
				if (top == null) root = node;
			}
			events.Add(new Event { Kind = 2, Text = text });
			events.Add(new Event { Kind = 3, Text = name });
			ValueDone(events);
		}

		// after a complete value: the container waits for a separator, or the document ends
		private void ValueDone(List<Event> events)
		{
			if (stack.Count > 0)
			{
				stack.Peek().State = 3;
				return;
			}
			rootDone = true;
			events.Add(new Event { Kind = 5 });
		}

		private void Fail(List<Event> events, string message)
		{
			failed = true;
			if (strict) throw new Jqo(202, "Invalid JSON: " + message);
			events.Add(new Event { Kind = 6, Code = 202, Text = "Invalid JSON: " + message });
		}
	}
}
