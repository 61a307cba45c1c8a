/*
 * Parses a message through one shared Bwh reader against a schema tree, then validates the values
 * it parsed. The reader is filled by o. a skips leading whitespace, resolves a schema named by
 * v.M(3) through V, and walks that schema's lines, composites and elements. The line, composite
 * and repeat readers open a reader mark with R and close it with t, rewinding on failure or when
 * an optional part is absent. Parsed values collect as Bwv nodes in yfl and errors as BwN in R,
 * and each node is checked by Validate against yfj's codes. E can later link the flat node list
 * into a tree.
 */
using System;
using System.IO;

namespace alviVia
{
	internal class BwK : egJ, BLf
	{
		/// <summary>
		/// Every parse step shares this reader, so each R must be matched by exactly one t in
		/// reverse order.
		/// </summary>
		protected internal Bwh v = new Bwh();
		protected internal BwS yfj = new BwS();
		protected internal BwY yfk = null;
		/// <summary>
		/// yfl holds parsed nodes in input order and R holds errors; both are cleared at the start
		/// of a and by fh.
		/// </summary>
		protected internal Bha yfl = new Bha();
		protected internal Bha R = new Bha();
		/// <summary>
		/// Set only when the source implements BLf; without it FireResolveSchema does nothing, so a
		/// schema missing from yfj stays unresolved.
		/// </summary>
		private BLf owner = null;

		public BwK(Object source, Object config) : base(config)
		{
			if (source is BLf)
			{
				owner = (BLf)source;
			}
		}

		public string n()
		{
			return this.v.M();
		}

		public void u(string value)
		{
			this.v.t(value);
		}

		public string S()
		{
			return this.v.w();
		}

		public void Y(string value)
		{
			this.v.w(value);
		}

		public Bha g()
		{
			return R;
		}

		public Bha q()
		{
			return yfl;
		}

		/// <summary>
		/// An ewr passes through unchanged; any other failure while loading is wrapped as ewr 1000.
		/// </summary>
		public void D(string path)
		{
			try
			{
				yfj.S(path);
			}
			catch (ewr ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new ewr(1000, ewr.n(ex));
			}
		}

		/// <summary>
		/// yfj.S() drops the schemas and codes as well, so files must be loaded again through D
		/// before the next parse.
		/// </summary>
		public virtual void fh()
		{
			R.Clear();
			yfl.Clear();
			this.v.Ud();
			yfj.S();
			yfk = null;
		}

		public void o(BSi stream)
		{
			this.v.H(stream);
		}

		/// <summary>
		/// Validation runs only if parsing succeeded, and then over every node with all rule kinds,
		/// each failing node adding one error.
		/// </summary>
		public void a()
		{
			yfl.Clear();
			R.Clear();
			this.v.q();
			string tag = this.v.M(3);
			BwY schema = V(tag);
			if (schema == null)
			{
				// Thrown when neither the store nor the owner supplies the schema.
				throw new ewr(1001, "Can not find schema \"" + tag + "\".");
			}
			yfk = schema;
			if (ParseMessage(this.v, schema))
			{
				for (int i = 0; i < yfl.Count; i++)
				{
					BwN error = Validate(yfl, i, yfj.C(), false);
					if (error != null)
						R.Add(error);
				}
			}
		}

		/// <summary>
		/// Builds a tree from yfl. The first node is wrapped in new parents until its schema's W is
		/// null, giving the root, then each adjacent pair of nodes is linked. Needs at least one
		/// parsed node.
		/// </summary>
		protected internal Bwv E()
		{
			Bwv root = (Bwv)yfl[0];
			for (; root.j.W != null; root = CreateParent(root))
			{
			}
			for (int i = 1; i < yfl.Count; i++)
			{
				LinkNodes((Bwv)yfl[i - 1], (Bwv)yfl[i]);
			}
			return root;
		}

		/// <summary>
		/// When previous.j.M(current.j) holds, current goes under previous.x if
		/// current.j.t(previous.j) holds or IsRepeatBoundary finds a boundary. Otherwise current is
		/// wrapped in a parent and linking retries from previous.x. When M fails, S finds the first
		/// differing schemas on both chains; previous climbs through x to the first while current
		/// gains parents up to the second, and the link recurses.
		/// </summary>
		private void LinkNodes(Bwv previous, Bwv current)
		{
			BwY previousSchema = previous.j;
			BwY currentSchema = current.j;
			BwY[] ancestors;
			if (previousSchema.M(currentSchema))
			{
				if (currentSchema.t(previousSchema))
				{
					AttachChild(previous.x, current);
				}
				else
				{
					if (IsRepeatBoundary(previousSchema, currentSchema))
					{
						AttachChild(previous.x, current);
					}
					else
					{
						Bwv parent = CreateParent(current);
						LinkNodes(previous.x, parent);
					}
				}
			}
			else
			{
				ancestors = new BwY[2];
				S(previousSchema, currentSchema, ancestors);
				while (previous.j != ancestors[0])
				{
					previous = previous.x;
				}
				while (current.j != ancestors[1])
				{
					current = CreateParent(current);
				}
				LinkNodes(previous, current);
			}
		}

