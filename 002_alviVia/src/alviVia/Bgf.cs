/*
 * Bgx subclass whose constructor passes owner and context to the base, then calls xI(5).
 */
namespace alviVia;
using nsoftware.IPWorksEDI;
internal sealed class Bgf : Bgx
{
	public Bgf(object owner, object context) : base(owner, context)
	{
		xI(5);
	}
}
