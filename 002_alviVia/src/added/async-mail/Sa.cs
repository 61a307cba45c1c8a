/*
 * Speaks IMAP over the connection of its base class Sz. Every public action enters Run, which
 * refuses to start while another action is running and clears the running kind even when the work
 * fails. The work sends tagged commands through Command. Replies then reads lines from Response,
 * which splices announced literals into their line, until the line with the command's own tag.
 * Each untagged line goes to Untagged, which keeps mailbox counts, lists and search hits and
 * passes FETCH data to Fetched, Headers and Deliver, raising owner events on the way. Commands are
 * built from the setting fields at the moment the work runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async engines' IMAP4rev1 client (RFC 3501; the public Imap). Connecting (eE) logs in
	/// (LOGIN, or AUTHENTICATE PLAIN, CRAM-MD5 or XOAUTH2; STARTTLS for explicit TLS). Commands
	/// run on the mailbox (Mailbox: select, examine, create, delete, rename, subscribe, ACLs,
	/// list with Mailbox as the pattern) or on the messages of MessageSet in the selected one
	/// (numbers, or UIDs in UIDMode: fetch info, headers, text or a part, flags, copy, move,
	/// search, append). Replies are read as Se reads them. A fetched text or part goes to the
	/// message stream (SetMessageStream), the local file (QO) or memory (UQ, oQ). Events go to
	/// the owner (oC).
	/// </summary>
	internal sealed class Sa : Sz {
		/// <summary>
		/// Holds the owner only when it is an oC. Any other object leaves it null, and every event
		/// is then dropped.
		/// </summary>
		private oC owner;
		/// <summary>
		/// 0 while idle, otherwise the kind Run was given: 1 logon, 2 logoff, 3 list, 4 select, 5
		/// mailbox command, 6 message-set command, 7 fetch, 8 append, 9 idle.
		/// </summary>
		private int action;
		/// <summary>
		/// Only ever increases, and neither Defaults nor U resets it, so tags stay unique over the
		/// life of the object.
		/// </summary>
		private int tag;
		/// <summary>
		/// Set once the server accepts IDLE. While it is set, Command refuses to send, and only
		/// StopIdle or Drop clear it.
		/// </summary>
		private bool idling;
		private string idleTag = "";
		private string user = "", password = "", mailbox = "Inbox", messageSet = "", sortCriteria = "";
		private string messageFlags = "", messageText = "", headerText = "";
		private bool autoDecode, overwrite, peek, uidMode;
		/// <summary>
		/// Byte bounds of a partial body fetch; Body turns them into the &lt;start.count&gt;
		/// suffix.
		/// </summary>
		private long startByte, endByte;
		private byte[] message = JY.bil;
		private string mailboxFlags = "", uidValidity = "";
		private int messageCount, recentCount;
		/// <summary>
		/// Results of the last list, info fetch or body-structure fetch. Each action that fills one
		/// replaces it first, so results do not pile up across actions.
		/// </summary>
		private Joi mailboxes = new Joi(), infos = new Joi(), parts = new Joi(), recipients = new Joi();
		private BO headers = new BO();
		/// <summary>
		/// Details of the last message whose envelope was fetched. With several messages in the
		/// set, the last FETCH reply wins.
		/// </summary>
		private string id = "", subject = "", date = "", from = "", sender = "", replyTo = "", inReplyTo = "", netId = "", internalDate = "";
		private long size;

		public Sa(object owner, object context) : base(owner, context) {
			this.owner = owner as oC;
			// Sets the starting values of the settings and the per-message fields.
			Defaults();
		}

		/// <summary>
		/// Restores the settings to their starting values: port 143, mailbox "Inbox", empty strings
		/// and false flags. It also clears the per-message fields. The server results, such as the
		/// lists and counts, are left to U.
		/// </summary>
		private void Defaults() {
			JD(JY.bin);
			// QK(true) is kept as the starting setting.
			QK(true);
			p = 143;
			user = password = messageSet = sortCriteria = messageFlags = messageText = headerText = "";
			mailbox = "Inbox";
			autoDecode = overwrite = peek = uidMode = false;
			startByte = endByte = 0;
			message = JY.bil;
			// Clears the per-message fields as well.
			Clear();
		}

		/// <summary>
		/// Called before a new envelope is read, so no field of the previous message survives into
		/// the next one.
		/// </summary>
		private void Clear() {
			id = subject = date = from = sender = replyTo = inReplyTo = netId = internalDate = "";
			size = 0;
			// A new header list rather than a cleared one.
			headers = new BO();
			recipients = new Joi();
		}

		public override void G(object owner) {
			this.owner = owner as oC;
			// Keeps the typed owner in step with the one the base class holds.
			base.G(owner);
		}

		/// <summary>Replies are read one char per byte, so message bytes pass unchanged.</summary>
		protected internal override string r(byte[] data, int offset, int length) {
			// ISO-8859-1 maps each byte to the char of the same value, so Se.Latin1.GetBytes gives
			// back the exact bytes. Deliver relies on that to turn a fetched section back into
			// message bytes.
			return Se.Latin1.GetString(data, offset, length);
		}

		// ---- settings ----

		public bool oA() { return autoDecode; }
		/// <summary>
		/// AutoDecodeParts: when set, Deliver decodes a fetched part by its transfer encoding.
		/// </summary>
		public void BP(bool value) { autoDecode = value; }
		/// <summary>
		/// StartByte and EndByte of a partial fetch; both 0 fetch the whole section.
		/// </summary>
		public long Yj() { return startByte; }
		public void BB(long value) { startByte = value; }
		public long Yk() { return endByte; }
		public void Bl(long value) { endByte = value; }
		/// <summary>Whether no action is running.</summary>
		public bool UE() { return action == 0; }
		public string YE() { return mailbox; }
		public void BV(string value) { mailbox = value ?? ""; }
		/// <summary>
		/// The port is kept by the base class; Logon reads and sets it through the same tV/Dz.
		/// </summary>
		public int YM() { return tV(); }
		public void Bj(int value) { Dz(value); }
		public string YZ() { return AI(); }
		public void BN(string value) { by(value); }
		public string ok() { return messageSet; }
		/// <summary>
		/// The message set every message command sends. Set() throws when it is empty.
		/// </summary>
		public void Bm(string value) { messageSet = value ?? ""; }
		public bool ob() { return overwrite; }
		public void Bt(bool value) { overwrite = value; }
		public string od() { return password; }
		public void Bs(string value) { password = value ?? ""; }
		public string Uh() { return user; }
		public void Br(string value) { user = value ?? ""; }
		public bool YL() { return peek; }
		public void BA(bool value) { peek = value; }
		public string on() { return sortCriteria; }
		/// <summary>
		/// When not empty, SearchMailbox sends SORT instead of SEARCH.
		/// </summary>
		public void Be(string value) { sortCriteria = value ?? ""; }
		public bool oM() { return uidMode; }
		/// <summary>
		/// UIDMode: prefixes message commands with "UID ", and Fetched then reports the UID as the
		/// message id.
		/// </summary>
		public void BW(bool value) { uidMode = value; }
		public string ox() { return messageFlags; }
		/// <summary>
		/// Besides being sent by STORE and APPEND, it is overwritten with the flags of each FETCH
		/// reply that carries FLAGS.
		/// </summary>
		public void BF(string value) { messageFlags = value ?? ""; }
		public string oF() { return headerText; }
		public void Bc(string value) { headerText = value ?? ""; }
		public string oQ() { return messageText; }
		public void Bd(string value) { messageText = value ?? ""; }
		/// <summary>The message (fetched, or to append).</summary>
		public byte[] UQ() { return message; }
		/// <summary>
		/// Null becomes JY.bil, so message is never null. ev tests its Length to choose between it
		/// and the header and text strings.
		/// </summary>
		public void lU(byte[] value) { message = value ?? JY.bil; }
		/// <summary>Sets the stream a fetched text or part is written to, or an appended message read from.</summary>
		public Task SetMessageStream(Stream stream) {
			// A null stream is passed on as null.
			return w(stream == null ? null : new JaJ(stream));
		}

		// ---- what the server said ----

		public string Yw() { return mailboxFlags; }
		/// <summary>
		/// Filled by LIST and LSUB replies.
		/// </summary>
		public Joi Yg() { return mailboxes; }
		public int oo() { return messageCount; }
		public int og() { return recentCount; }
		public string oZ() { return uidValidity; }
		/// <summary>
		/// Filled by FETCH envelopes and SEARCH or SORT hits.
		/// </summary>
		public Joi YA() { return infos; }
		public Joi Yb() { return parts; }
		public Joi YQ() { return recipients; }
		public BO os() { return headers; }
		public string op() { return id; }
		public string ow() { return subject; }
		public string oU() { return date; }
		public string oV() { return from; }
		public string oj() { return sender; }
		public string oL() { return replyTo; }
		public string ot() { return inReplyTo; }
		public string oR() { return netId; }
		public string oc() { return internalDate; }
		public long oE() { return size; }
		/// <summary>
		/// Both read the last parsed header block, and give "" when the header is missing.
		/// </summary>
		public string oY() { return Header("Content-Type"); }
		public string oh() { return Header("Content-Transfer-Encoding"); }

		/// <summary>
		/// Looks the name up in the headers of the last HEADER or .MIME fetch. A missing header
		/// gives "".
		/// </summary>
		private string Header(string name) {
			hw header = Ya.Y(headers, name);
			return header == null ? "" : Ya.i(header.i());
		}

		// ---- actions ----

		/// <summary>Connects and logs in (blocks until done).</summary>
		public void eE() {
			// Blocks on the task. GetResult rethrows the action's own exception rather than a
			// wrapped one.
			Run(1, Logon).GetAwaiter().GetResult();
		}

		public override Task AA() {
			return Run(1, Logon);
		}

		public override Task AW() {
			return Run(2, Logoff);
		}

		/// <summary>
		/// true connects and false disconnects. Drop calls base.r directly, because this override
		/// would go through Run.
		/// </summary>
		public override Task r(bool connect) {
			return connect ? AA() : AW();
		}

		/// <summary>
		/// Kind 3; List resets the mailbox list and uses Mailbox as the pattern.
		/// </summary>
		public Task ListMailboxes() { return Run(3, () => List("LIST")); }
		public Task ListSubscribedMailboxes() { return Run(3, () => List("LSUB")); }
		/// <summary>
		/// Kind 4; Select resets the counts, flags and UID validity before the untagged replies
		/// refill them.
		/// </summary>
		public Task SelectMailbox() { return Run(4, () => Select("SELECT")); }
		/// <summary>Selects the mailbox read-only (ExamineMailbox).</summary>
		public new Task n() { return Run(4, () => Select("EXAMINE")); }
		/// <summary>Creates the mailbox.</summary>
		public new Task j() { return Run(5, () => Command("CREATE " + Se.Quote(mailbox))); }
		/// <summary>Deletes the mailbox.</summary>
		public new Task k() { return Run(5, () => Command("DELETE " + Se.Quote(mailbox))); }
		/// <summary>
		/// Only the server name changes; the Mailbox setting keeps the old name.
		/// </summary>
		public Task RenameMailbox(string newName) { return Run(5, () => Command("RENAME " + Se.Quote(mailbox) + " " + Se.Quote(newName))); }
		/// <summary>Subscribes the mailbox.</summary>
		public Task Yp() { return Run(5, () => Command("SUBSCRIBE " + Se.Quote(mailbox))); }
		/// <summary>Unsubscribes the mailbox.</summary>
		public Task YR() { return Run(5, () => Command("UNSUBSCRIBE " + Se.Quote(mailbox))); }
		public Task ew() { return Run(5, () => Command("CHECK")); }
		public Task ey() { return Run(5, () => Command("CLOSE")); }
		/// <summary>Removes the messages marked deleted (ExpungeMailbox).</summary>
		public new Task M() { return Run(5, () => Command("EXPUNGE")); }
		public Task Noop() { return Run(5, () => Command("NOOP")); }
		public Task GetMailboxACL() { return Run(5, () => Command("GETACL " + Se.Quote(mailbox))); }
		public Task SetMailboxACL(string who, string rights) { return Run(5, () => Command("SETACL " + Se.Quote(mailbox) + " " + Se.Quote(who) + " " + Se.Quote(rights))); }
		/// <summary>Removes the rights of a user on the mailbox (DeleteMailboxACL).</summary>
		public Task B(string who) { return Run(5, () => Command("DELETEACL " + Se.Quote(mailbox) + " " + Se.Quote(who))); }
		/// <summary>
		/// The text is sent after a fresh tag, and its replies are handled like those of any other
		/// command.
		/// </summary>
		public Task SendCommand(string command) { return Run(5, () => Command(command)); }

		/// <summary>Copies the messages of MessageSet to the mailbox (CopyToMailbox).</summary>
		public new Task L() { return Run(6, () => Command(Uid() + "COPY " + Set() + " " + Se.Quote(mailbox))); }
		/// <summary>
		/// Uses the same message set and UID prefix as copy, with MOVE.
		/// </summary>
		public Task MoveToMailbox() { return Run(6, () => Command(Uid() + "MOVE " + Set() + " " + Se.Quote(mailbox))); }
		/// <summary>Marks the messages of MessageSet deleted (DeleteFromMailbox).</summary>
		public new Task E() { return Run(6, () => Command(Uid() + "STORE " + Set() + " +FLAGS (\\Deleted)")); }
		/// <summary>Adds flags to the messages of MessageSet.</summary>
		public Task eu(string flags) { return Run(6, () => Command(Uid() + "STORE " + Set() + " +FLAGS (" + flags + ")")); }
		/// <summary>Removes MessageFlags from the messages of MessageSet (UnsetMessageFlags).</summary>
		public Task Yt() { return Run(6, () => Command(Uid() + "STORE " + Set() + " -FLAGS (" + messageFlags + ")")); }
		/// <summary>
		/// FLAGS without + or - replaces all flags of the messages with MessageFlags.
		/// </summary>
		public Task ResetMessageFlags() { return Run(6, () => Command(Uid() + "STORE " + Set() + " FLAGS (" + messageFlags + ")")); }

		/// <summary>
		/// Kind 6. The search hits arrive as untagged SEARCH or SORT lines, which Untagged adds to
		/// the cleared infos.
		/// </summary>
		public Task SearchMailbox(string criteria) {
			return Run(6, () => {
				infos = new Joi();
				// For example, UIDMode with sort criteria "DATE" and criteria "ALL" sends "UID
				// SORT (DATE) UTF-8 ALL". With no sort criteria it sends "UID SEARCH ALL".
				return Command(sortCriteria.Length > 0 ? Uid() + "SORT (" + sortCriteria + ") UTF-8 " + criteria : Uid() + "SEARCH " + criteria);
			});
		}

		/// <summary>Fetches what MessageInfo and MessageParts tell of the messages of MessageSet (blocks until done).</summary>
		public void eQ() {
			// Both lists are cleared inside the work, so a Busy refusal leaves the previous
			// results in place.
			Run(7, () => {
				infos = new Joi();
				parts = new Joi();
				return Command(Uid() + "FETCH " + Set() + " (UID FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)");
			}).GetAwaiter().GetResult();
		}

		/// <summary>Fetches the headers of the messages of MessageSet (FetchMessageHeaders).</summary>
		public Task Yh() { return Run(7, () => Command(Uid() + "FETCH " + Set() + " (BODY.PEEK[HEADER])")); }
		/// <summary>
		/// Body applies the Peek setting and the byte range.
		/// </summary>
		public Task FetchMessageText() { return Run(7, () => Command(Uid() + "FETCH " + Set() + " (" + Body("TEXT") + ")")); }
		/// <summary>
		/// The section ends in ".MIME", so Fetched hands the reply to Headers rather than Deliver.
		/// </summary>
		public Task FetchMessagePartHeaders(string partId) { return Run(7, () => Command(Uid() + "FETCH " + Set() + " (BODY.PEEK[" + partId + ".MIME])")); }

		/// <summary>Fetches a part of the messages of MessageSet (blocks until done).</summary>
		public void eR(string partId) {
			Run(7, () => Command(Uid() + "FETCH " + Set() + " (" + Body(partId) + ")")).GetAwaiter().GetResult();
		}

		/// <summary>Appends the message (Message, or MessageHeadersString and MessageText) to the mailbox.</summary>
		public Task ev() {
			// Kind 8. The data is a byte literal: the command line announces its length, and the
			// bytes follow once the server asks for them.
			return Run(8, async () => {
				// Message wins when not empty. Otherwise the headers, a CRLF if they lack one, a
				// blank line and the text are joined. For example, "Subject: x" and "hi" give
				// "Subject: x\r\n\r\nhi", 16 bytes.
				byte[] data = message.Length > 0 ? message : Se.Latin1.GetBytes(headerText + (headerText.Length > 0 && !headerText.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "") + "\r\n" + messageText);
				string flags = messageFlags.Length > 0 ? " (" + messageFlags + ")" : "";
				// The literal length is the byte count, so the {n} sent matches exactly the bytes
				// written in the continuation.
				await Command("APPEND " + Se.Quote(mailbox) + flags + " {" + data.Length + "}", async continuation => {
					// Runs when the server answers the command line with "+". It writes the data,
					// then JY.bin, after which Replies waits for the tagged OK.
					await bQ(data).ConfigureAwait(false);
					await bQ(JY.bin).ConfigureAwait(false);
				}).ConfigureAwait(false);
			});
		}

		/// <summary>Starts IDLE: what the server reports meanwhile is read when it stops (StopIdle) or on DoEvents.</summary>
		public Task StartIdle() {
			// Kind 9. Run ends once the server accepts IDLE, so other calls can enter Run while
			// the connection idles, but Command refuses them until StopIdle.
			return Run(9, async () => {
				// The tag is kept so StopIdle can find the tagged completion of IDLE.
				idleTag = Tag();
				await Send(idleTag + " IDLE").ConfigureAwait(false);
				// One line is read directly rather than through Replies, because the expected
				// answer is a continuation, not a tagged reply.
				await Kd().ConfigureAwait(false);
				FirePITrail(1, epb);
				if (!epb.StartsWith("+", StringComparison.Ordinal)) throw new Jqo(118, "IMAP protocol error: " + epb);
				// Set only after the "+". A refused IDLE throws 118 and leaves it false.
				idling = true;
			});
		}

		public Task StopIdle() {
			return Run(9, async () => {
				// Not idling: nothing is sent, though the call still goes through Run.
				if (!idling) return;
				idling = false;
				await Send("DONE").ConfigureAwait(false);
				// DONE carries no tag. The untagged lines sent while idling are read now and reach
				// Untagged, and FireIdleInfo no longer fires because idling was cleared.
				await Replies(idleTag, null).ConfigureAwait(false);
			});
		}

		/// <summary>
		/// Runs at once; uN.Localize does the work and the task is already complete.
		/// </summary>
		public Task<string> LocalizeDate(string value) {
			return Task.FromResult(uN.Localize(value));
		}

		public Task<string> eD(string setting) {
			return U(setting);
		}

		/// <summary>
		/// Resets the base first, then the settings and the server results held here. The tag
		/// counter is kept.
		/// </summary>
		public override async Task U() {
			await base.U().ConfigureAwait(false);
			Defaults();
			mailboxes = new Joi();
			infos = new Joi();
			parts = new Joi();
			messageCount = recentCount = 0;
			mailboxFlags = uidValidity = "";
		}

		/// <summary>
		/// Shared entry of every action. A second call while one runs throws 166 before touching
		/// any state.
		/// </summary>
		private async Task Run(int kind, Func<Task> work) {
			if (action != 0) throw new Jqo(166, "Busy performing current action.");
			// Called before the action kind is set.
			bO();
			action = kind;
			try {
				await work().ConfigureAwait(false);
			} finally {
				// Cleared in finally, so a failed action never leaves the object busy.
				action = 0;
			}
			// Reached only when the work succeeded; an exception skips it.
			V();
		}

		// ---- protocol ----

		private string Uid() {
			// "UID " with its space, so it can be put directly before the command name.
			return uidMode ? "UID " : "";
		}

		private string Set() {
			// Runs inside the work, so the error 118 surfaces after Run began and action is still
			// reset.
			if (messageSet.Length == 0) throw new Jqo(118, "No MessageSet specified.");
			return messageSet;
		}

		private string Body(string section) {
			// The count is inclusive of both ends. Start 100 and end 199 give "<100.100>". An end
			// of 0, or one not past the start, asks from the start to int.MaxValue. Both 0 give no
			// range at all.
			string range = startByte > 0 || endByte > 0 ? "<" + startByte + "." + (endByte > startByte ? endByte - startByte + 1 : int.MaxValue) + ">" : "";
			return (peek ? "BODY.PEEK[" : "BODY[") + section + "]" + range;
		}

		/// <summary>
		/// Already connected: returns without reconnecting or logging in again.
		/// </summary>
		private async Task Logon() {
			if (Ay()) return;
			// Port 0 picks the default: 993 when bp() is 1, else 143.
			if (tV() == 0) Dz(bp() == 1 ? 993 : 143);
			FirePITrail(2, "Connecting to mail server.");
			await ((Sz)this).M().ConfigureAwait(false);
			try {
				// With bp() 0 on port 993, TLS (Fc) starts before the greeting is read.
				if (bp() == 0 && tV() == 993) await Fc().ConfigureAwait(false);
				await Kd().ConfigureAwait(false);
				FirePITrail(1, epb);
				// The greeting must be "* OK" or "* PREAUTH", in any case. PREAUTH still goes on
				// to Login.
				if (!epb.StartsWith("* OK", StringComparison.OrdinalIgnoreCase) && !epb.StartsWith("* PREAUTH", StringComparison.OrdinalIgnoreCase))
					throw new Jqo(118, "IMAP protocol error: " + epb);
				// bp() 2: STARTTLS must get its tagged OK before Fc starts TLS on the same
				// connection.
				if (bp() == 2) {
					await Command("STARTTLS").ConfigureAwait(false);
					await Fc().ConfigureAwait(false);
				}
				await Login().ConfigureAwait(false);
			} catch (Exception) {
				await Drop().ConfigureAwait(false);
				throw;
			}
		}

		private async Task Login() {
			// epf picks the login: 0 LOGIN, 1 CRAM-MD5, 4 PLAIN, 7 XOAUTH2, 6 GSSAPI, and any
			// other value NTLM.
			switch (epf) {
				case 0:
					await Command("LOGIN " + Se.Quote(user) + " " + Se.Quote(password)).ConfigureAwait(false);
					break;
				case 1:
					// The server's "+" line, with the "+" cut off and trimmed, goes through JqY.Ux
					// and X with the user and password, and JqY.Uj's result is sent as the answer.
					await Command("AUTHENTICATE CRAM-MD5", challenge => Send(JqY.Uj(X(JqY.Ux(challenge.Substring(1).Trim()), user, password)))).ConfigureAwait(false);
					break;
				case 4:
					Yr plain = new Yr();
					plain.j(1);
					await Command("AUTHENTICATE PLAIN " + plain.cQ(user, password, "")).ConfigureAwait(false);
					break;
				case 7:
					Yz xoauth = new Yz();
					xoauth.j(1);
					await Command("AUTHENTICATE XOAUTH2 " + xoauth.cQ(user, password, "")).ConfigureAwait(false);
					break;
				default:
					// The token is built by w from the mechanism name, user, password and AI().
					await Command("AUTHENTICATE " + (epf == 6 ? "GSSAPI " : "NTLM ") + w(epf == 6 ? "Kerberos" : "NTLM", user, password, AI(), "")).ConfigureAwait(false);
					break;
			}
		}

		/// <summary>
		/// Not connected: nothing to do.
		/// </summary>
		private async Task Logoff() {
			if (!Ay()) return;
			try {
				// A failed LOGOUT (Jqo) is passed over so the connection is still dropped; other
				// exceptions propagate.
				await Command("LOGOUT").ConfigureAwait(false);
			} catch (Jqo) {
			}
			await Drop().ConfigureAwait(false);
		}

		/// <summary>
		/// Calls base.r, because this class's r(false) goes through Run and would throw Busy while
		/// the logon or logoff action runs.
		/// </summary>
		private async Task Drop() {
			try {
				await base.r(false).ConfigureAwait(false);
			} catch (Exception) {
			}
			// Idling cannot outlive the connection.
			idling = false;
		}

		private string Tag() {
			// The first tag is "a1", then "a2", and so on.
			return "a" + (++tag).ToString(CultureInfo.InvariantCulture);
		}

		private Task Send(string line) {
			// A line containing " LOGIN " is cut at its last space before logging. For example,
			// "a1 LOGIN user pw" is logged as "a1 LOGIN user **********".
			FirePITrail(0, line.IndexOf(" LOGIN ", StringComparison.Ordinal) > 0 ? line.Substring(0, line.LastIndexOf(' ')) + " **********" : line);
			// Encoded byte for char and ended with CRLF, as IMAP lines are.
			return bQ(Se.Latin1.GetBytes(line + "\r\n"));
		}

		/// <summary>Sends a tagged command and reads the replies up to its own (which must be OK); continuation answers a "+" request.</summary>
		private async Task Command(string command, Func<string, Task> continuation = null) {
			// Preconditions: connected (1117) and not idling (118).
			if (!Ay()) throw new Jqo(1117, "Action impossible while not connected.");
			if (idling) throw new Jqo(118, "The connection is idling: call StopIdle first.");
			string own = Tag();
			await Send(own + " " + command).ConfigureAwait(false);
			// The replies are read before returning, so the next command never reads this
			// command's replies.
			await Replies(own, continuation).ConfigureAwait(false);
		}

		private async Task Replies(string own, Func<string, Task> continuation) {
			while (true) {
				string reply = await Response().ConfigureAwait(false);
				// The tagged completion ends the loop. Any text but OK, such as NO or BAD, throws
				// 118 with the server's text.
				if (reply.StartsWith(own + " ", StringComparison.Ordinal)) {
					if (!reply.Substring(own.Length + 1).StartsWith("OK", StringComparison.OrdinalIgnoreCase))
						throw new Jqo(118, "IMAP protocol error: " + reply.Substring(own.Length + 1));
					return;
				}
				// A "+" line is handed to the command's continuation. Without one it is a protocol
				// error.
				if (reply.StartsWith("+", StringComparison.Ordinal)) {
					if (continuation == null) throw new Jqo(118, "IMAP protocol error: unexpected continuation " + reply);
					await continuation(reply).ConfigureAwait(false);
				} else if (reply.StartsWith("* ", StringComparison.Ordinal)) {
					// Untagged data is handled as it comes; lines with other tags are skipped.
					Untagged(reply);
				}
			}
		}

		/// <summary>The next reply line, completed by the literals it announces.</summary>
		private async Task<string> Response() {
			// Reads one reply line. While Se.Literal finds an announced literal {n} (n >= 0), it
			// reads lines until n chars are collected, then merges them back with Se.Inline.
			await Kd().ConfigureAwait(false);
			string text = epb;
			FirePITrail(1, text);
			int count;
			while ((count = Se.Literal(text)) >= 0) {
				StringBuilder data = new StringBuilder();
				while (data.Length < count) {
					await Kd().ConfigureAwait(false);
					// Lines come without their CRLF, which belongs to the literal data, so it is
					// put back.
					data.Append(epb).Append("\r\n");
				}
				string all = data.ToString();
				string rest;
				// Exactly n chars means the literal ended with a line, so the rest of the reply is
				// the next line.
				if (all.Length == count) {
					await Kd().ConfigureAwait(false);
					rest = epb;
				} else {
					// Otherwise the rest is what follows the literal in the last line, without the
					// CRLF just added. For example, "{5}" then "hello)" gives "hello)\r\n", so the
					// rest is ")".
					rest = all.Substring(count, all.Length - count - 2);
				}
				// The merged text may announce a further literal, which the loop reads next.
				text = Se.Inline(text, all.Substring(0, count), rest);
			}
			return text;
		}

		/// <summary>
		/// Se.Parse splits the line into items, with "*" first. For "* 23 EXISTS", first is "23"
		/// and second is "EXISTS".
		/// </summary>
		private void Untagged(string reply) {
			List<object> items = Se.Parse(reply);
			string first = items.Count > 1 ? Se.Text(items[1]).ToUpperInvariant() : "";
			string second = items.Count > 2 ? Se.Text(items[2]).ToUpperInvariant() : "";
			// While idling, every untagged line also goes to FireIdleInfo without its "* ".
			if (idling && owner != null) owner.FireIdleInfo(reply.Substring(2), new bool[1]);
			if (first == "LIST" || first == "LSUB") {
				Sm entry = Se.Mailbox(reply);
				// A line Se.Mailbox cannot read is skipped.
				if (entry == null) return;
				mailboxes.Add(entry);
				if (owner != null) owner.FireMailboxList(entry.j(), entry.E(), entry.B());
			} else if (first == "FLAGS") {
				mailboxFlags = Se.Text(items[2]);
			} else if (first == "OK" && reply.IndexOf("[UIDVALIDITY ", StringComparison.OrdinalIgnoreCase) > 0) {
				// 13 is the length of "[UIDVALIDITY ". "* OK [UIDVALIDITY 42] ok" gives "42".
				int start = reply.IndexOf("[UIDVALIDITY ", StringComparison.OrdinalIgnoreCase) + 13;
				uidValidity = reply.Substring(start, reply.IndexOf(']', start) - start);
			} else if (first == "SEARCH" || first == "SORT") {
				// Items from 2 on are message numbers, or UIDs for UID SEARCH or SORT. Each is
				// stored with empty details and size 0.
				for (int i = 2; i < items.Count; i++) {
					string number = Se.Text(items[i]);
					infos.Add(new Sn(number, "", "", "", "", 0));
					if (owner != null) owner.FireMessageInfo(number, "", "", "", "", 0);
				}
			} else if (first == "ACL") {
				// "* ACL mailbox who rights who rights": items[2] is the mailbox, and the pairs
				// start at 3.
				for (int i = 3; i + 1 < items.Count; i += 2) {
					if (owner != null) owner.FireMailboxACL(Se.Text(items[2]), Se.Text(items[i]), Se.Text(items[i + 1]));
				}
			} else if (second == "EXISTS") {
				messageCount = int.Parse(first, CultureInfo.InvariantCulture);
			} else if (second == "RECENT") {
				recentCount = int.Parse(first, CultureInfo.InvariantCulture);
			} else if (second == "EXPUNGE") {
				// Each expunged message lowers the count, but never below 0.
				if (messageCount > 0) messageCount--;
			} else if (second == "FETCH" && items.Count > 3) {
				// items[3] is the parenthesized data list. If it is not a list, an empty one is
				// used.
				Fetched(first, items[3] as List<object> ?? new List<object>());
			}
		}

		/// <summary>What one FETCH reply carries: flags, info and parts, a header block or a body section.</summary>
		private void Fetched(string number, List<object> fetch) {
			// Reads one FETCH data list. Its FLAGS overwrite messageFlags, the same field STORE
			// and APPEND send.
			object flags = Se.Item(fetch, "FLAGS");
			if (flags != null) messageFlags = Se.Text(flags);
			object uid = Se.Item(fetch, "UID");
			// With UIDMode and a UID in the reply, the id is the UID; otherwise it is the sequence
			// number.
			id = uidMode && uid != null ? Se.Text(uid) : number;
			List<object> envelope = Se.Item(fetch, "ENVELOPE") as List<object>;
			// The envelope fields in order: date, subject, from, sender, reply-to, to, cc, bcc,
			// in-reply-to, message-id.
			if (envelope != null && envelope.Count >= 10) {
				Clear();
				// Set again because Clear just emptied it.
				id = uidMode && uid != null ? Se.Text(uid) : number;
				date = Se.Text(envelope[0]);
				subject = Se.Words(Se.Text(envelope[1]));
				from = Se.Addresses(envelope[2]);
				sender = Se.Addresses(envelope[3]);
				replyTo = Se.Addresses(envelope[4]);
				// To, Cc and Bcc (envelope fields 5 to 7) are added with 0, 1 and 2.
				qo.X(recipients, Se.Addresses(envelope[5]), 0);
				qo.X(recipients, Se.Addresses(envelope[6]), 1);
				qo.X(recipients, Se.Addresses(envelope[7]), 2);
				inReplyTo = Se.Text(envelope[8]);
				netId = Se.Text(envelope[9]);
				internalDate = Se.Text(Se.Item(fetch, "INTERNALDATE"));
				// NumberStyles.None accepts digits only; a missing or bad size leaves 0.
				long.TryParse(Se.Text(Se.Item(fetch, "RFC822.SIZE")), NumberStyles.None, CultureInfo.InvariantCulture, out size);
				infos.Add(new Sn(id, subject, date, from, messageFlags, size));
				if (owner != null) owner.FireMessageInfo(id, subject, date, from, messageFlags, size);
			}
			object structure = Se.Item(fetch, "BODYSTRUCTURE");
			if (structure != null) {
				List<Sp> found = new List<Sp>();
				// Se.Parts collects the parts found from the root "".
				Se.Parts(structure, "", found);
				foreach (Sp part in found) {
					parts.Add(part);
					if (owner != null) owner.FireMessagePart(part.j(), part.n(), part.B(), part.E(), part.q(), part.D(), part.i(), part.t(), part.k());
				}
			}
			// The list holds key and value pairs. Body sections come back as "BODY[...]" even when
			// fetched with BODY.PEEK.
			for (int i = 0; i + 1 < fetch.Count; i += 2) {
				string key = fetch[i] as string;
				if (key == null || !key.StartsWith("BODY[", StringComparison.OrdinalIgnoreCase)) continue;
				// "BODY[1.2]" gives "1.2", and "BODY[header]" gives "HEADER".
				string section = key.Substring(5, key.IndexOf(']') - 5).ToUpperInvariant();
				string text = Se.Text(fetch[i + 1]);
				// Header blocks, whole or of a part (.MIME), are parsed as headers; every other
				// section counts as content.
				if (section == "HEADER" || section.EndsWith(".MIME", StringComparison.Ordinal)) Headers(text);
				else Deliver(section, Se.Latin1.GetBytes(text));
			}
		}

		/// <summary>
		/// Replaces the header text and list with this block. Subject, From and Date, when present,
		/// override the envelope values.
		/// </summary>
		private void Headers(string block) {
			headerText = block;
			headers = new BO();
			Ya.S(headers, block);
			foreach (hw header in headers) {
				if (owner != null) owner.FireHeader(header.n(), header.i());
			}
			if (Header("Subject").Length > 0) subject = Se.Words(Header("Subject"));
			if (Header("From").Length > 0) from = Header("From");
			if (Header("Date").Length > 0) date = Header("Date");
		}

		/// <summary>A fetched text or part: decoded by its part's transfer encoding with AutoDecodeParts, then to the stream, the local file or memory.</summary>
		private void Deliver(string section, byte[] data) {
			// Only a section whose id matches a part from the last BODYSTRUCTURE fetch is decoded,
			// by that part's encoding.
			if (autoDecode) {
				foreach (Sp part in parts) {
					if (part.j() == section) data = Se.Decode(data, part.q());
				}
			}
			if (owner != null) {
				owner.FireStartTransfer(1);
				// The whole section is reported as one transfer at 100 percent.
				owner.FireTransfer(1, data.Length, 100, Se.Latin1.GetString(data));
				owner.FireEndTransfer(1);
			}
			// Destinations in order: epe when set, otherwise the local file base.i, otherwise
			// memory.
			if (epe != null) {
				epe.Wr(data);
			} else if (base.i.Length > 0) {
				// An existing file is refused (304) unless Overwrite is set.
				if (File.Exists(base.i) && !overwrite) throw new Jqo(304, "File \"" + base.i + "\" exists and Overwrite is not set.");
				try {
					File.WriteAllBytes(base.i, data);
				} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					// Write failures keep their cause and become error 304.
					throw new Jqo(e, 304, "Could not write file \"" + base.i + "\": " + e.Message);
				}
			} else {
				message = data;
				// Memory keeps both forms: the raw bytes in message and the text from bit.P.
				messageText = bit.P(data, 0, data.Length);
			}
		}

		private async Task List(string command) {
			mailboxes = new Joi();
			// The reference is "", and Mailbox is the pattern, so "*" lists every mailbox.
			await Command(command + " \"\" " + Se.Quote(mailbox)).ConfigureAwait(false);
		}

		private async Task Select(string command) {
			// Reset first, so only this mailbox's untagged EXISTS, RECENT, FLAGS and UIDVALIDITY
			// lines fill them.
			messageCount = recentCount = 0;
			mailboxFlags = uidValidity = "";
			await Command(command + " " + Se.Quote(mailbox)).ConfigureAwait(false);
		}

		// ---- events ----

		public override void W(string connectionEvent, int statusCode, string description, string extra) {
			// Only the event, code and description reach the owner; the extra text is not passed
			// on.
			if (owner != null) owner.FireConnectionStatus(connectionEvent, statusCode, description);
		}

		public override void FirePITrail(int direction, string text) {
			if (owner != null) owner.FirePITrail(direction, text);
		}

		public override void FireError(int errorCode, string description) {
			if (owner != null) owner.FireError(errorCode, description);
		}
	}
}
