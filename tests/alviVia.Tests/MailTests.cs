/*
 * Integration tests that run the async and sync mail engines against local SMTP, POP and IMAP
 * servers, whose ports and folders come from environment variables. SMTP tests send a message and
 * then read back what the server stored, through Received. POP and IMAP tests first place messages
 * in a mailbox with Deliver, then list, fetch, delete or move them. Each test uses a fresh GUID
 * marker or user name, so messages left by other tests or earlier runs never match its checks. The
 * owner classes implement the engines' callback interfaces and record only the events that the
 * assertions read.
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
	/// The mail engines of both trees against the local servers that tests/servers/*.sh start
	/// (SMTP_PORT/SMTP_ROOT: aiosmtpd keeping a maildir; IMAP_PORT/POP_PORT/MAIL_ROOT: Dovecot).
	/// </summary>
	public class MailTests {
		internal static int Port(string name) {
			string value = Environment.GetEnvironmentVariable(name);
			// A missing variable fails the test here with a hint, rather than as a parse error; a
			// value that is set but not numeric still throws FormatException from int.Parse.
			Assert.False(string.IsNullOrEmpty(value), name + " is not set: tests/run.sh starts the mail servers (tests/servers)");
			return int.Parse(value);
		}

		/// <summary>The messages the SMTP server holds whose text contains marker.</summary>
		internal static List<string> Received(string marker) {
			// Lists the server's new-mail folder under SMTP_ROOT. A missing folder counts as no
			// mail, so a test expecting nothing passes before anything has been delivered. Callers
			// wrap the result in Assert.Single to require exactly one matching message.
			string root = Environment.GetEnvironmentVariable("SMTP_ROOT");
			Assert.False(string.IsNullOrEmpty(root), "SMTP_ROOT is not set: tests/run.sh starts the mail servers (tests/servers)");
			string folder = Path.Combine(root, "mail", "new");
			return Directory.Exists(folder)
				? Directory.GetFiles(folder).Select(File.ReadAllText).Where(text => text.Contains(marker)).ToList()
				: new List<string>();
		}

		/// <summary>The component side of the async SMTP engine: records the protocol trail.</summary>
		internal sealed class SmtpOwner : aJ, oh {
			/// <summary>
			/// Filled by FirePITrail with entries of the form "direction text". The SMTP test below
			/// finds the RCPT command under direction 0.
			/// </summary>
			public readonly List<string> Trail = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireExpand(string fileName) { }
			/// <summary>
			/// The lock keeps adds consistent in case events arrive on more than one thread.
			/// </summary>
			public void FirePITrail(int direction, string message) { lock (Trail) Trail.Add(direction + " " + message); }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
			public void FireEndTransfer(int direction) { }
			public void FireError(int errorCode, string description) { }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
		}

		/// <summary>A 1x1 PNG image.</summary>
		internal static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

		/// <summary>
		/// An HTML message with an image in a temporary folder: the received message must hold
		/// the HTML with the image named by content id, the image part with that id, base64
		/// encoded, and the plain text the HTML reads as.
		/// </summary>
		private static void CheckHtmlMessage(string marker) {
			// Unfolds header continuation lines, replacing a newline followed by spaces or tabs
			// with one space, so that folded headers can be matched as single lines.
			string message = System.Text.RegularExpressions.Regex.Replace(Assert.Single(Received(marker)), "\r?\n[ \t]+", " ");
			// Base64 bodies are wrapped across lines, so all line breaks are removed before
			// searching. This check has to come before the quoted-printable cleanup below, because
			// that cleanup would delete a "=" padding character that sits just before a line
			// break.
			Assert.Contains(Convert.ToBase64String(Png), message.Replace("\r", "").Replace("\n", ""));
			// the HTML part may be quoted-printable: soft line breaks and "=3D"
			message = message.Replace("=\r\n", "").Replace("=\n", "").Replace("=3D", "=");
			Assert.Contains("Content-Type: multipart/related", message);
			// Captures the content id from the img tag. The next check requires a part that
			// carries the same id in angle brackets.
			System.Text.RegularExpressions.Match src = System.Text.RegularExpressions.Regex.Match(message, "src=\"cid:([^\"]+)\"");
			Assert.True(src.Success, "the HTML names the image by content id");
			Assert.Contains("Content-ID: <" + src.Groups[1].Value + ">", message);
			// The HTML has a tag between "Hello" and "world", so this text without the tag can
			// only come from a plain text rendering.
			Assert.Contains("Hello world " + marker, message);
		}

		/// <summary>
		/// Creates a temporary folder named after the marker, holding the PNG as pic.png. The
		/// returned HTML refers to the image by that relative name. The caller must delete the
		/// folder.
		/// </summary>
		internal static string HtmlFolder(string marker, out string html) {
			string folder = Path.Combine(Path.GetTempPath(), "html-" + marker);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "pic.png"), Png);
			html = "<html><body><p>Hello <b>world</b> " + marker + "</p><img src=\"pic.png\"></body></html>";
			return folder;
		}

		/// <summary>
		/// Sends HTML whose image is a file in the folder, then checks the stored message with
		/// CheckHtmlMessage.
		/// </summary>
		[Fact]
		public async Task AsyncHtmlMailerSendsHtmlWithAnEmbeddedImage() {
			string marker = Guid.NewGuid().ToString("N");
			string html;
			string folder = HtmlFolder(marker, out html);
			try {
				// The engine gets a fresh owner and a fresh context object. The steps pass the
				// loopback address, the port, sender, recipient and subject, then the flag, the
				// image folder and the HTML, and finally await the send.
				ht mailer = new ht(new SmtpOwner(), new object());
				mailer.by("127.0.0.1");
				mailer.ow(Port("SMTP_PORT"));
				mailer.ox("sender@example.org");
				mailer.ov("reader@example.org");
				mailer.oG("Html " + marker);
				mailer.PD(true);
				mailer.B(folder);
				mailer.q(html);
				await mailer.KI();
				CheckHtmlMessage(marker);
			} finally {
				// Deletes the folder recursively even when an assertion has failed, so temporary
				// files don't pile up.
				Directory.Delete(folder, true);
			}
		}

		/// <summary>An HTML message whose one image is inline PNG data, to go out as an image part.</summary>
		private static string DataImageHtml(string marker) {
			// The image is the PNG's bytes as a base64 data URI, so no file is needed.
			return "<html><body><p>Hello " + marker + "</p><img src=\"data:image/png;base64," + Convert.ToBase64String(Png) + "\"></body></html>";
		}

		/// <summary>
		/// The same setting string "ConvertImgData2CID=true" is passed to this engine before the
		/// HTML. The only check is that the stored message declares a PNG image part.
		/// </summary>
		[Fact]
		public async Task AsyncHtmlMailerLabelsAnInlineImageByItsType() {
			string marker = Guid.NewGuid().ToString("N");
			ht mailer = new ht(new SmtpOwner(), new object());
			mailer.by("127.0.0.1");
			mailer.ow(Port("SMTP_PORT"));
			mailer.ox("sender@example.org");
			mailer.ov("reader@example.org");
			mailer.oG("Html " + marker);
			mailer.PD(true);
			await mailer.U("ConvertImgData2CID=true");
			mailer.q(DataImageHtml(marker));
			await mailer.KI();
			Assert.Contains("Content-Type: image/png", Assert.Single(Received(marker)));
		}

		/// <summary>An HTML message whose text holds non-breaking spaces, which its HTML part must keep.</summary>
		private static string NbspHtml(string marker) {
			// Non-breaking spaces appear both in element text and inside an attribute value, so
			// both places are checked.
			return "<html><body><p>Hello " + marker + "</p><p title=\"x&nbsp;y\">a&nbsp;&nbsp;b</p></body></html>";
		}

		[Fact]
		public async Task AsyncHtmlMailerKeepsNonBreakingSpacesInTheHtmlPart() {
			string marker = Guid.NewGuid().ToString("N");
			ht mailer = new ht(new SmtpOwner(), new object());
			mailer.by("127.0.0.1");
			mailer.ow(Port("SMTP_PORT"));
			mailer.ox("sender@example.org");
			mailer.ov("reader@example.org");
			mailer.oG("Html " + marker);
			mailer.PD(true);
			mailer.q(NbspHtml(marker));
			await mailer.KI();
			// Removes quoted-printable soft breaks and turns "=3D" back into "=". For example,
			// title=3D"x&nbsp;y" becomes title="x&nbsp;y", which the attribute assertion can then
			// match.
			string message = Assert.Single(Received(marker)).Replace("=\r\n", "").Replace("=\n", "").Replace("=3D", "=");
			Assert.Contains("a&nbsp;&nbsp;b", message);
			Assert.Contains("title=\"x&nbsp;y\"", message);
		}

		/// <summary>After ResetHeaders a message sent without new text goes out without the last one's body.</summary>
		[Fact]
		public async Task AsyncSmtpResetHeadersClearsTheSentText() {
			// Two markers, one for each message sent over the same engine object.
			string first = Guid.NewGuid().ToString("N"), second = Guid.NewGuid().ToString("N");
			qJ smtp = new qJ(new SmtpOwner(), new object());
			smtp.by("127.0.0.1");
			smtp.ow(Port("SMTP_PORT"));
			// Each pass sets sender, recipient and subject again. Only the first pass supplies
			// body text, and D is awaited after every send, so the second message has to go out
			// without the first message's text.
			foreach (string marker in new[] { first, second }) {
				smtp.ox("sender@example.org");
				smtp.ov("reader@example.org");
				smtp.oG("Plain " + marker);
				if (marker == first) smtp.Qr("Body " + first);
				await smtp.KI();
				await smtp.D();
			}
			// Received(second) must match exactly one message, and that message must not contain
			// the first body.
			Assert.DoesNotContain("Body " + first, Assert.Single(Received(second)));
		}

		/// <summary>A message whose text stream fails part way is not sent as if it were whole.</summary>
		[Fact]
		public async Task AsyncSmtpFailsWhenTheMessageStreamFails() {
			string marker = Guid.NewGuid().ToString("N");
			qJ smtp = new qJ(new SmtpOwner(), new object());
			smtp.by("127.0.0.1");
			smtp.ow(Port("SMTP_PORT"));
			smtp.ox("sender@example.org");
			smtp.ov("reader@example.org");
			smtp.oG("Plain " + marker);
			// The value 2 is used as it stands.
			smtp.cv(2); // the server, still reading the text, does not answer the QUIT that ends the connection
			// The text comes from the CargoTests failing-stream helper, which is given the text it
			// yields first.
			await smtp.S(new JaJ(new CargoTests.FailingStream("First part of the text\r\n")));
			// The send must throw Jqo, and the following line checks that the server stored
			// nothing under the marker.
			await Assert.ThrowsAsync<Jqo>(() => smtp.KI());
			Assert.Empty(Received(marker));
		}

		/// <summary>With no charset set, a message queued to memory and message bytes set directly read back as text.</summary>
		[Fact]
		public async Task AsyncSmtpGivesTextBackWithNoCharsetSet() {
			// No server is set: this test only builds message text locally.
			qJ smtp = new qJ(new SmtpOwner(), new object());
			smtp.ox("sender@example.org");
			smtp.ov("reader@example.org");
			smtp.Qr("Body");
			// Passing "*" returns the message as a string. Its end must be the body followed by
			// CRLF, after a CRLF that ends the headers.
			Assert.EndsWith("\r\nBody\r\n", await smtp.w("*"));
			// The bytes of "Bytes" are plain ASCII, so they read back identically under UTF-8,
			// ASCII or Latin-1. KN must return the same five characters.
			smtp.ok(Encoding.UTF8.GetBytes("Bytes"));
			Assert.Equal("Bytes", smtp.KN());
		}

		/// <summary>A message id and a date cleared with null leave the message without those headers.</summary>
		[Fact]
		public async Task AsyncSmtpMessageIdAndDateClearedWithNullAreLeftOut() {
			qJ smtp = new qJ(new SmtpOwner(), new object());
			smtp.ox("sender@example.org");
			smtp.ov("reader@example.org");
			// Both values are cleared with null before the message text is built by the "*" call
			// below.
			smtp.oZ(null);
			smtp.oQ(null);
			smtp.Qr("Body");
			string text = await smtp.w("*");
			Assert.DoesNotContain("Message-Id:", text);
			Assert.DoesNotContain("Date:", text);
		}

		/// <summary>
		/// Passing a folder in place of "*" writes the message there. The returned name must be the
		/// only file in the folder and must end in ".queued".
		/// </summary>
		[Fact]
		public async Task AsyncSmtpQueueGivesTheQueuedFileName() {
			// A unique, newly created folder, so exactly one file can be expected in it.
			string folder = Path.Combine(Path.GetTempPath(), "queue-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				qJ smtp = new qJ(new SmtpOwner(), new object());
				smtp.ox("sender@example.org");
				smtp.ov("reader@example.org");
				smtp.oG("Queued");
				smtp.Qr("Body");
				string queued = await smtp.w(folder);
				// GetFiles on a full folder path returns full paths, so this compares the full
				// path with the returned value.
				Assert.Equal(Assert.Single(Directory.GetFiles(folder)), queued);
				Assert.EndsWith(".queued", queued);
			} finally {
				Directory.Delete(folder, true);
			}
		}

		/// <summary>The component side of the sync HTML mailer engine.</summary>
		internal sealed class SyncMailOwner : eio {
			/// <summary>
			/// Every callback is empty: the sync mailer tests check only what the server stored.
			/// </summary>
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
			public void FireEndTransfer(int direction) { }
			public void FireError(int errorCode, string description) { }
		}

		/// <summary>
		/// The sync mailer also with a non-ASCII subject, which must come back RFC 2047 encoded, and a
		/// binary file attachment (every byte value, CR LF, lines of dots, NUL), which must come back whole.
		/// </summary>
		[Fact]
		public void SyncHtmlMailerSendsHtmlWithAnEmbeddedImage() {
			// Works like the async HTML test, and also checks the subject encoding and a binary
			// attachment.
			string marker = Guid.NewGuid().ToString("N");
			string html;
			string folder = HtmlFolder(marker, out html);
			string subject = "Prüfbericht Nr. 7 – Grüße aus Köln, λόγος ✓";
			// 256 bytes counting down from 255 to 0, followed by the eight tail bytes, 264 bytes
			// in all.
			byte[] binary = Enumerable.Range(0, 256).Select(i => (byte)(255 - i)).Concat(new byte[] { 13, 10, 46, 46, 13, 10, 46, 0 }).ToArray();
			File.WriteAllBytes(Path.Combine(folder, "data.bin"), binary);
			try {
				etS mailer = new etS(new SyncMailOwner(), new object());
				mailer.UK("127.0.0.1");
				mailer.Ur(Port("SMTP_PORT"));
				mailer.Ud("sender@example.org");
				mailer.Uh("reader@example.org");
				mailer.Uv(subject);
				mailer.gC(true);
				mailer.gg(folder);
				mailer.gk(html);
				mailer.n(Path.Combine(folder, "data.bin"));
				mailer.vU();
				CheckHtmlMessage(marker);

				string message = Assert.Single(Received(marker));
				// Multiline mode lets ^ and $ match at line boundaries, so this takes the first
				// Subject header's value up to the end of its line.
				string encoded = System.Text.RegularExpressions.Regex.Match(message, "^Subject: (.*)$", System.Text.RegularExpressions.RegexOptions.Multiline).Groups[1].Value;
				// The header must be pure ASCII, and passing it through ewv.V must give back the
				// original subject.
				Assert.True(encoded.All(c => c < 128), "the subject header is ASCII: " + encoded);
				Assert.Equal(subject, ewv.V(encoded));
				// Locates the attachment by its filename. The search then goes back to the
				// boundary line that starts its part, and forward to the blank line that ends its
				// headers.
				int disposition = message.IndexOf("filename=\"data.bin\"", StringComparison.Ordinal);
				int partStart = message.LastIndexOf("\n--", disposition, StringComparison.Ordinal);
				// The blank line is searched for as "\n\n", so the stored message is expected to
				// use bare LF line endings. The +2 skips past that blank line to the first body
				// byte.
				int bodyStart = message.IndexOf("\n\n", disposition, StringComparison.Ordinal) + 2;
				Assert.Contains("Content-Transfer-Encoding: base64", message.Substring(partStart, bodyStart - partStart));
				// The body runs up to the next boundary line. Convert.FromBase64String ignores the
				// line breaks inside it, so the decoded bytes must equal the input byte for byte.
				Assert.Equal(binary, Convert.FromBase64String(message.Substring(bodyStart, message.IndexOf("\n--", bodyStart, StringComparison.Ordinal) - bodyStart)));
			} finally {
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// The sync counterpart of the inline data image test, using the same setting string.
		/// </summary>
		[Fact]
		public void SyncHtmlMailerLabelsAnInlineImageByItsType() {
			string marker = Guid.NewGuid().ToString("N");
			etS mailer = new etS(new SyncMailOwner(), new object());
			mailer.UK("127.0.0.1");
			mailer.Ur(Port("SMTP_PORT"));
			mailer.Ud("sender@example.org");
			mailer.Uh("reader@example.org");
			mailer.Uv("Html " + marker);
			mailer.gC(true);
			mailer.TO("ConvertImgData2CID=true");
			mailer.gk(DataImageHtml(marker));
			mailer.vU();
			Assert.Contains("Content-Type: image/png", Assert.Single(Received(marker)));
		}

		[Fact]
		public void SyncHtmlMailerSendsHtmlWithEntities() {
			string marker = Guid.NewGuid().ToString("N");
			etS mailer = new etS(new SyncMailOwner(), new object());
			mailer.UK("127.0.0.1");
			mailer.Ur(Port("SMTP_PORT"));
			mailer.Ud("sender@example.org");
			mailer.Uh("reader@example.org");
			mailer.Uv("Html " + marker);
			mailer.gC(true);
			mailer.gk("<html><body><p>Hello " + marker + "</p><p>Tom &amp; Jerry &lt;3</p></body></html>");
			mailer.vU();
			// Only soft breaks are removed here. The expected text contains no "=", so "=3D"
			// doesn't have to be undone.
			Assert.Contains("Tom &amp; Jerry &lt;3", Assert.Single(Received(marker)).Replace("=\r\n", "").Replace("=\n", ""));
		}

		[Fact]
		public void SyncHtmlMailerKeepsNonBreakingSpacesInTheHtmlPart() {
			// The sync counterpart of the non-breaking space test, with the same quoted-printable
			// cleanup before matching.
			string marker = Guid.NewGuid().ToString("N");
			etS mailer = new etS(new SyncMailOwner(), new object());
			mailer.UK("127.0.0.1");
			mailer.Ur(Port("SMTP_PORT"));
			mailer.Ud("sender@example.org");
			mailer.Uh("reader@example.org");
			mailer.Uv("Html " + marker);
			mailer.gC(true);
			mailer.gk(NbspHtml(marker));
			mailer.vU();
			string message = Assert.Single(Received(marker)).Replace("=\r\n", "").Replace("=\n", "").Replace("=3D", "=");
			Assert.Contains("a&nbsp;&nbsp;b", message);
			Assert.Contains("title=\"x&nbsp;y\"", message);
		}

		/// <summary>Hands a message to the IMAP/POP server's mailbox of user (the server's own delivery tool).</summary>
		internal static void Deliver(string user, string mailbox, string message) {
			// Requires MAIL_ROOT, which holds the dovecot.conf that the save command is given.
			string root = Environment.GetEnvironmentVariable("MAIL_ROOT");
			Assert.False(string.IsNullOrEmpty(root), "MAIL_ROOT is not set: tests/run.sh starts the mail servers (tests/servers)");
			// The arguments are joined with spaces and no quoting, so the user, mailbox and config
			// path must not contain spaces.
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("doveadm",
				"-c " + Path.Combine(root, "dovecot.conf") + " save -u " + user + " -m " + mailbox) {
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true
			};
			using (System.Diagnostics.Process save = System.Diagnostics.Process.Start(start)) {
				// CRLF is turned into LF before the message is written to the tool's standard
				// input.
				save.StandardInput.Write(message.Replace("\r\n", "\n"));
				// Closing standard input marks the end of the message, so the tool can finish.
				save.StandardInput.Close();
				// Standard error is read to the end before waiting for exit, so a full error pipe
				// can't stall the child while this process waits.
				string error = save.StandardError.ReadToEnd();
				save.WaitForExit();
				// A non-zero exit code fails the test, with the tool's error text as the message.
				Assert.True(save.ExitCode == 0, error);
			}
		}

		/// <summary>
		/// A fixed message with three recipients: two in To, one of them with a display name, and
		/// one in Cc. The POP tests expect exactly these three addresses, in this order. The body
		/// is followed by a closing CRLF.
		/// </summary>
		internal static string Mail(string subject, string body) {
			return "From: Sender <sender@example.org>\r\nTo: First <first@example.org>, second@example.net\r\nCc: third@example.com\r\n"
				+ "Subject: " + subject + "\r\nDate: Sun, 13 Dec 2026 10:00:00 +0000\r\n\r\n" + body + "\r\n";
		}

		/// <summary>The component side of the async POP engine.</summary>
		internal sealed class PopOwner : @or {
			public readonly List<string> Listed = new List<string>();
			public readonly List<string> Headers = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireError(int errorCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireHeader(string field, string value) { Headers.Add(field + ": " + value); }
			/// <summary>
			/// Records "number size" for each listed message. The tests check only how many entries
			/// there are.
			/// </summary>
			public void FireMessageList(int messageNumber, string messageUID, int messageSize) { Listed.Add(messageNumber + " " + messageSize); }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL) { }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
		}

		[Fact]
		public async Task AsyncPopListsRetrievesAndDeletes() {
			// A fresh user, so the mailbox holds only the two messages delivered here.
			string user = "pop" + Guid.NewGuid().ToString("N");
			Deliver(user, "INBOX", Mail("First", "one"));
			// The body's second line starts with a dot. POP3 dot-stuffs such lines in transfer, so
			// the retrieved text must come back with a single dot.
			Deliver(user, "INBOX", Mail("Second", "two\r\n.dotted"));
			PopOwner owner = new PopOwner();
			uN pop = new uN(owner, new object());
			pop.KJ("127.0.0.1");
			pop.Kp(Port("POP_PORT"));
			pop.Kh(user);
			pop.KZ("secret");
			await pop.AA();
			// Right after connecting, the count must be 2.
			Assert.Equal(2, pop.Ri());
			await pop.n();
			Assert.Equal(2, owner.Listed.Count);
			pop.Is(2);
			await pop.i();
			// The expected text is the body plus the CRLF that Mail appends.
			Assert.Equal("two\r\n.dotted\r\n", pop.Rc());
			Assert.Equal("Second", pop.RB());
			Assert.Contains("Subject: Second", owner.Headers);
			// The addresses come back bare, without display names, in To-then-Cc order.
			Assert.Equal(new[] { "first@example.org", "second@example.net", "third@example.com" }, pop.z().Cast<Cv>().Select(r => r.i()));
			Assert.Equal(1, pop.z().Cast<Cv>().Count(r => r.V() == 1));
			// Selects message 1 and awaits F, then closes. POP3 deletes marked messages only when
			// the session ends, so the count is checked on a new connection.
			pop.Is(1);
			await pop.F();
			await pop.AW();
			await pop.AA();
			// One message is left, and the one retrieved next is "Second", so the message removed
			// was the first.
			Assert.Equal(1, pop.Ri());
			await pop.i();
			Assert.Equal("Second", pop.RB());
			await pop.AW();
		}

		/// <summary>The component side of the sync POP engine.</summary>
		internal sealed class SyncPopOwner : eNM {
			public readonly List<string> Listed = new List<string>();
			public readonly List<string> Headers = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireError(int errorCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eot) { }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
			public void FireHeader(string field, string value) { Headers.Add(field + ": " + value); }
			public void FireMessageList(int messageNumber, string messageUID, int messageSize) { Listed.Add(messageNumber + " " + messageSize); }
		}

		[Fact]
		public void SyncPopListsRetrievesAndDeletes() {
			// Follows the same steps as the async POP test, using the sync engine's members.
			string user = "pop" + Guid.NewGuid().ToString("N");
			Deliver(user, "INBOX", Mail("First", "one"));
			Deliver(user, "INBOX", Mail("Second", "two\r\n.dotted"));
			SyncPopOwner owner = new SyncPopOwner();
			eLL pop = new eLL(owner, new object());
			pop.t("127.0.0.1");
			pop.H(Port("POP_PORT"));
			pop.D(user);
			pop.M("secret");
			pop.vT();
			Assert.Equal(2, pop.Ri());
			pop.V();
			Assert.Equal(2, owner.Listed.Count);
			pop.P(2);
			pop.E();
			// The dotted line must keep its single dot here too.
			Assert.Equal("two\r\n.dotted\r\n", pop.RK());
			Assert.Equal("Second", pop.Rp());
			Assert.Contains("Subject: Second", owner.Headers);
			Assert.Equal(new[] { "first@example.org", "second@example.net", "third@example.com" }, pop.Ow().Cast<eLR>().Select(r => r.i()));
			// The deletion is again checked only after closing and reconnecting.
			pop.P(1);
			pop.B();
			pop.vZ();
			pop.vT();
			Assert.Equal(1, pop.Ri());
			pop.E();
			Assert.Equal("Second", pop.Rp());
			pop.vZ();
		}

		[Fact]
		public async Task AsyncPopRefusesAWrongPassword() {
			uN pop = new uN(new PopOwner(), new object());
			pop.KJ("127.0.0.1");
			pop.Kp(Port("POP_PORT"));
			// A fresh user and a wrong password, so the server refuses the login.
			pop.Kh("pop" + Guid.NewGuid().ToString("N"));
			pop.KZ("wrong");
			Jqo refused = await Assert.ThrowsAsync<Jqo>(() => pop.AA());
			// POP3 servers mark negative replies with "-ERR", and the exception message must
			// include that reply.
			Assert.Contains("-ERR", refused.Message);
			// Polls Ay every 10 ms, up to 500 times (about 5 s), until it turns false. The next
			// assertion fails only if it is still true after that.
			for (int i = 0; i < 500 && pop.Ay(); i++) await Task.Delay(10);
			Assert.False(pop.Ay());
		}

		/// <summary>A message with a text part and a base64 attachment (its content: Attachment).</summary>
		internal static string Multipart(string subject) {
			// The boundary "b1" divides a text part from the attachment part, and "--b1--" closes
			// the multipart body. The attachment is the Attachment bytes in base64.
			return "From: Sender <sender@example.org>\r\nTo: reader@example.org\r\nSubject: " + subject + "\r\nMIME-Version: 1.0\r\n"
				+ "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain\r\n\r\nSee the file.\r\n"
				+ "--b1\r\nContent-Type: application/octet-stream; name=\"data.bin\"\r\nContent-Transfer-Encoding: base64\r\n"
				+ "Content-Disposition: attachment; filename=\"data.bin\"\r\n\r\n" + Convert.ToBase64String(Attachment) + "\r\n--b1--\r\n";
		}

		internal static readonly byte[] Attachment = { 0, 1, 2, 250, 13, 10, 46, 255 };

		/// <summary>The component side of the async IMAP engine.</summary>
		internal sealed class ImapOwner : oC {
			public readonly List<string> Mailboxes = new List<string>();
			public readonly List<string> Parts = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireError(int errorCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) { }
			public void FireEndTransfer(int direction) { }
			public void FireHeader(string field, string value) { }
			public void FireIdleInfo(string message, bool[] cancel) { }
			public void FireMailboxACL(string mailbox, string user, string rights) { }
			public void FireMailboxList(string mailbox, string separator, string flags) { Mailboxes.Add(mailbox); }
			public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) { }
			/// <summary>
			/// Records "partId contentType filename". Empty values leave bare spaces, so the root
			/// part shows up as " multipart/mixed ".
			/// </summary>
			public void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) { Parts.Add(partId + " " + contentType + " " + filename); }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
		}

		[Fact]
		public async Task AsyncImapListsSelectsFetchesAndMoves() {
			// A fresh user, so INBOX holds only the one message delivered here, and "Archive"
			// doesn't exist until the test creates it.
			string user = "imap" + Guid.NewGuid().ToString("N");
			Deliver(user, "INBOX", Multipart("Report"));
			ImapOwner owner = new ImapOwner();
			Sa imap = new Sa(owner, new object());
			imap.BN("127.0.0.1");
			imap.Bj(Port("IMAP_PORT"));
			imap.Br(user);
			imap.Bs("secret");
			imap.eE();
			// The name "Archive" is passed before awaiting j, and the list that follows must then
			// contain Archive.
			imap.BV("Archive");
			await imap.j();
			// "*" is passed before listing, so every mailbox name comes back.
			imap.BV("*");
			await imap.ListMailboxes();
			Assert.Contains("INBOX", owner.Mailboxes);
			Assert.Contains("Archive", imap.Yg().Cast<Sm>().Select(m => m.j()));
			imap.BV("INBOX");
			await imap.SelectMailbox();
			Assert.Equal(1, imap.oo());
			imap.Bm("1");
			imap.eQ();
			Assert.Equal("Report", imap.ow());
			// The root part has an empty id and no filename, part 1 is the text, and part 2 is the
			// attachment with its filename.
			Assert.Equal(new[] { " multipart/mixed ", "1 text/plain ", "2 application/octet-stream data.bin" }, owner.Parts);
			imap.BP(true);
			imap.eR("2");
			// The fetched part 2 must equal the original bytes, so its base64 transfer encoding
			// has been undone.
			Assert.Equal(Attachment, imap.UQ());
			imap.BV("Archive");
			// After the move, INBOX must hold no messages and Archive must hold one, each checked
			// by selecting it.
			await imap.MoveToMailbox();
			imap.BV("INBOX");
			await imap.SelectMailbox();
			Assert.Equal(0, imap.oo());
			imap.BV("Archive");
			await imap.SelectMailbox();
			Assert.Equal(1, imap.oo());
			await imap.AW();
		}

		/// <summary>The component side of the sync IMAP engine.</summary>
		internal sealed class SyncImapOwner : eiv {
			public readonly List<string> Mailboxes = new List<string>();
			public readonly List<string> Parts = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireError(int errorCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireSSLStatus(string message) { }
			public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) { }
			public void FireEndTransfer(int direction) { }
			public void FireHeader(string field, string value) { }
			public void FireIdleInfo(string message, bool[] cancel) { }
			public void FireMailboxACL(string mailbox, string user, string rights) { }
			public void FireMailboxList(string mailbox, string separator, string flags) { Mailboxes.Add(mailbox); }
			public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) { }
			public void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) { Parts.Add(partId + " " + contentType + " " + filename); }
		}

		[Fact]
		public void SyncImapListsSelectsFetchesAndMoves() {
			string user = "imap" + Guid.NewGuid().ToString("N");
			Deliver(user, "INBOX", Multipart("Report"));
			SyncImapOwner owner = new SyncImapOwner();
			// Follows the same steps as the async IMAP test, using the sync engine's members.
			exJ imap = new exJ(owner, new object());
			imap.fO("127.0.0.1");
			imap.fv(Port("IMAP_PORT"));
			imap.fj(user);
			imap.fw("secret");
			imap.vT();
			imap.fe("Archive");
			imap.M();
			imap.fe("*");
			imap.iB();
			// Sorted before comparing, because the list order isn't fixed. The user is new, so
			// exactly these two mailboxes must exist.
			Assert.Equal(new[] { "Archive", "INBOX" }, owner.Mailboxes.OrderBy(m => m));
			imap.fe("INBOX");
			imap.iN();
			Assert.Equal(1, imap.Bi());
			imap.fr("1");
			imap.it();
			Assert.Equal("Report", imap.BO());
			Assert.Equal(new[] { " multipart/mixed ", "1 text/plain ", "2 application/octet-stream data.bin" }, owner.Parts);
			imap.fd(true);
			imap.w("2");
			// The attachment must again come back decoded to the original bytes.
			Assert.Equal(Attachment, imap.Vi());
			imap.fe("Archive");
			imap.iV();
			imap.fe("INBOX");
			imap.iN();
			Assert.Equal(0, imap.Bi());
			imap.fe("Archive");
			imap.iN();
			Assert.Equal(1, imap.Bi());
			imap.vZ();
		}

		[Fact]
		public async Task AsyncSmtpSendsAMessageWithTwoRecipientsAndAnAttachment() {
			// The temporary file's name carries the marker, and its second line starts with a dot.
			string marker = Guid.NewGuid().ToString("N");
			string file = Path.Combine(Path.GetTempPath(), "report-" + marker + ".txt");
			File.WriteAllText(file, "attached " + marker + "\r\n.line that starts with a dot\r\n");
			try {
				// The same context object goes to both the MIME builder and the SMTP engine.
				object context = new object();
				// Two entries are added, making parts 0 and 1. Part 0 gets text bytes whose second
				// line starts with a dot, and part 1 gets the file with "attachment".
				Cr mime = new Cr(null, context);
				mime.nV().Add(new ue());
				mime.nV().Add(new ue());
				mime.nn("multipart/mixed");
				mime.S(0, Encoding.ASCII.GetBytes("See the report.\r\n.a dot line\r\n"));
				mime.L(0, "text/plain");
				mime.q(1, file);
				mime.k(1, "attachment");
				await mime.nn();

				SmtpOwner owner = new SmtpOwner();
				qJ smtp = new qJ(owner, context);
				smtp.by("127.0.0.1");
				smtp.ow(Port("SMTP_PORT"));
				smtp.ox("Sender <sender@example.org>");
				smtp.ov("First <first@example.org>, second@example.net");
				smtp.oG("Report " + marker);
				// The SMTP engine is given the results of nJ and nO from the built MIME object.
				smtp.oY(mime.nJ());
				smtp.ok(mime.nO());
				await smtp.KI();

				// Headers are unfolded as in CheckHtmlMessage, so a long To header can be matched
				// on a single line.
				string message = System.Text.RegularExpressions.Regex.Replace(Assert.Single(Received(marker)), "\r?\n[ \t]+", " ");
				// X-RcptTo and X-MailFrom carry the envelope addresses as the server records them:
				// bare addresses, taken from the display-name forms given above.
				Assert.Contains("X-RcptTo: first@example.org, second@example.net", message);
				Assert.Contains("X-MailFrom: sender@example.org", message);
				Assert.Contains("To: First <first@example.org>, second@example.net", message);
				Assert.Contains("Subject: Report " + marker, message);
				// SMTP dot-stuffs lines that start with a dot, and the receiving side removes the
				// extra dot. The stored text must therefore show exactly one dot.
				Assert.Contains("\n.a dot line", message);
				Assert.Contains("Content-Disposition: attachment; filename=\"report-" + marker + ".txt\"", message);
				// The file's CRLF is stored as LF, and its dot line arrives unchanged, so the
				// attachment text appears verbatim in the stored message.
				Assert.Contains("attached " + marker + "\n.line that starts with a dot", message);
				// The trail must hold a direction 0 RCPT command for the second recipient, so each
				// address got its own command.
				Assert.Contains(owner.Trail, line => line.StartsWith("0 RCPT TO:<second@example.net>"));
			} finally {
				// The temporary file is removed even if an assertion fails.
				File.Delete(file);
			}
		}
	}
}