		/// <summary>
		/// Builds each schema's chain through W, compares the two chains index by index, and stores
		/// the first differing pair, by reference, in result[0] and result[1].
		/// </summary>
		protected internal void S(BwY first, BwY second, BwY[] result)
		{
			Bha firstPath = new Bha();
			Bha secondPath = new Bha();
			for (; first != null; first = first.W)
			{
				firstPath.S(first, 0);
			}
			for (; second != null; second = second.W)
			{
				secondPath.S(second, 0);
			}
			int count = firstPath.Count > secondPath.Count ? secondPath.Count : firstPath.Count;
			int index = 0;
			for (; index < count; index++)
			{
				if (!(firstPath[index] == secondPath[index]))
				{
					break;
				}
			}
			result[0] = (BwY)firstPath[index];
			result[1] = (BwY)secondPath[index];
		}

		/// <summary>
		/// True as soon as node or any E successor has an e whose M does not answer t(target).
		/// </summary>
		private bool IsRepeatBoundary(BwY node, BwY target)
		{
			for (; node != null; node = node.E)
			{
				if (node.e != null && !node.e.M.t(target))
					return true;
			}
			return false;
		}

		private void AttachChild(Bwv parent, Bwv child)
		{
			child.x = parent;
			if (parent.yfs == null)
				parent.yfs = new Bha();
			parent.yfs.Add(child);
		}

		/// <summary>
		/// The new parent copies the child's I, U and b, has an empty value and takes child.j.W as
		/// its schema.
		/// </summary>
		private Bwv CreateParent(Bwv child)
		{
			Bwv parent = new Bwv(child.I, child.U, child.b, "", child.j.W);
			AttachChild(parent, child);
			return parent;
		}

		/// <summary>
		/// On failure only the first recorded error is kept. Leftover input after a successful read
		/// is an error only if no error exists yet, and an IOException from that check is ignored,
		/// leaving the parse successful.
		/// </summary>
		private bool ParseMessage(Bwh reader, BwY schema)
		{
			BwN[] error = new BwN[1];
			if (!ReadLines(reader, schema, yfl, error))
			{
				if (error[0] != null)
					R.Add(error[0]);
				return false;
			}
			try
			{
				if (R.Count == 0 && reader.vA() > 0)
				{
					R.Add(new BwN(reader.g(), reader.V(), reader.X(), "Extra data can not be parsed."));
					return false;
				}
			}
			catch (IOException) { }
			return true;
		}

		/// <summary>
		/// Tries one more occurrence of the schemas from first through last along E. Every one must
		/// succeed and at least one value must result; otherwise the reader rewinds and null is
		/// returned. Errors go to a local array and are discarded.
		/// </summary>
		private Bha ReadElementRepeat(Bwh reader, BwY first, BwY last)
		{
			Bha items = new Bha();
			BwN[] errors = new BwN[1];
			reader.R();
			bool failed = false;
			for (BwY node = first; node != last.E; node = node.E)
			{
				if (!ReadElement(reader, node, items, errors))
				{
					failed = true;
					break;
				}
			}
			if (failed || items.Count == 0)
			{
				reader.t(true);
				return null;
			}
			else
			{
				reader.t(false);
				return items;
			}
		}

		/// <summary>
		/// Same contract as ReadElementRepeat, but through ReadNode so composites can repeat too.
		/// </summary>
		private Bha ReadNodeRepeat(Bwh reader, BwY first, BwY last)
		{
			Bha items = new Bha();
			BwN[] errors = new BwN[1];
			reader.R();
			bool failed = false;
			for (BwY node = first; node != last.E; node = node.E)
			{
				if (!ReadNode(reader, node, items, errors))
				{
					failed = true;
					break;
				}
			}
			if (failed || items.Count == 0)
			{
				reader.t(true);
				return null;
			}
			else
			{
				reader.t(false);
				return items;
			}
		}

