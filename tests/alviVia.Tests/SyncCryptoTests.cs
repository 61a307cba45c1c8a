/*
 * Exercises the alviVia crypto types through their own calls and, where possible, checks them
 * against .NET or BouncyCastle. The cases cover symmetric encryption in whole messages and in
 * pieces, RSA, DSA and EC signatures, ECDH agreement, key-packet round trips, CMS decryption,
 * password key derivation and cloning a running hash. Each test builds fresh instances, and where
 * a helper returns a new cipher for each call, the encrypting and decrypting sides never share
 * state.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The sync engine's crypto provider (eJf, with the EC key JzK): the cipher
	/// component of the first commit (BMg) encrypting and decrypting through it, the OpenPGP CFB
	/// it runs in pieces, signatures made and checked (RSA, DSA, ECDSA, Ed25519), the ECDH key
	/// agreement of OpenPGP, the password key derivation and a copied running hash.
	/// </summary>
	public class SyncCryptoTests {
		/// <summary>
		/// Bytes 1 to 32 serve as the 256-bit AES key; Cipher takes its first 16 bytes for the
		/// other algorithm.
		/// </summary>
		private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
		/// <summary>
		/// Bytes 100 to 115 give the 16-byte AES IV; the 8-byte IV for the other algorithm is its
		/// first half.
		/// </summary>
		private static readonly byte[] Iv = Enumerable.Range(100, 16).Select(i => (byte)i).ToArray();
		/// <summary>
		/// The text is 75 ASCII bytes, so it spans several 16-byte and 8-byte blocks and ends
		/// partway through one.
		/// </summary>
		private static readonly byte[] Plain = Encoding.ASCII.GetBytes("ISA*00*          *00*          *ZZ*SENDER~ a message longer than two blocks");

		/// <summary>
		/// Returns a new BMg keyed for the algorithm: 0 takes the 32-byte key and 16-byte IV,
		/// anything else takes 16 key bytes and 8 IV bytes.
		/// </summary>
		private static BMg Cipher(int algorithm) {
			BMg cipher = new BMg(null, null, algorithm);
			cipher.P(algorithm == 0 ? Key : Key.Take(16).ToArray());
			cipher.n(algorithm == 0 ? Iv : Iv.Take(8).ToArray());
			return cipher;
		}

		[Fact]
		public void CipherComponentRoundTripsWithPkcs7Padding() {
			// AES (the .NET class) and Blowfish (BouncyCastle), CBC with PKCS#7, the defaults
			foreach (int algorithm in new[] { 0, 1 }) {
				byte[] encrypted = Cipher(algorithm).j(Plain, true);
				int block = algorithm == 0 ? 16 : 8;
				// PKCS#7 always adds 1 to block bytes, so 75 bytes give (75/16+1)*16 = 80 for AES
				// and (75/8+1)*8 = 80 for the 8-byte block.
				Assert.Equal((Plain.Length / block + 1) * block, encrypted.Length);
				Assert.Equal(Plain, Cipher(algorithm).w(encrypted, true));
			}
			// the .NET result for AES-CBC-PKCS7 is the same
			using (Aes aes = Aes.Create()) {
				// Aes.Create defaults to CBC with PKCS7, so the library result has to match byte
				// for byte.
				Assert.Equal(aes.CreateEncryptor(Key, Iv).TransformFinalBlock(Plain, 0, Plain.Length), Cipher(0).j(Plain, true));
			}
			// a wrong key breaks the padding
			BMg wrong = Cipher(0);
			// Decrypting with a key other than the one that encrypted is expected to throw while
			// the padding is removed.
			wrong.P(new byte[32]);
			Assert.ThrowsAny<Exception>(() => wrong.w(Cipher(0).j(Plain, true), true));
		}

		[Fact]
		public void CipherComponentDecryptsInPiecesWithThePrefixedIv() {
			BMg encrypter = Cipher(0);
			// R(true) is set on both sides; the decrypter receives no IV through n and must take
			// it from the head of the encrypted data.
			encrypter.R(true);
			byte[] encrypted = encrypter.j(Plain, true);
			BMg decrypter = new BMg(null, null, 0);
			decrypter.P(Key);
			decrypter.R(true);
			// the 16-byte IV arrives split over the first two pieces
			byte[] back = decrypter.w(encrypted.Take(5).ToArray(), false)
				.Concat(decrypter.w(encrypted.Skip(5).Take(30).ToArray(), false))
				.Concat(decrypter.w(encrypted.Skip(35).ToArray(), true)).ToArray();
			Assert.Equal(Plain, back);
		}

		[Fact]
		public void OpenPgpCfbRunsInPiecesOfAnyLength() {
			eJf enc = new eJf();
			enc.R("AES", Key, Iv, true, CipherMode.CFB, PaddingMode.None, 0, "");
			// Encrypts in pieces of 5 and 70 bytes, so CFB state has to carry across a boundary
			// that falls inside a block.
			byte[] first = enc.B(Plain, 0, 5, false), rest = enc.B(Plain, 5, Plain.Length - 5, true);
			byte[] encrypted = first.Concat(rest).ToArray();
			// With no padding, CFB output is exactly as long as its input.
			Assert.Equal(Plain.Length, encrypted.Length);
			// full-block CFB: the first block is the plain text xor E(IV)
			using (Aes aes = Aes.Create()) {
				aes.Mode = CipherMode.ECB; aes.Padding = PaddingMode.None;
				// ECB encryption of the IV alone gives the first keystream block, E(IV).
				byte[] stream = aes.CreateEncryptor(Key, null).TransformFinalBlock(Iv, 0, 16);
				Assert.Equal(Plain.Take(16).Select((b, i) => (byte)(b ^ stream[i])), encrypted.Take(16));
			}
			eJf dec = new eJf();
			dec.R("AES", Key, Iv, true, CipherMode.CFB, PaddingMode.None, 0, "");
			// Decrypts in pieces of 21 and 54 bytes, a split different from the one used to
			// encrypt.
			byte[] back = dec.D(encrypted, 0, 21, false).Concat(dec.D(encrypted, 21, encrypted.Length - 21, true)).ToArray();
			Assert.Equal(Plain, back);
		}

		[Fact]
		public void SignaturesVerifyAndCatchChanges() {
			byte[] digest = SHA256.Create().ComputeHash(Plain), other = SHA256.Create().ComputeHash(Key);
			using (RSA rsa = RSA.Create()) {
				// The signer gets the private parameters and the verifier only the public ones, so
				// verification cannot lean on private data.
				eJf signer = new eJf(); signer.t(rsa.ExportParameters(true));
				eJf verifier = new eJf(); verifier.t(rsa.ExportParameters(false));
				byte[] signature = signer.L(digest, "SHA256");
				Assert.True(verifier.u(signature, digest, "SHA256"));
				Assert.False(verifier.u(signature, other, "SHA256"));
				// RSA encryption of a session key
				Assert.Equal(Key, signer.i(verifier.F(Key)));
			}
			using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(1024)) {
				byte[] sha1 = SHA1.Create().ComputeHash(Plain);
				eJf signer = new eJf(); signer.u(dsa.ExportParameters(true));
				byte[] signature = signer.H(sha1, "SHA1");
				// A 1024-bit DSA key has a 160-bit q, so r and s take 20 bytes each: 40 in all.
				Assert.Equal(40, signature.Length);
				Assert.True(signer.o(signature, sha1, "SHA1"));
				Assert.False(signer.o(signature, SHA1.Create().ComputeHash(Key), "SHA1"));
			}
			foreach (int curve in new[] { 0, 3 }) {
				JzK key = eJf.a(curve); // P-256, Ed25519
				eJf signer = new eJf(); signer.H(key);
				// fv() selects the signing and verifying call pair used for this key.
				byte[] signature = key.fv() ? signer.o(digest) : signer.k(digest);
				// The signature is two values, each S() bytes long, written one after the other.
				Assert.Equal(key.S() * 2, signature.Length);
				JzK pub = new JzK { uzs = curve };
				// Builds a public-only key on the same curve, through W or through o(Y(false))
				// depending on fv().
				if (key.fv()) pub.W = key.W; else pub.o(key.Y(false));
				eJf verifier = new eJf(); verifier.H(pub);
				Assert.True(key.fv() ? verifier.nU(digest, signature) : verifier.nn(digest, signature));
				Assert.False(key.fv() ? verifier.nU(other, signature) : verifier.nn(other, signature));
			}
		}

		[Fact]
		public void EcdhBothSidesDeriveTheSameKey() {
			// Both sides pass the same fixed parameters, so only the key pairs decide the result.
			byte[] oid = { 8, 42, 134, 72, 206, 61, 3, 1, 7 }, alg = { 0x12 }, kdf = { 3, 1, 8, 7 };
			foreach (int curve in new[] { 0, 5 }) { // P-256, Curve25519
				JzK recipient = eJf.a(curve), ephemeral = eJf.a(curve);
				JzK recipientPublic = new JzK { uzs = curve, W = recipient.W };
				JzK ephemeralPublic = new JzK { uzs = curve, W = ephemeral.W };
				if (!recipient.L()) { recipientPublic.o(recipient.Y(false)); ephemeralPublic.o(ephemeral.Y(true)); }
				eJf sender = new eJf(); sender.H(ephemeral);
				eJf receiver = new eJf(); receiver.H(recipient);
				// The sender combines the ephemeral private key with the recipient's public key,
				// and the receiver the reverse; equal 32-byte outputs show the agreement.
				byte[] sent = sender.O(recipientPublic, "SHA256", oid, alg, kdf, Plain, Iv);
				Assert.Equal(32, sent.Length);
				Assert.Equal(sent, receiver.O(ephemeralPublic, "SHA256", oid, alg, kdf, Plain, Iv));
				// Changing only the last argument has to change the derived key.
				Assert.NotEqual(sent, receiver.O(ephemeralPublic, "SHA256", oid, alg, kdf, Plain, Key));
			}
		}

		[Fact]
		public void BrainpoolKeyPacketIsWrittenWithTheCurveItWasReadWith() {
			foreach (string curve in new[] { "brainpoolP256r1", "brainpoolP384r1", "brainpoolP512r1" }) {
				// A version 4 ECDSA key packet body whose point is the curve's generator.
				byte[] oid = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(curve).GetEncoded().Skip(1).ToArray();
				byte[] point = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetByName(curve).G.GetEncoded(false);
				// An uncompressed point starts with 0x04, whose top set bit is bit 3, so the MPI
				// bit count is the byte length times 8 minus 5, for example 65*8-5 = 515.
				int bits = point.Length * 8 - 5;
				// The body is version 4, a four-byte creation time, algorithm 19, the OID, a
				// big-endian two-byte bit count and then the point.
				byte[] body = new byte[] { 4, 0x5f, 0, 0, 0, 19 }.Concat(oid).Concat(new[] { (byte)(bits >> 8), (byte)bits }).Concat(point).ToArray();
				BJY key = new BJY();
				key.i(body, body.Length);
				// The key set again, the packet is written anew.
				key.xc(key.bL());
				Assert.Equal(body, key.n());
			}
		}

		[Fact]
		public void Version2KeyPacketIsWrittenWithItsValidityDays() {
			// Version 2, creation time, 90 days of validity, algorithm 1, then n and e as MPIs.
			byte[] body = { 2, 0x5f, 0, 0, 0, 0, 90, 1, 0, 16, 0xc1, 0xd3, 0, 17, 1, 0, 1 };
			BJY key = new BJY();
			key.i(body, body.Length);
			Assert.Equal(90, key.GetValidDays());
			key.xc(key.bL());
			Assert.Equal(body, key.n());
		}

		/// <summary>
		/// Collects whatever arrives through AZ, which is where the decrypted content is expected;
		/// data sent to Ws and Wb is dropped.
		/// </summary>
		private sealed class Collected : eaS {
			public readonly System.IO.MemoryStream Data = new System.IO.MemoryStream();
			public void AZ(byte[] data, int offset, int length, bool finish) { Data.Write(data, offset, length); }
			public void Ws(byte[] data, int offset, int length, bool finish) { }
			public void Wb(byte[] data, int offset, int length, bool finish) { }
		}

		/// <summary>
		/// The key pair's own private key signs the certificate, whatever issuer name it carries;
		/// it is valid from a day ago to a year ahead.
		/// </summary>
		private static Org.BouncyCastle.X509.X509Certificate Certificate(string issuer, string subject, long serial, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keys) {
			Org.BouncyCastle.X509.X509V3CertificateGenerator generator = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
			generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(serial));
			generator.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name(issuer));
			generator.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name(subject));
			generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
			generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
			generator.SetPublicKey(keys.Public);
			return generator.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
		}

		[Fact]
		public void DecryptionFallsBackToTheRecipientThatMatchedOnlyOnSerialNumber() {
			Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
			generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
			Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair own = generator.GenerateKeyPair(), other = generator.GenerateKeyPair();
			Org.BouncyCastle.X509.X509Certificate ownCert = Certificate("CN=Recipient, O=Test", "CN=Recipient, O=Test", 0x1234abcd, own);
			Org.BouncyCastle.Pkcs.Pkcs12Store store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
			// The key and its own certificate go into a PKCS#12 file under the password pw.
			store.SetKeyEntry("key", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(own.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(ownCert) });
			System.IO.MemoryStream pfx = new System.IO.MemoryStream();
			store.Save(pfx, "pw".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
			// The first RecipientInfo names the own key and serial number under another issuer; the second
			// (its longer issuer sorts it last) is for another key.
			Org.BouncyCastle.Cms.CmsEnvelopedDataGenerator envelope = new Org.BouncyCastle.Cms.CmsEnvelopedDataGenerator();
			// This certificate has the same serial number and key but a different issuer, so only
			// the serial matches the own certificate.
			envelope.AddKeyTransRecipient(Certificate("CN=CA", "CN=Recipient, O=Test", 0x1234abcd, own));
			envelope.AddKeyTransRecipient(Certificate("CN=Another Certificate Authority, O=Test", "CN=Other, O=Test", 0x5678, other));
			byte[] message = envelope.Generate(new Org.BouncyCastle.Cms.CmsProcessableByteArray(Plain), Org.BouncyCastle.Cms.CmsEnvelopedGenerator.Aes128Cbc).GetEncoded();
			string ownPem = "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(ownCert.GetEncoded()) + "\n-----END CERTIFICATE-----\n";
			Collected output = new Collected();
			eoo decryptor = new eoo(null, output, new etP(3, pfx.ToArray(), "pw", "*"), ownPem, null);
			// Passes the whole message in one call; M then finishes it, after which the output has
			// to hold the plain text.
			decryptor.n(message, 0, message.Length);
			decryptor.M();
			Assert.Equal(Plain, output.Data.ToArray());
		}

		[Fact]
		public void PasswordKeyDerivationMatchesRfc6070() {
			// PBKDF2 with HMAC-SHA1 over password and salt, with 2 iterations and 20 bytes of
			// output.
			byte[] key = eJf.S("HMAC-SHA1", Encoding.ASCII.GetBytes("password"), Encoding.ASCII.GetBytes("salt"), 2, 20);
			Assert.Equal("ea6c014dc72d6f8ccd1ed92ace1d41f0d8de8957", BitConverter.ToString(key).Replace("-", "").ToLowerInvariant());
		}

		[Fact]
		public void CopiedHashRunsOnApart() {
			eJf hash = new eJf();
			hash.n("SHA1", 0);
			hash.M(Plain, 0, 10, false);
			// The copy is taken after 10 bytes; from then on each hash takes its own input.
			eJf copy = hash.GM();
			hash.M(Plain, 10, Plain.Length - 10, true);
			copy.M(Key, 0, Key.Length, true);
			Assert.Equal(SHA1.Create().ComputeHash(Plain), hash.z());
			// The copy's digest covers the first 10 bytes followed by Key, so nothing fed to the
			// original after the copy leaked in.
			Assert.Equal(SHA1.Create().ComputeHash(Plain.Take(10).Concat(Key).ToArray()), copy.z());
		}
	}
}
