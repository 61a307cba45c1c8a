using System;
using System.Collections.Generic;
using System.Text;
using alviVia;
using Xunit;
using Bc = Org.BouncyCastle.Bcpg.OpenPgp;

namespace alviVia.Tests {
	/// <summary>
	/// GISB through the engines the Gisbsender and Gisbreceiver components hand their work to: the
	/// sender's engine (sync SyncGisbSenderEngine, async AsyncGisbSenderEngine) signs and encrypts a document with OpenPGP (sync SyncGisbPgpEngine
	/// over SyncOpenPgpEngine, the keys BPx/BJe and the first commit's packets; async AsyncGisbPgpEngine) for a partner whose
	/// keys the test makes and posts it over 127.0.0.1 to the receiver's engine (sync SyncGisbReceiverEngine, async
	/// GisbReceiverEngine), which decrypts and verifies it and answers with a signed receipt the
	/// sender verifies; a document encrypted for a key the receiver lacks is answered with EEDM699.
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

		/// <summary>The sync receiver engine SyncGisbReceiverEngine behind a host: it processes the post and builds the receipt.</summary>
		private static SyncAsTests.Host SyncSite(SyncGisbReceiverEngine engine, List<Exception> failures) {
			return new SyncAsTests.Host((headers, body) => {
				engine.GM(headers);
				engine.z(body);
				try { engine.mw(); } catch (ewr e) { failures.Add(e); }
				engine.mo();
				return new KeyValuePair<string, byte[]>(engine.u(), engine.k());
			});
		}

		private static string Url(SyncAsTests.Host host) { return "http://127.0.0.1:" + host.Port + "/gisb"; }

		private static SyncGisbReceiverEngine Receiver(Party own, Party partner) {
			SyncGisbReceiverEngine engine = new SyncGisbReceiverEngine(null, new object());
			engine.V(own.Secret);
			engine.u(Join(own.Public, partner.Public));
			engine.E("userid", own.UserId);
			engine.E("passphrase", own.Passphrase);
			engine.E("recipient-userid", partner.UserId);
			engine.k("Test GISB Server");
			return engine;
		}

		private static SyncGisbSenderEngine Sender(Party own, Party partner, string url, byte[] document) {
			SyncGisbSenderEngine engine = new SyncGisbSenderEngine(null, new object());
			engine.Rj(url);
			engine.E("SENDER01");
			engine.S("RECEIVER01");
			BgN data = new BgN();
			data.g("X12");
			data.w(document);
			engine.F(data);
			engine.cF(own.Secret);
			engine.cM(Join(own.Public, partner.Public));
			engine.n("userid", own.UserId);
			engine.n("passphrase", own.Passphrase);
			engine.n("recipient-userid", partner.UserId);
			engine.M(true);
			engine.z(true);
			engine.cE("mailto:sender@example.com");
			return engine;
		}

		[Fact]
		public void SenderPostsEncryptedDocumentReceiverDecryptsAndSignsReceipt() {
			Party a = NewParty("Sender <a@example.com>", "alpha");
			Party b = NewParty("Receiver <b@example.com>", "beta");
			byte[] document = Encoding.ASCII.GetBytes("ISA*00*          *00*          *ZZ*SENDER01*ZZ*RECEIVER01~IEA*1*000000001~");

			SyncGisbReceiverEngine receiver = Receiver(b, a);
			List<Exception> failures = new List<Exception>();
			using (SyncAsTests.Host host = SyncSite(receiver, failures)) {
				SyncGisbSenderEngine sender = Sender(a, b, Url(host), document);
				sender.hj();
				host.Dispose();
				Assert.Null(host.Error);
				Assert.Empty(failures);
				Assert.Equal("SENDER01", receiver.o());
				Assert.Equal("RECEIVER01", receiver.w());
				Assert.Equal(document, receiver.B().L());
				Assert.Equal("ok", receiver.ow());
				// The receipt came back signed (multipart/signed, pgp-signature) and verified.
				Assert.Equal("application/pgp-signature", sender.ca());
				Assert.Equal("ok", sender.cz());
				Assert.Equal(receiver.ox(), sender.cj());
			}
		}