		/// <summary>
		/// Lookahead for a follows rule. It moves past the just-read tag and tries each name in
		/// schema.v.Y, resolved through schema.W and then schema.W.W. It matches at the first name
		/// whose read succeeds, yields nodes and passes code-only validation. The reader always
		/// rewinds, so nothing is consumed; an unresolvable name throws ewr 1005.
		/// </summary>
		private bool FollowsMatch(Bwh reader, BwY schema, int length)
		{
			reader.R();
			reader.i(length);
			bool matched = false;
			string[] follows = schema.v.Y;
			for (int i = 0; !matched && i < follows.Length; i++)
			{
				string name = follows[i];
				BwY target = schema.W.S(name);
				if (target == null && schema.W.W != null)
					target = schema.W.W.S(name);
				if (target == null)
					throw new ewr(1005, "Faild to find the follows(\"" + name + "\") schema for the element \"" + schema.B + "\"");
				Bha items = new Bha();
				BwN[] errors = new BwN[1];
				bool ok = ReadNode(reader, target, items, errors);
				if (ok)
				{
					for (int j = 0; j < items.Count; j++)
					{
						if (Validate(items, j, yfj.C(), true) != null)
						{
							ok = false;
							break;
						}
					}
				}
				matched = ok && items.Count > 0 && errors[0] == null;
			}
			reader.t(true);
			return matched;
		}

		/// <summary>
		/// Inner lines other than last expand their own repeats recursively, so nested repeat
		/// groups come back as one flat list.
		/// </summary>
		private Bha ReadLineRepeat(Bwh reader, BwY first, BwY last)
		{
			Bha items = new Bha();
			BwN[] errors = new BwN[1];
			reader.R();
			bool failed = false;
			for (BwY line = first; line != last.E; line = line.E)
			{
				if (!ReadLine(reader, line, items, errors))
				{
					failed = true;
					break;
				}
				if (line != last && line.e != null)
				{
					// Count starts at 1 because one occurrence was just read; with e.c of 3, at
					// most two more are tried, stopping at the first that fails.
					for (int count = 1; count < line.e.c; count++)
					{
						Bha repeated = ReadLineRepeat(reader, line.e.M, line);
						if (repeated == null)
						{
							break;
						}
						for (int i = 0; i < repeated.Count; i++)
							items.Add(repeated[i]);
					}
				}
			}
			if (failed || items.Count == 0)
			{
				reader.t(true);
				return null;
			}
			else
			{
				reader.t(false);
				return items;
			}
		}

