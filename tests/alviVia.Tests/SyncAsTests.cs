/*
 * End-to-end tests for the sync AS engines. For AS2, a one-shot loopback HTTP host accepts the
 * sender's request on a background thread and passes the headers and body to a handler. The
 * handler builds a receiver engine and returns the receipt's headers and body as the HTTP
 * response. Failures on that thread are stored in Host.Error, which each test checks after the
 * sender call returns. The AS3 and AS1 tests share no host; they run the sender, then the
 * receiver, then the sender again, and shared file names or mail addresses link the steps. A few
 * CEM and InSitu checks run without any transport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The sync AS2 engines: the sender's engine (SyncAs2SenderEngine, behind As2sender) posts a signed and encrypted EDI document
	/// over 127.0.0.1 to a web host the test plays, which hands the request to the receiver's engine (SyncAs2ReceiverEngine, behind
	/// As2receiver); the receiver decrypts and verifies it and answers with a signed MDN, which the sender
	/// verifies against the message's MIC. The AS3 engines (SyncAs3SenderEngine, SyncAs3ReceiverEngine) do the same through the local FTP server, the
	/// AS1 engines (SyncAs1SenderEngine, SyncAs1ReceiverEngine) through the local SMTP server.
	/// </summary>
	public class SyncAsTests {
		/// <summary>
		/// The payload is plain ASCII with CRLF line ends, so comparing the receiver's
		/// ASCII-decoded output against it also checks that the line ends survive the round trip.
		/// </summary>
		internal const string Edi = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240101*1200*U*00401*000000001*0*P*>~\r\nIEA*0*000000001~\r\n";

		/// <summary>Serves one POST: the receiver engine processes it, and its MDN is the response.</summary>
		internal sealed class Host : IDisposable {
			/// <summary>
			/// Port 0 lets the OS choose a free port; Port reads the chosen one, which is only
			/// known once Start has run in the constructor.
			/// </summary>
			private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			private readonly Thread thread;
			/// <summary>
			/// Receives the header block without the request line, plus the raw body. Returns the
			/// reply header lines as Key and the reply body as Value.
			/// </summary>
			public readonly Func<string, byte[], KeyValuePair<string, byte[]>> Handle;
			/// <summary>
			/// Set on the serving thread instead of letting the exception end the thread unseen.
			/// </summary>
			public Exception Error;
			public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

			public Host(Func<string, byte[], KeyValuePair<string, byte[]>> handle) {
				Handle = handle;
				listener.Start();
				thread = new Thread(Serve);
				thread.Start();
			}

			/// <summary>
			/// Serves exactly one connection and then returns, so each Host answers a single
			/// request.
			/// </summary>
			private void Serve() {
				try {
					using (TcpClient client = listener.AcceptTcpClient()) {
						NetworkStream stream = client.GetStream();
						StringBuilder head = new StringBuilder();
						// Reads one byte at a time so no byte past the blank line that ends the
						// headers is consumed; those bytes belong to the body read below.
						while (!head.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal)) {
							int b = stream.ReadByte();
							if (b < 0) throw new IOException("request ended early");
							head.Append((char)b);
						}
						// Empty entries from the trailing CRLF pair are dropped; lines[0] is the
						// request line, which the loop below skips by starting at 1.
						string[] lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
						StringBuilder headers = new StringBuilder();
						int length = 0;
						for (int i = 1; i < lines.Length; i++) {
							headers.Append(lines[i]).Append("\r\n");
							// 15 is the length of "Content-Length:", so "Content-Length: 42"
							// yields "42" after trimming. Without this header, length stays 0 and
							// the body is empty.
							if (lines[i].StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(lines[i].Substring(15).Trim());
						}
						byte[] body = new byte[length];
						// A single Read may return fewer bytes than asked for, so the loop keeps
						// reading until the whole body has arrived.
						for (int read = 0; read < length;) read += stream.Read(body, read, length - read);
						KeyValuePair<string, byte[]> reply = Handle(headers.ToString(), body);
						// The handler's trailing CRLFs are trimmed so exactly one CRLF precedes
						// the added headers. Content-Length is taken from the actual reply body.
						string replyHead = "HTTP/1.1 200 OK\r\n" + reply.Key.TrimEnd('\r', '\n') + "\r\nContent-Length: " + reply.Value.Length + "\r\nConnection: close\r\n\r\n";
						byte[] bytes = Encoding.ASCII.GetBytes(replyHead);
						stream.Write(bytes, 0, bytes.Length);
						stream.Write(reply.Value, 0, reply.Value.Length);
					}
				} catch (Exception ex) {
					Error = ex;
				}
			}

			public void Dispose() {
				// Stopping the listener while AcceptTcpClient is still blocked makes it throw,
				// which Serve stores in Error. The join is capped at ten seconds so a stuck thread
				// cannot hang the test run.
				listener.Stop();
				thread.Join(10000);
			}
		}

		/// <summary>
		/// Configures a sender with the two organisation names, the URL, the sender's PFX with
		/// password "pw", the receiver's DER certificate in two places, a receipt address, the
		/// receipt options and the Edi payload as application/edi-x12.
		/// </summary>
		private static SyncAs2SenderEngine Sender(string url) {
			SyncAs2SenderEngine sender = new SyncAs2SenderEngine(null, new object());
			sender.S("SenderOrg");
			sender.C("ReceiverOrg");
			sender.Rj(url);
			sender.bY(new etP(3, AsTestCerts.SenderPfx, "pw", "*"));
			sender.ak().Add(new etP(AsTestCerts.ReceiverDer));
			sender.UF(new etP(AsTestCerts.ReceiverDer));
			sender.UM("mdn@sender.example");
			// Standard AS2 disposition options asking for a pkcs7-signature receipt with a sha-256
			// MIC.
			sender.Uw("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
			sender.M(new BdK(Encoding.ASCII.GetBytes(Edi), "application/edi-x12", "test.edi"));
			return sender;
		}

		private static KeyValuePair<string, byte[]> Receive(string headers, byte[] body, List<SyncAs2ReceiverEngine> received, bool change) {
			// XOR with 0x55 flips four bits of the middle byte; for a 1000-byte body that is byte
			// 500. The receiver therefore sees a changed message while the headers stay intact.
			if (change) body[body.Length / 2] ^= 0x55;
			SyncAs2ReceiverEngine receiver = new SyncAs2ReceiverEngine(null, new object());
			receiver.j(new etP(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.hc(new etP(AsTestCerts.SenderDer));
			receiver.hE(headers);
			receiver.hb(body);
			// Added before processing, so the test can inspect the receiver even when processing
			// throws.
			received.Add(receiver);
			try {
				receiver.fJ();
			} catch (ewr) {
				if (!change) throw; // ProcessRequest reports the failure after it has made the receipt
			}
			// The receipt's two parts become the Host's HTTP reply headers and body.
			Bgo mdn = receiver.af();
			return new KeyValuePair<string, byte[]>(mdn.j(), mdn.w());
		}

		[Fact]
		public void As2SignedEncryptedMessageGetsAVerifiedSignedMdn() {
			List<SyncAs2ReceiverEngine> received = new List<SyncAs2ReceiverEngine>();
			using (Host host = new Host((h, b) => Receive(h, b, received, false))) {
				SyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				sender.Wk();
				Assert.Null(host.Error);
				// An element exists only if the handler ran, so reading it also shows that the
				// request reached the host.
				SyncAs2ReceiverEngine receiver = received[0];
				Assert.Equal(Edi, Encoding.ASCII.GetString(receiver.aT().L()));
				Bgo mdn = sender.ap();
				Assert.True(mdn.M()); // signed
				Assert.Contains("processed", mdn.L());
				Assert.DoesNotContain("error", mdn.L().ToLowerInvariant());
				// Only the text before the first comma is compared, with the receipt's side
				// trimmed. For "abc=, sha-256" that is "abc=", so the algorithm label and its
				// spacing are not compared.
				Assert.Equal(sender.ax().Split(',')[0], mdn.X().Split(',')[0].Trim());
			}
		}

		[Fact]
		public void As2ReceiptSignedWithSecondaryIsSignedByTheRolloverCertificate() {
			byte[] pfx, der;
			// A fresh key pair and certificate for this test only, separate from the fixed test
			// certificates.
			AsTestCerts.Make("CN=AS Receiver Rollover, O=Test", out pfx, out der);
			using (Host host = new Host((h, b) => {
				SyncAs2ReceiverEngine receiver = new SyncAs2ReceiverEngine(null, new object());
				receiver.j(new etP(3, AsTestCerts.ReceiverPfx, "pw", "*"));
				receiver.a(new etP(3, pfx, "pw", "*"));
				receiver.hc(new etP(AsTestCerts.SenderDer));
				receiver.hE(h);
				receiver.hb(b);
				receiver.xa();
				receiver.TO("SignWithSecondary=true"); // after the parse, which clears it
				receiver.C("", "", "");
				return new KeyValuePair<string, byte[]>(receiver.af().j(), receiver.af().w());
			})) {
				SyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				// Replaces the receiver DER set by Sender in this slot with the rollover
				// certificate generated above.
				sender.UF(new etP(der));
				sender.Wk();
				Assert.Null(host.Error);
				Assert.True(sender.ap().M()); // signed
			}
		}

		[Fact]
		public void CemResponseKeepsAnIssuerNameWithMarkup() {
			List<SyncAs2ReceiverEngine> received = new List<SyncAs2ReceiverEngine>();
			using (Host host = new Host((h, b) => Receive(h, b, received, false))) {
				SyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				BdP trust = new BdP();
				// The name holds '&', '<' and '>', so the assertion on reply.S() shows the name
				// survives the request and the parse on the receiving side unescaped.
				trust.n("CN=R&D <Test>,O=A&B");
				trust.i("123");
				trust.z(true);
				sender.aO().Add(trust);
				sender.SC("cem-1");
				Assert.Null(host.Error);
				BdP reply = (BdP)received[0].Wa()[0];
				Assert.Equal("CN=R&D <Test>,O=A&B", reply.S());
				Assert.True(reply.F());
			}
		}

		[Fact]
		public void CemRequestHandsItsCertificateToTheReceiver() {
			List<SyncAs2ReceiverEngine> received = new List<SyncAs2ReceiverEngine>();
			using (Host host = new Host((h, b) => Receive(h, b, received, false))) {
				SyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				BdP trust = new BdP();
				trust.cn(9);
				trust.ci(AsTestCerts.SenderDer);
				trust.cS("*");
				sender.aO().Add(trust);
				sender.SS("cem-1");
				Assert.Null(host.Error);
				Assert.Equal("O=Test, CN=AS Sender", ((BdP)received[0].Wa()[0]).rS());
			}
		}

		[Fact]
		public void CemRequestFindsACertificateWhoseIssuerNamesAState() {
			byte[] pfx, der;
			// A state (ST) and country (C) component are part of the certificate name here.
			AsTestCerts.Make("CN=CEM CA, O=Acme, ST=California, C=US", out pfx, out der);
			BdP item = new BdP();
			item.cn(9);
			item.ci(der);
			item.cS("*");
			BdJ request = new BdJ();
			request.C().Add(item);
			BdJ received = new BdJ();
			received.n(request.w());
			// A new temp file name on each run, so repeated runs never find an existing file.
			received.S(item.w(), der, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cer"));
			Assert.Equal(8, ((BdP)received.C()[0]).H()); // found and saved to the file
		}

		[Fact]
		public void CemRequestFindsACertificateWhoseIssuerHasACommaInAValue() {
			byte[] pfx, der;
			// The C# literal holds a backslash before the comma, the escaped form of a comma
			// inside the O value, so a naive split on commas would break this name apart.
			AsTestCerts.Make("CN=CEM CA, O=Acme\\, Inc.", out pfx, out der);
			BdP item = new BdP();
			item.cn(9);
			item.ci(der);
			item.cS("*");
			BdJ request = new BdJ();
			request.C().Add(item);
			BdJ received = new BdJ();
			received.n(request.w());
			received.S(item.w(), der, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cer"));
			Assert.Equal(8, ((BdP)received.C()[0]).H()); // found and saved to the file
		}

		[Fact]
		public void As2ChangedMessageGetsAFailedMdn() {
			List<SyncAs2ReceiverEngine> received = new List<SyncAs2ReceiverEngine>();
			using (Host host = new Host((h, b) => Receive(h, b, received, true))) {
				SyncAs2SenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/as2");
				// The sender throws after the exchange, yet the receipt stays readable below
				// through ap().
				Assert.Throws<ewr>(() => sender.Wk());
				Assert.Null(host.Error);
				Assert.NotEqual(0, received[0].NE()); // the receiver records the failure
				Bgo mdn = sender.ap();
				Assert.True(mdn.M());
				Assert.Contains("processed/error: integrity-check-failed", mdn.L().ToLowerInvariant());
			}
		}

		/// <summary>An InSitu test file, from A to B over AS2, whose settings name no MDN; the folder also serves as the payload folder.</summary>
		internal static string InSituWithoutMdn(string folder) {
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "test.xml");
			File.WriteAllText(file, "<InSituTestRequest><Description><TargetParticipant>B</TargetParticipant><Reason Protocol=\"AS2\"/></Description>" +
				"<Transmission><Payload Type=\"EDI-X12\" Filename=\"test.edi\"/><Originator ParticipantID=\"A\"/><Recipient ParticipantID=\"B\"/>" +
				"<Settings><Transport><HTTP TLS=\"false\" URL=\"http://127.0.0.1/as2\"/></Transport><PayloadSecurity Compression=\"false\" Signed=\"false\" Encrypted=\"false\"/>" +
				"<Headers AS2-From=\"A\" AS2-To=\"B\"/></Settings></Transmission><Instructions/></InSituTestRequest>");
			return file;
		}

		[Fact]
		public void InSituTestWithoutMdnSettingsAsksForNoMdn() {
			string folder = Path.Combine(Path.GetTempPath(), "insitu-" + Guid.NewGuid().ToString("N"));
			Bhe insitu = new Bhe();
			insitu.Y("A");
			insitu.D(folder);
			// InSituWithoutMdn runs as the argument, so the folder and file exist by the time HH
			// is called, even though D was given the path before the folder was created.
			Assert.False(insitu.HH(InSituWithoutMdn(folder)).g);
		}

		internal static int FtpPort() {
			string port = Environment.GetEnvironmentVariable("FTP_PORT");
			// Fails the test with setup guidance instead of a parse error when the variable is
			// missing.
			Assert.False(string.IsNullOrEmpty(port), "FTP_PORT is not set: tests/run.sh starts the FTP server (tests/servers/ftp.sh)");
			return int.Parse(port);
		}

		[Fact]
		public void As3SignedEncryptedMessageOverFtpGetsAVerifiedSignedMdn() {
			// A unique base name keeps concurrent or repeated runs on the shared FTP server apart;
			// the .msg and .mdn files both derive from it.
			string name = "as3-" + Guid.NewGuid().ToString("N");
			SyncAs3SenderEngine sender = new SyncAs3SenderEngine(null, new object());
			sender.Os("127.0.0.1");
			sender.xp(FtpPort());
			sender.xf(Environment.GetEnvironmentVariable("FTP_USER"));
			sender.xJ(Environment.GetEnvironmentVariable("FTP_PASSWORD"));
			sender.xe("SenderOrg");
			sender.xl("ReceiverOrg");
			sender.bY(new etP(3, AsTestCerts.SenderPfx, "pw", "*"));
			((SyncAs2SenderEngine)sender).ak().Add(new etP(AsTestCerts.ReceiverDer));
			sender.UF(new etP(AsTestCerts.ReceiverDer));
			sender.UM("mdn@sender.example");
			sender.Uw("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
			sender.M(new BdK(Encoding.ASCII.GetBytes(Edi), "application/edi-x12", "test.edi"));
			sender.xI(name + ".msg");

			SyncAs3ReceiverEngine receiver = new SyncAs3ReceiverEngine(null, new object());
			receiver.BN("127.0.0.1");
			receiver.BF(FtpPort());
			receiver.BV(Environment.GetEnvironmentVariable("FTP_USER"));
			receiver.Bj(Environment.GetEnvironmentVariable("FTP_PASSWORD"));
			receiver.j(new etP(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.hc(new etP(AsTestCerts.SenderDer));
			// Nothing here runs concurrently. The sender side up to this point, then the receiver,
			// then the sender again are linked only by the file names name.msg and name.mdn, so
			// this order must be kept.
			receiver.i();
			receiver.o(name + ".msg");
			receiver.fJ();
			receiver.V(name + ".mdn");
			receiver.n();
			Assert.Equal(Edi, Encoding.ASCII.GetString(receiver.aT().L()));

			sender.xK(name + ".mdn");
			sender.NB();
			sender.B();
			Bgo mdn = ((SyncAs2SenderEngine)sender).ap();
			Assert.True(mdn.M());
			Assert.Contains("processed", mdn.L());
			Assert.DoesNotContain("error", mdn.L().ToLowerInvariant());
		}

		[Fact]
		public void As1SignedEncryptedMessageThroughSmtpGetsAVerifiedSignedMdn() {
			string id = Guid.NewGuid().ToString("N");
			// Unique addresses per run let the mail lookups below pick out this test's messages on
			// a shared SMTP server.
			string senderAddress = "as1-sync-sender-" + id + "@sender.example", receiverAddress = "as1-sync-receiver-" + id + "@receiver.example";
			int port = MailTests.Port("SMTP_PORT");
			SyncAs1SenderEngine sender = new SyncAs1SenderEngine(null, new object());
			sender.xyh = "127.0.0.1";
			sender.xyi = port;
			sender.OU(senderAddress);
			sender.V(receiverAddress);
			sender.bY(new etP(3, AsTestCerts.SenderPfx, "pw", "*"));
			sender.ak().Add(new etP(AsTestCerts.ReceiverDer));
			sender.UF(new etP(AsTestCerts.ReceiverDer));
			sender.UM(senderAddress);
			sender.Uw("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
			sender.M(new BdK(Encoding.ASCII.GetBytes(Edi), "application/edi-x12", "test.edi"));
			sender.q();

			// The message is found by the receiver's address, which is unique to this run.
			KeyValuePair<string, byte[]> message = AsyncAsTests.Mail(receiverAddress, "smime.p7m");
			SyncAs1ReceiverEngine receiver = new SyncAs1ReceiverEngine(null, new object());
			receiver.j(new etP(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.hc(new etP(AsTestCerts.SenderDer));
			receiver.hE(message.Key);
			receiver.hb(message.Value);
			// Both addresses and the same SMTP host and port go to the receiver. The receipt is
			// later fetched at the sender's address, on the same server the message came through.
			receiver.g = senderAddress;
			receiver.p = receiverAddress;
			receiver.xxz = "127.0.0.1";
			receiver.G = port;
			receiver.fJ();
			receiver.fe();
			Assert.Equal(Edi, Encoding.ASCII.GetString(receiver.aT().L()));

			KeyValuePair<string, byte[]> receipt = AsyncAsTests.Mail(senderAddress, "Message Disposition Notification for");
			// The mail's headers and body are handed back to the sender as a Bgo, in place of a
			// transport reply.
			sender.bS(new Bgo(receipt.Key, receipt.Value, false));
			sender.NB();
			Bgo mdn = sender.ap();
			Assert.True(mdn.M());
			Assert.Contains("processed", mdn.L());
			Assert.DoesNotContain("error", mdn.L().ToLowerInvariant());
		}
	}
}
