/*
 * Builds a collection of trusted certificates from a trusted-list XML document, and checks a
 * certificate's chain against such a collection. Y is the import entry point: it turns its source
 * into document text, reading a file or downloading a URL when needed, then hands that text to a
 * fresh instance through k(string) and R. R walks providers, their services and each service's
 * digital identities, adding every certificate both to the caller's collection and to the provider
 * objects it builds. S and VerifyChain use such a collection as extra trust anchors for a .NET
 * X509Chain, and bl writes a certificate's encoded bytes to a path from Bti.E.
 */
using System;

namespace alviVia
{
internal sealed class BtL
 {
 /// <summary>
 /// Text that R parses; it is empty after k() until k(string) sets it.
 /// </summary>
 private string trustListData;
 /// <summary>
 /// Holds the providers built by R plus any added through g; only k() replaces it.
 /// </summary>
 private Bha providers;

 public BtL()
  {
 k();
	}

 /// <summary>
 /// Resets both fields, so calling R after this without k(string) parses an empty string.
 /// </summary>
 public void k()
  {
 trustListData = "";
 providers = new Bha();
	}

 public void k(string data)
  {
 trustListData = data;
	}

 public void g(Btx provider)
  {
 providers.Add(provider);
	}

 /// <summary>
 /// Each call appends to both certificates and providers without clearing either, so parsing the
 /// same data twice yields duplicates in both.
 /// </summary>
 public void R(Bha certificates)
  {
 eix parser = new eix(null,new Object());
 parser.Gl(true);
 parser.Gu(trustListData);

 string providerListPath = "/TrustServiceStatusList/TrustServiceProviderList/";
 parser.Gz(providerListPath);

 // The count is read once when the loop starts, so the later Gz calls on nested paths do not
 // change this bound. Indexes are 1-based: the second provider's path is
 // "/TrustServiceStatusList/TrustServiceProviderList/[2]/".
 for(int providerCount = parser.hT(), i = 1; i <= providerCount; i++)
  {
 string providerPath = providerListPath + "[" + (i) + "]/";
 Btx provider = new Btx();

 provider.t(parser.Gc(providerPath + "TSPInformation/TSPName/Name").fr());
 provider.w(parser.Gc(providerPath + "TSPInformation/TSPTradeName/Name").fr());
 provider.H(parser.Gc(providerPath + "TSPInformation/TSPAddress/ElectronicAddress/URI").fr());

 string servicesPath = providerPath + "TSPServices/";
 parser.Gz(servicesPath);

 for(int serviceCount = parser.hT(), j = 1; j <= serviceCount; j++)
  {
 // For provider 2 and service 1 this gives ".../TrustServiceProviderList/[2]/TSPServices/[1]/".
 string servicePath = servicesPath + "[" + (j) + "]/";
 Btt service = new Btt();

 service.j(parser.Gc(servicePath + "ServiceInformation/ServiceName/Name").fr());

 string identitiesPath = servicePath + "ServiceInformation/ServiceDigitalIdentity/";
 parser.Gz(identitiesPath);

 for(int identityCount = parser.hT(), n = 1; n <= identityCount; n++)
  {
 string identityPath = identitiesPath + "[" + (n) + "]/";
 string certData = parser.Gc(identityPath + "X509Certificate").fr();
 // The bare certificate text is wrapped in PEM begin and end lines with CRLF breaks, then passed
 // to etP with store type 9 and subject "*".
 certData = "-----BEGIN CERTIFICATE-----\r\n" + certData + "\r\n-----END CERTIFICATE-----";
 etP certificate = new etP(9, certData,"","*");

 service.Y(certificate);
 // The same etP object goes both to the service and to the caller's collection.
 certificates.Add(certificate);
 }

 provider.o(service);
 }

 g(provider);
 }
 }

 /// <summary>
 /// Returns without any check when the certificate is null or no trusted certificates are given, so
 /// an empty trusted set accepts every certificate. A nonzero Ue result is reported as error 690
 /// before any chain is built.
 /// </summary>
 public static void S(etP certificate, Bha trustedCertificates)
  {
 if (certificate == null)
  {
 return;
 }
 if (trustedCertificates.Count == 0)
  {
 return;
 }
 if (certificate.Ue()!=0)
  {
 throw new ewr(690,"The certificate is expired.");
 }
 VerifyChain(certificate,trustedCertificates);
	}

