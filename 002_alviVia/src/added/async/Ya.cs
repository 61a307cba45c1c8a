using System;
using System.Text;

namespace alviVia {
	/// <summary>
	/// MIME and HTTP header blocks: "Name: value" lines separated by CRLF, where a line starting
	/// with a space or tab continues the one before (folded lines are joined with a space when
	/// read). The static members work on lists of hw (name, value); an instance holds one block,
	/// set with P and split into headers with g.
	/// </summary>
	internal sealed class Ya {
		private string text = "";
		private readonly Joi headers = new Joi();

		/// <summary>Sets the header block text.</summary>
		public void P(string block) {
			text = block ?? "";
		}

		/// <summary>Splits the text set by P into its headers.</summary>
		public void g() {
			headers.Clear();
			S(headers, text);
		}

		/// <summary>Number of headers.</summary>
		public int k() {
			return headers.Count;
		}

		/// <summary>Name of header index.</summary>
		public string a(int index) {
			return ((hw)headers[index]).n();
		}

		/// <summary>Value of header index, unfolded.</summary>
		public string D(int index) {
			return i(((hw)headers[index]).i());
		}

		/// <summary>Adds the headers of a block to list; a line without ':' is skipped and an empty line ends the block.</summary>
		public static void S(Joi list, string block) {
			Parse(list, block, null);
		}

		/// <summary>As S, but the first line without ':' ends the block and is reported in error[0].</summary>
		public static void E(Joi list, string block, string[] error) {
			Parse(list, block, error);
		}

		private static void Parse(Joi list, string block, string[] error) {
			if (block == null) {
				return;
			}
			string[] lines = block.Replace("\r\n", "\n").Split('\n');
			hw last = null;
			foreach (string raw in lines) {
				string line = raw.TrimEnd('\r');
				if (line.Length == 0) {
					break;
				}
				if ((line[0] == ' ' || line[0] == '\t') && last != null) {
					last.C(last.i() + " " + line.Trim());
					continue;
				}
				if (line.IndexOf(':') <= 0) {
					if (error != null) {
						error[0] = "Invalid header line: " + line;
						return;
					}
					continue;
				}
				last = new hw(V(line), S(line));
				list.Add(last);
			}
		}

		/// <summary>The first header of list with this name (case does not matter), or null.</summary>
		public static hw Y(Joi list, string name) {
			for (int n = 0; n < list.Count; n++) {
				hw header = (hw)list[n];
				if (string.Equals(header.n(), name, StringComparison.OrdinalIgnoreCase)) {
					return header;
				}
			}
			return null;
		}

		/// <summary>The value of the named header, or "".</summary>
		public static string w(Joi list, string name) {
			hw header = Y(list, name);
			return header == null ? "" : header.i();
		}

		/// <summary>Whether list has a header with this name.</summary>
		public static bool C(Joi list, string name) {
			return Y(list, name) != null;
		}

		/// <summary>The headers of list as a block: "Name: value" lines joined by CRLF.</summary>
		public static string j(Joi list) {
			StringBuilder block = new StringBuilder();
			for (int n = 0; n < list.Count; n++) {
				hw header = (hw)list[n];
				if (n > 0) {
					block.Append("\r\n");
				}
				block.Append(header.n()).Append(": ").Append(header.i());
			}
			return block.ToString();
		}

		/// <summary>The name of a header line: the text before ':'.</summary>
		public static string V(string line) {
			int colon = line.IndexOf(':');
			return (colon < 0 ? line : line.Substring(0, colon)).Trim();
		}

		/// <summary>The value of a header line: the text after ':', without leading blanks.</summary>
		public static string S(string line) {
			int colon = line.IndexOf(':');
			return colon < 0 ? "" : line.Substring(colon + 1).TrimStart(' ', '\t');
		}

		/// <summary>Unfolds a header value (a CRLF before a space or tab is removed) and trims its ends.</summary>
		public static string i(string value) {
			if (value == null) {
				return "";
			}
			return value.Replace("\r\n ", " ").Replace("\r\n\t", "\t").Trim();
		}
	}
}