		[Fact]
		public void DocumentEncryptedForAnotherKeyIsRefused() {
			Party a = NewParty("Sender <a@example.com>", "alpha");
			Party b = NewParty("Receiver <b@example.com>", "beta");
			Party stranger = NewParty("Receiver <b@example.com>", "gamma");
			byte[] document = Encoding.ASCII.GetBytes("ISA*00*~IEA*1*1~");

			// The sender holds another key under the receiver's user id, one the receiver has no
			// secret for; it asks for a plain receipt, which reports the decryption error.
			SyncGisbReceiverEngine receiver = Receiver(b, a);
			List<Exception> failures = new List<Exception>();
			using (SyncAsTests.Host host = SyncSite(receiver, failures)) {
				SyncGisbSenderEngine sender = Sender(a, stranger, Url(host), document);
				sender.cE("");
				ewr refused = Assert.Throws<ewr>(() => sender.hj());
				host.Dispose();
				Assert.Null(host.Error);
				Assert.Equal(662, refused.E());
				Assert.StartsWith("EEDM699", sender.cz());
				Assert.Single(failures);
				Assert.StartsWith("EEDM699", receiver.ow());
			}
		}

		[Fact]
		public void PostWithoutInputDataIsRefusedAsMissingDataFile() {
			// A form post with from, to and input-format but no input-data part.
			string body = "--b1\r\nContent-Disposition: form-data; name=\"from\"\r\n\r\nSENDER01\r\n"
				+ "--b1\r\nContent-Disposition: form-data; name=\"to\"\r\n\r\nRECEIVER01\r\n"
				+ "--b1\r\nContent-Disposition: form-data; name=\"input-format\"\r\n\r\nX12\r\n--b1--\r\n";
			SyncGisbReceiverEngine receiver = new SyncGisbReceiverEngine(null, new object());
			receiver.GM("Content-Type: multipart/form-data; boundary=b1\r\n");
			receiver.z(Encoding.ASCII.GetBytes(body));
			ewr refused = Assert.Throws<ewr>(() => receiver.mw());
			Assert.Equal(651, refused.E());
			Assert.StartsWith("EEDM103", receiver.ow());
		}

		[Fact]
		public void SecondPostOnTheSameReceiverDoesNotKeepTheFirstInputFormat() {
			// The first post names its input format but has no input-data; the second has neither,
			// so it is refused for the missing input format.
			string fromTo = "--b1\r\nContent-Disposition: form-data; name=\"from\"\r\n\r\nSENDER01\r\n"
				+ "--b1\r\nContent-Disposition: form-data; name=\"to\"\r\n\r\nRECEIVER01\r\n";
			SyncGisbReceiverEngine receiver = new SyncGisbReceiverEngine(null, new object());
			receiver.GM("Content-Type: multipart/form-data; boundary=b1\r\n");
			receiver.z(Encoding.ASCII.GetBytes(fromTo + "--b1\r\nContent-Disposition: form-data; name=\"input-format\"\r\n\r\nX12\r\n--b1--\r\n"));
			Assert.Throws<ewr>(() => receiver.mw());
			receiver.GM("Content-Type: multipart/form-data; boundary=b1\r\n");
			receiver.z(Encoding.ASCII.GetBytes(fromTo + "--b1--\r\n"));
			Assert.Equal(651, Assert.Throws<ewr>(() => receiver.mw()).E());
			Assert.StartsWith("EEDM102", receiver.ow());
		}

