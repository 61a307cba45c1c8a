using System;

namespace alviVia
{
    /// <summary>
    /// One value of a sync Cargo-IMP message: its text (yfr), the schema node it was read or written
    /// under (j), where it stands (line I, offset U, position b), the description of its code when a
    /// code list holds it (f), and, once BwK.E() has built the tree, its parent (x) and children
    /// (yfs). BwK makes them as it parses, the writer (Bwr) as it writes, and the public CargoValue
    /// wraps one. Not sealed: CargoValue asks whether it is disposable or describes itself (edg),
    /// which the compiler refuses to ask of a sealed class that is neither.
    /// </summary>
    internal class Bwv
    {
        public BwY j = null;
        public string yfr = "";
        public int I = 0;
        public int U = 0;
        public int b = 0;
        public string f = "";
        public Bwv x = null;
        public Bha yfs = null;

        public Bwv(int line, int offset, int position, string value, BwY schema)
        {
            I = line;
            U = offset;
            b = position;
            yfr = value;
            j = schema;
        }

        /// <summary>The description of the value's schema node.</summary>
        public string a()
        {
            return j.yft;
        }

        /// <summary>
        /// The level from the dotted name: no dot gives 1, "2.1" gives 2, "2.1.1" gives 3. Any other
        /// number of parts throws 1002.
        /// </summary>
        public int o()
        {
            string name = j.B;
            if (!name.Contains("."))
                return 1;
            string[] parts = ewa.M(name, ".", true, false);
            if (parts.Length == 2 || parts.Length == 3)
                return parts.Length;
            throw new ewr(1002, "Failed get the level of the value for \"" + name + "\"");
        }

        public int w()
        {
            return I;
        }

        /// <summary>The name of the value's schema node.</summary>
        public string n()
        {
            return j.B;
        }

        public int S()
        {
            return U;
        }

        public int B()
        {
            return b;
        }

        public string Y()
        {
            return yfr;
        }

        /// <summary>A copy of the value (without its place in the tree).</summary>
        public Bwv R()
        {
            return new Bwv(I, U, b, yfr, j);
        }
    }
}
