using System.IO;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace alviVia {
	/// <summary>A PFX store (types 2 file, 3 blob) of the certificate manager: as qC, written back as PFX with its password.</summary>
	internal class qf : qC {
		protected override byte[] Save() {
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			int index = 0;
			foreach (No certificate in certificates) {
				X509Certificate parsed = new X509CertificateParser().ReadCertificate(certificate.YU());
				KC key = certificate.F();
				string alias = "cert" + index++;
				if (key != null && key.Private != null) store.SetKeyEntry(alias, new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(parsed) });
				else store.SetCertificateEntry(alias, new X509CertificateEntry(parsed));
			}
			MemoryStream output = new MemoryStream();
			store.Save(output, password.ToCharArray(), new SecureRandom());
			return output.ToArray();
		}
	}
}
