using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engines' SMTP client (RFC 5321, with STARTTLS / implicit TLS and AUTH LOGIN,
    /// CRAM-MD5 or PLAIN), used to mail AS1 messages and receipts and by the HTML mailer (etS):
    /// the envelope (Ud from, Uh recipients), the header fields (Uv subject, OS message id, Ux
    /// other headers, or a whole header block set with UF), the text (Oy / Up, or the stream I).
    /// vU sends (action 3 of UY: connects and logs on when needed, MAIL / RCPT / DATA); Y writes
    /// the message to a queue folder and C sends what a queue folder holds. Commands and replies
    /// go to the owner (eNd) as PITrail, the text as Transfer.
    /// </summary>
    internal class eLY : exM
    {
        /// <summary>The text of the last transfer event.</summary>
        protected internal new byte[] B = ewY.h;
        /// <summary>The progress of the transfer in each direction (0 out, 1 in).</summary>
        protected internal Meter[] vol = { new Meter(), new Meter() };

        private string user = "";
        private string password = "";
        private string from = "";
        private string sendTo = "";
        private string subject = "";
        private string messageId = "";
        private string otherHeaders = "";
        private string headers = "";
        private byte[] messageText = ewY.h;
        private int state;
        private bool greeted;
        private bool extended;

        private readonly StringBuilder reply = new StringBuilder();
        private string replyCode;
        private bool replyComplete;

        public eLY(object ownerEngine, object context) : base(ownerEngine, context)
        {
            Ur(25);
            nt(true);
            UL(ewY.U);
        }

        // ---- settings ----

        /// <summary>Sets the mail server.</summary>
        public void UK(string host) { Os(host); }

        /// <summary>Sets the user name of the SMTP authentication.</summary>
        public void UA(string value) { user = value ?? ""; }

        /// <summary>Sets the password of the SMTP authentication.</summary>
        public void Ue(string value) { password = value ?? ""; }

        /// <summary>Sets the sender (From, and MAIL FROM).</summary>
        public new void Ud(string value) { from = value ?? ""; }

        /// <summary>Sets the recipients (To, and RCPT TO), separated by commas.</summary>
        public void Uh(string value) { sendTo = value ?? ""; }

        /// <summary>Sets the subject.</summary>
        public void Uv(string value) { subject = value ?? ""; }

        /// <summary>Sets the message id ("*": a new unique one).</summary>
        public void OS(string value)
        {
            messageId = value == "*" ? Guid.NewGuid().ToString("N") + "@" + Dns.GetHostName() : (value ?? "").Trim('<', '>');
        }

        /// <summary>The message id.</summary>
        public string hr() { return messageId; }

        /// <summary>Sets further header lines (CRLF-separated).</summary>
        public void Ux(string value) { otherHeaders = value ?? ""; }

        /// <summary>Sets the whole header block sent before the text (empty: built from the fields, vG).</summary>
        public void UF(string value) { headers = value ?? ""; }

        /// <summary>Sets the message text as bytes.</summary>
        public void Up(byte[] value) { messageText = value ?? ewY.h; }

        /// <summary>Sets the message text.</summary>
        public virtual void Oy(string value) { messageText = this.S().L(value ?? ""); }

        /// <summary>The message text.</summary>
        public virtual string vx() { return this.S().C(messageText); }

        /// <summary>The header block built from the fields: From, To, Subject (RFC 2047 encoded in the charset when not ASCII), Date, Message-ID, then the other headers.</summary>
        public virtual string vG()
        {
            StringBuilder block = new StringBuilder();
            if (from.Length > 0) block.Append("From: ").Append(from).Append("\r\n");
            if (sendTo.Length > 0) block.Append("To: ").Append(sendTo).Append("\r\n");
            if (subject.Length > 0) block.Append(Jqq.X("Subject: ", subject, int.MaxValue, ((ewY)this).H())).Append("\r\n");
            block.Append("Date: ").Append(DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture))
                .Append(DateTime.Now.ToString("zzz", System.Globalization.CultureInfo.InvariantCulture).Replace(":", "")).Append("\r\n");
            if (messageId.Length > 0) block.Append("Message-ID: <").Append(messageId).Append(">\r\n");
            string more = otherHeaders.Trim('\r', '\n');
            if (more.Length > 0) block.Append(more).Append("\r\n");
            return block.ToString();
        }

        /// <summary>Clears the message (fields, headers, text and source stream).</summary>
        protected internal virtual void vr()
        {
            from = sendTo = subject = messageId = otherHeaders = headers = "";
            messageText = ewY.h;
            I = null;
            inputFile = null;
        }

        /// <summary>The state: 0 idle, otherwise the action in progress.</summary>
        public virtual int vd() { return state; }

        // ---- actions ----

        /// <summary>Sends the message.</summary>
        public virtual void vU()
        {
            Oh();
            try
            {
                UY(3);
            }
            finally
            {
                Op();
            }
            this.i();
        }

        /// <summary>Marks the start of an action (busy until Op).</summary>
        public void Oh()
        {
            if (state != 0) throw new ewr(166, "Busy performing current action.");
            state = 3;
        }

        /// <summary>Marks the end of an action.</summary>
        public void Op()
        {
            state = 0;
        }

        /// <summary>Keeps an error to be thrown at the end of the action (see ewY.i).</summary>
        public void Tv(ewr error)
        {
            TT(error);
        }

        /// <summary>Runs an action: 1 connect and log on, 2 log off, 3 send the message (connecting for it when needed).</summary>
        public void UY(int action)
        {
            if (action == 1)
            {
                Logon();
                return;
            }
            if (action == 2)
            {
                Logoff();
                return;
            }
            if (action != 3) throw new ewr(202, "Unknown action " + action + ".");
            bool connectedHere = !vJ();
            if (connectedHere) Logon();
            try
            {
                byte[] body = Tq() != null ? ReadAll(I) : messageText;
                Deliver(from, sendTo, this.S().L(headers.Length > 0 ? headers : vG()), body);
            }
            finally
            {
                if (connectedHere) Logoff();
            }
        }

        /// <summary>Writes the message to the queue folder, as a file the queue run (C) sends.</summary>
        public void Y(string folder)
        {
            if (from.Length == 0 || sendTo.Length == 0) throw new ewr(761, "You must specify a sender and recipients.");
            if (messageId.Length == 0) OS("*");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, messageId.Replace('@', '_') + ".queued");
            byte[] body = Tq() != null ? ReadAll(I) : messageText;
            using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                byte[] envelope = Encoding.UTF8.GetBytes("X-Sender: " + from + "\r\nX-Receiver: " + sendTo + "\r\n");
                byte[] head = this.S().L(headers.Length > 0 ? headers : vG());
                file.Write(envelope, 0, envelope.Length);
                file.Write(head, 0, head.Length);
                file.Write(ewY.U, 0, ewY.U.Length);
                file.Write(body, 0, body.Length);
            }
        }

        /// <summary>Sends every message of the queue folder: a sent one is deleted, a failed one renamed to .failed (and reported).</summary>
        public new void C(string folder)
        {
            if (!Directory.Exists(folder)) throw new ewr(303, "Could not find folder '" + folder + "'.");
            string[] queued = Directory.GetFiles(folder, "*.queued");
            if (queued.Length == 0) return;
            bool connectedHere = !vJ();
            if (connectedHere) Logon();
            try
            {
                foreach (string path in queued)
                {
                    byte[] content = File.ReadAllBytes(path);
                    string sender = "", receivers = "";
                    int at = 0;
                    while (true)
                    {
                        int end = IndexOf(content, at);
                        string line = Encoding.UTF8.GetString(content, at, end - at);
                        if (line.StartsWith("X-Sender: ", StringComparison.Ordinal)) sender = line.Substring(10);
                        else if (line.StartsWith("X-Receiver: ", StringComparison.Ordinal)) receivers = line.Substring(12);
                        else break;
                        at = end + 2;
                    }
                    byte[] message = new byte[content.Length - at];
                    Array.Copy(content, at, message, 0, message.Length);
                    try
                    {
                        Deliver(sender, receivers, ewY.h, message);
                        File.Delete(path);
                    }
                    catch (ewr ex)
                    {
                        File.Move(path, Path.ChangeExtension(path, ".failed"));
                        FireError(ex.E(), "Could not send queued message " + Path.GetFileName(path) + ": " + ex.Message);
                        if (!vJ()) throw;
                        Command("RSET");
                    }
                }
            }
            finally
            {
                if (connectedHere) Logoff();
            }
        }

        private static int IndexOf(byte[] content, int from)
        {
            for (int i = from; i + 1 < content.Length; i++)
                if (content[i] == 13 && content[i + 1] == 10) return i;
            return content.Length;
        }

        private static byte[] ReadAll(BSi source)
        {
            MemoryStream all = new MemoryStream();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = source.Af(chunk, 0, chunk.Length)) > 0) all.Write(chunk, 0, count);
            source.vQ();
            return all.ToArray();
        }

        // ---- protocol ----

        private void Logon()
        {
            if (!vJ()) OW(true);
            Hello();
            if (UA() == 2 && vqp == 0)
            {
                Check(Command("STARTTLS"), 220);
                nK(0);
                Hello();
            }
            if (user.Length > 0) Authenticate();
        }

        private void Hello()
        {
            string name = Dns.GetHostName();
            extended = Command("EHLO " + name) == 250;
            if (!extended) Check(Command("HELO " + name), 250);
        }

        private void Authenticate()
        {
            switch (R())
            {
                case 0:
                    Check(Command("AUTH LOGIN"), 334);
                    Check(Command(Convert.ToBase64String(Encoding.UTF8.GetBytes(user))), 334);
                    Check(Command(Convert.ToBase64String(Encoding.UTF8.GetBytes(password)), true), 235);
                    break;
                case 1:
                    Check(Command("AUTH CRAM-MD5"), 334);
                    byte[] challenge = Convert.FromBase64String(lastText());
                    using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(password)))
                    {
                        string digest = BitConverter.ToString(hmac.ComputeHash(challenge)).Replace("-", "").ToLowerInvariant();
                        Check(Command(Convert.ToBase64String(Encoding.UTF8.GetBytes(user + " " + digest)), true), 235);
                    }
                    break;
                case 4:
                    Check(Command("AUTH PLAIN " + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password)), true), 235);
                    break;
                default:
                    throw new ewr(202, "The SMTP client supports the authentication mechanisms 0 (user/password), 1 (CRAM-MD5) and 4 (PLAIN).");
            }
        }

        private void Logoff()
        {
            if (!vJ()) return;
            try
            {
                Command("QUIT");
            }
            catch (ewr) { }
            OW(false);
        }

        /// <summary>MAIL FROM, RCPT TO for each recipient, DATA: the header block, an empty line, the text (dot-stuffed), then ".".</summary>
        private void Deliver(string sender, string recipients, byte[] head, byte[] body)
        {
            if (sender.Length == 0) throw new ewr(761, "You must specify a sender (From).");
            Check(Command("MAIL FROM:<" + Address(sender) + ">"), 250);
            int accepted = 0;
            foreach (string recipient in recipients.Split(','))
            {
                if (recipient.Trim().Length == 0) continue;
                Check(Command("RCPT TO:<" + Address(recipient) + ">"), 250);
                accepted++;
            }
            if (accepted == 0) throw new ewr(761, "You must specify at least one recipient.");
            Check(Command("DATA"), 354);
            MemoryStream data = new MemoryStream();
            data.Write(head, 0, head.Length);
            if (head.Length > 0) data.Write(ewY.U, 0, 2);
            bool lineStart = true;
            foreach (byte b in body)
            {
                if (lineStart && b == '.') data.WriteByte((byte)'.');
                data.WriteByte(b);
                lineStart = b == 10;
            }
            if (!lineStart) data.Write(ewY.U, 0, 2);
            byte[] text = data.ToArray();
            vol[0].Start(text.Length);
            FireStartTransfer(0);
            for (int sent = 0; sent < text.Length; sent += 65536)
            {
                int count = Math.Min(65536, text.Length - sent);
                k(text, sent, count, 3);
                byte[] piece = new byte[count];
                Array.Copy(text, sent, piece, 0, count);
                Ah(0, sent + count, piece);
            }
            FireEndTransfer(0);
            Check(Command("."), 250);
        }

        /// <summary>The address part of "Name &lt;address&gt;".</summary>
        private static string Address(string mailbox)
        {
            int open = mailbox.LastIndexOf('<'), close = mailbox.LastIndexOf('>');
            return open >= 0 && close > open ? mailbox.Substring(open + 1, close - open - 1).Trim() : mailbox.Trim();
        }

        private int Command(string line)
        {
            return Command(line, false);
        }

        private int Command(string line, bool secret)
        {
            if (!vJ()) throw new ewr(1117, "Action impossible while not connected.");
            FirePITrail(0, secret ? "**********" : line);
            reply.Length = 0;
            replyCode = null;
            replyComplete = false;
            UY(this.S().L(line + "\r\n"));
            return Reply();
        }

        private int Reply()
        {
            while (!replyComplete)
            {
                if (!vJ()) throw new ewr(1120, "Connection dropped by remote host.");
                Tf(100);
                int timeout = this.B();
                if (timeout > 0 && (DateTime.UtcNow - idleSince).TotalSeconds > timeout) throw new ewr(301, "Timeout.");
            }
            int code = int.Parse(replyCode);
            replyCode = null;
            replyComplete = false;
            return code;
        }

        private string lastText()
        {
            string text = reply.ToString();
            return text.Length > 4 ? text.Substring(4).Trim() : "";
        }

        private void Check(int code, int expected)
        {
            if (code != expected) throw new ewr(code, "SMTP protocol error: " + reply.ToString());
        }

        /// <summary>The connection opened: reads the server's greeting (once per connection).</summary>
        public override void QO(int code, string description)
        {
            if (greeted) return;
            greeted = true;
            Check(Reply(), 220);
        }

        public override void QU(int code, string description)
        {
            greeted = false;
            replyCode = null;
            replyComplete = false;
        }

        /// <summary>A reply line: collected until the reply is complete (the code then a space).</summary>
        public override void Qv(byte[] line, bool complete)
        {
            string text = this.S().C(line).TrimEnd('\r', '\n');
            FirePITrail(1, text);
            if (replyCode == null)
            {
                if (text.Length < 3) return;
                replyCode = text.Substring(0, 3);
                reply.Length = 0;
            }
            else
            {
                reply.Append("\r\n");
            }
            reply.Append(text);
            if (text.Length == 3 || text[3] != '-') replyComplete = true;
        }

        // ---- events (to the owner, eNd) ----

        public virtual void FirePITrail(int direction, string message)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FirePITrail(direction, message);
        }

        /// <summary>A transfer starts: reported as 0 bytes moved.</summary>
        public virtual void FireStartTransfer(int direction)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FireTransfer(direction, 0, 0, ewY.h, false);
        }

        /// <summary>A transfer ended: reported with its total and the end flag.</summary>
        public virtual void FireEndTransfer(int direction)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FireTransfer(direction, vol[direction].Total, 100, ewY.h, true);
        }

        /// <summary>Transfer progress: bytes so far in the direction, with the text just moved.</summary>
        public virtual void Ah(int direction, long bytes, byte[] text)
        {
            B = text;
            eNd listener = owner as eNd;
            if (listener != null) listener.FireTransfer(direction, bytes, vol[direction].E(bytes), text, false);
        }

        public override void FireError(int code, string description)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FireError(code, description);
        }

        public override void Av(string connectionEvent, int statusCode, string description, string extra)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void FireSSLStatus(string message)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FireSSLStatus(message);
        }

        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            eNd listener = owner as eNd;
            if (listener != null) listener.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
        }

        /// <summary>The progress of a transfer: its total size and the percentage a byte count is of it.</summary>
        internal sealed class Meter
        {
            public long Total;

            public void Start(long total)
            {
                Total = total;
            }

            /// <summary>The percentage bytes is of the total (0 when the total is unknown).</summary>
            public int E(long bytes)
            {
                return Total > 0 ? (int)Math.Min(100, bytes * 100 / Total) : 0;
            }
        }
    }
}
