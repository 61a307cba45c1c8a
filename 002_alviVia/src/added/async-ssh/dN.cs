namespace alviVia {
	/// <summary>The FIPS crypto provider (di.P() while UseFIPSCompliantAPI is set): ciphers and MACs come from dL.F / dL.G, the Diffie-Hellman secret from JP.</summary>
	internal sealed class dN {
	}
}
