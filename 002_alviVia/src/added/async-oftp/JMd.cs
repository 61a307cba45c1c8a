using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace alviVia {
	/// <summary>
	/// The async OFTP engines' certificate helpers (twin of the sync BtL): the file a certificate
	/// exchange sends (a), the import of a trusted service list (TSL, as text, a file or an http(s)
	/// address) into a list of certificates (a), and the check of a certificate against that list (t).
	/// </summary>
	internal static class JMd {
		/// <summary>Writes the certificate's DER encoding to a temporary file and returns its path.</summary>
		public static async Task<string> a(string certificateData, int storeType, string subject, string tempDirectory, object owner) {
			if (subject == null || subject.Trim().Length == 0) subject = "*";
			byte[] encoded = new No(storeType, certificateData, "", subject).M();
			string path = JMg.k(tempDirectory, storeType == 8 ? certificateData : "", owner);
			try {
				using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write)) {
					await file.WriteAsync(encoded, 0, encoded.Length).ConfigureAwait(false);
				}
			} catch (IOException e) {
				throw new Jqo(e);
			}
			return path;
		}

		/// <summary>Adds the certificates of a trusted service list (its service digital identities) to certificates.</summary>
		public static async Task a(string source, Joi certificates, string charset, int timeout) {
			if (source == null || source.Trim().Length == 0) return;
			if (charset == null || charset.Trim().Length == 0) charset = "ISO-8859-1";
			try {
				if (File.Exists(source)) {
					source = Encoding.GetEncoding(charset).GetString(File.ReadAllBytes(source));
				} else if (LooksLikePath(source)) {
					throw new Jqo(303, "Could not find file '" + source + "'.");
				}
				if (JqY.bL(source)) throw new Jqo(0, "The trusted certificates data is empty.");
				string prefix = source.Substring(0, Math.Min(10, source.Length)).ToLowerInvariant();
				if (prefix.StartsWith("http://", StringComparison.Ordinal) || prefix.StartsWith("https://", StringComparison.Ordinal)) {
					using (HttpClient client = new HttpClient()) {
						if (timeout > 0) client.Timeout = TimeSpan.FromSeconds(timeout);
						byte[] data = await client.GetByteArrayAsync(source.Trim()).ConfigureAwait(false);
						source = Encoding.GetEncoding(charset).GetString(data);
					}
				}
				XmlDocument list = new XmlDocument();
				list.LoadXml(source);
				foreach (XmlNode node in list.SelectNodes("//*[local-name()='TrustServiceProvider']//*[local-name()='ServiceDigitalIdentity']/*/*[local-name()='X509Certificate']")) {
					certificates.Add(new No(9, "-----BEGIN CERTIFICATE-----\r\n" + node.InnerText.Trim() + "\r\n-----END CERTIFICATE-----", "", "*"));
				}
			} catch (Exception e) {
				throw new Jqo(e, 691, "Failed to import trusted certificates : " + Jqo.B(e));
			}
		}

		private static bool LooksLikePath(string value) {
			if (value.Length > 256) return false;
			foreach (string marker in new string[] { "http://", "https://", "*", "?", "\"", "<", ">", "|" }) {
				if (value.Contains(marker)) return false;
			}
			return true;
		}

		/// <summary>Checks that the certificate is valid now and chains to one of the trusted certificates (nothing to check when either is missing).</summary>
		public static Task t(No certificate, Joi trusted) {
			if (certificate == null || trusted.Count == 0) return Task.FromResult(0);
			if (certificate.Yk() != 0) throw new Jqo(690, "The certificate is expired.");
			try {
				X509Chain chain = new X509Chain(false);
				for (int i = 0; i < trusted.Count; i++) {
					X509Certificate2 anchor = new X509Certificate2(((No)trusted[i]).M());
					chain.ChainPolicy.ExtraStore.Add(anchor);
				}
				chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
				chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;
				if (!chain.Build(new X509Certificate2(certificate.M()))) throw new Jqo(690, "Failed to build certificate chain.");
				X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
				for (int i = 0; i < trusted.Count; i++) {
					string thumbprint = new X509Certificate2(((No)trusted[i]).M()).Thumbprint;
					foreach (X509ChainElement element in chain.ChainElements) {
						if (element.Certificate.Thumbprint == thumbprint) return Task.FromResult(0);
					}
				}
				throw new Jqo(690, "Certificate chain verification failed. The root certificate is not trusted: \"" + root.Issuer + "\"");
			} catch (Jqo) {
				throw;
			} catch (Exception e) {
				throw new Jqo(690, e.Message);
			}
		}
	}
}
