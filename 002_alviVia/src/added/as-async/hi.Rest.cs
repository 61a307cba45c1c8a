using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.async.IPWorksEDI;

namespace alviVia
{
    /// <summary>
    /// The async engines' HTTP client (the rest of hi; hi.cs builds the request head): HTTP/1.0 and 1.1 over
    /// the engine's TCP connection (AsyncTcpConnection, so TLS and the firewall settings apply), used by the AS2, GISB, RNIF and
    /// AS4 senders and by the AS2 receiver for asynchronous MDNs. One connection per request: GET (B), HEAD (C),
    /// POST (o) of the post data (gL) or the upload stream (w) with its length, or the head and a streamed reply
    /// read through f. The request carries the configured fields (user agent, Accept, Referer, From, Pragma,
    /// content type, Basic authorization, a Range, further headers pi, the cookies cu that match); the reply is
    /// kept (status line sz, headers co, body cn) and reported as it comes (headers, cookies, transfer events).
    /// Redirects are followed when allowed (pT: 0 never, 1 always, 2 same scheme; pg). A reply of 400 and up is an
    /// error carrying its status code. The twin of the sync etf.
    /// </summary>
    internal partial class hi : Sz
    {
        // ---- what the request head (hi.cs) reads ----
        protected internal string D = "http";
        protected internal string H = "";
        protected internal int dtw = 80;
        protected internal string Dj = "https";
        protected internal string dso = "";
        protected internal string dsp = "/";
        protected internal bool dun;
        protected internal string dtf = "";
        protected internal new string T = "1.1";
        protected internal string Di = "GET";
        protected internal string dtc = "";
        protected internal string y = "";
        protected internal string dsx = "";
        protected internal bool dsj;
        protected internal string dsy = "";
        protected internal string dsz = "";
        protected internal string dte = "";
        protected internal string dta = "";
        protected internal string dtb = "";
        protected internal string s = "";
        protected internal string Q = "";
        protected internal bool dsh;
        protected internal bool dsi;
        protected internal string Dg = "";
        protected internal Joi duc = new Joi();
        protected internal byte[] dtz = new byte[0];
        protected internal new string z = "";
        protected internal bool dsk;
        protected internal Gzip dum = new Gzip();
        protected internal uK dug = new uK();
        protected internal int dsd;
        protected internal byte[] dub = new byte[0];
        protected internal int dtd;
        protected internal new int v;
        protected internal Body ccr = new Body();
        /// <summary>The header fields of the last reply.</summary>
        protected internal Joi dul = new Joi();
        /// <summary>The server certificate an engine keeps apart when it accepts one of its own.</summary>
        protected internal No cer;

        private string url = "";
        private string user = "";
        private string password = "";
        private int authScheme;
        private int followRedirects;
        private bool handleRedirects = true;
        private string bypassList = "";
        private string statusLine = "";
        private string replyHeaders = "";
        private MemoryStream replyBody = new MemoryStream();
        private readonly MemoryStream incoming = new MemoryStream();
        private bool streaming;
        private bool headRead;

        public hi(object owner, object context) : base(owner, context)
        {
            ((Sz)this).p = 80;
        }

        /// <summary>Request compression (gzip): not offered, so bodies go as they are.</summary>
        internal sealed class Gzip
        {
            public bool D() { return false; }
        }

        /// <summary>Reply body bytes that a streamed read (f, through hf) takes as they come; AU(false) ends it.</summary>
        internal sealed class Body
        {
            private readonly MemoryStream data = new MemoryStream();
            private int read;
            private bool open = true;

            public void AU(bool value)
            {
                lock (data)
                {
                    open = value;
                    Monitor.PulseAll(data);
                }
            }

            internal void Write(byte[] bytes, int offset, int count)
            {
                lock (data)
                {
                    data.Position = data.Length;
                    data.Write(bytes, offset, count);
                    Monitor.PulseAll(data);
                }
            }