 /// <summary>
 /// An empty or blank source is ignored. Any failure inside the try, including the 303 and 0 errors
 /// raised there, reaches the caller wrapped as error 691.
 /// </summary>
 public static void Y(string source, Bha certificates, string charset, int timeout)
  {
 if ((source == null) || (source.Trim().Length == 0))
  {
 return;
 }

 if ((charset == null) || (charset.Trim().Length == 0))
 charset = "ISO-8859-1";

 try
  {
 // Order matters: an existing path is read first, so file contents that begin with a URL are then
 // downloaded as well. A value that is not an existing path but looks like one is rejected as a
 // missing file.
 if (new Bhq(source).pp())
  {
 source = ReadFile(source,charset);
 }
 else
  {
 if (LooksLikeFilePath(source))
  {
 throw new ewr(303,"Could not find file '" + source + "'.");
 }
 }

 if (ewa.lP(source))
  {
 throw new ewr(0,"The trusted certificates data is empty.");
 }

 string prefix = ewa.Bl(source,0,10).ToLower(System.Globalization.CultureInfo.InvariantCulture);

 if (prefix.StartsWith("http://",StringComparison.Ordinal)||prefix.StartsWith("https://",StringComparison.Ordinal))
  {
 source = Download(source,charset,timeout);
 }

 BtL trustList = new BtL();
 trustList.k(source);
 trustList.R(certificates);
 }
 catch (System.Exception ex)
  {
 throw new ewr(ex,691,"Failed to import trusted certificates : " + ewr.n(ex));
 }
	}

 /// <summary>
 /// A blank subject becomes "*". Only store type 8 passes the certificate data to Bti.E as a file
 /// name; other types pass an empty name, so Bti.E appends the Bhu.Y() result to the path. An
 /// IOException while writing is wrapped in ewr, while one on closing is ignored.
 /// </summary>
 public static string bl(string certificateData, int storeType, string subject, string tempDirectory, Object lockObject)
  {
 if ((subject == null) || (subject.Trim().Length == 0))
  {
 subject = "*";
 }

 etP certificate = new etP(storeType, certificateData, "", subject);
 byte[] encoded = certificate.vh();
 string path = "";
 if (storeType==8)
  {
 path = Bti.E(tempDirectory,certificateData,lockObject);
 }
 else
  {
 path = Bti.E(tempDirectory,"",lockObject);
 }
 BSi stream = null;
 try
  {
 stream = new BSC(path);
 stream.vK(encoded);
 stream.Uv();
 }
 catch (System.IO.IOException ex)
  {
 throw new ewr(ex);
 }
 finally
  {
 if (stream != null)
  {
 try
  {
 stream.vQ();
 }
 catch (System.IO.IOException)
  {
 }
 }
 }

 return path;
	}

 private static string ReadFile(string path, string charset)
  {
 BSS stream = null;
 try
  {
 Bhq file = new Bhq(path);
 stream = new BSS(path);

 // The buffer size comes from pZ() cast to int, and the bytes are decoded with the given charset.
 byte[] buffer = new byte[(int)file.pZ()];
 stream.TJ(buffer);

 return System.Text.Encoding.GetEncoding(charset).GetString(buffer,0,buffer.Length);
 }
 finally
  {
 if (stream!=null)
  {
 try
  {
 stream.vQ();
 }
 catch (System.IO.IOException)
  {
 }
 }
 }
	}

 private static string Download(string url, string charset, int timeout)
  {
 etf client = new etf(null,new Object());
 client.GD(timeout);
 client.B(url);
 byte[] data = client.hF();
 return System.Text.Encoding.GetEncoding(charset).GetString(data,0,data.Length);
	}

 /// <summary>
 /// Values longer than 256 characters, or containing a URL scheme or any listed marker, count as
 /// data rather than a path. For example, "C:\lists\tl.xml" returns true, while text containing
 /// '&lt;' returns false.
 /// </summary>
 private static bool LooksLikeFilePath(string value)
  {
 if (value.Length>256)
  {
 return false;
 }

 String[] markers = {"http://","https://","*","?","\"","<",">","|"};

 for (int i=0; i<markers.Length; i++)
  {
 if (value.Contains(markers[i]))
  {
 return false;
 }
 }

 return true;
	}

