using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace alviVia {
	/// <summary>
	/// A certificate store of the certificate manager (aw) over store data: PEM, DER and the other
	/// file and blob types (6 and up; qf PFX, qS PKCS#7 and MN the system stores build on it). y opens
	/// it (type, data or file, password), br closes it; it lists its certificates to the manager (ch),
	/// finds them by subject (I, cG, cd, bx), tells their key and names (cf, cx, e, cr, cJ, y), removes
	/// one (cp), takes a signed certificate (I with the key name), issues one (s), signs a request (Q)
	/// and exports its certificate with the key as PFX (cZ). Changes to a file store are written back.
	/// </summary>
	internal class qC : aw {
		protected int type;
		protected byte[] content = new byte[0];
		protected string password = "";
		protected readonly List<No> certificates = new List<No>();
		private IntPtr handle;

		/// <summary>A certificate found: its subject (B) and DER (j).</summary>
		internal sealed class Entry : ot {
			private readonly No certificate;

			public Entry(No certificate) {
				this.certificate = certificate;
			}

			public string B() {
				return certificate.YE();
			}

			public byte[] j() {
				return certificate.YU();
			}
		}

		public virtual void y(int mode, byte[] data, string name) {
			type = mode;
			content = data ?? new byte[0];
			password = name ?? "";
			Load();
		}

		/// <summary>Reads the certificates of the store (an empty or missing store has none).</summary>
		protected virtual void Load() {
			certificates.Clear();
			try {
				No all = new No(type, content, password, "*");
				foreach (No certificate in all.n()) certificates.Add(certificate);
			} catch (Jqo) {
			}
		}

		protected bool IsFile() {
			return type == 2 || type == 4 || type == 6 || type == 8 || type == 11 || type == 13 || type == 14 || type == 16 || type == 18 || type == 21;
		}

		/// <summary>Writes the store back (PEM: the certificates, each with its key when the store holds it).</summary>
		protected virtual byte[] Save() {
			StringBuilder pem = new StringBuilder();
			foreach (No certificate in certificates) {
				pem.Append(JqY.UQ(JqY.QU(certificate.YU(), "CERTIFICATE")));
				KC key = certificate.F();
				if (key != null) pem.Append(Na.ge(key, ""));
			}
			return JqY.UF(pem.ToString());
		}

		private void Store() {
			byte[] data = Save();
			if (IsFile()) File.WriteAllBytes(JqY.UQ(content), data);
			else content = data;
			Load();
		}

		public virtual void br() {
			handle = IntPtr.Zero;
		}

		public void Dispose() {
			br();
		}

		public IntPtr bG() {
			return handle;
		}

		public void bs(IntPtr value) {
			handle = value;
		}

		public int bd() {
			return type;
		}

		public virtual void ch(AsyncCertManagerEngine manager) {
			foreach (No certificate in certificates) manager.FireCertList(certificate.YU(), certificate.YE(), certificate.YQ(), certificate.oc(), certificate.Yb());
		}

		private static bool Matches(No certificate, string subject) {
			if (JqY.bL(subject) || subject == "*") return true;
			string dn = certificate.YE();
			return Na.gX(dn, subject) || dn.IndexOf(subject, StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private No Find(string subject) {
			foreach (No certificate in certificates) if (Matches(certificate, subject)) return certificate;
			return null;
		}

		private No Need(string subject) {
			No found = Find(subject);
			if (found == null) throw new Jqo(281, "Certificate not found: no certificate in the store matches the subject '" + subject + "'.");
			return found;
		}

		public ot cG(string subject) {
			No found = Find(subject);
			return found == null ? null : new Entry(found);
		}

		public ot I(string subject, byte[] data) {
			return cG(subject);
		}

		public ot I(string subject, string value) {
			return cG(subject);
		}

		public No[] cd(string subject) {
			return certificates.FindAll(c => Matches(c, subject)).ToArray();
		}

		public Hashtable bx() {
			Hashtable all = new Hashtable();
			foreach (No certificate in certificates) all[certificate.YE()] = certificate;
			return all;
		}

		public bool cf(string subject) {
			return Need(subject).Yb();
		}

		public Bd cx(string subject) {
			return Need(subject).oL();
		}

		public Bw e(string subject, byte[] data) {
			return Need(subject).oj();
		}

		public string cr(string subject) {
			return Need(subject).YR();
		}

		public string cJ(string subject) {
			return Need(subject).oo();
		}

		/// <summary>The certificate of a subject as PEM.</summary>
		public string y(string subject, byte[] data) {
			return JqY.UQ(JqY.QU(Need(subject).YU(), "CERTIFICATE"));
		}

		public virtual void cp(string subject) {
			certificates.Remove(Need(subject));
			Store();
		}

		/// <summary>The store's certificate with its key as a PFX protected by the password.</summary>
		public byte[] cZ(string secret) {
			foreach (No certificate in certificates) {
				if (!certificate.Yb()) continue;
				return certificate.g().Pfx(secret);
			}
			throw new Jqo(288, "Cannot export certificate to PFX: no certificate with a private key.");
		}

		/// <summary>Takes a certificate (a signed request's answer) into the store.</summary>
		public virtual void I(byte[] data, string keyName, string provider, int keyType) {
			certificates.Add(new No(data));
			Store();
		}

		/// <summary>Issues a certificate into the store: subject, serial, validity offset and days, issuer (null: self-signed), extensions, PFX password, key size, signature and key algorithms.</summary>
		public void s(string subject, int serial, int offset, int validity, No issuer, ot unused, Joi extensions, string secret, int keyLength, string signatureAlgorithm, string keyAlgorithm) {
			byte[] pfx = Na.b(subject, serial, secret, offset, validity, issuer, null, extensions, keyLength, signatureAlgorithm, keyAlgorithm);
			Add(pfx, secret);
		}

		public void s(string subject, int serial, int offset, int validity, No issuer, ot unused, Joi extensions, string secret, int keyLength, string signatureAlgorithm) {
			s(subject, serial, offset, validity, issuer, unused, extensions, secret, keyLength, signatureAlgorithm, "RSA");
		}

		/// <summary>Adds the certificate and key of a PFX.</summary>
		protected virtual void Add(byte[] pfx, string secret) {
			certificates.Add(new No(3, pfx, secret, "*"));
			Store();
		}

		/// <summary>Signs a certificate request with the store's certificate that has a key: the certificate as PEM.</summary>
		public string Q(byte[] request, int serial, int offset, int validity, string signatureAlgorithm) {
			foreach (No certificate in certificates) {
				if (certificate.Yb()) return Na.v(request, serial, offset, validity, certificate, signatureAlgorithm);
			}
			return "";
		}
	}
}
