/*
 * Passes context and state to the base class, then calls Ir(5).
 */
namespace alviVia
{
    internal sealed class JBN : JBJ
    {
        public JBN(object context, object state)
            : base(context, state)
        {
            Ir(5);
        }
    }
}
