using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace alviVia {
	/// <summary>
	/// No as the certificate manager uses it: its attributes (L: the JWK members a JWK export
	/// writes), the names of its algorithms (oI key, ob signature), its friendly name (YR), an
	/// extension's value (S) and, while it is modifiable (j), extensions changed (p; wL / ww key
	/// usage, q alternative names, F extended key usage: the certificate is signed again with its own
	/// key), its key pair (F) and contents (g) for the manager, the store it came from (R), deleting
	/// it from a system store (t), whether it is valid at a time (z) and its DER (Yh).
	/// </summary>
	internal partial class No {
		private readonly Hashtable attributes = new Hashtable();
		private bool modifiable;

		/// <summary>A certificate of a store, with a configuration ("Name=value" settings; none changes how it loads).</summary>
		public No(int storeType, byte[] store, string password, string subject, string config) : this(storeType, store, password, subject) {
		}

		public IDictionary L() {
			return attributes;
		}

		public bool j() {
			return modifiable;
		}

		public void j(bool value) {
			modifiable = value;
		}

		public string YR() {
			return Cert() == null ? "" : cert.FriendlyName;
		}

		public string oI() {
			return oo();
		}

		public string ob() {
			return Cert() == null ? "" : cert.SignatureAlgorithm.FriendlyName ?? cert.SignatureAlgorithm.Value;
		}

		public byte[] Yh() {
			return YU();
		}

		/// <summary>The value of an extension (null when the certificate has none).</summary>
		public byte[] S(string oid) {
			if (Cert() == null) return null;
			foreach (X509Extension extension in cert.Extensions)
				if (extension.Oid.Value == oid) return extension.RawData;
			return null;
		}

		/// <summary>The certificate and its key for the manager.</summary>
		public Nv g() {
			Nv data = new Nv();
			AsymmetricKeyParameter key = PrivateParameters();
			if (key == null) {
				data.t(YU(), "");
				return data;
			}
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			BcCertificate certificate = new X509CertificateParser().ReadCertificate(YU());
			store.SetKeyEntry("key", new AsymmetricKeyEntry(key), new[] { new X509CertificateEntry(certificate) });
			MemoryStream pfx = new MemoryStream();
			store.Save(pfx, new char[0], new SecureRandom());
			data.t(pfx.ToArray(), "");
			return data;
		}

		/// <summary>The key pair of the certificate (null when its private key cannot be had).</summary>
		public KC F() {
			AsymmetricKeyParameter key = PrivateParameters();
			return key == null ? null : Nv.Key(key, Cert() == null ? null : new X509CertificateParser().ReadCertificate(YU()));
		}

		private AsymmetricKeyParameter PrivateParameters() {
			if (barePrivate != null) return barePrivate;
			try {
				if (Cert() != null && cert.HasPrivateKey && cert.PrivateKey is System.Security.Cryptography.RSA)
					return DotNetUtilities.GetRsaKeyPair(((System.Security.Cryptography.RSA)cert.PrivateKey).ExportParameters(true)).Private;
			} catch (System.Security.Cryptography.CryptographicException) {
			}
			try {
				return Na.Private(this);
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>The store the certificate was loaded from, opened.</summary>
		public aw R() {
			aw opened;
			if (storeType == 11 || storeType == 12) opened = new qS();
			else if (storeType == 0 || storeType == 1) opened = new MN();
			else if (storeType == 2 || storeType == 3) opened = new qf();
			else opened = new qC();
			opened.y(storeType, store, password);
			return opened;
		}

		/// <summary>Deletes the certificate from the system store it came from.</summary>
		public void t() {
			if (storeType != 0 && storeType != 1) throw new Jqo(282, "Cannot delete a certificate from a " + Na.oZ(storeType) + " store.");
			X509Store system = new X509Store(store.Length == 0 ? "MY" : JqY.UQ(store), storeType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
			system.Open(OpenFlags.ReadWrite);
			try {
				system.Remove(Cert());
			} finally {
				system.Close();
			}
		}

		/// <summary>0 while valid at the time point ("yyyy-MM-dd..." text; empty: now), 1 once expired, -1 before it becomes valid.</summary>
		public int z(string timePoint) {
			if (Cert() == null) return 0;
			DateTime at;
			if (JqY.bL(timePoint) || !DateTime.TryParse(timePoint, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out at)) at = DateTime.Now;
			if (at > cert.NotAfter) return 1;
			if (at < cert.NotBefore) return -1;
			return 0;
		}

		/// <summary>Sets the key usage flags (Na.oo's form).</summary>
		public void wL(int flags) {
			NN bits = new NN();
			bits.s = JqY.QO(flags, 2);
			p("2.5.29.15", flags == 0 ? null : bits.L());
		}

		/// <summary>Sets the key usage by names (as Na.oc writes them, separated by commas).</summary>
		public void ww(string usage) {
			wL(Na.oU(usage));
		}

		/// <summary>Sets the subject alternative names.</summary>
		public void q(string names) {
			p("2.5.29.17", JqY.bL(names) ? null : Na.Yw(names).L());
		}

		/// <summary>Sets the extended key usage (dotted OIDs).</summary>
		public void F(string purposes) {
			p("2.5.29.37", JqY.bL(purposes) ? null : Na.oY(purposes));
		}

		/// <summary>Sets an extension (null removes it): only while modifiable; the certificate is signed again with its own key.</summary>
		public void p(string oid, byte[] value) {
			if (!modifiable) throw new Jqo(272, "The certificate cannot be modified.");
			AsymmetricKeyParameter key = PrivateParameters();
			if (key == null) throw new Jqo(121, "Changing a certificate needs its private key.");
			BcCertificate old = new X509CertificateParser().ReadCertificate(YU());
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(old.SerialNumber);
			generator.SetSubjectDN(old.SubjectDN);
			generator.SetIssuerDN(old.IssuerDN);
			generator.SetNotBefore(old.NotBefore);
			generator.SetNotAfter(old.NotAfter);
			generator.SetPublicKey(old.GetPublicKey());
			foreach (string id in Ids(old.GetCriticalExtensionOids()).ToArray()) if (id != oid) generator.CopyAndAddExtension(id, true, old);
			foreach (string id in Ids(old.GetNonCriticalExtensionOids()).ToArray()) if (id != oid) generator.CopyAndAddExtension(id, false, old);
			if (value != null && value.Length > 0) generator.AddExtension(new DerObjectIdentifier(oid), false, Asn1Object.FromByteArray(value));
			BcCertificate renewed = generator.Generate(new Asn1SignatureFactory(old.SigAlgName, key));
			Pkcs12Store pfx = new Pkcs12StoreBuilder().Build();
			pfx.SetKeyEntry("key", new AsymmetricKeyEntry(key), new[] { new X509CertificateEntry(renewed) });
			MemoryStream data = new MemoryStream();
			pfx.Save(data, password.ToCharArray(), new SecureRandom());
			storeType = 3;
			store = data.ToArray();
			subject = "*";
			Load();
		}

		private static List<string> Ids(IEnumerable<string> ids) {
			return ids == null ? new List<string>() : new List<string>(ids);
		}
	}
}
