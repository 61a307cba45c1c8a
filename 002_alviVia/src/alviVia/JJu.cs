/*
 * Converts a tree of values between XML and JSON, where each node is written as an ID and a Value
 * and every loaded leaf is matched to a node of a schema tree reached through E. q runs the whole
 * conversion. It clears held state, loads leaves from the source chosen by inputFormat, then
 * writes the tree returned by a() in the format chosen by outputFormat. Loading walks each leaf up
 * to the root to collect an ID path, resolves that path with FindSchemaNode, and passes the leaf
 * text to n under the matched schema node's U.
 */
namespace alviVia
{
	using System;
    using System.Threading.Tasks;

    internal sealed class JJu : JJq
    {
        /// <summary>
        /// Chooses the reader in q: 0 is XML, 1 is JSON and 2 is the JJx reader; any other value
        /// loads nothing.
        /// </summary>
        private Int32 inputFormat = 0;
        /// <summary>
        /// Chooses the writer in q: 0 is XML and 1 is JSON; any other value writes nothing.
        /// </summary>
        private Int32 outputFormat = 0;
        private Int32 formatOption = 0;
        /// <summary>
        /// Read and set through U under the JSONPrettyPrint key, and used only by JSON output.
        /// </summary>
        private Boolean jsonPrettyPrint = false;
        /// <summary>
        /// Stays null unless the constructor's parent is a JdS, and FireError drops errors while it
        /// is null.
        /// </summary>
        private JdS owner = null;

        public JJu(object parent, object context) : base(parent, context)
        {
            if (parent is JdS) {
                this.owner = (JdS)parent;
            }
        }

        public Int32 n()
        {
            return this.inputFormat;
        }

        public void n(Int32 value)
        {
            this.inputFormat = value;
        }

        public Int32 S()
        {
            return outputFormat;
        }

        public void S(Int32 value)
        {
            outputFormat = value;
        }

        public Int32 g()
        {
            return formatOption;
        }

        public void g(Int32 value)
        {
            formatOption = value;
        }

        /// <summary>
        /// Both reset paths set the three format values back to 0 after the base reset, but leave
        /// jsonPrettyPrint unchanged.
        /// </summary>
        public override async Task yQ()
        {
            await base.yQ();

            this.inputFormat = 0;
            outputFormat = 0;
            formatOption = 0;
        }

        public override void yK()
        {
            base.yK();

            this.inputFormat = 0;
            outputFormat = 0;
            formatOption = 0;
        }

        public async Task q()
        {
            hqd.Clear();
			c.Clear();
			l.i(null);

            switch (this.inputFormat)
            {
                case 0:
                    await ReadXml();
                    break;
                case 1:
                    await ReadJson();
                    break;
                case 2:
                    await ((JJx)this).j();
                    break;
            }

			JJY root = this.a();
			switch (outputFormat)
			{
				case 0:
					qa xmlWriter = new qa(null, biz);
					await xmlWriter.US(l);
					await WriteXml(root, xmlWriter);
					await xmlWriter.g();
					break;
				case 1:
					CM jsonWriter = new CM(null, biz);
					// PrettyPrint is applied before S(l) starts the output.
					if (jsonPrettyPrint) {
						await jsonWriter.U("PrettyPrint=true");
					}

					await jsonWriter.S(l);
					// This outer aM/aN pair wraps the root entry in one enclosing container, and
					// B() is called after it closes.
					await jsonWriter.aM();
					await WriteJson(root, jsonWriter, "");
					await jsonWriter.aN();
					await jsonWriter.B();
					break;
			}
        }

        protected internal async override Task<string> U(Jqu config)
        {
            // If config.mx() holds, the current flag is returned as "True" or "False"; otherwise
            // the flag is set from config.mh() and an empty string is returned.
            if (config.mQ("JSONPrettyPrint")) {
                if (config.mx()) {
                    return jsonPrettyPrint ? "True" : "False";
                } else {
                    jsonPrettyPrint = config.mh();
                    return "";
                }
            }

            return await base.U(config);
        }

