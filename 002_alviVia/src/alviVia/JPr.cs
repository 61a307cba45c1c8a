/*
 * Wraps a value in a Cr and produces a non-true Jew.
 */
namespace alviVia
{
    internal sealed class JPr : Cr
    {
        public JPr(object value) : base(null, value)
        {
        }
        protected internal override ue Kf() => new Jew(false, this);
    }
}