            /// <summary>Reads what is there, waiting for more while the body is open; 0 at the end.</summary>
            internal int Read(byte[] buffer, int offset, int count, int timeoutSeconds)
            {
                lock (data)
                {
                    DateTime until = timeoutSeconds > 0 ? DateTime.UtcNow.AddSeconds(timeoutSeconds) : DateTime.MaxValue;
                    while (data.Length == read && open)
                    {
                        if (DateTime.UtcNow > until) throw new Jqo(201, "Timeout while waiting for the reply body.");
                        Monitor.Wait(data, 100);
                    }
                    int n = (int)Math.Min(count, data.Length - read);
                    Buffer.BlockCopy(data.GetBuffer(), read, buffer, offset, n);
                    read += n;
                    return n;
                }
            }
        }

        // ---- settings ----

        /// <summary>The HTTP version ("1.0" or "1.1").</summary>
        public void pu(string version) { T = version == "1.0" ? "1.0" : "1.1"; }
        public string sT() { return dte; }
        public void py(string value) { dte = value ?? ""; }
        public void pe(string value) { dsx = value ?? ""; }
        public virtual string KT() { return dsz; }
        public virtual void Ks(string value) { dsz = value ?? ""; }
        public void pv(string value) { dtb = value ?? ""; }
        public void pS(string value) { s = value ?? ""; }
        /// <summary>The authentication scheme: 0 Basic, 3 none (the others are not supported).</summary>
        public int sq() { return authScheme; }
        public void pm(int value) { authScheme = value; }
        /// <summary>Whether redirects are followed: 0 never, 1 always, 2 when the scheme stays the same.</summary>
        public int cP() { return followRedirects; }
        public void pT(int value) { followRedirects = value; }
        /// <summary>Whether this client follows redirects itself (within pT); off, a redirect reply is returned as it is.</summary>
        public bool sg() { return handleRedirects; }
        public void pg(bool value) { handleRedirects = value; }
        public string sb() { return user; }
        public void pJ(string value) { user = value ?? ""; }
        public string sm() { return password; }
        public void pq(string value) { password = value ?? ""; }
        /// <summary>Further header lines (CRLF-separated).</summary>
        public void pi(string value) { dtc = value ?? ""; if (dtc.Length > 0 && !dtc.EndsWith("\r\n", StringComparison.Ordinal)) dtc += "\r\n"; }
        /// <summary>The data posted (the upload stream w takes over when set).</summary>
        public void gL(byte[] value) { dtz = value ?? new byte[0]; }
        /// <summary>The first byte asked for (a Range header when above 0).</summary>
        public void pn(long value) { Q = value > 0 ? value + "-" : ""; }
        /// <summary>The Content-Type of posted data.</summary>
        public void gZ(string value) { z = value ?? ""; }
        public string sJ() { return z; }
        /// <summary>The URL of the request (set, or the last one sent).</summary>
        public string sh() { return url; }
        public void gF(string value) { url = value ?? ""; }
        /// <summary>The proxy settings.</summary>
        public uK sK() { return dug; }
        public void gw(uK value) { dug = value ?? new uK(); }
        /// <summary>The hosts the proxy is bypassed for.</summary>
        public string Fw() { return bypassList; }
        /// <summary>The cookies (nsoftware.async.IPWorksEDI.HTTPCookie): those the server set, and those added; sent with the requests they match.</summary>
        public Joi cu() { return duc; }
        public HTTPCookie pF(int index) { return (HTTPCookie)duc[index]; }
        /// <summary>The status line, header block and body of the reply.</summary>
        public string sz() { return statusLine; }
        public string co() { return replyHeaders; }
        public byte[] cn() { return replyBody.ToArray(); }
        /// <summary>Whether an upload stream of unknown length can be sent as it is (no: the client sends a length, so engines buffer such a stream first).</summary>
        public bool sy() { return false; }
        /// <summary>The line end of the protocol.</summary>
        public byte[] tq() { return new byte[] { 13, 10 }; }
        /// <summary>Whether there is data to send with the request.</summary>
        public bool q() { return dtz.Length > 0 || ((Sz)this).v != null || (epc != null && epc.Length > 0); }
        /// <summary>How many bytes the attachment file or, without one, the upload stream will send.</summary>
        public new long C() { return epc != null && epc.Length > 0 ? base.C() : ((Sz)this).v != null ? ((Sz)this).v.Qe() : 0; }
        /// <summary>The length of the compressed body (request compression is not offered).</summary>
        public Task<long> ss() { return Task.FromResult(dtz.Length + C()); }
        /// <summary>The seconds a reply is waited for.</summary>
        public int Fb() { return k(); }
        /// <summary>Adds further header fields to a request head; engines override it.</summary>
        public virtual void gq(JaP request) { }

