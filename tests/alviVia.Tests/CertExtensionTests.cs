using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using AsyncEdi = nsoftware.@async.IPWorksEDI;
using BigInteger = Org.BouncyCastle.Math.BigInteger;
using SyncEdi = nsoftware.IPWorksEDI;

namespace alviVia.Tests {
	/// <summary>
	/// The certificate extensions of both public trees, read from a certificate the test makes: the
	/// async engine's certificate (No.Ys, as the certificate manager MK takes them) and the sync
	/// CertExtension built from each extension of the certificate.
	/// </summary>
	public class CertExtensionTests {
		private static readonly byte[] BasicConstraintsDer = new BasicConstraints(true).GetEncoded();
		private static readonly GeneralNames AltNames = new GeneralNames(new GeneralName(GeneralName.DnsName, "edi.example.test"));

		private static byte[] MakeCertificate() {
			RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
			keys.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new SecureRandom(), 1024, 12));
			var pair = keys.GenerateKeyPair();
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			X509Name name = new X509Name("CN=Extensions Test");
			generator.SetSerialNumber(BigInteger.Two);
			generator.SetIssuerDN(name);
			generator.SetSubjectDN(name);
			generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
			generator.SetPublicKey(pair.Public);
			generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
			generator.AddExtension(X509Extensions.SubjectAlternativeName, false, AltNames);
			return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private)).GetEncoded();
		}

		[Fact]
		public void AsyncCertificateExtensionsAreRead() {
			No cert = new No(9, MakeCertificate(), "", "*");
			AsyncEdi.CertExtensionList list = new AsyncEdi.CertExtensionList(cert.Ys(), true);
			Assert.Equal(2, list.Count);
			Assert.Equal("2.5.29.19", list[0].OID);
			Assert.True(list[0].Critical);
			Assert.Equal(BasicConstraintsDer, list[0].ValueB);
			Assert.Equal("2.5.29.17", list[1].OID);
			Assert.False(list[1].Critical);
			Assert.Equal(AltNames.GetEncoded(), list[1].ValueB);
			Assert.Contains("edi.example.test", list[1].Value);
			Assert.Throws<NotSupportedException>(() => list.Add(new AsyncEdi.CertExtension("1.2.3", new byte[] { 5, 0 }, false)));
		}

		[Fact]
		public void SyncCertificateExtensionsAreRead() {
			var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(MakeCertificate());
			SyncEdi.CertExtensionList list = new SyncEdi.CertExtensionList(new Bha(), false);
			foreach (System.Security.Cryptography.X509Certificates.X509Extension extension in cert.Extensions) {
				list.Add(new SyncEdi.CertExtension(extension.Oid.Value, extension.RawData, extension.Critical));
			}
			SyncEdi.CertExtensionList copy = (SyncEdi.CertExtensionList)list.Clone();
			Assert.Equal(2, copy.Count);
			Assert.Equal("2.5.29.19", copy[0].OID);
			Assert.True(copy[0].Critical);
			Assert.Equal(BasicConstraintsDer, copy[0].ValueB);
			Assert.Equal("2.5.29.17", copy[1].OID);
			Assert.False(copy[1].Critical);
			Assert.Contains("edi.example.test", copy[1].Value);
		}
	}
}
