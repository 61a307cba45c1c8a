using System;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// A node of a sync Cargo-IMP message schema: the message itself (the root, named by the
    /// message identifier, e.g. "FWB"), its lines ("AWB"), their elements ("AWB.1") and the
    /// components of composite elements ("AWB.1.2"). A node has a name (B), a description (yft),
    /// and either children (O first, E next, W parent) or a way to read its value: the literal text
    /// it always has (p: a tag such as "FWB", a separator "/" or the line end "\r\n") or a format
    /// (yfq, BwC). A node may end a repeated range (e, Bwu: the range from e.M up to this node
    /// repeats), carry a validation rule (v, Bwf) and be optional (t()). BwS loads schemas through
    /// n(path), in the layout the async twin (JJS) reads too; the reader (BwK) parses against them
    /// and the writer (Bwr) walks them to fill in what a message needs between the values it is given.
    /// </summary>
    internal sealed class BwY
    {
        public string B = "";
        public string yft = "";
        public string p = "";
        public BwC yfq = null;
        public Bwf v = null;
        public Bwu e = null;
        public BwY W = null;
        public BwY O = null;
        public BwY E = null;
        private bool optional = false;

        private BwY()
        {
        }

        /// <summary>Whether the node may be left out: marked optional, or its format takes an empty value.</summary>
        public bool t()
        {
            return optional || (yfq != null && yfq.k());
        }

        /// <summary>Whether the node has children (a message, a line or a composite element).</summary>
        public bool w()
        {
            return O != null;
        }

        /// <summary>Whether the two nodes hang under the same parent.</summary>
        public bool M(BwY other)
        {
            return W == other.W;
        }

        /// <summary>Whether this node comes after other under their parent.</summary>
        public bool t(BwY other)
        {
            for (BwY node = other.E; node != null; node = node.E)
            {
                if (node == this)
                    return true;
            }
            return false;
        }

        /// <summary>Whether this node lies below ancestor.</summary>
        public bool g(BwY ancestor)
        {
            for (BwY node = W; node != null; node = node.W)
            {
                if (node == ancestor)
                    return true;
            }
            return false;
        }

        /// <summary>The level: 0 for the message, 1 for a line, 2 for an element, 3 for a component.</summary>
        public int X()
        {
            int level = 0;
            for (BwY node = W; node != null; node = node.W)
                level++;
            return level;
        }

        /// <summary>The child with this name (null when there is none).</summary>
        public BwY S(string name)
        {
            for (BwY child = O; child != null; child = child.E)
            {
                if (child.B.Equals(name))
                    return child;
            }
            return null;
        }

        /// <summary>The node with this name anywhere below this one, depth first (null when there is none).</summary>
        public BwY Y(string name)
        {
            for (BwY child = O; child != null; child = child.E)
            {
                if (child.B.Equals(name))
                    return child;
                BwY found = child.Y(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Compares two dotted names part by part, numbers by their value ("2.10" after "2.9"), other
        /// parts by their text; a name that is the start of the other comes first.
        /// </summary>
        public static int j(string first, string second)
        {
            string[] a = ewa.M(first, ".", true, false);
            string[] b = ewa.M(second, ".", true, false);
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                long x, y;
                int result = long.TryParse(a[i], out x) && long.TryParse(b[i], out y) ? x.CompareTo(y) : string.CompareOrdinal(a[i], b[i]);
                if (result != 0)
                    return result;
            }
            return a.Length.CompareTo(b.Length);
        }

        /// <summary>
        /// Loads a schema file: a JSON object whose one member is named by the message and holds the
        /// root node. A node is an object with the members "name" (below the root), "description",
        /// "tag", "format" (BwC), "validator" (Bwf), "repeat" (Bwu), "optional" and "elements" (its
        /// children, in order); other members are ignored. A top level without a member leaves the
        /// name "json", which BwS refuses.
        /// </summary>
        public static BwY n(string path)
        {
            exh parser = new exh(null, new object());
            parser.B(true);
            parser.H(true);
            parser.w(true);
            parser.RG(File.ReadAllText(path));
            exK json = parser.RR("/json");
            if (json == null)
                throw new ewr(1000, "Invalid schema file \"" + path + "\".");
            exK top = json.R() ?? json;
            return Build(top, top.B(), null);
        }

        /// <summary>Builds the node a JSON object describes, and its children, under parent.</summary>
        private static BwY Build(exK json, string name, BwY parent)
        {
            BwY node = new BwY();
            node.B = name;
            node.W = parent;
            BwY last = null;
            for (exK member = json.R(); member != null; member = member.V())
            {
                string value = member.GG();
                switch (member.B())
                {
                    case "description": node.yft = value; break;
                    case "tag": node.p = value; break;
                    case "format": node.yfq = BwC.E(value); break;
                    case "validator": node.v = Bwf.F(value); break;
                    case "repeat": node.e = Bwu.n(value); break;
                    case "optional": node.optional = value == "true"; break;
                    case "elements":
                        for (exK item = member.R(); item != null; item = item.V())
                        {
                            BwY child = Build(item, Text(item, "name"), node);
                            if (last == null)
                                node.O = child;
                            else
                                last.E = child;
                            last = child;
                        }
                        break;
                }
            }
            // A repeat names the first node of its range: a sibling at or before the node.
            for (BwY child = node.O; child != null; child = child.E)
            {
                if (child.e == null)
                    continue;
                child.e.M = node.S(child.e.yfo);
                if (child.e.M == null || !(child.e.M == child || child.t(child.e.M)))
                    throw new ewr(1000, "Invalid repeat string \"" + child.e.yfp + "\".");
            }
            return node;
        }

        private static string Text(exK json, string key)
        {
            for (exK member = json.R(); member != null; member = member.V())
            {
                if (member.B() == key)
                    return member.GG();
            }
            return "";
        }
    }
}
