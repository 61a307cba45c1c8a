/*
 * Bgw subclass whose constructor passes owner and context to the base, then calls xI(5).
 */
namespace alviVia;
using nsoftware.IPWorksEDI;
internal sealed class BgC : Bgw
{
	public BgC(object owner, object context) : base(owner, context)
	{
		xI(5);
	}
}
