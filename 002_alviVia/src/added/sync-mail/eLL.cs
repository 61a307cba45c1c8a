using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engines' POP3 client (RFC 1939; twin of the async uN), used by the public Pop and
    /// by the AS1 engine SyncAs1SenderEngine to read messages and receipts. Connecting (vT) logs in (USER/PASS,
    /// APOP, or AUTH CRAM-MD5, PLAIN or XOAUTH2; STLS for explicit TLS) and reads the mailbox size
    /// (Ri, Rf). The current message (P) is retrieved whole (E: RETR, or TOP with MaxLines) or its
    /// headers only (M); its headers are parsed (RB, RE, the fields, Ow) and reported one by one
    /// (FireHeader), its text goes to the local file (Oc), the message stream (S) or memory (RM,
    /// RK), with the headers when IncludeHeaders (vv) is set. Lists (V, w) are reported per
    /// message (FireMessageList). Events go to the owner (eNM).
    /// </summary>
    internal sealed class eLL : exM
    {
        private readonly Queue<string> lines = new Queue<string>();
        private readonly MemoryStream partial = new MemoryStream();
        private string greeting = "";
        private int state;
        private string user = "";
        private string password = "";
        private bool includeHeaders;
        private int maxLines;
        private int messageNumber = 1;
        private int messageCount;
        private long totalSize;
        private int messageSize;
        private string messageUid = "";
        private byte[] message = ewY.h;
        private Bha headers = new Bha();
        private string headerText = "";
        private Bha recipients = new Bha();

        public eLL(object ownerEngine, object context) : base(ownerEngine, context)
        {
            Ur(110);
            nt(true);
            UL(ewY.U);
        }

        // ---- settings ----

        public bool Rh() { return includeHeaders; }
        public void vv(bool value) { includeHeaders = value; }
        /// <summary>The mail server.</summary>
        public string OY() { return Ue(); }
        public void t(string value) { Os(value); }
        /// <summary>The mail server's port.</summary>
        public int Oa() { return Ok(); }
        public void H(int value) { Ur(value); }
        /// <summary>The number of body lines retrieved (0: the whole message).</summary>
        public int RS() { return maxLines; }
        public void z(int value) { maxLines = value < 0 ? 0 : value; }
        /// <summary>The current message (numbered from 1).</summary>
        public int RQ() { return messageNumber; }
        public void P(int value) { messageNumber = value; }
        public string RO() { return password; }
        public void M(string value) { password = value ?? ""; }
        public string Rl() { return user; }
        public void D(string value) { user = value ?? ""; }
        /// <summary>Whether no action is running.</summary>
        public bool OS() { return state == 0; }
        /// <summary>Sets the stream the next retrieved message is written to (SetMessageStream).</summary>
        public void S(BSi stream) { f = stream; }

        // ---- the message ----

        /// <summary>The message retrieved (with its headers when IncludeHeaders is set).</summary>
        public byte[] RM() { return message; }
        /// <summary>The message retrieved as text.</summary>
        public string RK() { return ((ewY)this).S().C(message); }
        public int Ri() { return messageCount; }
        public long Rf() { return totalSize; }
        public int Rx() { return messageSize; }
        public string RR() { return messageUid; }
        public Bha RB() { return headers; }
        public string RE() { return headerText; }
        public Bha Ow() { return recipients; }
        public string Rd() { return Header("From"); }
        public string RN() { return Header("To"); }
        public string RV() { return Header("Cc"); }
        public string Rp() { return Header("Subject"); }
        public string Rc() { return Header("Date"); }
        public string RJ() { return Header("Reply-To"); }

        private string Header(string name)
        {
            return eLh.S(headers, name);
        }

        // ---- actions ----

        /// <summary>Connects and logs in.</summary>
        public override void vT() { Run(1, Logon); }
        /// <summary>Logs out and disconnects.</summary>
        public new void vZ() { Run(2, Logoff); }
        /// <summary>Retrieves the current message.</summary>
        public new void E()
        {
            Run(3, () => Fetch(maxLines > 0 ? "TOP " + messageNumber + " " + maxLines : "RETR " + messageNumber, false));
        }
        /// <summary>Retrieves the headers of the current message.</summary>
        public new void M() { Run(4, () => Fetch("TOP " + messageNumber + " 0", true)); }
        /// <summary>Deletes the current message.</summary>
        public void B() { Run(5, () => Command("DELE " + messageNumber)); }
        /// <summary>Lists the size of each message (FireMessageList).</summary>
        public new void V() { Run(6, () => List("LIST", false)); }
        /// <summary>Lists the unique id of each message (FireMessageList).</summary>
        public void w() { Run(7, () => List("UIDL", true)); }
        /// <summary>The size of the current message.</summary>
        public long R()
        {
            Run(8, () => messageSize = int.Parse(Field(Command("LIST " + messageNumber), 2), CultureInfo.InvariantCulture));
            return messageSize;
        }
        /// <summary>The unique id of the current message.</summary>
        public new string S()
        {
            Run(9, () => messageUid = Field(Command("UIDL " + messageNumber), 2));
            return messageUid;
        }
        /// <summary>The size of the mailbox.</summary>
        public new long i()
        {
            Run(10, Stat);
            return totalSize;
        }
        /// <summary>Sends a command and reads its one-line reply (LastReply).</summary>
        public void g(string command) { Run(11, () => Command(command)); }
        /// <summary>Sends a command (the Command property).</summary>
        public void vl(string command) { g(command); }

        /// <summary>A mail date (RFC 2822) in local time, as MM/dd/yyyy hh:mm:ss tt.</summary>
        public string n(string date)
        {
            return Localize(date);
        }

        internal static string Localize(string date)
        {
            string text = (date ?? "").Trim();
            int comment = text.IndexOf('(');
            if (comment > 0) text = text.Substring(0, comment).Trim();
            int comma = text.IndexOf(',');
            if (comma >= 0) text = text.Substring(comma + 1).Trim();
            string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 4) throw new ewr(202, "Invalid date: " + date);
            string zone = parts.Length > 4 ? parts[4] : "+0000";
            zone = zone.Length == 5 && (zone[0] == '+' || zone[0] == '-') ? zone.Insert(3, ":") : "+00:00";
            DateTimeOffset time;
            if (!DateTimeOffset.TryParseExact(parts[0] + " " + parts[1] + " " + parts[2] + " " + parts[3] + " " + zone,
                new[] { "d MMM yyyy H:m:s zzz", "d MMM yyyy H:m zzz" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                throw new ewr(202, "Invalid date: " + date);
            return time.ToLocalTime().ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
        }

        /// <summary>Resets the engine: disconnects and gives every setting its default.</summary>
        public override void vm()
        {
            base.vm();
            Ur(110);
            nt(true);
            UL(ewY.U);
            user = password = localFile = "";
            includeHeaders = false;
            maxLines = 0;
            messageNumber = 1;
            messageCount = 0;
            totalSize = 0;
            Clear();
        }

        private void Clear()
        {
            message = ewY.h;
            headers = new Bha();
            headerText = "";
            recipients = new Bha();
        }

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

        private void Logon()
        {
            if (vJ()) return;
            lines.Clear();
            partial.SetLength(0);
            if (Ok() == 0) Ur(UA() == 1 ? 995 : 110);
            OW(true);
            try
            {
                lastReply = Line();
                FirePITrail(1, lastReply);
                Check();
                greeting = lastReply;
                if (UA() == 2 && vqp == 0)
                {
                    Command("STLS");
                    nK(0);
                }
                Login();
                Stat();
            }
            catch (Exception)
            {
                OW(false);
                throw;
            }
        }

        private void Login()
        {
            switch (((exM)this).R())
            {
                case 0:
                    Command("USER " + user);
                    Command("PASS " + password);
                    break;
                case 1:
                    Command("AUTH CRAM-MD5");
                    byte[] challenge = Convert.FromBase64String(lastReply.Substring(1).Trim());
                    using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(password)))
                    {
                        string digest = BitConverter.ToString(hmac.ComputeHash(challenge)).Replace("-", "").ToLowerInvariant();
                        Command(Convert.ToBase64String(Encoding.UTF8.GetBytes(user + " " + digest)));
                    }
                    break;
                case 3:
                    int start = greeting.IndexOf('<'), end = greeting.IndexOf('>', Math.Max(start, 0));
                    if (start < 0 || end < 0) throw new ewr(118, "The server does not support APOP.");
                    using (MD5 md5 = MD5.Create())
                    {
                        byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(greeting.Substring(start, end - start + 1) + password));
                        Command("APOP " + user + " " + BitConverter.ToString(digest).Replace("-", "").ToLowerInvariant());
                    }
                    break;
                case 4:
                    Command("AUTH PLAIN " + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password)));
                    break;
                case 7:
                    Command("AUTH XOAUTH2 " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user=" + user + "\u0001auth=Bearer " + password + "\u0001\u0001")));
                    break;
                default:
                    throw new ewr(202, "NTLM and Kerberos logins need the platform's sign-in service, which is not available.");
            }
        }

        private void Stat()
        {
            string reply = Command("STAT");
            messageCount = int.Parse(Field(reply, 1), CultureInfo.InvariantCulture);
            totalSize = long.Parse(Field(reply, 2), CultureInfo.InvariantCulture);
        }

        private void Logoff()
        {
            if (!vJ()) return;
            try
            {
                Command("QUIT");
            }
            catch (ewr)
            {
            }
            OW(false);
            messageCount = 0;
        }

        /// <summary>Sends a command and reads its one-line reply, which must be +OK (else the error -ERR gives).</summary>
        private string Command(string command)
        {
            if (!vJ()) throw new ewr(1117, "Action impossible while not connected.");
            FirePITrail(0, command.StartsWith("PASS ", StringComparison.Ordinal) ? "PASS **********" : command);
            UY(((ewY)this).S().L(command + "\r\n"));
            lastReply = Line();
            FirePITrail(1, lastReply);
            Check();
            return lastReply;
        }

        private void Check()
        {
            if (!lastReply.StartsWith("+", StringComparison.Ordinal)) throw new ewr(118, "POP protocol error: " + lastReply);
        }

        private static string Field(string reply, int index)
        {
            string[] fields = reply.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length <= index) throw new ewr(118, "POP protocol error: " + reply);
            return fields[index];
        }

        /// <summary>The next line from the server, waiting up to the timeout.</summary>
        private string Line()
        {
            while (lines.Count == 0)
            {
                if (!vJ()) throw new ewr(1120, "Connection dropped by remote host.");
                Tf(100);
                int timeout = ((egJ)this).B();
                if (lines.Count == 0 && timeout > 0 && (DateTime.UtcNow - idleSince).TotalSeconds > timeout) throw new ewr(301, "Timeout.");
            }
            return lines.Dequeue();
        }

        /// <summary>The lines of a multi-line reply up to the "." line, with their leading dots unstuffed.</summary>
        private IEnumerable<string> Lines()
        {
            while (true)
            {
                string line = Line();
                if (line == ".") yield break;
                yield return line.StartsWith("..", StringComparison.Ordinal) ? line.Substring(1) : line;
            }
        }

        private void List(string command, bool uids)
        {
            Command(command);
            eNM listener = owner as eNM;
            foreach (string line in Lines())
            {
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length < 2 || listener == null) continue;
                int number = int.Parse(fields[0], CultureInfo.InvariantCulture);
                if (uids) listener.FireMessageList(number, fields[1], 0);
                else listener.FireMessageList(number, "", int.Parse(fields[1], CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Reads a message (RETR or TOP): headers up to the empty line, then the text (none when headersOnly).</summary>
        private void Fetch(string command, bool headersOnly)
        {
            Clear();
            try
            {
                messageUid = Field(Command("UIDL " + messageNumber), 2);
            }
            catch (ewr)
            {
                messageUid = "";
            }
            string reply = Command(command);
            string[] fields = reply.Split(' ');
            int octets;
            if (fields.Length > 1 && int.TryParse(fields[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out octets)) messageSize = octets;
            eNM listener = owner as eNM;
            StringBuilder block = new StringBuilder();
            MemoryStream text = new MemoryStream();
            bool inHeaders = true;
            foreach (string line in Lines())
            {
                if (inHeaders)
                {
                    if (line.Length == 0) inHeaders = false;
                    else block.Append(line).Append("\r\n");
                    if (!includeHeaders) continue;
                }
                else if (headersOnly) continue;
                byte[] bytes = ((ewY)this).S().L(line + "\r\n");
                text.Write(bytes, 0, bytes.Length);
                if (listener != null) listener.FireTransfer(1, text.Length, 0, ((ewY)this).S().L(line), true);
            }
            headerText = block.ToString();
            eLh.n(headers, headerText);
            foreach (etz header in headers)
            {
                if (listener != null) listener.FireHeader(header.j(), header.Y());
            }
            eLR.R(recipients, Header("To"), 0);
            eLR.R(recipients, Header("Cc"), 1);
            eLR.R(recipients, Header("Bcc"), 2);
            byte[] content = text.ToArray();
            if (f != null)
            {
                f.WQ(content, 0, content.Length);
                f = null;
            }
            else if (localFile.Length > 0)
            {
                try
                {
                    File.WriteAllBytes(localFile, content);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    throw new ewr(e, 304, "Could not write file \"" + localFile + "\": " + e.Message);
                }
            }
            else
            {
                message = content;
            }
        }

        // ---- events (to the owner, eNM) ----

        /// <summary>A line (or the piece of a long one) from the server.</summary>
        public override void Qv(byte[] data, bool complete)
        {
            partial.Write(data, 0, data.Length);
            if (!complete) return;
            lines.Enqueue(((ewY)this).S().C(partial.ToArray()));
            partial.SetLength(0);
        }

        private void FirePITrail(int direction, string text)
        {
            eNM listener = owner as eNM;
            if (listener != null) listener.FirePITrail(direction, text);
        }

        public override void FireError(int code, string description)
        {
            eNM listener = owner as eNM;
            if (listener != null) listener.FireError(code, description);
        }

        public override void Av(string connectionEvent, int statusCode, string description, string extra)
        {
            eNM listener = owner as eNM;
            if (listener != null) listener.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void FireSSLStatus(string text)
        {
            eNM listener = owner as eNM;
            if (listener != null) listener.FireSSLStatus(text);
        }

        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            eNM listener = owner as eNM;
            if (listener != null) listener.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
        }
    }
}
