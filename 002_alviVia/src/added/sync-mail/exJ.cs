/*
 * Runs IMAP sessions over the connection the base class exM provides: each public action goes
 * through Run, which rejects a second action while one is in progress. Bytes arriving in Qv are
 * assembled into lines and queued, and Line polls that queue until a line appears or the timeout
 * passes. Command sends a tagged line and hands control to Replies, which reads whole responses
 * (literals folded in by Response) until that tag's completion. On the way, untagged lines go to
 * Untagged and FETCH data to Fetched, which update shared fields (counts, flags, infos, parts,
 * envelope fields, headers) and fire events. While IDLE is active (after i, until B), Command
 * refuses to run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engines' IMAP4rev1 client (RFC 3501; twin of the async Sa, used by the public
    /// Imap). Connecting (vT) logs in (LOGIN, or AUTHENTICATE PLAIN, CRAM-MD5 or XOAUTH2; STARTTLS
    /// for explicit TLS). Commands run on the mailbox (Mailbox: select, examine, create, delete,
    /// rename, subscribe, ACLs, list with Mailbox as the pattern) or on the messages of MessageSet
    /// in the selected one (numbers, or UIDs in UIDMode: fetch info, headers, text or a part,
    /// flags, copy, move, search, append). Replies are read as Se reads them. A fetched text or
    /// part goes to the message stream (S), the local file (Oc) or memory (Vi, Br). Events go to
    /// the owner (eiv).
    /// </summary>
    internal sealed class exJ : exM
    {
        /// <summary>
        /// Complete server lines, filled by Qv and consumed by Line; Logon clears it so leftovers
        /// from an earlier connection are not read as the greeting.
        /// </summary>
        private readonly Queue<string> lines = new Queue<string>();
        /// <summary>
        /// Bytes of a line still arriving; Qv appends pieces here until the complete flag, then
        /// moves the whole line into lines.
        /// </summary>
        private readonly MemoryStream partial = new MemoryStream();
        /// <summary>
        /// 0 when no action runs, otherwise the action number Run stored; any other value makes Run
        /// throw the busy error.
        /// </summary>
        private int state;
        /// <summary>
        /// Tag counter, changed only by Tag, which increments it before use; vm does not reset it,
        /// so tags keep rising across resets.
        /// </summary>
        private int tag;
        /// <summary>
        /// True from a successful i until B, Logoff or vm; while it is true, Command throws instead
        /// of sending.
        /// </summary>
        private bool idling;
        /// <summary>
        /// Tag of the IDLE command, kept so B can read replies up to that command's completion.
        /// </summary>
        private string idleTag = "";
        private string user = "", password = "", mailbox = "Inbox", messageSet = "", sortCriteria = "";
        private string messageFlags = "", messageText = "", headerText = "";
        private bool autoDecode, overwrite, peek, uidMode;
        /// <summary>
        /// Byte range for partial body fetches, turned into the &lt;origin.count&gt; suffix by
        /// Body; 0 and 0 means no range.
        /// </summary>
        private long startByte, endByte;
        private byte[] message = ewY.h;
        private string mailboxFlags = "", uidValidity = "";
        private int messageCount, recentCount;
        private Bha mailboxes = new Bha(), infos = new Bha(), parts = new Bha(), recipients = new Bha(), headers = new Bha();
        private string id = "", subject = "", date = "", from = "", sender = "", replyTo = "", inReplyTo = "", netId = "", internalDate = "";
        private long size;

        public exJ(object ownerEngine, object context) : base(ownerEngine, context)
        {
            // Same port and settings vm restores; Logon replaces the port only when it is 0.
            Ur(143);
            nt(true);
            UL(ewY.U);
        }

        // ---- settings ----

        public bool Bp() { return autoDecode; }
        public void fd(bool value) { autoDecode = value; }
        public long iS() { return startByte; }
        /// <summary>
        /// Not validated here; Body decides whether and how the value is used.
        /// </summary>
        public void L(long value) { startByte = value; }
        public long ia() { return endByte; }
        public void fI(long value) { endByte = value; }
        /// <summary>Whether no action is running.</summary>
        public bool cz() { return state == 0; }
        public string iy() { return mailbox; }
        public void fe(string value) { mailbox = value ?? ""; }
        public int iQ() { return Ok(); }
        public void fv(int value) { Ur(value); }
        public string iu() { return Ue(); }
        public void fO(string value) { Os(value); }
        public string Ba() { return messageSet; }
        /// <summary>
        /// Null becomes empty, and an empty set makes every message command throw through Set.
        /// </summary>
        public void fr(string value) { messageSet = value ?? ""; }
        public bool BG() { return overwrite; }
        public void fb(bool value) { overwrite = value; }
        public string Bk() { return password; }
        public void fw(string value) { password = value ?? ""; }
        public string Bz() { return user; }
        public void fj(string value) { user = value ?? ""; }
        public bool il() { return peek; }
        public void g(bool value) { peek = value; }
        public string Bj() { return sortCriteria; }
        public void fn(string value) { sortCriteria = value ?? ""; }
        public bool BQ() { return uidMode; }
        public void fC(bool value) { uidMode = value; }
        public string BV() { return messageFlags; }
        public void fX(string value) { messageFlags = value ?? ""; }
        public string BN() { return headerText; }
        public void fh(string value) { headerText = value ?? ""; }
        public string Br() { return messageText; }
        public void fQ(string value) { messageText = value ?? ""; }
        /// <summary>The message (fetched, or to append).</summary>
        public byte[] Vi() { return message; }
        /// <summary>
        /// Null becomes the empty array, which makes V build the appended message from headerText
        /// and messageText instead.
        /// </summary>
        public void vQ(byte[] value) { message = value ?? ewY.h; }
        /// <summary>Sets the stream a fetched text or part is written to (SetMessageStream).</summary>
        public new void S(BSi stream) { f = stream; }
        /// <summary>Sends a command (the Command property).</summary>
        public void ff(string command) { u(command); }

        // ---- what the server said ----

        public string iO() { return mailboxFlags; }
        public Bha iw() { return mailboxes; }
        public int Bi() { return messageCount; }
        public int Bw() { return recentCount; }
        public string Bu() { return uidValidity; }
        public Bha ip() { return infos; }
        public Bha iG() { return parts; }
        public Bha ir() { return recipients; }
        public Bha BH() { return headers; }
        public string BD() { return id; }
        public string BO() { return subject; }
        public string BB() { return date; }
        public string BF() { return from; }
        public string BS() { return sender; }
        public string Bl() { return replyTo; }
        public string BM() { return inReplyTo; }
        public string Be() { return netId; }
        public string Bc() { return internalDate; }
        public long By() { return size; }
        public string Bt() { return Header("Content-Type"); }
        public string iz() { return Header("Content-Transfer-Encoding"); }

        private string Header(string name)
        {
            return eLh.S(headers, name);
        }

        // ---- actions ----

        /// <summary>Connects and logs in.</summary>
        public override void vT() { Run(1, Logon); }
        /// <summary>Logs out and disconnects.</summary>
        public new void vZ() { Run(2, Logoff); }
        /// <summary>
        /// LIST and LSUB share action 3 and use the mailbox setting as the pattern; List empties
        /// mailboxes first.
        /// </summary>
        public void iB() { Run(3, () => List("LIST")); }
        public void ic() { Run(3, () => List("LSUB")); }
        /// <summary>
        /// Select clears the mailbox counts first, so they reflect only the untagged replies to
        /// this SELECT.
        /// </summary>
        public void iN() { Run(4, () => Select("SELECT")); }
        /// <summary>Selects the mailbox read-only (ExamineMailbox).</summary>
        public void j() { Run(4, () => Select("EXAMINE")); }
        /// <summary>Creates the mailbox.</summary>
        public new void M() { Run(5, () => Command("CREATE " + Se.Quote(mailbox))); }
        /// <summary>Deletes the mailbox.</summary>
        public new void S() { Run(5, () => Command("DELETE " + Se.Quote(mailbox))); }
        /// <summary>Renames the mailbox (RenameMailbox).</summary>
        public new void C(string newName) { Run(5, () => Command("RENAME " + Se.Quote(mailbox) + " " + Se.Quote(newName))); }
        public void iD() { Run(5, () => Command("SUBSCRIBE " + Se.Quote(mailbox))); }
        public void ie() { Run(5, () => Command("UNSUBSCRIBE " + Se.Quote(mailbox))); }
        /// <summary>CheckMailbox.</summary>
        public void F() { Run(5, () => Command("CHECK")); }
        /// <summary>CloseMailbox.</summary>
        public new void H() { Run(5, () => Command("CLOSE")); }
        /// <summary>Removes the messages marked deleted (ExpungeMailbox).</summary>
        public void u() { Run(5, () => Command("EXPUNGE")); }
        public void iF() { Run(5, () => Command("NOOP")); }
        /// <summary>GetMailboxACL.</summary>
        public void k() { Run(5, () => Command("GETACL " + Se.Quote(mailbox))); }
        public void Qp(string who, string rights) { Run(5, () => Command("SETACL " + Se.Quote(mailbox) + " " + Se.Quote(who) + " " + Se.Quote(rights))); }
        /// <summary>DeleteMailboxACL.</summary>
        public void X(string who) { Run(5, () => Command("DELETEACL " + Se.Quote(mailbox) + " " + Se.Quote(who))); }
        /// <summary>SendCommand.</summary>
        public new void u(string command) { Run(5, () => Command(command)); }

        /// <summary>Copies the messages of MessageSet to the mailbox (CopyToMailbox).</summary>
        public new void D() { Run(6, () => Command(Uid() + "COPY " + Set() + " " + Se.Quote(mailbox))); }
        /// <summary>
        /// Uses the same UID prefix and message set as COPY.
        /// </summary>
        public void iV() { Run(6, () => Command(Uid() + "MOVE " + Set() + " " + Se.Quote(mailbox))); }
        /// <summary>Marks the messages of MessageSet deleted (DeleteFromMailbox).</summary>
        public void a() { Run(6, () => Command(Uid() + "STORE " + Set() + " +FLAGS (\\Deleted)")); }
        /// <summary>Adds flags to the messages of MessageSet (AddMessageFlags).</summary>
        public void M(string flags) { Run(6, () => Command(Uid() + "STORE " + Set() + " +FLAGS (" + flags + ")")); }
        /// <summary>
        /// Removes the flags held in messageFlags; a FETCH reply carrying FLAGS can overwrite that
        /// field afterwards.
        /// </summary>
        public void iM() { Run(6, () => Command(Uid() + "STORE " + Set() + " -FLAGS (" + messageFlags + ")")); }
        /// <summary>
        /// Replaces all flags of the set with messageFlags.
        /// </summary>
        public void iH() { Run(6, () => Command(Uid() + "STORE " + Set() + " FLAGS (" + messageFlags + ")")); }

        /// <summary>SearchMailbox.</summary>
        public void j(string criteria)
        {
            // Only the id of each hit is kept: every number in the untagged SEARCH or SORT reply
            // becomes an Sn with empty fields.
            Run(6, () =>
            {
                infos = new Bha();
                // A non-empty sortCriteria switches to SORT with the UTF-8 charset; otherwise
                // plain SEARCH. Both get the UID prefix in UID mode.
                Command(sortCriteria.Length > 0 ? Uid() + "SORT (" + sortCriteria + ") UTF-8 " + criteria : Uid() + "SEARCH " + criteria);
            });
        }

        /// <summary>FetchMessageInfo.</summary>
        public void it()
        {
            Run(7, () =>
            {
                // Both lists are emptied first so Fetched appends only this fetch's results: one
                // info per ENVELOPE and the parts of each BODYSTRUCTURE.
                infos = new Bha();
                parts = new Bha();
                Command(Uid() + "FETCH " + Set() + " (UID FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)");
            });
        }

        /// <summary>FetchMessageHeaders.</summary>
        public void z() { Run(7, () => Command(Uid() + "FETCH " + Set() + " (BODY.PEEK[HEADER])")); }
        /// <summary>FetchMessageText.</summary>
        public void ii() { Run(7, () => Command(Uid() + "FETCH " + Set() + " (" + Body("TEXT") + ")")); }
        /// <summary>FetchMessagePart.</summary>
        public void w(string partId) { Run(7, () => Command(Uid() + "FETCH " + Set() + " (" + Body(partId) + ")")); }
        /// <summary>FetchMessagePartHeaders.</summary>
        public void t(string partId) { Run(7, () => Command(Uid() + "FETCH " + Set() + " (BODY.PEEK[" + partId + ".MIME])")); }

        /// <summary>Appends the message (Message, or MessageHeadersString and MessageText) to the mailbox (AppendToMailbox).</summary>
        public new void V()
        {
            Run(8, () =>
            {
                // Example: headerText "Subject: x" (no CRLF) and messageText "hi" give "Subject:
                // x\r\n\r\nhi"; with empty headerText the result is "\r\nhi". Each char becomes
                // one Latin-1 byte.
                byte[] data = message.Length > 0 ? message : Se.Latin1.GetBytes(headerText + (headerText.Length > 0 && !headerText.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "") + "\r\n" + messageText);
                string flags = messageFlags.Length > 0 ? " (" + messageFlags + ")" : "";
                // The size in braces is a literal count; the server's "+" reply triggers the
                // continuation, which sends the bytes and then ewY.U. Flags are added only when
                // messageFlags is not empty.
                Command("APPEND " + Se.Quote(mailbox) + flags + " {" + data.Length + "}", continuation =>
                {
                    UY(data);
                    UY(ewY.U);
                });
            });
        }

        /// <summary>Starts IDLE (StartIdle): what the server reports meanwhile is read when it stops (B).</summary>
        public new void i()
        {
            Run(9, () =>
            {
                // Command cannot be used here: it would wait for the tagged completion, which the
                // server sends only after DONE.
                idleTag = Tag();
                Send(idleTag + " IDLE");
                lastReply = Line();
                FirePITrail(1, lastReply);
                // Only a "+" continuation means the server accepted IDLE; any other first line
                // throws and leaves idling false.
                if (!lastReply.StartsWith("+", StringComparison.Ordinal)) throw new ewr(118, "IMAP protocol error: " + lastReply);
                idling = true;
            });
        }

        /// <summary>Stops IDLE (StopIdle).</summary>
        public new void B()
        {
            Run(9, () =>
            {
                // Calling B when not idling does nothing, but it still occupies action 9 and runs
                // the ewY.i step in Run.
                if (!idling) return;
                idling = false;
                Send("DONE");
                // Handles every untagged line queued since IDLE began, then the IDLE tag's
                // completion, which must be OK.
                Replies(idleTag, null);
            });
        }

        /// <summary>A mail date (RFC 2822) in local time, as MM/dd/yyyy hh:mm:ss tt (LocalizeDate).</summary>
        public string n(string value)
        {
            // Uses the same date conversion as the POP3 client.
            return eLL.Localize(value);
        }

        /// <summary>Resets the engine: disconnects and gives every setting its default.</summary>
        public override void vm()
        {
            base.vm();
            Ur(143);
            nt(true);
            UL(ewY.U);
            // The tag counter and the connection-level base state are not touched here; base.vm
            // handles the latter.
            user = password = messageSet = sortCriteria = messageFlags = messageText = headerText = localFile = "";
            mailbox = "Inbox";
            autoDecode = overwrite = peek = uidMode = idling = false;
            startByte = endByte = 0;
            message = ewY.h;
            mailboxes = new Bha();
            infos = new Bha();
            parts = new Bha();
            messageCount = recentCount = 0;
            mailboxFlags = uidValidity = "";
            // Clear then empties the per-message fields that the lines above do not cover.
            Clear();
        }

        private void Clear()
        {
            // Keeps messageFlags, message and messageText; only envelope and header data are
            // reset.
            id = subject = date = from = sender = replyTo = inReplyTo = netId = internalDate = "";
            size = 0;
            headers = new Bha();
            recipients = new Bha();
        }

        /// <summary>
        /// state is set before work and reset in finally, so a failed action still frees the
        /// engine; ewY.i runs only when work returns normally.
        /// </summary>
        private void Run(int action, Action work)
        {
            if (state != 0) throw new ewr(166, "Busy performing current action.");
            state = action;
            try
            {
                work();
            }
            finally
            {
                state = 0;
            }
            ((ewY)this).i();
        }

        // ---- protocol ----

        private string Uid()
        {
            // In UID mode, copy, move, store, search and fetch commands address UIDs instead of
            // sequence numbers.
            return uidMode ? "UID " : "";
        }

        private string Set()
        {
            if (messageSet.Length == 0) throw new ewr(118, "No MessageSet specified.");
            return messageSet;
        }

        private string Body(string section)
        {
            // Examples: start 100, end 199 gives "<100.100>"; start 0, end 50 gives "<0.51>";
            // start 10 with end 0 (not above start) gives "<10.2147483647>", meaning to the end.
            string range = startByte > 0 || endByte > 0 ? "<" + startByte + "." + (endByte > startByte ? endByte - startByte + 1 : int.MaxValue) + ">" : "";
            // Peek selects BODY.PEEK, which does not set \Seen on the server; plain BODY may set
            // it.
            return (peek ? "BODY.PEEK[" : "BODY[") + section + "]" + range;
        }

        private void Logon()
        {
            // Already connected: the call returns without sending anything.
            if (vJ()) return;
            lines.Clear();
            partial.SetLength(0);
            // A zero port becomes 993 when UA() is 1, and 143 otherwise.
            if (Ok() == 0) Ur(UA() == 1 ? 993 : 143);
            OW(true);
            try
            {
                lastReply = Line();
                FirePITrail(1, lastReply);
                // The greeting must be untagged OK or PREAUTH; a PREAUTH greeting still goes on to
                // Login.
                if (!lastReply.StartsWith("* OK", StringComparison.OrdinalIgnoreCase) && !lastReply.StartsWith("* PREAUTH", StringComparison.OrdinalIgnoreCase))
                    throw new ewr(118, "IMAP protocol error: " + lastReply);
                // STARTTLS is sent only when UA() is 2 and vqp is 0; nK(0) then runs before Login.
                if (UA() == 2 && vqp == 0)
                {
                    Command("STARTTLS");
                    nK(0);
                }
                Login();
            }
            catch (Exception)
            {
                // Any failure during logon closes the connection again before rethrowing, so the
                // engine is not left half-connected.
                OW(false);
                throw;
            }
        }

        private void Login()
        {
            // Only codes 0, 1, 4 and 7 are handled; any other code, including 3 (APOP in the POP3
            // client), throws.
            switch (R())
            {
                case 0:
                    Command("LOGIN " + Se.Quote(user) + " " + Se.Quote(password));
                    break;
                case 1:
                    // The continuation receives the "+ challenge" line; the Base64 challenge after
                    // "+" is hashed with HMAC-MD5 keyed by the UTF-8 password, and the Base64 of
                    // "user hexdigest" (lowercase hex) is sent back.
                    Command("AUTHENTICATE CRAM-MD5", challenge =>
                    {
                        using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(password)))
                        {
                            byte[] digest = hmac.ComputeHash(Convert.FromBase64String(challenge.Substring(1).Trim()));
                            Send(Convert.ToBase64String(Encoding.UTF8.GetBytes(user + " " + BitConverter.ToString(digest).Replace("-", "").ToLowerInvariant())));
                        }
                    });
                    break;
                case 4:
                    // The PLAIN initial response is Base64 of NUL, user, NUL, password.
                    Command("AUTHENTICATE PLAIN " + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password)));
                    break;
                case 7:
                    Command("AUTHENTICATE XOAUTH2 " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user=" + user + "\u0001auth=Bearer " + password + "\u0001\u0001")));
                    break;
                default:
                    throw new ewr(202, "NTLM and Kerberos logins need the platform's sign-in service, which is not available.");
            }
        }

        private void Logoff()
        {
            // Not connected: nothing to do. A failing LOGOUT is ignored so the connection is still
            // closed.
            if (!vJ()) return;
            try
            {
                Command("LOGOUT");
            }
            catch (ewr)
            {
            }
            OW(false);
            idling = false;
        }

        private string Tag()
        {
            // Example: the first call gives "a1", the next "a2".
            return "a" + (++tag).ToString(CultureInfo.InvariantCulture);
        }

        private void Send(string line)
        {
            // For a LOGIN line, the trail shows everything before the last space followed by
            // asterisks, e.g. a2 LOGIN "u" "p" is logged as a2 LOGIN "u" **********.
            FirePITrail(0, line.IndexOf(" LOGIN ", StringComparison.Ordinal) > 0 ? line.Substring(0, line.LastIndexOf(' ')) + " **********" : line);
            // Latin-1 maps each char below 256 to one byte, matching how Qv turns received bytes
            // back into chars.
            UY(Se.Latin1.GetBytes(line + "\r\n"));
        }

        /// <summary>Sends a tagged command and reads the replies up to its own (which must be OK); continuation answers a "+" request.</summary>
        private void Command(string command, Action<string> continuation = null)
        {
            if (!vJ()) throw new ewr(1117, "Action impossible while not connected.");
            // While idling, the server expects only DONE, so any other command is refused.
            if (idling) throw new ewr(118, "The connection is idling: call StopIdle first.");
            string own = Tag();
            Send(own + " " + command);
            Replies(own, continuation);
        }

        private void Replies(string own, Action<string> continuation)
        {
            while (true)
            {
                string reply = Response();
                // Matching the tag plus a space keeps "a1" from matching replies to "a10".
                if (reply.StartsWith(own + " ", StringComparison.Ordinal))
                {
                    // A NO or BAD completion throws, but untagged data read before it has already
                    // updated the fields and fired events.
                    if (!reply.Substring(own.Length + 1).StartsWith("OK", StringComparison.OrdinalIgnoreCase))
                        throw new ewr(118, "IMAP protocol error: " + reply.Substring(own.Length + 1));
                    return;
                }
                if (reply.StartsWith("+", StringComparison.Ordinal))
                {
                    // A "+" with no handler means the server wants data this command cannot give,
                    // so the command fails.
                    if (continuation == null) throw new ewr(118, "IMAP protocol error: unexpected continuation " + reply);
                    continuation(reply);
                }
                else if (reply.StartsWith("* ", StringComparison.Ordinal))
                {
                    // Lines that start with neither the tag, "+" nor "* " are skipped.
                    Untagged(reply);
                }
            }
        }

        /// <summary>The next line from the server, waiting up to the timeout.</summary>
        private string Line()
        {
            while (lines.Count == 0)
            {
                if (!vJ()) throw new ewr(1120, "Connection dropped by remote host.");
                // Waits in 100-step pauses; the timeout from egJ.B is in seconds and counted from
                // idleSince, and 0 disables it.
                Tf(100);
                int timeout = ((egJ)this).B();
                if (lines.Count == 0 && timeout > 0 && (DateTime.UtcNow - idleSince).TotalSeconds > timeout) throw new ewr(301, "Timeout.");
            }
            return lines.Dequeue();
        }

        /// <summary>The next reply line, completed by the literals it announces.</summary>
        private string Response()
        {
            // Se.Literal returns the byte count of a literal the line announces, or a negative
            // value when there is none.
            string text = lastReply = Line();
            FirePITrail(1, text);
            int count;
            while ((count = Se.Literal(text)) >= 0)
            {
                StringBuilder data = new StringBuilder();
                while (data.Length < count) data.Append(Line()).Append("\r\n");
                string all = data.ToString();
                // Example: count 5 with literal "abc\r\n" fills exactly 5 chars, so the rest of
                // the reply is the next line; count 5 with line "hello)" gives "hello)\r\n", and
                // the rest is ")".
                string rest = all.Length == count ? Line() : all.Substring(count, all.Length - count - 2);
                // The loop repeats because the rest may announce a further literal.
                text = Se.Inline(text, all.Substring(0, count), rest);
            }
            return text;
        }

        private void Untagged(string reply)
        {
            eiv listener = owner as eiv;
            List<object> items = Se.Parse(reply);
            // For "* 5 EXISTS", first is "5" and second is "EXISTS"; for "* LIST ...", first is
            // "LIST".
            string first = items.Count > 1 ? Se.Text(items[1]).ToUpperInvariant() : "";
            string second = items.Count > 2 ? Se.Text(items[2]).ToUpperInvariant() : "";
            if (idling && listener != null) listener.FireIdleInfo(reply.Substring(2), new bool[1]);
            if (first == "LIST" || first == "LSUB")
            {
                Sm entry = Se.Mailbox(reply);
                if (entry == null) return;
                mailboxes.Add(entry);
                if (listener != null) listener.FireMailboxList(entry.j(), entry.E(), entry.B());
            }
            else if (first == "FLAGS")
            {
                // The flag list follows the keyword at items[2].
                mailboxFlags = Se.Text(items[2]);
            }
            else if (first == "OK" && reply.IndexOf("[UIDVALIDITY ", StringComparison.OrdinalIgnoreCase) > 0)
            {
                // 13 is the length of "[UIDVALIDITY "; the value runs to the next "]".
                int start = reply.IndexOf("[UIDVALIDITY ", StringComparison.OrdinalIgnoreCase) + 13;
                uidValidity = reply.Substring(start, reply.IndexOf(']', start) - start);
            }
            else if (first == "SEARCH" || first == "SORT")
            {
                // Numbers start at items[2], after "*" and the keyword.
                for (int n = 2; n < items.Count; n++)
                {
                    string number = Se.Text(items[n]);
                    infos.Add(new Sn(number, "", "", "", "", 0));
                    if (listener != null) listener.FireMessageInfo(number, "", "", "", "", 0);
                }
            }
            else if (first == "ACL")
            {
                // The ACL reply holds the mailbox at items[2], then identifier and rights pairs; a
                // trailing unpaired item is ignored.
                for (int n = 3; n + 1 < items.Count; n += 2)
                {
                    if (listener != null) listener.FireMailboxACL(Se.Text(items[2]), Se.Text(items[n]), Se.Text(items[n + 1]));
                }
            }
            else if (second == "EXISTS")
            {
                messageCount = int.Parse(first, CultureInfo.InvariantCulture);
            }
            else if (second == "RECENT")
            {
                recentCount = int.Parse(first, CultureInfo.InvariantCulture);
            }
            else if (second == "EXPUNGE")
            {
                // Each EXPUNGE lowers the count by one but never below zero.
                if (messageCount > 0) messageCount--;
            }
            else if (second == "FETCH" && items.Count > 3)
            {
                // The FETCH data list sits at items[3]; if it is not a list, an empty one is used
                // and nothing is recorded.
                Fetched(first, items[3] as List<object> ?? new List<object>(), listener);
            }
        }

        /// <summary>What one FETCH reply carries: flags, info and parts, a header block or a body section.</summary>
        private void Fetched(string number, List<object> fetch, eiv listener)
        {
            object flags = Se.Item(fetch, "FLAGS");
            if (flags != null) messageFlags = Se.Text(flags);
            object uid = Se.Item(fetch, "UID");
            // The UID is used as the id only in UID mode and only when the reply includes one;
            // otherwise the sequence number is used.
            id = uidMode && uid != null ? Se.Text(uid) : number;
            List<object> envelope = Se.Item(fetch, "ENVELOPE") as List<object>;
            if (envelope != null && envelope.Count >= 10)
            {
                // Clearing first keeps a previous message's fields from mixing into this one; the
                // id is then set again because Clear emptied it.
                Clear();
                id = uidMode && uid != null ? Se.Text(uid) : number;
                // Envelope order: date, subject, from, sender, reply-to, to, cc, bcc, in-reply-to,
                // message-id.
                date = Se.Text(envelope[0]);
                subject = Se.Words(Se.Text(envelope[1]));
                from = Se.Addresses(envelope[2]);
                sender = Se.Addresses(envelope[3]);
                replyTo = Se.Addresses(envelope[4]);
                eLR.R(recipients, Se.Addresses(envelope[5]), 0);
                eLR.R(recipients, Se.Addresses(envelope[6]), 1);
                eLR.R(recipients, Se.Addresses(envelope[7]), 2);
                inReplyTo = Se.Text(envelope[8]);
                netId = Se.Text(envelope[9]);
                internalDate = Se.Text(Se.Item(fetch, "INTERNALDATE"));
                // A missing or unparsable size leaves size at 0, because TryParse sets its out
                // value to 0 on failure.
                long.TryParse(Se.Text(Se.Item(fetch, "RFC822.SIZE")), NumberStyles.None, CultureInfo.InvariantCulture, out size);
                infos.Add(new Sn(id, subject, date, from, messageFlags, size));
                if (listener != null) listener.FireMessageInfo(id, subject, date, from, messageFlags, size);
            }
            object structure = Se.Item(fetch, "BODYSTRUCTURE");
            if (structure != null)
            {
                List<Sp> found = new List<Sp>();
                // Se.Parts collects the parts of the structure into found, starting from an empty
                // id prefix.
                Se.Parts(structure, "", found);
                foreach (Sp part in found)
                {
                    parts.Add(part);
                    if (listener != null) listener.FireMessagePart(part.j(), part.n(), part.B(), part.E(), part.q(), part.D(), part.i(), part.t(), part.k());
                }
            }
            // Fetch items alternate between name and value, so pairs are read two at a time.
            for (int n = 0; n + 1 < fetch.Count; n += 2)
            {
                string key = fetch[n] as string;
                if (key == null || !key.StartsWith("BODY[", StringComparison.OrdinalIgnoreCase)) continue;
                // Example: "BODY[1.2]<0>" gives "1.2"; "BODY[HEADER]" gives "HEADER", which goes
                // to Headers, as does "2.MIME".
                string section = key.Substring(5, key.IndexOf(']') - 5).ToUpperInvariant();
                string text = Se.Text(fetch[n + 1]);
                if (section == "HEADER" || section.EndsWith(".MIME", StringComparison.Ordinal)) Headers(text, listener);
                else Deliver(section, Se.Latin1.GetBytes(text), listener);
            }
        }

        private void Headers(string block, eiv listener)
        {
            // The header block is stored as sent, and its parsed fields are reported one at a time
            // through FireHeader.
            headerText = block;
            eLh.n(headers, block);
            foreach (etz header in headers)
            {
                if (listener != null) listener.FireHeader(header.j(), header.Y());
            }
            // Header values replace the envelope's subject, from and date only when present; the
            // subject goes through Se.Words like the envelope's.
            if (Header("Subject").Length > 0) subject = Se.Words(Header("Subject"));
            if (Header("From").Length > 0) from = Header("From");
            if (Header("Date").Length > 0) date = Header("Date");
        }

        /// <summary>A fetched text or part: decoded by its part's transfer encoding with AutoDecodeParts, then to the stream, the local file or memory.</summary>
        private void Deliver(string section, byte[] data, eiv listener)
        {
            if (autoDecode)
            {
                // Decoding happens only when a part already stored in parts, for example from
                // FetchMessageInfo, has the same id as the section.
                foreach (Sp part in parts)
                {
                    if (part.j() == section) data = Se.Decode(data, part.q());
                }
            }
            if (listener != null)
            {
                listener.FireStartTransfer(1);
                // One start, transfer and end event is fired for the whole section, with 100
                // percent done and the data as Latin-1 text.
                listener.FireTransfer(1, data.Length, 100, Se.Latin1.GetString(data));
                listener.FireEndTransfer(1);
            }
            if (f != null)
            {
                // f is not cleared after writing, so later fetches also go to this stream until S
                // sets another one.
                f.WQ(data, 0, data.Length);
            }
            else if (localFile.Length > 0)
            {
                // An existing file is left untouched unless Overwrite is set; the check runs
                // before any write.
                if (File.Exists(localFile) && !overwrite) throw new ewr(304, "File \"" + localFile + "\" exists and Overwrite is not set.");
                try
                {
                    File.WriteAllBytes(localFile, data);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    throw new ewr(e, 304, "Could not write file \"" + localFile + "\": " + e.Message);
                }
            }
            else
            {
                // In memory, the raw bytes and their text form are both kept.
                message = data;
                messageText = ((ewY)this).S().C(data);
            }
        }

        private void List(string command)
        {
            mailboxes = new Bha();
            // The reference name is empty and the mailbox setting is the pattern, e.g. LIST ""
            // "Inbox".
            Command(command + " \"\" " + Se.Quote(mailbox));
        }

        private void Select(string command)
        {
            // Counts and flags are cleared so values from a previously selected mailbox cannot
            // remain if the server omits them.
            messageCount = recentCount = 0;
            mailboxFlags = uidValidity = "";
            Command(command + " " + Se.Quote(mailbox));
        }

        // ---- events (to the owner, eiv) ----

        /// <summary>A line (or the piece of a long one) from the server, one char per byte.</summary>
        public override void Qv(byte[] data, bool complete)
        {
            partial.Write(data, 0, data.Length);
            if (!complete) return;
            // Latin-1 keeps one char per byte, so literal byte counts line up with string lengths
            // in Response.
            lines.Enqueue(Se.Latin1.GetString(partial.ToArray()));
            partial.SetLength(0);
        }

        private void FirePITrail(int direction, string text)
        {
            // Events are dropped when the owner does not implement eiv.
            eiv listener = owner as eiv;
            if (listener != null) listener.FirePITrail(direction, text);
        }

        public override void FireError(int code, string description)
        {
            eiv listener = owner as eiv;
            if (listener != null) listener.FireError(code, description);
        }

        public override void Av(string connectionEvent, int statusCode, string description, string extra)
        {
            eiv listener = owner as eiv;
            if (listener != null) listener.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void FireSSLStatus(string text)
        {
            eiv listener = owner as eiv;
            if (listener != null) listener.FireSSLStatus(text);
        }

        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            eiv listener = owner as eiv;
            if (listener != null) listener.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
        }
    }
}
