using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace alviVia {
	/// <summary>
	/// Certificates and keys read from store data (the certificate manager's imports, created
	/// certificates and its key store): t reads PFX, PEM (certificates, keys, PKCS#7), DER
	/// certificates, PKCS#7 and base64 of these, o picks the certificate of a subject, V is the store
	/// type the data has, L / Y / z tell a certificate with its key, a certificate alone or several
	/// certificates (or a bare key), g and t give a PFX of the picked certificate and key (t a
	/// certificate alone as DER), M the certificates as DER or PKCS#7, nb a summary for the log.
	/// As a key store: R adds a key, j finds one by name, L(name) removes it, nx is the first, ng
	/// whether there is one, nt empties it.
	/// </summary>
	internal sealed class Nv {
		private readonly List<X509Certificate> certificates = new List<X509Certificate>();
		private readonly List<KC> keys = new List<KC>();
		private int type = 9;
		private int picked;
		private string password = "";

		/// <summary>Reads store data (or the file it names) with its password.</summary>
		public void t(byte[] data, string secret) {
			password = secret ?? "";
			certificates.Clear();
			keys.Clear();
			picked = 0;
			string path = data.Length < 1024 ? JqY.UQ(data) : "";
			if (path.Length > 0 && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && File.Exists(path)) data = File.ReadAllBytes(path);
			string text = JqY.UQ(data);
			if (text.IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0) {
				ReadPem(text);
				return;
			}
			if (data.Length == 0 || data[0] != 0x30) {
				try {
					data = Convert.FromBase64String(text.Trim());
				} catch (FormatException) {
					throw new Jqo(280, "The certificate data is neither PEM, DER, PFX, PKCS#7 nor base64.");
				}
			}
			if (ReadPfx(data)) return;
			X509CertificateParser parser = new X509CertificateParser();
			foreach (X509Certificate certificate in parser.ReadCertificates(data)) certificates.Add(certificate);
			if (certificates.Count == 0) throw new Jqo(280, "No certificates were found in the certificate data.");
			type = certificates.Count > 1 || !JqY.Qr(certificates[0].GetEncoded(), data) ? 12 : 9;
		}

		private bool ReadPfx(byte[] data) {
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			try {
				store.Load(new MemoryStream(data), password.ToCharArray());
			} catch (Exception) {
				return false;
			}
			foreach (string alias in store.Aliases) {
				X509CertificateEntry entry = store.GetCertificate(alias);
				if (entry != null) certificates.Add(entry.Certificate);
				if (store.IsKeyEntry(alias)) keys.Add(Key(store.GetKey(alias).Key, entry == null ? null : entry.Certificate));
			}
			type = 3;
			return true;
		}

		private void ReadPem(string text) {
			PemReader reader = new PemReader(new StringReader(text), new Secret(password));
			object item;
			while ((item = reader.ReadObject()) != null) {
				X509Certificate certificate = item as X509Certificate;
				if (certificate != null) certificates.Add(certificate);
				AsymmetricCipherKeyPair pair = item as AsymmetricCipherKeyPair;
				if (pair != null) keys.Add(Key(pair.Private, null));
				AsymmetricKeyParameter key = item as AsymmetricKeyParameter;
				if (key != null) keys.Add(Key(key, null));
				Org.BouncyCastle.Asn1.Cms.ContentInfo info = item as Org.BouncyCastle.Asn1.Cms.ContentInfo;
				if (info != null) foreach (X509Certificate c in new X509CertificateParser().ReadCertificates(info.GetEncoded())) certificates.Add(c);
			}
			if (certificates.Count == 0 && keys.Count == 0) throw new Jqo(280, "No certificates or keys were found in the PEM data.");
			type = keys.Count > 0 ? 7 : 9;
		}

		internal sealed class Secret : IPasswordFinder {
			private readonly string value;
			public Secret(string value) { this.value = value ?? ""; }
			public char[] GetPassword() { return value.ToCharArray(); }
		}

		/// <summary>A key as KC (the public part from the private one, or from the certificate).</summary>
		internal static KC Key(AsymmetricKeyParameter key, X509Certificate certificate) {
			KC result = new KC();
			if (key.IsPrivate) {
				result.Private = key;
				result.Public = certificate != null ? certificate.GetPublicKey() : PublicOf(key);
			} else {
				result.Public = key;
			}
			result.dkh = result.Public is RsaKeyParameters ? 1 : result.Public is DsaPublicKeyParameters ? 2 : result.Public is ECPublicKeyParameters ? 3 : 4;
			return result;
		}

		internal static AsymmetricKeyParameter PublicOf(AsymmetricKeyParameter key) {
			RsaPrivateCrtKeyParameters rsa = key as RsaPrivateCrtKeyParameters;
			if (rsa != null) return new RsaKeyParameters(false, rsa.Modulus, rsa.PublicExponent);
			DsaPrivateKeyParameters dsa = key as DsaPrivateKeyParameters;
			if (dsa != null) return new DsaPublicKeyParameters(dsa.Parameters.G.ModPow(dsa.X, dsa.Parameters.P), dsa.Parameters);
			ECPrivateKeyParameters ec = key as ECPrivateKeyParameters;
			if (ec != null) return new ECPublicKeyParameters(ec.AlgorithmName, ec.Parameters.G.Multiply(ec.D).Normalize(), ec.Parameters);
			Ed25519PrivateKeyParameters ed = key as Ed25519PrivateKeyParameters;
			if (ed != null) return ed.GeneratePublicKey();
			Ed448PrivateKeyParameters ed448 = key as Ed448PrivateKeyParameters;
			if (ed448 != null) return ed448.GeneratePublicKey();
			throw new Jqo(121, "Unsupported key type.");
		}

		/// <summary>Picks the certificate of a subject ("*" or empty: the first).</summary>
		public void o(string subject) {
			picked = 0;
			if (JqY.bL(subject) || subject == "*") return;
			for (int i = 0; i < certificates.Count; i++) {
				string dn = certificates[i].SubjectDN.ToString();
				if (dn.IndexOf(subject, StringComparison.OrdinalIgnoreCase) >= 0 || Na.gX(dn, subject)) {
					picked = i;
					return;
				}
			}
			throw new Jqo(281, "Certificate not found: no certificate matches the subject '" + subject + "'.");
		}

		/// <summary>A summary of what was read, for the log.</summary>
		public string nb() {
			StringBuilder text = new StringBuilder("Parsed certificate data: " + Na.oZ(type) + ", " + certificates.Count + " certificate(s), " + keys.Count + " key(s).");
			foreach (X509Certificate certificate in certificates) text.Append("\n\tSubject: " + certificate.SubjectDN);
			return text.ToString();
		}

		/// <summary>The store type of the data read.</summary>
		public int V() {
			return type;
		}

		/// <summary>A certificate with its private key.</summary>
		public bool L() {
			return certificates.Count > 0 && Private() != null;
		}

		/// <summary>One certificate without a key.</summary>
		public bool Y() {
			return certificates.Count == 1 && Private() == null;
		}

		/// <summary>Several certificates without a key.</summary>
		public bool z() {
			return certificates.Count > 1 && Private() == null;
		}

		/// <summary>The picked certificate (null when there is none).</summary>
		internal X509Certificate Certificate() {
			return certificates.Count == 0 ? null : certificates[picked];
		}

		internal List<X509Certificate> Certificates() {
			return certificates;
		}

		internal AsymmetricKeyParameter Private() {
			X509Certificate certificate = Certificate();
			foreach (KC key in keys) {
				if (key.Private == null) continue;
				if (certificate == null || certificate.GetPublicKey().Equals(key.Public)) return key.Private;
			}
			return null;
		}

		/// <summary>The picked certificate and its key as PFX (the password given to t).</summary>
		public byte[] g() {
			return Pfx(password);
		}

		internal byte[] Pfx(string secret) {
			X509Certificate certificate = Certificate();
			if (certificate == null) throw new Jqo(272, "No certificate to export.");
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			string alias = certificate.SubjectDN.ToString();
			AsymmetricKeyParameter key = Private();
			if (key != null) store.SetKeyEntry(alias, new AsymmetricKeyEntry(key), new[] { new X509CertificateEntry(certificate) });
			else store.SetCertificateEntry(alias, new X509CertificateEntry(certificate));
			MemoryStream output = new MemoryStream();
			store.Save(output, (secret ?? "").ToCharArray(), new SecureRandom());
			return output.ToArray();
		}

		/// <summary>The data as a store takes it: a PFX with the key, else the certificate as DER.</summary>
		public byte[] t() {
			return L() ? g() : Certificate().GetEncoded();
		}

		/// <summary>The certificates: one as DER, several as PKCS#7.</summary>
		public byte[] M() {
			if (certificates.Count == 1) return certificates[0].GetEncoded();
			Org.BouncyCastle.Asn1.Asn1EncodableVector all = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
			foreach (X509Certificate certificate in certificates) all.Add(certificate.CertificateStructure);
			Org.BouncyCastle.Asn1.Cms.SignedData signed = new Org.BouncyCastle.Asn1.Cms.SignedData(new Org.BouncyCastle.Asn1.DerSet(), new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.Data, null), new Org.BouncyCastle.Asn1.DerSet(all), null, new Org.BouncyCastle.Asn1.DerSet());
			return new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.SignedData, signed).GetEncoded();
		}

		// ----- as a key store -----

		public void R(KC key) {
			keys.Add(key);
		}

		public KC j(string name) {
			foreach (KC key in keys) if (key.Name == name) return key;
			return null;
		}

		public void L(string name) {
			keys.RemoveAll(key => key.Name == name);
		}

		public KC nx() {
			AsymmetricKeyParameter own = Private();
			foreach (KC key in keys) if (own == null || key.Private == own) return key;
			return keys.Count > 0 ? keys[0] : null;
		}

		public bool ng() {
			return keys.Count > 0;
		}

		public void nt() {
			keys.Clear();
		}
	}
}
