using System;

namespace alviVia
{
    /// <summary>
    /// The engine of the public sync Cargo-IMP writer (Cargowriter), and the base of the translator
    /// (Bwo). Values are written by the name of their schema node (B); the first value of a message
    /// names its schema. Between two values the writer puts in every node the schema requires on
    /// the way from the one to the other (tags, separators, line ends: the nodes with a literal text
    /// p); a required node without one is an error (1006). Jb finishes the message the same way up
    /// to its end and closes the output. The output goes to a stream, a file or memory (eLx); each
    /// piece is also handed to the owner's Output event. A message holds at most 3500 characters,
    /// a line at most 69 (the line end aside).
    /// </summary>
    internal class Bwr : BwK
    {
        protected internal eLx l = new eLx();
        private BwY currentElement = null;
        private string currentName = "";
        private int lineCount = 0;
        private int columnCount = 0;
        private int charCount = 0;
        private BLo owner = null;

        public Bwr(object source, object config) : base(source, config)
        {
            if (source is BLo)
                owner = (BLo)source;
        }

        public bool fZ()
        {
            return l.w();
        }

        public void a(bool value)
        {
            l.M(value);
        }

        public string Js()
        {
            return ewa.Bg(l.j());
        }

        public void o(string text)
        {
            l.L(ewa.Bh(text));
        }

        public string Jc()
        {
            return l.Y();
        }

        public void w(string fileName)
        {
            l.H(fileName);
        }

        public void n(BSi stream)
        {
            l.g(stream);
        }

        public override void fh()
        {
            base.fh();
            l.UG();
            lineCount = 0;
            columnCount = 0;
            charCount = 0;
            currentElement = null;
        }

        /// <summary>
        /// Writes the value of the named node. On the first call of a message no schema is chosen
        /// yet, so the value (the message identifier) names it.
        /// </summary>
        public void B(string name, string value)
        {
            currentName = name;
            if (yfk == null)
            {
                string schemaName = value;
                yfk = V(schemaName);
                if (yfk == null)
                    throw new ewr(1001, "Can not find schema \"" + schemaName + "\".");
                currentElement = yfk;
            }
            if (currentElement == null)
                currentElement = yfk;
            BwY element = yfk.Y(name);
            if (element == null)
                throw new ewr(1005, "Can not find element \"" + name + "\" in the schema file \"" + yfk.B + "\"");
            if (element.w())
                throw new ewr(1005, "The element \"" + name + "\" is not a simple element");
            Bha required = new Bha();
            // Writing the current node again is a repeat: the way starts at the node after it, so a
            // loop can lead back to it.
            if (element == currentElement)
            {
                BwY next = NextElement(currentElement, element);
                if (next != element)
                {
                    AddRequired(next, required);
                    CollectPath(next, element, required);
                }
            }
            else
            {
                CollectPath(currentElement, element, required);
            }
            WriteRequired(required);
            // The position is taken before the value is written: where it starts.
            Bwv current = new Bwv(lineCount, columnCount, charCount, value, element);
            yfl.Add(current);
            WriteText(value);
            currentElement = element;
        }

        /// <summary>Finishes the message: writes what the schema still requires after the last value, and closes the output.</summary>
        public void Jb()
        {
            currentName = "";
            if (yfk == null || currentElement == null)
                throw new ewr(1001, "Please invoke 'Write' method first.");
            Bha remaining = new Bha();
            CollectRemaining(currentElement, remaining);
            WriteRequired(remaining);
            // A failure to close is reported through the Error event; the next message starts anew either way.
            try
            {
                l.vQ();
            }
            catch (Exception ex)
            {
                FireError(304, ewr.n(ex));
            }
            yfk = null;
            currentElement = null;
        }

        /// <summary>Writes the literal text of each node in the list; a node without one cannot be made up (1006).</summary>
        private void WriteRequired(Bha nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                BwY node = (BwY)nodes[i];
                if (node.p.Length == 0)
                    throw new ewr(1006, "The element \"" + node.B + "\" is missing.");
                Bwv item = new Bwv(lineCount, columnCount, charCount, node.p, node);
                WriteText(item.yfr);
                yfl.Add(item);
            }
        }

        /// <summary>
        /// At level 1 (a line) the lines after it are added. Deeper down, the way is finished up to
        /// the line above, which is then handled the same way.
        /// </summary>
        private void CollectRemaining(BwY element, Bha list)
        {
            if (element.X() == 1)
            {
                for (BwY sibling = element.E; sibling != null; sibling = sibling.E)
                    AddRequired(sibling, list);
            }
            else
            {
                BwY ancestor = element;
                while (ancestor.X() != 1)
                    ancestor = ancestor.W;
                CollectPath(element, ancestor, list);
                CollectRemaining(ancestor, list);
            }
        }