        private async Task WriteXml(JJY node, qa writer)
        {
            // A node with children becomes an element that holds its children. A childless node
            // whose r is "/", "\r\n" or "-" produces no output at all.
            if (node.d != null && node.d.Count > 0) {
                // ID{Value}
                await writer.M(GetElementName(node.v), "");
                await writer.R("ID", "", node.v.U);
                for (int i = 0; i < node.d.Count; i++) {
					JJY child = node.S(i);
					await WriteXml(child, writer);
				}

                await writer.t();
            }
            else if (!node.r.Equals("/") && !node.r.Equals("\r\n") && !node.r.Equals("-")) {
                // ID{Value}
                await writer.M(GetElementName(node.v), "");
                await writer.R("ID", "", node.v.U);
                await writer.j(EscapeEdgeWhitespace(node.j()));

                await writer.t();
            }
        }

        private string GetElementName(JJS schemaNode)
        {
            // Uses hsd when JqY.bL reports hsc. Each space, slash, parenthesis, apostrophe and
            // comma then becomes an underscore, so "A (b)/c" ends as "A__b__c".
            string name = schemaNode.hsc;
            if (JqY.bL(name))
				name = schemaNode.hsd;

			if (name.StartsWith("1st", StringComparison.Ordinal))
				name = "first" + JqY.KW(name, 3);

			name = name.Replace(" ", "_").Replace("/", "_");
			name = name.Replace("(", "_").Replace(")", "_");
			name = name.Replace("'", "_").Replace(",", "_");

			return name;
		}

        private async Task WriteJson(JJY node, CM writer, string name)
        {
            // Callers pass an empty name except for repeated siblings, which get a "#n" suffix.
            if (JqY.bL(name))
				name = GetElementName(node.v);

			if (node.d != null && node.d.Count > 0) {
                // ID{Value}
				await writer.u(name);
				await writer.aM();
				await writer.P("ID", node.w(), 2);
				await writer.u("Value");
				await writer.aM();
				for (int i = 0; i < node.d.Count; i++)
				{
					JJY child = node.S(i);
					// Counts earlier siblings with the same w(). Three siblings with w() "X" get
					// names X, X#1 and X#2, where the base name comes from GetElementName.
					int sameNameCount = 0;
					for (int j = 0; j < i; j++)
					{
						if (node.S(j).w().Equals(child.w())) {
							sameNameCount++;
						}
					}

					if (sameNameCount == 0) {
						await WriteJson(child, writer, "");
					} else {
						await WriteJson(child, writer, GetElementName(child.v) + "#" + sameNameCount.ToString());
					}
				}

				// The first aN closes the Value container and the second closes this node's own
				// container.
				await writer.aN();
				await writer.aN();
			}
			else if (!node.r.Equals("/") && !node.r.Equals("\r\n") && !node.r.Equals("-")) {
				// ID{Value}
				await writer.u(name);
				await writer.aM();
				await writer.P("ID", node.w(), 2);
				await writer.P("Value", node.j(), 2);
				await writer.aN();
			}
        }

        private async Task ReadXml()
        {
            qa reader = new qa(null, biz);

			// Text from i() takes precedence. Without it, the JJx source n() is read.
			if (!JqY.bL(i())) {
				reader.Y(i());
			} else { 
				reader.C(((JJx)this).n());
			}

            reader.S(true);
			await reader.w();
			await LoadXmlNode(reader.P());
			// j() runs once, after every leaf has been loaded.
			await j();
        }

        private async Task LoadXmlNode(oJ element)
        {
			// Only childless elements carry values; other elements just recurse.
			if (element.fJ() == 0) {
				Joi path = new Joi();
				oJ current = element;
				while (current != null)
				{
					// Inserting at index 0 puts the outermost ID first, so root R, group G and
					// leaf L give the path [R, G, L].
					path.j(current.B("ID"), 0);
					current = current.ff();
				}

				JJS schemaNode = await FindSchemaNode(path);
				await n(schemaNode.U, UnescapeEdgeWhitespace(element.fT()));
			} else {
				for (int i = 0; i < element.fJ(); i++) {
					oJ child = element.Bl(i);
					await LoadXmlNode(child);
				}
			}
        }

