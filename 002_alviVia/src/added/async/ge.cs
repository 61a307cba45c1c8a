using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>An Ed25519 point of the async EC engine dr (affine x, y; gC does the arithmetic): a key's or R's point.</summary>
	internal sealed class ge {
		internal BigInteger X = BigInteger.Zero;
		internal BigInteger Y = BigInteger.One;
	}
}