        /// <summary>The request head for the method (request line and header fields).</summary>
        public virtual Task<string> gd(string method) { return g(method); }

        protected internal override async Task<string> U(Jqu setting)
        {
            if (setting.mQ("UserAgent")) { if (setting.mx()) return dte; dte = setting.mJ(); return ""; }
            if (setting.mQ("FollowRedirects")) { if (setting.mx()) return followRedirects.ToString(); followRedirects = setting.mZ(); return ""; }
            if (setting.mQ("HttpVersion")) { if (setting.mx()) return T; pu(setting.mJ()); return ""; }
            if (setting.mQ("KeepAlive")) { if (setting.mx()) return dsh.ToString(); dsh = setting.mh(); return ""; }
            if (setting.mQ("ProxyExceptionsList")) { if (setting.mx()) return bypassList; bypassList = setting.mJ(); return ""; }
            string platform = PlatformSetting(setting);
            if (platform != null) return platform;
            return await base.U(setting).ConfigureAwait(false);
        }

        /// <summary>Clears the reply and the request data, before a new request.</summary>
        protected internal virtual void sv()
        {
            statusLine = replyHeaders = "";
            replyBody = new MemoryStream();
            dtz = new byte[0];
            ((Sz)this).v = null;
        }

        /// <summary>Restores the defaults (and the connection's, AsyncTcpConnection.U).</summary>
        public async Task X()
        {
            await base.U().ConfigureAwait(false);
            Defaults();
        }

        /// <summary>Connects to an https URL and back, so its server certificate is seen (SSLServerAuthentication) and can be accepted.</summary>
        public async Task q(string target)
        {
            url = target;
            await w("HEAD").ConfigureAwait(false);
            bc(1);
            try
            {
                await M().ConfigureAwait(false);
            }
            finally
            {
                await d(false, false).ConfigureAwait(false);
            }
        }

        // ---- requests ----

        /// <summary>HEAD: fetches the headers of the URL.</summary>
        public new Task C(string target) { return Request("HEAD", 3, target); }

        /// <summary>POST: sends the post data (or the upload stream) to the URL.</summary>
        public Task o(string target) { return Request("POST", 2, target); }

        /// <summary>Gets ready to send a request of the method to the URL set: where to connect and the request target.</summary>
        public Task w(string method)
        {
            Di = method;
            Uri address = Parse(url);
            D = address.Scheme;
            H = address.Host;
            dtw = address.Port;
            dsp = address.PathAndQuery;
            dso = address.AbsoluteUri;
            dun = false;
            if (user.Length > 0 && authScheme == 0) y = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            else y = "";
            string cookies = "";
            foreach (HTTPCookie cookie in duc)
                if (cookie.Matches(address.Host, address.AbsolutePath)) cookies += (cookies.Length > 0 ? "; " : "") + cookie;
            if (Dg.Length == 0) Dg = cookies;
            if (Ay()) return Task.FromResult(0);
            by(address.Host);
            Dz(address.Port);
            bc(address.Scheme == "https" ? 1 : 3);
            return Task.FromResult(0);
        }

        private static Uri Parse(string target)
        {
            Uri address;
            if (!Uri.TryCreate(target, UriKind.Absolute, out address) || (address.Scheme != "http" && address.Scheme != "https"))
                throw new Jqo(121, "Invalid URL: " + target);
            return address;
        }

        /// <summary>Sends request bytes on the connection (kind 1 the head, 2 the body) and reports them (m).</summary>
        public async Task l(byte[] data, int kind)
        {
            await P(data, 0, data.Length, kind).ConfigureAwait(false);
            await m(0, data).ConfigureAwait(false);
        }

