/*
 * Runs a JJx for a component; when that component is a JdC, FireError forwards errors to it, and
 * otherwise drops them.
 */
using a;
using System;
namespace alviVia
{
	internal sealed class JJf : JJx
	{
		private JdC owner = null;

		public JJf(
            object component,
            object context
		) : base(component, context)
		{
			if (component is JdC)
			{
				owner = (JdC)component;
			}
		}

		public async System.Threading.Tasks.Task X() // throws Jqo
		{
            await (this.j());
        }

		public Joi P()
		{
			return E();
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
    }
}
