using System.Security.Cryptography;

namespace alviVia {
	/// <summary>SHA-256 of the FIPS crypto provider (dN), which the SSH transport knows its hash by.</summary>
	internal sealed class Lh : SHA256Managed {
	}
}
