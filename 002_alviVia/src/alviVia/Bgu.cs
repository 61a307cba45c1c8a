/*
 * Bgt subclass that calls S(4) on construction and again after base JW runs.
 */
namespace alviVia;
using nsoftware.IPWorksEDI;
internal sealed class Bgu : Bgt
{
	public Bgu(object owner, object context) : base(owner, context)
	{
		S(4);
	}

	public override void JW()
	{
		base.JW();
		S(4);
	}
}
