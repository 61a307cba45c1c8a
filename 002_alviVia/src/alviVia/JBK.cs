/*
 * Calls E(4) on construction and again after the base ym() finishes, so that value is reapplied
 * after the base step.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
    internal sealed class JBK : JBM
    {
        public JBK(object context, object state)
            : base(context, state)
        {
            E(4);
        }

        public override async Task ym()
        {
            await base.ym();
            E(4);
        }
    }
}
