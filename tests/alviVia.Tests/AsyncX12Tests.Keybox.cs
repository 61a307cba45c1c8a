/*
 * A secret key is loaded from bytes, unlocked, written to a keybox folder and read back by a new
 * keyring, whose secret part must then sign a hash that its public part verifies. The second test
 * builds OpenPGP keys with BouncyCastle and adds direct-key and user id signatures from two keys:
 * a signer whose ring is in the data and a stranger whose ring is not. A monitor keeps each
 * signature Jig reports so the test can compare them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The keybox layout of the async keyring (JNx with JNg and JNw), and the signatures of a key
	/// checked against the keys of its ring (Jig).
	/// </summary>
	public partial class AsyncX12Tests {
		[Fact]
		public async Task KeyboxFolderKeepsKeysAndTheirSecretFiles() {
			byte[] fingerprint;
			byte[] ring = SecretKeyring("Edi Partner <edi@example.com>", "secret", out fingerprint);
			JNx keyring = new JNx();
			keyring.WZ(ring, ring.Length);
			(await keyring.w("edi@example.com").SecretKeyPartAsync()).Nl("secret");
			string folder = Path.Combine(Path.GetTempPath(), "kbx" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				await keyring.Y(folder, null, null, true);
				Assert.True(JNg.n(folder));
				Assert.Equal(2, Directory.GetFiles(Path.Combine(folder, "private-keys-v1.d"), "*.key").Length);
				// A fresh JNx reads the folder, so the key found below comes only from what was
				// written there.
				JNx read = new JNx();
				await read.S(folder, null, null);
				Jig key = read.w("edi@example.com");
				JNw publicKey = await key.PublicKeyPartAsync();
				// BitConverter.ToString joins hex pairs with dashes, so bytes 0xAB, 0x01 become
				// "AB-01" and then "AB01" once the dashes are removed.
				Assert.Equal(BitConverter.ToString(fingerprint).Replace("-", ""), publicKey.L());
				JNw secret = await key.SecretKeyPartAsync();
				secret.Nl("secret");
				// Each call builds a new hash with id 8 over the ASCII text, so the signing and
				// the verifying steps get equal digests computed separately.
				Func<string, xe> hashOf = text => { xe hash = Jiu.P(8); byte[] bytes = Encoding.ASCII.GetBytes(text); Jiu.F(hash, bytes, bytes.Length); return hash; };
				JKP signature = new JKP();
				secret.I(hashOf("ISA*00*signed~"), 8, "secret", signature, "*", 0, false);
				JoP id = new JoP();
				Jiu.i(signature.fe(), 8, id);
				Assert.True(publicKey.H(signature, id.F(), hashOf("ISA*00*signed~")));
			} finally {
				Directory.Delete(folder, true);
			}
		}

		// Records each signature the key check reports: user id text, user id, signer user id, type, status.
		private sealed class SignatureMonitor : JiS {
			/// <summary>
			/// One array per reported signature, kept in report order, which the assertions below
			/// rely on.
			/// </summary>
			public readonly List<string[]> Signatures = new List<string[]>();
			public void FireError(int code, string description) { }
			public void P(string message) { }
			public void j(string message) { }
			public void j(Jig key, bool isPublic, bool isSecret) { }
			public void P(string userIdText, string keyId, string userId, string publicKeyAlgorithm, string signerUserId, string hashAlgorithm, string time, int signatureType, int status) {
				Signatures.Add(new[] { userIdText, userId, signerUserId, signatureType.ToString(), status.ToString() });
			}
			public Jig g(string keyId) { return null; }
			public void w(string requestId) { }
		}

		[Fact]
		public async Task KeySignaturesNameTheKeyAndEachSignerApart() {
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
			// All pairs are 1024-bit RSA with exponent 65537, and they share a creation time one
			// minute before the signatures made below.
			generator.Init(new Org.BouncyCastle.Crypto.Parameters.RsaKeyGenerationParameters(Org.BouncyCastle.Math.BigInteger.ValueOf(65537), random, 1024, 12));
			DateTime now = DateTime.UtcNow.AddMinutes(-1);
			Func<Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair> pair = () => new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaGeneral, generator.GenerateKeyPair(), now);
			// Each ring's own user id signature is a positive certification, which is neither type
			// 31 nor 16, so the filters below see only the four signatures the loop adds.
			Func<Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair, string, Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKeyRing> ring = (keys, id) => new Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyRingGenerator(Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature.PositiveCertification,
				keys, id, Org.BouncyCastle.Bcpg.SymmetricKeyAlgorithmTag.Aes128, "secret".ToCharArray(), true, null, null, random).GeneratePublicKeyRing();
			Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair owner = pair(), signer = pair(), stranger = pair();
			Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKey ownerKey = ring(owner, "Owner <owner@example.com>").GetPublicKey();
			// Two direct-key signatures on the owner's key and two certifications of its user id: each first by
			// a key of the ring, then by a key it lacks.
			foreach (Org.BouncyCastle.Bcpg.OpenPgp.PgpKeyPair by in new[] { signer, stranger }) {
				Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureGenerator signatures = new Org.BouncyCastle.Bcpg.OpenPgp.PgpSignatureGenerator(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaGeneral, Org.BouncyCastle.Bcpg.HashAlgorithmTag.Sha256);
				signatures.InitSign(Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature.DirectKey, by.PrivateKey);
				// AddCertification returns a new key instead of changing ownerKey, so the result
				// is assigned back each time.
				ownerKey = Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKey.AddCertification(ownerKey, signatures.GenerateCertification(ownerKey));
				signatures.InitSign(Org.BouncyCastle.Bcpg.OpenPgp.PgpSignature.DefaultCertification, by.PrivateKey);
				ownerKey = Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKey.AddCertification(ownerKey, "Owner <owner@example.com>", signatures.GenerateCertification("Owner <owner@example.com>", ownerKey));
			}
			// The data holds the owner's updated ring and then the signer's ring; the stranger's
			// ring is left out, so its signatures cannot be resolved.
			byte[] data = new Org.BouncyCastle.Bcpg.OpenPgp.PgpPublicKeyRing(ownerKey.GetEncoded()).GetEncoded().Concat(ring(signer, "Signer <signer@example.com>").GetEncoded()).ToArray();
			Jig key = new Jig(data, null, "owner@example.com");
			SignatureMonitor monitor = new SignatureMonitor();
			key.PU(monitor);
			await key.CheckSignaturesAsync();
			// Type 31 is DirectKey and 16 is DefaultCertification, as set by InitSign. Within each
			// type the signer's signature comes first because the loop adds it first, and it names
			// the signer with status 2, while the stranger's signature has empty ids and status 3.
			string[][] direct = monitor.Signatures.Where(s => s[3] == "31").ToArray();
			Assert.Equal(2, direct.Length);
			Assert.Equal(new[] { "Owner <owner@example.com>", "Signer <signer@example.com>", "Signer <signer@example.com>", "31", "2" }, direct[0]);
			Assert.Equal(new[] { "Owner <owner@example.com>", "", "", "31", "3" }, direct[1]);
			string[][] certifications = monitor.Signatures.Where(s => s[3] == "16").ToArray();
			Assert.Equal(2, certifications.Length);
			Assert.Equal(new[] { "Owner <owner@example.com>", "Signer <signer@example.com>", "Signer <signer@example.com>", "16", "2" }, certifications[0]);
			Assert.Equal(new[] { "Owner <owner@example.com>", "", "", "16", "3" }, certifications[1]);
		}
	}
}
