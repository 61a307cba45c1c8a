using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>An Ed448 point of the async EC engine dr kept to be added (affine x, y; gC does the arithmetic).</summary>
	internal sealed class gi {
		internal BigInteger X = BigInteger.Zero;
		internal BigInteger Y = BigInteger.One;
	}
}