        private async Task Request(string method, int kind, string target)
        {
            if (user.Length > 0 && authScheme != 0 && authScheme != 3)
                throw new Jqo(202, "The HTTP client supports the authentication schemes 0 (Basic) and 3 (none).");
            dsd = kind;
            bool posting = kind == 2;
            for (int hops = 0; ; hops++)
            {
                url = target;
                statusLine = replyHeaders = "";
                replyBody = new MemoryStream();
                await w(method).ConfigureAwait(false);
                string location;
                int status;
                try
                {
                    await DoDataHandlingAsync(method, posting).ConfigureAwait(false);
                    status = replyStatus;
                    location = Header("Location");
                }
                finally
                {
                    await d(false, false).ConfigureAwait(false);
                }
                bool redirect = status == 301 || status == 302 || status == 303 || status == 307 || status == 308;
                if (redirect && location.Length > 0 && handleRedirects && followRedirects != 0 && hops < 10)
                {
                    Uri current = Parse(target);
                    Uri next = new Uri(current, location);
                    if (followRedirects == 2 && next.Scheme != current.Scheme) throw new Jqo(status, "HTTP redirect to a different scheme: " + statusLine);
                    bool[] allowed = { true };
                    cW(next.AbsoluteUri, allowed);
                    if (allowed[0])
                    {
                        target = next.AbsoluteUri;
                        if (status == 303 || ((status == 301 || status == 302) && method == "POST"))
                        {
                            method = "GET";
                            posting = false;
                            dsd = 1;
                        }
                        continue;
                    }
                }
                if (status >= 400) throw new Jqo(status, "HTTP protocol error. " + statusLine);
                return;
            }
        }

        private async Task Send(string method, bool posting)
        {
            lock (incoming) incoming.SetLength(0);
            headRead = streaming = false;
            QK(false);
            await M().ConfigureAwait(false);
            dub = await gJ(method).ConfigureAwait(false);
            Dg = "";
            FirePITrail(0, Encoding.ASCII.GetString(dub));
            await l(dub, 1).ConfigureAwait(false);
            if (!posting) return;
            FireStartTransfer(0);
            long total = dtz.Length + C();
            long sent = 0;
            for (int at = 0; at < dtz.Length; at += 65536)
            {
                byte[] piece = JqY.S(dtz, at, Math.Min(65536, dtz.Length - at));
                await l(piece, 2).ConfigureAwait(false);
                sent += piece.Length;
                FireTransfer(0, sent, total > 0 ? (int)(sent * 100 / total) : 0, piece);
            }
            JaJ upload = ((Sz)this).v;
            if (epc != null && epc.Length > 0) upload = new JaJ(new FileStream(epc, FileMode.Open, FileAccess.Read));
            if (upload != null)
            {
                byte[] chunk = new byte[65536];
                int count;
                while ((count = await upload.k(chunk, 0, chunk.Length).ConfigureAwait(false)) > 0)
                {
                    byte[] piece = JqY.S(chunk, 0, count);
                    await l(piece, 2).ConfigureAwait(false);
                    sent += count;
                    FireTransfer(0, sent, total > 0 ? (int)(sent * 100 / total) : 0, piece);
                }
                if (epc != null && epc.Length > 0) upload.QN();
            }
            FireEndTransfer(0);
        }

        // ---- the reply ----

        public override Task N(byte[] data, bool eol)
        {
            if (streaming && headRead)
            {
                ccr.Write(data, 0, data.Length);
                return Task.FromResult(0);
            }
            lock (incoming)
            {
                incoming.Position = incoming.Length;
                incoming.Write(data, 0, data.Length);
            }
            return Task.FromResult(0);
        }

        private byte[] Incoming()
        {
            lock (incoming) return incoming.ToArray();
        }

