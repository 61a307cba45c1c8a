/*
 * Bgw variant whose constructor only passes 4 to xI.
 */
namespace alviVia {
	internal sealed class BxN : Bgw
	{

    public BxN(object docBag, object outBag) : base(docBag, outBag) {
        xI(4);
    }
  }
}
