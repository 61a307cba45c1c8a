using System.Security.Cryptography;

namespace alviVia {
	/// <summary>SHA-512 of the FIPS crypto provider (dN), which the SSH transport knows its hash by.</summary>
	internal sealed class Lq : SHA512Managed {
	}
}
