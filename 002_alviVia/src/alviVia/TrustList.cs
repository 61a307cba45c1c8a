/*
 * Loads a trust service status list in XML form from a file path, a URL or literal text, and turns
 * each X509Certificate entry under its providers and services into a No added to a caller's list.
 * ImportTrustedCertificatesAsync picks the source, then SetData followed by Parse fills that list;
 * VerifyCertificateAsync later checks a certificate against the list with the platform X509Chain.
 * ToX509Certificate bridges No values to X509Certificate2. ExportCertificateAsync writes a No's
 * bytes to a path from OftpUtil.CreateTempFile. Failures surface as Jqo with codes 303, 304, 690
 * or 691.
 */
using alviVia;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia
{
	#region TrustList class

	internal sealed class TrustList
	{
		/// <summary>
		/// Text that Parse reads; it is empty until SetData is called.
		/// </summary>
		private string xmlData;
		/// <summary>
		/// Receives one JMw per provider seen by Parse; Parse does not clear it, so parsing twice
		/// appends again.
		/// </summary>
		private Joi providers;

		public TrustList()
		{
			this.Reset();
		}

		public void Reset()
		{
			this.xmlData = "";
			this.providers = new Joi();
		}

		public void SetData(string data)
		{
			this.xmlData = data;
		}

		public void AddProvider(JMw provider)
		{
			this.providers.Add(provider);
		}

		/// <summary>
		/// Paths are absolute and 1-based, such as
		/// ".../TrustServiceProviderList/[1]/TSPServices/[2]/"; each loop bound is read from yr()
		/// right after Bi on its path and kept in a local, so the inner Bi calls do not change the
		/// outer counts. Every certificate is added both to its service and to the caller's flat
		/// certificates list.
		/// </summary>
		public void Parse(Joi certificates)
		{
			oB xml = new oB(null, new object());
			xml.ik(true);
			xml.iQ(this.xmlData);
			string text = "/TrustServiceStatusList/TrustServiceProviderList/";
			xml.Bi(text);
			int num = xml.yr();
			for (int i = 1; i <= num; i++)
			{
				string text2 = text + "[" + i + "]/";
				JMw provider = new JMw();
				provider.D(xml.Bt(text2 + "TSPInformation/TSPName/Name").fT());
				provider.w(xml.Bt(text2 + "TSPInformation/TSPTradeName/Name").fT());
				provider.F(xml.Bt(text2 + "TSPInformation/TSPAddress/ElectronicAddress/URI").fT());
				string text3 = text2 + "TSPServices/";
				xml.Bi(text3);
				int num2 = xml.yr();
				for (int j = 1; j <= num2; j++)
				{
					string text4 = text3 + "[" + j + "]/";
					JMM service = new JMM();
					service.t(xml.Bt(text4 + "ServiceInformation/ServiceName/Name").fT());
					string text5 = text4 + "ServiceInformation/ServiceDigitalIdentity/";
					xml.Bi(text5);
					int num3 = xml.yr();
					for (int k = 1; k <= num3; k++)
					{
						string text6 = text5 + "[" + k + "]/";
						string text7 = xml.Bt(text6 + "X509Certificate").fT();
						// The element text is wrapped in PEM header and footer lines with CRLF
						// before No reads it.
						text7 = "-----BEGIN CERTIFICATE-----\r\n" + text7 + "\r\n-----END CERTIFICATE-----";
						No cert = new No(9, text7, "", "*");
						service.i(cert);
						certificates.Add(cert);
					}
					provider.C(service);
				}
				this.AddProvider(provider);
			}
		}

		public static async Task VerifyCertificateAsync(No cert, Joi issuers)
		{
			// A null certificate or an empty issuer list makes the call return without any check.
			if (cert == null || issuers.Count == 0)
			{
				return;
			}
			// Any nonzero result of Yk() is reported as expiry with code 690.
			if (cert.Yk() != 0)
			{
				throw new Jqo(690, "The certificate is expired.");
			}
			TrustList.VerifyChain(cert, issuers);
		}

		public static async Task ImportTrustedCertificatesAsync(string data, Joi issuers, string encoding, int timeout)
		{
			if (string.IsNullOrWhiteSpace(data))
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(encoding))
			{
				encoding = "ISO-8859-1";
			}
			try
			{
				if (new Jox(data).j())
				{
					data = await TrustList.ReadFileAsync(data, encoding);
				}
				else if (TrustList.IsFilePath(data))
				{
					throw new Jqo(303, "Could not find file '" + data + "'.");
				}
				if (JqY.bL(data))
				{
					throw new Jqo(0, "The trusted certificates data is empty.");
				}
				// Only the lowercased result of JqY.UO(data, 0, 10) is tested, so the URL prefix
				// match is case-insensitive.
				string text = JqY.UO(data, 0, 10).ToLower(CultureInfo.InvariantCulture);
				if (text.StartsWith("http://", StringComparison.Ordinal) || text.StartsWith("https://", StringComparison.Ordinal))
				{
					data = await TrustList.DownloadAsync(data, encoding, timeout);
				}
				TrustList trustList = new TrustList();
				trustList.SetData(data);
				trustList.Parse(issuers);
			}
			catch (Exception ex)
			{
				// Every failure, including the 303 and empty-data errors above, is rewrapped as
				// 691 with the original's text appended.
				throw new Jqo(ex, 691, "Failed to import trusted certificates : " + Jqo.B(ex));
			}
		}

		public static async Task<string> ExportCertificateAsync(string certData, int storeType, string subject, string tempDirectory, object owner)
		{
			if (subject == null || subject.Trim().Length == 0)
			{
				subject = "*";
			}
			No cert = new No(storeType, certData, "", subject);
			byte[] bytes = cert.YU();
			string path = "";
			// Only store type 8 passes certData as the file name argument; other types get a
			// generated name.
			if (storeType == 8)
			{
				path = OftpUtil.CreateTempFile(tempDirectory, certData, owner);
			}
			else
			{
				path = OftpUtil.CreateTempFile(tempDirectory, "", owner);
			}
			JaJ stream = null;
			try
			{
				try
				{
					stream = new Jad(path);
					stream.Wr(bytes);
					await stream.t();
				}
				catch (IOException ex)
				{
					throw new Jqo(ex);
				}
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						// Errors from QN are ignored so they cannot hide an error from the write.
						stream.QN();
					}
					catch (IOException)
					{
					}
				}
			}
			return path;
		}

		private static async Task<string> ReadFileAsync(string path, string encoding)
		{
			Jaw stream = null;
			try
			{
				Jox file = new Jox(path);
				stream = new Jaw(path);
				// The buffer is sized from file.S() cast to int and filled by one awaited WG call
				// before the whole buffer is decoded with the named encoding.
				byte[] buffer = new byte[(int)file.S()];
				await stream.WG(buffer);
				return Encoding.GetEncoding(encoding).GetString(buffer, 0, buffer.Length);
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.QN();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		private static async Task<string> DownloadAsync(string url, string encoding, int timeout)
		{
			hi client = new hi(null, new object());
			// The timeout is set on the client before q(url) is awaited, and the bytes from cn()
			// are decoded with the caller's encoding.
			client.pT(timeout);
			await client.q(url);
			byte[] data = client.cn();
			return Encoding.GetEncoding(encoding).GetString(data, 0, data.Length);
		}

		/// <summary>
		/// Text over 256 characters or containing a URL prefix or any of * ? " &lt; &gt; | is not
		/// treated as a path; "C:\\certs\\list.xml" passes while "a*b" does not.
		/// </summary>
		private static bool IsFilePath(string value)
		{
			if (value.Length > 256)
			{
				return false;
			}
			string[] array = new string[8] { "http://", "https://", "*", "?", "\"", "<", ">", "|" };
			for (int i = 0; i < array.Length; i++)
			{
				if (value.Contains(array[i]))
				{
					return false;
				}
			}
			return true;
		}

		private static void VerifyChain(No cert, Joi chainCertificates)
		{
			try
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = TrustList.ToX509Certificate(cert);
				// Each supplied issuer goes into ExtraStore and its thumbprint is kept for the
				// trust check after Build.
				System.Security.Cryptography.X509Certificates.X509Chain x509Chain = new System.Security.Cryptography.X509Certificates.X509Chain(false);
				Joi issuerNames = new Joi();
				for (int i = 0; i < chainCertificates.Count; i++)
				{
					System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate2 = TrustList.ToX509Certificate((No)chainCertificates.E(i));
					x509Chain.ChainPolicy.ExtraStore.Add(x509Certificate2);
					issuerNames.Add(x509Certificate2.Thumbprint);
				}
				x509Chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
				x509Chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EndCertificateOnly;
				// These flags let Build succeed even when the root is not trusted by the system
				// and revocation status is unknown, so the thumbprint match below is what ties
				// trust to the supplied issuers.
				x509Chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllowUnknownCertificateAuthority | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreEndRevocationUnknown | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreRootRevocationUnknown;
				if (!x509Chain.Build(x509Certificate))
				{
					throw new Jqo(690, "Failed to build certificate chain.");
				}
				if (x509Chain.ChainElements.Count > 0)
				{
					System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = x509Chain.ChainElements[x509Chain.ChainElements.Count - 1].Certificate;
					bool flag = false;
					// Trust holds when any chain element, the end certificate included, has a
					// thumbprint equal, ignoring case, to one of the issuers; otherwise the error
					// names the Issuer of the last chain element.
					for (int j = 0; j < issuerNames.Count && !flag; j++)
					{
						string text = (string)issuerNames.E(j);
						for (int k = 0; k < x509Chain.ChainElements.Count; k++)
						{
							if (string.Equals(x509Chain.ChainElements[k].Certificate.Thumbprint, text, StringComparison.OrdinalIgnoreCase))
							{
								flag = true;
								break;
							}
						}
					}
					if (!flag)
					{
						throw new Jqo(690, "Certificate chain verification failed. The root certificate is not trusted: \"" + certificate.Issuer + "\"");
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, including the two thrown above, becomes a 690 carrying only its
				// message.
				throw new Jqo(690, ex.Message);
			}
		}

		private static System.Security.Cryptography.X509Certificates.X509Certificate2 ToX509Certificate(No cert)
		{
			// A nonzero handle from ok() is used directly, and an exception from ok() counts as no
			// handle; otherwise the certificate is built from k() bytes and the E() password.
			IntPtr handle = IntPtr.Zero;
			try
			{
				handle = cert.ok();
			}
			catch (Exception)
			{
			}
			if (handle != IntPtr.Zero)
			{
				return new System.Security.Cryptography.X509Certificates.X509Certificate2(handle);
			}
			byte[] data = cert.k();
			int storeType = cert.w();
			string password = cert.E();
			// For store types 2, 6, 8, 11 and 13 the bytes go through JqY.UQ before
			// X509Certificate2 reads them.
			bool encoded = storeType == 2 || storeType == 6 || storeType == 8 || storeType == 11 || storeType == 13;
			if (encoded)
			{
				return new System.Security.Cryptography.X509Certificates.X509Certificate2(JqY.UQ(data), password);
			}
			return new System.Security.Cryptography.X509Certificates.X509Certificate2(data, password);
		}
	}

	#endregion
}
