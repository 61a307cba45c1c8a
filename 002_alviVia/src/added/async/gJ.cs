using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>An Ed25519 point of the async EC engine dr (affine x, y; gC does the arithmetic): the sum a verification compares.</summary>
	internal sealed class gJ {
		internal BigInteger X = BigInteger.Zero;
		internal BigInteger Y = BigInteger.One;
	}
}