        /// <summary>Waits for the reply head (a 1xx reply is skipped), reads it and reports its fields; the bytes after it stay.</summary>
        private async Task<int> Head(int timeoutSeconds)
        {
            DateTime until = timeoutSeconds > 0 ? DateTime.UtcNow.AddSeconds(timeoutSeconds) : DateTime.MaxValue;
            while (true)
            {
                byte[] all = Incoming();
                int end = Find(all, new byte[] { 13, 10, 13, 10 }, 0);
                if (end >= 0)
                {
                    string head = Encoding.GetEncoding(28591).GetString(all, 0, end);
                    lock (incoming)
                    {
                        byte[] rest = JqY.S(all, end + 4, all.Length - end - 4);
                        incoming.SetLength(0);
                        incoming.Write(rest, 0, rest.Length);
                    }
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    statusLine = lines[0];
                    FirePITrail(1, statusLine);
                    string[] parts = statusLine.Split(' ');
                    int status;
                    if (parts.Length < 2 || !parts[0].StartsWith("HTTP/", StringComparison.Ordinal) || !int.TryParse(parts[1], out status))
                        throw new Jqo(151, "HTTP protocol error: invalid status line: " + statusLine);
                    if (status >= 100 && status < 200) continue;
                    StringBuilder block = new StringBuilder();
                    for (int i = 1; i < lines.Length; i++)
                    {
                        block.Append(lines[i]).Append("\r\n");
                        int colon = lines[i].IndexOf(':');
                        if (colon <= 0) continue;
                        string name = lines[i].Substring(0, colon).Trim(), value = lines[i].Substring(colon + 1).Trim();
                        FireHeader(name, value);
                        if (JqY.KQ(name, "Set-Cookie")) Cookie(value);
                    }
                    replyHeaders = block.ToString();
                    dul = new Joi();
                    Ya.S(dul, replyHeaders);
                    headRead = true;
                    return status;
                }
                if (!Ay()) throw new Jqo(1120, "Connection dropped by remote host before the reply was complete.");
                if (DateTime.UtcNow > until) throw new Jqo(201, "Timeout while waiting for the reply.");
                await cT(5).ConfigureAwait(false);
            }
        }

        /// <summary>Reads the reply: head, then the body (by its length, chunked, or up to the end of the connection); returns the status code.</summary>
        private async Task<int> Receive(bool headOnly)
        {
            int status = await Head(k()).ConfigureAwait(false);
            if (headOnly || status == 204 || status == 304) return status;
            string lengthText = Header("Content-Length");
            long length = lengthText.Length > 0 ? JqY.Ud(lengthText) : -1;
            bool chunked = Header("Transfer-Encoding").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
            DateTime until = k() > 0 ? DateTime.UtcNow.AddSeconds(k()) : DateTime.MaxValue;
            FireStartTransfer(1);
            while (true)
            {
                byte[] all = Incoming();
                byte[] body;
                bool done;
                if (chunked) done = Unchunk(all, out body);
                else if (length >= 0)
                {
                    done = all.Length >= length;
                    body = done ? JqY.S(all, 0, (int)length) : all;
                }
                else
                {
                    done = !Ay();
                    body = all;
                }
                if (done)
                {
                    replyBody = new MemoryStream();
                    replyBody.Write(body, 0, body.Length);
                    if (body.Length > 0) FireTransfer(1, body.Length, 100, body);
                    break;
                }
                if (!Ay()) throw new Jqo(1120, "Connection dropped by remote host in the reply body.");
                if (DateTime.UtcNow > until) throw new Jqo(201, "Timeout while waiting for the reply body.");
                await cT(5).ConfigureAwait(false);
            }
            FireEndTransfer(1);
            return status;
        }

        /// <summary>The body of a chunked reply, when all of it is there.</summary>
        private static bool Unchunk(byte[] data, out byte[] body)
        {
            MemoryStream result = new MemoryStream();
            int at = 0;
            body = null;
            while (true)
            {
                int lineEnd = Find(data, new byte[] { 13, 10 }, at);
                if (lineEnd < 0) return false;
                string sizeLine = Encoding.ASCII.GetString(data, at, lineEnd - at);
                int semicolon = sizeLine.IndexOf(';');
                int size = Convert.ToInt32((semicolon >= 0 ? sizeLine.Substring(0, semicolon) : sizeLine).Trim(), 16);
                at = lineEnd + 2;
                if (size == 0)
                {
                    body = result.ToArray();
                    return true;
                }
                if (data.Length < at + size + 2) return false;
                result.Write(data, at, size);
                at += size + 2;
            }
        }

