using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async engines' POP3 client (RFC 1939; the public Pop, and the AS1 engines AsyncAs1SenderEngine and AsyncAs1ReceiverEngine
	/// that read messages and receipts with it). It logs in on connecting (AA: USER/PASS, APOP,
	/// or AUTH CRAM-MD5, PLAIN or XOAUTH2; STLS for explicit TLS) and reads the mailbox size
	/// (Ri, L). The current message (Is) is retrieved whole (i: RETR, or TOP with MaxLines) or its
	/// headers only (M); its header lines are parsed (Rp, Re, the fields and recipients) and
	/// reported one by one (FireHeader), its text goes to the local file (QO), the message stream
	/// (KU) or memory (Ru, Rc), with the headers when IncludeHeaders (Ib) is set. Lists (n, u)
	/// are reported per message (FireMessageList). Events go to the owner (or).
	/// </summary>
	internal sealed class uN : Sz {
		private @or owner;
		private int action;
		private string user = "";
		private string password = "";
		private bool includeHeaders;
		private int maxLines;
		private int messageNumber = 1;
		private int messageCount;
		private long totalSize;
		private string greeting = "";
		private byte[] message = JY.bil;
		private Joi headers = new Joi();
		private string headerText = "";
		private Joi recipients = new Joi();

		public uN(object owner, object context) : base(owner, context) {
			this.owner = owner as @or;
			Defaults();
		}

		private void Defaults() {
			JD(JY.bin);
			QK(true);
			p = 110;
			user = password = "";
			includeHeaders = false;
			maxLines = 0;
			messageNumber = 1;
			Clear();
		}

		private void Clear() {
			message = JY.bil;
			headers = new Joi();
			headerText = "";
			recipients = new Joi();
		}

		public override void G(object owner) {
			this.owner = owner as @or;
			base.G(owner);
		}

		// ---- settings ----

		public bool RQ() { return includeHeaders; }
		public void Ib(bool value) { includeHeaders = value; }
		/// <summary>The mail server.</summary>
		public string Rv() { return AI(); }
		public void KJ(string value) { by(value); }
		/// <summary>The mail server's port.</summary>
		public int RR() { return tV(); }
		public void Kp(int value) { Dz(value); }
		/// <summary>The number of body lines retrieved (0: the whole message).</summary>
		public int RG() { return maxLines; }
		public void Ic(int value) { maxLines = value < 0 ? 0 : value; }
		/// <summary>The current message (numbered from 1).</summary>
		public int Rn() { return messageNumber; }
		public void Is(int value) { messageNumber = value; }
		public string Rt() { return password; }
		public void KZ(string value) { password = value ?? ""; }
		public string RL() { return user; }
		public void Kh(string value) { user = value ?? ""; }
		/// <summary>Whether no action is running.</summary>
		public bool a() { return action == 0; }
		/// <summary>Sets the stream the next retrieved message is written to (SetMessageStream).</summary>
		public Task KU(JaJ stream) {
			epe = stream;
			return Task.FromResult(0);
		}

		// ---- the message ----

		/// <summary>The message retrieved (with its headers when IncludeHeaders is set).</summary>
		public byte[] Ru() { return message; }
		/// <summary>The message retrieved as text.</summary>
		public string Rc() { return bit.P(message, 0, message.Length); }
		public int Ri() { return messageCount; }
		public Joi Rp() { return headers; }
		public string Re() { return headerText; }
		public Joi z() { return recipients; }
		public string RH() { return Ya.i(Ya.w(headers, "From")); }
		public string Ra() { return Ya.i(Ya.w(headers, "To")); }
		public string Rd() { return Ya.i(Ya.w(headers, "Cc")); }
		public string RB() { return Ya.i(Ya.w(headers, "Subject")); }
		public string Rk() { return Ya.i(Ya.w(headers, "Date")); }
		public string Ro() { return Ya.i(Ya.w(headers, "Reply-To")); }

		// ---- actions ----

		public override Task AA() {
			return Run(1, Logon);
		}

		public override Task AW() {
			return Run(2, Logoff);
		}

		/// <summary>Connects and logs in (true) or logs out (false).</summary>
		public override Task r(bool connect) {
			return connect ? AA() : AW();
		}

		/// <summary>Retrieves the current message.</summary>
		public Task i() {
			return Run(3, () => Fetch(maxLines > 0 ? "TOP " + messageNumber + " " + maxLines : "RETR " + messageNumber, false));
		}

		/// <summary>Retrieves the headers of the current message.</summary>
		public new Task M() {
			return Run(4, () => Fetch("TOP " + messageNumber + " 0", true));
		}

		/// <summary>Deletes the current message.</summary>
		public Task F() {
			return Run(5, () => Command("DELE " + messageNumber));
		}

		/// <summary>Lists the size of each message (FireMessageList).</summary>
		public Task n() {
			return Run(6, () => List("LIST", false));
		}

		/// <summary>Lists the unique id of each message (FireMessageList).</summary>
		public Task u() {
			return Run(7, () => List("UIDL", true));
		}

		/// <summary>The size of the current message.</summary>
		public async Task<long> R() {
			return await Ry().ConfigureAwait(false);
		}

		/// <summary>The size of the current message.</summary>
		public async Task<int> Ry() {
			int size = 0;
			await Run(8, async () => size = int.Parse(Field(await Command("LIST " + messageNumber).ConfigureAwait(false), 2), CultureInfo.InvariantCulture)).ConfigureAwait(false);
			return size;
		}

		/// <summary>The unique id of the current message.</summary>
		public Task<string> t() {
			return RF();
		}

		/// <summary>The unique id of the current message.</summary>
		public async Task<string> RF() {
			string uid = "";
			await Run(9, async () => uid = Field(await Command("UIDL " + messageNumber).ConfigureAwait(false), 2)).ConfigureAwait(false);
			return uid;
		}

		/// <summary>The size of the mailbox.</summary>
		public async Task<long> L() {
			await Run(10, Stat).ConfigureAwait(false);
			return totalSize;
		}

		/// <summary>Sends a command and reads its one-line reply (LastReply).</summary>
		public Task Kd(string command) {
			return Run(11, () => Command(command));
		}

		/// <summary>A mail date (RFC 2822) in local time, as MM/dd/yyyy hh:mm:ss tt.</summary>
		public Task<string> Kv(string date) {
			return Task.FromResult(Localize(date));
		}

		internal static string Localize(string date) {
			string text = (date ?? "").Trim();
			int comment = text.IndexOf('(');
			if (comment > 0) text = text.Substring(0, comment).Trim();
			int comma = text.IndexOf(',');
			if (comma >= 0) text = text.Substring(comma + 1).Trim();
			string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 4) throw new Jqo(202, "Invalid date: " + date);
			string zone = parts.Length > 4 ? parts[4] : "+0000";
			if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-')) zone = zone.Insert(3, ":");
			else zone = "+00:00";
			DateTimeOffset time;
			if (!DateTimeOffset.TryParseExact(parts[0] + " " + parts[1] + " " + parts[2] + " " + parts[3] + " " + zone,
				new[] { "d MMM yyyy H:m:s zzz", "d MMM yyyy H:m zzz" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out time)) {
				throw new Jqo(202, "Invalid date: " + date);
			}
			return time.ToLocalTime().ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
		}

		/// <summary>Resets the engine: disconnects and gives every setting its default.</summary>
		public override async Task U() {
			await base.U().ConfigureAwait(false);
			Defaults();
		}

		private async Task Run(int kind, Func<Task> work) {
			if (action != 0) throw new Jqo(166, "Busy performing current action.");
			bO();
			action = kind;
			try {
				await work().ConfigureAwait(false);
			} finally {
				action = 0;
			}
			V();
		}

		// ---- protocol ----

		private async Task Logon() {
			if (Ay()) return;
			if (tV() == 0) Dz(bp() == 1 ? 995 : 110);
			FirePITrail(2, "Connecting to mail server.");
			await ((Sz)this).M().ConfigureAwait(false);
			try {
				if (bp() == 0 && tV() == 995) await Fc().ConfigureAwait(false);
				await Kd().ConfigureAwait(false);
				FirePITrail(1, epb);
				Check();
				greeting = epb;
				if (bp() == 2) {
					await Command("STLS").ConfigureAwait(false);
					await Fc().ConfigureAwait(false);
				}
				await Login().ConfigureAwait(false);
				await Stat().ConfigureAwait(false);
			} catch (Exception) {
				await Drop().ConfigureAwait(false);
				throw;
			}
		}

		private async Task Login() {
			switch (epf) {
				case 0:
					await Command("USER " + user).ConfigureAwait(false);
					await Command("PASS " + password).ConfigureAwait(false);
					break;
				case 1:
					await Command("AUTH CRAM-MD5").ConfigureAwait(false);
					await Command(JqY.Uj(X(JqY.Ux(epb.Substring(1).Trim()), user, password))).ConfigureAwait(false);
					break;
				case 3:
					int start = greeting.IndexOf('<'), end = greeting.IndexOf('>', Math.Max(start, 0));
					if (start < 0 || end < 0) throw new Jqo(161, "The server does not support APOP.");
					byte[] digest;
					using (MD5 md5 = MD5.Create()) digest = md5.ComputeHash(bit.k(greeting.Substring(start, end - start + 1) + password));
					await Command("APOP " + user + " " + JqY.Uj(JqY.QT(8, digest))).ConfigureAwait(false);
					break;
				case 4:
					Yr plain = new Yr();
					plain.j(1);
					await Command("AUTH PLAIN " + plain.cQ(user, password, "")).ConfigureAwait(false);
					break;
				case 7:
					Yz xoauth = new Yz();
					xoauth.j(1);
					await Command("AUTH XOAUTH2 " + xoauth.cQ(user, password, "")).ConfigureAwait(false);
					break;
				default:
					await Command("AUTH " + (epf == 6 ? "GSSAPI " : "NTLM ") + w(epf == 6 ? "Kerberos" : "NTLM", user, password, AI(), "")).ConfigureAwait(false);
					break;
			}
		}

		private async Task Stat() {
			string reply = await Command("STAT").ConfigureAwait(false);
			messageCount = int.Parse(Field(reply, 1), CultureInfo.InvariantCulture);
			totalSize = long.Parse(Field(reply, 2), CultureInfo.InvariantCulture);
		}

		private async Task Logoff() {
			if (!Ay()) return;
			try {
				await Command("QUIT").ConfigureAwait(false);
			} catch (Jqo) {
			}
			await Drop().ConfigureAwait(false);
		}

		private async Task Drop() {
			try {
				await base.r(false).ConfigureAwait(false);
			} catch (Exception) {
			}
			messageCount = 0;
		}

		/// <summary>Sends a command and reads its one-line reply, which must be +OK (else the error -ERR gives).</summary>
		private async Task<string> Command(string command) {
			if (!Ay()) throw new Jqo(1117, "Action impossible while not connected.");
			FirePITrail(0, command.StartsWith("PASS ", StringComparison.Ordinal) ? "PASS **********" : command);
			await Y(command, "\r\n").ConfigureAwait(false);
			FirePITrail(1, epb);
			Check();
			return epb;
		}

		private void Check() {
			if (!epb.StartsWith("+", StringComparison.Ordinal)) throw new Jqo(118, "POP protocol error: " + epb);
		}

		private static string Field(string reply, int index) {
			string[] fields = reply.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (fields.Length <= index) throw new Jqo(118, "POP protocol error: " + reply);
			return fields[index];
		}

		/// <summary>The lines of a multi-line reply up to the "." line, with their leading dots unstuffed.</summary>
		private async Task Lines(Func<string, Task> line) {
			while (true) {
				await Kd().ConfigureAwait(false);
				if (epb == ".") return;
				await line(epb.StartsWith("..", StringComparison.Ordinal) ? epb.Substring(1) : epb).ConfigureAwait(false);
			}
		}

		private async Task List(string command, bool uids) {
			await Command(command).ConfigureAwait(false);
			await Lines(line => {
				string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length >= 2 && owner != null) {
					int number = int.Parse(fields[0], CultureInfo.InvariantCulture);
					if (uids) owner.FireMessageList(number, fields[1], 0);
					else owner.FireMessageList(number, "", int.Parse(fields[1], CultureInfo.InvariantCulture));
				}
				return Task.FromResult(0);
			}).ConfigureAwait(false);
		}

		/// <summary>Reads a message (RETR or TOP): headers up to the empty line, then the text (none when headersOnly).</summary>
		private async Task Fetch(string command, bool headersOnly) {
			Clear();
			await Command(command).ConfigureAwait(false);
			StringBuilder block = new StringBuilder();
			MemoryStream text = new MemoryStream();
			bool inHeaders = true;
			long count = 0;
			await Lines(async line => {
				byte[] bytes = bit.k(line + "\r\n");
				if (inHeaders) {
					if (line.Length == 0) inHeaders = false;
					else block.Append(line).Append("\r\n");
					if (!includeHeaders) return;
				}
				if (headersOnly && !inHeaders) return;
				text.Write(bytes, 0, bytes.Length);
				count += bytes.Length;
				if (owner != null) owner.FireTransfer(1, count, 0, bit.k(line), true);
				await cT(0).ConfigureAwait(false);
			}).ConfigureAwait(false);
			headerText = block.ToString();
			Ya.S(headers, headerText);
			foreach (hw header in headers) {
				if (owner != null) owner.FireHeader(header.n(), header.i());
			}
			qo.X(recipients, Ya.i(Ya.w(headers, "To")), 0);
			qo.X(recipients, Ya.i(Ya.w(headers, "Cc")), 1);
			qo.X(recipients, Ya.i(Ya.w(headers, "Bcc")), 2);
			byte[] content = text.ToArray();
			if (epe != null) {
				epe.Wr(content);
				epe = null;
			} else if (base.i.Length > 0) {
				try {
					File.WriteAllBytes(base.i, content);
				} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					throw new Jqo(e, 304, "Could not write file \"" + base.i + "\": " + e.Message);
				}
			} else {
				message = content;
			}
		}

		// ---- events ----

		public override void W(string connectionEvent, int statusCode, string description, string extra) {
			if (owner != null) owner.FireConnectionStatus(connectionEvent, statusCode, description);
		}

		public override void FirePITrail(int direction, string message) {
			if (owner != null) owner.FirePITrail(direction, message);
		}

		public override void FireError(int errorCode, string description) {
			if (owner != null) owner.FireError(errorCode, description);
		}
	}
}
