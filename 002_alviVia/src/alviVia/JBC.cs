/*
 * Models a loop item whose text comes from its first nested entry, and which serializes as a
 * "loop" element carrying its name, minOccurs from g() and maxOccurs from M().
 */
namespace alviVia
{
    internal sealed class JBC : Jth
    {
        public JBC()
        {
            n(3);
            S("*");
        }

        /// <summary>
        /// Uses the entry at 0 when nA(0) holds, otherwise the first Y entry, and otherwise an
        /// empty string.
        /// </summary>
        public override string es()
        {
            if (nA(0))
            {
                return nn(0).es();
            }
            else if (Y() > 0)
            {
                return Y(0).es();
            }
            else
                return "";
        }

        public override string ToString()
        {
            return "{ " + es() + "[" + this.g().ToString() + "," + this.M().ToString() + "] }";
        }

        public override oJ ec()
        {
            Joi attributes = new Joi();
            attributes.Add(JPi.X("name", S()));
            attributes.Add(JPi.P("minOccurs", this.g()));
            attributes.Add(JPi.P("maxOccurs", this.M()));
            oJ element = JPi.n("loop", attributes, "");
            nS(element);
            return element;
        }
    }
}
