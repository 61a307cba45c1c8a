using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// What the mail engines (SMTP qJ and its HTML mailer ht) add to Sz: the last reply (S),
	/// header text made ready to send (Y), the engine's defaults hook (bh, cex), the bytes of the
	/// current transfer (epg) and the data block of a message sent from bytes, a file or a stream
	/// (R, S, r) with Transfer events, to the connection or to an output stream (a queue file).
	/// NTLM and Kerberos logins (w, C) need the platform's sign-in service, which is not here.
	/// </summary>
	internal partial class Sz {
		/// <summary>Whether the login is integrated (Kerberos, AuthMechanism 6).</summary>
		protected internal bool epi;
		/// <summary>The SSL start mode of the engine's protocol (bh sets it).</summary>
		protected internal int cex = 3;
		/// <summary>The bytes sent so far in the current transfer.</summary>
		protected internal long epg;

		private bool atLineStart = true;

		/// <summary>Gives the engine's protocol defaults (cex), applied when the engine is made; engines override it.</summary>
		internal virtual void bh() {
		}

		/// <summary>The last reply of the server (LastReply).</summary>
		public string S() {
			return epb;
		}

		/// <summary>Header lines ready to send: every line ended by CR LF ("" for none).</summary>
		public static string Y(string headers) {
			if (string.IsNullOrEmpty(headers)) return "";
			string text = headers.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n");
			return text.EndsWith("\r\n", StringComparison.Ordinal) ? text : text + "\r\n";
		}

		/// <summary>The service principal name of a Kerberos login ("": built from the protocol and host).</summary>
		public virtual string FV() {
			return "";
		}

		/// <summary>The first (or, given the server's challenge, the next) token of an NTLM or Kerberos login.</summary>
		public string w(string mechanism, string user, string password, string target, string challenge) {
			throw new Jqo(161, mechanism + " authentication needs the platform's sign-in service, which is not available.");
		}

		/// <summary>The answer to the server's last Kerberos (GSSAPI) challenge.</summary>
		public string C(string challenge, string user) {
			throw new Jqo(161, "Kerberos authentication needs the platform's sign-in service, which is not available.");
		}

		/// <summary>Sends data made ready as it is (kind: 1 protocol data, 2 message data).</summary>
		public Task R(byte[] data, int kind, JaJ output) {
			return Send(data, data.Length, kind, 0, output);
		}

		/// <summary>
		/// Sends a file (see r); a file that cannot be read ends the operation (305).
		/// </summary>
		public async Task S(string fileName, int kind, int escape, bool crlf, JaJ output) {
			FileStream file;
			try {
				file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				throw new Jqo(e, 305, "Could not read file \"" + fileName + "\".");
			}
			using (file) await r(new JaJ(file), kind, escape, crlf, output).ConfigureAwait(false);
		}

		/// <summary>
		/// Sends what is left of a stream: with escape 1 a '.' that begins a line is doubled (an
		/// SMTP data block), with crlf a lone LF becomes CR LF.
		/// </summary>
		public async Task r(JaJ input, int kind, int escape, bool crlf, JaJ output) {
			byte[] buffer = new byte[Hr() > 0 ? Hr() : 65536];
			bool lastCr = false;
			int count;
			while ((count = await input.k(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0) {
				if (escape == 0 && !crlf) {
					await Send(buffer, count, kind, 0, output).ConfigureAwait(false);
					continue;
				}
				MemoryStream piece = new MemoryStream(count + 16);
				for (int i = 0; i < count; i++) {
					byte b = buffer[i];
					if (crlf && b == 10 && !lastCr) piece.WriteByte(13);
					if (escape == 1 && atLineStart && b == (byte)'.') piece.WriteByte((byte)'.');
					piece.WriteByte(b);
					lastCr = b == 13;
					atLineStart = b == 10;
				}
				await Send(piece.GetBuffer(), (int)piece.Length, kind, 0, output).ConfigureAwait(false);
			}
		}

		private async Task Send(byte[] data, int count, int kind, int direction, JaJ output) {
			if (count == 0) return;
			byte[] chunk = JqY.S(data, 0, count);
			if (output != null) {
				try {
					output.Wr(chunk);
				} catch (IOException e) {
					throw new Jqo(e, 304, e.Message);
				}
			} else {
				await P(chunk, 0, count, kind).ConfigureAwait(false);
			}
			atLineStart = chunk[count - 1] == 10;
			epg += count;
			x(direction, epg, chunk);
			await cT(0).ConfigureAwait(false);
		}
	}
}