		[Fact]
		public async System.Threading.Tasks.Task AsyncReceiverAnswersAnAsynchronousReceiptRequestWithAnErrorReceipt() {
			// Asking for an asynchronous receipt ends parsing with 771 before any request status is
			// set; the acknowledgement receipt is still built and reports an error.
			GisbReceiverEngine receiver = new GisbReceiverEngine(null, new object());
			receiver.SetRequestHeaders("Content-Type: multipart/form-data; boundary=b1\r\n");
			receiver.SetRequestBody(Encoding.ASCII.GetBytes(
				"--b1\r\nContent-Disposition: form-data; name=\"receipt-disposition-to\"\r\n\r\nmailto:sender@example.com\r\n"
				+ "--b1\r\nContent-Disposition: form-data; name=\"receipt-report-type\"\r\n\r\ngisb-acknowledgement-receipt\r\n"
				+ "--b1\r\nContent-Disposition: form-data; name=\"receipt-delivery-option\"\r\n\r\nhttp://sender.example/receipts\r\n--b1--\r\n"));
			Jqo refused = await Assert.ThrowsAsync<Jqo>(() => receiver.ProcessAndBuildReceipt());
			Assert.Equal(771, refused.n());
			Assert.Contains("Acknowledgement Receipt Error", Encoding.ASCII.GetString(receiver.GetResponseBody()));
		}

		[Fact]
		public async System.Threading.Tasks.Task AsyncSenderPostsEncryptedDocumentAsyncReceiverDecryptsAndSignsReceipt() {
			Party a = NewParty("Sender <a@example.com>", "alpha");
			Party b = NewParty("Receiver <b@example.com>", "beta");
			byte[] document = Encoding.ASCII.GetBytes("ISA*00*          *00*          *ZZ*SENDER02*ZZ*RECEIVER02~IEA*1*000000002~");

			// The async receiver engine GisbReceiverEngine behind the site.
			GisbReceiverEngine receiver = new GisbReceiverEngine(null, new object());
			receiver.SetPgpSignerKeyData(b.Secret);
			receiver.SetPgpKeyData(Join(b.Public, a.Public));
			await receiver.LoadPgpKey("userid", b.UserId);
			await receiver.LoadPgpKey("passphrase", b.Passphrase);
			await receiver.LoadPgpKey("recipient-userid", a.UserId);
			receiver.SetServerId("Test GISB Server");
			List<Exception> failures = new List<Exception>();
			SyncAsTests.Host host = new SyncAsTests.Host((headers, body) => {
				receiver.SetRequestHeaders(headers);
				receiver.SetRequestBody(body);
				try { receiver.ProcessRequest().GetAwaiter().GetResult(); } catch (Jqo e) { failures.Add(e); }
				receiver.BuildReceipt().GetAwaiter().GetResult();
				return new KeyValuePair<string, byte[]>(receiver.GetResponseHeaders(), receiver.GetResponseBody());
			});

			// The async sender engine AsyncGisbSenderEngine.
			AsyncGisbSenderEngine sender = new AsyncGisbSenderEngine(null, new object());
			sender.gF(Url(host));
			sender.E("SENDER02");
			sender.S("RECEIVER02");
			JBt data = new JBt();
			data.M(document);
			sender.F(data);
			sender.cF(a.Secret);
			sender.cM(Join(a.Public, b.Public));
			await sender.S("userid", a.UserId);
			await sender.S("passphrase", a.Passphrase);
			await sender.S("recipient-userid", b.UserId);
			sender.M(true);
			sender.z(true);
			sender.cE("mailto:sender@example.com");
			await sender.gu();
			host.Dispose();

			Assert.Null(host.Error);
			Assert.Empty(failures);
			Assert.Equal("SENDER02", receiver.GetFrom());
			Assert.Equal("RECEIVER02", receiver.GetTo());
			Assert.Equal(document, receiver.GetEdiData().t());
			Assert.Equal("ok", receiver.GetRequestStatus());
			Assert.Equal("application/pgp-signature", sender.gk());
			Assert.Equal("ok", sender.gb());
			Assert.Equal(receiver.GetTransactionId(), sender.L());
		}
	}
}
