/*
 * Tests the async AS1, AS2 and AS3 engines end to end, along with the CEM and error paths around
 * them. Sender fills an AS2 sender engine with the AsTestCerts keys and the shared EDI text.
 * Receive, called by the HTTP host once per request, builds a receiver that requires a signature
 * and returns its receipt as the host's reply. AS3 goes through an FTP server and AS1 through an
 * SMTP server, with logins from environment variables, and Mail pulls a message back out of the
 * SMTP server for the other side.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async AS2 engines: the sender's engine (AsyncAs2SenderEngine, behind the async As2sender) posts a signed and encrypted EDI
	/// document over 127.0.0.1 to a web host the test plays, which hands the request to the receiver's engine (AsyncAs2ReceiverEngine,
	/// behind the async As2receiver); the receiver, which requires a signature, decrypts and verifies it and answers
	/// with a signed MDN, which the sender verifies against the message's MIC. AS3 (AsyncAs3SenderEngine, AsyncAs3ReceiverEngine) and AS1 (AsyncAs1SenderEngine, AsyncAs1ReceiverEngine) the same.
	/// </summary>
	public class AsyncAsTests {
		private static AsyncAs2SenderEngine Sender(string url) {
			AsyncAs2SenderEngine sender = new AsyncAs2SenderEngine(null, new object());
			sender.B("SenderOrg");
			sender.Y("ReceiverOrg");
			sender.gF(url);
			sender.YU(new No(3, AsTestCerts.SenderPfx, "pw", "*"));
			sender.wc().Add(new No(AsTestCerts.ReceiverDer));
			sender.Yo(new No(AsTestCerts.ReceiverDer));
			sender.Yp("mdn@sender.example");
			sender.YY("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
			sender.k().M(Encoding.ASCII.GetBytes(SyncAsTests.Edi));
			sender.k().w("application/edi-x12");
			return sender;
		}

		private static KeyValuePair<string, byte[]> Receive(string headers, byte[] body, List<AsyncAs2ReceiverEngine> received, bool change) {
			// XOR with 0x55 flips four bits of the middle byte, so it always changes; with a
			// 2000-byte body that is body[1000].
			if (change) body[body.Length / 2] ^= 0x55;
			AsyncAs2ReceiverEngine receiver = new AsyncAs2ReceiverEngine(null, new object());
			receiver.B(new No(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.xy(new No(AsTestCerts.SenderDer));
			// Each request gets a new receiver, set to require a signature before the headers and
			// body are loaded.
			receiver.U(new Jqu("RequireSign=true")).GetAwaiter().GetResult();
			receiver.xv(headers);
			receiver.xT(body);
			// Added before processing, so the test can inspect the receiver even when processing
			// fails.
			received.Add(receiver);
			try {
				receiver.yA().GetAwaiter().GetResult();
			} catch (Jqo) {
				if (!change) throw; // ProcessRequest reports the failure after it has made the receipt
			}
			JBu mdn = receiver.Yp();
			// The key and value become the host's reply headers and body.
			return new KeyValuePair<string, byte[]>(mdn.o(), mdn.B());
		}

		/// <summary>Runs each posted callback on a new thread and keeps what escapes from it.</summary>
		private sealed class ThreadContext : System.Threading.SynchronizationContext {
			/// <summary>
			/// Written from the new thread; it stays null while no callback throws.
			/// </summary>
			public Exception Escaped;
			public override void Post(System.Threading.SendOrPostCallback callback, object state) {
				new System.Threading.Thread(() => { try { callback(state); } catch (Exception e) { Escaped = e; } }).Start();
			}
		}

		[Fact]
		public void HandlerErrorOnTheInvokeThroughContextIsReportedThroughOnError() {
			nsoftware.async.IPWorksEDI.As2receiver component = new nsoftware.async.IPWorksEDI.As2receiver();
			ThreadContext context = new ThreadContext();
			component.InvokeThrough = context;
			string reported = null;
			component.OnEDIDataInfo += (s, e) => { throw new InvalidOperationException("handler failed"); };
			component.OnError += (s, e) => reported = e.Description;
			// Had the handler's exception escaped the callback, Escaped would hold it; the test
			// expects it to reach OnError instead.
			component.FireEDIDataInfo("edi.dat", "application/edi-x12", new bool[1]);
			Assert.Null(context.Escaped);
			Assert.Contains("handler failed", reported);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)] // UsePlatformHTTPClient: the request goes through HttpWebRequest (hi.DoPlatformHttpMethod), not the engine's socket
		public async Task As2SignedEncryptedMessageGetsAVerifiedSignedMdn(bool platform) {
			List<AsyncAs2ReceiverEngine> received = new List<AsyncAs2ReceiverEngine>();
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => Receive(h, b, received, false))) {
				AsyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				if (platform) {
					await sender.U(new Jqu("UsePlatformHTTPClient=true"));
					// Reading the setting back by name gives "True", which shows the value was
					// taken.
					Assert.Equal("True", await sender.U(new Jqu("UsePlatformHTTPClient")));
				}
				await sender.Ly();
				Assert.Null(host.Error);
				// received[0].n().t() must equal the EDI bytes given to k().M in Sender.
				Assert.Equal(Encoding.ASCII.GetBytes(SyncAsTests.Edi), received[0].n().t());
				JBu mdn = sender.wd();
				Assert.True(mdn.X()); // signed
				Assert.Contains("processed", mdn.n());
				Assert.DoesNotContain("error", mdn.n().ToLowerInvariant());
				// Only the text before the first comma of each is compared, after trimming, so
				// "abc=, sha-256" and "abc=,sha-256" match.
				Assert.Equal(sender.ww().Split(',')[0].Trim(), mdn.M().Split(',')[0].Trim());
			}
		}

		[Fact]
		public async Task As2ReceiptSignedWithSecondaryIsSignedByTheRolloverCertificate() {
			byte[] pfx, der;
			AsTestCerts.Make("CN=AS Receiver Rollover, O=Test", out pfx, out der);
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => {
				AsyncAs2ReceiverEngine receiver = new AsyncAs2ReceiverEngine(null, new object());
				receiver.B(new No(3, AsTestCerts.ReceiverPfx, "pw", "*"));
				// The receiver gets a second key pair, from the fresh certificate, next to its
				// usual one.
				receiver.n(new No(3, pfx, "pw", "*"));
				receiver.xy(new No(AsTestCerts.SenderDer));
				receiver.xv(h);
				receiver.xT(b);
				receiver.oI().GetAwaiter().GetResult();
				receiver.U(new Jqu("SignWithSecondary=true")).GetAwaiter().GetResult(); // after the parse, which clears it
				receiver.F("", "", "").GetAwaiter().GetResult();
				return new KeyValuePair<string, byte[]>(receiver.Yp().o(), receiver.Yp().B());
			})) {
				AsyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				// Yo is called again with the fresh certificate's DER after Sender set it to the
				// usual receiver's.
				sender.Yo(new No(der));
				await sender.Ly();
				Assert.Null(host.Error);
				Assert.True(sender.wd().X()); // signed
			}
		}

		[Fact]
		public async Task CemResponseKeepsAnIssuerNameWithMarkup() {
			List<AsyncAs2ReceiverEngine> received = new List<AsyncAs2ReceiverEngine>();
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => Receive(h, b, received, false))) {
				AsyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				JJa trust = new JJa();
				// The issuer name holds &, < and >, which must come back unchanged in the
				// receiver's reply.
				trust.g("CN=R&D <Test>,O=A&B");
				trust.V("123");
				trust.a(true);
				sender.wI().Add(trust);
				await sender.pY("cem-1");
				Assert.Null(host.Error);
				JJa reply = (JJa)received[0].oU()[0];
				Assert.Equal("CN=R&D <Test>,O=A&B", reply.B());
				Assert.True(reply.BA());
			}
		}

		[Fact]
		public async Task CemRequestHandsItsCertificateToTheReceiver() {
			List<AsyncAs2ReceiverEngine> received = new List<AsyncAs2ReceiverEngine>();
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => Receive(h, b, received, false))) {
				AsyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				JJa trust = new JJa();
				trust.Y(9);
				trust.i(AsTestCerts.SenderDer);
				trust.gh("*");
				sender.wI().Add(trust);
				await sender.pB("cem-1");
				Assert.Null(host.Error);
				// The name comes back with its parts in reverse order from the subject string
				// given to Make.
				Assert.Equal("O=Test, CN=AS Sender", ((JJa)received[0].oU()[0]).BV());
			}
		}

		[Fact]
		public async Task CemRequestFindsACertificateWhoseIssuerNamesAState() {
			byte[] pfx, der;
			AsTestCerts.Make("CN=CEM CA, O=Acme, ST=California, C=US", out pfx, out der);
			JJa item = new JJa();
			item.Y(9);
			item.i(der);
			item.gh("*");
			JJv request = new JJv();
			request.R().Add(item);
			JJv received = new JJv();
			// The second JJv is filled from the first one's B output, so S works on the parsed
			// copy.
			received.q(request.B());
			// The .cer file gets a new GUID name in the temp folder.
			await received.S(item.j(), der, System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cer"));
			Assert.Equal(8, ((JJa)received.R()[0]).BB()); // found and saved to the file
		}

		[Fact]
		public async Task CemRequestFindsACertificateWhoseIssuerHasACommaInAValue() {
			byte[] pfx, der;
			// The C# escape gives the text "O=Acme\, Inc.", an escaped comma inside one value.
			AsTestCerts.Make("CN=CEM CA, O=Acme\\, Inc.", out pfx, out der);
			JJa item = new JJa();
			item.Y(9);
			item.i(der);
			item.gh("*");
			JJv request = new JJv();
			request.R().Add(item);
			JJv received = new JJv();
			received.q(request.B());
			await received.S(item.j(), der, System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cer"));
			Assert.Equal(8, ((JJa)received.R()[0]).BB()); // found and saved to the file
		}

		[Fact]
		public async Task As2ChangedMessageGetsAFailedMdn() {
			List<AsyncAs2ReceiverEngine> received = new List<AsyncAs2ReceiverEngine>();
			// Receive with change set alters the body and lets the receiver's Jqo pass.
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => Receive(h, b, received, true))) {
				AsyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				// The sender fails, yet still holds the receiver's signed MDN that reports the
				// integrity failure.
				await Assert.ThrowsAsync<Jqo>(() => sender.Ly());
				Assert.Null(host.Error);
				JBu mdn = sender.wd();
				Assert.True(mdn.X());
				Assert.Contains("processed/error: integrity-check-failed", mdn.n().ToLowerInvariant());
			}
		}

		[Fact]
		public void InSituTestWithoutMdnSettingsAsksForNoMdn() {
			// The folder name is new for each run and is not created here.
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "insitu-" + Guid.NewGuid().ToString("N"));
			eL insitu = new eL();
			insitu.P("A");
			insitu.w(folder);
			Assert.False(insitu.Je(SyncAsTests.InSituWithoutMdn(folder)).b);
		}

		[Fact]
		public async Task As3SignedEncryptedMessageOverFtpGetsAVerifiedSignedMdn() {
			// A unique name keeps this run's .msg and .mdn files apart from others on the same FTP
			// server.
			string name = "as3async-" + Guid.NewGuid().ToString("N");
			AsyncAs3SenderEngine sender = new AsyncAs3SenderEngine(null, new object());
			sender.by("127.0.0.1");
			sender.yy(SyncAsTests.FtpPort());
			sender.yK(Environment.GetEnvironmentVariable("FTP_USER"));
			sender.yI(Environment.GetEnvironmentVariable("FTP_PASSWORD"));
			sender.B("SenderOrg");
			sender.Y("ReceiverOrg");
			sender.YU(new No(3, AsTestCerts.SenderPfx, "pw", "*"));
			sender.wc().Add(new No(AsTestCerts.ReceiverDer));
			sender.Yo(new No(AsTestCerts.ReceiverDer));
			sender.Yp("mdn@sender.example");
			sender.YY("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
			((AsyncAs2SenderEngine)sender).k().M(Encoding.ASCII.GetBytes(SyncAsTests.Edi));
			((AsyncAs2SenderEngine)sender).k().w("application/edi-x12");
			// The content calls go through a cast to AsyncAs2SenderEngine; IG takes the .msg name
			// the receiver reads below.
			await sender.IG(name + ".msg");

			AsyncAs3ReceiverEngine receiver = new AsyncAs3ReceiverEngine(null, new object());
			receiver.cF("127.0.0.1");
			receiver.cM(SyncAsTests.FtpPort());
			receiver.cj(Environment.GetEnvironmentVariable("FTP_USER"));
			receiver.ca(Environment.GetEnvironmentVariable("FTP_PASSWORD"));
			receiver.B(new No(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.xy(new No(AsTestCerts.SenderDer));
			await receiver.U(new Jqu("RequireSign=true"));
			// The receiver calls run in this order: M, i with the .msg name, yA, E with the .mdn
			// name, then D; the sender later reads that same .mdn name.
			await receiver.M();
			await receiver.i(name + ".msg");
			await receiver.yA();
			await receiver.E(name + ".mdn");
			await receiver.D();
			Assert.Equal(Encoding.ASCII.GetBytes(SyncAsTests.Edi), ((AsyncAs2ReceiverEngine)receiver).n().t());

			// The sender takes the MDN file the receiver wrote through Id, then Ld and S run.
			await sender.Id(name + ".mdn");
			await sender.Ld();
			await sender.S();
			JBu mdn = sender.wd();
			Assert.True(mdn.X());
			Assert.Contains("processed", mdn.n());
			Assert.DoesNotContain("error", mdn.n().ToLowerInvariant());
		}

		/// <summary>The message the SMTP server holds that contains every marker, as headers and body with CRLF line ends (the maildir keeps LF).</summary>
		internal static KeyValuePair<string, byte[]> Mail(params string[] markers) {
			// Exactly one message may contain every marker; Assert.Single fails on none or
			// several.
			string text = Assert.Single(MailTests.Received(markers[0]).FindAll(m => Array.TrueForAll(markers, m.Contains)));
			// CRLF is first folded to LF so the second replace cannot double it: "a CRLF b LF c"
			// becomes "a CRLF b CRLF c".
			text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
			int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			// The headers keep the CRLF ending the last header (end + 2) and the body starts after
			// the blank line (end + 4); ISO-8859-1 turns each char back into one byte.
			return new KeyValuePair<string, byte[]>(text.Substring(0, end + 2), Encoding.GetEncoding(28591).GetBytes(text.Substring(end + 4)));
		}

		[Fact]
		public async Task As1SignedEncryptedMessageThroughSmtpGetsAVerifiedSignedMdn() {
			string id = Guid.NewGuid().ToString("N");
			// The GUID in both addresses lets Mail find only this run's messages.
			string senderAddress = "as1-sender-" + id + "@sender.example", receiverAddress = "as1-receiver-" + id + "@receiver.example";
			int port = MailTests.Port("SMTP_PORT");
			AsyncAs1SenderEngine sender = new AsyncAs1SenderEngine(null, new object());
			sender.Ih("127.0.0.1");
			sender.sMailPort = port;
			sender.Ks(senderAddress);
			sender.Ir(receiverAddress);
			sender.YU(new No(3, AsTestCerts.SenderPfx, "pw", "*"));
			sender.wc().Add(new No(AsTestCerts.ReceiverDer));
			sender.Yo(new No(AsTestCerts.ReceiverDer));
			sender.Yp(senderAddress);
			sender.YY("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
			((AsyncAs2SenderEngine)sender).k().M(Encoding.ASCII.GetBytes(SyncAsTests.Edi));
			((AsyncAs2SenderEngine)sender).k().w("application/edi-x12");
			await sender.t();

			// The message is found by the receiver's address together with the text smime.p7m.
			KeyValuePair<string, byte[]> message = Mail(receiverAddress, "smime.p7m");
			AsyncAs1ReceiverEngine receiver = new AsyncAs1ReceiverEngine(null, new object());
			receiver.B(new No(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.xy(new No(AsTestCerts.SenderDer));
			receiver.xv(message.Key);
			receiver.xT(message.Value);
			receiver.Y(senderAddress);
			receiver.w(receiverAddress);
			receiver.UI("127.0.0.1");
			// The receiver's SMTP port is given as a config string, while the sender's was set as
			// a field.
			await receiver.U(new Jqu("SMTPPort=" + port));
			await receiver.U(new Jqu("RequireSign=true"));
			await receiver.yA();
			await receiver.IU();
			Assert.Equal(Encoding.ASCII.GetBytes(SyncAsTests.Edi), ((AsyncAs2ReceiverEngine)receiver).n().t());

			// The receipt is fetched from the same server by the sender's address and handed to
			// the sender with YW before Ld runs.
			KeyValuePair<string, byte[]> receipt = Mail(senderAddress, "Message Disposition Notification for");
			sender.YW(new JBu(receipt.Key, receipt.Value, false));
			await sender.Ld();
			JBu mdn = sender.wd();
			Assert.True(mdn.X());
			Assert.Contains("processed", mdn.n());
			Assert.DoesNotContain("error", mdn.n().ToLowerInvariant());
		}
	}
}