		/// <summary>
		/// Lines are read in order from schema.O along E. The first failing line stops the parse
		/// with false, and nodes already added stay in items.
		/// </summary>
		private bool ReadLines(Bwh reader, BwY schema, Bha items, BwN[] errors)
		{
			for (BwY line = schema.O; line != null; line = line.E)
			{
				if (ReadLine(reader, line, items, errors))
				{
					if (line.e != null)
					{
						for (int count = 1; count < line.e.c; count++)
						{
							Bha repeated = ReadLineRepeat(reader, line.e.M, line);
							if (repeated == null)
							{
								break;
							}
							for (int i = 0; i < repeated.Count; i++)
								items.Add(repeated[i]);
						}
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A failing child leaves the line treated as absent, with the reader rewound and its nodes
		/// removed, only when line.t() holds and the line's first node is not its three-capital
		/// tag. Once the tag matched, any later failure fails the line.
		/// </summary>
		private bool ReadLine(Bwh reader, BwY line, Bha items, BwN[] errors)
		{
			reader.R();
			int start = items.Count;
			for (BwY child = line.O; child != null; child = child.E)
			{
				if (ReadNode(reader, child, items, errors))
				{
					if (child.e != null)
					{
						for (int count = 1; count < child.e.c; count++)
						{
							Bha repeated = ReadNodeRepeat(reader, child.e.M, child);
							if (repeated == null)
							{
								break;
							}
							for (int i = 0; i < repeated.Count; i++)
								items.Add(repeated[i]);
						}
					}
				}
				else
				{
					Bwv first = items.Count > start ? (Bwv)items[start] : null;
					if (line.t() && !IsLineTag(first))
					{
						reader.t(true);
						for (int i = items.Count - 1; i >= start; i--)
							items.RemoveAt(i);
						return true;
					}
					else
					{
						reader.t(false);
						return false;
					}
				}
			}
			reader.t(false);
			return true;
		}

		/// <summary>
		/// Matches either a fixed tag p literally or the format yfq, first over format.U characters
		/// and then over each alternative's own width. An empty result is a failure unless
		/// schema.t() holds. A value is stored with the reader position from before it and only
		/// then consumed, and no mark is set here, so callers do the rewinding.
		/// </summary>
		private bool ReadElement(Bwh reader, BwY schema, Bha items, BwN[] errors)
		{
			string value = "";
			if (schema.p != "")
			{
				value = ReadTag(reader, schema.p);
				if (value != "" && schema.t() && schema.v != null && schema.v.Y != null)
				{
					// An optional tag whose follows rule does not match counts as absent: true is
					// returned with no node added and the tag not consumed.
					if (!FollowsMatch(reader, schema, value.Length))
						return true;
				}
			}
			else if (schema.yfq != null)
			{
				BwC format = schema.yfq;
				if (value.Length == 0)
				{
					string text = reader.M(format.U);
					value = format.X(text);
				}
				if (format.W != null && value.Length == 0)
				{
					for (int i = 0; i < format.W.Count && value.Length == 0; i++)
					{
						string alternative = reader.M(((BwC)format.W[i]).U);
						value = ((BwC)format.W[i]).X(alternative);
					}
				}
			}
			if (value.Length == 0 && !schema.t())
			{
				if (errors != null && errors.Length != 0)
				{
					errors[0] = new BwN(reader.g(), reader.V(), reader.X(), "Failed to read element \"" + schema.B + "\"");
				}
				return false;
			}
			else
			{
				if (value.Length > 0 && items != null)
				{
					items.Add(new Bwv(reader.g(), reader.V(), reader.X(), value, schema));
					reader.i(value.Length);
				}
				return true;
			}
		}

		private bool ReadComposite(Bwh reader, BwY schema, Bha items, BwN[] errors)
		{
			reader.R();
			int start = items.Count;
			for (BwY child = schema.O; child != null; child = child.E)
			{
				if (ReadElement(reader, child, items, errors))
				{
					if (child.e != null)
					{
						for (int count = 1; count < child.e.c; count++)
						{
							Bha repeated = ReadElementRepeat(reader, child.e.M, child);
							if (repeated == null)
							{
								break;
							}
							for (int i = 0; i < repeated.Count; i++)
								items.Add(repeated[i]);
						}
					}
				}
				else
				{
					if (schema.t())
					{
						reader.t(true);
						for (int i = items.Count - 1; i >= start; i--)
							items.RemoveAt(i);
						return true;
					}
					else
					{
						reader.t(false);
						return false;
					}
				}
			}
			reader.t(false);
			return true;
		}

		/// <summary>
		/// Dispatches on schema.w(): ReadComposite when true, ReadElement otherwise.
		/// </summary>
		private bool ReadNode(Bwh reader, BwY schema, Bha items, BwN[] errors)
		{
			if (schema.w())
			{
				return ReadComposite(reader, schema, items, errors);
			}
			else
			{
				return ReadElement(reader, schema, items, errors);
			}
		}

		/// <summary>
		/// True only for a value of exactly three characters 'A'–'Z' that equals its schema's p, as
		/// a tag element's value does.
		/// </summary>
		private bool IsLineTag(Bwv node)
		{
			if (node == null) return false;
			if (node.yfr.Length != 3) return false;
			if (!node.j.p.Equals(node.yfr)) return false;
			for (int i = 0; i < node.yfr.Length; i++)
			{
				char ch = node.yfr[i];
				if (ch < 'A' || ch > 'Z') return false;
			}
			return true;
		}

		private string ReadTag(Bwh reader, string tag)
		{
			string text = reader.M(tag.Length);
			if (tag.Equals(text))
			{
				return tag;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Returns the first failed rule as an error, or null. A codes rule decides alone: it fails
		/// when codes.V rejects the value, otherwise codes.g is stored in node.f; with no codes
		/// table it passes. codesOnly, used by FollowsMatch, skips every other rule.
		/// </summary>
		private BwN Validate(Bha items, int index, Bwq codes, bool codesOnly)
		{
			Bwv node = (Bwv)items[index];
			Bwf rule = node.j.v;
			string prefix = "[" + node.j.B + "] ";
			if (rule == null)
				return null;
			if (rule.A != null)
			{
				if (codes != null && !codes.V(rule.A, node.yfr))
				{
					return new BwN(node.I, node.U, node.b, prefix + "Invalid value \"" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
				}
				else
				{
					if (codes != null)
						node.f = codes.g(rule.A, node.yfr);
					return null;
				}
			}
			if (codesOnly)
				return null;
			if (rule.h != null)
			{
				try
				{
					// A value that does not parse is ignored rather than rejected; with h {1, 99},
					// '120' fails but 'AB' passes.
					long number = long.Parse(node.yfr);
					if (number < rule.h[0] || number > rule.h[1])
					{
						return new BwN(node.I, node.U, node.b, prefix + "Invalid value \"" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
					}
				}
				catch (Exception) { }
			}
			if (rule.e != null)
			{
				try
				{
					double number = double.Parse(node.yfr);
					// Written as negated comparisons so that a parsed NaN also fails.
					if (!(number >= rule.e[0]) || !(number <= rule.e[1]))
					{
						return new BwN(node.I, node.U, node.b, prefix + "Invalid value \"" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
					}
				}
				catch (Exception) { }
			}
			if (rule.Y != null)
			{
				// The node after this one must exist, and its schema name B must start with an
				// entry of Y.
				if (index == items.Count - 1)
				{
					return new BwN(node.I, node.U, node.b, "The following element is missing for \"[" + node.j.B + "]" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
				}
				Bwv next = (Bwv)items[index + 1];
				if (!rule.n(next.j.B))
					return new BwN(node.I, node.U, node.b, "The following element is missing for \"[" + node.j.B + "]" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
			}
			if (rule.R != null)
			{
				bool found = false;
				// Scans earlier nodes nearest first; rule.g is checked before rule.M, so a
				// stopping node ends the search unfound even if it would also match.
				for (int i = index - 1; i >= 0; i--)
				{
					Bwv previous = (Bwv)items[i];
					if (rule.g(previous.j.B))
					{
						break;
					}
					if (rule.M(previous.j.B))
					{
						found = true;
						break;
					}
				}
				if (!found)
					return new BwN(node.I, node.U, node.b, "The leading element is missing for \"[" + node.j.B + "]" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
			}
			// Needs some earlier node whose n() equals G[0] and Y() equals G[1]; X below is the
			// reverse, where any such earlier node is an error.
			if (rule.G != null)
			{
				bool required = false;
				for (int i = index - 1; i >= 0; i--)
				{
					Bwv previous = (Bwv)items[i];
					if (previous.n().Equals(rule.G[0]) && previous.Y().Equals(rule.G[1]))
					{
						required = true;
						break;
					}
				}
				if (!required)
					return new BwN(node.I, node.U, node.b, "The required element is missing for \"[" + node.j.B + "]" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
			}
			if (rule.X != null)
			{
				bool prevented = false;
				for (int i = index - 1; i >= 0; i--)
				{
					Bwv previous = (Bwv)items[i];
					if (previous.n().Equals(rule.X[0]) && previous.Y().Equals(rule.X[1]))
					{
						prevented = true;
						break;
					}
				}
				if (prevented)
					return new BwN(node.I, node.U, node.b, "The prevent element appears for \"[" + node.j.B + "]" + node.yfr + "\", validator=\"" + node.j.v.B + "\".");
			}
			return null;
		}

		/// <summary>
		/// If the schema is not in yfj, the owner is asked with the message version and the store
		/// is queried again, so the owner must load it through D; null means still unknown.
		/// </summary>
		protected internal BwY V(string tag)
		{
			BwY schema = yfj.i(tag);
			if (schema == null)
			{
				FireResolveSchema(tag, ReadMessageVersion());
			}
			schema = yfj.i(tag);
			return schema;
		}

		/// <summary>
		/// Keeps the text from v.C('\n') up to the first CRLF; without CRLF it reports error 1004
		/// and returns empty. The version is the trimmed text after the first '/', or empty when
		/// there is none.
		/// </summary>
		private string ReadMessageVersion()
		{
			string line = this.v.C('\n');
			int index = line.IndexOf("\r\n", StringComparison.Ordinal);
			if (index < 0)
			{
				FireError(1004, "Failed to parse the message version");
				return "";
			}
			else
			{
				line = ewa.Bl(line, 0, index);
				if (!line.Contains("/"))
					return "";
				index = line.IndexOf("/", StringComparison.Ordinal);
				return ewa.UM(line, index + 1).Trim();
			}
		}

		public void FireResolveSchema(string name, string version)
		{
			if (owner != null)
			{
				owner.FireResolveSchema(name, version);
			}
		}

		/// <summary>
		/// Only CloseStreamAfterProcessing is handled here: when setting.Or() is true the result is
		/// v.B() as text, otherwise v.o receives setting.Op() and an empty string is returned.
		/// </summary>
		protected internal override string TO(ewq setting)
		{
			if (setting.S("CloseStreamAfterProcessing"))
			{
				if (setting.Or())
				{
					return this.v.B().ToString();
				}
				else
				{
					this.v.o(setting.Op());
				}
			}
			else
			{
				return base.TO(setting);
			}
			return "";
		}
	}
}
