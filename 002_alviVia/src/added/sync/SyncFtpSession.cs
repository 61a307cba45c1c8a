using System;
using System.IO;
using System.Net;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engines' FTP client (RFC 959, with RFC 2228/4217 TLS and RFC 2428 EPSV/EPRT), used
    /// by the AS3 engines: the control connection is this exd (line mode, CRLF), each transfer
    /// opens a data connection (etL), passive (PASV/EPSV: connects to the server) or active
    /// (PORT/EPRT: listens for it). TLS: SSL start mode 1 implicit (from the connection), 2
    /// explicit (AUTH TLS, then PBSZ 0 / PROT P, so data connections run TLS too). Commands and
    /// replies are reported to the owner (eiq) as PITrail, transfers as Start/Transfer/EndTransfer,
    /// listings as DirList.
    /// </summary>
    internal sealed partial class SyncFtpSession : exd
    {
        /// <summary>The last text received on the data connection.</summary>
        internal byte[] vin = ewY.h;

        private readonly eiq owner;
        private bool passive;
        private int transferMode;
        private bool useIPv6;
        private bool maskSensitive = true;
        private string user = "";
        private string password = "";
        private string remoteFile = "";
        private string localFile = "";
        private string remotePath = "";
        private string lastReply = "";
        private bool greeted;
        private bool loggedOn;
        private bool protectData;
        private string peerAddress = "";
        private long expectedSize = -1;
        private etL data;

        private readonly StringBuilder reply = new StringBuilder();
        private string replyCode;
        private bool replyMultiline;
        private bool replyComplete;

        public SyncFtpSession(object ownerEngine, object context) : base(ownerEngine, context)
        {
            owner = ownerEngine as eiq;
            Ur(21);
            nt(true);
            UL(ewY.U);
        }

        // ---- settings ----

        /// <summary>Whether transfers use passive mode (the client connects to the server).</summary>
        public bool Lt() { return passive; }

        public void BU(bool value) { passive = value; }

        /// <summary>The transfer mode: 0 the server's default, 1 ASCII, 2 binary.</summary>
        public void By(int mode)
        {
            if (mode < 0 || mode > 2) throw new ewr(202, "Invalid value for TransferMode.");
            transferMode = mode;
        }

        /// <summary>Whether the IPv6-capable EPSV / EPRT are used instead of PASV / PORT.</summary>
        public bool EO() { return useIPv6; }

        public void ng(bool value) { useIPv6 = value; }

        /// <summary>Whether the password is masked in the PITrail.</summary>
        public bool Ej() { return maskSensitive; }

        public void nO(bool value) { maskSensitive = value; }

        public string Lj() { return user; }

        public void Bs(string value) { user = value ?? ""; }

        public string Lr() { return password; }

        public void Be(string value) { password = value ?? ""; }

        /// <summary>The remote file (or file mask) of the next operation.</summary>
        public void Bq(string value) { remoteFile = value ?? ""; }

        /// <summary>The local file of the next transfer.</summary>
        public new string H() { return localFile; }

        public void Oc(string value) { localFile = value ?? ""; }

        /// <summary>The last reply of the server.</summary>
        public new string D() { return lastReply; }

        /// <summary>Whether data connections run TLS (PROT P is in force).</summary>
        public new bool S() { return protectData; }

        /// <summary>Whether the control connection runs TLS, so data connections are named after its host.</summary>
        public bool j() { return vqp == 2; }

        /// <summary>Whether TLS on data connections starts only after connecting (explicit mode).</summary>
        public bool X() { return UA() == 2; }

        /// <summary>The address of the server the control connection is connected to.</summary>
        public string OH() { return peerAddress; }

        // ---- commands ----

        /// <summary>Logs on: connects when needed (reading the greeting), negotiates TLS, sends USER / PASS and changes to the remote path.</summary>
        public void C()
        {
            if (!vJ()) OW(true);
            if (UA() == 2 && vqp == 0)
            {
                Check(Command("AUTH", "TLS"));
                nK(0);
            }
            if (vqp == 2 && !protectData)
            {
                Check(Command("PBSZ", "0"));
                Check(Command("PROT", "P"));
                protectData = true;
            }
            int code = Command("USER", user);
            if (code == 331) code = Command("PASS", password);
            if (code == 332 || (code == 230 && account.Length > 0)) code = Command("ACCT", account);
            Check(code);
            loggedOn = true;
            if (remotePath.Length > 0) Check(Command("CWD", remotePath));
        }

        /// <summary>Logs off (QUIT) and closes the connection.</summary>
        public void u()
        {
            if (!vJ()) return;
            try
            {
                Command("QUIT", null);
            }
            catch (ewr) { }
            V(false, false);
        }

        /// <summary>Changes the remote directory (CWD).</summary>
        public void g(string directory)
        {
            Check(Command("CWD", directory));
            remotePath = Pwd();
        }

        /// <summary>The current remote directory (PWD when logged on).</summary>
        public string Lq()
        {
            if (loggedOn && vJ()) remotePath = Pwd();
            return remotePath;
        }

        /// <summary>Sets the remote directory: changed to at once when logged on, else at logon.</summary>
        public void Br(string directory)
        {
            remotePath = directory ?? "";
            if (loggedOn && vJ() && remotePath.Length > 0) Check(Command("CWD", remotePath));
        }

        /// <summary>Sends a command as it is ("VERB argument"); a 4xx/5xx reply is an error.</summary>
        public void lB(string command)
        {
            Check(Command(command, null));
        }

        /// <summary>Deletes a remote file (DELE).</summary>
        public void BB(string file)
        {
            Check(Command("DELE", file));
        }

        /// <summary>The size of the remote file (SIZE).</summary>
        public long Lo()
        {
            Check(Command("SIZE", remoteFile));
            long size;
            if (!long.TryParse(ReplyText(), out size)) throw new ewr(141, "FTP protocol error: invalid reply to SIZE: " + lastReply);
            return size;
        }

        /// <summary>The modification time of the remote file (MDTM), as the server gives it (YYYYMMDDhhmmss).</summary>
        public string Lh()
        {
            Check(Command("MDTM", remoteFile));
            return ReplyText();
        }

        /// <summary>Aborts the transfer in progress (ABOR) and closes its data connection.</summary>
        public void F()
        {
            if (data != null) data.Te(true);
            if (!vJ()) return;
            int code = Command("ABOR", null);
            // A server that stopped a transfer answers 426 first, then 226 for the ABOR.
            if (code == 426 || code == 450 || code == 451) Reply();
        }

        /// <summary>Downloads the remote file to the local file (RETR); with no local file, the data goes to the Transfer event.</summary>
        public new void M()
        {
            if (localFile.Length == 0)
            {
                Transfer("RETR", remoteFile, downloadStream != null ? 3 : 1, null, downloadStream);
                return;
            }
            if (!overwrite && StartByte() == 0 && File.Exists(localFile)) throw new ewr(1108, "Cannot download file: LocalFile exists and Overwrite is set to false.");
            BSC target;
            try
            {
                target = new BSC(localFile, StartByte() > 0);
            }
            catch (IOException ex)
            {
                throw new ewr(ex, 304, "Can't open LocalFile: " + ex.Message);
            }
            try
            {
                Transfer("RETR", remoteFile, 3, null, target);
            }
            finally
            {
                target.vQ();
            }
        }

        /// <summary>Uploads the local file to the remote file (STOR).</summary>
        public void LL()
        {
            Store("STOR");
        }

        private void Store(string verb)
        {
            if (localFile.Length == 0 && uploadStream != null)
            {
                Transfer(verb, verb == "STOU" ? "" : remoteFile, 2, uploadStream, null);
                return;
            }
            if (!File.Exists(localFile)) throw new ewr(303, "Could not read LocalFile: file not found: " + localFile);
            BSS source = new BSS(localFile);
            expectedSize = new FileInfo(localFile).Length;
            if (StartByte() > 0) source.SetPosition(StartByte());
            try
            {
                Transfer(verb, verb == "STOU" ? "" : remoteFile, 2, source, null);
            }
            finally
            {
                source.vQ();
            }
        }

        /// <summary>Lists the names matching the remote file (NLST), one DirList event each.</summary>
        public void a()
        {
            Transfer("NLST", remoteFile, 4, null, null);
        }

        /// <summary>Lists the entries matching the remote file in long form (LIST), one DirList event each.</summary>
        public new void i()
        {
            Transfer("LIST", remoteFile, 5, null, null);
        }

        // ---- callbacks of the data connection ----

        /// <summary>Listing text from the data connection: each line gives a DirList event (mode 4 names, 5/6 long form).</summary>
        public void a(string text, int mode)
        {
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0) continue;
                if (mode == 4)
                {
                    j(line, line, false, -1, "");
                    continue;
                }
                string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                long size;
                if (fields.Length >= 9 && fields[0].Length >= 10 && long.TryParse(fields[4], out size))
                {
                    // Unix: "drwxr-xr-x 2 owner group 4096 Jan 1 12:00 name with spaces"
                    j(line, Rest(line, 8), fields[0][0] == 'd', size, fields[5] + " " + fields[6] + " " + fields[7]);
                }
                else if (fields.Length >= 4 && fields[0].IndexOf('-') > 0)
                {
                    // DOS: "01-02-24 10:00AM <DIR> name" or "01-02-24 10:00AM 1234 name"
                    bool isDir = fields[2] == "<DIR>";
                    long.TryParse(fields[2], out size);
                    j(line, Rest(line, 3), isDir, isDir ? 0 : size, fields[0] + " " + fields[1]);
                }
                else
                {
                    j(line, line, false, -1, "");
                }
            }
        }

        /// <summary>The text of a line after its first count space-separated fields.</summary>
        private static string Rest(string line, int count)
        {
            int at = 0;
            for (int field = 0; field < count; field++)
            {
                while (at < line.Length && line[at] == ' ') at++;
                while (at < line.Length && line[at] != ' ') at++;
            }
            while (at < line.Length && line[at] == ' ') at++;
            return line.Substring(at);
        }

        /// <summary>Reports a directory entry.</summary>
        public void j(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime)
        {
            dirList.Add(new etg(dirEntry, fileName, isDir, false, fileSize, fileTime));
            if (owner != null) owner.FireDirList(dirEntry, fileName, isDir, fileSize, fileTime);
        }

        /// <summary>Reports transfer progress (direction 0 upload, 1 download; -1 bytes when unknown).</summary>
        public void Ah(int direction, long bytes, byte[] text)
        {
            int percent = expectedSize > 0 && bytes >= 0 ? (int)Math.Min(100, bytes * 100 / expectedSize) : 0;
            if (owner != null) owner.FireTransfer(direction, bytes, percent, text);
        }

        public void FireStartTransfer(int direction)
        {
            if (owner != null) owner.FireStartTransfer(direction);
        }

        public void FireEndTransfer(int direction)
        {
            if (owner != null) owner.FireEndTransfer(direction);
        }

        public override void FireError(int code, string description)
        {
            if (owner != null) owner.FireError(code, description);
        }

        public override void FireSSLStatus(string message)
        {
            if (owner != null) owner.FireSSLStatus(message);
        }

        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (owner != null) owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
        }

        public override void Av(string connectionEvent, int statusCode, string description, string extra)
        {
            if (owner != null) owner.FireConnectionStatus(connectionEvent, statusCode, description);
        }

        public override void Ws(int level, string message, string logType)
        {
            Bdo log = owner as Bdo;
            if (log != null) log.Iy(logType, ewa.BU(message));
        }

        // ---- control connection ----

        /// <summary>The connection opened: reads the server's greeting (once per connection).</summary>
        public override void QO(int code, string description)
        {
            if (greeted) return;
            greeted = true;
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(Ue());
                peerAddress = addresses.Length > 0 ? addresses[0].ToString() : Ue();
            }
            catch (Exception)
            {
                peerAddress = Ue();
            }
            Check(Reply());
        }

        public override void QU(int code, string description)
        {
            greeted = loggedOn = protectData = false;
            reply.Length = 0;
            replyCode = null;
            replyComplete = false;
        }

        /// <summary>A reply line: collected until the reply is complete (the code then a space, RFC 959 4.2).</summary>
        public override void Qv(byte[] line, bool complete)
        {
            string text = ((ewY)this).S().C(line).TrimEnd('\r', '\n');
            if (owner != null) owner.FirePITrail(1, text);
            // A line that comes after a complete reply not yet taken (150 and 226 read together) starts the next one.
            if (replyComplete)
            {
                later.Enqueue(text);
                return;
            }
            Parse(text);
        }

        private readonly System.Collections.Generic.Queue<string> later = new System.Collections.Generic.Queue<string>();

        private void Parse(string text)
        {
            if (replyCode == null)
            {
                if (text.Length < 3) return;
                replyCode = text.Substring(0, 3);
                replyMultiline = text.Length > 3 && text[3] == '-';
                reply.Append(text);
                replyComplete = !replyMultiline;
                return;
            }
            reply.Append("\r\n").Append(text);
            if (text.StartsWith(replyCode + " ", StringComparison.Ordinal) || text == replyCode) replyComplete = true;
        }

        /// <summary>Sends a command and returns the code of the reply.</summary>
        private int Command(string verb, string argument)
        {
            if (!vJ()) throw new ewr(1117, "Action impossible while not connected.");
            string line = argument == null ? verb : verb + " " + argument;
            if (owner != null) owner.FirePITrail(0, maskSensitive && verb == "PASS" ? "PASS **********" : line);
            reply.Length = 0;
            replyCode = null;
            replyComplete = false;
            later.Clear();
            UY(((ewY)this).S().L(line + "\r\n"));
            return Reply();
        }

        /// <summary>Waits for the next reply of the server (timeout: B seconds without activity); returns its code.</summary>
        private int Reply()
        {
            while (!replyComplete)
            {
                if (!vJ()) throw new ewr(1120, "Connection dropped by remote host.");
                Tf(100);
                Wait();
            }
            lastReply = reply.ToString();
            int code = int.Parse(replyCode);
            reply.Length = 0;
            replyCode = null;
            replyComplete = false;
            while (!replyComplete && later.Count > 0) Parse(later.Dequeue());
            return code;
        }

        /// <summary>Throws when the operation waited longer than the timeout without activity.</summary>
        private void Wait()
        {
            if (B() > 0 && (DateTime.UtcNow - idleSince).TotalSeconds > B())
                throw new ewr(301, "Timeout.");
        }

        /// <summary>A 4xx/5xx reply is an error carrying the reply's code.</summary>
        private void Check(int code)
        {
            if (code >= 400) throw new ewr(code, "FTP protocol error: " + lastReply);
        }

        /// <summary>The text of the last reply after its code.</summary>
        private string ReplyText()
        {
            return lastReply.Length > 4 ? lastReply.Substring(4).Trim() : "";
        }

        private string Pwd()
        {
            Check(Command("PWD", null));
            int first = lastReply.IndexOf('"'), last = lastReply.LastIndexOf('"');
            return first >= 0 && last > first ? lastReply.Substring(first + 1, last - first - 1).Replace("\"\"", "\"") : ReplyText();
        }

        /// <summary>
        /// Runs one transfer: sets the type, opens the data connection (passive or active), sends the
        /// command, moves the data (etL does, mode 1-3 data, 4-6 listings) and reads the final reply.
        /// </summary>
        private void Transfer(string verb, string argument, int mode, BSi upload, BSi download)
        {
            if (!loggedOn) C();
            if (mode >= 4) Check(Command("TYPE", "A"));
            else if (transferMode != 0) Check(Command("TYPE", transferMode == 1 ? "A" : "I"));
            if (mode != 2)
            {
                expectedSize = -1;
                if (mode != 4 && mode != 5 && remoteFile.Length > 0 && Command("SIZE", remoteFile) == 213)
                {
                    long size;
                    if (long.TryParse(ReplyText(), out size)) expectedSize = size;
                }
            }
            data = new etL(this, vdz);
            try
            {
                data.Tr(B());
                // The data connection comes from the same server: it accepts what the control connection accepted.
                data.Un(OE());
                if (UK() != null) data.OJ(UK());
                data.o(mode);
                if (upload != null) data.P(upload);
                if (download != null) data.u(download);
                data.n(0);
                if (passive) OpenPassive();
                else OpenActive();
                if (mode >= 4) dirList.Clear();
                if (mode <= 3 && StartByte() > 0)
                {
                    int restart = Command("REST", StartByte().ToString());
                    if (restart != 350) Check(restart);
                }
                int code = Command(verb, argument.Length > 0 ? argument : null);
                Check(code);
                data.i();
                while (data.S() && !data.vJ())
                {
                    data.vb();
                    ((ewY)this).i();
                    Wait();
                }
                while (!data.vv())
                {
                    data.vb();
                    ((ewY)this).i();
                    Wait();
                }
                if (code < 200) Check(Reply());
            }
            finally
            {
                data.Te(true);
                data = null;
            }
            ((ewY)this).i();
        }

        private void OpenPassive()
        {
            string host = Ue();
            int port;
            if (useIPv6)
            {
                Check(Command("EPSV", null));
                // "229 Entering Extended Passive Mode (|||port|)": the control connection's host.
                string[] parts = Between(lastReply, '(', ')').Split('|');
                if (parts.Length < 4 || !int.TryParse(parts[3], out port))
                    throw new ewr(141, "FTP protocol error: invalid server response to EPSV command.");
            }
            else
            {
                Check(Command("PASV", null));
                // "227 Entering Passive Mode (h1,h2,h3,h4,p1,p2)"
                string[] parts = Between(lastReply, '(', ')').Split(',');
                int high, low;
                if (parts.Length < 6 || !int.TryParse(parts[4].Trim(), out high) || !int.TryParse(parts[5].Trim(), out low))
                    throw new ewr(141, "FTP protocol error: invalid server response to PASV command.");
                host = string.Join(".", parts, 0, 4).Replace(" ", "");
                port = high * 256 + low;
            }
            data.Os(host);
            data.Ur(port);
            data.R();
        }

        private void OpenActive()
        {
            data.OZ(0);
            data.OQ(true);
            int port = data.Uy();
            string address = UI();
            if (useIPv6)
            {
                Check(Command("EPRT", "|" + (address.IndexOf(':') >= 0 ? 2 : 1) + "|" + address.Split('%')[0] + "|" + port + "|"));
            }
            else
            {
                Check(Command("PORT", address.Replace('.', ',') + "," + (port / 256) + "," + (port % 256)));
            }
        }

        private static string Between(string text, char open, char close)
        {
            int start = text.IndexOf(open), end = text.LastIndexOf(close);
            if (start < 0 || end <= start)
            {
                // Some servers leave the parentheses out: take the text after the code.
                return text.Length > 4 ? text.Substring(4).Trim().TrimEnd('.') : "";
            }
            return text.Substring(start + 1, end - start - 1);
        }
    }
}
