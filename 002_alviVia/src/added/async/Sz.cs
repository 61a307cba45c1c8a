using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Base of the async engines that run a command and reply protocol over one TCP connection
	/// (HTTP hi, FTP AsyncFtpSession, OFTP AsyncOftpClientEngine, SMTP qJ): the protocol's default port (p), connecting (M, AA,
	/// r(true)) and disconnecting (AW, r(false)), the replies the server sends, one line at a time
	/// (Y sends a command and waits for the reply, Kd waits for the next line, epb holds the last
	/// one, r decodes it), the local file (i, QO), upload and download streams (v, w; epe), the file
	/// a message takes its attachment from (epc, C), transfer progress per direction (eph), and the
	/// protocol events that the engines override: PITrail, StartTransfer, Transfer (x) and
	/// EndTransfer.
	/// </summary>
	internal partial class Sz : AsyncTcpConnection {
		/// <summary>The port of the protocol, used when no remote port was set.</summary>
		protected internal int p;
		/// <summary>The local file of a transfer ("" for none).</summary>
		protected internal string i = "";
		/// <summary>The stream an upload reads from (null for none).</summary>
		protected internal JaJ v;
		/// <summary>The stream a download writes to (null for none).</summary>
		protected internal JaJ epe;
		/// <summary>The last reply line of the server.</summary>
		protected internal string epb = "";
		/// <summary>The file a message's attachment is read from ("" for none).</summary>
		protected internal string epc = "";
		/// <summary>The progress of the transfer in each direction (0 upload, 1 download).</summary>
		protected internal readonly Progress[] eph = { new Progress(), new Progress() };

		/// <summary>The authentication mechanism the engine logs in with (AuthMechanism).</summary>
		protected internal int epf;

		private readonly Queue<string> replies = new Queue<string>();
		private readonly MemoryStream partial = new MemoryStream();

		public Sz(object owner, object context) : base(owner, context) {
			bh();
			bc(cex);
		}

		/// <summary>The progress of a transfer: its total size in bytes (x) and the percentage done (n).</summary>
		internal sealed class Progress {
			/// <summary>The size of the transfer in bytes (0: not known).</summary>
			public long x;

			/// <summary>The percentage of the transfer that done bytes make (0 while the size is not known).</summary>
			public int n(long done) {
				if (x <= 0) return 0;
				return (int)Math.Min(100, done * 100 / x);
			}
		}

		/// <summary>The authentication mechanism (AuthMechanism).</summary>
		public int n() {
			return epf;
		}

		/// <summary>Sets the authentication mechanism; engines with one that needs more override it.</summary>
		public virtual void KQ(int mechanism) {
			epf = mechanism;
		}

		/// <summary>Interrupts the operation in progress (Interrupt): its next step throws "Interrupted.".</summary>
		public virtual Task bv() {
			return cd();
		}

		/// <summary>Sets the local file of a transfer; setting one drops the upload stream.</summary>
		public virtual void QO(string value) {
			i = value ?? "";
			if (i.Length > 0) v = null;
		}

		/// <summary>Sets the stream an upload reads from; setting one drops the local file.</summary>
		public Task w(JaJ stream) {
			v = stream;
			if (stream != null) i = "";
			return Task.FromResult(0);
		}

		/// <summary>Sets the file a message's attachment is read from.</summary>
		public void o(string fileName) {
			epc = fileName ?? "";
		}

		/// <summary>The size of the attachment file epc in bytes (0 when there is none).</summary>
		public long C() {
			if (epc == null || epc.Length == 0) return 0;
			FileInfo file = new FileInfo(epc);
			if (!file.Exists) throw new Jqo(303, "Could not find file '" + epc + "'.");
			return file.Length;
		}

		/// <summary>Opens the connection to the remote host, on the protocol's port p when none was set.</summary>
		public new async Task M() {
			if (Ay()) return;
			if (tV() == 0 && p > 0) Dz(p);
			lock (replies) replies.Clear();
			partial.SetLength(0);
			epb = "";
			await d(true, false).ConfigureAwait(false);
		}

		/// <summary>Connects (Connect); engines override it to log in as well.</summary>
		public virtual Task AA() {
			return r(true);
		}

		/// <summary>Disconnects (Disconnect); engines override it to log out first.</summary>
		public virtual Task AW() {
			return r(false);
		}

		/// <summary>Connects (true) or disconnects (false).</summary>
		public virtual async Task r(bool connect) {
			if (connect) await M().ConfigureAwait(false);
			else await d(false, false).ConfigureAwait(false);
		}

		/// <summary>Starts an operation: an error an earlier one recorded no longer counts.</summary>
		internal virtual void bO() {
			DR();
		}

		/// <summary>Sends command (unless null) ended by eol, then waits for the server's reply line (epb).</summary>
		public async Task Y(string command, string eol) {
			if (command != null) await bQ(bit.k(command + eol)).ConfigureAwait(false);
			await Kd().ConfigureAwait(false);
		}

		/// <summary>
		/// Waits for the next reply line of the server and keeps it in epb. Throws when the
		/// connection ends first (1120) or no line comes within the timeout (201).
		/// </summary>
		public async Task Kd() {
			long deadline = k() > 0 ? Jod.S() + k() * 1000L : long.MaxValue;
			while (true) {
				lock (replies) {
					if (replies.Count > 0) {
						epb = replies.Dequeue();
						return;
					}
				}
				if (!Ay()) throw new Jqo(1120, "Connection dropped by remote host.");
				if (Jod.S() > deadline) throw new Jqo(201, "Timeout while waiting for a reply from the server.");
				await cT(10).ConfigureAwait(false);
			}
		}

		/// <summary>Text of reply bytes; engines with their own charset override it.</summary>
		protected internal virtual string r(byte[] data, int offset, int length) {
			return bit.P(data, offset, length);
		}

		/// <summary>Collects the reply lines the server sends (a line longer than the line length comes in parts).</summary>
		public override Task N(byte[] data, bool eol) {
			partial.Write(data, 0, data.Length);
			if (eol) {
				byte[] line = partial.ToArray();
				partial.SetLength(0);
				string text = r(line, 0, line.Length);
				lock (replies) replies.Enqueue(text);
			}
			return Task.FromResult(0);
		}

		/// <summary>Writes text to output when given, else sends it on the connection.</summary>
		public async Task X(string text, JaJ output) {
			byte[] data = bit.k(text);
			if (output == null) {
				await bQ(data).ConfigureAwait(false);
				return;
			}
			try {
				output.Wr(data);
			} catch (IOException e) {
				throw new Jqo(e, 304, e.Message);
			}
		}

		/// <summary>
		/// The CRAM-MD5 answer (RFC 2195) to a challenge as the server sends it (base64 text):
		/// user, a space and the hex HMAC-MD5 of the decoded challenge keyed with password, base64 encoded.
		/// </summary>
		public byte[] X(byte[] challenge, string user, string password) {
			byte[] decoded;
			try {
				decoded = Convert.FromBase64String(Encoding.ASCII.GetString(challenge).Trim());
			} catch (FormatException e) {
				throw new Jqo(e, 161, "Invalid CRAM-MD5 challenge.");
			}
			byte[] digest;
			using (HMACMD5 hmac = new HMACMD5(bit.k(password ?? ""))) digest = hmac.ComputeHash(decoded);
			StringBuilder answer = new StringBuilder(user ?? "").Append(' ');
			foreach (byte b in digest) answer.Append(b.ToString("x2"));
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(bit.k(answer.ToString())));
		}

		/// <summary>A line of the protocol went out (0), came in (1) or is a note (2) (PITrail). The root has no listener: engines override it.</summary>
		public virtual void FirePITrail(int direction, string message) {
		}

		/// <summary>A transfer starts in direction (StartTransfer). The root has no listener: engines override it.</summary>
		public virtual void FireStartTransfer(int direction) {
		}

		/// <summary>Part of a transfer went by: bytes so far and the part (Transfer). The root has no listener: engines override it.</summary>
		public virtual void x(int direction, long bytesTransferred, byte[] text) {
		}

		/// <summary>A transfer in direction ended (EndTransfer). The root has no listener: engines override it.</summary>
		public virtual void FireEndTransfer(int direction) {
		}
	}
}
