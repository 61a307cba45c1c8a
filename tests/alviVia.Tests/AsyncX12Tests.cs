/*
 * Each test builds fresh RSA or elliptic-curve keys, with .NET or BouncyCastle, and passes them
 * through the library's packet and keyring types. Helpers turn a key into a sealed packet
 * (SecretKey) or a BouncyCastle secret keyring (SecretKeyring), and DecodeOne reads a keyring
 * back. The tests check byte-exact round trips and that a wrong passphrase fails with Jqo code
 * 122. Signatures and sealed session keys are also handed to BouncyCastle, so they are checked
 * against a second implementation.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async OpenPGP chain the async X12 engines (JwK, JwC, Jwh in hjewm7q.cs; tested in
	/// AsyncX12Tests.X12.cs) are built on: the secret-key packet (JNr) sealed under a
	/// passphrase and opened again (JNq.I), its key file of a keybox keyring (JNq), the
	/// compressed-data packet (Jiv) with each OpenPGP compression, and the transferable key (JNw):
	/// keyrings read and written, signatures, session keys, and keys changed (checked against
	/// BouncyCastle as well).
	/// </summary>
	public partial class AsyncX12Tests {
		/// <summary>
		/// ExportParameters(true) includes the private parts, so D is present for the comparisons.
		/// The parameters are returned after the using block disposes the RSA object.
		/// </summary>
		private static RSAParameters RsaKey() {
			using (RSA rsa = RSA.Create()) {
				rsa.KeySize = 1024;
				return rsa.ExportParameters(true);
			}
		}

		/// <summary>
		/// Ns is called with the key before o is called with the passphrase; callers then serialize
		/// the result with R or F.
		/// </summary>
		private static JNr SecretKey(RSAParameters key, string passphrase) {
			JNr packet = new JNr();
			packet.Ns(key);
			packet.o(passphrase);
			return packet;
		}

		[Fact]
		public void SecretKeyPacketOpensOnlyWithItsPassphrase() {
			RSAParameters key = RsaKey();
			// The body is read back into a separate JNr, so nothing carries over from the writing
			// object except these bytes.
			byte[] body = SecretKey(key, "secret").R();
			JNr read = new JNr();
			read.i(body, body.Length);
			// The test expects dj() to be false while no passphrase has been given.
			Assert.False(read.dj());
			read.L("secret");
			// For example, if D begins 0x00 0x7F, the expected array starts at 0x7F.
			Assert.Equal(key.D.SkipWhile(b => b == 0).ToArray(), read.t()); // an MPI holds no leading zero
			JNr wrong = new JNr();
			wrong.i(body, body.Length);
			// A second reader is used for the wrong passphrase, so the successful unlock above
			// cannot affect it.
			Assert.Equal(122, Assert.Throws<Jqo>(() => wrong.L("guess")).n());
		}

		/// <summary>
		/// The theory runs once for each compression id: 1, 2 and 3.
		/// </summary>
		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		public async Task CompressedDataPacketRoundTrips(byte algorithm) {
			// The string is 200 copies of an 18-character segment, 3600 bytes in all. The size
			// check below therefore needs V() to be under 900 (3600 / 4).
			byte[] text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("ISA*00*compressed~", 200)));
			Jiv packet = new Jiv();
			packet.X(algorithm);
			await packet.X(text, text.Length);
			Assert.True(packet.V() < text.Length / 4);
			JoP output = new JoP();
			// Whatever C writes into output must match the original text byte for byte.
			await packet.C(output);
			Assert.Equal(text, output.t());
		}

		[Fact]
		public async Task SecretKeyFileRoundTrips() {
			RSAParameters key = RsaKey();
			// GetTempFileName creates an empty file. The finally block deletes it even when an
			// assertion fails.
			string path = Path.GetTempFileName();
			try {
				await SecretKey(key, "secret").F(path);
				Assert.Contains("protected-private-key", File.ReadAllText(path));
				JNr read = new JNr();
				await read.t(path);
				read.L("secret");
				// Here D is compared as exported, with no zero bytes stripped, unlike the packet
				// round trip.
				Assert.Equal(key.D, read.t());
				JNr wrong = new JNr();
				// The second reader gets the path through R, not the awaited t, and must still
				// refuse the wrong passphrase with 122.
				wrong.R(path);
				Assert.Equal(122, Assert.Throws<Jqo>(() => wrong.L("guess")).n());
			} finally {
				File.Delete(path);
			}
		}

		// A secret keyring made by BouncyCastle: an RSA primary key (certify and sign) with the user
		// id, and an RSA encryption subkey, both under passphrase.
		private static byte[] SecretKeyring(string userId, string passphrase, out byte[] fingerprint) {
			// Both pairs come from one generator: exponent 65537, 1024 bits, certainty 12.
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
			generator.Init(new Org.BouncyCastle.Crypto.Parameters.RsaKeyGenerationParameters(Org.BouncyCastle.Math.BigInteger.ValueOf(65537), random, 1024, 12));
			// The creation time is set a minute back, so it lies before any signature the tests
			// make afterwards.
			DateTime now = DateTime.UtcNow.AddMinutes(-1);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair primary = new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaGeneral, generator.GenerateKeyPair(), now);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair encryption = new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaGeneral, generator.GenerateKeyPair(), now);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureSubpacketGenerator flags = new Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureSubpacketGenerator();
			flags.SetKeyFlags(false, Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyFlags.CanCertify | Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyFlags.CanSign);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyRingGenerator ring = new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyRingGenerator(Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature.PositiveCertification,
				primary, userId, Org.BouncyCastle.Bcpg.SymmetricKeyAlgorithmTag.Aes128, passphrase.ToCharArray(), true, flags.Generate(), null, random);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureSubpacketGenerator encrypt = new Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureSubpacketGenerator();
			encrypt.SetKeyFlags(false, Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyFlags.CanEncryptCommunications | Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyFlags.CanEncryptStorage);
			ring.AddSubKey(encryption, encrypt.Generate(), null);
			// Only the primary key's fingerprint is returned; the tests compare it in upper-case
			// hex against L().
			fingerprint = primary.PublicKey.GetFingerprint();
			return ring.GenerateSecretKeyRing().GetEncoded();
		}

		/// <summary>
		/// A test that uses this helper fails unless decoding counts zero errors in Joe and yields
		/// exactly one key.
		/// </summary>
		private static JNw DecodeOne(byte[] data) {
			Joi keys = new Joi();
			Joe errors = new Joe();
			JNw.E(data, data.Length, keys, true, errors);
			Assert.Equal(0, errors.t());
			// Joi is enumerated as plain objects, so it is cast before Assert.Single.
			Assert.Single(keys.Cast<object>());
			return (JNw)keys[0];
		}

		[Fact]
		public void KeyringKeyReadsBackSignsAndVerifies() {
			byte[] fingerprint;
			JNw secret = DecodeOne(SecretKeyring("Edi Partner <edi@example.com>", "secret", out fingerprint));
			Assert.True(secret.P());
			// BitConverter gives pairs such as "AB-CD"; removing the dashes gives "ABCD", the form
			// L() is expected to return.
			Assert.Equal(BitConverter.ToString(fingerprint).Replace("-", ""), secret.L());
			JoP encoded = new JoP();
			Joi list = new Joi();
			list.Add(secret);
			// The one-key list is written and decoded again, so every later check runs on the
			// re-read key, not the original.
			JNw.i(list, encoded);
			JNw read = DecodeOne(encoded.t());
			Assert.Equal(secret.L(), read.L());
			Assert.Equal("Edi Partner <edi@example.com>", read.g());
			// A 20-byte fingerprint gives 40 hex characters. Substring(24) keeps the last 16, and
			// the test expects Ny to accept them after "0x", as well as the bare email address.
			Assert.True(read.Ny("edi@example.com") && read.Ny("0x" + secret.L().Substring(24)));
			// The wrong passphrase is tried first; the right one must still work after that
			// failure.
			Assert.Equal(122, Assert.Throws<Jqo>(() => read.Nl("guess")).n());
			read.Nl("secret");
			JNw publicKey = new JNw();
			read.NI(publicKey);
			// The copy made by NI must report P() false, where the secret key reported true.
			Assert.False(publicKey.P());
			// Each call makes a new hash, so signing and the two checks do not share one. Id 8 is
			// used here, for signing and for Jiu.i, and all three must agree.
			Func<string, xe> hashOf = text => { xe hash = Jiu.P(8); byte[] bytes = Encoding.ASCII.GetBytes(text); Jiu.F(hash, bytes, bytes.Length); return hash; };
			JKP signature = new JKP();
			read.I(hashOf("ISA*00*signed~"), 8, "secret", signature, "*", 0, false);
			JoP id = new JoP();
			Jiu.i(signature.fe(), 8, id);
			Assert.True(publicKey.H(signature, id.F(), hashOf("ISA*00*signed~")));
			// The same signature must fail against a hash of different text.
			Assert.False(publicKey.H(signature, id.F(), hashOf("ISA*00*changed~")));
			// BouncyCastle reads and verifies the signature too.
			JoP packet = new JoP();
			Joi signatures = new Joi();
			signatures.Add(signature);
			JNh.a(signatures, packet);
			// BouncyCastle parses the written packet as a signature list, and the first entry is
			// checked.
			Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature other = ((Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureList)new Org.BouncyCastle.Bcpg.OpenPgp.PgpObjectFactory(packet.t()).NextPgpObject())[0];
			other.InitVerify(new Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKeyRing(encoded.t()).GetPublicKey());
			other.Update(Encoding.ASCII.GetBytes("ISA*00*signed~"));
			// BouncyCastle hashes the raw ASCII text itself. The check passes only if JNw signed
			// exactly those bytes under the primary key.
			Assert.True(other.Verify());
		}

		[Fact]
		public void SessionKeyOpensOnlyForItsSecretKey() {
			byte[] fingerprint;
			byte[] ring = SecretKeyring("Edi Partner <edi@example.com>", "secret", out fingerprint);
			JNw secret = DecodeOne(ring);
			JNw publicKey = new JNw();
			secret.NI(publicKey);
			// The session key is the bytes 1 to 32.
			byte[] sessionKey = Enumerable.Range(1, 32).Select(b => (byte)b).ToArray();
			JNo sealedKey = new JNo();
			sealedKey.o(9);
			sealedKey.D(sessionKey, sessionKey.Length);
			publicKey.u(sealedKey, "*", 0);
			// The encryption subkey, not the primary key, receives it.
			Assert.Equal(((JNe)publicKey.q()[0]).g(), BitConverter.ToString(sealedKey.w()).Replace("-", ""));
			JNo read = new JNo();
			// The sealed packet is re-read from its own bytes, using R for the data and i for the
			// length. Each opening attempt below works on its own copy.
			read.i(sealedKey.R(), sealedKey.i());
			secret.w(read, "secret");
			Assert.Equal(9, read.X());
			Assert.Equal(sessionKey, read.z());
			JNo other = new JNo();
			other.i(sealedKey.R(), sealedKey.i());
			// A freshly decoded ring is used, so the earlier unlock of secret cannot carry over to
			// the wrong passphrase. A public-only key fails with 114 even with the right
			// passphrase.
			Assert.Equal(122, Assert.Throws<Jqo>(() => DecodeOne(ring).w(other, "guess")).n());
			Assert.Equal(114, Assert.Throws<Jqo>(() => publicKey.w(other, "secret")).n());
		}

		[Fact]
		public void AddedUserIdSubkeyAndExpirationAreSelfSigned() {
			byte[] fingerprint;
			byte[] ring = SecretKeyring("Edi Partner <edi@example.com>", "secret", out fingerprint);
			JNw secret = DecodeOne(ring);
			JNw publicKey = new JNw();
			secret.NI(publicKey);
			// Three changes are applied in order: the user id is added, then the expiration of
			// 86400 seconds (one day), then a new subkey, each signed with "secret".
			secret.j(secret, "secret", 8, "Second <second@example.com>");
			secret.P(secret, "secret", 86400);
			secret.B("secret", "RSA", "", 1024, 0x02, 0, 8, publicKey);
			// Index 1 of o() is expected to be a JNJ holding the 86400.
			Assert.Equal(86400u, ((JNJ)secret.o()[1]).L());
			JoP encoded = new JoP();
			Joi list = new Joi();
			list.Add(secret);
			JNw.i(list, encoded);
			// DecodeOne checks every self-signature and subkey binding of what it reads.
			JNw read = DecodeOne(encoded.t());
			Assert.Equal(2, read.o().Count);
			Assert.Equal(2, read.q().Count);
			// The subkey added by B is expected to appear in publicKey too, with the same g() as
			// the re-read copy.
			Assert.Equal(((JNe)publicKey.q()[1]).g(), ((JNe)read.q()[1]).g());
			Assert.True(read.Ny("second@example.com"));
			// BouncyCastle accepts the new self-signature and subkey binding, and reads the expiration.
			Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKey master = new Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKeyRing(encoded.t()).GetPublicKey();
			Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature certification = master.GetSignaturesForId("Second <second@example.com>").Cast<Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature>().Single();
			certification.InitVerify(master);
			Assert.True(certification.VerifyCertification("Second <second@example.com>", master));
			// 86400 seconds is 24 × 60 × 60.
			Assert.Equal(86400L, master.GetValidSeconds());
		}

		// An ECDH subkey (P-256, or Curve25519 under an Ed25519 key) made by BouncyCastle: the session
		// key JNw seals to it opens with BouncyCastle and with JNw.
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SessionKeyToAnEcdhKeyOpensWithBouncyCastle(bool curve25519) {
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair master, encryption;
			// In the Curve25519 case the primary key is Ed25519 and the encryption key is X25519.
			// Otherwise both keys are P-256 pairs from one generator.
			if (curve25519) {
				Org.BouncyCastle.Crypto.Generators.Ed25519KeyPairGenerator signing = new Org.BouncyCastle.Crypto.Generators.Ed25519KeyPairGenerator();
				signing.Init(new Org.BouncyCastle.Crypto.Parameters.Ed25519KeyGenerationParameters(random));
				master = signing.GenerateKeyPair();
				Org.BouncyCastle.Crypto.Generators.X25519KeyPairGenerator agreeing = new Org.BouncyCastle.Crypto.Generators.X25519KeyPairGenerator();
				agreeing.Init(new Org.BouncyCastle.Crypto.Parameters.X25519KeyGenerationParameters(random));
				encryption = agreeing.GenerateKeyPair();
			} else {
				Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator generator = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
				generator.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP256r1, random));
				master = generator.GenerateKeyPair();
				encryption = generator.GenerateKeyPair();
			}
			DateTime now = DateTime.UtcNow.AddMinutes(-1);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyRingGenerator ring = new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyRingGenerator(Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature.PositiveCertification,
				new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair(curve25519 ? Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.EdDsa_Legacy : Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.ECDsa, master, now),
				"Edi Partner", Org.BouncyCastle.Bcpg.SymmetricKeyAlgorithmTag.Aes128, Org.BouncyCastle.Bcpg.HashAlgorithmTag.Sha256, "secret".ToCharArray(), true, null, null, random);
			ring.AddSubKey(new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.ECDH, encryption, now), null, null, Org.BouncyCastle.Bcpg.HashAlgorithmTag.Sha256);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKeyRing keys = ring.GenerateSecretKeyRing();
			JNw secret = DecodeOne(keys.GetEncoded());
			JNw publicKey = new JNw();
			secret.NI(publicKey);
			byte[] sessionKey = Enumerable.Range(1, 32).Select(b => (byte)b).ToArray();
			JNo sealedKey = new JNo();
			sealedKey.o(9);
			sealedKey.D(sessionKey, sessionKey.Length);
			// The session key is sealed through the public copy, so only the ECDH subkey's public
			// part is used.
			publicKey.u(sealedKey, "*", 0);
			// The packet, then an (empty) encrypted-data packet for BouncyCastle's reader.
			JoP message = new JoP();
			Joi packets = new Joi();
			packets.Add(sealedKey);
			JNh.a(packets, message);
			// These bytes must follow the session-key packet, so that BouncyCastle's object
			// factory yields a PgpEncryptedDataList.
			message.B(new byte[] { 0xd2, 0x02, 0x01, 0x00 }, 4);
			Org.BouncyCastle.Bcpg.OpenPgp.PgpEncryptedDataList list = (Org.BouncyCastle.Bcpg.OpenPgp.PgpEncryptedDataList)new Org.BouncyCastle.Bcpg.OpenPgp.PgpObjectFactory(message.t()).NextPgpObject();
			// The generator places the primary key first, so Last() is the ECDH subkey.
			Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKey subkey = keys.GetSecretKeys().Cast<Org.BouncyCastle.Bcpg.OpenPgp.PgpSecretKey>().Last();
			// BouncyCastle decrypts the session key with the subkey and must report the algorithm
			// set by o(9) as Aes256.
			Assert.Equal(Org.BouncyCastle.Bcpg.SymmetricKeyAlgorithmTag.Aes256, ((Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKeyEncryptedData)list[0]).GetSymmetricAlgorithm(subkey.ExtractPrivateKey("secret".ToCharArray())));
			JNo read = new JNo();
			read.i(sealedKey.R(), sealedKey.i());
			secret.w(read, "secret");
			// The same packet must also open with JNw and give back the original 32 bytes.
			Assert.Equal(sessionKey, read.z());
		}
	}
}
