/*
 * Abstract JY subtype that passes its owner to the base and requires bZ.
 */
namespace alviVia
{
    internal abstract class Jia : JY
    {
        public Jia(object owner)
            : base(owner)
        {
        }
        public abstract void bZ(string first, string second, string[] rest);
    }
} // alviVia
