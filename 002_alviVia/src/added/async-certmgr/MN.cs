using System.Security.Cryptography.X509Certificates;

namespace alviVia {
	/// <summary>
	/// A system certificate store (types 0 user, 1 machine; the data names the store, "MY" when
	/// empty) of the certificate manager, on .NET's X509Store (under Mono its file-based stores):
	/// as qC, with removing and adding going to the store itself; a imports a PFX or certificate.
	/// </summary>
	internal class MN : qC {
		protected X509Store Open(OpenFlags flags) {
			string name = content.Length == 0 ? "MY" : JqY.UQ(content);
			X509Store store = new X509Store(name, type == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
			store.Open(flags);
			return store;
		}

		protected override void Load() {
			certificates.Clear();
			X509Store store;
			try {
				store = Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
			} catch (System.Security.Cryptography.CryptographicException) {
				return;
			}
			try {
				foreach (X509Certificate2 certificate in store.Certificates)
					certificates.Add(new No(type, content, password, certificate.Thumbprint));
			} finally {
				store.Close();
			}
		}

		public override void cp(string subject) {
			No found = null;
			foreach (No certificate in certificates) if (Na.gX(certificate.YE(), subject) || certificate.YE().IndexOf(subject, System.StringComparison.OrdinalIgnoreCase) >= 0) found = certificate;
			if (found == null) throw new Jqo(281, "Certificate not found: no certificate in the store matches the subject '" + subject + "'.");
			found.t();
			Load();
		}

		public override void I(byte[] data, string keyName, string provider, int keyType) {
			a(data, "", "");
		}

		protected override void Add(byte[] pfx, string secret) {
			a(pfx, secret, "");
		}

		/// <summary>Imports certificate data (a PFX with its password, or DER / PEM certificates) into the store.</summary>
		public void a(byte[] data, string secret, string subject) {
			X509Certificate2Collection imported = new X509Certificate2Collection();
			imported.Import(data, secret, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | (type == 1 ? X509KeyStorageFlags.MachineKeySet : X509KeyStorageFlags.UserKeySet));
			X509Store store = Open(OpenFlags.ReadWrite);
			try {
				foreach (X509Certificate2 certificate in imported) store.Add(certificate);
			} finally {
				store.Close();
			}
			Load();
		}
	}
}
