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
	/// (SMTP_PORT/SMTP_ROOT: aiosmtpd keeping a maildir).
	/// </summary>
	public class MailTests {
		internal static int Port(string name) {
			string value = Environment.GetEnvironmentVariable(name);
			Assert.False(string.IsNullOrEmpty(value), name + " is not set: tests/run.sh starts the mail servers (tests/servers)");
			return int.Parse(value);
		}

		/// <summary>The messages the SMTP server holds whose text contains marker.</summary>
		internal static List<string> Received(string marker) {
			string root = Environment.GetEnvironmentVariable("SMTP_ROOT");
			Assert.False(string.IsNullOrEmpty(root), "SMTP_ROOT is not set: tests/run.sh starts the mail servers (tests/servers)");
			string folder = Path.Combine(root, "mail", "new");
			return Directory.Exists(folder)
				? Directory.GetFiles(folder).Select(File.ReadAllText).Where(text => text.Contains(marker)).ToList()
				: new List<string>();
		}

		/// <summary>The component side of the async SMTP engine: records the protocol trail.</summary>
		internal sealed class SmtpOwner : aJ, oh {
			public readonly List<string> Trail = new List<string>();
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FireExpand(string fileName) { }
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
			string message = System.Text.RegularExpressions.Regex.Replace(Assert.Single(Received(marker)), "\r?\n[ \t]+", " ");
			Assert.Contains(Convert.ToBase64String(Png), message.Replace("\r", "").Replace("\n", ""));
			// the HTML part may be quoted-printable: soft line breaks and "=3D"
			message = message.Replace("=\r\n", "").Replace("=\n", "").Replace("=3D", "=");
			Assert.Contains("Content-Type: multipart/related", message);
			System.Text.RegularExpressions.Match src = System.Text.RegularExpressions.Regex.Match(message, "src=\"cid:([^\"]+)\"");
			Assert.True(src.Success, "the HTML names the image by content id");
			Assert.Contains("Content-ID: <" + src.Groups[1].Value + ">", message);
			Assert.Contains("Hello world " + marker, message);
		}

		internal static string HtmlFolder(string marker, out string html) {
			string folder = Path.Combine(Path.GetTempPath(), "html-" + marker);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, "pic.png"), Png);
			html = "<html><body><p>Hello <b>world</b> " + marker + "</p><img src=\"pic.png\"></body></html>";
			return folder;
		}

		[Fact]
		public async Task AsyncHtmlMailerSendsHtmlWithAnEmbeddedImage() {
			string marker = Guid.NewGuid().ToString("N");
			string html;
			string folder = HtmlFolder(marker, out html);
			try {
				ht mailer = new ht(new SmtpOwner(), new object());
				await Task.Delay(50);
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
				Directory.Delete(folder, true);
			}
		}

		/// <summary>The component side of the sync HTML mailer engine.</summary>
		internal sealed class SyncMailOwner : eio {
			public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
			public void FirePITrail(int direction, string message) { }
			public void FireStartTransfer(int direction) { }
			public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
			public void FireEndTransfer(int direction) { }
			public void FireError(int errorCode, string description) { }
		}

		[Fact]
		public void SyncHtmlMailerSendsHtmlWithAnEmbeddedImage() {
			string marker = Guid.NewGuid().ToString("N");
			string html;
			string folder = HtmlFolder(marker, out html);
			try {
				etS mailer = new etS(new SyncMailOwner(), new object());
				mailer.UK("127.0.0.1");
				mailer.Ur(Port("SMTP_PORT"));
				mailer.Ud("sender@example.org");
				mailer.Uh("reader@example.org");
				mailer.Uv("Html " + marker);
				mailer.gC(true);
				mailer.gg(folder);
				mailer.gk(html);
				mailer.vU();
				CheckHtmlMessage(marker);
			} finally {
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public async Task AsyncSmtpSendsAMessageWithTwoRecipientsAndAnAttachment() {
			string marker = Guid.NewGuid().ToString("N");
			string file = Path.Combine(Path.GetTempPath(), "report-" + marker + ".txt");
			File.WriteAllText(file, "attached " + marker + "\r\n.line that starts with a dot\r\n");
			try {
				object context = new object();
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
				smtp.oY(mime.nJ());
				smtp.ok(mime.nO());
				await smtp.KI();

				string message = System.Text.RegularExpressions.Regex.Replace(Assert.Single(Received(marker)), "\r?\n[ \t]+", " ");
				Assert.Contains("X-RcptTo: first@example.org, second@example.net", message);
				Assert.Contains("X-MailFrom: sender@example.org", message);
				Assert.Contains("To: First <first@example.org>, second@example.net", message);
				Assert.Contains("Subject: Report " + marker, message);
				Assert.Contains("\n.a dot line", message);
				Assert.Contains("Content-Disposition: attachment; filename=\"report-" + marker + ".txt\"", message);
				Assert.Contains("attached " + marker + "\n.line that starts with a dot", message);
				Assert.Contains(owner.Trail, line => line.StartsWith("0 RCPT TO:<second@example.net>"));
			} finally {
				File.Delete(file);
			}
		}
	}
}
