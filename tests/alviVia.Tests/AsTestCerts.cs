/*
 * Generates two self-signed RSA certificates with their keys when the class is first used, each
 * handed out as PKCS#12 bytes and as the DER certificate; tests can also call Make for extra ones.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace alviVia.Tests {
	/// <summary>Self-signed RSA certificates the AS1/AS2/AS3 tests make once per run: a PFX (password "pw") and the DER of each.</summary>
	internal static class AsTestCerts {
		public static readonly byte[] SenderPfx, SenderDer, ReceiverPfx, ReceiverDer;

		static AsTestCerts() {
			Make("CN=AS Sender, O=Test", out SenderPfx, out SenderDer);
			Make("CN=AS Receiver, O=Test", out ReceiverPfx, out ReceiverDer);
		}

		internal static void Make(string subject, out byte[] pfx, out byte[] der) {
			SecureRandom random = new SecureRandom();
			RsaKeyPairGenerator keys = new RsaKeyPairGenerator();
			keys.Init(new KeyGenerationParameters(random, 1024));
			AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
			X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
			// The serial is a random 64-bit probable prime, so it is positive and almost surely
			// differs between certificates.
			gen.SetSerialNumber(BigInteger.ProbablePrime(64, random));
			// Issuer and subject are the same name and the certificate is signed with its own
			// private key, which makes it self-signed.
			gen.SetIssuerDN(new X509Name(subject));
			gen.SetSubjectDN(new X509Name(subject));
			// Valid from a day back, so a clock slightly behind still accepts it, up to a year
			// ahead.
			gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
			gen.SetPublicKey(pair.Public);
			X509Certificate cert = gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
			der = cert.GetEncoded();
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			// The key sits under the alias "key" with a chain of just its own certificate, and the
			// store is saved with the password "pw".
			store.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
			MemoryStream output = new MemoryStream();
			store.Save(output, "pw".ToCharArray(), random);
			pfx = output.ToArray();
		}
	}
}
