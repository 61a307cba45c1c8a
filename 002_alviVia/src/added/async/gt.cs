using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>An Ed448 point of the async EC engine dr as encoded and decoded (affine x, y; gC does the arithmetic).</summary>
	internal sealed class gt {
		internal BigInteger X = BigInteger.Zero;
		internal BigInteger Y = BigInteger.One;
	}
}