        /// <summary>
        /// Collects, in order, the required nodes between from and to, both left out. Nodes on
        /// different branches are split where their branches part (S) and walked piece by piece.
        /// </summary>
        private void CollectPath(BwY from, BwY to, Bha list)
        {
            if (from == to)
                return;
            if (to.g(from))
            {
                from = from.O;
                if (from != to && !to.g(from))
                    AddRequired(from, list);
                CollectPath(from, to, list);
            }
            else if (from.g(to))
            {
                for (BwY sibling = from.E; sibling != null; sibling = sibling.E)
                    AddRequired(sibling, list);
                CollectPath(from.W, to, list);
            }
            else if (from.M(to))
            {
                if (to.t(from))
                {
                    for (BwY sibling = from.E; sibling != to; sibling = sibling.E)
                        AddRequired(sibling, list);
                }
                else
                {
                    BwY step = from;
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
                BwY[] bounds = new BwY[2];
                S(from, to, bounds);
                CollectPath(from, bounds[0], list);
                CollectPath(bounds[0], bounds[1], list);
                CollectPath(bounds[1], to, list);
            }
        }

        /// <summary>
        /// The node after from on the way to to: the start of from's repeat when that does not lead
        /// past to, else the next node. At the end of a chain under a parent that loops, the way goes
        /// back to the parent's first child; otherwise there is no way (1006).
        /// </summary>
        private BwY NextElement(BwY from, BwY to)
        {
            BwY next = from;
            if (next.e != null && !next.e.M.t(to))
                next = next.e.M;
            else
                next = next.E;
            if (next == null)
            {
                if (from.W != null && IsLoop(from.W))
                    next = from.W.O;
                else
                    throw new ewr(1006, "Can not find a valid path from \"" + from.B + "\" to \"" + to.B + "\".");
            }
            return next;
        }

        /// <summary>
        /// Grows the set of nodes reachable through optional links (next node, start of a repeat)
        /// until it stops changing; reaching the node itself means it loops.
        /// </summary>
        private bool IsLoop(BwY element)
        {
            Bha reached = new Bha();
            if (element.E != null && (element.E.t() || element.E == element))
                reached.Add(element.E);
            if (element.e != null && element.e.M != null && (element.e.M.t() || element.e.M == element))
                reached.Add(element.e.M);
            while (true)
            {
                int count = reached.Count;
                if (reached.Contains(element))
                    return true;
                for (int i = 0; i < count; i++)
                {
                    BwY item = (BwY)reached[i];
                    if (item.E != null && (item.E.t() || item.E == element) && !reached.Contains(item.E))
                        reached.Add(item.E);
                    if (item.e != null && item.e.M != null && (item.e.M.t() || item.e.M == element) && !reached.Contains(item.e.M))
                        reached.Add(item.e.M);
                }
                if (reached.Count == count)
                    break;
            }
            return false;
        }

        /// <summary>
        /// Adds the simple nodes of element that must be written. An optional node is left out
        /// unless its rule's follows names match the node being written, or its leads names match a
        /// value written earlier (searched back until a name before the first leads name).
        /// </summary>
        private void AddRequired(BwY element, Bha list)
        {
            if (element.t())
            {
                bool skip = true;
                if (element.v != null && element.v.n(currentName))
                    skip = false;
                if (element.v != null && element.v.R != null)
                {
                    for (int i = yfl.Count - 1; i >= 0; i--)
                    {
                        Bwv written = (Bwv)yfl[i];
                        if (element.v.g(written.n()))
                            break;
                        if (element.v.M(written.n()))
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
                for (BwY child = element.O; child != null; child = child.E)
                    AddRequired(child, list);
            }
            else
            {
                list.Add(element);
            }
        }

        /// <summary>
        /// Writes text to the output, keeping the line and message limits, then hands it to the
        /// Output event. A failure (the limits included) comes back as 304.
        /// </summary>
        private void WriteText(string text)
        {
            byte[] data = ewa.Bh(text);
            try
            {
                l.WQ(data, 0, data.Length);
                CheckLimits(data);
            }
            catch (Exception ex)
            {
                throw new ewr(304, ewr.n(ex));
            }
            if (owner != null)
                owner.FireOutput(data);
        }

        /// <summary>Counts bytes: only '\n' starts a new line; past 70 on a line ('\r' counted) or 3500 in all is an error (1003).</summary>
        private void CheckLimits(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == '\n')
                {
                    lineCount++;
                    columnCount = 0;
                }
                else
                {
                    columnCount++;
                }
                charCount++;
                if (columnCount > 70)
                    throw new ewr(1003, "Cargo file has the maximum 69 characters per line");
                if (charCount > 3500)
                    throw new ewr(1003, "Cargo file has the maximum 3500 characters per message");
            }
        }

        public override void FireError(int code, string description)
        {
            if (owner != null)
                owner.FireError(code, description);
        }
    }
}
