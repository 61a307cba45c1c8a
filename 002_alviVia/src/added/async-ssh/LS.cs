using System.Security.Cryptography;

namespace alviVia {
	/// <summary>SHA-384 of the FIPS crypto provider (dN), which the SSH transport knows its hash by.</summary>
	internal sealed class LS : SHA384Managed {
	}
}
