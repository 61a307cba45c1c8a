namespace alviVia {
	/// <summary>
	/// The hash the async EC engine dr signs and verifies whole data with before ECDSA (j, J): SHA-256,
	/// the default hash of .NET's ECDSA.
	/// </summary>
	internal sealed class LN : System.Security.Cryptography.SHA256Managed {
	}
}