 private static void VerifyChain(etP certificate, Bha trustedCertificates)
  {
 try
  {
 System.Security.Cryptography.X509Certificates.X509Certificate2 target = ToX509Certificate(certificate);

 // Passing false selects the current user's context instead of the machine's.
 System.Security.Cryptography.X509Certificates.X509Chain chain = new System.Security.Cryptography.X509Certificates.X509Chain(false);

 // Thumbprints of the trusted certificates, compared later against the certificates in the chain.
 Bha trustedIssuers = new Bha();
 for (int i = 0; i < trustedCertificates.Count; i++)
  {
 etP trusted = (etP)(trustedCertificates.k(i));
 System.Security.Cryptography.X509Certificates.X509Certificate2 trustedCert = ToX509Certificate(trusted);
 chain.ChainPolicy.ExtraStore.Add(trustedCert);
 trustedIssuers.Add(trustedCert.Thumbprint);
 }

 // Only the end certificate is checked online for revocation; an unknown certificate authority and
 // an unknown revocation status are allowed, so Build can succeed without a system-trusted root.
 chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
 chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EndCertificateOnly;
 chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.AllowUnknownCertificateAuthority | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreEndRevocationUnknown | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreRootRevocationUnknown;

 bool built = chain.Build(target);

 if (!built)
  {
 throw new ewr(690,"Failed to build certificate chain.");
 }

 // The last chain element is the root; acceptance depends on a certificate in the chain matching
 // a trusted certificate.
 if (chain.ChainElements.Count>0)
  {
 System.Security.Cryptography.X509Certificates.X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;

 bool found = false;
 // Any chain element may match, not only the root. For a leaf, intermediate and root chain where
 // only the intermediate is trusted, the intermediate's thumbprint matches and the certificate is
 // accepted. Thumbprints are compared ignoring case.
 for (int i=0; i<trustedIssuers.Count && !found; i++)
  {
 String issuer = (String)trustedIssuers.k(i);

 for (int e=0; e<chain.ChainElements.Count; e++)
  {
 if (String.Equals(chain.ChainElements[e].Certificate.Thumbprint,issuer,StringComparison.OrdinalIgnoreCase))
  {
 found = true;
 break;
 }
 }
 }

 if (!found)
  {
 throw new ewr(690,"Certificate chain verification failed. The root certificate is not trusted: \"" + root.Issuer + "\"");
 }
 }
 }
 catch (System.Exception ex)
  {
 // Every exception, including the 690 errors thrown above, is rethrown as a new 690 that keeps
 // only its message.
 throw new ewr(690,ex.Message);
 }
	}

 private static System.Security.Cryptography.X509Certificates.X509Certificate2 ToX509Certificate(etP certificate)
  {
 // Any exception from de() is ignored and leaves the handle zero, so the certificate is then built
 // from its raw data.
 IntPtr handle = IntPtr.Zero;
 try
  {
 handle = certificate.de();
 }
 catch (System.Exception)
  {
 }
 if (handle!=IntPtr.Zero)
  {
 return new System.Security.Cryptography.X509Certificates.X509Certificate2(handle);
 }
 else
  {
 byte[] data = certificate.vv();
 int storeType = certificate.vd();
 string password = certificate.vU();

 bool decode = false;
 switch (storeType)
  {
 case 2:
 case 6:
 case 8:
 case 11:
 case 13:
 	decode = true;
	break;
 }
 // For store types 2, 6, 8, 11 and 13, the data goes through ewa.Br and the result is given to the
 // (string, string) constructor, which treats it as a file name. Other types pass the bytes
 // directly.
 if (decode)
  {
 string decoded = ewa.Br(data);
 return new System.Security.Cryptography.X509Certificates.X509Certificate2(decoded,password);
 }
 else
  {
 return new System.Security.Cryptography.X509Certificates.X509Certificate2(data,password);
 }
 }
	}
 } // BtL
} // alviVia
