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

namespace alviVia.Tests {
	/// <summary>
	/// The certificate extensions of the async tree, read from a certificate the test makes by the
	/// engine's certificate (No.Ys, as the certificate manager AsyncCertManagerEngine takes them). The sync tree has no
	/// engine that reads a certificate's extensions: its CertExtension only wraps what its caller builds.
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
	}
}