        private static int Find(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        private string Header(string name)
        {
            Joi fields = new Joi();
            Ya.S(fields, replyHeaders);
            return Ya.w(fields, name) ?? "";
        }

        /// <summary>Keeps a cookie the server set (name=value; Expires=...; Domain=...; Path=...; Secure), replacing one of the same name, domain and path.</summary>
        private void Cookie(string header)
        {
            string[] parts = header.Split(';');
            int equals = parts[0].IndexOf('=');
            if (equals <= 0) return;
            HTTPCookie cookie = new HTTPCookie(parts[0].Substring(0, equals).Trim(), parts[0].Substring(equals + 1).Trim());
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                int at = part.IndexOf('=');
                string name = at > 0 ? part.Substring(0, at).Trim() : part;
                string value = at > 0 ? part.Substring(at + 1).Trim() : "";
                if (JqY.KQ(name, "Expires")) cookie.expires = value;
                else if (JqY.KQ(name, "Domain")) cookie.domain = value;
                else if (JqY.KQ(name, "Path")) cookie.path = value;
                else if (JqY.KQ(name, "Secure")) cookie.secure = true;
            }
            for (int i = duc.Count - 1; i >= 0; i--)
            {
                HTTPCookie old = (HTTPCookie)duc[i];
                if (old.name == cookie.name && old.domain == cookie.domain && old.path == cookie.path) duc.RemoveAt(i);
            }
            duc.Add(cookie);
            b(cookie.name, cookie.value, cookie.expires, cookie.domain, cookie.path, cookie.secure);
        }

        // ---- a reply read as a stream (f) ----

        /// <summary>Starts (true) or ends a streamed read of the reply body from offset: the body then goes to ccr as it comes.</summary>
        public Task xG(bool value, long offset)
        {
            streaming = value;
            headRead = false;
            lock (incoming) incoming.SetLength(0);
            if (value) ccr = new Body();
            return JQ(false);
        }

        /// <summary>Reads the reply head of a streamed read (the body bytes already there go to ccr); returns the status code.</summary>
        public async Task<int> p(int unused, int timeoutSeconds)
        {
            await JQ(true).ConfigureAwait(false);
            int status = await Head(timeoutSeconds).ConfigureAwait(false);
            byte[] rest = Incoming();
            lock (incoming) incoming.SetLength(0);
            if (rest.Length > 0) ccr.Write(rest, 0, rest.Length);
            if (status >= 400) throw new Jqo(status, "HTTP protocol error. " + statusLine);
            return status;
        }

        /// <summary>The connection closed: a streamed body ends.</summary>
        public override Task W(int code, string description)
        {
            ccr.AU(false);
            return base.W(code, description);
        }

        // ---- events (the engines override them) ----

        /// <summary>A header field of the reply.</summary>
        public virtual void FireHeader(string field, string value)
        {
            K(3, field + ": " + value, "Header");
        }

        public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            x(direction, bytesTransferred, text);
        }

        /// <summary>Request bytes that went out (direction 0); engines keep a copy.</summary>
        public virtual Task m(int direction, byte[] data)
        {
            return Task.FromResult(0);
        }
    }

    /// <summary>The body of a reply read as a stream (hi.f): reads wait for the bytes the connection brings, until the reply ends.</summary>
    internal sealed class hf : JaJ
    {
        private readonly object context;
        private readonly hi.Body body;

        public hf(object context, hi.Body body)
        {
            this.context = context;
            this.body = body;
        }

        public override int T(byte[] buffer, int offset, int count)
        {
            int read = body.Read(buffer, offset, count, 60);
            return read > 0 ? read : -1;
        }

        public override int Ql()
        {
            byte[] one = new byte[1];
            return T(one, 0, 1) > 0 ? one[0] : -1;
        }
    }
}
