/*
 * Relays log calls to a hi target with a [Kerberos] prefix and Kerberos source; once Detach clears
 * the target, later calls are dropped.
 */
namespace alviVia {
internal sealed class KerberosLogger : Cu
{
	private hi logTarget = null;

	public KerberosLogger(object owner, object context, hi target) : base(owner, context)
	{
		this.logTarget = target;
	}

	public override void f(int level, string message, string source)
	{
		if (this.logTarget != null)
		{
			// The caller's source argument is ignored and replaced by Kerberos.
			this.logTarget.cs(level, "[Kerberos] " + message, "Kerberos");
		}
	}

	public override void cb(int direction, string description)
	{
		if (this.logTarget != null)
		{
			this.logTarget.cs(3, "[Kerberos] Direction: " + direction.ToString() + ", Description: " + description, "Kerberos");
		}
	}

	public void Detach()
	{
		this.logTarget = null;
	}
}
}
