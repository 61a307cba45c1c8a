/*
 * Writes values for named simple elements of a schema and fills in the elements that must come
 * between them. The first call to n loads the schema named by its value, and that same value is
 * then written for the named element. Each n call collects the required elements from the current
 * element to the named one and writes their defaults (hsd), then the value, adding a JJY for every
 * write to hqd. j writes whatever is still required, finishes the output through QN and clears the
 * schema. Bytes go through the JJo l, which enforces the limits, and then to the owner.
 */
using a;
using System;
namespace alviVia
{
	internal class JJq : JJx
	{
		/// <summary>
		/// Its counters give each JJY its line, column and position.
		/// </summary>
		protected internal JJo l = new JJo();
		/// <summary>
		/// This is the element last written, and path collection starts from it.
		/// </summary>
		private JJS currentElement = null;
		/// <summary>
		/// Holds the name given to the running n call; AddRequired checks it against R.S.
		/// </summary>
		private string currentName = "";
		private Jdu owner = null;

		public JJq(
            object component,
            object context
		) : base(component, context)
		{
			if (component is Jdu)
			{
				owner = (Jdu)component;
			}
		}

		public bool B()
		{
			return l.B();
		}

		public void E(
			bool enabled
			)
		{
			l.S(enabled);
		}

		public string o()
		{
			// The cast to we calls the base class's M, not JJo.M, which returns the byte count.
			return JqY.Uv(((we)l).M());
		}

		public void P(
			string text
			)
		{
			l.i(JqY.Up(text));
		}

		public string V()
		{
			return l.w();
		}

		public void j(
			string text
			)
		{
			l.E(text);
		}

		/// <summary>
		/// Resets the counters and the current element but keeps the loaded schema v.
		/// </summary>
		public override async System.Threading.Tasks.Task yQ() // throws Jqo
		{
			await (base.yQ());
			l.Qm();
			currentElement = null;
		}

		public override void yK()
		{
			base.yK();
			l.Qm();
			currentElement = null;
		}

		public async System.Threading.Tasks.Task n(
            string name,
            string value
			) // throws Jqo
		{
			currentName = name;
			// After j has cleared v, the next call loads the schema again from its value.
			if (this.v == null)
			{
				string schemaName = value;
				this.v = await (E(schemaName));
				if (this.v == null)
					throw new Jqo(1001, "Can not find schema \"" + schemaName + "\".");
				this.currentElement = this.v;
			}

			if (this.currentElement == null)
				this.currentElement = this.v;
			JJS element = this.v.H(name);
			if (element == null)
				throw new Jqo(1005, "Can not find element \"" + name + "\" in the schema file \"" + this.v.U + "\"");
			if (element.w())
				throw new Jqo(1005, "The element \"" + name + "\" is not a simple element");
			Joi required = new Joi();
			// Naming the current element again moves on to the element after it. If that element
			// differs, it and the elements from it back to the named element become required.
			if (element == this.currentElement)
			{
				JJS next = NextElement(this.currentElement, element);
				if (next != element)
				{
					AddRequired(next, required);
					CollectPath(next, element, required);
				}
			}
			else
			{
				CollectPath(this.currentElement, element, required);
			}

			for (int index = 0; index < required.Count; index++)
			{
				JJS child;
				child = (JJS)required[index];
				// A required element without a default can't be filled in, so writing stops with
				// 1006.
				if (child.hsd.Length == 0)
					throw new Jqo(1006, "The element \"" + child.U + "\" is missing.");
				JJY item;
				// The counters are read before the text is written, so the item records where its
				// text begins.
				item = new JJY(l.Y(), l.H(), l.M(), child.hsd, child);
				await (WriteText(item.r));
				hqd.Add(item);
			}

			JJY current = new JJY(l.Y(), l.H(), l.M(), value, element);
			hqd.Add(current);
			await (WriteText(value));
			this.currentElement = element;
		}

		/// <summary>
		/// Needs an earlier n call. An error from l.QN is reported through FireError as 304 rather
		/// than thrown, and the state is reset either way.
		/// </summary>
		public async System.Threading.Tasks.Task j() // throws Jqo
		{
			currentName = "";
			if (this.v == null || this.currentElement == null)
			{
				throw new Jqo(1001, "Please invoke 'Write' method first.");
			}

			Joi remaining = new Joi();
			CollectRemaining(this.currentElement, remaining);
			for (int index = 0; index < remaining.Count; index++)
			{
				JJS child;
				child = (JJS)remaining[index];
				if (child.hsd.Length == 0)
					throw new Jqo(1006, "The element \"" + child.U + "\" is missing.");
				JJY item;
				item = new JJY(l.Y(), l.H(), l.M(), child.hsd, child);
				await (WriteText(item.r));
				hqd.Add(item);
			}

			try
			{
				l.QN();
			}
			catch (Exception ex)
			{
				FireError(304, Jqo.B(ex));
			}

			ResetState();
		}

		public async System.Threading.Tasks.Task D(
			JaJ source
			) // throws Jqo
		{
			l.n(source);
		}

		/// <summary>
		/// With H() of 1, every sibling after the element along v is added. Otherwise the code
		/// climbs b until H() is 1, adds the path up to that ancestor, and then adds the ancestor's
		/// later siblings.
		/// </summary>
		private void CollectRemaining(
			JJS element,
			Joi list
			)
		{
			if (element.H() == 1)
			{
				for (JJS sibling = element.v; sibling != null; sibling = sibling.v)
					this.AddRequired(sibling, list);
			}
			else
			{
				JJS ancestor = element;
				while (ancestor.H() != 1)
				{
					ancestor = ancestor.b;
				}

				this.CollectPath(element, ancestor, list);
				this.CollectRemaining(ancestor, list);
			}
		}

