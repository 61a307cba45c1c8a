namespace alviVia {
	/// <summary>A PKCS#7 store (types 11 file, 12 blob) of the certificate manager: as qC, written back as PKCS#7; C gives its first certificate (DER).</summary>
	internal class qS : qC {
		public byte[] C() {
			if (certificates.Count == 0) throw new Jqo(280, "No certificates were found in the PKCS#7 data.");
			return certificates[0].YU();
		}

		protected override byte[] Save() {
			Nv all = new Nv();
			foreach (No certificate in certificates) all.Certificates().Add(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.YU()));
			return all.M();
		}
	}
}
