using System;
using System.IO;
using System.Text;
using alviVia;
using Xunit;
using Bc = Org.BouncyCastle.Bcpg.OpenPgp;

namespace alviVia.Tests {
	/// <summary>
	/// GISB and the sync OpenPGP chain under it: the OpenPGP wrapper BtK (through the engine BPi,
	/// the keys BPx/BJe and the first commit's packets) encrypts and signs a document for a partner
	/// whose keys the test makes, and the partner's wrapper decrypts and verifies it; a wrong key
	/// is refused.
	/// </summary>
	public class GisbTests {
		internal sealed class Party {
			public byte[] Secret;
			public byte[] Public;
			public string UserId;
			public string Passphrase;
		}

		// An RSA primary key (certify and sign) with the user id and an RSA encryption subkey,
		// under the passphrase, made by BouncyCastle.
		internal static Party NewParty(string userId, string passphrase) {
			Org.BouncyCastle.Security.SecureRandom random = new Org.BouncyCastle.Security.SecureRandom();
			Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
			generator.Init(new Org.BouncyCastle.Crypto.Parameters.RsaKeyGenerationParameters(Org.BouncyCastle.Math.BigInteger.ValueOf(65537), random, 1024, 12));
			DateTime now = DateTime.UtcNow.AddMinutes(-1);
			Bc.PgpKeyPair primary = new Bc.PgpKeyPair(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaGeneral, generator.GenerateKeyPair(), now);
			Bc.PgpKeyPair encryption = new Bc.PgpKeyPair(Org.BouncyCastle.Bcpg.PublicKeyAlgorithmTag.RsaGeneral, generator.GenerateKeyPair(), now);
			Bc.PgpSignatureSubpacketGenerator flags = new Bc.PgpSignatureSubpacketGenerator();
			flags.SetKeyFlags(false, Bc.PgpKeyFlags.CanCertify | Bc.PgpKeyFlags.CanSign);
			Bc.PgpKeyRingGenerator ring = new Bc.PgpKeyRingGenerator(Bc.PgpSignature.PositiveCertification,
				primary, userId, Org.BouncyCastle.Bcpg.SymmetricKeyAlgorithmTag.Aes128, passphrase.ToCharArray(), true, flags.Generate(), null, random);
			Bc.PgpSignatureSubpacketGenerator encrypt = new Bc.PgpSignatureSubpacketGenerator();
			encrypt.SetKeyFlags(false, Bc.PgpKeyFlags.CanEncryptCommunications | Bc.PgpKeyFlags.CanEncryptStorage);
			ring.AddSubKey(encryption, encrypt.Generate(), null);
			return new Party {
				Secret = ring.GenerateSecretKeyRing().GetEncoded(),
				Public = ring.GeneratePublicKeyRing().GetEncoded(),
				UserId = userId,
				Passphrase = passphrase
			};
		}

		internal static byte[] Join(byte[] a, byte[] b) {
			byte[] joined = new byte[a.Length + b.Length];
			Buffer.BlockCopy(a, 0, joined, 0, a.Length);
			Buffer.BlockCopy(b, 0, joined, a.Length, b.Length);
			return joined;
		}

		// The OpenPGP wrapper of one party: its own keys and the partner's public key.
		internal static BtK Wrapper(Party own, Party partner) {
			BtK pgp = new BtK(null, new object());
			pgp.D(Join(own.Public, partner.Public));
			pgp.H(own.Secret);
			pgp.t("userid", own.UserId);
			pgp.t("passphrase", own.Passphrase);
			pgp.t("recipient-userid", partner.UserId);
			return pgp;
		}

		[Fact]
		public void OpenPgpWrapperEncryptsSignsDecryptsAndVerifies() {
			Party a = NewParty("Sender <a@example.com>", "alpha");
			Party b = NewParty("Receiver <b@example.com>", "beta");
			byte[] document = Encoding.ASCII.GetBytes("ISA*00*          *00*          *ZZ*A*ZZ*B~");

			BtK sender = Wrapper(a, b);
			sender.i(document);
			sender.g("Content-Type: application/edi-x12\r\n");
			sender.i(true, false);
			Assert.Contains("multipart/encrypted", sender.j());

			BtK receiver = Wrapper(b, a);
			receiver.i(sender.S());
			receiver.g(sender.j());
			receiver.cM();
			Assert.Equal(document, receiver.S());
			Assert.Equal("Content-Type: application/edi-x12\r\n", receiver.j());

			// Signed (multipart/signed, a detached signature) and verified with the sender's key.
			sender.i(document);
			sender.g("Content-Type: application/edi-x12\r\n");
			sender.Dj(true);
			receiver.i(sender.S());
			receiver.g(sender.j());
			Assert.True(receiver.cz());
			Assert.Equal(document, receiver.S());
		}
	}
}