		/// <summary>
		/// Four cases apply. If to.B(from), it steps to from.l, adds it unless it is to or to.B
		/// still holds, and recurses. If from.B(to), it adds the later siblings and continues from
		/// from.b. If from.V(to), it adds the elements in between, along v when to.F(from) and
		/// otherwise through NextElement. Failing all of these, the path is split.
		/// </summary>
		private void CollectPath(
			JJS from,
			JJS to,
			Joi list
			)
		{
			if (from == to)
				return;
			if (to.B(from))
			{
				from = from.l;
				if (from != to && !to.B(from))
					AddRequired(from, list);
				this.CollectPath(from, to, list);
			}
			else
			{
				if (from.B(to))
				{
					for (JJS sibling = from.v; sibling != null; sibling = sibling.v)
					{
						AddRequired(sibling, list);
					}

					this.CollectPath(from.b, to, list);
				}
				else if (from.V(to))
				{
					if (to.F(from))
					{
						JJS sibling = from.v;
						while (sibling != to)
						{
							AddRequired(sibling, list);
							sibling = sibling.v;
						}
					}
					else
					{
						JJS step = from;
						while (true)
						{
							step = NextElement(step, to);
							if (step == to)
								break;
							AddRequired(step, list);
						}
					}
				}
				else
				{
					JJS[] bounds;
					bounds = new JJS[2];
					// M fills bounds with two elements, and the path is built as three segments:
					// from to bounds[0], bounds[0] to bounds[1], and bounds[1] to to.
					this.M(from, to, bounds);
					this.CollectPath(from, bounds[0], list);
					this.CollectPath(bounds[0], bounds[1], list);
					this.CollectPath(bounds[1], to, list);
				}
			}
		}

		/// <summary>
		/// Prefers I.a unless I.a.F(to), then v. At the end of a chain it goes back to the first
		/// child l of a looping parent b; otherwise it throws 1006.
		/// </summary>
		private JJS NextElement(
			JJS from,
			JJS to
			)
		{
			JJS next = from;
			if (next.I != null && !next.I.a.F(to))
				next = next.I.a;
			else
				next = next.v;
			if (next == null)
			{
				if (from.b != null && this.IsLoop(from.b))
				{
					next = from.b.l;
				}
				else
				{
					throw new Jqo(1006, "Can not find a valid path from \"" + from.U + "\" to \"" + to.U + "\".");
				}
			}
			return next;
		}

		/// <summary>
		/// Follows v and I.a links only through elements where t() holds or that are the element
		/// itself, growing the set until nothing new is added. For example, with element E whose v
		/// is O, where O.t() holds and O.I.a is E, the set grows {O} → {O, E}, so the result is
		/// true.
		/// </summary>
		private bool IsLoop(
			JJS element
			)
		{
			Joi reached = new Joi();
			if (element.v != null && (element.v.t() || element.v == element))
			{
				reached.Add(element.v);
			}

			if (element.I != null && element.I.a != null)
			{
				if (element.I.a.t() || element.I.a == element)
				{
					reached.Add(element.I.a);
				}
			}

			while (true)
			{
				int count = reached.Count;
				if (reached.Contains(element))
					return true;
				for (int index = 0; index < count; index++)
				{
					JJS item = (JJS)reached[index];
					if (item.v != null && (item.v.t() || item.v == element))
					{
						if (!reached.Contains(item.v))
						{
							reached.Add(item.v);
						}
					}

					if (item.I != null && item.I.a != null)
					{
						if (item.I.a.t() || item.I.a == element)
						{
							if (!reached.Contains(item.I.a))
							{
								reached.Add(item.I.a);
							}
						}
					}
				}

				if (reached.Count == count)
				{
					break;
				}
			}

			return false;
		}

		/// <summary>
		/// An element with t() is skipped unless R.S matches the current name or the hqd scan finds
		/// an R.g match. An element with w() is expanded into its children along l, and any other
		/// element is added.
		/// </summary>
		private void AddRequired(
			JJS element,
			Joi list
			)
		{
			if (element.t())
			{
				bool skip = true;
				if (element.R != null && element.R.S(currentName))
					skip = false;
				if (element.R != null && element.R.t != null)
				{
					// Scans the written items newest first. An R.M match ends the scan and leaves
					// the element skipped; an R.g match found earlier makes it required.
					for (int index = hqd.Count - 1; index >= 0; index--)
					{
						JJY written = (JJY)hqd[index];
						if (element.R.M(written.v.U))
						{
							break;
						}
						else if (element.R.g(written.v.U))
						{
							skip = false;
							break;
						}
					}
				}
				if (skip)
					return;
			}
			if (element.w())
			{
				for (JJS child = element.l; child != null; child = child.v)
				{
					AddRequired(child, list);
				}
			}
			else
			{
				list.Add(element);
			}
		}

		private void ResetState()
		{
			v = null;
			currentElement = null;
		}

		/// <summary>
		/// Every failure, including JJo's 1003 limit errors, is rethrown as Jqo 304. Bytes reach
		/// the owner only after l accepted them.
		/// </summary>
		private async System.Threading.Tasks.Task WriteText(
			string text
			) // throws Jqo
		{
			byte[] data = JqY.Up(text);
			try
			{
				await (l.Y(data));
			}
			catch (Exception ex)
			{
				throw new Jqo(304, Jqo.B(ex));
			}
			M(data);
		}

		public override void FireError(
			int code,
			string message
			)
		{
			if (owner != null)
			{
				owner.FireError(code, message);
			}
		}

		/// <summary>
		/// Without a Jdu owner the bytes are not forwarded.
		/// </summary>
		public void M(
			byte[] data
			)
		{
			if (owner != null)
			{
				owner.FireOutput(data);
			}
		}
    }
}