        private async Task ReadJson()
        {
            CM reader = new CM(null, biz);

			if (!JqY.bL(i())) {
				reader.B(i());
			} else {
				reader.R(((JJx)this).n());
			}

			await reader.U("StringProcessingOptions=3");
			reader.Y(true);
			await reader.q();
			reader.a("/json");
			// Loading starts from the first entry under /json.
			await LoadJsonNode(reader.a().cE(0));
			await j();
        }

        private async Task LoadJsonNode(Cg node)
        {
            Cg id = node.ci("ID");
			// An entry without an ID or a Value stops the load with error 202.
			if (id == null) throw new Jqo(202, "Invalid json");
			Cg value = node.ci("Value");
			if (value == null) throw new Jqo(202, "Invalid json");

			if (value.L() == 0) {
				Joi path = new Joi();
				Cg current = node;
				while (current != null && current.a() != null)
				{
					path.j(current.ci("ID").JJ(), 0);
					// Each step makes two a() hops, matching the entry, Value container, parent
					// entry nesting that WriteJson writes. The walk ends at the entry whose a() is
					// null.
					current = current.a().a();
				}

				JJS schemaNode = await FindSchemaNode(path);
				await n(schemaNode.U, value.JJ());
			} else {
				for (int i = 0; i < value.D(); i++) {
					Cg child = value.cE(i);
					await LoadJsonNode(child);
				}
			}
        }

        private async Task<JJS> FindSchemaNode(Joi names)
        {
			// names[0] must resolve through E. Each later name is matched by U against the current
			// node's children, scanned from l along v links, with the first match winning. Any
			// name that does not match raises error 202.
			if (names.Count == 0) throw new Jqo(202, "Invalid names");

			string rootName = (string)names[0];
			JJS node = await E(rootName);

			if (node == null) {
				throw new Jqo(202, "Unknown scheme: " + rootName);
			}

			for (int i = 1; i < names.Count; i++) {
				bool found = false;
				JJS child = node.l;
				while (child != null)
				{
					if (child.U.Equals((string)names[i])) {
						found = true;
						node = child;
						break;
					}
					child = child.v;
				}

				if (!found) throw new Jqo(202, "No scheme node matches the name '" + names[i] + "'");
			}

			return node;
        }

        private string EscapeEdgeWhitespace(string text)
        {
            int start = 0;
			// For text made only of blanks, end never moves, so every character counts as leading
			// and all of them are escaped.
			while (start < text.Length && (text[start] == ' ' || text[start] == '\t'))
			{
				start++;
			}

			int end = text.Length - 1;

			while (end > start && (text[end] == ' ' || text[end] == '\t'))
			{
				end--;
			}

			string leading = (start == 0) ? "" : JqY.UO(text, 0, start);
			string trailing = (end == (text.Length - 1)) ? "" : JqY.KW(text, end + 1);

			string middle = JqY.UO(text, start, (end + 1));
			if (leading.Length > 0) {
				// Edge blanks become character references so they survive the writer and reader.
				// For example, "  ab " becomes "&#032;&#032;ab&#032;".
				leading = leading.Replace(" ", "&#032;");
				leading = leading.Replace("\t", "&#009;");
			}
			if (trailing.Length > 0) {
				trailing = trailing.Replace(" ", "&#032;");
				trailing = trailing.Replace("\t", "&#009;");
			}

			return leading + middle + trailing;
        }

        private string UnescapeEdgeWhitespace(string text)
        {
			// Replaces every occurrence anywhere in the text, not only at the edges.
			text = text.Replace("&#032;", " ");
			text = text.Replace("&#009;", "\t");

			return text;
        }

		/// <summary>
		/// Errors go to the JdS owner when there is one, and are dropped otherwise.
		/// </summary>
		public override void FireError(int code, string description)
		{
			if (this.owner != null)
			{
				this.owner.FireError(code, description);
			}
		}
    }
}
