/*
 * Posts RNIF messages from sender engines to receiver engines through a SyncAsTests.Host on
 * 127.0.0.1. The host's callback gets each request's headers and body and returns the reply's
 * headers and body. Receive and AsyncReceiveTask hand the request to a receiver and snapshot what
 * it read into a Seen entry. They then give the same receiver the acknowledgement's fields, have
 * it write the reply to a temporary file, and split that file with ReplyFile. The tests assert on
 * the Seen list after the send returns, so the callback must have finished by then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// RosettaNet (RNIF 2.0) through the engines the Rnifsender and Rnifreceiver components hand
	/// their work to: the sync sender's engine (SyncRnifSenderEngine) posts a signed business message with an
	/// attachment over 127.0.0.1 to a web host the test plays, which hands it to the sync
	/// receiver's engine (SyncRnifReceiverEngine); the receiver verifies the signature, reads the service header,
	/// content and attachment, and answers with a signed receipt acknowledgement that the sender
	/// verifies. A message whose signed content was changed on the way is refused. The async
	/// engines (sender AsyncRnifSenderEngine, receiver AsyncRnifReceiverEngine) do the same exchange.
	/// </summary>
	public class RnifTests {
		/// <summary>
		/// The tamper test looks for "PurchaseOrder&gt;42&lt;" in the posted body, so the 42 here
		/// is what it changes. The first match is the inner element, because the outer name is
		/// followed by "Request".
		/// </summary>
		private const string Content = "<?xml version=\"1.0\"?><Pip3A4PurchaseOrderRequest><PurchaseOrder>42</PurchaseOrder></Pip3A4PurchaseOrderRequest>";
		/// <summary>
		/// Compared byte for byte with the first attachment the receiver reads.
		/// </summary>
		private static readonly byte[] Attachment = Encoding.ASCII.GetBytes("%PDF-1.4 an order drawing\n");

		/// <summary>
		/// Own takes a PFX with "pw" and "*"; Partner takes a DER certificate. Each side signs with
		/// its own key and verifies with the other side's certificate.
		/// </summary>
		private static etP Own(byte[] pfx) { return new etP(3, pfx, "pw", "*"); }
		private static etP Partner(byte[] der) { return new etP(der); }

		private static SyncRnifSenderEngine Sender(string url) {
			SyncRnifSenderEngine sender = new SyncRnifSenderEngine(null, new object());
			sender.Rj(url);
			sender.P(Own(AsTestCerts.SenderPfx)); // signs the message
			sender.k(Partner(AsTestCerts.ReceiverDer)); // verifies the signed receipt
			sender.dj("RosettaNet");
			sender.dY("V02.00");
			sender.dt("20260101T120000.000Z");
			// These two identifiers appear in swapped order when the reply is built.
			sender.di("123456789");
			sender.du("987654321");
			// The receiver must report this as TrackingId, and the reply refers back to it.
			sender.dP("MSG-0001");
			sender.Yi(0); // test
			sender.YP("3A4");
			sender.YC("V02.00");
			sender.Yn("PIP-0001");
			sender.Yj("Request Purchase Order");
			sender.Yd(true); // an action message
			sender.YY("Purchase Order Request Action");
			sender.Yr("Guideline");
			sender.Yw("V02.00");
			sender.Yv("Buyer");
			sender.YO("Seller");
			sender.YA("Buyer Service");
			sender.YQ("Seller Service");
			sender.j(Content);
			// The receiver's w()[0] is cast back to Btf to read the bytes.
			sender.a().Add(new Btf(Attachment, "drawing.pdf", "", "Order drawing", "application/pdf"));
			return sender;
		}

		/// <summary>What the receiver engine read from the message, kept before it builds the reply.</summary>
		private sealed class Seen {
			/// <summary>
			/// Version and ResponseType are ints the tests compare with 1 and 0.
			/// </summary>
			public int Version, ResponseType;
			public string Content, PipCode, ActionCode, TrackingId;
			public bool ActionMessage;
			/// <summary>
			/// Stays null when the receiver reads no attachment.
			/// </summary>
			public byte[] Attachment;
			public int Attachments;
		}

		/// <summary>The reply a receiver engine wrote to a file (responseToFile): its headers, less the Content-Length the host writes, and its body.</summary>
		internal static KeyValuePair<string, byte[]> ReplyFile(byte[] written) {
			// ASCII decoding yields one char per byte, so the index found in the text is also a
			// byte offset into written.
			string text = Encoding.ASCII.GetString(written);
			int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
			// end + 2 keeps the last header's CRLF. For "A: b\r\n\r\nXY", end is 4, the headers
			// are "A: b\r\n", and the body is the 10 - 4 - 4 = 2 bytes "XY".
			string replyHeaders = text.Substring(0, end + 2);
			byte[] replyBody = new byte[written.Length - end - 4];
			Buffer.BlockCopy(written, end + 4, replyBody, 0, replyBody.Length);
			StringBuilder kept = new StringBuilder();
			// Empty lines are dropped, and Content-Length is matched without regard to case.
			foreach (string line in replyHeaders.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				if (!line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) kept.Append(line).Append("\r\n");
			return new KeyValuePair<string, byte[]>(kept.ToString(), replyBody);
		}

		/// <summary>The receiver engine reads the post and answers with a signed receipt acknowledgement.</summary>
		private static KeyValuePair<string, byte[]> Receive(string headers, byte[] body, List<Seen> received, List<Exception> failures) {
			SyncRnifReceiverEngine receiver = new SyncRnifReceiverEngine(null, new object());
			receiver.o(Own(AsTestCerts.ReceiverPfx)); // signs the reply
			receiver.F(Partner(AsTestCerts.SenderDer)); // verifies the message
			// With this setting, gQ throws ewr on the tampered message, which the catch below
			// records.
			receiver.TO("RequireSignature=true");
			receiver.Yj(headers);
			receiver.jz(body);
			// gR runs outside the try, so only an ewr from gQ is turned into a "refused" reply.
			receiver.gR();
			try {
				receiver.gQ();
			} catch (ewr e) {
				failures.Add(e);
				// A plain-text reply goes back instead of an acknowledgement; the sender then
				// fails on it, as asserted in the tamper test.
				return new KeyValuePair<string, byte[]>("Content-Type: text/plain\r\n", Encoding.ASCII.GetBytes("refused"));
			}

			received.Add(new Seen {
				Version = receiver.M(), ResponseType = receiver.j(), Content = receiver.g(), PipCode = receiver.gw(),
				ActionCode = receiver.wT(), TrackingId = receiver.wj(), ActionMessage = receiver.wx(),
				Attachments = receiver.w().Count, Attachment = receiver.w().Count > 0 ? ((Btf)receiver.w()[0]).w() : null
			});

			// The reply: a receipt acknowledgement signal for the message.
			string trackingId = receiver.wj();
			// The tracking id is read before gV and passed to jL below, so the acknowledgement
			// refers to MSG-0001.
			receiver.gV();
			// The signing key is given again after gV.
			receiver.o(Own(AsTestCerts.ReceiverPfx));
			receiver.E("RosettaNet");
			receiver.L("V02.00");
			receiver.P("20260101T120001.000Z");
			// The two identifiers are swapped from the sender's, as befits a reply.
			receiver.V("987654321");
			receiver.k("123456789");
			receiver.q("MSG-0002");
			receiver.jP(0);
			receiver.jk("3A4");
			receiver.jV("V02.00");
			receiver.jC("PIP-0001");
			receiver.z("Request Purchase Order");
			receiver.jo(true); // a signal message
			receiver.jb("Receipt Acknowledgment");
			receiver.jm("V02.00");
			receiver.jh("Seller");
			receiver.jU("Buyer");
			receiver.jT("Seller Service");
			receiver.jD("Buyer Service");
			receiver.jL(trackingId);
			receiver.jg("Purchase Order Request Action");
			receiver.S("<?xml version=\"1.0\"?><ReceiptAcknowledgment/>");
			// GetTempFileName creates an empty file; its path goes into the responseToFile
			// setting.
			string file = Path.GetTempFileName();
			try {
				receiver.TO("responseToFile=" + file);
				receiver.gI();
				// The finally block deletes the file even if gI or ReplyFile throws.
				return ReplyFile(File.ReadAllBytes(file));
			} finally {
				File.Delete(file);
			}
		}

		[Fact]
		public void SignedMessageWithAttachmentIsVerifiedAndAcknowledged() {
			List<Seen> received = new List<Seen>();
			List<Exception> failures = new List<Exception>();
			// The callback captures the two lists, so the test can inspect them once mk returns.
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => Receive(h, b, received, failures))) {
				SyncRnifSenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/rnif");
				// mk returns only after the receiver has run and replied, so received[0] is filled
				// below.
				sender.mk();
				Assert.Null(host.Error);
				Assert.Empty(failures);
				// Exactly one message was read; received[0] holds its snapshot.
				Seen seen = received[0];
				Assert.Equal(1, seen.Version); // RNIF 2.0
				Assert.Equal(0, seen.ResponseType); // synchronous reply
				Assert.Equal(Content, seen.Content);
				Assert.Equal("3A4", seen.PipCode);
				Assert.Equal("Purchase Order Request Action", seen.ActionCode);
				Assert.Equal("MSG-0001", seen.TrackingId);
				Assert.True(seen.ActionMessage);
				Assert.Equal(1, seen.Attachments);
				Assert.Equal(Attachment, seen.Attachment);
				// The sender's mu() reports the multipart/related type used to carry the
				// attachment.
				Assert.Contains("multipart/related", sender.mu());
			}
		}

		[Fact]
		public void MessageWithChangedSignedContentIsRefused() {
			List<Seen> received = new List<Seen>();
			List<Exception> failures = new List<Exception>();
			// The body is changed before Receive sees it, after the sender has signed it.
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => {
				string text = Encoding.ASCII.GetString(b);
				int at = text.IndexOf("PurchaseOrder>42<", StringComparison.Ordinal);
				// "PurchaseOrder>" is 14 characters, so at + 14 points at the '4', and 42 becomes
				// 72.
				b[at + 14] = (byte)'7'; // 42 becomes 72 inside the signed message
				return Receive(h, b, received, failures);
			})) {
				SyncRnifSenderEngine sender = Sender("http://127.0.0.1:" + host.Port + "/rnif");
				Assert.Throws<ewr>(() => sender.mk()); // the reply is no RNIF message
				Assert.Null(host.Error);
				// gQ threw exactly once, and no Seen entry was recorded.
				Assert.Single(failures);
			}
		}

		// ----- the async engines: sender AsyncRnifSenderEngine, receiver AsyncRnifReceiverEngine -----

		private static AsyncRnifSenderEngine AsyncSender(string url) {
			// Built like Sender with the async engine's setters, using MSG-1001 and PIP-1001, so
			// the receiver can tell the two runs apart.
			AsyncRnifSenderEngine sender = new AsyncRnifSenderEngine(null, new object());
			sender.gF(url);
			sender.S(new No(3, AsTestCerts.SenderPfx, "pw", "*")); // signs the message
			sender.M(new No(AsTestCerts.ReceiverDer)); // verifies the signed receipt
			sender.w("RosettaNet");
			sender.j("V02.00");
			sender.z("20260101T120000.000Z");
			sender.iB("123456789");
			sender.it("987654321");
			sender.iV("MSG-1001");
			sender.iu(0);
			sender.Bt("3A4");
			sender.BB("V02.00");
			sender.Bi("PIP-1001");
			sender.iN("Request Purchase Order");
			sender.iD(true);
			sender.iM("Purchase Order Request Action");
			sender.ie("Guideline");
			sender.il("V02.00");
			sender.iO("Buyer");
			sender.ij("Seller");
			sender.ir("Buyer Service");
			sender.iQ("Seller Service");
			sender.t(Content);
			// The receiver reads it back as JMh.
			sender.M().Add(new JMh(Attachment, "drawing.pdf", "", "Order drawing", "application/pdf"));
			return sender;
		}

		private static KeyValuePair<string, byte[]> AsyncReceive(string headers, byte[] body, List<Seen> received) {
			// The host's callback is synchronous, so the task is waited on; GetResult rethrows the
			// task's own exception, not an AggregateException.
			return AsyncReceiveTask(headers, body, received).GetAwaiter().GetResult();
		}

		private static async System.Threading.Tasks.Task<KeyValuePair<string, byte[]>> AsyncReceiveTask(string headers, byte[] body, List<Seen> received) {
			AsyncRnifReceiverEngine receiver = new AsyncRnifReceiverEngine(null, new object());
			receiver.t(new No(3, AsTestCerts.ReceiverPfx, "pw", "*")); // signs the reply
			receiver.D(new No(AsTestCerts.SenderDer)); // verifies the message
			// No ewr is caught here, unlike in Receive; a failure propagates out of the callback.
			await receiver.U("RequireSignature=true");
			receiver.Oy(headers);
			receiver.OE(body);
			// NA then NW, in the same order as gR then gQ in the sync receiver.
			await receiver.NA();
			await receiver.NW();
			received.Add(new Seen {
				Version = receiver.eI(), ResponseType = receiver.eK(), Content = receiver.eW(), PipCode = receiver.lG(),
				ActionCode = receiver.lc(), TrackingId = receiver.eJ(), ActionMessage = receiver.ls(),
				Attachments = receiver.eA().Count, Attachment = receiver.eA().Count > 0 ? ((JMh)receiver.eA()[0]).a() : null
			});

			// The tracking id is read before NK and passed to Ei below.
			string trackingId = receiver.eJ();
			await receiver.NK();
			// The signing key is given again after NK, as in Receive.
			receiver.t(new No(3, AsTestCerts.ReceiverPfx, "pw", "*"));
			receiver.V("RosettaNet");
			receiver.H("V02.00");
			receiver.i("20260101T120001.000Z");
			receiver.X("987654321");
			receiver.g("123456789");
			receiver.n("MSG-1002");
			receiver.EX(0);
			receiver.EL("3A4");
			receiver.En("V02.00");
			receiver.EA("PIP-1001");
			receiver.EE("Request Purchase Order");
			receiver.Ec(true);
			receiver.ED("Receipt Acknowledgment");
			receiver.Et("V02.00");
			receiver.ES("Seller");
			receiver.Eg("Buyer");
			receiver.EM("Seller Service");
			receiver.EB("Buyer Service");
			receiver.Ei(trackingId);
			receiver.EH("Purchase Order Request Action");
			receiver.E("<?xml version=\"1.0\"?><ReceiptAcknowledgment/>");
			string file = Path.GetTempFileName();
			try {
				// The response file is set through U, which is awaited like the RequireSignature
				// setting.
				await receiver.U("responseToFile=" + file);
				await receiver.NI();
				return ReplyFile(File.ReadAllBytes(file));
			} finally {
				File.Delete(file);
			}
		}

		[Fact]
		public async System.Threading.Tasks.Task AsyncSignedMessageWithAttachmentIsVerifiedAndAcknowledged() {
			List<Seen> received = new List<Seen>();
			using (SyncAsTests.Host host = new SyncAsTests.Host((h, b) => AsyncReceive(h, b, received))) {
				AsyncRnifSenderEngine sender = AsyncSender("http://127.0.0.1:" + host.Port + "/rnif");
				// wf completes after the host's callback has returned, so received[0] exists.
				await sender.wf();
				Assert.Null(host.Error);
				Seen seen = received[0];
				Assert.Equal(1, seen.Version);
				Assert.Equal(0, seen.ResponseType);
				Assert.Equal(Content, seen.Content);
				Assert.Equal("3A4", seen.PipCode);
				Assert.Equal("Purchase Order Request Action", seen.ActionCode);
				// Confirms that the async sender's own message id came through.
				Assert.Equal("MSG-1001", seen.TrackingId);
				Assert.True(seen.ActionMessage);
				Assert.Equal(1, seen.Attachments);
				Assert.Equal(Attachment, seen.Attachment);
			}
		}
	}
}
