namespace alviVia {
	/// <summary>
	/// The Windows system store as the certificate manager's native API path uses it (MN on the
	/// platform's X509Store, which is CryptoAPI there): G imports a PFX, w a certificate, O a PKCS#7
	/// (the import action is the store's own: an existing certificate is replaced).
	/// </summary>
	internal sealed class Mi : MN {
		public void G(byte[] pfx, string subject, string secret, int action) {
			a(pfx, secret, subject);
		}

		public void w(byte[] certificate, string subject, int action) {
			a(certificate, "", subject);
		}

		public void O(byte[] pkcs7, int action) {
			a(pkcs7, "", "");
		}
	}
}
