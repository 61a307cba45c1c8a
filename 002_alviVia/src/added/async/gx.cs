using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>An Ed448 point of the async EC engine dr that is multiplied and added (affine x, y; gC does the arithmetic).</summary>
	internal sealed class gx {
		internal BigInteger X = BigInteger.Zero;
		internal BigInteger Y = BigInteger.One;
	}
}
