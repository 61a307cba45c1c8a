namespace alviVia {
	/// <summary>AsyncCertManagerEngine's chain check on Windows without the native API: D tells whether the certificate is its own issuer (a root), when only the Root store is searched for it.</summary>
	internal sealed partial class AsyncCertManagerEngine {
		private bool D() {
			return cert != null && Na.gX(cert.YE(), cert.YQ());
		}
	}
}
